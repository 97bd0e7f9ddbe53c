/*
 * Keeps a space-plane object turned to the camera's view and scaled from the camera's distance to
 * the earth. It refreshes after each world-camera update while the world layer is active, and also
 * every frame when selfUpdate is on. Init must run before any update, since it caches the main
 * camera and subscribes the camera event that OnDestroy removes. A second method places a hover
 * plane in front of the camera once the view turns away from the earth's centre.
 */
using UnityEngine;

public class AtmosphereController : MonoBehaviour {

    [SerializeField]
    private bool selfUpdate = false;

    [SerializeField]
    private Transform earth;
    [SerializeField]
    private float hoverPlaneDistOffset;
    [SerializeField]
    private Transform spacePlaneTransform;
    [SerializeField]
    private Transform hoverPlaneTransform;

    private float earthRadius;
    private float spacePlaneRadius;

    private Transform camTransform;
    private float camFOV;

    [SerializeField]
    public float spacePlaneScaleMultiply = 0.95f;
	
		public float scalingfactor = 0.5f;

    void Start() {
        Init();
    }

    void Update() {
        if (selfUpdate) {
            UpdateSpacePlane();
        }
    }

    [ContextMenu("Do Update SpacePlane")]
    void doUpdateSpacePlane() {
        Init();
        UpdateSpacePlane();
    }

    /// <summary>
    /// Reads Camera.main, so a main camera must exist whenever this runs, including from the
    /// context menu.
    /// </summary>
    void Init() {
        camTransform = Camera.main.transform;
        camFOV = Camera.main.fieldOfView;

        earthRadius = earth.gameObject.GetAABoundingBox().extents.magnitude;
        spacePlaneRadius = spacePlaneTransform.gameObject.GetAABoundingBox().extents.magnitude;

        AMCore.Instance.controllers.worldCamera.AfterCamUpdate += OnUpdate;
    }

    void OnDestroy() {
        if (AMCore.Instance.controllers.worldCamera != null) {
            AMCore.Instance.controllers.worldCamera.AfterCamUpdate -= OnUpdate;
        }
    }

    void OnUpdate(object sender) {
        if (AMCore.Instance.gameLayerManager.currentGameLayer != GameLayerType.world)
            return;

        UpdateSpacePlane();
    }

    public void UpdateSpacePlane() {
        Vector3 camPos = camTransform.position;
        Vector3 camFwd = camTransform.forward;
        Vector3 camUp = camTransform.up;
        Vector3 camToEarth = earth.position - camPos;
        float dist = camToEarth.magnitude;

        // With the camera 0.5 units from the earth and the default 0.95 multiplier, sphereEdgeDist
        // is 0.475 and the scale is 0.5 / 0.525, about 0.95; the scale grows as dist nears 1 /
        // spacePlaneScaleMultiply.
        float sphereEdgeDist = dist * spacePlaneScaleMultiply;

        spacePlaneTransform.rotation = Quaternion.LookRotation(camFwd, camUp);
        spacePlaneTransform.localScale = Vector3.one * scalingfactor / (1f - sphereEdgeDist);
    }

    public void UpdateHoverPlane() {
        Vector3 camPos = camTransform.position;
        Vector3 camFwd = camTransform.forward;
        Vector3 camUp = camTransform.up;
        Vector3 camToEarth = earth.position - camPos;

        float angleToCenter = Vector3.Angle(camFwd, camToEarth);
        // Only the sign is used: at 5 degrees or less between the view and the earth's centre the
        // plane is hidden; at 20 degrees the value is 15/35, about 0.43, and the plane shows.
        float removalAmt = Mathf.Clamp01((angleToCenter - 5) / 35);

        if (removalAmt > 0) {
            if (!hoverPlaneTransform.gameObject.activeSelf)
                hoverPlaneTransform.gameObject.SetActive(true);

            float camPlanetDist = camToEarth.magnitude;
            // Projects camera-to-earth onto the forward direction, giving the depth of the earth's
            // centre along the view.
            float distToHover = Mathf.Cos(angleToCenter * Mathf.Deg2Rad) * camPlanetDist;
            distToHover += hoverPlaneDistOffset;

            hoverPlaneTransform.position = camPos + camFwd * distToHover;

            // Half the view height at that depth; a 60 degree FOV at depth 10 gives tan 30 times
            // 10, about 5.77.
            float fovScaled = Mathf.Tan(camFOV / 2 * Mathf.Deg2Rad) * distToHover;
            hoverPlaneTransform.localScale = new Vector3(fovScaled, fovScaled, fovScaled);
            hoverPlaneTransform.rotation = Quaternion.LookRotation(camFwd, camUp);

            spacePlaneTransform.LookAt(camTransform);
        }
        else {
            if (hoverPlaneTransform.gameObject.activeSelf)
                hoverPlaneTransform.gameObject.SetActive(false);
        }
    }
}
