// Stand-in for the Unity engine: Physics (raycasts, body moves, trigger enter/exit), RaycastHit, LayerMask, Bounds, kept plain.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public struct LayerMask
    {
        public int value { get; set; }

        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public struct Bounds
    {
        public Vector3 center { get; set; }
        public Vector3 extents { get; set; }

        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            this.extents = size * 0.5f;
        }

        public Vector3 min { get { return center - extents; } }
        public Vector3 max { get { return center + extents; } }

        public bool Intersects(Bounds other)
        {
            Vector3 a0 = min, a1 = max, b0 = other.min, b1 = other.max;
            return a0.x <= b1.x && a1.x >= b0.x
                && a0.y <= b1.y && a1.y >= b0.y
                && a0.z <= b1.z && a1.z >= b0.z;
        }

        public bool Contains(Vector3 point)
        {
            Vector3 a0 = min, a1 = max;
            return point.x >= a0.x && point.x <= a1.x
                && point.y >= a0.y && point.y <= a1.y
                && point.z >= a0.z && point.z <= a1.z;
        }

        // Slab method: the distance along a unit direction at which the ray enters the box.
        internal bool RayEnter(Vector3 origin, Vector3 direction, out float distance)
        {
            float tMin = 0f, tMax = float.PositiveInfinity;
            Vector3 a0 = min, a1 = max;
            if (!Slab(origin.x, direction.x, a0.x, a1.x, ref tMin, ref tMax)
                || !Slab(origin.y, direction.y, a0.y, a1.y, ref tMin, ref tMax)
                || !Slab(origin.z, direction.z, a0.z, a1.z, ref tMin, ref tMax))
            {
                distance = 0f;
                return false;
            }
            distance = tMin;
            return true;
        }

        static bool Slab(float o, float d, float lo, float hi, ref float tMin, ref float tMax)
        {
            if (d == 0f) return o >= lo && o <= hi;
            float t1 = (lo - o) / d, t2 = (hi - o) / d;
            if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
            if (t1 > tMin) tMin = t1;
            if (t2 < tMax) tMax = t2;
            return tMin <= tMax;
        }
    }

    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            // The default mask here is -1, so colliders on the Ignore Raycast layer are hit.
            // Unity's default mask is DefaultRaycastLayers.
            return Raycast(origin, direction, out hitInfo, maxDistance, -1);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            float length = (float)Math.Sqrt(direction.x * direction.x + direction.y * direction.y + direction.z * direction.z);
            if (length == 0f) return false;
            Vector3 dir = direction * (1f / length);
            Collider best = null;
            float bestDistance = float.PositiveInfinity;
            foreach (Collider c in Host.Live<Collider>())
            {
                // Triggers are always skipped, while Unity's Raycast hits triggers by default
                // (Physics.queriesHitTriggers).
                if (!c.enabled || c.isTrigger) continue;
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                // The ray is tested against the collider's Bounds box rather than its true shape
                // as in Unity, so spheres and rotated boxes can be hit at their box corners.
                Bounds b = c.bounds;
                if (b.Contains(origin)) continue;
                float d;
                if (!b.RayEnter(origin, dir, out d) || d > maxDistance || d >= bestDistance) continue;
                best = c;
                bestDistance = d;
            }
            if (best == null) return false;
            hitInfo.collider = best;
            hitInfo.distance = bestDistance;
            return true;
        }

        // Two colliders that overlap, in either order.
        struct Pair : IEquatable<Pair>
        {
            public readonly Collider a, b;
            public Pair(Collider a, Collider b) { this.a = a; this.b = b; }
            public bool Equals(Pair o)
            {
                return (ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b))
                    || (ReferenceEquals(a, o.b) && ReferenceEquals(b, o.a));
            }
            public override bool Equals(object obj) { return obj is Pair && Equals((Pair)obj); }
            public override int GetHashCode() { return RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b); }
        }

        static readonly List<Pair> s_overlapping = new List<Pair>();   // in the order they began

        internal static void Reset()
        {
            s_overlapping.Clear();
        }

        internal static void Step()
        {
            foreach (Rigidbody body in Host.Live<Rigidbody>())
                body.PhysicsStep();

            var colliders = new List<Collider>();
            foreach (Collider c in Host.Live<Collider>())
                if (c.enabled) colliders.Add(c);
            var bounds = new Bounds[colliders.Count];
            var detects = new bool[colliders.Count];
            for (int i = 0; i < colliders.Count; i++)
            {
                bounds[i] = colliders[i].bounds;
                Rigidbody body = colliders[i].GetComponent<Rigidbody>();
                detects[i] = body != null && body.detectCollisions;
            }

            var before = new HashSet<Pair>(s_overlapping);
            var now = new HashSet<Pair>();
            var entered = new List<Pair>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    // Only trigger pairs are tracked: OnCollisionEnter, OnCollisionExit and
                    // OnTriggerStay are never sent, unlike in Unity.
                    if (!a.isTrigger && !b.isTrigger) continue;
                    if (!detects[i] && !detects[j]) continue;
                    if (ReferenceEquals(a.gameObject, b.gameObject)) continue;
                    // Overlap is judged from bounds boxes, so shapes whose boxes meet but whose
                    // real shapes do not still fire triggers, unlike Unity's exact shape tests.
                    if (!bounds[i].Intersects(bounds[j])) continue;
                    var pair = new Pair(a, b);
                    now.Add(pair);
                    if (!before.Contains(pair)) entered.Add(pair);
                }
            }

            List<Pair> exited = s_overlapping.FindAll(pair => !now.Contains(pair));
            s_overlapping.RemoveAll(pair => !now.Contains(pair));
            s_overlapping.AddRange(entered);

            foreach (Pair pair in exited)
            {
                if (StillLive(pair.a)) Host.Send(pair.a.gameObject, "OnTriggerExit", pair.b);
                if (StillLive(pair.b)) Host.Send(pair.b.gameObject, "OnTriggerExit", pair.a);
            }
            // A collider that an earlier pair's callbacks in this step disabled (or whose object they
            // deactivated) gets no more enters; the pair is dropped so no exit follows either.
            foreach (Pair pair in entered)
            {
                if (!StillOn(pair)) { s_overlapping.Remove(pair); continue; }
                Host.Send(pair.a.gameObject, "OnTriggerEnter", pair.b);
                Host.Send(pair.b.gameObject, "OnTriggerEnter", pair.a);
            }
        }

        static bool StillOn(Pair pair)
        {
            return StillLive(pair.a) && pair.a.enabled && StillLive(pair.b) && pair.b.enabled;
        }

        static bool StillLive(Collider c)
        {
            if (c == null) return false;
            GameObject go = c.gameObject;
            return go != null && Host.IsScene(go) && go.activeInHierarchy;
        }
    }
}
