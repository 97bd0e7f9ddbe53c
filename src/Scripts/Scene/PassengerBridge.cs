/*
 * Builds and animates a visible link between two airports on a globe. Init looks up both airports
 * by key, places an angled platform quad above each, traces a raised arc between the platforms,
 * and turns that arc into a ribbon mesh on a child object. Update hides both renderers when the
 * bridge faces away from the camera, fades towards the selection colour, and counts pulses. Colour
 * and pulse changes are pushed as shader properties to every material gathered at Init. Lock and
 * unlock swap the line material, show or hide a ring mesh built from the same line points, and
 * flag both directed ConnectionData records.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PassengerBridge : MonoBehaviour
{
  public bool DrawDebugLines;
  /// <summary>
  /// Shared defaults; Init overwrites the main and pulse defaults with the colours read from the
  /// first material of any bridge that has no fallback materials, and UnlockActivity restores to
  /// defaultMainColor.
  /// </summary>
  public static Color defaultMainColor = Color.white;
  public static Color defaultPulseColor = Color.red;
  public static Color defaultIsSelectedColor = Color.white;
  public static Color defaultIsSelectedColorNewRoute = Color.green;
  public bool hasFallbackMaterials;
  public string airportKeyA;
  public string airportKeyB;
  public Material platformMaterial;
  public Material lineMaterial;
  public Material lockdownRingsMaterial;
  public Material lockdownLineMaterial;
  public Material backupMaterial;
  /// <summary>
  /// Filled in Init from the "Earth" layer and used by GetPointOnEarth raycasts, so it must be set
  /// before the platform or spline geometry is built.
  /// </summary>
  private LayerMask lineEarthLayerMask;
  /// <summary>
  /// Selection fade amount in 0..1, moved by Update towards 1 while selected and towards 0
  /// otherwise.
  /// </summary>
  private float selectedLerp;
  [HideInInspector]
  public Vector3 airportPosA;
  [HideInInspector]
  public Vector3 airportPosB;
  [HideInInspector]
  public Vector3 platformPosA;
  [HideInInspector]
  public Vector3 platformPosB;
  [HideInInspector]
  public Vector3 upA;
  [HideInInspector]
  public Vector3 upB;
  [HideInInspector]
  public Vector3 flatForwardA;
  [HideInInspector]
  public Vector3 flatForwardB;
  /// <summary>
  /// Unit direction from each airport to its platform centre, which includes the upward tilt and
  /// height offset; used to push the line start and end past the platforms.
  /// </summary>
  private Vector3 aimedForwardA;
  private Vector3 aimedForwardB;
  /// <summary>
  /// Caches filled lazily by the connectionAB and connectionBA getters and cleared when isConnected
  /// is set to false.
  /// </summary>
  private ConnectionData _connectionAB;
  private ConnectionData _connectionBA;
  [HideInInspector]
  public float maxedInputAngle;
  private MeshRenderer platformMeshRenderer;
  private MeshFilter platformsMeshFilter;
  private MeshRenderer customLineRenderer;
  private MeshFilter customLineFilter;
  private MeshRenderer lockdownMeshRenderer;
  private MeshFilter lockdownMeshFilter;
  [HideInInspector]
  public Vector3[] linePoints;
  [HideInInspector]
  public bool isSelected;
  private GameObject myGameObject;
  private Transform myTransform;
  private bool isPulsing;
  [HideInInspector]
  public bool isPreview;
  /// <summary>
  /// Pulse bookkeeping: pulseCounter counts completed peaks and pulsesNeeded is the target set by
  /// StartPulsing; zero means no counting.
  /// </summary>
  private int pulseCounter;
  private int pulsesNeeded;
  private bool _isConnected;
  private float pulseLerp;
  [HideInInspector]
  public bool isVisible = true;
  private bool renderersActive = true;
  private bool pulseIncreasing = true;
  /// <summary>
  /// Platform width (x) and length (z) in local platform space, halved by CalcPlatformVertices.
  /// </summary>
  private Vector2 platformSize = new Vector2( 0.85f, 2.85f);
  /// <summary>
  /// Forward distance from airport to platform centre per distance class; all three hold the same
  /// value here.
  /// </summary>
  private float platformForwardOfsetLong = 2.33f;
  private float platformForwardOfsetMedium = 2.33f;
  private float platformForwardOfsetShort = 2.33f;
  private float placementOfsetY = 0.6f;
  private float platformAimUpAngle = 14f;
  private float lineForwardOfset = 0.25f;
  /// <summary>
  /// Extra arc height for airports 180 degrees apart; CreateConnectionSpline scales it linearly by
  /// the actual angle.
  /// </summary>
  private float lineHeight180 = 7f;
  private float lineMinimumAboveGround = 1.15f;
  /// <summary>
  /// Wanted globe distance per arc sample; CreateConnectionSpline divides the distance by this to
  /// get the sample count.
  /// </summary>
  private float lineSegmentTargetSize = 2f;
  private float lineThickness = 0.19f;
  /// <summary>
  /// Texture V units per unit of line length, so the texture repeats along the ribbon instead of
  /// stretching.
  /// </summary>
  private float lineDistanceUV = 0.175f;
  private float fadeDuration = 0.35f;
  private float lockdownPlaneSize = 1.75f;
  /// <summary>
  /// One lockdown ring is planned for every this many line points.
  /// </summary>
  private int lockdownPlaneInterval = 2;
  public Color isSelectedColor = Color.white;
  private Color _pulseColor = Color.red;
  private Color _mainColor = Color.white;
  private Material[] allMaterials;
  private bool isInited;
  /// <summary>
  /// Starts at a random 0..9 in Awake so that many bridges run their visibility check on different
  /// frames.
  /// </summary>
  private int frameCount;

  /// <summary>
  /// Creates an empty object at the origin under the parent and adds the component; Awake runs
  /// during AddComponent, so the caller can set airportKeyA, airportKeyB and the materials before
  /// Start calls Init.
  /// </summary>
  public static PassengerBridge FromObject(string name, Transform parent)
  {
    GameObject gameObject = new GameObject(name);
    gameObject.transform.position = Vector3.zero;
    gameObject.transform.rotation = Quaternion.identity;
    gameObject.transform.parent = parent;
    return gameObject.AddComponent<PassengerBridge>();
  }

  public MeshRenderer lineRenderer
  {
    get
    {
      return this.customLineRenderer;
    }
  }

  public bool isConnected
  {
    get
    {
      return this._isConnected;
    }
    // Setting false drops both cached connections so the next connectionAB or connectionBA read
    // looks them up again.
    set
    {
      this._isConnected = value;
      if (this._isConnected)
        return;
      this._connectionAB = (ConnectionData) null;
      this._connectionBA = (ConnectionData) null;
    }
  }

  /// <summary>
  /// Adds the platform mesh components here rather than in Init, because Init assigns the platform
  /// material to platformMeshRenderer and needs it to exist.
  /// </summary>
  private void Awake()
  {
    this.myTransform = this.transform;
    this.myGameObject = this.gameObject;
    this.platformsMeshFilter = this.myGameObject.AddComponent<MeshFilter>();
    this.platformMeshRenderer = this.myGameObject.AddComponent<MeshRenderer>();
    this.frameCount = UnityEngine.Random.Range(0, 10);
  }

  private void Start()
  {
    this.Init();
  }

  /// <summary>
  /// Runs once; the isInited flag makes later calls from Start or from outside return at once. It
  /// is only set on success, so a failed lookup leaves it false.
  /// </summary>
  public void Init()
  {
    if (this.isInited)
      return;
    this.isSelectedColor = PassengerBridge.defaultIsSelectedColor;
    this.lineEarthLayerMask = PhysicsHelper.NameToLayerMask(new string[1] { "Earth" });
    this.platformMeshRenderer.material = this.platformMaterial;
    AirportWO airportA = AMCore.Instance.worldData.airports.Find((Predicate<AirportWO>) (item => item.Key == this.airportKeyA));
    AirportWO airportB = AMCore.Instance.worldData.airports.Find((Predicate<AirportWO>) (item => item.Key == this.airportKeyB));
    // Either airport key is missing from the world data; only this component is destroyed, and the
    // GameObject with its mesh components stays.
    if (airportA == null || airportB == null)
    {
      if (DebugMaster.LOGS_LEVEL >= 1)
        Debug.LogError((object) ("Error when trying to create bridge between " + this.airportKeyA + " & " + this.airportKeyB));
      UnityEngine.Object.Destroy((UnityEngine.Object) this);
    }
    else
    {
      // Platform geometry must come first: CreateConnectionSpline reads platformPosA, platformPosB
      // and the aimed forwards it sets.
      this.platformsMeshFilter.mesh = this.CreatePlatformsFromConnection(airportA, airportB);
      this.CreateConnectionSpline();
      // Materials are gathered after the line child exists, so the line material is included in
      // the colour and pulse updates.
      this.allMaterials = MaterialHelper.GetAllMaterials(this.myGameObject, (Transform) null, false, true, true);
      if (this.allMaterials != null && this.allMaterials.Length > 0 && !this.hasFallbackMaterials)
      {
        this._mainColor = this.allMaterials[0].GetColor("_MainColor");
        this._pulseColor = this.allMaterials[0].GetColor("_PulseColor");
        PassengerBridge.defaultMainColor = this._mainColor;
        PassengerBridge.defaultPulseColor = this._pulseColor;
      }
      this.isInited = true;
    }
  }

  public Color mainColor
  {
    get
    {
      return this._mainColor;
    }
    set
    {
      // Equal colours are ignored, so repeated assignments do not re-send the shader property.
      if (value == this._mainColor)
        return;
      this._mainColor = value;
      this.SetMainColor(value);
    }
  }

  public Color pulseColor
  {
    get
    {
      return this._pulseColor;
    }
    set
    {
      if (value == this._pulseColor)
        return;
      this._pulseColor = value;
      this.SetPulseColor(value);
    }
  }

  /// <summary>
  /// Fills the airport, up and forward fields and returns a two-quad mesh. Each flat forward is
  /// (A×B)×A normalized, the tangent at A pointing along the great circle towards B. With the 14
  /// degree tilt and 2.33 offset, the platform centre sits about 0.56 up and 2.26 forward in the
  /// local frame, plus 0.6 along up.
  /// </summary>
  private Mesh CreatePlatformsFromConnection(AirportWO airportA, AirportWO airportB)
  {
    this.airportPosA = airportA.WorldPosition;
    this.airportPosB = airportB.WorldPosition;
    this.upA = this.airportPosA.normalized;
    this.upB = this.airportPosB.normalized;
    this.flatForwardA = Vector3.Cross(Vector3.Cross(this.airportPosA, this.airportPosB), this.airportPosA).normalized;
    this.flatForwardB = Vector3.Cross(Vector3.Cross(this.airportPosB, this.airportPosA), this.airportPosB).normalized;
    Quaternion lookat1 = Quaternion.LookRotation(this.flatForwardA, this.upA);
    Quaternion lookat2 = Quaternion.LookRotation(this.flatForwardB, this.upB);
    DistanceClassification distanceClassification = GlobeHelper.CalcDistanceClassification(airportA, airportB);
    float platformForwardOfset = this.platformForwardOfsetShort;
    if (distanceClassification == DistanceClassification.mediumHaul)
      platformForwardOfset = this.platformForwardOfsetMedium;
    if (distanceClassification == DistanceClassification.longHaul)
      platformForwardOfset = this.platformForwardOfsetLong;
    float aimUpRadians = this.platformAimUpAngle * ((float) Math.PI / 180f);
    Vector3 platformOffset = new Vector3(0.0f, Mathf.Sin(aimUpRadians) * platformForwardOfset, Mathf.Cos(aimUpRadians) * platformForwardOfset);
    this.platformPosA = this.airportPosA + this.upA * this.placementOfsetY + lookat1 * platformOffset;
    this.platformPosB = this.airportPosB + this.upB * this.placementOfsetY + lookat2 * platformOffset;
    this.aimedForwardA = (this.platformPosA - this.airportPosA).normalized;
    this.aimedForwardB = (this.platformPosB - this.airportPosB).normalized;
    Quaternion lookat3 = Quaternion.LookRotation(this.aimedForwardA, this.upA);
    Quaternion lookat4 = Quaternion.LookRotation(this.aimedForwardB, this.upB);
    return this.CreateMeshOutOfQuads(this.CalcPlatformVertices(lookat3, this.platformPosA, this.platformSize), this.CalcPlatformVertices(lookat4, this.platformPosB, this.platformSize));
  }

  /// <summary>
  /// Returns the four corners of a rectangle in the rotated local XZ plane around center,
  /// counter-clockwise from the (-x,-z) corner; with size (0.85, 2.85) the corners are ±0.425
  /// across and ±1.425 along.
  /// </summary>
  private Vector3[] CalcPlatformVertices(Quaternion lookat, Vector3 center, Vector2 platformSize)
  {
    Vector2 halfSize = platformSize / 2f;
    return new Vector3[4]
    {
      center + lookat * new Vector3(-halfSize.x, 0.0f, -halfSize.y),
      center + lookat * new Vector3(halfSize.x, 0.0f, -halfSize.y),
      center + lookat * new Vector3(halfSize.x, 0.0f, halfSize.y),
      center + lookat * new Vector3(-halfSize.x, 0.0f, halfSize.y)
    };
  }

  /// <summary>
  /// Joins any number of four-corner quads into one mesh with flat shading: one normal per quad
  /// from the cross of its first two edges, fixed UVs and tangents, and two triangles per quad. Two
  /// quads give 8 vertices and 12 triangle indices.
  /// </summary>
  private Mesh CreateMeshOutOfQuads(params Vector3[][] quads)
  {
    List<Vector3> vertices = new List<Vector3>();
    List<Vector3> normals = new List<Vector3>();
    List<Vector4> tangents = new List<Vector4>();
    List<Vector2> uvs = new List<Vector2>();
    List<int> triangles = new List<int>();
    int vertexOffset = 0;
    foreach (Vector3[] quad in quads)
    {
      Vector3 normal = Vector3.Cross(quad[1] - quad[0], quad[2] - quad[0]).normalized;
      Vector4 tangent = new Vector4(0.0f, 1f, 0.0f, 1f);
      Vector2[] quadUvs = new Vector2[4]
      {
        new Vector2(0.0f, 1f),
        new Vector2(0.0f, 0.0f),
        new Vector2(1f, 0.0f),
        new Vector2(1f, 1f)
      };
      // Triangles (3,2,0) and (2,1,0) are offset by vertexOffset so each quad indexes its own four
      // vertices in the shared arrays.
      int[] quadTriangles = new int[6]
      {
        vertexOffset + 3,
        vertexOffset + 2,
        vertexOffset + 0,
        vertexOffset + 2,
        vertexOffset + 1,
        vertexOffset + 0
      };
      vertices.AddRange((IEnumerable<Vector3>) quad);
      uvs.AddRange((IEnumerable<Vector2>) quadUvs);
      triangles.AddRange((IEnumerable<int>) quadTriangles);
      normals.AddRange((IEnumerable<Vector3>) new Vector3[4]
      {
        normal,
        normal,
        normal,
        normal
      });
      tangents.AddRange((IEnumerable<Vector4>) new Vector4[4]
      {
        tangent,
        tangent,
        tangent,
        tangent
      });
      vertexOffset += 4;
    }
    return new Mesh()
    {
      vertices = vertices.ToArray(),
      uv = uvs.ToArray(),
      triangles = triangles.ToArray(),
      normals = normals.ToArray(),
      tangents = tangents.ToArray()
    };
  }

  /// <summary>
  /// Turns a polyline into a flat ribbon with two vertices per point and two triangles per segment;
  /// a 12-point path gives 24 vertices and 66 indices. Returns null for fewer than two points.
  /// </summary>
  private Mesh CreateLineRenderer(Vector3[] path, float thickness, Vector3 aimTowards, float lineLengthUVDistance)
  {
    if (path == null || path.Length < 2)
      return (Mesh) null;
    aimTowards.Normalize();
    Vector3 direction = (path[path.Length - 1] - path[0]).normalized;
    // A single side axis for the whole ribbon, from the start-to-end direction and aimTowards, so
    // the ribbon does not twist along the arc.
    Vector3 normal = Vector3.Cross(direction, aimTowards).normalized;
    Vector3[] vertices = new Vector3[path.Length * 2];
    Vector3[] normals = new Vector3[path.Length * 2];
    Vector4[] tangents = new Vector4[path.Length * 2];
    Vector2[] uvs = new Vector2[path.Length * 2];
    int[] triangles = new int[(path.Length - 1) * 2 * 3];
    int previousLeft = 0;
    int previousRight = 0;
    int currentLeft = 0;
    int currentRight = 0;
    int vertexIndex = 0;
    int triangleIndex = 0;
    float distance = 0.0f;
    for (int pointIndex = 0; pointIndex < path.Length; ++pointIndex)
    {
      Vector3 halfWidth = normal * (thickness / 2f);
      Vector3 point = path[pointIndex];
      Vector3 previousPoint = path[Math.Max(0, pointIndex - 1)];
      Vector3 nextPoint = path[Math.Min(path.Length - 1, pointIndex + 1)];
      // Averages the neighbours crossed with the side axis; at each end the missing neighbour is
      // clamped to the point itself, so only one term counts there.
      Vector3 pointNormal = ((Vector3.Cross(previousPoint - point, normal) + Vector3.Cross(nextPoint - point, normal)) / 2f).normalized;
      Vector4 tangent = (Vector4) Vector3.Cross(pointNormal, normal).normalized;
      tangent.w = 1f;
      if (this.DrawDebugLines)
      {
        Debug.DrawRay(point, pointNormal, Color.green, 100f, true);
        Debug.DrawRay(point, (Vector3) tangent, Color.red, 100f, true);
        Debug.DrawRay(point, normal, Color.blue, 100f, true);
      }
      if (pointIndex > 0)
        distance += (path[pointIndex] - path[pointIndex - 1]).magnitude;
      // V grows with the cumulative path length; for example, 10 units along the line gives V = 10
      // × 0.175 = 1.75.
      float uvV = distance * lineLengthUVDistance;
      vertices[vertexIndex] = path[pointIndex] + halfWidth;
      normals[vertexIndex] = pointNormal;
      uvs[vertexIndex] = new Vector2(0.0f, uvV);
      tangents[vertexIndex] = tangent;
      previousLeft = currentLeft;
      currentLeft = vertexIndex;
      ++vertexIndex;
      vertices[vertexIndex] = path[pointIndex] - halfWidth;
      normals[vertexIndex] = pointNormal;
      uvs[vertexIndex] = new Vector2(1f, uvV);
      tangents[vertexIndex] = tangent;
      previousRight = currentRight;
      currentRight = vertexIndex;
      ++vertexIndex;
      // Each new point closes a quad with the previous pair, so the first point only adds
      // vertices.
      if (pointIndex > 0)
      {
        triangles[triangleIndex++] = previousLeft;
        triangles[triangleIndex++] = previousRight;
        triangles[triangleIndex++] = currentLeft;
        triangles[triangleIndex++] = previousRight;
        triangles[triangleIndex++] = currentRight;
        triangles[triangleIndex++] = currentLeft;
      }
    }
    return new Mesh()
    {
      vertices = vertices,
      uv = uvs,
      normals = normals,
      tangents = tangents,
      triangles = triangles
    };
  }

  /// <summary>
  /// Needs both directed connections; otherwise it changes nothing and returns false. Stops
  /// pulsing, saves the current line material for UnlockActivity, greys the bridge, marks both
  /// connections locked and clears passengers waiting at either gate.
  /// </summary>
  public bool LockActivity()
  {
    if (this.connectionAB == null || this.connectionBA == null)
      return false;
    this.StopPulsing();
    this.isSelected = false;
    this.backupMaterial = this.lineRenderer.material;
    this.lineRenderer.material = this.lockdownLineMaterial;
    this.ShowLockdownRings();
    this.SetMainColor(Color.gray);
    this.connectionAB.activityLocked = true;
    this.connectionBA.activityLocked = true;
    if (this.connectionAB.Gate != null)
      this.connectionAB.Gate.gatePassengers.Clear(true);
    if (this.connectionBA.Gate != null)
      this.connectionBA.Gate.gatePassengers.Clear(true);
    return true;
  }

  /// <summary>
  /// Restores the saved line material only if LockActivity stored one, resets to defaultMainColor
  /// rather than any earlier custom colour, and clears both lock flags.
  /// </summary>
  public bool UnlockActivity()
  {
    if (this.connectionAB == null || this.connectionBA == null)
      return false;
    if (this.backupMaterial != null)
      this.lineRenderer.material = this.backupMaterial;
    this.HideLockdownRings();
    this.SetMainColor(PassengerBridge.defaultMainColor);
    this.connectionAB.activityLocked = false;
    this.connectionBA.activityLocked = false;
    return true;
  }

  /// <summary>
  /// Builds the ring object once from linePoints on first use; later calls only re-enable its
  /// renderer, so the rings keep the line shape from when they were built.
  /// </summary>
  public void ShowLockdownRings()
  {
    if ((UnityEngine.Object) this.lockdownMeshRenderer == (UnityEngine.Object) null)
    {
      GameObject gameObject = new GameObject("lockdownRings");
      gameObject.transform.parent = this.transform;
      gameObject.transform.position = Vector3.zero;
      gameObject.transform.rotation = Quaternion.identity;
      this.lockdownMeshRenderer = gameObject.AddComponent<MeshRenderer>();
      this.lockdownMeshRenderer.material = this.lockdownRingsMaterial;
      this.lockdownMeshFilter = gameObject.AddComponent<MeshFilter>();
      this.lockdownMeshFilter.mesh = this.CreateLockdownRingsMesh(this.linePoints, this.lockdownPlaneInterval, this.lockdownPlaneSize);
    }
    else
      this.lockdownMeshRenderer.enabled = true;
  }

  public void HideLockdownRings()
  {
    if (!((UnityEngine.Object) this.lockdownMeshRenderer != (UnityEngine.Object) null))
      return;
    this.lockdownMeshRenderer.enabled = false;
  }

  /// <summary>
  /// Creates quads that stand across the line at spaced points, with size × size corners around the
  /// centre of each chosen segment and normals along the path. The ring count is path length
  /// divided by the interval, at least 1. Ring indices are visited downwards, and each uses point
  /// min(ringIndex × interval, last index) and the point before it.
  /// </summary>
  private Mesh CreateLockdownRingsMesh(Vector3[] path, int placeRingInterval = 5, float size = 5f)
  {
    if (path == null || path.Length < 2)
      return (Mesh) null;
    int ringCount = Mathf.Max(1, path.Length / placeRingInterval);
    int[] triangles = new int[ringCount * 6];
    Vector3[] vertices = new Vector3[ringCount * 4];
    Vector3[] normals = new Vector3[ringCount * 4];
    Vector4[] tangents = new Vector4[ringCount * 4];
    Vector2[] uvs = new Vector2[ringCount * 4];
    int triangleIndex = 0;
    int vertexIndex = 0;
    int ringIndex = ringCount;
    float halfSize = size / 2f;
    while ((ringIndex = ringIndex - 1) > 0)
    {
      triangles[triangleIndex++] = vertexIndex;
      triangles[triangleIndex++] = vertexIndex + 1;
      triangles[triangleIndex++] = vertexIndex + 3;
      triangles[triangleIndex++] = vertexIndex + 1;
      triangles[triangleIndex++] = vertexIndex + 2;
      triangles[triangleIndex++] = vertexIndex + 3;
      int pointIndex = Math.Min(ringIndex * placeRingInterval, path.Length - 1);
      Vector3 point = path[pointIndex];
      Vector3 previousPoint = path[pointIndex - 1];
      Vector3 center = (point + previousPoint) / 2f;
      Vector3 up = center.normalized;
      // Up is the radial direction of the segment centre and side is perpendicular to it and the
      // path, so each quad faces along the line.
      Vector3 forward = (previousPoint - point).normalized;
      Vector3 side = Vector3.Cross(up, forward);
      vertices[vertexIndex] = center + (up + -side) * halfSize;
      uvs[vertexIndex] = new Vector2(0.0f, 0.0f);
      normals[vertexIndex] = forward;
      tangents[vertexIndex] = Vector4.one;
      ++vertexIndex;
      vertices[vertexIndex] = center + (up + side) * halfSize;
      uvs[vertexIndex] = new Vector2(1f, 0.0f);
      normals[vertexIndex] = forward;
      tangents[vertexIndex] = Vector4.one;
      ++vertexIndex;
      vertices[vertexIndex] = center + (-up + side) * halfSize;
      uvs[vertexIndex] = new Vector2(1f, 1f);
      normals[vertexIndex] = forward;
      tangents[vertexIndex] = Vector4.one;
      ++vertexIndex;
      vertices[vertexIndex] = center + (-up + -side) * halfSize;
      uvs[vertexIndex] = new Vector2(0.0f, 1f);
      normals[vertexIndex] = forward;
      tangents[vertexIndex] = Vector4.one;
      ++vertexIndex;
    }
    return new Mesh()
    {
      vertices = vertices,
      uv = uvs,
      normals = normals,
      tangents = tangents,
      triangles = triangles
    };
  }

  /// <summary>
  /// Lazily fills both caches in one lookup whenever the AB cache is empty; the result can still be
  /// null if the world data has no such connection.
  /// </summary>
  public ConnectionData connectionAB
  {
    get
    {
      if (this._connectionAB == null)
        AMCore.Instance.worldData.GetConnectionsByKeys(this.airportKeyA, this.airportKeyB, out this._connectionAB, out this._connectionBA);
      return this._connectionAB;
    }
  }

  public ConnectionData connectionBA
  {
    get
    {
      if (this._connectionBA == null)
        AMCore.Instance.worldData.GetConnectionsByKeys(this.airportKeyA, this.airportKeyB, out this._connectionAB, out this._connectionBA);
      return this._connectionBA;
    }
  }

  /// <summary>
  /// Samples a great-circle arc between points just past each platform, then stores it in
  /// linePoints with the exact start and end added and builds the ribbon child. For example, at 90
  /// degrees apart the peak extra height is 7 × 0.5 = 3.5, and a globe distance of 30 gives max(4,
  /// ceil(30/2)) = 15 samples, so linePoints has 17 points.
  /// </summary>
  private void CreateConnectionSpline()
  {
    float magnitudeA = this.platformPosA.magnitude;
    float magnitudeB = this.platformPosB.magnitude;
    float earthDistance = GlobeHelper.CalcGameGlobeDistance(this.platformPosA, this.platformPosB);
    float lineHeight = this.lineHeight180 * (Vector3.Angle(this.platformPosA, this.platformPosB) / 180f);
    Vector3 startPoint = this.GetPointOnEarth(this.platformPosA + this.aimedForwardA * this.lineForwardOfset, magnitudeA, 0.0f);
    Vector3 endPoint = this.GetPointOnEarth(this.platformPosB + this.aimedForwardB * this.lineForwardOfset, magnitudeB, 0.0f);
    int segmentCount = Mathf.Max(4, Mathf.RoundToInt(Mathf.Ceil(earthDistance / this.lineSegmentTargetSize)));
    Vector3[] arcPoints = new Vector3[segmentCount];
    float step = 1f / (float) segmentCount;
    Vector3 axis = Vector3.Cross(startPoint, endPoint);
    // Both rotations share the plane normal as up, so slerping between them moves the forward
    // vector along the great circle from start to end.
    Quaternion rotation1 = Quaternion.LookRotation(startPoint, axis);
    Quaternion rotation2 = Quaternion.LookRotation(endPoint, axis);
    for (int index = 0; index < segmentCount; ++index)
    {
      float progress = (float) index / (float) (segmentCount - 1);
      Vector3 worldPos = Quaternion.Slerp(rotation1, rotation2, step * (float) index) * Vector3.forward;
      float targetDistance = Mathf.LerpAngle(magnitudeA, magnitudeB, MathHelper.EaseOutCubic(progress, 0.0f, 1f, 1f));
      Vector3 lowPoint = this.GetPointOnEarth(worldPos, targetDistance, this.lineMinimumAboveGround);
      Vector3 highPoint = this.GetPointOnEarth(worldPos, targetDistance + lineHeight, this.lineMinimumAboveGround);
      float heightLerp = 0.0f;
      // Height weight rises from 0 at the start to 1 at the midpoint and falls back to 0; progress
      // 0.25 gives 0.5 before easing.
      if ((double) progress < 0.5)
        heightLerp = Mathf.Clamp01(progress * 2f);
      else
        heightLerp = 1f - Mathf.Clamp01((float) (((double) progress - 0.5) * 2.0));
      Vector3 arcPoint = Vector3.Lerp(lowPoint, highPoint, MathHelper.EaseOutCubic(heightLerp, 0.0f, 1f, 1f));
      arcPoints[index] = arcPoint;
    }
    this.linePoints = new Vector3[arcPoints.Length + 2];
    this.linePoints[0] = startPoint;
    arcPoints.CopyTo((Array) this.linePoints, 1);
    this.linePoints[this.linePoints.Length - 1] = endPoint;
    GameObject gameObject = new GameObject("lineRenderer");
    gameObject.transform.parent = this.transform;
    gameObject.transform.position = Vector3.zero;
    gameObject.transform.rotation = Quaternion.identity;
    this.customLineRenderer = gameObject.AddComponent<MeshRenderer>();
    this.customLineRenderer.material = this.lineMaterial;
    this.customLineFilter = gameObject.AddComponent<MeshFilter>();
    // The ribbon's aim vector points from the chord midpoint to the globe centre, so its width
    // lies along the globe surface.
    this.customLineFilter.mesh = this.CreateLineRenderer(this.linePoints, this.lineThickness, -((startPoint + endPoint) / 2f).normalized, this.lineDistanceUV);
  }

  /// <summary>
  /// Casts from 200 units out along worldPos towards the origin onto the Earth layer, then returns
  /// the hit direction scaled to the larger of surface distance + minDistanceAboveGround and
  /// targetDistance. If the ray misses, the hit point is the origin and the result is Vector3.zero.
  /// </summary>
  private Vector3 GetPointOnEarth(
    Vector3 worldPos,
    float targetDistance,
    float minDistanceAboveGround)
  {
    float distance = 200f;
    Vector3 direction = -worldPos.normalized;
    RaycastHit hitInfo;
    Vector3 hitPoint = Physics.Raycast(-direction * distance, direction, out hitInfo, distance, (int) this.lineEarthLayerMask) ? hitInfo.point : Vector3.zero;
    float height = hitPoint.magnitude + minDistanceAboveGround;
    if ((double) height < (double) targetDistance)
      height = targetDistance;
    return hitPoint.normalized * height;
  }

  /// <summary>
  /// The facing check runs about every 11 frames: it fires when frameCount passes 10, resets it to
  /// 0, and the increment below follows. The fade and pulse logic run every frame and push shader
  /// values only when they change.
  /// </summary>
  private void Update()
  {
    if (!this.isVisible)
      return;
    Vector3 cameraDirection = Camera.main.transform.position.normalized;
    if (this.frameCount > 10)
    {
      this.frameCount = 0;
      // All three points (both platforms and their midpoint) must be away from the camera before
      // the renderers are turned off; one point in view keeps them on.
      if (this.TestDot(cameraDirection, this.platformPosA) && this.TestDot(cameraDirection, this.platformPosB) && this.TestDot(cameraDirection, (this.platformPosA + this.platformPosB) / 2f))
      {
        if (this.renderersActive)
        {
          this.renderersActive = false;
          if ((UnityEngine.Object) this.platformMeshRenderer != (UnityEngine.Object) null)
            this.platformMeshRenderer.enabled = false;
          if ((UnityEngine.Object) this.customLineRenderer != (UnityEngine.Object) null)
            this.customLineRenderer.enabled = false;
        }
      }
      else if (!this.renderersActive)
      {
        this.renderersActive = true;
        if ((UnityEngine.Object) this.platformMeshRenderer != (UnityEngine.Object) null)
          this.platformMeshRenderer.enabled = true;
        if ((UnityEngine.Object) this.customLineRenderer != (UnityEngine.Object) null)
          this.customLineRenderer.enabled = true;
      }
    }
    ++this.frameCount;
    float selectedLerp = this.selectedLerp;
    if (this.isSelected)
      this.selectedLerp = Mathf.Clamp01(this.selectedLerp + Time.deltaTime / this.fadeDuration);
    else
      this.selectedLerp = Mathf.Clamp01(this.selectedLerp - Time.deltaTime / this.fadeDuration);
    if ((double) selectedLerp != (double) this.selectedLerp)
      this.SetMainColor(Color.Lerp(this._mainColor, this.isSelectedColor, this.selectedLerp));
    float pulseLerp = this.pulseLerp;
    if (this.isPulsing)
    {
      // Uses the absolute sine of four times real time, so one peak to the next takes π/4 (about
      // 0.79) seconds regardless of time scale.
      this.pulseLerp = Mathf.Abs(Mathf.Sin(Time.realtimeSinceStartup * 4f));
      // A drop after rising marks a peak and counts one pulse. With pulsesNeeded 0 nothing is
      // counted, pulseIncreasing stays true, and the stop branch is never reached, so pulsing
      // lasts until StopPulsing.
      if ((double) this.pulseLerp < (double) pulseLerp && this.pulseIncreasing)
      {
        if (this.pulsesNeeded != 0)
        {
          ++this.pulseCounter;
          this.pulseIncreasing = false;
        }
      }
      else if ((double) this.pulseLerp > (double) pulseLerp && !this.pulseIncreasing)
      {
        this.pulseIncreasing = true;
        // For StartPulsing(2, ...) this stops at the trough after the second counted peak, and
        // resets the counters for the next call.
        if (this.pulseCounter >= this.pulsesNeeded)
        {
          this.isPulsing = false;
          this.pulseCounter = 0;
          this.pulsesNeeded = 0;
        }
      }
    }
    else
      this.pulseLerp = 0.0f;
    if ((double) pulseLerp == (double) this.pulseLerp)
      return;
    this.SetPulseLerp(this.pulseLerp);
  }

  /// <summary>
  /// True when the point lies more than about 41 degrees (dot below 0.75) from the camera's
  /// direction from the globe centre.
  /// </summary>
  private bool TestDot(Vector3 camDir, Vector3 pos)
  {
    return (double) Vector3.Dot(camDir, pos.normalized) < 0.75;
  }

  /// <summary>
  /// Restarts counting from zero and applies the pulse colour straight to the materials without
  /// changing the stored _pulseColor.
  /// </summary>
  public void StartPulsing(int pulseCount, Color pulseColor)
  {
    this.isPulsing = true;
    this.pulseCounter = 0;
    this.pulsesNeeded = pulseCount;
    this.SetPulseColor(pulseColor);
  }

  /// <summary>
  /// Leaves pulseLerp where it is; the next Update sets it to 0 and sends that value to the
  /// materials.
  /// </summary>
  public void StopPulsing()
  {
    this.isPulsing = false;
  }

  /// <summary>
  /// Show and Hide skip when already in the requested state, and deactivating the GameObject also
  /// stops Update.
  /// </summary>
  public void Hide()
  {
    if (!this.isVisible)
      return;
    this.isVisible = false;
    this.myGameObject.SetActive(false);
  }

  public void Show()
  {
    if (this.isVisible)
      return;
    this.isVisible = true;
    this.myGameObject.SetActive(true);
  }

  /// <summary>
  /// All three setters do nothing before Init gathers materials or when fallback materials are in
  /// use, and write the same property to every gathered material.
  /// </summary>
  private void SetPulseLerp(float value)
  {
    if (this.allMaterials == null || this.hasFallbackMaterials)
      return;
    foreach (Material material in this.allMaterials)
      material.SetFloat("_PulseLerp", value);
  }

  private void SetMainColor(Color value)
  {
    if (this.allMaterials == null || this.hasFallbackMaterials)
      return;
    foreach (Material material in this.allMaterials)
      material.SetColor("_MainColor", value);
  }

  private void SetPulseColor(Color value)
  {
    if (this.allMaterials == null || this.hasFallbackMaterials)
      return;
    foreach (Material material in this.allMaterials)
      material.SetColor("_PulseColor", value);
  }
}
