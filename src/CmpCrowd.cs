/*
 * Places a group of standing civilians in a width-by-height area centred on this object. init
 * takes each one from HumanGenerator for the given tile and skips any null. getPosition spaces
 * them evenly along the long side of an elongated area, or scatters them at random otherwise. In
 * the editor the area is drawn as a rectangle.
 */
using UnityEngine;

public class CmpCrowd : MonoBehaviour {
	public int amountPeople = 4;
	public int width = 64;
	public int height = 64;

	void Start() {
	}

	public void init(CmpTileSet tileId) {
		for (int i=0; i<amountPeople; i++) {
			CmpHuman human = HumanGenerator.getCivilian(tileId);
			if (human != null) {
				human.spawnNewLife();
				human.initStanding(tileId, 45f);
				human.transform.position = getPosition(i);
			}
		}
	}

	private Vector3 getPosition(int nr) {
		Vector3 pos = new Vector3(0f, 0f, 0f);
		float xx = transform.position.x;
		float zz = transform.position.z;

		// Splits the side into amountPeople+1 gaps. For example, width 64 with 4 people gives
		// 12.8, which puts them at offsets -19.2, -6.4, 6.4 and 19.2 from the centre.
		float distWidth = width / (amountPeople+1f);
		float distHeight = height / (amountPeople+1f);

		// The ratio is taken in floats, so 64/40 gives 1.6 and lines the crowd up.
		if ((float)width/height > 1.5f) {
			pos.x = xx - width/2f + (nr+1f) * distWidth;
			// With int arguments Random.Range returns an int whose upper bound is excluded, so
			// height 64 gives offsets from -32 to 31.
			pos.z = zz + Random.Range((-height)/2, height/2);
		} else if ((float)height/width > 1.5f) {
			pos.z = zz - height/2f + (nr+1f) * distHeight;
			pos.x = xx + Random.Range((-width)/2, width/2);
		} else {
			pos.x = xx + Random.Range((-width)/2, width/2);
			pos.z = zz + Random.Range((-height)/2, height/2);
		}

		// Every crowd member stands at the same fixed body height, whatever the object's own y.
		pos.y = Constants.z_char_body;

		return pos;
	}

	void OnDrawGizmos() {
		if (!Application.isPlaying && Application.isEditor) {
			TextGizmo.Draw(transform.position, "crowd " + amountPeople + "x", 1800);

			if (height > 0 && width > 0) {
				Vector3 p0 = transform.position;

				Gizmos.color = Color.yellow;
				// The four lines join the corners (-w/2,+h/2), (+w/2,+h/2), (+w/2,-h/2) and
				// (-w/2,-h/2), then return to the start.
				Gizmos.DrawLine(p0 - new Vector3(width/2, 0, -height/2), p0 + new Vector3(width/2, 0, height/2));
				Gizmos.DrawLine(p0 + new Vector3(width/2, 0, height/2), p0 + new Vector3(width/2, 0, -height/2));
				Gizmos.DrawLine(p0 + new Vector3(width/2, 0, -height/2), p0 + new Vector3(-width/2, 0, -height/2));
				Gizmos.DrawLine(p0 + new Vector3(-width/2, 0, -height/2), p0 - new Vector3(width/2, 0, -height/2));
			}
		}
	}
}
