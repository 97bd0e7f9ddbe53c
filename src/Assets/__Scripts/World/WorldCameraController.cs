/*
 * Drives the main camera around a globe centred on the world origin, switching among orbit
 * navigation, following a moving transform, the exit and enter world transitions and a timed
 * zoom-out. Each Update first lets the active state method write currentCamPos and
 * currentCamRotation, then may blend toward them from a pose that TranstitStates captured, adds
 * shake, writes the result to the camera, resizes the far clip plane and raises AfterCamUpdate.
 * The gesture callbacks only store finger points and deltas, and the state methods use them on the
 * next frame. Vector3.zero stands for "no point" for the grabbed, target and touched points.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WorldCameraController : MonoBehaviour {
    /// <summary>
    /// Update has no case for locked, so in that state the computed pose stays as it was last set.
    /// </summary>
    public enum CameraState
    {
        navigator,
        locked,
        followTransform,
        exitWorld,
        enterWorld,
        zoomOut,
    }
    public CameraState camState = CameraState.navigator;

    #region Camera

    /// <summary>
    /// When set, the far clip plane each frame is this transform's distance from the camera plus
    /// cameraFarClippingOffset. Otherwise it is the camera's distance from the origin plus the
    /// offset, for example 250 + 20 = 270 at full zoom.
    /// </summary>
    public Transform cameraFarClippingTarget;
    public float cameraFarClippingOffset = 20f;

    #endregion

    #region gestures
    public bool DebugGestures = true;
    public Rect DebugLabelRect = new Rect(400, 200, 500, 500);

    /// <summary>
    /// AddDebugMessage drops the oldest line once the count reaches this value, so at most
    /// DebugMaxMessages - 1 lines remain, 29 by default.
    /// </summary>
    public int DebugMaxMessages = 30;
    List<string> DebugMessages = new List<string>();
    string DebugString = string.Empty;

    #endregion

    #region Navigator

    [SerializeField]
    private float verticalMinLimit = -35, verticalMaxLimit = 50, pinchSpeed = 1.1f, transitionSpeed = 1.5f, followTransformDragSpeed = 0.333f;

    [SerializeField]
    private float dragMaxDistFromGrabbedPoint = 5f, dragMaxAngleOnGlobe = 45f;
    /// <summary>
    /// World point under the finger when the drag began, or zero when there is no drag or the ray
    /// missed.
    /// </summary>
    Vector3 grabbedPoint = Vector3.zero;
    /// <summary>
    /// Rotation from the previous navigation frame; drag rotations are applied onto it.
    /// </summary>
    Quaternion oldCamRot = Quaternion.identity;

    /// <summary>
    /// Normalised zoom: 0 at zoomDistanceMin and 1 at zoomDistanceMax. The zoomDistance setter
    /// keeps it in step, and StopDrag uses it to scale fling speed.
    /// </summary>
    public float zoomDistanceLerp;

	#endregion

    public AMEvent AfterCamUpdate;

    #region gestures
    Vector2 fingerPosition;


    /// <summary>
    /// World point under the dragging finger; while it is zero, DoStateNavigation skips drag
    /// rotation.
    /// </summary>
    Vector3 targetPoint;

    bool isDragging;

    /// <summary>
    /// Eased progress from 0 to 1 of a MoveTo animation, written by MoveToAnimation and read by
    /// DoStateNavigation while slerping is true.
    /// </summary>
    float tweenPosition;
    bool slerping;


    /// <summary>
    /// Fling velocity in degrees per frame: x is added to yaw and y is subtracted from pitch, and
    /// it decays until it falls below velocityThreshold.
    /// </summary>
    public Vector2 eulerVelocity = Vector2.zero;
    Vector2 dragDelta = Vector2.zero;

    /// <summary>
    /// Set by Pinching. Navigation uses it once and clears it, while follow mode subtracts it from
    /// the follow distance every frame until StopPinch clears it.
    /// </summary>
    float deltaPinch;

    Quaternion beginRot = Quaternion.identity, endRot = Quaternion.identity;

    [SerializeField]
    private float overshoutDamp = 4f;

    /// <summary>
    /// The fling multiplier runs from this minimum at the closest zoom to the maximum at the
    /// farthest, and the fling is capped at maxVelocityMag.
    /// </summary>
    float overshoutVelocityMin = 1.5f;
    float overshoutVelocityMax = 12f;
    float maxVelocityMag = 20f;

    float velocityThreshold = 0.01f;

    float dragEasing = 0.5f;

    Vector2 waitForPinchPositions;

    Vector3 followTransformCamPos = Vector3.zero;

    float followTransformEaseSpeed = 5f;

    Transform followTransformTarget;
    [SerializeField]
    private float followTransformDistance = 10f;
    float followTransformCurrentDist;
    /// <summary>
    /// Orbit angles in degrees around the followed target: x is horizontal and changes with
    /// dragging, and y sets the height term. FollowTransform resets them to (135, 90).
    /// </summary>
    Vector2 followTransformDragRot = Vector2.zero;
    bool useFlattendForward = true;

    #endregion
    public bool transitionBusy;

    /// <summary>
    /// Pose captured by TranstitStates; while transitionBusy, Update blends from here toward the
    /// pose the state computes.
    /// </summary>
    Vector3 transitionStartPos = Vector3.zero;
    Quaternion transitionStartRot = Quaternion.identity;
    float transitionProgression;
    /// <summary>
    /// Zoom distance the transition eases toward. It is -1 until FollowTransform or
    /// StopFollowingTransform sets it, and TranstitStates does not change it.
    /// </summary>
    float transitionZoomDistanceTarget = -1f;
    float transitionZoomDistanceCurrent = -1f;

    #region zoomOut
    bool zoomOutBusy;
    float zoomOutDuration = 0f;
    Vector3 zoomOutStartPos = Vector3.zero;
    Vector3 zoomOutEndPos = Vector3.zero;
    Quaternion zoomOutStartRotation = Quaternion.identity;
    Quaternion zoomOutEndRotation = Quaternion.identity;
    float zoomOutLerp = 0f;
    #endregion

    public Color newcolor;

    float defaultCamFOV = 60f;
    [SerializeField]
    float exitWorldTargetFOV = 110f;
    Vector3 exitWorldStartCamPos = Vector3.zero;
    Quaternion exitWorldStartCamRot = Quaternion.identity;
    Vector3 exitWorldTargetPos = Vector3.zero;
    Quaternion exitWorldTargetRot = Quaternion.identity;

    /// <summary>
    /// Pose the active state computes each frame, before blending and shake. The camera receives
    /// the blended result, not these fields directly.
    /// </summary>
    Vector3 currentCamPos = Vector3.zero;
    Quaternion currentCamRotation = Quaternion.identity;

    Vector3 newTarget = Vector3.zero;

    Camera mainCam;
    Transform camTransform;

    [HideInInspector]
    public bool moveToBusy;
    public float cameraShakeFactor;
	
	LayerMask EarthLayerMask;

	// Use this for initialization
	void Start () {
		EarthLayerMask = PhysicsHelper.NameToLayerMask("Earth");
        Init();
		// Zoom starts fully out. The Update call below has the state compute and apply a pose, so
		// currentCamPos can then be read back from the transform.
		zoomDistance = zoomDistanceMax;
        currentCamRotation = mainCam.transform.rotation;
        Update();
        currentCamPos = mainCam.transform.position;
	}

    void OnEnable() {
        Init();
    }

    void Init() {
        // Runs on both enable and Start. It needs a GameObject tagged MainCamera that has a
        // camera, and the far plane starts out covering the globe from the farthest zoom.
        mainCam = GameObject.FindGameObjectWithTag("MainCamera").camera;
        mainCam.nearClipPlane = 1f;
		mainCam.farClipPlane = zoomDistanceMax + cameraFarClippingOffset;
        mainCam.backgroundColor = newcolor;
        camTransform = mainCam.transform;
    }
	
	private float _zoomDistance;
	public float zoomDistanceMax = 250;
	public float zoomDistanceMin = 125;
	public float maxEaseTime = 3, minEaseTime = 0.35f;

	public bool isZoomedIn
	{
		// An exact compare works here because the navigation clamp returns zoomDistanceMin itself
		// at the lower bound.
		get { return zoomDistance == zoomDistanceMin; }
	}

	public float zoomDistance
	{
		get { return _zoomDistance; }
		set {
			_zoomDistance = value; 
			// With the defaults 125 and 250, a distance of 187.5 gives (187.5 - 125) / 125 = 0.5.
			zoomDistanceLerp = (value - zoomDistanceMin) / (zoomDistanceMax - zoomDistanceMin);
		}
	}

    /// <summary>
    /// Switches state and snapshots the camera pose and zoom, so Update can ease away from them
    /// over transitionSpeed seconds.
    /// </summary>
    void TranstitStates(CameraState targetState) {
        camState = targetState;
        transitionStartPos = targetPoint = mainCam.transform.position;
        transitionStartRot = mainCam.transform.rotation;
        transitionZoomDistanceCurrent = zoomDistance;
        transitionBusy = true;
    }

	void Update () {
        if (DebugGestures) {
            Debug.DrawRay(grabbedPoint, grabbedPoint.normalized * 5f, Color.red);
        }

        switch (camState) {
            case CameraState.navigator:
                mainCam.fieldOfView = defaultCamFOV;
                DoStateNavigation();
                break;
            case CameraState.followTransform:
                mainCam.fieldOfView = defaultCamFOV;
                DoStateFollowTransform();
                break;
            case CameraState.exitWorld:
                DoStateExitWorld();
                break;
            case CameraState.enterWorld:
                DoStateEnterWorld();
                break;
            case CameraState.zoomOut:
                mainCam.fieldOfView = defaultCamFOV;
                DoStateZoomOut();
                break;
        }

        Vector3 targetCamPos = currentCamPos;
        Quaternion targetCamRot = currentCamRotation;

        if (transitionBusy) {
            // Cleared on every transition frame, so drag rotation, which needs a nonzero
            // targetPoint, stays off until a new Dragging call supplies one.
            targetPoint = Vector3.zero;

            // With transitionSpeed 1.5, progress gains deltaTime/1.5 per frame and the blend lasts
            // 1.5 seconds. On the frame it reaches 1, the state's pose is used unblended.
            transitionProgression += GameTime.deltaTime/transitionSpeed;
            if (transitionProgression >= 1f) {
                transitionProgression = 0f;
                transitionBusy = false;
            }
            else {
                float transitionProgressionEased = MathHelper.EaseInOutQ(transitionProgression, 0f, 1f, 1f);
                // The end pose is read again every frame, so the blend follows a target that is
                // still moving.
                targetCamPos = Vector3.Lerp(transitionStartPos, currentCamPos, transitionProgressionEased);
                targetCamRot = Quaternion.Lerp(transitionStartRot, currentCamRotation, transitionProgressionEased);
                zoomDistance = Mathf.Lerp(transitionZoomDistanceCurrent, transitionZoomDistanceTarget, transitionProgressionEased);
            }
        }

        // The random offset of up to cameraShakeFactor on each axis goes to the position only; the
        // rotation passes through unchanged.
        ApplyCameraShake(ref targetCamPos, ref targetCamRot);

        mainCam.transform.position = targetCamPos;
        mainCam.transform.rotation = targetCamRot;

        if (cameraFarClippingTarget != null) {
            mainCam.farClipPlane = (cameraFarClippingTarget.transform.position - mainCam.transform.position).magnitude + cameraFarClippingOffset;
        } else {
            mainCam.farClipPlane = mainCam.transform.position.magnitude + cameraFarClippingOffset;
        }

        // Subscribers see this frame's final pose, shake included.
        if (AfterCamUpdate != null)
            AfterCamUpdate(this);
	}

    void ApplyCameraShake(ref Vector3 targetCameraPos, ref Quaternion targetCameraRotation) {
        if (cameraShakeFactor > 0f) {
            Vector3 shakeOffset = new Vector3(Random.Range(-cameraShakeFactor, cameraShakeFactor), Random.Range(-cameraShakeFactor, cameraShakeFactor), Random.Range(-cameraShakeFactor, cameraShakeFactor));
            targetCameraPos += shakeOffset;
        }
    }

    /// <summary>
    /// Ignored during a transition. DoStateExitWorld then eases from the current pose to targetPos,
    /// turning toward it as it goes, at the rate of gameLayerManager.transitionProgression.
    /// </summary>
    public void ExitWorld(Vector3 targetPos) {
        if (transitionBusy)
            return;
        camState = CameraState.exitWorld;
        exitWorldStartCamPos = currentCamPos;
        exitWorldStartCamRot = currentCamRotation;
        exitWorldTargetRot = Quaternion.LookRotation(targetPos - currentCamPos, mainCam.transform.up);
        exitWorldTargetPos = targetPos;

        if (AMCore.Instance.visualizers.worldAirportIcons != null)
            AMCore.Instance.visualizers.worldAirportIcons.Hide(false);
    }

    public void EnterWorld(AirportWO exitAirport) {
		if (exitAirport != null)
			newTarget = exitAirport.WorldPosition.normalized * zoomDistanceMin;
		else if(DebugMaster.LOGS_LEVEL >= 1)
			Debug.LogError("exitAirport NULL!");

        if (newTarget != Vector3.zero) {
            SetTarget(newTarget);
            newTarget = Vector3.zero;
        }

        if (transitionBusy)
            return;
        camState = CameraState.enterWorld;

        if (AMCore.Instance.visualizers.worldAirportIcons != null)
            AMCore.Instance.visualizers.worldAirportIcons.Show();
    }

    /// <summary>
    /// A followDistance of -1 keeps the previous distance, and a call with the current target is
    /// ignored. The camera blends from its pose while zoomDistance eases to zoomDistanceMin.
    /// </summary>
    public void FollowTransform(Transform target, bool useFlattendForward = true, float followDistance = -1f) {
        if (transitionBusy || target == followTransformTarget) {
            return;
        }

        if (followDistance != -1)
            followTransformDistance = followDistance;

        this.useFlattendForward = useFlattendForward;
        followTransformTarget = target;
        followTransformCamPos = currentCamPos;
        followTransformDragRot = new Vector2(135f, 90f);
        followTransformCurrentDist = followTransformDistance;
        transitionZoomDistanceTarget = zoomDistanceMin;
        TranstitStates(CameraState.followTransform);

        if (AMCore.Instance.visualizers.worldAirportIcons != null)
            AMCore.Instance.visualizers.worldAirportIcons.Show();
    }

    public void StopFollowingTransform() {
        if (followTransformTarget == null) {
            return;
        }

        TranstitStates(CameraState.navigator);

        // Aims the navigation pose at the globe centre from the current position and eases the
        // zoom to the midpoint, 187.5 with the defaults.
        currentCamRotation = Quaternion.LookRotation(-camTransform.position.normalized);
        transitionZoomDistanceTarget = (zoomDistanceMin + zoomDistanceMax) / 2f;
        followTransformTarget = null;

        if (AMCore.Instance.visualizers.worldAirportIcons != null)
            AMCore.Instance.visualizers.worldAirportIcons.Hide(false);
    }

    public void MoveTo(Vector2 fingerPos) {
        if (fingerPos == Vector2.zero)
            return;

        // Unlike GetTouchedPoint, this ray hits any layer at any range.
        Ray touchRay = mainCam.ScreenPointToRay(fingerPos);

        RaycastHit hit;
        if (Physics.Raycast(touchRay, out hit, Mathf.Infinity))
            MoveTo(hit.point);
    }

    public void MoveTo(Vector3 worldPosition) {
        if (transitionBusy || worldPosition == Vector3.zero) {
            return;
        }
        if (camState != CameraState.navigator) {
            TranstitStates(CameraState.navigator);
        }

        slerping = false;
        // This direction points from the point toward the origin, so the end rotation puts the
        // camera above worldPosition.
        Vector3 newDir = -worldPosition.normalized;
        Vector3 camDir = -currentCamPos.normalized;

        beginRot = mainCam.transform.rotation;
        endRot = Quaternion.LookRotation(newDir);
        // Holds an angle in degrees, from 0 to 180.
        float dot = Vector3.Angle(newDir, camDir);

        // 90 degrees gives 3 * 0.5 = 1.5 s; 5 degrees gives 0.083 s, which is raised to
        // minEaseTime, 0.35 s.
        float distBasedEaseTime = Mathf.Max(minEaseTime, maxEaseTime * (dot / 180f));

        StartCoroutine(MoveToAnimation(distBasedEaseTime));
    }

    IEnumerator MoveToAnimation(float distBasedEaseTime) {
        moveToBusy = true;

        yield return new WaitForSeconds(0.01f);

        float lerp = 0f;
        // Steps once per frame. slerping is true during the steps, so navigation uses the slerp
        // for rotation, and it turns false on the last step, handing control back to drag and
        // fling.
        while (lerp < 1f) {
            if (lerp == 0f) slerping = true;

            lerp = Mathf.Clamp01(lerp + GameTime.deltaTime/distBasedEaseTime);

            if (lerp == 1f) slerping = false;

            tweenPosition = MathHelper.EaseOutQ(lerp, 0f, 1f, 1f);

            yield return new WaitForEndOfFrame();
        }

        moveToBusy = false;
    }

    /// <summary>
    /// Places the camera at targetPos looking at the origin and sets the exit and enter endpoints:
    /// the close pose at targetPos and the far pose on the same line at zoomDistanceMax. When
    /// EnterWorld's progress falls from 1 to 0, the camera pulls straight back to the far pose,
    /// which matches the zoomDistance set here.
    /// </summary>
    void SetTarget(Vector3 targetPos) {
        Vector3 targetOrientation = -targetPos.normalized;
        Quaternion targetRot = Quaternion.LookRotation(targetOrientation, Vector3.up);
        mainCam.transform.position = currentCamPos = targetPos;
        mainCam.transform.rotation = currentCamRotation = targetRot;

        exitWorldTargetPos = currentCamPos;
        exitWorldTargetRot = currentCamRotation;

        exitWorldStartCamPos = -targetOrientation * zoomDistanceMax;
        exitWorldStartCamRot = exitWorldTargetRot;
        zoomDistance = zoomDistanceMax;
    }

    void DoStateExitWorld() {
        // Exit ends when progress reaches 1 and enter when it falls to 0, so entering plays the
        // same interpolation in reverse.
        float progress = AMCore.Instance.gameLayerManager.transitionProgression;
        LerpExitEnterWorld(progress);
        if (progress >= 1f)
            camState = CameraState.navigator;
    }

    void DoStateEnterWorld() {
        float progress = AMCore.Instance.gameLayerManager.transitionProgression;
        LerpExitEnterWorld(progress);
        if (progress <= 0f) {
            camState = CameraState.navigator;
        }
    }

    void LerpExitEnterWorld(float progress) {
        progress = MathHelper.EaseOutQ(progress, 0f, 1f, 1f);
        // Field of view widens from 60 to exitWorldTargetFOV, 110 by default, as progress grows.
        mainCam.fieldOfView = Mathf.Lerp(defaultCamFOV, exitWorldTargetFOV, progress);
        currentCamPos = Vector3.Lerp(exitWorldStartCamPos, exitWorldTargetPos, progress);
        currentCamRotation = Quaternion.Lerp(exitWorldStartCamRot, exitWorldTargetRot, progress);
    }

    void OnGUI() {
        if (!DebugGestures)
            return;

        GUI.Box(DebugLabelRect, string.Empty);

        GUIStyle style = new GUIStyle();
        style.normal.textColor = Color.white;
        // LowerCenter keeps the newest lines at the bottom of the box.
        style.alignment = TextAnchor.LowerCenter;
        GUI.Label(DebugLabelRect, DebugString, style);
    }

    #region Gestures

    void AddDebugMessage(string message) {
        if (!DebugGestures)
            return;

        DebugMessages.Add(message);
        if (DebugMessages.Count >= DebugMaxMessages)
            DebugMessages.RemoveAt(0);

        DebugString = string.Empty;
        foreach (string str in DebugMessages) {
            DebugString += str + "\n";
        }
    }

    void DoStateZoomOut() {
        // When zoomOutLerp passes 1, the state returns to navigator at the full zoom distance.
        zoomOutLerp += GameTime.deltaTime/zoomOutDuration;
        float progress = MathHelper.EaseInOutQ(zoomOutLerp, 0f, 1f, 1f);
        currentCamPos = Vector3.Lerp(zoomOutStartPos, zoomOutEndPos, progress);
        currentCamRotation = Quaternion.Lerp(zoomOutStartRotation, zoomOutEndRotation, progress);

        if (zoomOutLerp > 1f) {
            camState = CameraState.navigator;
            zoomDistance = zoomDistanceMax;
            zoomOutBusy = false;
            zoomOutLerp = 0f;
            return;
        }
    }

    void DoStateFollowTransform() {
        if (followTransformTarget == null) {
            return;
        }

        if (!followTransformTarget.gameObject.activeInHierarchy) {
            StopFollowingTransform();
            return;
        }

        // Stops following targets within 100 units of the origin, since 100 squared is 10000.
        if (followTransformTarget.position.sqrMagnitude < 10000f ) {
            StopFollowingTransform();
            return;
        }

        Vector3 targetPoint = followTransformTarget.position;
        Vector3 targetForward = Vector3.forward;

        if (!useFlattendForward) {
            targetForward = followTransformTarget.forward;
        } else {
            // The local up is the direction from the globe centre, and LookRotation(cross(up,
            // -right), up) gives the target's heading along the surface without its pitch or roll.
            Vector3 targetUp = targetPoint.normalized;
            Quaternion adaptiveForwardQuat = Quaternion.LookRotation(Vector3.Cross(targetUp, followTransformTarget.right * -1f), targetUp);
            targetForward = adaptiveForwardQuat * Vector3.forward;
        }

        followTransformCurrentDist -= deltaPinch;
        // With followTransformDistance 10, pinching keeps the distance between 5 and 15.
        followTransformCurrentDist = Mathf.Clamp(followTransformCurrentDist, followTransformDistance * 0.5f, followTransformDistance * 1.5f);

        // With the default angles (135, 90) and a distance of 10, this is (7.07, 10, -7.07). It is
        // then rotated into a frame facing opposite the target's forward, with up pointing away
        // from the globe.
        Vector3 adaptiveOffset = new Vector3(Mathf.Sin(followTransformDragRot.x * Mathf.Deg2Rad) * followTransformCurrentDist, Mathf.Sin(followTransformDragRot.y * Mathf.Deg2Rad) * followTransformCurrentDist, Mathf.Cos(followTransformDragRot.x * Mathf.Deg2Rad) * followTransformCurrentDist);
        Quaternion adaptiveQuat = Quaternion.LookRotation(targetForward * -1f, followTransformTarget.position);
        adaptiveOffset = adaptiveQuat * adaptiveOffset;

        followTransformCamPos = followTransformTarget.position + adaptiveOffset;

        // Each frame closes deltaTime * 5 of the gap, about 8 percent at 60 fps.
        currentCamPos = Vector3.Lerp(currentCamPos, followTransformCamPos, GameTime.deltaTime * followTransformEaseSpeed);
        currentCamRotation = Quaternion.identity;
        currentCamRotation = Quaternion.LookRotation(followTransformTarget.position - currentCamPos, currentCamPos);
    }

    void DoStateNavigation() {
        Vector3 camRotEuler = currentCamRotation.eulerAngles;
         //store rotation for later use
        Vector3 baseEuler = camRotEuler;

        //overwrite rotation when tweening
        if (slerping) {
            //apply tweening to the rotation
            Quaternion rot = Quaternion.Slerp(beginRot, endRot, tweenPosition);
            baseEuler.x = rot.eulerAngles.x;
            baseEuler.y = rot.eulerAngles.y;
        }
        //overwrite rotation when dragging
        else if (isDragging && targetPoint  != Vector3.zero) {
            //restrict max dist from grabbedPoint
            Vector3 delta = targetPoint - grabbedPoint;
            delta = delta.normalized * Mathf.Min(dragMaxDistFromGrabbedPoint, delta.magnitude);
            targetPoint = grabbedPoint + delta;

            if (targetPoint != grabbedPoint) {
                //calc new rotation based on grabbedPoint and projected targetPoint
                Quaternion adjustedRot = Quaternion.FromToRotation(targetPoint, grabbedPoint);
                Quaternion newRot = adjustedRot * oldCamRot;
                baseEuler.x = newRot.eulerAngles.x;
                baseEuler.y = newRot.eulerAngles.y;
            }
        }
        //inertia stuff
        else if (eulerVelocity.magnitude > velocityThreshold) { //overwrite rotation while velocity is above the threshold
            // With overshoutDamp 4 at 60 fps, the velocity keeps about 93 percent each frame.
            eulerVelocity *= 1f - (GameTime.deltaTime * overshoutDamp);
            baseEuler.x -= eulerVelocity.y;
            baseEuler.y += eulerVelocity.x;
        } else
            eulerVelocity = Vector2.zero;

        // Pinching moves the zoom by 10 units per unit of deltaPinch, clamped to 125..250 with the
        // defaults.
        zoomDistance = Mathf.Clamp(zoomDistance - (deltaPinch * 10f), zoomDistanceMin, zoomDistanceMax);
        deltaPinch = 0f;

        baseEuler.x = MathHelper.ClampAngle(baseEuler.x, verticalMinLimit, verticalMaxLimit);
        baseEuler.z = 0;

        currentCamRotation = Quaternion.Euler(baseEuler);  
        // Puts the camera on a sphere of radius zoomDistance around the origin, looking at the
        // origin.
        currentCamPos = currentCamRotation * new Vector3(0f, 0f, -zoomDistance);
        oldCamRot = currentCamRotation;
    }

    public void StartDrag(Vector2 position) {
        if (DebugGestures) AddDebugMessage("StartDrag");

        isDragging = true;
        grabbedPoint = GetTouchedPoint(position);
        // Clearing slerping lets this drag take over from a MoveTo in progress.
        slerping = false;

        fingerPosition = position;
    }

    public void Dragging(Vector2 position, Vector2 delta) {
        if (DebugGestures) AddDebugMessage("Dragging");

        isDragging = true;
        dragDelta = delta;

        fingerPosition = position;

        targetPoint = GetTouchedPoint(position);

        // Also orbits the follow camera: a 30 px drag gives about 10 degrees.
        followTransformDragRot.x += delta.x * followTransformDragSpeed;
    }

    public void StopDrag() {
        if (DebugGestures) AddDebugMessage("StopDrag");

        if (isDragging) {
            // Example: a dragDelta of (30, 0) at dt 0.016 and zoomDistanceLerp 0.5 gives a
            // multiplier of 6.75 and a fling of 30 * 0.108 = 3.24 degrees per frame.
            eulerVelocity = dragDelta * (GameTime.deltaTime * Mathf.Lerp(overshoutVelocityMin, overshoutVelocityMax, zoomDistanceLerp));
            if (eulerVelocity.sqrMagnitude > maxVelocityMag*maxVelocityMag)
                eulerVelocity = eulerVelocity.normalized * maxVelocityMag;
            dragDelta = Vector2.zero;

            targetPoint = Vector3.zero;
            grabbedPoint = Vector3.zero;
        }

        isDragging = false;
    }

    public void StartPinch() {
        if (DebugGestures) AddDebugMessage("StartPinch");
    }

    public void Pinching(float delta) {
        if (DebugGestures) AddDebugMessage("Pinching");

        deltaPinch = delta * GameTime.deltaTime * pinchSpeed;
    }

    public void StopPinch() {
        if (DebugGestures) AddDebugMessage("StopPinch");

        // Ending a pinch also ends any drag, so a fling can start from the last drag delta.
        StopDrag();
        deltaPinch = 0f;
    }

    Vector3 GetTouchedPoint(Vector2 screenPos) {
		RaycastHit hit;
        // The ray tests only the Earth layer and goes no farther than the camera's distance from
        // the origin. It returns zero on a miss or when the hit lies beyond dragMaxAngleOnGlobe.
        if (Physics.Raycast(mainCam.ScreenPointToRay(screenPos), out hit, mainCam.transform.position.magnitude, EarthLayerMask)) {
            float angle = Vector3.Angle(-camTransform.forward, hit.point);
            if (angle > dragMaxAngleOnGlobe) {
                return Vector3.zero;
            }
            return hit.point;
        }
        return Vector3.zero;
    }

    #endregion
}
