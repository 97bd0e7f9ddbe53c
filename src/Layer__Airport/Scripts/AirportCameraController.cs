using UnityEngine;

/// <summary>
/// The camera of the airport layer: it looks down at panOffset on the ground from distance, under
/// defaultRotationX (pitch) and defaultRotationY (the airport's own heading). Drag pans (with inertia), pinch zooms
/// between minDistance and maxDistance. Entering and exiting the airport swoop the camera down and up with the
/// GameLayerManager's transition.
/// </summary>
public class AirportCameraController : MonoBehaviour {

	public static bool allowGestures = true;

	[HideInInspector]
	public CameraMode cameraMode = CameraMode.DEFAULT;

	public LayerMask SlotsLayerMask;

	public float initialDistance = 1200f;
	public float minDistance = 400f;
	public float maxDistance = 1600f;
	[HideInInspector]
	public float distance = 1200f;

	public float defaultRotationX = 25f;
	[HideInInspector]
	public float defaultRotationY = 0f;

	[HideInInspector]
	public Vector3 panOffset = Vector3.zero;
	[HideInInspector]
	public Vector3 touchDownOffset = Vector3.zero;
	[HideInInspector]
	public Vector3 cameraVelocity = Vector3.zero;

	[SerializeField] private float pinchSpeed = 2f;
	[SerializeField] private float velocityDamping = 5f;
	[SerializeField] private float transitionHeight = 2500f;
	// xMin, xMax, zMin, zMax of panOffset
	[SerializeField] private Vector4 panBoundaries = new Vector4(-1400f, 1400f, -1400f, 400f);

	private bool isActive = false;
	private bool isDragging = false;
	private bool listening = false;
	private float gesturesLockedUntil = 0f;
	private Plane groundPlane = new Plane(Vector3.up, Vector3.zero);

	#region Layer transitions
	public void EnterAirport() {
		AirportWO airportWO = AMCore.Instance.gameLayerManager != null ? AMCore.Instance.gameLayerManager.currentAirportWorldObject : null;
		defaultRotationY = airportWO != null ? airportWO.InitialLayer2CameraRotationY : 0f;
		distance = initialDistance;
		panOffset = Vector3.zero;
		touchDownOffset = Vector3.zero;
		cameraVelocity = Vector3.zero;
		isDragging = false;
		isActive = true;
		cameraMode = CameraMode.ENTER_AIRPORT;

		StartListening();

		if (DebugMaster.LOGS_LEVEL >= 3)
			Debug.Log("AirportCameraController: enter airport " + (airportWO != null ? airportWO.Key : "?"));
	}

	public void ExitAirport() {
		StopListening();
		isDragging = false;
		cameraVelocity = Vector3.zero;
		cameraMode = CameraMode.EXIT_AIRPORT;

		if (DebugMaster.LOGS_LEVEL >= 3)
			Debug.Log("AirportCameraController: exit airport");
	}

	public void RestoreCameraToDefaultMode() {
		isDragging = false;
		cameraVelocity = Vector3.zero;
		isActive = true;
		cameraMode = CameraMode.DEFAULT;
		ApplyCameraPose(0f);
	}

	// the swoop down is over: the airport's controls come up (the world button, the airport's label with its page buttons, the inventory)
	private void ShowAirportHud() {
		HudManager hud = AMCore.Instance.hudManager;
		if (hud == null)
			return;

		hud.layerControlPanel.UpdateMode(GameLayerType.airport);
		hud.genericHudLabel.updatePageButtons();
		hud.inventoryBar.visible = true;
	}

	// back in the world: its controls come back as they were (airports, airplanes, inventory), the airport's label goes
	private void ShowWorldHud() {
		HudManager hud = AMCore.Instance.hudManager;
		if (hud == null)
			return;

		hud.genericHudLabel.Show(false);
		hud.genericHudLabel.visible = false;
		hud.layerControlPanel.UpdateMode(GameLayerType.world);
	}

	/// <summary>
	/// Whether gestures are ignored now (LockGestures).
	/// </summary>
	public bool GesturesLocked {
		get { return Time.realtimeSinceStartup < gesturesLockedUntil; }
	}

	/// <summary>
	/// Ignores gestures for the given seconds (e.g. after a button press, so the same touch doesn't pan the camera).
	/// </summary>
	public void LockGestures(float seconds) {
		gesturesLockedUntil = Time.realtimeSinceStartup + seconds;
		isDragging = false;
	}
	#endregion

	#region Picking
	/// <summary>
	/// The point on the ground (y = 0) under a screen position, Vector3.zero when the ground isn't under it.
	/// </summary>
	public Vector3 getScreenToWorldCoordinates(Vector2 screenCoords) {
		Camera cam = Camera.main;
		if (cam == null)
			return Vector3.zero;

		Ray ray = cam.ScreenPointToRay(screenCoords);
		float enter;
		if (groundPlane.Raycast(ray, out enter))
			return ray.GetPoint(enter);

		return Vector3.zero;
	}

	/// <summary>
	/// The GameObject whose collider (on a layer of mask) is under a screen position, or null.
	/// </summary>
	public GameObject PickObject(Vector2 screenCoords, LayerMask mask) {
		Camera cam = Camera.main;
		if (cam == null)
			return null;

		RaycastHit hit;
		if (Physics.Raycast(cam.ScreenPointToRay(screenCoords), out hit, Mathf.Infinity, mask))
			return hit.collider.gameObject;

		return null;
	}
	#endregion

	#region Update
	void Update() {
		if (!isActive)
			return;

		GameLayerManager layerManager = AMCore.Instance.gameLayerManager;
		switch (cameraMode) {
			case CameraMode.ENTER_AIRPORT:
				if (layerManager == null || !layerManager.transitionBusy) {
					cameraMode = CameraMode.DEFAULT;
					ApplyCameraPose(0f);
					ShowAirportHud();
				} else {
					ApplyCameraPose(layerManager.transitionProgression);
				}
				break;
			case CameraMode.EXIT_AIRPORT:
				if (layerManager == null || layerManager.currentGameLayer == GameLayerType.world) {
					isActive = false;
					ShowWorldHud();
				} else {
					ApplyCameraPose(layerManager.transitionProgression);
				}
				break;
			case CameraMode.TRANSITION:
			case CameraMode.SWITCH_AIRPORT:
				// the GameLayerManager moves the camera itself
				break;
			default:
				UpdateInertia();
				ApplyCameraPose(0f);
				break;
		}
	}

	private void UpdateInertia() {
		if (isDragging)
			return;

		if (cameraVelocity.sqrMagnitude > 0.01f) {
			panOffset += cameraVelocity * Time.deltaTime;
			cameraVelocity *= Mathf.Clamp01(1f - Time.deltaTime * velocityDamping);
		} else {
			cameraVelocity = Vector3.zero;
		}
	}

	/// <summary>
	/// Places the main camera; transition 0 is the normal view, 1 the view high above the airport.
	/// </summary>
	private void ApplyCameraPose(float transition) {
		Camera cam = Camera.main;
		if (cam == null)
			return;

		panOffset.x = Mathf.Clamp(panOffset.x, panBoundaries.x, panBoundaries.y);
		panOffset.y = 0f;
		panOffset.z = Mathf.Clamp(panOffset.z, panBoundaries.z, panBoundaries.w);
		distance = Mathf.Clamp(distance, minDistance, maxDistance);

		Quaternion rotation = Quaternion.Euler(defaultRotationX, defaultRotationY, 0f);
		Vector3 position = panOffset + rotation * new Vector3(0f, 0f, -distance);

		float eased = MathHelper.EaseInOutQ(Mathf.Clamp01(transition), 0f, 1f, 1f);
		cam.transform.position = position + Vector3.up * (transitionHeight * eased);
		cam.transform.rotation = rotation;
	}
	#endregion

	#region Gestures
	private void StartListening() {
		if (listening || FingerGestureManager.Instance == null)
			return;

		FingerGestureManager.Instance.OnDrag += OnDrag;
		FingerGestureManager.Instance.OnPinch += OnPinch;
		listening = true;
	}

	private void StopListening() {
		if (!listening)
			return;

		if (FingerGestureManager.Instance != null) {
			FingerGestureManager.Instance.OnDrag -= OnDrag;
			FingerGestureManager.Instance.OnPinch -= OnPinch;
		}
		listening = false;
	}

	void OnDestroy() {
		StopListening();
	}

	private bool GesturesAllowed() {
		return allowGestures
			&& !HudManager.isMouseOver
			&& Time.realtimeSinceStartup >= gesturesLockedUntil
			&& (cameraMode == CameraMode.DEFAULT || cameraMode == CameraMode.LOOKAT);
	}

	private void OnDrag(DragGesture gesture) {
		switch (gesture.Phase) {
			case ContinuousGesturePhase.Started:
				if (!GesturesAllowed())
					return;
				isDragging = true;
				cameraVelocity = Vector3.zero;
				touchDownOffset = getScreenToWorldCoordinates(gesture.Position);
				break;
			case ContinuousGesturePhase.Updated:
				if (!isDragging || !GesturesAllowed())
					return;
				// keep the grabbed ground point under the finger
				Vector3 fingerOnGround = getScreenToWorldCoordinates(gesture.Position);
				if (fingerOnGround == Vector3.zero || touchDownOffset == Vector3.zero)
					return;
				Vector3 move = touchDownOffset - fingerOnGround;
				move.y = 0f;
				panOffset += move;
				if (Time.deltaTime > 0f)
					cameraVelocity = move / Time.deltaTime;
				ApplyCameraPose(0f);
				break;
			case ContinuousGesturePhase.Ended:
				isDragging = false;
				break;
		}
	}

	private void OnPinch(PinchGesture gesture) {
		if (!GesturesAllowed())
			return;

		distance = Mathf.Clamp(distance - gesture.Delta * pinchSpeed, minDistance, maxDistance);
	}
	#endregion
}
