/*
 * Marks the game ready, resets the round's view values, restarts the tower and moves straight on
 * to BetAwait.
 */
using ZalmeNo.Internal.Proto.CubeGames;
using org.ElvoMex.Core;
using UniRx;
using SolreTec.MiniAppsCommon.Client;
using org.ElvoMex.Core.FiniteStateMachine;

namespace SolreTec.Tower.States {
    public class ReadyState : FSMScopeState {
        public override string StateName => "Ready";

        public ReadyState(int playerIndex, IBinderScope scope) : base(playerIndex, scope)
        {
            AddEnter(Enter);
        }

        public void Enter() {
            Model.Set("IsReady", true);
            Model.EventManager.Invoke("LoadScreenOut");
            Model.Set("TowerFloorSize", 10);
            Model.Set("WinAmount", 0ul);
            Model.Set("BGHeight", 0f);
            // CurrentFloor is not touched here, so a round resumed by InitState keeps its floor.
            Model.EventManager.Invoke("RestartGame");
            Parent.Change("BetAwait");
        }
    }
}
