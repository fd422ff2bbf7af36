// Stand-in for the Unity engine: Physics2D raycast against 2D boxes, Collider2D, BoxCollider2D, Rigidbody2D, RaycastHit2D, kept plain.
using System;

namespace UnityEngine
{
    public class Collider2D : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1f, 1f);
        public Vector2 offset { get; set; }
    }

    public class Rigidbody2D : Component
    {
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public static class Physics2D
    {
        // The nearest enabled box the ray meets; a box holding the origin is met at distance 0.
        // With a zero direction it is a point test.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            var hit = new RaycastHit2D();
            float length = (float)Math.Sqrt(direction.x * direction.x + direction.y * direction.y);
            float dx = length > 0f ? direction.x / length : 0f;
            float dy = length > 0f ? direction.y / length : 0f;
            float best = float.PositiveInfinity;
            foreach (Collider2D c in Host.Live<Collider2D>())
            {
                BoxCollider2D box = c as BoxCollider2D;
                if (box == null || !box.enabled) continue;
                Vector3 p = box.transform.position;
                Vector3 s = box.transform.lossyScale;
                float cx = p.x + box.offset.x, cy = p.y + box.offset.y;
                float hx = Math.Abs(box.size.x * s.x) * 0.5f, hy = Math.Abs(box.size.y * s.y) * 0.5f;
                float tMin = 0f, tMax = float.PositiveInfinity;
                if (!Slab(origin.x, dx, cx - hx, cx + hx, ref tMin, ref tMax)) continue;
                if (!Slab(origin.y, dy, cy - hy, cy + hy, ref tMin, ref tMax)) continue;
                if (tMin >= best) continue;
                best = tMin;
                hit.collider = box;
                hit.distance = tMin;
                hit.point = new Vector2(origin.x + dx * tMin, origin.y + dy * tMin);
            }
            return hit;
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
}
