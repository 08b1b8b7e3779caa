// Stand-in for the org.ElvoMex.Core framework: the model with its events, Binder and Log.
using System;
using System.Collections.Generic;
using UnityEngine;
using org.ElvoMex.Core.Path;

namespace org.ElvoMex.Core {
	public interface IBinderScope {
		Model Model { get; }
	}

	/// <summary>Keyed values of one scope; numbers and enums convert on read.</summary>
	public class Model {
		readonly Dictionary<string, object> values = new();
		public EventManager EventManager { get; } = new();
		public event Action<string> Changed;

		public object Get(string key) => values.GetValueOrDefault(key);
		public T Get<T>(string key) => Get(key, default(T));

		public T Get<T>(string key, T def) {
			if (!values.TryGetValue(key, out object value) || value == null) {
				return def;
			}
			if (value is T typed) {
				return typed;
			}
			Type type = typeof(T);
			return (T)(type.IsEnum ? Enum.ToObject(type, value) : Convert.ChangeType(value, type));
		}

		public int GetInt(string key, int def) => Get(key, def);
		public float GetFloat(string key, float def) => Get(key, def);
		public bool GetBool(string key, bool def) => Get(key, def);
		public bool ContainsKey(string key) => values.ContainsKey(key);

		public void Set(string key, object value) {
			values[key] = value;
			Changed?.Invoke(key);
		}

		public void Inc(string key, int by) => Set(key, GetInt(key, 0) + by);
		public void Refresh(string key) => Changed?.Invoke(key);
	}

	/// <summary>Named events; the handlers of a name run in the order they were bound.</summary>
	public class EventManager {
		readonly Dictionary<string, List<Action<object[]>>> handlers = new();

		public void Bind(string name, Action<object[]> handler) {
			if (!handlers.TryGetValue(name, out var list)) {
				handlers[name] = list = new();
			}
			list.Add(handler);
		}

		public void Unbind(string name, Action<object[]> handler) => handlers.GetValueOrDefault(name)?.Remove(handler);

		public void Invoke(string name, params object[] args) {
			foreach (var handler in handlers.GetValueOrDefault(name)?.ToArray() ?? Array.Empty<Action<object[]>>()) {
				handler(args);
			}
		}
	}

	/// <summary>
	/// A behaviour that works on the model of the nearest scope above it. Its bindings and paths
	/// end with it.
	/// </summary>
	public class Binder : MonoBehaviour {
		[NonSerialized] IBinderScope scope;
		[NonSerialized] public CPath Path;
		readonly List<(string name, Action<object[]> handler)> bindings = new();
		readonly List<CPath> paths = new();

		public Model Model => (scope ??= GetComponentInParent<IBinderScope>()).Model;

		void Start() => BindOnStart();

		protected virtual void BindOnStart() {
		}

		void Keep(string name, Action<object[]> handler) {
			Model.EventManager.Bind(name, handler);
			bindings.Add((name, handler));
		}

		protected void AutoBind(string name, Action action) => Keep(name, _ => action());
		protected void AutoBind<T>(string name, Action<T> action) => Keep(name, a => action((T)a[0]));
		protected void AutoBind<T1, T2>(string name, Action<T1, T2> action) => Keep(name, a => action((T1)a[0], (T2)a[1]));
		protected void AutoBind<T1, T2, T3>(string name, Action<T1, T2, T3> action) => Keep(name, a => action((T1)a[0], (T2)a[1], (T3)a[2]));

		/// <summary>Calls action now and then every seconds.</summary>
		protected void AddLoop(Action action, float seconds) {
			CreateNewPath().Action(action).EasingLinear(seconds, 0f, 1f, _ => { }).Loop = true;
		}

		protected CPath CreateNewPath() {
			CPath path = CPath.Create();
			paths.Add(path);
			return path;
		}

		void OnDestroy() {
			foreach (var (name, handler) in bindings) {
				Model.EventManager.Unbind(name, handler);
			}
			Path?.StopPath();
			paths.ForEach(p => p.StopPath());
		}
	}

	public static class Log {
		public static void Info(string message) => Console.Error.WriteLine($"[info] {message}");
		public static void Error(string message) => Console.Error.WriteLine($"[error] {message}");
	}
}
