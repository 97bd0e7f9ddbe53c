/*
 * Wraps the Google Play billing plugin behind one facade for the rest of the game. IAPManager.Init
 * creates a PlayStoreIAPManager, which subscribes to the plugin's static events and forwards their
 * results back through ShopReady, ReceivedIaps, BoughtIap, EventFailed and ConsumeFailedPurchases.
 * Those methods raise IAPManager's public callbacks. Product loads and purchases are ignored until
 * the plugin reports that billing is supported. IAPObject gives a read-only view of a loaded
 * product. IapLoaderHelper loads and saves a per-device purchase record as XML.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Security.Cryptography;

public class IAPManager
{

    public MultipleIapResponse OnIAPsLoaded;
    public IapBoughtResponse OnPurchaseCompleet;
    public SimpleResponse OnReady;
    public SimpleResponse OnRestoreCompleet;
    public ErrorReceivedResponse OnError;
    public FailedPurchasesEvent OnFailedPurchasesConsumed;

    /// <summary>
    /// Set only by ShopReady. Until then GetIaps and BuyItem silently do nothing.
    /// </summary>
    private bool shopAvailible = false;
    public StoreProvider Provider;
    /// <summary>
    /// Holds product IDs only while ConsumeFailedPurchases runs; that method clears it on exit.
    /// </summary>
    private string[] unconsumedProductIDS;
    
    PlayStoreIAPManager playStoreManager;
    
    public IAPManager()
    {

    }

    /// <summary>
    /// Must run before any other call. The Play Store manager subscribes to plugin events in its
    /// constructor, and only after that is the plugin initialised with the active store key.
    /// </summary>
    public void Init()
    {
        Provider = StoreProvider.Google;
        playStoreManager = new PlayStoreIAPManager(this);
        playStoreManager.Init(GRPCore.Instance.debugMaster.GetActiveStoreKey());
    }

    /// <summary>
    /// Results arrive later through OnIAPsLoaded, not as a return value.
    /// </summary>
    public void GetIaps(string[] iapNames)
    {
        if(shopAvailible)
        {
            playStoreManager.GetIaps(iapNames);
        }
    }

    public void BuyItem(StoreItem storeItem)
    {
        BuyItem(storeItem.googleId);
    }

    public void BuyItem(string productId)
    {
        if(shopAvailible)
        {
            playStoreManager.MakePurchase(productId);
        }
    }

    /// <summary>
    /// Relies on Init having created playStoreManager. Afterwards, plugin events no longer reach
    /// this manager.
    /// </summary>
    public void Cleanup()
    {
        playStoreManager.Cleanup();
    }

    public void ShopReady()
    {
        shopAvailible = true;

        if(OnReady != null)
        {
            OnReady();
        }
    }

    /// <summary>
    /// Product IDs of owned purchases found by the most recent load. The list is empty before any
    /// load.
    /// </summary>
    public List<string> GetHistory()
    {
        return playStoreManager.PurchaseHistory;            
    }

    /// <summary>
    /// Wraps each SKU in an IAPObject, keeping the plugin's order, and hands the whole list to
    /// OnIAPsLoaded in a single call.
    /// </summary>
    public void ReceivedIaps(List<GoogleSkuInfo> SKUList)
    {
        List<IAPObject> holder = new List<IAPObject>();

        for(int i = 0; i < SKUList.Count; i++)
        {
            holder.Add(new IAPObject(SKUList[i]));            
        }

        if(OnIAPsLoaded != null)
        {
            OnIAPsLoaded(holder);
        }
    }

    /// <summary>
    /// Listeners receive only the product ID and the provider, not the rest of the purchase.
    /// </summary>
    public void BoughtIap(GooglePurchase purchase)
    {
        if(DebugMaster.LOGS_LEVEL >= 3) 
            Debug.Log("Bought IAP");

        if(OnPurchaseCompleet != null)
        {
            OnPurchaseCompleet(purchase.productId, StoreProvider.Google);
        }
    }

    /// <summary>
    /// Every plugin failure is routed here with a reason. The raw plugin text is logged at log
    /// level 2 and above and passed on unchanged.
    /// </summary>
    public void EventFailed(ErrorReasons reason, string obj)
    {
        if(DebugMaster.LOGS_LEVEL >= 2) 
            Debug.LogWarning("IAPManager failed event, returned data:\n" + obj);

        if (OnError != null)
        {
            OnError(reason, obj);
        }
    }

    public void RestorePurchases()
    {
    }

    public void restoreCompleet()
    {
        if(OnRestoreCompleet != null)
        {
            OnRestoreCompleet();
        }
    }

    /// <summary>
    /// Called after a load finds owned purchases. It consumes them all in one plugin call, then
    /// hands listeners the same array. Listeners are notified even when the array is null or empty.
    /// </summary>
    public void ConsumeFailedPurchases(string[] list)
    {
        unconsumedProductIDS = list;
        
        if(DebugMaster.LOGS_LEVEL >= 2) 
            Debug.LogWarning("ConsumeFailedPurchases: " + (unconsumedProductIDS != null ? unconsumedProductIDS.Length.ToString() : "NULL!") );
        
        if ( unconsumedProductIDS != null && unconsumedProductIDS.Length > 0 )
        {
            GoogleIAB.consumeProducts( unconsumedProductIDS );
        }
        
        if ( null != OnFailedPurchasesConsumed )
        {
            OnFailedPurchasesConsumed.Invoke(unconsumedProductIDS);
        }
        
        unconsumedProductIDS = null;
    }

}

/// <summary>
/// Read-only view of a plugin SKU, plus a localisation ID that can be assigned once.
/// </summary>
public class IAPObject
{
    private GoogleSkuInfo sourceObject;
    private string localizeId = string.Empty;

    // GoogleSkuInfo constructor
    public IAPObject(GoogleSkuInfo source)
    {
        this.sourceObject = source;
    }

    public string productId
    {
        get { return sourceObject.productId; }
    }

    public string price
    {
        get { return sourceObject.price; }
    }

    public string title
    {
        get { return sourceObject.title; }
    }

    public string description
    {
        get { return sourceObject.description; }
    }

    public string localId
    {
        get { return localizeId; }
        // Only the first non-empty assignment sticks and later ones are ignored. Assigning an
        // empty string leaves the ID open for a later value.
        set { if (this.localizeId == string.Empty) localizeId = value; }
    }
}

/// <summary> The Google Play Store IAP manager class. Handles opening the checkout pages and retrieving IAPs. 
/// </summary>
/// <seealso cref="IAPManager"/>
public class PlayStoreIAPManager
{
    /// <summary>
    /// Cleared by Cleanup. Every handler checks it, so events that arrive after cleanup are
    /// dropped.
    /// </summary>
    IAPManager parentManager;
    /// <summary>
    /// Purchases gathered across all batches of one load, unique by product ID. GetIaps resets it;
    /// the list is kept after the load for PurchaseHistory.
    /// </summary>
    List<GooglePurchase> PurchaseList;
    List<GoogleSkuInfo> Skus;
    /// <summary>
    /// IDs still waiting to be queried. It shrinks by up to five per batch and is nulled when the
    /// load finishes.
    /// </summary>
    List<string> requestedItems;

    /// <summary>
    /// Gets a value indicating whether this instance is loading IAPS.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is loading IAPS; otherwise, <c>false</c>.
    /// </value>
    public bool isLoadingIAPS
    {
        get;
        private set;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="PlayStoreIAPManager"/> class.
    /// </summary>
    /// <param name="iapManager">The iap manager.</param>
    public PlayStoreIAPManager(IAPManager iapManager)
    {
        parentManager = iapManager;

        // subscribe to events
        GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
        GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
        
        GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
        GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
        
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= purchaseCompleteAwaitingVerificationEvent;
        GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
        GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
        
        GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
        GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
        
        
    }

    /// <summary>
    /// Cleans up the event subscriptions.
    /// </summary>
    public void Cleanup()
    {
        parentManager = null;

        // unsubscribe from events
        GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
        GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
        
        GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
        GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
        
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= purchaseCompleteAwaitingVerificationEvent;
        GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
        GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;

        GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
        GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
    }

    /// <summary>
    /// Initializes the specified key.
    /// </summary>
    /// <param name="key">The key.</param>
    public void Init(string key)
    {
        GoogleIAB.init(key);
        GoogleIAB.enableLogging(false);         
    }

    /// <summary>
    /// Gets the iaps.
    /// </summary>
    /// <param name="IapIds">The iap ids.</param>
    public void GetIaps(string[] IapIds)
    {
        // A request made while a load is running is dropped, not queued. The state below is reset
        // for each new load.
        if (isLoadingIAPS) return;

        requestedItems = new List<string>(IapIds);
        Skus = new List<GoogleSkuInfo>();
        PurchaseList = new List<GooglePurchase>();
        isLoadingIAPS = true;

        GetIapBatch();
    }

    /// <summary>
    /// Sends at most five IDs per query and removes them from the queue. The success handler calls
    /// this again until the queue is empty. For example, 12 IDs go out as 5, 5 and 2, and the load
    /// finishes on the third success.
    /// </summary>
    private void GetIapBatch()
    {
        int length = Mathf.Min(5, requestedItems.Count);
        List<string> tmp = requestedItems.GetRange(0, length);

        GoogleIAB.queryInventory(tmp.ToArray());

        requestedItems.RemoveRange(0, length);
    }

    /// <summary>
    /// Makes the purchase.
    /// </summary>
    /// <param name="productId">The product identifier.</param>
    public void MakePurchase(string productId)
    {
        GoogleIAB.purchaseProduct(productId);
    }

    /// <summary>
    /// Gets the purchase history.
    /// </summary>
    /// <value>
    /// The purchase history.
    /// </value>
    public List<string> PurchaseHistory
    {
        get
        {
            List<string> result = new List<string>();

            if (PurchaseList != null)
            {
                for (int i = 0; i < PurchaseList.Count; i++)
                {
                    result.Add(PurchaseList[i].productId);
                }
            }

            return result;
        }

    }

    #region Billing Events.
    private void billingNotSupportedEvent(string obj)
    {
        if (parentManager != null)
        {
            parentManager.EventFailed(ErrorReasons.StoreNotSupported, obj);
        }
    }
    private void billingSupportedEvent()
    {
        if (parentManager != null)
        {
            parentManager.ShopReady();
        }
    }

    #endregion

    #region QUERY EVENTS

    private void queryInventoryFailedEvent(string obj)
    {
        if (parentManager != null)
        {
            parentManager.EventFailed(ErrorReasons.UnableToConnectToStore, obj);
        }
    }

    /// <summary>
    /// Merges each batch into running totals: purchases are added only if their product ID is new,
    /// and SKUs are appended. When the queue is empty, it reports all SKUs, asks the parent to
    /// consume any owned purchases, then clears the load state. Otherwise it requests the next
    /// batch.
    /// </summary>
    private void queryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> SKUList)
    {
        if (purchases != null)
        {
            foreach (GooglePurchase pur in purchases)
            {
                if (PurchaseList.FindIndex(item => item.productId == pur.productId) == -1)
                {
                    PurchaseList.Add(pur);
                }
            }
        }

        // Skus is nulled at the end of each load, so a result that arrives without a list starts a
        // new one.
        if (Skus == null)
        {
            if(DebugMaster.LOGS_LEVEL >= 2) 
                Debug.LogWarning("[ERROR] SKUs are NULL.");

            Skus = new List<GoogleSkuInfo>();
        }

        Skus.AddRange(SKUList);

        if (requestedItems != null && requestedItems.Count == 0)
        {
            isLoadingIAPS = false;

            if (parentManager != null)
            {
                parentManager.ReceivedIaps(Skus);
                
                if( PurchaseList != null && PurchaseList.Count > 0 )
                {
                    parentManager.ConsumeFailedPurchases( GetProductIDSFomrGP(PurchaseList) );
                }
            }
            Skus = null;
            requestedItems = null;
        }
        else
        {
            GetIapBatch();
        }
    }

    private String[] GetProductIDSFomrGP(List<GooglePurchase> list)
    {
        if ( null == list )
        {
            return null;
        }
        
        String[] _ret = new String[list.Count];
        
        for ( int i = 0 ; i < list.Count ; i++ )
        {
            _ret[i] = list[i].productId;
        }
        
        return _ret;
    }

    #endregion

    #region Purchase Events

    void purchaseCompleteAwaitingVerificationEvent(string arg1, string arg2)
    {
        if (parentManager != null)
        {
            parentManager.EventFailed(ErrorReasons.Unknown, arg1);
        }
    }
    /// <summary>
    /// Every purchase failure is reported as a user cancellation; the numeric code is dropped.
    /// </summary>
    private void purchaseFailedEvent(string obj, int code)
    {
        if (parentManager != null)
        {
            parentManager.EventFailed(ErrorReasons.UserCanceled, obj);

        }
    }
    /// <summary>
    /// Consumes the product straight after purchase so that the same product can be bought again,
    /// then informs the parent.
    /// </summary>
    private void purchaseSucceededEvent(GooglePurchase purchase)
    {
        GoogleIAB.consumeProduct(purchase.productId);

        if (parentManager != null)
        {
            parentManager.BoughtIap(purchase);
        }
    }

    #endregion

    #region Consume Events.
    private void consumePurchaseFailedEvent(string obj)
    {
        if (parentManager != null)
        {
            parentManager.EventFailed(ErrorReasons.Unknown, obj);
        }
    }
    private void consumePurchaseSucceededEvent(GooglePurchase obj)
    {
    }

    #endregion
}

public static class IapLoaderHelper
{
    const string IapFileName = "lipdta";
    const int SaveSystemVersion = 1;
    /// <summary>
    /// Always returns data. A load that throws or yields null, or data saved with a different
    /// device ID, is replaced by a fresh empty record for this device.
    /// </summary>
    public static UserIapData LoadIapData(Type[] includedTypes)
    {
        UserIapData data;

        try
        {
            data = SerializeAndEncryptHelper.LoadAndDeserializeXML<UserIapData>(IapFileName, includedTypes, true);
        }
        catch (Exception)
        {
            data = CreateNewData();

        }

        if(data != null)
        {
            if(data.DeviceId != SystemInfo.deviceUniqueIdentifier)
            {
                data = CreateNewData();
            }
        }

        if(data == null)
        {
            data = CreateNewData();
        }

        return data;
    }

    /// <summary>
    /// Stamps the current engine version and the save format number before writing. Write failures
    /// are swallowed and only logged at level 2 and above.
    /// </summary>
    public static void SaveIapData(UserIapData data, Type[] includedTypes)
    {
        data.UnityVersionCode = Application.unityVersion;      
        data.SaveSystemVersion = SaveSystemVersion;

        try
        {
            SerializeAndEncryptHelper.SerializeAndSaveXML<UserIapData>(data, IapFileName, includedTypes, true);
        }
        catch(Exception)
        {
            if(DebugMaster.LOGS_LEVEL >= 2) 
                Debug.LogWarning("Unable to save lipdta");
        }
    }

    static UserIapData CreateNewData()
    {
        return new UserIapData()
        {
            UnityVersionCode = Application.unityVersion,
            DeviceId = SystemInfo.deviceUniqueIdentifier,
            SaveSystemVersion = SaveSystemVersion,
            StoreIds = new List<string>()          
        };
    }
}
