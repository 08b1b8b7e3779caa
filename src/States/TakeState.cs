using org.ElvoMex.Core.FiniteStateMachine;
using org.ElvoMex.Core;

namespace SolreTec.Tower.States {
	public class TakeState : FSMScopeState {
		public TakeState(int playerIndex, IBinderScope scope) : base(playerIndex, scope) {
			AddEnter(Enter);
			AddOne(ToNext, 3);
		}

		public override string StateName => "Take";

		/// <summary>
		/// Puts the roof on the tower and shows the sum taken; after 3 seconds a new round starts.
		/// </summary>
		private void Enter() {
			Model.EventManager.Invoke("TakeMoney");
		}

		private void ToNext() {
			Model.Set("CurrentFloor", -1);
			Parent.Change("Ready");
		}
	}
}
