/*
 * Drives the end-of-round menu: arrow keys move the selection among the buttons, Space triggers
 * the selected button's click, and BackToMenu loads the main menu after 0.25 seconds. The four
 * money texts are filled once in Start from the p1Money to p4Money fields.
 */
using UnityEngine;
using UnityEngine.UI;

public class RoundMenuManager : MonoBehaviour {
    public Button[] MenuItems;
    public int currentMenuItem;
	public Text player1text;
	public Text player2text;
	public Text player3text;
	public Text player4text;
	//variables for setting player's money at the end of a round
	public int p1Money = 0;
	public int p2Money = 0;
	public int p3Money = 0;
	public int p4Money = 0;

	// Use this for initialization
	void Start () {
        UpdateSelectedMenuItem();
		SetPlayersMoney();
	}
	
	// Update is called once per frame
	void Update () {
        // Up and Down clamp at the first and last button rather than wrapping.
        if(Input.GetKeyDown(KeyCode.UpArrow))
            PreviousMenuItem();
        else if(Input.GetKeyDown(KeyCode.DownArrow))
            NextMenuItem();

        if(Input.GetKeyDown(KeyCode.Space))
            MenuItems[currentMenuItem].onClick.Invoke();
	}

    public void HighlightMenuItem(int idx) {
        currentMenuItem = idx;
        UpdateSelectedMenuItem();
    }

    void NextMenuItem() {
        currentMenuItem = Mathf.Clamp(currentMenuItem + 1, 0, MenuItems.Length - 1);
        UpdateSelectedMenuItem();
    }

    void PreviousMenuItem() {
        currentMenuItem = Mathf.Clamp(currentMenuItem - 1, 0, MenuItems.Length - 1);
        UpdateSelectedMenuItem();
    }

    void UpdateSelectedMenuItem() {
        MenuItems[currentMenuItem].Select();
    }

    public void BackToMenu() {
        Invoke("StartBackToMenu", 0.25f);
    }

    void StartBackToMenu() {
        Application.LoadLevel("MainMenu1");
    }

	void SetPlayersMoney() {
		// A value of 15 is shown as $15K; later changes to the fields are not shown, because this
		// runs only from Start.
		player1text.text = "$" + p1Money.ToString() + "K";
		player2text.text = "$" + p2Money.ToString() + "K";
		player3text.text = "$" + p3Money.ToString() + "K";
		player4text.text = "$" + p4Money.ToString() + "K";
		SetWinner();
	}

	void SetWinner() {
	}
}
