/*
 * Spins this object in place about the world vertical axis, angle degrees each frame.
 */
using UnityEngine;

public class LightRotate : MonoBehaviour {

    Transform _transform;

    public float angle;

    void Awake() {
        _transform = transform;
    }

	void Update () {

        _transform.RotateAround(_transform.position, Vector3.up, angle);
	}
}
