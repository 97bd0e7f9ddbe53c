/*
 * Runs the passenger simulation. Game-time ticks add up elapsed time, and every UpdateInterval
 * ticks, if no earlier pass is still running, the wave generator spawns passengers for each
 * airport connection. A coroutine then advances every passenger's state machine on the main
 * thread, on one worker thread, or on a thread pool. State changes move passengers between the
 * queues of airports, terminals, gates and airplanes under locks, and finished passengers collect
 * in a shared update-info object that the coroutine drains afterwards. Start must run first,
 * because it caches the settings and creates the scheduler, random engine and update info that
 * later calls use.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Garvavik.Threading;

/// <summary>
/// Registered with GameTime in Start and removed in OnDestroy, so UpdateGameTime only arrives
/// between those two calls; Update separately runs every frame to track player input.
/// </summary>
[System.Serializable]
public class PassengersController : BaseController, IGameTimeListener
{
    #region variables
    //External references
    public bool isEnabled = false;

    //Passenger state timeline settings
    public float StateUpdateMS = 0;
    /// <summary>
    /// Sums game time across ticks so each batch pass gets the total since the previous pass; after
    /// a reset, 15 ticks of 0.1 hand 1.5 to both the wave generator and the state machine.
    /// </summary>
    private float deltaGameTime = 0; //sync update with waveGenerator
    /// <summary>
    /// Filled in Start from AMCore settings and null before that, so no spawn or state method may
    /// run before Start.
    /// </summary>
    private PassengerStateSettings passengerStateSettings;
    private WaveGeneratorSettings waveGeneratorSettings;
    private FinancialSettings financialSettings;

    public WorldObjectEvent OnPassengerCreated;
    public WorldObjectEvent BeforePassengerRemoved;
    public WorldObjectEvent AfterPassengerRemoved;
    /// <summary>
    /// Both state events are raised through Loom.DispatchToMainThread, because ChangeState can run
    /// on a worker thread.
    /// </summary>
    public PassengerStateEvent OnPassengerStateDone;    //before changing, passing old state
    public PassengerStateEvent OnPassengerStateChanged; //after changing, passing new state

    /// <summary>
    /// Written every frame by UpdateHumanActivityPenalties; it scales happiness loss in
    /// DecrementHappiness and stays 1 until the player is idle past the minimum duration.
    /// </summary>
    private float humanActivityHappynessDecreaseMultiplier = 1;
    /// <summary>
    /// Scales the fractional spawn counts in UpdateWaveGenerator, in the same way as the happiness
    /// multiplier.
    /// </summary>
    private float humanActivityWaveGeneratorMultiplier = 1;
    private float humanActivityLerp = 0;
    /// <summary>
    /// Real time of the last player input, or of the last frame that met another reset condition;
    /// idle time is measured from here.
    /// </summary>
    private float humanStartTime = 0;

    /// <summary>
    /// Airport ID to gate ID to the airplane parked there. It is rebuilt at the start of every
    /// state pass and only read while the passenger workers run, by the inGateQueue case.
    /// </summary>
    private Dictionary<int, Dictionary<int, AirplaneWO>> airportID_gateID_AtGate_Airplanes = new Dictionary<int, Dictionary<int, AirplaneWO>>();
    /// <summary>
    /// Chooses the execution path in UpdatePassengersState: mainThread runs inline, singleThread
    /// uses one thread that locks each passenger, and multipleThreads hands a snapshot array to the
    /// scheduler.
    /// </summary>
    public PassengerStatemachineThreading ThreadBehaviour = PassengerStatemachineThreading.singleThread;
    private Garvavik.Threading.ThreadPoolScheduler scheduler;
    /// <summary>
    /// One instance reused across passes; the coroutine fills it before any workers start and reads
    /// donePassengers after they all finish.
    /// </summary>
    private ThreadedPassengerUpdateInfo statemachineUpdateInfo;
    /// <summary>
    /// Used for state durations and transfer dropout, both of which run inside the executor and may
    /// therefore run on worker threads.
    /// </summary>
    private System.Random randomEngine;

    //Update intervals
    public int UpdateInterval = 15;
    /// <summary>
    /// Counts game-time ticks, not rendered frames; it is reset to 0 after each pass.
    /// </summary>
    public int CurrentFrame = 1;
    /// <summary>
    /// Set for the whole life of the coroutine, so a new pass cannot start while worker threads
    /// from the previous one are still running.
    /// </summary>
    private bool UpdatePassengerRoutineRunning = false;

    #endregion

    #region Debug
    /// <summary>
    /// Counters rebuilt on every wave generator pass, for inspection only; no logic reads them.
    /// </summary>
    [HideInInspector]
    public int spawnDebug_Destinations = 0;
    [HideInInspector]
    public int spawnDebug_PassengersNormal = 0;
    [HideInInspector]
    public int spawnDebug_PassengersTransfer = 0;
    [HideInInspector]
    public int spawnDebug_PP = 0;
    #endregion

    #region Unity
    /// <summary>
    /// The order matters: settings are cached before InitThreading, and both are done before any
    /// game-time tick can trigger a pass.
    /// </summary>
    void Start()
    {
        GameTime.AddListener(GameTimePriority.passengersController, this);
        passengerStateSettings = AMCore.Instance.settings.passengerState;
        waveGeneratorSettings = AMCore.Instance.settings.waveGenerator;
        financialSettings = AMCore.Instance.settings.financial;
        InitThreading();
    }
    void OnDestroy()
    {
        // The listener is removed before the threads are aborted, so no new pass can start during
        // teardown.
        GameTime.RemoveListener(GameTimePriority.passengersController, this);
        DisposeThreading();
    }
    #endregion

    #region Threading

    private void InitThreading()
    {
        this.scheduler = Loom.CreateThreadPoolScheduler();
        this.randomEngine = new System.Random();
        this.statemachineUpdateInfo = new ThreadedPassengerUpdateInfo();
        this.statemachineUpdateInfo.donePassengers = new List<PassengerWO>();
        this.statemachineUpdateInfo.worldData = AMCore.Instance.worldData;
    }
    /// <summary>
    /// Aborts scheduler threads and destroys the scheduler object; randomEngine is cleared, so any
    /// executor call after this would fail on RandomRange.
    /// </summary>
    private void DisposeThreading()
    {
        if (this.scheduler != null)
        {
            this.scheduler.AbortASyncThreads();
            GameObject.Destroy(this.scheduler);
        }
        this.randomEngine = null;
    }
    /// <summary>
    /// Linear map from NextDouble's [0,1) onto [min,max); with min 8, max 12 and a draw of 0.25,
    /// the result is 9.
    /// </summary>
    private float RandomRange(float min, float max)
    {
        float random = (float)this.randomEngine.NextDouble();
        return min + random * (max - min);
    }

    #endregion

    /// <summary>
    /// Each tick adds to the accumulated time, and the batch work runs only when the counter
    /// reaches UpdateInterval. Ticks that arrive while a pass is still running are not lost: their
    /// time stays in deltaGameTime and is passed on with the next run.
    /// </summary>
    public void UpdateGameTime(float globalGameTime, float deltaGameTime)
    {
        this.deltaGameTime += deltaGameTime;
        this.CurrentFrame++;
        if (this.CurrentFrame >= this.UpdateInterval && this.UpdatePassengerRoutineRunning == false)
        {
            // StateUpdateMS covers only the synchronous part: the wave generator plus the
            // coroutine up to its first yield. In mainThread mode that is the whole state pass.
            float startTime = Time.realtimeSinceStartup;

            UpdateWaveGenerator(this.deltaGameTime);
            // The accumulated time is passed by value, so resetting deltaGameTime below does not
            // change what the coroutine uses.
            StartCoroutine(UpdatePassengersState(this.deltaGameTime));

            this.StateUpdateMS = (Time.realtimeSinceStartup - startTime) * 1000;

            this.CurrentFrame = 0;
            this.deltaGameTime = 0;
        }
    }

    /// <summary>
    /// With the default ID of -1 the passenger keeps whatever ID it gets on construction. The new
    /// passenger is added to worldData.passengers without taking a lock here;
    /// SpawnPassengersAtAirport calls this while it already holds that lock.
    /// </summary>
    public PassengerWO CreateNewPassengerWO(int ID = -1)
    {
        PassengerWO passenger = new PassengerWO();
        if (ID != -1)
        {
            passenger.SetID(ID);
        }
        // The timestamp is set after Init, so the game time of creation is what remains on the
        // passenger.
        passenger.Init();
        passenger.InitGameTimeStamp = GameTime.GlobalGameTime;
        AMCore.Instance.worldData.passengers.Add(passenger);

        if (OnPassengerCreated != null)
            OnPassengerCreated(passenger);

        return passenger;
    }

    /// <summary>
    /// Removal runs in this order: the Before event, leaving the queue, removal from the world list
    /// with Dispose, then the After event. AfterPassengerRemoved therefore receives a passenger
    /// that is already disposed. A null passenger returns at once and raises no events.
    /// </summary>
    public void RemovePassengerWO(PassengerWO passenger, bool bypassPassengerQueues = false, bool bypassFireDelegates = false)
    {
        if (passenger == null)
            return;

        if (bypassFireDelegates == false && BeforePassengerRemoved != null)
        {
            BeforePassengerRemoved(passenger);
        }

        WorldData worldData = AMCore.Instance.worldData;

        if (bypassPassengerQueues == false)
        {
            // Normal path: the passenger's Parent owns the queue it sits in, so it is removed from
            // that queue only.
            if (passenger.Parent != null && passenger.Parent is IPassengersQueueWO)
            {
                PassengersQueue passengersQueue = (passenger.Parent as IPassengersQueueWO).GetPassengersQueue();
                lock (passengersQueue)
                {
                    passengersQueue.Remove(passenger);
                }
            }
            else
            {
                // Fallback when there is no usable parent: every queue in the world is scanned,
                // and the search stops at the first queue whose Remove reports success.
                if (DebugMaster.LOGS_LEVEL >= DebugMaster.LogsLevel.Errors)
                    Debug.LogError("Passenger removal failed! Trying bruteforce approach! " + passenger.ID + ", disposed: " + passenger.isDisposed);
                //random passenger removal attempt
                IPassengersQueueWO[] queueObjects = worldData.GetAllPassengersQueueWorldObjects();
                foreach (IPassengersQueueWO queueObject in queueObjects)
                {
                    PassengersQueue passengersQueue = queueObject.GetPassengersQueue();
                    if (passengersQueue == null)
                        continue;
                    lock (passengersQueue)
                    {
                        if (passengersQueue != null && passengersQueue.Remove(passenger))
                        {
                            if (DebugMaster.LOGS_LEVEL >= DebugMaster.LogsLevel.DebugInfos)
                                Debug.Log("Parent found: " + queueObject.GetType().ToString() + ", " + passenger.State + ", " + passenger.StatePosition);
                            if (queueObject is AirplaneWO)
                            {
                                AirplaneWO airplane = (AirplaneWO)queueObject;
                                if (DebugMaster.LOGS_LEVEL >= DebugMaster.LogsLevel.DebugInfos)
                                    Debug.Log("     Parent == Airplane! : " + airplane.Key + ", state: " + airplane.State + ", statePos: " + airplane.StatePosition + ", needsDropoff: " + airplane.AirplanesNeedsDropoff);
                            }
                            break;
                        }
                    }
                }
            }
        }

        // The world list is changed under its own lock, because spawning and cloning also add to
        // it under the same lock.
        lock (worldData.passengers)
        {
            worldData.passengers.Remove(passenger);
            passenger.Dispose();
        }

        if (bypassFireDelegates == false && AfterPassengerRemoved != null)
        {
            AfterPassengerRemoved(passenger);
        }
    }

    /// <summary>
    /// Copies the simulation state into a new passenger that joins the same parent queue. It
    /// neither copies the ID nor raises OnPassengerCreated. VisitedAirports gets its own list, so
    /// transfer history added to one passenger later does not show up on the other.
    /// </summary>
    public PassengerWO Clone(PassengerWO passenger)
    {
        PassengerWO clone = new PassengerWO();
        clone.Init();
        clone.State = passenger.State;
        clone.StatePosition = passenger.StatePosition;
        clone.StateDuration = passenger.StateDuration;
        clone.Happiness = passenger.Happiness;
        clone.HappinessDecrementFactor = passenger.HappinessDecrementFactor;
        clone.UnitSize = passenger.UnitSize;
        clone.IsTransfer = passenger.IsTransfer;
        clone.IsTransfering = passenger.IsTransfering;
        clone.VisitedAirports = new List<string>(passenger.VisitedAirports);
        clone.HasArrived = passenger.HasArrived;
        clone.InitGameTimeStamp = passenger.InitGameTimeStamp;
        clone.CurrentAirportKey = passenger.CurrentAirportKey;
        clone.DestinationKey = passenger.DestinationKey;
        // Parent is assigned directly rather than through ChangeState, so no state events fire and
        // the clone keeps the original's state and StatePosition.
        clone.Parent = passenger.Parent;

        clone.isClone = true;

        // With no parent or a null queue, the clone is still added to the world list but sits in
        // no queue, and only a debug log records it.
        if (passenger.Parent != null && passenger.Parent is IPassengersQueueWO)
        {
            PassengersQueue passengersQueue = (passenger.Parent as IPassengersQueueWO).GetPassengersQueue();
            if (passengersQueue != null)
            {
                lock (passengersQueue)
                {
                    passengersQueue.Add(clone);
                }
            }
            else
            {
                if (DebugMaster.LOGS_LEVEL >= DebugMaster.LogsLevel.DebugInfos)
                    Debug.Log("CLONE - Passenger Orphaned! Queue NULL!");
            }
        }
        else
        {
            if (DebugMaster.LOGS_LEVEL >= DebugMaster.LogsLevel.DebugInfos)
                Debug.Log("CLONE - Passenger Orphaned! Parent NULL!");
        }

        lock (AMCore.Instance.worldData.passengers)
        {
            AMCore.Instance.worldData.passengers.Add(clone);
        }

        return clone;
    }

    /// <summary>
    /// For each airport and connection, this turns elapsed time into fractional passenger counts
    /// and spawns whole passengers as the counts cross integers. Normal and transfer passengers
    /// have separate accumulators. The era picks the base speed, the unit size and the per-distance
    /// gate capacity.
    /// </summary>
    private void UpdateWaveGenerator(float timeIncrement)
    {
        float waveGeneratorSpeed = 0;
        int unitSize = 0;
        // Without a gameLayerManager the Pioneers values are used.
        Era currentEra = AMCore.Instance.gameLayerManager != null ? AMCore.Instance.gameLayerManager.currentEra : Era.Pioneers;

        switch (currentEra)
        {
            case Era.Pioneers:
                waveGeneratorSpeed = waveGeneratorSettings.GlobalWaveSpeedPioneers;
                unitSize = waveGeneratorSettings.UnitSizePioneers;
                break;
            case Era.Global:
                waveGeneratorSpeed = waveGeneratorSettings.GlobalWaveSpeedGlobal;
                unitSize = waveGeneratorSettings.UnitSizeGlobal;
                break;
            case Era.Jet:
                waveGeneratorSpeed = waveGeneratorSettings.GlobalWaveSpeedJet;
                unitSize = waveGeneratorSettings.UnitSizeJet;
                break;
            case Era.Modern:
                waveGeneratorSpeed = waveGeneratorSettings.GlobalWaveSpeedModern;
                unitSize = waveGeneratorSettings.UnitSizeModern;
                break;
        }

        // Capacity per distance class, indexed by the DistanceClassification value; the Pioneers
        // array is the default when the era matches no case.
        int[] SpawnMaxCapacity = waveGeneratorSettings.SpawnMaxCapacity_Pioneers;
        switch (currentEra)
        {
            case Era.Pioneers:
                SpawnMaxCapacity = waveGeneratorSettings.SpawnMaxCapacity_Pioneers;
                break;
            case Era.Global:
                SpawnMaxCapacity = waveGeneratorSettings.SpawnMaxCapacity_Global;
                break;
            case Era.Jet:
                SpawnMaxCapacity = waveGeneratorSettings.SpawnMaxCapacity_Jet;
                break;
            case Era.Modern:
                SpawnMaxCapacity = waveGeneratorSettings.SpawnMaxCapacity_Modern;
                break;
        }

        //Calculate each aiport wave state
        spawnDebug_Destinations = 0;
        spawnDebug_PassengersNormal = 0;
        spawnDebug_PassengersTransfer = 0;
        spawnDebug_PP = 0;

        List<AirportWO> airports = AMCore.Instance.worldData.airports;
        foreach (AirportWO airport in airports)
        {
            // A per-airport happiness bonus added to every passenger spawned at this airport in
            // this pass.
            float happinessBoost = airport.GetHappinessPercentageInc();

            foreach (ConnectionData connection in airport.Connections)
            {
                string destination = connection.DestinationKey;
                AirportWO destinationAirport = connection.DestinationAirport;
                // The distance class is computed before the lock check, so it is evaluated even
                // for locked connections.
                DistanceClassification distanceClass = GlobeHelper.CalcDistanceClassification(airport, destinationAirport);
                if (connection.activityLocked)
                    continue;
                // Stops spawning for a connection once its gate holds enough units; with a
                // capacity of 40 and a crowded factor of 1.5, spawning pauses at 60 units until
                // passengers leave the gate.
                if (connection.Gate.gatePassengers.GetPassengerUnits() >= SpawnMaxCapacity[(int)distanceClass] * waveGeneratorSettings.GateActivityClass_CrowdedFactor)
                    continue;

                //Ticket Price Multiplier for wave spawn time
                float ticketPriceMultiplier = 1.0f;
                switch (connection.priceIndicator)
                {
                    case TicketPriceIndicator.cheap:
                        ticketPriceMultiplier = 2.0f - financialSettings.TicketPriceIndicatorMultiplierCheap;
                        break;
                    case TicketPriceIndicator.discount:
                        ticketPriceMultiplier = 2.0f - financialSettings.TicketPriceIndicatorMultiplierDiscount;
                        break;
                    case TicketPriceIndicator.normal:
                        ticketPriceMultiplier = 2.0f - financialSettings.TicketPriceIndicatorMultiplierNormal;
                        break;
                    case TicketPriceIndicator.expensive:
                        ticketPriceMultiplier = 2.0f - financialSettings.TicketPriceIndicatorMultiplierExpensive;
                        break;
                    case TicketPriceIndicator.vip:
                        ticketPriceMultiplier = 2.0f - financialSettings.TicketPriceIndicatorMultiplierVIP;
                        break;
                }

                // The clamp is written back into the connection, so popularity stays between 1 and
                // the destination's slot count across passes. It is also the weight
                // CalcOutgoingConnectionPoints reads.
                connection.PopularityPoints = Mathf.Clamp(connection.PopularityPoints, 1, destinationAirport.GetPopularitySlots());
                spawnDebug_PP += connection.PopularityPoints;

                float distanceBoost = 1.0f;
                switch (distanceClass)
                {
                    case DistanceClassification.longHaul:
                        distanceBoost *= waveGeneratorSettings.LongHaulSpawnBoost;
                        break;
                    case DistanceClassification.mediumHaul:
                        distanceBoost *= waveGeneratorSettings.MediumHaulSpawnBoost;
                        break;
                    case DistanceClassification.shortHaul:
                        distanceBoost *= waveGeneratorSettings.ShortHaulSpawnBoost;
                        break;
                }

                // Example: 1.5 game time × speed 0.2 × 4 points × ticket 1.2 × distance boost 1
                // gives 1.44 passenger units for this pass.
                float normalIncrement = timeIncrement * waveGeneratorSpeed * connection.PopularityPoints * ticketPriceMultiplier * distanceBoost;

                //Calculate transfers, consider outgoing connections (not depending on current connection popularity
                float outgoingPoints = waveGeneratorSettings.OutgoingConnMultiplier * CalcOutgoingConnectionPoints(airport, destinationAirport) * ticketPriceMultiplier;
                switch (distanceClass)
                {
                    //longer hauls counts more
                    case DistanceClassification.longHaul:
                        outgoingPoints *= waveGeneratorSettings.TransferHubChoiceLonghaulFactor;
                        break;
                    case DistanceClassification.mediumHaul:
                        outgoingPoints *= waveGeneratorSettings.TransferHubChoiceMediumhaulFactor;
                        break;
                    case DistanceClassification.shortHaul:
                        outgoingPoints *= waveGeneratorSettings.TransferHubChoiceShorthaulFactor;
                        break;
                }
                float transferIncrement = timeIncrement * waveGeneratorSpeed * outgoingPoints * ticketPriceMultiplier;

                spawnDebug_Destinations++;

                //normal passengers at airport
                airport.waveData.normalFloatCount += ((normalIncrement / unitSize) * humanActivityWaveGeneratorMultiplier);
                float normalFloorAmount = Mathf.Floor(airport.waveData.normalFloatCount);
                if (airport.waveData.normalFloorCount != normalFloorAmount)
                {
                    // Usually 0 or 1, but it can exceed 1 after a long accumulated time increment;
                    // every group in that difference is spawned in one call.
                    int normalDiffCount = Mathf.RoundToInt(normalFloorAmount - airport.waveData.normalFloorCount);
                    spawnDebug_PassengersNormal += normalDiffCount;
                    SpawnPassengersAtAirport(normalDiffCount, destination, airport, happinessBoost, false, unitSize);
                }
                // The floor is stored even when nothing spawned, so the next pass compares against
                // the current integer.
                airport.waveData.normalFloorCount = normalFloorAmount;

                //transfer
                airport.waveData.transferFloatCount += ((transferIncrement / unitSize) * humanActivityWaveGeneratorMultiplier);
                float transferFloorAmount = Mathf.Floor(airport.waveData.transferFloatCount);
                if (airport.waveData.transferFloorCount != transferFloorAmount)
                {
                    int transferDiffCount = Mathf.RoundToInt(transferFloorAmount - airport.waveData.transferFloorCount);
                    spawnDebug_PassengersTransfer += transferDiffCount;
                    SpawnPassengersAtAirport(transferDiffCount, destination, airport, happinessBoost, true, unitSize);
                }
                airport.waveData.transferFloorCount = transferFloorAmount;
            }
        }
    }
    /// <summary>
    /// Sums the popularity of the destination's connections, skipping the one that leads back to
    /// the current airport, each weighted by its stored distance class. Example: short haul with 3
    /// points × 0.5 plus long haul with 2 points × 2 gives 5.5. With no other connections the
    /// result is 0, and no transfer passengers arise for that connection.
    /// </summary>
    private float CalcOutgoingConnectionPoints(AirportWO currentAirport, AirportWO destinationAirport)
    {
        float popularityPoints = 0;

        int cIndex = destinationAirport.Connections.Count;
        while (--cIndex > -1)
        {
            ConnectionData cData = destinationAirport.Connections[cIndex];
            if (cData.DestinationKey != currentAirport.Key)
            {
                switch (cData.DistanceClass)
                {
                    case DistanceClassification.shortHaul:
                        popularityPoints += cData.PopularityPoints * waveGeneratorSettings.OutgoingConnShorthaulFactor;
                        break;
                    case DistanceClassification.mediumHaul:
                        popularityPoints += cData.PopularityPoints * waveGeneratorSettings.OutgoingConnMediumhaulFactor;
                        break;
                    case DistanceClassification.longHaul:
                        popularityPoints += cData.PopularityPoints * waveGeneratorSettings.OutgoingConnLonghaulFactor;
                        break;
                }
            }
        }

        return popularityPoints;
    }
    /// <summary>
    /// Creates the given number of passenger groups entering the airport. The array is filled from
    /// its last index down to 0, and all creation happens under the world list lock, so the state
    /// machine's list iteration and these additions are serialized on that lock.
    /// </summary>
    public PassengerWO[] SpawnPassengersAtAirport(int addWorldObjects, string DestinationKey, AirportWO airport, float happinessBuff, bool IsTransfer, int unitSize, bool addToParentAirportQueue = true)
    {
        PassengerWO[] newPassengers = new PassengerWO[addWorldObjects];

        lock (AMCore.Instance.worldData.passengers)
        {
            int passCount = addWorldObjects;
            while (--passCount > -1)
            {
                PassengerWO passenger = CreateNewPassengerWO();
                passenger.State = PassengerState.enteringAirport;
                passenger.DestinationKey = DestinationKey;
                passenger.CurrentAirportKey = airport.Key;
                passenger.ParentID = airport.ID;
                // The integer Random.Range excludes its maximum: a unit size of 10 gives Range(6,
                // 15), so 6 to 14 units.
                passenger.UnitSize = UnityEngine.Random.Range((int)(unitSize / 1.5f), (int)(unitSize * 1.5f));
                passenger.Happiness += happinessBuff;
                passenger.IsTransfer = IsTransfer;
                // Must follow the key assignments, because the decrement factor looks up the
                // connection by DestinationKey and depends on the current and destination
                // airports.
                UpdateHappinessDecrementFactor(passenger);
                // Gate spawning passes false here so the passengers never sit in the airport queue
                // before being moved to the gate.
                if (addToParentAirportQueue)
                {
                    lock (airport.airportPassengers)
                    {
                        airport.airportPassengers.Add(passenger);
                    }
                }
                newPassengers[passCount] = passenger;
            }
        }

        return newPassengers;
    }
    /// <summary>
    /// Spawns the passengers at the gate's airport without queueing them there, then moves them
    /// into the gate queue. It returns null when the gate or its destination key is missing, so
    /// callers must handle null as well as an array.
    /// </summary>
    public PassengerWO[] SpawnPassengersAtGate(GateWO gate, int addWorldObjects, float happinessBuff, bool IsTransfer, int unitSize, bool overTime = true)
    {
        if (gate == null || gate.DestinationKey == null || gate.DestinationKey == string.Empty)
            return null;

        PassengerWO[] passengers = SpawnPassengersAtAirport(addWorldObjects, gate.DestinationKey, gate.ParentAirport, happinessBuff, IsTransfer, unitSize, false);
        // The array is returned at once, but with overTime the passengers join the gate one per
        // frame, so some array entries are not yet in the gate queue when the caller sees them.
        StartCoroutine(RelocatePassengersToGateOverTime(passengers, gate, overTime));
        return passengers;
    }
    /// <summary>
    /// Puts each passenger at gate state with StatePosition 1, so its first IncrementState pass
    /// completes and moves it into the gate queue. When overTime is false there is no yield, so the
    /// whole loop finishes inside StartCoroutine.
    /// </summary>
    private IEnumerator RelocatePassengersToGateOverTime(PassengerWO[] passengers, GateWO gate, bool overTime)
    {
        int passCount = passengers.Length;
        while (--passCount > -1)
        {
            PassengerWO passenger = passengers[passCount];
            //set parent
            passenger.ParentID = gate.ID;
            //set new state
            passenger.State = PassengerState.atGate;
            passenger.StatePosition = 1;
            passenger.CurrentAirportKey = gate.ParentAirportKey;
            lock (gate.gatePassengers)
            {
                gate.gatePassengers.Add(passenger);
            }

            if (overTime)
                yield return new WaitForEndOfFrame();
        }

    }

    /// <summary>
    /// Base happiness loss comes from the distance class. Cheap, discount and normal tickets then
    /// scale it, while expensive and VIP leave it unchanged; long haul 1.5 with a cheap multiplier
    /// of 0.5 gives 0.75. A passenger without a current airport or destination gets 1.0, and a null
    /// worldData leaves the factor as it was.
    /// </summary>
    private void UpdateHappinessDecrementFactor(PassengerWO passenger)
    {
        if (passenger != null && AMCore.Instance.worldData != null)
        {
            if (passenger.CurrentAirport != null && passenger.Destination != null)
            {
                //Distance
                DistanceClassification distanceClass = GlobeHelper.CalcDistanceClassification(passenger.CurrentAirport, passenger.Destination);
                switch (distanceClass)
                {
                    case DistanceClassification.shortHaul:
                        passenger.HappinessDecrementFactor = passengerStateSettings.happinessDecreaseShortHaul;
                        break;
                    case DistanceClassification.mediumHaul:
                        passenger.HappinessDecrementFactor = passengerStateSettings.happinessDecreaseMediumHaul;
                        break;
                    case DistanceClassification.longHaul:
                        passenger.HappinessDecrementFactor = passengerStateSettings.happinessDecreaseLongHaul;
                        break;
                }

                //Ticket price indicator (lowering)
                if (passenger.CurrentAirport != null)
                {
                    ConnectionData connection = passenger.CurrentAirport.Connections.Find(item => item.DestinationKey == passenger.DestinationKey);
                    if (connection != null)
                    {
                        FinancialSettings fs = AMCore.Instance.settings.financial;
                        switch (connection.priceIndicator)
                        {
                            case TicketPriceIndicator.cheap:
                                passenger.HappinessDecrementFactor *= fs.TicketPriceIndicatorMultiplierCheap;
                                break;
                            case TicketPriceIndicator.discount:
                                passenger.HappinessDecrementFactor *= fs.TicketPriceIndicatorMultiplierDiscount;
                                break;
                            case TicketPriceIndicator.normal:
                                passenger.HappinessDecrementFactor *= fs.TicketPriceIndicatorMultiplierNormal;
                                break;
                            //DO NOT LOWER HAPPINESS FOR EXPENSIVE/VIP
                        }
                    }
                }
            }
            else
            {
                passenger.HappinessDecrementFactor = 1.0f;
            }
        }
    }

    void Update()
    {
        // Runs every frame, independent of the batch interval, so the penalties reflect current
        // input when the next pass reads them.
        UpdateHumanActivityPenalties(GameTime.deltaTime);
    }
    private void UpdateHumanActivityPenalties(float deltaTime)
    {
        // Input, zero or negative credits, or the airport layer being shown all count as activity
        // and restart the idle clock, so penalties only build up while none of these hold.
        if (Input.GetMouseButton(0) ||
            Input.touchCount > 0 ||
            AMCore.Instance.inventoryData.Credits <= 0 ||
            AMCore.Instance.gameLayerManager.currentGameLayer == GameLayerType.airport)
        {
            humanStartTime = Time.realtimeSinceStartup;
        }

        float activityMin = AMCore.Instance.settings.humanActivity.ActivityDurationMin;
        float activityMax = AMCore.Instance.settings.humanActivity.ActivityDurationMax;
        // Example: minimum 30, maximum 90 and 60 seconds idle give (60-30)/60 = 0.5, halfway
        // between 1 and each penalty. Below the minimum the value clamps to 0, and beyond the
        // maximum to 1.
        humanActivityLerp = Mathf.Clamp01((Time.realtimeSinceStartup - humanStartTime - activityMin) / (activityMax - activityMin));
        humanActivityHappynessDecreaseMultiplier = Mathf.Lerp(1.0f, AMCore.Instance.settings.humanActivity.HappynessDecreasePenalty, humanActivityLerp);
        humanActivityWaveGeneratorMultiplier = Mathf.Lerp(1.0f, AMCore.Instance.settings.humanActivity.SpawnMultiplierPenalty, humanActivityLerp);
    }

    #region Statemachine update
    /// <summary>
    /// Rebuilds the gate-to-airplane map, runs the state machine on the chosen path, waits for it,
    /// then, back on the main thread, removes finished passengers and charges leaving penalties.
    /// The running flag is cleared at the end even when there are no passengers.
    /// </summary>
    IEnumerator UpdatePassengersState(float deltaTime)
    {
        this.UpdatePassengerRoutineRunning = true;

        // An era with no case leaves the factor at 1.
        float eraHappinessDecrease = 1.0f;
        switch (AMCore.Instance.gameLayerManager.currentEra)
        {
            case Era.Pioneers:
                eraHappinessDecrease = passengerStateSettings.happinessDecreasePioneers;
                break;
            case Era.Global:
                eraHappinessDecrease = passengerStateSettings.happinessDecreaseGlobal;
                break;
            case Era.Jet:
                eraHappinessDecrease = passengerStateSettings.happinessDecreaseJet;
                break;
            case Era.Modern:
                eraHappinessDecrease = passengerStateSettings.happinessDecreaseModern;
                break;
        }

        List<AirportWO> airports = AMCore.Instance.worldData.airports;
        List<AirplaneWO> airplanes = AMCore.Instance.worldData.airplanes;

        // Every known airport gets an empty inner map first, so the executor's lookup for an
        // airport with no parked planes finds an empty map rather than no key.
        airportID_gateID_AtGate_Airplanes.Clear();
        int arCount = airports.Count;
        while (--arCount > -1)
        {
            this.airportID_gateID_AtGate_Airplanes.Add(airports[arCount].ID, new Dictionary<int, AirplaneWO>());
        }

        int apCount = airplanes.Count;
        while (--apCount > -1)
        {
            AirplaneWO airplane = airplanes[apCount];
            if (airplane.CurrentAirport != null)
            {
                // Only planes that are at a gate and have a gate ID are mapped, and planes at
                // airports not in the world list are skipped.
                if (airplane.State == AirplaneState.atGate &&
                    airplane.CurrentGateID != -1)
                {
                    int currentAirportID = airplane.CurrentAirport.ID;
                    if (this.airportID_gateID_AtGate_Airplanes.ContainsKey(currentAirportID))
                    {
                        // If two planes report the same gate, the first one met in this backward
                        // loop, the higher list index, keeps the slot and the other is only
                        // logged.
                        if (this.airportID_gateID_AtGate_Airplanes[currentAirportID].ContainsKey(airplane.CurrentGateID) == false)
                        {
                            this.airportID_gateID_AtGate_Airplanes[currentAirportID].Add(airplane.CurrentGateID, airplane);
                        }
                        else if (DebugMaster.LOGS_LEVEL >= DebugMaster.LogsLevel.Warnings)
                            Debug.LogWarning("WARNING: There are multiple planes");
                    }
                }
            }
        }


        if (AMCore.Instance.worldData.passengers.Count > 0)
        {
            statemachineUpdateInfo.eraHappinessDecrease = eraHappinessDecrease;
            // Cleared before the workers start, so only passengers finishing in this pass are
            // processed below.
            statemachineUpdateInfo.donePassengers.Clear();
            statemachineUpdateInfo.deltaTime = deltaTime;
            statemachineUpdateInfo.isComplete = false;

            switch (ThreadBehaviour)
            {
                case PassengerStatemachineThreading.mainThread:
                    {
                        // No lock and no yield: the whole state pass finishes inside the frame
                        // that started the coroutine.
                        statemachineUpdateInfo.lockPassengerObject = false;
                        UpdatePassengersStateSingleThread();
                        break;
                    }
                case PassengerStatemachineThreading.singleThread:
                    {
                        statemachineUpdateInfo.lockPassengerObject = true;
                        UnityEngine.Profiling.Profiler.BeginSample("[PassengersControllerD ST] StartSingleThread");
                        Thread t1 = Loom.StartSingleThread(UpdatePassengersStateSingleThread, System.Threading.ThreadPriority.Normal, true);
                        UnityEngine.Profiling.Profiler.EndSample();

                        UnityEngine.Profiling.Profiler.BeginSample("[PassengersControllerD ST] WaitUntil");
                        // Polled every 0.1 seconds of scaled time, so this pass finishes at least
                        // that long after it started.
                        while (t1.IsAlive)
                        {
                            yield return new WaitForSeconds(0.1f);
                        }
                        UnityEngine.Profiling.Profiler.EndSample();

                        break;
                    }
                case PassengerStatemachineThreading.multipleThreads:
                    {
                        UnityEngine.Profiling.Profiler.BeginSample("[PassengersControllerD MT] StartMulti");
                        // The workers get a ToArray snapshot, so passengers spawned or cloned
                        // during the pass are not processed until the next one.
                        Loom.StartMultithreadedWorkloadExecution(UpdatePassengerStateExecutor,
                                                                         AMCore.Instance.worldData.passengers.ToArray(),
                                                                         null, null, -1, this.scheduler, true);
                        UnityEngine.Profiling.Profiler.EndSample();

                        UnityEngine.Profiling.Profiler.BeginSample("[PassengersControllerD MT] WaitUntil");
                        while (this.scheduler.isBusy)
                        {
                            yield return new WaitForSeconds(0.1f);
                        }
                        UnityEngine.Profiling.Profiler.EndSample();

                        break;
                    }
            }


            // From here the code runs on the main thread after every worker has finished, so
            // donePassengers is no longer being written.
            int isLeavingPenalty = 0;
            HistoryManager history = AMCore.Instance.historyManager;

            for (int i = 0; i < statemachineUpdateInfo.donePassengers.Count; i++)
            {
                PassengerWO donePassenger = statemachineUpdateInfo.donePassengers[i];
                if(donePassenger!=null)
                { 
                    // Only passengers who never arrived and lost all their happiness are
                    // penalized. Example: 2.5 per unit × 7 units = 17.5, which RoundToInt makes 18
                    // and which is recorded in history.
                    if(donePassenger.HasArrived==false && donePassenger.Happiness<=0)
                    {
                        int currentLeavingPenalty = Mathf.RoundToInt(financialSettings.IsLeavingPerUnitPanalty * donePassenger.UnitSize);
                        isLeavingPenalty+= currentLeavingPenalty;
                        history.PassengerLeaving(donePassenger.CurrentAirportKey, donePassenger.DestinationKey, currentLeavingPenalty, donePassenger.UnitSize);
                    }
                    // Every finished passenger is removed, including those who arrived normally,
                    // and removal raises the remove events.
                    RemovePassengerWO(donePassenger);
                }
            }

            statemachineUpdateInfo.donePassengers.Clear();

            //Penalties...
            if(isLeavingPenalty>0)
            {
                // One credit change for the summed penalty of the whole pass, applied only when it
                // is positive.
                AMCore.Instance.inventoryData.changeCredits(-isLeavingPenalty, true, ChangeCreditsType.happinessPenalty, 2014);
            }
        }

        this.UpdatePassengerRoutineRunning = false;
    }
    /// <summary>
    /// Walks the world list backwards and runs the executor on each passenger that
    /// PreValidatePassenger accepts. Invalid entries only add to the critical and expired counters.
    /// With lockPassengerObject set, each passenger is locked while it is processed.
    /// </summary>
    public void UpdatePassengersStateSingleThread()
    {
        UnityEngine.Profiling.Profiler.BeginSample("UpdatePassengersStateSingleThread");

        List<PassengerWO> passengers = statemachineUpdateInfo.worldData.passengers;
        int index = passengers.Count;
        int critical = 0;
        int expired = 0;

        if (statemachineUpdateInfo.lockPassengerObject)
        {
            while (--index > -1)
            {
                lock (AMCore.Instance.worldData.passengers[index])
                {
                    if (PassengersStateHelper.PreValidatePassenger(passengers[index], ref critical, ref expired))
                    {
                        UpdatePassengerStateExecutor(passengers[index], index);
                    }
                }
            }
        }
        else
        {
            while (--index > -1)
            {
                if (PassengersStateHelper.PreValidatePassenger(passengers[index], ref critical, ref expired))
                {
                    UpdatePassengerStateExecutor(passengers[index], index);
                }
            }
        }

        if ((critical + expired) > 0 && DebugMaster.LOGS_LEVEL >= DebugMaster.LogsLevel.DebugInfos)
        {
            Debug.Log("PreValidatePassenger: critical: " + critical + ", expired: " + expired);
        }

        UnityEngine.Profiling.Profiler.EndSample();
    }
    /// <summary>
    /// One state-machine step for one passenger. Timed states move on when IncrementState reports
    /// that the state's duration is over; the flying-related states only mirror their airplane. A
    /// finished passenger is only added to donePassengers here, and the coroutine removes it later.
    /// </summary>
    public void UpdatePassengerStateExecutor(PassengerWO passenger, int index)
    {
        switch (passenger.State)
        {
            case PassengerState.enteringAirport:
                if (IncrementState(passenger, statemachineUpdateInfo.deltaTime))
                {
                    if (passenger.IsTransfer)
                        passenger.VisitedAirports.Add(passenger.CurrentAirportKey);
                    TerminalWO terminal = PassengersStateHelper.FindDestinationTerminal(passenger);
                    if (terminal != null)
                        ChangeState(passenger, PassengerState.atTerminal, terminal);
                    else if (DecrementHappiness(passenger, statemachineUpdateInfo.eraHappinessDecrease, statemachineUpdateInfo.deltaTime))
                        ChangeState(passenger, PassengerState.isLeaving, passenger.CurrentAirport);
                }
                break;
            case PassengerState.atTerminal:
                if (IncrementState(passenger, statemachineUpdateInfo.deltaTime))
                {
                    // Unlike a missing terminal, a missing gate sends the passenger to leave at
                    // once, with no waiting period.
                    GateWO gate = PassengersStateHelper.FindDestinationGate(passenger);
                    if (gate != null)
                        ChangeState(passenger, PassengerState.atGate, gate);
                    else
                        ChangeState(passenger, PassengerState.isLeaving, passenger.CurrentAirport);
                }
                break;
            case PassengerState.atGate:
                if (IncrementState(passenger, statemachineUpdateInfo.deltaTime))
                {
                    ChangeState(passenger, PassengerState.inGateQueue, passenger.Parent);
                }
                break;
            case PassengerState.inGateQueue:

                if (IncrementState(passenger, this.statemachineUpdateInfo.deltaTime))
                {
                    AirplaneWO airplane = null;
                    // Looks up the plane parked at the passenger's gate; ParentID is the gate ID
                    // while the passenger is in the gate queue.
                    if (this.airportID_gateID_AtGate_Airplanes.ContainsKey(passenger.CurrentAirport.ID))
                    {
                        Dictionary<int, AirplaneWO> gateID_Airplane = this.airportID_gateID_AtGate_Airplanes[passenger.CurrentAirport.ID];
                        if (gateID_Airplane.ContainsKey(passenger.ParentID))
                        {
                            airplane = gateID_Airplane[passenger.ParentID];
                        }
                    }

                    if (airplane != null)
                    {
                        if (airplane.mySharedInfo.Special_AlwaysHappy)
                        {
                            // Raises happiness to at least 100 and leaves anything higher
                            // unchanged.
                            passenger.Happiness = Mathf.Max(passenger.Happiness, 100f);
                        }

                        // Locked so that two workers cannot both count the same free seats and
                        // overfill the plane.
                        lock (airplane)
                        {
                            int currentUnits = airplane.airplanePassengers.GetPassengerUnits();
                            if (currentUnits < airplane.mySharedInfo.Capacity)
                            {
                                //CLONE

                                int unitsCanFit = Mathf.Min(passenger.UnitSize, airplane.mySharedInfo.Capacity - currentUnits);
                                if (unitsCanFit != passenger.UnitSize)
                                {
                                    PassengerWO clone = Clone(passenger);
                                    clone.UnitSize = passenger.UnitSize - unitsCanFit;
                                    passenger.UnitSize = unitsCanFit;
                                }

                                ChangeState(passenger, PassengerState.isBoarding, airplane);
                            }
                        }
                    }
                    else
                    {
                        // Happiness drains only while no plane is at the gate, not while the plane
                        // is full.
                        if (DecrementHappiness(passenger, statemachineUpdateInfo.eraHappinessDecrease, statemachineUpdateInfo.deltaTime))
                            ChangeState(passenger, PassengerState.isLeaving, passenger.CurrentAirport);
                    }
                }
                break;
            case PassengerState.isBoarding:
                if (IncrementState(passenger, statemachineUpdateInfo.deltaTime))
                {
                    // After the boarding duration the passenger loses happiness at twice the era
                    // rate on each pass; this method itself makes no state change for isBoarding.
                    DecrementHappiness(passenger, statemachineUpdateInfo.eraHappinessDecrease * 2, statemachineUpdateInfo.deltaTime);
                }
                break;

            //copy pos/state from aircraft
            case PassengerState.isDeparting:
            case PassengerState.isFlying:
                PassengersStateHelper.CopyStateFromParentAirplane(passenger);
                break;

            case PassengerState.inAirQueue:
                // Waiting in the air queue drains happiness, but the return value is ignored, so
                // reaching 0 here does not make the passenger leave.
                DecrementHappiness(passenger, statemachineUpdateInfo.eraHappinessDecrease, statemachineUpdateInfo.deltaTime);
                PassengersStateHelper.CopyStateFromParentAirplane(passenger);
                break;



            //copy pos/state from aircraft
            case PassengerState.isDescending:
            case PassengerState.isLanding:
            case PassengerState.taxiToDropOff:
                PassengersStateHelper.CopyStateFromParentAirplane(passenger);
                break;
            //-------------------------

            case PassengerState.atDropOff:
                if (IncrementState(passenger, statemachineUpdateInfo.deltaTime))
                {
                    // The destination becomes the current airport. A passenger with no onward
                    // destination, or one that has stopped transferring, collects baggage instead.
                    passenger.CurrentAirportKey = passenger.DestinationKey;
                    passenger.DestinationKey = null;
                    if (passenger.IsTransfer && passenger.IsTransfering)
                    {
                        passenger.DestinationKey = PassengersStateHelper.GetTransferDestination(passenger);
                        if (passenger.DestinationKey != null)
                        {
                            // The decrement factor is recomputed for the new leg through
                            // Loom.DispatchToMainThread rather than inline in the worker.
                            Loom.DispatchToMainThread(() =>
                            {
                                //create NEW happinessdecrement factor for current airport 
                                UpdateHappinessDecrementFactor(passenger);
                            }, true);

                            // With a dropout rate of 0.2, about one in five transfers stops here,
                            // so its next drop-off leads to the baggage belts. IsTransfer stays
                            // true, so the next airport is still added to VisitedAirports.
                            if ((float)this.randomEngine.NextDouble() < passengerStateSettings.TransferPassengerDropoutRate)
                            {
                                passenger.IsTransfering = false;
                            }
                            ChangeState(passenger, PassengerState.enteringAirport, passenger.CurrentAirport);
                        }
                        else
                            ChangeState(passenger, PassengerState.atBagageBelts, passenger.CurrentAirport);
                    }
                    else
                        ChangeState(passenger, PassengerState.atBagageBelts, passenger.CurrentAirport);
                }
                break;
            case PassengerState.atBagageBelts:
                if (IncrementState(passenger, statemachineUpdateInfo.deltaTime))
                {
                    // HasArrived exempts the passenger from the leaving penalty in
                    // UpdatePassengersState.
                    passenger.HasArrived = true;
                    ChangeState(passenger, PassengerState.isLeaving, passenger.CurrentAirport);
                }
                break;
            case PassengerState.isLeaving:
                if (IncrementState(passenger, statemachineUpdateInfo.deltaTime))
                {
                    // The passenger remains in the world list and in its queue until the coroutine
                    // removes it after the workers finish.
                    statemachineUpdateInfo.donePassengers.Add(passenger);
                }
                break;
        }
    }
    /// <summary>
    /// The duration is drawn lazily when the stored value is 0 or below; ChangeState sets -1 to
    /// force a new draw. Example: duration 10 with random 2 draws from 8 to 12, say 10; a delta of
    /// 1.5 adds 0.15 per pass, finishing after 7 passes with the position clamped to 1.
    /// </summary>
    public bool IncrementState(PassengerWO passenger, float deltaTime)
    {
        if (passenger.StateDuration <= 0f)
        {
            StateProgressionSetting progression = passengerStateSettings.stateProgressions[passenger.State];
            passenger.StateDuration = RandomRange(progression.duration - progression.random, progression.duration + progression.random);
        }

        passenger.StatePosition += (deltaTime / passenger.StateDuration);
        if (passenger.StatePosition >= 1f)
        {
            passenger.StatePosition = 1f;
            return true;
        }
        return false;
    }
    /// <summary>
    /// Example: delta 1.5 × era 2 × activity 1 × factor 0.75 removes 2.25. Happiness is clamped at
    /// 0, and the method returns true from then on for every later call.
    /// </summary>
    public bool DecrementHappiness(PassengerWO passenger, float eraHappinessDecrease, float deltaTime)
    {
        passenger.Happiness -= (deltaTime * eraHappinessDecrease * humanActivityHappynessDecreaseMultiplier * passenger.HappinessDecrementFactor);
        if (passenger.Happiness <= 0f)
        {
            passenger.Happiness = 0;
            return true;
        }

        return false;
    }
    /// <summary>
    /// Runs in this order: the done event, leaving the old parent's queue, the state reset, joining
    /// the new parent's queue, then the changed event. The queue moves happen only when the target
    /// parent has a different ID; a null target or the same parent changes only the state.
    /// </summary>
    public void ChangeState(PassengerWO passenger, PassengerState targetState, WorldObject targetParent)
    {
        if (OnPassengerStateDone != null)
        {
            // oldState is captured before the dispatch because the lambda may run after the state
            // below has already changed.
            PassengerState oldState = passenger.State;
            Loom.DispatchToMainThread(() =>
            {
                OnPassengerStateDone(passenger, oldState, targetState);
            }, false);
        }

        bool parentChange = targetParent != null && !(targetParent.ID == passenger.ParentID);
        if (parentChange)
        {
            IPassengersQueueWO container = passenger.Parent as IPassengersQueueWO;
            if (container != null)
            {
                //for parent deletion
                PassengersQueue passengerQueue = container.GetPassengersQueue();
                if (passengerQueue != null)
                {
                    lock (passengerQueue)
                    {
                        passengerQueue.Remove(passenger);
                    }
                }
                else
                {
                    if (DebugMaster.LOGS_LEVEL >= DebugMaster.LogsLevel.Warnings)
                        Debug.LogWarning("Parent has no PassengersQueue: Is it disposed? " + passenger.Parent.isDisposed);
                    // An old parent that has no queue and is not disposed causes the passenger to
                    // be removed outright, and the method returns with no state change and no
                    // changed event. A disposed parent lets the change continue.
                    if (passenger.Parent.isDisposed == false)
                    {
                        RemovePassengerWO(passenger);
                        return;
                    }
                }
            }
        }

        passenger.State = targetState;
        passenger.StatePosition = 0;
        // Resets progress and forces IncrementState to draw a new duration for the new state.
        passenger.StateDuration = -1;

        if (parentChange)
        {
            passenger.Parent = targetParent;
            if (targetParent is IPassengersQueueWO)
            {
                PassengersQueue passengersContainer3 = (targetParent as IPassengersQueueWO).GetPassengersQueue();
                if (passengersContainer3 != null)
                {
                    lock (passengersContainer3)
                    {
                        // The state is already set before this Add, and the error text on failure
                        // names that state. A failed Add leaves the passenger with its new Parent
                        // but in no queue.
                        if (passengersContainer3.Add(passenger) == false)
                        {
                            if (DebugMaster.LOGS_LEVEL >= DebugMaster.LogsLevel.Errors)
                                Debug.LogError("CHANGE STATE ERROR: passenger " + passenger.ID + " parent: " + targetParent.GetType().Name + "has no list for " + passenger.State.ToString());
                        }
                    }
                }
            }
        }

        if (OnPassengerStateChanged != null)
        {
            Loom.DispatchToMainThread(() =>
            {
                OnPassengerStateChanged(passenger, passenger.State, targetState);
            }, false);
        }
    }
    #endregion

    #region Inner classes
    /// <summary>
    /// Data shared between the coroutine and the state-machine workers for one pass: the per-pass
    /// inputs, the world reference and the list of passengers finished in that pass.
    /// </summary>
    private class ThreadedPassengerUpdateInfo
    {
        public float eraHappinessDecrease;
        public List<PassengerWO> donePassengers;
        public WorldData worldData;
        public float deltaTime;
        public bool isComplete;
        public bool lockPassengerObject;
    }
    #endregion
}
