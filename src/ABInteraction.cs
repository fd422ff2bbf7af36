/*
 * Base component giving an interaction a category and an Execute hook that does nothing unless a
 * subclass overrides it.
 */
using UnityEngine;

public class ABInteraction : MonoBehaviour 
{
	public enum InteractionType
	{
		VAULT,
		EXTRACTION,
		TRADE,
	}

	protected InteractionType _type;

	public InteractionType GetInteractionType()
	{
		return _type;
	}
	
	public virtual void Execute(PlayerAvatar playerAvatar)
	{
		
	}
}
