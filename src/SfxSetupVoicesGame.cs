/*
 * Registers the in-game voice sets with SfxManager on Start, one per folder transform. The first
 * number is each set's pause in seconds after its last line ends. SfxVoiceSet reads every child
 * AudioSource of the folder into SfxManager, so SfxManager must have awoken first.
 */
using UnityEngine;

public class SfxSetupVoicesGame : MonoBehaviour {
	public Transform tDirCopsAttack;
	public Transform tDirCopsFlee;
	public Transform tDirCopsDrive;
	public Transform tDirCopsNotice;
	public Transform tDirHelicopter;
	public Transform tDirCivCarExit;
	public Transform tDirCivFlee;
	public Transform tDirTank;
	public Transform tDirScream;

	private void Start () {
		SfxManager.addVoiceSet (new SfxVoiceSet (tDirCopsAttack, 4.0f, 0.5f));
		SfxManager.addVoiceSet (new SfxVoiceSet (tDirCopsFlee, 4.0f, 0.5f));
		SfxManager.addVoiceSet (new SfxVoiceSet (tDirTank, 4.0f, 0.5f));
		SfxManager.addVoiceSet (new SfxVoiceSet (tDirCivCarExit, 7.0f, 0.1f));
		SfxManager.addVoiceSet (new SfxVoiceSet (tDirCivFlee, 3.0f, 0.5f));
		SfxManager.addVoiceSet (new SfxVoiceSet (tDirCopsDrive, 7.0f, 0.5f));
		SfxManager.addVoiceSet (new SfxVoiceSet (tDirCopsNotice, 4.0f, 0.5f));
		SfxManager.addVoiceSet (new SfxVoiceSet (tDirHelicopter, 5.0f, 0.5f));
		SfxManager.addVoiceSet (new SfxVoiceSet (tDirScream, 1.0f, 0.9f));
	}
}
