// Stand-in for the Unity engine: NavMeshAgent, NavMesh and NavMeshPath (straight lines on a flat arena), kept plain.
using System;

namespace UnityEngine
{
    public sealed class NavMeshPath
    {
        public Vector3[] corners { get; internal set; } = new Vector3[0];

        public NavMeshPath() { }
    }

    public static class NavMesh
    {
        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            // Every path is one straight leg that always succeeds and ignores areaMask. Unity
            // searches the baked NavMesh and can fail or return a partial path.
            path.corners = new Vector3[] { sourcePosition, targetPosition };
            return true;
        }
    }

    public class NavMeshAgent : Behaviour
    {
        const float ArriveEpsilon = 1e-4f;

        Vector3 _destination;
        bool _hasPath;
        bool _stopped;

        public float speed { get; set; } = 3.5f;
        public float stoppingDistance { get; set; }
        public bool pathPending { get { return false; } }
        public bool hasPath { get { return _hasPath; } }

        public Vector3 destination
        {
            get { return _destination; }
            set { SetDestination(value); }
        }

        // Distance left in the ground plane; 0 once there is no path (after arrival).
        public float remainingDistance
        {
            get { return _hasPath ? FlatDistance() : 0f; }
        }

        public Vector3 velocity
        {
            get
            {
                if (!Moving()) return Vector3.zero;
                float d = FlatDistance();
                if (d <= ArriveEpsilon || d <= stoppingDistance) return Vector3.zero;
                Vector3 p = transform.position;
                return new Vector3(_destination.x - p.x, 0f, _destination.z - p.z) * (speed / d);
            }
        }

        public bool SetDestination(Vector3 target)
        {
            if (!enabled) return false;
            _destination = target;
            _hasPath = true;
            return true;
        }

        public void Stop() { _stopped = true; }

        public void Resume() { _stopped = false; }

        bool Moving()
        {
            return enabled && !_stopped && _hasPath && gameObject.activeInHierarchy;
        }

        float FlatDistance()
        {
            Vector3 p = transform.position;
            float dx = _destination.x - p.x, dz = _destination.z - p.z;
            return (float)Math.Sqrt(dx * dx + dz * dz);
        }

        internal override void EngineUpdate()
        {
            if (!Moving()) return;
            Vector3 p = transform.position;
            float dx = _destination.x - p.x, dz = _destination.z - p.z;
            float d = (float)Math.Sqrt(dx * dx + dz * dz);
            if (d > ArriveEpsilon && d > stoppingDistance)
            {
                // The agent moves at full speed from the first frame and turns instantly, with
                // none of Unity's acceleration or angularSpeed.
                float step = Math.Min(speed * Time.deltaTime, d);
                transform.position = new Vector3(p.x + dx / d * step, p.y, p.z + dz / d * step);
                transform.rotation = Quaternion.LookRotation(new Vector3(dx, 0f, dz), Vector3.up);
                d -= step;
            }
            if (d <= ArriveEpsilon || d <= stoppingDistance)
                _hasPath = false;
        }
    }
}
