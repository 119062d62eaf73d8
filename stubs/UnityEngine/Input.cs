// Stand-in for the Unity engine: touch input, device orientation, screen and the iPhone keyboard settings.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended }

	public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }

	public enum ScreenOrientation { Portrait, LandscapeLeft, LandscapeRight }

	public struct Touch
	{
		internal int id, taps;
		internal Vector2 pos, delta;
		internal TouchPhase ph;
		public int fingerId { get { return id; } }
		public Vector2 position { get { return pos; } }
		public Vector2 deltaPosition { get { return delta; } }
		public float deltaTime { get { return Time.frame; } }
		public TouchPhase phase { get { return ph; } }
		public int tapCount { get { return taps; } }
	}

	// Touches of the current frame, in finger-down order; the host feeds them through Host.Touch*.
	public static class Input
	{
		internal static Touch[] current = new Touch[0];
		public static DeviceOrientation deviceOrientation { get; internal set; } = DeviceOrientation.Portrait;
		public static int touchCount { get { return current.Length; } }
		public static Touch GetTouch(int index) { return current[index]; }
	}

	// Stays 640 x 960 in every orientation (the game lays out its UI for that size).
	public static class Screen
	{
		public static int width { get { return 640; } }
		public static int height { get { return 960; } }
		public static ScreenOrientation orientation { get; set; }
	}

	public static class iPhoneKeyboard
	{
		public static bool autorotateToPortrait { get; set; }
		public static bool autorotateToPortraitUpsideDown { get; set; }
		public static bool autorotateToLandscapeLeft { get; set; }
		public static bool autorotateToLandscapeRight { get; set; }
	}
}
