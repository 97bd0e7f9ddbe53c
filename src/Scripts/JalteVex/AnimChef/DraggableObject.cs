/*
 * Lets a building that is being placed snap to a slot, then be confirmed or cancelled with
 * on-screen buttons. Start loads the two button textures and destroys child objects tagged
 * walkableArea. Snap moves the object onto a slot and records the area, slot and entity type in
 * myAirportEntityData. While the object is snapped, OnGUI draws the buttons, which call
 * placeEntity or cancelPlacement. placeEntity builds from that recorded data, so Snap has to run
 * before confirming.
 */
using UnityEngine;
using JalteVex;
using JalteVex.Garvavik;

public class DraggableObject : MonoBehaviour
{	
	private Texture confirmPlacementTexture;
	private Texture cancelPlacementTexture;
	private float timeSinceLastSnap;
	private Transform entityAsset;

	public AirportEntityData myAirportEntityData;
	public bool snapped = false;
	public float entityButtonSize = 24*4;
	public GUIStyle emptyStyle = new GUIStyle();

	void Start () {
		confirmPlacementTexture = AMCore.Instance.libraries.airportGUI.buttons_confirmation["ok"];
        cancelPlacementTexture = AMCore.Instance.libraries.airportGUI.buttons_confirmation["cancel"];
		this.RemoveWalkableAreas();
	}

	void RemoveWalkableAreas() {
		Transform[] walkableAreas = GameObjectHelper.FindChildrenByTag(transform, "walkableArea", false);
		
		foreach (Transform oneWalkableArea in walkableAreas) {
			Destroy(oneWalkableArea.gameObject);
		}
	}
	
	public void Init(AirportEntityType aet) {
		
		entityAsset = GetEntityBuildingGO(aet, null, null);
	}
	
	public Transform GetEntityBuildingGO(AirportEntityType entityType, string areaName, string slotName) {
		GameObject building = AirportHelper.GetFilterdBuildingChild(this.gameObject, entityType, areaName, slotName, "building");
		return building!=null ? building.transform : null;
	}
	
	/// <summary>
	/// Position and rotation are copied from the slot, and a new data object replaces any data left
	/// from an earlier snap.
	/// </summary>
	public void Snap(Slot slot, AirportEntityType entityType) {

		transform.position = new Vector3(slot.transform.position.x, slot.transform.position.y, slot.transform.position.z);
		transform.rotation = slot.transform.rotation;
		entityAsset = GetEntityBuildingGO(entityType ,slot.parentArea.name, slot.name);
		
		myAirportEntityData = new AirportEntityData();
		myAirportEntityData.areaName = slot.parentArea.name;
		myAirportEntityData.slotName = slot.transform.name;
		myAirportEntityData.airportEntityType = entityType;
		
		snapped = true;
	}
	
	/// <summary>
	/// myAirportEntityData is kept, so a later cancel can still report the last snapped type.
	/// </summary>
	public void UnSnap() {
		transform.rotation = Quaternion.identity;
		snapped = false;
	}
	
	void OnGUI () {
		// Viewport y grows upward while GUI y grows downward, which is why the rectangles below
		// use Screen.height - pos.y * Screen.height. With pos.x at 0.5, a screen 1000 px wide and
		// a button size of 96, confirm is drawn at x -50 + 500 - 19.2 = 430.8 and cancel at x -50
		// + 500 + 64 = 514.
		Vector3 pos = Camera.main.WorldToViewportPoint(this.gameObject.transform.position);
		float placementOffsetX = -50f; // Moves the buttons to the left
		float placementOffsetY = -150f; // Moves the buttons up a bit
		
		if(this.snapped) {
			// Because of the else-if, the cancel button is not drawn in a frame where confirm is
			// clicked.
			if(GUI.Button(new Rect(placementOffsetX + pos.x * Screen.width - this.entityButtonSize / 5, placementOffsetY + Screen.height - pos.y * Screen.height, this.confirmPlacementTexture.width, this.confirmPlacementTexture.height), this.confirmPlacementTexture, this.emptyStyle))
			{
				this.placeEntity();
			}
			else if(GUI.Button(new Rect(placementOffsetX + pos.x * Screen.width + this.entityButtonSize / 1.5f, placementOffsetY + Screen.height - pos.y * Screen.height, this.cancelPlacementTexture.width, this.cancelPlacementTexture.height), this.cancelPlacementTexture, this.emptyStyle)) {
				this.cancelPlacement();
			}
		}
	}
	
	/// <summary>
	/// Builds a world object from the snapped data for the current airport and places it. It then
	/// logs the action and returns the camera to its default mode.
	/// </summary>
	public void placeEntity() {

		Airport airport = (Airport)GameObject.FindObjectOfType(typeof(Airport));
		AirportWO currentAirportWorldObject = AMCore.Instance.gameLayerManager.currentAirportWorldObject;
		AirportEntityWO newAirportEntity = AMCore.Instance.controllers.airportEntities.CreateWOFromEntityData(myAirportEntityData, currentAirportWorldObject);
		airport.PlaceEntity(newAirportEntity, false, false);


		AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction, "Placed building", newAirportEntity.GetSharedInfo().FullName, 0L);

		AirportCameraController airportCameraController = AMCore.Instance.controllers.airportCamera;
		airportCameraController.cameraMode = CameraMode.DEFAULT;
		AMCore.Instance.controllers.airportCamera.LockGestures(.3f);
	}
	
	private void cancelPlacement() {
		AMCore.Instance.hudManager.cardManager.removeAllCards();
		AirportHelper.CancelPlacementMode();
		
		// The cancellation is logged only if the object was snapped at least once and the store
		// has an entry with info for that type.
		if(myAirportEntityData != null) {
			AEStoreItem item  = AMCore.Instance.store.library.GetAssetByStoreId(myAirportEntityData.airportEntityType.ToString());
			
			if(item!=null && item.info != null)
				AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction, "Placed building canceled", item.info.FullName, 0L);
		}
	}
}
