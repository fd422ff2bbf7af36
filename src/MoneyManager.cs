/*
 * Pays each player money at a fixed interval and shows the four totals as text every frame. Start
 * finds Player objects through avatars tagged Player; Update first waits startDelay seconds, then
 * repeats a creditTimer countdown, and each time it ends CreditMoney pays players who still have
 * active avatars.
 */
using UnityEngine;
using UnityEngine.UI;

public class MoneyManager : MonoBehaviour {
	public float startDelay;
	public float creditTimer;
	public Text player1text;
	public Text player2text;
	public Text player3text;
	public Text player4text;
	public int numberOfPlayers;
	public int moneyToCredit = 0;
	public int moneyPerCredit;
	public float countdownTimer;
	public int p1Money = 0;
	public int p2Money = 0;
	public int p3Money = 0;
	public int p4Money = 0;
	private Player _player1;
	private Player _player2;
	private Player _player3;
	private Player _player4;
	private bool preventCreaditTime = true;

	void Start () {
		countdownTimer = startDelay;
		p1Money = 0;
		p2Money = 0;
		p3Money = 0;
		p4Money = 0;
		// Each player is found through its avatars, so a player with no tagged avatar stays null
		// and CreditMoney passes over it.
		GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
		foreach(GameObject player in players) {
			// Numbers outside 1 to 4 are not stored, and every object tagged Player needs a
			// PlayerAvatar component.
			Player holder = player.GetComponent<PlayerAvatar>().player;
			if (holder.playerNumber == 1){
				_player1 = holder;
			}
			else if (holder.playerNumber == 2){
				_player2 = holder;
			}
			else if (holder.playerNumber == 3){
				_player3 = holder;
			}
			else if (holder.playerNumber == 4){
				_player4 = holder;
			}
		}
	}

	void Update () {
		// preventCreaditTime marks the startDelay phase; when it ends, the timer is reloaded with
		// creditTimer and the flag is cleared for good.
		if (countdownTimer > 0 && preventCreaditTime){
			countdownTimer -= Time.deltaTime;
		} else if (countdownTimer <= 0 && preventCreaditTime) {
			countdownTimer = creditTimer;
			preventCreaditTime = false;
		} else if (countdownTimer > 0 && numberOfPlayers > 0 && !preventCreaditTime){
			countdownTimer -= Time.deltaTime;
		} else if (countdownTimer <= 0  && !preventCreaditTime) {
			countdownTimer = creditTimer;
			CreditMoney();
		}
		SetMoney();
	}

	void CreditMoney() {
		countdownTimer = creditTimer;
		// Example: moneyPerCredit 5 and numberOfPlayers 3 give 15 to each qualifying player, shown
		// as $15K.
		moneyToCredit = moneyPerCredit * numberOfPlayers;
		if (_player1 != null && _player1.NumberOfActiveAvatars() > 0) {
			p1Money += moneyToCredit;
		}
		
		if (_player2 != null && _player2.NumberOfActiveAvatars() > 0) {
			p2Money += moneyToCredit;
		}

		if (_player3 != null && _player3.NumberOfActiveAvatars() > 0) {
			p3Money += moneyToCredit;
		}

		if (_player4 != null && _player4.NumberOfActiveAvatars() > 0) {
			p4Money += moneyToCredit;
		}
	}

	void SetMoney() {
		player1text.text = "$" + p1Money.ToString() + "K";
		player2text.text = "$" + p2Money.ToString() + "K";
		player3text.text = "$" + p3Money.ToString() + "K";
		player4text.text = "$" + p4Money.ToString() + "K";
	}

	private int _GetNumAvatarsAlive(Player player) {
		int retVal = 0;
		// Counts avatars whose state is anything other than DEAD.
		player.avatars.ForEach(a => {
	        if(a.playerState != PlayerAvatar.PlayerState.DEAD)
	            retVal += 1;
	    });
	    return retVal;
	}
}
