/*
 * Keeps a per-airplane flight log whose open records sit in historyData.currentFlights and whose
 * closed records move to historyFlights. CreateNewFlight closes a plane's open record and opens a
 * fresh one. The Received and Paid calls fill in money values on the plane's open record.
 * PassengerLeaving gathers leaving costs per connection until a flight on that connection is
 * closed. The query methods scan both lists newest-first. Every writing method does nothing unless
 * keepHistory is set, and the queries return what is already recorded.
 */
using System.Collections.Generic;
using UnityEngine;
using JalteVex.Garvavik;

public class HistoryManager : MonoBehaviour {
    #region Game Logic
	// Use this for initialization

    public bool keepHistory;

    /// <summary>
    /// Shared by every method here; it is replaced wholesale by Start and by SetHistoryData.
    /// </summary>
    public HistorySaveData historyData;

	void Start () {
        // Unity runs Start once before the first Update, so data handed to SetHistoryData before
        // then is replaced by this empty object.
        historyData = new HistorySaveData();
    }
	
	// Update is called once per frame
	void Update () {
		
	}

    /// <summary>
    /// Adopts a loaded object as the live history and returns true on every path.
    /// </summary>
    public bool SetHistoryData(HistorySaveData savedHistory)
    {
        historyData = savedHistory;

        // Missing lists become empty ones, because the record and query methods index and Find on
        // them without null checks.
        if (historyData.currentFlights == null)
        {
            historyData.currentFlights = new List<FlightData>();
        }

        if (historyData.historyFlights == null)
        {
            historyData.historyFlights = new List<FlightData>();
        }

        // The leaving-cost table is always reset here rather than kept from the loaded data, so
        // pending costs start from zero.
        historyData.unhappyPassengersByConnectionTable = new Dictionary<string, int>();

        return true;
    }

    /// <summary>
    /// The returned object shares the live currentFlights list rather than copying it, while its
    /// historyFlights and table are the empty defaults from HistorySaveData's initializers.
    /// </summary>
    public HistorySaveData SaveDataWithOnlyCurrentFlights()
    {
        HistorySaveData historyDataShortened = new HistorySaveData();

        historyDataShortened.currentFlights = historyData.currentFlights;
        return historyDataShortened;
    }

    public void CreateNewFlight(AirplaneWO plane)
    {
        if (!keepHistory)
        {
            return;
        }

        // Find returns the first record for this plane, so each plane is expected to have at most
        // one open record at a time.
        FlightData planeFlightData = historyData.currentFlights.Find(
            item => item.airplaneId == plane.ID
        );

        // planeFlightData == null is like a base case and no record should be added
        if (planeFlightData != null)
        {
            // add the unhappy passengers that got shifted to this flight
            string connectionKey = planeFlightData.startAirport + "_" + planeFlightData.destinationAirport;
            // The key is built from the closing record's own route. For example, two
            // PassengerLeaving calls of 5 on A to B leave "A_B" at 10. Closing this plane's A to B
            // record then sets leavingPassengersCost to 10 and zeroes the entry, so later costs go
            // to a later flight.
            if (historyData.unhappyPassengersByConnectionTable.ContainsKey(connectionKey))
            {
                // This overwrites the field rather than adding to it.
                planeFlightData.leavingPassengersCost = historyData.unhappyPassengersByConnectionTable[connectionKey];
                historyData.unhappyPassengersByConnectionTable[connectionKey] = 0;
            }

            // The record moves from the open list to the closed list, so the queries still find
            // it, but later income or cost calls for this plane reach only the new record.
            historyData.historyFlights.Add(planeFlightData);
            historyData.currentFlights.Remove(planeFlightData);
        }

        // create new one
        FlightData newFlightData = new FlightData();
        newFlightData.airplaneId = plane.ID;
        newFlightData.airplaneKey = plane.mySharedInfo.Key;
        newFlightData.startAirport = plane.CurrentConnection.StartKey;
        newFlightData.destinationAirport = plane.CurrentConnection.DestinationKey;
        newFlightData.amountOfPassengers = plane.airplanePassengers.GetPassengerUnits();
        // The record is stamped with the game clock at creation, and the money fields keep their
        // defaults until the Received and Paid calls arrive.
        newFlightData.departureTime = GameTime.GlobalGameTime;

        // The record is appended at the end, so the reverse scans in the query methods meet newer
        // records first.
        historyData.currentFlights.Add(newFlightData);
    }

    private void DebugLastFlight(FlightData planeFlightData)
    {
        // The text is built on every call even though it is logged only at debug level 3 or
        // higher.
        string forDebug =
            "previous flight: " +
            "\nplaneFlightData.airplaneId: " + planeFlightData.airplaneId +
            "\nplaneFlightData.airplaneKey: " + planeFlightData.airplaneKey +
            "\nplaneFlightData.departureTime: " + planeFlightData.departureTime +
            "\nplaneFlightData.startAirport: " + planeFlightData.startAirport +
            "\nplaneFlightData.destinationAirport: " + planeFlightData.destinationAirport +
            "\nplaneFlightData.amountOfPassengers: " + planeFlightData.amountOfPassengers +
            "\nplaneFlightData.income: " + planeFlightData.income +
            "\nplaneFlightData.fuelCost: " + planeFlightData.fuelCost +
            "\nplaneFlightData.maintenanceCost: " + planeFlightData.maintenanceCost +
            "\nplaneFlightData.penaltyCost: " + planeFlightData.penaltyCost +
            "\nplaneFlightData.leavingPassengers: " + planeFlightData.leavingPassengersCost;

        if (DebugMaster.LOGS_LEVEL >= 3)
        {
            Debug.Log(forDebug);
        }
    }

    public void ReceivedIncome(int id, int income)
    {
        if (!keepHistory)
        {
            return;
        }

        // The lookup is by airplane id in the open list only, and when the plane has no open
        // record the call changes nothing.
        FlightData fDatListLast = historyData.currentFlights.Find(
                item => item.airplaneId == id
        );

        if (fDatListLast != null)
        {
            // Income replaces any earlier value on this flight, and so do the maintenance and fuel
            // setters below.
            fDatListLast.income = income;
        }
    }

    public void PaidMaintenance(int id, int maintenanceExpanse)
    {
        if (!keepHistory)
        {
            return;
        }

        FlightData fDatListLast = historyData.currentFlights.Find(
            item => item.airplaneId == id
        );

        if (fDatListLast != null)
        {
            fDatListLast.maintenanceCost = maintenanceExpanse;
        }
    }

    public void PaidFuel(int id, int fuelExpanse)
    {
        if (!keepHistory)
        {
            return;
        }

        FlightData fDatListLast = historyData.currentFlights.Find(
            item => item.airplaneId == id
        );

        if (fDatListLast != null)
        {
            fDatListLast.fuelCost = fuelExpanse;
        }
    }

    public void PaidPenalty(int id, int penaltyExpanse)
    {
        if (!keepHistory)
        {
            return;
        }

        FlightData fDatListLast = historyData.currentFlights.Find(
            item => item.airplaneId == id
        );

        if (fDatListLast != null)
        {
            // Unlike income, fuel and maintenance, penalties add up, so several penalty calls
            // during one flight are summed.
            fDatListLast.penaltyCost += penaltyExpanse;
        }
    }

    public void PassengerLeaving(string startKey, string destinationKey, int leavingCost, float amountOfPassengers)
    {
        if (!keepHistory)
        {
            return;
        }

        // take the penalty costs to the next flight, where they will get paid
            string connectionKey = startKey + "_" + destinationKey;

            // Costs add up per connection until CreateNewFlight closes a record on that route and
            // moves the total into it.
            if (historyData.unhappyPassengersByConnectionTable.ContainsKey(connectionKey)){
                historyData.unhappyPassengersByConnectionTable[connectionKey] += leavingCost;
            } else {
                historyData.unhappyPassengersByConnectionTable.Add(connectionKey, leavingCost);
            }
    }


    /// <summary>
    /// Matching is on airplaneKey, so records of every plane that shares the key are returned, up
    /// to numberOfEntries. A negative count throws ArgumentOutOfRangeException from the List
    /// constructor.
    /// </summary>
    public List<FlightData> GetHistoryByPlaneKey(string key, int numberOfEntries = 10) {
        List<FlightData> planeList = new List<FlightData>(numberOfEntries);
        // Starting at Count and pre-decrementing visits the last index first; an empty list gives
        // -1 and the loop is skipped.
        int i = historyData.currentFlights.Count;
        while (--i > -1) {
            if (historyData.currentFlights[i].airplaneKey == key) {
                planeList.Add(historyData.currentFlights[i]);
                // With numberOfEntries of 0, Count is at least 1 after an add, so this never
                // matches and every matching record is returned.
                if (planeList.Count == numberOfEntries) {
                    break;
                }
            }
        }
        // When the open list already filled the quota, i becomes 0, and --i then gives -1, which
        // skips the history scan. With 3 open matches out of 10, the history is scanned from its
        // newest end for up to 7 more.
        i = planeList.Count < numberOfEntries ? historyData.historyFlights.Count : 0;
        while (--i > -1) {
            if (historyData.historyFlights[i].airplaneKey == key) {
                planeList.Add(historyData.historyFlights[i]);
                if (planeList.Count == numberOfEntries) {
                    break;
                }
            }
        }
        return planeList;
    }

    /// <summary>
    /// Same two-stage newest-first scan as GetHistoryByPlaneKey, matching on airplaneId.
    /// </summary>
    public List<FlightData> GetHistoryByPlaneId(int key, int numberOfEntries = 10)
    {
        List<FlightData> planeIndexList = new List<FlightData>(numberOfEntries);
        int i = historyData.currentFlights.Count;
        while (--i > -1)
        {
            if (historyData.currentFlights[i].airplaneId == key)
            {
                planeIndexList.Add(historyData.currentFlights[i]);
                if (planeIndexList.Count == numberOfEntries)
                {
                    break;
                }
            }
        }
        i = planeIndexList.Count < numberOfEntries ? historyData.historyFlights.Count : 0;
        while (--i > -1)
        {
            if (historyData.historyFlights[i].airplaneId == key)
            {
                planeIndexList.Add(historyData.historyFlights[i]);
                if (planeIndexList.Count == numberOfEntries)
                {
                    break;
                }
            }
        }
        return planeIndexList;
    }

    /// <summary>
    /// Matches on the departure airport key, so results mix every plane and route that leaves from
    /// it.
    /// </summary>
    public List<FlightData> GetHistoryByStartAirport(string key, int numberOfEntries = 10)
    {
        List<FlightData> planeList = new List<FlightData>(numberOfEntries);
        int i = historyData.currentFlights.Count;
        while (--i > -1)
        {
            if (historyData.currentFlights[i].startAirport == key)
            {
                planeList.Add(historyData.currentFlights[i]);
                if (planeList.Count == numberOfEntries)
                {
                    break;
                }
            }
        }
        i = planeList.Count < numberOfEntries ? historyData.historyFlights.Count : 0;
        while (--i > -1)
        {
            if (historyData.historyFlights[i].startAirport == key)
            {
                planeList.Add(historyData.historyFlights[i]);
                if (planeList.Count == numberOfEntries)
                {
                    break;
                }
            }
        }
        return planeList;
    }

    /// <summary>
    /// Matches on the arrival airport key and uses the same quota and scan order as the other
    /// queries.
    /// </summary>
    public List<FlightData> GetHistoryByDestinationAirport(string key, int numberOfEntries = 10)
    {
        List<FlightData> planeList = new List<FlightData>(numberOfEntries);
        int i = historyData.currentFlights.Count;
        while (--i > -1)
        {
            if (historyData.currentFlights[i].destinationAirport == key)
            {
                planeList.Add(historyData.currentFlights[i]);
                if (planeList.Count == numberOfEntries)
                {
                    break;
                }
            }
        }
        i = planeList.Count < numberOfEntries ? historyData.historyFlights.Count : 0;
        while (--i > -1)
        {
            if (historyData.historyFlights[i].destinationAirport == key)
            {
                planeList.Add(historyData.historyFlights[i]);
                if (planeList.Count == numberOfEntries)
                {
                    break;
                }
            }
        }
        return planeList;
    }

    /// <summary>
    /// Both airport keys must match, so a return trip B to A is not included in a query for A to B.
    /// </summary>
    public List<FlightData> GetHistoryByConnection(string startKey, string destinationKey, int numberOfEntries = 10)
    {
        List<FlightData> planeList = new List<FlightData>(numberOfEntries);
        int i = historyData.currentFlights.Count;
        while (--i > -1)
        {
            if (historyData.currentFlights[i].startAirport == startKey
            && historyData.currentFlights[i].destinationAirport == destinationKey)
            {
                planeList.Add(historyData.currentFlights[i]);
                if (planeList.Count == numberOfEntries)
                {
                    break;
                }
            }
        }
        i = planeList.Count < numberOfEntries ? historyData.historyFlights.Count : 0;
        while (--i > -1)
        {
            if (historyData.historyFlights[i].startAirport == startKey
            && historyData.historyFlights[i].destinationAirport == destinationKey)
            {
                planeList.Add(historyData.historyFlights[i]);
                if (planeList.Count == numberOfEntries)
                {
                    break;
                }
            }
        }
        return planeList;
    }

    /// <summary>
    /// Gives the same result as GetHistoryByPlaneId for the same arguments: current matches newest
    /// first, then history matches, up to numberOfEntries.
    /// </summary>
    public List<FlightData> GetHistoryByAirplaneId(int id, int numberOfEntries = 10)
    {
        List<FlightData> planeList = new List<FlightData>(numberOfEntries);
        int i = historyData.currentFlights.Count;
        while (--i > -1)
        {
            if (historyData.currentFlights[i].airplaneId == id)
            {
                planeList.Add(historyData.currentFlights[i]);
                if (planeList.Count == numberOfEntries)
                {
                    break;
                }
            }
        }
        i = planeList.Count < numberOfEntries ? historyData.historyFlights.Count : 0;
        while (--i > -1)
        {
            if (historyData.historyFlights[i].airplaneId == id)
            {
                planeList.Add(historyData.historyFlights[i]);
                if (planeList.Count == numberOfEntries)
                {
                    break;
                }
            }
        }
        return planeList;
    }
    #endregion
}
