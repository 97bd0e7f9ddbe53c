/*
 * Tracks one passenger unit: its state timing, happiness and decrement factor, unit size, transfer
 * flags, creation time and the airports it has visited. The parent world object, current airport
 * and destination are saved as an ID or keys and resolved lazily from world data, and their
 * setters clear the cached object when the key changes. The passenger has no scene component of
 * its own. Dispose resets its fields and drops every cached reference.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using JalteVex.Garvavik;


[Serializable]
public class PassengerWO : WorldObject
{
    [Savable]
    public PassengerState State;

    [Savable]
    public float StatePosition;

    [Savable]
    public float StateDuration = -1;

    [Savable]
    public float Happiness = 100;

    [Savable]
    public float HappinessDecrementFactor = 1;

    [Savable]
    public int UnitSize = 1;

    [Savable]
    public bool IsTransfer;
    [Savable]
    public bool HasArrived;

    [Savable]
    public bool IsTransfering = true;
    
    /// <summary>
    /// Global game time at creation, read by LifeTime.
    /// </summary>
    [Savable]
    public float InitGameTimeStamp;

    [Savable]
    public List<string> VisitedAirports = new List<string>();
    [SerializeField]
    [Savable]
    private int _ParentID = -1;
    [SerializeField]
    [Savable]
    private string _CurrentAirportKey;
    [SerializeField]
    [Savable]
    private string _DestinationKey;

    /// <summary>
    /// Serialized for the inspector but not marked Savable, so it is left out of saved data.
    /// </summary>
    [SerializeField]
    public bool isClone = false;

    private PassengerSharedInfo _mySharedInfo;
    private WorldObject _Parent;
    private AirportWO _CurrentAirport;
    private AirportWO _Destination;

    public PassengerSharedInfo mySharedInfo
    {
        get
        {
            if (_mySharedInfo == null)
            {
                // Every passenger uses the same PassengerSharedInfo object from the library.
                _mySharedInfo = AMCore.Instance.libraries.sharedInfo.PassengerSharedInfo;
            }
            return _mySharedInfo;
        }
    }

    public int ParentID
    {
        get
        {
            return _ParentID;
        }
        set
        {
            // The cache is cleared only when the ID actually changes, so assigning the same ID
            // keeps the resolved parent.
            if (_ParentID != value)
            {
                _ParentID = value;
                _Parent = null;
            }
        }
    }

    public string CurrentAirportKey
    {
        get
        {
            return _CurrentAirportKey;
        }
        set
        {
            _CurrentAirportKey = value;
            _CurrentAirport = null;
        }
    }

    public string DestinationKey
    {
        get
        {
            return _DestinationKey;
        }
        set
        {
            _DestinationKey = value;
            _Destination = null;
        }
    }

    public WorldObject Parent
    {
        get
        {
            if (_Parent == null)
            {
                // Resolved by ID across all world objects, so the parent can be any WorldObject
                // type.
                _Parent = AMCore.Instance.worldData.GetWorldObjectByID(_ParentID, false);
            }
            return _Parent;
        }
        set
        {
            // Assigning an object keeps the ID in step: it takes the object's ID, or -1 for null.
            // Assigning the same reference again does nothing.
            if (!ReferenceEquals(_Parent, value))
            {
                _Parent = value;
                _ParentID = value != null ? value.ID : -1;
            }
        }
    }

    public AirportWO CurrentAirport
    {
        get
        {
            if (_CurrentAirport == null)
            {
                _CurrentAirport = AMCore.Instance.worldData.airports.Find(item => item.Key == CurrentAirportKey);
            }
            return _CurrentAirport;
        }
    }

    public AirportWO Destination
    {
        get
        {
            if (_Destination == null)
            {
                _Destination = AMCore.Instance.worldData.airports.Find(item => item.Key == DestinationKey);
            }
            return _Destination;
        }
    }

    public float LifeTime
    {
        get
        {
            // Time elapsed since creation; a passenger created at 120 reads 30 when global game
            // time is 150.
            return GameTime.GlobalGameTime - InitGameTimeStamp;
        }
    }

    public override WOSharedInfo GetSharedInfo()
    {
        return mySharedInfo;
    }

    public override IWorldObjectComponent GetMyComponent()
    {
        // Passengers have no component, and SetComponent ignores any value passed in.
        return null;
    }

    public override void SetComponent(IWorldObjectComponent value)
    {
    }


    public override void Dispose()
    {
        base.Dispose();
        State = PassengerState.idle;
        StatePosition = 0;
        StateDuration = 0;
        Happiness = 0;
        HappinessDecrementFactor = 0;
        UnitSize = 0;
        IsTransfer = false;
        IsTransfering = false;
        // The visited list is cleared before it is nulled, so anyone still holding it sees it
        // empty.
        if (VisitedAirports != null)
        {
            VisitedAirports.Clear();
            VisitedAirports = null;
        }
        HasArrived = false;
        InitGameTimeStamp = 0;
        _ParentID = 0;
        _CurrentAirportKey = null;
        _DestinationKey = null;
        _Parent = null;
        _CurrentAirport = null;
        _Destination = null;
        _mySharedInfo = null;
    }
}
