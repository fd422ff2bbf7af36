/*
 * Keeps kill, SWAT-kill and money counts for four players on one component that survives scene
 * changes.
 */
using UnityEngine;

public class GameStats : MonoBehaviour {
    public int player1Kills;
    public int player1SWATKills;
    public int player1Money;
    public int player2Kills;
    public int player2SWATKills;
    public int player2Money;
    public int player3Kills;
    public int player3SWATKills;
    public int player3Money;
    public int player4Kills;
    public int player4SWATKills;
    public int player4Money;

    // Use this for initialization
    void Awake () {
        // Without this, loading a new scene would destroy the object and its counts.
        DontDestroyOnLoad(gameObject);
    }
}
