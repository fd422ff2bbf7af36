/*
 * Finds the AudioManager by tag in Awake, then in Start plays the menu or game music loop at the
 * main camera's position, choosing track and volume by isMenu.
 */
using UnityEngine;

public class BackgroundMusic : MonoBehaviour {

	private AudioManager _audioManager;

	public float menuAudioVolume;
	public float gameAudioVolume;

	public bool isMenu;

	void Awake () {
		_audioManager = GameObject.FindGameObjectWithTag ("AudioManager").GetComponent<AudioManager>();
	}

	void Start () {

		if (isMenu) {
			_audioManager.PlayLoopedClip(_audioManager.menuBackgroundMusic, Camera.main.transform.position, menuAudioVolume);
		} else {
			_audioManager.PlayLoopedClip(_audioManager.gameBackroundMusic, Camera.main.transform.position, gameAudioVolume);
		}
	}
}
