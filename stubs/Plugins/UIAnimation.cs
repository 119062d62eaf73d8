// Stand-in for the UI toolkit plug-in: sprite animations over scaled time, their eases, and screen-relative positions.
using System;
using System.Collections;
using UnityEngine;

public class UIAnimation
{
	readonly float duration;
	readonly Func<float, float> ease;
	readonly Action<float> apply;
	bool running = true;
	internal bool stopped;

	internal UIAnimation(UIToolkit runner, float duration, Func<float, float> ease, Action<float> apply)
	{
		this.duration = duration;
		this.ease = ease;
		this.apply = apply;
		runner.StartCoroutine(run());
	}

	IEnumerator run()
	{
		for (float t = 0; t < duration - 0.0001f && !stopped; t += Time.deltaTime)
		{
			apply(ease(t / duration));
			yield return null;
		}
		if (!stopped) apply(1);
		running = false;
	}

	// Yielded by a coroutine: ends when the animation ends.
	public IEnumerator chain()
	{
		while (running) yield return null;
	}

	internal static float lerp(float a, float b, float e)
	{
		return e == 1 ? b : a + (b - a) * e;
	}
}

public static class Easing
{
	public static class Linear
	{
		public static float easeIn(float t) { return t; }
		public static float easeInOut(float t) { return t; }
	}
}

public enum UIxAnchor { Left, Right }
public enum UIyAnchor { Top, Bottom }

// Pixels from the left (x) or top (y) of the screen for a point a fraction of the screen (plus offset) in from the anchor edge.
public static class UIRelative
{
	public static float xPercentFrom(UIxAnchor anchor, float percent, float offset)
	{
		float x = percent * Screen.width + offset;
		return anchor == UIxAnchor.Left ? x : Screen.width - x;
	}

	public static float yPercentFrom(UIyAnchor anchor, float percent, float offset)
	{
		float y = percent * Screen.height + offset;
		return anchor == UIyAnchor.Top ? y : Screen.height - y;
	}
}
