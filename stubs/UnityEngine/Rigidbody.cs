// Stand-in for the Unity engine: Rigidbody and ForceMode, kept plain (no gravity, no collision response).
using System;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public float mass { get; set; } = 1f;
        public bool detectCollisions { get; set; } = true;

        internal bool hasPendingMove;
        internal Vector3 pendingMove;

        // Impulse adds force / mass to the velocity; Force does so over one physics step.
        public void AddForce(Vector3 force, ForceMode mode)
        {
            float m = Math.Max(mass, 1e-7f);
            velocity = velocity + force * ((mode == ForceMode.Impulse ? 1f : Time.fixedDeltaTime) / m);
        }

        // Applied at the next physics step, in place of that step's move by velocity.
        public void MovePosition(Vector3 position)
        {
            pendingMove = position;
            hasPendingMove = true;
        }

        internal void PhysicsStep()
        {
            if (hasPendingMove)
            {
                hasPendingMove = false;
                transform.position = pendingMove;
            }
            else if (!isKinematic)
            {
                transform.position = transform.position + velocity * Time.fixedDeltaTime;
            }
        }
    }
}
