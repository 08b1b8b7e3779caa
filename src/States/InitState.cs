/*
 * Loads the player's game data. Entry marks the game not ready, and the AddOne callback resets the
 * floor and sends an Info request. The response fills multipliers, balance and bets, resumes a
 * round still in play, then moves to Ready.
 */
using ZalmeNo.Internal.Proto.CubeGames;
using UniRx;
using SolreTec.MiniAppsCommon.Client;
using org.ElvoMex.Core.FiniteStateMachine;
using org.ElvoMex.Core;
using com.ixdator.towermania_game_v0;

namespace SolreTec.Tower.States {

    public class InitState : FSMScopeState {
        public override string StateName => "Init";

        public InitState(int playerIndex, IBinderScope scope) : base(playerIndex, scope)
        {
            AddEnter(Enter);
            AddOne(SendInitCall, 0.5f);
        }

        public void Enter() {
            Model.Set("IsReady", false);
            Model.EventManager.Invoke("LoadScreenIn");
        }

        private void SendInitCall() {
            // No round is assumed until the response says otherwise.
            Model.Set("CurrentFloor", -1);
            Model.EventManager.Invoke("InitGame");
            MiniAppsGameClient.Instance.Request(new PTowerGameRequest() {
                    Info = true,
                }, playerId: (uint) PlayerIndex)
                .ObserveOnMainThread()
                .Subscribe(OnServerResponse, OnServerRequestError);
        }

        private void OnServerResponse(PClientResponse response) {
            var tower = response.Tower;
            ServerToClient.Upd_Kfs(PlayerIndex, tower.Info.Kfs);
            ServerToClient.Upd_Balance(response.Balances[PlayerIndex - 1], true);
            ServerToClient.Upd_BetArr(PlayerIndex, tower.Info.Bets);
            // Set only when missing, so a bet choice made earlier survives a re-init.
            if (!Model.ContainsKey("BetArrayIndex")) {
                Model.Set("BetArrayIndex", 0);
            }
            if (tower.State != null) {
                // Only an InPlay state is resumed: the floor comes from StepCount and the state is
                // saved for TakeAwaitState. Any other existing state leaves the floor at -1.
                if (tower.State.State == PTowerStateStatus.InPlay) {
                    Model.Set("CurrentFloor", (int)tower.State.StepCount);
                    Settings.Model.Set($"P{PlayerIndex}State", tower.State);
                    if (tower.State.Bet != null) {
                        Model.Set("BetValue", tower.State.Bet.Bet);
                    } else {
                        // Without a server bet, a valid bet is chosen locally instead.
                        ServerToClient.CheckAndSetValidBet(PlayerIndex);
                    }
                }
            } else {
                Model.Set("CurrentFloor", -1);
            }
            Parent.Change("Ready");
        }
    }
}
