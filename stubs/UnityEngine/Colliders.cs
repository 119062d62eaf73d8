// Stand-in for the Unity engine: colliders (box, sphere, capsule) and physic materials.
// A collider's world shape is the axis-aligned box around its transformed shape.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Carries no friction or bounciness settings, unlike Unity's PhysicMaterial; here it is only a
    /// value to put on a collider.
    /// </summary>
    public class PhysicMaterial : Object { }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        /// <summary>
        /// A plain field: reading it does not give the collider its own copy of a shared material,
        /// as Unity's Collider.material does.
        /// </summary>
        public PhysicMaterial material;

        // Local centre and half size of the shape.
        internal virtual void Shape(out Vector3 c, out Vector3 e) { c = e = Vector3.zero; }

        internal Bounds WorldBounds()
        {
            Vector3 c, e;
            Shape(out c, out e);
            Transform t = transform;
            Vector3 w = t.TransformPoint(c);
            Vector3 ax = t.TransformPoint(c + new Vector3(e.x, 0, 0)) - w;
            Vector3 ay = t.TransformPoint(c + new Vector3(0, e.y, 0)) - w;
            Vector3 az = t.TransformPoint(c + new Vector3(0, 0, e.z)) - w;
            Vector3 ext;
            if (this is SphereCollider)
                ext = Vector3.one * Math.Max(ax.magnitude, Math.Max(ay.magnitude, az.magnitude));
            else
                ext = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
                    Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y), Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
            return new Bounds(w, ext * 2);
        }

        internal bool Live { get { return enabled && !destroyed && gameObject != null && gameObject.active; } }

        // The rigidbody this collider moves with: the nearest one on its object or up its parents.
        internal Rigidbody Body()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                Rigidbody r = t.GetComponent<Rigidbody>();
                if (r != null) return r;
            }
            return null;
        }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
        {
            hitInfo = new RaycastHit();
            return Live && Physics.Hit(this, ray, distance, ref hitInfo);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override void Shape(out Vector3 c, out Vector3 e) { c = center; e = size * 0.5f; }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal override void Shape(out Vector3 c, out Vector3 e) { c = center; e = Vector3.one * radius; }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f, height = 2;
        public int direction = 1; // 0 x, 1 y, 2 z

        internal override void Shape(out Vector3 c, out Vector3 e)
        {
            float h = Math.Max(height * 0.5f, radius);
            c = center;
            e = new Vector3(direction == 0 ? h : radius, direction == 1 ? h : radius, direction == 2 ? h : radius);
        }
    }
}
