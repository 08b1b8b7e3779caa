/*
 * Shows the won sum and announces the win, then resets the round and returns to Ready.
 */
using org.ElvoMex.Core.FiniteStateMachine;
using org.ElvoMex.Core;

namespace SolreTec.Tower.States {
    public class GameWinState : FSMScopeState {
        public GameWinState(int playerIndex, IBinderScope scope) : base(playerIndex, scope) {
            AddEnter(Enter);
            AddOne(ToNext, 3);
        }

        public override string StateName => "GameWin";

        private void Enter() {
            // Passes the stored WinAmount together with the 3.0 and 1 arguments to the win-sum
            // display.
            Model.EventManager.Invoke("UI_ShowWinSum", Model.Get<ulong>("WinAmount", 0ul), 3.0f, 1f);
            Model.EventManager.Invoke("GameWon");
        }

        private void ToNext() {
            Model.Set("CurrentFloor", -1);
            Parent.Change("Ready");
        }
    }
}
