// Stand-in for the Unity engine: base object (null once destroyed), Destroy, Instantiate, DontDestroyOnLoad.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
#pragma warning disable 660, 661
	public class Object
	{
		string _name = "";
		internal bool destroyed;
		internal static readonly List<Object> toDestroy = new List<Object>();

		public virtual string name { get { return _name; } set { _name = value; } }

		public static bool operator ==(Object a, Object b)
		{
			bool an = (object)a == null || a.destroyed, bn = (object)b == null || b.destroyed;
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return o != null; }

		// Takes effect at the end of the frame (Host.Frame step 6).
		public static void Destroy(Object obj)
		{
			if (obj != null) toDestroy.Add(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			Component c = target as Component;
			GameObject g = c != null ? c.gameObject : target as GameObject;
			if (g != null) g.keepOnLoad = true;
		}

		public static Object Instantiate(Object original)
		{
			return Clone(original, null, Quaternion.identity);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Clone(original, position, rotation);
		}

		static Object Clone(Object original, Vector3? position, Quaternion rotation)
		{
			Component oc = original as Component;
			GameObject src = oc != null ? oc.gameObject : (GameObject)original;
			var map = new Dictionary<Object, Object>();
			GameObject copy = CopyTree(src, null, map);
			copy.name = src.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> kv in map)
				if (kv.Key is Component) CopyFields((Component)kv.Key, (Component)kv.Value, map);
			if (position.HasValue) { copy.transform.position = position.Value; copy.transform.rotation = rotation; }
			var made = new List<MonoBehaviour>();
			foreach (Object o in map.Values) if (o is MonoBehaviour) made.Add((MonoBehaviour)o);
			Host.AwakeNew(made);
			return map[original];
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			var g = new GameObject(src.name);
			g.activeSelf = src.activeSelf;
			g.layer = src.layer;
			map[src] = g;
			Transform st = src.transform, t = g.transform;
			map[st] = t;
			t.SetParentLocal(parent);
			t.localPosition = st.localPosition;
			t.localRotation = st.localRotation;
			t.localScale = st.localScale;
			for (int i = 1; i < src.components.Count; i++)
			{
				Component c = src.components[i];
				if (c.destroyed) continue;
				map[c] = g.AddComponent(c.GetType(), false);
			}
			foreach (Transform child in st.children.ToArray())
				if (!child.destroyed) CopyTree(child.gameObject, t, map);
			return g;
		}

		// Engine components: every field below Component, shallow. Game components: what the engine
		// serializes (public fields of serializable types), arrays and lists copied. References into
		// the copied tree point to the copy. [NonSerialized] fields keep their initial values.
		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			if (from is Behaviour) ((Behaviour)to).enabled = ((Behaviour)from).enabled;
			Assembly engine = typeof(Object).Assembly;
			for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
			{
				if (t == typeof(Transform) || t == typeof(MonoBehaviour) || t == typeof(Behaviour)) continue;
				bool game = t.Assembly != engine;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// Unlike Unity, private fields marked SerializeField are not copied and fields
					// of custom serializable classes are skipped, while any struct is copied
					// whole, marked serializable or not.
					if (f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if (!game) f.SetValue(to, Remap(f.GetValue(from), map));
					else if (f.IsPublic && !f.IsInitOnly && Serializable(f.FieldType)) f.SetValue(to, CopyValue(f.GetValue(from), map));
				}
			}
		}

		static bool Serializable(Type t)
		{
			if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t);
		}

		static object CopyValue(object v, Dictionary<Object, Object> map)
		{
			Array a = v as Array;
			if (a != null)
			{
				Array n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(Remap(a.GetValue(i), map), i);
				return n;
			}
			IList l = v as IList;
			if (l != null)
			{
				IList n = (IList)Activator.CreateInstance(v.GetType());
				foreach (object e in l) n.Add(Remap(e, map));
				return n;
			}
			return Remap(v, map);
		}

		static object Remap(object v, Dictionary<Object, Object> map)
		{
			Object o = v as Object, r;
			return o != null && map.TryGetValue(o, out r) ? r : v;
		}

		// Destroys now: a GameObject with its children and components, or one component.
		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			GameObject g = obj as GameObject;
			Component c = obj as Component;
			if (g != null)
			{
				foreach (Transform child in g.transform.children.ToArray()) DestroyNow(child.gameObject);
				g.transform.SetParentLocal(null);
				foreach (Component k in g.components) k.destroyed = true;
			}
			else if (c != null)
			{
				// Returns silently here, where Unity also leaves the Transform in place but logs
				// an error that it cannot be destroyed.
				if (c is Transform) return;
				c.gameObject.components.Remove(c);
			}
			obj.destroyed = true;
		}
	}
#pragma warning restore 660, 661

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		/// <summary>
		/// The type argument is dropped, whereas Unity's attribute keeps it so that adding the
		/// component also adds the required one.
		/// </summary>
		public RequireComponent(Type requiredComponent) { }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) { }
	}
}
