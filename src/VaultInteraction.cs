/*
 * Offers the vault interaction to a player's selected avatar while it stands in the trigger, and
 * hides it when that avatar leaves. Executing the interaction puts the avatar into the collecting
 * state and starts its animation. It also increments the MoneyManager's player count and freezes
 * the avatar's rigidbody.
 */
using UnityEngine;

public class VaultInteraction : ABInteraction
{
	private MoneyManager _moneyManager;
	
	void Awake () 
	{
		_type = InteractionType.VAULT;
		_moneyManager = GameObject.FindGameObjectWithTag("Vault").GetComponent<MoneyManager>();
	}

	void OnTriggerEnter(Collider other)
	{
		PlayerAvatar playerAvatar = other.GetComponent<PlayerAvatar>();

		if (playerAvatar == null)
		{
			return;
		}
		// The interaction is shown only while the player's chevron is not moving. Exit hides it
		// whether or not the chevron is moving.
		if (playerAvatar.player.selectedAvatar == playerAvatar && playerAvatar.player._IsChevronMoving == false)
		{
			playerAvatar.ShowInteraction(this);
		}
	}

	void OnTriggerExit(Collider other)
	{
		PlayerAvatar playerAvatar = other.GetComponent<PlayerAvatar>();

		if (playerAvatar == null)
		{
			return;
		}
		if (playerAvatar.player.selectedAvatar == playerAvatar)
		{
			playerAvatar.HideInteraction();
		}
	}

	public override void Execute(PlayerAvatar playerAvatar)
	{
		playerAvatar.playerState = PlayerAvatar.PlayerState.COLLECTING;
		playerAvatar.GetComponent<Animator>().SetBool("Collecting", true);
		// Each Execute adds one to numberOfPlayers; nothing shown here subtracts it again.
		_moneyManager.numberOfPlayers++;

		// A kinematic body means physics no longer moves the avatar while it collects.
		playerAvatar.GetComponent<Rigidbody>().isKinematic = true;
	}
}
