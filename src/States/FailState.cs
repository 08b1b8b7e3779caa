/*
 * Announces a lost round, then resets and returns to Ready.
 */
using org.ElvoMex.Core.FiniteStateMachine;
using org.ElvoMex.Core;

namespace SolreTec.Tower.States {
    public class FailState : FSMScopeState {
        public FailState(int playerIndex, IBinderScope scope) : base(playerIndex, scope) {
            AddEnter(Enter);
            AddOne(ToNext, 1.0f);
        }

        public override string StateName => "Fail";

        public void Enter() {
            Model.EventManager.Invoke("GameLost");
        }

        private void ToNext() {
            // -1 marks that no round is running, which BetAwaitState checks.
            Model.Set("CurrentFloor", -1);
            Parent.Change("Ready");
        }
    }
}
