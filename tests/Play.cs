// Test helper: builds the scenes with the example host's code and drives them with its commands,
// with PlayerPrefs in a temporary file.
using System;
using System.IO;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

static class Play
{
	static Play() { Scenes.Register(); }

	// Loads scene N afresh; a restart keeps the PlayerPrefs of the run before.
	public static void Start(int scene = 0, bool restart = false)
	{
		if (!restart) Host.prefsFile = Path.GetTempFileName();
		Host.Reset();
		Host.LoadLevel(scene);
	}

	// Runs host commands, one a line; returns what they and the game printed.
	public static string Run(string commands)
	{
		StringWriter o = new StringWriter();
		TextWriter old = Console.Out;
		Console.SetOut(o);
		try { foreach (string line in commands.Split('\n')) Commands.Run(line, o); }
		finally { Console.SetOut(old); }
		return o.ToString();
	}

	// A finger tapping at X,Y (pixels from the bottom-left), then a short wait.
	public static string Tap(float x, float y) { return Run("down 0 " + x + " " + y + "\nwait 0.1\nup 0\nwait 0.2"); }
}
