/*
 * Sends a SWAT along the nav mesh to a target point, which is the vault's position unless
 * SetTarget has changed it. Once the agent has arrived and stopped, the SWAT stays put if the
 * vault checker names it as the turreting SWAT. Otherwise it measures nav-mesh path lengths to the
 * players and heads for the nearest living, reachable one, or changes to the turreting state when
 * there is none.
 */
using System.Collections.Generic;
using UnityEngine;

public class SWATPathfindingState : ABState {

    Vector3 _targetPosition;

    List<PlayerAvatar> _players;
    Transform _transform;
    NavMeshAgent _navMeshAgent;
    VaultSWATChecker _vaultChecker;
    SWATAvatar _avatar;
    SWATTurretingState _turretState;
    FiniteStateMachine _finiteStateMachine;

    void Awake() {
        _mode = ABState.StateMode.MOVEMENT;
        _type = ABState.StateType.PATHFINDING;
        _transform = transform;
        _navMeshAgent = GetComponent<NavMeshAgent>();
        _avatar = GetComponent<SWATAvatar>();
        // Awake needs an object tagged Vault that carries a VaultSWATChecker; its position is the
        // default destination.
        _vaultChecker = GameObject.FindGameObjectWithTag("Vault").GetComponent<VaultSWATChecker>();
        _turretState = GetComponent<SWATTurretingState>();
        _targetPosition = _vaultChecker.transform.position;

        _players = new List<PlayerAvatar>();
    }

    void Start() {
        // Players are gathered in Start, after the scene's Awake calls have run, and this list is
        // not changed afterwards.
        GameObject[] playerAvatarObjects = GameObject.FindGameObjectsWithTag("Player");
        foreach (GameObject playerAvatarObject in playerAvatarObjects) {
            _players.Add(playerAvatarObject.GetComponent<PlayerAvatar>());
        }

        _finiteStateMachine = GetComponent<FiniteStateMachine>();
    }

    /// <summary>
    /// The destination is set only when the state is enabled, so SetTarget takes effect at the next
    /// enable.
    /// </summary>
    void OnEnable() {
        if (_navMeshAgent.enabled) {
            _navMeshAgent.Stop();
            _navMeshAgent.SetDestination(_targetPosition);
            _navMeshAgent.Resume();
        }
    }

    void Update() {
        if (!_navMeshAgent.gameObject.activeSelf || !_navMeshAgent.enabled) {
            return;
        }

        GetComponent<Animator>().SetBool("Moving", true);

        // Arrival means the path is computed and the remaining distance is within stopping
        // distance; the inner test also needs the agent to have no path or to stand still.
        if (!_navMeshAgent.pathPending && _navMeshAgent.remainingDistance <= _navMeshAgent.stoppingDistance) {
            if (!_navMeshAgent.hasPath || _navMeshAgent.velocity.sqrMagnitude == 0f) {

                GetComponent<Animator>().SetBool("Moving", false);

                if (_vaultChecker.turretingSWAT == _avatar) {
                    // GO TURRET!
                    return;
                } else {
                    // hes still far away but he got there.

                    // kill the closest player.
                    Dictionary<PlayerAvatar, float> distances = _CalculateNavMeshPath();
                    PlayerAvatar closestAvatar = null;
                    // Only lengths above 0 and below 1e9 compete, so the -1 given to dead or
                    // unreachable players never wins, and on a tie the earlier pair is kept.
                    float smallestLength = 1e9f;
                    foreach (KeyValuePair<PlayerAvatar, float> pair in distances) {
                        // check for people who are dead.
                        if (pair.Value > 0 && pair.Value < smallestLength) {
                            smallestLength = pair.Value;
                            closestAvatar = pair.Key;
                        }
                    }

                    if (closestAvatar == null) {
                        // No one
                        _navMeshAgent.Stop();
                        // With no candidate, the agent is halted and the SWAT changes to the
                        // turreting state.
                        _finiteStateMachine.ChangeState(_turretState);
                        Debug.Log("PATHFINDING STATE COULDN'T FIND CLOSEST PLAYER?");
                    } else {
                        // there's someone close by that's alive
                        _navMeshAgent.Stop();
                        // The destination is the player's position at this moment and is not
                        // refreshed until the agent arrives again.
                        _navMeshAgent.SetDestination(closestAvatar.transform.position);
                        _navMeshAgent.Resume();
                    }
                }
            }
            else {
                // Within stopping distance but still moving along a path, the agent is told to
                // resume.
                _navMeshAgent.Resume();
            }
        }
        
    }

    public void SetTarget(Vector3 target) {
        _targetPosition = target;
    }

    /// <summary>
    /// Path length to each player; dead and unreachable ones map to -1. Where the path has one
    /// corner, straight-line distance stands in.
    /// </summary>
    Dictionary<PlayerAvatar, float> _CalculateNavMeshPath() {
        Dictionary<PlayerAvatar, float> distances = new Dictionary<PlayerAvatar, float>();

        foreach (PlayerAvatar avatar in _players) {
            if (avatar.playerState == PlayerAvatar.PlayerState.DEAD) {
                distances.Add(avatar, -1);
            } else {
                NavMeshPath path = new NavMeshPath();

                // Area mask -1 lets the path cross every nav-mesh area.
                NavMesh.CalculatePath(_transform.position, avatar.transform.position, -1, path);
                if (path.corners.Length == 0) {
                    // No path at all: an unreachable player is passed over, as the dead are.
                    distances.Add(avatar, -1);
                } else if (path.corners.Length <= 1) {
                    // 1 corner is same as start positio
                    distances.Add(avatar, Vector3.Distance(_transform.position, avatar.transform.position));
                } else {
                    // everything else is the dotted line where corners are.
                    Vector3 prev = path.corners[0];
                    float distance = 0;
                    // The sum starts at corners[0], so the first step adds 0; corners (0,0,0),
                    // (3,0,0), (3,0,4) give 0 + 3 + 4 = 7.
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
