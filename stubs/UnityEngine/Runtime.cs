// Stand-in for the Unity engine: Time, Application, PlayerPrefs and Debug.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	// Fixed frames of 1/30 s; time and deltaTime are scaled by timeScale.
	public static class Time
	{
		internal const float frame = 1f / 30f;
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float timeScale = 1f;
		public static int frameCount { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
	}

	public static class Application
	{
		internal static int loadRequest = -1;
		/// <summary>
		/// Both values are fixed here; in Unity isPlaying is false outside play mode and isEditor
		/// is true inside the editor.
		/// </summary>
		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }
		public static bool isLoadingLevel { get; internal set; }

		// Loads at the end of the frame.
		public static void LoadLevel(int index) { loadRequest = index; }

		/// <summary>
		/// Prints the address to the console instead of opening it, as Unity does.
		/// </summary>
		public static void OpenURL(string url) { Console.WriteLine("open url: " + url); }
	}

	// Kept as "key<TAB>value" lines in Host.prefsFile; written on each change.
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;
		static string loadedFrom;

		static Dictionary<string, string> Values()
		{
			if (values != null && loadedFrom == Host.prefsFile) return values;
			values = new Dictionary<string, string>();
			loadedFrom = Host.prefsFile;
			if (File.Exists(loadedFrom))
				foreach (string line in File.ReadAllLines(loadedFrom))
				{
					int tab = line.IndexOf('\t');
					if (tab > 0) values[line.Substring(0, tab)] = line.Substring(tab + 1);
				}
			return values;
		}

		internal static void Reload() { values = null; }

		public static int GetInt(string key) { return GetInt(key, 0); }

		public static int GetInt(string key, int defaultValue)
		{
			string v;
			int i;
			return Values().TryGetValue(key, out v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out i) ? i : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Values()[key] = value.ToString(CultureInfo.InvariantCulture);
			var lines = new List<string>();
			foreach (KeyValuePair<string, string> kv in values) lines.Add(kv.Key + "\t" + kv.Value);
			File.WriteAllLines(loadedFrom, lines);
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
	}
}
