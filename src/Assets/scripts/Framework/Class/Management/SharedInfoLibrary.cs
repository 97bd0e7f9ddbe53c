/*
 * A Unity component that holds serialized lists of shared passenger, airport, airport-entity and
 * airplane data, with editor tools that work on those lists. The methods carry ContextMenu
 * attributes, so they are run by hand from the Inspector, and with ExecuteInEditMode they can run
 * outside play mode. Each tool walks one list and either changes its entries in place or builds
 * text to log. Repricing reads buff tiers through GameStatsHelper and writes Price back. The FIX
 * tools snap stat values onto fixed tiers. Logging happens only when DebugMaster.LOGS_LEVEL is at
 * least DebugInfos.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
[ExecuteInEditMode]
public class SharedInfoLibrary : MonoBehaviour
{
    // Fields and properties
    #region 
    [SerializeField]
    public PassengerSharedInfo PassengerSharedInfo;

    [SerializeField]
    public AirportSharedInfo AirportSharedInfo;

    [SerializeField]
    public List<AreaSlotOverwrite> AirportEntitySlotOverwrites;

    /// <summary>
    /// This is the list that the sorting, repricing, dependency, normalizing and stat-printing
    /// tools walk, and the repricing and FIX tools overwrite its values directly.
    /// </summary>
    [SerializeField]
    public List<AirportEntitySharedInfo> AirportEntitySharedInfo;

    [SerializeField]
    public List<AirplaneSharedInfo> AirplanesSharedInfo;
    #endregion

    [ContextMenu("Sort AirportEntitySharedInfo by enum")]
    private void SortAirportEntitySharedInfo()
    {
        // List.Sort is not stable, so entries with the same EntityType may end up in a different
        // order from each other.
        AirportEntitySharedInfo.Sort(AirportEntitySharedInfoSorter);
    }

    private int AirportEntitySharedInfoSorter(AirportEntitySharedInfo a, AirportEntitySharedInfo b)
    {
        // Subtracting the enum integers orders entries ascending, so an EntityType of 2 against 5
        // gives -3 and a sorts first.
        return (int)a.EntityType - (int)b.EntityType;
    }

    [ContextMenu("Auto-Calculate AirportEntity-Prices based on Stats")]
    private void AutoCalculateAirportEntityPrices()
    {

        // Like every log in this class, this only prints at DebugInfos level or above, but the
        // price calculation below runs at any level.
        if (DebugMaster.LOGS_LEVEL>=DebugMaster.LogsLevel.DebugInfos) Debug.Log("Start Calculating prices for: " + this.AirportEntitySharedInfo.Count + " items");

        // Each tier array has four entries, so every index used below must be 0 to 3, whether it
        // is EraClass or a buff tier from GameStatsHelper.
        float[] mainBuildingValues = new float[] { 200, 600, 1100, 1500 };
        float[] simpleBuildingValues = new float[] { 50, 200, 300, 400 };
        float[] functionBuildingValues = new float[] { 50, 250, 500, 750 };
        // In the buff-tier arrays, tier 0 adds nothing, so an entity without that buff pays only
        // its era base.
        float[] arrivalSlotsValues = new float[] { 0, 250, 600, 1500 };
        float[] popularitySlotsValues = new float[] { 0, 1250, 3500, 7000 };
        float[] maintenanceClassValues = new float[] { 0, 250, 700, 1750 };
        float[] happynessClassValues = new float[] { 0, 300, 750, 2000 };
        float upgradeBuildingValues = 75;
        float antiWeatherBuildingValue = 250;

        float oldtotalprice = 0;
        float newtotalprice = 0;

        foreach (AirportEntitySharedInfo entity in this.AirportEntitySharedInfo)
        {
            // The old price is added up before the loop overwrites it, so the closing log can
            // compare the old and new totals.
            oldtotalprice += entity.Price;

            float oldprice = entity.Price;
            float newprice = 0;

            // For example, a main building in era 1 with a function starts at 600 + 250 = 850.
            // Maintenance tier 1 adds 250, making 1100. Two upgrade buildings add 150, making
            // 1250. Anti-fog then gives 1500.
            int eraindex = (int)entity.EraClass;
            // Add base addition
            newprice += entity.isMainBuilding ? mainBuildingValues[eraindex] : simpleBuildingValues[eraindex];

            // Add functional addition
            if (entity.EntityFunction != AirportEntityFunction.none)
            {
                newprice += functionBuildingValues[eraindex];
            }

            // Add happyness and maintenance
            newprice += maintenanceClassValues[(int)GameStatsHelper.GetBuff_MaintenanceIncrement(entity)];
            newprice += happynessClassValues[(int)GameStatsHelper.GetBuff_HappinessIncrement(entity)];

            // Add slots
            newprice += arrivalSlotsValues[(int)GameStatsHelper.GetBuff_LandingSlots(entity)];
            newprice += popularitySlotsValues[(int)GameStatsHelper.GetBuff_PopularitySlots(entity)];
            newprice += entity.upgradeBuildings.Count * upgradeBuildingValues;
            // Add anti-weather buffs
            if (entity.isAntiFog || entity.isAntiSnow || entity.isAntiStorm)
            {
                // The anti-weather bonus is added once, whether one, two or three of the weather
                // flags are set.
                newprice += antiWeatherBuildingValue;
            }
            if (DebugMaster.LOGS_LEVEL >= DebugMaster.LogsLevel.DebugInfos) Debug.Log("     " + entity.FullName + ": old price: " + oldprice + ",new price: " + newprice);
            // The new price replaces the old one on the entity itself.
            entity.Price = newprice;
            newtotalprice += newprice;
        }

        // The match percentage is new total / old total × 100. If every old price was zero, the
        // float division gives Infinity or NaN and does not throw.
        if (DebugMaster.LOGS_LEVEL >= DebugMaster.LogsLevel.DebugInfos) Debug.Log("End Calculating prices! Old combined prices: " + oldtotalprice + ", total new prices: " + newtotalprice + ", match: " + (newtotalprice / oldtotalprice) * 100 + "%");

    }

    /// <summary>
    /// For each entity that has dependencies, this logs every dependency type with True or False,
    /// e.g. "Name - X-True,Y-False,". True means that dependency's own entry lists this entity in
    /// its upgradeBuildings.
    /// </summary>
    [ContextMenu("Print dependencies")]
    private void GetDependencies()
    {
        string dependenciesStr = "Dependencies:\n";
        foreach (AirportEntitySharedInfo entity in this.AirportEntitySharedInfo)
        {
            if (entity.dependencies != null && entity.dependencies.Count > 0)
            {
                dependenciesStr += entity.FullName + " - ";
                for (var i = 0; i < entity.dependencies.Count; i++)
                {
                    dependenciesStr += entity.dependencies[i] + "-";
                    bool hasDep = false;
                    // This is a full inner scan, so the cost grows with the square of the list
                    // size. If no entry has the dependency's type, hasDep stays false.
                    foreach (AirportEntitySharedInfo dependency in this.AirportEntitySharedInfo)
                    {
                        if (dependency.EntityType == entity.dependencies[i])
                        {
                            if (dependency.upgradeBuildings.Contains(entity.EntityType))
                            {
                                hasDep = true;
                            }
                        }
                    }
                    dependenciesStr += hasDep + ",";
                }
                dependenciesStr += "\n";

            }
        }
        if (DebugMaster.LOGS_LEVEL >= DebugMaster.LogsLevel.DebugInfos) Debug.Log(dependenciesStr);
    }

    [ContextMenu("Auto calc health")]
    private void AutoCalcMaxHealth()
    {
        foreach (var item in AirplanesSharedInfo)
        {
            // For example, speed class 2, range class 3 and capacity 100 give max(200, 3·4·20 =
            // 240) + 50 = 290. Capacity/2 is added after the floor of 200, so even the smallest
            // classes get more than 200 when capacity is above zero.
            item.MaxHealth = Mathf.Max(200, ((int)item.SpeedClassification+1) * ((int)item.RangeClass+1) * 20) + item.Capacity/2;

            if (DebugMaster.LOGS_LEVEL >= DebugMaster.LogsLevel.DebugInfos) Debug.Log(item.Key + ": " + item.MaxHealth);
        }
    }
    [ContextMenu("Auto calc repair costs")]
    private void AutoCalcMaxRepair()
    {
        foreach (var item in AirplanesSharedInfo)
        {
            // A capacity of 2 gives 16, which is raised to the floor of 25, while a capacity of 10
            // gives 80.
            item.MaxRepairCosts = Mathf.Max(25f, item.Capacity * 8f);

            if (DebugMaster.LOGS_LEVEL >= DebugMaster.LogsLevel.DebugInfos) Debug.Log(item.Key + ": " + item.MaxRepairCosts);
        }
    }

    [ContextMenu("Print Popularity slots increment")]
    private void PrintPopIncrement()
    {
        foreach (var item in AirportEntitySharedInfo)
        {
            // This prints each entity's PopularitySlotsInc next to its EntityType, one log line
            // per entity.
            if (DebugMaster.LOGS_LEVEL >= DebugMaster.LogsLevel.DebugInfos) Debug.Log(item.EntityType.ToString() + ": " + item.PopularitySlotsInc); 
        }
        
    }

    [ContextMenu("Print health")]
    private void PrintMaxHealth()
    {
        foreach (var item in AirplanesSharedInfo)
        {
            if (DebugMaster.LOGS_LEVEL >= DebugMaster.LogsLevel.DebugInfos) Debug.Log(item.Key + ": " + item.MaxHealth);
        }
    }

    [ContextMenu("Print all AirportEntity stats")]
    private void PrintAllAirportEntityStats()
    {
        // All entities go into one string, so the full report appears as a single log entry.
        string output = string.Empty;
        foreach (var entity in this.AirportEntitySharedInfo)
        {
            output += entity.FullName + " [" + entity.EntityType.ToString() + "]:\n";
            output += "\tPrice:\t\t\t\t\t\t" + entity.Price + "\n";
            output += "\tMainbuilding:\t\t\t\t" + entity.isMainBuilding + "\n";
            output += "\tEra:\t\t\t\t\t\t" + entity.EraClass + "\n";
            output += "\tHappyness % buff:\t\t\t" + entity.HappinessPercentageInc + "\n";
            output += "\tMaintenance % buff:\t\t\t" + entity.MaintenancePercentageInc + "\n";
            output += "\tLanding slots:\t\t\t\t" + entity.LandingSlotsInc + "\n";
            output += "\tPopularity slots:\t\t\t" + entity.PopularitySlotsInc + "\n";
            output += "\tAnti fog:\t\t\t\t\t" + entity.isAntiFog + "\n";
            output += "\tAnti snow:\t\t\t\t\t" + entity.isAntiSnow + "\n";
            output += "\tAnti storm:\t\t\t\t\t" + entity.isAntiStorm + "\n";
            output += "\n";
        }
        if (DebugMaster.LOGS_LEVEL >= DebugMaster.LogsLevel.DebugInfos) Debug.Log(output);
    }

    /// <summary>
    /// Zero is left alone. Values up to 5, including negatives, become 5; values above 5 up to 10
    /// become 10; values above 10 become 15. For example, 7 becomes 10 and 12 becomes 15.
    /// </summary>
    [ContextMenu("FIX: Normalize Happyness buffs")]
    private void Fix_NormalizeHappyness()
    {
        foreach (var entity in this.AirportEntitySharedInfo)
        {
            if (entity.HappinessPercentageInc == 0)
                continue;

            if (entity.HappinessPercentageInc <= 5)
                entity.HappinessPercentageInc = 5;
            else if(entity.HappinessPercentageInc > 10)
                entity.HappinessPercentageInc = 15;
            else
                entity.HappinessPercentageInc = 10;
        }
    }
    /// <summary>
    /// Nonzero values are snapped the same way on tiers 10, 20 and 30: up to 10 becomes 10, above
    /// 10 up to 20 becomes 20, and above 20 becomes 30.
    /// </summary>
    [ContextMenu("FIX: Normalize Maintenance buffs")]
    private void Fix_NormalizeMaintenance()
    {
        foreach (var entity in this.AirportEntitySharedInfo)
        {
            if (entity.MaintenancePercentageInc == 0)
                continue;

            if (entity.MaintenancePercentageInc <= 10)
                entity.MaintenancePercentageInc = 10;
            else if (entity.MaintenancePercentageInc > 20)
                entity.MaintenancePercentageInc = 30;
            else
                entity.MaintenancePercentageInc = 20;
        }
    }
    /// <summary>
    /// Only exact values are mapped here: 5 becomes 10, 15 becomes 20 and 25 becomes 30. Any other
    /// nonzero value, including 10 or 30, becomes 20.
    /// </summary>
    [ContextMenu("FIX: Reduce Landing slots")]
    private void Fix_NormalizeLandingSlots()
    {
        foreach (var entity in this.AirportEntitySharedInfo)
        {
            if (entity.LandingSlotsInc == 0)
                continue;

            if (entity.LandingSlotsInc == 5)
                entity.LandingSlotsInc = 10;
            else if (entity.LandingSlotsInc == 15)
                entity.LandingSlotsInc = 20;
            else if (entity.LandingSlotsInc == 25)
                entity.LandingSlotsInc = 30;
            else
                entity.LandingSlotsInc = 20;
        }
    }

    /// <summary>
    /// Nonzero values are snapped onto 2, 4 or 6. For example, 3 becomes 4 and 5 becomes 6.
    /// </summary>
    [ContextMenu("FIX: Normalize Popularity slots")]
    private void Fix_NormalizePopularitySlots()
    {
        foreach (var entity in this.AirportEntitySharedInfo)
        {
            if (entity.PopularitySlotsInc == 0)
                continue;

            if (entity.PopularitySlotsInc <= 2)
                entity.PopularitySlotsInc = 2;
            else if (entity.PopularitySlotsInc > 4)
                entity.PopularitySlotsInc = 6;
            else
                entity.PopularitySlotsInc = 4;
        }
    }

    /// <summary>
    /// An entity counts here when all four numeric buffs are zero. Its anti-weather flags and its
    /// function do not matter.
    /// </summary>
    [ContextMenu("Print: useless entities")]
    private void PrintUselessEntities()
    {
        foreach (var entity in this.AirportEntitySharedInfo)
        {
            if (entity.PopularitySlotsInc == 0 &&
                entity.LandingSlotsInc == 0 &&
                entity.HappinessPercentageInc == 0 &&
                entity.MaintenancePercentageInc == 0)
            {
                if (DebugMaster.LOGS_LEVEL >= DebugMaster.LogsLevel.DebugInfos) Debug.Log("Useless entity found: " + entity.EntityType.ToString());
            }
        }
    }

    [ContextMenu("LANGUAGE >> Print airplanes names")]
    private void PrintAirplaneDescription()
    {
        string output = string.Empty;
        foreach (AirplaneSharedInfo plane in AirplanesSharedInfo)
        {
            // Each plane adds one line, "AirplaneName_<Key>;<FullName>". Real line breaks in
            // FullName are turned into the two characters \n so each entry stays on one line.
            output += "AirplaneName_" + plane.Key + ";" + plane.FullName.Replace('\n'.ToString(),@"\n")+"\n";
        }
        if (DebugMaster.LOGS_LEVEL >= DebugMaster.LogsLevel.DebugInfos) Debug.Log(output);
    }


}
