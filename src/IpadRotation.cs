/*
 * Keeps the screen orientation matching the device whenever it is held in either landscape
 * direction, and persists across scene loads. Start applies the current orientation, and Update
 * reapplies only when the reported device orientation differs from the last one stored.
 */
using UnityEngine;

public class IpadRotation : MonoBehaviour {	
	DeviceOrientation orientation;
	
	void Start() {
		DontDestroyOnLoad(this);
		AdjustOrientation();
	}
	
	void Update () {
		if(orientation != Input.deviceOrientation) {
			AdjustOrientation();
		}
	}
	
	void AdjustOrientation() {
		orientation = Input.deviceOrientation;
		
		// Portrait, face-up and other device orientations are stored but leave the screen
		// unchanged.
		if(orientation == DeviceOrientation.LandscapeLeft) {

			if (Screen.orientation != ScreenOrientation.LandscapeLeft) {
				iPhoneKeyboard.autorotateToPortrait = true;
				iPhoneKeyboard.autorotateToPortraitUpsideDown = true;
				iPhoneKeyboard.autorotateToLandscapeLeft = true;
				iPhoneKeyboard.autorotateToLandscapeRight = true;
				Screen.orientation = ScreenOrientation.LandscapeLeft;
			}
		} else if(orientation == DeviceOrientation.LandscapeRight) {
			if (Screen.orientation != ScreenOrientation.LandscapeRight) {
				iPhoneKeyboard.autorotateToPortrait = true;
				iPhoneKeyboard.autorotateToPortraitUpsideDown = true;
				iPhoneKeyboard.autorotateToLandscapeLeft = true;
				iPhoneKeyboard.autorotateToLandscapeRight = true;
				Screen.orientation = ScreenOrientation.LandscapeRight;
			}
		}
	}
}
