/*
 * Editor context-menu helpers that spawn a batch of passengers for every connection of every
 * airport and that remove all passengers.
 */
using UnityEngine;

public class PassengerStressTester : MonoBehaviour
{	
    /// <summary>
    /// For example, the default of 50 with 12 connections in the world spawns 600 passengers.
    /// </summary>
    public int AmountOfPassengersPerConnection = 50;
	
    [ContextMenu("Add lots of passengers to Existing connections")]
    public void AddLotsOfPassengersToExistingConnections()
    {
        WorldData worldData = AMCore.Instance.worldData;

        foreach (AirportWO airportWO in worldData.airports)
        {
            foreach (var conn in airportWO.Connections)
            {
                // Passengers appear at the origin airport, headed for the connection's
                // destination, using the pioneer-era unit size whatever the current era.
                AMCore.Instance.controllers.passengers.SpawnPassengersAtAirport(AmountOfPassengersPerConnection, conn.DestinationKey, airportWO, 0f, false, AMCore.Instance.settings.waveGenerator.UnitSizePioneers);
            }
        }
    }


    [ContextMenu("Remove all Passengers")]
	public void RemoveAllPassengers()
    {
        WorldData worldData = AMCore.Instance.worldData;
        // Removal runs over a snapshot array, so changes to worldData.passengers don't affect the
        // loop.
        PassengerWO[] passengers = worldData.passengers.ToArray();

        foreach (PassengerWO wo in passengers)
        {
            AMCore.Instance.controllers.passengers.RemovePassengerWO(wo, false, false);
        }
    }
}
