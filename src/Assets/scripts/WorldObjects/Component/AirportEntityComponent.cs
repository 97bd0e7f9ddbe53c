using UnityEngine;

/// <summary>
/// The component that ties the GameObject of a building in the airport layer to its AirportEntityWO
/// (see AirportEntityController.AttachComponentToWO).
/// </summary>
public class AirportEntityComponent : MonoBehaviour, IWorldObjectComponent
{
    [SerializeField] int myWorldObjectID = -1;
    AirportEntityWO _myAirportEntityWO;

    public WorldObject GetWorldObject()
    {
        if ((_myAirportEntityWO == null || _myAirportEntityWO.isDisposed) && myWorldObjectID != -1)
        {
            _myAirportEntityWO = AMCore.Instance.worldData.GetWorldObjectByID(myWorldObjectID, false) as AirportEntityWO;
        }
        return _myAirportEntityWO;
    }

    public void SetWorldObject(WorldObject value)
    {
        myWorldObjectID = value != null ? value.ID : -1;
        _myAirportEntityWO = value as AirportEntityWO;
    }

    public Transform GetTransform()
    {
        return transform;
    }
}
