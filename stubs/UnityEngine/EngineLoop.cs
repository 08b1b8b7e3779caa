// Stand-in for the Unity engine's player loop: runs one frame at a time, as the engine would.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public static class EngineLoop {
		internal static readonly List<MonoBehaviour> behaviours = new();
		internal static readonly List<Object> destroys = new();
		static readonly List<(float at, Action action)> timers = new();

		/// <summary>One frame: pending Starts, Updates, due Invokes and clip events, then Destroys.</summary>
		public static void Step(float deltaTime) {
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			foreach (MonoBehaviour behaviour in behaviours.Where(b => !b.started && Live(b)).ToList()) {
				behaviour.started = true;
				Call(behaviour, "Start");
			}
			foreach (MonoBehaviour behaviour in behaviours.Where(b => b.started).ToList()) {
				if (Live(behaviour)) {
					Call(behaviour, "Update");
				}
			}
			while (timers.Where(t => t.at <= Time.time).OrderBy(t => t.at).FirstOrDefault() is { action: not null } due) {
				timers.Remove(due);
				due.action();
			}
			foreach (Object o in destroys.ToList()) {
				destroys.Remove(o);
				DestroyNow(o);
			}
		}

		/// <summary>Destroys everything and starts the clock again, so that a test begins on an empty scene.</summary>
		public static void Reset() {
			foreach (MonoBehaviour behaviour in behaviours.ToList()) {
				DestroyNow(behaviour.gameObject);
			}
			destroys.Clear();
			timers.Clear();
			Time.time = 0f;
		}

		static bool Live(MonoBehaviour behaviour) => behaviour && behaviour.gameObject.activeInHierarchy;

		internal static void After(float seconds, Action action) => timers.Add((Time.time + seconds, action));

		/// <summary>Awake, once, on each behaviour of the tree that is active in the hierarchy.</summary>
		internal static void Wake(GameObject root) {
			if (!root || !root.activeInHierarchy) {
				return;
			}
			foreach (MonoBehaviour behaviour in root.components.OfType<MonoBehaviour>().Where(b => !b.awoken).ToList()) {
				behaviour.awoken = true;
				Call(behaviour, "Awake");
			}
			foreach (Transform child in root.transform) {
				Wake(child.gameObject);
			}
		}

		static void DestroyNow(Object o) {
			if (o.destroyed) {
				return;
			}
			if (o is GameObject go) {
				go.destroyed = true;
				foreach (Transform child in go.transform) {
					DestroyNow(child.gameObject);
				}
				go.transform.SetParent(null, false);
				foreach (Component component in go.components.ToList()) {
					DestroyNow(component);
				}
			} else if (o is MonoBehaviour behaviour) {
				behaviours.Remove(behaviour);
				if (behaviour.awoken) {
					Call(behaviour, "OnDestroy");
				}
			}
			o.destroyed = true;
		}

		static readonly Dictionary<(Type, string), MethodInfo> methods = new();

		/// <summary>Calls a method without parameters found by name in the class chain, private ones included.</summary>
		internal static void Call(MonoBehaviour behaviour, string name) {
			Type type = behaviour.GetType();
			if (!methods.TryGetValue((type, name), out MethodInfo method)) {
				for (Type t = type; t != null && method == null; t = t.BaseType) {
					method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
				}
				methods[(type, name)] = method;
			}
			method?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
		}
	}
}
