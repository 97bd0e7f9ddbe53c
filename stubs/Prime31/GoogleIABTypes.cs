// Stand-in for the Prime31 Google In-App Billing plug-in: the purchase and product records (GooglePurchase, GoogleSkuInfo), written from the game's callers.
using System;

// one purchase of a product
public class GooglePurchase
{
	public string productId;
	public string orderId;
	public long purchaseTime;

	public override string ToString()
	{
		return "<GooglePurchase> productId: " + productId + ", orderId: " + orderId + ", purchaseTime: " + purchaseTime;
	}
}

// a product of the store as the store describes it
[Serializable]
public class GoogleSkuInfo
{
	public string productId;
	public string title;
	public string price;
	public string description;

	public override string ToString()
	{
		return "<GoogleSkuInfo> productId: " + productId + ", title: " + title + ", price: " + price;
	}
}
