/*
 * Holds the store catalogue as inspector-serialized lists of airplanes, buildings, airports,
 * miscellaneous items and templates, and maps store IDs to those items. On Awake it links each
 * building, template entity, miscellaneous pack entry and airplane to its matching record in
 * AMCore's shared info library, so that library must already be filled when this component wakes.
 * Lookups search the lists in a fixed order and return the first match. Context-menu commands
 * rebuild or adjust entries from world data and shared info, register matching StoreItems with the
 * store manager, and log summaries when the log level allows.
 */
using System.Collections.Generic;
using UnityEngine;

public class AEStoreLibrary : MonoBehaviour {

	/// <summary>
	/// At Awake each entry's info is linked to the AirplaneSharedInfo whose Key equals its Storeid.
	/// </summary>
	[SerializeField]
	public List<AEStoreItem> Airplanes;

	/// <summary>
	/// For the info link at Awake, Storeid must equal the entity type's enum name exactly
	/// (case-sensitive string comparison).
	/// </summary>
	[SerializeField]
	public List<AEStoreItem> Buildings;

	/// <summary>
	/// Airports get no shared info link at Awake; they are only found by Storeid.
	/// </summary>
	[SerializeField]
	public List<AEStoreItem> Airports;

    /// <summary>
    /// These items are returned and listed as AEStoreItem elsewhere in this class, so each one is
    /// also treated as a plain store item.
    /// </summary>
    [SerializeField]
    public List<AEMiscellaneousItem> Miscellaneous;

	/// <summary>
	/// Templates are matched by storeIdWithLanding or storeIdWithoutLanding rather than Storeid,
	/// and AllKeys and GetKeys leave them out.
	/// </summary>
	[SerializeField]
	public List<AETemplateItem> Templates;

	[SerializeField]
	public List<StoreItemAnalyticsPricing> StoreItemsAnalyticsPricing;



	// Use this for initialization
	void Start () {
		
	}

	/// <summary>
	/// Linking happens here, before any Start runs, so other components can read the info fields
	/// from their own Start.
	/// </summary>
	void Awake()
	{
		AddAllSharedInfo ();
	}

	void AddAllSharedInfo()
	{
		// Find returns null when no record matches, which leaves that entry's info null.
		List<AirportEntitySharedInfo> toCheck = AMCore.Instance.libraries.sharedInfo.AirportEntitySharedInfo;

		//Templates
		for (int i = 0; i < Templates.Count; i++) 
		{
			AETemplateItem item = Templates [i];

			// The pre-decrement walks indices from Length-1 down to 0; with an empty array the
			// first test fails and nothing runs.
			int index = item.AirportEntities.Length;
			while (--index > -1) 
			{
				EntityTemplateWrapper wrapper = item.AirportEntities [index];

				wrapper.info = toCheck.Find (delegate(AirportEntitySharedInfo item1) {
					return item1.EntityType == wrapper.type;
				});
			}
		}

		//Buildings
		for (int i = 0; i < Buildings.Count; i++) 
		{

			AEStoreItem building = Buildings [i];

			building.info = toCheck.Find (delegate(AirportEntitySharedInfo item) {
				// Matching is by the enum's name string, so a Storeid that differs in case or
				// spelling from the enum member gets no info.
				return item.EntityType.ToString() == building.Storeid;
			});
		}


		//Miscellaneous
		for (int i = 0; i < Miscellaneous.Count; i++) 
		{
			AEMiscellaneousItem item = Miscellaneous [i];

			int index = item.BuildingPack_List.Length;
			while (--index > -1) 
			{
				EntityTemplateWrapper wrapper = item.BuildingPack_List [index];

				wrapper.info = toCheck.Find (delegate(AirportEntitySharedInfo item1) {
					return item1.EntityType == wrapper.type;
				});
			}
		}

		List<AirplaneSharedInfo> toCheck2 = AMCore.Instance.libraries.sharedInfo.AirplanesSharedInfo;


		//Airplanes
		for (int i = 0; i < Airplanes.Count; i++) 
		{

			AEStoreItem airplane = Airplanes [i];

			airplane.info = toCheck2.Find (delegate(AirplaneSharedInfo item) {
				return item.Key == airplane.Storeid;
			});
		}

	}

	/// <summary>
	/// Same lookup as GetAssetByStoreId, so the search order and the null result also apply here.
	/// </summary>
	public AEStoreItem this[string Key]{
		
		get { return GetAssetByStoreId (Key); }
	}


	/// <summary>
	/// Lists are searched in a fixed order: Airplanes, Buildings, Airports, Miscellaneous, then
	/// templates. If the same id appears in two lists, the earlier list wins, and null is returned
	/// when nothing matches.
	/// </summary>
	public AEStoreItem GetAssetByStoreId(string id)
	{
		AEStoreItem storeItem = Airplanes.Find (delegate(AEStoreItem item) {
			return item.Storeid == id;
		});

		if (storeItem != null)
			return storeItem;

		storeItem = Buildings.Find (delegate(AEStoreItem item) {
			return item.Storeid == id;
		});

		if (storeItem != null)
			return storeItem;

		storeItem = Airports.Find (delegate(AEStoreItem item) {
			return item.Storeid == id;
		});

		if (storeItem != null)
			return storeItem;

		storeItem = Miscellaneous.Find (delegate(AEMiscellaneousItem item) {
			return item.Storeid == id;
		});

		if (storeItem != null)
			return storeItem;

		// All templates are checked for a matching with-landing id before any without-landing id
		// is tried, so a with-landing match in a later template beats a without-landing match in
		// an earlier one.
		storeItem = Templates.Find (delegate(AETemplateItem item) {
			return item.storeIdWithLanding == id;
		});

		if (storeItem != null)
			return storeItem;

		storeItem = Templates.Find (delegate(AETemplateItem item) {
			return item.storeIdWithoutLanding == id;
		});

		if (storeItem != null)
			return storeItem;

		return null;
	}

	/// <summary>
	/// Each list is walked from its end, so keys come out per list in reverse order. Duplicate ids
	/// are kept and template ids are not included.
	/// </summary>
	public List<string> AllKeys()
	{

		List<string> keys = new List<string> ();

		int i = Airplanes.Count;

		while (--i > -1) 
		{
			keys.Add (Airplanes [i].Storeid);
		}


		i = Buildings.Count;

		while (--i > -1) 
		{
			keys.Add (Buildings [i].Storeid);
		}


		i = Airports.Count;

		while (--i > -1) 
		{
			keys.Add (Airports [i].Storeid);
		}


        i = Miscellaneous.Count;

		while (--i > -1) 
		{
			keys.Add (Miscellaneous [i].Storeid);
		}


		return keys;
	}

	/// <summary>
	/// Only one branch can match. Template or any other type returns an empty list.
	/// </summary>
	public List<string> GetKeys(AEStoreItemType Itemtype)
	{
		List<string> keys = new List<string> ();

		if (Itemtype == AEStoreItemType.Airplanes) {
			int i = Airplanes.Count;

			while (--i > -1) {
				keys.Add (Airplanes [i].Storeid);
			}
		}

		if (Itemtype == AEStoreItemType.Airports) {
			int i = Airports.Count;

			while (--i > -1) {
				keys.Add (Airports [i].Storeid);
			}
		}

		if (Itemtype == AEStoreItemType.Buildings) {
			int i = Buildings.Count;

			while (--i > -1) {
				keys.Add (Buildings [i].Storeid);
			}
		}

		if (Itemtype == AEStoreItemType.Miscellaneous) {
			int i = Miscellaneous.Count;

			while (--i > -1) {
				keys.Add (Miscellaneous [i].Storeid);
			}
		}

		return keys;
	}

    /// <summary>
    /// The first three types return the live lists, so changes made by the caller change this
    /// library. Miscellaneous gets a fresh list that holds the same item objects.
    /// </summary>
    public List<AEStoreItem> GetStoreItems(AEStoreItemType itemType)
    {
        if (itemType == AEStoreItemType.Airplanes )
        {
            return Airplanes;
        }
        else if(itemType == AEStoreItemType.Airports)
        {
            return Airports;
        }
        else if(itemType == AEStoreItemType.Buildings)
        {
            return Buildings;
        }
        else if (itemType == AEStoreItemType.Miscellaneous)
        {
            List<AEStoreItem> aeStoreItems = new List<AEStoreItem>();

            for (int i = 0; i < Miscellaneous.Count; i++)
            {
                aeStoreItems.Add(Miscellaneous[i]);
            }
            return aeStoreItems;
        }
        return new List<AEStoreItem>();
    }

	/// <summary>
	/// Each template is checked for both ids in turn, so the first template matching either id
	/// wins. This can differ from GetAssetByStoreId, which checks all with-landing ids first.
	/// </summary>
	public AETemplateItem GetAiportTemplateByID(string localId)
	{
		if (Templates == null || Templates.Count == 0)
			return null;

		for (int i = 0; i < Templates.Count; i++)
		{
			if (localId == Templates [i].storeIdWithLanding || localId == Templates [i].storeIdWithoutLanding) 
			{
				return Templates [i];
			}
		}

		return null;
	}

	[ContextMenu("Add all Airports")]
	void addAirports()
	{

		// The object is marked dirty before its lists are changed, so the edits can be saved.
		AMCore.SetDirty ();

		WorldData wd = AMCore.Instance.worldData;

		if (wd == null)
		{
		   if (DebugMaster.LOGS_LEVEL >= 2) 
		   {
		     	Debug.LogWarning ("Sorry: worldData == null");
		   }
			return;
		}

		foreach (AirportWO airport in wd.airports) 
		{
			StoreItem itemFound = AMCore.Instance.store.manager.StoreItems.Find (delegate(StoreItem item) {
				return item.localId == airport.Key;
			});

			// An existing store manager entry with this localId is reused. Otherwise a new one is
			// created and added, so repeated runs add no duplicates.
			StoreItem item1 = (itemFound != null) ? itemFound : new StoreItem ();

			item1.localId = airport.Key;

			if(itemFound == null)
			{
				AMCore.Instance.store.manager.StoreItems.Add (item1);
			}


			// Only an entry that is both typed Airports and has this Storeid is reused. Anything
			// else leads to a new entry being appended.
			AEStoreItem aItemFound = Airports.Find (delegate(AEStoreItem item) {
				return item.Itemtype == AEStoreItemType.Airports && item.Storeid == airport.Key;
			});

			AEStoreItem item2 = (aItemFound != null) ? aItemFound : new AEStoreItem ();

			// Every field below is overwritten, including on an existing entry, and YearUnlocked
			// is reset to 1919 each run.
			item2.Amount = 1;
			item2.Itemtype = AEStoreItemType.Airports;
			// The cast to int drops any fractional part of the price.
			item2.Price = (int)airport.Price;
			item2.Storeid = airport.Key;
			item2.Title = airport.FullName;
			item2.Description = airport.Description;
			item2.YearUnlocked = 1919;
			item2.VisualIdentifier = airport.Key;
			item2.VisualType = AEStoreVisualType.GameObject;

			if(aItemFound == null)
			{
				Airports.Add (item2);
			}


		}
	}

	[ContextMenu("Add all Airplanes")]
	void addAirplanes()
	{

		AMCore.SetDirty ();

		if (AMCore.Instance.libraries.sharedInfo == null) 
		{
			if (DebugMaster.LOGS_LEVEL >= 2) 
		    {
			   Debug.LogWarning ("sharedInfo not found!");
		    }
			return;
		}

		foreach (AirplaneSharedInfo airplane in AMCore.Instance.libraries.sharedInfo.AirplanesSharedInfo) 
		{

			StoreItem itemFound = AMCore.Instance.store.manager.StoreItems.Find (delegate(StoreItem item) {
				return item.localId == airplane.Key;
			});

			StoreItem item1 = (itemFound != null) ? itemFound : new StoreItem ();

			item1.localId = airplane.Key;

			if(itemFound == null)
			{
				AMCore.Instance.store.manager.StoreItems.Add (item1);
			}


			AEStoreItem aItemFound = Airplanes.Find (delegate(AEStoreItem item) {
				return item.Itemtype == AEStoreItemType.Airplanes && item.Storeid == airplane.Key;
			});

			// YearUnlocked is not set here, so a reused entry keeps its year and a new one keeps
			// the default.
			AEStoreItem item2 = (aItemFound != null) ? aItemFound : new AEStoreItem ();

			item2.Amount = 1;
			item2.Itemtype = AEStoreItemType.Airplanes;
			item2.Price = (int)airplane.Price;
			item2.Storeid = airplane.Key;
			item2.Description = airplane.SummarizedDescription;
			item2.Title = airplane.FullName;
			item2.VisualIdentifier = airplane.Key;
			item2.VisualType = AEStoreVisualType.GameObject;



			if(aItemFound == null)
			{
				Airplanes.Add (item2);
			}

		}
	}


	/// <summary>
	/// Each run adds one year to every airplane, so 1919 becomes 1920.
	/// </summary>
	[ContextMenu("Increment Airplane unlock years by 1")]
	void IncrementAirplaneYears() {
		foreach (AEStoreItem airplane in Airplanes) {
			airplane.YearUnlocked += 1;
		}
	}

	[ContextMenu("Add all Buildings")]
	void addBuildings()
	{

		AMCore.SetDirty ();

		if (AMCore.Instance.libraries.sharedInfo == null) 
		{
			if (DebugMaster.LOGS_LEVEL >= 2) 
		    {
			   Debug.LogWarning ("sharedInfo not found!");
		    }
			return;
		}


		foreach (AirportEntitySharedInfo building in AMCore.Instance.libraries.sharedInfo.AirportEntitySharedInfo) 
		{

			StoreItem itemFound = AMCore.Instance.store.manager.StoreItems.Find (delegate(StoreItem item) {
				return item.localId == building.EntityType.ToString();
			});

			StoreItem item1 = (itemFound != null) ? itemFound : new StoreItem ();

			item1.localId = building.EntityType.ToString();

			if(itemFound == null)
			{
				AMCore.Instance.store.manager.StoreItems.Add (item1);
			}


			AEStoreItem aItemFound = Buildings.Find (delegate(AEStoreItem item) {
				return item.Itemtype == AEStoreItemType.Buildings && item.Storeid == building.EntityType.ToString();
			});

			AEStoreItem item2 = (aItemFound != null) ? aItemFound : new AEStoreItem ();

			item2.Amount = 1;
			item2.Itemtype = AEStoreItemType.Buildings;
			item2.Price = (int)building.Price;
			// Storeid uses the enum name, which is the same form Awake compares against when
			// linking info.
			item2.Storeid = building.EntityType.ToString();
			item2.Description = building.SummarizedDescription;
			item2.Title = building.FullName;
			item2.VisualIdentifier = "l2_building_" + building.EntityType.ToString();
			item2.VisualType = AEStoreVisualType.GameObject;
			// An era that no case lists leaves YearUnlocked unchanged.
			switch (building.EraClass) {
				case Era.Pioneers:
					item2.YearUnlocked = 1919;  
					break;
				case Era.Global:
					item2.YearUnlocked = 1937;  
					break;
				case Era.Jet:
					item2.YearUnlocked = 1962;  
					break;
				case Era.Modern:
					item2.YearUnlocked = 1973;  
					break;
			}

			if(aItemFound == null)
			{
				Buildings.Add (item2);
			}

		}
	}

	[ContextMenu("print data")]
	void printData()
	{
		string tmp = string.Empty;

		for (int i = 0; i < Airplanes.Count; i++) 
		{
			tmp += Airplanes [i].Title + " - " + Airplanes [i].Price + "\n";
		}

		if (DebugMaster.LOGS_LEVEL >= 3) 
		{
			Debug.Log (tmp);
		}
	}

	[ContextMenu("Print all store items + price")]
	void printStoreData()
	{
		string tmp = "Airplanes: \n";

		for (int i = 0; i < Airplanes.Count; i++) 
		{
			// Items that are only available as in-app purchases are left out of the printout.
			if (!Airplanes [i].OnlyAvailibleAsIAP) 
			{
				tmp += Airplanes [i].Title + " - " + Airplanes [i].Price + "\n";
			}
		}


		tmp += "\n\n";


		tmp += "Airports: \n";

		for (int i = 0; i < Airports.Count; i++) 
		{
			if (!Airports [i].OnlyAvailibleAsIAP) 
			{
				tmp += Airports [i].Title + " - " + Airports [i].Price + "\n";
			}
		}

		tmp += "\n\n";

		tmp += "Buildings: \n";

		for (int i = 0; i < Buildings.Count; i++) 
		{
			if (!Buildings [i].OnlyAvailibleAsIAP) 
			{
				tmp += Buildings [i].Title + " - " + Buildings [i].Price + "\n";
			}
		}


		if (DebugMaster.LOGS_LEVEL >= 3) 
		{
			Debug.Log (tmp);
		}
	}

	[ContextMenu("Load templates from file")]
	void loadTemplates()
	{
		// This needs a current airport world object to be loaded.
		List<AirportEntityWO> entities = AMCore.Instance.gameLayerManager.currentAirportWorldObject.GetAllAirportEntities (true);

		Dictionary<AirportEntityType,int> counters = new Dictionary<AirportEntityType, int> ();

		string str = string.Empty;
		float total = 0;

		for (int i = 0; i < entities.Count; i++) 
		{
			AirportEntityType type = entities [i].myData.airportEntityType;

			// This tallies entities per type. For example, three entities of one type and one of
			// another give counts 3 and 1, which print as "3x" and "1x" lines.
			if (counters.ContainsKey (type)) 
			{
				counters [type]++;
			}
			else 
			{
				counters.Add (type,1);
			}


			// The total is the sum of shared-info prices over all entities, not per type.
			total += entities [i].mySharedInfo.Price;
		}


		AETemplateItem item = new AETemplateItem();



		List<EntityTemplateWrapper> newEntities = new List<EntityTemplateWrapper>();


		// One wrapper is made per distinct entity type, in the dictionary's enumeration order.
		foreach (KeyValuePair<AirportEntityType,int> item1 in counters) {
			EntityTemplateWrapper wrapper = new EntityTemplateWrapper();

			wrapper.amount = item1.Value;
			wrapper.type = item1.Key;

			newEntities.Add (wrapper);
			str += item1.Value + "x " + item1.Key + "\n" ;
		}

		item.AirportEntities = newEntities.ToArray ();
		item.Amount = 1;
		item.Itemtype = AEStoreItemType.Template;
		item.YearUnlocked = 1919;


		if (DebugMaster.LOGS_LEVEL >= 3) 
		{
			Debug.Log (str);
		}

		if (DebugMaster.LOGS_LEVEL >= 3) 
		{
			Debug.Log ("total price : " + total);
		}
	}

	[ContextMenu("Strip 'shop' from airplane VisualIdentifier")]
	void strip_shop()
	{
		foreach (AEStoreItem item in Airplanes)
		{
			// Replace removes every "_shop" in the identifier, not only a trailing one.
			item.VisualIdentifier = item.VisualIdentifier.Replace ("_shop", string.Empty);
		}
	}


	[ContextMenu("Print identifier and amount for iap")]
	void showCounters()
	{
		string tmp = string.Empty;

		// This prints IAPAmount for every airplane, including those that are not IAP-only.
		foreach (AEStoreItem item in Airplanes) 
		{
			tmp += item.Title + " - " + item.IAPAmount + "\n";
		}

		if (DebugMaster.LOGS_LEVEL >= 3) 
		{
			Debug.Log (tmp);
		}
	}

	[ContextMenu("add year")]
	void addYearToPlanes()
	{
		// This adds one to every airplane's unlock year each run, the same change
		// IncrementAirplaneYears makes.
		for (int i = 0; i < Airplanes.Count; i++)
		{
			Airplanes [i].YearUnlocked += 1;
		}
	}

	[ContextMenu("Find entity with longest name")]
	void CheckForLongestName() {
		string longestName = string.Empty;
		for (int i = 0; i < Buildings.Count; i++)
		{
			// The strict comparison keeps the first title on ties. If there are no buildings, an
			// empty name is logged.
			if (Buildings [i].Title.Length > longestName.Length) {
				longestName = Buildings [i].Title;
			}
		}
		if (DebugMaster.LOGS_LEVEL >= 3) 
		{
			Debug.Log ("longestName:\n" + longestName);
		}
	}
}
