using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The airport layer's scene manager (AMCore.airportManager): the areas and slots of the airport scene,
/// the buildings standing on them (AirportEntity views of the current airport's AirportEntityWOs),
/// and the player's requests to place a building from the inventory.
/// Areas are the children named "area_..." (their type is the Area.AREA_TYPE_ the name starts with),
/// slots the children of an area named "slot_main", "slot_upgrade..." or "slot_gate...";
/// a slot's child "view" is its marker, shown while a building looks for a place.
/// </summary>
public class Airport : MonoBehaviour
{
    public Transform buildingsParent;
    [SerializeField]
    private Transform areasParent;
    [SerializeField]
    private string buildingPrefabPrefix = "l2_building_";

    [HideInInspector]
    public List<Area> areas = new List<Area>();
    [HideInInspector]
    public List<AirportEntity> entities = new List<AirportEntity>();
    [HideInInspector]
    public AirportEntityType requestedEntityType;
    // how far (on the ground) from the slot a building stands on a tap still picks it
    [SerializeField]
    private float pickRadius = 90f;

    // the buttons over the selected building (remove; ok and cancel to confirm), where they were drawn last
    private List<Rect> entityButtonRects = new List<Rect>();
    private float entityButtonSize = 24 * 4;
    private GUIStyle emptyStyle = new GUIStyle();

    void Awake()
    {
        if (buildingsParent == null)
            buildingsParent = transform;
        if (areasParent == null)
            areasParent = transform;
    }

    void OnEnable()
    {
        if (FingerGestureManager.Instance != null)
            FingerGestureManager.Instance.OnTap += OnTap;
    }

    void OnDisable()
    {
        if (FingerGestureManager.Instance != null)
            FingerGestureManager.Instance.OnTap -= OnTap;
        entityButtonRects.Clear();
    }

    void Update()
    {
        GameLayerManager layerManager = AMCore.Instance.gameLayerManager;
        if (layerManager != null && layerManager.currentGameLayer == GameLayerType.airport && AMCore.Instance.controllers.airportCamera != null)
            AirportHelper.Update();
    }

    #region Selecting & removing
    /// <summary>
    /// A tap on the airport (not in placement, which AirportHelper handles) selects the building standing there,
    /// a tap on empty ground drops the selection.
    /// </summary>
    private void OnTap(TapGesture gesture)
    {
        GameLayerManager layerManager = AMCore.Instance.gameLayerManager;
        AirportCameraController cameraController = AMCore.Instance.controllers.airportCamera;
        if (layerManager == null || layerManager.currentGameLayer != GameLayerType.airport || layerManager.transitionBusy || cameraController == null)
            return;
        if (HudManager.isMouseOver || !AirportCameraController.allowGestures || cameraController.GesturesLocked || cameraController.cameraMode != CameraMode.DEFAULT)
            return;

        // a press of the buttons over the selected building is theirs
        Vector2 guiPosition = new Vector2(gesture.Position.x, Screen.height - gesture.Position.y);
        if (entityButtonRects.Exists(item => item.Contains(guiPosition)))
            return;

        AirportEntity tapped = PickEntity(cameraController.getScreenToWorldCoordinates(gesture.Position));
        if (tapped != null && tapped.gameObject == AirportHelper.selectedObject)
            return;

        ClearSelection();
        if (tapped != null)
            StartCoroutine(AirportHelper.SelectEntity(tapped));
    }

    /// <summary>
    /// The building whose slot is closest to a point on the ground, within the pick radius.
    /// </summary>
    public AirportEntity PickEntity(Vector3 groundPoint)
    {
        AirportEntity closest = null;
        float closestDistance = pickRadius;
        foreach (AirportEntity entity in entities)
        {
            if (entity == null || entity.mySlot == null)
                continue;

            Vector3 offset = entity.mySlot.position - groundPoint;
            offset.y = 0f;
            if (offset.magnitude < closestDistance)
            {
                closestDistance = offset.magnitude;
                closest = entity;
            }
        }
        return closest;
    }

    /// <summary>
    /// Drops the selection and the removal it may have started.
    /// </summary>
    public void ClearSelection()
    {
        AirportHelper.UnselectEntity();
        AirportHelper.entitiesInDeleteMode.Clear();
        AirportHelper.selectedObject = null;
    }

    /// <summary>
    /// Removes the selected building (marked for deletion by AirportHelper.EntitySetDeletion) from the airport:
    /// it and its upgrades go back to the inventory.
    /// </summary>
    public void RemoveSelectedEntity()
    {
        AirportEntity entity = AirportHelper.GetAirportEntity(AirportHelper.selectedObject);
        if (entity == null || entity.airportEntityWO == null)
            return;

        AirportEntityWO entityWO = entity.airportEntityWO;
        string buildingName = entityWO.mySharedInfo != null ? entityWO.mySharedInfo.FullName : entityWO.myData.airportEntityType.ToString();
        AirportHelper.AddBuildingAndUpgradesToInventory(entityWO);
        DeleteEntity(entity.gameObject, false, 0f, true);
        ClearSelection();

        GRPCore.Instance.simpleAudioManager.Play(3, "SelectGenericBuildingSound", 0.7f);
        AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction, "Removed building", buildingName, 0L);
    }

    // over the selected building: its remove button, or, once removal is asked, ok and cancel
    void OnGUI()
    {
        entityButtonRects.Clear();

        GameLayerManager layerManager = AMCore.Instance.gameLayerManager;
        AirportCameraController cameraController = AMCore.Instance.controllers.airportCamera;
        if (layerManager == null || layerManager.currentGameLayer != GameLayerType.airport || layerManager.transitionBusy
            || cameraController == null || cameraController.cameraMode != CameraMode.DEFAULT || AirportHelper.selectedObject == null || Camera.main == null)
            return;

        Vector3 pos = Camera.main.WorldToViewportPoint(AirportHelper.selectedObject.transform.position);
        float x = pos.x * Screen.width - 50f;
        float y = Screen.height - pos.y * Screen.height - 150f;

        if (AirportHelper.entitiesInDeleteMode.Count == 0)
        {
            Texture removeTexture = AMCore.Instance.libraries.airportGUI.buttons_cards["remove"];
            Rect removeRect = new Rect(x + entityButtonSize / 5f, y, removeTexture.width, removeTexture.height);
            entityButtonRects.Add(removeRect);
            if (GUI.Button(removeRect, removeTexture, emptyStyle))
            {
                cameraController.LockGestures(.3f);
                AirportHelper.EntitySetDeletion(AirportHelper.selectedObject);
            }
        }
        else
        {
            Texture okTexture = AMCore.Instance.libraries.airportGUI.buttons_confirmation["ok"];
            Texture cancelTexture = AMCore.Instance.libraries.airportGUI.buttons_confirmation["cancel"];
            Rect okRect = new Rect(x - entityButtonSize / 5f, y, okTexture.width, okTexture.height);
            Rect cancelRect = new Rect(x + entityButtonSize / 1.5f, y, cancelTexture.width, cancelTexture.height);
            entityButtonRects.Add(okRect);
            entityButtonRects.Add(cancelRect);
            if (GUI.Button(okRect, okTexture, emptyStyle))
            {
                cameraController.LockGestures(.3f);
                RemoveSelectedEntity();
            }
            else if (GUI.Button(cancelRect, cancelTexture, emptyStyle))
            {
                cameraController.LockGestures(.3f);
                ClearSelection();
            }
        }
    }
    #endregion

    #region Areas & slots
    /// <summary>
    /// Reads the areas and slots from the scene. markOccupiedSlots: mark the slots the placed buildings stand on.
    /// </summary>
    public void CreateAirportSlots(bool markOccupiedSlots)
    {
        areas.Clear();
        CollectAreas(areasParent != null ? areasParent : transform);

        if (markOccupiedSlots)
            MarkOccupiedSlots();

        if (DebugMaster.LOGS_LEVEL >= 3)
            Debug.Log("CreateAirportSlots: " + areas.Count + " areas");
    }

    private void CollectAreas(Transform parent)
    {
        foreach (Transform child in parent)
        {
            if (!child.name.StartsWith("area_"))
            {
                CollectAreas(child);
                continue;
            }

            Area area = new Area();
            area.name = child.name;
            area.type = GetAreaType(child.name);
            area.transform = child;
            foreach (Transform slotTransform in child)
            {
                if (slotTransform.name.StartsWith("slot"))
                    area.slots.Add(AirportHelper.CreateSlot(slotTransform, area));
            }
            areas.Add(area);
        }
    }

    // the longest area type the name starts with ("area_terminal_2" is an area_terminal)
    private static string GetAreaType(string areaName)
    {
        string found = null;
        foreach (string type in Area.GetTypeList())
        {
            if (areaName.StartsWith(type) && (found == null || type.Length > found.Length))
                found = type;
        }
        return found ?? areaName;
    }

    /// <summary>
    /// Makes all slots free again, then marks the slots of the buildings that stand in the scene.
    /// </summary>
    public void ResetSlots()
    {
        UnHighlightSlots();
        foreach (Area area in areas)
            area.Reset();

        MarkOccupiedSlots();
    }

    private void MarkOccupiedSlots()
    {
        foreach (AirportEntity entity in entities)
        {
            if (entity == null || entity.airportEntityWO == null || entity.airportEntityWO.myData == null)
                continue;

            Slot slot = FindSlot(entity.airportEntityWO.myData.areaName, entity.airportEntityWO.myData.slotName);
            if (slot != null)
                OccupySlot(slot, entity);
        }
    }

    private Slot FindSlot(string areaName, string slotName)
    {
        Area area = areas.Find(item => item.name == areaName);
        return area != null ? area.slots.Find(item => item.name == slotName) : null;
    }

    private void OccupySlot(Slot slot, AirportEntity entity)
    {
        slot.occupied = true;
        slot.currentEntityGO = entity.gameObject;
        slot.currentEntityWO = entity.airportEntityWO;
    }

    /// <summary>
    /// The free slots a building of entityType can be placed on now: a main slot of an area of its type,
    /// an upgrade slot of an area whose main building takes it as an upgrade, or a gate slot of an area with a terminal
    /// (within the controller's maximum of terminals per airport and gates per terminal).
    /// </summary>
    public List<Slot> GetCompatibleSlots(AirportEntityType entityType)
    {
        List<Slot> result = new List<Slot>();
        AirportEntitySharedInfo info = AMCore.Instance.libraries.sharedInfo.AirportEntitySharedInfo.Find(item => item.EntityType == entityType);
        if (info == null)
            return result;

        AirportEntityController entityController = AMCore.Instance.controllers.airportEntities;
        AirportWO airportWO = AMCore.Instance.gameLayerManager != null ? AMCore.Instance.gameLayerManager.currentAirportWorldObject : null;
        if (info.EntityFunction == AirportEntityFunction.terminal && airportWO != null && entityController != null
            && airportWO.Terminals.Count >= entityController.MaxTerminalsPerAirport)
            return result;

        foreach (Area area in areas)
        {
            foreach (Slot slot in area.slots)
            {
                if (slot.occupied || !slot.compatibleBuildings.Contains(entityType))
                    continue;

                if (slot.slotType != SlotType.main)
                {
                    Slot mainSlot = area.GetMainSlot();
                    if (mainSlot == null || !mainSlot.occupied || mainSlot.currentEntityWO == null)
                        continue;

                    AirportEntitySharedInfo mainInfo = mainSlot.currentEntityWO.mySharedInfo;
                    if (slot.slotType == SlotType.gate)
                    {
                        // a gate belongs to the terminal of its area
                        TerminalWO terminal = mainSlot.currentEntityWO as TerminalWO;
                        if (terminal == null || (entityController != null && terminal.Gates.Count >= entityController.MaxGatesPerTerminal))
                            continue;
                    }
                    else if (mainInfo == null || mainInfo.upgradeBuildings == null || !mainInfo.upgradeBuildings.Contains(entityType))
                        continue;
                }

                result.Add(slot);
            }
        }
        return result;
    }

    private void HighlightSlots(List<Slot> slots)
    {
        UnHighlightSlots();
        foreach (Slot slot in slots)
        {
            Transform view = slot.transform != null ? slot.transform.FindChild("view") : null;
            if (view != null)
                view.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Hides the markers of all slots.
    /// </summary>
    public void UnHighlightSlots()
    {
        foreach (Area area in areas)
        {
            foreach (Slot slot in area.slots)
            {
                Transform view = slot.transform != null ? slot.transform.FindChild("view") : null;
                if (view != null)
                    view.gameObject.SetActive(false);
            }
        }
    }
    #endregion

    #region Placement
    /// <summary>
    /// Starts placing a building of entityType from the inventory: the building follows the finger and snaps to the
    /// free compatible slots, which are highlighted. Returns null when placement started; when there is no slot for it,
    /// the inventory key to show instead: a main building in the inventory that takes this building as an upgrade,
    /// or the building itself.
    /// </summary>
    public string RequestBuildingPlacement(AirportEntityType entityType)
    {
        DictionaryTextVariable[] building = new DictionaryTextVariable[] {
            new DictionaryTextVariable("Building", DictionaryDeserializer.GetText("BuildingTitle_" + entityType, true))
        };

        // the tech tree: a building of a later era, or whose required buildings aren't here, can't be built
        BuildingWrapper wrapper = TechtreeManager.Instance.getBuildings(false).Find(item => item._type == entityType);
        if (wrapper == null || wrapper.islocked)
        {
            LogWindow.AddMessage(wrapper == null ? DictionaryDeserializer.GetDynamicText("BuildingLockedByEra", building) : wrapper.reasonWhyLocked,
                LogWindowItemSpawnPosition.DEFAULT);
            GRPCore.Instance.simpleAudioManager.Play(AEAudioChannel.sharedLayers, "DenyOrErrorSound", 0.75f);
            return null;
        }

        ClearSelection();
        requestedEntityType = entityType;
        List<Slot> compatibleSlots = GetCompatibleSlots(entityType);

        if (compatibleSlots.Count == 0)
        {
            if (DebugMaster.LOGS_LEVEL >= 2)
                Debug.LogWarning("RequestBuildingPlacement: no free slot for " + entityType);

            LogWindow.AddMessage(DictionaryDeserializer.GetDynamicText("NoFreeSlotForBuilding", building), LogWindowItemSpawnPosition.DEFAULT);
            GRPCore.Instance.simpleAudioManager.Play(AEAudioChannel.sharedLayers, "DenyOrErrorSound", 0.75f);

            InventoryData inventory = AMCore.Instance.inventoryData;
            if (inventory != null)
            {
                AirportEntitySharedInfo mainBuilding = AMCore.Instance.libraries.sharedInfo.AirportEntitySharedInfo.Find(item =>
                    item.isMainBuilding && item.upgradeBuildings != null && item.upgradeBuildings.Contains(entityType)
                    && inventory.Buildings.Contains(item.EntityType.ToString()));
                if (mainBuilding != null)
                    return mainBuilding.EntityType.ToString();
            }
            return entityType.ToString();
        }

        AirportHelper.InstantiateEntityForPlacement(entityType);
        HighlightSlots(compatibleSlots);
        if (AMCore.Instance.controllers.airportCamera != null)
            AMCore.Instance.controllers.airportCamera.cameraMode = CameraMode.PLACEMENT;
        if (AMCore.Instance.hudManager != null && AMCore.Instance.hudManager.cardManager != null)
            AMCore.Instance.hudManager.cardManager.SetVisible(false);

        return null;
    }

    /// <summary>
    /// Puts the view of a building on the slot its data names.
    /// visualOnly: only show it (the world object is not part of the airport any more, e.g. it is about to be replaced).
    /// keepInventory: the building doesn't come out of the inventory (loading the airport, templates); a building the
    /// player places does.
    /// </summary>
    public void PlaceEntity(AirportEntityWO entityWO, bool visualOnly, bool keepInventory)
    {
        if (entityWO == null || entityWO.myData == null)
        {
            if (DebugMaster.LOGS_LEVEL >= 1)
                Debug.LogError("PlaceEntity: no entity data");
            return;
        }

        AirportEntityData data = entityWO.myData;
        Slot slot = FindSlot(data.areaName, data.slotName);
        if (slot == null)
        {
            if (DebugMaster.LOGS_LEVEL >= 1)
                Debug.LogError("PlaceEntity: slot " + data.areaName + "/" + data.slotName + " not found for " + data.airportEntityType);
            return;
        }
        if (slot.occupied && slot.currentEntityGO != null)
        {
            if (DebugMaster.LOGS_LEVEL >= 2)
                Debug.LogWarning("PlaceEntity: slot " + data.areaName + "/" + data.slotName + " is occupied, " + data.airportEntityType + " not placed");
            return;
        }

        string key = buildingPrefabPrefix + data.airportEntityType;
        GameObject entityGO = null;
        if (AMCore.Instance.libraries.prefabs.airportEntitiePool != null)
            entityGO = AMCore.Instance.libraries.prefabs.airportEntitiePool.Fetch(key);
        if (entityGO == null)
            entityGO = new GameObject(key);

        entityGO.transform.parent = buildingsParent;
        entityGO.transform.position = slot.transform.position;
        entityGO.transform.rotation = slot.transform.rotation;

        AirportEntity entity = entityGO.GetComponent<AirportEntity>();
        if (entity == null)
            entity = entityGO.AddComponent<AirportEntity>();
        entity.airportEntityWO = entityWO;
        entity.mySlot = slot.transform;
        GameObject building = AirportHelper.GetFilterdBuildingChild(entityGO, data.airportEntityType, data.areaName, data.slotName);
        entity.entityAsset = building != null ? building.transform : null;
        entity.SetEntityMode(AirportEntityMode.DEFAULT);

        OccupySlot(slot, entity);
        entities.Add(entity);

        if (!visualOnly && !keepInventory)
        {
            if (AMCore.Instance.inventoryData != null)
                AMCore.Instance.inventoryData.RemoveBuilding(data.airportEntityType.ToString(), false);
            AirportHelper.UnselectEntity();
        }

        if (DebugMaster.LOGS_LEVEL >= 3)
            Debug.Log("PlaceEntity: " + data.airportEntityType + " on " + data.areaName + "/" + data.slotName);
    }

    /// <summary>
    /// Removes the building view entityGO from its slot; a main building takes the upgrades of its area along.
    /// returnToInventory: the buildings go back to the inventory. delay: seconds before the view disappears.
    /// removeWorldObject: the buildings' world objects are removed from the airport too.
    /// </summary>
    public void DeleteEntity(GameObject entityGO, bool returnToInventory, float delay, bool removeWorldObject)
    {
        AirportEntity entity = AirportHelper.GetAirportEntity(entityGO);
        if (entity == null)
        {
            if (DebugMaster.LOGS_LEVEL >= 2)
                Debug.LogWarning("DeleteEntity: no airport entity on " + (entityGO != null ? entityGO.name : "null"));
            return;
        }

        AirportEntityWO entityWO = entity.airportEntityWO;
        if (entityWO != null && entityWO.myData != null)
        {
            if (entityWO.mySharedInfo != null && entityWO.mySharedInfo.isMainBuilding)
            {
                string areaName = entityWO.myData.areaName;
                List<AirportEntity> upgrades = entities.FindAll(item => item != entity && item.airportEntityWO != null && item.airportEntityWO.myData != null
                    && item.airportEntityWO.myData.areaName == areaName && !item.airportEntityWO.mySharedInfo.isMainBuilding);
                foreach (AirportEntity upgrade in upgrades)
                    DeleteEntity(upgrade.gameObject, returnToInventory, delay, removeWorldObject);
            }

            if (returnToInventory && AMCore.Instance.inventoryData != null)
                AMCore.Instance.inventoryData.AddBuilding(entityWO.myData.airportEntityType);

            Slot slot = FindSlot(entityWO.myData.areaName, entityWO.myData.slotName);
            if (slot != null && slot.currentEntityGO == entity.gameObject)
                slot.Reset();
        }

        entities.Remove(entity);
        AirportHelper.entitiesInDeleteMode.Remove(entity);
        if (AirportHelper.selectedObject == entity.gameObject)
            AirportHelper.selectedObject = null;

        if (removeWorldObject && entityWO != null)
            AMCore.Instance.controllers.airportEntities.RemoveAirportEntityWO(entityWO);

        entity.SetEntityMode(AirportEntityMode.DEFAULT);
        entity.airportEntityWO = null;
        entity.mySlot = null;

        if (delay > 0f)
            StartCoroutine(RemoveEntityView(entity.gameObject, delay));
        else
            PrefabPool.ReturnToPool(entity.gameObject);

        if (DebugMaster.LOGS_LEVEL >= 3)
            Debug.Log("DeleteEntity: " + entity.name + (returnToInventory ? " (back to inventory)" : string.Empty));
    }

    private IEnumerator RemoveEntityView(GameObject entityGO, float delay)
    {
        yield return new WaitForSeconds(delay);

        if (entityGO != null)
            PrefabPool.ReturnToPool(entityGO);
    }
    #endregion
}
