/*
 * Keeps a SWAT at distanceFromTarget from its target, on the line from the target through the
 * SWAT, by resetting the NavMeshAgent destination each frame.
 */
using UnityEngine;

public class SWATHoveringState : ABState {

    [HideInInspector]
    public Transform target;

    public float distanceFromTarget;
    Transform _transform;
    NavMeshAgent _navMeshAgent;
    
    void Awake() {
        _mode = ABState.StateMode.MOVEMENT;
        _type = ABState.StateType.HOVERING;
        target = null;
        _transform = transform;
        _navMeshAgent = GetComponent<NavMeshAgent>();
    }

    void Update() {
        if (target == null) {
            return;
        }

        // With the SWAT at (4,0,0), the target at the origin and distanceFromTarget 3, the
        // destination is (3,0,0).
        Vector3 vector = (_transform.position - target.position).normalized;
        vector *= distanceFromTarget;

        if (vector.sqrMagnitude >= 0.5f || vector.sqrMagnitude <= 0.5f) {
            GetComponent<Animator>().SetBool("Moving", false);
        } else {
            GetComponent<Animator>().SetBool("Moving", true);
        }
        

        _navMeshAgent.Stop();
        _navMeshAgent.SetDestination(target.position + vector);
        _navMeshAgent.Resume();
    }
}
