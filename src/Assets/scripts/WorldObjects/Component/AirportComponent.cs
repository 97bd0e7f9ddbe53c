/*
 * Ties a scene object to an airport world object through a stored ID and places it on the globe.
 * The airport is looked up from worldData on first use and cached. Start positions the object and
 * caches the main camera's transform and its own.
 */
using UnityEngine;

public class AirportComponent : MonoBehaviour, IWorldObjectComponent
{
    [SerializeField] int myWorldObjectID;
    AirportWO _myAirportWO;
    public AirportWO myAirportWO
    {
        get
        {
            if (_myAirportWO == null)
            {
                // A failed lookup leaves the cache null, so the search repeats on each access.
                // Once found, the cached object is kept even if SetWorldObject later changes the
                // ID.
                _myAirportWO = AMCore.Instance.worldData.airports.Find(item => item.ID == myWorldObjectID);
            }
            return _myAirportWO;
        }
    }
    public bool isSelected;
    bool isVisible = true;
    bool isShowingInfo;
    [HideInInspector]
    public float AirportIconScreenPosScale;
    [HideInInspector]
    public float AirportIconOwnedLerp;
    [HideInInspector]
    public Rect AirportIconKeyRect;
    [HideInInspector]
    public Rect AirportIconNameRect;
    [HideInInspector]
    public Vector2 AirportIconScreenPos;
    [HideInInspector]
    public bool AirportIconIsOnLeft;
    Transform mainCamTransform;
    Transform myTransform;

    public WorldObject GetWorldObject()
    {
        return myAirportWO;
    }
    public void SetWorldObject(WorldObject value)
    {
        myWorldObjectID = value.ID;
    }
    public Transform GetTransform()
    {
        return transform;
    }

    void Start()
    {
        ApplyWOPositionValues();
        mainCamTransform = Camera.main.transform;
        myTransform = transform;
    }

    public void ApplyWOPositionValues()
    {
        Vector3 tUnitPosition = myAirportWO.WorldPosition.normalized;
        transform.position = myAirportWO.WorldPosition;
        transform.transform.rotation = Quaternion.identity;
        Transform tAirportIconPin = GameObjectHelper.FindChild(transform, "airportIconPin", false);
        if (tAirportIconPin != null)
        {
            tAirportIconPin.localRotation = Quaternion.identity;
            tAirportIconPin.localPosition = Vector3.zero;
        }
        // Points the object's up axis away from the world origin. The pin was reset just before,
        // so repeated calls do not stack rotations.
        transform.up = tUnitPosition;
        if (tAirportIconPin != null)
        {
            // This two-argument RotateAround takes its angle in radians, hence the Deg2Rad
            // conversion of ScenePrefabRotation.
            tAirportIconPin.RotateAround(transform.forward, myAirportWO.ScenePrefabRotation.x * Mathf.Deg2Rad);
            tAirportIconPin.RotateAround(tUnitPosition, myAirportWO.ScenePrefabRotation.y * Mathf.Deg2Rad);
        }
        
    }
}
