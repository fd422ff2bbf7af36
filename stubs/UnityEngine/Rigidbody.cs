// Stand-in for the Unity engine: Rigidbody and ForceMode, kept plain (no gravity, no collision response).
using System;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2,
        Acceleration = 5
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

        public void AddForce(Vector3 force, ForceMode mode)
        {
            float m = Math.Max(mass, 1e-7f);
            switch (mode)
            {
                case ForceMode.Impulse:
                    velocity = velocity + force / m;
                    break;
                case ForceMode.Force:
                    velocity = velocity + force * (Time.fixedDeltaTime / m);
                    break;
                case ForceMode.Acceleration:
                    velocity = velocity + force * Time.fixedDeltaTime;
                    break;
                case ForceMode.VelocityChange:
                    velocity = velocity + force;
                    break;
            }
        }

        public void AddForce(Vector3 force)
        {
            AddForce(force, ForceMode.Force);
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
