// Stand-in for Unity's 3D physics (Physics, Collider, Box/Sphere/CapsuleCollider, Rigidbody): plain shapes, triggers, raycasts, no collision response.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RigidbodyConstraints { FreezePositionY = 4, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64 }
    public enum RigidbodyInterpolation { None, Interpolate }
    public enum CollisionDetectionMode { Discrete, ContinuousSpeculative = 3 }

    public class Rigidbody : Component
    {
        public float mass = 1, drag, angularDrag = 0.05f;
        public bool useGravity = true, isKinematic;
        public RigidbodyInterpolation interpolation;
        public CollisionDetectionMode collisionDetectionMode;
        public RigidbodyConstraints constraints;
        [NonSerialized] public Vector3 velocity;
        [NonSerialized] private Quaternion? m_MoveRotation;

        public Quaternion rotation => transform.rotation;
        public void MoveRotation(Quaternion rot) => m_MoveRotation = rot;

        internal void Step(float dt)
        {
            if (m_MoveRotation.HasValue) { transform.rotation = m_MoveRotation.Value; m_MoveRotation = null; }
            // useGravity, mass and angularDrag are not read: unlike Unity, a body gets no gravity
            // and only moves by its velocity, scaled down by drag.
            if (isKinematic) return;
            if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) velocity.y = 0;
            velocity *= Mathf.Clamp01(1 - drag * dt);
            transform.position += velocity * dt;
        }
    }

    public abstract class Collider : Component
    {
        [SerializeField] private bool m_Enabled = true;
        public bool isTrigger;
        public Vector3 center;
        private static int s_LastId;
        internal readonly int m_Id = ++s_LastId;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public Bounds bounds { get { MinMax(out var min, out var max); return new Bounds((min + max) * 0.5f, max - min); } }
        internal Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        internal bool Live => this && m_Enabled && gameObject.activeInHierarchy;

        // World axis-aligned box of the shape.
        internal abstract void MinMax(out Vector3 min, out Vector3 max);
        // A round shape gives the point of its core nearest to p and its world radius.
        internal virtual bool Core(Vector3 p, out Vector3 core, out float r) { core = p; r = 0; return false; }

        public virtual Vector3 ClosestPoint(Vector3 position)
        {
            // For a rotated BoxCollider the world box is larger than the shape, so this point can
            // lie outside it, unlike Unity, which gives a point on the collider itself.
            MinMax(out var min, out var max);
            return new Vector3(Mathf.Clamp(position.x, min.x, max.x), Mathf.Clamp(position.y, min.y, max.y), Mathf.Clamp(position.z, min.z, max.z));
        }

        // Distance along the unit direction d from o to where the ray enters; an origin inside is no hit, as in Unity.
        internal virtual bool RayEnter(Vector3 o, Vector3 d, out float t)
        {
            // Rays test the world axis-aligned box too, so they can hit the empty corners around a
            // rotated BoxCollider, which Unity's raycasts would miss.
            MinMax(out var min, out var max);
            float[] lo = { min.x, min.y, min.z }, hi = { max.x, max.y, max.z }, os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z };
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(ds[i]) < 1e-8f) { if (os[i] < lo[i] || os[i] > hi[i]) { t = 0; return false; } continue; }
                float a = (lo[i] - os[i]) / ds[i], b = (hi[i] - os[i]) / ds[i];
                tmin = Math.Max(tmin, Math.Min(a, b));
                tmax = Math.Min(tmax, Math.Max(a, b));
            }
            t = tmin;
            return tmin <= tmax && tmin > 0;
        }

        // Once the world boxes meet: a round shape must also reach the other's nearest point.
        internal bool Overlaps(Collider other) => Touches(this, other) && Touches(other, this);

        private static bool Touches(Collider round, Collider other)
        {
            if (!round.Core(other.bounds.center, out var core, out var r)) return true;
            return (other.ClosestPoint(core) - core).sqrMagnitude <= r * r;
        }

        protected Vector3 WorldScale()
        {
            var s = transform.lossyScale;
            return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        internal override void MinMax(out Vector3 min, out Vector3 max)
        {
            min = max = transform.TransformPoint(center - size * 0.5f);
            for (int i = 1; i < 8; i++)
            {
                var p = transform.TransformPoint(center + new Vector3(((i & 1) - 0.5f) * size.x, ((i >> 1 & 1) - 0.5f) * size.y, ((i >> 2 & 1) - 0.5f) * size.z));
                min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
                max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
            }
        }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;

        private float WorldRadius { get { var s = WorldScale(); return radius * Math.Max(s.x, Math.Max(s.y, s.z)); } }

        internal override void MinMax(out Vector3 min, out Vector3 max)
        {
            var c = transform.TransformPoint(center);
            var r = WorldRadius * Vector3.one;
            min = c - r; max = c + r;
        }

        internal override bool Core(Vector3 p, out Vector3 core, out float r) { core = transform.TransformPoint(center); r = WorldRadius; return true; }

        public override Vector3 ClosestPoint(Vector3 position)
        {
            Core(position, out var c, out var r);
            var d = position - c;
            return d.magnitude <= r ? position : c + d.normalized * r;
        }

        internal override bool RayEnter(Vector3 o, Vector3 d, out float t)
        {
            Core(o, out var c, out var r);
            var m = o - c;
            float b = Vector3.Dot(m, d), q = Vector3.Dot(m, m) - r * r, disc = b * b - q;
            t = -b - Mathf.Sqrt(Math.Max(disc, 0));
            return q > 0 && disc >= 0 && t > 0;
        }
    }

    public class CapsuleCollider : Collider
    {
        /// <summary>
        /// Unity's CapsuleCollider also has a direction field; here none exists and the axis is
        /// always local Y.
        /// </summary>
        public float radius = 0.5f, height = 2;

        // The capsule stands along its local Y axis.
        private void Segment(out Vector3 p1, out Vector3 p2, out float r)
        {
            var s = WorldScale();
            r = radius * Math.Max(s.x, s.z);
            float half = Math.Max(0, height * 0.5f * s.y - r) / Math.Max(s.y, 1e-6f);
            p1 = transform.TransformPoint(center + Vector3.up * half);
            p2 = transform.TransformPoint(center - Vector3.up * half);
        }

        internal override void MinMax(out Vector3 min, out Vector3 max)
        {
            Segment(out var p1, out var p2, out var r);
            min = new Vector3(Math.Min(p1.x, p2.x) - r, Math.Min(p1.y, p2.y) - r, Math.Min(p1.z, p2.z) - r);
            max = new Vector3(Math.Max(p1.x, p2.x) + r, Math.Max(p1.y, p2.y) + r, Math.Max(p1.z, p2.z) + r);
        }

        internal override bool Core(Vector3 p, out Vector3 core, out float r)
        {
            Segment(out var p1, out var p2, out r);
            var ab = p2 - p1;
            float len2 = Vector3.Dot(ab, ab);
            core = p1 + ab * (len2 > 0 ? Mathf.Clamp01(Vector3.Dot(p - p1, ab) / len2) : 0);
            return true;
        }

        public override Vector3 ClosestPoint(Vector3 position)
        {
            Core(position, out var c, out var r);
            var d = position - c;
            return d.magnitude <= r ? position : c + d.normalized * r;
        }
    }

    public static class Physics
    {
        private static readonly Dictionary<(int, int), (Collider a, Collider b)> s_Touching = new Dictionary<(int, int), (Collider, Collider)>();

        private static List<Collider> LiveColliders(int layerMask)
        {
            var list = new List<Collider>();
            foreach (var c in Object.FindObjectsOfType<Collider>())
                if (c.Live && (layerMask & (1 << c.gameObject.layer)) != 0) list.Add(c);
            return list;
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layermask)
        {
            var hits = new List<RaycastHit>();
            var d = direction.normalized;
            foreach (var c in LiveColliders(layermask))
                if (c.RayEnter(origin, d, out var t) && t <= maxDistance)
                    hits.Add(new RaycastHit { point = origin + d * t, distance = t, collider = c });
            return hits.ToArray();
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            bool found = false;
            foreach (var hit in RaycastAll(origin, direction, maxDistance, layerMask))
                if (!found || hit.distance < hitInfo.distance) { hitInfo = hit; found = true; }
            return found;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) =>
            Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);

        public static bool CheckSphere(Vector3 position, float radius, int layerMask)
        {
            foreach (var c in LiveColliders(layerMask))
                if ((c.ClosestPoint(position) - position).sqrMagnitude <= radius * radius) return true;
            return false;
        }

        internal static bool Apart(Vector3 a0, Vector3 a1, Vector3 b0, Vector3 b1) =>
            a0.x > b1.x || b0.x > a1.x || a0.y > b1.y || b0.y > a1.y || a0.z > b1.z || b0.z > a1.z;

        // Called by the loop after each FixedUpdate pass.
        internal static void Simulate(float fixedDeltaTime)
        {
            foreach (var body in Object.FindObjectsOfType<Rigidbody>())
                if (body) body.Step(fixedDeltaTime);

            var colliders = LiveColliders(~0);
            var bodies = new Rigidbody[colliders.Count];
            var boxes = new (Vector3 min, Vector3 max)[colliders.Count];
            for (int i = 0; i < colliders.Count; i++) { bodies[i] = colliders[i].attachedRigidbody; colliders[i].MinMax(out boxes[i].min, out boxes[i].max); }
            var now = new Dictionary<(int, int), (Collider a, Collider b)>();
            var entered = new List<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    // Pairs without a trigger are dropped here: unlike Unity, solid colliders do
                    // not block each other and this pass sends no OnCollisionEnter.
                    if (!(a.isTrigger || b.isTrigger) || (bodies[i] == null && bodies[j] == null) || bodies[i] == bodies[j]
                        || Apart(boxes[i].min, boxes[i].max, boxes[j].min, boxes[j].max) || !a.Overlaps(b)) continue;
                    var key = a.m_Id < b.m_Id ? (a.m_Id, b.m_Id) : (b.m_Id, a.m_Id);
                    now[key] = (a, b);
                    if (!s_Touching.ContainsKey(key)) entered.Add((a, b));
                }
            var exited = new List<(Collider, Collider)>();
            foreach (var pair in s_Touching)
                if (!now.ContainsKey(pair.Key) && pair.Value.a.Live && pair.Value.b.Live) exited.Add(pair.Value);
            s_Touching.Clear();
            foreach (var pair in now) s_Touching.Add(pair.Key, pair.Value);

            // Only enter and exit are sent; Unity also sends OnTriggerStay every physics step
            // while a pair keeps touching, which this pass does not.
            foreach (var (a, b) in entered) { Send(a, "OnTriggerEnter", b); Send(b, "OnTriggerEnter", a); }
            foreach (var (a, b) in exited) { Send(a, "OnTriggerExit", b); Send(b, "OnTriggerExit", a); }
        }

        // As in Unity, the message goes to the collider's object and to its rigidbody's object when that is another one.
        private static void Send(Collider self, string message, Collider other)
        {
            if (!self) return;
            self.gameObject.InvokeMessage(message, other);
            var body = self.attachedRigidbody;
            if (body && body.gameObject != self.gameObject) body.gameObject.InvokeMessage(message, other);
        }
    }
}
