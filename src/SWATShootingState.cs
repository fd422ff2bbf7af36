/*
 * Fires at a target player while a ray from the SWAT reaches it, and otherwise hands control to
 * other states. A clear line turns the SWAT to face the target, and it shoots whenever the timer
 * is full. A blocked line sends it tracking to the target's last position. A null target, or one
 * found dead at firing time, sends it back to pathfinding, each time with scanning as the action
 * state.
 */
using UnityEngine;

public class SWATShootingState : ABState {

    [HideInInspector]
    public PlayerAvatar target;

    public float timeBetweenShooting;
    public GameObject bulletPrefab;
    public LayerMask _layerMask;

    float _timer;
    Transform _transform;
    Transform _spawnPoint;

    FiniteStateMachine _finiteStateMachine;
    SWATTrackingState _trackingState;
    SWATScanningState _scanningState;
    SWATPathfindingState _pathfindingState;
    NavMeshAgent _navMeshAgent;

    void Awake() {
        _mode = ABState.StateMode.ACTION;
        _type = ABState.StateType.SHOOTING;
        // The timer starts full, so the first shot can go out on the first frame with a clear
        // line.
        _timer = timeBetweenShooting;
        _transform = transform;
        _spawnPoint = _transform.GetChild(0).GetChild(0);
        _trackingState = GetComponent<SWATTrackingState>();
        _pathfindingState = GetComponent<SWATPathfindingState>();
        _navMeshAgent = GetComponent<NavMeshAgent>();

        // The mask hits every layer except 9, 10 and 11 and replaces any value set in the
        // inspector.
        _layerMask = ~(1 << 9 | 1 << 10 | 1 << 11);
    }

    void Start() {
        _scanningState = GetComponent<SWATScanningState>();
        _finiteStateMachine = GetComponent<FiniteStateMachine>();
    }

    void Update() {

        if (target == null) {
            _ChangeToPathfindingState();
            return;
        }

        Transform t = target.transform;
        Vector3 direction = t.position - _transform.position;

        RaycastHit hit;
        if (Physics.Raycast(_transform.position, direction, out hit, Mathf.Infinity, _layerMask)) {
            PlayerAvatar hitAvatar = hit.transform.GetComponent<PlayerAvatar>();
            // The timer refills only in frames where the ray hits something.
            _timer = Mathf.MoveTowards(_timer, timeBetweenShooting, Time.deltaTime);

            if (hitAvatar != null && hitAvatar == target) {
                Vector3 pos = t.position;

                _transform.LookAt(pos);
                if (_timer == timeBetweenShooting) {
                    // SHOOT!
                    if (hitAvatar.playerState == PlayerAvatar.PlayerState.DEAD) {
                        _ChangeToPathfindingState();
                        return;
                    }
                    GameObject bullet = Instantiate(

                        bulletPrefab,
                        _spawnPoint.position,
                        _spawnPoint.rotation) as GameObject;

                    // The bullet records this SWAT as its shooter, and PlayerAvatar's trigger
                    // reads that field.
                    bullet.GetComponent<Bullet>().objectFiredFrom = gameObject;

                    _timer = 0;
                }
            } else {
                Debug.Log("A");
                _ChangeToTrackingState(t.position);
            }
        } else {
            Debug.Log("B");
            _ChangeToTrackingState(t.position);
        }
    }

    void _ChangeToTrackingState(Vector3 targetPosition) {
        _navMeshAgent.Stop();
        _trackingState.target = targetPosition;
        // Refilling the timer lets the SWAT fire at once the next time it has a clear line.
        _timer = timeBetweenShooting;
        _finiteStateMachine.ChangeState(_trackingState);
        _finiteStateMachine.ChangeState(_scanningState);
    }

    void _ChangeToPathfindingState() {
        _finiteStateMachine.ChangeState(_pathfindingState);
        _finiteStateMachine.ChangeState(_scanningState);
    }
}
