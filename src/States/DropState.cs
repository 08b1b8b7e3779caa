/*
 * Plays the drop for the pull result stored in TGameStatus, then picks the next state from that
 * status.
 */
using ZalmeNo.Internal.Proto.CubeGames;
using UniRx;
using SolreTec.MiniAppsCommon.Client;
using org.ElvoMex.Core.FiniteStateMachine;
using org.ElvoMex.Core;

namespace SolreTec.Tower.States {
    public class DropState : FSMScopeState {
        public override string StateName => "Drop";

        public DropState(int playerIndex, IBinderScope scope) : base(playerIndex, scope) {
            AddEnter(Enter);
            AddOne(OnAnimOver, 1.5f);
        }

        /// <summary>
        /// Read from the model on each use; BetAwaitState writes it from the pull response.
        /// </summary>
        PTowerStateStatus status {
            get { 
                return Model.Get<PTowerStateStatus>("TGameStatus", PTowerStateStatus.Unspecified);
            }
        }
        public void Enter() {
            Model.EventManager.Invoke("UI_HideAllTooltips");
            // InPlay and Win count as a landed block, Lose as a fall.
            var isSuccessDrop = status == PTowerStateStatus.InPlay || status == PTowerStateStatus.Win;
            Model.EventManager.Invoke("TowerDrop", isSuccessDrop);
        }
        /// <summary>
        /// Lose clears WinAmount and goes to Fail, InPlay returns to BetAwait for the next floor,
        /// and Win goes to GameWin. Any other status is only logged.
        /// </summary>
        private void OnAnimOver() {
            var st = status;
            switch (st) {
                case PTowerStateStatus.Lose:
                    Model.EventManager.Invoke("BetLose");
                    Parent.Change("Fail");
                    Model.Set("WinAmount", 0ul);
                    break;
                case PTowerStateStatus.InPlay:
                    Model.EventManager.Invoke("BetWin");
                    Parent.Change("BetAwait");
                    break;
                case PTowerStateStatus.Win:
                    Model.EventManager.Invoke("BetWin");
                    Parent.Change("GameWin");
                    break;
                default:
                    Log.Error($"TGameStatus is not set to InPlay, Lose or Win.\nState is: {st}");
                    break;
            }
        }
        private void OnError(System.Exception err) {
            Log.Error($"Server Request error during {GetType().Name}: {err}");
        }
    }
}
