/*
 * Holds a snapshot of a Unity Touch in public, editable fields. The first constructor or
 * importTouch copies a real touch in, and the parameterless constructor builds an empty one.
 */
using UnityEngine;
using System.Linq.Expressions;
using Debug = UnityEngine.Debug;

public class TouchWrap
{
	private Touch touch;
	public int fingerId;
	public Vector2 deltaPosition;
	public Vector2 position;
	public TouchPhase phase;
	public int tapCount;
	public float deltaTime;

	public TouchWrap(Touch touchConvert)
	{
		touch = touchConvert;
		fingerId = touchConvert.fingerId;
		deltaPosition = touch.deltaPosition;
		deltaTime = touch.deltaTime;
		position = touch.position;
		phase = touch.phase;
		tapCount = touch.tapCount;
	}

	public TouchWrap()
	{
		touch = new Touch();
		// -1 instead of the default Touch's 0 marks this wrapper as empty.
		fingerId = -1;
		deltaPosition = touch.deltaPosition;
		deltaTime = touch.deltaTime;
		position = touch.position;
		phase = touch.phase;
		tapCount = touch.tapCount;
	}

	/// <summary>
	/// Overwrites every field, including any edits, so one instance can be reused for each new
	/// touch.
	/// </summary>
	public void importTouch(Touch inp)
	{
		touch = inp;
		fingerId = inp.fingerId;
		deltaPosition = touch.deltaPosition;
		deltaTime = touch.deltaTime;
		position = touch.position;
		phase = touch.phase;
		tapCount = touch.tapCount;

	}

}
