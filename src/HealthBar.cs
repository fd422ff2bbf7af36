/*
 * Shows an avatar's health as up to four coloured segments and handles its death. Awake briefly
 * detaches this bar and the avatar's sprite child to set their world rotations and positions. It
 * then creates all four segments under the bar, hides those above startingHealth, reattaches both
 * objects and registers the bar on the avatar. TakeDamage hides one segment per hit. Once health
 * reaches zero it runs the death sequence once: GUI icons, state, animation and physics, sound,
 * round count, vault money transfer and input unregistering. A fading, rising skull follows, and
 * after the same delay a FORCE_SWAP event fires for the owning player.
 */
#region

using System.Collections;
using System.Collections.Generic;
using UnityEngine;

#endregion

public class HealthBar : MonoBehaviour
{
    // Variables
    // Constants
    private const int _maxHealth = 4;

    // Public fields
    /// <summary>
    /// This represents how much health this will have at start; segments above it start hidden.
    /// </summary>
    public int startingHealth;

    /// <summary>
    /// Each clone must carry a HealthSegment, whose width sets the spacing, and a MeshRenderer that
    /// gets the player's colour material.
    /// </summary>
    public GameObject segmentPrefab;

    // Non public fields
    private RoundManager _roundManager;

    /// <summary>
    /// Number of visible segments; the next hit hides segment _currentHealth - 1.
    /// </summary>
    private int _currentHealth;

    private List<GameObject> _segments;

    private Transform _transform;

    private PlayerAvatar _avatar;

    private MoneyManager _moneyManager;
    private PlayerManager _playerManager;
    private AudioManager _audioManager;

    private void Awake()
    {
        // Kept in 1 to 4 so the bar starts with at least one segment and never more than are
        // created; 0 becomes 1 and 6 becomes 4.
        this.startingHealth = Mathf.Clamp(this.startingHealth, 1, _maxHealth);

        this._roundManager = GameObject.FindGameObjectWithTag("RoundManager").GetComponent<RoundManager>();
        this._moneyManager = GameObject.FindGameObjectWithTag("Vault").GetComponent<MoneyManager>();

        this._currentHealth = this.startingHealth;
        this._transform = transform;

        this._segments = new List<GameObject>();

        // Requires this object to be a child of a PlayerAvatar, which is given a reference back to
        // this bar.
        this._avatar = this._transform.parent.GetComponent<PlayerAvatar>();
        this._playerManager = Singleton<PlayerManager>.Instance;

        this._avatar.healthBar = this;

        this._audioManager = GameObject.FindGameObjectWithTag("AudioManager").GetComponent<AudioManager>();

        var playerTransform = this._transform.parent;
        var spriteParentTransform = this._transform.parent.GetComponentInChildren<SpriteRenderer>().transform;

        // With no parent, localRotation equals world rotation, so the rotations below do not
        // depend on the avatar's current rotation; both objects are reattached at the end of
        // Awake, keeping their world pose.
        this._transform.parent = null;
        spriteParentTransform.parent = null;

        // Fixes the parents rotation before adding our offset
        this._transform.localRotation = Quaternion.identity;
        this._transform.localRotation = Quaternion.AngleAxis(180f - 102.67792f, Vector3.up);
        spriteParentTransform.localRotation = Quaternion.identity;
        spriteParentTransform.localRotation = Quaternion.AngleAxis(180f - 102.67792f, Vector3.up) *
                                              Quaternion.AngleAxis(180f - 95.23737f, Vector3.up) *
                                              Quaternion.AngleAxis(308.8215f, Vector3.right) *
                                              Quaternion.AngleAxis(16.19263f, Vector3.forward);


        // The sprite is placed 9.35 units above and 0.37 units in -z from the avatar, in world
        // axes.
        var newPos = playerTransform.position;
        newPos.y += 9.35f;
        newPos.z -= 0.37f;
        spriteParentTransform.position = newPos;

        // All four segments are always created, even when startingHealth is lower, so later code
        // can index any of them.
        for (var i = 0; i < _maxHealth; i++)
        {
            var clone = Instantiate(this.segmentPrefab);
            var cloneTransform = clone.transform;

            cloneTransform.parent = this._transform;

            cloneTransform.localPosition = Vector3.zero;
            // Each segment steps 0.4 down and one segment width plus 0.1 along z, starting 2.75
            // above the capsule height; with height 2 and width 0.5, segment 2 sits at y 3.95, z
            // -0.5.
            cloneTransform.localPosition += new Vector3(0,
                this._avatar.GetComponent<CapsuleCollider>().height + 2.75f - i * 0.4f,
                -1.7f + i * (clone.GetComponent<HealthSegment>().width + 0.1f));

            cloneTransform.rotation = Quaternion.identity * Quaternion.AngleAxis(65f, cloneTransform.right);

            // Assigning sharedMaterial makes every segment use the returned material itself rather
            // than a per-renderer copy.
            clone.GetComponent<MeshRenderer>().sharedMaterial = this._avatar.player.GetColorMaterial();
            this._segments.Add(clone);

            // Segments past the starting count start hidden; with startingHealth 2, segments 2 and
            // 3 are inactive.
            if (i + 1 > this.startingHealth)
                clone.SetActive(false);
        }

        this._transform.parent = playerTransform;
        spriteParentTransform.parent = playerTransform;
    }

    public void Reset(int startingHealth)
    {
    }

    // Handle checking if health is nothing
    public void TakeDamage(GameObject from)
    {
        // Health is decremented before indexing, so the highest visible segment is hidden; with 3
        // health, segment 2 goes and 2 health remain. The hit sound plays only if the avatar
        // survives; a killing hit gets the death sound instead.
        if (this._currentHealth > 0)
        {
            this._currentHealth--;
            this._segments[this._currentHealth].SetActive(false);
            if (this._currentHealth > 0)
            {
                this._audioManager.PlayClip(this._audioManager.attackHitClips,
                    this._avatar.transform.position, 1f);
            }
        }

        // The DEAD check makes the death sequence run once; later hits at zero health skip both
        // blocks.
        if (this._currentHealth == 0 && this._avatar.playerState != PlayerAvatar.PlayerState.DEAD)
        {
            // Change all GUI icons

            for (var i = 0; i < this._avatar.player.avatars.Count; i++)
            {
                // The killed avatar's icon becomes the dead sprite, the player's other avatars
                // that are ALIVE or IDLE get the selected sprite, and avatars in any other state
                // keep theirs.
                if (this._avatar.player.avatars[i] == this._avatar)
                {
                    if (this._avatar.IsMale)
                        this._avatar.player.GUIImages[i].sprite = this._playerManager.GUIMaleDead;
                    else if (!this._avatar.IsMale)
                        this._avatar.player.GUIImages[i].sprite = this._playerManager.GUIFemaleDead;
                }
                else if (this._avatar.player.avatars[i].playerState == PlayerAvatar.PlayerState.ALIVE ||
                         this._avatar.player.avatars[i].playerState == PlayerAvatar.PlayerState.IDLE)
                {
                    if (this._avatar.player.avatars[i].IsMale)
                        this._avatar.player.GUIImages[i].sprite = this._playerManager.GUIMaleSelected;
                    else if (!this._avatar.player.avatars[i].IsMale)
                        this._avatar.player.GUIImages[i].sprite = this._playerManager.GUIFemaleSelected;
                }
            }

            this._avatar.playerState = PlayerAvatar.PlayerState.DEAD;

            this._avatar.FadeHat();

            this._avatar.GetComponent<Animator>().SetTrigger("Dead 0");
            this._avatar.GetComponent<CapsuleCollider>().enabled = false;
            this._avatar.GetComponent<Rigidbody>().useGravity = false;

            this._avatar.interactionButton.SetActive(false);

            if (this._avatar.IsMale)
            {
                this._audioManager.PlayClip(this._audioManager.playerMaleDeathClips,
                    this._avatar.transform.position);
            }
            else
            {
                this._audioManager.PlayClip(this._audioManager.playerFemaleDeathClips,
                    this._avatar.transform.position);
            }

            // ExtractionInteraction.Execute decrements the same counter when an avatar escapes.
            this._roundManager.playersAlive -= 1;

            // Handle vault money stealing from killed players.
            var keptMoneyFactor = 1f;
            // The factor is the share of its vault money the player keeps: half with one alive
            // avatar, none with zero, and all for any other count.
            if (this._avatar.player.NumberOfAliveAvatars() == 1)
            {
                keptMoneyFactor = 0.5f;
            }
            else if (this._avatar.player.NumberOfAliveAvatars() == 0)
            {
                keptMoneyFactor = 0.0f;
            }

            // The amount taken is the money minus the rounded kept share. Example: 7 money
            // with factor 0.5 keeps ceil(3.5 - 0.5) = 3, so 4 is taken.
            var moneyTaken = 0;
            // With factor 1 an integer amount keeps ceil(m - 0.5) = m, so nothing is taken; with
            // factor 0 it keeps ceil(-0.5) = 0, so all is taken. Player numbers outside 1 to 4
            // take nothing.
            switch (this._avatar.player.playerNumber)
            {
                case 1:
                    moneyTaken = this._moneyManager.p1Money -
                                 Mathf.CeilToInt(this._moneyManager.p1Money * keptMoneyFactor - 0.5f);
                    this._moneyManager.p1Money -= moneyTaken;
                    break;
                case 2:
                    moneyTaken = this._moneyManager.p2Money -
                                 Mathf.CeilToInt(this._moneyManager.p2Money * keptMoneyFactor - 0.5f);
                    this._moneyManager.p2Money -= moneyTaken;
                    break;
                case 3:
                    moneyTaken = this._moneyManager.p3Money -
                                 Mathf.CeilToInt(this._moneyManager.p3Money * keptMoneyFactor - 0.5f);
                    this._moneyManager.p3Money -= moneyTaken;
                    break;
                case 4:
                    moneyTaken = this._moneyManager.p4Money -
                                 Mathf.CeilToInt(this._moneyManager.p4Money * keptMoneyFactor - 0.5f);
                    this._moneyManager.p4Money -= moneyTaken;
                    break;
            }

            // The money is removed from the victim either way, but it is credited, along with a
            // kill, only when from carries a PlayerAvatar.
            if (from != null)
            {
                var killerAvatar = from.GetComponent<PlayerAvatar>();
                if (killerAvatar != null)
                {
                    // GameStats is looked up by tag on each kill rather than cached.
                    var stats = GameObject.FindGameObjectWithTag("GameStats").GetComponent<GameStats>();
                    switch (killerAvatar.player.playerNumber)
                    {
                        case 1:
                            this._moneyManager.p1Money += moneyTaken;
                            stats.player1Kills++;
                            break;
                        case 2:
                            this._moneyManager.p2Money += moneyTaken;
                            stats.player2Kills++;
                            break;
                        case 3:
                            this._moneyManager.p3Money += moneyTaken;
                            stats.player3Kills++;
                            break;
                        case 4:
                            this._moneyManager.p4Money += moneyTaken;
                            stats.player4Kills++;
                            break;
                    }
                }
            }

            var eventManager = Singleton<EventManager>.Instance;

            // Stop controllers from straight up queueing shots if dead.
            eventManager.UnregisterControllerAxisMoveEvent(this._avatar.player.playerNumber,
                XboxCtrlrInput.XboxAxis.LeftTrigger, this._avatar.player._DoFireBullet);
            eventManager.UnregisterControllerAxisMoveEvent(this._avatar.player.playerNumber,
                XboxCtrlrInput.XboxAxis.RightTrigger, this._avatar.player._DoFireBullet);

            // The skull spawns 1.5 above the avatar, is tilted 45 degrees about its right axis,
            // then is shifted 2 units back along its own forward.
            var skull = Instantiate(this._playerManager.SkullNCrossbones,
                new Vector3(
                    _avatar.transform.position.x,
                    _avatar.transform.position.y + 1.5f,
                    _avatar.transform.position.z),
                Quaternion.identity
            ) as GameObject;
            skull.transform.Rotate(Vector3.right, 45);
            skull.transform.position =
                skull.transform.position - skull.transform.forward * 2f; // Move slightly towards camera

            // The fade coroutine and the rise tween both run for deathSpriteFadeTime, and the
            // tween destroys the skull when it finishes.
            StartCoroutine(this._FadeSkull(skull, this._avatar.deathSpriteFadeTime));
            var moveJob = Tweener.MoveTo(skull.transform,
                skull.transform.position + skull.transform.up * this._avatar.deathSpriteHeightMove,
                this._avatar.deathSpriteFadeTime);
            moveJob.HasFinished += () => { Destroy(skull.gameObject); };
            moveJob.Execute();

            // The wait lasts the same time, so the swap event fires as the skull finishes; for
            // player 2 the event name is FORCE_SWAP_2.
            var waitJob = Tweener.Wait(this._avatar.transform, this._avatar.deathSpriteFadeTime);
            waitJob.HasFinished += () =>
            {
                eventManager.NamedEventOccurred(
                    $"FORCE_SWAP_{this._avatar.player.playerNumber}");
            };
            waitJob.Execute();
        }
    }

    /// <summary>
    /// Requires obj to have a SpriteRenderer. Alpha is 1 minus QUINT_IN of progress, so it stays
    /// near opaque early and drops late. MoveTowards caps elapsed at duration, so the loop ends
    /// exactly there.
    /// </summary>
    private IEnumerator _FadeSkull(GameObject obj, float duration)
    {
        var elapsed = 0f;

        var spriteRenderer = obj.GetComponent<SpriteRenderer>();
        while (elapsed < duration)
        {
            elapsed = Mathf.MoveTowards(elapsed, duration, Time.deltaTime);
            var color = spriteRenderer.color;
            color.a = 1f - Ease.QUINT_IN(elapsed / duration);
            spriteRenderer.color = color;
            yield return null;
        }

        // Alpha is forced to 0 after the loop, which also covers a duration of zero or less, where
        // the loop never runs.
        var colorEnd = spriteRenderer.color;
        colorEnd.a = 0f;
        spriteRenderer.color = colorEnd;
    }
}
