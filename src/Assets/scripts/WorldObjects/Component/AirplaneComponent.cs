using UnityEngine;

/// <summary>
/// Lets others bend the route an airplane flies (e.g. the hurricane vortex, SuckAirplaneVisualizer).
/// </summary>
public delegate void AirplaneRoutePathEvent(int ID, ref LinearPath path);
/// <summary>
/// Lets others move an airplane away from its route position.
/// </summary>
public delegate void AirplanePositionsEvent(int ID, ref Vector3 currentPos, ref Vector3 targetPos);

/// <summary>
/// The airplane on the globe (world layer): places the GameObject of an AirplaneWO on the route between its current airport
/// and its destination, following the state of the airplane statemachine. Runs on game time (GameTimePriority.airplaneComponents),
/// so it halts with the simulation.
/// </summary>
public class AirplaneComponent : MonoBehaviour, IWorldObjectComponent, IGameTimeListener, IResettableGameObject
{
    [SerializeField] int myWorldObjectID = -1;
    AirplaneWO _myAirplaneWO;

    public bool isSelected;
    // False: the visual is out of date, the route is rebuilt and the airplane put in place at the next update
    public bool Visualize;

    [HideInInspector]
    public Vector3 currentPos;
    [HideInInspector]
    public Vector3 targetPos;
    // Speed along the route (world units per game second)
    [HideInInspector]
    public float currentVelocity;

    public AirplaneRoutePathEvent alterRoutePathDelegate;
    public AirplanePositionsEvent alterPositionsDelegate;

    // Height of the flights above the globe (part of the globe radius), points per route, radius of the holding pattern
    [SerializeField] float flightAltitude = 0.03f;
    [SerializeField] int routePathPoints = 32;
    [SerializeField] float holdingRadius = 0.02f;

    // Parts of a flight: climbing until, descending from, and the legs of the landing
    const float climbEnd = 0.1f;
    const float descentStart = 0.9f;
    const float landingStart = 0.97f;

    LinearPath routePath;
    Vector3 routeStart;
    Vector3 routeEnd;
    Transform myTransform;

    AirplaneWO myAirplaneWO
    {
        get
        {
            if ((_myAirplaneWO == null || _myAirplaneWO.isDisposed) && myWorldObjectID != -1)
            {
                _myAirplaneWO = AMCore.Instance.worldData.airplanes.Find(item => item.ID == myWorldObjectID);
            }
            return _myAirplaneWO;
        }
    }

    public WorldObject GetWorldObject()
    {
        return myAirplaneWO;
    }

    public void SetWorldObject(WorldObject value)
    {
        myWorldObjectID = value != null ? value.ID : -1;
        _myAirplaneWO = value as AirplaneWO;
        Visualize = false;
        if (myTransform != null && _myAirplaneWO != null)
        {
            UpdatePositions(0);
        }
    }

    public Transform GetTransform()
    {
        return transform;
    }

    void Awake()
    {
        myTransform = transform;
    }

    void Start()
    {
        GameTime.AddListener(GameTimePriority.airplaneComponents, this);
        UpdatePositions(0);
    }

    void OnDestroy()
    {
        GameTime.RemoveListener(GameTimePriority.airplaneComponents, this);
    }

    public void UpdateGameTime(float globalGameTime, float deltaGameTime)
    {
        UpdatePositions(deltaGameTime);
    }

    // Stored in its pool: the airplane is gone
    public void ResetGameObject()
    {
        myWorldObjectID = -1;
        _myAirplaneWO = null;
        isSelected = false;
        Visualize = false;
        alterRoutePathDelegate = null;
        alterPositionsDelegate = null;
        routePath = null;
        currentVelocity = 0f;
    }

    void UpdatePositions(float deltaGameTime)
    {
        AirplaneWO airplane = myAirplaneWO;
        if (airplane == null || airplane.isDisposed || myTransform == null) return;

        AirportWO airport = airplane.CurrentAirport;
        if (airport == null) return;

        Vector3 previousPos = currentPos;
        AirportWO destination = airplane.CurrentDestination;

        if (destination != null && IsFlying(airplane.State))
        {
            bool airborneStart = airplane.State == AirplaneState.gotoDiversionAirport && airplane.RouteInterruptedStartPos != Vector3.zero;
            Vector3 start = airborneStart ? airplane.RouteInterruptedStartPos : airport.WorldPosition;
            if (!Visualize || routePath == null || start != routeStart || destination.WorldPosition != routeEnd)
            {
                BuildRoutePath(start, destination.WorldPosition, airborneStart);
            }

            if (alterRoutePathDelegate != null)
            {
                alterRoutePathDelegate(airplane.ID, ref routePath);
            }

            float statePosition = Mathf.Clamp01(airplane.StatePosition);
            if (airplane.State == AirplaneState.inAirQueue)
            {
                // Holding pattern around the start of the descent
                Vector3 center = GetRoutePoint(descentStart);
                float angle = statePosition * Mathf.PI * 2f;
                currentPos = GetHoldingPoint(center, angle);
                targetPos = GetHoldingPoint(center, angle + 0.1f);
            }
            else
            {
                float routePosition = GetRoutePosition(airplane.State, statePosition);
                currentPos = GetRoutePoint(routePosition);
                targetPos = GetRoutePoint(Mathf.Min(1f, routePosition + 0.01f));
            }
        }
        else
        {
            // On the ground, facing the next destination
            currentPos = airport.WorldPosition;
            targetPos = destination != null ? Vector3.Lerp(airport.WorldPosition, destination.WorldPosition, 0.01f) : currentPos;
            routePath = null;
        }

        if (alterPositionsDelegate != null)
        {
            alterPositionsDelegate(airplane.ID, ref currentPos, ref targetPos);
        }

        if (!Visualize)
        {
            currentVelocity = 0f;
        }
        else if (deltaGameTime > 0)
        {
            currentVelocity = (currentPos - previousPos).magnitude / deltaGameTime;
        }

        myTransform.position = currentPos;
        Vector3 forward = targetPos - currentPos;
        if (forward.sqrMagnitude > 0f)
        {
            myTransform.rotation = Quaternion.LookRotation(forward, currentPos.normalized);
        }

        Visualize = true;
    }

    static bool IsFlying(AirplaneState state)
    {
        return state == AirplaneState.isDeparting || state == AirplaneState.isFlying || state == AirplaneState.gotoDiversionAirport ||
            state == AirplaneState.inAirQueue || state == AirplaneState.isDescending || state == AirplaneState.isLanding;
    }

    // Where on the route (0-1) each flight state runs
    static float GetRoutePosition(AirplaneState state, float statePosition)
    {
        switch (state)
        {
            case AirplaneState.isDeparting: return Mathf.Lerp(0f, climbEnd, statePosition);
            case AirplaneState.isDescending: return Mathf.Lerp(descentStart, landingStart, statePosition);
            case AirplaneState.isLanding: return Mathf.Lerp(landingStart, 1f, statePosition);
            default: return Mathf.Lerp(climbEnd, descentStart, statePosition);
        }
    }

    // A great circle from start to end, lifted to flight altitude between the climb and the descent
    void BuildRoutePath(Vector3 start, Vector3 end, bool startsAirborne)
    {
        routeStart = start;
        routeEnd = end;

        float globeRadius = end.magnitude;
        int count = Mathf.Max(2, routePathPoints);
        Vector3[] points = new Vector3[count];
        for (int i = 0; i < count; i++)
        {
            float t = i / (float)(count - 1);
            float climb = startsAirborne ? 1f : Mathf.Clamp01(t / climbEnd);
            float descent = Mathf.Clamp01((1f - t) / (1f - descentStart));
            float altitude = Mathf.Min(climb, descent) * flightAltitude * globeRadius;
            points[i] = Vector3.Slerp(start.normalized, end.normalized, t).normalized * (globeRadius + altitude);
        }
        routePath = new LinearPath(points);
    }

    Vector3 GetRoutePoint(float routePosition)
    {
        return routePath.GetPointsOnPath(new float[] { routePosition }, true, false)[0];
    }

    Vector3 GetHoldingPoint(Vector3 center, float angle)
    {
        Vector3 up = center.normalized;
        Vector3 side = Vector3.Cross(up, Vector3.up);
        if (side.sqrMagnitude < 0.0001f)
        {
            side = Vector3.Cross(up, Vector3.right);
        }
        side = side.normalized;
        Vector3 front = Vector3.Cross(up, side);
        return center + (side * Mathf.Cos(angle) + front * Mathf.Sin(angle)) * holdingRadius * center.magnitude;
    }
}
