// The host's commands: time, touches and device turns in, the screen out.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;

public static class Commands
{
	/// <summary>
	/// Numbers are read with the invariant culture, so "0.5" parses the same under any system
	/// locale.
	/// </summary>
	static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	public static void Run(string line, TextWriter output)
	{
		// A null separator array splits on any whitespace and empty entries are dropped, so blank
		// lines and lines starting with # do nothing.
		string[] a = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (a.Length == 0 || a[0].StartsWith("#")) return;
		switch (a[0])
		{
			case "wait":
				// Seconds become frames at 30 per second, rounded: "wait 0.5" runs 15 frames, and
				// a zero or negative time runs none.
				for (int n = (int)Math.Round(F(a[1]) * 30); n > 0; n--) Host.Frame();
				break;
			case "down": Host.TouchDown(int.Parse(a[1]), F(a[2]), F(a[3])); break;
			case "move": Host.TouchMove(int.Parse(a[1]), F(a[2]), F(a[3])); break;
			case "up": Host.TouchUp(int.Parse(a[1])); break;
			// The orientation name is matched ignoring case, so "portrait" works as well as
			// "Portrait".
			case "orient": Host.Orient((DeviceOrientation)Enum.Parse(typeof(DeviceOrientation), a[1], true)); break;
			case "screen": Print(output); break;
			default: output.WriteLine("unknown command: " + line); break;
		}
	}

	/// <summary>
	/// Reflection reaches the renderer's private list of text data, which Print walks to list the
	/// texts shown.
	/// </summary>
	static readonly FieldInfo textData = typeof(TextRenderer).GetField("m_data", BindingFlags.NonPublic | BindingFlags.Instance);

	// The scene, visible UI sprites (image, x and y from the top-left, width, height), the texts shown,
	// the listener's mute and the sounds playing.
	static void Print(TextWriter o)
	{
		o.WriteLine("scene " + Scenes.current + " " + Screen.orientation);
		List<string> playing = new List<string>();
		foreach (GameObject g in Host.objects.ToArray())
		{
			if (!g) continue;
			UIToolkit kit = g.GetComponent<UIToolkit>();
			if (kit != null)
				foreach (UISprite s in kit.sprites)
					if (!s.hidden && s.alpha > 0)
					{
						// With a negative scale the position is the right or lower edge, so min(0,
						// w) moves it back: x 100, width 50, scale -1 gives w -50 and prints x 50,
						// width 50.
						float w = s.width * s.localScale.x, h = s.height * s.localScale.y; // a negative scale mirrors to the left/up
						o.WriteLine("sprite {0} {1} {2} {3} {4}", s.image.Replace(".png", ""), N(s.position.x + Math.Min(0, w)),
							N(-s.position.y + Math.Min(0, h)), N(Math.Abs(w)), N(Math.Abs(h)));
					}
			TextRenderer tr = g.GetComponent<TextRenderer>();
			if (tr != null && g.active && tr.visible)
				foreach (TextRendererData d in (List<TextRendererData>)textData.GetValue(tr))
					foreach (TextRendererDataTextInstance t in d.txtList)
						if (t.quads > 0) o.WriteLine("text \"" + t.text + "\"");
			AudioSource a = g.GetComponent<AudioSource>();
			if (a != null && a.isPlaying)
			{
				Transform p = g.transform.parent;
				// Sounds of the SfxManager, or with no parent, print their own name; voice sources
				// print with their set, such as "News_01".
				playing.Add(p == null || p.GetComponent<SfxManager>() != null ? g.name : p.name + "_" + g.name);
			}
		}
		o.WriteLine("muted " + (AudioListener.volume == 0 || AudioListener.pause ? "yes" : "no"));
		o.WriteLine("playing " + string.Join(" ", playing));
	}

	static string N(float v) { return Math.Round(v, 1).ToString(CultureInfo.InvariantCulture); }
}
