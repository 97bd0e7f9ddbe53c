using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The rules of the passenger statemachine that PassengersController runs: where a passenger goes inside an airport
/// (terminal and gate of its destination), where a transfer passenger flies on to, and the repair of the passenger data.
/// Called from the passenger update thread: no Unity API in here except logging.
/// </summary>
public static class PassengersStateHelper
{
    // UnityEngine.Random is main thread only
    private static System.Random randomEngine = new System.Random();

    #region Validation

    /// <summary>
    /// Checks a passenger before its state update. Disposed passengers count as expired; passengers without airport or parent
    /// (their airport, gate or airplane is gone) as critical. Both are skipped, PerformStatemachineMaintenance cleans them up.
    /// </summary>
    public static bool PreValidatePassenger(PassengerWO passenger, ref int critical, ref int expired)
    {
        if (passenger == null)
        {
            critical++;
            return false;
        }

        if (passenger.isDisposed)
        {
            expired++;
            return false;
        }

        if (passenger.CurrentAirport == null || passenger.Parent == null || passenger.Parent.isDisposed)
        {
            critical++;
            return false;
        }

        return true;
    }

    #endregion

    #region Destinations

    /// <summary>
    /// The terminal of the current airport that has the gate of the passenger's destination, or null.
    /// </summary>
    public static TerminalWO FindDestinationTerminal(PassengerWO passenger)
    {
        AirportWO airport = passenger.CurrentAirport;
        if (airport == null || airport.Terminals == null || string.IsNullOrEmpty(passenger.DestinationKey)) return null;

        foreach (TerminalWO terminal in airport.Terminals)
        {
            if (terminal.Gates.Exists(item => item.DestinationKey == passenger.DestinationKey))
            {
                return terminal;
            }
        }
        return null;
    }

    /// <summary>
    /// The gate of the passenger's destination: in the terminal the passenger is in, else anywhere in the current airport. Null if there is none.
    /// </summary>
    public static GateWO FindDestinationGate(PassengerWO passenger)
    {
        if (string.IsNullOrEmpty(passenger.DestinationKey)) return null;

        TerminalWO terminal = passenger.Parent as TerminalWO;
        if (terminal != null && terminal.Gates != null)
        {
            GateWO gate = terminal.Gates.Find(item => item.DestinationKey == passenger.DestinationKey);
            if (gate != null) return gate;
        }

        AirportWO airport = passenger.CurrentAirport;
        return airport != null ? airport.GetGateByDestinationKey(passenger.DestinationKey) : null;
    }

    /// <summary>
    /// Where a transfer passenger flies on to from the airport it just arrived at: one of the open connections of that airport
    /// to an airport it hasn't visited, picked at random in proportion to the popularity of the connection. Null if there is none.
    /// </summary>
    public static string GetTransferDestination(PassengerWO passenger)
    {
        AirportWO airport = passenger.CurrentAirport;
        if (airport == null || airport.Connections == null) return null;

        List<ConnectionData> candidates = new List<ConnectionData>();
        int totalPoints = 0;
        foreach (ConnectionData connection in airport.Connections)
        {
            if (connection == null || connection.activityLocked) continue;
            if (connection.DestinationKey == passenger.CurrentAirportKey) continue;
            if (passenger.VisitedAirports != null && passenger.VisitedAirports.Contains(connection.DestinationKey)) continue;
            if (airport.GetGateByDestinationKey(connection.DestinationKey) == null) continue;

            candidates.Add(connection);
            totalPoints += Mathf.Max(1, connection.PopularityPoints);
        }

        if (candidates.Count == 0) return null;

        int pick;
        lock (randomEngine)
        {
            pick = randomEngine.Next(totalPoints);
        }

        foreach (ConnectionData connection in candidates)
        {
            pick -= Mathf.Max(1, connection.PopularityPoints);
            if (pick < 0)
            {
                return connection.DestinationKey;
            }
        }
        return candidates[candidates.Count - 1].DestinationKey;
    }

    /// <summary>
    /// Passengers on board follow the airplane: they take over its state position and duration.
    /// </summary>
    public static void CopyStateFromParentAirplane(PassengerWO passenger)
    {
        AirplaneWO airplane = passenger.Parent as AirplaneWO;
        if (airplane == null)
        {
            if (DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("CopyStateFromParentAirplane: passenger " + passenger.ID + " in state " + passenger.State + " is not on an airplane");
            return;
        }

        passenger.StatePosition = airplane.StatePosition;
        passenger.StateDuration = airplane.StateDuration;
    }

    #endregion

    #region Statemachine maintenance

    /// <summary>
    /// Repairs the passenger data (after loading, before saving): removes disposed passengers and passengers whose parent is gone,
    /// puts every passenger in the queue of its parent, and takes passengers out of queues they don't belong to.
    /// </summary>
    public static void PerformStatemachineMaintenance()
    {
        WorldData worldData = AMCore.Instance.worldData;
        if (worldData == null) return;

        if (worldData.passengers == null)
        {
            worldData.passengers = new List<PassengerWO>();
        }

        int removed = 0;
        int requeued = 0;
        int dequeued = 0;

        lock (worldData.passengers)
        {
            List<PassengerWO> passengers = worldData.passengers;
            HashSet<PassengerWO> livingPassengers = new HashSet<PassengerWO>();

            for (int i = passengers.Count; --i > -1;)
            {
                PassengerWO passenger = passengers[i];
                if (passenger == null || passenger.isDisposed)
                {
                    passengers.RemoveAt(i);
                    removed++;
                    continue;
                }

                if (passenger.VisitedAirports == null)
                {
                    passenger.VisitedAirports = new List<string>();
                }

                WorldObject parent = passenger.Parent;
                IPassengersQueueWO container = parent as IPassengersQueueWO;
                PassengersQueue queue = (container != null && !parent.isDisposed) ? container.GetPassengersQueue() : null;
                if (queue == null)
                {
                    // orphaned: its airport, gate or airplane is gone
                    passengers.RemoveAt(i);
                    passenger.Dispose();
                    removed++;
                    continue;
                }

                lock (queue)
                {
                    if (!queue.GetList().Contains(passenger))
                    {
                        queue.Add(passenger);
                        requeued++;
                    }
                }
                livingPassengers.Add(passenger);
            }

            foreach (IPassengersQueueWO container in worldData.GetAllPassengersQueueWorldObjects())
            {
                PassengersQueue queue = container.GetPassengersQueue();
                if (queue == null) continue;

                lock (queue)
                {
                    List<PassengerWO> list = queue.GetList();
                    for (int j = list.Count; --j > -1;)
                    {
                        PassengerWO passenger = list[j];
                        if (passenger == null || !livingPassengers.Contains(passenger) || !ReferenceEquals(passenger.Parent, container))
                        {
                            list.RemoveAt(j);
                            dequeued++;
                        }
                    }
                }
            }
        }

        if (removed + requeued + dequeued > 0)
        {
            if (DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("PassengersStateHelper.PerformStatemachineMaintenance: removed " + removed + ", requeued " + requeued + ", dequeued " + dequeued);
        }
        else
        {
            if (DebugMaster.LOGS_LEVEL >= 3) Debug.Log("PassengersStateHelper.PerformStatemachineMaintenance: all passengers ok");
        }
    }

    #endregion
}
