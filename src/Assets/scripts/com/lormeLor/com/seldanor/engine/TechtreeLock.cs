/*
 * Holds an entity type, a count limit, an airport key and a running count. TechtreeManager uses it
 * both for allowed-build quotas and for tracking sold buildings.
 */
using UnityEngine;


public class TechtreeLock {

    public AirportEntityType building;
    public int maxNumber;
    public string airport;
    public int currentNumber;

    public TechtreeLock(AirportEntityType toLockBuildings, int maxNumberToBuild = int.MaxValue, string airportNames = "")
    {
        building = toLockBuildings;
        maxNumber = maxNumberToBuild;
        airport = airportNames;
        currentNumber = 0;
    }
}
