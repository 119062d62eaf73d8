using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LinkedSpriteManager : SpriteManager {
	private Transform t;
	private Vector3 pos;
	private Sprite s;

	private void Start () {
	}

	/// <summary>
	/// Blocks transform themselves. Billboards are rebuilt each frame to face the camera, writing
	/// corners in reverse order, so v4 goes to mv1.
	/// </summary>
	private void TransformSprites() {
		for(int i = 0; i < activeBlocks.Count; i++){
			((Sprite)activeBlocks[i]).Transform ();
		}

		if(activeBillboards.Count > 0){
			// Needs a main camera whenever billboards exist.
			t = Camera.main.transform;
			for(int i = 0; i < activeBillboards.Count; i++){
				s = (Sprite)activeBillboards[i];
				pos						= s.clientTransform.position;
				vertices[s.mv1] 		= pos + t.TransformDirection(s.v4);
				vertices[s.mv2] 		= pos + t.TransformDirection(s.v3);
				vertices[s.mv3] 		= pos + t.TransformDirection(s.v2);
				vertices[s.mv4] 		= pos + t.TransformDirection(s.v1);
			}
		}
	}

	private void LateUpdate() {
		TransformSprites();

		// Vertices are uploaded every frame, whether or not anything moved.
		mesh.vertices = vertices;
		
		if(playingAnimations.Count > 0) {
			animTimeElapsed = Time.deltaTime;
			for(i = 0; i < playingAnimations.Count; i++) {
				tempSprite = (Sprite)playingAnimations[i];
				if(!tempSprite.StepAnim(animTimeElapsed)) {
					playingAnimations.Remove(tempSprite);
				}
			}
			uvsChanged = true;
		}
		// A vertex count change reassigns uv, colors and triangles together and clears all flags;
		// bounds are not recalculated in that frame.
		if(vertCountChanged) {
			mesh.uv = UVs;
			mesh.colors = colors;
			mesh.triangles = triIndices;
			vertCountChanged = uvsChanged = colorsChanged = false;
		} else {
			if(uvsChanged) {
				mesh.uv = UVs;
				uvsChanged = false;
			}
			if(colorsChanged) {
				colorsChanged = false;
				mesh.colors = colors;
			}
			if(updateBounds||autoUpdateBounds) {
				mesh.RecalculateBounds();
				updateBounds = false;
			}
		}
	}
}

/// <summary>
/// Orders sprites by drawLayer ascending; equal layers compare as equal.
/// </summary>
public class SpriteDrawLayerComparer : IComparer {
	private static Sprite s1;
	private static Sprite s2;

	int IComparer.Compare(object a, object b) {
		s1 = (Sprite)a;
		s2 = (Sprite)b;
		if(s1.drawLayer > s2.drawLayer) return 1;
		if(s1.drawLayer < s2.drawLayer) return -1;
		return 0;
	}
}
