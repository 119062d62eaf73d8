// Stand-in for the UI toolkit plug-in: sprites, buttons and toggle buttons in screen space.
// position/localPosition is the top-left corner as (x, -y, z) with y in pixels down from the top of the screen.
using System;
using UnityEngine;

public class UISprite
{
	public UIToolkit manager { get; private set; }
	public GameObject client { get; private set; }
	public Transform parent { get { return client.transform.parent; } }
	public Vector3 position { get; set; }
	public Vector3 localPosition { get { return position; } set { position = value; } }
	public Vector3 localScale = Vector3.one;
	public float zIndex;
	public float width { get; private set; }
	public float height { get; private set; }
	// Host-facing: the sprite's alpha (set by its animations) and the image it shows now.
	public float alpha { get; private set; }
	public virtual string image { get { return img; } }

	readonly string img;
	bool isHidden;
	UIAnimation alphaAnim, positionAnim;
	internal bool touchable, highlighted;
	internal int finger = -1;
	internal UIEdgeOffsets touchOffsets;

	internal UISprite(UIToolkit manager, string image, int x, int y, int depth)
	{
		this.manager = manager;
		img = image;
		alpha = 1;
		zIndex = depth;
		client = new GameObject(image);
		client.transform.parent = manager.transform;
		position = new Vector3(x, -y, depth);
		initializeSize();
		updateTransform();
		manager.sprites.Add(this);
	}

	public bool hidden
	{
		get { return isHidden; }
		set { isHidden = value; client.active = !value; }
	}

	public void setSize(float width, float height)
	{
		this.width = width;
		this.height = height;
	}

	public void initializeSize()
	{
		Vector2 size;
		if (!UIToolkit.imageSizes.TryGetValue(img, out size)) size = UIToolkit.defaultSize;
		setSize(size.x, size.y);
	}

	public void updateTransform()
	{
		client.transform.localPosition = position;
		client.transform.localScale = localScale;
	}

	public void positionFromTopLeft(float percentFromTop, float percentFromLeft)
	{
		position = new Vector3(percentFromLeft * Screen.width, -percentFromTop * Screen.height, position.z);
		updateTransform();
	}

	public UIAnimation alphaFrom(float duration, float start, Func<float, float> ease)
	{
		return alphaFromTo(duration, start, alpha, ease);
	}

	public UIAnimation alphaFromTo(float duration, float start, float target, Func<float, float> ease)
	{
		if (alphaAnim != null) alphaAnim.stopped = true;
		alphaAnim = new UIAnimation(manager, duration, ease, e => alpha = UIAnimation.lerp(start, target, e));
		return alphaAnim;
	}

	public UIAnimation positionFromTo(float duration, Vector3 start, Vector3 target, Func<float, float> ease)
	{
		if (positionAnim != null) positionAnim.stopped = true;
		positionAnim = new UIAnimation(manager, duration, ease, e =>
		{
			position = new Vector3(UIAnimation.lerp(start.x, target.x, e), UIAnimation.lerp(start.y, target.y, e), UIAnimation.lerp(start.z, target.z, e));
			updateTransform();
		});
		return positionAnim;
	}

	// Touch rect: the sprite's rect (scaled from its top-left corner) grown by the touch offsets.
	internal bool contains(float x, float y)
	{
		float left = position.x, top = -position.y, w = width * localScale.x, h = height * localScale.y, g = touchOffsets.size;
		if (w < 0) { left += w; w = -w; }
		if (h < 0) { top += h; h = -h; }
		// Touch offsets widen this rect whether or not the sprite is highlighted here; in the
		// toolkit, highlightedTouchOffsets apply only while the sprite is highlighted.
		return x >= left - g && x <= left + w + g && y >= top - g && y <= top + h + g;
	}

	internal virtual void touchUpInside() { }
}

public struct UIEdgeOffsets
{
	internal readonly int size;

	public UIEdgeOffsets(int size)
	{
		this.size = size;
	}
}

public class UIButton : UISprite
{
	readonly string downImage;
	public event Action<UIButton> onTouchUpInside;

	UIButton(string up, string down, int x, int y) : base(UI.firstToolkit, up, x, y, 1)
	{
		downImage = down;
		touchable = true;
	}

	public static UIButton create(string up, string down, int x, int y)
	{
		return new UIButton(up, down, x, y);
	}

	public UIEdgeOffsets highlightedTouchOffsets { get { return touchOffsets; } set { touchOffsets = value; } }
	public override string image { get { return highlighted ? downImage : base.image; } }

	internal override void touchUpInside()
	{
		if (onTouchUpInside != null) onTouchUpInside(this);
	}
}

public class UIToggleButton : UISprite
{
	readonly string selectedImage, highlightedImage;
	public bool selected;
	public event Action<UIToggleButton, bool> onToggle;

	UIToggleButton(string normal, string selectedImage, string highlightedImage, int x, int y) : base(UI.firstToolkit, normal, x, y, 1)
	{
		this.selectedImage = selectedImage;
		this.highlightedImage = highlightedImage;
		touchable = true;
	}

	public static UIToggleButton create(string normal, string selected, string highlighted, int x, int y)
	{
		return new UIToggleButton(normal, selected, highlighted, x, y);
	}

	public UIEdgeOffsets highlightedTouchOffsets { get { return touchOffsets; } set { touchOffsets = value; } }
	public override string image { get { return highlighted ? highlightedImage : selected ? selectedImage : base.image; } }

	internal override void touchUpInside()
	{
		selected = !selected;
		if (onToggle != null) onToggle(this, selected);
	}
}
