/*
 * Keeps the object upright after each frame's updates by zeroing its x and z rotation and keeping
 * only its yaw.
 */
using UnityEngine;

public class SWATFreezeXZRotation : MonoBehaviour
{
    Transform _transform = null;

    void Awake()
	{
		_transform = transform;
	}
	
    void LateUpdate()
	{
	   Vector3 euler = _transform.eulerAngles;
       euler.Set(0, _transform.eulerAngles.y, 0);
       _transform.eulerAngles = euler;
	}
}
