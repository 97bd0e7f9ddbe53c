// Stand-in for the Prime31 Google In-App Billing plug-in: GoogleIABManager, the static events through which the billing answers (raised by GoogleIAB), written from the game's callers.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class GoogleIABManager
{
	// init: billing works / billing not supported (reason)
	public static event Action billingSupportedEvent;
	public static event Action<string> billingNotSupportedEvent;

	// queryInventory: owned purchases and the products asked for / error
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;

	// purchaseProduct: signed data and signature awaiting verification / error and response code / the purchase
	public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
	public static event Action<string, int> purchaseFailedEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;

	// consumeProduct: error / the consumed purchase
	public static event Action<string> consumePurchaseFailedEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;

	internal static void RaiseBillingSupported()
	{
		Action handler = billingSupportedEvent;
		if (handler != null) handler();
	}

	internal static void RaiseQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> products)
	{
		Action<List<GooglePurchase>, List<GoogleSkuInfo>> handler = queryInventorySucceededEvent;
		if (handler != null) handler(purchases, products);
	}

	internal static void RaiseBillingNotSupported(string error)
	{
		Action<string> handler = billingNotSupportedEvent;
		if (handler != null) handler(error);
	}

	internal static void RaiseQueryInventoryFailed(string error)
	{
		Action<string> handler = queryInventoryFailedEvent;
		if (handler != null) handler(error);
	}

	internal static void RaisePurchaseFailed(string error, int response)
	{
		Action<string, int> handler = purchaseFailedEvent;
		if (handler != null) handler(error, response);
	}

	internal static void RaisePurchaseSucceeded(GooglePurchase purchase)
	{
		Action<GooglePurchase> handler = purchaseSucceededEvent;
		if (handler != null) handler(purchase);
	}

	internal static void RaiseConsumePurchaseFailed(string error)
	{
		Action<string> handler = consumePurchaseFailedEvent;
		if (handler != null) handler(error);
	}

	internal static void RaiseConsumePurchaseSucceeded(GooglePurchase purchase)
	{
		Action<GooglePurchase> handler = consumePurchaseSucceededEvent;
		if (handler != null) handler(purchase);
	}
}

// The plug-in's Java side answers through UnitySendMessage, which Unity delivers on the main thread in a later frame:
// answers given to Later are raised in the next Update of a hidden object kept across scenes.
public class GoogleIABAnswerHost : MonoBehaviour
{
	static readonly List<Action> queue = new List<Action>();
	static GoogleIABAnswerHost host;

	internal static void Later(Action answer)
	{
		if (host == null)
		{
			GameObject go = new GameObject("GoogleIABManager");
			go.hideFlags = HideFlags.HideAndDontSave;
			DontDestroyOnLoad(go);
			host = go.AddComponent<GoogleIABAnswerHost>();
		}
		lock (queue) queue.Add(answer);
	}

	void Update()
	{
		List<Action> answers;
		lock (queue)
		{
			answers = new List<Action>(queue);
			queue.Clear();
		}
		foreach (Action answer in answers) answer();
	}

	void OnDestroy()
	{
		lock (queue) queue.Clear();
	}
}
