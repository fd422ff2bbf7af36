/*
 * Base component for state behaviours; each reports a mode, movement or action, plus a type, and
 * FiniteStateMachine keeps one current state per mode.
 */
using UnityEngine;

public class ABState : MonoBehaviour
{
    public enum StateMode
    {
        MOVEMENT,
        ACTION,
    }

    public enum StateType
    {
        PATHFINDING,
        TURRETING,
        TRACKING,
        COVER,
        SCANNING,
        SHOOTING,
		HOVERING,
    }
    
    protected StateMode _mode;
    protected StateType _type;

    public StateMode GetMode()
    {
        return _mode;
    }

    public StateType GetStateType()
    {
        return _type;
    }
}
