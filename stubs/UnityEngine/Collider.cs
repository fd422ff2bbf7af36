// Stand-in for the Unity engine: Collider, BoxCollider and CapsuleCollider with world axis-aligned bounds, kept plain.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }


        /// <summary>
        /// Computed whether or not the collider is enabled or its object is active; Unity returns
        /// empty bounds for a disabled collider or an inactive object.
        /// </summary>
        public Bounds bounds
        {
            get { return WorldBounds(LocalCenter(), LocalExtents()); }
        }

        internal virtual Vector3 LocalCenter() { return Vector3.zero; }
        internal virtual Vector3 LocalExtents() { return Vector3.zero; }

        // The axis-aligned box around the local box (center, extents) after scale, rotation and position.
        Bounds WorldBounds(Vector3 localCenter, Vector3 localExtents)
        {
            Transform t = transform;
            Vector3 scale = t.lossyScale;
            float ex = Math.Abs(localExtents.x * scale.x);
            float ey = Math.Abs(localExtents.y * scale.y);
            float ez = Math.Abs(localExtents.z * scale.z);
            Quaternion rotation = t.rotation;
            Vector3 ax = rotation * new Vector3(ex, 0f, 0f);
            Vector3 ay = rotation * new Vector3(0f, ey, 0f);
            Vector3 az = rotation * new Vector3(0f, 0f, ez);
            Vector3 extents = new Vector3(
                Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
                Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y),
                Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
            return new Bounds(t.TransformPoint(localCenter), extents * 2f);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = new Vector3(1f, 1f, 1f);

        internal override Vector3 LocalCenter() { return center; }
        internal override Vector3 LocalExtents() { return size * 0.5f; }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;

        internal override Vector3 LocalCenter() { return center; }

        /// <summary>
        /// Always along the local y axis; Unity's CapsuleCollider also has a direction property.
        /// </summary>
        internal override Vector3 LocalExtents()
        {
            float r = Math.Abs(radius);
            float half = Math.Max(Math.Abs(height) * 0.5f, r);
            return new Vector3(r, half, r);
        }
    }
}
