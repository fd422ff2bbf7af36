/*
 * Tracks the SWAT officers inside the vault trigger and keeps one living officer as the turret.
 * Entering the trigger picks a turret if there is none. Each Update drops destroyed and dead
 * officers and clears a dead turret, then picks a replacement from those still inside. Picking a
 * turret switches its state machine to the turreting state and stops its agent. It also turns the
 * officer toward the look-at point and raises "VAULT_SECURE".
 */
using UnityEngine;
using System.Collections.Generic;

public class VaultSWATChecker : MonoBehaviour
{
	private List<SWATAvatar> _insideTriggerCollection;

	public SWATAvatar turretingSWAT;

	private Transform _lookAtPoint;
	private EventManager _eventManager;
	
	void Awake()
	{
		_insideTriggerCollection = new List<SWATAvatar>();
		turretingSWAT = null;
		// The look-at point is the first child of this object.
		_lookAtPoint = transform.GetChild(0);
		_eventManager = Singleton<EventManager>.Instance;
	}
	
	void OnTriggerEnter(Collider other)
	{
		SWATAvatar testObject = other.GetComponent<SWATAvatar>();

		if (testObject != null)
		{
			_insideTriggerCollection.Add(testObject);

			if (turretingSWAT == null)
			{
			    _SetTurretingSWAT();
			}
		}
	}

	void Update()
	{
		// The null pass runs first so the IsAlive pass never calls into a destroyed officer.
		_insideTriggerCollection.RemoveAll(item => item == null);
		_insideTriggerCollection.RemoveAll(item => !item.IsAlive());

		// A turret that only leaves the trigger stays selected; it is replaced once it dies or is
		// destroyed, because a destroyed officer compares equal to null below.
		if (turretingSWAT != null && !turretingSWAT.IsAlive())
		{
			turretingSWAT = null;
		}

		if (turretingSWAT == null && _insideTriggerCollection.Count > 0)
		{
			_SetTurretingSWAT();
		}
	}

	void OnTriggerExit(Collider other)
	{
		SWATAvatar testObject = other.GetComponent<SWATAvatar>();

		if (testObject != null)
		{
			_insideTriggerCollection.Remove(testObject);
		}
	}

	public bool IsInsideVaultTrigger(SWATAvatar testObject)
	{
		return _insideTriggerCollection.Contains(testObject);
	}

	void _SetTurretingSWAT()
	{
		// Entries keep their entry order, so the earliest living entrant wins; for example, [dead,
		// A, B] drops the dead one and picks A.
		while (turretingSWAT == null && _insideTriggerCollection.Count > 0)
		{
		    if (_insideTriggerCollection[0] != null && _insideTriggerCollection[0].IsAlive())
		    {
		        turretingSWAT = _insideTriggerCollection[0];
		    }
		    else
		    {
		        _insideTriggerCollection.RemoveAt(0);
		    }
		}

		if (turretingSWAT == null)
		{
			return;
		}

		SWATTurretingState newState = turretingSWAT.GetComponent<SWATTurretingState>();
		turretingSWAT.GetComponent<FiniteStateMachine>().ChangeState(newState);

		NavMeshAgent agent = newState.GetComponent<NavMeshAgent>();
		if (agent.enabled)
		{
			agent.Stop();
		}
		// The target's height is set to 0, so the officer faces the point projected onto the
		// ground plane.
		turretingSWAT.transform.LookAt(new Vector3(_lookAtPoint.position.x, 0.0f, _lookAtPoint.position.z));
		// The vault is held now; hovering AI officers halt (SWATAvatar._VaultIsSecure).
		_eventManager.NamedEventOccurred("VAULT_SECURE");
	}
}
