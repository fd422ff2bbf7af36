using UnityEngine;

/// <summary>
/// Keeps one current movement state and one current action state among the ABState components on
/// this object. Start picks the initial states, and Update turns the current pair on or off every
/// frame according to SWATAvatar.IsAIControlled. ChangeState only queues a replacement, which
/// LateUpdate applies. SetToControlled and SetToAIControlled also switch the NavMeshAgent on this
/// object, which must exist.
/// </summary>
public class FiniteStateMachine : MonoBehaviour
{
    private ABState _currentMovementState;
    private ABState _currentActionState;
    /// <summary>
    /// A null queued state means no change is pending; IsChangingMovementState and
    /// IsChangingActionState read these fields.
    /// </summary>
    private ABState _nextMovementState;
    private ABState _nextActionState;

	private SWATAvatar _SWATAvatar;

    void Awake()
    {
        _currentMovementState = null;
        _currentActionState = null;
        _nextMovementState = null;
        _nextActionState = null;

        _SWATAvatar = GetComponent<SWATAvatar>();
    }

    void Start()
    {
        // Each enabled state takes its mode's slot and disables the previous holder, so the last
        // enabled state of each mode wins; for example, enabled PATHFINDING then COVER movement
        // states leave COVER current and PATHFINDING off. Disabled states are skipped.
        ABState[] arrayStates = GetComponents<ABState>();

        foreach (ABState state in arrayStates)
        {
            if (state.enabled)
            {
                switch (state.GetMode())
                {
                    case ABState.StateMode.MOVEMENT:
                        if (_currentMovementState != null)
                        {
                            _currentMovementState.enabled = false;
                        }
                        _currentMovementState = state;
                        break;
                    case ABState.StateMode.ACTION:
                        if (_currentActionState != null)
                        {
                            _currentActionState.enabled = false;
                        }
                        _currentActionState = state;
                        break;
                    default:
                        state.enabled = false;
                        break;
                }
            }
        }
    }

    void Update()
    {
        // This runs every frame, so while IsAIControlled is true, a current state switched off
        // elsewhere is switched back on by the next Update, and while it is false both are kept
        // off.
        if (_SWATAvatar.IsAIControlled)
        {
            if (_currentActionState != null)
            {
                _currentActionState.enabled = true;
            }

            if (_currentMovementState != null)
            {
                _currentMovementState.enabled = true;
            }
        }
        else
        {
            if (_currentActionState != null)
            {
                _currentActionState.enabled = false;
            }

            if (_currentMovementState != null)
            {
                _currentMovementState.enabled = false;
            }
        }
    }

    void LateUpdate()
    {
        // Runs after Update, so a change queued this frame takes effect before the next Update;
        // the old state is disabled before the new one is enabled.
        if (_nextMovementState != null)
        {
            if (_currentMovementState != null) _currentMovementState.enabled = false;
            _currentMovementState = _nextMovementState;
            _nextMovementState = null;
            _currentMovementState.enabled = true;
        }

        if (_nextActionState != null)
        {
            if (_currentActionState != null) _currentActionState.enabled = false;
            _currentActionState = _nextActionState;
            _nextActionState = null;
            _currentActionState.enabled = true;
        }
    }

    /// <summary>
    /// Only records the request; if several calls for one mode come in the same frame, the last
    /// state passed is the one LateUpdate applies.
    /// </summary>
    public void ChangeState(ABState newState)
    {
        switch (newState.GetMode())
        {
            case ABState.StateMode.ACTION:
                _nextActionState = newState;
                break;
            case ABState.StateMode.MOVEMENT:
                _nextMovementState = newState;
                break;
            default:
                break;
        }
    }

    public bool IsChangingMovementState()
    {
        return (_nextMovementState != null);
    }

    public bool IsChangingActionState()
    {
        return (_nextActionState != null);
    }

    public ABState GetMovementState()
    {
        return _currentMovementState;
    }

    public ABState GetActionState()
    {
        return _currentActionState;
    }

    public void SetToControlled()
    {
        // Pending changes are dropped so that LateUpdate cannot enable a state after control is
        // taken.
        _nextActionState = null;
        _nextMovementState = null;

        if (_currentActionState != null) _currentActionState.enabled = false;
        if (_currentMovementState != null) _currentMovementState.enabled = false;

		// Turn off NavMeshAgent Component
		GetComponent<NavMeshAgent>().enabled = false;
    }

    public void SetToAIControlled()
    {
        if (_currentActionState != null) _currentActionState.enabled = true;
        if (_currentMovementState != null) _currentMovementState.enabled = true;

        // Turn on NavMeshAgent Component
		GetComponent<NavMeshAgent>().enabled = true;
    }
}
