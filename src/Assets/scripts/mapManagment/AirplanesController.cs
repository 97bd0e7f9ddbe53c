/*
 * Moves every airplane in the world data through its ground and flight state machine and books the
 * money each trip earns or costs. GameTime calls UpdateGameTime each game tick; it stores the
 * tick's delta and walks the airplane list backwards, passing each airplane to the DoState handler
 * for its current state. Handlers advance StatePosition through IncrementState and switch states
 * through ChangeState, which raises the per-airplane and controller events. Airplanes that cannot
 * continue are collected and sent to the inventory after the loop, which destroys their scene
 * object and removes them from the world and from every airport. A per-frame Update measures
 * player inactivity and scales health loss and state speed with it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

//======================================================================================================
/// <summary>
/// <para> The AirplanesController class holds the logic for managing and update all the WorldAirplanes</para>
/// </summary>
//======================================================================================================
[System.Serializable]
public class AirplanesController : BaseController, IGameTimeListener
{
    #region PUBLIC_VARIABLES

    // External Events:
    public AirplaneStateEvent OnAirplaneStateDone;
    /// <summary>
    /// ChangeState raises OnAirplaneStateDone while the airplane still holds its old state, and
    /// raises OnAirplaneStateChanged after the new state, position and duration are set; both
    /// events receive the old and the target state.
    /// </summary>
    public AirplaneStateEvent OnAirplaneStateChanged;
    public WorldObjectEvent OnAirplaneCreated;
    public WorldObjectEvent BeforeAirplaneRemoved;
    public WorldObjectEvent AfterAirplaneRemoved;
    public WorldObjectEvent BeforeAirplaneComponentAttached;
    public WorldObjectEvent BeforeAirplaneComponentDettached;
    public WorldObjectEvent AfterAirplaneComponentAttached;
    public WorldObjectEvent AfterAirplaneComponentDettached;
    /// <summary>
    /// Receives the signed credit amount of each transfer: positive for ticket income, negative for
    /// fuel, maintenance and in-air-queue penalties.
    /// </summary>
    public GenericAirplaneEvent OnAirplaneMoneyTransfer;
    /// <summary>
    /// Receives the rating from RateAirplaneConnection, which ranges from -4 to 2 and is raised
    /// only when the airplane carried passengers.
    /// </summary>
    public GenericAirplaneEvent OnConnectionRated;
    public WorldObjectEvent OnAirplaneEnterMaintenance;
    public WorldObjectEvent OnAirplaneEnterDeicing;
    public GenericAirplaneEvent OnAirplaneRepaired;
    public WorldObjectEvent OnAirplaneDeiced;
    public WorldObjectEvent OnAirplaneStateReset;

    #endregion

    #region PRIVATE_VARIABLES

    private bool performQueueMaintenance;
    /// <summary>
    /// Game time elapsed in the current tick, set by UpdateGameTime before the state handlers run;
    /// every health, ice and state-position change in this class is scaled by it.
    /// </summary>
    private float deltaGameTime;
    /// <summary>
    /// Real-time duration of the last state update in milliseconds, measured around
    /// UpdateAirplanesState.
    /// </summary>
    [HideInInspector]
    public float StateUpdateMS;

    // Human Activity Penalties
    private float humanActivityDecreaseHealthMultiplier = 1;
    private float humanActivityStateSpeedMultiplier = 1;
    /// <summary>
    /// Progress from 0 to 1 between the minimum and maximum inactivity durations; it blends the two
    /// multipliers above from 1 toward their configured penalty values.
    /// </summary>
    private float humanActivityLerp;
    /// <summary>
    /// Real time of the last detected interaction; inactivity is measured from here.
    /// </summary>
    private float humanStartTime;

    /// <summary>
    /// Cached in Start and read by the state handlers, so handlers rely on Start having run; that
    /// is always the case here, because Start is also where the controller registers for game
    /// ticks.
    /// </summary>
    private AirplaneStateSettings airplaneStateSettings;
    /// <summary>
    /// Parent transform for spawned airplane objects.
    /// </summary>
    private Transform spawnGOParent;

    #endregion

    #region PUBLIC_FUNCTIONS

    /// <summary>
    /// Looks up a scene object named "Misc" to parent airplanes under, and falls back to this
    /// controller's own transform when that object is absent.
    /// </summary>
    public void Awake()
    {
        GameObject miscGO = GameObject.Find("Misc");
        spawnGOParent = miscGO != null ? miscGO.transform : this.transform;
    }

    /// <summary>
    /// An ID of -1 skips SetID and leaves whatever ID the new object holds; any other value is
    /// applied before Init runs. The airplane gets its type key, starts at the full MaxHealth from
    /// its shared info, is initialised, added to the world's airplane list, and then announced
    /// through OnAirplaneCreated. No scene object is created here; AttachAirplaneComponent does
    /// that separately.
    /// </summary>
    public AirplaneWO CreateNewAirplaneWO(string airplaneType, int ID = -1)
    {
        AirplaneWO airplane = new AirplaneWO();

        if (ID != -1)
        {
            airplane.SetID(ID);
        }

        // Key is assigned before mySharedInfo is read on the next line, so the health comes from
        // this airplane type's shared info.
        airplane.Key = airplaneType;
        airplane.Health = airplane.mySharedInfo.MaxHealth;
        airplane.Init();

        AMCore.Instance.worldData.airplanes.Add(airplane);

        if (OnAirplaneCreated != null)
        {
            OnAirplaneCreated(airplane);
        }

        return airplane;
    }

    /// <summary>
    /// BeforeAirplaneRemoved fires while the airplane is still in the world and airport lists.
    /// After the removal and Dispose, AfterAirplaneRemoved receives the same, now disposed, object.
    /// The scene component is not touched here; SendAirplaneToInventory detaches it first.
    /// </summary>
    public void RemoveAirplaneWO(AirplaneWO airplane)
    {
        if (BeforeAirplaneRemoved != null)
        {
            BeforeAirplaneRemoved(airplane);
        }

        WorldData worldData = AMCore.Instance.worldData;

        // Airports hold references, remove references:
        List<AirportWO> airports = worldData.airports;
        // Every airport is scanned, not only the current one, because the airplane may still be
        // listed at an airport it is leaving or has left.
        foreach (AirportWO airport in airports)
        {
            airport.airportAirplanes.Remove(airplane);
        }

        // Clear and remove plane:
        if (airplane.airplanePassengers != null)
        {
            // Passengers are cleared before the airplane leaves the world list; the true argument
            // is passed through to the passengers collection.
            airplane.airplanePassengers.Clear(true);
        }

        worldData.airplanes.Remove(airplane);
        airplane.Dispose();
        
        if (AfterAirplaneRemoved != null)
        {
            AfterAirplaneRemoved(airplane);
        }
    }

    /// <summary>
    /// Returns the airplane's type to the inventory and removes the world airplane.
    /// CurrentTripIncome is captured before anything is removed, and by default that amount is
    /// deducted again as a happiness penalty. For example, a plane with 120 ticket income gets
    /// changeCredits(-120) on removal. The removeConnectionsIfNotUsed parameter is not read in this
    /// method.
    /// </summary>
    public void SendAirplaneToInventory(AirplaneWO airplane, bool removeConnectionsIfNotUsed = false, bool penaltyDisposedPassenger = true)
    {
        if (airplane == null) return;

        if (DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("SendAirplaneToInventory: " + airplane.Key + ", disposed? " + airplane.isDisposed);

        AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction, "Remove plane from connection", airplane.Key);
        InventoryData inventoryController = AMCore.Instance.inventoryData;
        int penaltyCredits = airplane.CurrentTripIncome;
        inventoryController.AddAirplane(airplane.Key);

        // A camera that follows a transform is released before the airplane's object is destroyed
        // two lines down, whether or not the followed transform belongs to this airplane.
        if (AMCore.Instance.controllers.worldCamera != null && AMCore.Instance.controllers.worldCamera.camState == WorldCameraController.CameraState.followTransform)
        {
            AMCore.Instance.controllers.worldCamera.StopFollowingTransform();
        }

        // The component is detached before RemoveAirplaneWO, so the detach events still see an
        // airplane that is listed in the world data.
        DetachAirplaneComponent(airplane);
        RemoveAirplaneWO(airplane);

        if (penaltyDisposedPassenger)
        {
            inventoryController.changeCredits(-penaltyCredits, true, ChangeCreditsType.happinessPenalty);
        }
    }

    /// <summary>
    /// Uses the caller's GameObject when given, otherwise fetches one from the world airplane pool
    /// by the airplane's key; a missing object throws before any event fires. The helper places the
    /// object under spawnGOParent, and the airplane and its component are linked both ways before
    /// AfterAirplaneComponentAttached runs.
    /// </summary>
    public AirplaneComponent AttachAirplaneComponent(AirplaneWO airplane, GameObject customPlaneGO = null)
    {
        GameObject instancePlaneGO = customPlaneGO != null ? customPlaneGO : AMCore.Instance.libraries.prefabs.worldAirplanePool.Fetch(airplane.Key.ToString(), true);
        if (instancePlaneGO == null) throw new MissingReferenceException("AirplanesController.CreateNewAirplaneWO ERROR: Could instantiate this type of Airplane: " + airplane.Key.ToString());

        if (BeforeAirplaneComponentAttached != null)
        {
            BeforeAirplaneComponentAttached(airplane);
        }
        AirplaneComponent airplaneComponent = WorldObjectHelper.FromObject<AirplaneComponent>(instancePlaneGO, spawnGOParent, true);
        airplaneComponent.SetWorldObject(airplane);

        airplane.SetComponent(airplaneComponent);

        if (AfterAirplaneComponentAttached != null)
        {
            AfterAirplaneComponentAttached(airplane);
        }

        return airplaneComponent;
    }

    /// <summary>
    /// Returns false and fires no events when the airplane has no component. In play mode Destroy
    /// defers removal to the end of the frame; outside play mode DestroyImmediate is used, because
    /// deferred destruction is not available there. myComponent is cleared only after
    /// AfterAirplaneComponentDettached, so handlers of that event can still reach the component.
    /// </summary>
    public bool DetachAirplaneComponent(AirplaneWO airplane)
    {
        if (airplane.myComponent == null) return false;

        if (BeforeAirplaneComponentDettached != null)
        {
            BeforeAirplaneComponentDettached(airplane);
        }

        if (Application.isPlaying)
        {
            Destroy(airplane.myComponent.gameObject);
        }
        else
        {
            DestroyImmediate(airplane.myComponent.gameObject);
        }

        if (AfterAirplaneComponentDettached != null)
        {
            AfterAirplaneComponentDettached(airplane);
        }

        airplane.myComponent = null;
        return true;
    }

    #region Monobehaviour Callbacks

    /// <summary>
    /// Settings are cached before the listener is added, so the first UpdateGameTime already has
    /// them. OnDestroy removes the listener with the same priority key it was added with.
    /// </summary>
    void Start()
    {
        airplaneStateSettings = AMCore.Instance.settings.airplaneState;
        
        GameTime.AddListener(GameTimePriority.passengersController, this);
    }

    void OnDestroy()
    {
        GameTime.RemoveListener(GameTimePriority.passengersController, this);
    }

    /// <summary>
    /// The delta is stored in a field because the DoState handlers and the health and ice helpers
    /// read it instead of receiving it as a parameter.
    /// </summary>
    public void UpdateGameTime(float globalGameTime, float deltaGameTime)
    {
        this.deltaGameTime = deltaGameTime;
        float startTime = Time.realtimeSinceStartup;
        UpdateAirplanesState();
        this.StateUpdateMS = ((Time.realtimeSinceStartup - startTime) * 1000);
    }

    /// <summary>
    /// Inactivity penalties are updated in real frames, separately from the game-time tick that
    /// advances states.
    /// </summary>
    private void Update()
    {
        UpdateHumanActivityPenalties(Time.deltaTime);

        // Debug: Turn airplanes into some kind of mood
        if (Input.GetKeyUp("h"))
        {
            List<AirplaneWO> airplanes = AMCore.Instance.worldData.airplanes;
            foreach (AirplaneWO airplane in airplanes)
            {
                // Debug toggle: every airplane above half its MaxHealth drops to 0, and every
                // other airplane is restored to full.
                airplane.Health = airplane.Health > airplane.mySharedInfo.MaxHealth * .5f ? 0 : airplane.mySharedInfo.MaxHealth;
            }
        }
        else if (Input.GetKeyUp("i"))
        {
            List<AirplaneWO> airplanes = AMCore.Instance.worldData.airplanes;
            foreach (AirplaneWO airplane in airplanes)
            {
                // Debug toggle: ice above 0.5 is cleared, anything else is set to 1.
                airplane.AmountOfIce = airplane.AmountOfIce > 0.5f ? 0 : 1;
            }
        }
    }

    #endregion

    #endregion // PUBLIC_FUNCTIONS

    #region PRIVATE_FUNCTIONS

    // Update Human Activity penalties
    private void UpdateHumanActivityPenalties(float deltaTime)
    {
        // Reset if interaction
        if (Input.GetMouseButton(0) || Input.touchCount > 0 || AMCore.Instance.inventoryData.Credits <= 0 || AMCore.Instance.gameLayerManager.currentGameLayer == GameLayerType.airport)
        {
            humanStartTime = Time.realtimeSinceStartup;
        }

        float durationMin = AMCore.Instance.settings.humanActivity.ActivityDurationMin;
        float durationMax = AMCore.Instance.settings.humanActivity.ActivityDurationMax;
        humanActivityLerp = Mathf.Clamp01((Time.realtimeSinceStartup - humanStartTime - durationMin) / (durationMax - durationMin));

        humanActivityDecreaseHealthMultiplier = Mathf.Lerp(1, AMCore.Instance.settings.humanActivity.AirplaneHealthDecreasePenalty, humanActivityLerp);
        humanActivityStateSpeedMultiplier = Mathf.Lerp(1, AMCore.Instance.settings.humanActivity.AirplaneStateSpeedMultiplier, humanActivityLerp);
    }

	/// <summary>
	/// Iterates from the last index down to 0, so if a handler removes the current airplane or one
	/// after it, no remaining airplane is skipped and no index runs out of range. Airplanes that
	/// must go to the inventory are only collected during the loop and removed afterwards.
	/// </summary>
	private void UpdateAirplanesState()
	{
        // We copy the refernce of the airplanes list (don't want to use ToList() because it's garbage). This way manupilation
        // in one of the states doesn't cause a "Collection modified" limitation.
        List<AirplaneWO> airplanes = AMCore.Instance.worldData.airplanes;
        List<AirplaneWO> sendToInventory = new List<AirplaneWO> ();

        int index = airplanes.Count;
        while (--index > -1)
		{
            AirplaneWO airplane = airplanes[index];
            
			// isFlying and gotoDiversionAirport share one handler. A state not listed here is left
			// untouched for the tick.
			switch (airplane.State)
			{
                case AirplaneState.idle: DoState_idle(airplane, ref airplanes, ref sendToInventory); break;
                case AirplaneState.taxiToGate: DoState_taxiToGate(airplane, ref airplanes, ref sendToInventory); break;
                case AirplaneState.atGate: DoState_atGate(airplane, ref airplanes, ref sendToInventory); break;
                case AirplaneState.taxiToRunway: DoState_taxiToRunway(airplane, ref airplanes, ref sendToInventory); break;
                case AirplaneState.isDeparting: DoState_isDeparting(airplane, ref airplanes, ref sendToInventory); break;
                case AirplaneState.isFlying: 
                case AirplaneState.gotoDiversionAirport: DoState_isFlying(airplane, ref airplanes, ref sendToInventory); break;
                case AirplaneState.inAirQueue: DoState_inAirQueue(airplane, ref airplanes, ref sendToInventory); break;
                case AirplaneState.isDescending: DoState_isDescending(airplane, ref airplanes, ref sendToInventory); break;
                case AirplaneState.isLanding: DoState_isLanding(airplane, ref airplanes, ref sendToInventory); break;
                case AirplaneState.taxiToDropOff: DoState_taxiToDropOff(airplane, ref airplanes, ref sendToInventory); break;
                case AirplaneState.atDropOff: DoState_atDropOff(airplane, ref airplanes, ref sendToInventory); break;
                case AirplaneState.taxiToMaintenance: DoState_taxiToMaintenance(airplane, ref airplanes, ref sendToInventory); break;
                case AirplaneState.atMaintenance: DoState_atMaintenance(airplane, ref airplanes, ref sendToInventory); break;
                case AirplaneState.taxiToDeicing: DoState_taxiToDeicing(airplane, ref airplanes, ref sendToInventory); break;
                case AirplaneState.atDeicing: DoState_atDeicing(airplane, ref airplanes, ref sendToInventory); break;
            }
        }

        // Sending un-used (newly created?) airplanes to the Inventory, do this outside of the list iteration
        bool hasShieldCards = false;
        // hasShieldCards is only checked until the first match, so at most one successful card
        // search changes the result; the card refresh happens once after all removals.
        if (sendToInventory.Count > 0)
        {
            foreach (AirplaneWO invAirplane in sendToInventory)
            {
                SendAirplaneToInventory(invAirplane, false);
                
                // If the invAirplane equeals to a Shield card it means that we have have to update the HUDLayer later
                if (!hasShieldCards && Application.isPlaying && AMCore.Instance.hudManager != null)
                {
                    List<Card> cards = AMCore.Instance.hudManager.cardManager.cards;
                    if (cards != null)
                    {
                        // Looks for a HUD card whose source object is the airplane that was just
                        // sent to the inventory.
                        Card shieldCard = cards.Find(item => item.sourceDataObject == invAirplane);

                        if (shieldCard != null)
                        {
                            hasShieldCards = true;
                        }
                    }
                }
            }
        }

        // the airplane that got sent to inventory were on a shield connection.
        // Update the HUD Layer to do the pulsing animation of the shield card:
        if (hasShieldCards && AMCore.Instance.gameLayerManager.currentGameLayer == GameLayerType.world)
        {
            AMCore.Instance.hudManager.cardManager.PopulateCards<AirplaneWO>(AMCore.Instance.worldData.airplanes);
        }
    }

    /// <summary>
    /// Runs when the idle period completes. It first restores an interrupted diversion route, and
    /// sends the airplane to the inventory if that fails. Then one of three branches applies: a
    /// diverted plane heads straight for a runway, a landed plane that is still waiting for a
    /// drop-off gate tries to get one, and otherwise a new destination and departure gate are
    /// chosen.
    /// </summary>
    private void DoState_idle(AirplaneWO airplane, ref List<AirplaneWO> airplanes, ref List<AirplaneWO> sendToInventory)
    {
        if (IncrementState(airplane))
        {
            // Restore diversion route if necessary
            if (!AirplanesStateHelper.RestoreAirplaneDiversionRouteIfNeeded(airplane))
            {
                // Failed to restore, airplane for inventory
                sendToInventory.Add(airplane);
                return;
            }

            // When no runway is free, nothing changes; StatePosition stays clamped at 1, so
            // IncrementState returns true again on the next tick and the runway check repeats
            // every tick.
            if (airplane.isBeingDiverted)
            {
                // Airplane has been diverted during previous flight and first connection is done:

                AirportEntityWO diversionRunway = AirplanesStateHelper.GetAvailableRunway(airplane.CurrentAirport);
                if (diversionRunway != null)
                {

                    // Restore the destination to 
                    airplane.CurrentDestinationKey = airplane.DiversionOrigionalDestination;

                    // handle a special case: if the restored destination is the same as the current airport
                    // this branch ist already done! We need a new connection in this case.
                    if (airplane.CurrentDestinationKey == airplane.CurrentAirportKey)
                    {
                        // If the CurrentDestinationKey is the same as our current aiport
                        // we need to find a new connection:
                        airplane.CurrentDestinationKey = AirplanesStateHelper.GetNextDestinationKey(airplane);
                    }
 
                    airplane.DiversionOrigionalDestination = null;
                    airplane.isBeingDiverted = false;

                    airplane.CurrentRunwayID = diversionRunway.ID;
                    // Diverted planes skip the gate and go straight to the runway with their
                    // passengers still on board.
                    ChangeState(airplane, AirplaneState.taxiToRunway);
                    ChangeOnboardPassengersState(airplane, PassengerState.taxiToRunway, airplane);
                }
            }
            else if (airplane.AirplanesNeedsDropoff)
            {
                // It already has been touched down - two options:
                // 1. It has a dropoff location avaialble: do the dropoff, then continue (via the branch above).
                // 2. It hasn't one available: just continue

                GateWO dropOff = AirplanesStateHelper.GetBestDropoffGate(airplane);
                if (dropOff != null)
                {
                    airplane.AirplanesNeedsDropoff = false;
                    airplane.CurrentGateID = dropOff.ID;
                    ChangeState(airplane, AirplaneState.taxiToDropOff);
                    ChangeOnboardPassengersState(airplane, PassengerState.taxiToDropOff, airplane);
                }
                else
                {
                    // This is a visual hack: Stay idle for this frame, so the 3D model can visualize
                    // that it touched down:
                    ChangeState(airplane, AirplaneState.idle);
                }
            }
            else
            {
                string nextDestion = AirplanesStateHelper.GetNextDestinationKey(airplane);

                // An empty result keeps the previous CurrentDestinationKey.
                if (!string.IsNullOrEmpty(nextDestion))
                {
                    airplane.CurrentDestinationKey = nextDestion;
                }
                
                bool foundAvailableDepartureGate = false;
                string departureGateMessage = null;
                GateWO departureGate = AirplanesStateHelper.GetBestDepartureGate(airplane, out foundAvailableDepartureGate, out departureGateMessage);

                // The helper separates two outcomes: a suitable gate exists but none is free
                // (found is true, gate is null), where the plane waits another idle period; and no
                // suitable gate at all (found is false), where the plane is sent to the inventory.
                if (foundAvailableDepartureGate)
                {
                    if (departureGate != null)
                    {
                        airplane.CurrentGateID = departureGate.ID;
                        // The departure airport is recorded when a gate is assigned, before the
                        // plane taxis.
                        airplane.DepartedFromAirportKey = airplane.CurrentAirportKey;
                        ChangeState(airplane, AirplaneState.taxiToGate);
                    }
                    else
                    {
                        ChangeState(airplane, AirplaneState.idle);
                    }
                }
                else
                {
                    sendToInventory.Add(airplane);

                    if (DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("Send airplane back to Inventory: " + airplane + " :: " + departureGateMessage);
                }
            }
        }
    }

    private void DoState_taxiToGate(AirplaneWO airplane, ref List<AirplaneWO> airplanes, ref List<AirplaneWO> sendToInventory)
    {
        if (IncrementState(airplane))
        {
            ChangeState(airplane, AirplaneState.atGate);
        }
    }

    /// <summary>
    /// Under fixedTime the plane leaves as soon as the boarding period ends and a runway is free.
    /// Under maxCapacity it leaves once it is full or has waited maxBordingPriorityCycles extra
    /// periods. For example, with a maximum of 3 a half-full plane departs at the end of its fourth
    /// period, provided a runway is free then.
    /// </summary>
    private void DoState_atGate(AirplaneWO airplane, ref List<AirplaneWO> airplanes, ref List<AirplaneWO> sendToInventory)
    {
        switch (airplane.BordingPriority)
        {
            case AirplaneBordingPriority.fixedTime:
                if (IncrementState(airplane))
                {
                    AirportEntityWO runway = AirplanesStateHelper.GetAvailableRunway(airplane.CurrentAirport);
                    if (runway != null)
                    {
                        // Clearing the gate ID and cycle counter here frees the gate for other
                        // planes. ChangeState logs a new flight for exactly this atGate to
                        // taxiToRunway transition.
                        airplane.CurrentGateID = -1;
                        airplane.BordingPriorityCycles = 0;
                        airplane.CurrentRunwayID = runway.ID;
                        ChangeState(airplane, AirplaneState.taxiToRunway);
                        ChangeOnboardPassengersState(airplane, PassengerState.taxiToRunway, airplane);
                    }
                    else
                    {
                        // Re-entering atGate restarts a full boarding period before the next
                        // runway check.
                        ChangeState(airplane, AirplaneState.atGate);
                    }
                }
                break;
            case AirplaneBordingPriority.maxCapacity:
                if (IncrementState(airplane))
                {
                    // GetPassengerUnits is compared with the shared Capacity using exact equality.
                    if (airplane.BordingPriorityCycles >= airplaneStateSettings.maxBordingPriorityCycles || (airplane.airplanePassengers.GetPassengerUnits() == airplane.mySharedInfo.Capacity))
                    {
                        AirportEntityWO runway = AirplanesStateHelper.GetAvailableRunway(airplane.CurrentAirport);
                        if (runway != null)
                        {
                            airplane.CurrentGateID = -1;
                            airplane.BordingPriorityCycles = 0;
                            airplane.CurrentRunwayID = runway.ID;
                            ChangeState(airplane, AirplaneState.taxiToRunway);
                            ChangeOnboardPassengersState(airplane, PassengerState.taxiToRunway, airplane);
                        }
                        else
                        {
                            // Waiting for a runway also counts as a boarding cycle, so a plane at
                            // the cycle limit keeps that limit satisfied and retries each period.
                            airplane.BordingPriorityCycles++;
                            ChangeState(airplane, AirplaneState.atGate);
                        }
                    }
                    else
                    {
                        airplane.BordingPriorityCycles++;
                        ChangeState(airplane, AirplaneState.atGate);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// After the taxi period StatePosition stays at 1, so takeoff clearance is rechecked every tick
    /// until it is granted. On clearance the runway is released, ticket and fuel amounts are
    /// computed, and the tickets are credited before the plane starts departing.
    /// </summary>
    private void DoState_taxiToRunway(AirplaneWO airplane, ref List<AirplaneWO> airplanes, ref List<AirplaneWO> sendToInventory)
    {
        if (IncrementState(airplane))
        {
            if (AirplanesStateHelper.CheckTakeoffClearance(airplane))
            {
                airplane.CurrentRunwayID = -1;
                // This call fills CurrentTripIncome and CurrentTripExpense; ChargeTickets reads
                // the income right after, and PayFuel reads the expense on landing.
                AirplanesStateHelper.CalcPassengerTicketsAndFuel(airplane);
                ChargeTickets(airplane);
                ChangeState(airplane, AirplaneState.isDeparting);
                ChangeOnboardPassengersState(airplane, PassengerState.isDeparting, airplane);
            }
        }
    }

    /// <summary>
    /// Health decays during every airborne state, beginning with the departure.
    /// </summary>
    private void DoState_isDeparting(AirplaneWO airplane, ref List<AirplaneWO> airplanes, ref List<AirplaneWO> sendToInventory)
    {
        DecrementHealth(airplane);
        if (IncrementState(airplane))
        {
            // The airplane leaves its departure airport's airplane list once the departure
            // completes, not at takeoff clearance.
            airplane.CurrentAirport.airportAirplanes.Remove(airplane);
            airplane.CurrentInAirQueueCycles = 0;
            ChangeState(airplane, AirplaneState.isFlying);
            ChangeOnboardPassengersState(airplane, PassengerState.isFlying, airplane);
        }
    }

    /// <summary>
    /// Flight progress uses its own increment: it has no speed or inactivity multipliers and is not
    /// clamped at 1. The helper computes the flight duration only while StateDuration holds the -1
    /// marker. For example, with a duration of 50 and a delta of 1 the plane arrives after 50
    /// ticks.
    /// </summary>
    private void DoState_isFlying(AirplaneWO airplane, ref List<AirplaneWO> airplanes, ref List<AirplaneWO> sendToInventory)
    {
        if (airplane.StateDuration == -1)
        {
            AirplanesStateHelper.CalcAirplaneStateDuration(airplane);
        }

        airplane.StatePosition += (deltaGameTime) / airplane.StateDuration;
        DecrementHealth(airplane);

        if (airplane.StatePosition >= 1)
        {
            // Ready to go anywhere?
            AirportEntityWO availableRunway = null;
            // The helper can fill availableRunway and writes the reason for waiting straight into
            // the airplane's CurrentInAirQueueReason through ref.
            if (AirplanesStateHelper.CheckReadyForLanding(airplane, ref availableRunway, ref airplane.CurrentInAirQueueReason))
            {
                airplane.CurrentRunwayID = availableRunway.ID;
                ChangeState(airplane, AirplaneState.isDescending);
                ChangeOnboardPassengersState(airplane, PassengerState.isDescending, airplane);
            }
            else
            {
                ChangeState(airplane, AirplaneState.inAirQueue);
                ChangeOnboardPassengersState(airplane, PassengerState.inAirQueue, airplane);
            }
        }
    }

    /// <summary>
    /// Each completed queue period without a free runway costs round(Capacity *
    /// InAirQueuePerPaxPenalty) credits straight away. For example, 150 seats at 0.2 gives 30
    /// credits per period. The amount is also added to CurrentInAirQueuePanalty, which PayPenalty
    /// records on landing without charging again.
    /// </summary>
    private void DoState_inAirQueue(AirplaneWO airplane, ref List<AirplaneWO> airplanes, ref List<AirplaneWO> sendToInventory)
    {
        DecrementHealth(airplane);

        if (IncrementState(airplane))
        {
            // Ready to land anywhere?
            AirportEntityWO availableRunway = null;
            if (AirplanesStateHelper.CheckReadyForLanding(airplane, ref availableRunway, ref airplane.CurrentInAirQueueReason))
            {
                airplane.CurrentRunwayID = availableRunway.ID;
                ChangeState(airplane, AirplaneState.isDescending);
                ChangeOnboardPassengersState(airplane, PassengerState.isDescending, airplane);
            }
            else
            {
                // Penalty:
                int inAirQueuePenalty = Mathf.RoundToInt(airplane.mySharedInfo.Capacity * AMCore.Instance.settings.financial.InAirQueuePerPaxPenalty);

                // Checked before the counter increments, so the warning plays on the first,
                // fourth, seventh queue period and so on.
                if (airplane.CurrentInAirQueueCycles % 3 == 0)
                {
                    // warning every 3 cycles
                    GRPCore.Instance.simpleAudioManager.Play(AEAudioChannel.worldLayer, "inAirQueueWarning", .65f);
                }

                airplane.CurrentInAirQueuePanalty += inAirQueuePenalty;
                airplane.CurrentInAirQueueCycles++;

                AMCore.Instance.inventoryData.changeCredits(-inAirQueuePenalty, true, ChangeCreditsType.fuelPenalty);

                if (OnAirplaneMoneyTransfer != null) OnAirplaneMoneyTransfer(airplane, -inAirQueuePenalty);

                // Penalty completed, reset:
                if (airplane.CurrentInAirQueueCycles >= AMCore.Instance.settings.airplaneState.maxInAirQueueCycles)
                {
                    airplane.CurrentInAirQueueCycles = 0;
                    ReturnToBase(airplane);
                }
                else
                {
                    ChangeState(airplane, AirplaneState.inAirQueue);
                    ChangeOnboardPassengersState(airplane, PassengerState.inAirQueue, airplane);
                }
            }
        }
    }

    private void DoState_isDescending(AirplaneWO airplane, ref List<AirplaneWO> airplanes, ref List<AirplaneWO> sendToInventory)
    {
        DecrementHealth(airplane);

        if (IncrementState(airplane))
        {
            ChangeState(airplane, AirplaneState.isLanding);
            ChangeOnboardPassengersState(airplane, PassengerState.isLanding, airplane);
        }
    }
    
    /// <summary>
    /// At touchdown the fuel is paid, the queue penalty is recorded and the connection is rated,
    /// all before the destination becomes the current airport. Those steps read CurrentConnection
    /// and CurrentDestination, which rely on the keys still describing the trip.
    /// </summary>
    private void DoState_isLanding(AirplaneWO airplane, ref List<AirplaneWO> airplanes, ref List<AirplaneWO> sendToInventory)
    {
        DecrementHealth(airplane);

        if (IncrementState(airplane))
        {
            // Reached the destination:
            PayFuel(airplane);
            PayPenalty(airplane);
            RateAirplaneConnection(airplane);

            // If flew towards the destination, the current airport key becomes the destination.
            airplane.CurrentAirportKey = airplane.CurrentDestinationKey; 
            airplane.CurrentDestinationKey = null;
            airplane.CurrentRunwayID = -1;
            airplane.CurrentInAirQueueCycles = 0;

            // Apply Weather Affect:
            if (!airplane.mySharedInfo.Special_NoWeatherInfluence)
            {
                AMCore.Instance.weatherManager.ApplyEffectOfWeatherOnAirplanes(airplane.CurrentAirport.weatherCondition, new AirplaneWO[] { airplane });
            }

            // If this airplane was diverted, we're already done flying, and we don't cruise to the next destination just yet.
            if (airplane.isBeingDiverted)
            {
                ChangeState(airplane, AirplaneState.idle);
                ChangeOnboardPassengersState(airplane, PassengerState.idle, airplane);
            } 
            else 
            {
                GateWO dropoff = AirplanesStateHelper.GetBestDropoffGate(airplane);
                if (dropoff != null)
                {
                    airplane.CurrentGateID = dropoff.ID;
                    ChangeState(airplane, AirplaneState.taxiToDropOff);
                    ChangeOnboardPassengersState(airplane, PassengerState.taxiToDropOff, airplane);
                }
                else
                {
                    // With no free drop-off gate the flag makes DoState_idle retry the drop-off
                    // once each idle period.
                    airplane.AirplanesNeedsDropoff = true;
                    ChangeState(airplane, AirplaneState.idle);
                }
            }            
        }
    }

    private void DoState_taxiToDropOff(AirplaneWO airplane, ref List<AirplaneWO> airplanes, ref List<AirplaneWO> sendToInventory)
    {
        if (IncrementState(airplane))
        {
            ChangeState(airplane, AirplaneState.atDropOff);
            // Passengers are handed to the airport rather than the airplane as their new parent,
            // because they leave the plane here.
            ChangeOnboardPassengersState(airplane, PassengerState.atDropOff, airplane.CurrentAirport);
        }
    }

    /// <summary>
    /// After unloading, the gate is freed and the airplane takes one of three paths. Maintenance is
    /// checked first and deicing second, and each is taken only if the airport has the matching
    /// building. Otherwise the airplane goes straight to idle.
    /// </summary>
    private void DoState_atDropOff(AirplaneWO airplane, ref List<AirplaneWO> airplanes, ref List<AirplaneWO> sendToInventory)
    {
        if (IncrementState(airplane))
        {
            airplane.CurrentGateID = -1;

            // go to maintenance
            if (AirplanesStateHelper.CheckNeedsMaintenance(airplane) && AirplanesStateHelper.GetPrimairyMaintenanceBuilding(airplane.CurrentAirport) != null)
            {
                ChangeStateToMaintenance(airplane);
            }
            // if no maintenance, send to deicing if necessary
            else if (AirplanesStateHelper.CheckNeedsDeicing(airplane) && AirplanesStateHelper.GetPrimairyDeicingBuilding(airplane.CurrentAirport) != null)
            {
                ChangeState(airplane, AirplaneState.taxiToDeicing);
            }
            else
            {
                // A zero maintenance expense is recorded when no maintenance happens after this
                // drop-off.
                airplane.expenseMaintenanceHistory.AddValue(0);
                ChangeState(airplane, AirplaneState.idle);
            }
        }
    }

    private void DoState_taxiToMaintenance(AirplaneWO airplane, ref List<AirplaneWO> airplanes, ref List<AirplaneWO> sendToInventory)
    {
        if (IncrementState(airplane))
        {
            if (OnAirplaneEnterMaintenance != null) OnAirplaneEnterMaintenance(airplane);
            ChangeState(airplane, AirplaneState.atMaintenance);
        }
    }

    /// <summary>
    /// Maintenance has no fixed duration: health rises by deltaGameTime times
    /// maintenanceRepairSpeed each tick until it reaches MaxHealth, and is then capped. The cost
    /// computed on entry is charged only at that point.
    /// </summary>
    private void DoState_atMaintenance(AirplaneWO airplane, ref List<AirplaneWO> airplanes, ref List<AirplaneWO> sendToInventory)
    {
        IncrementHealth(airplane);
        if (airplane.Health >= airplane.mySharedInfo.MaxHealth)
        {
            airplane.Health = airplane.mySharedInfo.MaxHealth;
            
            // pay
            PayMaintenance(airplane);
            airplane.expenseMaintenanceHistory.AddValue(airplane.CurrentMaintenanceCost);
            if (OnAirplaneRepaired != null) OnAirplaneRepaired(airplane, airplane.CurrentMaintenanceCost);

            // if max health then go to deicing if ice
            if (AirplanesStateHelper.CheckNeedsDeicing(airplane) && AirplanesStateHelper.GetPrimairyDeicingBuilding(airplane.CurrentAirport) != null)
            {
                ChangeState(airplane, AirplaneState.taxiToDeicing);
            }
            else
            {
                ChangeState(airplane, AirplaneState.idle);
            }
        }
    }

    private void DoState_taxiToDeicing(AirplaneWO airplane, ref List<AirplaneWO> airplanes, ref List<AirplaneWO> sendToInventory)
    {
        if (IncrementState(airplane))
        {
            if (OnAirplaneEnterDeicing != null) OnAirplaneEnterDeicing(airplane);
            ChangeState(airplane, AirplaneState.atDeicing);
        }
    }

    /// <summary>
    /// Deicing time depends on the ice amount and the airport's speed. For example, ice 1 at speed
    /// 0.1 takes 10 units of game time. Ice is clamped at 0 before the event fires.
    /// </summary>
    private void DoState_atDeicing(AirplaneWO airplane, ref List<AirplaneWO> airplanes, ref List<AirplaneWO> sendToInventory)
    {
        float deicingSpeed = AirplanesStateHelper.GetDeiceSpeed(airplane.CurrentAirport);
        airplane.AmountOfIce -= deltaGameTime * deicingSpeed;
        if (airplane.AmountOfIce <= 0)
        {
            airplane.AmountOfIce = 0;
            if (OnAirplaneDeiced != null) OnAirplaneDeiced(airplane);
            ChangeState(airplane, AirplaneState.idle);
        }
    }

    /// <summary>
    /// Puts an airplane back to an idle, empty state at the given airport. A null airplane or an
    /// empty key does nothing. State fields are written directly rather than through ChangeState,
    /// so no state events fire and no flight is logged; only OnAirplaneStateReset is raised. The -1
    /// duration makes IncrementState fetch a fresh idle duration on the next tick.
    /// </summary>
    public void ResetAirplaneState(AirplaneWO airplane, string currentAirportKey)
    {
        // make sure we are in idle state and stuff
        // we do this on startup, if the objecive changes, to make sure the game stays intuitive.
        if (airplane == null || currentAirportKey == null || currentAirportKey == string.Empty) return;

        airplane.State = AirplaneState.idle;
        airplane.StateDuration = -1;
        airplane.StatePosition = 0;
        airplane.CurrentAirportKey = currentAirportKey;
        airplane.CurrentDestinationKey = null;
        airplane.AirplanesNeedsDropoff = false;
        airplane.DepartedFromAirportKey = null;
        airplane.CurrentGateID = -1;
        airplane.CurrentRunwayID = -1;
        airplane.airplanePassengers.Clear(true);
        
        if (OnAirplaneStateReset != null) OnAirplaneStateReset(airplane);
    }

    /// <summary>
    /// The repair cost is fixed when the plane heads to maintenance. Cost = damage share * repair
    /// factor * MaxRepairCosts, where the factor is (100 - the airport's maintenance percentage) /
    /// 100, clamped between maintenanceBottomCostReduction / 100 and 1. For example, MaxHealth 100
    /// and Health 40 give damage 60 and share 0.6; with a factor of 0.75 and MaxRepairCosts 1000
    /// the cost is 450. The int cast truncates any fraction.
    /// </summary>
    private void ChangeStateToMaintenance(AirplaneWO airplane)
    {
        ChangeState(airplane, AirplaneState.taxiToMaintenance);

        float damage = airplane.mySharedInfo.MaxHealth - airplane.Health;
        // The raw damage, rounded to a whole number, is kept in the repair history before the cost
        // is computed.
        airplane.repairedHealthHistory.AddValue(Mathf.RoundToInt(damage));

        float damagePerc = Mathf.Clamp01(damage / (float)airplane.mySharedInfo.MaxHealth);
        float repairBonus = Mathf.Clamp((100 - AirplanesStateHelper.GetMaintenancePercentageInc(airplane.CurrentAirport)) / 100, airplaneStateSettings.maintenanceBottomCostReduction / 100, 1);
        int repairCost = (int) ((damagePerc) * repairBonus * airplane.mySharedInfo.MaxRepairCosts);
        airplane.CurrentMaintenanceCost = repairCost;
    }

    /// <summary>
    /// Does not cap health; DoState_atMaintenance caps it at MaxHealth after each call.
    /// </summary>
    public void IncrementHealth(AirplaneWO airplane)
    {
        AirplaneStateSettings maintSet = AMCore.Instance.settings.airplaneState;
        float repairSpeed = maintSet.maintenanceRepairSpeed;
        airplane.Health += deltaGameTime * repairSpeed;
    }

    public void DecrementHealth(AirplaneWO airplane)
    {
        // Health loss per tick is deltaGameTime * maintenanceHealthDecrement * the inactivity
        // multiplier, floored at 0. For example, decrement 0.5, delta 2 and multiplier 1.5 remove
        // 1.5 health.
        airplane.Health = Mathf.Max(0, airplane.Health - deltaGameTime * airplaneStateSettings.maintenanceHealthDecrement * humanActivityDecreaseHealthMultiplier);
    }

    /// <summary>
    /// Returns true once the current state has run its course. A -1 duration is replaced by the
    /// state's base duration, which is stretched when the plane needs maintenance or deicing; both
    /// multipliers apply when both are true. For example, base 10 with a damaged multiplier of 1.5
    /// gives 15, so at delta 1 and speed multipliers of 1 the state ends after 15 ticks. The
    /// position is clamped at 1, so later calls keep returning true until ChangeState resets it.
    /// </summary>
    public bool IncrementState(AirplaneWO airplane)
    {
        if (airplane.StateDuration == -1)
        {
            airplane.StateDuration = AirplanesStateHelper.GetStateDuration(airplane.State);

            // Modify State Duration Time if airplane is damaged or is iced up.
            if (AirplanesStateHelper.CheckNeedsMaintenance(airplane))
            {
                airplane.StateDuration *= airplaneStateSettings.cruisingDurationDamagedMultiplier;
            }

            if (AirplanesStateHelper.CheckNeedsDeicing(airplane))
            {
                airplane.StateDuration *= airplaneStateSettings.cruisingDurationIcedMultiplier;
            }
        }

        // The airplane type's special speed and the inactivity speed multiplier both shorten or
        // lengthen the state. For example, a product of 2 halves its real duration.
        airplane.StatePosition += (deltaGameTime / airplane.StateDuration) * airplane.mySharedInfo.Special_StateSpeedMultiplier * humanActivityStateSpeedMultiplier;

        if (airplane.StatePosition >= 1)
        {
            airplane.StatePosition = 1;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Order matters: the two done events run while airplane.State is still the old state, then
    /// state, position and duration are replaced, then the two changed events run. The duration set
    /// here is the state's base value and is not -1, so IncrementState's damage and ice stretching
    /// does not apply to it.
    /// </summary>
    public void ChangeState(AirplaneWO airplane, AirplaneState targetState)
    {
        AirplaneState oldState = airplane.State;
        if (airplane.OnStateDone != null)
        {
            airplane.OnStateDone(airplane, oldState, targetState);
        }
        if (OnAirplaneStateDone != null)
        {
            OnAirplaneStateDone(airplane, oldState, targetState);
        }

        airplane.State = targetState;
        airplane.StatePosition = 0;
        airplane.StateDuration = AirplanesStateHelper.GetStateDuration(targetState);
        
        if (airplane.OnStateChanged != null)
        {
            airplane.OnStateChanged(airplane, oldState, targetState);
        }
        if (OnAirplaneStateChanged != null)
        {
            OnAirplaneStateChanged(airplane, oldState, targetState);
        }

        // Special case, if flight should be logged:
        if (oldState == AirplaneState.atGate && targetState == AirplaneState.taxiToRunway)
        {
            AMCore.Instance.historyManager.CreateNewFlight(airplane);
        }
    }

    /// <summary>
    /// Returns quietly when the passengers controller, the airplane or its passenger collection is
    /// missing. The backward loop stays correct if the passengers controller removes a passenger
    /// from the collection while its state changes.
    /// </summary>
    public void ChangeOnboardPassengersState(AirplaneWO airplane, PassengerState targetState, WorldObject targetParent)
    {
        PassengersController passengersController = AMCore.Instance.controllers.passengers;

        if (passengersController == null || airplane == null || airplane.airplanePassengers == null) return;

        int i = airplane.airplanePassengers.Count;
        while (--i > -1)
        {
            passengersController.ChangeState(airplane.airplanePassengers[i], targetState, targetParent);
        }
    }

    #region Dynamic Goals Related

    /// <summary>
    /// An existing airplane is sent back to it's base (if possible)
    /// </summary>
    public bool ReturnToBase(AirplaneWO airplane)
    {
        if (DebugMaster.LOGS_LEVEL >= 3) Debug.Log("ReturnToBase: " + airplane.Key);
        // if the plane is already flying on it's route we only change the current destination:
        if (airplane.State == AirplaneState.isFlying || airplane.State == AirplaneState.inAirQueue || airplane.State == AirplaneState.gotoDiversionAirport)
        {
            // Restore diversion route if necessary
            if (AirplanesStateHelper.RestoreAirplaneDiversionRouteIfNeeded(airplane))
            {
                string current = airplane.CurrentAirportKey;
                string destination = airplane.CurrentDestinationKey;
                bool retour = airplane.isFlyingRetour;

                // The plane is diverted to the airport it came from, then the current and
                // departure keys are set to its old destination and the retour flag flips. For
                // example, flying "A" to "B" becomes a flight heading to "A" that counts as having
                // left "B". GotoDiversionAirport reads CurrentAirportKey before it is overwritten
                // here.
                if (!string.IsNullOrEmpty(current) && !string.IsNullOrEmpty(destination))
                {
                    // Go to a diversion airport, then go back to the base:
                    GotoDiversionAirport(airplane, current);

                    airplane.CurrentAirportKey = airplane.DepartedFromAirportKey = destination;
                    airplane.isFlyingRetour = !retour;

                    if (DebugMaster.LOGS_LEVEL >= 3) Debug.Log("Send airplane back to base (during world event) " + current);

                    AnalyticsBinding.doEvent(AnalyticsEventTypes.InteractableTap, "Send airplane back to base (during world event)", current);
                    return true;
                }
                else
                {
                    // Nothing to restore:
                    return false;
                }
            }
            else
            {
                // Restore failed, send to inventory:
                if (DebugMaster.LOGS_LEVEL >= 1) Debug.LogError("Can't return the plane to it's original route. Sending to inventory.");
                SendAirplaneToInventory(airplane, false, true);

                return false;
            }
        }
        else
        {
            // not flying, ignore
            return false;
        }
    }

    /// <summary>
    /// An existing airplane is sent to a diversion aiport (if possible)
    /// </summary>
    public bool GotoDiversionAirport(AirplaneWO airplane, string diverionAirportKey)
    {
        // Airport key is the same in the airplane's route:
        if (airplane.CurrentDestinationKey == diverionAirportKey)
        {
            return true;
        }

        // if the plane is already flying on it's route we only change the current destination:
        if (airplane.State == AirplaneState.isFlying || airplane.State == AirplaneState.inAirQueue || airplane.State == AirplaneState.gotoDiversionAirport)
        {
            string origionalDestination = airplane.CurrentDestinationKey;

            // Only the first diversion saves the original destination and a copy of the route, so
            // chained diversions can still be restored to the original route.
            if (airplane.DiversionRestoreRequired == false)
            {
                // This is the first time this airlane has been diverted, remember the old destinations
                airplane.DiversionRestoreRequired = true;
                airplane.DiversionOrigionalDestination = origionalDestination;
                airplane.DiversionRestoreDestinations = new List<string>(airplane.DestinationKeys);
            }

            airplane.isBeingDiverted = true;
            airplane.CurrentDestinationKey = diverionAirportKey;
            // The route is replaced by a two-stop list from the current airport to the diversion
            // airport.
            airplane.DestinationKeys = new List<string> { airplane.CurrentAirportKey, diverionAirportKey };
            // Trip expense rises by a third and is capped by the configured maximum. For example,
            // 300 becomes 399 unless the cap is lower. The int cast truncates.
            airplane.CurrentTripExpense = Math.Min(AMCore.Instance.settings.financial.MaxInAirQueuePenaltyTripExpense, (int) (airplane.CurrentTripExpense * 1.333f));
            airplane.isFlyingRetour = false;

            if (airplane.myComponent == null)
            {
                if (DebugMaster.LOGS_LEVEL >= 1) Debug.LogError("GotoDiversionAirport ERROR: myComponent null!");
            } else {
                // Stores where the plane was heading at the moment of interruption; without a
                // component the error is logged and the position is left unchanged.
                airplane.RouteInterruptedStartPos = airplane.myComponent.targetPos;
            }
            
            ChangeState(airplane, AirplaneState.gotoDiversionAirport);
            return true;
        }

        // The airplane will not be diverted 
        return false;
    }

    #endregion

    #region Costs / Revenues

    /// <summary>
    /// Ticket income from CalcPassengerTicketsAndFuel is booked at takeoff into flight history, the
    /// current objective, the airplane's and connection's income histories, and the credits.
    /// CurrentTripIncome is not reset here, which is what lets SendAirplaneToInventory read it
    /// later as a penalty.
    /// </summary>
    private void ChargeTickets(AirplaneWO airplane)
    {
        int tickets = airplane.CurrentTripIncome;
        AMCore.Instance.historyManager.ReceivedIncome(airplane.ID, tickets);
        AMCore.Instance.objectiveManager.getCurrentObjective().creditsEarned += tickets;

        airplane.incomeHistory.AddValue(tickets);
        ConnectionData connection = airplane.CurrentConnection;
        
        if (connection != null)
        {
            connection.incomeHistory.AddValue(tickets);
        }

        InventoryData inventoryController = AMCore.Instance.inventoryData;
        inventoryController.changeCredits(tickets, true, ChangeCreditsType.tickets);

        if (OnAirplaneMoneyTransfer != null) OnAirplaneMoneyTransfer(airplane, tickets);
    }

    /// <summary>
    /// Fuel is charged on landing. CurrentTripExpense is reset to 0 afterwards so the next trip
    /// starts clean; a diversion may have raised it in flight.
    /// </summary>
    private void PayFuel(AirplaneWO airplane)
    {
        int fuelCost = airplane.CurrentTripExpense;
        AMCore.Instance.historyManager.PaidFuel(airplane.ID, fuelCost);

        airplane.expenseFuelHistory.AddValue(fuelCost);
        ConnectionData connection = airplane.CurrentConnection;

        if (connection != null)
        {
            connection.expenseHistory.AddValue(fuelCost);
        }

        InventoryData inventoryController = AMCore.Instance.inventoryData;
        inventoryController.changeCredits(-fuelCost, true, ChangeCreditsType.fuel);
        airplane.CurrentTripExpense = 0;

        if (OnAirplaneMoneyTransfer != null) OnAirplaneMoneyTransfer(airplane, -fuelCost);
    }

    /// <summary>
    /// Charges the repair cost fixed in ChangeStateToMaintenance, then zeroes it; the amount is
    /// also added to the connection's expense history when there is a connection.
    /// </summary>
    private void PayMaintenance(AirplaneWO airplane)
    {
        int maintenanceCost = airplane.CurrentMaintenanceCost;
        AMCore.Instance.historyManager.PaidMaintenance(airplane.ID, maintenanceCost);

        airplane.expenseMaintenanceHistory.AddValue(maintenanceCost);
        ConnectionData connection = airplane.CurrentConnection;

        if (connection != null)
        {
            connection.expenseHistory.AddValue(maintenanceCost);
        }

        InventoryData inventoryController = AMCore.Instance.inventoryData;
        inventoryController.changeCredits(-maintenanceCost, true, ChangeCreditsType.maintenance);
        airplane.CurrentMaintenanceCost = 0;

        if (OnAirplaneMoneyTransfer != null) OnAirplaneMoneyTransfer(airplane, -maintenanceCost);
    }

    /// <summary>
    /// Only records the accumulated in-air-queue penalty in the histories and resets it; the
    /// credits were already deducted per queue period in DoState_inAirQueue.
    /// </summary>
    private void PayPenalty(AirplaneWO airplane)
    {
        int airqueuePenalty = airplane.CurrentInAirQueuePanalty;
        AMCore.Instance.historyManager.PaidPenalty(airplane.ID, airqueuePenalty);

        airplane.expensePenaltyHistory.AddValue(airqueuePenalty);
        ConnectionData connection = airplane.CurrentConnection;

        if (connection != null)
        {
            connection.expenseHistory.AddValue(airqueuePenalty);
        }

        airplane.CurrentInAirQueuePanalty = 0;
    }

    /// <summary>
    /// An empty airplane gets no rating and raises no event. A hurricane-touched airplane gets -4
    /// whatever its passengers feel. Otherwise the average happiness maps to a score from -2
    /// (angry) to 2 (ecstasy), and Special_AlwaysHappy types always score 2.
    /// </summary>
    private void RateAirplaneConnection(AirplaneWO airplane)
    {
        HappinessClassification hc = HappinessClassification.normal;
        int rating = 0;

        if (airplane.airplanePassengers.Count > 0)
        {
            // Happeniness Calc:
            if (airplane.worldEvents_HurricaneTouched)
            {
                rating = -4;
            }
            else
            {
                float happiness = airplane.airplanePassengers.GetAverageHappiness(true);
                hc = GameStatsHelper.CalcHappinessClassification(happiness);

                if (airplane.mySharedInfo.Special_AlwaysHappy)
                {
                    hc = HappinessClassification.ecstasy;
                }

                switch (hc)
                {
                    case HappinessClassification.angry: rating = -2; break;
                    case HappinessClassification.unhappy: rating = -1; break;
                    case HappinessClassification.normal: rating = 0; break;
                    case HappinessClassification.happy: rating = 1; break;
                    case HappinessClassification.ecstasy: rating = 2; break;
                }
            }

            if (airplane.CurrentConnection != null)
            {
                // Popularity is clamped between 1 and the destination's popularity slot count. For
                // example, 3 points with a -4 rating end at 1, not -1.
                airplane.CurrentConnection.PopularityPoints = Mathf.Clamp(airplane.CurrentConnection.PopularityPoints + rating, 1, airplane.CurrentDestination.GetPopularitySlots());
            }

            if (OnConnectionRated != null) OnConnectionRated(airplane, rating);
        }
    }

    #endregion

    /// <summary>
    /// Editor context-menu action that repairs each airplane whose CurrentDestinationKey is empty,
    /// not in its route, or equal to its current airport. Airplanes with an empty route are
    /// skipped.
    /// </summary>
    [ContextMenu("Set missing CurrentDestinationKey's to the next Destination!")]
    public void FixMissingDestionationKeys()
    {
        int counter = 0;
        List<AirplaneWO> airplanes = AMCore.Instance.worldData.airplanes;

        foreach (AirplaneWO airplane in airplanes)
        {
            if (airplane.DestinationKeys.Count == 0)
            {
                // Do nothing, sent back to inventory later
                continue;
            }

            if (airplane.CurrentDestinationKey == null || airplane.CurrentDestinationKey == string.Empty
                || !airplane.DestinationKeys.Contains(airplane.CurrentDestinationKey)
                || airplane.CurrentDestinationKey == airplane.CurrentAirportKey)
            {
                counter++;
                // The next stop after the current airport in DestinationKeys becomes the
                // destination; at the end of the list the previous stop is used instead, and the
                // flight is marked as a return. For example, route [A, B, C] at C gives B with
                // isFlyingRetour set; at A it gives B. A current airport that is not in the route
                // falls back to the first entry.
                int airportInsertIndex = airplane.DestinationKeys.IndexOf(airplane.CurrentAirportKey);
                if (airportInsertIndex == -1)
                {
                    // Something is wrong. Default to very first destination in the list.
                    airplane.CurrentDestinationKey = airplane.DestinationKeys[0];
                }
                else
                {
                    int nextDest = airportInsertIndex + 1;
                    if (nextDest >= airplane.DestinationKeys.Count)
                    {
                        airplane.CurrentDestinationKey = airplane.DestinationKeys[Mathf.Max(0, airportInsertIndex - 1)];
                        airplane.isFlyingRetour = true;
                    }
                    else
                    {
                        airplane.CurrentDestinationKey = airplane.DestinationKeys[nextDest];
                    }
                }
            }
        }

        if (DebugMaster.LOGS_LEVEL >= 3)
        {
            Debug.Log("Done fixing Missing DestinationKeys: " + counter);
        }
    }

    #endregion // PRIVATE_FUNCTIONS

}
