/*
 * Wraps an existing store item as a gift by copying all its base fields and adding a trade
 * transaction.
 */
using UnityEngine;

public class AEGiftItem : AEStoreItem
{
	public TradeTransaction transaction;
	public AEStoreItemType originalType;

	public AEGiftItem(AEStoreItem origin)
	{
		Storeid = origin.Storeid;
		// The source type is saved before Itemtype is overwritten with Gift, so it can still be
		// recovered later.
		originalType = origin.Itemtype;
		Itemtype = AEStoreItemType.Gift;
		Price = origin.Price;
		Amount = origin.Amount;
		YearUnlocked = origin.YearUnlocked;
		IAPAmount = origin.IAPAmount;
		Title = origin.Title;
		Description = origin.Description;
		VisualIdentifier = origin.VisualIdentifier;
		VisualType = origin.VisualType;
		OnlyAvailibleAsIAP = origin.OnlyAvailibleAsIAP;
		// Carried over from the source item, since the constructor call chain does not set it.
		info = origin.info;
	}
}
