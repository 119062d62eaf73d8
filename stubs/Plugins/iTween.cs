// Stand-in for the tween plug-in: tweens of a value, renderer alpha, position, scale and a position shake over scaled
// time, with update and complete callbacks called by method name on their target object.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { easeOutCubic, easeInBounce, easeInOutCirc, easeOutBounce }

	static readonly List<iTween> tweens = new List<iTween>();
	static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

	Dictionary<string, object> args;
	string kind;
	float time, delay, elapsed;
	Func<float, float> ease;
	bool started, done;
	Vector3 v0, v1;
	Renderer[] renderers;
	float[] alpha0;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable h = new Hashtable();
		// With an odd count the last argument is dropped here, whereas iTween logs an error and
		// returns null.
		for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
		return h;
	}

	public static void ValueTo(GameObject target, Hashtable args) { launch(target, args, "value"); }
	public static void FadeTo(GameObject target, Hashtable args) { launch(target, args, "fade"); }
	public static void MoveTo(GameObject target, Hashtable args) { launch(target, args, "move"); }
	public static void ScaleTo(GameObject target, Hashtable args) { launch(target, args, "scale"); }
	public static void ShakePosition(GameObject target, Hashtable args) { launch(target, args, "shake"); }

	// Ends tweens without calling oncomplete.
	public static void Stop()
	{
		foreach (iTween t in tweens.ToArray()) t.end();
	}

	public static void Stop(GameObject target)
	{
		foreach (iTween t in tweens.ToArray()) if (t && t.gameObject == target) t.end();
	}

	static void launch(GameObject target, Hashtable h, string kind)
	{
		tweens.RemoveAll(t => !t);
		Dictionary<string, object> args = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
		foreach (DictionaryEntry e in h) args[e.Key.ToString()] = e.Value;
		// A new tween replaces one of the same kind on the same object (for values: with the same onupdate).
		foreach (iTween t in tweens.ToArray())
			if (t.gameObject == target && t.kind == kind && (kind != "value" || Equals(t.get("onupdate"), get(args, "onupdate"))))
				t.end();
		iTween tw = target.AddComponent<iTween>();
		tw.kind = kind;
		tw.args = args;
		tw.time = tw.num("time", 1);
		tw.delay = tw.num("delay", 0);
		tw.ease = easing(tw.get("easetype"));
		tweens.Add(tw);
	}

	void Update()
	{
		if (done) return;
		if (delay > 0 && (delay -= Time.deltaTime) > 0) return;
		if (!started) begin();
		elapsed += Time.deltaTime;
		float p = elapsed >= time - 0.0001f ? 1 : elapsed / time;
		object value = apply(p >= 1 ? 1 : ease(p), p >= 1);
		// Value tweens pass their value and other kinds pass null; onupdateparams is never read
		// here, whereas iTween passes it to onupdate for tweens that are not value tweens.
		call("onupdate", value);
		if (p >= 1)
		{
			end();
			call("oncomplete", get("oncompleteparams"));
		}
	}

	// Start values are taken when the tween starts, after its delay.
	void begin()
	{
		started = true;
		if (kind == "fade")
		{
			renderers = GetComponentsInChildren<Renderer>();
			alpha0 = new float[renderers.Length];
			for (int i = 0; i < renderers.Length; i++)
				if (renderers[i].material != null) alpha0[i] = renderers[i].material.color.a;
		}
		else if (kind == "move")
		{
			// Only x, y and z set the target here; iTween also reads position, path, islocal and
			// speed for a move.
			v0 = v1 = transform.position;
			if (args.ContainsKey("x")) v1.x = num("x", 0);
			if (args.ContainsKey("y")) v1.y = num("y", 0);
			if (args.ContainsKey("z")) v1.z = num("z", 0);
		}
		else if (kind == "scale")
		{
			v0 = transform.localScale;
			// Only a Vector3 under scale is read here; iTween also takes a Transform there, or
			// separate x, y and z.
			v1 = (Vector3)get("scale");
		}
		else if (kind == "shake")
		{
			v0 = transform.position;
			v1 = (Vector3)get("amount");
		}
	}

	object apply(float e, bool last)
	{
		switch (kind)
		{
			case "value":
				return lerp(get("from"), get("to"), e);
			case "fade":
				for (int i = 0; i < renderers.Length; i++)
				{
					Material m = renderers[i] ? renderers[i].material : null;
					if (m == null) continue;
					Color c = m.color;
					c.a = f(alpha0[i], num("alpha", 0), e);
					m.color = c;
				}
				break;
			case "move":
				transform.position = (Vector3)lerp(v0, v1, e);
				break;
			case "scale":
				transform.localScale = (Vector3)lerp(v0, v1, e);
				break;
			case "shake":
				transform.position = last ? v0 : new Vector3(v0.x + UnityEngine.Random.Range(-v1.x, v1.x),
					v0.y + UnityEngine.Random.Range(-v1.y, v1.y), v0.z + UnityEngine.Random.Range(-v1.z, v1.z));
				break;
		}
		return null;
	}

	void end()
	{
		done = true;
		tweens.Remove(this);
		if (this) Destroy(this);
	}

	object get(string key) { return get(args, key); }

	static object get(Dictionary<string, object> args, string key)
	{
		object v;
		return args.TryGetValue(key, out v) ? v : null;
	}

	float num(string key, float otherwise)
	{
		object v = get(key);
		return v == null ? otherwise : Convert.ToSingle(v);
	}

	// Calls the method named by args[key] on args[key + "target"] (default: this tween's object), as a message:
	// on every behaviour of that object that has it, with the value if the method takes one.
	void call(string key, object value)
	{
		string method = get(key) as string;
		if (method == null) return;
		GameObject target = get(key + "target") as GameObject;
		if (!target) target = gameObject;
		if (!target) return;
		foreach (MonoBehaviour b in target.GetComponentsInChildren<MonoBehaviour>())
		{
			if (b.gameObject != target) continue;
			MethodInfo m = find(b.GetType(), method);
			if (m == null) continue;
			try { m.Invoke(b, m.GetParameters().Length == 0 ? null : new object[] { value }); }
			catch (TargetInvocationException ex) { ExceptionDispatchInfo.Capture(ex.InnerException).Throw(); }
		}
	}

	static MethodInfo find(Type type, string name)
	{
		string id = type.FullName + ":" + name;
		MethodInfo found;
		if (methods.TryGetValue(id, out found)) return found;
		for (Type t = type; t != null && found == null; t = t.BaseType)
			foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (m.Name == name && m.GetParameters().Length <= 1) { found = m; break; }
		methods[id] = found;
		return found;
	}

	static float f(float a, float b, float e)
	{
		return e == 1 ? b : a + (b - a) * e;
	}

	static object lerp(object a, object b, float e)
	{
		if (a is Vector3)
		{
			Vector3 p = (Vector3)a, q = (Vector3)b;
			return new Vector3(f(p.x, q.x, e), f(p.y, q.y, e), f(p.z, q.z, e));
		}
		if (a is Color)
		{
			Color p = (Color)a, q = (Color)b;
			return new Color(f(p.r, q.r, e), f(p.g, q.g, e), f(p.b, q.b, e), f(p.a, q.a, e));
		}
		return f(Convert.ToSingle(a), Convert.ToSingle(b), e);
	}

	static Func<float, float> easing(object type)
	{
		EaseType t;
		if (type is EaseType) t = (EaseType)type;
		else if (!(type is string) || !Enum.TryParse((string)type, true, out t)) return p => p;
		switch (t)
		{
			case EaseType.easeOutCubic: return p => { p -= 1; return p * p * p + 1; };
			case EaseType.easeInBounce: return p => 1 - bounce(1 - p);
			case EaseType.easeOutBounce: return bounce;
			default: return p => p < 0.5f
				? (1 - (float)Math.Sqrt(1 - 4 * p * p)) / 2
				: ((float)Math.Sqrt(1 - (2 * p - 2) * (2 * p - 2)) + 1) / 2;
		}
	}

	static float bounce(float p)
	{
		if (p < 1 / 2.75f) return 7.5625f * p * p;
		if (p < 2 / 2.75f) { p -= 1.5f / 2.75f; return 7.5625f * p * p + 0.75f; }
		if (p < 2.5f / 2.75f) { p -= 2.25f / 2.75f; return 7.5625f * p * p + 0.9375f; }
		p -= 2.625f / 2.75f;
		return 7.5625f * p * p + 0.984375f;
	}
}
