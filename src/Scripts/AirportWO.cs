/*
 * Stores one airport's saved description and runtime state: identity and location, weather flags,
 * ownership, route connections, placed entities and terminals, and the queues of airplanes and
 * passengers at it. Capacity figures such as landing slots, popularity slots and the happiness
 * bonus are sums over the shared info of the airport's entities, collected by
 * GetAllAirportEntities into a cached list. That list is rebuilt only when entitiesUpToDate is
 * false or an update is forced. Gate queries walk each terminal's gates and treat a gate with no
 * destination key as free. AddAirplane admits an airplane only while the landing points fit within
 * GetLandingSlots, except at a diversion airport.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using JalteVex.Garvavik;

[Serializable]
[Editable]
public class AirportWO : WorldObject, IAirplanesQueueWO, IPassengersQueueWO
{
    [Savable]
    [Editable]
    public string Key;

    [Savable]
    [Editable]
    public string FullName;

    [Savable]
    [Editable]
    public AirportClassification Classification;

    [Savable]
    [Editable]
    public CityType CityType;
    [Savable]
    [Editable]
    public EnvironmentType EnvironmentType;

    [Savable]
    [Editable]
    public string CityName;

    [Savable]
    [Editable]
    public float Price;

    [Savable]
    [Editable]
    public int BasePopularitySlots;

    [Savable]
    [Editable]
    public float GameLatitude;

    [Savable]
    [Editable]
    public float GameLongitude;

    [Savable]
    [Editable]
    public Vector2 ScenePrefabRotation;

    [Savable]
    [Editable]
    public ModularAirportDescriptor AirportEnvironment;

    [Savable]
    [Editable]
    public string Description;

    [Savable]
    [Editable]
    public WeatherCondition WeatherException = WeatherCondition.unknown;

    [Savable]
    public WeatherCondition weatherCondition;

    [Savable]
    public WeatherCondition oldWeatherCondition;

    [Savable]
    public bool IsAffectedByGlobalClimate = true;

    [Savable]
    public bool immuneToWeatherEffects;

    [Savable]
    public bool isDiversionAirport;
    
    [Savable]
    [Editable]
    public float RealLatitude;

    [Savable]
    [Editable]
    public float RealLongitude;

    [Savable]
    [Editable] 
    public bool Owned = true;

    [Savable]
    public bool ActivityLocked;

    [Savable]
    [Editable]
    public string UnlockTag;

    [Savable]
    public List<ConnectionData> Connections = new List<ConnectionData>();

    [Savable]
    public List<AirportEntityWO> Entities = new List<AirportEntityWO>();
    
    [Savable]
    public List<TerminalWO> Terminals = new List<TerminalWO>();

    [Savable]
    public AirplanesQueue airportAirplanes = new AirplanesQueue();

    [Savable]
    public PassengersQueue airportPassengers = new PassengersQueue();
    
    [Savable]
    public PassengersWaveData waveData;
    
    [Savable]
    public float InitialLayer2CameraRotationY = 0;

    [Savable]
    public List<AirportEntityType> TypesRemovedByEvent = new List<AirportEntityType>();

    [Savable]
    public float DisabledTimeStamp;

    public bool IsDisabled;

    public AirportComponent myComponent;
    /// <summary>
    /// Set to true after each rebuild of the entity list; in the code shown only Dispose sets it
    /// back to false, so after Entities, Terminals or gates change the cached list stays as it was
    /// until the flag is cleared or forceUpdate is passed.
    /// </summary>
    public bool entitiesUpToDate;

    private AirportSharedInfo _mySharedInfo;
    /// <summary>
    /// Reused for every rebuild and returned directly to callers.
    /// </summary>
    private List<AirportEntityWO> _allEntities = new List<AirportEntityWO>();
    private Vector3 _worldPosition = Vector3.zero;
    /// <summary>
    /// Marks that _worldPosition is valid, whether it was computed or assigned.
    /// </summary>
    private bool _worldPosSet;

    public AirportSharedInfo mySharedInfo
    {
        get
        {
            if (_mySharedInfo == null)
            { 
                    // Every airport gets the same AirportSharedInfo object from the library, not a
                    // per-key entry.
                    _mySharedInfo = AMCore.Instance.libraries.sharedInfo.AirportSharedInfo;
            }
            return _mySharedInfo;
        }
    }

    public Vector3 WorldPosition
    {
        get
        {
            // The position is computed once from the airport's coordinates through GlobeHelper;
            // assigning a value stores it and skips that computation.
            if (!_worldPosSet)
            {
                _worldPosition = GlobeHelper.GetAirportWorldposByLongLat(this);
                _worldPosSet = true;
            }
            return _worldPosition;
        }
        set
        {
            _worldPosition = value;
            _worldPosSet = true;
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
        myComponent = value as AirportComponent;
    }

    public PassengersQueue GetPassengersQueue()
    {
        return airportPassengers;
    }

    public AirplanesQueue GetAirplanesQueue()
    {
        return airportAirplanes;
    }

    public ConnectionData GetConnectionByDestinationKey(string destinationKey)
    {
        // Returns null when no connection leads to the given key.
        return Connections.Find(item => item.DestinationKey == destinationKey);
    }

    public List<string> GetDestinationKeys()
    {
        // Keys come out in the same order as Connections.
        var returnResult = new List<string>(Connections.Count);
        foreach (var item in Connections)
        {
            returnResult.Add(item.DestinationKey);
        }
        return returnResult;
    }

    public AirportWO[] GetDestinationWOs()
    {
        return AMCore.Instance.worldData.GetAirportsFromKeys(this.GetDestinationKeys().ToArray());
    }

    public GateWO GetAvailableGate()
    {
        var gateWos = new List<GateWO>();
        foreach (TerminalWO terminal in Terminals)
        {
            foreach (GateWO gateData in terminal.Gates)
            {
                // A gate counts as free when its DestinationKey is null or empty.
                if (gateData.DestinationKey == null || gateData.DestinationKey == string.Empty)
                {
                    gateWos.Add(gateData);
                }
            }
        }

        if (gateWos.Count > 0)
        {
            // The first free modern gate, in terminal and gate order, is preferred; otherwise the
            // free list is shuffled and its first entry returned, so repeated calls may pick
            // different gates.
            var modernGate = gateWos.Find(item=> item.myData.airportEntityType == AirportEntityType.terminalGateModern);

            if(modernGate != null) {
                return modernGate;
            } else {
                gateWos.Shuffle();
                return gateWos[0];
            }
        }

        // No free gate in any terminal.
        return null;
    }
    public bool CheckAvailableGate()
    {
        
        // Same free-gate test as GetAvailableGate, but it stops at the first match without
        // building a list.
        foreach (TerminalWO terminal in Terminals)
        {
            foreach (GateWO gateData in terminal.Gates)
            {
                if (gateData.DestinationKey == null || gateData.DestinationKey == string.Empty)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Returns all free gates in terminal order; the array is empty, not null, when none are free.
    /// </summary>
    public GateWO[] GetAvailableGates()
    {
        List<GateWO> returnList = new List<GateWO>();

        foreach (TerminalWO terminal in Terminals)
        {
            foreach (GateWO gateData in terminal.Gates)
            {
                if (gateData.DestinationKey == null || gateData.DestinationKey == string.Empty)
                {
                    returnList.Add(gateData);
                }
            }
        }

        return returnList.ToArray();
    }

    /// <summary>
    /// Returns the first gate in terminal order whose DestinationKey equals Key; a null Key matches
    /// a gate whose DestinationKey is null.
    /// </summary>
    public GateWO GetGateByDestinationKey(string Key)
    {
        foreach (TerminalWO terminal in Terminals)
        {
            GateWO returnValue = terminal.Gates.Find(item => item.DestinationKey == Key);
            if (returnValue != null)
            {
                return returnValue;
            }
        }
        return null;
    }

    public GateWO GetGateByID(int ID)
    {
        foreach (TerminalWO terminal in Terminals)
        {
            GateWO returnValue = terminal.Gates.Find(item => item.ID == ID);
            if (returnValue != null)
            {
                return returnValue;
            }
        }
        return null;
    }

    public bool AddAirplane(AirplaneWO airplane)
    {
        // An airplane already in the queue counts as added and is not added twice.
        if (airportAirplanes.Contains(airplane))
            return true;
        // Diversion airports accept any airplane without checking capacity.
        if (isDiversionAirport)
        {
            airportAirplanes.Add(airplane);
            return true;
        }
        // Capacity check: with 6 landing points already used, 8 slots and an airplane needing 3, 9
        // > 8 rejects it, while an airplane needing 2 fits exactly.
        if (airportAirplanes.GetTotalLandingPoints() + airplane.mySharedInfo.LandingPoints > GetLandingSlots())
            return false;
        airportAirplanes.Add(airplane);
        return true;
    }

    public bool RemoveAirplane(AirplaneWO airplane)
    {
        // Reports whatever the airplane queue's Remove returns.
        return airportAirplanes.Remove(airplane);
    }

    public int GetLandingSlots()
    {
        // Each entity's LandingSlotsInc is summed as a float, then scaled by the global
        // landing-slot multiplier and rounded up; e.g. a sum of 7 with multiplier 1.5 gives 10.5,
        // then 11.
        var returnResult = 0f;
        var entities = GetAllAirportEntities();
        foreach (var entity in entities)
        {
            returnResult += entity.mySharedInfo.LandingSlotsInc;
        }

        returnResult = Mathf.RoundToInt(Mathf.Ceil(returnResult * AMCore.Instance.settings.gameStats.GetLandingSlotMultiplier));

        // Weather then scales the result, except at immune airports where the factor is forced to
        // 1. A factor of zero or below is ignored, leaving the unscaled value; 11 with a factor of
        // 0.5 gives 5.5.
        var weatherMult = AMCore.Instance.weatherManager.getWeatherEffectMultiplier(this);
        if(this.immuneToWeatherEffects) weatherMult = 1f;
        if(weatherMult > 0f) {
            returnResult *= weatherMult;
        }
        
        // The cast truncates, so 5.5 becomes 5.
        return (int)returnResult;
    }

    public int GetPopularitySlots()
    {
        // Starts from BasePopularitySlots and adds every entity's PopularitySlotsInc; the reverse
        // loop order does not change the sum.
        var returnResult = BasePopularitySlots;
        var entities = GetAllAirportEntities();
        for (int i = entities.Count - 1; i > -1; i--)
        {
            returnResult += entities[i].mySharedInfo.PopularitySlotsInc;
        }
        return returnResult;
    }

    public float GetHappinessPercentageInc()
    {
        // Sum of every entity's HappinessPercentageInc, 0 when the airport has no entities.
        var returnResult = 0f;
        var entities = GetAllAirportEntities();
        for (int i = entities.Count - 1; i > -1; i--)
        {
            returnResult += entities[i].mySharedInfo.HappinessPercentageInc;
        }
        return returnResult;
    }

    public List<AirportEntityWO> GetAllAirportEntities(bool forceUpdate = false)
    {
        // Returns the cached list itself, not a copy, so changes a caller makes to it alter the
        // cache.
        if (!forceUpdate && entitiesUpToDate && _allEntities != null)
            return _allEntities;

        if (_allEntities != null)
        {

            // Rebuild order is Entities first, then each terminal followed by its own gates.
            _allEntities.Clear();
            _allEntities.AddRange(Entities);

            foreach (var terminal in Terminals)
            {
                _allEntities.Add(terminal);
                _allEntities.AddRange(terminal.Gates.ToArray());
            }
        }
        else
        {
            // _allEntities becomes null only in Dispose, so this branch logs an error and returns
            // null, and the up-to-date flag is still set.
            if (DebugMaster.LOGS_LEVEL >= 1) Debug.LogError("_allEntities == null");
        }
        entitiesUpToDate = true;
        return _allEntities;
    }

    public override void Dispose()
    {
        base.Dispose();

        Key = null;
        FullName = null;
        Classification = AirportClassification.basic;
        CityType = CityType.cultural;
        EnvironmentType = EnvironmentType.grass;
        CityName = null;
        Price = 0;
        BasePopularitySlots = 0;
        GameLatitude = 0;
        GameLongitude = 0;
        Price = 0;
        ScenePrefabRotation = Vector2.zero;
        if (AirportEnvironment != null)
            AirportEnvironment.Dispose();
        AirportEnvironment = null;
        Description = null;
        weatherCondition = WeatherCondition.good;
        oldWeatherCondition = WeatherCondition.good;
        IsAffectedByGlobalClimate = false;
        immuneToWeatherEffects = false;
        RealLatitude = 0;
        RealLongitude = 0;
        Owned = false;
        UnlockTag = null;
        if (Connections != null)
        {
            // Connections, entities and terminals are each disposed from last to first, then their
            // lists are nulled.
            for (int i = Connections.Count - 1; i > -1; i--)
            {
                Connections[i].Dispose();
            }
            Connections = null;
        }
        if (Entities != null)
        {
            for (int i = Entities.Count - 1; i > -1; i--)
            {
                Entities[i].Dispose();
            }
            Entities = null;
        }
        if (Terminals != null)
        {
            for (int i = Terminals.Count - 1; i > -1; i--)
            {
                Terminals[i].Dispose();
            }
            Terminals = null;
        }

        if (airportAirplanes != null)
        {
            airportAirplanes.Dispose();
            airportAirplanes = null;
        }

        if (airportPassengers != null)
        {
            airportPassengers.Dispose();
            airportPassengers = null;
        }

        if (waveData != null)
        {
            waveData.Dispose();
            waveData = null;
        }

        InitialLayer2CameraRotationY = 0;

        // Object.Destroy can't be used in edit mode, so the GameObject is destroyed immediately
        // there and at the end of the frame during play.
        if (myComponent != null)
        {
            if (!Application.isPlaying)
            {
                UnityEngine.Object.DestroyImmediate(myComponent.gameObject);
            }
            else
            {
                UnityEngine.Object.Destroy(myComponent.gameObject);
            }
        }

        // The cache flags and the stored position are reset, so later reads compute them again.
        entitiesUpToDate = false;
        if (_allEntities != null)
        {
            _allEntities.Clear();
            _allEntities = null;
        }
        _mySharedInfo = null;
        _worldPosition = Vector3.zero;
        _worldPosSet = false;
    }

    public override string ToString()
    {
        return "AirportWO [" + Key + "]";
    }
}
