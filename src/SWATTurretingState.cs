/*
 * A MOVEMENT state of type TURRETING whose Update does nothing.
 */
using UnityEngine;

public class SWATTurretingState : ABState {

    void Awake() {
        _mode = ABState.StateMode.MOVEMENT;
        _type = ABState.StateType.TURRETING;
    }

    void Update() {

    }

    
}
