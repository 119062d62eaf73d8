// Stand-in for the Unity engine: components, behaviours, scripts (messages by name, coroutines, Invoke).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }

		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
		public T GetComponentInChildren<T>() where T : Component { return gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() where T : Component { return gameObject.GetComponentsInChildren<T>(); }
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// A plain field here, so switching it calls neither OnEnable nor OnDisable, which Unity
		/// calls whenever enabled changes.
		/// </summary>
		public bool enabled = true;
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	// A running coroutine: a stack of iterators (a yielded IEnumerator runs nested) and what it waits for.
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly string name;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal Coroutine waitFor;
		internal float until;
		internal int frame;
		internal bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			this.owner = owner;
			this.name = name;
			stack.Push(routine);
		}

		internal bool Due { get { return Time.frameCount > frame && Time.time >= until && (waitFor == null || waitFor.done); } }

		// Runs until the next yield.
		internal void Step()
		{
			waitFor = null;
			until = 0;
			try
			{
				while (!done)
				{
					IEnumerator top = stack.Peek();
					if (!top.MoveNext())
					{
						stack.Pop();
						done = stack.Count == 0;
						continue;
					}
					if (done) break;
					object y = top.Current;
					if (y is IEnumerator) { stack.Push((IEnumerator)y); continue; }
					frame = Time.frameCount;
					WaitForSeconds w = y as WaitForSeconds;
					if (w != null) until = Time.time + w.seconds;
					waitFor = y as Coroutine;
					return;
				}
			}
			catch { done = true; throw; }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal static readonly List<MonoBehaviour> all = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> routines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal bool awoken, started;

		public static void print(object message) { Debug.Log(message); }

		public Coroutine StartCoroutine(IEnumerator routine) { return Begin(routine, null); }

		public Coroutine StartCoroutine(string methodName) { return Begin((IEnumerator)Call(methodName, null), methodName); }

		Coroutine Begin(IEnumerator routine, string name)
		{
			if (routine == null) return null;
			if (!gameObject.activeSelf)
			{
				Debug.Log("Coroutine couldn't be started because the game object '" + gameObject.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine(this, routine, name);
			routines.Add(co);
			co.Step();
			return co;
		}

		// Stops the coroutines that were started with this method name.
		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine co in routines) if (co.owner == this && co.name == methodName) co.done = true;
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine co in routines) if (co.owner == this) co.done = true;
		}

		public void Invoke(string methodName, float time)
		{
			invokes.Add(new Invocation { owner = this, method = methodName, at = Time.time + time, frame = Time.frameCount });
		}

		// Coroutines and Invokes that are due (Host.Frame step 4).
		internal static void RunDue()
		{
			foreach (Coroutine co in routines.ToArray())
			{
				// Only destruction of the owner ends a coroutine here, while Unity also stops a
				// behaviour's coroutines when its game object is deactivated.
				if (co.owner.destroyed) co.done = true;
				else if (!co.done && co.Due) co.Step();
			}
			routines.RemoveAll(co => co.done);
			foreach (Invocation i in invokes.ToArray())
				if (i.owner.destroyed || (Time.frameCount > i.frame && Time.time >= i.at))
				{
					invokes.Remove(i);
					if (!i.owner.destroyed) i.owner.Call(i.method, null);
				}
		}

		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();
		static readonly HashSet<MethodInfo> withArg = new HashSet<MethodInfo>();

		// A method by name on the script's class or its bases, private ones included; 0 or 1 parameter.
		internal static MethodInfo Method(Type type, string name)
		{
			Dictionary<string, MethodInfo> byName;
			if (!methods.TryGetValue(type, out byName)) methods[type] = byName = new Dictionary<string, MethodInfo>();
			MethodInfo m;
			if (byName.TryGetValue(name, out m)) return m;
			for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					int n = mi.GetParameters().Length;
					if (mi.Name != name || n > 1) continue;
					if (n == 1) withArg.Add(mi);
					m = mi;
					break;
				}
			return byName[name] = m;
		}

		// Calls the method if the script has it; exceptions from game code pass through unwrapped.
		internal object Call(string name, object arg)
		{
			MethodInfo m = Method(GetType(), name);
			if (m == null) return null;
			return m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, withArg.Contains(m) ? new object[] { arg } : null, null);
		}
	}

	sealed class Invocation
	{
		internal MonoBehaviour owner;
		internal string method;
		internal float at;
		internal int frame;
	}
}
