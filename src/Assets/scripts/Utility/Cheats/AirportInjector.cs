/*
 * Populates one airport, or every airport, with a generated set of buildings whose counts follow a
 * density level and whose types follow an era, from the editor's context menu. InjectAirportData
 * first runs updateNumberOfBuildings to turn airportDensityLevel into per-category counts held in
 * instance fields. It then empties the chosen airport's entity, terminal and connection lists and
 * rebuilds them one category at a time. For each building it asks getBuildingByEra for the
 * concrete entity type of a function in the current era. It then hands a new AirportEntityData
 * with area and slot names to the airport entities controller. InjectAirportDataALL repeats this
 * for each airport by rewriting TestAirportKey before each call.
 */
using UnityEngine;

public class AirportInjector : MonoBehaviour {

    /// <summary>
    /// Picks the count table in updateNumberOfBuildings and is read again on every
    /// InjectAirportData run, so a change in the inspector takes effect on the next injection.
    /// </summary>
    public AirportDensityLevel airportDensityLevel;
    /// <summary>
    /// Chooses building variants in getBuildingByEra and also decides whether control tower
    /// upgrades are placed at all.
    /// </summary>
    public Era era;
    
    /// <summary>
    /// These counts are filled by updateNumberOfBuildings and read by InjectAirportData. They start
    /// at zero and keep their last values between runs.
    /// </summary>
    int numberOfTerminals;
    int numberOfGatesPerTerminal;
    int numberOfAirControlTowers;
    int numberOFATCUpgrades;
    int numberOfRunways;
    int numberOfMaintenanceHangars;
    int numberOfUpgradesPerMaintenanceHangar;
    int numberOfExtraMainBuildings;
    int numberOfUpgradesPerExtraMainBuilding;

    /// <summary>
    /// Key of the airport that InjectAirportData rebuilds. InjectAirportDataALL overwrites it for
    /// each airport, so after a bulk run it holds the last airport's key.
    /// </summary>
    public string TestAirportKey = "AMS";

    /// <summary>
    /// Fills the count fields from a fixed table per density level. For a level outside _1 to _5
    /// nothing is assigned and the previous counts are reused (zero on a fresh component). Worked
    /// example for _3: 4 terminals with 2 gates each give 12 entities, plus 2 runways, 2 towers, 1
    /// tower upgrade outside Pioneers, and 2 hangars with 1 upgrade each (4 entities), 21 in total.
    /// For _5 the total is 24 + 3 + 3 + 3 + 15 = 48.
    /// </summary>
    void updateNumberOfBuildings()
    {
        if (airportDensityLevel == AirportDensityLevel._1)
        {
            numberOfTerminals = 1;
            numberOfGatesPerTerminal = 1;
            numberOfAirControlTowers = 1;
            numberOFATCUpgrades = 0;
            numberOfRunways = 1;
            numberOfMaintenanceHangars = 0;
            numberOfUpgradesPerMaintenanceHangar = 0;
            numberOfExtraMainBuildings = 0;
            numberOfUpgradesPerExtraMainBuilding = 0;
        }
        else if (airportDensityLevel == AirportDensityLevel._2)
        {
            numberOfTerminals = 2;
            numberOfGatesPerTerminal = 1;
            numberOfAirControlTowers = 1;
            numberOFATCUpgrades = 0;
            numberOfRunways = 1;
            numberOfMaintenanceHangars = 1;
            numberOfUpgradesPerMaintenanceHangar = 0;
            numberOfExtraMainBuildings = 1;
            numberOfUpgradesPerExtraMainBuilding = 0;
        }
        else if (airportDensityLevel == AirportDensityLevel._3)
        {
            numberOfTerminals =4;
            numberOfGatesPerTerminal = 2;
            numberOfAirControlTowers = 2;
            numberOFATCUpgrades = 1;
            numberOfRunways = 2;
            numberOfMaintenanceHangars = 2;
            numberOfUpgradesPerMaintenanceHangar = 1;
            numberOfExtraMainBuildings = 4;
            numberOfUpgradesPerExtraMainBuilding = 1;
        }
        else if (airportDensityLevel == AirportDensityLevel._4)
        {
            numberOfTerminals = 6;
            numberOfGatesPerTerminal = 2;
            numberOfAirControlTowers = 3;
            numberOFATCUpgrades = 2;
            numberOfRunways = 3;
            numberOfMaintenanceHangars = 3;
            numberOfUpgradesPerMaintenanceHangar = 2;
            numberOfExtraMainBuildings = 8;
            numberOfUpgradesPerExtraMainBuilding = 2;
        }
        else if (airportDensityLevel == AirportDensityLevel._5)
        {
            numberOfTerminals = 8;
            numberOfGatesPerTerminal = 2;
            numberOfAirControlTowers = 3;
            numberOFATCUpgrades = 3;
            numberOfRunways = 3;
            numberOfMaintenanceHangars = 5;
            numberOfUpgradesPerMaintenanceHangar = 2;
            numberOfExtraMainBuildings = 16;
            numberOfUpgradesPerExtraMainBuilding = 2;
        }
    }

    /// <summary>
    /// Maps a building function to the entity type for the current era, starting from terminalOld
    /// as the fallback. Any era or function without a branch returns that fallback; Pioneers has no
    /// subAtc branch, which is why InjectAirportData skips tower upgrades in that era. Pioneers and
    /// Global pick the same old and sand types, except that Global also defines a radar expansion
    /// for subAtc. Jet and Modern differ only in the runway: reinforced versus reinforcedLong.
    /// </summary>
    AirportEntityType getBuildingByEra(AirportEntityFunction f)
    {
        AirportEntityType entityType = AirportEntityType.terminalOld;
        if (era == Era.Pioneers)
        {
            if (f == AirportEntityFunction.terminal)
            {
                entityType = AirportEntityType.terminalOld;
            }
            else if (f == AirportEntityFunction.gate)
            {
                entityType = AirportEntityType.terminalGateOld;
            }
            else if (f == AirportEntityFunction.runway)
            {
                entityType = AirportEntityType.runwaySand;
            }
            else if (f == AirportEntityFunction.maintenance)
            {
                entityType = AirportEntityType.hangarOld;
            }
            else if (f == AirportEntityFunction.subMaintenance)
            {
                entityType = AirportEntityType.hangarOldFuelStation;
            }
            else if (f == AirportEntityFunction.atc)
            {
                entityType = AirportEntityType.controlTowerOld;
            }
        }
        else if (era == Era.Global)
        {
            if (f == AirportEntityFunction.terminal)
            {
                entityType = AirportEntityType.terminalOld;
            }
            else if (f == AirportEntityFunction.gate)
            {
                entityType = AirportEntityType.terminalGateOld;
            }
            else if (f == AirportEntityFunction.runway)
            {
                entityType = AirportEntityType.runwaySand;
            }
            else if (f == AirportEntityFunction.maintenance)
            {
                entityType = AirportEntityType.hangarOld;
            }
            else if (f == AirportEntityFunction.subMaintenance)
            {
                entityType = AirportEntityType.hangarOldFuelStation;
            }
            else if (f == AirportEntityFunction.atc)
            {
                entityType = AirportEntityType.controlTowerOld;
            }
            else if(f == AirportEntityFunction.subAtc)
            {
                entityType = AirportEntityType.controlTowerRadarExpansion;
            }
        }
        else if (era == Era.Jet)
        {
            if (f == AirportEntityFunction.terminal)
            {
                entityType = AirportEntityType.terminalModern;
            }
            else if (f == AirportEntityFunction.gate)
            {
                entityType = AirportEntityType.terminalGateModern;
            }
            else if (f == AirportEntityFunction.runway)
            {
                entityType = AirportEntityType.runwayReinforced;
            }
            else if (f == AirportEntityFunction.maintenance)
            {
                entityType = AirportEntityType.hangarModern;
            }
            else if (f == AirportEntityFunction.subMaintenance)
            {
                entityType = AirportEntityType.hangarModernDeicingStation;
            }
            else if (f == AirportEntityFunction.atc)
            {
                entityType = AirportEntityType.controlTowerModern;
            }
            else if (f == AirportEntityFunction.subAtc)
            {
                entityType = AirportEntityType.controlTowerILS;
            }
        }
        else if (era == Era.Modern)
        {
            if (f == AirportEntityFunction.terminal)
            {
                entityType = AirportEntityType.terminalModern;
            }
            else if (f == AirportEntityFunction.gate)
            {
                entityType = AirportEntityType.terminalGateModern;
            }
            else if (f == AirportEntityFunction.runway)
            {
                entityType = AirportEntityType.runwayReinforcedLong;
            }
            else if (f == AirportEntityFunction.maintenance)
            {
                entityType = AirportEntityType.hangarModern;
            }
            else if (f == AirportEntityFunction.subMaintenance)
            {
                entityType = AirportEntityType.hangarModernDeicingStation;
            }
            else if (f == AirportEntityFunction.atc)
            {
                entityType = AirportEntityType.controlTowerModern;
            }
            else if (f == AirportEntityFunction.subAtc)
            {
                entityType = AirportEntityType.controlTowerILS;
            }
        }
        return entityType;
    }
    /// <summary>
    /// The attribute adds this method to the component's context menu in the Unity inspector.
    /// </summary>
    [ContextMenu("Inject AirportData to airport key")]
    public void InjectAirportData()
    {
        // Must run first, because every loop below reads the count fields it sets.
        updateNumberOfBuildings();

        AMCore.SetDirty();
        AMCore.Instance.worldData.InitAllWorldObjects();
        // Find returns null when no airport has TestAirportKey, and the Clear calls below then
        // throw a NullReferenceException, so the key must match an existing airport.
        AirportWO airport = AMCore.Instance.worldData.airports.Find(item => item.Key == TestAirportKey);
        // Existing buildings and connections of this airport are discarded, not merged, and
        // connections are not recreated here.
        airport.Entities.Clear();
        airport.Terminals.Clear();
        airport.Connections.Clear();
        airport.entitiesUpToDate = false;

        // entityData is reassigned to a new instance before every CreateWOFromEntityData call, so
        // each created entity receives its own data object.
        AirportEntityData entityData = null;
        // terminals
        for (int i = 0; i < numberOfTerminals; i++)
        {
            //terminal
            entityData = new AirportEntityData();
            entityData.airportEntityType = getBuildingByEra(AirportEntityFunction.terminal);
            // Area names are 1-based: index 0 yields area_terminal_1, and each gate j of that
            // terminal goes into the same area under slot_gate_(j+1).
            entityData.areaName = "area_terminal_" + (i + 1);
            entityData.slotName = "slot_main";
            AMCore.Instance.controllers.airportEntities.CreateWOFromEntityData(entityData, airport);

            for (int j = 0; j < numberOfGatesPerTerminal; j++)
            {
                AirportEntityData gateData = new AirportEntityData();
                gateData.airportEntityType = getBuildingByEra(AirportEntityFunction.gate);
                gateData.areaName = "area_terminal_" + (i + 1);
                gateData.slotName = "slot_gate_" + (j + 1);
                AMCore.Instance.controllers.airportEntities.CreateWOFromEntityData(gateData, airport);
            }
        }
        // runways
        for (int i = 0; i < numberOfRunways; i++)
        {
            entityData = new AirportEntityData();
            entityData.airportEntityType = getBuildingByEra(AirportEntityFunction.runway);
            entityData.areaName = "area_runway_" + (i + 1);
            entityData.slotName = "slot_main";
            AMCore.Instance.controllers.airportEntities.CreateWOFromEntityData(entityData, airport);
        }

        // control tower
        for (int i = 0; i < numberOfAirControlTowers; i++)
        {
            entityData = new AirportEntityData();
            entityData.airportEntityType = getBuildingByEra(AirportEntityFunction.atc);
            entityData.areaName = "area_atc_" + (i + 1);
            entityData.slotName = "slot_main";
            AMCore.Instance.controllers.airportEntities.CreateWOFromEntityData(entityData, airport);
        }
        // Pioneers is excluded because getBuildingByEra has no subAtc type for it. It would fall
        // back to terminalOld, and that type would then be placed in a tower slot.
        if (era != Era.Pioneers)
        {
            // The i-th upgrade goes into slot_upgrade_1 of area_atc_(i+1), which pairs it with the
            // i-th tower. The density table keeps upgrades at or below the tower count, for
            // example 3 towers and 2 upgrades at level _4.
            for (int i = 0; i < numberOFATCUpgrades; i++)
            {
                entityData = new AirportEntityData();
                entityData.airportEntityType = getBuildingByEra(AirportEntityFunction.subAtc);
                entityData.areaName = "area_atc_" + (i + 1);
                entityData.slotName = "slot_upgrade_1";
                AMCore.Instance.controllers.airportEntities.CreateWOFromEntityData(entityData, airport);
            }
        }

        // maintenance hangars 
        for (int i = 0; i < numberOfMaintenanceHangars; i++)
        {
            entityData = new AirportEntityData();
            entityData.airportEntityType = getBuildingByEra(AirportEntityFunction.maintenance);
            entityData.areaName = "area_maintenance_hangar_" + (i + 1);
            entityData.slotName = "slot_main";
            AMCore.Instance.controllers.airportEntities.CreateWOFromEntityData(entityData, airport);

            // Each hangar gets this many upgrades of the era's subMaintenance type, in
            // slot_upgrade_1, slot_upgrade_2 and so on. At level _4 that is 3 hangars with 2
            // upgrades each, or 9 entities.
            for (int j = 0; j < numberOfUpgradesPerMaintenanceHangar; j++)
            {
                AirportEntityData hangarSub = new AirportEntityData();
                AirportEntityType subType = getBuildingByEra(AirportEntityFunction.subMaintenance);
                hangarSub.airportEntityType = subType;
                hangarSub.areaName = "area_maintenance_hangar_" + (i + 1);
                hangarSub.slotName = "slot_upgrade_" + (j + 1);
                AMCore.Instance.controllers.airportEntities.CreateWOFromEntityData(hangarSub, airport);
            }
        }
    }

    [ContextMenu("Inject AirportData to all airports")]
    public void InjectAirportDataALL()
    {
        // Clears every airport's buildings and connections once up front; each InjectAirportData
        // call then rebuilds only its own airport.
        AMCore.Instance.worldData.ClearAllBuildingsAndConnections();
        foreach (AirportWO awo in AMCore.Instance.worldData.airports)
        {
            // The per-airport call reads its target from this field, so the field is overwritten
            // on each pass and keeps the last key afterwards.
            TestAirportKey = awo.Key;
            InjectAirportData();
        }
        Utils.Log("Succesfully injected AirportData to all airports", UtilsLogUser.all);
    }
}
