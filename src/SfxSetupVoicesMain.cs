/*
 * Registers the news voice set with a five-second pause between lines.
 */
using UnityEngine;

public class SfxSetupVoicesMain : MonoBehaviour {
	public Transform tDirNews;
	
	private void Start () {
		SfxManager.addVoiceSet (new SfxVoiceSet (tDirNews, 5.0f, 0.5f));
	}
}
