/*
 * Waits for the EXTRACTION_OPEN named event, then activates one randomly chosen extraction point
 * and plays a glass-break sound and a looping helicopter sound at its position. AudioManager is
 * found by tag in Awake, and the handler is registered in Start.
 */
using UnityEngine;
using System.Collections.Generic;

public class ExtractionManager : Singleton<ExtractionManager> {
	public List<GameObject> extractionPoints;
	private EventManager _eventManager;
	private GameObject _openedExtractionZone;
	private AudioManager _audioManager;

	// Use this for initialization
	void Awake () {
		Singleton<ExtractionManager>.IsPersistent = false;
		_eventManager = Singleton<EventManager>.Instance;
		_openedExtractionZone = null;
		_audioManager = GameObject.FindGameObjectWithTag("AudioManager").GetComponent<AudioManager>();
	}

	void Start() {
		_eventManager.RegisterNamedEvent("EXTRACTION_OPEN", _SpawnExtractionZone);
	}

	private void _SpawnExtractionZone() {
		_eventManager.UnregisterNamedEvent("EXTRACTION_OPEN", _SpawnExtractionZone);
		// With int bounds Random.Range excludes the maximum, so 3 points give index 0, 1 or 2; the
		// list needs at least one entry.
		int point = Random.Range(0, extractionPoints.Count);
		_openedExtractionZone = extractionPoints[point];
		_openedExtractionZone.SetActive(true);
		_audioManager.PlayClip(_audioManager.glassBreakClip, _openedExtractionZone.transform.position, 1);
		_audioManager.PlayLoopedClip(_audioManager.helicopterAudioClip, _openedExtractionZone.transform.position, 0.7f);
	}
}
