/*
 * Holds the world's airports, airplanes and passengers, and reaches terminals, gates and airport
 * entities only through each airport. InitAllWorldObjects repairs IDs first, then calls Init from
 * parents down to children, and runs the state helpers last. The lookups walk this tree in a fixed
 * order and return the first match by ID or key. CheckWorldObjectIntegrity shares WorldObject's
 * static ID counter and recycle queue, so it has to run before any Init that hands out new IDs.
 * The ContextMenu methods bulk-edit or log the data from the component's inspector menu.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using JalteVex.Garvavik;
using UnityEngine.SocialPlatforms.Impl;


[System.Serializable]
public class WorldData : MonoBehaviour
{
    
    #region variables
    /// <summary>
    /// Root lists. Terminals, gates and airport entities are nested inside each airport, so every
    /// walk over the world goes airport, then terminal, then gate.
    /// </summary>
    [SerializeField][Savable]
    public List<AirplaneWO> airplanes;
    
    [Savable]
    [SerializeField]
    public List<AirportWO> airports;

    [SerializeField]
    [Savable]
    public List<PassengerWO> passengers;

	#endregion
	
	#region persistant functions

    // ===================

    public void InitAllWorldObjects()
    {
        // This call has to come first. It rebuilds WorldObject.IDRecycle and sets
        // WorldObject.IDinc, and WorldObject.Init gives any object still at ID -1 an ID from those
        // two. Without it, a fresh ID could equal one that is already held.
        CheckWorldObjectIntegrity();
        
        foreach (AirportWO airport in airports)
        {
            // Parents are initialised before their children: the airport, then its terminals and
            // their gates, then its entities.
            airport.Init();

            foreach (TerminalWO terminal in airport.Terminals)
            {
                terminal.Init();

                foreach (GateWO gate in terminal.Gates)
                {
                    gate.Init();
                }
            }

            foreach (AirportEntityWO entity in airport.Entities)
            {
                entity.Init();
            }
        }

        // Airplanes and passengers come after all airports. State maintenance runs only after
        // every object has had Init called.
        foreach (AirplaneWO airplane in airplanes)
        {
            airplane.Init();
        }

        foreach (PassengerWO passener in passengers)
        {
            passener.Init();
        }
        
        // Syncro's statemachine (if flight is complete but plane is not at home airport, call according remote function)
        PerformAllStatemachineMaintenance();
    }

    
    /// <summary>
    /// The four helpers run in a fixed order inside one try block. An exception in one skips the
    /// helpers after it. The error is logged when the log level allows it and is not rethrown.
    /// </summary>
    public void PerformAllStatemachineMaintenance()
    {
        try
        {
            AirplanesStateHelper.PerformStatemachineMaintenance(false);

            AirportsStateHelper.PerformStatemachineMaintenance();

            AirportEntitiesStateHelper.PerformStatemachineMaintenance();

            PassengersStateHelper.PerformStatemachineMaintenance();
        }
        catch (System.Exception error)
        {
            if(DebugMaster.LOGS_LEVEL >= DebugMaster.LogsLevel.Errors)
                Debug.LogError(error.Message + error.StackTrace);
        }
    }


    public void SetSaveData(WorldData savedWorldData)
    {
        // The saved data is the first argument and this instance is the second.
        WorldObjectHelper.MergeWorldData(savedWorldData, this);
    }

	#endregion

    #region GETTERS

    /// <summary>
    /// Linear search that returns the first airport whose Key equals the argument, or null when
    /// none does, as List.Find does.
    /// </summary>
    public AirportWO GetAirportByKey(string Key)
    {
        return airports.Find((item) => item.Key == Key);
    }

    

    /// <summary>
    /// Searches only objects that hold a passenger queue: airplanes first, then each airport, its
    /// terminals and their gates, with each list walked from the end. With duplicate IDs the first
    /// hit in that order wins, so an airplane shadows an airport that has the same ID. Airport
    /// entities and passengers are never matched, and null is returned when nothing matches.
    /// </summary>
    public IPassengersQueueWO GetPassengersQueueByID(int ID)
    {
        int i;
        // The pre-decrement in --i > -1 visits Count-1 down to 0 and skips an empty list.
        for (i = airplanes.Count; --i > -1;)
        {
            if (airplanes[i].ID == ID)
                return airplanes[i];
        }

        for (i = airports.Count; --i > -1;)
        {
            AirportWO airport = airports[i];
            if (airport.ID == ID) return airport;

            for (int j = airport.Terminals.Count; --j > -1; )
            {
                TerminalWO terminal = airport.Terminals[j];
                if (terminal.ID == ID) return terminal;

                for (int k = terminal.Gates.Count; --k > -1; )
                {
                    if (terminal.Gates[k].ID == ID)
                        return terminal.Gates[k];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Same walk as GetPassengersQueueByID, plus each airport's entities after its terminals.
    /// Passengers are checked last and only when searchPassengers is true, and that list is
    /// searched front to back with Find.
    /// </summary>
    public WorldObject GetWorldObjectByID(int ID, bool searchPassengers = false)
    {
        int i;
        for (i = airplanes.Count; --i > -1; )
        {
            if (airplanes[i].ID == ID)
                return airplanes[i];
        }

        for (i = airports.Count; --i > -1;)
        {
            AirportWO airport = airports[i];
            if (airport.ID == ID) return airport;

            for (int j = airport.Terminals.Count; --j > -1; )
            {
                TerminalWO terminal = airport.Terminals[j];
                if (terminal.ID == ID) return terminal;

                for (int k = terminal.Gates.Count; --k > -1; )
                {
                    if (terminal.Gates[k].ID == ID)
                        return terminal.Gates[k];
                }
            }

            for (int j = airport.Entities.Count; --j > -1; )
            {
                if (airport.Entities[j].ID == ID)
                    return airport.Entities[j];
            }
        }

        // passenger search is optional, so it is added here seperatly
        if (searchPassengers)
            return passengers.Find((item) => item.ID == ID);

        return null;
    }

    public List<WorldObject> GetAllWorldObjects()
    {
        // Flattens the whole tree into one list: airports, airplanes and passengers first, then
        // for each airport its entities, its terminals and all their gates. The capacity covers
        // only the root lists, so the list grows as nested objects are added. Null entries are
        // copied as they are.
        List<WorldObject> allObjects = new List<WorldObject>(airports.Count + airplanes.Count + passengers.Count);

        allObjects.AddRange(airports.ToArray());
        allObjects.AddRange(airplanes.ToArray());
        allObjects.AddRange(passengers.ToArray());

        foreach (AirportWO airport in airports)
        {
            allObjects.AddRange(airport.Entities.ToArray());
            allObjects.AddRange(airport.Terminals.ToArray());

            foreach (TerminalWO terminal in airport.Terminals)
            {
                allObjects.AddRange(terminal.Gates.ToArray());
            }
        }

        return allObjects;
    }

    // everything that has PassengerQueue
    public IPassengersQueueWO[] GetAllPassengersQueueWorldObjects()
    {
        // Holds the same set of objects that GetPassengersQueueByID searches, in
        // airplane-then-airport order, walked front to back. Keep the two methods in step when
        // another queue holder is added.
        List<IPassengersQueueWO> allPassengerContainers = new List<IPassengersQueueWO>(airports.Count + airplanes.Count);
        
        foreach (AirplaneWO plane in airplanes)
        {
            allPassengerContainers.Add(plane);
        }

        foreach (AirportWO airport in airports)
        {
            allPassengerContainers.Add(airport);

            foreach (TerminalWO terminal in airport.Terminals)
            {
                allPassengerContainers.Add(terminal);

                foreach (GateWO gate in terminal.Gates)
                {
                    allPassengerContainers.Add(gate);
                }
            }
        }

        return allPassengerContainers.ToArray();
    }

    /// <summary>
    /// Returns the first gate with that ID in airport-then-terminal order, or null. Unlike
    /// GetWorldObjectByID, it searches from the front.
    /// </summary>
    public GateWO GetGateByID(int gateID)
    {
        foreach (AirportWO airport in airports)
        {
            foreach (TerminalWO terminal in airport.Terminals)
            {
                GateWO gate = terminal.Gates.Find((item) => item.ID == gateID);
                if (gate != null)
                    return gate;
            }
        }

        return null;
    }

    public List<ConnectionData> GetAllConnections()
    {
        // Each airport keeps its own outgoing connections, so the result is grouped by the airport
        // that owns them.
        List<ConnectionData> allConnections = new List<ConnectionData>();

        foreach (AirportWO airport in airports)
        {
            allConnections.AddRange(airport.Connections);
        }

        return allConnections;
    }

    /// <summary>
    /// Both outputs are null if either key matches no airport. Otherwise each direction is looked
    /// up on its own in the origin airport's Connections by DestinationKey. So if A links to B but
    /// B has no link back, connectionAB is set and connectionBA is null.
    /// </summary>
    public void GetConnectionsByKeys(string airportKeyA, string airportKeyB, out ConnectionData connectionAB, out ConnectionData connectionBA)
    {
        AirportWO airportA = airports.Find((item) => item.Key == airportKeyA);
        AirportWO airportB = airports.Find((item) => item.Key == airportKeyB);
        if (airportA == null || airportB == null)
        {
            connectionAB = null;
            connectionBA = null;
            return;
        }
        
        connectionAB = airportA.Connections.Find((item) => item.DestinationKey == airportKeyB);
        connectionBA = airportB.Connections.Find((item) => item.DestinationKey == airportKeyA);
    }

    /// <summary>
    /// The result follows the order of Keys. Unknown keys are dropped, and a key given twice yields
    /// its airport twice. Null items in airports are skipped by the predicate.
    /// </summary>
    public AirportWO[] GetAirportsFromKeys(string[] Keys)
    {
        List<AirportWO> allAirports = new List<AirportWO>();
        foreach (string key in Keys)
        {
            AirportWO airport = airports.Find((item) => item != null && item.Key == key);
            if (airport != null) allAirports.Add(airport);
        }
        return allAirports.ToArray();
    }

    // stock function for WO by transform
    private WorldObject findWOByTransformInList(IEnumerable list, Transform lookFor)
    {
        // Returns the first object whose component transform is lookFor, or whose
        // GameObjectHelper.GetAllChildren result contains lookFor. Objects without a component are
        // skipped. The foreach casts each item to WorldObject, so a list of another type throws
        // InvalidCastException.
        foreach (WorldObject item in list)
        {
            IWorldObjectComponent comp = item.GetMyComponent();
            if (comp == null) continue;

            if (comp.GetTransform() == lookFor) return item;

            Transform[] allChildren = GameObjectHelper.GetAllChildren(comp.GetTransform());
            foreach (Transform child in allChildren)
            {
                if (child == lookFor) return item;
            }
        }

        return null;
    }

    #endregion
    
    #region INTEGRITY

    /// <summary>
    /// Recomputes the static ID state from the current world. It clears IDRecycle, gives one holder
    /// of each repeated ID a fresh ID above the highest seen, queues every gap between used IDs for
    /// reuse, and sets IDinc one past the highest ID. It returns false whenever a duplicate was
    /// found, even after renumbering. Null entries raise the error count but do not make the result
    /// false.
    /// </summary>
    [ContextMenu("Check WorldObject Integrity")]
    public bool CheckWorldObjectIntegrity(bool printLogs = true)
    {
        float timeIs = Time.realtimeSinceStartup;

        // clear IDs -> prepare for recollect
        Queue<int> recycleQueue = WorldObject.IDRecycle;
        recycleQueue.Clear();

        List<int> foundDuplicates = new List<int>();
        bool integrityIsOk = true;
        int highestID = 0;
        int errorsFound = 0;
        int errorsFixed = 0;

        List<WorldObject> woList = GetAllWorldObjects();

        // sort by ID's
        int[] idArray = new int[woList.Count];
        {
            // stock IDs
            int length = woList.Count;
            // Fills idArray from the end. A null entry is counted as an error, and its slot keeps
            // the default 0, which then sorts in as ID 0.
            while (--length > -1)
            {
                if (woList[length] == null)
                {
                    errorsFound++;
                    continue;
                }
                idArray[length] = woList[length].ID;
            }
            
            // sort by IDs
            System.Array.Sort<int>(idArray, (ID1, ID2) => ID1.CompareTo(ID2));
        }

        // look for duplicate and vacant IDs
        int sortedArrayLength = idArray.Length;
        // Compares every pair once, since j only runs above i. Each equal pair adds one error, so
        // three objects sharing ID 5 give three errors but only one entry in foundDuplicates.
        for (int i = sortedArrayLength; --i > -1; )
        {
            int checkAgainst = idArray[i];
            // highestID stays 0 when the world is empty or all IDs are negative.
            highestID = System.Math.Max(checkAgainst, highestID);

            for (int j = sortedArrayLength; --j > i; )
            {
                // do not compare with self!
                if (i == j) continue;

                int otherID = idArray[j];

                // check matches
                if (checkAgainst == otherID)
                {
                    if(!foundDuplicates.Contains(checkAgainst))
                        foundDuplicates.Add(checkAgainst);

                    errorsFound++;

                    integrityIsOk = false;

                    if (printLogs && DebugMaster.LOGS_LEVEL >= DebugMaster.LogsLevel.Warnings)
                            Debug.LogWarning("Error " + checkAgainst + " : " + woList[i].GetType().Name + " - " + woList[j].GetType().Name);
                }
            }
        }

        // assign new numbers to object with IDs for problems (if problems found)
        if (foundDuplicates.Count > 0)
        {
            // look for each ID that still has objects assigned!
            int length = foundDuplicates.Count;
            // For each duplicated ID, GetWorldObjectByID (passengers included) returns the first
            // holder in its search order, and only that object is moved to ++highestID. Example:
            // the highest ID is 40 and two objects share ID 7; the one found first becomes 41 and
            // the other keeps 7.
            while (--length > -1)
            {
                // search for objects with ID
                WorldObject faultyObject = GetWorldObjectByID(foundDuplicates[length], true);
                if (faultyObject != null)
                {
                    // update highest found ID
                    faultyObject.SetID(++highestID);
                    errorsFixed++;
                }
            }
        }

        // search ID gaps
        //      IDs: 0,1,3,4,6,7,8,12; 
        //           * = vacant
        //           _ next vacant
        //           +++ difference gap
        //      IDs: [0],1_2,[3],4_5,_6^... 
        //               2_3  5_6    _7+6+++5+
        //          d4f:  4,3,6,5,   9,5
        //           -> look for vacant IDs and add thier ID to be skipped when creating new objects
        int vacantCount = idArray.Length - 1;
        // Walks adjacent pairs of sorted IDs and queues every number strictly between them.
        // Example: IDs 0,1,3,4,6 queue 2 and 5. Numbers below the lowest ID are not queued, and
        // repeated IDs give a difference of 0. An empty world makes vacantCount -1, so the loop
        // does not run. idArray still holds the IDs from before renumbering.
        for (int i = 0; i < vacantCount; i++)
        {
            int idA = idArray[i];
            int idB = idArray[i + 1];

            // create vacant IDs
            int difference = idB - idA;
            if (difference > 1)
            {
                for (int c = idA + 1; c < idB; c++)
                {
                    recycleQueue.Enqueue(c);
                }
            }
        }
        
        // Converts the elapsed real time from seconds to milliseconds for the log.
        timeIs = (Time.realtimeSinceStartup - timeIs) * 1000f;
        if (printLogs)
        {
            if (integrityIsOk)
            {
                if(DebugMaster.LOGS_LEVEL >= DebugMaster.LogsLevel.Warnings)
                    Debug.LogWarning("Check WorldObject Integrity SUCCES!" +
                        " ID's scheduled for recycling: " + recycleQueue.Count +
                        " ( checked:" + woList.Count + " items in  " + timeIs + " ms!)");
            }
            else
            {
                if(DebugMaster.LOGS_LEVEL >= DebugMaster.LogsLevel.Errors)
                    Debug.LogError("Check WorldObject Integrity FAILED!" +
                        " Errors: " + errorsFound +
                        ", fixed: " + errorsFixed + 
                        ", ID's scheduled for recycling: " + recycleQueue.Count +
                        " ( checked:" + woList.Count + " items in  " + timeIs + " ms!)");
            }
        }

        // Sets the counter one past the highest ID, including IDs just handed out, so the next
        // fresh ID from WorldObject.Init lies above every ID seen here. It overwrites IDinc even
        // when the old value was higher.
        WorldObject.IDinc = highestID + 1;

        return integrityIsOk;
    }

    #endregion

    #region DATA FIXING AND MODIFICATION

    /// <summary>
    /// Disposes each root object from the end and then nulls its list. WorldObject.Dispose queues
    /// any ID other than -1 for reuse. Afterwards the other methods in this class, which expect the
    /// lists to be set, dereference null.
    /// </summary>
    public void Dispose ()
    {
        if (airplanes != null)
        {
            for (int i = airplanes.Count; --i > -1; )
            {
                airplanes[i].Dispose();
            }
            airplanes = null;
        }

        if (airports != null)
        {
            for (int i = airports.Count; --i > -1; )
            {
                airports[i].Dispose();
            }
            airports = null;
        }

        if (passengers != null)
        {
            for (int i = passengers.Count; --i > -1; )
            {
                passengers[i].Dispose();
            }
            passengers = null;
        }
    }

    [ContextMenu("Show Current WorldObject Index-Incrementor")]
    void ShowWOIdInc() {
        if(DebugMaster.LOGS_LEVEL >= DebugMaster.LogsLevel.Warnings)
            Debug.LogWarning("WorldObject.IDinc: " + WorldObject.IDinc);
    }

    [ContextMenu("Clear All Connections + Gate-Destinations")]
    void ClearAllDestinations() {
        // Counts only gates that had a non-empty DestinationKey, and counts connections before
        // they are cleared, so the log reports what was removed.
        int removedDestinations = 0;
        int removedConnections = 0;
        foreach (AirportWO airport in airports) {
            foreach (TerminalWO terminal in airport.Terminals) {
                foreach (GateWO gate in terminal.Gates) {
                    if (gate.DestinationKey == null || gate.DestinationKey == string.Empty) continue;

                    removedDestinations++;
                    gate.DestinationKey = null;
                }
            }

            // clear connections
            removedConnections += airport.Connections.Count;
            airport.Connections.Clear();
        }

        if(DebugMaster.LOGS_LEVEL >= DebugMaster.LogsLevel.Warnings)
            Debug.LogWarning("Cleared " + removedConnections + " connections and " + removedDestinations + " gate-destination keys...");
    }
    
    [ContextMenu("Set all Connection Popularity Points to Minimum of  One!")]
    void SetAllConnectionPPsToOne() {
        foreach (AirportWO airport in airports) {
            foreach (ConnectionData connectionData in airport.Connections) {
                // Raises values below 1 to 1 and leaves higher values unchanged: 0 becomes 1, and
                // 5 stays 5.
                connectionData.PopularityPoints = Mathf.Max(connectionData.PopularityPoints, 1);
            }
        }
    }

    [ContextMenu("Randomize Airport prefab rotation")]
    void RandomizeAirportRotations () {
        // x is drawn from [-45, 45] and y from [-180, 180] with the float overload of
        // Random.Range.
        float minPitch = 45, maxYaw = 180;
        foreach (AirportWO airport in airports) {
            airport.ScenePrefabRotation = new Vector2(Random.Range(-minPitch, minPitch), Random.Range(-maxYaw, maxYaw));
        }
        
        if(DebugMaster.LOGS_LEVEL >= DebugMaster.LogsLevel.Warnings)
            Debug.LogWarning("Randomize airport rotations done!");
    }

    [ContextMenu("Remove all Buildings + Terminals + Connections")]
    public void ClearAllBuildingsAndConnections()
    {
        // Terminals are cleared together with their gates, so the ClearAllDestinations call below
        // finds no gates and reports zero destinations. It still clears and counts the
        // connections. entitiesUpToDate is set to false after the entity list is emptied.
        foreach (AirportWO airport in airports)
        {
            airport.Terminals.Clear();
            airport.Entities.Clear();
            airport.entitiesUpToDate = false;
        }

        ClearAllDestinations();
        
        if(DebugMaster.LOGS_LEVEL >= DebugMaster.LogsLevel.Warnings)
            Debug.LogWarning("All Buildings/Terminals/Connections cleared!");
    }

    [ContextMenu("Debug selected Airplanes")]
    void ShowSelectedPlanes()
    {
        int selectionCount = 0;
        foreach (AirplaneWO airplane in airplanes)
        {
            // myComponent is dereferenced directly, so each airplane needs a component here. The
            // same holds for airports in the next method.
            if (airplane.myComponent.isSelected) selectionCount++;
        }

        if(DebugMaster.LOGS_LEVEL >= DebugMaster.LogsLevel.DebugInfos)
            Debug.Log("Selected planes: " + selectionCount);
    }

    [ContextMenu("Debug selected Airports")]
    void ShowSelectedAirports()
    {
        int selectionCount = 0;
        foreach (AirportWO airport in airports)
        {
            if (airport.myComponent.isSelected) selectionCount++;
        }

        if(DebugMaster.LOGS_LEVEL >= DebugMaster.LogsLevel.DebugInfos)
            Debug.Log("Selected airports: " + selectionCount);
    }

    [ContextMenu("Set all Airports to OWNED")]
    void OwnAllAirports()
    {
        foreach (AirportWO airport in airports)
        {
            airport.Owned = true;
        }

        if(DebugMaster.LOGS_LEVEL >= DebugMaster.LogsLevel.Warnings)
            Debug.LogWarning("Done: you now own all airports");
    }

    [ContextMenu("Fix orphaned upgrades")]
    public void FixOrphanedUpgrades()
    {
        AirportEntitiesStateHelper.FixOrphanedUpgrades();
    }

    [ContextMenu("Set All Gate-ParentTerminal to correct Terminals")]
    public void FixGateParentTerminals()
    {
        AirportEntitiesStateHelper.FixGateParentTerminals();
    }

    [ContextMenu("Set All Entity-ParentAirportKeys to the correct AirportKey")]
    public void FixAirportEntityParentKeys()
    {
        AirportEntitiesStateHelper.FixAirportEntityParentKeys();
    }

    [ContextMenu("Remove all Modern buildings")]
    void RemoveAllModernBuildings()
    {
        int removeCount = 0;
        int resetCount = 0;

        // use shared instance!
        AMCore.SetDirty();
        if (AMCore.Instance.libraries.sharedInfo == null)
        {
            if(DebugMaster.LOGS_LEVEL >= DebugMaster.LogsLevel.Warnings)
                Debug.LogWarning("No shared info found!");
            return;
        }

        foreach (AirportWO airport in airports)
        {
            int i;

            // Airport entities
            for (i = airport.Entities.Count; --i > -1;)
            {
                if (airport.Entities[i].mySharedInfo.EntityFunction == AirportEntityFunction.runway)
                {
                    airport.Entities[i].myData.airportEntityType = AirportEntityType.runwaySand;
                    resetCount++;
                }
                else if ((int)airport.Entities[i].mySharedInfo.EraClass > (int)Era.Jet)
                {
                    airport.Entities.RemoveAt(i);
                    removeCount++;
                }
            }

            // gates
            for (i = airport.Terminals.Count; --i > -1;)
            {
                TerminalWO terminal = airport.Terminals[i];

                for (int j = terminal.Gates.Count; --j > -1; )
                {
                    if ((int)terminal.Gates[j].mySharedInfo.EraClass > (int)Era.Jet)
                    {
                        terminal.Gates.RemoveAt(j);
                        removeCount++;
                    }
                }

                // terminal
                if ((int)airport.Terminals[i].mySharedInfo.EraClass > (int)Era.Jet)
                {
                    airport.Terminals.RemoveAt(i);
                    removeCount++;
                }
            }
        }

        if(DebugMaster.LOGS_LEVEL >= DebugMaster.LogsLevel.Warnings)
            Debug.LogWarning("Done: removed " + removeCount + " buildings, runways reset: " + resetCount);

        // Called after the removals so the helper sees the pruned lists.
        FixOrphanedUpgrades();
    }

    [ContextMenu("AUTO calc airport popularity")]
    public void AutoCalcAirportPopularity()
    {
        // Maps price to slots with an ease-out curve. p is price / 300000 clamped to [0,1], pExpo
        // is 1 - (1-p)², and slots are (int)(pExpo × 35) clamped to [8,35]. Example: 150000 gives
        // p 0.5, pExpo 0.75 and 26 slots. 30000 gives p 0.1, pExpo 0.19 and 6, which is raised to
        // 8. A price of 300000 or more gives 35.
        int basePP = 8;
        int maxPopularity = 35;
        int refPrice = 300000;
        foreach (AirportWO airport in airports)
        {

            float p = Mathf.Clamp01(airport.Price / (float)refPrice);

            float pExpo = 1 - (1 - p) * (1 - p);

            airport.BasePopularitySlots = Mathf.Clamp((int)(pExpo * maxPopularity), basePP, maxPopularity);

            if(DebugMaster.LOGS_LEVEL >= DebugMaster.LogsLevel.DebugInfos)
                Debug.Log(airport.Key + ": " + airport.BasePopularitySlots + "  [ price: " + airport.Price + ", scalar: " + p + ", invExpoScalar: " + pExpo + "]");
        }
    }

    [ContextMenu("Print all airport prices")]
    public void PrintAirportPrices()
    {
        string minAirport = string.Empty;
        string maxAirport = string.Empty;
        // The bounds start at the int extremes stored as floats, so with no airports the log shows
        // empty names and those extremes. The tests are strict, so on equal prices the earlier
        // airport is kept.
        float min = int.MaxValue;
        float max = int.MinValue;

        foreach (AirportWO airport in airports)
        {
            if(DebugMaster.LOGS_LEVEL >= DebugMaster.LogsLevel.DebugInfos)
                Debug.Log(airport.Key + ": " + airport.Price);

            if (airport.Price < min)
            {
                minAirport = airport.Key;
                min = airport.Price;
            }
            if (airport.Price > max)
            {
                maxAirport = airport.Key;
                max = airport.Price;
            }
        }

        if(DebugMaster.LOGS_LEVEL >= DebugMaster.LogsLevel.DebugInfos)
            Debug.Log("Min: " + minAirport + "-> " + min + ", Max: " + maxAirport + "-> " + max);
    }

    [ContextMenu("Print all airport popularity")]
    public void PrintAirportPopularity()
    {
        foreach (AirportWO airport in airports)
        {
            // extra sums PopularitySlotsInc over GetAllAirportEntities(false). total comes from
            // GetPopularitySlots on its own, so the log lets the two be compared with base plus
            // extra.
            int incPPs = 0;
            foreach (AirportEntityWO entity in airport.GetAllAirportEntities(false))
            {
                incPPs += entity.mySharedInfo.PopularitySlotsInc;
            }

            if(DebugMaster.LOGS_LEVEL >= DebugMaster.LogsLevel.DebugInfos)
                Debug.Log(airport.Key + " base: " + airport.BasePopularitySlots + ", extra: " + incPPs + ", total: " + airport.GetPopularitySlots());
        }
    }

    [ContextMenu("Print all airport luxury")]
    public void PrintAirportLuxury()
    {
        foreach (AirportWO airport in airports)
        {
            if(DebugMaster.LOGS_LEVEL >= DebugMaster.LogsLevel.DebugInfos)
                Debug.Log(airport.Key + " happyness buff: " + airport.GetHappinessPercentageInc());
        }
    }

    [ContextMenu("Print Gate PassengerQueue")]
    void CheckGatePassengerQueue()
    {
        if(DebugMaster.LOGS_LEVEL >= DebugMaster.LogsLevel.DebugInfos)
            Debug.Log("Start CheckGatePassengerQueue");

        foreach (AirportWO airport in airports)
        {
            foreach (TerminalWO terminal in airport.Terminals)
            {
                foreach (var gate in terminal.Gates)
                {
                    // Logs only gates whose gatePassengers is null, with their parent airport key
                    // and terminal ID so they can be found.
                    if (gate.gatePassengers == null && DebugMaster.LOGS_LEVEL >= DebugMaster.LogsLevel.DebugInfos)
                        Debug.Log(gate.ID + " has no gatePassengers! parentAirport: " + gate.ParentAirportKey + ", parentTerminal: " + gate.ParentTerminalID);
                }
            }
        }
    }

    [ContextMenu("Print PassengerStates")]
    void DebugPassengerStates()
    {
        string output = "Start Passengers Debugging!\n\n";

        StringBuilder sb = new StringBuilder(output);
        
        // Writes one line per passenger. Visited airports are appended only for transfer
        // passengers with a non-null list, each followed by '-'.
        foreach (PassengerWO passanger in passengers)
        {
            sb.Append("ID: ");
                sb.Append(passanger.ID);
            sb.Append(", isDisposed: ");
                sb.Append(passanger.isDisposed);
            sb.Append(", parent: ");
                sb.Append(passanger.ParentID);
            sb.Append(", state: ");
                sb.Append(passanger.State.ToString());
            sb.Append(", statePosition: ");
                sb.Append(passanger.StatePosition);
            sb.Append(", stateDuration: ");
                sb.Append(passanger.StateDuration);
            sb.Append(", destination: ");
                sb.Append(passanger.DestinationKey);
            sb.Append(", currentAirport: ");
                sb.Append(passanger.CurrentAirportKey);
            sb.Append(", unitSize: ");
                sb.Append(passanger.UnitSize);
            sb.Append(", isTransfer: ");
                sb.Append(passanger.IsTransfer);

            if (passanger.IsTransfer && passanger.VisitedAirports != null)
            {
                sb.Append(", visitedAirports: ");
                foreach (string s in passanger.VisitedAirports)
                    sb.Append(s + "-");
            }

            sb.Append("\n");
        }

        sb.Append("\nEnd Debugging Passengers!");

        if(DebugMaster.LOGS_LEVEL >= DebugMaster.LogsLevel.DebugInfos)
            Debug.Log(sb.ToString());
    }

    [ContextMenu("Print all Airport data")]
    void PrintAirportData()
    {
        string output = string.Empty;
        // Builds semicolon-separated lines of the form AirportFullName_<key>;<full name> and
        // AirportCityName_<key>;<city name>, two per airport.
        foreach (AirportWO wo in airports)
        {
            output += "AirportFullName_" + wo.Key + ";" + wo.FullName + "\n";
            output += "AirportCityName_" + wo.Key + ";" + wo.CityName + "\n";
        }

        if(DebugMaster.LOGS_LEVEL >= DebugMaster.LogsLevel.DebugInfos)
            Debug.Log(output);
    }
    #endregion
}
