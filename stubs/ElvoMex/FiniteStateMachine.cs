// Stand-in for org.ElvoMex.Core.FiniteStateMachine: named states of one player's scope, one
// current at a time.
using System;
using System.Collections.Generic;

namespace org.ElvoMex.Core.FiniteStateMachine {
	public class FSM : IDisposable {
		readonly Dictionary<string, FSMScopeState> states = new();
		internal FSMScopeState CurrentState { get; private set; }
		public string Current => CurrentState?.StateName;

		public void Add(FSMScopeState state) {
			states.Add(state.StateName, state);
			state.Parent = this;
		}

		public void Start(string name) => Change(name);

		public void Change(string name) {
			CurrentState = states[name];
			CurrentState.EnterState();
		}

		public void DoUpdate(float deltaTime) => CurrentState?.UpdateState(deltaTime);

		/// <summary>No state is current any more, so none of their bindings answers.</summary>
		public void Dispose() => CurrentState = null;
	}

	public abstract class FSMScopeState {
		readonly IBinderScope scope;
		readonly List<Action> enters = new();
		readonly List<(Action action, float seconds)> ones = new();
		readonly HashSet<int> done = new();
		float time;

		protected FSMScopeState(int playerIndex, IBinderScope scope) {
			PlayerIndex = playerIndex;
			this.scope = scope;
		}

		public abstract string StateName { get; }
		public int PlayerIndex { get; }
		public Model Model => scope.Model;
		public FSM Parent { get; internal set; }
		bool IsCurrent => Parent?.CurrentState == this;

		protected void AddEnter(Action action) => enters.Add(action);

		/// <summary>Runs action once a visit, seconds after the state was entered.</summary>
		protected void AddOne(Action action, float seconds) => ones.Add((action, seconds));

		/// <summary>Bound for good, but answers only while this state is current.</summary>
		protected void Bind(string name, Action action) => Model.EventManager.Bind(name, _ => {
			if (IsCurrent) {
				action();
			}
		});

		protected void Bind<T1, T2>(string name, Action<T1, T2> action) => Model.EventManager.Bind(name, a => {
			if (IsCurrent) {
				action((T1)a[0], (T2)a[1]);
			}
		});

		internal void EnterState() {
			time = 0f;
			done.Clear();
			enters.ForEach(a => a());
		}

		internal void UpdateState(float deltaTime) {
			time += deltaTime;
			for (int i = 0; i < ones.Count && IsCurrent; i++) {
				if (time >= ones[i].seconds && done.Add(i)) {
					ones[i].action();
				}
			}
		}

		public void OnServerRequestError(Exception error) {
			Model.Set("LastRequestError", error);
			Log.Error($"Server request error in {StateName} of player {PlayerIndex}: {error.Message}");
			Parent.Change("OnError");
		}
	}
}
