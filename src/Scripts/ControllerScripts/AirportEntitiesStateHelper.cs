using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps the buildings of the airports (entities, terminals, gates) whole: parent keys and terminals, orphaned upgrades,
/// gates bound to connections that are gone, and whether the routes of removed gates can move to other gates.
/// </summary>
public static class AirportEntitiesStateHelper
{
    /// <summary>
    /// Can the routes of this gate (or of all gates of this terminal) move to other free gates of the same airport
    /// when it is removed? (AirportEntityController.RemoveGateWO migrates them, otherwise the routes are removed.)
    /// </summary>
    public static bool CheckIfGateMigrationIsPossible(AirportEntityWO airportEntity)
    {
        // Any other kind of building leaves no gates, so routesToMove stays 0 and the answer is
        // true.
        if (airportEntity == null) return false;

        AirportWO airport = airportEntity.ParentAirport;
        if (airport == null || airport.Terminals == null) return false;

        // The gates that go and the routes that need a new gate
        List<GateWO> leavingGates = new List<GateWO>();
        if (airportEntity is GateWO)
        {
            leavingGates.Add(airportEntity as GateWO);
        }
        else if (airportEntity is TerminalWO)
        {
            // A terminal takes all its gates with it, so every bound route among them needs a gate
            // elsewhere.
            leavingGates.AddRange((airportEntity as TerminalWO).Gates);
        }

        int routesToMove = 0;
        foreach (GateWO gate in leavingGates)
        {
            if (!string.IsNullOrEmpty(gate.DestinationKey)) routesToMove++;
        }

        int freeGates = 0;
        foreach (TerminalWO terminal in airport.Terminals)
        {
            foreach (GateWO gate in terminal.Gates)
            {
                // Gates that leave are not counted as free, even when unbound, because they go
                // away too.
                if (string.IsNullOrEmpty(gate.DestinationKey) && !leavingGates.Contains(gate)) freeGates++;
            }
        }

        // Equal counts are enough. Example: a terminal with 3 gates, 2 of them bound, and 1 free
        // gate elsewhere gives 1 >= 2, so false.
        return freeGates >= routesToMove;
    }

    /// <summary>
    /// Every entity, terminal and gate gets the key of the airport that holds it.
    /// </summary>
    public static void FixAirportEntityParentKeys()
    {
        WorldData worldData = AMCore.Instance.worldData;
        if (worldData == null || worldData.airports == null) return;

        int fixes = 0;
        foreach (AirportWO airport in worldData.airports)
        {
            // An airport missing either list is skipped whole, so its terminals and gates keep
            // their keys.
            if (airport.Entities == null || airport.Terminals == null) continue;

            foreach (AirportEntityWO entity in airport.Entities)
            {
                if (entity != null && entity.ParentAirportKey != airport.Key) { entity.ParentAirportKey = airport.Key; fixes++; }
            }

            foreach (TerminalWO terminal in airport.Terminals)
            {
                if (terminal.ParentAirportKey != airport.Key) { terminal.ParentAirportKey = airport.Key; fixes++; }

                if (terminal.Gates == null) continue;

                foreach (GateWO gate in terminal.Gates)
                {
                    if (gate.ParentAirportKey != airport.Key) { gate.ParentAirportKey = airport.Key; fixes++; }
                }
            }
        }

        LogFixes("FixAirportEntityParentKeys", fixes);
    }

    /// <summary>
    /// Every gate gets the ID of the terminal that holds it.
    /// </summary>
    public static void FixGateParentTerminals()
    {
        WorldData worldData = AMCore.Instance.worldData;
        if (worldData == null || worldData.airports == null) return;

        int fixes = 0;
        foreach (AirportWO airport in worldData.airports)
        {
            if (airport.Terminals == null) continue;

            foreach (TerminalWO terminal in airport.Terminals)
            {
                if (terminal.Gates == null) continue;

                foreach (GateWO gate in terminal.Gates)
                {
                    if (gate.ParentTerminalID != terminal.ID) { gate.ParentTerminalID = terminal.ID; fixes++; }
                }
            }
        }

        LogFixes("FixGateParentTerminals", fixes);
    }

    /// <summary>
    /// Removes upgrades (buildings that are no main building) whose area has no main building anymore.
    /// </summary>
    public static void FixOrphanedUpgrades()
    {
        WorldData worldData = AMCore.Instance.worldData;
        if (worldData == null || worldData.airports == null) return;

        AirportEntityController entityController = AMCore.Instance.controllers != null ? AMCore.Instance.controllers.airportEntities : null;

        int fixes = 0;
        foreach (AirportWO airport in worldData.airports)
        {
            // Areas that have a main building (terminals are the main buildings of terminal areas)
            List<string> mainAreas = new List<string>();
            foreach (AirportEntityWO entity in airport.Entities)
            {
                if (entity.mySharedInfo != null && entity.mySharedInfo.isMainBuilding) mainAreas.Add(entity.myData.areaName);
            }
            foreach (TerminalWO terminal in airport.Terminals)
            {
                if (terminal.myData != null) mainAreas.Add(terminal.myData.areaName);
            }

            // Walks backwards so removing index i leaves the indices still to visit unchanged.
            for (int i = airport.Entities.Count; --i > -1;)
            {
                AirportEntityWO entity = airport.Entities[i];
                if (entity.mySharedInfo == null || entity.mySharedInfo.isMainBuilding) continue;
                if (mainAreas.Contains(entity.myData.areaName)) continue;

                if (DebugMaster.LOGS_LEVEL >= 3) Debug.Log("FixOrphanedUpgrades: removed " + entity.myData.airportEntityType + " in " + entity.myData.areaName + " of " + airport.Key);

                if (entityController != null)
                {
                    entityController.RemoveAirportEntityWO(entity);
                }
                else
                {
                    airport.Entities.RemoveAt(i);
                    entity.Dispose();
                }
                fixes++;
            }
            // Set for every airport, even when nothing was removed.
            airport.entitiesUpToDate = false;
        }

        LogFixes("FixOrphanedUpgrades", fixes);
    }

    /// <summary>
    /// Repairs the buildings (after loading, before saving): parent keys and terminals, passenger queues,
    /// buildings without data or of an unknown type, and gates bound to a destination the airport has no connection to (or twice).
    /// </summary>
    public static void PerformStatemachineMaintenance()
    {
        WorldData worldData = AMCore.Instance.worldData;
        if (worldData == null || worldData.airports == null) return;

        // Keys and terminal IDs are fixed first, so the checks below see gates already bound to
        // their holders.
        FixAirportEntityParentKeys();
        FixGateParentTerminals();

        // Without the shared info library an entity cannot be judged by type, so only entities
        // without data are removed then.
        bool canCheckTypes = AMCore.Instance.libraries != null && AMCore.Instance.libraries.sharedInfo != null;

        int fixes = 0;
        foreach (AirportWO airport in worldData.airports)
        {
            if (airport.Entities == null || airport.Terminals == null) continue;

            // Backwards for the same reason as in FixOrphanedUpgrades: RemoveAt(i) does not shift
            // the entities still to check.
            for (int i = airport.Entities.Count; --i > -1;)
            {
                AirportEntityWO entity = airport.Entities[i];
                if (entity == null || entity.myData == null || (canCheckTypes && entity.mySharedInfo == null))
                {
                    if (DebugMaster.LOGS_LEVEL >= 1) Debug.LogError("AirportEntitiesStateHelper: removed a building without data or of an unknown type from " + airport.Key);
                    airport.Entities.RemoveAt(i);
                    fixes++;
                }
            }

            // Shared by all terminals of the airport: the first gate in terminal and gate order
            // keeps a destination, and every later gate with it is released.
            List<string> boundDestinations = new List<string>();
            foreach (TerminalWO terminal in airport.Terminals)
            {
                // Made before the gates are checked, so no terminal or gate is left with a null
                // queue.
                if (terminal.terminalPassengers == null) { terminal.terminalPassengers = new PassengersQueue(); fixes++; }
                if (terminal.Gates == null) { terminal.Gates = new List<GateWO>(); fixes++; }

                foreach (GateWO gate in terminal.Gates)
                {
                    // Needed before the release below, which calls Clear on this queue.
                    if (gate.gatePassengers == null) { gate.gatePassengers = new PassengersQueue(); fixes++; }

                    if (string.IsNullOrEmpty(gate.DestinationKey)) continue;

                    if (airport.GetConnectionByDestinationKey(gate.DestinationKey) == null || boundDestinations.Contains(gate.DestinationKey))
                    {
                        if (DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("AirportEntitiesStateHelper: released gate " + gate.ID + " of " + airport.Key + " (destination " + gate.DestinationKey + ")");
                        gate.DestinationKey = null;
                        // The passengers waiting at the gate go with the destination; a released
                        // gate starts empty.
                        gate.gatePassengers.Clear(true);
                        fixes++;
                    }
                    else
                    {
                        boundDestinations.Add(gate.DestinationKey);
                    }
                }
            }
            airport.entitiesUpToDate = false;
        }

        LogFixes("AirportEntitiesStateHelper.PerformStatemachineMaintenance", fixes);
    }

    private static void LogFixes(string what, int fixes)
    {
        if (fixes > 0)
        {
            if (DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning(what + ": " + fixes + " fixes");
        }
        else
        {
            if (DebugMaster.LOGS_LEVEL >= 3) Debug.Log(what + ": nothing to fix");
        }
    }
}
