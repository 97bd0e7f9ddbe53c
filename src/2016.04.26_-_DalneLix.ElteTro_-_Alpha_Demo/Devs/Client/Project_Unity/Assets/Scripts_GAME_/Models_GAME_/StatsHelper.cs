/*
 * Builds the rows for the airplane, airport and route statistics tabs from live world data and
 * flight history. Each public method walks its objects and asks historyManager for their flight
 * history, passing historyCount along. It averages that history with GetAveragesFromFlightData,
 * rounds each average to an int and derives profit from the rounded figures. Route rows also need
 * a per-connection plane count, which GetNumberOfPlanesByConnection builds first from every
 * plane's destination list. Each result list is sorted by the ALPHABET column before it is
 * returned.
 */
using System.Collections.Generic;
using UnityEngine;

public class StatsHelper {
    public static List<StatsAirplanesData> GetAirplaneData(int historyCount) {
        List<AirplaneWO> airplanes = AMCore.Instance.worldData.airplanes;
        List<StatsAirplanesData> stats = new List<StatsAirplanesData>();

        foreach(AirplaneWO plane in airplanes) {
            List<FlightData> history = AMCore.Instance.historyManager.GetHistoryByPlaneId(plane.ID, historyCount);
            AverageFlightData averages;
            // With no history, a freshly constructed AverageFlightData is used in place of
            // averaging, which would otherwise divide by a count of zero.
            if(history == null || history.Count == 0) {
                averages = new AverageFlightData();
            } else {
                // Occupancy is requested here, as it is for routes, because the plane row shows a
                // seat percentage.
                averages = GetAveragesFromFlightData(history, true);
            }

            StatsAirplanesData stat = new StatsAirplanesData();
            stat.planeId = plane.ID;
            stat.planeName = DictionaryDeserializer.GetText("AirplaneName_" + plane.Key, true);
            // The first destination key is shown as the start airport, and route keeps the whole
            // list.
            stat.startAirport = plane.DestinationKeys[0];
            stat.route = plane.DestinationKeys;
            // Occupancy is a fraction of seats filled, turned into a whole percent. For example,
            // 0.756 becomes 75.6 and rounds to 76.
            stat.occupancy = Mathf.RoundToInt(averages.occupancy * 100f);
            stat.income = Mathf.RoundToInt(averages.income);
            stat.fuelCost = Mathf.RoundToInt(averages.fuelCost);
            stat.repairsCost = Mathf.RoundToInt(averages.maintenanceCost);
            stat.delaysCost = Mathf.RoundToInt(averages.penaltyCost);
            // Profit is taken from the already rounded values. For example, income 500 minus fuel
            // 120, repairs 30 and delays 10 gives 340. It can therefore differ by a unit or two
            // from a profit computed on the raw averages.
            stat.profit = stat.income - (stat.fuelCost + stat.repairsCost + stat.delaysCost);

            stats.Add(stat);
        }

        StatsSorter.HandleAirplaneSorting(StatsContent.ALPHABET, ref stats, true);

        return stats;
    }

    public static List<StatsAirportData> GetAirportData(int historyCount) {
        // Only owned airports get a row.
        List<AirportWO> airports = AMCore.Instance.worldData.airports.FindAll(item => item.Owned);
        List<StatsAirportData> stats = new List<StatsAirportData>();

        foreach(AirportWO airport in airports) {
            List<FlightData> history = AMCore.Instance.historyManager.GetHistoryByStartAirport(airport.Key, historyCount);
            AverageFlightData averages;
            if(history == null || history.Count == 0) {
                averages = new AverageFlightData();
            } else {
                // needOccupancy stays false here because airport rows have no occupancy column.
                // The gate, passenger, popularity, capacity and luxury figures below come from
                // current game state, not from history.
                averages = GetAveragesFromFlightData(history);
            }

            int usedGates, totalGates;
            GameStatsHelper.GetCurrent_AirportAvailableGates(airport, out usedGates, out totalGates);

            StatsAirportData stat = new StatsAirportData();
            stat.key = airport.Key;
            stat.usedGates = usedGates;
            stat.totalGates = totalGates;
            stat.waitingPassengers = GameStatsHelper.GetCurrent_AirportTotalPassengerUnits(airport);
            stat.popularity = GameStatsHelper.GetCurrent_AirportCumulativePopularityPoints(airport);
            stat.landingCapacity = GameStatsHelper.GetCurrent_AirportLandingCapacity(airport);
            stat.luxury = GameStatsHelper.GetCurrent_AirportLuxuryBuff(airport);
            stat.income = Mathf.RoundToInt(averages.income);
            stat.repairCost = Mathf.RoundToInt(averages.maintenanceCost);
            stat.delayCost = Mathf.RoundToInt(averages.penaltyCost);
            stat.compensationCost = Mathf.RoundToInt(averages.leavingPassengersCost);
            stat.fuelCost = Mathf.RoundToInt(averages.fuelCost);
            // Airport profit also subtracts compensation for leaving passengers, which plane rows
            // do not.
            stat.profit = stat.income - (stat.repairCost + stat.fuelCost + stat.delayCost + stat.compensationCost);

            stats.Add(stat);
        }

        StatsSorter.HandleAirportSorting(StatsContent.ALPHABET, ref stats, true);

        return stats;
    }

    public static List<StatsRouteData> GetRouteDate(int historyCount) {
        List<StatsRouteData> stats = new List<StatsRouteData>();
        // The counts are built before the loop so each connection can look up how many planes fly
        // it.
        Dictionary<string, int> amountOfPlanesByRoute = GetNumberOfPlanesByConnection();

        List<ConnectionData> connections = AMCore.Instance.worldData.GetAllConnections();
        foreach(ConnectionData connection in connections) {
            List<FlightData> history = AMCore.Instance.historyManager.GetHistoryByConnection(connection.StartKey, connection.DestinationKey, historyCount);
            AverageFlightData averages;
            if(history == null || history.Count == 0) {
                averages = new AverageFlightData();
            } else {
                averages = GetAveragesFromFlightData(history, true);
            }

            string dictKey = ConvertConnectionToDictonaryKey(connection.StartKey, connection.DestinationKey);
            // A connection that no plane's destination list covers has no entry here and produces
            // no row, even if it has history.
            if(!amountOfPlanesByRoute.ContainsKey(dictKey)) {
                continue;
            }
            int amountOfPlanes = amountOfPlanesByRoute[dictKey];

            var stat = new StatsRouteData();
            stat.startAirport = connection.StartKey;
            stat.endAirport = connection.DestinationKey;
            stat.numberOfPlanes = amountOfPlanes;
            stat.occupancy = Mathf.RoundToInt(averages.occupancy * 100f);
            stat.income = Mathf.RoundToInt(averages.income);
            stat.fuelCost = Mathf.RoundToInt(averages.fuelCost);
            stat.repairsCost = Mathf.RoundToInt(averages.maintenanceCost);
            stat.delaysCost = Mathf.RoundToInt(averages.penaltyCost);
            stat.compensationCost = Mathf.RoundToInt(averages.leavingPassengersCost);
            stat.profit = stat.income - (stat.fuelCost + stat.repairsCost + stat.delaysCost + stat.compensationCost);
            stats.Add(stat);
        }

        StatsSorter.HandleRouteSorting(StatsContent.ALPHABET, ref stats, true);

        return stats;
    }

    /// <summary>
    /// Sums each flight's figures, then divides every sum by the number of flights, so the caller
    /// must pass a non-empty list. With needOccupancy, each flight adds its passengers divided by
    /// its plane type's capacity. For example, 90 of 120 seats adds 0.75, and two flights adding
    /// 0.75 and 0.5 average to (0.75 + 0.5) / 2 = 0.625.
    /// </summary>
    private static AverageFlightData GetAveragesFromFlightData(List<FlightData> history, bool needOccupancy = false) {
        AverageFlightData averages = new AverageFlightData();
        float count = history.Count;
        foreach(FlightData fd in history) {
            averages.amountOfPassengers += fd.amountOfPassengers;
            averages.income += fd.income;
            averages.fuelCost += fd.fuelCost;
            averages.maintenanceCost += fd.maintenanceCost;
            averages.penaltyCost += fd.penaltyCost;
            averages.leavingPassengersCost += fd.leavingPassengersCost;
            if(needOccupancy) {
                AirplaneSharedInfo plane = AMCore.Instance.libraries.sharedInfo.AirplanesSharedInfo.Find(item => item.Key == fd.airplaneKey);
                if(plane == null) {
                    // A flight whose plane type is not found adds nothing to occupancy, but it
                    // still counts in the divisor below. Its other sums have already been added.
                    continue;
                }
                averages.occupancy += (float)fd.amountOfPassengers / (float)plane.Capacity;
            }
        }
        averages.amountOfPassengers /= count;
        averages.income /= count;
        averages.fuelCost /= count;
        averages.maintenanceCost /= count;
        averages.penaltyCost /= count;
        averages.leavingPassengersCost /= count;
        averages.occupancy /= count;
        return averages;
    }

    private static string ConvertConnectionToDictonaryKey(string start, string end) {
        // The key depends on direction: A to B and B to A give different strings, so each
        // direction is stored on its own.
        return start + " - " + end;
    }

    /// <summary>
    /// Counts how many times planes fly each leg between neighbouring destinations, in both
    /// directions. For keys [A, B, C], the entries A - B, B - A, B - C and C - B each gain 1. A leg
    /// that repeats in a plane's list counts once per occurrence, and a plane with fewer than two
    /// destinations adds nothing.
    /// </summary>
    private static Dictionary<string, int> GetNumberOfPlanesByConnection() {
        var planesDict = new Dictionary<string, int>();
        List<AirplaneWO> planes = AMCore.Instance.worldData.airplanes;
        foreach(AirplaneWO plane in planes) {
            if(plane.DestinationKeys.Count > 1) {
                for(int i = 0, n = plane.DestinationKeys.Count - 1; i < n; i++) {
                    string start = plane.DestinationKeys[i];
                    string end = plane.DestinationKeys[i + 1];
                    string dictKey1 = ConvertConnectionToDictonaryKey(start, end);
                    string dictKey2 = ConvertConnectionToDictonaryKey(end, start);
                    if(planesDict.ContainsKey(dictKey1)) {
                        planesDict[dictKey1]++;
                    } else {
                        planesDict.Add(dictKey1, 1);
                    }
                    if(planesDict.ContainsKey(dictKey2)) {
                        planesDict[dictKey2]++;
                    } else {
                        planesDict.Add(dictKey2, 1);
                    }
                }
            }
        }
        return planesDict;
    }
}
