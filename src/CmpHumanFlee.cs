/*
 * Makes its parent human react to touching colliders. Anything whose name contains "finger" makes
 * attackers take cover and everyone else flee. Vehicle-named objects make civilians flee. Both
 * checks run on every trigger.
 */
using UnityEngine;

public class CmpHumanFlee : MonoBehaviour
{
	public CmpHuman parent;
	public void OnTriggerEnter(Collider collider)
	{
		if (collider.gameObject.name.IndexOf("finger") > -1 && parent.transform != null)
		{
			if (parent.isAttacker)
			{
				parent.doTakeCover();
			}
			else
			{
				if (!parent.screamed && !parent.isKilled && !parent.touched)
				{
					// Screamed is set even when no sound plays, so a human gets one chance to
					// scream. Range(0,10) yields 0–9, so the chance is half.
					parent.screamed = true;
					if (Random.Range(0, 10) < 5)
					{
						SfxManager.playVoiceSet("scream", parent.transform.position);
					}
				}
				parent.doFlee(collider.gameObject.transform.position);
			}
		}
		string a = collider.gameObject.name;
		if (a.IndexOf("car") != -1 || a.IndexOf("truck") != -1 || a.IndexOf("tank") != -1)
		{
			if (parent.type == CmpHuman.e_type.civilian)
			{
				parent.doFlee(collider.gameObject.transform.position);
			}
		}
	}
}
