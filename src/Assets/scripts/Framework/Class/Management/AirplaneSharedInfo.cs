using System;
using System.Collections.Generic;

/// <summary>
/// Static stats of one airplane type (SharedInfoLibrary.AirplanesSharedInfo), found by Key.
/// </summary>
[Serializable]
public class AirplaneSharedInfo : WOSharedInfo
{
    // Identifier of the airplane type, also the name of its prefab in the airplane pools
    public string Key;

    public string SummarizedDescription;

    public float Price;

    public Era EraClass;

    // False while the 3D model of this type is not finished
    public bool ArtAvailable;

    // Passenger units the airplane can board
    public int Capacity;

    // Landing slots the airplane takes at an airport (see AirportWO.GetLandingSlots)
    public int LandingPoints;

    public int MaxHealth;

    // Repair costs for a full repair (from 0 to MaxHealth health)
    public float MaxRepairCosts;

    public DistanceClassification RangeClass;

    public SpeedClassification SpeedClassification;

    // Buildings every airport on the route needs (reinforced runways, ...)
    public List<AirportEntityType> requiredBuildingTypes = new List<AirportEntityType>();

    // Specials
    public bool Special_AlwaysHappy;
    public bool Special_NoWeatherInfluence;
    // Multiplies the speed at which the airplane runs through its states
    public float Special_StateSpeedMultiplier = 1f;

    public bool BypassWorldEvent_Hurricane;
}
