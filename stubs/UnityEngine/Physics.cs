// Stand-in for the Unity engine: the physics step (body motion, trigger and collision messages) and raycasts.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point;
        public Collider collider;
    }

    public class Collision
    {
        public GameObject gameObject;
        public Transform transform;
        public Vector3 impactForceSum;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0); // the project's physics settings may set it
        const float skin = 0.05f; // shapes this close count as touching (resting contact)
        // Current contacts; the value tells whether the pair began as a trigger pair.
        static Dictionary<(Collider, Collider), bool> pairs = new Dictionary<(Collider, Collider), bool>();

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
        {
            hitInfo = new RaycastHit();
            bool any = false;
            foreach (Collider c in Colliders(null, null))
                if (Hit(c, ray, distance, ref hitInfo)) { any = true; distance = (hitInfo.point - ray.origin).magnitude; }
            return any;
        }

        // Hits the collider's world box when the ray starts outside it and reaches it within max.
        internal static bool Hit(Collider c, Ray ray, float max, ref RaycastHit hit)
        {
            Bounds b = c.WorldBounds();
            float d;
            if (b.size == Vector3.zero || b.Contains(ray.origin) || !b.IntersectRay(ray, out d) || d > max) return false;
            hit.point = ray.GetPoint(d);
            hit.collider = c;
            return true;
        }

        // Enabled colliders of non-empty shape on active objects with their world boxes, and every rigidbody.
        static List<Collider> Colliders(List<Bounds> boxes, List<Rigidbody> bodies)
        {
            List<Collider> list = new List<Collider>();
            foreach (GameObject go in GameObject.all)
                foreach (Component c in go.components)
                {
                    if (c.destroyed) continue;
                    if (c is Rigidbody && bodies != null) bodies.Add((Rigidbody)c);
                    Collider col = c as Collider;
                    if (col == null || !col.Live) continue;
                    Bounds b = col.WorldBounds();
                    if (b.size == Vector3.zero) continue;
                    list.Add(col);
                    if (boxes != null) boxes.Add(b);
                }
            return list;
        }

        static bool Dynamic(Rigidbody r) { return r != null && !r.isKinematic; }

        static bool Touch(Bounds a, Bounds b)
        {
            Vector3 al = a.min, ah = a.max, bl = b.min, bh = b.max;
            return al.x <= bh.x + skin && bl.x <= ah.x + skin && al.y <= bh.y + skin && bl.y <= ah.y + skin
                && al.z <= bh.z + skin && bl.z <= ah.z + skin;
        }

        static Bounds Shift(Bounds b, Vector3 d) { b.center += d; return b; }

        // One fixed step: move the bodies, then report contacts that began or ended.
        internal static void Step(float dt)
        {
            if (dt <= 0) return;
            List<Rigidbody> bodies = new List<Rigidbody>();
            List<Bounds> boxes = new List<Bounds>();
            List<Collider> cols = Colliders(boxes, bodies);
            int n = cols.Count;
            Bounds[] box = boxes.ToArray();
            Rigidbody[] owner = new Rigidbody[n];
            for (int i = 0; i < n; i++) owner[i] = cols[i].Body();

            foreach (Rigidbody rb in bodies)
            {
                Vector3 p = rb.transform.position;
                if (!rb.gameObject.active)
                {
                    // A body on an inactive object is out of the simulation and comes back at rest.
                    rb.velocity = rb.force = Vector3.zero;
                    rb.tracked = false;
                    continue;
                }
                if (rb.isKinematic)
                {
                    // A kinematic body's velocity is its movement since the last step; one that had no
                    // shape then (all colliders off or of zero size) appears at rest where it is put.
                    rb.stepVelocity = rb.tracked ? (p - rb.lastPosition) / dt : Vector3.zero;
                    rb.lastPosition = p;
                    rb.force = Vector3.zero;
                    rb.tracked = Array.IndexOf(owner, rb) >= 0;
                    continue;
                }
                Vector3 v = rb.velocity + (rb.force / rb.mass + (rb.useGravity ? gravity : Vector3.zero)) * dt;
                v *= Math.Max(0, 1 - rb.drag * dt);
                rb.force = Vector3.zero;
                rb.stepVelocity = v;
                Vector3 d = v * dt;
                // A body coming down onto a solid static collider stops on its top.
                float lift = 0;
                for (int i = 0; i < n; i++)
                {
                    if (owner[i] != rb || cols[i].isTrigger) continue;
                    Bounds moved = Shift(box[i], d);
                    for (int j = 0; j < n; j++)
                    {
                        if (owner[j] != null || cols[j].isTrigger) continue;
                        Bounds s = box[j];
                        float top = s.max.y;
                        if (box[i].min.y >= top - skin && moved.min.y < top && moved.min.x < s.max.x && s.min.x < moved.max.x
                            && moved.min.z < s.max.z && s.min.z < moved.max.z)
                            lift = Math.Max(lift, top - moved.min.y);
                    }
                }
                if (lift > 0) { d.y += lift; if (v.y < 0) v.y = 0; }
                rb.velocity = v;
                rb.transform.position = p + d;
                for (int i = 0; i < n; i++) if (owner[i] == rb) box[i] = Shift(box[i], d);
            }

            // Pairs need a rigidbody on one side; solid pairs need a non-kinematic one (as in the engine).
            Dictionary<(Collider, Collider), bool> now = new Dictionary<(Collider, Collider), bool>();
            List<int[]> enters = new List<int[]>();
            for (int i = 0; i < n; i++)
            {
                if (owner[i] == null) continue;
                for (int j = 0; j < n; j++)
                {
                    if (j == i || owner[j] == owner[i] || (owner[j] != null && j < i)) continue;
                    Collider a = cols[i], b = cols[j];
                    bool trig = a.isTrigger || b.isTrigger;
                    if (!trig && !Dynamic(owner[i]) && !Dynamic(owner[j])) continue;
                    if (!Touch(box[i], box[j])) continue;
                    (Collider, Collider) key = pairs.ContainsKey((b, a)) ? (b, a) : (a, b);
                    bool wasTrig;
                    if (pairs.TryGetValue(key, out wasTrig)) now[key] = wasTrig;
                    else { now[key] = trig; enters.Add(new int[] { i, j }); }
                }
            }
            Dictionary<(Collider, Collider), bool> old = pairs;
            pairs = now;

            // A trigger pair that stops touching reports its exit; one whose collider was switched off does not.
            foreach (KeyValuePair<(Collider, Collider), bool> kv in old)
            {
                Collider a = kv.Key.Item1, b = kv.Key.Item2;
                if (kv.Value && !now.ContainsKey(kv.Key) && a.Live && b.Live)
                {
                    Send(a, "OnTriggerExit", b);
                    Send(b, "OnTriggerExit", a);
                }
            }
            foreach (int[] e in enters)
            {
                int i = e[0], j = e[1];
                Collider a = cols[i], b = cols[j];
                if (a.isTrigger || b.isTrigger)
                {
                    Send(a, "OnTriggerEnter", b);
                    Send(b, "OnTriggerEnter", a);
                    continue;
                }
                Vector3 impact = Impact(box[i], box[j], owner[i], owner[j]);
                Send(a, "OnCollisionEnter", new Collision { gameObject = b.gameObject, transform = b.transform, impactForceSum = impact });
                Send(b, "OnCollisionEnter", new Collision { gameObject = a.gameObject, transform = a.transform, impactForceSum = impact });
            }
        }

        // The impulse of a plastic impact: relative velocity along the contact normal (the axis of least
        // overlap) times the mass of the moving body (two moving bodies: m1 m2 / (m1 + m2)).
        static Vector3 Impact(Bounds a, Bounds b, Rigidbody ra, Rigidbody rb)
        {
            Vector3 al = a.min, ah = a.max, bl = b.min, bh = b.max;
            float ox = Math.Min(ah.x, bh.x) - Math.Max(al.x, bl.x), oy = Math.Min(ah.y, bh.y) - Math.Max(al.y, bl.y);
            float oz = Math.Min(ah.z, bh.z) - Math.Max(al.z, bl.z);
            Vector3 normal = oy <= ox && oy <= oz ? Vector3.up : ox <= oz ? new Vector3(1, 0, 0) : Vector3.forward;
            Vector3 rel = (ra == null ? Vector3.zero : ra.stepVelocity) - (rb == null ? Vector3.zero : rb.stepVelocity);
            float m = Dynamic(ra) && Dynamic(rb) ? ra.mass * rb.mass / (ra.mass + rb.mass) : Dynamic(ra) ? ra.mass : rb.mass;
            return normal * (Vector3.Dot(rel, normal) * m);
        }

        // The engine tells the collider's object and, if it is another object, that of its rigidbody.
        static void Send(Collider c, string method, object arg)
        {
            c.gameObject.Message(method, arg);
            Rigidbody r = c.Body();
            if (r != null && r.gameObject != c.gameObject) r.gameObject.Message(method, arg);
        }
    }
}
