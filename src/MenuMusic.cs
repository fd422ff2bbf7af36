/*
 * Plays the menu background music on loop at full volume from the main camera's position when the
 * scene starts.
 */
using UnityEngine;

public class MenuMusic : MonoBehaviour {

	private AudioManager _audioManager;
	
	void Awake () {
		_audioManager = GameObject.FindGameObjectWithTag ("AudioManager").GetComponent<AudioManager>();
	}

	void Start () {
		_audioManager.PlayLoopedClip (_audioManager.menuBackgroundMusic, Camera.main.transform.position, 1f);
	}
}
