using UnityEngine;
using System.Collections.Generic;

//======================================================================================================
/// <summary>
/// <para> The AirplanesStateHelper holds the rules of the airplane statemachine that AirplanesController runs:</para>
/// <para> routes and destinations, state durations, tickets and fuel, maintenance and deicing, gates, runways,</para>
/// <para> landing and takeoff clearance, diversions and the repair of the statemachine after loading.</para>
/// </summary>
//======================================================================================================
public static class AirplanesStateHelper
{
    #region Routes / destinations

    /// <summary>
    /// Appends an airport to the route of the airplane (a route is flown back and forth).
    /// </summary>
    public static void AddAirplaneDestination(AirplaneWO airplane, string airportKey)
    {
        if (airplane == null || string.IsNullOrEmpty(airportKey)) return;

        if (airplane.DestinationKeys == null)
        {
            airplane.DestinationKeys = new List<string>();
        }

        // The same airport twice in a row is no leg
        if (airplane.DestinationKeys.Count > 0 && airplane.DestinationKeys[airplane.DestinationKeys.Count - 1] == airportKey)
        {
            if (DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("AddAirplaneDestination: " + airportKey + " is already the last destination of " + airplane);
            return;
        }

        // Only a repeat of the last airport is refused; the same airport may come back later, as
        // in A, B, A.
        airplane.DestinationKeys.Add(airportKey);
    }

    /// <summary>
    /// Removes an airport from the route of the airplane (the last time it appears).
    /// An airplane that is still waiting to leave for that airport picks the next destination of its route.
    /// </summary>
    public static void RemoveAirplaneDestination(AirplaneWO airplane, string airportKey)
    {
        if (airplane == null || airplane.DestinationKeys == null || string.IsNullOrEmpty(airportKey)) return;

        // The last occurrence is removed, so removing A from A, B, A leaves A, B.
        int index = airplane.DestinationKeys.LastIndexOf(airportKey);
        if (index == -1)
        {
            if (DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("RemoveAirplaneDestination: " + airportKey + " is not on the route of " + airplane);
            return;
        }

        airplane.DestinationKeys.RemoveAt(index);

        if (airplane.CurrentDestinationKey == airportKey &&
            (airplane.State == AirplaneState.idle || airplane.State == AirplaneState.taxiToGate || airplane.State == AirplaneState.atGate))
        {
            // The index is looked up after the removal, so the step goes from the current airport
            // along the shortened route. This can invert the direction, and it gives null when
            // fewer than two airports remain.
            airplane.CurrentDestinationKey = GetNextDestinationKey(airplane);
        }

        if (DebugMaster.LOGS_LEVEL >= 3) Debug.Log("RemoveAirplaneDestination: " + airportKey + " removed from " + airplane);
    }

    /// <summary>
    /// The next airport of the route, seen from the current airport. A route is flown back and forth:
    /// at either end the direction (isFlyingRetour) inverts and OnRouteInverted fires.
    /// Returns null if the route has no next airport.
    /// </summary>
    public static string GetNextDestinationKey(AirplaneWO airplane)
    {
        // Fewer than two airports is no route.
        if (airplane == null || airplane.DestinationKeys == null || airplane.DestinationKeys.Count < 2) return null;

        List<string> route = airplane.DestinationKeys;
        // IndexOf takes the first place of an airport listed more than once. This method can flip
        // isFlyingRetour and fire OnRouteInverted, so calling it also changes the airplane.
        int index = route.IndexOf(airplane.CurrentAirportKey);

        if (index == -1)
        {
            // Not on the route (diverted, or the airport was removed from the route): take the first airport of the route
            // the current airport has a connection with, or else the start of the route.
            AirportWO currentAirport = airplane.CurrentAirport;
            if (currentAirport != null)
            {
                foreach (string key in route)
                {
                    if (currentAirport.GetConnectionByDestinationKey(key) != null)
                    {
                        return key;
                    }
                }
            }
            // When no airport of the route is connected, the route starts over from its first
            // airport.
            return route[0];
        }

        int next = airplane.isFlyingRetour ? index - 1 : index + 1;
        if (next < 0 || next >= route.Count)
        {
            // End of the route reached, fly it the other way
            airplane.isFlyingRetour = !airplane.isFlyingRetour;
            next = airplane.isFlyingRetour ? index - 1 : index + 1;

            if (airplane.OnRouteInverted != null)
            {
                airplane.OnRouteInverted(airplane);
            }
        }

        // With at least two airports and the index on the route, the inverted step always stays
        // inside it. At the end of A, B, C flying forward, next becomes 3, the direction flips and
        // next becomes 1 (B).
        return route[next];
    }

    /// <summary>
    /// An airplane that was diverted (GotoDiversionAirport) gets its original route back.
    /// Returns false if the original route can't be flown anymore (an airport or connection of it is gone).
    /// </summary>
    public static bool RestoreAirplaneDiversionRouteIfNeeded(AirplaneWO airplane)
    {
        if (airplane == null) return false;
        if (!airplane.DiversionRestoreRequired) return true;

        List<string> route = airplane.DiversionRestoreDestinations;
        if (route == null || route.Count < 2)
        {
            if (DebugMaster.LOGS_LEVEL >= 1) Debug.LogError("RestoreAirplaneDiversionRouteIfNeeded: no route to restore for " + airplane);
            return false;
        }

        WorldData worldData = AMCore.Instance.worldData;
        // Only the list order is checked: each airport needs a connection to the next one. Every
        // check runs before any field is written, so a failed restore leaves
        // DiversionRestoreRequired and the saved route as they were.
        for (int i = 0; i < route.Count - 1; i++)
        {
            AirportWO from = worldData.GetAirportByKey(route[i]);
            if (from == null || worldData.GetAirportByKey(route[i + 1]) == null || from.GetConnectionByDestinationKey(route[i + 1]) == null)
            {
                if (DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("RestoreAirplaneDiversionRouteIfNeeded: route " + route[i] + " - " + route[i + 1] + " is gone for " + airplane);
                return false;
            }
        }

        airplane.DestinationKeys = new List<string>(route);
        airplane.DiversionRestoreDestinations = null;
        airplane.DiversionRestoreRequired = false;

        // Fly on in the direction of the interrupted flight
        int departedIndex = route.IndexOf(airplane.DepartedFromAirportKey);
        int destinationIndex = route.IndexOf(airplane.DiversionOrigionalDestination);
        if (departedIndex != -1 && destinationIndex != -1 && departedIndex != destinationIndex)
        {
            // Example: on route A, B, C, departing from C towards B gives 1 < 2, so the airplane
            // flies retour. If either airport is not on the route, or both are the same, the
            // direction is left as it was.
            airplane.isFlyingRetour = destinationIndex < departedIndex;
        }

        if (DebugMaster.LOGS_LEVEL >= 3) Debug.Log("RestoreAirplaneDiversionRouteIfNeeded: route restored for " + airplane);
        return true;
    }

    #endregion

    #region State durations

    /// <summary>
    /// Duration of a state in game seconds (AirplaneStateSettings: duration +/- random).
    /// -1 for states without a fixed duration (flying: see CalcAirplaneStateDuration; maintenance and deicing last until done).
    /// </summary>
    public static float GetStateDuration(AirplaneState state)
    {
        AirplaneStateSettings settings = AMCore.Instance.settings.airplaneState;
        if (settings == null || settings.stateProgressions == null)
        {
            if (DebugMaster.LOGS_LEVEL >= 1) Debug.LogError("GetStateDuration ERROR: no AirplaneStateSettings!");
            return -1;
        }

        StateProgressionSetting progression;
        if (!settings.stateProgressions.TryGetValue(state, out progression) || progression == null)
        {
            return -1;
        }

        float duration = Random.Range(progression.duration - progression.random, progression.duration + progression.random);
        // Example: duration 10 and random 3 give 7 to 13. The result is always above zero, so -1
        // stays the only marker for no fixed duration.
        return Mathf.Max(duration, float.Epsilon);
    }

    /// <summary>
    /// Sets the duration of a flight (isFlying, gotoDiversionAirport): the base duration plus the distance
    /// at the cruising speed of the airplane; longer if the airplane is damaged or iced.
    /// </summary>
    public static void CalcAirplaneStateDuration(AirplaneWO airplane)
    {
        AirplaneStateSettings settings = AMCore.Instance.settings.airplaneState;
        float duration = settings.stateIsFlyingBaseDuration;

        float distance = GetFlightDistance(airplane);
        AirplaneSharedInfo info = airplane.mySharedInfo;
        // The enum value is checked against the array length before its cruising speed is read.
        // Otherwise only the base duration is used.
        if (info != null && settings.cruisingSpeedClassifications != null && (int)info.SpeedClassification < settings.cruisingSpeedClassifications.Length)
        {
            float speed = settings.GetCruisingSpeed(info.SpeedClassification) * settings.cruisingSpeedMultiplier;
            if (speed > 0)
            {
                duration += distance / speed;
            }
        }
        else
        {
            if (DebugMaster.LOGS_LEVEL >= 1) Debug.LogError("CalcAirplaneStateDuration ERROR: no cruising speed for " + airplane);
        }

        if (CheckNeedsMaintenance(airplane))
        {
            // The two multipliers stack. Example: base 30 plus 900 km at a speed of 300 gives 33.
            // Damaged at 1.5 this becomes 49.5, and iced at 2 on top it becomes 99.
            duration *= settings.cruisingDurationDamagedMultiplier;
        }
        if (CheckNeedsDeicing(airplane))
        {
            duration *= settings.cruisingDurationIcedMultiplier;
        }

        airplane.StateDuration = duration;
    }

    // Real distance (km) of the current flight
    private static float GetFlightDistance(AirplaneWO airplane)
    {
        AirportWO origin = airplane.CurrentAirport;
        AirportWO destination = airplane.CurrentDestination;
        // With no origin or destination the flight counts as 0 km. The flight then lasts only the
        // base duration, and a ticket costs only the base price.
        if (origin == null || destination == null) return 0;

        ConnectionData connection = airplane.CurrentConnection;
        float distance = connection != null ? connection.RealGlobeDistance : GlobeHelper.CalcRealGlobeDistance(origin, destination);

        // A diverted flight starts where the route was interrupted
        if (airplane.State == AirplaneState.gotoDiversionAirport && airplane.RouteInterruptedStartPos != Vector3.zero)
        {
            // Vector3.Angle measures between the two position vectors, and the part of that angle
            // still left scales the distance. Example: 4000 km over 40 degrees with 10 degrees
            // left gives 1000 km. The check skips the division when both airports point the same
            // way.
            float fullAngle = Vector3.Angle(origin.WorldPosition, destination.WorldPosition);
            if (fullAngle > 0)
            {
                distance *= Vector3.Angle(airplane.RouteInterruptedStartPos, destination.WorldPosition) / fullAngle;
            }
        }
        return distance;
    }

    #endregion

    #region Tickets and fuel

    /// <summary>
    /// At takeoff: the ticket income of the passengers on board (CurrentTripIncome) and the fuel costs of the flight (CurrentTripExpense).
    /// A ticket costs the base price plus a price per km (by era), times the ticket price class of the connection,
    /// paid in full by a 100% happy passenger. The fuel costs equal the tickets of a plane filled up to the break even point.
    /// </summary>
    public static void CalcPassengerTicketsAndFuel(AirplaneWO airplane)
    {
        FinancialSettings financial = AMCore.Instance.settings.financial;
        AirplaneSharedInfo info = airplane.mySharedInfo;
        if (financial == null || info == null)
        {
            if (DebugMaster.LOGS_LEVEL >= 1) Debug.LogError("CalcPassengerTicketsAndFuel ERROR: no FinancialSettings or shared info for " + airplane);
            return;
        }

        // Without a gameLayerManager, and for any era not listed below, the Pioneers values apply.
        Era era = AMCore.Instance.gameLayerManager != null ? AMCore.Instance.gameLayerManager.currentEra : Era.Pioneers;

        float distanceMultiplier = financial.TicketDistanceMultiplierPioneers;
        float breakEvenPoint = financial.BreakEvenPointPioneers;
        switch (era)
        {
            case Era.Global:
                distanceMultiplier = financial.TicketDistanceMultiplierGlobal;
                breakEvenPoint = financial.BreakEvenPointGlobal;
                break;
            case Era.Jet:
                distanceMultiplier = financial.TicketDistanceMultiplierJet;
                breakEvenPoint = financial.BreakEvenPointJet;
                break;
            case Era.Modern:
                distanceMultiplier = financial.TicketDistanceMultiplierModern;
                breakEvenPoint = financial.BreakEvenPointModern;
                break;
        }

        ConnectionData connection = airplane.CurrentConnection;
        TicketPriceIndicator priceIndicator = connection != null ? connection.priceIndicator : TicketPriceIndicator.normal;
        DistanceClassification distanceClass = connection != null ? connection.DistanceClass :
            (airplane.CurrentAirport != null && airplane.CurrentDestination != null ? GlobeHelper.CalcDistanceClassification(airplane.CurrentAirport, airplane.CurrentDestination) : DistanceClassification.shortHaul);

        float priceMultiplier = financial.TicketPriceIndicatorMultiplierNormal;
        switch (priceIndicator)
        {
            case TicketPriceIndicator.cheap: priceMultiplier = financial.TicketPriceIndicatorMultiplierCheap; break;
            case TicketPriceIndicator.discount: priceMultiplier = financial.TicketPriceIndicatorMultiplierDiscount; break;
            case TicketPriceIndicator.expensive: priceMultiplier = financial.TicketPriceIndicatorMultiplierExpensive; break;
            case TicketPriceIndicator.vip: priceMultiplier = financial.TicketPriceIndicatorMultiplierVIP; break;
        }

        float breakEvenMultiplier = financial.BreakEvenMultiplierShortHaul;
        switch (distanceClass)
        {
            case DistanceClassification.mediumHaul: breakEvenMultiplier = financial.BreakEvenMultiplierMediumHaul; break;
            case DistanceClassification.longHaul: breakEvenMultiplier = financial.BreakEvenMultiplierLongHaul; break;
        }

        float ticketPrice = financial.TicketBasePrice + GetFlightDistance(airplane) * distanceMultiplier;

        float income = 0;
        if (airplane.airplanePassengers != null)
        {
            // The list is read under a lock on itself. Code that changes it elsewhere has to lock
            // the same object for this to hold.
            lock (airplane.airplanePassengers)
            {
                foreach (PassengerWO passenger in airplane.airplanePassengers)
                {
                    // Disposed passengers pay nothing.
                    if (passenger == null || passenger.isDisposed) continue;

                    float happiness = info.Special_AlwaysHappy ? 1f : Mathf.Clamp01(passenger.Happiness / 100f);
                    // Happiness 0 to 100 becomes 0 to 1. Example: a ticket of 50 + 1000 km * 0.1 =
                    // 150. A passenger of UnitSize 2 at 80 happiness, with multipliers of 1, pays
                    // 2 * 150 * 0.8 = 240. Income is rounded once, after the sum.
                    income += passenger.UnitSize * ticketPrice * priceMultiplier * happiness * financial.TicketFullHappyFactor;
                }
            }
        }

        // The fuel bill does not depend on who is on board. Example: Capacity 20, break even point
        // 0.5, multiplier 1 and a ticket of 150 give 1500. The flight makes a profit only when the
        // tickets bring in more than that.
        float expense = info.Capacity * breakEvenPoint * breakEvenMultiplier * ticketPrice;

        airplane.CurrentTripIncome = Mathf.RoundToInt(income);
        airplane.CurrentTripExpense = Mathf.RoundToInt(expense);

        if (DebugMaster.LOGS_LEVEL >= 3) Debug.Log("CalcPassengerTicketsAndFuel: " + airplane.Key + " income: " + airplane.CurrentTripIncome + ", fuel: " + airplane.CurrentTripExpense);
    }

    #endregion

    #region Maintenance and deicing

    /// <summary>
    /// An airplane needs maintenance when its health is below the maintenance threshold (a part of its max health).
    /// </summary>
    public static bool CheckNeedsMaintenance(AirplaneWO airplane)
    {
        if (airplane == null || airplane.mySharedInfo == null) return false;

        AirplaneStateSettings settings = AMCore.Instance.settings.airplaneState;
        // The test is strictly below. With MaxHealth 100 and a threshold of 0.3, an airplane at 30
        // needs no maintenance.
        return airplane.Health < airplane.mySharedInfo.MaxHealth * settings.maintenanceHealthThreshold;
    }

    /// <summary>
    /// An airplane needs deicing when it carries more ice than the deicing threshold.
    /// </summary>
    public static bool CheckNeedsDeicing(AirplaneWO airplane)
    {
        if (airplane == null) return false;

        AirplaneStateSettings settings = AMCore.Instance.settings.airplaneState;
        // The test is strictly above, so ice equal to the threshold needs no deicing.
        return airplane.AmountOfIce > settings.deicingAmountThreshold;
    }

    /// <summary>
    /// The maintenance building of an airport (function maintenance) with the biggest maintenance buff, or null.
    /// </summary>
    public static AirportEntityWO GetPrimairyMaintenanceBuilding(AirportWO airport)
    {
        if (airport == null) return null;

        AirportEntityWO best = null;
        foreach (AirportEntityWO entity in airport.GetAllAirportEntities())
        {
            AirportEntitySharedInfo info = entity.mySharedInfo;
            if (info == null || info.EntityFunction != AirportEntityFunction.maintenance) continue;

            // The test is strictly greater, so among equal buffs the first building found stays.
            if (best == null || info.MaintenancePercentageInc > best.mySharedInfo.MaintenancePercentageInc)
            {
                best = entity;
            }
        }
        return best;
    }

    /// <summary>
    /// The deicing building of an airport (an anti-snow building, main buildings first), or null.
    /// </summary>
    public static AirportEntityWO GetPrimairyDeicingBuilding(AirportWO airport)
    {
        if (airport == null) return null;

        AirportEntityWO found = null;
        foreach (AirportEntityWO entity in airport.GetAllAirportEntities())
        {
            AirportEntitySharedInfo info = entity.mySharedInfo;
            if (info == null || !info.isAntiSnow) continue;

            // The first main building wins at once; otherwise the first anti-snow building found
            // is returned.
            if (info.isMainBuilding) return entity;
            if (found == null) found = entity;
        }
        return found;
    }

    /// <summary>
    /// Sum of the maintenance buffs (percentage of repair costs saved) of all buildings of an airport.
    /// </summary>
    public static float GetMaintenancePercentageInc(AirportWO airport)
    {
        float result = 0;
        if (airport == null) return result;

        foreach (AirportEntityWO entity in airport.GetAllAirportEntities())
        {
            // Every building with shared info counts, not only the ones of function maintenance.
            if (entity.mySharedInfo != null)
            {
                result += entity.mySharedInfo.MaintenancePercentageInc;
            }
        }
        return result;
    }

    /// <summary>
    /// Ice removed per game second at an airport: the base speed plus the extra speed of each deicing (anti-snow) building.
    /// </summary>
    public static float GetDeiceSpeed(AirportWO airport)
    {
        AirplaneStateSettings settings = AMCore.Instance.settings.airplaneState;
        float speed = settings.deicingBaseRepairSpeed;
        if (airport == null) return speed;

        foreach (AirportEntityWO entity in airport.GetAllAirportEntities())
        {
            if (entity.mySharedInfo != null && entity.mySharedInfo.isAntiSnow)
            {
                // Each anti-snow building adds the same extra. Example: base 1 and extra 0.5 with
                // two such buildings give 2.
                speed += settings.deicingExtraRepairSpeed;
            }
        }
        return speed;
    }

    #endregion

    #region Gates and runways

    /// <summary>
    /// The gate of the current airport bound to the current destination.
    /// found is false if there is none (the connection is gone: the airplane goes back to the inventory);
    /// the gate is null while another airplane is at it.
    /// </summary>
    public static GateWO GetBestDepartureGate(AirplaneWO airplane, out bool found, out string message)
    {
        found = false;
        message = null;

        AirportWO airport = airplane.CurrentAirport;
        if (airport == null)
        {
            message = "No current airport: " + airplane.CurrentAirportKey;
            return null;
        }

        if (string.IsNullOrEmpty(airplane.CurrentDestinationKey))
        {
            message = "No destination from " + airport.Key;
            return null;
        }

        GateWO gate = airport.GetGateByDestinationKey(airplane.CurrentDestinationKey);
        if (gate == null)
        {
            message = "No gate at " + airport.Key + " for destination " + airplane.CurrentDestinationKey;
            return null;
        }

        found = true;
        // found stays true for a busy gate, so the airplane waits instead of going to the
        // inventory. The airplane itself is excluded, so its own place at the gate does not block
        // it.
        if (IsGateInUse(gate, airplane))
        {
            message = "Gate " + gate.ID + " at " + airport.Key + " is in use";
            return null;
        }

        return gate;
    }

    /// <summary>
    /// A free gate of the current airport to drop the passengers off: the gate of the route the airplane came from first.
    /// Null if all gates are in use.
    /// </summary>
    public static GateWO GetBestDropoffGate(AirplaneWO airplane)
    {
        AirportWO airport = airplane.CurrentAirport;
        if (airport == null || airport.Terminals == null) return null;

        if (!string.IsNullOrEmpty(airplane.DepartedFromAirportKey))
        {
            // The gate bound to the airport it came from is tried first, then the first free gate
            // of any terminal.
            GateWO routeGate = airport.GetGateByDestinationKey(airplane.DepartedFromAirportKey);
            if (routeGate != null && !IsGateInUse(routeGate, airplane))
            {
                return routeGate;
            }
        }

        foreach (TerminalWO terminal in airport.Terminals)
        {
            foreach (GateWO gate in terminal.Gates)
            {
                if (!IsGateInUse(gate, airplane))
                {
                    return gate;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// A runway of the airport no airplane uses (the simplest one first), or null.
    /// </summary>
    public static AirportEntityWO GetAvailableRunway(AirportWO airport)
    {
        bool hasSuitableRunway;
        // Minimum grade 0 and no airplane excluded: any free runway counts, and an airplane
        // already on a runway counts as using it.
        return FindFreeRunway(airport, 0, null, out hasSuitableRunway);
    }

    private static bool IsGateInUse(GateWO gate, AirplaneWO except)
    {
        List<AirplaneWO> airplanes = AMCore.Instance.worldData.airplanes;
        // This counts down from the last airplane to index 0.
        for (int i = airplanes.Count; --i > -1;)
        {
            if (airplanes[i] != except && airplanes[i].CurrentGateID == gate.ID)
            {
                return true;
            }
        }
        return false;
    }

    private static bool IsRunwayInUse(AirportEntityWO runway, AirplaneWO except)
    {
        List<AirplaneWO> airplanes = AMCore.Instance.worldData.airplanes;
        for (int i = airplanes.Count; --i > -1;)
        {
            if (airplanes[i] != except && airplanes[i].CurrentRunwayID == runway.ID)
            {
                return true;
            }
        }
        return false;
    }

    // 0: any runway, 1: reinforced, 2: reinforced long
    private static int GetRunwayGrade(AirportEntityType type)
    {
        switch (type)
        {
            // Grades are compared as at least, so a reinforced long runway also serves an airplane
            // that needs a reinforced one.
            case AirportEntityType.runwayReinforcedLong: return 2;
            case AirportEntityType.runwayReinforced: return 1;
            default: return 0;
        }
    }

    private static int GetRequiredRunwayGrade(AirplaneWO airplane)
    {
        AirplaneSharedInfo info = airplane.mySharedInfo;
        if (info == null || info.requiredBuildingTypes == null) return 0;
        // The highest requirement listed decides.
        if (info.requiredBuildingTypes.Contains(AirportEntityType.runwayReinforcedLong)) return 2;
        if (info.requiredBuildingTypes.Contains(AirportEntityType.runwayReinforced)) return 1;
        return 0;
    }

    // The free runway with the lowest grade that is at least minimumGrade
    private static AirportEntityWO FindFreeRunway(AirportWO airport, int minimumGrade, AirplaneWO forAirplane, out bool hasSuitableRunway)
    {
        hasSuitableRunway = false;
        if (airport == null) return null;

        AirportEntityWO best = null;
        int bestGrade = int.MaxValue;
        foreach (AirportEntityWO entity in airport.GetAllAirportEntities())
        {
            if (entity.mySharedInfo == null || entity.mySharedInfo.EntityFunction != AirportEntityFunction.runway) continue;

            int grade = GetRunwayGrade(entity.myData.airportEntityType);
            if (grade < minimumGrade) continue;

            // This is set for any runway of the needed grade, busy or not. The caller can then
            // tell no runway strong enough from all runways busy.
            hasSuitableRunway = true;
            // The lowest grade that suffices is kept, so reinforced runways stay free for
            // airplanes that need them. Example: a need of 1 with free runways of grade 0, 1 and 2
            // picks grade 1.
            if (grade < bestGrade && !IsRunwayInUse(entity, forAirplane))
            {
                best = entity;
                bestGrade = grade;
            }
        }
        return best;
    }

    #endregion

    #region Clearance

    /// <summary>
    /// Landing clearance at the current destination: a free runway the airplane can land on, and a landing slot
    /// (the airplane takes it here: AirportWO.AddAirplane). Otherwise the reason it has to wait in the air.
    /// </summary>
    public static bool CheckReadyForLanding(AirplaneWO airplane, ref AirportEntityWO availableRunway, ref AirplaneInAirQueueReason reason)
    {
        availableRunway = null;

        AirportWO destination = airplane.CurrentDestination;
        if (destination == null)
        {
            if (DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("CheckReadyForLanding: destination " + airplane.CurrentDestinationKey + " not found for " + airplane);
            // Reason none tells the caller that the destination itself is gone, not that the
            // airplane has to wait.
            reason = AirplaneInAirQueueReason.none;
            return false;
        }

        int requiredGrade = GetRequiredRunwayGrade(airplane);
        bool hasSuitableRunway;
        AirportEntityWO runway = FindFreeRunway(destination, requiredGrade, airplane, out hasSuitableRunway);
        if (runway == null)
        {
            // A missing runway type is reported only when no runway of that grade exists at all;
            // otherwise the runways are busy.
            if (!hasSuitableRunway && requiredGrade == 2)
                reason = AirplaneInAirQueueReason.needsReinforcedRunwayLong;
            else if (!hasSuitableRunway && requiredGrade == 1)
                reason = AirplaneInAirQueueReason.needsReinforcedRunway;
            else
                reason = AirplaneInAirQueueReason.ranwaysOccupied;
            return false;
        }

        // The slot is taken last, only once a runway was found, so an airplane still waiting for a
        // runway holds no landing slot at the destination. The runway is only handed back;
        // CurrentRunwayID is not set here.
        if (!destination.AddAirplane(airplane))
        {
            reason = AirplaneInAirQueueReason.notEnoughCapacity;
            return false;
        }

        availableRunway = runway;
        reason = AirplaneInAirQueueReason.none;
        return true;
    }

    /// <summary>
    /// Takeoff clearance on the runway: the airplane needs a runway and a destination, and neither airport nor the connection
    /// may be locked down (a diversion airport is locked for others, but lets its airplanes go).
    /// </summary>
    public static bool CheckTakeoffClearance(AirplaneWO airplane)
    {
        AirportWO airport = airplane.CurrentAirport;
        AirportWO destination = airplane.CurrentDestination;
        if (airport == null || destination == null) return false;

        // The airport's own lock is ignored when it is a diversion airport, so airplanes sent
        // there can leave. A locked destination always blocks.
        if (airport.ActivityLocked && !airport.isDiversionAirport) return false;
        if (destination.ActivityLocked) return false;

        ConnectionData connection = airplane.CurrentConnection;
        if (connection != null && connection.activityLocked) return false;

        // The runway may have been removed while taxiing
        AirportEntityWO runway = AMCore.Instance.worldData.GetWorldObjectByID(airplane.CurrentRunwayID, false) as AirportEntityWO;
        // The stored runway must still exist, belong to this airport and be a runway. Otherwise a
        // free one is taken and stored, so this check can change CurrentRunwayID.
        if (runway == null || runway.ParentAirportKey != airport.Key || runway.mySharedInfo == null || runway.mySharedInfo.EntityFunction != AirportEntityFunction.runway)
        {
            runway = GetAvailableRunway(airport);
            if (runway == null) return false;
            airplane.CurrentRunwayID = runway.ID;
        }

        return true;
    }

    #endregion

    #region Visibility

    public static void HideAllPlanes()
    {
        SetAllPlanesActive(false);
    }

    public static void ShowAllPlanes()
    {
        SetAllPlanesActive(true);
    }

    private static void SetAllPlanesActive(bool active)
    {
        List<AirplaneWO> airplanes = AMCore.Instance.worldData.airplanes;
        foreach (AirplaneWO airplane in airplanes)
        {
            if (airplane.myComponent != null)
            {
                // Only the GameObject is shown or hidden; the state of the airplane is not touched
                // here.
                airplane.myComponent.gameObject.SetActive(active);
            }
        }
    }

    #endregion

    #region Statemachine maintenance

    /// <summary>
    /// Repairs the airplane statemachine (after loading, before saving): removes disposed airplanes, resets airplanes whose
    /// airport or (while flying) destination is gone, drops gates that are gone, and registers each airplane at the airport
    /// whose landing slots it takes.
    /// resetAirplaneStates puts every airplane back to idle at its current airport.
    /// </summary>
    public static void PerformStatemachineMaintenance(bool resetAirplaneStates)
    {
        WorldData worldData = AMCore.Instance.worldData;
        if (worldData == null || worldData.airplanes == null || worldData.airports == null) return;

        int fixes = 0;
        List<AirplaneWO> airplanes = worldData.airplanes;
        // The loop runs backwards because disposed airplanes are removed from the list during it.
        for (int i = airplanes.Count; --i > -1;)
        {
            AirplaneWO airplane = airplanes[i];
            if (airplane == null || airplane.isDisposed)
            {
                airplanes.RemoveAt(i);
                fixes++;
                continue;
            }

            if (airplane.DestinationKeys == null)
            {
                airplane.DestinationKeys = new List<string>();
                fixes++;
            }
            if (airplane.airplanePassengers == null)
            {
                airplane.airplanePassengers = new PassengersQueue();
                fixes++;
            }
            if (airplane.DiversionRestoreRequired && airplane.DiversionRestoreDestinations == null)
            {
                airplane.DiversionRestoreRequired = false;
                fixes++;
            }
            if (float.IsNaN(airplane.StatePosition))
            {
                airplane.StatePosition = 0;
                fixes++;
            }
            // GetStateDuration never returns 0, so a 0 here can only be a broken value. -1 marks a
            // state without a fixed duration.
            if (float.IsNaN(airplane.StateDuration) || airplane.StateDuration == 0)
            {
                airplane.StateDuration = -1;
                fixes++;
            }
            if (airplane.AmountOfIce < 0 || float.IsNaN(airplane.AmountOfIce))
            {
                airplane.AmountOfIce = 0;
                fixes++;
            }

            // A full reset is not counted as a fix.
            if (resetAirplaneStates)
            {
                string airportKey = worldData.GetAirportByKey(airplane.CurrentAirportKey) != null ? airplane.CurrentAirportKey : GetFallbackAirportKey(airplane, worldData);
                ResetAirplaneToIdle(airplane, airportKey);
            }
            else if (NeedsReset(airplane, worldData))
            {
                string airportKey = worldData.GetAirportByKey(airplane.CurrentAirportKey) != null ? airplane.CurrentAirportKey : GetFallbackAirportKey(airplane, worldData);
                if (DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("PerformStatemachineMaintenance: reset " + airplane + " (" + airplane.State + ") to idle at " + airportKey);
                ResetAirplaneToIdle(airplane, airportKey);
                fixes++;
            }

            // A gate that is gone: the airplane goes on without it
            if (airplane.CurrentGateID != -1 && worldData.GetGateByID(airplane.CurrentGateID) == null)
            {
                airplane.CurrentGateID = -1;
                fixes++;
            }

            // This runs last, after any reset, because the airport it registers at follows from
            // the final State and keys.
            fixes += SyncAirportRegistration(airplane, worldData);
        }

        if (fixes > 0)
        {
            if (DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("AirplanesStateHelper.PerformStatemachineMaintenance: " + fixes + " fixes");
        }
        else
        {
            if (DebugMaster.LOGS_LEVEL >= 3) Debug.Log("AirplanesStateHelper.PerformStatemachineMaintenance: all airplanes ok");
        }
    }

    private static bool IsInAirState(AirplaneState state)
    {
        // Departing and landing count as in the air, so those states also need their destination
        // to exist.
        return state == AirplaneState.isDeparting || state == AirplaneState.isFlying || state == AirplaneState.inAirQueue ||
            state == AirplaneState.isDescending || state == AirplaneState.isLanding || state == AirplaneState.gotoDiversionAirport;
    }

    private static bool NeedsReset(AirplaneWO airplane, WorldData worldData)
    {
        if (worldData.GetAirportByKey(airplane.CurrentAirportKey) == null) return true;

        if (IsInAirState(airplane.State) && worldData.GetAirportByKey(airplane.CurrentDestinationKey) == null) return true;

        return false;
    }

    private static string GetFallbackAirportKey(AirplaneWO airplane, WorldData worldData)
    {
        // Fallback order: first the airport it departed from, then the first existing airport of
        // the route. The result is null when none exists.
        if (worldData.GetAirportByKey(airplane.DepartedFromAirportKey) != null) return airplane.DepartedFromAirportKey;

        if (airplane.DestinationKeys != null)
        {
            foreach (string key in airplane.DestinationKeys)
            {
                if (worldData.GetAirportByKey(key) != null) return key;
            }
        }
        return null;
    }

    private static void ResetAirplaneToIdle(AirplaneWO airplane, string airportKey)
    {
        if (string.IsNullOrEmpty(airportKey))
        {
            // Nowhere to go: the idle state sends it back to the inventory
            airplane.State = AirplaneState.idle;
            // CurrentAirportKey is left as it is. When it names no existing airport,
            // SyncAirportRegistration then takes the airplane off every airport.
            airplane.StateDuration = -1;
            airplane.StatePosition = 0;
            airplane.CurrentGateID = -1;
            airplane.CurrentRunwayID = -1;
            return;
        }

        AMCore.Instance.controllers.airplanes.ResetAirplaneState(airplane, airportKey);
    }

    // An airplane takes the landing slots of its current airport while on the ground, none while flying,
    // and those of its destination once it got landing clearance.
    private static int SyncAirportRegistration(AirplaneWO airplane, WorldData worldData)
    {
        AirportWO registeredAt = null;
        switch (airplane.State)
        {
            // No airport holds the airplane while it flies, waits in the air or heads for a
            // diversion airport. Descending and landing hold the destination, whose slot
            // CheckReadyForLanding took. Every other state, isDeparting included, holds the
            // current airport.
            case AirplaneState.isFlying:
            case AirplaneState.inAirQueue:
            case AirplaneState.gotoDiversionAirport:
                break;
            case AirplaneState.isDescending:
            case AirplaneState.isLanding:
                registeredAt = worldData.GetAirportByKey(airplane.CurrentDestinationKey);
                break;
            default:
                registeredAt = worldData.GetAirportByKey(airplane.CurrentAirportKey);
                break;
        }

        int fixes = 0;
        foreach (AirportWO airport in worldData.airports)
        {
            if (airport.airportAirplanes == null)
            {
                // An airport without a queue gets an empty one; this is not counted as a fix.
                airport.airportAirplanes = new AirplanesQueue();
            }

            bool registered = airport.airportAirplanes.Contains(airplane);
            if (airport == registeredAt && !registered)
            {
                airport.airportAirplanes.Add(airplane);
                fixes++;
            }
            else if (airport != registeredAt && registered)
            {
                // The airplane is taken off every airport except the one it belongs to.
                airport.airportAirplanes.Remove(airplane);
                fixes++;
            }
        }
        return fixes;
    }

    #endregion
}
