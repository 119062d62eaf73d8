/*
 * Holds one frame's touch state as five finger slots indexed by clamped finger id, filled by
 * setFinger from Unity touches.
 */
using System.Collections;
using UnityEngine;

public class InputIOSFingers
{	
	public int count = 0;

  // -- all fingers
	public ArrayList fingers = new ArrayList();
  /// <summary>
  /// Shorthand for slot 0's position; it throws if reset has not filled the list yet.
  /// </summary>
  public Vector2 pos {
    get {
      return ((InputIOSFinger)fingers[0]).pos;
    }

  }

  public GameObject gameObject = null;

	/// <summary>
	/// setFinger indexes into the five fresh slots this creates, so it must run first and ids must
	/// be 0 to 4.
	/// </summary>
	public void reset() {
		count = 0;
		fingers = new ArrayList();
		for(int i = 0; i < 5; i++) {
			InputIOSFinger finger = new InputIOSFinger();
			fingers.Add(finger);
		}
	}

	public void setFinger(int id, Touch touch) {
		InputIOSFinger fing = (InputIOSFinger)fingers[id];
		
		fing.active = true;
		fing.delta = touch.deltaPosition;
		fing.pos = touch.position;
		fing.phase = touch.phase;
		fing.tapCount = touch.tapCount;
		
		if(touch.phase == TouchPhase.Began) {
			fing.posA = touch.position;
			fing.timeA = Time.time;
		} else if (touch.phase == TouchPhase.Ended) {
			fing.posB = touch.position;
			fing.timeB = Time.time;
		}

		
	}
}
