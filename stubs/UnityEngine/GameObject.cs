// Stand-in for the Unity engine: game objects (components, activation, lookup by name).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal static readonly List<GameObject> all = new List<GameObject>();
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelf = true, keepOnLoad;
		public int layer;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			all.Add(this);
			AddComponent(typeof(Transform), false);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return (Transform)components[0]; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		// Unity 3: per object. Deactivating stops the coroutines of its behaviours; the first
		// activation wakes behaviours that were added while inactive.
		public bool active
		{
			get { return activeSelf; }
			set
			{
				if (activeSelf == value) return;
				activeSelf = value;
				var list = new List<MonoBehaviour>();
				foreach (Component c in components) if (c is MonoBehaviour) list.Add((MonoBehaviour)c);
				if (value) Host.AwakeNew(list);
				else foreach (MonoBehaviour b in list) b.StopAllCoroutines();
			}
		}

		// Calls the method by name on every enabled script of this object, if it is active.
		internal void Message(string method, object arg)
		{
			if (!activeSelf || destroyed) return;
			foreach (Component c in components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null && b.enabled && !b.destroyed) b.Call(method, arg);
			}
		}

		public static GameObject Find(string name)
		{
			// The name is matched whole; a name with '/' is not followed as a path down the
			// hierarchy, as Unity's Find does.
			foreach (GameObject g in all) if (g.activeSelf && !g.destroyed && g.name == name) return g;
			return null;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T), true); }

		public Component AddComponent(string className)
		{
			Type t = TypeNamed(className);
			if (t == null) throw new ArgumentException("no component class named " + className);
			return AddComponent(t, true);
		}

		internal Component AddComponent(Type type, bool awake)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null)
			{
				MonoBehaviour.all.Add(b);
				if (awake) Host.AwakeNew(new List<MonoBehaviour> { b });
			}
			return c;
		}

		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

		public Component GetComponent(string type)
		{
			Type t = TypeNamed(type);
			return t == null ? null : GetComponent(t);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
			return null;
		}

		// Unity 3: components on inactive objects are left out (each object's own flag counts).
		public T GetComponentInChildren<T>() where T : Component
		{
			T[] found = GetComponentsInChildren<T>();
			return found.Length > 0 ? found[0] : null;
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			var list = new List<T>();
			Collect(transform, list);
			return list.ToArray();
		}

		static void Collect<T>(Transform t, List<T> list) where T : Component
		{
			if (t.gameObject.activeSelf)
				foreach (Component c in t.gameObject.components) if (c is T) list.Add((T)c);
			foreach (Transform child in t.children) Collect(child, list);
		}

		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

		// Class name to component type, searched in every loaded assembly.
		internal static Type TypeNamed(string name)
		{
			Type found;
			if (types.TryGetValue(name, out found)) return found;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] ts;
				try { ts = a.GetTypes(); } catch (ReflectionTypeLoadException e) { ts = e.Types; }
				foreach (Type t in ts)
					if (t != null && t.Name == name && typeof(Component).IsAssignableFrom(t)) found = t;
				if (found != null) break;
			}
			return types[name] = found;
		}
	}
}
