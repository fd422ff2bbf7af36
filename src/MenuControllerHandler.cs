/*
 * Drives a two-step title screen from the A button of any of four Xbox controllers. The first
 * press swaps the main menu for the instructions, and a later press loads the Exhibition1 scene
 * once a skip delay has run out. Every press plays the selection sound at the Main Camera's
 * position, even a press that is refused.
 */
using UnityEngine;
using XboxCtrlrInput;
using UnityEngine.UI;

public class MenuControllerHandler : MonoBehaviour {

    private bool mainShown = true;

	public float pauseBeforeLoadLevel;
	public float pauseBeforeSkipEnable;
	private float skipCountdown;

	private AudioManager _audioManager;

	public GameObject mainMenuObject;
	public GameObject instructionsMenuObject;
	public GameObject canSkipIcon;

	private bool instructionShown;
	private bool canSkip;

	void Awake () {
		_audioManager = GameObject.FindGameObjectWithTag ("AudioManager").GetComponent<AudioManager>();
	}

    void Start()
    {
        mainShown = true;
		instructionShown = false;
    }

    void Update()
    {
        if (XCI.GetButtonDown(XboxButton.A, 1) ||
            XCI.GetButtonDown(XboxButton.A, 2) ||
            XCI.GetButtonDown(XboxButton.A, 3) ||
            XCI.GetButtonDown(XboxButton.A, 4))
        {
			_audioManager.PlayClip(_audioManager.menuSelectionClip, GameObject.Find ("Main Camera").transform.position, 0.5f);
            UpdateMenu();
        }

		// The countdown starts at pauseBeforeSkipEnable on the first press and falls by frame
		// time; with a value of 2 it unlocks skipping and shows canSkipIcon after about two
		// seconds.
		if (instructionShown && !canSkip && skipCountdown > 0) {
			skipCountdown -= Time.deltaTime;		
		} else if (instructionShown && !canSkip && skipCountdown <= 0) {
			canSkip = true;
			canSkipIcon.SetActive(true);
		}
    }

    private void UpdateMenu()
    {
        if (mainShown)
        {
			mainMenuObject.SetActive(false);
			instructionsMenuObject.SetActive(true);

			mainShown = !mainShown;
			instructionShown = !instructionShown;
			skipCountdown = pauseBeforeSkipEnable;
        }
        else if(instructionShown && canSkip)
        {
			Application.LoadLevel("Exhibition1");
        } else {
			Debug.Log("Cannot Skip Yet");
		}
    }
}
