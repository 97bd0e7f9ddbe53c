    /*
     * Static helpers that turn live game state (connection histories, airplanes, airports, gates
     * and building shared info) into coarse enum classifications, counts and filtered arrays. Most
     * read global state through AMCore.Instance (world data, shared-info libraries, settings and
     * the game layer manager). None of them keep state between calls, so each result is recomputed
     * from the world as it is at call time. Several airport methods scale a raw value against a
     * per-era threshold, using Pioneers when no game layer manager exists. Happiness results go
     * through one private per-gate aggregation and through CalcHappinessClassification.
     */
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public static class GameStatsHelper
    {
        /// <summary>
        /// Maps a connection's average popularity points, relative to the destination airport's
        /// popularity slots, onto the PopularityClassification values 0..n-1.
        /// </summary>
        public static PopularityClassification GetOverTime_ConnectionPopularity(ConnectionData connection, float timeRange = -1)
        {
            var avarage = connection.popularityPointsHistory.GetAvarageValueOverTime(timeRange);
            // An average of exactly zero is reported as normal, not as the lowest class.
            if (avarage == 0)
                return PopularityClassification.normal;

            var slots = connection.DestinationAirport.GetPopularitySlots();
            // The highest enum index, so a ratio of 1 reaches the top value. For example, with
            // five names the length is 4, and an average of 6 against 10 slots gives 0.6 * 4 =
            // 2.4, which rounds to value 2.
            var length = Enum.GetNames(typeof(PopularityClassification)).Length - 1;

            // The ratio is clamped to 0..1, so an average above the slot count still yields the
            // top class instead of an out-of-range cast.
            return (PopularityClassification)Mathf.RoundToInt(Mathf.Clamp01((float)avarage / slots) * length);
        }

        /// <summary>
        /// Compares the average income and expense over the last timeStampCount history entries
        /// using the shared ±20% bands of CalcMoneyMakingClassification.
        /// </summary>
        public static MoneyMakingClassification GetOverTime_ConnnectionMoneyMaking(ConnectionData connection, int timeStampCount = -1)
        {
            var income = connection.incomeHistory.GetAvarageValueOverTime(timeStampCount);
            var expense = connection.expenseHistory.GetAvarageValueOverTime(timeStampCount);

            // A result of -1 from either history is treated as having no data, and it is reported
            // as break-even.
            if (income == -1 || expense == -1)
                return MoneyMakingClassification.brakeEven;

            return CalcMoneyMakingClassification(income, expense);
        }

        /// <summary>
        /// Returns every airplane whose route, or whose stored pre-diversion route, flies directly
        /// between the connection's two airports in either direction.
        /// </summary>
        public static AirplaneWO[] GetCurrent_ConnectionAirplaneDependencies(ConnectionData connection)
        {
            // A null connection gives an empty array rather than an exception.
            if (connection == null)
                return new AirplaneWO[0];

            var startKey = connection.StartKey;
            var destinationKey = connection.DestinationKey;

            var airplanes = AMCore.Instance.worldData.airplanes;
            var result = new List<AirplaneWO>();

            foreach (var airplane in airplanes)
            {
                if (TestAirportRouteInvolvement(airplane.DestinationKeys, startKey, destinationKey))
                    result.Add(airplane);

                // The diversion list is only checked when present and non-empty, so an airplane
                // that is currently diverted still counts for the leg it will return to.
                if (airplane.DiversionRestoreDestinations != null && airplane.DiversionRestoreDestinations.Count > 0)
                    if (TestAirportRouteInvolvement(airplane.DiversionRestoreDestinations, startKey, destinationKey))
                        result.Add(airplane);
            }

            return result.ToArray();
        }

        /// <summary>
        /// True when startKey and destinationKey are adjacent entries of the list, in either order.
        /// For example, [A, B, C] matches C→B through the pair (B, C). The last entry is not paired
        /// with the first.
        /// </summary>
        private static bool TestAirportRouteInvolvement(List<string> destinationKeys, string startKey, string destinationKey)
        {
            // A list with fewer than two keys has no legs and returns false.
            if (destinationKeys.Count > 1)
            {
                // iterate over whole route.
                for (int i = destinationKeys.Count - 1, k = 0; k < i; k++)
                {
                    string key = destinationKeys[k];
                    string key2 = destinationKeys[k + 1];

                    if ((startKey == key && destinationKey == key2) || (startKey == key2 && destinationKey == key))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Net profit over the range: the summed income minus the summed expense of the
        /// connection's histories, so it is negative for a losing route.
        /// </summary>
        public static int GetOverTime_ConnectionAbsolutProfit(ConnectionData connection, float timeRange = -1)
        {
            return connection.incomeHistory.GetAboluteValueOverTime(timeRange) - connection.expenseHistory.GetAboluteValueOverTime(timeRange);
        }

        /// <summary>
        /// Converts the airplane passengers' average happiness (0..100) onto five steps.
        /// </summary>
        public static HappinessClassification GetCurrent_AirplaneHappyness(AirplaneWO airplane, int timeStampCount = -1)
        {
            var result = airplane.airplanePassengers.GetAverageHappiness(true);
            // Zero, negative or missing averages are reported as normal.
            if (result <= 0) return HappinessClassification.normal;

            var length = (4);
            // Example: an average of 60 gives 0.6 * 4 = 2.4, which rounds to value 2.
            return (HappinessClassification)Mathf.RoundToInt(Mathf.Clamp01(result / 100f) * length);
        }

        /// <summary>
        /// Classifies only the airplane's most recent flight record, because one entry is requested
        /// from the history manager and index 0 is read.
        /// </summary>
        public static MoneyMakingClassification GetOverTime_AirplaneMoneyMaking(AirplaneWO airplane, int timeStampCount = -1)
        {
            var flightHistory = AMCore.Instance.historyManager.GetHistoryByAirplaneId(airplane.ID, 1);
            if (flightHistory != null && flightHistory.Count > 0)
            {
                var data = flightHistory[0];

                // A flight's expense is the sum of its penalty, maintenance and fuel costs.
                var expense = data.penaltyCost + data.maintenanceCost + data.fuelCost;
                var income = data.income;

                // An exact zero margin short-circuits to break-even, and so does a missing
                // history.
                if (income - expense == 0)
                    return MoneyMakingClassification.brakeEven;

                return CalcMoneyMakingClassification(income, expense);
            }
            else return MoneyMakingClassification.brakeEven;
        }

        /// <summary>
        /// Scales current health against the shared-info maximum onto the HealthClassification
        /// values, with the ratio clamped to 0..1 before rounding.
        /// </summary>
        public static HealthClassification GetCurrent_AirplaneHealth(AirplaneWO airplane)
        {
            var health = airplane.Health;
            var maxHealth = airplane.mySharedInfo.MaxHealth;

            var temp = Mathf.Clamp01(health / maxHealth);
            var length = Enum.GetNames(typeof(HealthClassification)).Length - 1;
            return (HealthClassification)Mathf.RoundToInt(temp * length);
        }

        /// <summary>
        /// Returns airplanes whose destination list contains every given airport key, in any order
        /// and not necessarily adjacent. An empty key array matches every airplane.
        /// </summary>
        public static AirplaneWO[] GetCurrent_AirplaneDestinationChain(string[] airportKeys)
        {
            var airplanes = AMCore.Instance.worldData.airplanes;
            var result = new List<AirplaneWO>();

            foreach (var airplane in airplanes)
            {
                var flightRequired = true;
                foreach (var achievementAirportKey in airportKeys)
                    if (!airplane.DestinationKeys.Contains(achievementAirportKey))
                        flightRequired = false;

                if (flightRequired)
                    result.Add(airplane);
            }

            return result.ToArray();
        }


        /// <summary>
        /// The bands are ±20% and ±40% of expense. For example, with expense 100, income below 60
        /// is ruinous, below 80 is costly, above 120 is profitable, and 80..120 is break-even.
        /// </summary>
        public static MoneyMakingClassification CalcMoneyMakingClassification(float income, float expense)
        {
            var variance = expense * 0.2f;
            if (income < expense - variance - variance)
                return MoneyMakingClassification.ruinous;
            if (income < expense - variance)
                return MoneyMakingClassification.costly;
            if (income > expense + variance + variance)
                return MoneyMakingClassification.profitable;
            if (income > expense + variance)
                return MoneyMakingClassification.profitable;
            else
                return MoneyMakingClassification.brakeEven;
        }

        /// <summary>
        /// Rates how much landing room an airport has on a 0..4 scale, where higher means more free
        /// capacity.
        /// </summary>
        public static LandingCapacityClassification GetCurrent_AirportLandingCapacity(AirportWO airport)
        {
            // Finds the smallest landing-point cost of any airplane type. If the airport's slots
            // are below it, no airplane can land there at all.
            var iSSharedInfo = AMCore.Instance.libraries.sharedInfo.AirplanesSharedInfo;
            int min = int.MaxValue;
            foreach (var info in iSSharedInfo)
                min = Mathf.Min(min, info.LandingPoints);

            var slots = airport.GetLandingSlots();
            var used = airport.airportAirplanes.GetTotalLandingPoints();

            if (slots < min)
                return LandingCapacityClassification.shortage;

            // Airplanes circling in the air queue for this airport are added to the usage, because
            // they will need slots too.
            var enqueued = AMCore.Instance.worldData.airplanes.FindAll(item => item.State == AirplaneState.inAirQueue && item.CurrentDestinationKey == airport.Key);
            foreach (var aircraft in enqueued)
                used += aircraft.mySharedInfo.LandingPoints;

            var length = 4f;
            if (used > 0)
                return (LandingCapacityClassification)(int)(length - Mathf.RoundToInt(Mathf.Clamp01((float)used / slots) * length));
            else
            {
                // Era Factor to divide necessary slots
                Era era = AMCore.Instance.gameLayerManager != null ?
                          AMCore.Instance.gameLayerManager.currentEra :
                          Era.Pioneers;

                // When nothing is using the airport, the slot count is compared against an era
                // target instead. The era value indexes this four-entry array, so Era must stay
                // within 0..3.
                float[] utilizedPercentageByEra = new float[] { 30f, 50f, 70f, 90f };
                // Example: in era 0 with 15 slots, 15 / 30 * 4 = 2. The result is floored and
                // clamped to 0..4.
                return (LandingCapacityClassification)Mathf.Clamp(Mathf.FloorToInt((slots / utilizedPercentageByEra[(int)era]) * length), 0, 4);
            }
        }

        /// <summary>
        /// Sums the maintenance percentage bonus of every entity at the airport and grades it
        /// against an era target on a 0..4 scale.
        /// </summary>
        public static MaintenanceClassification GetCurrent_AirportMaintenance(AirportWO airport)
        {
            float maintenanceIncrement = 0;

            foreach (var airportEntiy in airport.Entities)
                maintenanceIncrement += airportEntiy.mySharedInfo.MaintenancePercentageInc;

            // Era Factor to divide necessary maintenance
            Era era = AMCore.Instance.gameLayerManager != null ?
                      AMCore.Instance.gameLayerManager.currentEra :
                      Era.Pioneers;


            float[] utilizedPercentageByEra = new float[] { 60f, 90f, 120f, 150f };

            var length = 4f;

            // Example: a total of 45 in era 0 gives 45 / 60 * 4 = 3. Reaching the era target or
            // going beyond it clamps to 4.
            return (MaintenanceClassification)Mathf.Clamp(Mathf.FloorToInt((maintenanceIncrement / utilizedPercentageByEra[(int)era]) * length), 0, 4);
        }

        /// <summary>
        /// Grades the airport's popularity slots against an era target. A null airport is reported
        /// as normal.
        /// </summary>
        public static PopularityClassification GetCurrent_AirportPopularitySlots(AirportWO airport)
        {
            if (airport == null)
                return PopularityClassification.normal;

            // Era Factor to divide necessary popularity slots
            Era era = AMCore.Instance.gameLayerManager != null ?
                      AMCore.Instance.gameLayerManager.currentEra :
                      Era.Pioneers;

            float[] popularitySlotsPercentageByEra = new float[] { 20f, 30f, 40f, 50f };

            var length = 4f;

            // Example: 25 slots in era 1 gives 25 / 30 * 4 = 3.33, which floors to 3.
            return (PopularityClassification)Mathf.Clamp(Mathf.FloorToInt((airport.GetPopularitySlots() / popularitySlotsPercentageByEra[(int)era]) * length), 0, 4);
        }

        /// <summary>
        /// Grades the airport's total happiness percentage increase against an era target on a 0..4
        /// scale, using the same floor-and-clamp scheme as the other era checks.
        /// </summary>
        public static LuxuryClassification GetCurrent_AirportLuxuryBuff(AirportWO airport)
        {
            // Era Factor to divide necessary happiness increment
            Era era = AMCore.Instance.gameLayerManager != null ?
                      AMCore.Instance.gameLayerManager.currentEra :
                      Era.Pioneers;

            float[] happinessIncrementByEra = new float[] { 30f, 60f, 90f, 120f };

            var length = 4f;

            return (LuxuryClassification)Mathf.Clamp(Mathf.FloorToInt((airport.GetHappinessPercentageInc() / happinessIncrementByEra[(int)era]) * length), 0, 4);
        }

        /// <summary>
        /// Classifies the mean of the per-gate happiness averages. When no gate has passengers, it
        /// returns normal.
        /// </summary>
        public static HappinessClassification GetCurrent_AirportHappinessClass(AirportWO airport, float firstPercentageOfPeople = 100f)
        {
            int happinessStats, happinessQueues;
            GetCurrent_AirportHappiness(airport, firstPercentageOfPeople, out happinessStats, out happinessQueues);

            if (happinessQueues == 0)
                return HappinessClassification.normal;
            return GameStatsHelper.CalcHappinessClassification((float)happinessStats / (float)happinessQueues);
        }

        /// <summary>
        /// The same mean as a raw percentage, reported as 100 when no gate has passengers.
        /// </summary>
        public static float GetCurrent_AirportHappinessPercentage(AirportWO airport, float firstPercentageOfPeople = 100f)
        {
            int happinessStats, happinessQueues;
            GetCurrent_AirportHappiness(airport, firstPercentageOfPeople, out happinessStats, out happinessQueues);

            if (happinessQueues == 0)
                return 100f;
            return (float)happinessStats / (float)happinessQueues;
        }

        /// <summary>
        /// For each gate that has passengers, it adds the truncated average happiness of the front
        /// part of its queue and counts that gate once. Callers divide the sum by the count.
        /// </summary>
        private static void GetCurrent_AirportHappiness(AirportWO airport, float firstPercentageOfPeople, out int TotalHappiness, out int TotalQueues)
        {
            TotalHappiness = 0;
            TotalQueues = 0;
            foreach (var terminal in airport.Terminals)
                foreach (var gate in terminal.Gates)
                {
                    var totalPassengerUnits = gate.gatePassengers.Count;
                    if (totalPassengerUnits > 0)
                    {
                        // The front slice covers firstPercentageOfPeople percent of the queue's
                        // entries. For example, 10 entries at 33% gives index 3. The slice is
                        // clamped so it is never empty and never covers the last entry.
                        var firstHalfEndIndex = Mathf.Clamp((int)(totalPassengerUnits * (firstPercentageOfPeople / 100.0f)), 1, totalPassengerUnits - 1);
                        TotalHappiness += (int)gate.gatePassengers.GetAverageHappiness(0, firstHalfEndIndex, true);
                        TotalQueues += 1;
                    }
                }
        }

        /// <summary>
        /// Total passenger units across the airport itself, each terminal and each gate of each
        /// terminal.
        /// </summary>
        public static int GetCurrent_AirportTotalPassengerUnits(AirportWO airport)
        {
            int totalPassengers = airport.airportPassengers.GetPassengerUnits();
            foreach (var terminal in airport.Terminals)
            {
                totalPassengers += terminal.terminalPassengers.GetPassengerUnits();
                foreach (var gate in terminal.Gates)
                    totalPassengers += gate.gatePassengers.GetPassengerUnits();
            }
            return totalPassengers;
        }

        public static void GetCurrent_AirportAvailableGates(AirportWO airport, out int usedGates, out int totalGates)
        {
            usedGates = 0;
            totalGates = 0;
            foreach (var terminal in airport.Terminals)
                foreach (var gate in terminal.Gates)
                {
                    // A gate counts as used when it has a non-empty destination key. Every gate
                    // counts toward the total.
                    if (gate.DestinationKey != null && gate.DestinationKey != String.Empty)
                        ++usedGates;
                    ++totalGates;
                }
        }

        /// <summary>
        /// Returns owned airports whose happiness class is at or above the minimum. This relies on
        /// the enum values increasing with happiness, as CalcHappinessClassification produces. By
        /// default only the front third of each gate queue is considered.
        /// </summary>
        public static AirportWO[] GetCurrent_AirportByHappiness(HappinessClassification minimum, float passengerPercentage = 33f)
        {
            var airports = new List<AirportWO>();
            int minimumInt = (int)minimum;
            for (int i = 0; i < AMCore.Instance.worldData.airports.Count; ++i)
            {
                AirportWO airport = AMCore.Instance.worldData.airports[i];
                if (airport.Owned && (int)GetCurrent_AirportHappinessClass(airport, passengerPercentage) >= minimumInt)
                    airports.Add(airport);
            }
            return airports.ToArray();
        }

        /// <summary>
        /// Returns owned airports whose combined happiness percentage increase is at least the
        /// given value.
        /// </summary>
        public static AirportWO[] GetCurrent_AirportsByHappinessBuff(float minimumHappinessBuff = 50f)
        {
            var airports = new List<AirportWO>();
            for (int i = 0; i < AMCore.Instance.worldData.airports.Count; ++i)
            {
                AirportWO airport = AMCore.Instance.worldData.airports[i];
                var incPercentage = airport.GetHappinessPercentageInc();
                if (airport.Owned && incPercentage >= minimumHappinessBuff)
                    airports.Add(airport);
            }
            return airports.ToArray();
        }

        /// <summary>
        /// Sum of the current popularity points of every connection at the airport.
        /// </summary>
        public static int GetCurrent_AirportCumulativePopularityPoints(AirportWO airport)
        {
            int totalPopularity = 0;
            foreach (var connection in airport.Connections)
                totalPopularity += connection.PopularityPoints;
            return totalPopularity;
        }

        /// <summary>
        /// Only gates and terminals hold passengers, so only those types report a classification
        /// and return true. Any other entity returns false with normal.
        /// </summary>
        public static bool GetCurrent_BuildingHappiness(AirportEntityWO airportBuilding, out HappinessClassification result)
        {
            result = HappinessClassification.normal;
            if (airportBuilding is GateWO)
            {
                result = CalcHappinessClassification((airportBuilding as GateWO).gatePassengers.GetAverageHappiness(true));
                return true;
            }
            if (airportBuilding is TerminalWO)
            {
                result = CalcHappinessClassification((airportBuilding as TerminalWO).terminalPassengers.GetAverageHappiness(true));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Grades how full a gate is relative to the largest airplane capacity in the world.
        /// </summary>
        public static GateActivityClassification GetCurrent_GateActivity(GateWO gate)
        {
            if (gate == null)
                return GateActivityClassification.empty;

            int passengers = gate.gatePassengers.GetPassengerUnits();
            if (passengers == 0)
                return GateActivityClassification.empty;

            // Compute Crowded Condition
            var airplanes = AMCore.Instance.worldData.airplanes;

            WaveGeneratorSettings wgSettings = AMCore.Instance.settings.waveGenerator;
            // The reference capacity starts at the modern unit size and is raised to any larger
            // airplane capacity. With a few-factor of 0.5 and a largest capacity of 200, fewer
            // than 100 passengers counts as few.
            int maximumCapacity = wgSettings.UnitSizeModern;
            int maxIterator = airplanes.Count;
            while (--maxIterator > -1)
            {
                maximumCapacity = Mathf.Max(maximumCapacity, airplanes[maxIterator].mySharedInfo.Capacity);
            }
            if (passengers < maximumCapacity * wgSettings.GateActivityClass_FewFactor)
                return GateActivityClassification.few;
            if (passengers < maximumCapacity * wgSettings.GateActivityClass_CrowdedFactor)
                return GateActivityClassification.normal;
            return GateActivityClassification.crowded;
        }

        public static GateHappinessClassification GetCurrent_GateHappiness(GateWO gate)
        {
            if (gate == null)
                return GateHappinessClassification.normal;
            if (gate.gatePassengers.Count == 0)
                return GateHappinessClassification.normal;

            // Compute on Unhappiness condition
            int angryCount = 0;
            int unhappyCount = 0;
            // The passenger collection is locked while it is iterated, and null or disposed
            // entries are skipped.
            lock (gate.gatePassengers)
            {
                foreach (PassengerWO passenger in gate.gatePassengers)
                {
                    if (passenger == null || passenger.isDisposed)
                        continue;

                    // Happiness below 15 counts as angry and 15..50 as unhappy. Both are weighted
                    // by unit size so that they compare with GetPassengerUnits.
                    if (passenger.Happiness < 15f)
                        angryCount += passenger.UnitSize;
                    else if (passenger.Happiness < 50f)
                        unhappyCount += passenger.UnitSize;
                }
            }
            int totalPassengers = gate.gatePassengers.GetPassengerUnits();

            // Integer thresholds of 5% and 10% of the units. For example, with 100 units, more
            // than 5 angry units is angry, otherwise more than 10 unhappy units is unhappy.
            int angryThreshold = totalPassengers / 20;
            int unhappyThreshold = totalPassengers / 10;

            if (angryCount > angryThreshold)
                return GateHappinessClassification.angry;
            if (unhappyCount > unhappyThreshold)
                return GateHappinessClassification.unhappy;
            return GateHappinessClassification.normal;
        }

        /// <summary>
        /// Looks up the shared info for the building type. If there is no match, the overload
        /// receives null and returns none.
        /// </summary>
        public static UpgradeClassification GetBuff_LandingSlots(AirportEntityType buildingType)
        {
            return GetBuff_LandingSlots(AMCore.Instance.libraries.sharedInfo.AirportEntitySharedInfo.Find(item => item.EntityType == buildingType));
        }

        /// <summary>
        /// A landing-slot bonus up to 10 is small, 30 or more is big, and anything in between is
        /// medium.
        /// </summary>
        public static UpgradeClassification GetBuff_LandingSlots(AirportEntitySharedInfo info)
        {
            if (info == null || info.LandingSlotsInc == 0)
                return UpgradeClassification.none;
            if (info.LandingSlotsInc <= 10)
                return UpgradeClassification.small;
            if (info.LandingSlotsInc >= 30)
                return UpgradeClassification.big;

            return UpgradeClassification.medium;
        }

        public static UpgradeClassification GetBuff_PopularitySlots(AirportEntityType buildingType)
        {
            return GetBuff_PopularitySlots(AMCore.Instance.libraries.sharedInfo.AirportEntitySharedInfo.Find(item => item.EntityType == buildingType));
        }

        /// <summary>
        /// A popularity-slot bonus up to 2 is small, 6 or more is big, and anything in between is
        /// medium.
        /// </summary>
        public static UpgradeClassification GetBuff_PopularitySlots(AirportEntitySharedInfo info)
        {
            if (info == null || info.PopularitySlotsInc == 0)
                return UpgradeClassification.none;
            if (info.PopularitySlotsInc <= 2)
                return UpgradeClassification.small;
            if (info.PopularitySlotsInc >= 6)
                return UpgradeClassification.big;
            return UpgradeClassification.medium;
        }

        public static UpgradeClassification GetBuff_HappinessIncrement(AirportEntityType buildingType)
        {
            return GetBuff_HappinessIncrement(AMCore.Instance.libraries.sharedInfo.AirportEntitySharedInfo.Find(item => item.EntityType == buildingType));
        }

        /// <summary>
        /// A happiness bonus up to 5% is small, 15% or more is big, and anything in between is
        /// medium.
        /// </summary>
        public static UpgradeClassification GetBuff_HappinessIncrement(AirportEntitySharedInfo info)
        {
            if (info == null || info.HappinessPercentageInc == 0f)
                return UpgradeClassification.none;
            if (info.HappinessPercentageInc <= 5f)
                return UpgradeClassification.small;
            if (info.HappinessPercentageInc >= 15f)
                return UpgradeClassification.big;
            return UpgradeClassification.medium;
        }

        public static UpgradeClassification GetBuff_MaintenanceIncrement(AirportEntityType buildingType)
        {
            return GetBuff_MaintenanceIncrement(AMCore.Instance.libraries.sharedInfo.AirportEntitySharedInfo.Find(item => item.EntityType == buildingType));
        }

        /// <summary>
        /// A maintenance bonus up to 10% is small, 30% or more is big, and anything in between is
        /// medium.
        /// </summary>
        public static UpgradeClassification GetBuff_MaintenanceIncrement(AirportEntitySharedInfo info)
        {
            if (info == null || info.MaintenancePercentageInc == 0f)
                return UpgradeClassification.none;
            if (info.MaintenancePercentageInc <= 10f)
                return UpgradeClassification.small;
            if (info.MaintenancePercentageInc >= 30f)
                return UpgradeClassification.big;
            return UpgradeClassification.medium;
        }

        /// <summary>
        /// True when the current era is at least two eras after the airplane type's era class. An
        /// unknown key gives false.
        /// </summary>
        public static bool GetShield_IsHistorical(string airplaneKey)
        {
            var info = AMCore.Instance.libraries.sharedInfo.AirplanesSharedInfo.Find(item => item.Key == airplaneKey);
            return info != null && (int)AMCore.Instance.gameLayerManager.currentEra - (int)info.EraClass >= 2;
        }

        /// <summary>
        /// Calculate the Happiness classification for a value given. Values below 0 are <see cref="HappinessClassification.angry"/>
        /// and values above 100 are <see cref="HappinessClassification.ecstasy"/>, for any other value see the conventions decribed on the enum.
        /// </summary>
        public static HappinessClassification CalcHappinessClassification(float happiness)
        {
            // The -1 sentinel is checked first, so it is reported as normal rather than angry.
            if (happiness == -1f)
                return HappinessClassification.normal;
            if (happiness <= 0)
                return HappinessClassification.angry;
            // NaN fails every comparison above, so it needs this explicit check.
            if (float.IsNaN(happiness))
                return HappinessClassification.angry;
            if (happiness >= 100)
                return HappinessClassification.ecstasy;

            happiness = Mathf.Clamp(happiness, 0, 100);

            var happinessArray = (HappinessClassification[])Enum.GetValues(typeof(HappinessClassification));
            // Uses a ceiling, so any positive value moves up a step. For example, with five
            // values, happiness 30 gives ceil(0.3 * 4) = 2.
            var index = Mathf.CeilToInt(((float)happiness / 100f) * (happinessArray.Length - 1));
            return happinessArray[index];
        }
    }
