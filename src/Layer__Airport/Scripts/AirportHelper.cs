/*
 * Static helper behind the airport screen's building selection, deletion marking and drag-to-slot
 * placement; every piece of state is a static field shared by all callers. Init resets that state
 * and subscribes OnDrag and OnTap to the gesture manager, and Dispose unsubscribes them, so the
 * two should be called in pairs. Drag gestures only record whether snapping is allowed and where
 * the finger is in world space. Update, which must run repeatedly while the camera is in placement
 * mode, reads that state to move the placement object or snap it to the nearest compatible slot,
 * and a tap snaps it straight to the tapped slot. EntitySetDeletion decides whether a building may
 * be removed and marks it, plus its area's upgrades, in entitiesInDeleteMode, which UnselectEntity
 * later reverts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public static class AirportHelper
{
    /// <summary>
    /// Cached scene Airport; FindObjectOfType returns null when none exists, so the getter keeps
    /// searching on each access until one is found.
    /// </summary>
    private static Airport _airport;
    private static Airport airport
    {
        get
        {
            // Auto-assign reference workaround
            if (_airport == null)
                _airport = (Airport)UnityEngine.Object.FindObjectOfType(typeof(Airport));

            return _airport;
        }
    }
    /// <summary>
    /// Cached camera controller taken from AMCore on first use; placement-mode checks throughout
    /// read its cameraMode.
    /// </summary>
    private static AirportCameraController _cameraControls;
    private static AirportCameraController cameraControls
    {
        get
        {
            // Auto-assign reference workaround
            if (_cameraControls == null)
                _cameraControls = AMCore.Instance.controllers.airportCamera;

            return _cameraControls;
        }
    }

    /// <summary>
    /// Set by SelectEntity and reverted to DEFAULT mode by UnselectEntity, which does not null it.
    /// </summary>
    public static GameObject selectedObject = null;
    /// <summary>
    /// Entities currently shown in DELETION or SUB_DELETION mode; EntitySetDeletion clears it at
    /// the start of each non-placement call, and UnselectEntity resets their modes without emptying
    /// it.
    /// </summary>
    public static List<AirportEntity> entitiesInDeleteMode = new List<AirportEntity>();

    public static float snapBoundingBoxScale = 6f;
    public static Vector4 placementObjectBoundaries = new Vector4(-1400, 1400, -1400, 400);
    public static GameObject placementObject = null;
    /// <summary>
    /// Instance ID of the slot last snapped to or found nearest; Update compares it with the
    /// current nearest slot to detect a move to a different slot, and it starts at 0 before any
    /// slot is seen.
    /// </summary>
    private static int previousSlotID = 0;

    /// <summary>
    /// True only while a drag is in progress and the object has not just snapped; snapping sets it
    /// false so the object stays put until the next drag movement.
    /// </summary>
    private static bool allowDragSnapping = false;
    /// <summary>
    /// World point under the finger from the last accepted drag move; it stays at the origin until
    /// the first such move, so Update measures slot distances from there.
    /// </summary>
    private static Vector3 fingerPositionOnWorld = Vector3.zero;

    /// <summary>
    /// Clears all shared state before subscribing; a second Init without Dispose would add each
    /// handler again and deliver every gesture twice.
    /// </summary>
    public static void Init()
    {
        entitiesInDeleteMode.Clear();
        selectedObject = null;
        allowDragSnapping = false;
        fingerPositionOnWorld = Vector3.zero;
        placementObject = null;

        FingerGestureManager.Instance.OnDrag += OnDrag;
        FingerGestureManager.Instance.OnTap += OnTap;
    }

    /// <summary>
    /// Leaves allowDragSnapping and fingerPositionOnWorld untouched; Init resets those.
    /// </summary>
    public static void Dispose() {
        selectedObject = null;
        placementObject = null;
        entitiesInDeleteMode.Clear();

        FingerGestureManager.Instance.OnDrag -= OnDrag;
        FingerGestureManager.Instance.OnTap -= OnTap;
    }

    #region Airport Entity methods
    /// <summary>
    /// Returns the first slot whose name matches exactly, or null when none matches.
    /// </summary>
    public static Slot GetSlotByName(List<Slot> slots, string slotName)
    {
        return slots.Find(item => item.name == slotName);
    }

    public static Area GetAreaByName(string areaName)
    {
        return airport.areas.Find(item => item.name == areaName);
    }

    /// <summary>
    /// Returns null instead of an empty list when no area has that name.
    /// </summary>
    public static List<Slot> GetSlotsByAreaName(string areaName)
    {
        Area a = airport.areas.Find(item => item.name == areaName);
        return (a != null) ? a.slots : null;
    }

    /// <summary>
    /// Sets the slot type and compatible entity types from the transform's name. An exact
    /// "slot_main" accepts main buildings whose requiredAreaType equals this area's type. A name
    /// containing "slot_upgrade" accepts every non-main, non-gate entity, with no area check. A
    /// name containing "slot_gate" accepts gate entities. The checks run in that order, so a name
    /// containing both "slot_upgrade" and "slot_gate" becomes an upgrade slot. Any other name keeps
    /// the default slotType and an empty compatibility list.
    /// </summary>
    public static Slot CreateSlot(Transform slotTransform, Area area)
    {
        Slot s = new Slot();
        s.transform = slotTransform;
        s.name = slotTransform.name;
        s.parentArea = area;
        s.compatibleBuildings.Clear();

        List<AirportEntitySharedInfo> entityPool = AMCore.Instance.libraries.sharedInfo.AirportEntitySharedInfo;
		if (s.name == "slot_main") {
            List<AirportEntitySharedInfo> list = entityPool.FindAll(item => item.requiredAreaType == area.type && item.isMainBuilding);
			s.compatibleBuildings = CopyEnumValues(list);
			s.slotType = SlotType.main;
		} else if (s.name.Contains("slot_upgrade")) {
            List<AirportEntitySharedInfo> list = entityPool.FindAll(item => !item.isMainBuilding && item.EntityFunction != AirportEntityFunction.gate);
			s.compatibleBuildings = CopyEnumValues(list);
			s.slotType = SlotType.upgrade;
        }
        else if (s.name.Contains("slot_gate")) {
            List<AirportEntitySharedInfo> list = entityPool.FindAll(item => item.EntityFunction == AirportEntityFunction.gate);
            s.compatibleBuildings = CopyEnumValues(list);
            s.slotType = SlotType.gate;
        }

        return s;
    }

	/// <summary>
	/// Projects shared-info entries onto their EntityType in the same order; the capacity is preset
	/// from the source count.
	/// </summary>
	private static List<AirportEntityType> CopyEnumValues(List<AirportEntitySharedInfo> from) {
		List<AirportEntityType> ret = new List<AirportEntityType>(from.Count);
		foreach (AirportEntitySharedInfo i in from)
			ret.Add(i.EntityType);
		return ret;
	}
    #endregion

    #region Airport Entity Calculations methods
    /// <summary>
    /// Links a gate to its terminal by area name alone and returns the first terminal in the same
    /// area; null when the airport or its terminal list is missing.
    /// </summary>
    public static TerminalWO GetParentTerminalFromGateData(AirportWO parentAirport, AirportEntityData data) {
        if (parentAirport == null || parentAirport.Terminals == null)
            return null;

        return parentAirport.Terminals.Find(item => item.myData.areaName == data.areaName);
    }

    /// <summary>
    /// A main building's price includes every non-main entity in its area, and the sum is then
    /// scaled by the removal percentage and truncated by the int cast. Example: a main building
    /// priced 1000 with upgrades of 200 and 300 and a percentage of 0.5 gives (1000+200+300)*0.5 =
    /// 750. A non-main entity returns only its own scaled price, and null input returns 0.
    /// </summary>
    public static int GetEntityPlusUpgradesRemovePrice(AirportEntityWO entity) {
        if (entity == null) {
            if (DebugMaster.LOGS_LEVEL >= 1)
                Debug.LogError("GetBuildingRemovePrice: entity null");

            return 0;
        }

        AirportWO parentAirport = entity.ParentAirport;
        if (parentAirport == null) {
            if (DebugMaster.LOGS_LEVEL >= 1)
                Debug.LogError("GetBuildingRemovePrice: parent airport null");

            return 0;
        }

        float retPrice = entity.mySharedInfo.Price;
        if (entity.mySharedInfo.isMainBuilding) {
            List<AirportEntityWO> entities = parentAirport.GetAllAirportEntities(false);
            List<AirportEntityWO> upgradeList = entities.FindAll(item => !item.mySharedInfo.isMainBuilding && item.myData.areaName == entity.myData.areaName);
            foreach (AirportEntityWO eItem in upgradeList) {
                retPrice += eItem.mySharedInfo.Price;
            }
        }

        return (int)(retPrice * AMCore.Instance.settings.financial.BuildingRemovePercentage);
    }

    /// <summary>
    /// Mirrors the pricing rule above: the entity's own type is always added, and a main building
    /// also adds each non-main entity sharing its area name. With no parent airport it logs and
    /// still adds only the entity itself.
    /// </summary>
    public static void AddBuildingAndUpgradesToInventory(AirportEntityWO entity) {
        if (entity == null) {
            if (DebugMaster.LOGS_LEVEL >= 1)
                Debug.LogError("GetBuildingRemovePrice: entity null");

            return;
        }

        AirportWO parentAirport = entity.ParentAirport;
        if (parentAirport == null && DebugMaster.LOGS_LEVEL >= 1)
            Debug.LogError("GetBuildingRemovePrice: parent airport null");

        AMCore.Instance.inventoryData.AddBuilding(entity.myData.airportEntityType);
        if (entity.mySharedInfo.isMainBuilding && parentAirport != null) {
            List<AirportEntityWO> entities = parentAirport.GetAllAirportEntities(false);
            List<AirportEntityWO> upgradeList = entities.FindAll(item => !item.mySharedInfo.isMainBuilding && item.myData.areaName == entity.myData.areaName);
            foreach (AirportEntityWO eItem in upgradeList) {
                AMCore.Instance.inventoryData.AddBuilding(eItem.myData.airportEntityType);
            }
        }
    }
    #endregion

    #region GameObject methods
    /// <summary>
    /// Returns whether the entity was marked for deletion. The rules depend on its function: a
    /// terminal is refused when any airplane's CurrentGateID matches one of its gates, and a gate
    /// when any airplane sits at it. A runway is refused when it is the only runway or a plane is
    /// using it. Any other building is refused when a pathfinding airplane's destination is its
    /// grid dummy. A refusal logs the message and returns false. In placement mode, or for a null
    /// object or one without an AirportEntity, nothing is marked and beDelete stays true.
    /// </summary>
    public static bool EntitySetDeletion(GameObject obj) {
        bool beDelete = true;
        string errorMessage = string.Empty;
        if (AirportHelper.cameraControls.cameraMode != CameraMode.PLACEMENT) {
            entitiesInDeleteMode.Clear();
            if (obj != null) {
                AirportEntity ae = AirportHelper.GetAirportEntity(obj);
                if (ae != null) {
                    // Looked up here, but only the final fallback branch uses it.
                    AStarManager astar = (AStarManager)UnityEngine.Object.FindObjectOfType(typeof(AStarManager));
                    if (ae.airportEntityWO.mySharedInfo.EntityFunction == AirportEntityFunction.terminal) {
                        if (ae.airportEntityWO is TerminalWO) {
                            TerminalWO termWO = (TerminalWO)ae.airportEntityWO;
                            foreach (GateWO gateItem in termWO.Gates) {
                                GateWO gate = gateItem;
                                // Copies the loop variable into a local so the lambda captures
                                // this gate's value.
                                if (AMCore.Instance.worldData.airplanes.FindIndex(item => item.CurrentGateID == gate.ID) > -1) {
                                    beDelete = false;
                                    errorMessage = DictionaryDeserializer.GetText("DeleteTerminalPlaneUsingError");
                                    break;
                                }
                            }
                        }
                    } else if (ae.airportEntityWO.mySharedInfo.EntityFunction == AirportEntityFunction.gate) {
                        // The message is assigned even on success; it is only shown when beDelete
                        // ends up false.
                        beDelete = AMCore.Instance.worldData.airplanes.FindIndex(item => item.CurrentGateID == ae.airportEntityWO.ID) == -1;
                        errorMessage = DictionaryDeserializer.GetText("DeleteGatePlaneUsingError");
                    } else if (ae.airportEntityWO.mySharedInfo.EntityFunction == AirportEntityFunction.runway) {
                        // Example: with two runways, deletion depends only on whether a plane has
                        // this one as CurrentRunwayID; with one runway it is always refused.
                        if (ae.airportEntityWO.ParentAirport != null && ae.airportEntityWO.ParentAirport.Entities.FindAll(item => item.mySharedInfo.EntityFunction == AirportEntityFunction.runway).Count > 1) {
                            beDelete = AMCore.Instance.worldData.airplanes.FindIndex(item => item.CurrentRunwayID == ae.airportEntityWO.ID) == -1;
                            errorMessage = DictionaryDeserializer.GetText("DeleteRunwayPlaneUsingError");
                        } else {
                            beDelete = false;
                            errorMessage = DictionaryDeserializer.GetText("DeleteRunwayOnlyOneError");
                        }
                    } else {
                        // Without a grid dummy no airplane check runs, so the building may be
                        // deleted.
                        Transform oldestTransform = astar.getAirportEntityGridDummy(ae);
                        if (oldestTransform != null) {
                            foreach (L2Airplane planeItem in astar.airplanes) {
                                if (planeItem.destinationEntity == astar.getAirportEntityGridDummy(ae)) {
                                    // cant delete because the destination is this entity ...
                                    beDelete = false;
                                    errorMessage = DictionaryDeserializer.GetText("DeleteBuildingPlaneUsingError");
                                    break;
                                }
                            }
                        }
                    }

                    if (!beDelete) {
                        LogWindow.AddMessage(string.Empty + errorMessage, LogWindowItemSpawnPosition.DEFAULT);
                        return false;
                    }

                    GRPCore.Instance.simpleAudioManager.Play(3, "ConfirmNotificationSound", 0.7f);
                    ae.SetEntityMode(AirportEntityMode.DELETION);
                    entitiesInDeleteMode.Add(ae);
                    // Deleting a main building also marks every occupied upgrade or gate slot in
                    // its area as SUB_DELETION, so UnselectEntity can later revert them together.
                    if (ae.airportEntityWO.mySharedInfo.isMainBuilding) {
                        Area thisArea = AirportHelper.GetAreaByName(ae.airportEntityWO.myData.areaName);
                        bool bUpgrades = false;
                        foreach (Slot slotItem in thisArea.slots) {
                            if ((slotItem.slotType == SlotType.upgrade || slotItem.slotType == SlotType.gate) && slotItem.occupied) {
                                bUpgrades = true;
                                AirportEntity aeUpgrade = AirportHelper.GetAirportEntity(slotItem.currentEntityGO);
                                if (aeUpgrade != null) {
                                    aeUpgrade.SetEntityMode(AirportEntityMode.SUB_DELETION);
                                    entitiesInDeleteMode.Add(aeUpgrade);
                                }
                            }
                        }
                        if (bUpgrades) {
                            LogWindow.AddMessage(DictionaryDeserializer.GetText("DeleteUpgradesWarning"), LogWindowItemSpawnPosition.DEFAULT);
                        }
                    }

                    // Runs only after the entity was accepted and marked.
                    WarnEndangeredConnections(ae.airportEntityWO);
                }
            }
        }
        return beDelete;
    }

    /// <summary>
    /// Collects the non-empty destination keys of a gate, or of every gate in a terminal, and warns
    /// only when AirportEntitiesStateHelper reports that the gates cannot migrate. The keys are
    /// appended to the localized prefix. Example: with keys A, B and C, the loop runs once and adds
    /// "A,", then the last two give "B &amp; C !". Two keys give "A &amp; B !", and one gives "A
    /// !".
    /// </summary>
    private static void WarnEndangeredConnections(AirportEntityWO airportEntityWO) {
        List<string> endangeredDestKeys = new List<string>();

        if (airportEntityWO is GateWO) {
            GateWO gIn = ((GateWO)airportEntityWO);
            if (gIn.DestinationKey != null && gIn.DestinationKey != string.Empty)
                endangeredDestKeys.Add(gIn.DestinationKey);
        }

        if (airportEntityWO is TerminalWO) {
            foreach (GateWO gIn in (airportEntityWO as TerminalWO).Gates) {
                if (gIn.DestinationKey != null && gIn.DestinationKey != string.Empty)
                    endangeredDestKeys.Add(gIn.DestinationKey);
            }
        }

        if (endangeredDestKeys.Count > 0) {
            if (AirportEntitiesStateHelper.CheckIfGateMigrationIsPossible(airportEntityWO)) {
                if (DebugMaster.LOGS_LEVEL >= 2)
                    Debug.LogWarning("WarnEndangeredConnections: No error message required, migration possible...");
            } else {
                string endangered = DictionaryDeserializer.GetText("DeleteGateConnectionWarning");
                if (endangeredDestKeys.Count > 2) {
                    for (int i = 0; i < endangeredDestKeys.Count - 2; i++)
                        endangered += endangeredDestKeys[i] + ",";
                }
                if (endangeredDestKeys.Count > 1) {
                    endangered += endangeredDestKeys[endangeredDestKeys.Count - 2] + " & " + endangeredDestKeys[endangeredDestKeys.Count - 1] + " !";
                } else {
                    endangered += endangeredDestKeys[endangeredDestKeys.Count - 1] + " !";
                }

                LogWindow.AddMessage(endangered, LogWindowItemSpawnPosition.DEFAULT);
            }
        }
    }

    /// <summary>
    /// Picks which building child to show from the candidates GameObjectHelper.FindChildren returns
    /// for defaultBuildingName. The first overwrite for this entity type whose entry matches either
    /// the area name or the slot name wins, provided its named child exists. Otherwise the child
    /// named exactly defaultBuildingName is used, or the first candidate. Only the chosen child
    /// stays active. Returns null when entityGO is null or there are no candidates.
    /// </summary>
    public static GameObject GetFilterdBuildingChild(GameObject entityGO, AirportEntityType entityType, string areaName, string slotName, string defaultBuildingName = "building") {
        if (entityGO == null)
            return null;

        Transform filteredTransform = null;
        Transform[] childOptions = GameObjectHelper.FindChildren(entityGO.transform, defaultBuildingName);
        if (childOptions.Length == 0)
            return null;

        if (areaName != null || slotName != null) {
            List<AreaSlotOverwrite> overwrites = AMCore.Instance.libraries.sharedInfo.AirportEntitySlotOverwrites.FindAll(item => item.entityType == entityType);
            foreach (AreaSlotOverwrite overWriteItem in overwrites) {
                // Matching either field is enough, so an entry can be chosen by slot name even
                // when its area name differs.
                AreaSlotOverwriteData data = overWriteItem.overwrites.Find(item => item.matchAreaName == areaName || item.matchSlotName == slotName);
                if (data != null && data.overwriteBuildingGOName != null && data.overwriteBuildingGOName != string.Empty) {
                    foreach (Transform child in childOptions) {
                        if (child.name == data.overwriteBuildingGOName) {
                            filteredTransform = child;
                            break;
                        }
                    }
                }
                if (filteredTransform != null)
                    break;
            }
        }

        if (filteredTransform == null) {
            // None found, take default...
            Transform defaultTransform = childOptions[0];
            foreach (Transform child in childOptions) {
                if (child.name == defaultBuildingName) {
                    defaultTransform = child;
                    break;
                }
            }
            filteredTransform = defaultTransform;
        }

        // Set all childs inactive
        foreach (Transform child in childOptions) {
            child.gameObject.SetActive(child == filteredTransform);
        }

        return filteredTransform.gameObject;
    }

    /// <summary>
    /// Strips the DraggableObject before pooling because InstantiateEntityForPlacement adds a fresh
    /// one each time it fetches from the pool; Unity's Destroy takes effect at the end of the
    /// frame.
    /// </summary>
    public static void RemovePlacementObject() {
        if (placementObject != null) {
            UnityEngine.Object.Destroy(placementObject.GetComponent<DraggableObject>());
            PrefabPool.ReturnToPool(placementObject);
        }
        placementObject = null;
    }

    /// <summary>
    /// Returns the non-main entities in the same area, excluding the parent itself; null or
    /// non-main input gives an empty list.
    /// </summary>
    public static List<AirportEntityWO> GetUpgradeBuildings(AirportEntityWO parentEntity) {
        if (parentEntity == null || !parentEntity.mySharedInfo.isMainBuilding) {
            return new List<AirportEntityWO>();
        }

        List<AirportEntityWO> entities = parentEntity.ParentAirport.GetAllAirportEntities(false);
        return entities.FindAll(item => item != parentEntity && !item.mySharedInfo.isMainBuilding && item.myData.areaName == parentEntity.myData.areaName);
    }

    /// <summary>
    /// Coroutine that does all its work before the first yield: it marks the entity, plays a sound
    /// and centres the camera pan on its x and z, leaving pan y unchanged. The zero-second wait
    /// then just ends after one yield.
    /// </summary>
    public static IEnumerator SelectEntity(AirportEntity ae) {
		ae.SetEntityMode(AirportEntityMode.SELECTED);

		selectedObject = ae.gameObject;
		GRPCore.Instance.simpleAudioManager.Play(3, "SelectGenericBuildingSound", 0.7f);
		AirportHelper.cameraControls.panOffset.x = ae.gameObject.transform.position.x;
		AirportHelper.cameraControls.panOffset.z = ae.gameObject.transform.position.z;

        yield return new WaitForSeconds(0);
    }

    /// <summary>
    /// Searches the object and its children; Unity's bool conversion also treats a destroyed
    /// GameObject as null.
    /// </summary>
    public static AirportEntity GetAirportEntity(GameObject go) {
		return go ? go.GetComponentInChildren<AirportEntity>() : null;
    }

    /// <summary>
    /// Reverts every visual state set by placement, deletion and selection to default, but leaves
    /// entitiesInDeleteMode and selectedObject populated.
    /// </summary>
    public static void UnselectEntity() {
        AirportHelper.airport.UnHighlightSlots();
        RemovePlacementObject();
        if (entitiesInDeleteMode.Count > 0) {
            foreach (AirportEntity aeItem in entitiesInDeleteMode) {
                aeItem.SetEntityMode(AirportEntityMode.DEFAULT);
            }
        }

        if (selectedObject != null) {
            AirportEntity ae1 = AirportHelper.GetAirportEntity(selectedObject);
            if (ae1 != null) {
                ae1.SetEntityMode(AirportEntityMode.DEFAULT);
            }
        }
    }

    /// <summary>
    /// Fetches the pooled prefab named "l2_building_" plus the enum name, parents it under the
    /// airport's buildingsParent and makes it draggable. It then snaps straight to the nearest
    /// compatible slot with no distance limit, so it lands in a slot whenever one is compatible.
    /// allowDragSnapping is cleared so Update leaves it there until the next drag.
    /// </summary>
    public static void InstantiateEntityForPlacement(AirportEntityType entityType) {
        RemovePlacementObject();
        
        GameObject ao = AMCore.Instance.libraries.prefabs.airportEntitiePool.Fetch("l2_building_" + entityType.ToString());
        if (ao != null)
            ao.transform.parent = airport.buildingsParent;
        placementObject = ao;
        fingerPositionOnWorld = Vector3.zero;
        if (placementObject != null) {
            DraggableObject draggable = placementObject.AddComponent<DraggableObject>();
            draggable.Init( entityType);
            
            placementObject.name = "placementObject";
            GameObjectHelper.SetCollidersEnabled(placementObject, true);

            Slot slot = GetClosestSlot(draggable.transform.position, float.MaxValue);
            if (slot != null) {
                SnapToSlot(draggable, slot);
                allowDragSnapping = false;
            }
        }
    }

    /// <summary>
    /// Snap radius is 1.5 times the bounding box half-diagonal; example: extents (4, 2, 4) have
    /// magnitude 6, giving a radius of 9 world units. Snapping clears allowDragSnapping, so the
    /// unsnap and follow steps below skip that frame and the object does not immediately come
    /// loose.
    /// </summary>
    public static void Update() {
        if (cameraControls.cameraMode == CameraMode.PLACEMENT && placementObject != null) {
            DraggableObject draggable = placementObject.GetComponent<DraggableObject>();
            if (draggable == null)
                return;

            Slot closestSlot = GetClosestSlot(fingerPositionOnWorld, GameObjectHelper.GetAABoundingBox(draggable.gameObject).extents.magnitude * 1.5f);
            if (closestSlot != null) {
                int slotID = closestSlot.transform.gameObject.GetInstanceID();

                // Snap to close slot
                if (!draggable.snapped && allowDragSnapping) {
                    draggable.Snap(closestSlot, airport.requestedEntityType);
                    allowDragSnapping = false;
                }

                // Unsnap when moving to new slot
                if (previousSlotID != slotID && allowDragSnapping) {
                    draggable.UnSnap();
                }
                previousSlotID = closestSlot.transform.gameObject.GetInstanceID();
            } else if (allowDragSnapping) {
                // Unsnap when moving away of the closeby slot.
                draggable.UnSnap();
            }

            // While unsnapped and dragging, the object eases toward the finger; at 60 fps the
            // factor is about 10/60 = 0.17, closing roughly a sixth of the gap per frame.
            if (!draggable.snapped && allowDragSnapping) {
                draggable.transform.position = Vector3.Lerp(draggable.transform.position, fingerPositionOnWorld, Time.deltaTime * 10);
            }
        }
    }

    /// <summary>
    /// Records the slot's ID as previousSlotID so Update does not read the fresh snap as a move to
    /// another slot; the camera pan is also centred on the slot.
    /// </summary>
    private static void SnapToSlot(DraggableObject dragObject, Slot slot) {
        if (slot != null) {
            dragObject.Snap(slot, airport.requestedEntityType);
            cameraControls.panOffset.x = slot.transform.position.x;
            cameraControls.panOffset.z = slot.transform.position.z;
            previousSlotID = slot.transform.gameObject.GetInstanceID();
        }
    }

    /// <summary>
    /// Returns the compatible slot nearest to pos and strictly closer than maxDistance; on equal
    /// distances the earlier slot is kept, and null is returned when none qualifies.
    /// </summary>
    private static Slot GetClosestSlot(Vector3 pos, float maxDistance) {
        Slot closestSlot = null;
        List<Slot> compSlots = AirportHelper.airport.GetCompatibleSlots(AirportHelper.airport.requestedEntityType);
        if (compSlots.Count > 0) {
            float distance = float.MaxValue;
            foreach (Slot slotItem in compSlots) {
                float slotDistance = Vector3.Distance(slotItem.transform.position, pos);

                if (slotDistance < distance && slotDistance < maxDistance) {
                    distance = slotDistance;
                    closestSlot = slotItem;
                }
            }
        }
        return closestSlot;
    }
    #endregion

    #region FingerGesture event handling
    /// <summary>
    /// Only the Started, Updated and Ended phases are handled; any other phase is ignored.
    /// </summary>
    public static void OnDrag(DragGesture gesture) {
        switch (gesture.Phase) {
            case ContinuousGesturePhase.Started:
                OnDragBegin();
                break;
            case ContinuousGesturePhase.Updated:
                OnDragMove(gesture.Position, gesture.DeltaMove);
                break;
            case ContinuousGesturePhase.Ended:
                OnDragEnd();
                break;
        }
    }

    /// <summary>
    /// A drag that starts over the HUD does not enable snapping, but OnDragMove enables it on the
    /// first movement anyway.
    /// </summary>
    private static void OnDragBegin() {
        if (AMCore.Instance.gameLayerManager.transitionBusy) {
            if (DebugMaster.LOGS_LEVEL >= 3)
                Debug.Log("Can't drag; transitionBusy still busy!");
            return;
        }

        if (!HudManager.isMouseOver) {
            allowDragSnapping = true;
        }
    }

    /// <summary>
    /// Snapping is enabled on every move once no transition is busy, but the finger's world
    /// position is only updated when it is off the HUD, gestures are allowed and the camera is in
    /// placement mode.
    /// </summary>
    private static void OnDragMove(Vector2 fingerPos, Vector2 delta) {
        if (AMCore.Instance.gameLayerManager.transitionBusy) {
            if (DebugMaster.LOGS_LEVEL >= 3)
                Debug.Log("Can't drag; transitionBusy still busy!");
            return;
        }

        allowDragSnapping = true;
        if (!HudManager.isMouseOver && AirportCameraController.allowGestures && cameraControls.cameraMode == CameraMode.PLACEMENT) {
            // Set last Finger World Position for placement object movement
            fingerPositionOnWorld = cameraControls.getScreenToWorldCoordinates(new Vector2(fingerPos.x, fingerPos.y));
        }
    }

    /// <summary>
    /// Stops the placement object following the finger and keeps it from snapping until the next
    /// drag.
    /// </summary>
    private static void OnDragEnd() {
        allowDragSnapping = false;
    }

    /// <summary>
    /// In placement mode with a placement object, the tap picks on the slots layer, and the hit
    /// must have a parent whose name contains "slot". It is matched against each compatible slot's
    /// "view" child; a match snaps the object there and clears drag snapping. Without a
    /// DraggableObject the handler returns at once.
    /// </summary>
    public static void OnTap(TapGesture gesture) {
        if (AMCore.Instance.gameLayerManager.transitionBusy) {
            if (DebugMaster.LOGS_LEVEL >= 3)
                Debug.Log("Can't tap; transitionBusy still busy!");
            return;
        }

        if (AirportCameraController.allowGestures) {
            // Check if placement object is near placement position
            if (!HudManager.isMouseOver && cameraControls.cameraMode == CameraMode.PLACEMENT) {
                if (placementObject != null) {
                    GameObject hitTarget = cameraControls.PickObject(gesture.Position, cameraControls.SlotsLayerMask);
                    if (hitTarget != null) {
                        if (hitTarget.transform.parent != null && hitTarget.transform.parent.name.Contains("slot")) {
                            List<Slot> compSlots = AirportHelper.airport.GetCompatibleSlots(AirportHelper.airport.requestedEntityType);
                            if (compSlots.Count > 0) {
                                foreach (Slot slotItem in compSlots) {
                                    if (slotItem.transform.FindChild("view") == hitTarget.transform) {
                                        DraggableObject draggable = placementObject.GetComponent<DraggableObject>();
                                        if (draggable == null)
                                            return;
                                        SnapToSlot(draggable, slotItem);
                                        allowDragSnapping = false;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Leaves placement mode: clears the slot highlights, pools the placement object, restores the
    /// default camera mode and shows the card UI again.
    /// </summary>
    public static void CancelPlacementMode() {
        airport.UnHighlightSlots();
        RemovePlacementObject();
        cameraControls.cameraMode = CameraMode.DEFAULT;
		GRPCore.Instance.simpleAudioManager.Play(3, "SelectGenericBuildingSound", 0.7f);
		AMCore.Instance.hudManager.cardManager.SetVisible(true);
    }
}
