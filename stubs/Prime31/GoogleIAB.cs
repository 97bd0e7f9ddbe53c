// Stand-in for the Prime31 Google In-App Billing plug-in: GoogleIAB, a store that answers unpaid (billing not supported, no purchase), written from the game's callers.
using System;
using System.Collections.Generic;
using UnityEngine;

// There is no Google Play here: init answers billingNotSupportedEvent, queryInventory answers queryInventoryFailedEvent
// and purchaseProduct answers purchaseFailedEvent. Only a test's own call to TestOnlyCompletePurchase makes a purchase succeed;
// a test's own call to TestOnlyBillingSupported makes it a device with billing that lists products (purchases still fail unpaid).
public static class GoogleIAB
{
	public const string BillingNotSupportedMessage = "Billing not supported: no Google Play billing on this machine (stand-in)";
	// Google Play's BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE
	public const int BillingUnavailableResponse = 3;

	static bool logging;
	static string publicKey;
	// purchases made (by TestOnlyCompletePurchase) and not consumed yet, by product id
	static readonly Dictionary<string, GooglePurchase> owned = new Dictionary<string, GooglePurchase>();
	// the products on sale (product id -> price) while a test has billing supported; null: no billing
	static Dictionary<string, string> testProducts;

	public static void init(string publicKey)
	{
		GoogleIAB.publicKey = publicKey;
		if (testProducts != null)
		{
			Log("init: billing supported (test)");
			GoogleIABManager.RaiseBillingSupported();
			return;
		}
		Log("init: " + BillingNotSupportedMessage);
		GoogleIABManager.RaiseBillingNotSupported(BillingNotSupportedMessage);
	}

	public static void enableLogging(bool shouldEnable)
	{
		logging = shouldEnable;
	}

	public static void queryInventory(string[] skus)
	{
		if (testProducts != null)
		{
			List<GoogleSkuInfo> products = new List<GoogleSkuInfo>();
			foreach (string sku in skus ?? new string[0])
			{
				string price;
				if (testProducts.TryGetValue(sku, out price))
					products.Add(new GoogleSkuInfo { productId = sku, title = sku, price = price, description = sku });
			}
			Log("queryInventory: " + products.Count + " products, " + owned.Count + " unconsumed purchases (test)");
			List<GooglePurchase> purchases = new List<GooglePurchase>(owned.Values);
			// the store answers later, as the plug-in's Java side does (the game asks for the next batch in the answer)
			GoogleIABAnswerHost.Later(() => GoogleIABManager.RaiseQueryInventorySucceeded(purchases, products));
			return;
		}
		Log("queryInventory (" + (skus != null ? string.Join(", ", skus) : "") + "): " + BillingNotSupportedMessage);
		GoogleIABManager.RaiseQueryInventoryFailed(BillingNotSupportedMessage);
	}

	public static void purchaseProduct(string sku)
	{
		Log("purchaseProduct " + sku + ": " + BillingNotSupportedMessage);
		GoogleIABManager.RaisePurchaseFailed(BillingNotSupportedMessage, BillingUnavailableResponse);
	}

	public static void consumeProduct(string sku)
	{
		GooglePurchase purchase;
		if (sku != null && owned.TryGetValue(sku, out purchase))
		{
			owned.Remove(sku);
			Log("consumeProduct " + sku + ": consumed");
			GoogleIABManager.RaiseConsumePurchaseSucceeded(purchase);
		}
		else
		{
			Log("consumeProduct " + sku + ": not owned");
			GoogleIABManager.RaiseConsumePurchaseFailed("Item not owned: " + sku);
		}
	}

	public static void consumeProducts(string[] skus)
	{
		if (skus == null) return;
		foreach (string sku in skus) consumeProduct(sku);
	}

	/// <summary>
	/// FOR TESTS ONLY - nothing in the game or the player calls it. Makes this machine a device with Google Play billing
	/// that sells these products (product id -> price): billingSupportedEvent is raised now (as init does on such a device)
	/// and by later inits, and queryInventory lists the products and the unconsumed purchases. purchaseProduct still fails
	/// (unpaid). Null puts back the machine without billing.
	/// </summary>
	public static void TestOnlyBillingSupported(IDictionary<string, string> products)
	{
		testProducts = products != null ? new Dictionary<string, string>(products) : null;
		if (testProducts != null)
			GoogleIABManager.RaiseBillingSupported();
	}

	/// <summary>
	/// FOR TESTS ONLY - nothing in the game or the player calls it. Completes a purchase of the product as if Google Play
	/// had sold it: the purchase is owned (until consumeProduct) and purchaseSucceededEvent is raised with it.
	/// </summary>
	public static GooglePurchase TestOnlyCompletePurchase(string productId)
	{
		GooglePurchase purchase = new GooglePurchase();
		purchase.productId = productId;
		purchase.orderId = "test-order." + Guid.NewGuid().ToString("N");
		purchase.purchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		owned[productId] = purchase;
		Debug.Log("[GoogleIAB] TestOnlyCompletePurchase: " + purchase);
		GoogleIABManager.RaisePurchaseSucceeded(purchase);
		return purchase;
	}

	static void Log(string message)
	{
		if (logging) Debug.Log("[GoogleIAB] " + message);
	}
}
