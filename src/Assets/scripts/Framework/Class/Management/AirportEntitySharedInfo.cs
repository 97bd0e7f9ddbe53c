using System;
using System.Collections.Generic;

/// <summary>
/// Static stats of one building type of the airport layer (SharedInfoLibrary.AirportEntitySharedInfo), found by EntityType.
/// </summary>
[Serializable]
public class AirportEntitySharedInfo : WOSharedInfo
{
    public AirportEntityType EntityType;

    public AirportEntityFunction EntityFunction;

    public Era EraClass;

    public string SummarizedDescription;

    public float Price;

    // Main buildings take the main slot of an area, the others are upgrades placed around them
    public bool isMainBuilding;

    // Area type a main building needs (area_big, area_small, area_terminal, area_runway, area_transits, ...)
    public string requiredAreaType;

    // Upgrades that can be placed around this (main) building
    public List<AirportEntityType> upgradeBuildings = new List<AirportEntityType>();

    // Buildings that must be present before this one can be built
    public List<AirportEntityType> dependencies = new List<AirportEntityType>();

    // Buffs
    public int LandingSlotsInc;
    public int PopularitySlotsInc;
    public float HappinessPercentageInc;
    public float MaintenancePercentageInc;

    // Weather counter measures
    public bool isAntiFog;
    public bool isAntiSnow;
    public bool isAntiStorm;
}
