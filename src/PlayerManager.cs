/*
 * Holds the list of Player objects and, each frame, ticks their cooldowns and stops bodies whose
 * controller stick is centred. The remaining public fields are inspector settings for chevrons,
 * bullets, GUI sprites and revenge effects, and this class does not read them.
 */
using System.Collections.Generic;
using UnityEngine;


public class PlayerManager : Singleton<PlayerManager> {

    public int numberOfPlayers;
    public GameObject playerPreFab;

    [HideInInspector]
    public List<Player> players;

    public int numberOfChevronTris;
    public float chevronOutsideRadius;
    public float chevronInsideRadius;

    public float chevronPointerDistanceAway;
    public float chevronPointerHeight;
    public int chevronPointerWidth;

    public float chevronTimeToSwap;
    
    // Bullet
    public float timeBetweenFiring;
    public float delayBetweenFiring;
    public GameObject bulletPrefab;

    public Sprite GUIFemaleSelected;
    public Sprite GUIFemaleExtracted;
    public Sprite GUIFemaleDead;
    public Sprite GUIFemaleUnselected;

    public Sprite GUIMaleSelected;
    public Sprite GUIMaleExtracted;
    public Sprite GUIMaleDead;
    public Sprite GUIMaleUnselected;

    public GameObject SkullNCrossbones;

    // Revenge bullets
    public GameObject Revenge;
    public float revengeScaleTime;
    public float revengeFadeTime;
    public float revengeScaler;
    public float revengeShakeScale;

    void Awake() {
        IsPersistent = false;
        players = new List<Player>();
        // Players are numbered from 1 to numberOfPlayers, and that number is the controller index
        // passed to XCI.
        for (int i = 1; i <= numberOfPlayers; i++) {
            players.Add(new Player(i));
        }
    }

    void Update() {
        players.ForEach((player) => {
            // A dead selected avatar skips the cooldown tick, the stop check and ResetMovement
            // here; only the SWAT branch below can still run them.
            if (player.selectedAvatar.playerState != PlayerAvatar.PlayerState.DEAD) {
                player.UpdateCooldown(Time.deltaTime);

                // Reads this player's own stick, so only a centred stick stops the player's avatar.
                if (XboxCtrlrInput.XCI.GetAxis(XboxCtrlrInput.XboxAxis.LeftStickX, player.playerNumber) == 0 && XboxCtrlrInput.XCI.GetAxis(XboxCtrlrInput.XboxAxis.LeftStickY, player.playerNumber) == 0) {
                    // Both linear and angular velocity are zeroed, so a centred stick leaves the
                    // avatar neither sliding nor spinning.
                    player.selectedAvatar.GetComponent<Rigidbody>().velocity = Vector3.zero;
                    player.selectedAvatar.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
                }
                player.ResetMovement();
            }

            // A player controlling a SWAT gets its cooldown tick here only when the avatar is dead,
            // so a living avatar's tick above is not repeated in the same frame.
            if (player.controlledSWAT != null) {
                if (player.selectedAvatar.playerState == PlayerAvatar.PlayerState.DEAD) {
                    player.UpdateCooldown(Time.deltaTime);
                }

                // The same centred-stick test stops the controlled SWAT's body.
                if (XboxCtrlrInput.XCI.GetAxis(XboxCtrlrInput.XboxAxis.LeftStickX, player.playerNumber) == 0 && XboxCtrlrInput.XCI.GetAxis(XboxCtrlrInput.XboxAxis.LeftStickY, player.playerNumber) == 0) {
                    player.controlledSWAT.GetComponent<Rigidbody>().velocity = Vector3.zero;
                    player.controlledSWAT.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
                }
                // ResetMovement runs for any player with a SWAT, whether its avatar is alive or
                // dead.
                player.ResetMovement();
            }
        });
    }

    void FixedUpdate() {
    }
}
