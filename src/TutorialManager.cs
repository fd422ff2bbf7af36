/*
 * Steps through a fixed sequence of tutorial panels by name, each shown for its own duration. When
 * tutorialTimer reaches zero, Update calls the method named in activeTutorial through Invoke; each
 * step hides the previous panel, shows its own, sets the next duration and names the following
 * step. The chain runs Opening, Controls, Vault, Combat, Death, Extraction, FinalTip and
 * ClearEndTutorial, starting after 1.5 seconds.
 */
using UnityEngine;

public class TutorialManager : MonoBehaviour {
	private bool tutorialIsActive;
	private bool tutorialIsDone;
	public float tutorialTimer;
	public string activeTutorial;
	public float openingTutorialTimer;
	public float controlsTutorialTimer;
	public float vaultTutorialTimer;
	public float combatTutorialTimer;
	public float deathTutorialTimer;
	public float extractionTutorialTimer;
	public float finalTipTimer;
	public GameObject openingTutorialObject;
	public GameObject controlsTutorialObject;
	public GameObject vaultTutorialObject;
	public GameObject combatTutorialObject;
	public GameObject deathTutorialObject;
	public GameObject extractionTutorialObject;
	public GameObject finalTipObject;
	public GameObject leaveTutorialObject;

	// Use this for initialization
	void Start () {
		tutorialTimer = 1.5f;
		activeTutorial = "OpeningTutorial";
	}
	
	// Update is called once per frame
	void Update () {
		if (tutorialTimer > 0 && !tutorialIsDone){
			tutorialTimer -= Time.deltaTime;
			// Clearing tutorialIsActive while waiting, and setting it before the Invoke, makes
			// each step run once per timeout rather than every frame; a step duration of zero or
			// less leaves the flag set, so the sequence stops at that step.
			tutorialIsActive = false;
		} else if (!tutorialIsActive && !tutorialIsDone) {
			tutorialIsActive = true;
			// The string must match a method name on this class exactly, so renaming a step method
			// breaks the chain.
			Invoke(activeTutorial, 0);
		}
	}

	void OpeningTutorial() {
		openingTutorialObject.SetActive(true);
		tutorialTimer = openingTutorialTimer;
		activeTutorial = "ControlsTutorial";
	}

	void HideOpeningTutorial() {
		openingTutorialObject.SetActive (false);
		tutorialIsDone = true;
	}

	void ControlsTutorial() {
		openingTutorialObject.SetActive(false);
		controlsTutorialObject.SetActive(true);
		tutorialTimer = controlsTutorialTimer;
		activeTutorial = "VaultTutorial";
	}

	void VaultTutorial() {
		controlsTutorialObject.SetActive(false);
		vaultTutorialObject.SetActive(true);
		tutorialTimer = vaultTutorialTimer;
		activeTutorial = "CombatTutorial";
	}

	void CombatTutorial() {
		vaultTutorialObject.SetActive(false);
		combatTutorialObject.SetActive(true);
		tutorialTimer = combatTutorialTimer;
		activeTutorial = "DeathTutorial";
	}

	void DeathTutorial() {
		combatTutorialObject.SetActive(false);
		deathTutorialObject.SetActive(true);
		tutorialTimer = deathTutorialTimer;
		activeTutorial = "ExtractionTutorial";
	}

	void ExtractionTutorial() {
		deathTutorialObject.SetActive(false);
		extractionTutorialObject.SetActive(true);
		tutorialTimer = extractionTutorialTimer;
		activeTutorial = "FinalTip";
	}

	void FinalTip() {
		extractionTutorialObject.SetActive(false);
		finalTipObject.SetActive(true);
		tutorialTimer = finalTipTimer;
		activeTutorial = "ClearEndTutorial";
	}

	void ClearEndTutorial() {
		finalTipObject.SetActive(false);
		leaveTutorialObject.SetActive(true);
		// Setting done ends the chain, so this step runs once.
		tutorialIsDone = true;
		// activeTutorial still holds ClearEndTutorial here, since no step follows.
		Debug.Log("Tutorial End - " + activeTutorial);
	}
}
