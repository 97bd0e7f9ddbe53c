/*
 * Holds the saved and editable state of one airplane in the world: its flight state and progress,
 * trip finances, queue and diversion data, weather flags, the route as an ordered list of airport
 * keys, and its passenger queue. Related airports, the gate, the runway, the current connection
 * and the shared info are stored as keys or IDs and resolved lazily from the global world data or
 * shared-info library. Each resolved object is cached until the setter for its key or ID clears
 * it. GetConnections expands the route into outbound legs followed by the return legs. Dispose
 * resets the airplane's fields, releases its owned histories and passenger queue, and hands its
 * component back to the pool.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;
using System;
using JalteVex.Garvavik;


[Serializable]
public class AirplaneWO : WorldObject, IPassengersQueueWO
{
    [Savable]
    [Editable]
    public AirplaneState State;
    
    [Editable]
    [Savable]
    public float StatePosition;

    [Savable]
    public float AmountOfIce = 0;

    [Savable]
    public bool AirplanesNeedsDropoff;

    [Savable]
    public AirplaneBordingPriority BordingPriority;
    
    [Savable]
    public int BordingPriorityCycles;

    [Savable]
    public int CurrentTripIncome;

    [Savable]
    public int CurrentTripExpense;

    [Savable]
    public int CurrentMaintenanceCost;

    [Savable]
    public int CurrentInAirQueuePanalty;

    [Savable]
    public AirplaneInAirQueueReason CurrentInAirQueueReason;

    [Savable]
    public int CurrentInAirQueueCycles;
    
    [Editable]
    [Savable]
    public bool isFlyingRetour;

    [Savable]
    public Vector3 RouteInterruptedStartPos;

    [Editable]
    [Savable]
    public string DepartedFromAirportKey;

    [Savable]
    public string DiversionOrigionalDestination;
    
    [Savable]
    public System.Collections.Generic.List<string> DiversionRestoreDestinations;
    
    [Savable]
    public bool DiversionRestoreRequired;

    [Savable]
    public bool isBeingDiverted;

    [Savable]
    public bool worldEvents_HurricaneTouched;

    [Savable]
    public bool worldEvents_HurricaneDamaged;

    /// <summary>
    /// The backing fields are what gets saved; the public properties below wrap them so that
    /// changing a key or ID also drops the cached object resolved from it.
    /// </summary>
    [SerializeField]
    [Savable]
    [Editable]
    private string _CurrentAirportKey;
    [SerializeField]
    [Savable]
    [Editable]
    private string _CurrentDestinationKey;
    /// <summary>
    /// Gate and runway IDs start at -1 until one is assigned through the properties.
    /// </summary>
    [SerializeField]
    [Savable]
    private int _CurrentGateID = -1;
    [SerializeField]
    [Savable]
    private int _CurrentRunwayID = -1;

    public string CurrentAirportKey
    {
        get { return _CurrentAirportKey; }
        // The cached connection is cleared together with the airport because it is looked up in
        // the current airport's Connections list; keeping it would return a leg that starts at the
        // previous airport.
        set
        {
            _CurrentAirportKey = value;
            _CurrentAirport = null;
            _CurrentConnection = null;
        }
    }

    public string CurrentDestinationKey
    {
        get { return _CurrentDestinationKey; }
        set
        {
            // The connection is matched by destination key, so it is invalidated here as well as
            // the cached destination airport.
            _CurrentDestinationKey = value;
            _CurrentDestination = null;
            _CurrentConnection = null;
        }
    }

    public int CurrentGateID
    {
        get { return _CurrentGateID; }
        set
        {
            // The next CurrentGate read looks the new ID up again.
            _CurrentGateID = value;
            _CurrentGate = null;
        }
    }

    public int CurrentRunwayID
    {
        get { return _CurrentRunwayID; }
        set
        {
            // The next CurrentRunway read looks the new ID up again.
            _CurrentRunwayID = value;
            _CurrentRunway = null;
        }
    }

    [HideInInspector]
    public AirplaneStateEvent OnStateDone;
    [HideInInspector]
    public AirplaneStateEvent OnStateChanged;
    [HideInInspector]
    public WorldObjectEvent OnRouteInverted;

    /// <summary>
    /// Matched against the shared-info library by mySharedInfo to find this airplane's type data.
    /// </summary>
    [Savable]
    [Editable]
    public string Key = "none";
    
    [Savable]
    [Editable]
    public float StateDuration = -1;
    
    [Savable]
    [Editable]
    public float Health = 100;
    
    [Savable]
    public List<string> DestinationKeys = new List<string>();

    [Savable]
    public PassengersQueue airplanePassengers = new PassengersQueue();

    [Savable]
    public FieldHistory incomeHistory = new FieldHistory(-1);
    [Savable]
    public FieldHistory expenseMaintenanceHistory = new FieldHistory(-1);
    [Savable]
    public FieldHistory expensePenaltyHistory = new FieldHistory(-1);
    [Savable]
    public FieldHistory expenseFuelHistory = new FieldHistory(-1);
    [Savable]
    public FieldHistory repairedHealthHistory = new FieldHistory(-1);

    /// <summary>
    /// Scene-side component, set through SetComponent and returned to PrefabPool in Dispose.
    /// </summary>
    public AirplaneComponent myComponent;
    private AirportWO _CurrentAirport;
    private GateWO _CurrentGate;
    private AirportEntityWO _CurrentRunway;
    private AirportWO _CurrentDestination;
    private ConnectionData _CurrentConnection;
    private AirplaneSharedInfo _mySharedInfo;

    public AirportWO CurrentAirport
    {
        get
        {
            // The search runs whenever the cache is null, so an unknown key yields null and the
            // list is searched again on every read.
            if (_CurrentAirport == null)
            {
                _CurrentAirport = AMCore.Instance.worldData.airports.Find(item => item.Key == _CurrentAirportKey);
            }
            return _CurrentAirport;
        }
    }

    public GateWO CurrentGate
    {
        get
        {
            if (_CurrentGate == null)
            {
                _CurrentGate = AMCore.Instance.worldData.GetGateByID(_CurrentGateID);
            }
            return _CurrentGate;
        }
    }

    public AirportEntityWO CurrentRunway
    {
        get
        {
            if (_CurrentRunway == null)
            {
                // The runway is resolved through the generic world-object lookup by ID and cast to
                // AirportEntityWO.
                _CurrentRunway = (AirportEntityWO)AMCore.Instance.worldData.GetWorldObjectByID(_CurrentRunwayID, false);
            }
            return _CurrentRunway;
        }
    }

    public AirportWO CurrentDestination
    {
        get
        {
            if (_CurrentDestination == null)
            {
                _CurrentDestination = AMCore.Instance.worldData.airports.Find(item => item.Key == _CurrentDestinationKey);
            }
            return _CurrentDestination;
        }
    }

    public ConnectionData CurrentConnection
    {
        get
        {
            if (_CurrentConnection == null)
            {
                // The connection comes from the current airport's own list, matched by destination
                // key; if the airport can't be resolved the result stays null and is retried on
                // the next read.
                var curAp = CurrentAirport;

                if (curAp != null)
                {
                    _CurrentConnection = curAp.Connections.Find(item => item.DestinationKey == _CurrentDestinationKey);
                }
            }
            return _CurrentConnection;
        }
    }

    public AirplaneSharedInfo mySharedInfo
    {
        get
        {
            if (_mySharedInfo == null)
            {
                // The shared-info entry is the one whose Key equals this airplane's Key.
                _mySharedInfo = AMCore.Instance.libraries.sharedInfo.AirplanesSharedInfo.Find(item => item.Key == Key);
            }
            return _mySharedInfo;
        }
    }

    public override WOSharedInfo GetSharedInfo()
    {
        return mySharedInfo;
    }

    public override IWorldObjectComponent GetMyComponent()
    {
        return myComponent;
    }

    public override void SetComponent(IWorldObjectComponent value)
    {
        // The as cast leaves myComponent null when a component of another type is passed.
        myComponent = value as AirplaneComponent;
    }

    public PassengersQueue GetPassengersQueue()
    {
        return airplanePassengers;
    }

    public ConnectionData[] GetConnections()
    {
        // A null or empty route gives null rather than an empty array.
        if (DestinationKeys == null || DestinationKeys.Count == 0)
        {
            return null;
        }
        // A route of n keys has n-1 legs out and n-1 legs back, hence 2n-2 entries; keys A, B, C
        // give A→B, B→C, C→B, B→A. A single key gives an empty array.
        var returnSize = DestinationKeys.Count * 2 - 2;
        var count = DestinationKeys.Count - 1;
        int a = 0;

        ConnectionData[] connectionsArray = new ConnectionData[returnSize];
        for (int i = 0; i < count; i++)
        {
            // Outbound pass: for each key except the last, take that airport's connection to the
            // next key. An entry is null when the airport has no connection to it.
            var ap = AMCore.Instance.worldData.airports.Find(item => item.Key == DestinationKeys[i]);
            connectionsArray[a] = ap.GetConnectionByDestinationKey(DestinationKeys[i + 1]);
            a++;
        }

        // Return pass: walk back from the last key, taking each airport's connection to the
        // previous key, so the return legs follow the outbound ones in reverse order.
        for (int i = count; i >= 1; i--)
        {
            var ap = AMCore.Instance.worldData.airports.Find(item => item.Key == DestinationKeys[i]);
            connectionsArray[a] = ap.GetConnectionByDestinationKey(DestinationKeys[i - 1]);
            a++;
        }

        return connectionsArray;
    }

    public override void Dispose()
    {
        // Base cleanup runs first, then the airplane's own fields are reset.
        base.Dispose();

        Key = null;
        State = AirplaneState.idle;
        StatePosition = 0;
        StateDuration = 0;
        Health = 0;
        AmountOfIce = 0;
        AirplanesNeedsDropoff = false;
        BordingPriority = AirplaneBordingPriority.fixedTime;
        BordingPriorityCycles = 0;
        CurrentTripIncome = 0;
        CurrentTripExpense = 0;
        CurrentMaintenanceCost = 0;
        CurrentInAirQueuePanalty = 0;
        CurrentInAirQueueReason = AirplaneInAirQueueReason.none;
        DestinationKeys = null;
        isFlyingRetour = false;
        DepartedFromAirportKey = null;

        // Each owned object is disposed and then nulled behind a null check, which skips objects
        // that are already released.
        if (airplanePassengers != null)
        {
            airplanePassengers.Dispose();
            airplanePassengers = null;
        }

        _CurrentAirportKey = null;
        _CurrentGateID = 0;
        _CurrentRunwayID = 0;
        _CurrentDestinationKey = null;

        // Clearing the delegates releases every subscriber still attached to this airplane.
        OnStateDone = null;
        OnStateChanged = null;
        OnRouteInverted = null;

        if(incomeHistory != null) {
            incomeHistory.Dispose();
            incomeHistory = null;
        }

        if(expenseMaintenanceHistory != null) {
            expenseMaintenanceHistory.Dispose();
            expenseMaintenanceHistory = null;
        }

        if(expensePenaltyHistory != null) {
            expensePenaltyHistory.Dispose();
            expensePenaltyHistory = null;
        }

        if(expenseFuelHistory != null) {
            expenseFuelHistory.Dispose();
            expenseFuelHistory = null;
        }

        if(repairedHealthHistory != null) {
            repairedHealthHistory.Dispose();
            repairedHealthHistory = null;
        }

        // The component is returned to PrefabPool rather than destroyed, which differs from
        // AirportWO, where the component's GameObject is destroyed.
        if (myComponent != null)
        {
            PrefabPool.ReturnToPool(myComponent, true);
            myComponent = null;
        }
    }

    public override string ToString()
    {
        // A disposed airplane has no key or route left, so a fixed text is returned.
        if (isDisposed)
            return "Disposed AirplaneWO";

        string destinations = String.Empty;
        // Each key is appended as " - key", so keys A and B give " - A - B".
        if (DestinationKeys != null)
        {
            foreach (var item in DestinationKeys)
            {
                destinations += " - " + item;
            }
        }
        return "[ AirplaneWO (" + ID + ") " + Key + ", currentAirportKey: " + CurrentAirportKey + ", destinations: " + destinations + " ]";
    }
}
