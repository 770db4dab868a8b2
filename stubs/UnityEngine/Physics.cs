// Stand-in for UnityEngine.Physics, Ray, RaycastHit, LayerMask, Collision and ContactPoint (Unity engine): plain
// queries against collider shapes and, each frame, trigger/collision messages for overlapping pairs.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }

    public struct Ray
    {
        Vector3 m_Origin, m_Direction;
        public Ray(Vector3 origin, Vector3 direction) { m_Origin = origin; m_Direction = direction.normalized; }
        public Vector3 origin { get => m_Origin; set => m_Origin = value; }
        public Vector3 direction { get => m_Direction; set => m_Direction = value.normalized; }
        public Vector3 GetPoint(float distance) => m_Origin + m_Direction * distance;
        public override string ToString() => $"Origin: {m_Origin}, Dir: {m_Direction}";
    }

    public struct RaycastHit
    {
        internal Collider m_Collider;
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider => m_Collider;
        /// <summary>
        /// Here this is always the collider's transform, while Unity returns the transform of the
        /// attached Rigidbody when there is one.
        /// </summary>
        public Transform transform => m_Collider != null ? m_Collider.transform : null;
        public Rigidbody rigidbody => m_Collider != null ? m_Collider.attachedRigidbody : null;
    }

    [Serializable]
    public struct LayerMask
    {
        [SerializeField] int m_Mask;
        public int value { get => m_Mask; set => m_Mask = value; }
        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        static readonly string[] s_Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        /// <summary>
        /// Only the built-in layer names listed in s_Names resolve, and any other name gives -1,
        /// whereas Unity also resolves user layer names set in the project's tag settings.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < s_Names.Length; i++) if (s_Names[i].Length > 0 && s_Names[i] == layerName) return i;
            return -1;
        }
        public static string LayerToName(int layer) => layer >= 0 && layer < s_Names.Length ? s_Names[layer] : "";
        public static int GetMask(params string[] layerNames)
        {
            int m = 0;
            if (layerNames != null) foreach (var n in layerNames) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; }
            return m;
        }
    }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public Collider thisCollider { get; internal set; }
        public Collider otherCollider { get; internal set; }
        public float separation { get; internal set; }
    }

    public class Collision
    {
        internal Collider m_Collider;
        internal Rigidbody m_Body;
        internal ContactPoint[] m_Contacts;
        public Collider collider => m_Collider;
        public Rigidbody rigidbody => m_Body;
        public GameObject gameObject => m_Body != null ? m_Body.gameObject : m_Collider != null ? m_Collider.gameObject : null;
        public Transform transform => m_Body != null ? m_Body.transform : m_Collider != null ? m_Collider.transform : null;
        public Vector3 relativeVelocity { get; internal set; }
        public ContactPoint[] contacts => (ContactPoint[])m_Contacts.Clone();
        public int contactCount => m_Contacts.Length;
        public ContactPoint GetContact(int index) => m_Contacts[index];
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = -1;
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
        public static bool queriesHitTriggers { get; set; } = true;

        static bool HitsTriggers(QueryTriggerInteraction q) => q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);

        static IEnumerable<Collider> Live()
        {
            Collider.s_All.RemoveAll(c => c == null);
            foreach (var c in Collider.s_All.ToArray()) if (c.IsLive) yield return c;
        }

        static bool Accept(Collider c, int mask, bool triggers) => (mask & (1 << c.gameObject.layer)) != 0 && (triggers || !c.isTrigger);

        internal static Bounds WorldBounds(Transform t, Vector3 center, Vector3 extents)
        {
            var sh = new Shape { kind = 2, c = t.TransformPoint(center), rot = t.rotation, half = Vector3.Scale(extents, t.lossyScale) };
            sh.half = new Vector3(Mathf.Abs(sh.half.x), Mathf.Abs(sh.half.y), Mathf.Abs(sh.half.z));
            return sh.Bounds;
        }

        static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, bool triggers, Collider self, bool firstOnly)
        {
            var hits = new List<RaycastHit>();
            Vector3 d = direction.normalized;
            if (d == Vector3.zero) return hits;
            foreach (var c in Live())
            {
                if (!Accept(c, layerMask, triggers)) continue;
                if (self != null && (c == self || c.transform.IsChildOf(self.transform))) continue;
                var sh = c.GetShape();
                if (sh.Contains(origin) || !sh.Raycast(origin, d, out float t, out Vector3 n) || t > maxDistance) continue;
                hits.Add(new RaycastHit { point = origin + d * t, normal = n, distance = t, m_Collider = c });
            }
            // RaycastAll results come back sorted by distance here, while Unity gives them in no
            // guaranteed order.
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            if (firstOnly && hits.Count > 1) hits.RemoveRange(1, hits.Count - 1);
            return hits;
        }

        internal static bool RaycastInternal(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, bool triggers, Collider self, out RaycastHit hit)
        {
            var hits = Cast(origin, direction, maxDistance, layerMask, triggers, self, true);
            hit = hits.Count > 0 ? hits[0] : default;
            return hits.Count > 0;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => RaycastInternal(origin, direction, maxDistance, layerMask, HitsTriggers(queryTriggerInteraction), null, out _);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => RaycastInternal(origin, direction, maxDistance, layerMask, HitsTriggers(queryTriggerInteraction), null, out hitInfo);
        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Raycast(ray.origin, ray.direction, maxDistance, layerMask, queryTriggerInteraction);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Cast(origin, direction, maxDistance, layerMask, HitsTriggers(queryTriggerInteraction), null, false).ToArray();
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => RaycastAll(ray.origin, ray.direction, maxDistance, layerMask, queryTriggerInteraction);

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var list = new List<Collider>();
            bool triggers = HitsTriggers(queryTriggerInteraction);
            foreach (var c in Live())
                if (Accept(c, layerMask, triggers) && (c.GetShape().Closest(position) - position).sqrMagnitude <= radius * radius) list.Add(c);
            return list.ToArray();
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => OverlapSphere(position, radius, layerMask, queryTriggerInteraction).Length > 0;

        // ---- per-frame simulation (EngineHost.PhysicsStep) ----

        struct Pair { public Collider a, b; public bool trigger; public Vector3 contact; }
        static Dictionary<long, Pair> s_Pairs = new Dictionary<long, Pair>();

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook()
        {
            EngineHost.PhysicsStep += Step;
            EngineHost.Resetting += () =>
            {
                s_Pairs.Clear(); Collider.s_All.Clear(); Rigidbody.s_All.Clear();
                gravity = new Vector3(0f, -9.81f, 0f); queriesHitTriggers = true;
            };
        }

        internal static void Step()
        {
            float dt = Time.deltaTime;
            Rigidbody.s_All.RemoveAll(r => r == null);
            foreach (var rb in Rigidbody.s_All.ToArray())
                if (rb != null && rb.gameObject.activeInHierarchy) rb.Simulate(dt);

            var live = new List<Collider>(Live());
            int n = live.Count;
            var shapes = new Shape[n];
            var mins = new Vector3[n];
            var maxs = new Vector3[n];
            var bodies = new Rigidbody[n];
            for (int i = 0; i < n; i++)
            {
                shapes[i] = live[i].GetShape();
                shapes[i].MinMax(out mins[i], out maxs[i]);
                bodies[i] = live[i].attachedRigidbody;
            }

            var now = new Dictionary<long, Pair>();
            for (int i = 0; i < n; i++)
                for (int j = i + 1; j < n; j++)
                {
                    if (maxs[i].x < mins[j].x || maxs[j].x < mins[i].x || maxs[i].y < mins[j].y || maxs[j].y < mins[i].y ||
                        maxs[i].z < mins[j].z || maxs[j].z < mins[i].z) continue;
                    Collider a = live[i], b = live[j];
                    if (a.gameObject == b.gameObject || (bodies[i] != null && bodies[i] == bodies[j])) continue;
                    bool trig = a.isTrigger || b.isTrigger;
                    // Two trigger colliders with no Rigidbody on either side still produce trigger
                    // messages in this stub; Unity sends trigger messages only when at least one
                    // of the two objects has a Rigidbody.
                    if (bodies[i] == null && bodies[j] == null &&
                        (!trig || a.transform.IsChildOf(b.transform) || b.transform.IsChildOf(a.transform))) continue;
                    if (!Shape.Overlap(shapes[i], shapes[j], out Vector3 contact)) continue;
                    if (a.m_Serial > b.m_Serial) { var t = a; a = b; b = t; }
                    now[Key(a, b)] = new Pair { a = a, b = b, trigger = trig, contact = contact };
                }

            var events = new List<(Pair p, string msg)>();
            foreach (var kv in now)
            {
                bool had = s_Pairs.ContainsKey(kv.Key);
                if (kv.Value.trigger) events.Add((kv.Value, had ? "OnTriggerStay" : "OnTriggerEnter"));
                else if (!had) events.Add((kv.Value, "OnCollisionEnter"));
            }
            foreach (var kv in s_Pairs)
                if (!now.ContainsKey(kv.Key))
                    events.Add((kv.Value, kv.Value.trigger ? "OnTriggerExit" : "OnCollisionExit"));
            s_Pairs = now;

            foreach (var (p, msg) in events)
            {
                if (p.a == null || p.b == null) continue;
                Deliver(p.a, p.b, p, msg);
                Deliver(p.b, p.a, p, msg);
            }
        }

        static long Key(Collider a, Collider b) => ((long)a.m_Serial << 32) | (uint)b.m_Serial;

        static void Deliver(Collider self, Collider other, Pair p, string msg)
        {
            if (self == null || other == null) return;
            var body = self.attachedRigidbody;
            object arg = other;
            if (msg.StartsWith("OnCollision", StringComparison.Ordinal))
            {
                var ob = other.attachedRigidbody;
                // The contact normal is only the direction between the two transform positions,
                // and each Collision holds a single contact point at the overlap position; Unity
                // reports surface normals and may report several contacts.
                Vector3 n = (self.transform.position - other.transform.position).normalized;
                arg = new Collision
                {
                    m_Collider = other, m_Body = ob,
                    relativeVelocity = (ob != null ? ob.velocity : Vector3.zero) - (body != null ? body.velocity : Vector3.zero),
                    m_Contacts = new[] { new ContactPoint { point = p.contact, normal = n, thisCollider = self, otherCollider = other } },
                };
            }
            var go = self.gameObject;
            if (go != null && go.activeInHierarchy) go.SendMessage(msg, arg, SendMessageOptions.DontRequireReceiver);
            if (body != null && body.gameObject != go && body.gameObject.activeInHierarchy)
                body.gameObject.SendMessage(msg, arg, SendMessageOptions.DontRequireReceiver);
        }
    }
}
