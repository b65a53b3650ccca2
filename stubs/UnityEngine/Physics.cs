// Stand-in for Unity's engine (Ray, Plane, Bounds, colliders, Physics queries, LayerMask): not Unity itself.
// Ray casts test the box and capsule colliders of active objects geometrically, in world space.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Ray
    {
        Vector3 m_Direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; m_Direction = direction.normalized; }
        public Vector3 origin { get; set; }
        public Vector3 direction { get { return m_Direction; } set { m_Direction = value.normalized; } }
        public Vector3 GetPoint(float distance) { return origin + m_Direction * distance; }
        public override string ToString() { return "Origin: " + origin + ", Dir: " + m_Direction; }
    }

    public struct Plane
    {
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Plane(Vector3 inNormal, Vector3 inPoint) { normal = inNormal.normalized; distance = -Vector3.Dot(normal, inPoint); }
        /// <summary>True when the ray meets the plane in front of its origin; enter is the distance along the ray.</summary>
        public bool Raycast(Ray ray, out float enter)
        {
            float dn = Vector3.Dot(ray.direction, normal);
            if (Mathf.Abs(dn) < 1e-6f) { enter = 0f; return false; }
            enter = -(Vector3.Dot(ray.origin, normal) + distance) / dn;
            return enter > 0f;
        }
    }

    public struct Bounds
    {
        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
        public Vector3 center { get; set; }
        public Vector3 extents { get; set; }
        public Vector3 size { get { return extents * 2f; } set { extents = value * 0.5f; } }
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;
        public bool Contains(Vector3 p)
        {
            Vector3 a = min, b = max;
            return p.x >= a.x && p.x <= b.x && p.y >= a.y && p.y <= b.y && p.z >= a.z && p.z <= b.z;
        }
        public void Encapsulate(Vector3 p) { Vector3 a = Vector3.Min(min, p), b = Vector3.Max(max, p); center = (a + b) * 0.5f; extents = (b - a) * 0.5f; }
        internal static Bounds Around(IEnumerable<Vector3> points)
        {
            Vector3[] ps = points.ToArray();
            var b = new Bounds(ps[0], Vector3.zero);
            foreach (Vector3 p in ps) b.Encapsulate(p);
            return b;
        }
        public override string ToString() { return "Center: " + center + ", Extents: " + extents; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        /// <summary>
        /// This is always the collider's own transform. Unity gives the transform of the attached
        /// Rigidbody when the collider has one.
        /// </summary>
        public Transform transform => collider == null ? null : collider.transform;
    }

    public abstract class Collider : Component
    {
        public bool enabled { get; set; } = true;
        /// <summary>The world-space box around the collider.</summary>
        public abstract Bounds bounds { get; }
        /// <summary>Distance along the (normalized) ray to where it enters the collider, from outside only.</summary>
        internal abstract bool Intersect(Ray ray, out float distance, out Vector3 normal);

        internal static bool Sphere(Ray ray, Vector3 c, float r, out float t, out Vector3 normal)
        {
            Vector3 m = ray.origin - c;
            float b = Vector3.Dot(m, ray.direction), cc = m.sqrMagnitude - r * r, disc = b * b - cc;
            t = -b - Mathf.Sqrt(Mathf.Max(disc, 0f));
            normal = (ray.GetPoint(t) - c).normalized;
            return cc > 0f && b < 0f && disc >= 0f;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        IEnumerable<Vector3> Corners()
        {
            for (int i = 0; i < 8; i++)
                yield return transform.TransformPoint(center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1)));
        }
        public override Bounds bounds => Bounds.Around(Corners());

        internal override bool Intersect(Ray ray, out float distance, out Vector3 normal)
        {
            // slab test in the box's own space; the ray parameter is the same there as in world space
            Vector3 o = transform.InverseTransformPoint(ray.origin) - center, d = transform.InverseTransformVector(ray.direction), h = size * 0.5f;
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1e-9f) { if (Mathf.Abs(o[i]) > h[i]) { distance = 0; normal = Vector3.zero; return false; } continue; }
                float t1 = (-h[i] - o[i]) / d[i], t2 = (h[i] - o[i]) / d[i];
                if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                if (t1 > enter) { enter = t1; axis = i; }
                exit = Mathf.Min(exit, t2);
            }
            distance = enter;
            var n = Vector3.zero;
            if (axis >= 0) n[axis] = d[axis] > 0 ? -1f : 1f;
            normal = transform.TransformDirection(n);
            return axis >= 0 && enter > 0f && enter <= exit;
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        /// <summary>The axis the capsule lies along: 0 = x, 1 = y, 2 = z.</summary>
        public int direction { get; set; } = 1;

        /// <summary>World end points of the inner segment and the world radius.</summary>
        void Segment(out Vector3 a, out Vector3 b, out float r)
        {
            Vector3 s = transform.lossyScale;
            float sa = Mathf.Abs(s[direction]), so = Mathf.Max(Mathf.Abs(s[(direction + 1) % 3]), Mathf.Abs(s[(direction + 2) % 3]));
            r = radius * so;
            var axis = Vector3.zero; axis[direction] = 1f;
            float half = Mathf.Max(height * sa * 0.5f - r, 0f);
            Vector3 c = transform.TransformPoint(center), u = transform.TransformDirection(axis);
            a = c - u * half; b = c + u * half;
        }
        public override Bounds bounds { get { Segment(out Vector3 a, out Vector3 b, out float r); return Bounds.Around(new[] { a - Vector3.one * r, a + Vector3.one * r, b - Vector3.one * r, b + Vector3.one * r }); } }

        internal override bool Intersect(Ray ray, out float distance, out Vector3 normal)
        {
            Segment(out Vector3 a, out Vector3 b, out float r);
            bool hit = false; distance = float.PositiveInfinity; normal = Vector3.zero;
            foreach (Vector3 end in new[] { a, b })
                if (Sphere(ray, end, r, out float t, out Vector3 n) && t < distance) { hit = true; distance = t; normal = n; }
            Vector3 seg = b - a;
            float len = seg.magnitude;
            if (len < 1e-6f) return hit;
            Vector3 u = seg / len, m = ray.origin - a;
            Vector3 dp = ray.direction - Vector3.Dot(ray.direction, u) * u, mp = m - Vector3.Dot(m, u) * u;
            float qa = dp.sqrMagnitude, qb = 2f * Vector3.Dot(mp, dp), qc = mp.sqrMagnitude - r * r, disc = qb * qb - 4f * qa * qc;
            if (qa < 1e-9f || disc < 0f || qc <= 0f) return hit;
            float tc = (-qb - Mathf.Sqrt(disc)) / (2f * qa), along = Vector3.Dot(m + tc * ray.direction, u);
            if (tc > 0f && along >= 0f && along <= len && tc < distance)
            {
                hit = true; distance = tc;
                normal = (mp + tc * dp).normalized;
            }
            return hit;
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~4;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            RaycastHit[] all = RaycastAll(ray, maxDistance, layerMask);
            hitInfo = all.Length > 0 ? all[0] : default(RaycastHit);
            return all.Length > 0;
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) { return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, DefaultRaycastLayers); }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) { return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask); }

        /// <summary>Every enabled collider on an active object in the layers of the mask that the ray enters, nearest first.</summary>
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit>();
            foreach (Collider c in Engine.FindObjects(typeof(Collider)).Cast<Collider>())
                if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && c.Intersect(ray, out float t, out Vector3 n) && t <= maxDistance)
                    hits.Add(new RaycastHit { collider = c, distance = t, point = ray.GetPoint(t), normal = n });
            // Hits come back sorted nearest first, which is how Physics.Raycast picks the nearest.
            // Unity's RaycastAll returns its hits in no set order.
            return hits.OrderBy(h => h.distance).ToArray();
        }

        /// <summary>A capsule swept along a direction, approximated by rays from its axis and rim; one hit per collider.</summary>
        public static RaycastHit[] CapsuleCastAll(Vector3 point1, Vector3 point2, float radius, Vector3 direction, float maxDistance, int layerMask)
        {
            // Only fifteen rays are cast: from three points along point1 to point2, each with the
            // axis and four rim offsets. A collider that slips between them is missed, and
            // distances are those of the rays rather than of the capsule's surface. A collider the
            // rays start inside gives no hit. Unity sweeps the whole capsule and reports colliders
            // it overlaps at the start with distance zero.
            Vector3 d = direction.normalized, side = Vector3.Cross(d, Mathf.Abs(d.y) < 0.9f ? Vector3.up : Vector3.right).normalized, up = Vector3.Cross(d, side);
            var best = new Dictionary<Collider, RaycastHit>();
            foreach (float f in new[] { 0f, 0.5f, 1f })
                foreach (Vector3 off in new[] { Vector3.zero, side * radius, -side * radius, up * radius, -up * radius })
                    foreach (RaycastHit h in RaycastAll(new Ray(Vector3.Lerp(point1, point2, f) + off, d), maxDistance, layerMask))
                        if (!best.TryGetValue(h.collider, out RaycastHit old) || h.distance < old.distance) best[h.collider] = h;
            return best.Values.OrderBy(h => h.distance).ToArray();
        }
    }

    public struct LayerMask
    {
        static readonly List<string> s_Names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

        /// <summary>Built-in layers keep Unity's numbers; any other name gets the next free user layer (8 on) the first time it is asked.</summary>
        public static int NameToLayer(string layerName)
        {
            int i = s_Names.IndexOf(layerName);
            if (i >= 0 && layerName != "") return i;
            // Unlike Unity, where an unknown name gives -1, a new name is kept and given the next
            // layer from 8 up, so it is found again next time. -1 comes only for a null or empty
            // name, or once all 32 layers are named.
            if (string.IsNullOrEmpty(layerName) || s_Names.Count >= 32) return -1;
            s_Names.Add(layerName);
            return s_Names.Count - 1;
        }
    }
}
