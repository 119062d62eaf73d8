/*
 * Builds a single mesh of textured quads from every TextRendererData added so far. Each glyph of
 * each text instance becomes 4 vertices, 4 UVs and 6 triangle indices. Source rects are pixels in
 * a texSize square texture and are turned into UVs. The renderer stays hidden from Awake until
 * updateRender builds a mesh with at least one quad.
 */
using UnityEngine;
using System.Collections.Generic;

public class TextRenderer : MonoBehaviour 
{
	public Material material;

	MeshFilter m_mesh;
	MeshRenderer m_render;
	
	public int texSize = 512;
	
	List<TextRendererData> m_data = new List<TextRendererData>();
	
	float m_scale = 1;
	void Awake()
	{
		m_mesh = transform.gameObject.AddComponent<MeshFilter>();	
		m_render = transform.gameObject.AddComponent<MeshRenderer>();
		m_render.material = material;
		m_render.enabled = false;
		
		// Mirrors the object on y.
		transform.localScale = new Vector3(1,-1,1);
	}
	
	public void setScale(float s)
	{
		m_scale = s;
	}
	public void addRenderData(TextRendererData data)
	{
		m_data.Add(data);
	}
	public bool visible
	{
		get {return m_render.renderer.enabled;}
		set {m_render.renderer.enabled = value;}
	}
	public void updateRender()
	{
		TextRendererData data;
		
		int i,j,q;
		int totalQuads = 0;
		for(i = 0; i < m_data.Count; i ++)
		{
			data = m_data[i];
			
			for(j = 0; j < data.txtList.Count; j ++)
			{
				totalQuads+= data.txtList[j].quads;
			}
		}
		
		// With no quads, the old mesh and the renderer's current state are left as they are.
		if(totalQuads > 0)
		{
			m_render.enabled = false;

			// Sizes follow 4 vertices and 6 indices per quad, e.g. 3 quads give 12 vertices, 12
			// UVs and 18 indices.
			Vector3[] vList = new Vector3[4*totalQuads];
			Vector2[] uvList = new Vector2[4*totalQuads];
			int[] triList = new int[6*totalQuads];
			
			int count = 0;
			int v;
			int t;
			
			
			for(q = 0; q < m_data.Count; q ++)
			{
				data = m_data[q];
				
				for(i = 0; i < data.txtList.Count; i ++)
				{
					TextRendererDataTextInstance txt = data.txtList[i];
					
					for(j = 0; j < txt.quads; j ++)
					{
						v = count*4;
						Rect rectRender = txt.quadsRender[j];
						Rect rectSource = txt.quadsSource[j];
						
						float yPos = rectRender.y;
						// Bottom-aligns shorter glyphs: with maxHeight 20 and height 12 the quad
						// starts 8 lower; m_scale sizes quads but not this shift or x.
						if(!data.alignBaseTop)
						{
							yPos = rectRender.y+txt.maxHeight-rectRender.height;
						}
						vList[v] = new Vector3(rectRender.x,yPos);
						vList[v+1] = new Vector3(rectRender.x+rectRender.width*m_scale,yPos);
						vList[v+2] = new Vector3(rectRender.x+rectRender.width*m_scale,yPos+rectRender.height*m_scale);
						vList[v+3] = new Vector3(rectRender.x,yPos+rectRender.height*m_scale);

						Rect rectUVs = getUvRect(rectSource);
						
						uvList[v] = new Vector2(rectUVs.x,rectUVs.y);
						uvList[v+1] = new Vector2(rectUVs.x+rectUVs.width,rectUVs.y);
						uvList[v+2] = new Vector2(rectUVs.x+rectUVs.width,rectUVs.y-rectUVs.height);
						uvList[v+3] = new Vector2(rectUVs.x, rectUVs.y-rectUVs.height);
						
						t = count *6;
						// Two triangles, (v, v+1, v+2) and (v, v+2, v+3), cover the quad.
						triList[t] = v;
						triList[t+1] = v+1;
						triList[t+2] = v+2;
						triList[t+3] = v;
						triList[t+4] = v+2;
						triList[t+5] = v+3;
						
						count ++;
					}
				}
			}
		
			// Clearing first keeps old triangle indices from pointing past a shorter new vertex
			// array.
			m_mesh.mesh.Clear();
			m_mesh.mesh.vertices = vList;
			m_mesh.mesh.triangles = triList;
			m_mesh.mesh.uv = uvList;
			m_mesh.mesh.RecalculateNormals();
			
			m_render.enabled = true;	
		}
	}
	Rect getUvRect(Rect inp)
	{
		float s = texSize;
		// Flips v, since texture rows count from the top: with texSize 512, a rect at 64,128 of
		// 32x32 gives x 0.125, top 0.75, size 0.0625.
		return new Rect(inp.x/s,1-inp.y/s,inp.width/s,inp.height/s);
	}
	void OnDrawGizmos()
	{
		Gizmos.color = Color.green;
		Gizmos.DrawWireCube(transform.position,Vector3.one*8);
	}
}
