/*
 * Cashes out the running round. The take request is built from the state saved under
 * P{PlayerIndex}State by BetAwaitState or InitState; the response updates the balance and win
 * amount, then moves to Take.
 */
using ZalmeNo.Internal.Proto.CubeGames;
using UniRx;
using SolreTec.MiniAppsCommon.Client;
using org.ElvoMex.Core.FiniteStateMachine;
using org.ElvoMex.Core;
using com.ixdator.towermania_game_v0;

namespace SolreTec.Tower.States {
    public class TakeAwaitState : FSMScopeState {
        /// <summary>
        /// Read fresh on each access. Its Bet must be set before entry, because Enter reads Bet.Id.
        /// </summary>
        PTowerState State => Settings.Model.Get<PTowerState>($"P{PlayerIndex}State");
        public TakeAwaitState(int playerIndex, IBinderScope scope) : base(playerIndex, scope)
        {
            AddEnter(Enter);
        }

        public override string StateName => "TakeAwait";

        public void Enter() {
            MiniAppsGameClient.Instance.Request(new PTowerGameRequest() {
                    Take = new PTowerTake() {
                        Bet = new PTowerBet() {
                            Id = State.Bet.Id,
                            StateId = State.Id,
                            PlaceId = (uint) PlayerIndex
                        }
                    }
                }, playerId: (uint) PlayerIndex)
                .ObserveOnMainThread()
                .Subscribe(response => {
                    var tower = response.Tower;
                    var balanceUpdate = response.Balances[PlayerIndex - 1];
                    // The balance changes without animation, and WinAmount then holds the taken
                    // win for later display.
                    ServerToClient.Upd_Balance(balanceUpdate, false);
                    Model.Set("WinAmount", tower.Take.Bet.Win);
                    Parent.Change("Take");
                }, OnServerRequestError);
        }
    }
}
