/*
 * At the end of a match, this reads each of four players' kills, SWAT kills and money from a
 * GameStats object found by tag, then destroys that object. It writes the copied numbers into UI
 * Text fields and switches on award icons for whoever leads each category. Start has to run in a
 * fixed order: hide every award, copy the stats, show them, then pick the leaders. Update ignores
 * input until timeBeforeButtons seconds have passed. After that, A on any of the four controllers
 * reloads the match scene and B returns to the main menu, each after a select sound and a 0.25 s
 * delay.
 */
using UnityEngine;
using UnityEngine.UI;
using XboxCtrlrInput;

public class EndMenuManager : MonoBehaviour {

	#region member variables
	/// <summary>
	/// Found in Start and destroyed by PullStats once its values are copied, so nothing may read it
	/// after PullStats returns.
	/// </summary>
	private GameStats gameStats;
		
	/// <summary>
	/// Looked up in Awake, which runs before Start, and used only for the menu-selection sound in
	/// Update.
	/// </summary>
	private AudioManager _audioManager;
	
	//Total time it takes before buttons work
	public float timeBeforeButtons;

	//Players Kills
	public Text p1KillsText;
	public Text p1SWATKillsText;
	public Text p1MoneyText;
	public GameObject p1CrownImage;
	public GameObject p1CapatalistAweard;
	public GameObject p1BetrayerAweard;
	public GameObject p1DefenderAweard;
	public Text p2KillsText;
	public Text p2SWATKillsText;
	public Text p2MoneyText;
	public GameObject p2CrownImage;
	public GameObject p2CapatalistAweard;
	public GameObject p2BetrayerAweard;
	public GameObject p2DefenderAweard;
	public Text p3KillsText;
	public Text p3SWATKillsText;
	public Text p3MoneyText;
	public GameObject p3CrownImage;
	public GameObject p3CapatalistAweard;
	public GameObject p3BetrayerAweard;
	public GameObject p3DefenderAweard;
	public Text p4KillsText;
	public Text p4SWATKillsText;
	public Text p4MoneyText;
	public GameObject p4CrownImage;
	public GameObject p4CapatalistAweard;
	public GameObject p4BetrayerAweard;
	public GameObject p4DefenderAweard;

	//Private variables
	private int player1Kills;
	private int player1SWATKills;
	private int player1Money;
	private int player2Kills;
	private int player2SWATKills;
	private int player2Money;
	private int player3Kills;
	private int player3SWATKills;
	private int player3Money;
	private int player4Kills;
	private int player4SWATKills;
	private int player4Money;

	/// <summary>
	/// Seconds since the scene started, held at timeBeforeButtons once it gets there.
	/// </summary>
	private float elapsed;
	/// <summary>
	/// Built afresh in each Check method from the copied fields, with index 0 to 3 standing for
	/// players 1 to 4.
	/// </summary>
	private int[] playerKills;
	private int[] swatKills;
	private int[] playerMoney;
		
	private enum PKills
	{
		p1,
		p2,
		p3,
		p4,
		numEntries,
	}
		
	private enum SKills
	{
		p1,
		p2,
		p3,
		p4,
		numEntries,
	}
		
	private enum PMoney
	{
		p1,
		p2,
		p3,
		p4,
		numEntries,
	}
		
	#endregion

	#region monobehaviour functions
	void Awake() 
	{
		// FindGameObjectWithTag returns null when no object has the tag, so the scene needs an
		// object tagged "AudioManager" or this line throws.
		_audioManager = GameObject.FindGameObjectWithTag( "AudioManager" ).GetComponent< AudioManager >();
	}
	
	// Use this for initialization
	void Start ()
	{
	  // Turn all Awards Off 
		p1CrownImage.SetActive(false);
		p1CapatalistAweard.SetActive(false);
		p1BetrayerAweard.SetActive(false);
		p1DefenderAweard.SetActive(false);
		p2CrownImage.SetActive(false);
		p2CapatalistAweard.SetActive(false);
		p2BetrayerAweard.SetActive(false);
		p2DefenderAweard.SetActive (false);
		p3CrownImage.SetActive(false);
		p3CapatalistAweard.SetActive(false);
		p3BetrayerAweard.SetActive(false);
		p3DefenderAweard.SetActive (false);
		p4CrownImage.SetActive(false);
		p4CapatalistAweard.SetActive(false);
		p4BetrayerAweard.SetActive(false);
		p4DefenderAweard.SetActive (false);

		// The awards are hidden first, so CheckStats only has to switch winners on and never off.
		gameStats = GameObject.FindGameObjectWithTag("GameStats").GetComponent<GameStats>();
		
		// PullStats destroys the GameStats object, so all reads from it must happen there.
		// SetMenuStats and CheckStats use only the copied fields.
		PullStats();
		SetMenuStats();
		CheckStats();
	}
	
	// Update is called once per frame
	void Update ()
	{	

		// MoveTowards stops exactly at the target, which is why the exact float comparison is
		// reached. With timeBeforeButtons 2, elapsed stays at 2 after two seconds and the check
		// stays true every frame. A value of 0 enables the buttons on the first frame.
		elapsed = Mathf.MoveTowards(elapsed, timeBeforeButtons, Time.deltaTime);
		if(elapsed == timeBeforeButtons)
		{
			//A STARTS A NEW GAME
			if(XCI.GetButtonDown(XboxButton.A, XboxController.First) ||
			   XCI.GetButtonDown(XboxButton.A, XboxController.Second) ||
			   XCI.GetButtonDown(XboxButton.A, XboxController.Third) ||
			   XCI.GetButtonDown(XboxButton.A, XboxController.Fourth))
			{
				_audioManager.PlayClip( _audioManager.menuSelectionClip, GameObject.Find( "Main Camera" ).transform.position, .5f );
				// Invoke looks the method up by its name string, so renaming StartNewGame or
				// BackToMenu quietly stops the scene change. The delay gives the selection clip
				// time to start before the scene unloads.
				Invoke("StartNewGame", 0.25f);
			}
		
			if(XCI.GetButtonDown(XboxButton.B, XboxController.First) ||
			   XCI.GetButtonDown(XboxButton.B, XboxController.Second) ||
			   XCI.GetButtonDown(XboxButton.B, XboxController.Third) ||
			   XCI.GetButtonDown(XboxButton.B, XboxController.Fourth))
			{
				_audioManager.PlayClip( _audioManager.menuSelectionClip, GameObject.Find( "Main Camera" ).transform.position, .5f );
				Invoke("BackToMenu", 0.25f);
			}
		}
	}
	#endregion

	#region private functions

	private void BackToMenu()
	{
		// Loading by name needs a scene called exactly this in the build's scene list.
		Application.LoadLevel("MainMenu1");
	}

	private void StartNewGame()
	{
		// Reloads the match scene, so a new game starts with fresh state apart from whatever
		// survives between scenes.
		Application.LoadLevel("Exhibition1");
	}

	//Pull stats from GameStats Object
	private void PullStats()
	{
		player1Kills = gameStats.player1Kills;
		player1SWATKills = gameStats.player1SWATKills;
		player1Money = gameStats.player1Money;

		player2Kills = gameStats.player2Kills;
		player2SWATKills = gameStats.player2SWATKills;
		player2Money = gameStats.player2Money;
		
		player3Kills = gameStats.player3Kills;
		player3SWATKills = gameStats.player3SWATKills;
		player3Money = gameStats.player3Money;
		
		player4Kills = gameStats.player4Kills;
		player4SWATKills = gameStats.player4SWATKills;
		player4Money = gameStats.player4Money;
		
		// Called last, after every field has been copied from gameStats.
		DestroyStatsObject();
	}

	//Set scores from stats as text
	private void SetMenuStats()
	{
		p1KillsText.text = (player1Kills).ToString ();
		p1SWATKillsText.text = (player1SWATKills).ToString ();
		// A value of 25 shows as "$ 25 K"; the number itself is not scaled here.
		p1MoneyText.text = "$ " + (player1Money).ToString() + " K" ;
		p2KillsText.text = (player2Kills).ToString ();
		p2SWATKillsText.text = (player2SWATKills).ToString ();
		p2MoneyText.text = "$ " + (player2Money).ToString() + " K" ;
		p3KillsText.text = (player3Kills).ToString ();
		p3SWATKillsText.text = (player3SWATKills).ToString ();
		p3MoneyText.text = "$ " + (player3Money).ToString() + " K" ;
		p4KillsText.text = (player4Kills).ToString ();
		p4SWATKillsText.text = (player4SWATKills).ToString ();
		p4MoneyText.text = "$ " + (player4Money).ToString() + " K" ;
		
	}

	//Check GameStat conditions
	private void CheckStats()
	{
		// Each check switches on its own set of award objects, so the order of these calls does
		// not change the result.
		CheckSWATKills();
		CheckPlayerKills();
		CheckPlayerMoney();
	}


	//Check SWAT Kills
	private void CheckSWATKills()
	{
	 // For {3,0,3,1}, index 0 sets leader with value 3, index 1 is skipped, index 2 ties and
	 // becomes secondLeader, and index 3 is lower. Players 1 and 3 get the Defender award.
	 swatKills = new int[] {player1SWATKills, player2SWATKills, player3SWATKills, player4SWATKills};

		int leader = -1;
		int secondLeader = -1;
		int thirdLeader = -1;
		int leadingValue = 0;


		// Zero never beats the starting holder of 0, so a player needs at least one SWAT kill to
		// lead. If everyone has zero, leader stays -1 and no Defender award is shown.
		for(int i =0; i < 4; i++)
		{
			// A strictly larger value clears any earlier ties. With {1,1,4,0}, secondLeader is 1
			// after index 1, then index 2 takes the lead and resets both tie slots.
			if(swatKills[i] > leadingValue)
			{
				leadingValue = swatKills[i];
				leader = i;
				secondLeader = -1;
				thirdLeader = -1;
			}
			else if((swatKills[i] > 0) && (swatKills[i] == leadingValue))
			{
				// Only three tied leaders can be held. A fourth equal value overwrites
				// thirdLeader, so with {2,2,2,2} index 2 is dropped here and the all-equal check
				// below brings it back.
				if(secondLeader != -1)
				{
					thirdLeader = i;
				}
				else
					secondLeader = i;
			}

		}

		if(leader >= 0)
		{
			// Covers a four-way tie, which the three tie slots cannot hold. It sits inside the
			// leader check, so an all-zero result shows nothing.
			if(player1SWATKills == player2SWATKills && player1SWATKills == player3SWATKills && player1SWATKills == player4SWATKills)
			{
				p1DefenderAweard.SetActive(true);
				p2DefenderAweard.SetActive(true);
				p3DefenderAweard.SetActive(true);
				p4DefenderAweard.SetActive(true);
			}

			if(leader == 0 || secondLeader == 0 || thirdLeader == 0)
			{
				p1DefenderAweard.SetActive(true);
			}
			if(leader == 1 || secondLeader == 1 || thirdLeader == 1)
			{
				p2DefenderAweard.SetActive(true);
			}
			if(leader == 2 || secondLeader == 2 || thirdLeader == 2)
			{
				p3DefenderAweard.SetActive(true);
			}
			if(leader == 3 || secondLeader == 3 || thirdLeader == 3)
			{
				p4DefenderAweard.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Works the same way as CheckSWATKills but on total kills, and gives the Betrayer award. A
	/// player with zero kills can never receive it.
	/// </summary>
	private void CheckPlayerKills()
	{
		playerKills = new int[] { player1Kills, player2Kills, player3Kills, player4Kills};
		
	   int leader = -1;
	   int secondLeader = -1;
	   int thirdLeader = -1;
	   int leadingValue = 0;
		
		
		for(int i =0; i < 4; i++)
		{
			if(playerKills[i] > leadingValue)
			{
				leadingValue = playerKills[i];
				leader = i;
				secondLeader = -1;
				thirdLeader = -1;
			}
			else if((playerKills[i] > 0) && (playerKills[i] == leadingValue))
			{
				if(secondLeader != -1)
				{
					thirdLeader = i;
				}
				else
					secondLeader = i;
			}

		}

		if(leader >= 0)
		{
			// leader >= 0 guarantees the shared value here is positive, so this branch only fires
			// on a four-way tie above zero.
			if(player1Kills == player2Kills && player1Kills == player3Kills && player1Kills == player4Kills)
			{
				p1BetrayerAweard.SetActive(true);
				p2BetrayerAweard.SetActive(true);
				p3BetrayerAweard.SetActive(true);
				p4BetrayerAweard.SetActive(true);
			}
			
			if(leader == 0 || secondLeader == 0 || thirdLeader == 0)
			{
				p1BetrayerAweard.SetActive(true);
			}
			if(leader == 1 || secondLeader == 1 || thirdLeader == 1)
			{
				p2BetrayerAweard.SetActive(true);
			}
			if(leader == 2 || secondLeader == 2 || thirdLeader == 2)
			{
				p3BetrayerAweard.SetActive(true);
			}
			if(leader == 3 || secondLeader == 3 || thirdLeader == 3)
			{
				p4BetrayerAweard.SetActive(true);
			}
		}
	}

	private void CheckPlayerMoney()
	{
		// Money goes through the same tie logic and gives both the Capitalist award and the crown.
		// Since the running best starts at 0, zero or negative money never leads.
		playerMoney = new int[] { player1Money, player2Money, player3Money, player4Money};
		
		int leader = -1;
		int secondLeader = -1;
		int thirdLeader = -1;
		int leadingValue = 0;
		
		
		for(int i =0; i < 4; i++)
		{
			if(playerMoney[i] > leadingValue)
			{
				leadingValue = playerMoney[i];
				leader = i;
				secondLeader = -1;
				thirdLeader = -1;
			}
			else if((playerMoney[i] > 0) && (playerMoney[i] == leadingValue))
			{
				if(secondLeader != -1)
				{
					thirdLeader = i;
				}
				else
					secondLeader = i;
			}

		}

		if(leader >= 0)
		{
			if(player1Money == player2Money && player1Money == player3Money && player1Money == player4Money)
			{
				p1CapatalistAweard.SetActive(true);
				p2CapatalistAweard.SetActive(true);
				p3CapatalistAweard.SetActive(true);
				p4CapatalistAweard.SetActive(true);
				p1CrownImage.SetActive(true);
				p2CrownImage.SetActive(true);
				p3CrownImage.SetActive(true);
				p4CrownImage.SetActive(true);
			}
			
			// The crown always goes with the Capitalist award, in a four-way tie too.
			if(leader == 0 || secondLeader == 0 || thirdLeader == 0)
			{
				p1CapatalistAweard.SetActive(true);
				p1CrownImage.SetActive(true);
			}
			if(leader == 1 || secondLeader == 1 || thirdLeader == 1)
			{
				p2CapatalistAweard.SetActive(true);
				p2CrownImage.SetActive(true);
			}
			if(leader == 2 || secondLeader == 2 || thirdLeader == 2)
			{
				p3CapatalistAweard.SetActive(true);
				p3CrownImage.SetActive(true);
			}
			if(leader == 3 || secondLeader == 3 || thirdLeader == 3)
			{
				p4CapatalistAweard.SetActive(true);
				p4CrownImage.SetActive(true);
			}
		}
	}

	private void DestroyStatsObject()
	{
		// Removes the whole GameObject that holds GameStats, not just the component. Unity carries
		// out the destroy at the end of the frame.
		Object.Destroy(gameStats.gameObject);
	}
	#endregion
}
