/*
 * Runs one avatar's bullet hits, hold-to-interact prompt and hat fade. ShowInteraction shows the
 * prompt and registers A-button hold and release handlers under the player's number. While A is
 * held, _ButtonDown fills an eased progress circle and runs the interaction near the end, and
 * HideInteraction clears and unregisters it all. Hits pass through a cooldown timer that Update
 * refills, and Update also draws the shooting cone's edges as debug lines.
 */
using System.Collections;
using UnityEngine;

public class PlayerAvatar : MonoBehaviour {

    [HideInInspector]
    public Player player;
    public Player.TeamColor teamColor;

    public float maxRadius = 0.47f;
    public float speed;

    public PlayerState playerState;
    public HealthBar healthBar;

    public float interactionTime;
    public CircleMesh scalerCircle;

    public GameObject hat;

    public float degreesShootRange;

    public bool IsMale;

    public float deathSpriteFadeTime;
    public float deathSpriteHeightMove;

    private Transform _bulletSpawnPoint;

    Transform _transform;
    bool _interactionAvailable;
    ABInteraction _interaction;

    EventManager _eventManager;

    float _interactionTimer;

    public GameObject interactionButton;

    public Transform bulletSpawnPoint {
        get {
            return _bulletSpawnPoint;
        }
    }

	void Awake() {
        _transform = transform;
        // The avatar needs at least two levels of children, because the spawn point is the first
        // child of the first child.
        _bulletSpawnPoint = _transform.GetChild(0).GetChild(0);
        _eventManager = Singleton<EventManager>.Instance;

        _interactionAvailable = false;
        _interaction = null;
        _interactionTimer = 0.0f;
        // GetComponentInChildren also searches this object, so the first SpriteRenderer found
        // becomes the prompt, and it stays hidden until ShowInteraction.
        interactionButton = GetComponentInChildren<SpriteRenderer>().gameObject;
        interactionButton.SetActive(false);
	}
	
	void Update () {
        // MoveTowards lands exactly on damageCooldownTimer, which lets OnTriggerEnter test it with
        // ==; with a cooldown of 0.5, a hit blocks further damage for the next 0.5 seconds.
        _damageTimer = Mathf.MoveTowards(_damageTimer, damageCooldownTimer, Time.deltaTime);

        Vector3 start = _transform.position;
        // The cone edges are forward turned by minus and plus half of degreesShootRange about the
        // up axis, each 200 units long; a range of 60 puts them at -30 and +30 degrees.
        Vector3 direction1 = _transform.forward * 200.0f;
        Quaternion rot1 = Quaternion.AngleAxis((-degreesShootRange / 2.0f), _transform.up);
        direction1 = rot1 * direction1; 

        Vector3 direction2 = _transform.forward * 200.0f;
        Quaternion rot2 = Quaternion.AngleAxis((degreesShootRange / 2.0f), _transform.up);
        direction2 = rot2 * direction2; 

        Debug.DrawLine(start, start + direction1, Color.white);
        Debug.DrawLine(start, start + direction2, Color.white);
    }

    public float damageCooldownTimer;
    float _damageTimer;
    void OnTriggerEnter(Collider other) {
        Bullet bullet = other.GetComponent<Bullet>();
        // Only a Bullet counts, and only when the cooldown is full and this object did not fire
        // it.
        if (bullet != null && _damageTimer == damageCooldownTimer && bullet.objectFiredFrom != gameObject) {

            if (bullet.objectFiredFrom != null) {
                // he shot himself!
                PlayerAvatar shooter = bullet.objectFiredFrom.GetComponent<PlayerAvatar>();
                if (shooter != null) {
                    // this gun was used is his control
                    if (shooter.player.avatars.Contains(this)) {
                        return;  // return !!!! Don't take damage :D
                    }
                    
                }
            }

            _damageTimer = 0.0f;
            healthBar.TakeDamage(bullet.objectFiredFrom);

            GameObject ground = GameObject.Find("Ground");

            // Five splats go along the bullet's flattened forward direction, 0 to 4 units from the
            // avatar; each point's x is negated, then jittered by up to 1.5 on x and z.
            for (int i = 0; i < 5; i++) {
                Vector3 dir = other.transform.forward;
                dir.y = 0;
                Vector3 randomPos = (this.transform.position + (dir * i * 1));
                randomPos.Scale(new Vector3(-1, 1, 1));
                randomPos += new Vector3(Random.Range(-1.5f, 1.5f), 0, Random.Range(-1.5f, 1.5f));
                ground.GetComponent<Splatter>().splat(randomPos, 0, -1, 1);
            }

        }
    }

    public void ShowInteraction(ABInteraction interaction) {
        _interactionAvailable = true;
        _interaction = interaction;
        _interactionTimer = 0.0f;
        interactionButton.SetActive(true);
        _eventManager.RegisterControllerButtonHoldEvent(player.playerNumber, XboxCtrlrInput.XboxButton.A, _ButtonDown);
        _eventManager.RegisterControllerButtonUpEvent(player.playerNumber, XboxCtrlrInput.XboxButton.A, _ButtonUp);
    }
    
    /// <summary>
    /// Clears the interaction and its progress circle, and takes off the hold and release handlers,
    /// so a held A no longer does anything.
    /// </summary>
    public void HideInteraction() {
        _interactionAvailable = false;
        _interaction = null;
        _interactionTimer = 0.0f;
        if (scalerCircle != null) {
            scalerCircle.transform.localScale = new Vector3(0, 0, 1.0f);
        }
        interactionButton.SetActive(false);
        _eventManager.UnregisterControllerButtonHoldEvent(player.playerNumber, XboxCtrlrInput.XboxButton.A, _ButtonDown);
        _eventManager.UnregisterControllerButtonUpEvent(player.playerNumber, XboxCtrlrInput.XboxButton.A, _ButtonUp);
    }
    
    void _ButtonDown(int playerNumber, XboxCtrlrInput.XboxButton button) {
    	if (_interactionAvailable && _interaction != null) {
            // Each call moves the timer Time.deltaTime nearer interactionTime without passing it,
            // so holding over several calls builds the progress.
            _interactionTimer = Mathf.MoveTowards(_interactionTimer, interactionTime, Time.deltaTime);
            float progress = _interactionTimer / interactionTime;
            progress = Ease.CIRC_OUT(progress);
            if (scalerCircle != null) {
                scalerCircle.transform.localScale = new Vector3(progress, progress, 1.0f);
            }

            // This fires 0.7 seconds early: with interactionTime 2 it runs after 1.3 seconds of
            // holding, when the ratio before easing is 0.65.
            if (_interactionTimer >= interactionTime-.7f) {
                // Execute has to come before HideInteraction, which nulls _interaction.
                _interaction.Execute(this);
                // Collecting goes to the animator of player.selectedAvatar, which may be a
                // different avatar from this one.
                player.selectedAvatar.GetComponent<Animator>().SetBool("Collecting", true);
                HideInteraction();
                player.ForceChevronSwap();
            }
    	}
    }
    
    void _ButtonUp(int playerNumber, XboxCtrlrInput.XboxButton button) {
    	// Letting go of A discards the progress, so an interaction must be held in one go.
    	_interactionTimer = 0.0f;
        if (scalerCircle != null) {
            scalerCircle.transform.localScale = new Vector3(0, 0, 1.0f);
        }
    }

    /// <summary>
    /// Fades the hat out over deathSpriteFadeTime, the way HealthBar fades the skull.
    /// </summary>
    public void FadeHat() {
        StartCoroutine(_FadeHat(deathSpriteFadeTime));
    }

    IEnumerator _FadeHat(float duration) {
        float elapsed = 0.0f;
        Renderer hatRenderer = hat.GetComponent<Renderer>();
        // A duration of 0 skips the loop, and the alpha goes straight to 0 below.
        while (elapsed < duration) {
            elapsed = Mathf.MoveTowards(elapsed, duration, Time.deltaTime);
            Color color = hatRenderer.material.color;
            color.a = 1.0f - Ease.QUINT_IN(elapsed / duration);
            hatRenderer.material.color = color;
            yield return null;
        }

        Color colorEnd = hatRenderer.material.color;
        colorEnd.a = 0.0f;
        hatRenderer.material.color = colorEnd;
    }

    public enum PlayerState {
        COLLECTING,
        DEAD,
        ESCAPING,
        IDLE,
        ALIVE
    }
}
