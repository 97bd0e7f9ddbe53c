/*
 * Fills airports with a fixed, era-independent building layout and links the first airport to the
 * next sixteen, from the editor's context menu. InjectHardcodedAirportData rebuilds the airport
 * named by TestAirportKey. It clears its lists, then creates terminals with gates and upgrades,
 * three runways, five hangars with two upgrades each, three control towers with one upgrade each
 * and a set of large buildings, each through the airport entities controller.
 * InjectHarcodedAirportDataALL clears the whole world, runs that rebuild for each airport by
 * rewriting TestAirportKey, and only then creates connections, because each rebuild clears its
 * airport's connection list.
 */
using UnityEngine;

public class HardcodedAirportInjector : MonoBehaviour
{

    /// <summary>
    /// Target of InjectHardcodedAirportData. The bulk method overwrites it for each airport,
    /// leaving the last airport's key after a run.
    /// </summary>
    public string TestAirportKey = "AMS";

    [ContextMenu("Inject Hardcoded AirportData to ALL")]
    public void InjectHarcodedAirportDataALL()
    {
        // One world-wide clear before the loop, so no airport keeps buildings or connections from
        // earlier state.
        AMCore.Instance.worldData.ClearAllBuildingsAndConnections();
        foreach (AirportWO awo in AMCore.Instance.worldData.airports)
        {
            TestAirportKey = awo.Key;
            InjectHardcodedAirportData();
        }
        // Runs after the loop because each InjectHardcodedAirportData call empties its airport's
        // Connections. Connections created earlier would be wiped by later rebuilds.
        InjectHardcodedConnections();
        Utils.Log("ALL REINJECTED AND FULLY POPULATED!", UtilsLogUser.all);
    }
    [ContextMenu("Inject Hardcoded Connections")]
    public void InjectHardcodedConnections()
    {
        // The hub is chosen by list position, not by key: whichever airport is first in
        // worldData.airports gets all the connections.
        AirportWO anAirport = AMCore.Instance.worldData.airports[0];
        // Reads indices 1 through 16, creating 16 connections from airports[0]. The list must hold
        // at least 17 airports, or indexing past its end fails with an exception.
        for(int i = 1; i < 17; i++)
        {
            AMCore.Instance.controllers.airports.CreateConnections(anAirport.Key, AMCore.Instance.worldData.airports[i].Key,1);
        }
        Utils.LogWarning("New Connections Created!", UtilsLogUser.all);
    }
    [ContextMenu("Inject Hardcoded AirportData")]
    public void InjectHardcodedAirportData()
    {       
        AMCore.SetDirty();

        AMCore.Instance.worldData.CheckWorldObjectIntegrity(true);
        // Find returns null for an unknown key and the Clear calls below then throw, so
        // TestAirportKey must name an existing airport.
        AirportWO airport = AMCore.Instance.worldData.airports.Find(item => item.Key == TestAirportKey);
        // Buildings and connections of this airport are discarded, not merged with the new layout.
        airport.Terminals.Clear();
        airport.Entities.Clear();
        airport.Connections.Clear();

        // Set to true, so the loop places terminalModern and terminalGateModern. Setting it false
        // switches both to their old variants, while the terminal upgrades keep the same types
        // either way.
        bool useModernHangar = true;
        AirportEntityData entityData = null;
        // Eight terminals, each with six entities (main building, two gates and three upgrades),
        // give 48 entities in area_terminal_1 to area_terminal_8.
        for (int i = 0; i < 8; i++)
        {
            entityData = new AirportEntityData();
            entityData.airportEntityType = useModernHangar ? AirportEntityType.terminalModern : AirportEntityType.terminalOld;
            entityData.areaName = "area_terminal_" + (i + 1);
            entityData.slotName = "slot_main";
            // entityData is replaced with a new instance before every create call rather than
            // edited in place, so no two entities are handed the same data object.
            AMCore.Instance.controllers.airportEntities.CreateWOFromEntityData(entityData, airport);

            // Gates fill slot_gate_1 and slot_gate_2 of the terminal's area. The upgrades below
            // use slot_upgrade_1 to slot_upgrade_3, so no slot of a terminal is filled twice.
            for (int j = 0; j < 2; j++)
            {
                entityData = new AirportEntityData();
                entityData.airportEntityType = useModernHangar ? AirportEntityType.terminalGateModern : AirportEntityType.terminalGateOld;
                entityData.areaName = "area_terminal_" + (i + 1);
                entityData.slotName = "slot_gate_" + (j + 1);
                AMCore.Instance.controllers.airportEntities.CreateWOFromEntityData(entityData, airport);
            }

            // VIP lounge, baggage and extra check-in upgrades are the same types for every
            // terminal and do not depend on useModernHangar.
            entityData = new AirportEntityData();
            entityData.airportEntityType = AirportEntityType.terminalVIPLoungeModern;
            entityData.areaName = "area_terminal_" + (i + 1);
            entityData.slotName = "slot_upgrade_1";
            AMCore.Instance.controllers.airportEntities.CreateWOFromEntityData(entityData, airport);

            entityData = new AirportEntityData();
            entityData.airportEntityType = AirportEntityType.terminalBaggage;
            entityData.areaName = "area_terminal_" + (i + 1);
            entityData.slotName = "slot_upgrade_2";
            AMCore.Instance.controllers.airportEntities.CreateWOFromEntityData(entityData, airport);

            entityData = new AirportEntityData();
            entityData.airportEntityType = AirportEntityType.terminalExtraCheckin;
            entityData.areaName = "area_terminal_" + (i + 1);
            entityData.slotName = "slot_upgrade_3";
            AMCore.Instance.controllers.airportEntities.CreateWOFromEntityData(entityData, airport);
        }

        //runways
        entityData = new AirportEntityData();
        // Each runway area gets a different type: reinforced in area_runway_1, reinforced long in
        // area_runway_2 and sand in area_runway_3. All three runway variants therefore exist at
        // once.
        entityData.airportEntityType = AirportEntityType.runwayReinforced;
        entityData.areaName = "area_runway_1";
        entityData.slotName = "slot_main";
        AMCore.Instance.controllers.airportEntities.CreateWOFromEntityData(entityData, airport);

        entityData = new AirportEntityData();
        entityData.airportEntityType = AirportEntityType.runwayReinforcedLong;
        entityData.areaName = "area_runway_2";
        entityData.slotName = "slot_main";
        AMCore.Instance.controllers.airportEntities.CreateWOFromEntityData(entityData, airport);

        entityData = new AirportEntityData();
        entityData.airportEntityType = AirportEntityType.runwaySand;
        entityData.areaName = "area_runway_3";
        entityData.slotName = "slot_main";
        AMCore.Instance.controllers.airportEntities.CreateWOFromEntityData(entityData, airport);


        //hangars

        entityData = new AirportEntityData();
        // Five hangar areas follow, 15 entities in all. Each has a main building in slot_main and
        // two identical upgrades in slot_upgrade_1 and slot_upgrade_2: old with fuel station, old
        // with repair station, modern with deicing, modern with fuel station, and modern with
        // repair station.
        entityData.airportEntityType = AirportEntityType.hangarOld;
        entityData.areaName = "area_maintenance_hangar_1";
        entityData.slotName = "slot_main";
        AMCore.Instance.controllers.airportEntities.CreateWOFromEntityData(entityData, airport);

        entityData = new AirportEntityData();
        entityData.airportEntityType = AirportEntityType.hangarOldFuelStation;
        entityData.areaName = "area_maintenance_hangar_1";
        entityData.slotName = "slot_upgrade_1";
        AMCore.Instance.controllers.airportEntities.CreateWOFromEntityData(entityData, airport);

        entityData = new AirportEntityData();
        entityData.airportEntityType = AirportEntityType.hangarOldFuelStation;
        entityData.areaName = "area_maintenance_hangar_1";
        entityData.slotName = "slot_upgrade_2";
        AMCore.Instance.controllers.airportEntities.CreateWOFromEntityData(entityData, airport);

        entityData = new AirportEntityData();
        entityData.airportEntityType = AirportEntityType.hangarOld;
        entityData.areaName = "area_maintenance_hangar_2";
        entityData.slotName = "slot_main";
        AMCore.Instance.controllers.airportEntities.CreateWOFromEntityData(entityData, airport);

        entityData = new AirportEntityData();
        entityData.airportEntityType = AirportEntityType.hangarOldRepairStation;
        entityData.areaName = "area_maintenance_hangar_2";
        entityData.slotName = "slot_upgrade_1";
        AMCore.Instance.controllers.airportEntities.CreateWOFromEntityData(entityData, airport);

        entityData = new AirportEntityData();
        entityData.airportEntityType = AirportEntityType.hangarOldRepairStation;
        entityData.areaName = "area_maintenance_hangar_2";
        entityData.slotName = "slot_upgrade_2";
        AMCore.Instance.controllers.airportEntities.CreateWOFromEntityData(entityData, airport);


        entityData = new AirportEntityData();
        entityData.airportEntityType = AirportEntityType.hangarModern;
        entityData.areaName = "area_maintenance_hangar_3";
        entityData.slotName = "slot_main";
        AMCore.Instance.controllers.airportEntities.CreateWOFromEntityData(entityData, airport);

        entityData = new AirportEntityData();
        entityData.airportEntityType = AirportEntityType.hangarModernDeicingStation;
        entityData.areaName = "area_maintenance_hangar_3";
        entityData.slotName = "slot_upgrade_1";
        AMCore.Instance.controllers.airportEntities.CreateWOFromEntityData(entityData, airport);

        entityData = new AirportEntityData();
        entityData.airportEntityType = AirportEntityType.hangarModernDeicingStation;
        entityData.areaName = "area_maintenance_hangar_3";
        entityData.slotName = "slot_upgrade_2";
        AMCore.Instance.controllers.airportEntities.CreateWOFromEntityData(entityData, airport);


        entityData = new AirportEntityData();
        entityData.airportEntityType = AirportEntityType.hangarModern;
        entityData.areaName = "area_maintenance_hangar_4";
        entityData.slotName = "slot_main";
        AMCore.Instance.controllers.airportEntities.CreateWOFromEntityData(entityData, airport);

        entityData = new AirportEntityData();
        entityData.airportEntityType = AirportEntityType.hangarModernFuelStation;
        entityData.areaName = "area_maintenance_hangar_4";
        entityData.slotName = "slot_upgrade_1";
        AMCore.Instance.controllers.airportEntities.CreateWOFromEntityData(entityData, airport);

        entityData = new AirportEntityData();
        entityData.airportEntityType = AirportEntityType.hangarModernFuelStation;
        entityData.areaName = "area_maintenance_hangar_4";
        entityData.slotName = "slot_upgrade_2";
        AMCore.Instance.controllers.airportEntities.CreateWOFromEntityData(entityData, airport);

        entityData = new AirportEntityData();
        entityData.airportEntityType = AirportEntityType.hangarModern;
        entityData.areaName = "area_maintenance_hangar_5";
        entityData.slotName = "slot_main";
        AMCore.Instance.controllers.airportEntities.CreateWOFromEntityData(entityData, airport);

        entityData = new AirportEntityData();
        entityData.airportEntityType = AirportEntityType.hangarModernRepairStation;
        entityData.areaName = "area_maintenance_hangar_5";
        entityData.slotName = "slot_upgrade_1";
        AMCore.Instance.controllers.airportEntities.CreateWOFromEntityData(entityData, airport);

        entityData = new AirportEntityData();
        entityData.airportEntityType = AirportEntityType.hangarModernRepairStation;
        entityData.areaName = "area_maintenance_hangar_5";
        entityData.slotName = "slot_upgrade_2";
        AMCore.Instance.controllers.airportEntities.CreateWOFromEntityData(entityData, airport);

        //control towers
        entityData = new AirportEntityData();
        // Three towers are placed, one old and two modern, and each then gets one upgrade in
        // slot_upgrade_1 of the same area. The old tower gets a radar expansion and the modern
        // ones get ILS.
        entityData.airportEntityType = AirportEntityType.controlTowerOld;
        entityData.areaName = "area_atc_1";
        entityData.slotName = "slot_main";
        AMCore.Instance.controllers.airportEntities.CreateWOFromEntityData(entityData, airport);

        entityData = new AirportEntityData();
        entityData.airportEntityType = AirportEntityType.controlTowerModern;
        entityData.areaName = "area_atc_2";
        entityData.slotName = "slot_main";
        AMCore.Instance.controllers.airportEntities.CreateWOFromEntityData(entityData, airport);

        entityData = new AirportEntityData();
        entityData.airportEntityType = AirportEntityType.controlTowerModern;
        entityData.areaName = "area_atc_3";
        entityData.slotName = "slot_main";
        AMCore.Instance.controllers.airportEntities.CreateWOFromEntityData(entityData, airport);

        // Upgrades are created after all three main towers, so each targets an area whose main
        // slot is already filled.
        entityData = new AirportEntityData();
        entityData.airportEntityType = AirportEntityType.controlTowerRadarExpansion;
        entityData.areaName = "area_atc_1";
        entityData.slotName = "slot_upgrade_1";
        AMCore.Instance.controllers.airportEntities.CreateWOFromEntityData(entityData, airport);

        entityData = new AirportEntityData();
        entityData.airportEntityType = AirportEntityType.controlTowerILS;
        entityData.areaName = "area_atc_2";
        entityData.slotName = "slot_upgrade_1";
        AMCore.Instance.controllers.airportEntities.CreateWOFromEntityData(entityData, airport);

        entityData = new AirportEntityData();
        entityData.airportEntityType = AirportEntityType.controlTowerILS;
        entityData.areaName = "area_atc_3";
        entityData.slotName = "slot_upgrade_1";
        AMCore.Instance.controllers.airportEntities.CreateWOFromEntityData(entityData, airport);

        // large buildings
        entityData = new AirportEntityData();
        // Large buildings go into fixed named areas. The crew center is placed in area_small_4 and
        // the train station in area_large_8.
        entityData.airportEntityType = AirportEntityType.corporateOffice;
        entityData.areaName = "area_large_1";
        entityData.slotName = "slot_main";
        AMCore.Instance.controllers.airportEntities.CreateWOFromEntityData(entityData, airport);

        entityData = new AirportEntityData();
        entityData.airportEntityType = AirportEntityType.crewCenter;
        entityData.areaName = "area_small_4";
        entityData.slotName = "slot_main";
        AMCore.Instance.controllers.airportEntities.CreateWOFromEntityData(entityData, airport);

        entityData = new AirportEntityData();
        entityData.airportEntityType = AirportEntityType.securityCenter;
        entityData.areaName = "area_large_2";
        entityData.slotName = "slot_main";
        AMCore.Instance.controllers.airportEntities.CreateWOFromEntityData(entityData, airport);

        entityData = new AirportEntityData();
        entityData.airportEntityType = AirportEntityType.fireStation;
        entityData.areaName = "area_large_3";
        entityData.slotName = "slot_main";
        AMCore.Instance.controllers.airportEntities.CreateWOFromEntityData(entityData, airport);

        entityData = new AirportEntityData();
        entityData.airportEntityType = AirportEntityType.transitCenter;
        entityData.areaName = "area_large_4";
        entityData.slotName = "slot_main";
        AMCore.Instance.controllers.airportEntities.CreateWOFromEntityData(entityData, airport);

        entityData = new AirportEntityData();
        entityData.airportEntityType = AirportEntityType.parkingLot;
        entityData.areaName = "area_large_5";
        entityData.slotName = "slot_main";
        AMCore.Instance.controllers.airportEntities.CreateWOFromEntityData(entityData, airport);

        entityData = new AirportEntityData();
        entityData.airportEntityType = AirportEntityType.trainStation;
        entityData.areaName = "area_large_8";
        entityData.slotName = "slot_main";
        AMCore.Instance.controllers.airportEntities.CreateWOFromEntityData(entityData, airport);

        entityData = new AirportEntityData();
        entityData.airportEntityType = AirportEntityType.researchLab;
        entityData.areaName = "area_large_6";
        entityData.slotName = "slot_main";

        // The completion warning is printed only when DebugMaster.LOGS_LEVEL is 2 or higher.
        if (DebugMaster.LOGS_LEVEL >= 2)
        {
            Debug.LogWarning("DONE Injecting Hardcoded AirportData!");
        }
    }
}
