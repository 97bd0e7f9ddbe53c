/*
 * Holds the store item list and default airport prefabs, with editor context-menu commands that
 * edit the list in place. The commands report shared airplane keys that no store item matches,
 * remove airport entries, and create or refresh one airport entry per world airport in name order.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

public class StoreLibrary : MonoBehaviour 
{
	/// <summary>
	/// Each airport entry's model is drawn at random from this array, so it needs at least one
	/// prefab.
	/// </summary>
	public GameObject[] defaultAirportPrefab;
	
	public List<MarketItemSettings> storeItems;

	void Start () {
		
	}
	void Update () {
		
	}

	// Comparing the SharedInfo copy to the StoreLibrary
	[ContextMenu("Compaire all SharedInfo-Airplanes to StoreLib-Airplanes")]
	private void CompairAirplanes()
	{
		AMCore.SetDirty();
		if (AMCore.Instance.libraries.sharedInfo == null)
		{
			Debug.LogWarning("sharedInfo not found!");
			return;
		}
		Debug.LogWarning("Start compairing keys...");
		string toLog = string.Empty;
		// Collects one line per unmatched key and logs them all together after the loop.
		foreach(AirplaneSharedInfo info in AMCore.Instance.libraries.sharedInfo.AirplanesSharedInfo)
		{
			if (storeItems.Find((item) => item.infoKey == info.Key) == null)
			{
				toLog += info.Key + " not found! Has art? " + info.ArtAvailable + " \n";
			}
		}
		Debug.Log(toLog);
		Debug.LogWarning("Finished compairing keys...");
	}

	[ContextMenu("Remove all misc-items")]
	private void RemoveAllMiscItems()
	{
		// Walks backwards (Count 3 visits 2, 1, 0), so RemoveAt never shifts an item that has not
		// been visited yet.
		for(int i = storeItems.Count; --i > -1;)
		{
			if (storeItems[i].productType == MarketItemSettings.itemType.airport)
			{
				storeItems.RemoveAt(i);
			}
		}
	}

	[ContextMenu("Add all airports to misc-items")]
	private void AddAllAirports()
	{
		AMCore.SetDirty();
		WorldData worldData = AMCore.Instance.worldData;
		if (worldData == null)
		{
			Debug.LogError("Sorry: worldData == null");
			return;
		}
		// Sorts a copy so worldData.airports keeps its own order.
		List<AirportWO> wayPointsSorted = new List<AirportWO>(worldData.airports);
		wayPointsSorted.Sort(SortAirportByName);
		foreach (AirportWO airport in wayPointsSorted)
		{

			// Reusing a matching entry means a rerun refreshes entries instead of adding
			// duplicates.
			MarketItemSettings createNew = storeItems.Find((item) =>  item.productType == MarketItemSettings.itemType.airport && item.infoKey == airport.Key);
			MarketItemSettings foundInstance = createNew != null ? createNew : new MarketItemSettings();

			foundInstance.productType = MarketItemSettings.itemType.airport;
			foundInstance.cost = (int)airport.Price;
			foundInstance.infoKey = airport.Key;
			foundInstance.buyOnce = true;
			foundInstance.era = Era.Pioneers;
			foundInstance.realItem = false;
			foundInstance.title = airport.FullName;
			foundInstance.payType = MarketItemSettings.currency.credits;
			foundInstance.model = defaultAirportPrefab[UnityEngine.Random.Range(0, defaultAirportPrefab.Length)];
			// Existing entries are already in the list, so only new ones are added.
			if (foundInstance != createNew)
			{
				foundInstance.model = defaultAirportPrefab[UnityEngine.Random.Range(0, defaultAirportPrefab.Length)];
				storeItems.Add(foundInstance);
			}
		}
		Debug.LogWarning("All Airports added!");
	}

	private int SortAirportByName(AirportWO a, AirportWO b)
	{
		return a.FullName.CompareTo(b.FullName);
	}

}
