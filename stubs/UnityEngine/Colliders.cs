// Stand-in for UnityEngine.Collider, SphereCollider, BoxCollider, CapsuleCollider, MeshCollider and CharacterController
// (Unity engine): plain convex shapes around the transform used by the stand-in physics; no real solver.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Each collider becomes a world-space sphere, capsule or oriented box built from its
    /// transform's position, rotation and lossy scale. Overlap tests come from alternating
    /// closest-point projections and raycasts from analytic ray tests, so results near touching
    /// contact can differ from Unity's exact physics queries.
    /// </summary>
    public enum CollisionFlags { None = 0, Sides = 1, CollidedSides = 1, Above = 2, CollidedAbove = 2, Below = 4, CollidedBelow = 4 }

    // World-space shape of a collider: 0 sphere (c, r), 1 capsule (segment a-b, r), 2 oriented box (c, rot, half).
    internal struct Shape
    {
        public int kind;
        public Vector3 c, a, b, half;
        public float r;
        public Quaternion rot;

        public Vector3 Center => kind == 1 ? (a + b) * 0.5f : c;

        public static Vector3 ClosestOnSegment(Vector3 a, Vector3 b, Vector3 p)
        {
            Vector3 ab = b - a;
            float l2 = Vector3.Dot(ab, ab);
            if (l2 < 1e-12f) return a;
            return a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / l2);
        }

        public Vector3 Closest(Vector3 p)
        {
            switch (kind)
            {
                case 0: case 1:
                {
                    Vector3 q = kind == 0 ? c : ClosestOnSegment(a, b, p);
                    Vector3 d = p - q;
                    float m = d.magnitude;
                    return m <= r ? p : q + d * (r / m);
                }
                default:
                {
                    Vector3 l = Quaternion.Inverse(rot) * (p - c);
                    l = new Vector3(Mathf.Clamp(l.x, -half.x, half.x), Mathf.Clamp(l.y, -half.y, half.y), Mathf.Clamp(l.z, -half.z, half.z));
                    return c + rot * l;
                }
            }
        }

        public bool Contains(Vector3 p) => (Closest(p) - p).sqrMagnitude < 1e-10f;

        public void MinMax(out Vector3 mn, out Vector3 mx)
        {
            if (kind == 0) { var e = new Vector3(r, r, r); mn = c - e; mx = c + e; return; }
            if (kind == 1) { var e = new Vector3(r, r, r); mn = Vector3.Min(a, b) - e; mx = Vector3.Max(a, b) + e; return; }
            Vector3 ex = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                Vector3 axis = rot * (i == 0 ? Vector3.right : i == 1 ? Vector3.up : Vector3.forward);
                float h = half[i];
                ex += new Vector3(Mathf.Abs(axis.x) * h, Mathf.Abs(axis.y) * h, Mathf.Abs(axis.z) * h);
            }
            mn = c - ex; mx = c + ex;
        }

        public Bounds Bounds { get { MinMax(out var mn, out var mx); return new Bounds((mn + mx) * 0.5f, mx - mn); } }

        // Convex overlap by alternating closest-point projections (exact enough for gameplay checks).
        public static bool Overlap(in Shape s, in Shape o, out Vector3 contact)
        {
            if (s.kind == 0 && o.kind == 0)
            {
                Vector3 d = o.c - s.c;
                contact = s.c + d * 0.5f;
                return d.sqrMagnitude <= (s.r + o.r) * (s.r + o.r);
            }
            Vector3 p = o.Center, q = p;
            for (int i = 0; i < 24; i++)
            {
                q = s.Closest(p);
                Vector3 p2 = o.Closest(q);
                if ((p2 - q).sqrMagnitude < 1e-8f) { contact = q; return true; }
                if ((p2 - p).sqrMagnitude < 1e-12f) break;
                p = p2;
            }
            contact = (p + q) * 0.5f;
            return (o.Closest(q) - q).sqrMagnitude < 1e-6f;
        }

        static bool RaySphere(Vector3 o, Vector3 d, Vector3 c, float r, out float t)
        {
            Vector3 m = o - c;
            float b = Vector3.Dot(m, d), cc = Vector3.Dot(m, m) - r * r;
            t = 0;
            if (cc > 0 && b > 0) return false;
            float disc = b * b - cc;
            if (disc < 0) return false;
            t = Mathf.Max(0f, -b - Mathf.Sqrt(disc));
            return true;
        }

        // d must be normalized. Returns the entry distance and the surface normal there.
        public bool Raycast(Vector3 o, Vector3 d, out float t, out Vector3 n)
        {
            t = float.PositiveInfinity; n = Vector3.zero;
            if (kind == 0)
            {
                if (!RaySphere(o, d, c, r, out t)) return false;
                n = (o + d * t - c).normalized;
                return true;
            }
            if (kind == 1)
            {
                bool hit = false;
                if (RaySphere(o, d, a, r, out float ta) && ta < t) { t = ta; hit = true; }
                if (RaySphere(o, d, b, r, out float tb) && tb < t) { t = tb; hit = true; }
                Vector3 ab = b - a; float len = ab.magnitude;
                if (len > 1e-6f)
                {
                    Vector3 u = ab / len, m = o - a;
                    Vector3 md = m - u * Vector3.Dot(m, u), dd = d - u * Vector3.Dot(d, u);
                    float A = Vector3.Dot(dd, dd), B = 2f * Vector3.Dot(md, dd), C = Vector3.Dot(md, md) - r * r;
                    float disc = B * B - 4 * A * C;
                    if (A > 1e-12f && disc >= 0)
                    {
                        float tc = (-B - Mathf.Sqrt(disc)) / (2 * A);
                        float s = Vector3.Dot(m + d * tc, u);
                        if (tc >= 0 && s >= 0 && s <= len && tc < t) { t = tc; hit = true; }
                    }
                }
                if (hit) n = (o + d * t - ClosestOnSegment(a, b, o + d * t)).normalized;
                return hit;
            }
            Quaternion inv = Quaternion.Inverse(rot);
            Vector3 lo = inv * (o - c), ld = inv * d;
            float tmin = 0f, tmax = float.PositiveInfinity; int axis = -1; float sign = 0;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(ld[i]) < 1e-9f) { if (lo[i] < -half[i] || lo[i] > half[i]) return false; continue; }
                float t1 = (-half[i] - lo[i]) / ld[i], t2 = (half[i] - lo[i]) / ld[i];
                float sg = -1f;
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; sg = 1f; }
                if (t1 > tmin) { tmin = t1; axis = i; sign = sg; }
                tmax = Mathf.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            t = tmin;
            Vector3 ln = Vector3.zero;
            if (axis >= 0) ln[axis] = sign;
            n = rot * ln;
            return true;
        }
    }

    public abstract class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] bool m_IsTrigger;

        internal static readonly List<Collider> s_All = new List<Collider>();
        static int s_NextSerial;
        internal readonly int m_Serial;
        protected Collider() { m_Serial = ++s_NextSerial; s_All.Add(this); }

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        public Bounds bounds => GetShape().Bounds;

        internal bool IsLive => this != null && m_Enabled && gameObject.activeInHierarchy;
        internal abstract Shape GetShape();

        internal static float MaxAbs(float a, float b) => Mathf.Max(Mathf.Abs(a), Mathf.Abs(b));

        internal Shape Capsule(Vector3 center, float radius, float height, int direction)
        {
            var t = transform;
            Vector3 s = t.lossyScale;
            Vector3 axisLocal = direction == 0 ? Vector3.right : direction == 2 ? Vector3.forward : Vector3.up;
            float along = Mathf.Abs(s[direction]);
            float rs = direction == 0 ? MaxAbs(s.y, s.z) : direction == 2 ? MaxAbs(s.x, s.y) : MaxAbs(s.x, s.z);
            float r = radius * rs;
            float h = Mathf.Max(0f, height * along * 0.5f - r);
            Vector3 c = t.TransformPoint(center), axis = t.rotation * axisLocal;
            return new Shape { kind = 1, a = c - axis * h, b = c + axis * h, r = r };
        }

        internal Shape Box(Vector3 center, Vector3 size)
        {
            var t = transform;
            Vector3 s = t.lossyScale;
            return new Shape { kind = 2, c = t.TransformPoint(center), rot = t.rotation,
                half = new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), Mathf.Abs(size.z * s.z)) * 0.5f };
        }
    }

    public class SphereCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] float m_Radius = 0.5f;
        public Vector3 center { get => m_Center; set => m_Center = value; }
        public float radius { get => m_Radius; set => m_Radius = value; }
        internal override Shape GetShape()
        {
            var t = transform; Vector3 s = t.lossyScale;
            return new Shape { kind = 0, c = t.TransformPoint(m_Center), r = m_Radius * MaxAbs(MaxAbs(s.x, s.y), s.z) };
        }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] Vector3 m_Size = Vector3.one;
        public Vector3 center { get => m_Center; set => m_Center = value; }
        public Vector3 size { get => m_Size; set => m_Size = value; }
        internal override Shape GetShape() => Box(m_Center, m_Size);
    }

    public class CapsuleCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] float m_Radius = 0.5f;
        [SerializeField] float m_Height = 2f;
        [SerializeField] int m_Direction = 1;
        public Vector3 center { get => m_Center; set => m_Center = value; }
        public float radius { get => m_Radius; set => m_Radius = value; }
        public float height { get => m_Height; set => m_Height = value; }
        public int direction { get => m_Direction; set => m_Direction = Math.Clamp(value, 0, 2); }
        internal override Shape GetShape() => Capsule(m_Center, m_Radius, m_Height, m_Direction);
    }

    // Treated as the box around its mesh's bounds.
    public class MeshCollider : Collider
    {
        [SerializeField] Mesh m_Mesh;
        [SerializeField] bool m_Convex;
        public Mesh sharedMesh { get => m_Mesh; set => m_Mesh = value; }
        public bool convex { get => m_Convex; set => m_Convex = value; }
        internal override Shape GetShape()
        {
            // A MeshCollider with no mesh is a unit box here, whereas in Unity it has no shape and
            // nothing hits it.
            if (m_Mesh == null) return Box(Vector3.zero, Vector3.one);
            var b = m_Mesh.bounds;
            return Box(b.center, b.size);
        }
    }

    // A capsule along Y. Move() shifts the transform; it is grounded at or below y = 0 or when resting on a solid collider.
    public class CharacterController : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] float m_Radius = 0.5f;
        [SerializeField] float m_Height = 2f;
        [SerializeField] float m_SkinWidth = 0.08f;

        bool m_Grounded;
        Vector3 m_Velocity;
        float m_FallSpeed;
        CollisionFlags m_Flags;

        public Vector3 center { get => m_Center; set => m_Center = value; }
        public float radius { get => m_Radius; set => m_Radius = value; }
        public float height { get => m_Height; set => m_Height = value; }
        public float skinWidth { get => m_SkinWidth; set => m_SkinWidth = value; }
        public bool isGrounded => m_Grounded;
        public Vector3 velocity => m_Velocity;
        public CollisionFlags collisionFlags => m_Flags;

        internal override Shape GetShape() => Capsule(m_Center, m_Radius, m_Height, 1);

        /// <summary>
        /// The whole motion is applied and only the ground below is checked, so collisionFlags
        /// never reports Sides or Above. Unity's Move instead slides along and stops at colliders
        /// in its path.
        /// </summary>
        public CollisionFlags Move(Vector3 motion)
        {
            var t = transform;
            Vector3 before = t.position;
            t.position = before + motion;
            m_Grounded = false;
            if (motion.y <= 0f)
            {
                var sh = GetShape();
                float bottom = sh.a.y - sh.r, halfH = (sh.b.y - sh.a.y) * 0.5f + sh.r;
                Vector3 mid = (sh.a + sh.b) * 0.5f;
                if (bottom <= 0f)
                {
                    t.position += new Vector3(0f, -bottom, 0f);
                    m_Grounded = true;
                }
                else if (Physics.RaycastInternal(mid, Vector3.down, halfH + m_SkinWidth, Physics.DefaultRaycastLayers, false, this, out RaycastHit hit))
                {
                    t.position += new Vector3(0f, hit.point.y - bottom, 0f);
                    m_Grounded = true;
                }
            }
            float dt = Time.deltaTime;
            m_Velocity = dt > 0f ? (t.position - before) / dt : Vector3.zero;
            m_Flags = m_Grounded ? CollisionFlags.Below : CollisionFlags.None;
            return m_Flags;
        }

        public bool SimpleMove(Vector3 speed)
        {
            float dt = Time.deltaTime;
            m_FallSpeed = m_Grounded ? Physics.gravity.y * dt : m_FallSpeed + Physics.gravity.y * dt;
            Move(new Vector3(speed.x * dt, m_FallSpeed * dt, speed.z * dt));
            return m_Grounded;
        }
    }
}
