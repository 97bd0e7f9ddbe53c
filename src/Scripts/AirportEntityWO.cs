/*
 * Represents one placed entity at an airport, holding its saved AirportEntityData and the key of
 * the airport that owns it. Shared info is matched by the entity type in myData and the parent
 * airport by key, both resolved lazily and cached; Dispose releases the data and clears these
 * links.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;
using JalteVex.Garvavik;

[Serializable]
[Editable]
public class AirportEntityWO : WorldObject
{
    [SerializeField]
    [Savable]
    [Editable]
    public AirportEntityData myData = new AirportEntityData();
    [SerializeField]
    [Savable]
    private string _ParentAirportKey;

    private AirportEntitySharedInfo _mySharedInfo;
    public AirportEntityComponent myComponent;
    private AirportWO _ParentAirport;

    public AirportEntitySharedInfo mySharedInfo
    {
        get
        {
            // Without myData there is no type to match, so the getter returns null and tries again
            // on a later read.
            if (_mySharedInfo == null && myData != null)
            {
                _mySharedInfo = AMCore.Instance.libraries.sharedInfo.AirportEntitySharedInfo.Find(item => item.EntityType == myData.airportEntityType);
            }
            return _mySharedInfo;
        }
    }

    public string ParentAirportKey
    {
        get
        {
            return _ParentAirportKey;
        }
        set
        {
            // Dropping the cached parent makes ParentAirport search again with the new key.
            _ParentAirportKey = value;
            _ParentAirport = null;
        }
    }

    public AirportWO ParentAirport
    {
        get
        {
            if (_ParentAirport == null)
            {
                _ParentAirport = AMCore.Instance.worldData.airports.Find(item => item.Key == _ParentAirportKey);
            }
            return _ParentAirport;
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
        // The as cast leaves myComponent null for a component of another type.
        myComponent = value as AirportEntityComponent;
    }

    public override void Dispose()
    {
        base.Dispose();
        // The component reference is only dropped here; it is neither pooled nor destroyed.
        myComponent = null;
        _mySharedInfo = null;
        _ParentAirport = null;
        _ParentAirportKey = null;
        if (myData != null)
        {
            myData.Dispose();
            myData = null;
        }
    }
}
