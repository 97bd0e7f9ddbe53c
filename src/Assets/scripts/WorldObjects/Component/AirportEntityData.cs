/*
 * Serializable records for airport state: a building placement (entity type, area and slot), a
 * route between two airports, and a time-value sample. ConnectionData saves keys, distances,
 * histories and flags. Its airport and gate references are caches, resolved from the keys on first
 * access and dropped by ClearRelations or Dispose.
 */
using UnityEngine;
using JalteVex.Garvavik;

[System.Serializable]
[Editable]
public class AirportEntityData
{
    [Savable]
    [Editable]
    public AirportEntityType airportEntityType;
    [Savable]
    [Editable]
    public string areaName;
    [Savable]
    [Editable]
    public string slotName;

    public void Dispose()
    {
        // Resets the type to serviceCenter and nulls both names.
        this.airportEntityType = AirportEntityType.serviceCenter;
        this.areaName = null;
        this.slotName = null;
    }
    public AirportEntityData Clone()
    {
        // Copies field by field; the strings are immutable, so the clone shares nothing that can
        // change under the original.
        return new AirportEntityData() { airportEntityType = this.airportEntityType, areaName = this.areaName, slotName = this.slotName };
    }
}
[System.Serializable]
[Editable]
public class ConnectionData
{
    /// <summary>
    /// Both keys are resolved through Find. An unknown key yields null, and InitConstructor then
    /// throws a NullReferenceException when it reads Key.
    /// </summary>
    public ConnectionData(string StartKey, string DestinationKey)
    {
        AirportWO start = AMCore.Instance.worldData.airports.Find(item => item.Key == StartKey);
        AirportWO destination = AMCore.Instance.worldData.airports.Find(item => item.Key == DestinationKey);
        InitConstructor(start, destination);
    }
    public ConnectionData(AirportWO StartAirport, AirportWO DestinationAirport)
    {
        InitConstructor(StartAirport, DestinationAirport);
    }

    [Savable]
    public string StartKey;
    [Savable]
    public string DestinationKey;

    [Savable]
    public DistanceClassification DistanceClass;
    [Savable]
    public float RealGlobeDistance;
    [Savable]
    public float GameGlobeDistance;
    [Savable]
    public FieldHistory incomeHistory = new FieldHistory(-1);
    [Savable]
    public FieldHistory expenseHistory = new FieldHistory(-1);
    [Savable]
    public FieldHistory popularityPointsHistory = new FieldHistory(-1);
    [Savable]
    [SerializeField]
    int _popularityPoints = 1;
    [Savable]
    public bool isPrimairy;
    [Savable]
    public bool activityLocked;

    [Savable]
    public TicketPriceIndicator priceIndicator = TicketPriceIndicator.normal;

    /// <summary>
    /// The setter ignores a value equal to the current one, so the history records only changes. On
    /// a new connection (value 1), setting 1 adds nothing, while setting 3 stores 3 and appends it
    /// to popularityPointsHistory.
    /// </summary>
    public int PopularityPoints
    {
        get 
        { 
            return _popularityPoints; 
        }
        set
        {
            if (value == _popularityPoints)
            {
                return;
            }
            _popularityPoints = value;
            if (popularityPointsHistory != null)
            {
                popularityPointsHistory.AddValue(value, -1f);
            }
        }
    }

    /// <summary>
    /// Computes the three distance values once, at construction. They are saved fields, and nothing
    /// in this class recomputes them.
    /// </summary>
    void InitConstructor(AirportWO StartAirport, AirportWO DestinationAirport)
    {
        StartKey = StartAirport.Key;
        DestinationKey = DestinationAirport.Key;
        RealGlobeDistance = GlobeHelper.CalcRealGlobeDistance(StartAirport, DestinationAirport);
        GameGlobeDistance = GlobeHelper.CalcGameGlobeDistance(StartAirport, DestinationAirport);
        DistanceClass = GlobeHelper.CalcDistanceClassification(StartAirport, DestinationAirport);
        _startAirport = StartAirport;
        _destinationAirport = DestinationAirport;
    }

    AirportWO _destinationAirport;
    AirportWO _startAirport;
    GateWO _gate;

    /// <summary>
    /// Drops only the cached references. The next access to StartAirport, DestinationAirport or
    /// Gate looks them up again from the saved keys.
    /// </summary>
    public void ClearRelations()
    {
        _gate = null;
        _startAirport = null;
        _destinationAirport = null;
    }

    public AirportWO StartAirport
    {
        get
        {
            if (_startAirport == null)
            {
                _startAirport = AMCore.Instance.worldData.airports.Find(item => item.Key == StartKey);
            }
            return _startAirport;
        }
    }
    public AirportWO DestinationAirport
    {
        get
        {
            if (_destinationAirport == null)
            {
                _destinationAirport = AMCore.Instance.worldData.airports.Find(item => item.Key == DestinationKey);
            }
            return _destinationAirport;
        }
    }
    public GateWO Gate
    {
        get
        {
            if (_gate == null)
            {
                // The gate is found through the start airport by destination key, so StartAirport
                // is resolved first.
                _gate = StartAirport.GetGateByDestinationKey(DestinationKey);
            }
            return _gate;
        }
    }

    public void Dispose()
    {
        ClearRelations();
    }
}
[System.Serializable]
public class FieldTimeStamp
{
    public FieldTimeStamp(float gameTime, int Value)
    {
        this.gameTime = gameTime;
        this.value = Value;
    }

    [Savable]
    public float gameTime;
    [Savable]
    public int value;


    public void Dispose()
    {
        this.gameTime = 0f;
        this.value = 0;
    }
}
