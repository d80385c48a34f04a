// Stand-in for the Unity engine: Collider and its kinds (box, sphere, capsule, mesh, wheel) with real shapes for the physics queries, triggers and resting contact; Collision, ContactPoint, PhysicMaterial.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger;
        public PhysicMaterial sharedMaterial;
        public PhysicMaterial material
        {
            // Returns the shared material itself when one is set, so a change reaches every
            // collider sharing it; Unity hands the collider its own copy of a shared material on
            // first read.
            get { if (sharedMaterial == null) sharedMaterial = new PhysicMaterial(); return sharedMaterial; }
            set => sharedMaterial = value;
        }
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        // World-space shape: the closest point of the solid to p (p itself when inside) and a ray entry test.
        internal virtual Vector3 Closest(Vector3 p) => transform.position;
        internal virtual bool RayTest(Vector3 o, Vector3 d, float max, out float t, out Vector3 n) { t = 0; n = default; return false; }
        internal virtual Vector3[] Extremes() => new[] { transform.position };
        // The convex core of the solid (point, segment or box) grown by r; null for a mesh.
        internal virtual Func<Vector3, Vector3> Core(out float r) { r = 0f; return null; }
        // Signed distance of p to the surface (negative inside) and the outward normal; false when no surface is within reach.
        internal virtual bool Surface(Vector3 p, float reach, out Vector3 n, out float sd)
        {
            n = Vector3.up; sd = 0f;
            var core = Core(out float r);
            if (core == null) return false;
            Vector3 v = p - core(p);
            float m = v.magnitude;
            if (m > 1e-6f) n = v / m;
            sd = m - r;
            return true;
        }
        // Points (grown by r) that stand for this collider on a moving body when it meets `other`.
        internal virtual Vector3[] Samples(Collider other, out float r) { r = 0f; return Extremes(); }
        internal static bool Overlaps(Collider a, Collider b)
        {
            var core = a.Core(out float r);
            if (core != null) return Distance(core, b, b.bounds.center) <= r + 1e-4f;
            core = b.Core(out r);
            return core != null ? Distance(core, a, a.bounds.center) <= r + 1e-4f : a.bounds.Intersects(b.bounds);
        }

        public Vector3 ClosestPoint(Vector3 position) => Closest(position);
        /// <summary>
        /// Worked out whether or not the collider is enabled or its object active; Unity reports an
        /// empty box in those cases.
        /// </summary>
        public Bounds bounds
        {
            get
            {
                var e = Extremes();
                var b = new Bounds(e[0], Vector3.zero);
                foreach (var p in e) b.Encapsulate(p);
                return b;
            }
        }
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            var d = ray.direction.normalized;
            if (!RayTest(ray.origin, d, maxDistance, out float t, out Vector3 n)) return false;
            hitInfo = new RaycastHit { point = ray.origin + d * t, normal = n, distance = t, col = this };
            return true;
        }

        // Distance between the convex query core (given by its projection) and this collider, by alternating projection.
        internal static float Distance(Func<Vector3, Vector3> core, Collider c, Vector3 start)
        {
            Vector3 a = core(start), b = c.Closest(a);
            for (int i = 0; i < 24; i++)
            {
                Vector3 a2 = core(b);
                if ((a2 - a).sqrMagnitude < 1e-10f) break;
                Vector3 b2 = c.Closest(a2);
                bool done = (b2 - b).sqrMagnitude < 1e-10f;
                a = a2; b = b2;
                if (done) break;
            }
            return (a - b).magnitude;
        }
        internal static Vector3 OnSegment(Vector3 a, Vector3 b, Vector3 p)
        {
            Vector3 ab = b - a;
            float l = ab.sqrMagnitude;
            return l < 1e-12f ? a : a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / l);
        }
        internal static bool RaySphere(Vector3 o, Vector3 d, Vector3 c, float r, float max, out float t, out Vector3 n)
        {
            t = 0; n = default;
            Vector3 oc = o - c;
            float b = Vector3.Dot(oc, d), cc = oc.sqrMagnitude - r * r;
            if (cc <= 0f) return false;
            float h = b * b - cc;
            if (h < 0f) return false;
            t = -b - Mathf.Sqrt(h);
            if (t < 0f || t > max) return false;
            n = (o + d * t - c).normalized;
            return true;
        }
        internal static bool RayCapsule(Vector3 o, Vector3 d, Vector3 a, Vector3 b, float r, float max, out float t, out Vector3 n)
        {
            t = float.MaxValue; n = default;
            if ((o - OnSegment(a, b, o)).sqrMagnitude <= r * r) return false;
            bool hit = false;
            Vector3 ba = b - a, oa = o - a;
            float baba = ba.sqrMagnitude, bard = Vector3.Dot(ba, d), baoa = Vector3.Dot(ba, oa);
            float A = baba - bard * bard, B = baba * Vector3.Dot(d, oa) - baoa * bard, C = baba * oa.sqrMagnitude - baoa * baoa - r * r * baba;
            if (A > 1e-9f)
            {
                float h = B * B - A * C;
                if (h >= 0f)
                {
                    float tc = (-B - Mathf.Sqrt(h)) / A, y = baoa + tc * bard;
                    if (y > 0f && y < baba && tc >= 0f && tc <= max) { t = tc; n = (oa + d * tc - ba * (y / baba)).normalized; hit = true; }
                }
            }
            if (RaySphere(o, d, a, r, max, out float t1, out Vector3 n1) && t1 < t) { t = t1; n = n1; hit = true; }
            if (RaySphere(o, d, b, r, max, out float t2, out Vector3 n2) && t2 < t) { t = t2; n = n2; hit = true; }
            return hit;
        }
        internal static Vector3 LossyScale(Transform t)
        {
            Vector3 s = Vector3.one;
            for (; t != null; t = t.parent) s = Vector3.Scale(s, t.localScale);
            return s;
        }
        internal static float MaxAbs(Vector3 v) => Mathf.Max(Mathf.Abs(v.x), Mathf.Max(Mathf.Abs(v.y), Mathf.Abs(v.z)));

        // Oriented box in this transform's local space (center, size); used by Box and Mesh colliders.
        internal Vector3 BoxClosest(Vector3 c, Vector3 s, Vector3 p)
        {
            Vector3 h = s * 0.5f, l = transform.InverseTransformPoint(p) - c;
            return transform.TransformPoint(c + Vector3.Max(-h, Vector3.Min(h, l)));
        }
        internal bool BoxRay(Vector3 c, Vector3 s, Vector3 o, Vector3 d, float max, out float t, out Vector3 n, bool fromInside = false)
        {
            t = 0; n = default;
            Vector3 lo = transform.InverseTransformPoint(o), ld = transform.InverseTransformPoint(o + d) - lo, h = s * 0.5f;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            int axis = -1; float sign = 0;
            for (int i = 0; i < 3; i++)
            {
                float oi = lo[i] - c[i], di = ld[i];
                if (Mathf.Abs(di) < 1e-12f) { if (oi < -h[i] || oi > h[i]) return false; continue; }
                float t1 = (-h[i] - oi) / di, t2 = (h[i] - oi) / di, sg = -1f;
                if (t1 > t2) { float x = t1; t1 = t2; t2 = x; sg = 1f; }
                if (t1 > tmin) { tmin = t1; axis = i; sign = sg; }
                if (t2 < tmax) tmax = t2;
                if (tmin > tmax) return false;
            }
            if (fromInside && tmax >= 0f && tmin <= max) { t = Mathf.Max(tmin, 0f); return true; }
            if (axis < 0 || tmin < 0f || tmin > max) return false;
            t = tmin;
            Vector3 ln = Vector3.zero; ln[axis] = sign;
            n = (transform.rotation * ln).normalized;
            return true;
        }
        internal Vector3[] BoxCorners(Vector3 c, Vector3 s)
        {
            var r = new Vector3[8];
            for (int i = 0; i < 8; i++)
                r[i] = transform.TransformPoint(c + Vector3.Scale(s * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1)));
            return r;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        internal override Vector3 Closest(Vector3 p) => BoxClosest(center, size, p);
        internal override bool RayTest(Vector3 o, Vector3 d, float max, out float t, out Vector3 n) => BoxRay(center, size, o, d, max, out t, out n);
        internal override Vector3[] Extremes() => BoxCorners(center, size);
        internal override Func<Vector3, Vector3> Core(out float r) { r = 0f; return Closest; }
        internal override bool Surface(Vector3 p, float reach, out Vector3 n, out float sd)
        {
            Vector3 h = size * 0.5f, l = transform.InverseTransformPoint(p) - center, q = Vector3.Max(-h, Vector3.Min(h, l));
            Vector3 w = p - transform.TransformPoint(center + q);
            sd = w.magnitude;
            if (sd > 1e-6f) { n = w / sd; return true; }
            int k = 0;
            for (int i = 1; i < 3; i++) if (h[i] - Mathf.Abs(l[i]) < h[k] - Mathf.Abs(l[k])) k = i;
            Vector3 e = Vector3.zero;
            e[k] = l[k] < 0f ? -1f : 1f;
            q = l; q[k] = e[k] * h[k];
            n = transform.rotation * e;
            sd = -(p - transform.TransformPoint(center + q)).magnitude;
            return true;
        }
    }

    /// <summary>The shape a sphere and a wheel share: a ball around a world centre.</summary>
    public abstract class RoundCollider : Collider
    {
        internal abstract Vector3 WorldCenter { get; }
        internal abstract float WorldRadius { get; }
        internal override Vector3 Closest(Vector3 p)
        {
            Vector3 c = WorldCenter, v = p - c;
            float r = WorldRadius;
            return v.sqrMagnitude <= r * r ? p : c + v.normalized * r;
        }
        internal override bool RayTest(Vector3 o, Vector3 d, float max, out float t, out Vector3 n) => RaySphere(o, d, WorldCenter, WorldRadius, max, out t, out n);
        internal override Vector3[] Extremes() { Vector3 c = WorldCenter, r = Vector3.one * WorldRadius; return new[] { c - r, c + r }; }
        internal override Func<Vector3, Vector3> Core(out float r) { Vector3 c = WorldCenter; r = WorldRadius; return _ => c; }
        internal override Vector3[] Samples(Collider other, out float r) { r = WorldRadius; return new[] { WorldCenter }; }
    }

    public class SphereCollider : RoundCollider
    {
        public Vector3 center;
        public float radius = 0.5f;
        internal override Vector3 WorldCenter => transform.TransformPoint(center);
        internal override float WorldRadius => radius * MaxAbs(LossyScale(transform));
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f, height = 2f;
        public int direction = 1;
        internal void Seg(out Vector3 a, out Vector3 b, out float r)
        {
            Vector3 s = LossyScale(transform), ax = Vector3.zero;
            ax[direction] = 1f;
            float sa = Mathf.Abs(s[direction]);
            s[direction] = 0f;
            r = radius * MaxAbs(s);
            float half = Mathf.Max(0f, height * sa * 0.5f - r);
            Vector3 c = transform.TransformPoint(center), w = (transform.rotation * ax) * half;
            a = c - w; b = c + w;
        }
        internal override Vector3 Closest(Vector3 p)
        {
            Seg(out var a, out var b, out float r);
            Vector3 q = OnSegment(a, b, p), v = p - q;
            return v.sqrMagnitude <= r * r ? p : q + v.normalized * r;
        }
        internal override bool RayTest(Vector3 o, Vector3 d, float max, out float t, out Vector3 n)
        {
            Seg(out var a, out var b, out float r);
            return RayCapsule(o, d, a, b, r, max, out t, out n);
        }
        internal override Vector3[] Extremes()
        {
            Seg(out var a, out var b, out float r);
            Vector3 e = Vector3.one * r;
            return new[] { a - e, a + e, b - e, b + e };
        }
        internal override Func<Vector3, Vector3> Core(out float r) { Seg(out var a, out var b, out r); return p => OnSegment(a, b, p); }
        internal override Vector3[] Samples(Collider other, out float r)
        {
            Seg(out var a, out var b, out r);
            return new[] { a, (a + b) * 0.5f, b };
        }
    }

    public class MeshCollider : Collider
    {
        /// <summary>
        /// There is no convex setting in this stub: queries always use the mesh's triangles, where
        /// Unity with convex set works from the mesh's convex hull.
        /// </summary>
        Mesh mesh;
        // As in the engine, the collider keeps the mesh data it was given (read on first use after each assignment).
        public Mesh sharedMesh { get => mesh; set { mesh = value; if (value != null) Baked.table.Remove(value); } }
        Baked B => mesh == null ? null : Baked.table.GetValue(mesh, m => new Baked(m));
        static readonly Vector3 far = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);

        // The triangles in a grid over the mesh's local x-z plane.
        sealed class Baked
        {
            internal static readonly ConditionalWeakTable<Mesh, Baked> table = new ConditionalWeakTable<Mesh, Baked>();
            internal readonly Vector3[] v;
            internal readonly int[] t;
            internal Vector3 lo, hi;
            readonly int n;
            readonly float cx, cz;
            readonly List<int>[] cells;
            readonly int[] seen;
            int stamp;
            internal Baked(Mesh m)
            {
                v = m.vertices; t = m.triangles;
                if (v.Length == 0) return;
                lo = hi = v[0];
                foreach (var p in v) { lo = Vector3.Min(lo, p); hi = Vector3.Max(hi, p); }
                int tc = t.Length / 3;
                n = Mathf.Clamp((int)Mathf.Sqrt(tc * 0.5f) + 1, 1, 256);
                cx = Mathf.Max(hi.x - lo.x, 1e-4f) / n; cz = Mathf.Max(hi.z - lo.z, 1e-4f) / n;
                cells = new List<int>[n * n]; seen = new int[tc];
                for (int i = 0; i < tc; i++)
                {
                    Vector3 a = v[t[3 * i]], b = v[t[3 * i + 1]], c = v[t[3 * i + 2]];
                    Range(Vector3.Min(a, Vector3.Min(b, c)), Vector3.Max(a, Vector3.Max(b, c)), out int x0, out int x1, out int z0, out int z1);
                    for (int x = x0; x <= x1; x++) for (int z = z0; z <= z1; z++) (cells[x * n + z] ??= new List<int>()).Add(i);
                }
            }
            void Range(Vector3 a, Vector3 b, out int x0, out int x1, out int z0, out int z1)
            {
                a = Vector3.Max(a, lo); b = Vector3.Min(b, hi);
                x0 = Mathf.Clamp((int)((a.x - lo.x) / cx), 0, n - 1); x1 = Mathf.Clamp((int)((b.x - lo.x) / cx), 0, n - 1);
                z0 = Mathf.Clamp((int)((a.z - lo.z) / cz), 0, n - 1); z1 = Mathf.Clamp((int)((b.z - lo.z) / cz), 0, n - 1);
            }
            // Triangles in the cells that the local box a..b meets in x and z.
            static readonly List<int> r = new List<int>();
            internal List<int> Near(Vector3 a, Vector3 b)
            {
                r.Clear();
                if (cells == null || a.x > hi.x || b.x < lo.x || a.z > hi.z || b.z < lo.z) return r;
                Range(a, b, out int x0, out int x1, out int z0, out int z1);
                stamp++;
                for (int x = x0; x <= x1; x++)
                    for (int z = z0; z <= z1; z++)
                        if (cells[x * n + z] is List<int> l)
                            foreach (int i in l) if (seen[i] != stamp) { seen[i] = stamp; r.Add(i); }
                return r;
            }
        }

        static Vector3 OnTriangle(Vector3 p, Vector3 a, Vector3 b, Vector3 c, Vector3 n)
        {
            Vector3 q = p - n * Vector3.Dot(p - a, n);
            if (Vector3.Dot(Vector3.Cross(b - a, q - a), n) >= 0f && Vector3.Dot(Vector3.Cross(c - b, q - b), n) >= 0f && Vector3.Dot(Vector3.Cross(a - c, q - c), n) >= 0f) return q;
            Vector3 e0 = OnSegment(a, b, p), e1 = OnSegment(b, c, p), e2 = OnSegment(c, a, p);
            float d0 = (p - e0).sqrMagnitude, d1 = (p - e1).sqrMagnitude, d2 = (p - e2).sqrMagnitude;
            return d0 <= d1 && d0 <= d2 ? e0 : d1 <= d2 ? e1 : e2;
        }
        // The nearest point of the triangles to p within world distance R, with that triangle's face normal.
        bool Nearest(Baked k, Vector3 p, float R, out Vector3 q, out Vector3 fn, out float d)
        {
            q = fn = Vector3.up; d = float.MaxValue;
            Vector3 s = LossyScale(transform), l = transform.InverseTransformPoint(p), o = transform.position;
            Vector3 e = Vector3.one * (R / Mathf.Max(Mathf.Min(Mathf.Abs(s.x), Mathf.Min(Mathf.Abs(s.y), Mathf.Abs(s.z))), 1e-6f));
            Quaternion rot = transform.rotation;
            foreach (int i in k.Near(l - e, l + e))
            {
                Vector3 a = o + rot * Vector3.Scale(s, k.v[k.t[3 * i]]), b = o + rot * Vector3.Scale(s, k.v[k.t[3 * i + 1]]), c = o + rot * Vector3.Scale(s, k.v[k.t[3 * i + 2]]);
                Vector3 tn = Vector3.Cross(b - a, c - a);
                float len = tn.magnitude;
                if (len < 1e-12f) continue;
                tn /= len;
                Vector3 x = OnTriangle(p, a, b, c, tn);
                float dd = (p - x).magnitude;
                if (dd < d) { d = dd; q = x; fn = tn; }
            }
            return d <= R;
        }
        // The nearest point of the mesh's surface (only the bounds box for a mesh without triangles).
        internal override Vector3 Closest(Vector3 p)
        {
            // A point enclosed by the mesh still gets the nearest surface point here; Unity's
            // ClosestPoint returns the point itself when it lies inside a collider it supports.
            var k = B;
            if (k == null || k.v.Length == 0) return far;
            if (k.t.Length < 3) return BoxClosest((k.lo + k.hi) * 0.5f, k.hi - k.lo, p);
            Bounds wb = bounds;
            float span = Mathf.Sqrt(wb.SqrDistance(p)) + wb.size.magnitude;
            for (float R = Mathf.Max(Mathf.Sqrt(wb.SqrDistance(p)), 0.5f); ; R *= 2f)
                if (Nearest(k, p, R, out Vector3 q, out _, out float d) || R > span) return d < float.MaxValue ? q : far;
        }
        internal override bool Surface(Vector3 p, float reach, out Vector3 n, out float sd)
        {
            n = Vector3.up; sd = 0f;
            var k = B;
            if (k == null || k.t.Length < 3) return false;
            if (!Nearest(k, p, reach, out Vector3 q, out Vector3 fn, out float d)) return false;
            Vector3 v = p - q;
            if (Vector3.Dot(v, fn) < 0f) { n = fn; sd = -d; }
            else { n = d > 1e-6f ? v / d : fn; sd = d; }
            return true;
        }
        // Front faces of the mesh's triangles (the bounds box for a mesh without triangles).
        internal override bool RayTest(Vector3 o, Vector3 d, float max, out float t, out Vector3 n)
        {
            t = 0; n = default;
            var k = B;
            if (k == null || k.v.Length == 0) return false;
            Vector3 bc = (k.lo + k.hi) * 0.5f, bs = k.hi - k.lo;
            if (k.t.Length < 3) return BoxRay(bc, bs, o, d, max, out t, out n);
            Vector3 lo = transform.InverseTransformPoint(o), ld = transform.InverseTransformPoint(o + d) - lo;
            float t0 = 0f, t1 = max;
            for (int i = 0; i < 3; i++)
            {
                float a = k.lo[i] - 1e-3f, b = k.hi[i] + 1e-3f;
                if (Mathf.Abs(ld[i]) < 1e-12f) { if (lo[i] < a || lo[i] > b) return false; continue; }
                float ta = (a - lo[i]) / ld[i], tb = (b - lo[i]) / ld[i];
                t0 = Mathf.Max(t0, Mathf.Min(ta, tb)); t1 = Mathf.Min(t1, Mathf.Max(ta, tb));
                if (t0 > t1) return false;
            }
            Vector3 p0 = lo + ld * t0, p1 = lo + ld * t1;
            Vector3[] v = k.v;
            int[] tri = k.t;
            int best = -1; float bt = max;
            foreach (int j in k.Near(Vector3.Min(p0, p1), Vector3.Max(p0, p1)))
            {
                int i = 3 * j;
                Vector3 a = v[tri[i]], e1 = v[tri[i + 1]] - a, e2 = v[tri[i + 2]] - a;
                Vector3 p = Vector3.Cross(ld, e2);
                float det = Vector3.Dot(e1, p);
                if (det < 1e-12f) continue;
                Vector3 s = lo - a;
                float u = Vector3.Dot(s, p) / det;
                if (u < 0f || u > 1f) continue;
                Vector3 q = Vector3.Cross(s, e1);
                float w = Vector3.Dot(ld, q) / det;
                if (w < 0f || u + w > 1f) continue;
                float tt = Vector3.Dot(e2, q) / det;
                if (tt >= 0f && tt <= bt) { bt = tt; best = i; }
            }
            if (best < 0) return false;
            t = bt;
            Vector3 w0 = transform.TransformPoint(v[tri[best]]);
            n = Vector3.Cross(transform.TransformPoint(v[tri[best + 1]]) - w0, transform.TransformPoint(v[tri[best + 2]]) - w0).normalized;
            return true;
        }
        internal override Vector3[] Extremes()
        {
            var k = B;
            return k == null || k.v.Length == 0 ? base.Extremes() : BoxCorners((k.lo + k.hi) * 0.5f, k.hi - k.lo);
        }
    }

    public struct JointSpring { public float spring, damper, targetPosition; }
    /// <summary>
    /// Only the collider, point and normal are filled; Unity's WheelHit also reports force, forward
    /// and sideways slip and their directions.
    /// </summary>
    public struct WheelHit
    {
        public Collider collider;
        public Vector3 point, normal;
    }

    // Ground contact is a ray down the suspension; on the ground the suspension's spring and damper carry the body, a slope rolls
    // it along the wheel's steered forward, the wheel pushes it along that by motor torque over radius, brakes its motion along
    // it by brake torque over radius and grips it along its steered sideways axis at the contact (up to the load), so a steered
    // wheel turns the body; rpm follows the body's speed.
    public class WheelCollider : RoundCollider
    {
        /// <summary>
        /// This stub has no wheel mass, damping rate or forward and sideways friction curves, which
        /// Unity's wheel uses for its tyre forces; grip and braking here follow only the load and
        /// the torques.
        /// </summary>
        public Vector3 center;
        public float radius = 0.5f, suspensionDistance = 0.3f;
        public float motorTorque, brakeTorque, steerAngle;
        public JointSpring suspensionSpring = new JointSpring { spring = 35000f, damper = 4500f, targetPosition = 0.5f };
        public float rpm { get; internal set; }
        float spin;
        internal override Vector3 WorldCenter => transform.TransformPoint(center);
        internal override float WorldRadius => radius * Mathf.Abs(LossyScale(transform).y);
        public bool isGrounded => GetGroundHit(out _);

        public bool GetGroundHit(out WheelHit hit)
        {
            hit = default;
            Rigidbody own = attachedRigidbody;
            Vector3 down = -transform.up;
            float best = float.MaxValue;
            foreach (var h in Physics.RaycastAll(WorldCenter, down, suspensionDistance + WorldRadius, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore))
            {
                if (h.collider == this || (own != null && h.collider.attachedRigidbody == own) || h.distance >= best) continue;
                best = h.distance;
                hit = new WheelHit { collider = h.collider, point = h.point, normal = h.normal };
            }
            return best < float.MaxValue;
        }
        public void GetWorldPose(out Vector3 pos, out Quaternion quat)
        {
            Vector3 up = transform.up;
            float travel = suspensionDistance;
            if (GetGroundHit(out var h)) travel = Mathf.Clamp(Vector3.Dot(WorldCenter - h.point, up) - WorldRadius, 0f, suspensionDistance);
            pos = WorldCenter - up * travel;
            quat = transform.rotation * Quaternion.Euler(0f, steerAngle, 0f) * Quaternion.Euler(spin, 0f, 0f);
        }
        Vector3 Forward => transform.rotation * Quaternion.Euler(0f, steerAngle, 0f) * Vector3.forward;
        // This wheel's dt on the body: the suspension's load up it (its share of the body's weight, the spring by the compression
        // past its target position, the damper by the speed along it), the ground's push along the wheel on a slope (sideways the
        // grip holds it) and the motor's push, the brake's pull toward no motion along the wheel (never past it), then the grip
        // against sideways slip at the contact (up to the load).
        internal void Drive(Rigidbody rb, float sprung, float dt)
        {
            if (!GetGroundHit(out var hit)) return;
            Vector3 up = transform.up, fwd = Forward, side = Vector3.Cross(up, fwd), p = hit.point;
            float r = Mathf.Max(WorldRadius, 1e-4f), m = Mathf.Max(rb.mass, 1e-7f);
            float x = Mathf.Clamp(suspensionDistance + r - Vector3.Dot(WorldCenter - p, up), 0f, suspensionDistance);
            float load = Mathf.Max(0f, (sprung * Physics.gravity.magnitude + suspensionSpring.spring * (x - suspensionSpring.targetPosition * suspensionDistance)) * dt - suspensionSpring.damper * dt * Vector3.Dot(rb.StartPointVelocity(p), up));
            rb.Push(up * load, p);
            Vector3 v = rb.velocity + fwd * ((Vector3.Dot(hit.normal, fwd) * load + motorTorque / r * dt) / m);
            float along = Vector3.Dot(v, fwd), b = Mathf.Abs(brakeTorque) / r / m * dt;
            rb.velocity = v - fwd * Mathf.Clamp(along, -b, b);
            rb.Push(-side * Mathf.Clamp(Vector3.Dot(rb.GetPointVelocity(p), side) * rb.Mass(side, p), -load, load), p);
        }
        internal void Step(float dt)
        {
            Rigidbody rb = attachedRigidbody;
            // In the air rpm only decays here, whatever the torques are; Unity's wheel off the
            // ground still spins up under motor torque and slows under brake torque.
            if (rb == null || !isGrounded) { rpm *= Mathf.Clamp01(1f - 0.25f * dt); }
            else rpm = Vector3.Dot(rb.GetPointVelocity(WorldCenter), Forward) / (2f * Mathf.PI * Mathf.Max(WorldRadius, 1e-4f)) * 60f;
            spin = (spin + rpm * 6f * dt) % 360f;
        }
    }

    /// <summary>
    /// Has none of Unity's friction and bounciness settings.
    /// </summary>
    public class PhysicMaterial : Object { }

    /// <summary>
    /// Unity's ContactPoint also gives thisCollider, separation and impulse; this stub keeps only
    /// the point, normal and other collider.
    /// </summary>
    public struct ContactPoint
    {
        public Vector3 point, normal;
        public Collider otherCollider;
    }

    public class Collision
    {
        public Collider collider;
        public Rigidbody rigidbody;
        public Vector3 relativeVelocity;
        public ContactPoint[] contacts = new ContactPoint[0];
        public int contactCount => contacts.Length;
        public ContactPoint GetContact(int index) => contacts[index];
        /// <summary>
        /// Always taken from the collider here; Unity returns the rigidbody's object and transform
        /// when the collision has one, which differs for a collider on a child of the body.
        /// </summary>
        public GameObject gameObject => collider != null ? collider.gameObject : null;
        public Transform transform => collider != null ? collider.transform : null;
    }
}
