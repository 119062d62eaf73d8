/*
 * Plain per-slot touch record; posA and timeA are set when a touch begins, posB and timeB when it
 * ends.
 */
using UnityEngine;

public class InputIOSFinger
{
	public bool active = false;
	public Vector2 delta = new Vector2(0f,0f);
	public Vector2 pos = new Vector2(0f,0f);
	
	public Vector2 posA = new Vector2(0f,0f);
	public Vector2 posB = new Vector2(0f,0f);
	public float timeA = 0f;
	public float timeB = 0f;
	public int tapCount = 0;
	
	public TouchPhase phase;
}
