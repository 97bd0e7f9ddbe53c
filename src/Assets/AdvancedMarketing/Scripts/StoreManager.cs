/*
 * Keeps one persistent store that turns the configured StoreItems into product requests for the
 * active platform, sends purchases either to the IAPManager or down a local path, and reports
 * results through its public events. Awake wires the IAPManager callbacks and loads the saved
 * purchase history. When OnReady fires, RequestIaps collects the ids for the current provider, and
 * GetIapsRoutine keeps asking until OnIapsLoaded fills inAppPurchases and links each product back
 * to its localId. Every purchase, whether from a provider or local, passes through OnPurchase,
 * which records it, saves history for provider matches, raises OnPurchaseCompleet and notifies
 * analytics.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StoreManager : MonoBehaviour
{
	[SerializeField]
	public List<StoreItem> StoreItems;
	public List<string> BoughtItems;
	public bool shopReady;
	
	private IAPManager iapManager;
	private List<IAPObject> inAppPurchases;
	
	public MultipleIapResponse OnIapsReceived;
	public PurchaseEvent OnPurchaseCompleet;
	public SellEvent OnSellCompleet;
	public SimpleResponse OnRestoreComplete;
	public FailedPurchasesEvent OnFailedPurchasesConsumed;

	private UserIapData LocalIapData;
	private System.Type[] IncludedTypes = new System.Type[] { typeof(UserIapData) };

	private void Awake()
	{
		// A second instance destroys its own GameObject and returns before any setup, so only the
		// first one persists across scene loads.
		if (FindObjectsOfType(GetType()).Length > 1)
		{
			Destroy(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);

		if (StoreItems == null)
		{
			StoreItems = new List<StoreItem>();
		}

		// Handlers are attached before Init is called, so events raised once Init starts reach
		// this component.
		iapManager = new IAPManager();
		iapManager.OnReady += OnReady;
		iapManager.OnIAPsLoaded += OnIapsLoaded;
		iapManager.OnPurchaseCompleet += OnPurchase;
		iapManager.OnError += onError;
		iapManager.OnRestoreCompleet += OnRestoreCompleet;
		iapManager.OnFailedPurchasesConsumed += HandleFailedPurchasesConsumed;
		iapManager.Init();

		// The StoreIds list of this loaded data is what GetIapHistory returns and what OnPurchase
		// appends to and saves.
		LocalIapData = IapLoaderHelper.LoadIapData(IncludedTypes);
	}
	
	private void OnDestroy()
	{
		iapManager.OnReady -= OnReady;
		iapManager.OnIAPsLoaded -= OnIapsLoaded;
		iapManager.OnPurchaseCompleet -= OnPurchase;
		iapManager.OnError -= onError;
		iapManager.OnRestoreCompleet -= OnRestoreCompleet;
		iapManager.Cleanup();
	}


	/// <summary>
	/// Only items with a usable id for the current provider are requested. For example, an item
	/// with only an appleId is left out when the provider is Google.
	/// </summary>
	private void RequestIaps()
	{
		List<string> iapIds = new List<string>();
		for (int i = 0; i < StoreItems.Count; i++)
		{
			StoreItem item = StoreItems[i];
			if (isIap(item))
			{
				string idForProvider = GetProvidersId(item);
				if (idForProvider != string.Empty)
				{
					iapIds.Add(idForProvider);
				}
			}
		}

		// Each call starts a new polling coroutine.
		StartCoroutine(GetIapsRoutine(iapIds.ToArray()));
	}

	public List<string> GetIapHistory()
	{
		return LocalIapData.StoreIds;
	}

	public void RestorePurchases()
	{
		iapManager.RestorePurchases();
	}

	public List<IAPObject> IAPitems
	{
		get
		{
			// Before products load this returns a fresh empty list rather than null, so adding to
			// it does not change the store.
			if (inAppPurchases != null)
			{
				return inAppPurchases; 
			}
			else
			{
				return new List<IAPObject>();
			}

		}
	}

	public List<StoreItem> LocalItems
	{
		get
		{
			List<StoreItem> localItems = StoreItems.FindAll(delegate (StoreItem item) 
			{
				// Local items are those with neither a usable appleId nor a usable googleId, as
				// judged by isIap.
				return !isIap(item);
			});
			if (localItems != null)
			{
				return localItems;
			}
			else
			{
				return new List<StoreItem>();
			}

		}
	}


	private void OnRestoreCompleet()
	{
		if (OnRestoreComplete != null)
		{
			OnRestoreComplete();
		}
	}

	private void HandleFailedPurchasesConsumed(string[] productIDs)
	{
		if (productIDs == null || productIDs.Length == 0)
		{
			return;
		}

		if (OnFailedPurchasesConsumed != null)
		{
			// Ids are translated through GetLocalIDByProductID, which matches only googleId.
			// Unmatched ids become null entries, and the order and length of the array are kept.
			string[] localIDs = new string[productIDs.Length];
			for (int i = 0; i < productIDs.Length; i++)
			{
				localIDs[i] = GetLocalIDByProductID(productIDs[i]);
			}
			
			OnFailedPurchasesConsumed(localIDs);
		}
	}

	void OnReady()
	{
		// The handler unsubscribes itself, so readiness triggers only one request.
		iapManager.OnReady -= OnReady;
		shopReady = true;
		RequestIaps();
	}



	/// <summary>
	/// For Apple and Google, productId is a provider id and is matched to a StoreItem. For Local,
	/// it is already a localId, so no item is found: purchasedIap stays null, history is not saved
	/// and analytics is skipped.
	/// </summary>
	void OnPurchase(string productId, StoreProvider provider)
	{
		StoreItem item = null;
		IAPObject purchasedIap = null;
		string localIapId = string.Empty;
		switch(provider){
		case StoreProvider.Apple:
			item = StoreItems.Find(delegate(StoreItem test) {return test.appleId == productId;});
			break;
		case StoreProvider.Google:
			item = StoreItems.Find(delegate(StoreItem test) {return test.googleId == productId;});
			break;
		case StoreProvider.Local:
			localIapId = productId;
			break;
		}

		if (item != null)
		{
			localIapId = item.localId;		
			purchasedIap = inAppPurchases.Find(delegate(IAPObject purchase) {return purchase.productId == productId;});
			// Only purchases matched to a configured item are appended to the persistent history
			// and saved.
			LocalIapData.StoreIds.Add(localIapId);
			IapLoaderHelper.SaveIapData(LocalIapData, IncludedTypes);
		}
		else
		{
			if (DebugMaster.LOGS_LEVEL >=2)
			{
				Debug.LogWarning("Store item is null, do not set localId / iapObj");
			}
		}

		// Repeat purchases add the id again. A provider id that matches no item adds an empty
		// string.
		BoughtItems.Add(localIapId);
		
		if (OnPurchaseCompleet != null)
		{	
			if (DebugMaster.LOGS_LEVEL >= 3)
			{
				Debug.Log("On purchase compleet");
			}
			OnPurchaseCompleet(localIapId, purchasedIap);
		}
		else
		{
			if (DebugMaster.LOGS_LEVEL >= 2)
			{
				Debug.LogWarning("No listerners to complete purchase");
			}
		}

		if (purchasedIap != null)
		{
			if (DebugMaster.LOGS_LEVEL >= 3)
			{
				Debug.Log("Notify analytics of IAP");
			}

			AnalyticsBinding.doIAPAnalytics(provider, purchasedIap);
		}
		else
		{
			if(DebugMaster.LOGS_LEVEL >= 2)
			{
				Debug.LogWarning("Do not notify analytics because iapObj == null");
			}
		}
	}

	private void OnSell(StoreItem storeItem, int amount)
	{
		if (OnSellCompleet != null)
		{
			OnSellCompleet(storeItem.localId, amount);
		}
	}
	
	void OnIapsLoaded(List<IAPObject> allItems)
	{
		string printString = string.Empty;
		inAppPurchases = allItems;
		for (int i = 0; i < inAppPurchases.Count; i++)
		{
			printString = printString + inAppPurchases[i].productId + "\n";


			for (int j = 0; j < StoreItems.Count; j++)
			{
				// Because && binds tighter than ||, this reads as (Apple and appleId matches) or
				// (Google and googleId matches). The break makes the first matching StoreItem win.
				if (iapManager.Provider == StoreProvider.Apple && inAppPurchases[i].productId == StoreItems[j].appleId || iapManager.Provider == StoreProvider.Google && inAppPurchases[i].productId == StoreItems[j].googleId)
				{
					inAppPurchases[i].localId = StoreItems[j].localId;
					break;
				}
			}
		}

		if (OnIapsReceived != null)
		{
			OnIapsReceived(inAppPurchases);
		}
	}

	void onError(ErrorReasons reason, string returnedData)
	{
		// Any error restarts the product request, and the new routine resets inAppPurchases to
		// null.
		RequestIaps();
	}

	public void Sell(int index, int amount)
	{
		// An out-of-range index logs a warning at log level 2 or higher and does nothing else.
		if (index >= StoreItems.Count || index < 0)
		{
			if (DebugMaster.LOGS_LEVEL >= 2)
			{
				Debug.LogWarning("Cannot sell item with index: " + index + ", index out of bounds");
			}
			return;
		}
		Sell(StoreItems[index], amount);
	}

	public void Sell(string storeId, int amount)
	{
		StoreItem item = StoreItems.Find(delegate(StoreItem test) {return test.localId == storeId;});
		if (item == null)
		{
			// An unknown storeId gets a temporary StoreItem with only localId set, so the sell
			// event still reports that id.
			item = new StoreItem();
			item.localId = storeId;
		}
		Sell(item, amount);
	}
	
	public void Sell(StoreItem item, int amount)
	{
		OnSell(item, amount);
	}

	public void Buy(int index, bool buyAsIap = false)
	{
		if (index >= StoreItems.Count || index < 0)
		{
			if (DebugMaster.LOGS_LEVEL >= 2)
			{
				Debug.LogWarning("Cannot buy item with index: " + index + ", index out of bounds");
			}
			return;
		}
		Buy(StoreItems[index], buyAsIap);
	}

	public void Buy(string storeId, bool buyAsIap = false)
	{
		StoreItem item = StoreItems.Find(delegate(StoreItem test) {return test.localId == storeId;});
		if (item == null)
		{
			item = new StoreItem();
			item.localId = storeId;
		}
		Buy(item, buyAsIap);
	}
	private void Buy(StoreItem item, bool buyAsIap = false)
	{
		// The IAPManager is used only when the item has an Apple or Google id and the caller
		// passes buyAsIap. Otherwise the item is completed at once as a Local purchase.
		if (isIap(item) && buyAsIap)
		{
			if (DebugMaster.LOGS_LEVEL >= 3)
			{
				Debug.Log("Buy item through IAPmanager");
			}
			iapManager.BuyItem(item);
		}
		else
		{
			if (DebugMaster.LOGS_LEVEL >= 3)
			{
				Debug.Log("Buy item for in-game currentcy");
			}
			OnPurchase(item.localId, StoreProvider.Local);
		}
	}

	public string GetLocalIDByProductID(string productID)
	{
		if(string.IsNullOrEmpty(productID))
		{
			return null;
		}
		if (StoreItems == null || StoreItems.Count == 0)
		{
			return null;
		}
		// Only googleId is compared, so an Apple product id returns null.
		StoreItem item = StoreItems.Find(delegate(StoreItem test) {return test.googleId == productID;});
		return item != null ? item.localId : null;
	}

	public bool isIap(StoreItem item)
	{
		// An id counts when it is not null, not empty and not a single space. For example, appleId
		// " " with googleId "" gives false.
		return (!string.IsNullOrEmpty(item.appleId) && item.appleId != " ") || (!string.IsNullOrEmpty(item.googleId) && item.googleId != " ");
	}

	private string GetProvidersId(StoreItem currentItem)
	{
		// Any provider other than Apple or Google returns an empty string, which RequestIaps
		// skips.
		if (iapManager.Provider == StoreProvider.Apple 
		    && (!string.IsNullOrEmpty(currentItem.appleId) && currentItem.appleId != " "))
		{
			return currentItem.appleId;
		}
		else if (iapManager.Provider == StoreProvider.Google 
		         && (!string.IsNullOrEmpty(currentItem.googleId) && currentItem.googleId != " "))
		{
			return currentItem.googleId;
		}
		return string.Empty;
	}

	private IEnumerator GetIapsRoutine(string[] iapNames)
	{
		int waitToTryAgain = 30;
		int count = 0;
		// Clearing inAppPurchases keeps the loop running until OnIapsLoaded assigns it. The
		// condition is checked only after each 30-second wait.
		inAppPurchases = null;
		while (inAppPurchases == null)
		{
			if (DebugMaster.LOGS_LEVEL >= 3)
			{
				Debug.Log("No IAPs yet. Count is " + count);
			}
			count++;
			// With no network the request is skipped, but the count still increases and the wait
			// repeats.
			if (Application.internetReachability != NetworkReachability.NotReachable)
			{
				if (DebugMaster.LOGS_LEVEL >= 3)
				{
					Debug.Log("Request IAPs");
				}
				iapManager.GetIaps(iapNames);
			}
			else
			{
				if (DebugMaster.LOGS_LEVEL >= 2)
				{
					Debug.LogWarning("No internet connection. Try again in " + waitToTryAgain + " seconds");
				}
			}
			yield return new WaitForSeconds(waitToTryAgain);
		}
	}
		


	[ContextMenu("Remove items without appleID or googleID")]
	private void RemoveNonAppleGoogleIDs()
	{
		AMCore.SetDirty();
		int index = StoreItems.Count;
		// Walking backwards keeps RemoveAt from shifting items that have not been visited yet.
		// Unlike isIap, an id of " " counts as present here.
		while (--index > -1)
		{
			if (string.IsNullOrEmpty(StoreItems[index].appleId) && string.IsNullOrEmpty(StoreItems[index].googleId))
			{
				StoreItems.RemoveAt(index);
			}
		}
	}
}
