/*
 * Keeps the world's airports, their on-map pins and the paired connections between them, and
 * raises a Before/After or On event around each change. Airports are created into and removed from
 * AMCore.Instance.worldData.airports, and each can get a pin spawned under the parent chosen in
 * Awake. CreateConnections claims one free gate at each airport, adds one ConnectionData to each
 * side and seeds passengers at both gates. RemoveConnections undoes both sides, frees the gates
 * and can send airplanes on that route to inventory; selling and building removal reuse it for
 * every connection of an airport. HandleDestruction stamps a disable time, and UpdateGameTime,
 * called through the game-time listener registered between Start and OnDestroy, lifts it after
 * lockDownTime.
 */
using UnityEngine;
using System.Collections.Generic;


[System.Serializable]
[ExecuteInEditMode]
public class AirportsController : BaseController, IGameTimeListener {

	/// <summary>
	/// Fires when a world object has been created.
	/// </summary>
	public WorldObjectEvent OnAirportCreated;
    /// <summary>
    /// Fires before the airport will be removed.
    /// </summary>
	public WorldObjectEvent BeforeAirportRemoved;
    /// <summary>
    /// Fires after the airport has been removed.
    /// </summary>
    public WorldObjectEvent AfterAirportRemoved;
          
    public WorldObjectEvent BeforeAirportComponentAttached;
	public WorldObjectEvent BeforeAirportComponentDettached;
    public WorldObjectEvent AfterAirportComponentAttached;
    public WorldObjectEvent AfterAirportComponentDettached;

    public ConnectionEvent OnConnectionsCreated;
    public ConnectionEvent BeforeConnectionsRemoved;
    public ConnectionEvent AfterConnectionsRemoved;

    // lock down time for airports
    float lockDownTime = 250;


    #region override functions
    /// <summary>
    /// Parent transform for every spawned airport pin, resolved once in Awake before any pin is
    /// created.
    /// </summary>
    Transform spawnGOParent;

    public void Awake()
    {
        // Looked up by name; when no object called WorldLayer exists, pins are parented to this
        // controller instead.
        GameObject wl = GameObject.Find("WorldLayer");

        spawnGOParent = wl != null ? wl.transform : this.transform;
    }

    void Start()
    {
        // Registered under the passengersController priority slot; OnDestroy must remove with the
        // same key.
        GameTime.AddListener(GameTimePriority.passengersController, this);
    }

    void OnDestroy()
    {
        GameTime.RemoveListener(GameTimePriority.passengersController, this);
    }
    #endregion

    #region public functions
    /// <summary>
	/// Creates new AirportWO.
    /// </summary>
    public AirportWO CreateNewAirportWO(int ID = -1)
	{
		// An ID of -1 keeps whatever ID the new AirportWO gives itself; a given ID is set before
		// Init runs.
		AirportWO wo = new AirportWO();
		
		if(ID != -1)
			wo.SetID(ID);
		
		wo.Init();


		// Added to the world list before OnAirportCreated fires, so listeners can already find the
		// airport there.
		AMCore.Instance.worldData.airports.Add(wo);
        
        
		if(OnAirportCreated != null)
			OnAirportCreated(wo);
		
		return wo;
	}

	/// <summary>
	/// Removes the world object.
	/// </summary>
	public void RemoveAirportWO(AirportWO airport)
	{
		// Listeners run while the airport is still in the world list and still holds its
		// passengers and airplanes.
		if(BeforeAirportRemoved != null)
			BeforeAirportRemoved(airport);
		
		if(airport.airportPassengers != null)
			airport.airportPassengers.Clear(true);

        if (airport.airportAirplanes != null)
            airport.airportAirplanes.Clear();


		// remove from collection
        AMCore.Instance.worldData.airports.Remove(airport);
        
        if (AfterAirportRemoved != null)
            AfterAirportRemoved(airport);

        // Dispose comes last, after AfterAirportRemoved, so listeners still get an undisposed
        // object.
        airport.Dispose();

      
	}
    #endregion

    #region public functions
    /// <summary>
	/// Attaches a airport component to a airport wo
	/// </summary>
	public AirportComponent AttachAirportComponent(AirportWO airport, GameObject customAirportGO = null)
	{
		if(BeforeAirportComponentAttached != null)
			BeforeAirportComponentAttached(airport);
		

		// use standard airport prefab
		GameObject airportGO 	= Instantiate(AMCore.Instance.libraries.fx.WorldAirportPin) as GameObject;

		
		// The pin is named after the airport Key, matching the key used to look airports up
		// elsewhere in this class.
		airportGO.name 			= airport.Key;
		
		// transfer GO to view, load it into WO, register it, etcetera
		AirportComponent comp 	= WorldObjectHelper.FromObject<AirportComponent>(airportGO, spawnGOParent, true);
		

		// attach comp
		comp.SetWorldObject(airport);
		// The link is made in both directions; DetachAirportComponent depends on myComponent being
		// set here.
		airport.SetComponent(comp);
		

        if (AfterAirportComponentAttached != null)
            AfterAirportComponentAttached(airport);

		return comp;
	}

	/// <summary>
	/// Detaches the component from wo.
	/// </summary>
	public bool DetachAirportComponent(AirportWO airport)
	{
		// Without a component it returns false and raises no events.
		if(airport.myComponent == null)
			return false;

        if (BeforeAirportComponentDettached != null)
            BeforeAirportComponentDettached(airport);
        
		// Destroy is deferred to the end of the frame and only works in play mode; in edit mode,
		// which this class runs in, DestroyImmediate is needed.
		if(Application.isPlaying) 
		{
			Destroy(airport.myComponent.gameObject);
		}
		else
		{
			DestroyImmediate(airport.myComponent.gameObject);
		}

		// Cleared so a second detach returns false.
		airport.myComponent = null;
        
        if (AfterAirportComponentDettached != null)
            AfterAirportComponentDettached(airport);

		return true;
	}
			

	#endregion

    #region connections
	
	/// <summary>
	/// Creates a route between 2 existing Airports (if gates are available)
	/// </summary>
	public bool CreateConnections(string airportKeyA, string airportKeyB, int startPopularityPoints = 1)
	{
        if (airportKeyA == null || airportKeyB == null || airportKeyA == string.Empty || airportKeyB == string.Empty)
            return false;


		AirportWO airportA = AMCore.Instance.worldData.airports.Find(delegate(AirportWO item) 
		{
            return item.Key == airportKeyA;
		});
		if(airportA == null)
			return false;
		


		AirportWO airportB = AMCore.Instance.worldData.airports.Find(delegate(AirportWO item) 
		{
            return item.Key == airportKeyB;
		});
		if(airportB == null)
			return false;
		

		
		// A duplicate is detected by checking only airport A's list for a connection to B.
		if(airportA.GetConnectionByDestinationKey(airportKeyB) != null)
			return false;


		
		// Both gates are fetched before anything changes; if B has no free gate, A's gate has not
		// been touched yet, so there is nothing to undo.
		GateWO toGateA =  airportA.GetAvailableGate();
		if(toGateA == null)
			return false;
		
		GateWO toGateB = airportB.GetAvailableGate();
		if(toGateB == null)
			return false;


        // The destination key marks the gate as taken; RemoveConnections finds it again through
        // GetGateByDestinationKey.
        toGateA.DestinationKey = airportKeyB;
        ConnectionData connectionA = new ConnectionData(airportKeyA, airportKeyB);
        // A's side gets at least B's slots divided by 0.8, truncated: 8 slots give 10, so with the
        // default start of 1 the result is 10.
        connectionA.PopularityPoints = Mathf.Max(startPopularityPoints, (int)(airportB.GetPopularitySlots() / 0.8f));
        connectionA.isPrimairy = true;
        airportA.Connections.Add(connectionA);
				

        toGateB.DestinationKey = airportKeyA;
        ConnectionData connectionB = new ConnectionData(airportKeyB, airportKeyA);
        // B's side multiplies by 0.8 instead: 8 slots give 6.4, truncated to 6, so the two sides
        // differ for equal slot counts.
        connectionB.PopularityPoints = Mathf.Max(startPopularityPoints, (int)(airportA.GetPopularitySlots() * 0.8f));
        connectionB.isPrimairy = false;
        airportB.Connections.Add(connectionB);


        // spawn units
        if (AMCore.Instance.controllers.passengers != null && AMCore.Instance.gameLayerManager != null)
        {
            // Both stay 0 for an era outside the four cases below, and a unitSize of 0 makes the
            // division that follows throw DivideByZeroException.
            int baseSpawnSize = 0;
            int unitSize = 0;

            switch (AMCore.Instance.gameLayerManager.currentEra)
            {
                case Era.Pioneers:
                    unitSize = AMCore.Instance.settings.waveGenerator.UnitSizePioneers;
                    baseSpawnSize = AMCore.Instance.settings.waveGenerator.AwakeConnectionUnitsInjectPioneers;
                    break;

                case Era.Global:
                    unitSize = AMCore.Instance.settings.waveGenerator.UnitSizeGlobal;
                    baseSpawnSize = AMCore.Instance.settings.waveGenerator.AwakeConnectionUnitsInjectGlobal;
                    break;

                case Era.Jet:
                    unitSize = AMCore.Instance.settings.waveGenerator.UnitSizeJet;
                    baseSpawnSize = AMCore.Instance.settings.waveGenerator.AwakeConnectionUnitsInjectJet;
                    break;

                case Era.Modern:
                    unitSize = AMCore.Instance.settings.waveGenerator.UnitSizeModern;
                    baseSpawnSize = AMCore.Instance.settings.waveGenerator.AwakeConnectionUnitsInjectModern;
                    break;
            }

            // Integer division, e.g. 20 / 4 = 5 units; Random.Range with ints excludes the
            // maximum, so each gate gets 2 to 4 units.
            int numUnits = baseSpawnSize / unitSize;
            
            AMCore.Instance.controllers.passengers.SpawnPassengersAtGate(toGateA, Random.Range(Mathf.Max(1, numUnits/2), numUnits), 0, false, unitSize, true);
            AMCore.Instance.controllers.passengers.SpawnPassengersAtGate(toGateB, Random.Range(Mathf.Max(1, numUnits / 2), numUnits), 0, false, unitSize, true);
        }


        // Fired after passengers are spawned, with A's side first.
        if (OnConnectionsCreated != null)
            OnConnectionsCreated(connectionA, connectionB);
        
        return true;
	}










    /// <summary>
    /// Removes the connections.
    /// </summary>
    public void RemoveConnections(List<ConnectionData> connections, bool removeCurrentDependingAirplanes = true)
    {
        if (connections == null || connections.Count == 0)
            return;


        // Going backwards keeps the indexes still to visit valid when the list passed in shrinks
        // during the loop, as an airport's own Connections list does.
        int i = connections.Count;
        while(--i > -1)
        {
            RemoveConnections(connections[i].StartKey, connections[i].DestinationKey, removeCurrentDependingAirplanes);
        }
    }





    
    /// <summary>
	/// Removes the connection.
	/// RemoveCurrentDependingAirplanes = set to TRUE to remove while using the route
	/// </summary>
	public void RemoveConnections(string airportKeyA, string airportKeyB, bool removeCurrentDependingAirplanes = true)
	{
        // Invalid keys return silently, with no events and no log.
        if (airportKeyA == null || airportKeyB == null || airportKeyA == string.Empty || airportKeyB == string.Empty)
            return;

        
        AirportWO airportA = AMCore.Instance.worldData.airports.Find(delegate(AirportWO item)
        {
            return item.Key == airportKeyA;
        });

        if (airportA == null)
            return;
		
		
        AirportWO airportB = AMCore.Instance.worldData.airports.Find(delegate(AirportWO item)
        {
            return item.Key == airportKeyB;
        });

        if (airportB == null)
            return;



        // Each half is found only by destination key inside its own airport's list.
        ConnectionData connA = airportA.Connections.Find(delegate(ConnectionData item)
        {
            return item.DestinationKey == airportKeyB;
        });


        ConnectionData connB = airportB.Connections.Find(delegate(ConnectionData item)
        {
            return item.DestinationKey == airportKeyA;
        });

        // Both halves must exist; otherwise nothing is changed and the error is only logged when
        // LOGS_LEVEL is 1 or higher.
        if (connA == null || connB == null)
        {

            if (DebugMaster.LOGS_LEVEL >= 1)
                Debug.LogError("SOMETHING WENT REMOVING CONNECTIONS "+airportKeyA + " <-> "+airportKeyB);
            return;
        }




        // Listeners get both connections before they are disposed and removed from their airports.
        if (BeforeConnectionsRemoved != null)
            BeforeConnectionsRemoved(connA, connB);


        // reset gates
        connA.Dispose();
        airportA.Connections.Remove(connA);

        connB.Dispose();
        airportB.Connections.Remove(connB);


        // release gate and remove passengers
        GateWO gate = airportA.GetGateByDestinationKey(airportKeyB);
        // Clearing DestinationKey releases the gate, so a later lookup by this destination no
        // longer finds it.
        if(gate != null)
		{
			gate.DestinationKey = null;
            // Passengers are cleared while holding a lock on the gate's passenger collection.
            lock (gate.gatePassengers)
            {
                gate.gatePassengers.Clear(true);
            }
		}


		GateWO gate2 = airportB.GetGateByDestinationKey(airportKeyA);
		if(gate2 != null)
		{
            // Here the lock is taken on the gate object itself, around both the key reset and the
            // passenger clear.
            lock (gate2)
            {
                gate2.DestinationKey = null;
                gate2.gatePassengers.Clear(true);
            }
		}



		if(removeCurrentDependingAirplanes)
		{

			// Dependencies are looked up from connA only; the filter below keeps airplanes flying
			// between this pair in either direction.
			AirplaneWO[] airplanes = GameStatsHelper.GetCurrent_ConnectionAirplaneDependencies(connA);
					
			for(int i = 0; i < airplanes.Length; i++) 
			{		
				// don't check current gate, airplanes can also be stationed
				if(
                   (airplanes[i].CurrentAirportKey == airportKeyA && airplanes[i].CurrentDestinationKey == airportKeyB) ||
					(airplanes[i].CurrentAirportKey == airportKeyB && airplanes[i].CurrentDestinationKey == airportKeyA))
				{
					
					AMCore.Instance.controllers.airplanes.SendAirplaneToInventory(airplanes[i], false, true);
				}
			}
		}

        // Fired last, after gates, passengers and airplanes are handled.
        if (AfterConnectionsRemoved != null)
            AfterConnectionsRemoved(connA, connB);
	}


    /// <summary>
    /// Removes connections if the are no airplanes using it
    /// supply a reversed array to remove
    /// </summary>
    public void RemoveConnectionsIfUnused(string[] airportKeys)
    {
        // Walks consecutive pairs: keys X, Y, Z check X–Y and then Y–Z; fewer than two keys does
        // nothing.
        for(int i = 0; i < airportKeys.Length-1; i++)
        {
            string current = airportKeys[i];
            string next = airportKeys[i + 1];

            ConnectionData conA;
            ConnectionData conB;
            // Both directions of the pair are fetched from world data so each can be checked for
            // airplanes.
            AMCore.Instance.worldData.GetConnectionsByKeys(current, next, out conA, out conB);

            AirplaneWO[] airplanes = GameStatsHelper.GetCurrent_ConnectionAirplaneDependencies(conA);
            AirplaneWO[] airplanes2 = GameStatsHelper.GetCurrent_ConnectionAirplaneDependencies(conB);

            // A connection goes only when neither direction has a dependent airplane, so removal
            // passes false for airplane cleanup.
            if(airplanes.Length == 0 && airplanes2.Length == 0)
            {
                RemoveConnections(current, next, false);
            }

            
        }
    }
	#endregion


	#region selling
	
	/// <summary>
	/// Sells the Airport. Be sure to clean gui/airplane visuals/etc! We just remove the logic.
	/// </summary>
	public void SellAirport(AirportWO airport)
	{
        if (airport == null)
            return;

		// Ownership is dropped first; the connections, passengers and view are cleared after it.
		airport.Owned = false;


        // Backwards iteration matters because each RemoveConnections call removes the current
        // entry from airport.Connections.
        int i = airport.Connections.Count;
		while(--i > -1)
		{
            RemoveConnections(airport.Connections[i].StartKey, airport.Connections[i].DestinationKey, true);
		}

		airport.airportPassengers.Clear(true);



		foreach(TerminalWO tWO in airport.Terminals)
		{
			tWO.terminalPassengers.Clear(true);
		

			foreach(GateWO gWO in tWO.Gates)
			{
				gWO.gatePassengers.Clear(true);
			}
		}



        // if the airport is sold in the airport, we are a little out of window :) set the world view
        if(AMCore.Instance.gameLayerManager.currentGameLayer == GameLayerType.airport)
        {
            // Selling while inside the airport layer would leave the view on an airport no longer
            // owned, so the world layer is shown instead.
            AMCore.Instance.gameLayerManager.GotoWorldLayer();
        }
	}
	#endregion


    /// <summary>
    /// Destroys all airport components.
    /// </summary>
    public void DestroyAllAirportComponents()
    {
        // Collects every loaded AirportComponent regardless of which airport it belongs to.
        AirportComponent[] comps = (AirportComponent[])FindObjectsOfType(typeof(AirportComponent));

        foreach (AirportComponent comp in comps)
        {
            if (DebugMaster.LOGS_LEVEL >= 2)
                Debug.LogWarning("Destroy: " + comp.gameObject.name, comp.gameObject);

            // Detaching destroys the pin GameObject; a component with no airport linked only has
            // the component itself destroyed, and its GameObject remains.
            if (comp.myAirportWO != null)
                AMCore.Instance.controllers.airports.DetachAirportComponent(comp.myAirportWO);


            if (Application.isPlaying)
                Destroy(comp);
            else
                DestroyImmediate(comp);
        }
    }


    #region timer

    /// <summary>
    /// Removes all buildings without disposing them
    /// </summary>
    public AirportEntityWO[] RemoveAllBuildingsWithoutDisposing(AirportWO airport)
    {
         // A null airport returns null rather than an empty array.
         if (airport == null)
            return null;


        int i = airport.Connections.Count;
		while(--i > -1)
		{
            // Same backward removal as in SellAirport, done before buildings are collected.
            RemoveConnections(airport.Connections[i].StartKey, airport.Connections[i].DestinationKey, true);
		}

		airport.airportPassengers.Clear(true);



		foreach(TerminalWO tWO in airport.Terminals)
		{
			tWO.terminalPassengers.Clear(true);
			

			foreach(GateWO gWO in tWO.Gates)
			{
				gWO.gatePassengers.Clear(true);
			}
		}


        // Entities are collected before the lists are cleared; they are returned without Dispose
        // so the caller decides what happens to them.
        List<AirportEntityWO> released = airport.GetAllAirportEntities(true);

		airport.Terminals.Clear();
        airport.Entities.Clear();
        // Marks the cached entity state as stale after Terminals and Entities are emptied.
        airport.entitiesUpToDate = false;

        return released.ToArray();
    }



    /// <summary>
    /// Updates the logic for the AirportsController using game time.
    /// </summary>
    public void UpdateGameTime(float globalGameTime, float deltaGameTime)
    {
        // Walks all airports, looking only at those with a disable stamp.
        List<AirportWO> airports = AMCore.Instance.worldData.airports;
        int i = airports.Count;

        while (--i > -1)
        {
            AirportWO a = airports[i];

            // inactive
            if (a.DisabledTimeStamp == 0)
                continue;


            // With a stamp of 1000 and game time 1251, 251 exceeds 250, so the airport is
            // re-enabled, its stamp reset to 0 and its removed types cleared.
            if (GameTime.GlobalGameTime - a.DisabledTimeStamp > lockDownTime)
            {
                a.IsDisabled = false;
                a.DisabledTimeStamp = 0;
                a.TypesRemovedByEvent.Clear();
            }
        }

    }


    /// <summary>
    /// Records a destruction event: an empty array changes nothing, while a non-empty one disables
    /// the airport and restarts its lockdown from the current game time.
    /// </summary>
    public void HandleDestruction(AirportWO airport, AirportEntityWO[] entities)
    {

        int i = entities.Length;
        if (i > 0)
        {
            airport.DisabledTimeStamp = GameTime.GlobalGameTime;
            airport.IsDisabled = true;
        }
        

        while (--i > -1)
        {
            // One entry is added per destroyed entity, so the same type can appear more than once.
            airport.TypesRemovedByEvent.Add(entities[i].myData.airportEntityType);
        }
    }

    /// <summary>
    /// Get disable airport time in seconds.
    /// </summary>
    public float GetResumingDisableTime(AirportWO airport)
    {

        // With a stamp of 1000 and game time 1100 this returns 250 − 100 = 150; the value goes
        // negative once the lockdown has run out and before UpdateGameTime resets it.
        return lockDownTime - (GameTime.GlobalGameTime - airport.DisabledTimeStamp);
    }
    #endregion
}
