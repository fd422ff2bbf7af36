/*
 * Keeps one menu button selected and starts or quits the game; New Game loads the instructions
 * scene after a 0.25 second delay through Invoke.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuManager : MonoBehaviour {
    public Button[] MenuItems;
    public int currentMenuItem;

	// Use this for initialization
	void Start () {
        UpdateSelectedMenuItem();
	}
	
	// Update is called once per frame
	void Update () {
    }

    public void HighlightMenuItem(int idx) {
        currentMenuItem = idx;
        UpdateSelectedMenuItem();
    }

    void NextMenuItem() {
        // Clamping stops at the ends instead of wrapping: with 3 items, next from index 2 stays at
        // 2.
        currentMenuItem = Mathf.Clamp(currentMenuItem + 1, 0, MenuItems.Length - 1);
        UpdateSelectedMenuItem();
    }

    void PreviousMenuItem() {
        currentMenuItem = Mathf.Clamp(currentMenuItem - 1, 0, MenuItems.Length - 1);
        UpdateSelectedMenuItem();
    }

    void UpdateSelectedMenuItem() {
        // Needs a non-empty MenuItems with currentMenuItem in range.
        MenuItems[currentMenuItem].Select();
    }

    public void NewGame() {
        Invoke("StartNewGame", 0.25f);
    }

    void StartNewGame() {
        Application.LoadLevel("InstructionsMenu1");
    }

    public void Exit() {
        Application.Quit();
    }
}
