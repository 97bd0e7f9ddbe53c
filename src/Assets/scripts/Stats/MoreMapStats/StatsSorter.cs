/*
 * Reorders lists of airplane, airport and route statistics in place by one chosen column. Each of
 * the three public Handle methods maps a header string to one private helper for its row type.
 * That helper sorts the caller's list ascending by a single field, and the method then optionally
 * reverses the whole list to get descending order. The helpers share names across row types and
 * are told apart only by the list type they take, so overload resolution picks the matching one.
 * No state is kept between calls, and each call sorts the list it is given starting from that
 * list's current order.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Has only static members, so it is used without an instance and holds nothing between calls.
/// </summary>
public class StatsSorter
{
    //Airplane Sorting

    private static void SortOnRoute(ref List<StatsAirplanesData> airplanesData)
    {
        airplanesData.Sort(delegate (StatsAirplanesData x, StatsAirplanesData y)
        {
            // CompareTo returns negative, zero or positive, so x lands before y when its value is
            // smaller, which gives ascending order.
            return x.startAirport.CompareTo(y.startAirport);
        }
        );
    }

    /// <summary>
    /// Ascending by occupancy, so the least occupied airplanes come first unless the caller
    /// reverses.
    /// </summary>
    private static void SortOnOccupancy(ref List<StatsAirplanesData> airplanesData)
    {
        airplanesData.Sort(delegate (StatsAirplanesData x, StatsAirplanesData y)
        {
            return x.occupancy.CompareTo(y.occupancy);
        }
        );
    }

    private static void SortOnIncome(ref List<StatsAirplanesData> airplanesData)
    {
        airplanesData.Sort(delegate (StatsAirplanesData x, StatsAirplanesData y)
        {
            return x.income.CompareTo(y.income);
        }
        );
    }

    /// <summary>
    /// Ordered by fuelCost rather than fuel amount, so the "Fuel" header puts the cheapest-to-fuel
    /// airplanes first.
    /// </summary>
    private static void SortOnFuel(ref List<StatsAirplanesData> airplanesData)
    {
        airplanesData.Sort(delegate (StatsAirplanesData x, StatsAirplanesData y)
        {
            return x.fuelCost.CompareTo(y.fuelCost);
        }
        );
    }

    private static void SortOnRepair(ref List<StatsAirplanesData> airplanesData)
    {
        airplanesData.Sort(delegate (StatsAirplanesData x, StatsAirplanesData y)
        {
            return x.repairsCost.CompareTo(y.repairsCost);
        }
        );
    }

    private static void SortOnDelays(ref List<StatsAirplanesData> airplanesData)
    {
        airplanesData.Sort(delegate (StatsAirplanesData x, StatsAirplanesData y)
        {
            return x.delaysCost.CompareTo(y.delaysCost);
        }
        );
    }


    private static void SortOnProfit(ref List<StatsAirplanesData> airplanesData)
    {
        airplanesData.Sort(delegate (StatsAirplanesData x, StatsAirplanesData y)
        {
            return x.profit.CompareTo(y.profit);
        }
        );
    }

    /// <summary>
    /// Used for the "AtoZ" header and keyed on planeName, unlike "Route", which keys on
    /// startAirport.
    /// </summary>
    private static void SortOnAlphabet(ref List<StatsAirplanesData> airplanesData)
    {
        airplanesData.Sort(delegate (StatsAirplanesData x, StatsAirplanesData y)
        {
            return x.planeName.CompareTo(y.planeName);
        }
        );
    }

    //Airport Sorting
    private static void SortOnUsedGates(ref List<StatsAirportData> airportsData)
    {
        // Airport rows are sorted by usedGates, which is the field the "Gates" header selects.
        airportsData.Sort(delegate (StatsAirportData x, StatsAirportData y)
        {
            return x.usedGates.CompareTo(y.usedGates);
        }
        );
    }

    private static void SortOnTotalGates(ref List<StatsAirportData> airportsData)
    {
        airportsData.Sort(delegate (StatsAirportData x, StatsAirportData y)
        {
            return x.totalGates.CompareTo(y.totalGates);
        }
        );
    }

    private static void SortOnPassengers(ref List<StatsAirportData> airportsData)
    {
        // Ascending by waitingPassengers, so the airports with the fewest people waiting come
        // first.
        airportsData.Sort(delegate (StatsAirportData x, StatsAirportData y)
        {
            return x.waitingPassengers.CompareTo(y.waitingPassengers);
        }
        );
    }

    private static void SortOnCapacity(ref List<StatsAirportData> airportsData)
    {
        airportsData.Sort(delegate (StatsAirportData x, StatsAirportData y)
        {
            return x.landingCapacity.CompareTo(y.landingCapacity);
        }
        );
    }

    private static void SortOnPopularity(ref List<StatsAirportData> airportsData)
    {
        airportsData.Sort(delegate (StatsAirportData x, StatsAirportData y)
        {
            return x.popularity.CompareTo(y.popularity);
        }
        );
    }
    private static void SortOnLuxury(ref List<StatsAirportData> airportsData)
    {
        airportsData.Sort(delegate (StatsAirportData x, StatsAirportData y)
        {
            return x.luxury.CompareTo(y.luxury);
        }
        );
    }

    private static void SortOnIncome(ref List<StatsAirportData> airportsData)
    {
        airportsData.Sort(delegate (StatsAirportData x, StatsAirportData y)
        {
            return x.income.CompareTo(y.income);
        }
        );
    }

    /// <summary>
    /// Reads repairCost, singular, on airport rows, while airplane and route rows use repairsCost.
    /// Renaming one field does not rename the others.
    /// </summary>
    private static void SortOnRepair(ref List<StatsAirportData> airportsData)
    {
        airportsData.Sort(delegate (StatsAirportData x, StatsAirportData y)
        {
            return x.repairCost.CompareTo(y.repairCost);
        }
        );
    }

    private static void SortOnFuel(ref List<StatsAirportData> airportsData)
    {
        airportsData.Sort(delegate (StatsAirportData x, StatsAirportData y)
        {
            return x.fuelCost.CompareTo(y.fuelCost);
        }
        );
    }

    private static void SortOnDelays(ref List<StatsAirportData> airportsData)
    {
        airportsData.Sort(delegate (StatsAirportData x, StatsAirportData y)
        {
            // Airport rows name this field delayCost, while the airplane and route helpers read
            // delaysCost.
            return x.delayCost.CompareTo(y.delayCost);
        }
        );
    }

    private static void SortOnCompensation(ref List<StatsAirportData> airportsData)
    {
        airportsData.Sort(delegate (StatsAirportData x, StatsAirportData y)
        {
            return x.compensationCost.CompareTo(y.compensationCost);
        }
        );
    }

    private static void SortOnProfit(ref List<StatsAirportData> airportsData)
    {
        airportsData.Sort(delegate (StatsAirportData x, StatsAirportData y)
        {
            return x.profit.CompareTo(y.profit);
        }
        );
    }

    private static void SortOnAlphabet(ref List<StatsAirportData> airportsData)
    {
        airportsData.Sort(delegate (StatsAirportData x, StatsAirportData y)
        {
            // "AtoZ" for airports compares the key field, so the alphabetical order follows
            // whatever key holds, not a separate display name.
            return x.key.CompareTo(y.key);
        }
        );
    }

    /// <summary>
    /// Route helpers start here. Each one sorts route rows ascending by one field; this one sorts
    /// by numberOfPlanes, so routes with fewest planes come first.
    /// </summary>
    private static void SortOnPlanes(ref List<StatsRouteData> routesData)
    {
        routesData.Sort(delegate (StatsRouteData x, StatsRouteData y)
        {
            return x.numberOfPlanes.CompareTo(y.numberOfPlanes);
        }
        );
    }

    private static void SortOnOccupancy(ref List<StatsRouteData> routesData)
    {
        routesData.Sort(delegate (StatsRouteData x, StatsRouteData y)
        {
            return x.occupancy.CompareTo(y.occupancy);
        }
        );
    }

    private static void SortOnIncome(ref List<StatsRouteData> routesData)
    {
        routesData.Sort(delegate (StatsRouteData x, StatsRouteData y)
        {
            return x.income.CompareTo(y.income);
        }
        );
    }

    private static void SortOnFuel(ref List<StatsRouteData> routesData)
    {
        routesData.Sort(delegate (StatsRouteData x, StatsRouteData y)
        {
            return x.fuelCost.CompareTo(y.fuelCost);
        }
        );
    }

    private static void SortOnRepairs(ref List<StatsRouteData> routesData)
    {
        routesData.Sort(delegate (StatsRouteData x, StatsRouteData y)
        {
            return x.repairsCost.CompareTo(y.repairsCost);
        }
        );
    }

    private static void SortOnDelays(ref List<StatsRouteData> routesData)
    {
        routesData.Sort(delegate (StatsRouteData x, StatsRouteData y)
        {
            return x.delaysCost.CompareTo(y.delaysCost);
        }
        );
    }

    private static void SortOnCompensation(ref List<StatsRouteData> routesData)
    {
        routesData.Sort(delegate (StatsRouteData x, StatsRouteData y)
        {
            // Compensation exists for route and airport rows only; airplane rows have no such
            // sort.
            return x.compensationCost.CompareTo(y.compensationCost);
        }
        );
    }

    private static void SortOnProfit(ref List<StatsRouteData> routesData)
    {
        routesData.Sort(delegate (StatsRouteData x, StatsRouteData y)
        {
            return x.profit.CompareTo(y.profit);
        }
        );
    }

    private static void SortOnAlphabet(ref List<StatsRouteData> routesData)
    {
        routesData.Sort(delegate (StatsRouteData x, StatsRouteData y)
        {
            // For routes, "AtoZ" compares only startAirport. Routes that share a start airport are
            // not ordered further, and their relative order is unspecified because the sort is
            // unstable.
            return x.startAirport.CompareTo(y.startAirport);
        }
        );
    }


    /// <summary>
    /// Sorts route rows for the header the caller clicked. A switch on a string matches by exact
    /// ordinal equality, so "profit" or "AtoZ " with a trailing space matches no case, and a null
    /// header also falls through without throwing.
    /// </summary>
    public static void HandleRouteSorting(string statsHeader, ref List<StatsRouteData> routesData, bool reverse)
    {
        // Each case sorts ascending. Descending is only reached through the reverse step below,
        // never by a separate comparer.
        switch (statsHeader)
        {
            case "Planes":
                {
                    SortOnPlanes(ref routesData);
                    break;
                }
            case "Occupancy":
                {
                    SortOnOccupancy(ref routesData);
                    break;
                }
            case "Income":
                {
                    SortOnIncome(ref routesData);
                    break;
                }
            case "Fuel":
                {
                    SortOnFuel(ref routesData);
                    break;
                }
            case "Repairs":
                {
                    SortOnRepairs(ref routesData);
                    break;
                }
            case "Delays":
                {
                    SortOnDelays(ref routesData);
                    break;
                }
            case "Compensation":
                {
                    SortOnCompensation(ref routesData);
                    break;
                }
            case "Profit":
                {
                    SortOnProfit(ref routesData);
                    break;
                }
            case "AtoZ":
                {
                    SortOnAlphabet(ref routesData);
                    break;
                }
        }

        // Reversal runs even when no case matched, so an unknown header with reverse true just
        // flips the list's existing order. For example, incomes 30, 10, 20 sort to 10, 20, 30, and
        // reverse gives 30, 20, 10.
        if (reverse)
        {
            routesData.Reverse();
        }
    }

    /// <summary>
    /// Sorts airplane rows. "Route" and "AtoZ" use different keys, startAirport and planeName. A
    /// "Compensation" header matches no case here, so the list keeps its prior order apart from the
    /// optional reversal.
    /// </summary>
    public static void HandleAirplaneSorting(string statsHeader, ref List<StatsAirplanesData> airplanesData, bool reverse)
    {
        switch (statsHeader)
        {
            // Airplanes are grouped by departure airport only. The destination plays no part in
            // the order.
            case "Route":
                {
                    SortOnRoute(ref airplanesData);
                    break;
                }
            case "Occupancy":
                {
                    SortOnOccupancy(ref airplanesData);
                    break;
                }
            case "Income":
                {
                    SortOnIncome(ref airplanesData);
                    break;
                }
            case "Fuel":
                {
                    SortOnFuel(ref airplanesData);
                    break;
                }
            case "Repairs":
                {
                    SortOnRepair(ref airplanesData);
                    break;
                }
            case "Delays":
                {
                    SortOnDelays(ref airplanesData);
                    break;
                }
            case "Profit":
                {
                    SortOnProfit(ref airplanesData);
                    break;
                }
            case "AtoZ":
                {
                    SortOnAlphabet(ref airplanesData);
                    break;
                }
        }

        // Reversing the finished ascending list gives descending order in one linear pass. Because
        // the sort was unstable, equal rows have no guaranteed order either way.
        if(reverse)
        {
            airplanesData.Reverse();
        }
    }

    /// <summary>
    /// Sorts airport rows. "Gates" maps to usedGates; no header string here selects the totalGates
    /// sort.
    /// </summary>
    public static void HandleAirportSorting(string statsHeader, ref List<StatsAirportData> airportsData, bool reverse)
    {
        switch (statsHeader)
        {
            // The header text is matched case-sensitively, so the caller must pass "Gates" exactly
            // as written.
            case "Gates":
                {
                    SortOnUsedGates(ref airportsData);
                    break;
                }
            case "Passengers":
                {
                    SortOnPassengers(ref airportsData);
                    break;
                }
            case "Capacity":
                {
                    SortOnCapacity(ref airportsData);
                    break;
                }
            case "Popularity":
                {
                    SortOnPopularity(ref airportsData);
                    break;
                }
            case "Luxury":
                {
                    SortOnLuxury(ref airportsData);
                    break;
                }
            case "Income":
                {
                    SortOnIncome(ref airportsData);
                    break;
                }
            case "Repairs":
                {
                    SortOnRepair(ref airportsData);
                    break;
                }
            case "Fuel":
                {
                    SortOnFuel(ref airportsData);
                    break;
                }
            case "Delays":
                {
                    SortOnDelays(ref airportsData);
                    break;
                }
            case "Compensation":
                {
                    SortOnCompensation(ref airportsData);
                    break;
                }
            case "Profit":
                {
                    SortOnProfit(ref airportsData);
                    break;
                }
            // Alphabetical order for airports follows the key field through its CompareTo.
            case "AtoZ":
                {
                    SortOnAlphabet(ref airportsData);
                    break;
                }
        }

        // Applied after whichever sort ran, or after none. Calling twice with reverse true and the
        // same header gives the same descending result each time, because every call sorts afresh
        // before reversing.
        if (reverse)
        {
            airportsData.Reverse();
        }
    }
}
