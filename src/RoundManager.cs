/*
 * Runs a round in two timed phases, a vault countdown and then a game countdown, and shows which
 * phase is active through the HUD text objects. When the vault timer runs out it plays the vault
 * crack sound at the Vault Door object; when the game timer runs out it shows the extraction text
 * and raises EXTRACTION_OPEN. When playersAlive reaches zero it copies the money totals to
 * GameStats and loads the next scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class RoundManager : Singleton<RoundManager> {
	public bool isTutorialLevel;
	public GameObject gameMenu;
	public Text timerText;
	public GameObject timerTextObject;
	public GameObject vaultTextObject;
	public GameObject gameTextObject;
	public GameObject extractionTextObject;
	public int playersAlive = 8;
	public float vaultTime;
	public float gameTime;
	public float countdownTimer;
	private bool inGame;

	//object references
	private AudioManager _audioManager;

	void Start () {
		gameMenu.SetActive(true);
		countdownTimer = vaultTime;
		_audioManager = GameObject.FindGameObjectWithTag("AudioManager").GetComponent<AudioManager>();
	}

	void Update () {
		if(countdownTimer > 0 && playersAlive > 0){
			countdownTimer -= Time.deltaTime;
		} else if (countdownTimer <= 0 && playersAlive > 0) {
			// The inGame flag makes this branch act once; after the game timer also ends,
			// countdownTimer stays at or below zero and Update only refreshes the text.
			if(!inGame){
				_audioManager.PlayClip(_audioManager.vaultCrackClip, GameObject.Find("Vault Door").transform.position, 1);
				inGame = true;
				countdownTimer = gameTime;
			}else if (inGame){
			}
		} else if (playersAlive <= 0) {
			Invoke("GameOver", 1.0f);
		}
		SetTimerText();
	}

	void SetTimerText() {
		// The 000 format pads to three digits, so 7.4 shows as 007.
		timerText.text = countdownTimer.ToString("000");
		if (!inGame) {
			vaultTextObject.SetActive(true);
			gameTextObject.SetActive(false);
			timerTextObject.SetActive(true);
			extractionTextObject.SetActive(false);
		} else if (inGame && countdownTimer > 0) {
			vaultTextObject.SetActive(false);
			gameTextObject.SetActive(true);
			timerTextObject.SetActive(true);
			extractionTextObject.SetActive(false);
		} else if (inGame && countdownTimer <= 0){
			vaultTextObject.SetActive(false);
			gameTextObject.SetActive(false);
			timerTextObject.SetActive(false);
			extractionTextObject.SetActive(true);
			// This is raised on every frame from here on, not once.
			Singleton<EventManager>.Instance.NamedEventOccurred("EXTRACTION_OPEN");
		}
	}

	void GameOver(){
		var gameStats = GameObject.FindGameObjectWithTag("GameStats").GetComponent<GameStats>();
		var moneyManager = GameObject.FindGameObjectWithTag("Vault").GetComponent<MoneyManager>();
		gameStats.player1Money = moneyManager.p1Money;
		gameStats.player2Money = moneyManager.p2Money;
		gameStats.player3Money = moneyManager.p3Money;
		gameStats.player4Money = moneyManager.p4Money;
		if (isTutorialLevel)
		{
			Application.LoadLevel("Exhibition1");
			Destroy(gameStats.gameObject);
		}
		else if (!isTutorialLevel) 
		{
			Application.LoadLevel("EndMenu1");
		}
	}
}
