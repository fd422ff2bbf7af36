/*
 * On each physics step, looks for players a SWAT can see and, when it finds any, turns the SWAT on
 * the nearest. A ray is cast from the bullet spawn point to each player that is neither dead nor
 * escaping. A player counts as seen only when the ray's first hit is that player, and its hit
 * distance is kept for that step. The nearest seen player becomes the target of both the hovering
 * and shooting states, and the machine changes to them.
 */
using System.Collections.Generic;
using UnityEngine;

public class SWATScanningState : ABState {

    List<PlayerAvatar> _players;
    Transform _transform;
    Dictionary<PlayerAvatar, float> _seenPlayersAndDistances;

    FiniteStateMachine _finiteStateMachine;
    SWATHoveringState _hoverState;
    SWATShootingState _shootingState;
    NavMeshAgent _navMeshAgent;

    Transform _bulletSpawnPoint;

    void Awake() {
        _mode = ABState.StateMode.ACTION;
        _type = ABState.StateType.SCANNING;
        _players = new List<PlayerAvatar>();
        _seenPlayersAndDistances = new Dictionary<PlayerAvatar, float>();
        _transform = transform;

        _hoverState = GetComponent<SWATHoveringState>();
        _shootingState = GetComponent<SWATShootingState>();
        _navMeshAgent = GetComponent<NavMeshAgent>();
        // The ray starts at the first child of the first child, the same point the shooting state
        // spawns bullets from.
        _bulletSpawnPoint = _transform.GetChild(0).GetChild(0);
    }

    void Start() {
        _finiteStateMachine = GetComponent<FiniteStateMachine>();

        GameObject[] playerAvatarObjects = GameObject.FindGameObjectsWithTag("Player");
        for (int i = 0; i < playerAvatarObjects.Length; i++) {
            _players.Add(playerAvatarObjects[i].GetComponent<PlayerAvatar>());
        }
    }

    void FixedUpdate() {
        _players.ForEach((PlayerAvatar p) => {
            if (p.playerState != PlayerAvatar.PlayerState.DEAD && p.playerState != PlayerAvatar.PlayerState.ESCAPING) {
                /***** **** Processing ***** *****/
                Vector3 toPlayer = p.transform.position - _bulletSpawnPoint.position;

                Vector3 projection = toPlayer;
                projection.y = 0;

                float angle = Vector3.Angle(toPlayer, projection);
                // angle between enemy's height and his height is good!

                if (angle < 180 && angle > -180) {
                    // now check that the raycast actually hits the PLAYER?
                    RaycastHit hit;
                    // The ray reaches at most 500 units, so a farther player is never seen.
                    if (Physics.Raycast(_bulletSpawnPoint.position, toPlayer, out hit, 500.0f)) {
                        PlayerAvatar hitAvatar = hit.collider.GetComponent<PlayerAvatar>();
                        // Only a ray that reaches the player aimed at counts, with the distance to
                        // the hit; an avatar in between hides it.
                        if (hitAvatar == p) {
                            _seenPlayersAndDistances.Add(p, hit.distance);
                        }
                    }
                }
            }
        });

        // find the player closest!
        float distance = 1e10f;
        PlayerAvatar player = null;
        // Strict < keeps the first of two equal distances, and 1e10 is larger than any 500-unit
        // hit; the dictionary is then cleared so that only this step's sightings count and the
        // next step can Add the same players again.
        foreach (KeyValuePair<PlayerAvatar, float> pair in _seenPlayersAndDistances) {
            if (pair.Value < distance) {
                distance = pair.Value;
                player = pair.Key;
            }
        }

        // clear dictionary
        _seenPlayersAndDistances.Clear();

        // if player isnt null, we saw him.
        if (player != null) {
            if (_navMeshAgent.gameObject.activeSelf && _navMeshAgent.enabled) {
                _navMeshAgent.Stop();
            }
            // Hover is a MOVEMENT state and shooting an ACTION state, as set in their Awake, and
            // both are handed to ChangeState with the same player.
            _hoverState.target = player.transform;
            _shootingState.target = player;
            _finiteStateMachine.ChangeState(_hoverState);
            _finiteStateMachine.ChangeState(_shootingState);
        }
    }
}
