/*
 * Runs the hurricane countermeasures on the world globe: weather-report tile paths along a
 * hurricane track, lock effects on airports, diversion airports with marker zones, and a
 * super-manager mode that combines these and reroutes endangered airplanes. Apply methods set
 * flags on the world's airports, airplanes and bridges and create visuals that the matching Undo
 * methods clear at the end of the turn. UpdateGameTime, driven each tick, animates the report
 * tiles and uses the airport flags to send flying airplanes to diversion airports. Small data
 * classes describe available, active and card-level countermeasure info, and a MonoBehaviour
 * pauses and resumes a hurricane prefab's particles, material speed and animations.
 */
using UnityEngine;
using System.Collections.Generic;
using static Utils;
using System.Linq;
using JalteVex.Garvavik;

/// <summary>
/// Keeps every visual object it creates (report tiles, lock effects, diversion markers) in its own
/// collections so the matching undo call can find and remove it; the gameplay flags themselves live
/// on the AirportWO and AirplaneWO objects.
/// </summary>
public class HurricaneCountermeasureController : BaseCounterMeasureController
{
    /// <summary>
    /// Target spacing of report tiles in globe-distance units; a segment gets max(4, ceil(dist /
    /// 2)) subdivisions, e.g. a segment of 9 units gets ceil(4.5) = 5.
    /// </summary>
    const float WeatherReportTileDistance = 2.0f;
    /// <summary>
    /// Each tile position is normalized and scaled to this length, so tiles sit on one sphere
    /// whatever the length of the input path points.
    /// </summary>
    const float WeatherReportTileHeight = 103.0f;
    /// <summary>
    /// Serves both as the marker zone radius and as the capture distance in
    /// UpdateDiversionAirports, where it is compared squared (625).
    /// </summary>
    const float DiversionAirportRadius = 25f;

    /// <summary>
    /// Airplanes closer than this to the hurricane's current position are diverted; compared
    /// squared, so the limit is 400.
    /// </summary>
    const float SuperManagerDangerRadius = 20.0f;

    /// <summary>
    /// A report stays here through dropIn and idle, and is removed and disposed only when its
    /// dropOut animation reaches zero.
    /// </summary>
    List<WeatherReport> weatherReports = new List<WeatherReport>();
    /// <summary>
    /// Keyed by airport Key; an entry means a lock effect is shown, and the check on it keeps a
    /// second lock from adding a duplicate effect.
    /// </summary>
    Dictionary<string, AirportFXLock> airportLocks = new Dictionary<string, AirportFXLock>();
    Dictionary<AirportWO, WorldEventMarker> diversionAirportMarkers = new Dictionary<AirportWO, WorldEventMarker>();
    /// <summary>
    /// The Contains check on this list stops the same event from being super-managed twice before
    /// UndoCounterMeasures_SuperManagers clears it.
    /// </summary>
    List<BaseWorldEvent> superManagedWorldEvents = new List<BaseWorldEvent>();
    /// <summary>
    /// Airplanes already rerouted by the super manager; they are skipped on later ticks, so each is
    /// rerouted once until the undo sends them back.
    /// </summary>
    List<AirplaneWO> superManagedAirplanes = new List<AirplaneWO>();
    List<AirportWO> superManagedAirports = new List<AirportWO>();

    public HurricaneCountermeasureController(Transform parentTransform) : base(parentTransform) { }

    /// <summary>
    /// Steps run in a fixed order: report animation, then diversion-zone captures, then
    /// super-manager diversions. Nothing runs outside the world layer, so report animations pause
    /// there; the tile animation advances by Time.deltaTime, not by the passed game time.
    /// </summary>
    public void UpdateGameTime(float globalGameTime, float deltaGameTime)
    {
        if (AMCore.Instance.gameLayerManager.currentGameLayer != GameLayerType.world)
            return;

        UpdateWeatherReports();
        UpdateDiversionAirports();
        UpdateSuperManagers();
    }

    /// <summary>
    /// Only the lock effects are toggled; report tiles and diversion markers keep their visibility.
    /// </summary>
    public override void SetVisibility(bool visible)
    {
        //Make the locks disappear into the airspace.
        foreach (KeyValuePair<string, AirportFXLock> fxLock in airportLocks)
        {
            fxLock.Value.gameObject.SetActive(visible);
        }
    }

    public void SetGlobeSelectionMode()
    {
    }


    //Methods to call when taking countermeasure
    public bool ApplyCounterMeasure_WeatherInfo(BaseWorldEvent worldEvent)
    {
        if (worldEvent == null)
            return false;

        Vector3[] pathPoints = null;
        if (worldEvent is HurricaneWorldEvent)
            pathPoints = (worldEvent as HurricaneWorldEvent).pathPoints;
        else
            pathPoints = null;

        if (pathPoints == null || pathPoints.Length == 0)
            return false;

        WeatherReport report = CreateWeatherReportObject(pathPoints);
        if (report == null)
            return false;
        // A new report starts at progression 0, so dropIn animates the tiles in from nothing.
        report.state = WeatherReport.State.dropIn;

        weatherReports.Add(report);

        return true;
    }
    //Methods to undo countermeasure at the end of the turn
    public void UndoCounterMeasures_WeatherInfo()
    {
        if (weatherReports == null || weatherReports.Count == 0)
            return;

        foreach (WeatherReport report in weatherReports)
        {
            report.state = WeatherReport.State.dropOut;
        }
    }


    //Methods to call when taking countermeasure
    public bool ApplyCounterMeasure_LockAirport(AirportWO airport)
    {
        if (airport == null)
            return false;

        airport.ActivityLocked = true;
        Visualize_LockAirport(airport, 0.0f, true);

        return true;
    }

    /// <summary>
    /// Effects are staggered by 0.333 seconds per airport, so the third airport starts at 0.666;
    /// elements are not checked for null.
    /// </summary>
    public bool ApplyCounterMeasure_LockAirports(AirportWO[] airports)
    {
        if (airports == null || airports.Length == 0)
            return false;

        float delay = 0.0f;
        foreach (AirportWO airport in airports)
        {
            airport.ActivityLocked = true;
            Visualize_LockAirport(airport, delay, true);

            delay += 0.333f;
        }
        return true;
    }
    //Methods to undo countermeasure at the end of the turn
    public bool UndoCounterMeasure_LockAirport(AirportWO airport)
    {
        if (airport == null)
            return false;

        airport.ActivityLocked = false;
        Visualize_LockAirport(airport, 0.0f, false);

        return true;
    }
    /// <summary>
    /// Scans every world airport rather than a stored list, so it also unlocks airports locked by a
    /// diversion or by the super manager; the delay grows only for airports that were locked.
    /// </summary>
    public void UndoCounterMeasures_LockAirport()
    {
        float delay = 0.0f;
        foreach (AirportWO airport in AMCore.Instance.worldData.airports)
        {
            if (airport.ActivityLocked)
            {
                Visualize_LockAirport(airport, delay, false);
                airport.ActivityLocked = false;
                delay += 0.333f;
            }
        }
    }
    /// <summary>
    /// Unlocks every bridge the connection visualizer currently reports as visible, whoever locked
    /// it.
    /// </summary>
    public void UndoCounterMeasures_LockedConnections()
    {
        List<PassengerBridge> bridges = AMCore.Instance.visualizers.passengerConnections.GetVisibleBridges();
        foreach (PassengerBridge bridge in bridges)
        {
            bridge.UnlockActivity();
        }
    }



    //Methods to call when taking countermeasure
    public bool ApplyCounterMeasure_DiversionAirport(AirportWO airport)
    {
        if (airport == null)
            return false;

        if (!CheckDiversionAirportAllowed(airport))
        {
            return false;
        }

        airport.ActivityLocked = true;
        airport.isDiversionAirport = true;
        Visualize_DiversionAirport(airport, DiversionAirportRadius, true);

        return true;
    }
    /// <summary>
    /// True only for a non-null airport with at least one entity whose function is runway.
    /// </summary>
    public bool CheckDiversionAirportAllowed(AirportWO airport)
    {
        if (airport == null ||
               airport.GetAllAirportEntities(false).FindIndex((AirportEntityWO item) => item.mySharedInfo.EntityFunction == AirportEntityFunction.runway) == -1) //If no runways present
        {
            return false;
        }
        return true;
    }

    //Methods to undo countermeasure at the end of the turn
    public void UndoCounterMeasure_DiversionAirport(AirportWO airport)
    {
        if (airport == null)
            return;

        airport.ActivityLocked = false;
        airport.isDiversionAirport = false;

        Visualize_DiversionAirport(airport, DiversionAirportRadius, false);
    }
    /// <summary>
    /// Walks the list backward and clears the diversion and lock flags on every airport, not just
    /// ones set through this controller, and removes their diversion markers.
    /// </summary>
    public void UndoCounterMeasures_DiversionAirports()
    {
        List<AirportWO> airports = AMCore.Instance.worldData.airports;
        int i = airports.Count;
        while (--i > -1)
        {
            airports[i].isDiversionAirport = false;
            airports[i].ActivityLocked = false;
            Visualize_DiversionAirport(airports[i], DiversionAirportRadius, false);
        }

        //Undo gotToDiversionAirport action by sending back to original destination if airport is not a diversion airport anymore.
        AirplanesController airplaneController = AMCore.Instance.controllers.airplanes;
        List<AirplaneWO> airplanes = AMCore.Instance.worldData.airplanes;
        i = airplanes.Count;
        while (--i > -1)
        {
            AirplaneWO airplane = airplanes[i];
            // Airplanes already heading to their saved original destination are skipped; the
            // others are sent there through the same GotoDiversionAirport call.
            if (airplane.isBeingDiverted &&
                airplane.State == AirplaneState.gotoDiversionAirport &&
                airplane.CurrentDestinationKey != airplane.DiversionOrigionalDestination)
            {
                airplaneController.GotoDiversionAirport(airplane, airplane.DiversionOrigionalDestination);
            }
        }

        // Destroys whatever markers remain after the per-airport pass and empties the dictionary.
        if (diversionAirportMarkers != null && diversionAirportMarkers.Count > 0)
        {
            foreach (KeyValuePair<AirportWO, WorldEventMarker> kvp in diversionAirportMarkers)
            {
                kvp.Value.HideAndDestroy();
            }
            diversionAirportMarkers.Clear();
        }
    }


    //Methods to call when taking countermeasure
    public bool ApplyCounterMeasure_SuperManager(BaseWorldEvent worldEvent)
    {
        if (worldEvent == null)
            return false;

        if (superManagedWorldEvents.Contains(worldEvent))
            return false;
        superManagedWorldEvents.Add(worldEvent);

       
        //Dirty hack to fetch all affected airports...
        List<AirportWO> affectedAirports = worldEvent.zone.GetAffectedAirports();
        superManagedAirports.AddRange(affectedAirports);

        //Get weather info.
        ApplyCounterMeasure_WeatherInfo(worldEvent);


        //Lock owned airports
        if (affectedAirports != null && affectedAirports.Count > 0)
        {
            // Only owned airports are locked; unowned affected airports are recorded in
            // superManagedAirports but left untouched.
            affectedAirports = affectedAirports.FindAll((AirportWO item) => item.Owned);
            ApplyCounterMeasure_LockAirports(affectedAirports.ToArray());
        }


        //Lock possible connections between painted airports.
        List<PassengerBridge> connections = worldEvent.zone.GetAffectedConnections(1.25f);
        foreach (PassengerBridge connection in connections)
        {
            connection.LockActivity();
        }

        return true;
    }

    /// <summary>
    /// Unlocks every locked airport with staggered effects and clears the diversion flag on all
    /// airports, forgets the registered events and airports, sends diverted airplanes back, then
    /// unlocks all visible bridges; diversion markers are left to
    /// UndoCounterMeasures_DiversionAirports.
    /// </summary>
    public void UndoCounterMeasures_SuperManagers()
    {
        List<AirportWO> airports = AMCore.Instance.worldData.airports;
        float delay = 0.0f;
        foreach (AirportWO airport in airports)
        {
            if (airport.ActivityLocked)
            {
                Visualize_LockAirport(airport, delay, false);
                airport.ActivityLocked = false;
                delay += 0.333f;
            }
            airport.isDiversionAirport = false;
        }

        superManagedAirports.Clear();
        superManagedWorldEvents.Clear();

        AirplanesController airplaneController = AMCore.Instance.controllers.airplanes;
        if (superManagedAirplanes.Count > 0)
        {
            foreach (AirplaneWO airplane in superManagedAirplanes)
            {
                // Airplanes that have landed or changed state since their diversion are left
                // alone.
                if (airplane.State == AirplaneState.gotoDiversionAirport)
                {
                    airplaneController.GotoDiversionAirport(airplane, airplane.DiversionOrigionalDestination);
                }    
            }
        }
        superManagedAirplanes.Clear();

        UndoCounterMeasures_LockedConnections();        
    }



    //Update stuff
    void UpdateWeatherReports()
    {
        if (!AMCore.Instance.worldEvents.manager.CheckEventPresent())
            return;

        if (weatherReports == null || weatherReports.Count == 0)
            return;

        int i = weatherReports.Count;
        while (--i > -1)
        {
            WeatherReport report = weatherReports[i];
            // Seconds for a full transition, 0.05 per tile: a 60-tile report takes 3 seconds to
            // drop in or out.
            float dropSpeed = report.path.Length * 0.05f;
            switch (report.state)
            {
                case WeatherReport.State.dropIn:
                    {
                        // Clamp01 lets progression land exactly on 1, which the equality check
                        // needs to end the transition.
                        report.stateProgression = Mathf.Clamp01(report.stateProgression + Time.deltaTime / dropSpeed);
                        UpdateTiles(report);
                        if (report.stateProgression == 1.0f)
                            report.state = WeatherReport.State.idle;
                    }
                    break;

                case WeatherReport.State.dropOut:
                    {
                        report.stateProgression = Mathf.Clamp01(report.stateProgression - Time.deltaTime / dropSpeed);
                        UpdateTiles(report);
                        if (report.stateProgression == 0.0f)
                        {
                            weatherReports.Remove(report);
                            report.Dispose();
                        }
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Each tile gets its own window of progression: progress = p * 10 - (i / length) * 9. With 10
    /// tiles, tile 5 (relInd 0.5) appears at p = 0.45 and settles at p = 0.55, while tile 9 starts
    /// at p = 0.81. Tiles therefore cascade in path order on dropIn, and on dropOut the tiles at
    /// the end of the path vanish first.
    /// </summary>
    void UpdateTiles(WeatherReport report)
    {
        int length = report.path.Length;
        int i = length;
        while (--i > -1)
        {
            PathVisualizeTile tile = report.path[i];

            float relInd = (float)i / (float)length;
            float progress = report.stateProgression * 10.0f - relInd * 9.0f;
            if (progress < 0.0f)
            {
                if(tile.renderer != null)
                    tile.renderer.enabled = false;
            }            
            else
            {
                if (tile.renderer != null)
                    tile.renderer.enabled = true;
                
                float easing = MathHelper.EaseInOutQ(1.0f - Mathf.Clamp01(progress), 0.0f, 1.0f, 1.0f);
                // The offset runs along the radial direction, so each tile slides from up to 10
                // units above the globe onto its resting position as the easing falls.
                tile.transform.position = tile.targetPos + tile.targetPos.normalized * (10.0f * easing);
            }
        }
    }

    /// <summary>
    /// Only airplanes with a component, not already diverted, flying or queued in the air, and past
    /// 5% of that state are considered. Each goes to the nearest diversion airport within the
    /// radius: at 20 units, 400 &lt;= 625 qualifies; at 30 units, 900 does not.
    /// </summary>
    void UpdateDiversionAirports()
    {
        if (!AMCore.Instance.worldEvents.manager.CheckEventActive())
            return;

        AirplanesController airplaneController = AMCore.Instance.controllers.airplanes;
        WorldData worldData = AMCore.Instance.worldData;

        List<AirportWO> diversionAirports = worldData.airports.FindAll((AirportWO item) => item.isDiversionAirport);
        if (diversionAirports.Count == 0)
            return;

        float thresholdRadiusSqr = DiversionAirportRadius * DiversionAirportRadius;
        
        int airplaneCount = worldData.airplanes.Count;
        while (--airplaneCount > -1)
        {
            AirplaneWO airplane = worldData.airplanes[airplaneCount];
            if (airplane.myComponent != null &&
                !airplane.isBeingDiverted &&
                    (airplane.State == AirplaneState.isFlying || airplane.State == AirplaneState.inAirQueue) &&
                  airplane.StatePosition > 0.05f)
            {
                Vector3 position = airplane.myComponent.currentPos;
                // Starting at the squared radius makes the radius check and the nearest-airport
                // search a single comparison; with `<=` and the backward loop, a tie goes to the
                // airport earlier in the list.
                float minDist = thresholdRadiusSqr;
                AirportWO minAirport = null;

                int airportCount = diversionAirports.Count;
                while (--airportCount > -1)
                {
                    AirportWO airport = diversionAirports[airportCount];
                    Vector3 airportPos = airport.WorldPosition;
                    float dist = (position - airportPos).sqrMagnitude;
                    if (dist <= minDist)
                    {
                        minDist = dist;
                        minAirport = airport;
                    }
                }

                if (minAirport != null)
                {
                    airplaneController.GotoDiversionAirport(airplane, minAirport.Key);
                }
            }           
        }
    }

    /// <summary>
    /// Only events that are not disposed and are in turn_result are used, and only hurricane events
    /// provide a danger position; a zero position is treated as missing and logs a warning at log
    /// level 2 or higher.
    /// </summary>
    void UpdateSuperManagers()
    {
        if (!AMCore.Instance.worldEvents.manager.CheckEventActive())
            return;

        AirplanesController airplaneController = AMCore.Instance.controllers.airplanes;

        List<AirplaneWO> airplanes = AMCore.Instance.worldData.airplanes;
        List<AirportWO> airports = AMCore.Instance.worldData.airports;

        foreach (BaseWorldEvent worldEvent in superManagedWorldEvents)
        {
            if (worldEvent.isDisposed || worldEvent.state != WorldEventState.turn_result)
                continue;

            Vector3 danger = Vector3.zero;

            Vector3 eventPos = worldEvent.zone.zoneOrigin;
            float dangerRadiusSqr = SuperManagerDangerRadius * SuperManagerDangerRadius;
            
            if (worldEvent is HurricaneWorldEvent)
            {
                HurricaneWorldEvent hurricane = (HurricaneWorldEvent)worldEvent;

                danger = hurricane.currentPosition;
            }

            if (danger != Vector3.zero)
            {
                int apCount = airplanes.Count;
                while (--apCount > -1)
                {
                    AirplaneWO airplane = airplanes[apCount];

                    // Airplanes already rerouted this turn are skipped, so each is diverted at
                    // most once.
                    if (superManagedAirplanes.Contains(airplane) || airplane.myComponent== null)
                        continue;

                    if ((airplane.State == AirplaneState.isFlying || airplane.State == AirplaneState.inAirQueue) && airplane.StatePosition > 0.05f)
                    {
                        Vector3 apPos = airplane.myComponent.currentPos;
                        Vector3 forwardVec = airplane.myComponent.transform.forward;
                        Vector3 apDangerDisp = apPos - danger;

                        float dangerDist = apDangerDisp.sqrMagnitude;
                        if (dangerDist < dangerRadiusSqr)
                        {
                            float previousMinDist = float.MaxValue;
                            AirportWO closestAirport = null;
                            
                            int airportCount = airports.Count;
                            while (--airportCount > -1)
                            {
                                AirportWO airport = airports[airportCount];
                                Vector3 apToDangerDisp = airport.WorldPosition - apPos;

                                float apDist = apToDangerDisp.sqrMagnitude;

                                //Experimental : Check if airport in forward path of indicent is closer.
                                if (apDist < previousMinDist && Vector3.Dot(apDangerDisp, apToDangerDisp) > 0f)
                                {
                                    previousMinDist = apDist;
                                    closestAirport = airport;
                                }
                            }

                            if (closestAirport != null)
                            {
                                // Any world airport can be chosen here, not only diversion
                                // airports; setting the flag also makes it a capture target in
                                // UpdateDiversionAirports, though no marker is created for it.
                                closestAirport.isDiversionAirport = true;
                                airplaneController.GotoDiversionAirport(airplane, closestAirport.Key);
                                superManagedAirplanes.Add(airplane);
                            }
                        }
                    }
                }
            }
            else if (DebugMaster.LOGS_LEVEL >= 2)
            {
                Debug.LogWarning("Event danger pos Vector3.zero!");
            }
        }
    }


    //Creation of tile objects
    WeatherReport CreateWeatherReportObject(Vector3[] pathPoints)
    {
        GameObject directionalTile = AMCore.Instance.libraries.worldEvents.WeatherReportDirectionalTile;
        GameObject spotTile = AMCore.Instance.libraries.worldEvents.WeatherReportSpotTile;
        if (directionalTile == null || spotTile == null || pathPoints == null || pathPoints.Length < 2)
            return null;


        WeatherReport report = new WeatherReport();
        List<PathVisualizeTile> pathInformation = new List<PathVisualizeTile>();
        // A new root object created per report; the report owns it and destroys it in Dispose.
        Transform parent = new GameObject("WeatherReportPath").transform;

        // The first tile uses the spot prefab and faces along the first segment.
        pathInformation.Add(CreateDirectionalPathTile(pathPoints[0].normalized * WeatherReportTileHeight, (pathPoints[1] - pathPoints[0]).normalized, spotTile, parent));


        for (int i = 1; i < pathPoints.Length; i++)
        {
            Vector3 prev = pathPoints[i - 1];
            Vector3 next = pathPoints[i];
            Vector3 dir = (next - prev).normalized;

            float dist = GlobeHelper.CalcGameGlobeDistance(prev, next);
            int dynamicSubdivisions = Mathf.Max(4, (int)Mathf.Ceil(dist / WeatherReportTileDistance));


            for (int i2 = 1; i2 < dynamicSubdivisions - 1; i2++)
            {
                Vector3 pos = Vector3.Lerp(prev, next, (float)i2 / (float)(dynamicSubdivisions - 1));
                pos = pos.normalized * WeatherReportTileHeight;

                pathInformation.Add(CreateDirectionalPathTile(pos, dir, directionalTile, parent));
            }

            pathInformation.Add(CreateDirectionalPathTile(next.normalized * WeatherReportTileHeight, dir, spotTile, parent));
        }


        report.parent = parent;
        report.path = pathInformation.ToArray();

        return report;
    }

    /// <summary>
    /// up is the radial direction, and up × (dir × up) is dir projected onto the tangent plane, so
    /// the tile lies flat on the globe facing along the path, turned 90° about its up axis.
    /// </summary>
    PathVisualizeTile CreateDirectionalPathTile(Vector3 pos, Vector3 dir, GameObject directionalTile, Transform parent)
    {
        Vector3 up = pos.normalized;
        Vector3 forward = Vector3.Cross(up, Vector3.Cross(dir, up));
        Quaternion look = Quaternion.LookRotation(forward, up) * Quaternion.Euler(0.0f, 90.0f, 0.0f);


        GameObject go = (GameObject)MonoBehaviour.Instantiate(directionalTile, pos, look);

        go.transform.parent = parent;


        return new PathVisualizeTile(go.transform, pos);
    }


    /// <summary>
    /// Applying adds a lock effect under parentTransform at the airport with the given delay, and
    /// does nothing if the key already has one. Removing does nothing for an unknown key; otherwise
    /// it sets the delay, calls UnlockAirport and drops the entry right away, so a later lock
    /// creates a new effect.
    /// </summary>
    void Visualize_LockAirport(AirportWO airport, float delay, bool apply){
        if (airport == null)
            return;

        if (apply)
        {
            if (airportLocks.ContainsKey(airport.Key))
                return;

            AirportFXLock airportLock = AirportFXLock.FromObject(parentTransform);
            airportLock.worldPosition = airport.WorldPosition;
            airportLock.delay = delay;
            airportLocks.Add(airport.Key, airportLock);
        }
        else
        {
            if (!airportLocks.ContainsKey(airport.Key))
                return;

            AirportFXLock airportLock = airportLocks[airport.Key];
            airportLock.delay = delay;
            airportLock.UnlockAirport();
            airportLocks.Remove(airport.Key);
        }
    }

    /// <summary>
    /// Sets the bridge's main color, resets the selection and pulse colors to the bridge defaults,
    /// deselects it and stops its pulse.
    /// </summary>
    void SetBridgeColor(PassengerBridge bridge, Color color)
    {
        bridge.mainColor = color;
        bridge.isSelectedColor = PassengerBridge.defaultIsSelectedColor;
        bridge.pulseColor = PassengerBridge.defaultPulseColor;
        bridge.isSelected = false;
        bridge.StopPulsing();
    }
    /// <summary>
    /// The marker sits at the airport with forward = position × up (a tangent direction) and up
    /// along the radial normal, so its zone lies flat on the globe. It pulses green and is shown at
    /// once; removal hides and destroys it.
    /// </summary>
    void Visualize_DiversionAirport(AirportWO airport, float radius, bool apply)
    {
        if (apply)
        {
            if (diversionAirportMarkers.ContainsKey(airport))
                return;

            WorldEventMarker marker = WorldEventMarker.FromObject(AMCore.Instance.libraries.worldEvents.DiversionZoneMarker);
            marker.transform.position = airport.WorldPosition;
            marker.transform.rotation = Quaternion.LookRotation(Vector3.Cross(airport.WorldPosition, Vector3.up).normalized, airport.WorldPosition.normalized);
            marker.zoneRadius = radius;
            marker.SetZonePulse(Color.green, 0.75f, 8f);
            marker.SetZoneVisibility(true, 1f, 0f);
            diversionAirportMarkers.Add(airport, marker);
        }
        else
        {
            if (diversionAirportMarkers != null && diversionAirportMarkers.ContainsKey(airport))
            {
                diversionAirportMarkers[airport].HideAndDestroy();
                diversionAirportMarkers.Remove(airport);
            }
        }
    }

    /// <summary>
    /// Holds one report's animation state, a 0..1 progression and the tiles it owns under parent;
    /// state is idle until a caller sets it.
    /// </summary>
    class WeatherReport
    {
        public enum State
        {
            idle,
            dropIn,
            dropOut
        }

        public State state;
        public float stateProgression;
        public Transform parent;
        public PathVisualizeTile[] path;

        /// <summary>
        /// Destroys each tile's object, then the parent, and nulls both references so a second call
        /// skips both blocks.
        /// </summary>
        internal void Dispose()
        {
            if (path != null)
            {
                int i = path.Length;
                while (--i > -1)
                {
                    path[i].Dispose();
                }
            }
            if (parent != null)
                UnityEngine.MonoBehaviour.Destroy(parent.gameObject);

            parent = null;
            path = null;
        }
    }

    /// <summary>
    /// targetPos is the tile's resting position on the sphere. The renderer is cached and hidden at
    /// creation, so a tile stays invisible until UpdateTiles reaches its window.
    /// </summary>
    class PathVisualizeTile
    {
        public Transform transform;
        public Vector3 targetPos;
        public Renderer renderer;

        public PathVisualizeTile(Transform transform, Vector3 targetPos)
        {
            this.transform = transform;
            this.targetPos = targetPos;
            this.renderer = transform.gameObject.renderer;
            if (renderer != null)
            {
                renderer.enabled = false;
            }
        }

        internal void Dispose()
        {
            if (transform != null)
                UnityEngine.MonoBehaviour.Destroy(transform.gameObject);
            transform = null;
            renderer = null;
        }
    }
}


/// <summary>
/// Only type is set by the constructor; amount and the two prices start at 0 until assigned.
/// </summary>
[System.Serializable]
public class AvailableHurricaneCM {

    [Savable]
    public CounterMeasureType type;
    [Savable]
    public int amount;
    [Savable]
    public int priceSale;
    [Savable]
    public int totalCost;

    public AvailableHurricaneCM(CounterMeasureType type)
    {
        this.type = type;
    }
}


[System.Serializable]
public class ActiveHurricaneCM {

    [Savable]
    public CounterMeasureType type;
    [Savable]
    public string targetKey;

    public ActiveHurricaneCM() { }

    public ActiveHurricaneCM(CounterMeasureType type, string targetKey)
    {
        this.type = type;
        this.targetKey = targetKey;
    }


    /// <summary>
    /// Splits on '_' and returns the first two parts: "AAA_BBB" gives "AAA" and "BBB", and any
    /// further parts are ignored. A key with no underscore returns false with both outputs null.
    /// </summary>
    public static bool GetConnectionKeys(string targetKey, out string keyA, out string keyB)
    {
        keyA = null;
        keyB = null;
        if (string.IsNullOrEmpty(targetKey))
            return false;

        string[] marker = targetKey.Split('_');

        if (marker == null || marker.Length < 2)
            return false;

        keyA = marker[0];
        keyB = marker[1];

        return true;
    }

    /// <summary>
    /// Leaves targetKey unchanged if any argument is null or empty. Keys containing '_' don't come
    /// back intact through GetConnectionKeys: "A_X" and "B" are read back as "A" and "X".
    /// </summary>
    public static void SetConnectionKeys(ActiveHurricaneCM counterMeasure, string keyA, string keyB)
    {
        if (counterMeasure == null || string.IsNullOrEmpty(keyA) || string.IsNullOrEmpty(keyB))
            return;

        counterMeasure.targetKey = keyA + "_" + keyB;
    }
}



/// <summary>
/// Card-level definition of a countermeasure; the price array and increment are stored as given,
/// and the background reference has a default when omitted.
/// </summary>
public class HurricaneCMSharedInfo
{
    public CounterMeasureType type;
    public string title = "No title";
    public string body = "No body";
    public int[] price;
    public float priceIncrement;
    public int maxAmount;

    public bool removeEachTurn;
    public string backgroundReference;

    public HurricaneCMSharedInfo(CounterMeasureType type, string title, string body, int[] price, float priceIncrement, int maxAmount, bool removeEachTurn, string backgroundReference = "example_card_background")
    {
        this.type = type;
        this.title = title;
        this.body = body;
        this.price = price;
        this.priceIncrement = priceIncrement;
        this.maxAmount = maxAmount;
        this.removeEachTurn = removeEachTurn;
        this.backgroundReference = backgroundReference;
    }
}


/// <summary>
/// Freezes and resumes a hurricane prefab. Awake caches child particle systems, animations and
/// materials plus each material's _Speed, so Resume can restore the original speeds. The isPlaying
/// guard makes repeated Stop or Resume calls do nothing.
/// </summary>
public class HurricanePrefabPauseResume : MonoBehaviour
{
    ParticleSystem[] particles;
    Material[] materials;
    float[] matSpeeds;
    Animation[] animations;

    bool isPlaying = true;

    void Awake()
    {
        particles = this.GetComponentsInChildren<ParticleSystem>();
        animations = this.GetComponentsInChildren<Animation>();
        materials = MaterialHelper.GetAllMaterials(this.gameObject);
        matSpeeds = new float[materials.Length];
        int i = materials.Length;
        while (--i > -1)
        {
            matSpeeds[i] = materials[i].GetFloat("_Speed");
        }
    }

    public void Resume()
    {
        if (isPlaying)
            return;

        // Resume sets every animation state's speed to 1, not to any speed it had before Stop.
        SetParticles(true);
        SetMaterialSpeed(true);
        SetAnimations(true);

        isPlaying = true;
    }
    public void Stop()
    {
        if (!isPlaying)
            return;

        SetParticles(false);
        SetMaterialSpeed(false);
        SetAnimations(false);

        isPlaying = false;
    }

    void SetParticles(bool value)
    {
        if (particles == null)
            return;

        int i = particles.Length;
        while (--i > -1)
        {
            // Turning off emission stops new particles, but particles already alive keep
            // simulating.
            particles[i].enableEmission = value;
        }
    }

    void SetMaterialSpeed(bool value)
    {
        if (materials == null)
            return;

        int i = materials.Length;
        while (--i > -1)
        {
            materials[i].SetFloat("_Speed", value ? matSpeeds[i] : 0.0f);
        }
    }

    void SetAnimations(bool value)
    {
        if (materials == null)
            return;

        foreach (Animation animation in animations)
        {
            // Enumerating an Animation yields its AnimationStates, one per clip.
            foreach(AnimationState state in animation)
                state.speed = value ? 1.0f : 0.0f;
        }
    }

    /// <summary>
    /// The Space key toggles pause only when running in the Unity editor on macOS or Windows.
    /// </summary>
    void Update()
    {
        if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
        {
            if (Input.GetKeyUp(KeyCode.Space))
            {
                if (isPlaying)
                    Stop();
                else
                    Resume();
            }
        }
    }
}
