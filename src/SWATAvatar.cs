/*
 * Runs a SWAT officer that dies when a bullet hits it, unless a player-controlled officer fired
 * that bullet. Awake caches the singletons, the bullet spawn point and the GameStats component.
 * While the officer is enabled it listens for "VAULT_SECURE", which halts a living AI officer that
 * is hovering. A lethal hit splatters the ground and credits the shooter's kill count. It then
 * tells the WaveManager, fires HasDied once and shuts down the AI, colliders and physics. It plays
 * the death animation and, five seconds later, hands the object to the KillList.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(BoxCollider))]
[RequireComponent(typeof(Rigidbody))]
public class SWATAvatar : MonoBehaviour
{
	public delegate void EventHandler();
	/// <summary>
	/// The trigger handler clears this right after calling it, and Awake resets it to null, so each
	/// subscriber hears about the death at most once.
	/// </summary>
	public EventHandler HasDied;

	// Client is controlling SWATAvatar
	// 0 == not controlled by a player
	// 1 == Player 1, 2 == Player 2, etc
	public int controlledBy = 0;
	public bool IsAIControlled = true;
	public float KeepAwayDistance = 30.0f;
	public GameObject SWATPrefab;

	private List<Transform> _spawnPoints;
	private Transform _bulletSpawnPoint;
	public Transform bulletSpawnPoint
	{
		get { return _bulletSpawnPoint; }
	}
	private bool _alive;
	private Transform _transform;
	private FiniteStateMachine _finiteStateMachine;
	private EventManager _eventManager;
	private WaveManager _waveManager;
	private float _timeBetweenShooting;
	private GameObject _bulletPrefab;
	private float _distanceFromTarget;
	private GameStats _gameStats;

	void Awake()
	{
		_transform = transform;
		_finiteStateMachine = _transform.GetOrAddComponent<FiniteStateMachine>();
		_alive = true;
		_eventManager = Singleton<EventManager>.Instance;
		_spawnPoints = new List<Transform>();
		_waveManager = Singleton<WaveManager>.Instance;
		// The bullet spawn point must be the first child of the first child; a shallower hierarchy
		// makes GetChild throw here.
		_bulletSpawnPoint = _transform.GetChild(0).GetChild(0);
		HasDied = null;
		// An object tagged "GameStats" must exist when Awake runs, or GetComponent is called on
		// null and throws.
		_gameStats = GameObject.FindGameObjectWithTag("GameStats").GetComponent<GameStats>();
		var objs = GameObject.FindGameObjectsWithTag("SWAT_Spawn");
		foreach (var obj in objs)
		{
			_spawnPoints.Add(obj.transform);
		}
	}

	void OnEnable()
	{
		// Registering in OnEnable and unregistering in OnDisable keeps the event manager from
		// calling an officer that is disabled or destroyed.
		_eventManager.RegisterNamedEvent("VAULT_SECURE", _VaultIsSecure);
	}

	void OnDisable()
	{
		_eventManager.UnregisterNamedEvent("VAULT_SECURE", _VaultIsSecure);
		IsAIControlled = true;
	}

	public void SetAlive(bool val)
	{
		_alive = val;
	}
	public bool IsAlive()
	{
		return _alive;
	}

	void _VaultIsSecure()
	{
		var movementState = _finiteStateMachine.GetMovementState();
		// Player-controlled officers, dead officers and officers in any movement state other than
		// hovering keep moving.
		if (IsAIControlled && _alive && movementState.GetStateType() == ABState.StateType.HOVERING)
		{
			var navMeshAgent = GetComponent<NavMeshAgent>();
			// The death handler disables the agent, so Stop is only called while the agent is
			// still enabled.
			if (navMeshAgent.enabled)
			{
				navMeshAgent.Stop();
			}
		}
	}

	void OnTriggerEnter(Collider other)
	{
		Bullet otherBullet = other.GetComponent<Bullet>();
		if(otherBullet != null)
		{
			SWATAvatar otherSWATAvatar = otherBullet.objectFiredFrom.GetComponent<SWATAvatar>();
			// A bullet from a player-controlled SWAT officer returns here before any splat, kill
			// credit or death handling, so it has no effect.
			if(otherSWATAvatar != null && otherSWATAvatar.IsAIControlled == false)
			{
				return;
			}

			GameObject ground = GameObject.Find("Ground");

			// Five splats run along the bullet's flattened direction, 0 to 4 units from the
			// officer, and each is jittered by up to 1.5 units in x and z.
			for (int i = 0; i < 5; i++)
			{
				Vector3 dir = otherBullet.transform.forward;
				dir.y = 0;

				Vector3 pos = transform.position + (dir * i * 1.0f);

				// Negating x turns a point such as (3, 0, 2) into (-3, 0, 2) before the jitter and
				// splat.
				Vector3 inverseScale = new Vector3(-1.0f, 1.0f, 1.0f);
				pos.Scale(inverseScale);

				pos += new Vector3(UnityEngine.Random.Range(-1.5f, 1.5f), 0, UnityEngine.Random.Range(-1.5f, 1.5f));

				ground.GetComponent<Splatter>().splat(pos, 0, -1, 1.0f);
			}

			PlayerAvatar playerInBullet = otherBullet.objectFiredFrom.GetComponent<PlayerAvatar>();
			if(playerInBullet != null)
			{
				// A player number outside 1 to 4 adds no kill.
				switch(playerInBullet.player.playerNumber)
				{
				case 1: _gameStats.player1SWATKills += 1; break;
				case 2: _gameStats.player2SWATKills += 1; break;
				case 3: _gameStats.player3SWATKills += 1; break;
				case 4: _gameStats.player4SWATKills += 1; break;
				}
			}

			// Marked dead, so VaultSWATChecker drops this officer and no longer keeps it as the turret.
			_alive = false;

			_waveManager.SWATKilled();

			if (HasDied != null)
			{
				HasDied();
				HasDied = null;
			}

			// Each of these components must exist on the officer; a missing one makes GetComponent
			// return null and the line throw, which stops the rest of the shutdown.
			gameObject.GetComponent<FiniteStateMachine>().enabled = false;
			gameObject.GetComponent<SWATHoveringState>().enabled = false;
			gameObject.GetComponent<SWATPathfindingState>().enabled = false;
			gameObject.GetComponent<SWATScanningState>().enabled = false;
			gameObject.GetComponent<SWATShootingState>().enabled = false;
			gameObject.GetComponent<SWATTrackingState>().enabled = false;
			gameObject.GetComponent<SWATTurretingState>().enabled = false;
			gameObject.GetComponent<NavMeshAgent>().enabled = false;
			gameObject.GetComponent<BoxCollider>().enabled = false;
			gameObject.GetComponent<CapsuleCollider>().enabled = false;
			// With no gravity, zero mass and a kinematic body, the corpse stays where it fell
			// while the death animation plays.
			gameObject.GetComponent<Rigidbody>().useGravity = false;
			gameObject.GetComponent<Rigidbody>().mass = 0.0f;
			gameObject.GetComponent<Rigidbody>().isKinematic = true;
			gameObject.GetComponentInChildren<Light>().enabled = false;
			gameObject.GetComponent<Animator>().SetTrigger("Dead 0");

			// The object is not destroyed here; after five seconds it is added to the KillList's
			// listToKill.
			Job deleteWait = Tweener.Wait(transform, 5.0f);

			deleteWait.HasFinished += delegate
			{
				GameObject.FindGameObjectWithTag("KillList").GetComponent<KillList>().listToKill.Add(gameObject);
			};
			deleteWait.Execute();
		}
	}
}
