/*
 * Serializable description of one purchasable store entry: its ID, type, price, amounts, unlock
 * year, display text and visual reference. Subclasses add type-specific payloads, and AEGiftItem
 * copies these fields from an existing item.
 */
using System;
using UnityEngine;

[Serializable]
public class AEStoreItem
{
	public string Storeid;
	public AEStoreItemType Itemtype;
	public int Price;
	public int Amount;
	public int YearUnlocked;
	public int IAPAmount;
	public string Title;
	public string Description;
	public string VisualIdentifier;
	public AEStoreVisualType VisualType;
	public bool OnlyAvailibleAsIAP;

	/// <summary>
	/// Hidden from the Unity Inspector, so it is set in code rather than authored with the other
	/// fields.
	/// </summary>
	[HideInInspector]
	public WOSharedInfo info;

	/// <summary>
	/// Lets the item be created without arguments and filled field by field.
	/// </summary>
	public AEStoreItem()
	{
	}

	/// <summary>
	/// Price, OnlyAvailibleAsIAP and info are not assigned here, so they keep their default values.
	/// </summary>
	public AEStoreItem(string id, AEStoreItemType type, int price, int buyAmount = 1, int iapAmount = 1, int unlocksInYear = 0,
		string visualId = "", AEStoreVisualType visualtype = AEStoreVisualType.None,
		string title = "", string description = "")
	{
		Storeid = id;
		Itemtype = type;
		Amount = buyAmount;
		IAPAmount = iapAmount;
		YearUnlocked = unlocksInYear;
		VisualIdentifier = visualId;
		VisualType = visualtype;
		Title = title;
		Description = description;
	}
}
