/*
 * Keeps a growing number of SWAT officers in play once the round countdown reaches zero. At that
 * moment it spawns startingNumberSWAT officers at the matching spawn positions. Each one is held
 * still for spawnDelay and then sent to the matching waypoint. From then on, every
 * timeBetweenSpawnCheck it tops up to the current target with staggered spawns at random
 * positions. Meanwhile the target rises by one every timeNumberSWATIncrease until it reaches
 * maxNumberSWAT.
 */
using UnityEngine;

public class WaveManager2 : Singleton<WaveManager2>
{
	public GameObject SWATPrefab;
	public int startingNumberSWAT;
	public int maxNumberSWAT;
	public float timeBetweenSpawnCheck;
	public float timeNumberSWATIncrease;
	public float timeSWATSpawnStagger;
	public RoundManager roundManager;
	public Transform[] spawningPositions;
	public Transform[] waypoints;
	public float spawnDelay;


	private int _currentNumberSWATSpawning;
	private int _numberSWATAlive;
	private int _numberSWATPending;
	private Transform _transform;
	private Job _timer;
	private Job _increaseTimer;
	/// <summary>
	/// This stays false until the countdown ends, which keeps the target count from growing before
	/// the first officers spawn.
	/// </summary>
	private bool _vaultTimerFinished;

	void Awake()
	{
		_transform = transform;
		_timer = null;
		_increaseTimer = null;
		_currentNumberSWATSpawning = startingNumberSWAT;
		_vaultTimerFinished = false;
	}

	void Start()
	{
		// The top-up check in Update waits while _timer holds this job; the job's completion
		// handler clears _timer, which starts the regular checks.
		_timer = Tweener.WaitUntil(_transform, _CountDownExpired);
		_timer.HasFinished += delegate
		{
			// spawningPositions and waypoints each need at least startingNumberSWAT entries, since
			// officer i uses entry i of both.
			for (int i = 0; i < startingNumberSWAT; i++)
			{
				// The loop variable is copied so each completion handler reads its own waypoint
				// index rather than the final value of i.
				int waypointIndex = i;
				GameObject objSpawned = Instantiate(SWATPrefab, spawningPositions[i].position, spawningPositions[i].localRotation) as GameObject;				
				objSpawned.GetComponent<SWATAvatar>().SetAlive(true);
				Job spawnWait = Tweener.Wait(objSpawned.transform, spawnDelay);
				// The pathfinding, scanning and state machine components are turned off and the
				// agent stopped, so the officer waits at its spawn point for spawnDelay.
				spawnWait.HasStarted += delegate
				{
					objSpawned.GetComponent<SWATPathfindingState>().enabled = false;
					objSpawned.GetComponent<SWATScanningState>().enabled = false;
					objSpawned.GetComponent<FiniteStateMachine>().enabled = false;
					objSpawned.GetComponent<NavMeshAgent>().Stop();
				};
				spawnWait.HasFinished += delegate
				{
					objSpawned.GetComponent<SWATPathfindingState>().enabled = true;
					objSpawned.GetComponent<SWATScanningState>().enabled = true;
					objSpawned.GetComponent<FiniteStateMachine>().enabled = true;
					objSpawned.GetComponent<NavMeshAgent>().Resume();
					objSpawned.GetComponent<SWATPathfindingState>().SetTarget(waypoints[waypointIndex].position);
					// Disabling and re-enabling the pathfinding state runs its OnDisable and
					// OnEnable again, after the new target has been set.
					objSpawned.GetComponent<SWATPathfindingState>().enabled = false;
					objSpawned.GetComponent<SWATPathfindingState>().enabled = true;
				};
				spawnWait.Execute();
			}

			_numberSWATAlive = GameObject.FindGameObjectsWithTag("SWAT").Length;

			_vaultTimerFinished = true;
			_timer = null;
		};
		_timer.Execute();
	}

	void Update()
	{
		// Only one increase job runs at a time. For example, with a start of 3, a maximum of 6 and
		// 20 seconds per increase, the target becomes 4, 5 and then 6 at 20, 40 and 60 seconds
		// after the countdown ends.
		if (_vaultTimerFinished && _increaseTimer == null && _currentNumberSWATSpawning < maxNumberSWAT)
		{
			_increaseTimer = Tweener.Wait(_transform, timeNumberSWATIncrease);
			_increaseTimer.HasFinished += delegate
			{
				_currentNumberSWATSpawning++;
				_increaseTimer = null;
			};
			_increaseTimer.Execute();
		}

		if (_timer == null)
		{
			_timer = Tweener.Wait(_transform, timeBetweenSpawnCheck);
			_timer.HasFinished += delegate 
			{
				// Staggered spawns still pending count as alive, so a check that comes before they
				// spawn does not queue them again.
				_numberSWATAlive = GameObject.FindGameObjectsWithTag("SWAT").Length + _numberSWATPending;
				
				if (_numberSWATAlive < _currentNumberSWATSpawning)
				{
					// For example, with a target of 5, two tagged officers and one pending spawn,
					// the alive count is 3, so two more are queued.
					int numSWATToSpawn = _currentNumberSWATSpawning - _numberSWATAlive;

					for (int i = 0; i < numSWATToSpawn; i++)
					{
						_numberSWATPending++;
						// The wait grows with i, so the first queued officer spawns right away and
						// each later one follows timeSWATSpawnStagger after the one before.
						Job swatStagger = Tweener.Wait(_transform, i * timeSWATSpawnStagger);
						swatStagger.HasFinished += delegate 
						{
							_numberSWATPending--;
							int randomPositionIndex = Random.Range(0, spawningPositions.Length);
							GameObject objSpawned = Instantiate(SWATPrefab, spawningPositions[randomPositionIndex].position, spawningPositions[randomPositionIndex].localRotation) as GameObject;
							objSpawned.GetComponent<SWATAvatar>().SetAlive(true);
						};
						swatStagger.Execute();
					}		
				}				
				
				// Clearing the job lets the next Update start a new wait, so checks repeat every
				// timeBetweenSpawnCheck.
				_timer = null;
			};
			_timer.Execute();
		}
	}

	/// <summary>
	/// WaitUntil polls this until the RoundManager's countdown reaches zero or less.
	/// </summary>
	private bool _CountDownExpired()
	{
		return (roundManager.countdownTimer <= 0);
	}
}
