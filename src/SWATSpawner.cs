/*
 * Spawns one SWAT prefab on Start at a random "SWAT_Spawn" point. It then spawns another at a
 * random point each time the "SPAWN" named event fires.
 */
using UnityEngine;
using System.Collections.Generic;

public class SWATSpawner : MonoBehaviour 
{
    public GameObject SWATPrefab;
	
	private List<Transform> _spawnPoints;

	void Awake () 
	{
		_spawnPoints = new List<Transform>();
	}

	void Start () 
	{
		var objs = GameObject.FindGameObjectsWithTag("SWAT_Spawn");
		foreach(var obj in objs)
		{
			_spawnPoints.Add(obj.transform);
		}

		// The integer Random.Range excludes its maximum, so the index runs from 0 to Count - 1. If
		// no spawn points are tagged, Count is 0 and the indexing throws.
		int rand = UnityEngine.Random.Range(0, _spawnPoints.Count);
		GameObject.Instantiate(SWATPrefab, _spawnPoints[rand].position, _spawnPoints[rand].rotation);
		Singleton<EventManager>.Instance.RegisterNamedEvent("SPAWN", SpawnSWAT);
	}

	public void SpawnSWAT()
	{
		int rand = UnityEngine.Random.Range(0, _spawnPoints.Count);
		GameObject.Instantiate(SWATPrefab, _spawnPoints[rand].position, _spawnPoints[rand].rotation);
	}
}
