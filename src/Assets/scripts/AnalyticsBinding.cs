/// <summary>
/// Forwards game analytics (page visits, events, social actions, timings and purchases) to native
/// calls on AndroidBinding. Each call is wrapped in a try/catch, so a failure in the native layer
/// is logged when DebugMaster.LOGS_LEVEL is at least 1 instead of reaching the game. Verbose
/// tracing of every call is printed only at LOGS_LEVEL 3 or higher. For in-app purchases,
/// doIAPAnalytics finds the store item and its price tier, turns the tier into a euro price and
/// proceeds with the two static tables, posts a numeric purchase id to the backend through
/// PostBackendAnalytics, and passes the result to doPurchaseEvent, which also reports the price to
/// a FacebookCommunicator found in the scene.
/// </summary>
public class AnalyticsBinding
{
	/// <summary>
	/// Indexed by a store item's priceTier in doIAPAnalytics: tier 0 gives 0.99 and tier 2 gives
	/// 2.99. Both tables hold 11 entries, so valid tiers run from 0 to 10, and the two tables must
	/// keep the same length and order.
	/// </summary>
	public static float[] AnalyticsPricingInEuros = new[] { 0.99f, 1.99f, 2.99f, 3.99f, 4.99f, 5.99f, 6.99f, 7.99f, 8.99f, 9.99f, 10.99f };

	/// <summary>
	/// Read with the same tier index as the price table and sent as the revenue argument; tier 2
	/// gives 1.73 against a price of 2.99.
	/// </summary>
	public static float[] AnalyticsProceedsInEuros = new[] { 0.57f, 1.15f, 1.73f, 2.31f, 2.89f, 3.47f, 4.04f, 4.62f, 5.20f, 5.78f, 6.36f };

    /// <summary>
    /// Filled on the first purchase event through FindObjectOfType. While no such object exists in
    /// the scene it stays null, and the next purchase event searches again.
    /// </summary>
    private static FacebookCommunicator fbEvents;

	/// <summary>
	/// Initializes the analytics wrapper.
	/// Call once at start of program.
	/// </summary>
	public static void init()
	{
        try{
            // Any exception from the native init is logged at level 1 or higher and swallowed, so
            // init returns normally either way.
            AndroidBinding._doAnalyticsInit();
        } catch (System.Exception ex) {
            if (DebugMaster.LOGS_LEVEL >= 1)
            {
                UnityEngine.Debug.LogError(ex.Message + ex.StackTrace);
            }
        }
	}


	/// <summary>
	/// Sends a page visit.
	/// </summary>
	/// <param name="page">String representation of the page visited; in the format  "/appname/screenname" e.g. "/game/init", "/game/final", "/game/coin-card", "/game/premium-card"etc.</param>

	public static void doPageVisit(string page)
	{
        if (DebugMaster.LOGS_LEVEL >= 3)
        {
            UnityEngine.Debug.Log("doPageVisit: " + page);
        }
        try
        {
            AndroidBinding._doAnalyticsPageVisit(page);
        }
        catch (System.Exception ex)
        {
            if (DebugMaster.LOGS_LEVEL >= 1)
            {
                UnityEngine.Debug.LogError(ex.Message + ex.StackTrace);
            }
        }
	}

	/// <summary>
	/// Sends an event.
	/// </summary>
	/// <param name="category">Category stringified</param>
	/// <param name="action">Clarify based on Category</param>
	/// <param name="label">Clarify based on Action</param>
	/// <param name="optional_value">Optional value</param>

	public static void doEvent(AnalyticsEventTypes category, string action, string label = null, long optional_value = 0)
	{
        if (DebugMaster.LOGS_LEVEL >= 3)
        {
            UnityEngine.Debug.Log("doEvent: " + category.ToString() + ", " + action + ", " + label + ", " + optional_value);
        }
        try
        {
            // The category is sent by its enum name through ToString, so renaming an
            // AnalyticsEventTypes member changes the reported category string.
            AndroidBinding._doAnalyticsEvent(category.ToString(), action, label, optional_value);
        }
        catch (System.Exception ex)
        {
            if (DebugMaster.LOGS_LEVEL >= 1)
            {
                UnityEngine.Debug.LogError(ex.Message + ex.StackTrace);
            }
        }
	}

	/// <summary>
	/// Sends a social interaction.
	/// </summary>
	/// <param name="network">e.g. "facebook".</param>
	/// <param name="socialAction">e.g. "like".</param>
	/// <param name="opt_target">Optional opt_target.</param>
	/// <param name="opt_from">Optional opt_from.</param>

	public static void doSocial(string network, string socialAction, string opt_target = null, string opt_from = null)
	{
        if (DebugMaster.LOGS_LEVEL >= 3)
        {
            UnityEngine.Debug.Log("doSocial: " + network + ", " + socialAction + ", " + opt_target + ", " + opt_from);
        }
        try
        {
            AndroidBinding._doAnalyticsSocial(network, socialAction, opt_target, opt_from);
        }
        catch (System.Exception ex)
        {
            if (DebugMaster.LOGS_LEVEL >= 1)
            {
                UnityEngine.Debug.LogError(ex.Message + ex.StackTrace);
            }
        }
	}


	/// <summary>
	/// Sends recorded time. Typical use case is to record loading time of resources and other things.
	/// </summary>
	/// <param name="category">Timing category stringified.</param>
	/// <param name="timeinterval">i.e. The difference between throw and catch times in seconds.</param>
	/// <param name="name">Typically the resource name.</param>
	/// <param name="label">Optional label.</param>

	public static void doTimingEvent(AnalyticsEventTypes category, float timeinterval, string name = null, string label = null)
	{
		// Converts seconds to whole milliseconds. Convert.ToInt64 rounds to the nearest value
		// instead of truncating, so 1.25 s becomes 1250 and 0.0004 s becomes 0. This line is
		// outside the try block, so a value too large for a long throws OverflowException to the
		// caller.
		long timeMillis = System.Convert.ToInt64( timeinterval * 1000 );

        if (DebugMaster.LOGS_LEVEL >= 3)
        {
            UnityEngine.Debug.Log("doTimingEvent: " + category.ToString() + ", " + timeMillis + ", " + name + ", " + label);
        }
        try
        {
            AndroidBinding._doAnalyticsTiming(category.ToString(), timeMillis, name, label);
        }
        catch (System.Exception ex)
        {
            if (DebugMaster.LOGS_LEVEL >= 1)
            {
                UnityEngine.Debug.LogError(ex.Message + ex.StackTrace);
            }
        }
	}

	/// <summary>
	/// Sends a purchase event.
	/// </summary>
	/// <param name="transactionID">Required unique transaction ID.</param>
	/// <param name="affiliation">Optional affiliation name.</param>
	/// <param name="category">Optional category</param>
	/// <param name="name">Optional item name.</param>
	/// <param name="SKU">MANDATORY, code for transaction item.</param>
	/// <param name="quantity">Optional purchase quantity.</param>
	/// <param name="price">Optional price</param>
	/// <param name="tax">Optional tax</param>
	/// <param name="shipping">Optional shipping</param>
	/// <param name="revenue">Optional revenue</param>

	public static void doPurchaseEvent(string transactionID, string affiliation, string category, string name, string SKU, long quantity, float price, float tax, float shipping, float revenue)
	{
		if( DebugMaster.LOGS_LEVEL >= 3 )
		{
			UnityEngine.Debug.Log ("doPurchaseEvent: " + transactionID +  ", affiliation" + affiliation +  ", category" + category +  ", name" + name  +  ", SKU" + SKU  +  ", quantity" + quantity  + ", price" + price +  ", tax" + tax  +  ", shipping" + shipping + ", revenue" + revenue);
		}

        // FindObjectOfType scans the scene, so the reference is looked up once and reused after it
        // is found.
        if(fbEvents == null)
        {
            fbEvents = UnityEngine.Object.FindObjectOfType<FacebookCommunicator>();
        }
        if (fbEvents != null)
        {
            // Reports the euro price with the SKU as the item id. This runs outside the try block,
            // so an exception here skips the native purchase call and propagates to the caller;
            // doIAPAnalytics catches and logs it.
            fbEvents.HandlePurchaseEvent(price, "EUR", new[] { "item id", SKU });
        }

        try
        {
            if (DebugMaster.LOGS_LEVEL >= 3)
            {
                UnityEngine.Debug.Log("Call android do analytics purchase");
            }
            // Only this native call is guarded; its failure is logged and does not undo the
            // Facebook report already sent above.
            AndroidBinding._doAnalyticsPurchase(transactionID, affiliation, category, name, SKU, quantity, price, tax, shipping, revenue);
        }
        catch (System.Exception ex)
        {
            if (DebugMaster.LOGS_LEVEL >= 1)
            {
                UnityEngine.Debug.LogError(ex.Message + ex.StackTrace);
            }
        }
    }

	/// <summary>
	/// Builds a purchase report from a completed IAP. It needs a non-null IAPObject, a store
	/// library item for its localId, and a StoreItemAnalyticsPricing entry with the same localId;
	/// each missing piece logs an error and nothing is sent. Every exception in the body is caught
	/// and logged at level 1 or higher.
	/// </summary>
	internal static void doIAPAnalytics(StoreProvider provider, IAPObject iapObj)
	{
		if(DebugMaster.LOGS_LEVEL >= 3)
		{
			UnityEngine.Debug.Log("Do IAP analytics. Provider: " + provider + ", iap object: " +iapObj);
		}

		try
		{
			if(iapObj != null)
			{
				if(DebugMaster.LOGS_LEVEL >= 3)
				{
					UnityEngine.Debug.Log("IAP obj is not null. LocalID: " + iapObj.localId);
				}
				
				AEStoreItem item = AMCore.Instance.store.library[iapObj.localId];
				if(item != null)
				{
					if(DebugMaster.LOGS_LEVEL >= 3)
					{
						UnityEngine.Debug.Log("store item is not null: " + item.Storeid);
					}
					
					AEStoreLibrary storeLibrary = (AEStoreLibrary) UnityEngine.Object.FindObjectOfType(typeof(AEStoreLibrary));
					// The first pricing entry with a matching localId is used and any later
					// duplicates are ignored. With no AEStoreLibrary in the scene, storeLibrary is
					// null and the resulting exception goes to the outer catch.
					StoreItemAnalyticsPricing pricingObject = storeLibrary.StoreItemsAnalyticsPricing.Find(delegate(StoreItemAnalyticsPricing pricing){
						return pricing.localId == iapObj.localId;
					});
					
					if(pricingObject != null)
					{
						if(DebugMaster.LOGS_LEVEL >= 3)
						{
							UnityEngine.Debug.Log("store library has an item with the same local id: " + pricingObject.localId);
						}
						
						// A priceTier outside 0 to 10 throws IndexOutOfRangeException here, which
						// the outer catch logs, so neither the backend post nor the purchase event
						// is sent.
						float pricingInEuros = AnalyticsPricingInEuros[pricingObject.priceTier];
						
						float revenueInEuros = AnalyticsProceedsInEuros[pricingObject.priceTier];
						
						string itemType = item.Itemtype.ToString();
						
						string affiliation = "Unknown";
						
						// The localId gets a random 20-character suffix, as in "B777_" followed by
						// the suffix, so repeated purchases of the same item are unlikely to share
						// a transaction ID.
						string transactionID = iapObj.localId + "_" + StringHelper.randomString(20);
						
						string name = iapObj.title;
						
						string localId = iapObj.localId;
						
						long amount = item.Amount;
						
						string price = iapObj.price;
						
						// The backend post runs before the affiliation is chosen and before
						// doPurchaseEvent. If it throws, the outer catch skips the purchase event
						// as well.
						PostBackendAnalytics(iapObj.localId);
						
						// Any provider other than Apple or Google keeps the "Unknown" affiliation.
						switch(provider)
						{
							case StoreProvider.Apple:
								affiliation = "Apple App Store";
								break;
							case StoreProvider.Google:
								affiliation = "Google Play Store";
								break;
						}
						
						// Tax and shipping are always zero. Price is the tier price in euros and
						// revenue is the tier proceeds, not the store's localized price string
						// held in iapObj.price.
						doPurchaseEvent(transactionID, affiliation, itemType, name, localId, amount, pricingInEuros, 0, 0, revenueInEuros);
						
						if(DebugMaster.LOGS_LEVEL >= 3)
						{
							UnityEngine.Debug.Log("AnalyticsBinding.doPurchaseEvent(" + transactionID + ", " + affiliation + ", " + itemType + ", " + name + ", " + localId + ", " + amount + ", " + pricingInEuros + ", 0, 0, " + revenueInEuros + ";");
						}
					}
					else
					{
						if(DebugMaster.LOGS_LEVEL >= 1)
						{
							UnityEngine.Debug.LogError("Can't do analytics. PricingObject == NULL.");
						}
					}
				}
				else
				{
					if(DebugMaster.LOGS_LEVEL >= 1)
					{
						UnityEngine.Debug.LogError("Can't do analytics. StoreItem == NULL.");
					}
				}
				
			}
			else
			{
				if(DebugMaster.LOGS_LEVEL >= 1)
				{
					UnityEngine.Debug.LogError("Can't do analytics. IAPObject == NULL.");
				}
			}
		}
		catch(System.Exception e)
		{
			if(DebugMaster.LOGS_LEVEL >= 1)
			{
				UnityEngine.Debug.LogError("Error doing Purchase Analytics:\n - Message: " + e.Message + "\n - Stack: " + e.StackTrace);
			}
		}
	}
	
	/// <summary>
	/// Maps a purchase localId to the numeric id the social trading manager expects, using exact,
	/// case-sensitive string comparisons where the first matching branch sets the id. An unmatched
	/// localId is logged as an error whatever the LOGS_LEVEL, and nothing is posted. A store item
	/// added without a branch here is never posted to the backend.
	/// </summary>
	private static void PostBackendAnalytics(string purchaseID)
	{
		int id = -1;

		//Vehicles
		if(purchaseID == "B777")
		{
			id = 124;
		}
		else if(purchaseID == "B737")
		{
			id = 117;
		}
		else if(purchaseID == "L1049")
		{
			id = 112;
		}
		else if(purchaseID == "DC2")
		{
			id = 106;
		}
		else if(purchaseID == "FVIII")
		{
			id = 103;
		}
		else if(purchaseID == "DC3")
		{
			id = 117;
		}
		else if(purchaseID == "DH9B")
		{
			id = 101;
		}
		else if(purchaseID == "FVII")
		{
			id = 102;
		}
		else if(purchaseID == "CV240")
		{
			id = 111;
		}
		else if(purchaseID == "DC8")
		{
			id = 113;
		}
		else if(purchaseID == "DC10")
		{
			id = 114;
		}
		else if(purchaseID == "A330")
		{
			id = 130;
		}
		else if(purchaseID == "XCOR")
		{
			id = 131;
		}
		else if(purchaseID == "DC6")
		{
			id = 108;
		}
		else if(purchaseID == "B747")
		{
			id = 115;
		}
		else if(purchaseID == "B787")
		{
			id = 129;
		}
		else if(purchaseID == "B767")
		{
			id = 123;
		}
		else if(purchaseID == "A310")
		{
			id = 116;
		}
		else if(purchaseID == "E190")
		{
			id = 128;
		}
		else if(purchaseID == "FF18")
		{
			id = 105;
		}
		else if(purchaseID == "B777_Pink")
		{
			id = 125;
		}
		else if(purchaseID == "B777_Blue")
		{
			id = 126;
		}
		else if(purchaseID == "B777_Flames")
		{
			id = 127;
		}
		else if(purchaseID == "L1049_Polka")
		{
			id = 110;
		}
		else if(purchaseID == "L1049_Eagle")
		{
			id = 109;
		}
		else if(purchaseID == "B747-406")
		{
			id = 118;
		}
		else if(purchaseID == "B777_BIO")
		{
			id = 132;
		}
		else if(purchaseID == "A330-200")
		{
			id = 120;
		}
		else if(purchaseID == "build_pack_pioneer")
		{
			id = 1;
		}
		else if(purchaseID == "build_pack_global")
		{
			id = 2;
		}
		else if(purchaseID == "build_pack_jet")
		{
			id = 3;
		}
		else if(purchaseID == "build_pack_modern")
		{
			id = 4;
		}
		else if(purchaseID == "template_starter_with")
		{
			id = 201;
		}
		else if(purchaseID == "template_starter_without")
		{
			id = 204;
		}
		else if(purchaseID == "template_premium_with")
		{
			id = 202;
		}
		else if(purchaseID == "template_premium_without")
		{
			id = 205;
		}
		else if(purchaseID == "template_elite_with")
		{
			id = 203;
		}
		else if(purchaseID == "template_elite_without")
		{
			id = 206;
		}
		else if(purchaseID == "B737-800")
		{
			id = 121;
		}
		else if(purchaseID == "MD11")
		{
			id = 122;
		}
		else if(purchaseID == "F70")
		{
			id = 119;
		}
		
		if(id == -1)
		{
			UnityEngine.Debug.LogError("Could not find ID according to purchaseID");
		}
		else
		{
			// Reached only with a matched id; for example "B777" posts 124 and
			// "build_pack_pioneer" posts 1.
			GRPCore.Instance.socialNetworkingManager.socialTradingManager.PostUserPurchase(id);

		}
	}
	
}
