// Host-facing part of the engine stand-in, not engine API: scenes, frames, touches, orientation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Host
	{
		static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
		static readonly List<MonoBehaviour> pendingAwake = new List<MonoBehaviour>();
		static readonly List<Finger> fingers = new List<Finger>();
		static bool building;

		public static string prefsFile = "PlayerPrefs.txt";
		public static List<GameObject> objects { get { return GameObject.all; } }

		public static void RegisterScene(int index, Action build) { scenes[index] = build; }

		// Destroys all but DontDestroyOnLoad objects, builds scene N, then wakes what the build made.
		public static void LoadLevel(int index)
		{
			Action build;
			if (!scenes.TryGetValue(index, out build)) throw new ArgumentException("no scene " + index);
			Application.isLoadingLevel = true;
			try
			{
				foreach (GameObject g in GameObject.all.ToArray())
					if (g.transform.parent == null && !g.keepOnLoad) Object.DestroyNow(g);
				Cleanup();
				building = true;
				try { build(); } finally { building = false; }
				var made = new List<MonoBehaviour>(pendingAwake);
				pendingAwake.Clear();
				AwakeNew(made);
			}
			finally { Application.isLoadingLevel = false; }
		}

		// Awake for new behaviours of active objects; held back while a scene is being built.
		internal static void AwakeNew(List<MonoBehaviour> list)
		{
			foreach (MonoBehaviour b in list)
			{
				if (building) pendingAwake.Add(b);
				else if (!b.destroyed && !b.awoken && b.gameObject.activeSelf)
				{
					b.awoken = true;
					b.Call("Awake", null);
				}
			}
		}

		public static void Frame()
		{
			Time.frameCount++;
			// Advances by the fixed frame length each frame, whereas Unity's realtimeSinceStartup
			// follows the real clock whatever the frame count.
			Time.realtimeSinceStartup += Time.frame;
			Time.deltaTime = Time.frame * Time.timeScale;
			Time.time += Time.deltaTime;
			UpdateTouches();
			List<MonoBehaviour> all = MonoBehaviour.all;
			for (int i = 0; i < all.Count; i++)
				if (!all[i].started && all[i].awoken && Live(all[i]))
				{
					all[i].started = true;
					all[i].Call("Start", null);
				}
			if (Time.deltaTime > 0)
			{
				// FixedUpdate and the physics step run once per frame with that frame's deltaTime,
				// whereas Unity runs them at its fixed timestep, which can be zero, one or several
				// times per frame.
				Send("FixedUpdate");
				Physics.Step(Time.deltaTime);
			}
			Send("Update");
			MonoBehaviour.RunDue();
			Send("LateUpdate");
			foreach (Object o in Object.toDestroy.ToArray()) Object.DestroyNow(o);
			Object.toDestroy.Clear();
			Cleanup();
			int level = Application.loadRequest;
			Application.loadRequest = -1;
			if (level >= 0) LoadLevel(level);
		}

		static bool Live(MonoBehaviour b) { return !b.destroyed && b.enabled && b.gameObject.activeSelf; }

		static void Send(string message)
		{
			foreach (MonoBehaviour b in MonoBehaviour.all.ToArray())
				if (b.started && Live(b)) b.Call(message, null);
		}

		static void Cleanup()
		{
			GameObject.all.RemoveAll(g => g.destroyed);
			MonoBehaviour.all.RemoveAll(b => b.destroyed);
		}

		public static void Reset()
		{
			foreach (GameObject g in GameObject.all.ToArray()) Object.DestroyNow(g);
			Cleanup();
			Object.toDestroy.Clear();
			MonoBehaviour.routines.Clear();
			MonoBehaviour.invokes.Clear();
			pendingAwake.Clear();
			building = false;
			Time.time = Time.deltaTime = Time.realtimeSinceStartup = 0;
			Time.frameCount = 0;
			Time.timeScale = 1;
			Application.loadRequest = -1;
			fingers.Clear();
			Input.current = new Touch[0];
			Input.deviceOrientation = DeviceOrientation.Portrait;
			Screen.orientation = ScreenOrientation.Portrait;
			PlayerPrefs.Reload();
		}

		// Touch positions in pixels from the bottom-left of the screen.
		public static void TouchDown(int finger, float x, float y)
		{
			Finger old = Get(finger);
			if (old != null && !old.up) fingers.Remove(old);
			fingers.Add(new Finger { id = finger, pos = new Vector2(x, y) });
		}

		public static void TouchMove(int finger, float x, float y)
		{
			Finger f = Get(finger);
			if (f != null) f.pos = new Vector2(x, y);
		}

		public static void TouchUp(int finger)
		{
			Finger f = Get(finger);
			if (f != null) f.up = true;
		}

		public static void Orient(DeviceOrientation o) { Input.deviceOrientation = o; }

		static Finger Get(int id) { return fingers.FindLast(f => f.id == id && !f.ended); }

		// Began on the first frame, then Moved (position changed) or Stationary, Ended after TouchUp.
		static void UpdateTouches()
		{
			fingers.RemoveAll(f => f.ended);
			var list = new List<Touch>();
			foreach (Finger f in fingers)
			{
				// tapCount is always 1 here, while Unity counts quick successive taps of the same
				// finger.
				var t = new Touch { id = f.id, taps = 1, pos = f.pos, delta = new Vector2(f.pos.x - f.last.x, f.pos.y - f.last.y) };
				if (!f.shown) { t.delta = new Vector2(0, 0); t.ph = TouchPhase.Began; }
				else if (f.up) t.ph = TouchPhase.Ended;
				else t.ph = t.delta.x != 0 || t.delta.y != 0 ? TouchPhase.Moved : TouchPhase.Stationary;
				f.ended = f.shown && f.up;
				f.shown = true;
				f.last = f.pos;
				list.Add(t);
			}
			Input.current = list.ToArray();
		}

		sealed class Finger
		{
			internal int id;
			internal Vector2 pos, last;
			internal bool shown, up, ended;
		}
	}
}
