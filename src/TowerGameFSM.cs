/*
 * Builds and runs one player's state machine. It finds the BinderScopeExt in its parents, replaces
 * any FSM already on it, registers the game states, publishes LogicInstance to the model and
 * starts in Init. Update then advances the machine by frame time.
 */
using UnityEngine;
using org.ElvoMex.Core.FiniteStateMachine;
using SolreTec.CommonStates;
using System;
using static org.ElvoMex.Core.Log;

namespace SolreTec.Tower {
    public class TowerGameFSM : MonoBehaviour {
        [NonSerialized] BinderScopeExt m_scope;
        BinderScopeExt scope {
            get {
                if (m_scope == null) {
                    // Looked up lazily and cached, so the parent search runs once.
                    m_scope = GetComponentInParent<BinderScopeExt>();
                }
                return m_scope;
            }
        }
        public GameLogic LogicInstance;
        void Start()
        {
            if (scope == null) {
                throw new ArgumentNullException($"Scope for FSM of {gameObject.name} is not found!");
            }
            if (TryGetComponent(out Canvas c)) {
                c.renderMode = RenderMode.ScreenSpaceCamera;
                // The camera is searched among the parent's children, including inactive ones.
                c.worldCamera = c.transform.parent.GetComponentInChildren<Camera>(true);
            }
            // Disposes a machine already on the scope before replacing it.
            scope.Fsm?.Dispose();
            scope.Fsm = new FSM();
            // Names passed to Change must match these states' StateName values.
            scope.Fsm.Add(new States.InitState(scope.PlayerIndex, scope));
            scope.Fsm.Add(new States.ReadyState(scope.PlayerIndex, scope));
            scope.Fsm.Add(new States.BetAwaitState(scope.PlayerIndex, scope));
            scope.Fsm.Add(new States.DropState(scope.PlayerIndex, scope));
            scope.Fsm.Add(new States.TakeAwaitState(scope.PlayerIndex, scope));
            scope.Fsm.Add(new States.TakeState(scope.PlayerIndex, scope));
            scope.Fsm.Add(new States.FailState(scope.PlayerIndex, scope));
            scope.Fsm.Add(new States.GameWinState(scope.PlayerIndex, scope));
            scope.Fsm.Add(new ToLobbyState(scope.PlayerIndex, scope));
            scope.Fsm.Add(new OnErrorState(scope.PlayerIndex, scope));
            // Set before Start so states and blocks can read GameLogicInstance from the model.
            scope.Model.Set("GameLogicInstance", LogicInstance);
            scope.Fsm.Start("Init");
            Info($"Start {GetType().Name} on player {scope.PlayerIndex}");
        }

        // Update is called once per frame
        void Update()
        {
            scope.Fsm.DoUpdate(Time.deltaTime);
        }
    }
}
