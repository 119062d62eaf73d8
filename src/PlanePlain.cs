/*
 * Builds a camera-facing textured quad at runtime; init must be called before visible, since init
 * creates the renderer.
 */
using UnityEngine;

public class PlanePlain : MonoBehaviour {
	public Material material;
	public int id;
	private MeshFilter m_mesh;
	private MeshRenderer m_render;

	public void init(float objWidth, float objHeight, float uvX, float uvY, float uvWidth, float uvHeight){
		m_mesh = gameObject.AddComponent<MeshFilter>();
		m_render = gameObject.AddComponent<MeshRenderer>();

		Vector3[] ver = new Vector3[4];
		Vector2[] uv = new Vector2[4];
		int[] tri = new int[6];

		// Vertices go in order around the local origin, and triangles 0-1-2 and 0-2-3 cover the
		// quad. A width of 4 and height of 2 give corners from (-2,-1) to (2,1), and the UVs map
		// the same corners onto the given sub-rectangle.
		ver[0] = new Vector3(-objWidth/2, -objHeight/2);
		ver[1] = new Vector3(objWidth/2, -objHeight/2);
		ver[2] = new Vector3(objWidth/2, objHeight/2);
		ver[3] = new Vector3(-objWidth/2, objHeight/2);

		uv[0] = new Vector2(uvX, uvY);
		uv[1] = new Vector2(uvX+uvWidth, uvY);
		uv[2] = new Vector2(uvX+uvWidth, uvY+uvHeight);
		uv[3] = new Vector2(uvX, uvY+uvHeight);
		
		tri[0] = 0;
		tri[1] = 1;
		tri[2] = 2;
		
		tri[3] = 0;
		tri[4] = 2;
		tri[5] = 3;

		m_mesh.mesh.vertices = ver;
		m_mesh.mesh.uv = uv;
		m_mesh.mesh.triangles = tri;
		m_mesh.mesh.RecalculateNormals();
		m_render.material = material;
		
		Camera cam = Camera.mainCamera;
		// Turns the quad's forward axis opposite the camera's view direction, with its up matching
		// the camera's up.
		transform.LookAt(transform.position + cam.transform.rotation * Vector3.back, 
                  cam.transform.rotation * Vector3.up);
	}

	public void visible(bool show){
		m_render.enabled = show;
	}
}
