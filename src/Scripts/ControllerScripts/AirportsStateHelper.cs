using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps the airport data whole for AirportsController and the airplane/passenger statemachines (after loading, before saving).
/// </summary>
public static class AirportsStateHelper
{
    /// <summary>
    /// Repairs the airports: every collection and the wave generator data exist, the landing slot queues only hold living airplanes,
    /// connections lead to existing airports and each has its gate (a free gate is bound if its gate is gone,
    /// the connection is removed if there is none).
    /// </summary>
    public static void PerformStatemachineMaintenance()
    {
        WorldData worldData = AMCore.Instance.worldData;
        if (worldData == null || worldData.airports == null) return;

        int fixes = 0;
        List<ConnectionData> connectionsWithoutGate = new List<ConnectionData>();

        foreach (AirportWO airport in worldData.airports)
        {
            if (airport == null) continue;

            if (airport.Connections == null) { airport.Connections = new List<ConnectionData>(); fixes++; }
            if (airport.Entities == null) { airport.Entities = new List<AirportEntityWO>(); fixes++; }
            if (airport.Terminals == null) { airport.Terminals = new List<TerminalWO>(); fixes++; }
            if (airport.airportAirplanes == null) { airport.airportAirplanes = new AirplanesQueue(); fixes++; }
            if (airport.airportPassengers == null) { airport.airportPassengers = new PassengersQueue(); fixes++; }
            if (airport.waveData == null) { airport.waveData = new PassengersWaveData(); fixes++; }
            if (airport.TypesRemovedByEvent == null) { airport.TypesRemovedByEvent = new List<AirportEntityType>(); fixes++; }

            // Landing slots are only taken by living airplanes
            AirplanesQueue airplanesQueue = airport.airportAirplanes;
            for (int i = airplanesQueue.Count; --i > -1;)
            {
                AirplaneWO airplane = airplanesQueue[i];
                if (airplane == null || airplane.isDisposed || !worldData.airplanes.Contains(airplane))
                {
                    airplanesQueue.RemoveAt(i);
                    fixes++;
                }
            }

            // Connections
            for (int i = airport.Connections.Count; --i > -1;)
            {
                ConnectionData connection = airport.Connections[i];
                if (connection == null || worldData.GetAirportByKey(connection.DestinationKey) == null)
                {
                    if (DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("AirportsStateHelper: removed connection of " + airport.Key + " to a missing airport");
                    airport.Connections.RemoveAt(i);
                    fixes++;
                    continue;
                }

                connection.StartKey = airport.Key;
                connection.ClearRelations();

                if (airport.GetGateByDestinationKey(connection.DestinationKey) == null)
                {
                    GateWO freeGate = airport.GetAvailableGate();
                    if (freeGate != null)
                    {
                        freeGate.DestinationKey = connection.DestinationKey;
                        if (DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("AirportsStateHelper: bound gate " + freeGate.ID + " of " + airport.Key + " to " + connection.DestinationKey);
                    }
                    else
                    {
                        connectionsWithoutGate.Add(connection);
                    }
                    fixes++;
                }
            }
        }

        // A connection without a gate can't hold passengers: remove the route (both ways)
        AirportsController airportsController = AMCore.Instance.controllers != null ? AMCore.Instance.controllers.airports : null;
        foreach (ConnectionData connection in connectionsWithoutGate)
        {
            if (DebugMaster.LOGS_LEVEL >= 1) Debug.LogError("AirportsStateHelper: no gate for connection " + connection.StartKey + " - " + connection.DestinationKey);

            if (airportsController != null)
            {
                airportsController.RemoveConnections(connection.StartKey, connection.DestinationKey, false);
            }

            // Without the way back the controller leaves it: take it out here
            AirportWO startAirport = worldData.GetAirportByKey(connection.StartKey);
            if (startAirport != null && startAirport.Connections.Contains(connection))
            {
                startAirport.Connections.Remove(connection);
                connection.Dispose();
            }
        }

        if (fixes > 0)
        {
            if (DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("AirportsStateHelper.PerformStatemachineMaintenance: " + fixes + " fixes");
        }
        else
        {
            if (DebugMaster.LOGS_LEVEL >= 3) Debug.Log("AirportsStateHelper.PerformStatemachineMaintenance: all airports ok");
        }
    }
}
