// Stand-in for the Unity engine: Physics2D raycast against 2D boxes, Collider2D, BoxCollider2D, Rigidbody2D, RaycastHit2D, kept plain.
using System;

namespace UnityEngine
{
    public class Collider2D : Component
    {
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1f, 1f);
    }

    public class Rigidbody2D : Component
    {
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
    }

    public static class Physics2D
    {
        // Only the zero direction that the scripts use: a point test, the first box that holds the point.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            foreach (Collider2D c in Host.Live<Collider2D>())
            {
                BoxCollider2D box = c as BoxCollider2D;
                if (box == null) continue;
                Vector3 p = box.transform.position;
                Vector3 s = box.transform.lossyScale;
                float hx = Math.Abs(box.size.x * s.x) * 0.5f, hy = Math.Abs(box.size.y * s.y) * 0.5f;
                if (Math.Abs(origin.x - p.x) <= hx && Math.Abs(origin.y - p.y) <= hy)
                    return new RaycastHit2D { collider = box };
            }
            return new RaycastHit2D();
        }
    }
}
