/*
 * Plain data holders for the statistics screens. StatsData describes one column header, and each
 * of the other three classes carries one row of figures for an owned airport, a plane or a route,
 * filled in by StatsHelper.
 */
using System.Collections.Generic;

public class StatsData
{
    public string title;
    public string picPath;
    public int xPos;

    /// <summary>
    /// The arguments map in order to the header text key, the icon texture name and the column's x
    /// position.
    /// </summary>
    public StatsData(string header, string picture, int position)
    {
        title = header;
        picPath = picture;
        xPos = position;
    }
}

public class StatsAirportData {
    public string key;
    public int usedGates;
    public int totalGates;
    public int waitingPassengers;
    public LandingCapacityClassification landingCapacity;
    public int popularity;
    public LuxuryClassification luxury;
    public int income;
    public int repairCost;
    public int delayCost;
    public int compensationCost;
    public int profit;
    public int fuelCost;
}

public class StatsAirplanesData
{
    public int planeId;
    public string planeName;
    public string startAirport;
    /// <summary>
    /// Holds the plane's own DestinationKeys list by reference, not a copy.
    /// </summary>
    public List<string> route;
    public int occupancy;
    public int income;
    public int fuelCost;
    public int repairsCost;
    public int delaysCost;
    public int profit;
}

public class StatsRouteData
{
    public string startAirport;
    public string endAirport;
    public int numberOfPlanes;
    public int occupancy;
    public int income;
    public int fuelCost;
    public int repairsCost;
    public int delaysCost;
    public int compensationCost;
    public int profit;
}
