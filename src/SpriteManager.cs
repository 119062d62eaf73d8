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
					i--;
				}
			}
			uvsChanged = true;
		}
		// A vertex count change reassigns uv, colors and triangles together and clears the vertex,
		// uv and colour flags; bounds are not recalculated in that frame.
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

/// <summary>
/// Keeps every sprite as one quad of a single mesh on this object: four vertices in world space
/// and two triangles each. The object must sit at the origin, unrotated and unscaled.
/// </summary>
public class SpriteManager : MonoBehaviour {
	public enum SPRITE_PLANE { XY, XZ }

	public Material material;
	public bool autoUpdateBounds = true;

	internal ArrayList sprites = new ArrayList();
	internal ArrayList activeBlocks = new ArrayList();
	internal ArrayList activeBillboards = new ArrayList();
	internal ArrayList playingAnimations = new ArrayList();
	internal Vector3[] vertices = new Vector3[0];
	internal Vector2[] UVs = new Vector2[0];
	internal Color[] colors = new Color[0];
	internal int[] triIndices = new int[0];
	internal Mesh mesh;
	internal int i;
	internal Sprite tempSprite;
	internal float animTimeElapsed;
	internal bool vertCountChanged, uvsChanged, colorsChanged, updateBounds;

	protected void Awake() {
		mesh = new Mesh();
		gameObject.AddComponent<MeshFilter>().mesh = mesh;
		gameObject.AddComponent<MeshRenderer>().material = material;
	}

	/// <summary>
	/// width and height are in world units around the client's origin; a negative width mirrors
	/// the image. The last argument is the draw layer.
	/// </summary>
	public Sprite AddSprite(GameObject client, float width, float height, Vector2 lowerLeftUV, Vector2 uvSize, bool billboarded, SPRITE_PLANE plane, int layer) {
		Sprite s = new Sprite();
		int n = sprites.Count;
		s.manager = this;
		s.client = client;
		s.clientTransform = client.transform;
		s.billboarded = billboarded;
		s.drawLayer = layer;
		s.mv1 = n*4; s.mv2 = n*4+1; s.mv3 = n*4+2; s.mv4 = n*4+3;
		// Corners run top-left, bottom-left, bottom-right, top-right.
		float w = width/2f, h = height/2f;
		if(plane == SPRITE_PLANE.XY) {
			s.v1 = new Vector3(-w, h, 0); s.v2 = new Vector3(-w, -h, 0);
			s.v3 = new Vector3(w, -h, 0); s.v4 = new Vector3(w, h, 0);
		} else {
			s.v1 = new Vector3(-w, 0, h); s.v2 = new Vector3(-w, 0, -h);
			s.v3 = new Vector3(w, 0, -h); s.v4 = new Vector3(w, 0, h);
		}
		System.Array.Resize(ref vertices, n*4+4);
		System.Array.Resize(ref UVs, n*4+4);
		System.Array.Resize(ref colors, n*4+4);
		System.Array.Resize(ref triIndices, n*6+6);
		for(int c = n*4; c < n*4+4; c++) colors[c] = Color.white;
		sprites.Add(s);
		s.uvSize = uvSize;
		s.SetUV(lowerLeftUV);
		s.hidden = false;
		SortDrawingOrder();
		return s;
	}

	/// <summary>
	/// Rewrites the triangle list so that lower draw layers are drawn first.
	/// </summary>
	internal void SortDrawingOrder() {
		ArrayList order = new ArrayList(sprites);
		order.Sort(new SpriteDrawLayerComparer());
		for(int n = 0; n < order.Count; n++) {
			Sprite s = (Sprite)order[n];
			triIndices[n*6] = s.mv1; triIndices[n*6+1] = s.mv4; triIndices[n*6+2] = s.mv3;
			triIndices[n*6+3] = s.mv3; triIndices[n*6+4] = s.mv2; triIndices[n*6+5] = s.mv1;
		}
		vertCountChanged = updateBounds = true;
	}
}

public class Sprite {
	public GameObject client;
	public Transform clientTransform;
	public int drawLayer;
	/// <summary>
	/// Corners relative to the client, and their indices in the manager's vertex array.
	/// </summary>
	public Vector3 v1, v2, v3, v4;
	public int mv1, mv2, mv3, mv4;

	internal SpriteManager manager;
	internal bool billboarded;
	internal Vector2 uvSize;
	bool m_hidden = true;
	ArrayList m_animations = new ArrayList();
	UVAnimation m_curAnim;

	/// <summary>
	/// A hidden sprite's quad collapses to a point and is no longer moved with its client.
	/// </summary>
	public bool hidden {
		get { return m_hidden; }
		set {
			if(value == m_hidden) return;
			m_hidden = value;
			ArrayList list = billboarded ? manager.activeBillboards : manager.activeBlocks;
			if(value) {
				list.Remove(this);
				manager.vertices[mv1] = manager.vertices[mv2] = manager.vertices[mv3] = manager.vertices[mv4] = Vector3.zero;
			} else {
				list.Add(this);
				if(!billboarded) Transform();
			}
			manager.updateBounds = true;
		}
	}

	public void SetDrawLayer(int layer) {
		drawLayer = layer;
		manager.SortDrawingOrder();
	}

	/// <summary>
	/// Places the corners from the client's transform.
	/// </summary>
	public void Transform() {
		manager.vertices[mv1] = clientTransform.TransformPoint(v1);
		manager.vertices[mv2] = clientTransform.TransformPoint(v2);
		manager.vertices[mv3] = clientTransform.TransformPoint(v3);
		manager.vertices[mv4] = clientTransform.TransformPoint(v4);
	}

	internal void SetUV(Vector2 lowerLeft) {
		manager.UVs[mv1] = new Vector2(lowerLeft.x, lowerLeft.y + uvSize.y);
		manager.UVs[mv2] = lowerLeft;
		manager.UVs[mv3] = new Vector2(lowerLeft.x + uvSize.x, lowerLeft.y);
		manager.UVs[mv4] = lowerLeft + uvSize;
		manager.uvsChanged = true;
	}

	public void AddAnimation(UVAnimation anim) {
		m_animations.Add(anim);
	}

	/// <summary>
	/// Starts the named animation from its first frame.
	/// </summary>
	public void PlayAnim(string name) {
		foreach(UVAnimation anim in m_animations) {
			if(anim.name == name) {
				m_curAnim = anim;
				anim.reset();
				SetUV(anim.frame);
				if(!manager.playingAnimations.Contains(this)) manager.playingAnimations.Add(this);
				return;
			}
		}
	}

	/// <summary>
	/// Holds the current frame.
	/// </summary>
	public void PauseAnim() {
		manager.playingAnimations.Remove(this);
	}

	/// <summary>
	/// Advances the animation by time seconds; false once it has ended.
	/// </summary>
	public bool StepAnim(float time) {
		if(m_curAnim == null) return false;
		bool playing = m_curAnim.step(time);
		SetUV(m_curAnim.frame);
		return playing;
	}
}

/// <summary>
/// Frames are the lower-left UVs of each cell, shown at fps frames per second.
/// </summary>
public class UVAnimation {
	public string name;
	/// <summary>
	/// Times the animation repeats after its first run; -1 repeats for ever.
	/// </summary>
	public int loopCycles;
	Vector2[] m_frames = new Vector2[0];
	float m_fps;
	int m_frame;
	int m_cycles;
	float m_time;

	/// <summary>
	/// Cells are read left to right, then row by row downward from start.
	/// </summary>
	public void BuildUVAnim(Vector2 start, Vector2 cellSize, int cols, int rows, int totalCells, float fps) {
		m_fps = fps;
		m_frames = new Vector2[Mathf.Min(totalCells, cols*rows)];
		for(int c = 0; c < m_frames.Length; c++)
			m_frames[c] = new Vector2(start.x + (c%cols)*cellSize.x, start.y - (c/cols)*cellSize.y);
	}

	public void SetAnim(Vector2[] frames) {
		m_frames = frames;
	}

	internal Vector2 frame {
		get { return m_frames[m_frame]; }
	}

	internal void reset() {
		m_frame = m_cycles = 0;
		m_time = 0;
	}

	internal bool step(float time) {
		m_time += time;
		float frameTime = 1f/m_fps;
		while(m_time >= frameTime) {
			m_time -= frameTime;
			if(++m_frame >= m_frames.Length) {
				if(loopCycles != -1 && ++m_cycles > loopCycles) {
					m_frame = m_frames.Length-1;
					return false;
				}
				m_frame = 0;
			}
		}
		return true;
	}
}
