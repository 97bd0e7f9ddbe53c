using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Helpers for world objects: their components in the scene, sorting, and merging a loaded savegame into the world.
/// </summary>
public static class WorldObjectHelper
{
    /// <summary>
    /// The component T of a (pooled or instantiated) GameObject, placed under parent.
    /// A component already on the object or its children is reused; otherwise one is added if addIfMissing.
    /// </summary>
    public static T FromObject<T>(GameObject gameObject, Transform parent, bool addIfMissing) where T : Component
    {
        if (gameObject == null)
        {
            if (DebugMaster.LOGS_LEVEL >= 1) Debug.LogError("WorldObjectHelper.FromObject ERROR: no GameObject for " + typeof(T).Name);
            return null;
        }

        T component = gameObject.GetComponentInChildren<T>();
        if (component == null && addIfMissing)
        {
            component = gameObject.AddComponent<T>();
        }

        if (parent != null)
        {
            gameObject.transform.parent = parent;
        }

        return component;
    }

    /// <summary>
    /// Returns a Dictionary with one List of PassengerWO for each PassengerState, all the passengers sorted in their List.
    /// </summary>
    public static Dictionary<PassengerState, List<PassengerWO>> GetSortedList(List<PassengerWO> passengers)
    {
        Dictionary<PassengerState, List<PassengerWO>> retList = new Dictionary<PassengerState, List<PassengerWO>>();

        foreach (PassengerState state in Enum.GetValues(typeof(PassengerState)))
        {
            retList.Add(state, new List<PassengerWO>());
        }

        if (passengers != null)
        {
            foreach (PassengerWO passenger in passengers)
            {
                if (passenger != null)
                {
                    retList[passenger.State].Add(passenger);
                }
            }
        }

        return retList;
    }

    /// <summary>
    /// Merges a loaded savegame into the world of the scene. The airports of the scene keep what the designers set
    /// (names, positions, prices, ...); they take the player's state from the saved airport with the same key:
    /// ID, ownership, weather, lockdowns, connections, buildings, landing slot and passenger queues, wave generator.
    /// The airports' own fields marked [Savable] but not [Editable] are the player's state; of the [Editable] ones only Owned.
    /// The airplanes and passengers are the player's: they come from the savegame as they are.
    /// Saved airports the scene doesn't have anymore are dropped.
    /// </summary>
    public static void MergeWorldData(WorldData savedWorldData, WorldData targetWorldData)
    {
        if (savedWorldData == null || targetWorldData == null)
        {
            if (DebugMaster.LOGS_LEVEL >= 1) Debug.LogError("MergeWorldData ERROR: savedWorldData: " + savedWorldData + ", targetWorldData: " + targetWorldData);
            return;
        }

        if (targetWorldData.airports == null)
        {
            targetWorldData.airports = new List<AirportWO>();
        }

        int merged = 0;
        if (savedWorldData.airports != null)
        {
            foreach (AirportWO savedAirport in savedWorldData.airports)
            {
                if (savedAirport == null) continue;

                AirportWO targetAirport = targetWorldData.airports.Find(item => item != null && item.Key == savedAirport.Key);
                if (targetAirport == null)
                {
                    if (DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("MergeWorldData: saved airport " + savedAirport.Key + " doesn't exist anymore, dropped");
                    continue;
                }

                MergeAirport(savedAirport, targetAirport);
                merged++;
            }
        }

        targetWorldData.airplanes = savedWorldData.airplanes != null ? savedWorldData.airplanes : new List<AirplaneWO>();
        targetWorldData.passengers = savedWorldData.passengers != null ? savedWorldData.passengers : new List<PassengerWO>();

        if (DebugMaster.LOGS_LEVEL >= 3) Debug.Log("MergeWorldData: " + merged + " airports, " + targetWorldData.airplanes.Count + " airplanes, " + targetWorldData.passengers.Count + " passengers");
    }

    private static void MergeAirport(AirportWO saved, AirportWO target)
    {
        if (saved.ID != -1)
        {
            target.SetID(saved.ID);
        }

        target.Owned = saved.Owned;
        target.weatherCondition = saved.weatherCondition;
        target.oldWeatherCondition = saved.oldWeatherCondition;
        target.IsAffectedByGlobalClimate = saved.IsAffectedByGlobalClimate;
        target.immuneToWeatherEffects = saved.immuneToWeatherEffects;
        target.isDiversionAirport = saved.isDiversionAirport;
        target.ActivityLocked = saved.ActivityLocked;
        target.InitialLayer2CameraRotationY = saved.InitialLayer2CameraRotationY;
        target.DisabledTimeStamp = saved.DisabledTimeStamp;
        // Not saved: an airport is disabled from its destruction (DisabledTimeStamp) until the lockdown ends (AirportsController)
        target.IsDisabled = saved.DisabledTimeStamp != 0;

        // Collections missing in an older savegame keep the scene's
        if (saved.Connections != null) target.Connections = saved.Connections;
        if (saved.Entities != null) target.Entities = saved.Entities;
        if (saved.Terminals != null) target.Terminals = saved.Terminals;
        if (saved.airportAirplanes != null) target.airportAirplanes = saved.airportAirplanes;
        if (saved.airportPassengers != null) target.airportPassengers = saved.airportPassengers;
        if (saved.waveData != null) target.waveData = saved.waveData;
        if (saved.TypesRemovedByEvent != null) target.TypesRemovedByEvent = saved.TypesRemovedByEvent;

        // Relations cached while decoding would point at the saved airport objects
        foreach (ConnectionData connection in target.Connections)
        {
            if (connection != null) connection.ClearRelations();
        }
        target.entitiesUpToDate = false;
    }
}
