/*
 * Lets a player's selected avatar extract through a trigger zone. On entering, the zone shows the
 * avatar's interaction prompt, and on leaving it hides it. Execute then takes the avatar out of
 * the round: it forces a chevron swap, moves the avatar aside, marks it as escaping and lowers the
 * round's alive count. It also switches that avatar's GUI icon to the extracted sprite and turns
 * off its collisions.
 */
#region

using UnityEngine;

#endregion

public class ExtractionInteraction : ABInteraction
{
    private PlayerManager _playerManager;

    private void Awake()
    {
        this._playerManager = Singleton<PlayerManager>.Instance;
        this._type = ABInteraction.InteractionType.EXTRACTION;
    }

    private void OnTriggerEnter(Collider other)
    {
        var playerAvatar = other.GetComponent<PlayerAvatar>();

        if (playerAvatar == null)
            return;

        // Only the avatar its player currently has selected gets the prompt; the others pass
        // through the zone unnoticed.
        if (playerAvatar.player.selectedAvatar == playerAvatar)
            playerAvatar.ShowInteraction(this);
    }

    private void OnTriggerExit(Collider other)
    {
        var playerAvatar = other.GetComponent<PlayerAvatar>();

        if (playerAvatar == null)
            return;

        if (playerAvatar.player.selectedAvatar == playerAvatar)
            playerAvatar.HideInteraction();
    }

    public override void Execute(PlayerAvatar playerAvatar)
    {
        playerAvatar.player.ForceChevronSwap();

        // The avatar is moved to a fixed far point instead of being destroyed, so it stays in the
        // player's avatars list and the list indices still line up with GUIImages.
        playerAvatar.transform.position = new Vector3(-400, -400, -400);
        playerAvatar.playerState = PlayerAvatar.PlayerState.ESCAPING;

        Singleton<RoundManager>.Instance.playersAlive--;
        // The avatar's index in the player's avatars list picks the matching GUI icon slot.
        for (var i = 0; i < playerAvatar.player.avatars.Count; i++)
        {
            if (playerAvatar.player.avatars[i] == playerAvatar)
            {
                if (playerAvatar.IsMale)
                    playerAvatar.player.GUIImages[i].sprite = this._playerManager.GUIMaleExtracted;
                else if (!playerAvatar.IsMale)
                    playerAvatar.player.GUIImages[i].sprite = this._playerManager.GUIFemaleExtracted;
            }
        }

        var rigidBody = playerAvatar.GetComponent<Rigidbody>();
        // Turning off collision detection also stops the moved avatar from firing triggers.
        rigidBody.detectCollisions = false;
    }
}
