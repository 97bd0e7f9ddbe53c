/*
 * Holds the column layout of the three statistics tabs. Each tab has a fixed static list of
 * StatsData entries, and each entry gives a column's header key, the texture name of its icon and
 * its horizontal pixel position. GetStatsDataByStatsTab hands a view the list that matches the tab
 * it shows. The string constants also serve as column identifiers, so the same key can be passed
 * to sorting code such as StatsSorter.
 */
using System.Collections.Generic;

public class StatsContent
{
    //Common fields
    public const string ALPHABET = "AtoZ";
    public const string PLANES = "Planes";			//Planes
    public const string OCCUPANCY = "Occupancy";		//Seats
    public const string INCOME = "Income";			//Income
    public const string FUEL = "Fuel";				//Fuel-cost
    public const string REPAIRS = "Repairs";			//Fuel-repaircost
    public const string DELAYS = "Delays";			//Delay
    public const string COMPENSATION = "Compensation";	        //Leaving passengers
    public const string PROFIT = "Profit";

    //route exclusive
    public const string ROUTE = "Route";

    //airport exclusive
    public const string GATES = "Gates";			//Gates/total gates
    public const string PASSENGERS = "Passengers";	//Waiting passengers
    public const string CAPACITY = "Capacity";		//Maximum airplane size
    public const string POPULARITY = "Popularity";	//Calculated popularity
    public const string LUXURY = "Luxury";			//Luxury class

    /// <summary>
    /// Column layout for the route tab. The x positions rise from 25 to 725 in list order, so the
    /// entries run left to right.
    /// </summary>
    private static List<StatsData> route = new List<StatsData>()
    {
        new StatsData(StatsContent.ALPHABET, "stats_ABC", 25),
        new StatsData(StatsContent.PLANES, "stats_airplanes", 125),
        new StatsData(StatsContent.OCCUPANCY, "stats_seats", 200),
        new StatsData(StatsContent.INCOME, "stats_income", 300),
        new StatsData(StatsContent.FUEL, "stats_fuel", 400),
        new StatsData(StatsContent.REPAIRS, "stats_repair", 475),
        new StatsData(StatsContent.DELAYS, "stats_delay", 550),
        new StatsData(StatsContent.COMPENSATION, "stats_angry", 625),
        new StatsData(StatsContent.PROFIT, "stats_profit", 725)
    };

    /// <summary>
    /// Column layout for the fleet tab. It has a ROUTE column where the route tab has the plane
    /// count, and it has no compensation column.
    /// </summary>
    private static List<StatsData> fleet = new List<StatsData>()
    {
        new StatsData(StatsContent.ALPHABET, "stats_ABC", 50),
        new StatsData(StatsContent.ROUTE, "stats_connection", 200),
        new StatsData(StatsContent.OCCUPANCY, "stats_seats", 275),
        new StatsData(StatsContent.INCOME, "stats_income", 375),
        new StatsData(StatsContent.FUEL, "stats_fuel", 475),
        new StatsData(StatsContent.REPAIRS, "stats_repair", 550),
        new StatsData(StatsContent.DELAYS, "stats_delay", 625),
        new StatsData(StatsContent.PROFIT, "stats_profit", 725)
    };

    /// <summary>
    /// Column layout for the airport tab. With eleven entries this row reaches x 915, further right
    /// than the other two tabs.
    /// </summary>
    private static List<StatsData> airport = new List<StatsData>()
    {
        new StatsData(StatsContent.ALPHABET, "stats_ABC", 110),
        new StatsData(StatsContent.PASSENGERS, "stats_passengers", 180),
        new StatsData(StatsContent.CAPACITY, "stats_capacity", 270),
        new StatsData(StatsContent.POPULARITY, "stats_favorite", 345),
        new StatsData(StatsContent.LUXURY, "stats_luxary", 420),
        new StatsData(StatsContent.INCOME, "stats_income", 510),
        new StatsData(StatsContent.FUEL, "stats_fuel", 600),
        new StatsData(StatsContent.REPAIRS, "stats_repair", 675),
        new StatsData(StatsContent.DELAYS, "stats_delay", 750),
        new StatsData(StatsContent.COMPENSATION, "stats_angry", 825),
        new StatsData(StatsContent.PROFIT, "stats_profit", 915)
    };

    /// <summary>
    /// Returns the shared static list itself, not a copy, so a change made by one caller shows up
    /// for every later caller of the same tab. Any tab value other than the three handled here
    /// yields null.
    /// </summary>
    public static List<StatsData> GetStatsDataByStatsTab(StatsTab tab)
    {
        switch (tab)
        {
            case StatsTab.airport:
                return airport;
            case StatsTab.fleet:
                return fleet;
            case StatsTab.route:
                return route;
            default:
                return null;
        }
    }
}
