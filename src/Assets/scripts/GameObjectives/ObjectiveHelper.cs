/*
 * Read-only queries over the shared world state in AMCore.Instance (world data, inventory and
 * store) that objective checks use to find or count connections, airplanes, buildings and
 * airports. The connection getters gather ConnectionData from one airport or from all of them and
 * pass it through FilterConnections. That method selects connections by distance class, or by the
 * over-time money and popularity classifications from GameStatsHelper. Every building getter ends
 * in the AirportWO overload, which drops disposed entities and matches entity types. The airplane
 * getters treat the string "all" as "no key filter" and count world airplanes, optionally adding
 * inventory entries. Array results are built with ToArray, so callers hold separate arrays rather
 * than the world lists.
 */
using System.Collections.Generic;
using System.Linq;
using System;

/// <summary> Holds various functions </summary>
public static class ObjectiveHelper
{
    //----------
    // Connections
    //----------
    /// <summary> Gets all connections </summary>
	public static ConnectionData[] GetConnections(ObjectiveConnectionsType type)
	{
        // Connections from every airport are concatenated in world order with no de-duplication,
        // so the result holds one entry per stored ConnectionData.
        List<AirportWO> airports = AMCore.Instance.worldData.airports;
        List<ConnectionData> connections = new List<ConnectionData>();
        foreach (AirportWO ap in airports)
        {
            connections.AddRange(ap.Connections);
        }
        return FilterConnections(type, connections);
	}

    /// <summary> Gets all connections from a single airport </summary>
    public static ConnectionData[] GetConnections(ObjectiveConnectionsType type, string airportKey)
    {
        // Takes the first airport whose Key matches. An unknown key yields an empty array rather
        // than null, so callers can read Length directly.
        AirportWO airport = AMCore.Instance.worldData.airports.Find(item => item.Key == airportKey);
        if (airport == null)
        {
            return new ConnectionData[0];
        }
        return FilterConnections(type, airport.Connections);
    }

    /// <summary> Gets whether or not any connection exists from airport A to B </summary>
    public static bool GetConnections(ObjectiveConnectionsType type, string airportKey1, string airportKey2)
    {
        AirportWO airport1 = AMCore.Instance.worldData.airports.Find(item => item.Key == airportKey1);
        AirportWO airport2 = AMCore.Instance.worldData.airports.Find(item => item.Key == airportKey2);

        // Only connections stored on airport1 are searched. An unknown airportKey1 gives an empty
        // set and therefore false.
        ConnectionData[] outboundConnections;
        if (airport1 == null)
        {
            outboundConnections = new ConnectionData[0];
        }
        else
        {
            outboundConnections = FilterConnections(type, airport1.Connections);
        }

        bool hasOutboundConnection = false;
        // The loop does not stop at the first match. The result is true if any filtered connection
        // has a DestinationKey equal to airportKey2. For example, with type longHaul, an airport A
        // holding only a short-haul link to B gives false.
        for (int i = 0; i < outboundConnections.Length; i++)
        {
            if (outboundConnections[i].DestinationKey == airportKey2)
            {
                hasOutboundConnection = true;
            }
        }

        return hasOutboundConnection;
    }

    /// <summary> Gets whether or not any connection exists from airport A to B </summary>
    public static bool GetConnectionByPopulartityPoints(int requiredPoints, string airportKeyA, string airportKeyB)
    {
        // A connection qualifies in either direction: A and B must each be its start or its
        // destination, and it needs at least requiredPoints popularity points. For example, with
        // requiredPoints 50, a B-to-A connection with 60 points counts and one with 40 does not.
        // When A equals B, any connection touching A qualifies.
        List<ConnectionData> connections = new List<ConnectionData>();
        foreach (AirportWO airport in AMCore.Instance.worldData.airports)
        {
            connections.AddRange(airport.Connections.FindAll(item => ((item.StartKey == airportKeyA || item.DestinationKey == airportKeyA) && (item.StartKey == airportKeyB || item.DestinationKey == airportKeyB) && item.PopularityPoints >= requiredPoints)));
        }

        return connections.Count > 0;
    }
	
	/// <summary>
	/// The all type returns a copy of the whole list, and the three haul types match on
	/// DistanceClass. The money and popularity types keep connections whose over-time
	/// classification falls in the two named bands. Any other enum value returns null, unlike the
	/// empty arrays returned elsewhere.
	/// </summary>
	private static ConnectionData[] FilterConnections(ObjectiveConnectionsType type, List<ConnectionData> connections)
	{
        // Scratch list for the classification cases. Each case clears it before use and returns
        // its own array copy.
        List<ConnectionData> tempList = new List<ConnectionData>();

        switch(type)
		{
            case ObjectiveConnectionsType.all:
                return connections.ToArray();

            case ObjectiveConnectionsType.shortHaul:
                return connections.FindAll(item => item.DistanceClass == DistanceClassification.shortHaul).ToArray();

            case ObjectiveConnectionsType.mediumHaul:
                return connections.FindAll(item => item.DistanceClass == DistanceClassification.mediumHaul).ToArray();

            case ObjectiveConnectionsType.longHaul:
                return connections.FindAll(item => item.DistanceClass == DistanceClassification.longHaul).ToArray();

            case ObjectiveConnectionsType.moneyMaking:
                tempList.Clear();
                foreach (ConnectionData conn in connections)
                {
                    MoneyMakingClassification classification = GameStatsHelper.GetOverTime_ConnnectionMoneyMaking(conn);
                    if (classification == MoneyMakingClassification.profitable || classification == MoneyMakingClassification.goldMine)
                    {
                        tempList.Add(conn);
                    }
                }
                return tempList.ToArray();

            case ObjectiveConnectionsType.moneyLosing:
                tempList.Clear();
                foreach (ConnectionData conn in connections)
                {
                    MoneyMakingClassification classification = GameStatsHelper.GetOverTime_ConnnectionMoneyMaking(conn);
                    if (classification == MoneyMakingClassification.costly || classification == MoneyMakingClassification.ruinous)
                    {
                        tempList.Add(conn);
                    }
                }
                return tempList.ToArray();

            case ObjectiveConnectionsType.relativePopular:
                tempList.Clear();
                foreach (ConnectionData conn in connections)
                {
                    PopularityClassification classification = GameStatsHelper.GetOverTime_ConnectionPopularity(conn);
                    if (classification == PopularityClassification.beloved || classification == PopularityClassification.popular)
                    {
                        tempList.Add(conn);
                    }
                }
                return tempList.ToArray();

            case ObjectiveConnectionsType.relativeUnpopular:
                tempList.Clear();
                foreach (ConnectionData conn in connections)
                {
                    PopularityClassification classification = GameStatsHelper.GetOverTime_ConnectionPopularity(conn);
                    if (classification == PopularityClassification.unpopular || classification == PopularityClassification.unwanted)
                    {
                        tempList.Add(conn);
                    }
                }
                return tempList.ToArray();

            default:
                return null;
		}
	}
	
	//----------
	// Airplanes
	//----------
	/// <summary> Gets airplanes that have been repaired </summary>
	public static AirplaneWO[] GetRepairedAirplanes(float fromTimeStamp)
	{
		List<AirplaneWO> airplanes = new List<AirplaneWO>();
		
		List<AirplaneWO> originalList = AMCore.Instance.worldData.airplanes;
		
		foreach(AirplaneWO item in originalList)
		{
			// An airplane is kept when its repair history reports at least one time stamp for
			// fromTimeStamp. A null result is treated as no repairs.
			FieldTimeStamp[] timeStamps = item.repairedHealthHistory.GetTimeStamps(fromTimeStamp);
			
			if(timeStamps != null && timeStamps.Length > 0)
			{
				airplanes.Add(item);
			}
		}
		
		return airplanes.ToArray();
	}
	
	//----------
	// Buildings
	//----------
	/// <summary> Gets all buildings of certain types from all owned airports </summary>
	public static AirportEntityWO[] GetBuildings(AirportEntityType[] types)
	{
        List<AirportEntityWO> buildings = new List<AirportEntityWO>();

        List<AirportWO> airports = AMCore.Instance.worldData.airports;

        // Only airports with Owned true are searched. Each one is handed to the AirportWO
        // overload, so disposed entities are skipped here too.
        List<AirportWO> ownedAirports = AMCore.Instance.worldData.airports.FindAll(item => item.Owned == true);

        foreach (AirportWO ap in ownedAirports)
        {
            foreach (AirportEntityWO entity in GetBuildings(ap, types))
            {
                buildings.Add(entity);
            }
        }

        return buildings.ToArray();
	}
	
    /// <summary> Gets all buildings of certain types from certain airports </summary>
	public static AirportEntityWO[] GetBuildings(string airportKey, AirportEntityType[] types)
	{
        AirportWO airport = AMCore.Instance.worldData.airports.Find(item => item.Key == airportKey);

        // Unknown keys are logged and give an empty array, so objective code can take Length
        // without a null check.
        if (airport == null)
        {
            Utils.Log("Airport not found", UtilsLogUser.all);
            return new AirportEntityWO[0];
        }

        return GetBuildings(airport, types);
	}

    /// <summary> Gets all buildings of certain types from certain airports </summary>
    public static AirportEntityWO[] GetBuildings(AirportWO airport, AirportEntityType[] types)
    {
        if (airport == null)
        {
            return new AirportEntityWO[0];
        }
        List<AirportEntityWO> allEntities = airport.GetAllAirportEntities();
        // Copies the types into a list for Contains. An entity is kept only if it is not disposed
        // and its myData type is in the list, so an empty types array returns nothing.
        List<AirportEntityType> typeList = new List<AirportEntityType>(types);
        return allEntities.FindAll(item => item.isDisposed == false && typeList.Contains(item.myData.airportEntityType)).ToArray();
    }

    /// <summary>
    /// Returns the matching entities from owned airports that each hold at least numEntityOnAirport
    /// of them, and reports those airports through parentAirports. For example, with a threshold of
    /// 2, owned airport X with 3 matches and Y with 1 give parentAirports [X] and X's 3 entities;
    /// Y's entity is left out. A threshold of 0 or less includes every owned airport.
    /// </summary>
    public static AirportEntityWO[] GetBuildings(AirportEntityType[] types, out AirportWO[] parentAirports, int numEntityOnAirport = 1)
    {
        List<AirportEntityWO> allEntities = new List<AirportEntityWO>();
        List<AirportWO> ownedAirports = AMCore.Instance.worldData.airports.FindAll(item => item.Owned == true);

        List<AirportWO> parentAirportsOutput = new List<AirportWO>();

        foreach (AirportWO ap in ownedAirports)
        {
            AirportEntityWO[] airportEntitiesOfCertainTypes = GetBuildings(ap, types);
            if (airportEntitiesOfCertainTypes.Length >= numEntityOnAirport)
            {
                parentAirportsOutput.Add(ap);
                allEntities.AddRange(airportEntitiesOfCertainTypes);
            }
        }
        parentAirports = parentAirportsOutput.ToArray();
        return allEntities.ToArray();
    }
	
	//--------
	// Airport
	//--------
	/// <summary> Gets a (owned) airportWO from key </summary>
	public static AirportWO GetAirport(string airportKey, bool Owned = false)
	{
		// Owned is matched exactly, so with the default false only an unowned airport is found;
		// pass true to find an owned one. Returns null when nothing matches.
		return AMCore.Instance.worldData.airports.Find(item => item.Key == airportKey && item.Owned == Owned);
	}

    public static AirportWO[] GetAirport(bool Owned = true)
    {
        List<AirportWO> airports = AMCore.Instance.worldData.airports.FindAll(item => item.Owned == Owned);
        return airports.ToArray();
    }

    /// <summary>
    /// True when the airports form a chain in which each one holds a connection whose destination
    /// is the airport listed before it. Fewer than two keys give false. Keys with no airport are
    /// dropped before chaining, so A, missing, C checks only C to A. If at most one key resolves,
    /// the loop never runs and the result is true.
    /// </summary>
    public static bool CheckConnectedAirports(params string[] airportKeys) 
    {
        if(airportKeys == null || airportKeys.Length <= 1)
        {
            return false;
        }

        List<string> keyCheck = new List<string>(airportKeys);
        List<AirportWO> airports = new List<AirportWO>();

        foreach (string key in airportKeys)
        {
            AirportWO ap = AMCore.Instance.worldData.airports.Find(item => item.Key == key);
            if (ap != null)
            {
                airports.Add(ap);
            }
        }

        int numAirports = airports.Count;

        for(int i = 1; i < numAirports; i++)
        {         
            string airprotKeyToFind = airports[i - 1].Key;
            // Direction matters: for keys A, B this looks on B for a connection pointing to A.
            ConnectionData existingConnection = airports[i].Connections.Find(item => item.DestinationKey == airprotKeyToFind);

            if (existingConnection == null)
            {
                return false;
            }
        }

        return true;
    }

    //--------
	// Airplanes
	//--------
	/// <summary> Gets the number of airplanes with a key, optionally including those in the inventory </summary>
    public static int GetAirplanes(string airplaneKey = "all", bool inAir = true) 
    {
        int totalAirplanes = 0;
        // "all" disables the key filter. Any other value must equal an airplane's Key exactly.
        if (airplaneKey == "all")
        {
            totalAirplanes = AMCore.Instance.worldData.airplanes.ToArray().Length;
        }
        else
        {
            totalAirplanes = AMCore.Instance.worldData.airplanes.FindAll(item => item.Key == airplaneKey).ToArray().Length;
        }

        // With inAir false, inventory entries are added, each compared to the key as a string. For
        // example, 3 world planes of key K plus 2 K entries in inventory give 3 with inAir true
        // and 5 with inAir false.
        if (inAir != true)
        {
            if (airplaneKey == "all")
            {
                totalAirplanes += AMCore.Instance.inventoryData.Airplanes.Count;
            }
            else
            {
                totalAirplanes += AMCore.Instance.inventoryData.Airplanes.FindAll(item => item == airplaneKey).ToArray().Length;
            }
        }

        return totalAirplanes;
    }

    public static AirplaneWO[] GetAirplanesByState(AirplaneState airplaneState, string airplaneKey = "all")
    {
        // With "all" the world list itself is filtered. FindAll still builds a separate result
        // list.
        List<AirplaneWO> tempList = (airplaneKey == "all") ? AMCore.Instance.worldData.airplanes : AMCore.Instance.worldData.airplanes.FindAll(item => item.Key == airplaneKey);

        return tempList.FindAll(item => item.State == airplaneState).ToArray();
    }

    public static AirplaneWO[] GetAirplanesByStateAndMoneyMaking(MoneyMakingClassification moneyMakingClass, string airplaneKey = "all")
    {
        // The key filter is optional. An airplane is then kept only when its over-time
        // money-making classification equals moneyMakingClass exactly; the airplane's State is not
        // consulted.
        List<AirplaneWO> tempList = (airplaneKey == "all") ? AMCore.Instance.worldData.airplanes : AMCore.Instance.worldData.airplanes.FindAll(item => item.Key == airplaneKey);

        List<AirplaneWO> tmpOtherList = new List<AirplaneWO>();
        foreach (AirplaneWO ap in tempList)
        {
            if (GameStatsHelper.GetOverTime_AirplaneMoneyMaking(ap) == moneyMakingClass)
            {
                tmpOtherList.Add(ap);
            }
        }

        return tmpOtherList.ToArray();
    }

    public static AirplaneWO GetAirplanesByIsSelected()
    {
        // Returns the first airplane whose component exists and is selected, or null. Airplanes
        // without a component are skipped.
        return AMCore.Instance.worldData.airplanes.Find(item => item.myComponent != null && item.myComponent.isSelected);
    }

    public static AirplaneWO[] GetAirplanesByDestinations(string AirportKeyA, string AirportKeyB)
    {
        // Both keys must appear in DestinationKeys, in any order. When A equals B, one occurrence
        // is enough.
        List<AirplaneWO> airplanes = AMCore.Instance.worldData.airplanes.FindAll(item => item.DestinationKeys.Contains(AirportKeyA) && item.DestinationKeys.Contains(AirportKeyB));
        return airplanes.ToArray();
    }

    public static int TotalAirplanes(string airplaneKey = "all")
	{
        // Always sums inventory airplanes and airplanes already in the world. For a specific key,
        // the inventory count comes from GetAmountForKey with the Airplanes store type. For
        // example, 2 in inventory and 4 in the world give 6.
        int firstAirplanes = (airplaneKey == "all") ? AMCore.Instance.inventoryData.Airplanes.Count : AMCore.Instance.inventoryData.GetAmountForKey(airplaneKey, AEStoreItemType.Airplanes);

        int newAirplanes = (airplaneKey == "all") ? AMCore.Instance.worldData.airplanes.Count : AMCore.Instance.worldData.airplanes.FindAll(item => item.Key == airplaneKey).Count;

        return firstAirplanes + newAirplanes;
	}

    public static int BoughtAirplane(string airplaneKey = "all")
        {
        List<string> planesBought = new List<string>();

        // With "all", each bought item is counted once per shared-info airplane entry with the
        // same Key, so purchases that are not airplanes are ignored. With a specific key, every
        // occurrence in BoughtItems counts, so repeated purchases add up.
        if (airplaneKey == "all")
        {
            foreach (string AP in AMCore.Instance.store.manager.BoughtItems)
            {
                foreach (AirplaneSharedInfo plane in AMCore.Instance.libraries.sharedInfo.AirplanesSharedInfo)
                {
                    if (plane.Key == AP)
                    {
                        planesBought.Add(AP);
                    }
                }
            }
        }
        else
        {
            foreach (string AP in AMCore.Instance.store.manager.BoughtItems)
            {
                if (AP == airplaneKey)
                {
                    planesBought.Add(AP);
                }
            }
        }

        if (planesBought != null)
        {
            return planesBought.Count;
        }
        else
        {
            return 0;
        }
    }
}
