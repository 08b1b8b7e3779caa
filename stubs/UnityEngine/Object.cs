// Stand-in for the Unity engine's object model: Object, GameObject, Component, MonoBehaviour and
// the components the scripts use. Nothing is drawn; the hierarchy, prefab copies and the
// Awake/Start/Update/OnDestroy calls are real. EngineLoop runs the frames.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		public virtual string name { get; set; }
		internal bool destroyed;

		public static implicit operator bool(Object o) => o != null && !o.destroyed;

		public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

		public static T Instantiate<T>(T original, Transform parent) where T : Object {
			var map = new Dictionary<Object, Object>();
			GameObject source = GameObjectOf(original);
			// The root copy keeps the source's name here, while Unity appends "(Clone)" to it.
			GameObject copy = CopyTree(source, map);
			// Public fields are what the scene keeps of a component, so only they are copied; a
			// reference into the copied tree points at the copy.
			foreach (var (from, to) in map.Where(p => p.Key is Component && p.Key is not Transform).ToList()) {
				// Private fields marked [SerializeField] are skipped here, unlike Unity, which
				// copies those too.
				for (Type type = from.GetType(); type != typeof(Component); type = type.BaseType) {
					foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly)) {
						if (!field.IsDefined(typeof(NonSerializedAttribute))) {
							object value = field.GetValue(from);
							field.SetValue(to, value is Object o && map.TryGetValue(o, out Object mapped) ? mapped : value);
						}
					}
				}
			}
			foreach (var (from, to) in map.Where(p => p.Key is GameObject)) {
				((GameObject)to).active = ((GameObject)from).active;
			}
			// Parenting wakes the copies.
			copy.transform.SetParent(parent, false);
			return (T)map[original];
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object {
			T copy = Instantiate(original, parent);
			GameObjectOf(copy).transform.SetPositionAndRotation(position, rotation);
			return copy;
		}

		static GameObject GameObjectOf(Object o) => o as GameObject ?? ((Component)o).gameObject;

		static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map) {
			// Inactive until its fields are copied, so that nothing wakes early.
			var copy = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes) { active = false };
			Transform from = source.transform, to = copy.transform;
			to.SetLocalPositionAndRotation(from.localPosition, from.localRotation);
			to.localScale = from.localScale;
			if (from is RectTransform rect) {
				((RectTransform)to).sizeDelta = rect.sizeDelta;
				((RectTransform)to).pivot = rect.pivot;
			}
			map[source] = copy;
			map[from] = to;
			foreach (Component component in source.components.Where(c => c is not Transform)) {
				map[component] = copy.Attach((Component)Activator.CreateInstance(component.GetType()));
			}
			foreach (Transform child in from) {
				CopyTree(child.gameObject, map).transform.SetParent(to, false);
			}
			return copy;
		}

		/// <summary>Done at the end of the frame, by EngineLoop.</summary>
		public static void Destroy(Object o) => EngineLoop.destroys.Add(o);
	}

	public class GameObject : Object {
		internal readonly List<Component> components = new();
		internal bool active = true;
		public Transform transform { get; }

		public GameObject(string name = null, params Type[] types) {
			this.name = name;
			transform = (Transform)Attach(types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
			foreach (Type type in types.Where(t => t != typeof(RectTransform))) {
				AddComponent(type);
			}
		}

		public bool activeSelf => active;
		public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		/// <summary>
		/// No OnEnable or OnDisable is called here, unlike Unity, which calls them as a behaviour
		/// becomes active or inactive in the hierarchy.
		/// </summary>
		public void SetActive(bool value) {
			active = value;
			EngineLoop.Wake(this);
		}

		internal Component Attach(Component component) {
			component.gameObject = this;
			components.Add(component);
			if (component is MonoBehaviour behaviour) {
				EngineLoop.behaviours.Add(behaviour);
			}
			return component;
		}

		public Component AddComponent(Type type) {
			Component component = Attach((Component)Activator.CreateInstance(type));
			EngineLoop.Wake(this);
			return component;
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

		public bool TryGetComponent<T>(out T component) {
			component = GetComponent<T>();
			return component != null;
		}

		/// <summary>
		/// Inactive objects are searched here too, while Unity's GetComponentInParent skips them
		/// unless includeInactive is passed.
		/// </summary>
		public T GetComponentInParent<T>() {
			T found = GetComponent<T>();
			return found != null || transform.parent == null ? found : transform.parent.gameObject.GetComponentInParent<T>();
		}

		public T GetComponentInChildren<T>(bool includeInactive = false) {
			if (!includeInactive && !activeInHierarchy) {
				return default;
			}
			T found = GetComponent<T>();
			foreach (Transform child in transform) {
				if (found == null) {
					found = child.gameObject.GetComponentInChildren<T>(includeInactive);
				}
			}
			return found;
		}

		/// <summary>
		/// A name that no behaviour has is ignored here, while Unity's SendMessage, under its
		/// default RequireReceiver option, logs an error.
		/// </summary>
		public void SendMessage(string method) {
			foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToList()) {
				EngineLoop.Call(behaviour, method);
			}
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public Transform transform => gameObject.transform;
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);
		public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
		public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
	}

	public class MonoBehaviour : Component {
		internal bool awoken, started;

		/// <summary>Calls the method of that name after delay seconds, as long as this is not destroyed.</summary>
		public void Invoke(string method, float delay) => EngineLoop.After(delay, () => {
			if (this) {
				EngineLoop.Call(this, method);
			}
		});
	}

	public class Animator : Component {
		readonly Dictionary<string, bool> bools = new();
		readonly List<(string trigger, float seconds, string method)> events = new();

		public void SetBool(string name, bool value) => bools[name] = value;
		public bool GetBool(string name) => bools.GetValueOrDefault(name);

		/// <summary>No transition consumes a trigger here, so it stays set and GetBool reads it.</summary>
		public void SetTrigger(string name) {
			bools[name] = true;
			foreach (var (trigger, seconds, method) in events.Where(e => e.trigger == name)) {
				EngineLoop.After(seconds, () => gameObject.SendMessage(method));
			}
		}

		/// <summary>Stands in for an event on the clip that the trigger starts.</summary>
		public void AddEvent(string trigger, float seconds, string method) => events.Add((trigger, seconds, method));
	}

	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

	public class Canvas : Component {
		public RenderMode renderMode;
		public Camera worldCamera;
	}

	public class Camera : Component {
	}

	/// <summary>Nothing is simulated: the system only knows whether it plays.</summary>
	public class ParticleSystem : Component {
		public bool isPlaying { get; private set; }
		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
		public void Clear() { }
	}
}
