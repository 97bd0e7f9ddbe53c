/*
 * Runs a hurricane world event as a state machine: it picks a spawn zone, builds a chain of path
 * points, and then moves a hurricane visual along one path segment per turn, between rounds where
 * countermeasure cards are applied. ChangeState moves the event through notification, preparation,
 * alternating apply and result turns, completion and termination. AssignStateDuration sets how
 * long each state lasts. During result turns, Update moves an invisible leader point along the
 * current segment and eases the visual after it. UpdateGameTime periodically damages nearby flying
 * airplanes and airports, which are tracked by ID lists so each one is hit once. Completion stops
 * the sound, the visualizers and the countermeasures, and Dispose destroys the visual.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Represents a hurricane as a world event
/// </summary>
[System.Serializable, JalteVex.Garvavik.Savable]
public class HurricaneWorldEvent : BaseWorldEvent {
  #region TIMING SETTINGS
  static float stateDuration_Notification = 15f;
  static float stateDuration_Preparation = 100f;
  static float stateDuration_Turn_Apply = 100f;
  static float stateDuration_EventResultMovementDuration = 2.5f;
  static float stateDuration_Completed = 25f;
  #endregion

  bool doDebug = false;

  /// <summary>
  /// Number of result turns; with the default of 6, turns 1 to 6 are played before IncrementTurn
  /// switches the event to completed.
  /// </summary>
  [JalteVex.Garvavik.Savable] int totalTurns = 6;


  #region SPAWNING PARAMETERS
  static float minEventSize = 40f;
  static float maxEventSize = 50;
  /// <summary>
  /// Min and Max latitude applicable for spawning an event
  /// </summary>
  static float maxLatitude = 35f, minLatitude = -35f;

  /// <summary>
  /// Sets the range of pathpoints the hurricane will travel to
  /// </summary>
  static float minPathDistance = 18f, maxPathDistance = 25f;

  /// <summary>
  /// Path of latitude/longitude points the hurricane will pass through
  /// </summary>
  [JalteVex.Garvavik.Savable] public Vector3[] pathPoints;
  /// <summary>
  /// Not read anywhere in this class.
  /// </summary>
  [JalteVex.Garvavik.Savable] int lastIndex = 0;

  /// <summary>
  /// Assigns a random position for the hurricane
  /// </summary>
  public override Vector3 AssignWorldPosition(Vector3 lastKnownEventOrigin, Vector3 customSpawnPos) {
    // Both the zone radius and the hotspot search use the same random size, between 40 and 50.
    float eventSize = UnityEngine.Random.RandomRange(minEventSize, maxEventSize);
    // A zero vector is treated as "no custom position", so a custom spawn exactly at the origin
    // falls back to the helper's hotspot.
    Vector3 hotspot = customSpawnPos != Vector3.zero ? customSpawnPos : WorldEventHelper.GetHurricaneHotspot(minLatitude, maxLatitude, lastKnownEventOrigin, eventSize, eventSize);
    
    //set the event zone
    zone = new WorldEventZone(hotspot, eventSize);

    return hotspot;
  }
  #endregion


  #region VISUALISATION SETTINGS
  /// <summary>
  /// Transform of the hurricane visual
  /// </summary>
  Transform hurricaneTransform;
  /// <summary>
  /// Optional component on the spawned prefab; pause and resume use it only when it is present.
  /// </summary>
  HurricanePrefabPauseResume hurricaneHandle;
  SuckAirplaneVisualizer airplaneVisualizer;
  SuckAirportVisualizer airportVisualizer;
  LayerMask earthMask;

  static float prefabMaxSize = 1f;
  static float prefabScaleSpeed = .1f;

  /// <summary>
  /// Rate at which the movement direction turns toward the leader; multiplied by deltaTime and
  /// clamped to 1 in UpdateHurricaneMovement.
  /// </summary>
  static float steeringSpeed = 8f;
  /// <summary>
  /// Fraction per second by which currentVelocity closes the gap to its target velocity.
  /// </summary>
  static float velocityEasingSpeed = 1.5f;

  /// <summary>
  /// How many seconds ahead to look at the current state path
  /// </summary>
  static float stateAheadTime = 10f;

  /// <summary>
  /// Visual's position on the sphere, which trails leaderPos; hurricanePosAboveGround is the same
  /// direction lifted 7 units higher (radius 109) and is used as the vortex centre for airplane
  /// checks.
  /// </summary>
  Vector3 hurricanePos;
  Vector3 hurricanePosAboveGround;
  Vector3 leaderPos;
  Vector3 currentDirection = Vector3.zero;
  float currentVelocity = 0f;
  /// <summary>
  /// Growth factor from 0 to 1 that scales the prefab, the damage radii, the particle rate, the
  /// camera shake and the audio volume.
  /// </summary>
  [JalteVex.Garvavik.Savable] float currentScale = 0f;
  /// <summary>
  /// How close the hurricane can get to the leader point
  /// </summary>
  static float maxFollowRange = 2f;
  /// <summary>
  /// Two-point segment for the current turn, built by UpdateLocalPath from consecutive entries of
  /// pathPoints.
  /// </summary>
  LinearPath currentPath;

  /// <summary>
  /// Radii at full scale; both are multiplied by currentScale, and the damage radius sits inside
  /// the touch radius, so every damaged plane has also been touched.
  /// </summary>
  static float touchAirplaneRadius = 30f, damageAirplaneRadius = 20f;
  static float touchAirportRadius = 6.5f;
  /// <summary>
  /// Radius at which the leader and the hurricane sit on the globe, plus the extra height for the
  /// airborne vortex centre.
  /// </summary>
  static float groundLevelHeight = 102f, posAboveGroundHeight = 7f;
  /// <summary>
  /// InvokeWorldHavok does its work only on frames whose frame count is a multiple of this value.
  /// </summary>
  static int updateWorldObjectInterval = 10;
  static float buildings_RemovalPercentage = 50f;
  static int buildings_RemovalMaxCount = 25;
  static int buildings_VisualizePercentage = 33;
  static float buildings_RemovalTimeDifference = .5f;
  #endregion


  #region audio and particle system visuals
  /// <summary>
  /// Tornado sound
  /// </summary>
  SimpleAudioClipData hurricaneSound;
  static float cameraShake_MinRange = 10f;
  static float cameraShake_MaxRange = 75f;
  static float cameraShakeFactor = .15f;
  static float fxAudio_MinRange = 10f, fxAudio_MaxRange = 250f;
  static float fxAudio_Volume = .85f;

  ParticleSystem particleSystem;
  static Color particlesLandColor = new Color(1f, .6f, .3f);
  static Color particlesWaterColor = new Color(1.5f, 1.5f, 2f);
  /// <summary>
  /// Emission rate read from the prefab when it spawns; the live rate is this value times
  /// currentScale.
  /// </summary>
  float partleSpawnRate;
  #endregion
  #region HavokVisuals
  [JalteVex.Garvavik.Savable] public List<int> touchedAirportIDs = new List<int>();
  [JalteVex.Garvavik.Savable] public List<int> damagedAirportIDs = new List<int>();
  [JalteVex.Garvavik.Savable] public List<int> touchedAirplaneIDs = new List<int>();
  [JalteVex.Garvavik.Savable] public List<int> damagedAirplaneIDs = new List<int>();
  #endregion


  #region STATE INFO PROPERTIES
  [JalteVex.Garvavik.Savable] public int buildingsLost = 0;
  [JalteVex.Garvavik.Savable] public int currentTurn = 0;
  #endregion

  #region COUNTERMEASURES PROPERTIES
  /// <summary>
  /// A SuperManager entry in this list makes the result turns continue without returning to the
  /// apply state.
  /// </summary>
  [JalteVex.Garvavik.Savable] public List<ActiveHurricaneCM> activeCountermeasures = new List<ActiveHurricaneCM>();
  [JalteVex.Garvavik.Savable] public List<AvailableHurricaneCM> availableCountermeasures = new List<AvailableHurricaneCM>();

  /// <summary>
  /// Starts with one available countermeasure entry for each CounterMeasureType value, in enum
  /// order.
  /// </summary>
  public HurricaneWorldEvent() {
    CounterMeasureType[] values = (CounterMeasureType[])System.Enum.GetValues(typeof(CounterMeasureType));

    availableCountermeasures = new List<AvailableHurricaneCM>(values.Length);

    foreach(CounterMeasureType value in values)
      availableCountermeasures.Add(new AvailableHurricaneCM(value));
  }

  /// <summary>
  /// Reports the leader point rather than the lagging visual position.
  /// </summary>
  public Vector3 currentPosition { get { return leaderPos; } }

  /// <summary>
  /// Initializes everything needed to visualize in the world
  /// </summary>
  public override void InitVisualisation() {
    base.InitVisualisation();
    airplaneVisualizer = AMCore.Instance.worldEvents.suckAirplaneVisualizer;
    airportVisualizer = AMCore.Instance.worldEvents.suckAirportVisualizer;

    // Registers this event with the shared countermeasure controller; StopCompleteFase deactivates
    // it again.
    AMCore.Instance.worldEvents.hurricaneCountermeasures.Activate(this);

    eventType = WorldEventType.hurricane;

    earthMask = PhysicsHelper.NameToLayerMask("Earth");
  }

  public override void InitActiveCounterMeasures() {
    base.InitActiveCounterMeasures();

    // Nothing to resume when no countermeasures are active, or when the list was not restored.
    if(activeCountermeasures == null || activeCountermeasures.Count == 0)
      return;

    AMCore.Instance.worldEvents.hurricaneCountermeasures.ResumeActiveCountermeasures();
  }

  /// <summary>
  /// Does nothing when a visual already exists, so repeated calls from ResumeState and
  /// StartTurn_Result spawn only one. The default scale of 0.001 starts the visual almost invisible
  /// so that it can grow through Update; ResumeState passes 1 to restore a full-size visual.
  /// </summary>
  void SpawnHurricane(float scale = 0.001f) {
    if(hurricaneTransform != null)
      return;

    // The double cross product gives a direction tangent to the sphere at hurricanePos, and the
    // radial direction is used as up, so the prefab stands upright on the globe.
    Vector3 dir = Vector3.Cross(hurricanePos, Vector3.Cross(hurricanePos, Vector3.up));
    Quaternion lookRotation = Quaternion.LookRotation(dir, hurricanePos.normalized);

    GameObject gObj = (GameObject)UnityEngine.Object.Instantiate(AMCore.Instance.libraries.worldEvents.Hurricane, hurricanePos, lookRotation);
    hurricaneTransform = gObj.transform;
    hurricaneTransform.localScale = new Vector3(scale, scale, scale);

    hurricaneHandle = gObj.GetComponent<HurricanePrefabPauseResume>();

    hurricaneSound = GRPCore.Instance.simpleAudioManager.Play(2, "Tornado", 0f, true, 1f, 1, false);

    //particle system for land & water collisions
    particleSystem = gObj.GetComponentInChildren<ParticleSystem>();
    // The spawn rate is read only if the prefab has a particle system; UpdateParticleSystem skips
    // its work otherwise.
    if(particleSystem != null)
      partleSpawnRate = particleSystem.emissionRate;
  }
  #endregion

  #region EVENT UPDATES
  void CalcHurricanePathPoints() {
    // Asks for totalTurns + 1 points, so that each of the totalTurns turns can travel from point
    // turn-1 to point turn.
    pathPoints = GeoTileHelper.GetHurricanePath(zone, totalTurns + 1, minPathDistance, maxPathDistance, (int)(totalTurns * .666f));
  }
  #endregion

  #region OVERRIDE METHODS
  public override void SetVisibility(bool isVisible) {
    base.SetVisibility(isVisible);
    if(hurricaneTransform != null)
      hurricaneTransform.gameObject.SetActive(isVisible);
  }

  protected override void PauseWorldActivity() {
    base.PauseWorldActivity();
    if(hurricaneHandle != null)
      hurricaneHandle.Stop();
  }
  protected override void ResumeWorldActivity() {
    base.ResumeWorldActivity();
    if(hurricaneHandle != null)
      hurricaneHandle.Resume();
  }
  public override void ResumeState() {
    // The path and the visual are rebuilt only for states in which the hurricane exists; other
    // states go straight to the base resume.
    if(state == WorldEventState.prepareCM || state == WorldEventState.turn_applyCM || state == WorldEventState.turn_result) {
      //if no path exists, create one then update
      if (pathPoints == null || pathPoints.Length == 0) {
        if (DebugMaster.LOGS_LEVEL >= 1) { Debug.LogError("ResumeState ERROR: pathPoints is null or empty! " + state); }
        // Repeats the same zone scan and path calculation as StartFase_Notification when a saved
        // event has no path points.
        GeoTileHelper.SetZoneGeoTiles(zone, 30, 105f, 5f);
        GeoTileHelper.DeepScanGeolocations(zone, 1.5f);

        CalcHurricanePathPoints();
      }
      // At turn 0 no segment exists yet, so the visual is left for StartTurn_Result to spawn.
      if(currentTurn > 0) {
        UpdateLocalPath(currentTurn);
        UpdatePathPositions();
        // Snaps the visual onto the leader so that it resumes without sliding across from an old
        // position.
        hurricanePos = leaderPos;

        SpawnHurricane(1f);
      }
    }

    base.ResumeState();
  }

  public override void StartFase_Notification() {
    base.StartFase_Notification();

    // The zone tiles are set and scanned before the path is calculated, in the same order that
    // ResumeState uses.
    GeoTileHelper.SetZoneGeoTiles(zone, 30, 105f, 5f);
    GeoTileHelper.DeepScanGeolocations(zone, 1.5f);
    CalcHurricanePathPoints();
  }

  public override void StartFase_PrepareCountermeasures() {
    base.StartFase_PrepareCountermeasures();
  }

  public override void StartTurn_ApplyCountermeasures() {
    base.StartTurn_ApplyCountermeasures();

    //after applying countermeasures, remove them from the count so they won't be shown in the next turn
    AMCore.Instance.worldEvents.hurricaneCountermeasures.RemoveEachTurnCountermeasures();
  }

  public override void StartTurn_Result() {
    base.StartTurn_Result();

    // On the first result turn the visual spawns at the start of the segment. Later turns only
    // replace the segment, and the existing visual keeps easing from where it is.
    if(hurricaneTransform == null) {
      UpdateLocalPath(currentTurn);
      UpdatePathPositions();
      hurricanePos = leaderPos;

      SpawnHurricane();
    }
    else
      UpdateLocalPath(currentTurn);
  }

  public override void StartFase_Completion() {
    base.StartFase_Completion();

    //sets the planes and airports back in normal state
    ResumeWorldActivity();

    if(hurricaneSound != null)
      GRPCore.Instance.simpleAudioManager.Stop(hurricaneSound);

    if(airplaneVisualizer != null)
      airplaneVisualizer.StopVisualizing(touchedAirplaneIDs.ToArray());
    if(airportVisualizer != null)
      airportVisualizer.StopVisualizing();

    AMCore.Instance.worldEvents.hurricaneCountermeasures.RemoveAllCountermeasures();
  }

  public override void StopCompleteFase() {
    base.StopCompleteFase();

    AMCore.Instance.worldEvents.hurricaneCountermeasures.Deactivate();
  }

  public override void ChangeState() {
    if(state == WorldEventState.idle) {
      AnalyticsBinding.doEvent(AnalyticsEventTypes.GameAction, "Hurricane - Start", AMCore.Instance.objectiveManager.getCurrentObjective().year.ToString(), 0L);
      state = WorldEventState.notification;
    }
    else if(state == WorldEventState.notification)
      state = WorldEventState.prepareCM;
    else if(state == WorldEventState.prepareCM) {
      //roll to see if event is really happening
      int chance = UnityEngine.Random.Range(0, 101);
      if(chance >= eventChance) {
        AnalyticsBinding.doEvent(AnalyticsEventTypes.GameAction, "Hurricane - False alarm", null, 0L);
        isFalseAlarm = true;
        state = WorldEventState.completed;
        // Calls the completion phase directly, so the sound, the visualizers and the
        // countermeasures are cleaned up without a hurricane ever spawning.
        StartFase_Completion();
      }
      else {
        //if there are no cards to use, go straight to the result state
        int index = availableCountermeasures.FindIndex((item) => {
          return item.amount > 0;
        });

        // With no cards left, the event skips the apply state and goes straight to a result turn.
        if(index == -1) {
          state = WorldEventState.turn_result;
          IncrementTurn();
        }
        else
          state = WorldEventState.turn_applyCM;
      }
    }
    else if(state == WorldEventState.turn_applyCM) {
      state = WorldEventState.turn_result;
      // IncrementTurn may overwrite turn_result with completed once every turn has been played.
      IncrementTurn();
    }
    else if(state == WorldEventState.turn_result) {
      //go back to the apply state, until no available cards are left
      int superManagerIndex = activeCountermeasures.FindIndex((item) => { return item.type == CounterMeasureType.SuperManager; });
      // While SuperManager is active, the result turns chain directly into one another even when
      // cards remain.
      if(superManagerIndex == -1) {
        int index = availableCountermeasures.FindIndex((item) => { return item.amount > 0; });
        if(index != -1) {
          state = WorldEventState.turn_applyCM;
          return;
        }
      }

      //if no available cards are left 
      AMCore.Instance.worldEvents.hurricaneCountermeasures.RemoveEachTurnCountermeasures();

      if(AMCore.Instance.worldEvents.manager.currentEventScreen is HurricaneEventScreen) {
        HurricaneEventScreen hurricaneEventScreen = AMCore.Instance.worldEvents.manager.currentEventScreen as HurricaneEventScreen;

        // Lets the open hurricane screen, if it is the current event screen, redraw the active
        // cards after the each-turn cards have been removed.
        hurricaneEventScreen.SpawnActiveCards();
      }

      state = WorldEventState.turn_result;
      IncrementTurn();
    }
    else if(state == WorldEventState.completed) {
      AnalyticsBinding.doEvent(AnalyticsEventTypes.GameAction, "Hurricane - End", null, 0L);
      state = WorldEventState.terminated;
    }
  }

  /// <summary>
  /// Returns false and marks the event completed when currentTurn has already reached totalTurns;
  /// otherwise it advances the turn. currentTurn therefore stays between 0 and totalTurns.
  /// </summary>
  bool IncrementTurn() {
    if(currentTurn >= totalTurns) {
      state = WorldEventState.completed;
      return false;
    }
    else {
      currentTurn++;
      return true;
    }
  }

  public override void AssignStateDuration() {
    switch(state) {
      case WorldEventState.idle:
      case WorldEventState.terminated:
        stateDuration = 1f;
        break;
      case WorldEventState.notification:
        stateDuration = stateDuration_Notification;
        break;
      case WorldEventState.prepareCM:
        stateDuration = stateDuration_Preparation;
        break;
      case WorldEventState.turn_applyCM:
        stateDuration = stateDuration_Turn_Apply;
        break;
      case WorldEventState.turn_result:
        // Result turns last 2.5 seconds per unit of segment length, so a segment of length 20
        // lasts 50 seconds. This reads currentPath, so a segment must already have been built.
        stateDuration = currentPath.GetTotalDistance() * stateDuration_EventResultMovementDuration;
        break;
      case WorldEventState.completed:
        stateDuration = stateDuration_Completed;
        break;
    }
  }

  public override void UpdateGameTime(float deltaGameTime) {
    if(hurricaneTransform == null)
      return;

    // The time scale is clamped at zero so that a negative scale cannot produce a negative delta.
    float gameTimeScale = Mathf.Max(0f, GameTime.TimeScale / GameTime.TimeScaleNormal);
    float deltaTime = Time.deltaTime * gameTimeScale;

    // Damage is applied only while the hurricane is travelling during a result turn.
    if(state == WorldEventState.turn_result)
      InvokeWorldHavok();

    UpdateParticleSystem();
  }

  public override void Update() {
    base.Update();

    float deltaTime = Time.deltaTime;

    if(state == WorldEventState.turn_result) {
      //increase scale
      currentScale = Mathf.Clamp01(currentScale + prefabScaleSpeed * deltaTime);
      UpdateRealScale();

      UpdatePathPositions();
      UpdateHurricaneMovement(deltaTime);

      UpdateCameraShake();
    }
    else if(state == WorldEventState.completed) {
      // While completing, the scale shrinks at the same rate but is also capped by the remaining
      // state progression, so it reaches zero by the end of the state at the latest.
      currentScale = Mathf.Min(1f - stateProgression, Mathf.Clamp01(currentScale - prefabScaleSpeed * deltaTime));
      UpdateRealScale();
    }

    UpdateWorldHavok();

    UpdateAudio();
  }
  #endregion

  #region VISUALS METHODS
  void UpdatePathPositions() {
    if(pathPoints == null || currentPath == null)
      return;

    if(doDebug) {
      for(int i = currentPath.Length; --i > -1;)
        Debug.DrawRay(currentPath[i], currentPath[i].normalized * 500f, Color.white);
      for(int i = currentPath.Length; --i > 0;)
        Debug.DrawLine(currentPath[i], currentPath[i - 1], Color.green);
    }
    // Runs the leader ahead by stateAheadTime seconds. For example, with a duration of 50 the
    // factor is 1.2, so at progression 0.5 the leader is at 0.6, and it reaches the segment end at
    // about 0.83. This gives the lagging visual time to arrive.
    float currentStateProgression = Mathf.Clamp01(stateProgression * (1f + stateAheadTime / stateDuration));

    // Projects the point onto the globe at ground level.
    leaderPos = currentPath.GetPointOnPath(currentStateProgression).normalized * groundLevelHeight;
  }
  void UpdateLocalPath(int currentTurn) {
    if(pathPoints == null || this.currentTurn >= pathPoints.Length) {
      if(DebugMaster.LOGS_LEVEL >= 2) { Debug.LogWarning("UpdateLocalPath error: pathpoints null or to few: " + (pathPoints != null)); }
      return;
    }

    // Needs currentTurn of at least 1, which IncrementTurn ensures before any result turn.
    currentPath = new LinearPath(new Vector3[] { pathPoints[currentTurn - 1], pathPoints[currentTurn] });
  }

  void UpdateHurricaneMovement(float deltaTime) {
    Vector3 hurricanePosNorm = hurricanePos.normalized;
    Vector3 dif = leaderPos - hurricanePos;
    Vector3 difDir = dif.normalized;
    // The double cross product removes the radial part of a direction and keeps only its tangent
    // to the sphere at the hurricane's position.
    Vector3 moveDir = Vector3.Cross(Vector3.Cross(hurricanePosNorm, difDir), hurricanePosNorm).normalized;
    Vector3 currentDir = Vector3.Cross(Vector3.Cross(hurricanePosNorm, currentDirection), hurricanePosNorm).normalized;

    // Target speed is the distance to the leader along the tangent direction, floored at zero, so
    // the visual speeds up when far behind and slows as it closes in.
    float targetVelocity = Mathf.Max(0f, MathHelper.ProjectVectorMag(dif, moveDir));
    // Eases toward the target; with deltaTime 0.02 the gap shrinks by 3% each frame.
    currentVelocity += (targetVelocity - currentVelocity) * (deltaTime * velocityEasingSpeed);

    currentDirection = Vector3.Slerp(currentDir, moveDir, Mathf.Clamp01(deltaTime * steeringSpeed));

    if(doDebug) {
      Debug.DrawRay(hurricanePos, currentDirection, Color.cyan);
      Debug.DrawRay(hurricanePos, difDir, Color.blue);
    }

    // A zero direction, such as right after spawning before any steering has happened, leaves the
    // visual where it is for that frame.
    if(currentDirection != Vector3.zero) {
      currentDirection.Normalize();
      hurricanePos += currentDirection * (currentVelocity * deltaTime);

      Vector3 checkdif = hurricanePos - leaderPos;
      // Keeps the visual at least maxFollowRange (2 units) away from the leader by pushing it back
      // onto that circle.
      if(checkdif.sqrMagnitude < maxFollowRange * maxFollowRange)
        hurricanePos = leaderPos + checkdif.normalized * maxFollowRange;

      // Puts the position back onto the leader's sphere radius, since moving along a tangent lifts
      // it slightly off the globe.
      hurricanePos = hurricanePos.normalized * leaderPos.magnitude;
      hurricanePosAboveGround = hurricanePos.normalized * (groundLevelHeight + posAboveGroundHeight);

      if(doDebug) {
        Debug.DrawLine(hurricanePos, leaderPos, Color.yellow);
        Debug.DrawRay(leaderPos, leaderPos.normalized * 3f, Color.red);
        Debug.DrawRay(leaderPos, currentDirection * targetVelocity, Color.red);
      }

      //set transformation
      hurricaneTransform.position = hurricanePos;
      Vector3 dir = Vector3.Cross(hurricanePos, Vector3.Cross(hurricanePos, Vector3.up));
      Quaternion lookRotation = Quaternion.LookRotation(dir, hurricanePos.normalized);
      hurricaneTransform.rotation = lookRotation;
    }
  }

  void UpdateRealScale() {
    if(hurricaneTransform == null)
      return;

    // The small offset keeps the scale above zero when currentScale is 0.
    float scale = currentScale * prefabMaxSize + 0.0001f;
    hurricaneTransform.localScale = new Vector3(scale, scale, scale);
  }

  void UpdateWorldHavok() {
    if(airplaneVisualizer == null || airportVisualizer == null)
      return;

    airportVisualizer.UpdateVortexPosition(hurricanePosAboveGround, touchedAirportIDs.ToArray());
    airplaneVisualizer.UpdateVortexPosition(hurricanePosAboveGround, touchedAirplaneIDs.ToArray());
  }

  void InvokeWorldHavok() {
    // Throttles the distance checks to every tenth frame.
    if((float)Time.frameCount % (float)updateWorldObjectInterval != 0f)
      return;

    if(airplaneVisualizer == null || airportVisualizer == null)
      return;

    // Squared radii scale with currentScale. At scale 0.5, for example, the touch radius is 15
    // (squared 225), the damage radius is 10 (squared 100) and the airport radius is 3.25.
    float touchAirplaneRadiusSq = touchAirplaneRadius * currentScale * (touchAirplaneRadius * currentScale), damageAirplaneRadiusSq = damageAirplaneRadius * currentScale * (damageAirplaneRadius * currentScale), touchAirportRadiusSq = touchAirportRadius * currentScale * (touchAirportRadius * currentScale);

    //go through all the airplane positions
    int i = AMCore.Instance.worldData.airplanes.Count;
    AirplaneWO planeWO;
    float dist;
    while(--i > -1) {
      planeWO = AMCore.Instance.worldData.airplanes[i];
      // Only airborne states are checked, and planes that bypass hurricanes or have no scene
      // component are skipped.
      if(planeWO.State == AirplaneState.isFlying || planeWO.State == AirplaneState.gotoDiversionAirport || planeWO.State == AirplaneState.inAirQueue) {
        if(!planeWO.mySharedInfo.BypassWorldEvent_Hurricane && planeWO.myComponent != null) {
          dist = (planeWO.myComponent.transform.position - hurricanePosAboveGround).sqrMagnitude;
          if(dist < touchAirplaneRadiusSq) {
            // The ID list makes the touch visualization run once per plane for the whole event.
            if(!touchedAirplaneIDs.Contains(planeWO.ID)) {
              touchedAirplaneIDs.Add(planeWO.ID);
              airplaneVisualizer.VisualizeTouchedAirplanes(hurricanePosAboveGround, planeWO);

              planeWO.worldEvents_HurricaneDamaged = true;
            }
            if(!damagedAirplaneIDs.Contains(planeWO.ID) && dist < damageAirplaneRadiusSq) {
              damagedAirplaneIDs.Add(planeWO.ID);
              // Sets health to four times the negative of the maximum, and clears the happiness of
              // every passenger on board.
              planeWO.Health = -planeWO.mySharedInfo.MaxHealth * 4;

              planeWO.worldEvents_HurricaneTouched = true;

              foreach(PassengerWO passengers in planeWO.airplanePassengers) {
                passengers.Happiness = 0;
              }
            }
          }
        }
      }
    }


    foreach(AirportWO airportWO in AMCore.Instance.worldData.airports) {
      // Airports are measured against the leader point on the ground, not the airborne vortex.
      // Each airport is handled at most once, because it is added to touchedAirportIDs before any
      // damage.
      if(!touchedAirportIDs.Contains(airportWO.ID) && (airportWO.WorldPosition - leaderPos).sqrMagnitude < touchAirportRadiusSq) {
        touchedAirportIDs.Add(airportWO.ID);
        //damage buildings if the airport is not locked
        if(!airportWO.ActivityLocked) {
          damagedAirportIDs.Add(airportWO.ID);

          // Removes half of the entities, rounded down, capped at 25. For example, 30 entities
          // lose 15, and 80 entities lose 25 rather than 40.
          int removalCount = Mathf.Min((int)(airportWO.GetAllAirportEntities(false).Count * (buildings_RemovalPercentage / 100f)), buildings_RemovalMaxCount);
          AirportEntityWO[] airportEntities = WorldEventHelper.Hurricane_SelectRandomEntities(removalCount, airportWO, true);

          //add damage to the airport
          AMCore.Instance.controllers.airports.HandleDestruction(airportWO, airportEntities);

          airportVisualizer.VisualizeRemovedAirportEntities(airportWO, airportEntities, buildings_RemovalTimeDifference, buildings_VisualizePercentage, true);

          //increment buildings lost
          if(airportWO.Owned) {
            // Only owned airports add to buildingsLost and charge the player a penalty.
            buildingsLost += airportEntities.Length;
            PayAirportDamagePenalty();
          }
        }
      }
    }
  }

  private void PayAirportDamagePenalty() {
    //take a certain amount of credits from the player
    int credits = AMCore.Instance.inventoryData.Credits;
    // Penalty tiers by credit balance: 5000 up to 100000 credits, 10000 above that, 50000 above
    // 500000, and 75000 above 1000000.
    int penalty = 5000;
    if(credits > 5000000) penalty = 200000;
    if(credits > 2500000) penalty = 250000;
    else if(credits > 1000000) penalty = 75000;
    else if(credits > 500000) penalty = 50000;
    else if(credits > 100000) penalty = 10000;
    AMCore.Instance.inventoryData.changeCredits(-penalty, true, ChangeCreditsType.generic, 2014);
  }

  void UpdateCameraShake() {
    if(!isVisible)
      return;
    if(AMCore.Instance.gameLayerManager.currentGameLayer != GameLayerType.world)
      return;
    if(AMCore.Instance.controllers.worldCamera == null)
      return;

    float dist = (hurricanePos - Camera.main.transform.position).sqrMagnitude;

    if(dist < cameraShake_MaxRange * cameraShake_MaxRange) {
      float distMag = Mathf.Sqrt(dist);
      // Falls off linearly, from full strength within 10 units to none at 75 units. At 42.5 units
      // the factor is 0.5, so the shake is 0.15 × 0.5 × currentScale.
      float factor = 1 - (Mathf.Clamp01((distMag - cameraShake_MinRange) / (cameraShake_MaxRange - cameraShake_MinRange)));
      AMCore.Instance.controllers.worldCamera.cameraShakeFactor = cameraShakeFactor * factor * currentScale;
    }
  }

  private void UpdateAudio() {
    if(hurricaneSound == null)
      return;

    // The sound is silenced outright when the event is hidden or another game layer is shown,
    // instead of being attenuated by distance.
    if(!isVisible || AMCore.Instance.gameLayerManager.currentGameLayer != GameLayerType.world) {
      hurricaneSound.currentVolume = 0f;
    }
    else {
      if(AMCore.Instance.controllers.worldCamera == null)
        return;

      float dist = (hurricanePos - Camera.main.transform.position).sqrMagnitude;

      if(dist < fxAudio_MaxRange * fxAudio_MaxRange) {
        float distMag = Mathf.Sqrt(dist);
        // Uses the same linear falloff as the camera shake, from 10 to 250 units, scaled by the
        // 0.85 base volume and currentScale.
        float factor = 1 - (Mathf.Clamp01((distMag - fxAudio_MinRange) / (fxAudio_MaxRange - fxAudio_MinRange)));
        hurricaneSound.targetVolume = MathHelper.EaseInQ(fxAudio_Volume * factor * currentScale, 0f, 1f, 1f);
      }
    }
  }

  void UpdateParticleSystem() {
    if(particleSystem != null) {
      particleSystem.emissionRate = partleSpawnRate * currentScale;

      // Samples the surface every 15 frames by casting 50 units inward, starting 10 units outside
      // the hurricane's position, against the Earth layer. A SphereCollider hit takes the water
      // colour; any other collider takes the land colour.
      if(Time.frameCount % 15f == 0) {
        Vector3 hurricanePosNorm = hurricanePos.normalized;
        RaycastHit hit;

        if(Physics.Raycast(hurricanePos + (hurricanePosNorm * 10f), -hurricanePosNorm, out hit, 50f, (int)earthMask)) {
          if(hit.collider is SphereCollider)
            particleSystem.startColor = particlesWaterColor;
          else
            particleSystem.startColor = particlesLandColor;
        }
      }
    }
  }
  #endregion


  #region CLEAN UP
  public override void Dispose() {
    base.Dispose();

    //remove visual
    if(hurricaneTransform != null)
      UnityEngine.Object.Destroy(hurricaneTransform.gameObject);

    //remove the references to world objects
    touchedAirplaneIDs = null;
    // Clears the lists and references after the visual has been destroyed; the event should not be
    // updated after this.
    damagedAirplaneIDs = null;
    touchedAirportIDs = null;
    airplaneVisualizer = null;
    airportVisualizer = null;
    currentPath = null;
    hurricaneSound = null;
    hurricaneTransform = null;
  }
  #endregion
}
