using UnityEngine;

/// <summary>
/// Sits on the parent of the UI toolkits. Scales that root so the 640 x 960 layout (320 x 480
/// below HD) fits the screen, and keeps the screen's size in layout units.
/// </summary>
public class CmpFixUiToolkitSize : MonoBehaviour {
	[HideInInspector] public bool isHD;
	[HideInInspector] public float worldWidth;
	[HideInInspector] public float worldHeight;

	void Awake() {
		isHD = Screen.width >= 640;
		float layoutW = isHD ? 640f : 320f;
		float layoutH = isHD ? 960f : 480f;
		// The layout keeps its aspect; the spare screen on the longer side widens the world.
		float s = Mathf.Min(Screen.width/layoutW, Screen.height/layoutH);
		transform.localScale = Vector3.one*s;
		worldWidth = Screen.width/s;
		worldHeight = Screen.height/s;
	}
}
