/*
 * Runs SWAT waves in sequence. Each wave waits its delay, then spawns its officers one at a time
 * at random "SWAT_Spawn" points, delayBetweenSWAT apart. SWATKilled counts deaths; once a wave has
 * fully spawned and no officers remain, it moves to the next wave. After the last wave it switches
 * to repeatingWave. Awake replaces the first wave's delay with the RoundManager's vault time.
 */
using UnityEngine;

/*
For the designer:

Assign the waves to the waves array in the Wave Manager
Waves will be executed in order from 0 to n
If you add a repeatingWave, it will execute after all the other waves have reached the end of the waves array

For the programmer:

SWATKilled()
Tell WaveManager a SWAT was killed for accurate SWAT counting
*/

public class WaveManager : Singleton<WaveManager>
{
	#region Variables
    [SerializeField]
    public Wave[] waves;
    [SerializeField]
    public Wave repeatingWave;
    public GameObject SWATPrefab;
    public RoundManager theRoundManager;

    private int _numActiveSWAT;
    private int _numSpawned;
    private int _currentWaveIndex;
    private Wave _currentWave;
    private float _waveTimer;
    private float _spawnTimer;
	private GameObject[] _spawnPoints;
    [System.Serializable]
    public class Wave
    {
        public float waveDelay;
        public int numberOfSWAT;
        public float delayBetweenSWAT;
    }
	#endregion

	#region Methods
	
    void Awake()
    {
        // The singleton is marked non-persistent.
        Singleton<WaveManager>.IsPersistent = false;
        _numActiveSWAT = 0;
        _numSpawned = 0;
        _waveTimer = 0;
		_spawnPoints = GameObject.FindGameObjectsWithTag("SWAT_Spawn");

        if (waves.Length > 0)
        {
            _currentWaveIndex = 0;
            _currentWave = waves[_currentWaveIndex];
            // This overwrites the delay on the Wave object itself, so the assigned value for wave
            // 0 is replaced at load.
            _currentWave.waveDelay = theRoundManager.vaultTime;
        }
        else
        {
            // An index of -1 marks that repeatingWave is running.
            _currentWaveIndex = -1;
            _currentWave = repeatingWave;
        }
        // The spawn timer starts full, so the first wave's first officer appears on the frame its
        // delay elapses.
        _spawnTimer = _currentWave.delayBetweenSWAT;
    }

    void Update()
    {
        if (_currentWave == null)
        {
            return;
        }
        // Exact equality works because MoveTowards stops exactly at its target; for a delay of 2,
        // the timer climbs by deltaTime until it equals 2.0 and then stays there.
        if (_waveTimer == _currentWave.waveDelay)
        {
            _CheckForSWATSpawn();
        }
        else
        {
            _waveTimer = Mathf.MoveTowards(_waveTimer, _currentWave.waveDelay, Time.deltaTime);
        }
    }

    void _CheckForSWATSpawn()
    {
        if (_numSpawned < _currentWave.numberOfSWAT)
        {
            // On the frame the timer reaches the delay, one officer spawns and the timer restarts
            // at 0. With 1.5 seconds between officers, the next spawn comes about 1.5 seconds
            // later.
            if (_spawnTimer == _currentWave.delayBetweenSWAT)
            {
                _numActiveSWAT++;
                _numSpawned++;
                _spawnTimer = 0.0f;
                int r = UnityEngine.Random.Range(0, _spawnPoints.Length);
                GameObject.Instantiate(SWATPrefab, _spawnPoints[r].transform.position, _spawnPoints[r].transform.rotation);
            }
            else
            {
                _spawnTimer = Mathf.MoveTowards(_spawnTimer, _currentWave.delayBetweenSWAT, Time.deltaTime);
            }
        }
    }

    public void SWATKilled()
    {
        _numActiveSWAT--;
        // When the count reaches zero or less, it is rebuilt from the objects tagged "SWAT", minus
        // one. The reporting officer is still in the scene at this point, because the shown death
        // handler removes it only later.
        if (_numActiveSWAT <= 0)
        {
            _numActiveSWAT = GameObject.FindGameObjectsWithTag("SWAT").Length - 1;
        }
        if (_numActiveSWAT <= 0 && _numSpawned == _currentWave.numberOfSWAT)
        {
            _numSpawned = 0;
            // With 3 waves, index 2 becomes 3, which equals waves.Length, so the next check
            // switches to repeatingWave and sets -1. An index of -1 stays on repeatingWave.
            if (_currentWaveIndex != -1 && _currentWaveIndex < waves.Length)
            {
                _currentWaveIndex++;
            }
            if (_currentWaveIndex >= waves.Length)
            {
                _currentWaveIndex = -1;
                _currentWave = repeatingWave;
            }
            else if (_currentWaveIndex >= 0 && _currentWaveIndex < waves.Length)
            {
                _currentWave = waves[_currentWaveIndex];
            }
            // Both timers restart at 0. Each later wave therefore waits its full delay and then a
            // full delayBetweenSWAT before its first officer, unlike the first wave.
            _waveTimer = 0.0f;
            _spawnTimer = 0.0f;
        }
    }
	#endregion
}
