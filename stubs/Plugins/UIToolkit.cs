// Stand-in for the UI toolkit plug-in: the UI root and the toolkits that hold screen-space sprites and press their buttons on touches.
using System.Collections.Generic;
using UnityEngine;

public class UI : MonoBehaviour
{
	static UIToolkit first;

	// The main toolkit: the first UIToolkit under the object named "UIToolkit".
	public static UIToolkit firstToolkit
	{
		get
		{
			if (!first)
			{
				GameObject root = GameObject.Find("UIToolkit");
				if (root) first = root.GetComponentInChildren<UIToolkit>();
			}
			return first;
		}
	}

	public bool isHD { get { return Screen.width >= 640; } }
}

public class UIToolkit : MonoBehaviour
{
	public static UIToolkit instance { get { return UI.firstToolkit; } }

	// Host-facing (not toolkit API): there is no texture atlas, so the host gives image sizes in pixels
	// by image name as the scripts write it ("muteSfx_1.png"); other images get defaultSize.
	public static Dictionary<string, Vector2> imageSizes = new Dictionary<string, Vector2>();
	public static Vector2 defaultSize = new Vector2(128, 64);

	// Host-facing: this toolkit's sprites in the order they were added.
	public readonly List<UISprite> sprites = new List<UISprite>();

	public UISprite addSprite(string image, int x, int y, int depth = 1)
	{
		return new UISprite(this, image, x, y, depth);
	}

	// A touch that begins on a visible button presses it (the nearest one, lowest zIndex); lifting the
	// finger inside its touch rect fires it.
	void Update()
	{
		for (int i = 0; i < Input.touchCount; i++)
		{
			Touch t = Input.GetTouch(i);
			float x = t.position.x, y = Screen.height - t.position.y;
			UISprite pressed = null;
			foreach (UISprite s in sprites)
				if (s.touchable && (t.phase == TouchPhase.Began
					? s.finger < 0 && !s.hidden && s.contains(x, y) && (pressed == null || s.zIndex <= pressed.zIndex)
					: s.finger == t.fingerId))
					pressed = s;
			if (pressed == null) continue;
			if (t.phase == TouchPhase.Began) pressed.finger = t.fingerId;
			bool inside = !pressed.hidden && pressed.contains(x, y);
			pressed.highlighted = inside;
			if (t.phase == TouchPhase.Ended || pressed.hidden)
			{
				pressed.finger = -1;
				pressed.highlighted = false;
				if (inside) pressed.touchUpInside();
			}
		}
	}
}
