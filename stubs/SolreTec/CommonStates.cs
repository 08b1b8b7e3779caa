// Stand-in for the maker's shared states and player scope (SolreTec.CommonStates). The lobby
// program is not here: ToLobby only logs that the place goes back to it.
using System.Collections.Generic;
using org.ElvoMex.Core;
using org.ElvoMex.Core.FiniteStateMachine;
using UnityEngine;

namespace SolreTec.CommonStates {
	/// <summary>The root of one player place: its own model and state machine.</summary>
	public class BinderScopeExt : MonoBehaviour, IBinderScope {
		static readonly Dictionary<int, BinderScopeExt> scopes = new();
		public int PlayerIndex;
		public Model Model { get; } = new();
		public FSM Fsm;

		void Awake() => scopes[PlayerIndex] = this;

		public static BinderScopeExt Get(int playerIndex) => scopes[playerIndex];
	}

	public class ToLobbyState : FSMScopeState {
		public ToLobbyState(int playerIndex, IBinderScope scope) : base(playerIndex, scope) {
			AddEnter(() => Log.Info($"Player {PlayerIndex} goes back to the lobby"));
		}

		public override string StateName => "ToLobby";
	}

	/// <summary>Shows the last request error, then after 3 s tries Init again.</summary>
	public class OnErrorState : FSMScopeState {
		public OnErrorState(int playerIndex, IBinderScope scope) : base(playerIndex, scope) {
			AddEnter(() => Model.EventManager.Invoke("UI_LastRequestError"));
			AddOne(() => Parent.Change("Init"), 3f);
		}

		public override string StateName => "OnError";
	}
}
