/*
 * Holds the player's credits and owned store items, and reacts to store and scene events to grant,
 * sell or restore them. Airplanes, buildings and miscellaneous items are kept as lists of store
 * ids, where a repeated id is another copy. Airports are owned through the Owned flag on the
 * world's airport objects. Start subscribes to the store manager and scene transition events. A
 * real-money purchase goes through GrandIAPItems and ends in an autosave, while a currency
 * purchase adds the item and charges its price. Sells remove copies and refund a share of the
 * price. Every credit change passes through changeCredits, which records income and expense in the
 * two FieldHistory fields and notifies listeners.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using JalteVex.Garvavik; // For [Savable]

[System.Serializable]
public class InventoryData : MonoBehaviour
{

    [SerializeField]
    [Savable]
    private int credits;
    /// <summary>
    /// Each entry is a store id; duplicates are separate copies, counted by GetAmountForKey and
    /// GetInventoryCount.
    /// </summary>
    [Savable]
    [SerializeField]
    private List<String> airplanes = new List<string>();
    [SerializeField]
    [Savable]
    private List<String> buildings = new List<string>();
    [SerializeField]
    [Savable]
    private List<String> miscellaneous = new List<string>();
    
	/// <summary>
	/// 1500 becomes each history's MaxCount, matching FieldHistory.AbsoluteHistoryCountCap.
	/// </summary>
	[Savable] public FieldHistory globalIncomeHistory = new FieldHistory(1500);
	[Savable] public FieldHistory globalExpenseHistory = new FieldHistory(1500);

    public InventoryEvent OnCreditsChanged;
    public InventoryChangedEvent OnItemAdded;
    public InventoryChangedEvent OnItemRemoved;

	// Used to retreive restore records for missed iaps.
	private bool retreiveHistory;
	/// <summary>
	/// Set inside the GetHistory loop, so it stays false when the history is empty and a later call
	/// tries again.
	/// </summary>
	private bool historyRetreived;

    //Identifier for reward for those who suffered the bugs in 2.0
    [Savable]
    public string sufferingPlayerGiftReceived = SufferingRewardManager.nameReward;

	/// <summary>
	/// Parks the ids from OnFailedPurchasesConsumed until the world is populated and
	/// HandleFailedPurchases can grant them.
	/// </summary>
	private string[] unconsumedLocalIDS;

    #region Properties
    /// <summary>
    /// The setter writes credits directly, bypassing changeCredits, so it records no history and
    /// raises no event.
    /// </summary>
    public int Credits
    {
        get { return credits; }
        set { this.credits = value;}
    }

    public List<String> Airplanes
    {
        get { return airplanes; }
    }

    public List<String> Buildings
    {
        get { return buildings; }
    }

    public List<String> Miscellaneous
    {
        get { return miscellaneous; }
    }
    #endregion

    /// <summary>
    /// OnGamesceneLoaded and OnReceivedIaps unsubscribe themselves after their first call; the
    /// other handlers stay attached.
    /// </summary>
    private void Start()
    {
        AMCore.Instance.store.manager.OnPurchaseCompleet += OnPurchaseCompleet;
        AMCore.Instance.store.manager.OnSellCompleet += onSellCompleet;
        AMCore.Instance.store.manager.OnRestoreComplete += OnRestoreComplete;
        AMCore.Instance.store.manager.OnIapsReceived += OnReceivedIaps;
        GRPCore.Instance.sceneTransitionManager.OnGameSceneLoaded += OnGamesceneLoaded;
		AMCore.Instance.store.manager.OnFailedPurchasesConsumed += OnFailedPurchasesConsumed;

    }
    /// <summary>
    /// After this the item lists and histories are null, so methods reading them can no longer be
    /// used.
    /// </summary>
    public void Dispose()
    {
        airplanes = null;
        buildings = null;
        miscellaneous = null;
        globalIncomeHistory = null;
        globalExpenseHistory = null;
    }

	private void OnFailedPurchasesConsumed(string[] localIDS)
	{
		if(DebugMaster.LOGS_LEVEL >= 3) Debug.Log("OnFailedPurchasesConsumed: We have arrived! Yeah: " + localIDS.Length);
		unconsumedLocalIDS = localIDS;

		// Items are granted only into a populated world; otherwise the grant waits for
		// OnWorldPopulated.
		if (AMCore.Instance.worldPopulator.IsComplete)
		{
			HandleFailedPurchases();
		}
		else
		{
			AMCore.Instance.worldPopulator.OnWorldPopulated += OnWorldPopulated;
		}
	}

	private void OnWorldPopulated(object sender)
	{
		// Unsubscribes first so the grant runs once per populate event.
		AMCore.Instance.worldPopulator.OnWorldPopulated -= OnWorldPopulated;
		HandleFailedPurchases();
	}

	private void HandleFailedPurchases()
	{
		// Only logs; the grant still goes ahead outside the world layer.
		if(AMCore.Instance.gameLayerManager.currentGameLayer != GameLayerType.world)
		{
			if(DebugMaster.LOGS_LEVEL >= 1) Debug.LogError("HandleFailedPurchases ERROR: We are not in the 'World-layer! Restore airports may break!'");
		}


		if(unconsumedLocalIDS != null && unconsumedLocalIDS.Length > 0)
		{
			foreach(string key in unconsumedLocalIDS)
			{
				GrandIAPItems(key);
			}
		}
		// Cleared so a later call cannot grant the same ids again.
		unconsumedLocalIDS = null;
	}

	private void OnGamesceneLoaded(SceneTransitionManager.GameStartMode startMode)
	{
		// Only a new game replays purchase history; a resumed game keeps its saved inventory.
		retreiveHistory = startMode == SceneTransitionManager.GameStartMode.newGame;
		if(retreiveHistory)
		{
			GetHistory();
		}
		GRPCore.Instance.sceneTransitionManager.OnGameSceneLoaded -= OnGamesceneLoaded;
	}
	
	private void OnReceivedIaps(List<IAPObject> allItems)
	{
		if(retreiveHistory)
		{
			GetHistory();
		}
		AMCore.Instance.store.manager.OnIapsReceived -= OnReceivedIaps;
	}
	
	/// <summary>
	/// Each history entry is looked up as a local id, and IAPAmount copies are added per entry.
	/// Unlike GrandIAPItems it adds no score, takes no credits, handles no templates and does not
	/// save.
	/// </summary>
	private void GetHistory()
	{
		if(historyRetreived)return;
		
		var IAPS = AMCore.Instance.store.manager.GetIapHistory(); //buyIAP list is a list of iap:s stored as a string.
		
		for(int i = 0; i < IAPS.Count; i++)
		{
			historyRetreived = true;
			var item = AMCore.Instance.store.library[IAPS[i]];
			if (item != null)
			{
				for (var j = 0; j < item.IAPAmount; j++)
				{
                if (item.Itemtype  == AEStoreItemType.Airplanes )  {
                    AddAirplane(item.Storeid);
                }
				if (item.Itemtype == AEStoreItemType.Airports)  {
					AddAirport(item.Storeid);

				}
				if (item.Itemtype == AEStoreItemType.Buildings)  {
					AddBuilding(item.Storeid);
				}
                    if (item.Itemtype == AEStoreItemType.Miscellaneous)  {
                        AddMiscellaneous(item.Storeid);
                    }
                }
			}
		}

	}
    /// <summary>
    /// Airports, airplanes and buildings are sold with a refund. Miscellaneous items go through
    /// RemoveMiscellaneous, which applies each removed package rather than refunding it.
    /// </summary>
    private void onSellCompleet(string localId, int amount)
    {
        var item = AMCore.Instance.store.library[localId];

        if (item != null)
        {
            switch (item.Itemtype)
            {
                case AEStoreItemType.Airports:
                    RemoveAirport(item.Storeid,true);
                    break;
                case AEStoreItemType.Airplanes:
                        RemoveAirplane(item,true, amount);                    
                    break;
                case AEStoreItemType.Buildings:
                        RemoveBuilding(item, true, amount);
                    break;
                case AEStoreItemType.Miscellaneous:
                        RemoveMiscellaneous(item, amount);                
                    break;
            }

            // ref count buy store;
            if (AMCore.Instance.hudManager.storePopup.isCreated)
            {
                // Reopening an already created store popup shows the new inventory.
                AMCore.Instance.hudManager.storePopup.Open();
            }
        }

    }

    private void OnPurchaseCompleet(string localId, IAPObject iap)
    {
        AEStoreItem item = AMCore.Instance.store.library[localId];

        // A non-null iap marks a real-money purchase; otherwise the item was bought with credits
        // and its price is charged.
        if (iap != null && item != null) // iap purchase
        {
            GrandIAPItems(localId);

        }
        else if(item != null)// currency purchase
        {
            ItemBought(item);

            changeCredits(-item.Price);
        }

        // ref count buy store;
        if (AMCore.Instance.hudManager.storePopup.isCreated)
        {
            AMCore.Instance.hudManager.storePopup.Open();
        }

    }

    public void GrandIAPItems(string localId)
    {
		if(DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("GrandIAPItems: " + localId);
        var item = AMCore.Instance.store.library[localId];

        // Template items upgrade an existing airport instead of adding inventory.
        if (item.Itemtype != AEStoreItemType.Template)
        {
            for (int i = 0; i < item.IAPAmount; i++)
            {
                ItemBought(item);
            }

            // Autosaves to the resume slot so a granted purchase survives a restart.
            GRPCore.Instance.saveGameManager.SaveGameToStorage(SaveGameManager.SavePackageKey_Resume, "Auto");

        }
        else
        {
            HandleBuyTemplate(localId);
        }
    }

    /// <summary>
    /// Each type adds one copy and a score event, except miscellaneous, which has no score event.
    /// </summary>
    private void ItemBought(AEStoreItem storeItem)
    {
        switch (storeItem.Itemtype)
        {
            case AEStoreItemType.Airplanes:

                    AddAirplane(storeItem.Storeid);
                    ScoreManager.Instance.addPoints("airplanes_bought");
                break;

            case AEStoreItemType.Airports:
                    AddAirport(storeItem.Storeid);
                    ScoreManager.Instance.addPoints("airports_bought");
                break;

            case AEStoreItemType.Buildings:

                    AddBuilding(storeItem.Storeid);
                    ScoreManager.Instance.addPoints("buildings_bought");
                break;

            case AEStoreItemType.Miscellaneous:

                    AddMiscellaneous(storeItem.Storeid);
                break;
        }
    }

    public void SetUpgradableAirport(string AirportKEY)
    {
		if(DebugMaster.LOGS_LEVEL >= 3) Debug.Log("SetUpgradableAirport: " + AirportKEY);
        // PlayerPrefs keeps the key across restarts, so HandleBuyTemplate can still read it when a
        // template purchase completes later.
        PlayerPrefs.SetString("UpgradableAirport", AirportKEY);
    }

    public void HandleBuyTemplate(string localId)
    {
		if(DebugMaster.LOGS_LEVEL >= 3) Debug.Log("HandleBuyTemplate: " + localId);
        // Requires SetUpgradableAirport to have run earlier; without the key nothing is upgraded.
        String key = PlayerPrefs.GetString("UpgradableAirport", null);
        if (string.IsNullOrEmpty(key))
        {
			if(DebugMaster.LOGS_LEVEL >= 1) Debug.LogError("HandleBuyTemplate ERROR! 'UpgradableAirport'not found in playerprefs!");
            return;
        }
        AETemplateItem template = AMCore.Instance.store.library.GetAiportTemplateByID(localId);
		if(template == null)
		{
			if(DebugMaster.LOGS_LEVEL >= 1) Debug.LogError("HandleBuyTemplate ERROR! Template not found!");
			return;
		}
        AirportWO airport = AMCore.Instance.worldData.airports.Find((item) => item.Key == key);
		if (airport != null)
		{
			AMCore.Instance.store.templateHelper.UpgradeAirportByTemplate(template, airport, 2f);

			// Marks the airport owned and raises OnItemAdded after the upgrade.
			AMCore.Instance.inventoryData.AddAirport(airport);
		}
		else
		{
			if(DebugMaster.LOGS_LEVEL >= 1) Debug.LogError("HandleBuyTemplate ERROR! airport with key " + key + " could not be found!");
		}
    }

	private void OnRestoreComplete()
	{
		// Replays history on restore regardless of retreiveHistory; the historyRetreived guard
		// still blocks a second replay.
		GetHistory();
	}
    public int GetAmountForKey(string key, AEStoreItemType type)
    {
        int retur = 0;
        List<string> data = new List<string>();
        // Airports answer 0 or 1 from their Owned flag. Any other type falls through with the
        // empty new list and returns 0.
        switch (type)
        {
            case AEStoreItemType.Airplanes:
                    data = airplanes;
                break;
            case AEStoreItemType.Buildings:
                    data = buildings;
                break;
            case AEStoreItemType.Miscellaneous:
                data = miscellaneous;
                    break;
            case AEStoreItemType.Airports:
                if (AMCore.Instance.worldData.airports.Find((item) => item.Key == key && item.Owned) != null)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
        }

        retur = data.FindAll((item) => item == key).Count;

        return retur;
    }


    /// <summary>
    /// Checks airplanes, then buildings, then miscellaneous, and returns the first non-zero count,
    /// so an id present in two lists is counted only from the first. Owned airports are the last
    /// fallback.
    /// </summary>
    public int GetAmountForKey(string key)
    {
        List<string> data = airplanes.FindAll((item) => item == key);
        if (data.Count > 0)
        {
            return data.Count;
        }
        else
        {
            data = buildings.FindAll((item) => item == key);
            if (data.Count > 0)
            {
                return data.Count;
            }
            else
            {
                data = miscellaneous.FindAll((item) => item == key);
                if (data.Count > 0)
                {
                    return data.Count;
                }
                else
                {
                    if (AMCore.Instance.worldData.airports.Find((item) => item.Key == key && item.Owned) != null)
                    {
                        return 1;
                    }
                    else
                    {
                        return 0; // Really missing!
                    }
                }
            }
        }
    }

    public void AddAirport(string key)
    {
		// An unknown key makes Find return null, which the overload ignores.
		AddAirport(AMCore.Instance.worldData.airports.Find((item) => item.Key == key));
    }

    public void AddAirport(AirportWO airport)
    {
		if(airport == null)
		{
			return;
		}
        if (!airport.Owned)
        {
			airport.Owned = true;
        }

        // The event fires even when the airport was already owned.
        if (OnItemAdded != null)
        {
            OnItemAdded(AEStoreItemType.Airports, airport.Key, 1);
        }
    }

    public void RemoveAirport(string key, bool sell = false)
    {
		RemoveAirport(AMCore.Instance.worldData.airports.Find((item) => item.Key == key), sell);
    }

    public void RemoveAirport(AirportWO airport, bool sell)
    {
		if(airport == null)
		{
			return;
		}
        if (sell && airport.Owned)
        {
			
		// Refunds only an owned airport that is being sold, e.g. price 1000 at 0.5 gives 500,
		// rounded to the nearest integer.
		changeCredits(Mathf.RoundToInt(airport.Price * AMCore.Instance.settings.financial.AirportSellPercentage));
            
        }
		
			// Runs whether or not sell is true, so a plain removal also goes through SellAirport.
			AMCore.Instance.controllers.airports.SellAirport(airport);
        if (OnItemRemoved != null)
        {
            OnItemRemoved(AEStoreItemType.Airports, airport.Key, 1);
        }
    }

    public void AddBuilding(AirportEntityType type)
    {
        AddBuilding(type.ToString());
    }

    public void AddBuilding(String Key)
    {
			// No duplicate check; each call adds one more copy.
			buildings.Add(Key);

        if (OnItemAdded != null)
        {
            OnItemAdded(AEStoreItemType.Buildings, Key, 1);
        }
    }

    public void RemoveBuilding(String Key,bool sell = false,int amount = 1)
    {
        RemoveBuilding(AMCore.Instance.store.library.Buildings.Find((item) => item.Storeid == Key),sell, amount);
    }

    public void RemoveBuilding(AEStoreItem storeItem, bool sell, int amount = 1)
    {
        if (storeItem == null)
        {
			if(DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("RemoveBuilding Error. Item is null!");

            return;
        }


        // Removes one copy per pass; if fewer copies exist, amount drops to the number removed,
        // e.g. asking for 3 with 2 owned refunds and reports 2.
        for (int i = 0; i < amount; i++)
        {
            if (buildings.Contains(storeItem.Storeid))
            {
                buildings.Remove(storeItem.Storeid);
            }
            else
            {
				if(DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("RemoveBuilding Error. trying to remove " + amount + ", only " + i + " available");
                amount = i;
                break;
            }
        }

        // Nothing is refunded or reported when no copy was removed.
        if (amount > 0 )
        {
            if (sell)
            {
				changeCredits(Mathf.RoundToInt(storeItem.Price * amount * AMCore.Instance.settings.financial.BuildingSellPercentage));
            }

            if (OnItemRemoved != null)
            {
                OnItemRemoved(AEStoreItemType.Buildings, storeItem.Storeid, amount);
            }
        }

    }

    public void AddAirplane(String Key)
    {
			airplanes.Add(Key);

        if (OnItemAdded != null)
        {
            OnItemAdded(AEStoreItemType.Airplanes, Key, 1);
        }
    }

    public void RemoveAirplane(String Key, bool sell = false, int amount = 1)
    {
        RemoveAirplane(AMCore.Instance.store.library.Airplanes.Find((item) => item.Storeid == Key), sell, amount);
    }

    public void RemoveAirplane(AEStoreItem storeItem, bool sell, int amount = 1)
    {
        if (storeItem == null)
        {
			if(DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("RemoveAirplane Error. Item null!");
            
            return;
        }


        // Same partial-removal rule as RemoveBuilding: amount ends up as the copies actually
        // removed.
        for (int i = 0; i < amount; i++)
        {
            if (airplanes.Contains(storeItem.Storeid))
            {
                airplanes.Remove(storeItem.Storeid);
            }
            else
            {
				if(DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("RemoveAirplane Error. trying to remove " + amount + ", only " + i + " available");
                amount = i;
                break;
            }
        }

        if (amount > 0)
        {
            if (sell)
            {
				// Refund is price * amount * AirplaneSellPercentage, rounded, e.g. 200 * 2 * 0.5
				// gives 200.
				changeCredits(Mathf.RoundToInt(storeItem.Price * amount * AMCore.Instance.settings.financial.AirplaneSellPercentage));
            }

            if (OnItemRemoved != null)
            {
                OnItemRemoved(AEStoreItemType.Airplanes, storeItem.Storeid, amount);
            }
        }
        
    }

    public AirplaneSharedInfo[] GetAirplanesAsSharedInfo()
    {
		List<AirplaneSharedInfo> planeSharedInfo = AMCore.Instance.libraries.sharedInfo.AirplanesSharedInfo;


        int count = airplanes.Count;
        AirplaneSharedInfo[] objects = new AirplaneSharedInfo[count];
        // Fills the array in parallel with the airplanes list, back to front; an id without shared
        // info leaves null at its index.
        for (int i = count; i-- > 0; )
        {
            objects[i] = planeSharedInfo.Find((item) => item.Key == airplanes[i]);
        }
        return objects;
    }

    public void AddMiscellaneous(String Key)
    {
            miscellaneous.Add(Key);

        if (OnItemAdded != null)
        {
            OnItemAdded(AEStoreItemType.Miscellaneous, Key, 1);
        }
    }

    public void RemoveMiscellaneous(String Key, int amount = 1)
    {
        RemoveMiscellaneous(AMCore.Instance.store.library.Miscellaneous.Find((item) => item.Storeid == Key), amount);
    }

    public void RemoveMiscellaneous(AEStoreItem storeItem, int amount = 1)
    {
        if (storeItem == null)
        {
			if(DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("RemoveMiscellaneous Error. Item null!");

            return;
        }

        for (int i = 0; i < amount; i++)
        {
            if (miscellaneous.Contains(storeItem.Storeid))
            {
                miscellaneous.Remove(storeItem.Storeid);

                // Each removed copy is applied at once, so removing a package uses its contents.
                HandleMiscellaneous(storeItem);
            }
            else
            {
				if(DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("RemoveMiscellaneous Error. trying to remove " + amount + ", only " + i + " available");
                amount = i;
                break;
            }
        }
        if (amount > 0)
        {

            if (OnItemRemoved != null)
            {
                OnItemRemoved(AEStoreItemType.Miscellaneous, storeItem.Storeid, amount);
            }
        }
    }

    public void HandleMiscellaneous(AEStoreItem item)
    {
        // MoneyPack adds credits without a history entry. BuildingPack adds each listed type
        // amount times. Other package types do nothing.
        AEMiscellaneousItem mitem = item as AEMiscellaneousItem;
        if (mitem.PackageType == PackageType.MoneyPack)
        {
			
        	changeCredits(mitem.Money_Amount,false);
        }
        else if (mitem.PackageType == PackageType.BuildingPack)
        {
            for (int i = 0; i < mitem.BuildingPack_List.Length; i++)
            {
                for (int j = 0; j < mitem.BuildingPack_List[i].amount; j++)
                {
                    AddBuilding((mitem.BuildingPack_List[i].type).ToString());
                }
            }
        }
    }
	/// <summary>
	/// Changes the credits. Add or subtract [value] amount of Credits, default behaviour is to add the change to history.
	/// Once the current objective's year reaches [maxHistoryYear], the histories are cleared instead.
	/// </summary>
	/// <returns>The credits.</returns>
	/// <param name="value">Value.</param>
	/// <param name="addToHistory">If set to <c>true</c> add to history.</param>
	/// <param name="type">Kind of change, passed on to listeners.</param>
	/// <param name="maxHistoryYear">Objective year from which no history is kept.</param>
	public int changeCredits(int value, bool addToHistory = true, ChangeCreditsType type = ChangeCreditsType.generic, int maxHistoryYear = 2014)
	{
		// Checks for over and underflows.
		if(value > 0 && credits > 0 && (credits+value) <= 0)
		{
			// A positive value added to positive credits can wrap past int.MaxValue, e.g. credits
			// int.MaxValue - 10 plus 20. The change is then rejected: credits are returned
			// unchanged, with no history and no event.
			if(DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("Avoid value + credits overflow");
			return credits;
		}
		else if(value < 0 && credits < 0 && (credits+value) >= 0)
		{
			// The mirror check for negative credits wrapping past int.MinValue.
			if(DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("Avoid value + credits underflow");
			return credits;
		}


		credits += value;

		// Stays 0 without an objective manager or current objective, which keeps history recording
		// on.
		int currentYear = 0;
		if (AMCore.Instance.objectiveManager != null)
		{
			Objective objective = AMCore.Instance.objectiveManager.getCurrentObjective();
			if (objective != null)
			{
				currentYear = objective.year;
			}
		}

		if(addToHistory)
		{
			// Once the objective year reaches maxHistoryYear, every recorded change clears both
			// histories instead of adding to them.
			if(currentYear < maxHistoryYear)
			{
				if(value > 0)
				{
					globalIncomeHistory.AddValue(value);
				}
				else // Most likely, but what if value is 0?
				{
					// Expenses are stored as positive amounts; a value of 0 lands here as a 0
					// entry.
					globalExpenseHistory.AddValue(Mathf.Abs(value));
				}
			}
			else
			{
				globalIncomeHistory.Clear();
				globalExpenseHistory.Clear();
			}
		}

		if (OnCreditsChanged != null)
		{
			// Listeners receive the signed change, not the new total.
			OnCreditsChanged(this, value, type);
		}

		return credits;
	}


    public int GetInventoryCount(AEStoreItem item)
    {
        int retVal = 0;
        // Airports count owned world airports with the id; a type without a case, such as
        // Template, gives 0.
        switch (item.Itemtype)
        {
            case AEStoreItemType.Airplanes:
                retVal = Airplanes.FindAll((data) => data == item.Storeid).Count;
                break;
            case AEStoreItemType.Airports:
                retVal = AMCore.Instance.worldData.airports.FindAll((data) => (data.Key == item.Storeid && data.Owned)).Count;
                break;
            case AEStoreItemType.Buildings:
                retVal = Buildings.FindAll((data) => data == item.Storeid).Count;
                break;
            case AEStoreItemType.Miscellaneous:
                retVal = Miscellaneous.FindAll((data) => data == item.Storeid).Count;
                break;
        }
        return retVal;
    }


	/// <summary>
	/// ContextMenu adds this to the component's menu in the Unity inspector.
	/// </summary>
	[ContextMenu("Clear field history!")]
	public void ClearFieldHistories()
	{
		if(DebugMaster.LOGS_LEVEL >= 3) Debug.Log("sizes: " +  globalExpenseHistory.Count + ", " + globalIncomeHistory.Count);
		globalExpenseHistory.Clear();
		globalIncomeHistory.Clear();
	}
}
