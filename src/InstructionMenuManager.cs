/*
 * Shows the instructions screen for waitTime seconds before revealing the skip prompt; after that,
 * Space or the A button loads the game level a quarter second later.
 */
using UnityEngine;
using XboxCtrlrInput;

public class InstructionMenuManager : MonoBehaviour {
	public GameObject skipUIElement;
	public float waitTime = 3.0f;
	public float waitCountdown;
	public bool canSkip;

	void Start() {
		waitCountdown = waitTime;
		canSkip = false;
		skipUIElement.SetActive(false);
	}

	void Update() {
		if(Input.GetKeyDown(KeyCode.Space) || XCI.GetButtonDown(XboxButton.A)) {
			if(canSkip)
				NewGame();
		}
		// Once the countdown reaches zero, this unlocks skipping a single time.
		if(waitCountdown > 0) {
			waitCountdown = waitCountdown - Time.deltaTime;
		} else if(waitCountdown <= 0 && !canSkip) {
			canSkip = true;
			skipUIElement.SetActive(true);
		}
	}

    public void NewGame() {
        Invoke("StartNewGame", 0.25f);
    }

    void StartNewGame() {
        Application.LoadLevel("GreyBoxTest1");
    }
}
