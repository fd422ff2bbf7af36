/*
 * Walks a SWAT to a last-known position held in target, and once the agent has arrived and stopped
 * there, halts it and changes back to the pathfinding state. Until then the destination is
 * reissued every frame, so a new target is followed from the next frame on.
 */
using System.Collections.Generic;
using UnityEngine;

public class SWATTrackingState : ABState {

    [HideInInspector]
    public Vector3 target;

    Transform _transform;
    NavMeshAgent _navMeshAgent;

    SWATPathfindingState _pathfindingState;
    FiniteStateMachine _finiteStateMachine;

    List<PlayerAvatar> _players;

    void Awake() {
        _mode = ABState.StateMode.MOVEMENT;
        _type = ABState.StateType.TRACKING;
        // Until a position is assigned, target is the world origin.
        target = Vector3.zero;
        _transform = transform;
        _players = new List<PlayerAvatar>();
        _navMeshAgent = GetComponent<NavMeshAgent>();
        _pathfindingState = GetComponent<SWATPathfindingState>();
    }

    void Start() {
        GameObject[] playerAvatarObjects = GameObject.FindGameObjectsWithTag("Player");

        foreach (GameObject playerAvatarObject in playerAvatarObjects) {
            _players.Add(playerAvatarObject.GetComponent<PlayerAvatar>());
        }

        _finiteStateMachine = GetComponent<FiniteStateMachine>();
    }

    /// <summary>
    /// On enable, the agent is sent to target only if the agent itself is enabled.
    /// </summary>
    void OnEnable() {
        if (_navMeshAgent.enabled) {
            _navMeshAgent.Stop();
            _navMeshAgent.SetDestination(target);
            _navMeshAgent.Resume();
            Debug.Log("Pathfinding Starting");
        }
    }

    void Update() {
        if (!_navMeshAgent.enabled) {
            return;
        }

        GetComponent<Animator>().SetBool("Moving", true);

        if (!_navMeshAgent.pathPending && _navMeshAgent.remainingDistance <= _navMeshAgent.stoppingDistance) {
            if (!_navMeshAgent.hasPath || _navMeshAgent.velocity.sqrMagnitude == 0f) {
                GetComponent<Animator>().SetBool("Moving", false);

                Dictionary<PlayerAvatar, float> distances = _CalculateNavMeshPath();
                PlayerAvatar closestAvatar = null;
                float smallestLength = 1e9f;
                foreach (KeyValuePair<PlayerAvatar, float> pair in distances) {
                    // check for people who are dead.
                    if (pair.Value > 0 && pair.Value < smallestLength) {
                        smallestLength = pair.Value;
                        closestAvatar = pair.Key;
                    }
                }

                _navMeshAgent.Stop();
                _finiteStateMachine.ChangeState(_pathfindingState);
            }
        } else {
            _navMeshAgent.Stop();
            _navMeshAgent.SetDestination(target);
            _navMeshAgent.Resume();
        }
    }

    /// <summary>
    /// Maps each player to a path length: -1 for a dead player, the straight-line distance when the
    /// path has zero or one corner, and otherwise the sum of the corner-to-corner steps.
    /// </summary>
    Dictionary<PlayerAvatar, float> _CalculateNavMeshPath() {
        Dictionary<PlayerAvatar, float> distances = new Dictionary<PlayerAvatar, float>();

        foreach (PlayerAvatar avatar in _players) {
            if (avatar.playerState == PlayerAvatar.PlayerState.DEAD) {
                distances.Add(avatar, -1);
            } else {
                NavMeshPath path = new NavMeshPath();

                // Area mask -1 lets the path cross every nav-mesh area; a player with no path at
                // all gets 0 corners and so receives a straight-line distance.
                NavMesh.CalculatePath(_transform.position, avatar.transform.position, -1, path);
                if (path.corners.Length <= 1) {
                    // 1 corner is same as start positio
                    distances.Add(avatar, Vector3.Distance(_transform.position, avatar.transform.position));
                } else {
                    // everything else is the dotted line where corners are.
                    Vector3 prev = path.corners[0];
                    float distance = 0;
                    // The sum starts at corners[0], so the first step adds 0; corners (0,0,0),
                    // (2,0,0), (2,0,5) give 0 + 2 + 5 = 7.
                    foreach (Vector3 corner in path.corners) {
                        distance += Vector3.Distance(prev, corner);
                        prev = corner;
                    }
                    distances.Add(avatar, distance);
                }
            }
        }

        return distances;
    }
}
