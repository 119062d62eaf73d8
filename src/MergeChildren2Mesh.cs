using UnityEngine;

/// <summary>
/// Bakes the meshes of its children whose renderers are on into one mesh on itself, using the
/// first child's material, and turns those children's renderers off.
/// </summary>
public class MergeChildren2Mesh : MonoBehaviour {
	public void Combine() {
		int vCount = 0, tCount = 0;
		MeshFilter[] filters = GetComponentsInChildren<MeshFilter>();
		foreach(MeshFilter f in filters) {
			if(f.gameObject != gameObject && f.renderer != null && f.renderer.enabled) {
				vCount += f.mesh.vertices.Length;
				tCount += f.mesh.triangles.Length;
			}
		}

		Vector3[] verts = new Vector3[vCount];
		Vector2[] uvs = new Vector2[vCount];
		int[] tris = new int[tCount];
		int v = 0, t = 0;
		Material mat = null;
		foreach(MeshFilter f in filters) {
			if(f.gameObject != gameObject && f.renderer != null && f.renderer.enabled) {
				Mesh m = f.mesh;
				Vector3[] mVerts = m.vertices;
				Vector2[] mUvs = m.uv;
				int[] mTris = m.triangles;
				for(int i = 0; i < mTris.Length; i++)
					tris[t++] = mTris[i] + v;
				// Vertices go from the child's space through the world into this object's space.
				for(int i = 0; i < mVerts.Length; i++) {
					verts[v + i] = transform.InverseTransformPoint(f.transform.TransformPoint(mVerts[i]));
					if(i < mUvs.Length) uvs[v + i] = mUvs[i];
				}
				v += mVerts.Length;
				if(mat == null) mat = f.renderer.material;
				f.renderer.enabled = false;
			}
		}

		Mesh merged = new Mesh();
		merged.vertices = verts;
		merged.uv = uvs;
		merged.triangles = tris;
		merged.RecalculateBounds();
		MeshFilter own = GetComponent<MeshFilter>();
		if(own == null) own = gameObject.AddComponent<MeshFilter>();
		own.mesh = merged;
		MeshRenderer rend = GetComponent<MeshRenderer>();
		if(rend == null) rend = gameObject.AddComponent<MeshRenderer>();
		rend.material = mat;
		rend.enabled = true;
	}
}
