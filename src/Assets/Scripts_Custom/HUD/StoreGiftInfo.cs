using UnityEngine;

/// <summary>
/// What is sent or asked between friends from the store: the item, how many, to or from whom.
/// </summary>
public class StoreGiftInfo
{
	//store id of the item
	public string itemKey;
	public int amount = 1;

	//gigya nickname of the friend
	public string friendName;
	public Texture2D thumb;

	//gift or request
	public GiftSendingState sendingState = GiftSendingState.none;
}
