/*
 * Turns Unity touches into per-frame InputIOSFingers snapshots and fires registered callbacks when
 * finger slot 0 goes down or lifts. Each Update builds a fresh snapshot, runs plain click handlers
 * and then per-object click handlers whose BoxCollider the touch ray hits, and compares with the
 * previous snapshot in cache to detect a lift. Handler lists and cached state are static and
 * shared.
 */
using System;
using System.Collections;
using UnityEngine;

public class InputIOS : MonoBehaviour
{

	public delegate void fnDelegateMouseEvent(InputIOSFingers val);
	public static ArrayList m_fnCallsClick = new ArrayList();
	public static ArrayList m_fnCallsRelease = new ArrayList();

	public static ArrayList m_fnCallsGameObjectClick = new ArrayList();
	public static ArrayList m_fnCallsGameObjectRelease = new ArrayList();

	public static InputIOSFingers cache = null;
	private static Vector2 cachedMousePos = new Vector2(0f,0f);
	// The registered object the slot 0 touch began inside, kept until the finger lifts.
	private static GameObject touchObject = null;

	public static InputIOSFingers GetInputState() {
    InputIOSFingers state = new InputIOSFingers();
    state.reset();
		for(int i=0; i<Input.touchCount; i++) {
			Touch touch = Input.GetTouch(i);
			
			int fingerId = touch.fingerId;
			// Ids above 4 are clamped into slot 4 to fit the five slots, so several high ids
			// overwrite the same slot and the last one wins.
			fingerId = (int)Mathf.Min(fingerId, 4f);
			state.setFinger(fingerId, touch);
		}
		
		return state;
	}

	/// <summary>
	/// When slot 0 is idle this returns the last active position read through this property, or
	/// (0,0) before any.
	/// </summary>
	public static Vector2 MousePos {
		get {
			InputIOSFingers state = GetInputState();
			InputIOSFinger fing = (InputIOSFinger)state.fingers[0];
			if(fing.active) {
				cachedMousePos = fing.pos;
				return fing.pos;
			} else {
				return cachedMousePos;
			}
		}
	}

	// ***************  EVENTS for clicks  ****************
	public static void registerEventClick(fnDelegateMouseEvent fnCall) {
		m_fnCallsClick.Add(fnCall);
	}
	public static void registerEventRelease(fnDelegateMouseEvent fnCall) {
		m_fnCallsRelease.Add(fnCall);
	}
	/// <summary>
	/// Pairs are stored object first, handler second, and Update unpacks them by that position.
	/// </summary>
	public static void registerEventGameObjectClick(GameObject gObj, fnDelegateMouseEvent fnCall) {
		ArrayList a = new ArrayList();
		a.Add(gObj);
		a.Add(fnCall);
		m_fnCallsGameObjectClick.Add(a);
	}
	public static void registerEventGameObjectRelease(fnDelegateMouseEvent fnCall) {
		m_fnCallsGameObjectRelease.Add(fnCall);
	}
	/// <summary>
	/// Only the plain click list is cleared; the other lists keep their handlers.
	/// </summary>
	public static void removeAllEvents() {
		m_fnCallsClick = new ArrayList();
	}
	/// <summary>
	/// Drops the first match from the click, release and per-object release lists; per-object click
	/// pairs are not searched.
	/// </summary>
	public static void removeEvent(fnDelegateMouseEvent fnCallId) {
		// if it exists an item in the array, we delete it
		if(m_fnCallsClick.IndexOf(fnCallId) != -1) {
			m_fnCallsClick.RemoveAt(m_fnCallsClick.IndexOf(fnCallId));
		} 
		if(m_fnCallsRelease.IndexOf(fnCallId) != -1) {
			m_fnCallsRelease.RemoveAt(m_fnCallsRelease.IndexOf(fnCallId));
		} 

		if(m_fnCallsGameObjectRelease.IndexOf(fnCallId) != -1) {
			m_fnCallsGameObjectRelease.RemoveAt(m_fnCallsGameObjectRelease.IndexOf(fnCallId));
		}
		
	}

	void Update () {

		InputIOSFingers state = GetInputState();
		InputIOSFinger fing = (InputIOSFinger)state.fingers[0];

		if(fing.active && fing.phase == TouchPhase.Began) {

			for(int i=0; i<m_fnCallsClick.Count; i++) {
				fnDelegateMouseEvent fnCallClick = (fnDelegateMouseEvent)m_fnCallsClick[i];
				fnCallClick(state);
			}
		
			// triggering for obj clicks
			touchObject = null;
			// Every registered object hit within 10000 units fires, so overlapping objects all
			// fire and touchObject ends as the last hit in list order.
			for(int i=0; i<m_fnCallsGameObjectClick.Count; i++) {
				
				GameObject gObj = (GameObject)((ArrayList)m_fnCallsGameObjectClick[i])[0];
				// A destroyed object's pair is dropped, so the next pair takes its index.
				if(gObj == null) { m_fnCallsGameObjectClick.RemoveAt(i--); continue; }
				fnDelegateMouseEvent fnCallGameObj = (fnDelegateMouseEvent)((ArrayList)m_fnCallsGameObjectClick[i])[1];
				
				state.gameObject = gObj;

				bool isTouchInside = false;
				RaycastHit hit;
				Ray fingerRay = Camera.main.ScreenPointToRay(fing.pos);
				if(gObj.GetComponent("BoxCollider") != null) {
					isTouchInside = ((BoxCollider)gObj.GetComponent("BoxCollider")).Raycast(fingerRay, out hit, 10000);
				}
			
				if(isTouchInside) {
					touchObject = gObj;
					fnCallGameObj(state);				
				}


			}
		}



		// A lift is slot 0 going from active in the cached snapshot to inactive now; with no cache
		// yet, nothing fires.
		if(InputIOS.cache != null) {
			InputIOSFinger prev = (InputIOSFinger)InputIOS.cache.fingers[0];
			
			if(fing.active == false && prev.active == true) {

				for (int i=0; i<m_fnCallsRelease.Count; i++) {
					fnDelegateMouseEvent fnCallRelease = (fnDelegateMouseEvent)m_fnCallsRelease[i];
					fnCallRelease(state);
				}

				// These run only when the press began on a registered object, and every such
				// handler runs, not just one tied to that object.
				state.gameObject = touchObject;
				if(state.gameObject != null) {
					for (int i=0; i<m_fnCallsGameObjectRelease.Count; i++) {
						fnDelegateMouseEvent fnCallGameObjRelease = (fnDelegateMouseEvent)m_fnCallsGameObjectRelease[i];
						fnCallGameObjRelease(state);
					}
				}
			}
		}

		// Saved last so the next frame compares against this one.
		InputIOS.cache = state;
	}


}
