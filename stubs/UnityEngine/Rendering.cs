// Stand-in for the Unity engine: meshes, mesh filters, renderers, materials and shaders.
// Nothing is drawn; renderers keep their switch, their material and their world bounds.
namespace UnityEngine
{
    public class Mesh : Object
    {
        // Setters store copies and getters hand out copies, so arrays are never changed in place.
        Vector3[] verts = new Vector3[0];
        Vector2[] uvs = new Vector2[0];
        Color[] cols = new Color[0];
        int[] tris = new int[0];
        Bounds box;
        internal MeshFilter owner; // the filter whose .mesh made this instance or was given it

        public Vector3[] vertices
        {
            get { return (Vector3[])verts.Clone(); }
            set { bool first = verts.Length == 0; verts = (Vector3[])value.Clone(); if (first) RecalculateBounds(); }
        }
        public Vector2[] uv { get { return (Vector2[])uvs.Clone(); } set { uvs = (Vector2[])value.Clone(); } }
        public Color[] colors { get { return (Color[])cols.Clone(); } set { cols = (Color[])value.Clone(); } }
        // As in the engine, assigning triangles recalculates the bounds.
        public int[] triangles { get { return (int[])tris.Clone(); } set { tris = (int[])value.Clone(); RecalculateBounds(); } }
        public Bounds bounds { get { return box; } }

        public void RecalculateBounds() { box = Enclose(verts); }
        // Nothing is lit, so normals are not kept.
        public void RecalculateNormals() { }

        public void Clear()
        {
            verts = new Vector3[0]; uvs = new Vector2[0]; cols = new Color[0]; tris = new int[0];
            box = new Bounds();
        }

        internal Mesh Instance(MeshFilter filter)
        {
            Mesh m = new Mesh();
            m.name = name + " Instance";
            m.verts = verts; m.uvs = uvs; m.cols = cols; m.tris = tris; m.box = box;
            m.owner = filter;
            return m;
        }

        // Axis-aligned box around the points (empty at the origin if there are none).
        internal static Bounds Enclose(Vector3[] p)
        {
            if (p.Length == 0) return new Bounds();
            Vector3 lo = p[0], hi = p[0];
            foreach (Vector3 v in p)
            {
                lo = new Vector3(Mathf.Min(lo.x, v.x), Mathf.Min(lo.y, v.y), Mathf.Min(lo.z, v.z));
                hi = new Vector3(Mathf.Max(hi.x, v.x), Mathf.Max(hi.y, v.y), Mathf.Max(hi.z, v.z));
            }
            return new Bounds((lo + hi) * 0.5f, hi - lo);
        }
    }

    public class MeshFilter : Component
    {
        internal Mesh shared;

        // Like the engine: reading gives this filter its own copy of a mesh it did not make (an
        // empty new mesh if it has none); assigning hands the mesh to this filter.
        public Mesh mesh
        {
            get
            {
                if (shared == null) shared = new Mesh { owner = this };
                else if ((object)shared.owner != this) shared = shared.Instance(this);
                return shared;
            }
            set { shared = value; if (value != null) value.owner = this; }
        }
    }

    // Unity 3: a Renderer is a Component with its own enabled switch, not a Behaviour.
    public class Renderer : Component
    {
        public bool enabled = true;
        Material shared;

        public Material sharedMaterial { get { return shared; } }
        public Material[] sharedMaterials { get { return shared == null ? new Material[0] : new Material[] { shared }; } }

        // Reading clones the shared material once for this renderer, as the engine does.
        public Material material
        {
            get
            {
                if (shared != null && (object)shared.owner != this)
                    shared = new Material(shared) { name = shared.name + " (Instance)", owner = this };
                return shared;
            }
            set { shared = value; }
        }

        // World box around the mesh bounds of the MeshFilter on the same object.
        public Bounds bounds
        {
            get
            {
                MeshFilter f = GetComponent<MeshFilter>();
                if (f == null || f.shared == null) return new Bounds(transform.position, Vector3.zero);
                Bounds b = f.shared.bounds;
                Vector3 c = b.center, e = b.size * 0.5f;
                Vector3[] p = new Vector3[8];
                for (int i = 0; i < 8; i++)
                    p[i] = transform.TransformPoint(c + new Vector3((i & 1) == 0 ? -e.x : e.x,
                        (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z));
                return Mesh.Enclose(p);
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class Material : Object
    {
        public Color color = new Color(1, 1, 1);
        public int renderQueue = 2000;
        internal Renderer owner; // the renderer whose .material made this instance

        // Shaders carry no properties here: a new material is white in the geometry queue.
        public Material(Shader shader) { }
        public Material(Material source) { name = source.name; color = source.color; renderQueue = source.renderQueue; }
    }

    public class Shader : Object
    {
        Shader() { }
        public static Shader Find(string name) { return new Shader { name = name }; }
    }
}
