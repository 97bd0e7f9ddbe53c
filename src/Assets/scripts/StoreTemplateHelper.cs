using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class StoreTemplateHelper : MonoBehaviour
{
    public bool isBusy;

    private AirportEntityWO[] entitiesToDispose;
    private AETemplateItem template;
    private AirportWO airport;
    
    private float delay = 2f;

    private void Start()
    {
        AMCore.Instance.gameLayerManager.OnExitGameLayer += OnExitGameLayer;
    }

    private void OnDestroy()
    {
        AMCore.Instance.gameLayerManager.OnExitGameLayer -= OnExitGameLayer;
    }

    private void OnExitGameLayer(GameLayerType currentGameLayer)
    {
        if (currentGameLayer == GameLayerType.airport)
        {
            //if you left the airport, and this was still busy, we don't need to upgrade it anymore.
            StopCoroutine("DoUpgradeAirportByTemplate");
        }
    }

    public void UpgradeAirportByTemplate(AETemplateItem template, AirportWO airport, float delay = 2f)
    {
        if(isBusy)
        {
            StopCoroutine("DoUpgradeAirportByTemplate");
        }

        this.template = template;
        this.airport = airport;
        this.delay = delay;

        AMCore.Instance.worldData.CheckWorldObjectIntegrity(true);
        PlaceTemplateEnities(template, airport);
        
        GRPCore.Instance.saveGameManager.SaveGameToStorage(SaveGameManager.SavePackageKey_Resume, "Auto");

        StartCoroutine("DoUpgradeAirportByTemplate");
    }

    /// <summary>
    ///  This part sets all buildings to place all the buildings which are in the newTemplate, and unplaces all
    ///  buildings which aren't in the new design.
    /// </summary>
    /// <param name="template"></param>
    /// <param name="airport"></param>
    private void PlaceTemplateEnities(AETemplateItem template, AirportWO airport)
    {
        // different lists needed for ordering of entity data
        List<AirportEntityData> resultList = new List<AirportEntityData>();
        List<AirportEntityData> reservedListMain = new List<AirportEntityData>();
        List<AirportEntityData> reservedListUpgrade = new List<AirportEntityData>();

        List<EntityTemplateWrapper> mainBuildingList = new List<EntityTemplateWrapper>();
        List<EntityTemplateWrapper> upgradeBuildingList = new List<EntityTemplateWrapper>();

        // total cost
        int upgradeCost = 0;

        //Split the the templated list in main and upgrade buildings so we can use the right locators to place the buildings
        int i = template.AirportEntities.Length;
        while (--i > -1)
        {
            var item = template.AirportEntities[i];

            if (item.info.isMainBuilding)
            {
                mainBuildingList.Add(item);
            }
            else
            {
                upgradeBuildingList.Add(item);
            }
        }

        // Create a dictionary of currently free areas.
        var newOccupiedAreas = new Dictionary<Area, AirportEntitySharedInfo>();

        // Create a list of which slots are not free upgrade/ gate slots.
        var occupiedSlots = new List<Slot>();

        // Base the upgrade data on the current airport.
        var airportManager = AMCore.Instance.airportManager;
        airportManager.CreateAirportSlots(false);
        List<Area> myAreas = airportManager.areas;

        // Get all the current entities (in case they don't exist in the new template they need to return into the inventory).
        List<AirportEntityWO> currentEntities = airport.GetAllAirportEntities(false);
        var currentEntitiesCounter = currentEntities.Count;
        while (--currentEntitiesCounter > -1)
        {
            AirportEntityWO currentEntity = currentEntities[currentEntitiesCounter];

            // find slot location of the current main building.
            Area area = myAreas.Find(item => item.name == currentEntity.myData.areaName);
            if (area != null)
            {
                Slot slot = area.slots.Find(item => item.name == currentEntity.myData.slotName);

                if (slot != null)
                {
                    slot.occupied = true;
                    slot.currentEntityWO = currentEntity;

                    //place it into the main or upgrade list (for better order of placing buildings).
                    if (currentEntity.mySharedInfo.isMainBuilding)
                    {
                        reservedListMain.Add(currentEntity.myData.Clone());
                    }
                    else
                    {
                        reservedListUpgrade.Add(currentEntity.myData.Clone());
                    }
                }
                else
                {
                    if (DebugMaster.LOGS_LEVEL >= 2)
                    {
                        Debug.LogWarning("Slot: " + currentEntity.myData.slotName + " could not be found!");
                    }
                }
            }
            else
            {
                if (DebugMaster.LOGS_LEVEL >= 2)
                {
                    Debug.LogWarning("Area: " + currentEntity.myData.areaName + " could not be found!");
                }
            }
        }

        // Add reserved buildings to the result list
        resultList.AddRange(reservedListMain);
        resultList.AddRange(reservedListUpgrade);

        AirportEntityController airportEntityController = AMCore.Instance.controllers.airportEntities;

        //iterate through all main buildings in the new template.
        currentEntitiesCounter = mainBuildingList.Count;
        while (--currentEntitiesCounter > -1)
        {
            EntityTemplateWrapper mainBuilding = mainBuildingList[currentEntitiesCounter];

            // To locate a place for all main buildings specified in the template list, search for a free area of those types.
            List<Area> tempAreaList = myAreas.FindAll(item => !newOccupiedAreas.ContainsKey(item) && item.name.Contains(mainBuilding.info.requiredAreaType));

            // Search for a free main slot.
            var freeMainSlots = new List<Slot>();
            foreach (Area tempArea in tempAreaList)
            {
                Slot tempSlot = tempArea.slots.Find(item => item.slotType == SlotType.main);
                if (tempSlot != null)
                {
                    freeMainSlots.Add(tempSlot);
                }
            }

            // sort mainslots based on their occupied value.
            freeMainSlots.Sort((a, b) => a.occupied.CompareTo(b.occupied));

            // Some files are corrupted and will still have 2 main buildings.
            int amount = Mathf.Min(mainBuilding.amount, freeMainSlots.Count); // variable max is set to availability of main slots.
            if (amount != mainBuilding.amount)
            {
                AddBuildingsToInventory(mainBuilding.type, mainBuilding.amount - amount);
            }

            upgradeCost += (int)mainBuilding.info.Price * amount;

            // add all buildings
            for (int i2 = 0; i2 < amount; i2++)
            {
                Slot currentSlot = freeMainSlots[i2];
                RemoveOverlappingBuilding(currentSlot, resultList);

                // fill in the data
                AirportEntityData airportEntityData = new AirportEntityData();

                airportEntityData.airportEntityType = mainBuilding.type;
                airportEntityData.areaName = currentSlot.parentArea.name;
                airportEntityData.slotName = "slot_main";

                resultList.Add(airportEntityData);
                newOccupiedAreas.Add(currentSlot.parentArea, mainBuilding.info);
            }
        }

        //iterate through all entities in the new template.
        currentEntitiesCounter = upgradeBuildingList.Count;
        while (--currentEntitiesCounter > -1)
        {
            EntityTemplateWrapper upgradeBuilding = upgradeBuildingList[currentEntitiesCounter];

            // Get the buildings of the correct slot type (gate or upgrade).
            // Have to work like this because upgrades can only be placed on upgradeslots, and gates can only be placed on gateslots.
            string correctSlotType = (upgradeBuilding.info.EntityFunction == AirportEntityFunction.gate) ? "slot_gate" : "slot_upgrade";

            var slotCounter = 0; // keep track of how many slots were filled
            foreach (var areaRelatedToName in newOccupiedAreas)
            {
                if(slotCounter >= upgradeBuilding.amount)
                {
                    break;
                }

                if (areaRelatedToName.Value.upgradeBuildings.Contains(upgradeBuilding.type))
                {
                    if (slotCounter >= upgradeBuilding.amount)
                    {
                        break;
                    }

                    foreach (var slot in areaRelatedToName.Key.slots)
                    {
                        if (!occupiedSlots.Contains(slot) && slot.name.Contains(correctSlotType))
                        {
                            RemoveOverlappingBuilding(slot, resultList);

                            //create an airport entity data and place it into a valid slot.
                            AirportEntityData airportEntityData = new AirportEntityData();

                            airportEntityData.airportEntityType = upgradeBuilding.type;
                            airportEntityData.areaName = areaRelatedToName.Key.name;
                            airportEntityData.slotName = slot.name;

                            resultList.Add(airportEntityData);

                            occupiedSlots.Add(slot); // for slotmanagement
                            upgradeCost += (int)upgradeBuilding.info.Price;
                            slotCounter++;

                            if (slotCounter >= upgradeBuilding.amount)
                            {
                                break;
                            }
                        }
                    }
                }
            }

            if (slotCounter < upgradeBuilding.amount)
            {
                AddBuildingsToInventory(upgradeBuilding.type, upgradeBuilding.amount - slotCounter);
            }
        }

        //get all buildings that need to be removed NOT TAKING BEING PLACED INTO ACCOUNT.
        entitiesToDispose = AMCore.Instance.controllers.airports.RemoveAllBuildingsWithoutDisposing(airport);

        //place the buildings correctly.
        foreach (var item in resultList)
        {
            airportEntityController.CreateWOFromEntityData(item, airport);
        }

        airportManager.ResetSlots();

        if (DebugMaster.LOGS_LEVEL >= 3)
        {
            Debug.Log("Upgrade cost: " + upgradeCost);
        }
    }

    private void AddBuildingsToInventory(AirportEntityType airportEntityType, int amount)
    {
        if (DebugMaster.LOGS_LEVEL >= 3)
        {
            Debug.Log("AddBuildingsToInventory: " + airportEntityType + ", amount: " + amount);
        }

        while (--amount > -1)
        {
            if (AMCore.Instance.inventoryData != null)
            {
                AMCore.Instance.inventoryData.AddBuilding(airportEntityType.ToString());
            }
        }
    }

    private void RemoveOverlappingBuilding(Slot slot, List<AirportEntityData> resultList)
    {
        if (slot.occupied)
        {
            int indexToRemove = resultList.FindIndex(item => item.areaName == slot.parentArea.name && item.slotName == slot.name);

            if (indexToRemove != -1)
            {
                if (DebugMaster.LOGS_LEVEL >= 3)
                {
                    Debug.Log("RemoveOverlappingBuilding: " + resultList[indexToRemove].airportEntityType);
                }
                if (AMCore.Instance.inventoryData != null)
                {
                    AMCore.Instance.inventoryData.AddBuilding(resultList[indexToRemove].airportEntityType.ToString());
                }
                resultList.RemoveAt(indexToRemove);
            }
            else
            {
                if (DebugMaster.LOGS_LEVEL >= 1)
                {
                    Debug.LogError("Location of building was NOT found.");
                }
            }
        }
    }

    /// <summary>
    /// Actual upgrading of the airport
    /// </summary>
    /// <returns></returns>
    public IEnumerator DoUpgradeAirportByTemplate()
    {
        if (airport != null)
        {
            isBusy = true;

            var airportManager = AMCore.Instance.airportManager;

            yield return new WaitForSeconds(delay);
            AMCore.Instance.hudManager.fadeOutScreen();
            AMCore.Instance.hudManager.cardManager.removeAllCards();
            AMCore.Instance.hudManager.DisableInput();
            AMCore.Instance.worldInputManager.DisableInput();

            // Close the purchase popup if it hasnt closed yet.
            if (AMCore.Instance.hudManager.storePopup != null)
            {
                AMCore.Instance.hudManager.storePopup.Close();
            }
            AMCore.Instance.hudManager.cardManager.removeAllCards();
            AMCore.Instance.hudManager.DisableInput();
            AMCore.Instance.worldInputManager.DisableInput();

            // Make sure no new entities will be placed when upgrading               
            AMCore.Instance.airportPopulator.populateAirportOnInit = false;

            if (AMCore.Instance.gameLayerManager.currentGameLayer == GameLayerType.airport)
            {
                if(AMCore.Instance.gameLayerManager.currentAirportWorldObject != airport)
                {
                    AMCore.Instance.gameLayerManager.GotoNextAirport(airport, 1, null);

                    // wait until the gotoNextAirport from above has completed
                    while (AMCore.Instance.gameLayerManager.transitionBusy)
                    {
                        yield return new WaitForEndOfFrame();
                    }
                }
            }
            else
            {
                // hop to the airport
                AMCore.Instance.worldInputManager.SelectAndGotoAirport(airport,"Store (bought template)", false);

                while(AMCore.Instance.controllers.worldCamera.moveToBusy
                    || AMCore.Instance.gameLayerManager.currentGameLayer != GameLayerType.airport)
                {
                    yield return new WaitForEndOfFrame();
                } 
            }

            AMCore.Instance.airportPopulator.populateAirportOnInit = true;

            AMCore.Instance.hudManager.cardManager.removeAllCards();
            AMCore.Instance.hudManager.DisableInput();
            AMCore.Instance.worldInputManager.DisableInput();

            if (entitiesToDispose != null)
            {
                if (DebugMaster.LOGS_LEVEL >= 3)
                {
                    Debug.Log("entitiesToDispose: " + entitiesToDispose.Length);
                }

                // add all entities that need to be placed
                var counter = entitiesToDispose.Length;
                while (--counter > -1)
                {
                    airportManager.PlaceEntity(entitiesToDispose[counter], true, true);
                }
            }

            yield return new WaitForSeconds(1);
            var oldEntities = airportManager.entities;

            if (oldEntities != null)
            {
                // get the main Buildings
                var oldMainBuildings = oldEntities.FindAll(item => item.airportEntityWO.mySharedInfo.isMainBuilding);
                var oldUpgradeBuildings = oldEntities.FindAll(item => !item.airportEntityWO.mySharedInfo.isMainBuilding);

                // first clear all previous entities (upgrades first because aStar!)
                var counter2 = oldUpgradeBuildings.Count;
                while (--counter2 > -1)
                {
                    if (oldUpgradeBuildings[counter2].gameObject != null)
                    {
                        airportManager.DeleteEntity(oldUpgradeBuildings[counter2].gameObject, false, 0f, false);
                        yield return new WaitForSeconds(0.04f);
                    }
                }

                counter2 = oldMainBuildings.Count;
                while (--counter2 > -1)
                {
                    if (oldMainBuildings[counter2].gameObject != null)
                    {
                        airportManager.DeleteEntity(oldMainBuildings[counter2].gameObject, false, 0f, false);
                        yield return new WaitForSeconds(0.04f);
                    }
                }
            }
            else
            {
                if (DebugMaster.LOGS_LEVEL >= 2)
                {
                    Debug.LogWarning("Upgrade Airport by template: entities null!");
                }
            }


            // Reset the aStar n' dispose all
            if (AMCore.Instance.airportPopulator != null)
            {
                if (AMCore.Instance.airportPopulator.aStarManager != null)
                {
                    AMCore.Instance.airportPopulator.aStarManager.Dispose(true);
                }
            }

            List<AirportEntityWO> allNewEntities = airport.GetAllAirportEntities(true);
            List<AirportEntityWO> newMainBuildings = allNewEntities.FindAll(item => item.mySharedInfo.isMainBuilding);
            List<AirportEntityWO> newUpgradeBuildings = allNewEntities.FindAll(item => !item.mySharedInfo.isMainBuilding);

            foreach (AirportEntityWO airportEntityWO in newMainBuildings)
            {
                // place the main buildings before any upgrades to prevent overlap of buildings in the model.
                airportManager.PlaceEntity(airportEntityWO, false, true);
                yield return new WaitForSeconds(0.04f);
            }
            foreach (AirportEntityWO airportEntityWO in newUpgradeBuildings)
            {
                // afterwards, place the upgrades.
                airportManager.PlaceEntity(airportEntityWO, false, true);
                yield return new WaitForSeconds(0.04f);
            }

            // dispose all entities, because in the loop we created copies
            if (entitiesToDispose != null)
            {
                var counter = entitiesToDispose.Length;
                while (--counter > -1)
                {
                    entitiesToDispose[counter].Dispose();
                }
            }
        }
        else
        {
            if (DebugMaster.LOGS_LEVEL >= 1)
            {
                Debug.LogError("AREAS UNKNOWN!");
            }
        }

        yield return new WaitForSeconds(0.5f);
        AMCore.Instance.hudManager.fadeInScreen();
        AMCore.Instance.hudManager.EnableInput();
        AMCore.Instance.worldInputManager.EnableInput();

        isBusy = false;
    }
}
