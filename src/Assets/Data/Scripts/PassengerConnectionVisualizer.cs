/*
 * Draws passenger activity on a globe view: a line-and-platform bridge object for each airport
 * pair with a connection, animated passenger sprites at each gate platform, short-lived sprites
 * walking between an airport and its platform, and an info/delete balloon for a tapped bridge.
 * Bridges live in two dictionaries keyed by a name built from both airport keys, and they are
 * created, shown, hidden and destroyed in response to controller events subscribed in Init. Update
 * advances the global fade and moves the walking sprites, and every 15 frames it refreshes
 * per-gate activity and happiness into bridgePlatformStates. OnGUI then draws from that shared
 * state, during Repaint only. Taps flow through TrySelectConnection, SelectBridge and OnTapUpdate,
 * which switches the balloon between info and delete-confirm modes and finally removes connections
 * through the airports controller.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;

public class PassengerConnectionVisualizer : MonoBehaviour
{
	// DEBUG
	public bool DebugSkipDrawing;

	/// <summary>
	/// Toggles checked in OnGUI: the first gates both passenger sprite passes, including the
	/// booster buttons drawn inside them, and the second gates the selected-bridge balloon.
	/// </summary>
	public bool DrawPassengersAndBoosters = true;
	public bool DrawSelectedBridgeDialog = true;
	/// <summary>
	/// Scales a passenger's UnitSize into the number of walking sprites spawned for one state
	/// change. For example, UnitSize 25 with 0.1 gives 2 sprites, and at least one is always
	/// spawned.
	/// </summary>
	public float VisualizeEnterExitUnitsizeFactor = 0.1f;
	public float VisualizeEnterExitTimeOffset = 0.15f;
	/// <summary>
	/// Real-time seconds between refreshes of one gate's activity and happiness in UpdateGateInfo.
	/// It is also the range of the random initial offset that staggers newly added gates.
	/// </summary>
	public float UpdateGateInfoThreshold = 5.0f;
	/// <summary>
	/// Minimum dot product between the camera direction and a point's direction from the world
	/// origin for that point to count as facing the camera. A value of 0.95 is roughly within 18
	/// degrees.
	/// </summary>
	public float PassengerClippingAngleDot = 0.95f;
	/// <summary>
	/// Screen-space radius in pixels. A gate sprite within this distance of a projected airplane
	/// fades down, but not below 0.35 alpha.
	/// </summary>
	public float AirplaneOverlapRadius = 40f;
	/// <summary>
	/// Gate doodles and walking sprites are only shown while cameraController.zoomDistanceLerp is
	/// below this value.
	/// </summary>
	public float CameraZoomLerpDist = 0.15f;
	/// <summary>
	/// Seconds after which the delete balloon may be rebuilt. FlattenAndUpdateInfoBalloon also
	/// tests it for the info balloon.
	/// </summary>
	public float UpdateSelectionTimeThreshold = 5.0f;
	/// <summary>
	/// Seconds a walking sprite takes from start to end before GameTime.TimeScale is applied. The
	/// angry value is used when the passenger was classified unhappy or angry.
	/// </summary>
	public float PassengerHappyAnimationTime = 0.75f;
	public float PassengerAngryAnimationTime = 1.5f;
	public Texture2D PassengerAngry;
	public Texture2D PassengerHappy;

	public Material BridgePlatformMaterial;
	public Material BridgeLineMaterial;
	/// <summary>
	/// Fallback materials that GetBridge assigns when the platform watchdog reports
	/// fallbackRequired. The choice is made once, when the bridge is created.
	/// </summary>
	public Material BridgePlatformMaterialFallback;
	public Material BridgeLineMaterialFallback;

	public Material BridgeLockdownLineMaterial;
	public Material BridgeLockdownRingsMaterial;

	/// <summary>
	/// Only colliders on these layers are hit by the tap raycast in TrySelectConnection.
	/// </summary>
	public LayerMask EarthLayerMask;
	public PassengerSpriteSheetData SpriteSheet;
	/// <summary>
	/// Sprite-sheet frames per second, accumulated in currentFrame.
	/// </summary>
	public float AnimationFrameSpeed = 12;
	/// <summary>
	/// Seconds for globalAlpha, per-gate localAlpha and the balloon to fade fully in or out.
	/// </summary>
	public float FadeDuration = 0.5f;
	/// <summary>
	/// Pixels added to the sprite's top, so the sprite's bottom edge sits this far below the
	/// projected platform point.
	/// </summary>
	public float SpriteOfsetY = 15f;
	/// <summary>
	/// Maximum screen distance in pixels from the tap to a bridge line point for
	/// TrySelectConnection to accept that bridge.
	/// </summary>
	public float SelectBridgeMaxDistance2D = 65;
	/// <summary>
	/// How many of the angle-sorted candidates are searched point by point.
	/// </summary>
	public int SelectBridgeConsidderTop = 5;
	/// <summary>
	/// Pixel offset of the balloon's top-left corner from its horizontally centered position under
	/// the anchor point.
	/// </summary>
	public Vector2 SelectedBridgeBGOfset = new Vector2(4, -2);
	/// <summary>
	/// Button areas in balloon-local pixels. DrawSelectedBridge adds the balloon origin to them to
	/// build the tap rectangles.
	/// </summary>
	private Rect SelectedBridgeDelRect = new Rect(135, 20, 110, 60);
	private Rect SelectedBridgeDelConfirmRect = new Rect(26, 20, 80, 80);
	private Rect SelectedBridgeDelCancelRect = new Rect(135, 20, 80, 80);
	/// <summary>
	/// Dot threshold below which the selected path point counts as turned away, which drops the
	/// selection.
	/// </summary>
	public float SelectedBridgeClippingAngleDot = 0.8f;

	public Texture2D SelectedBridgeBG;
	public Texture2D DeletionBridgeBG;

	/// <summary>
	/// Shader texture property that is swapped on the particle material when the particle type
	/// changes.
	/// </summary>
	public string particleMaterialPropertyName = "_MainTex";
	public Texture2D EditConnectionsParticleAdd;
	public Texture2D EditConnectionsParticleRemove;

	/// <summary>
	/// Drives globalAlpha in Update and returns to idle once a fade finishes.
	/// </summary>
	private PassengerVisualizerState state = PassengerVisualizerState.idle;

	/// <summary>
	/// A 0..1 multiplier on every sprite and on the balloon. OnGUI draws nothing while it is 0.
	/// </summary>
	private float globalAlpha;
	/// <summary>
	/// Fractional frame accumulator. Whole frames are split off as the increment passed to each
	/// gate.
	/// </summary>
	private float currentFrame;

	/// <summary>
	/// Keys are "bridge_A_B", and preview bridges get a "prev_" prefix. GetBridge also tries the
	/// reversed key, so an unordered airport pair resolves to one entry.
	/// </summary>
	private Dictionary<string, PassengerBridge> realBridges = new Dictionary<string, PassengerBridge>();
	private Dictionary<string, PassengerBridge> previewBridges = new Dictionary<string, PassengerBridge>();

	/// <summary>
	/// Per-gate display state keyed by gate ID. It is created lazily in UpdateGateInfo and removed
	/// when that gate's connection is removed.
	/// </summary>
	private Dictionary<int, DoodleStateInfo> bridgePlatformStates = new Dictionary<int, DoodleStateInfo>();

	/// <summary>
	/// Walking sprites in flight. OnPassengerStateChanged adds them, and UpdateEnterExitPassengers
	/// advances and prunes them.
	/// </summary>
	private List<DoodleEnterExitInfo> enterExitPassengers = new List<DoodleEnterExitInfo>();

	private Transform myTransform;
	private GameObject myGameObject;

	private WorldCameraController cameraController;

	/// <summary>
	/// The camera's position, refreshed each Update. Its normalized form in camDirNorm is compared
	/// by dot product against point directions to decide which globe points face the camera.
	/// </summary>
	private Vector3 camPos = Vector3.zero;
	private Vector3 camDirNorm = Vector3.forward;
	private Camera cam;

	/// <summary>
	/// Stays true after deselection until the balloon has faded out and its textures are destroyed.
	/// </summary>
	private bool drawSelectedBridge = false;
	public PassengerBridge selectedBridge;
	/// <summary>
	/// Balloon appear/disappear progress from 0 to 1. It drives the balloon's scale and alpha and
	/// the balloonStillVisible property.
	/// </summary>
	private float selectedBridgeLerp = 0f;
	/// <summary>
	/// Screen rectangles in GUI coordinates (y down). DrawSelectedBridge writes them and
	/// OnTapUpdate tests them.
	/// </summary>
	private Rect tapBalloonRect;
	private Rect tapDeleteRect;
	private Rect tapDeleteConfirmRect;
	private Rect tapDeleteCancelRect;
	/// <summary>
	/// Textures built by FlattenAndUpdateInfoBalloon. They are owned here and destroyed before a
	/// rebuild or after the fade-out.
	/// </summary>
	private Texture2D selectedBridgeBalloon;
	private Texture2D deletionBridgeBalloon;
	/// <summary>
	/// The world point on the selected bridge's line nearest the tap. The balloon is anchored to
	/// its screen projection.
	/// </summary>
	private Vector3 selectedBridgePathPoint = Vector3.zero;

	/// <summary>
	/// Balloon scale used when the screen is at least 1280 pixels wide. The choice is made once, in
	/// Awake.
	/// </summary>
	private float SelectBridgeBalloonScaleTablet = 0.666f;
	private float SelectBridgeBalloonScaleOther = 1.0f;

	private float SelectBridgeBalloonScale = 1.0f;

	/// <summary>
	/// Real time of the last balloon rebuild. Both balloon variants share it.
	/// </summary>
	private float updateBalloonTime = 0f;
	/// <summary>
	/// True while the balloon shows the delete-confirm variant instead of the info variant.
	/// </summary>
	private bool isDeleteMode = false;

	public enum ParticleType { add, remove };
	/// <summary>
	/// The texture currently on the particle material, so SpawnParticles swaps it only when the
	/// type actually changes.
	/// </summary>
	private ParticleType particleTypeState = ParticleType.add;
	private ParticleSystem particles;

	private enum PassengerVisualizerState { fadeIn, fadeOut, idle };

	/// <summary>
	/// Caches components and picks the balloon scale from the screen width. The width is read only
	/// here.
	/// </summary>
	void Awake()
	{
		myTransform = transform;
		myGameObject = gameObject;
		particles = gameObject.GetComponentInChildren<ParticleSystem>();
		if (Screen.width >= 1280) {
			SelectBridgeBalloonScale = SelectBridgeBalloonScaleTablet;
		} else {
			SelectBridgeBalloonScale = SelectBridgeBalloonScaleOther;		
		}
	}
		
	/// <summary>
	/// Init needs populated world data, so it runs now if population is complete, or otherwise once
	/// OnWorldPopulated fires.
	/// </summary>
	void Start()
	{
		if(AMCore.Instance.worldPopulator.IsComplete) {
			Init();
		} else {
			AMCore.Instance.worldPopulator.OnWorldPopulated+=OnWorldPopulated;
		}
	}

	void OnWorldPopulated(object sender) {
		// Unsubscribes first, so this handler triggers Init at most once.
		AMCore.Instance.worldPopulator.OnWorldPopulated-=OnWorldPopulated;
		Init();
	}

	/// <summary>
	/// Subscribes to controller events and creates bridges for connections already in the world
	/// data. It then primes every visible gate state with an instant refresh and starts the
	/// fade-in. isInited is set last, which unblocks OnGUI.
	/// </summary>
	void Init()
	{
		AMCore.Instance.controllers.airports.OnConnectionsCreated += OnConnectionsCreated;
		AMCore.Instance.controllers.airports.BeforeConnectionsRemoved += OnConnectionsRemoved;
		AMCore.Instance.controllers.passengers.OnPassengerStateChanged += OnPassengerStateChanged;

		AMCore.Instance.controllers.airplanes.OnConnectionRated += handleConnectionRated;

		AMCore.Instance.gameLayerManager.OnChangeLayerStart += OnChangeLayerStart;
		AMCore.Instance.gameLayerManager.OnChangeLayerComplete += OnChangeLayerComplete;

		BuildExistingConnections();

		cameraController = AMCore.Instance.controllers.worldCamera;
		UpdatePlatformVisualization(true);
		FadeIn();
		isInited = true;
	}

	/// <summary>
	/// Each unsubscription is guarded by a null check on its controller.
	/// </summary>
	void OnDestroy() {
		if(AMCore.Instance.controllers.airports != null) {
			AMCore.Instance.controllers.airports.OnConnectionsCreated -= OnConnectionsCreated;
			AMCore.Instance.controllers.airports.BeforeConnectionsRemoved -= OnConnectionsRemoved;
		}
		if(AMCore.Instance.controllers.passengers != null) {
			AMCore.Instance.controllers.passengers.OnPassengerStateChanged -= OnPassengerStateChanged;
		}
		if(AMCore.Instance.controllers.airplanes != null) {
			AMCore.Instance.controllers.airplanes.OnConnectionRated -= handleConnectionRated;
        }
		if(AMCore.Instance.gameLayerManager != null) {
			AMCore.Instance.gameLayerManager.OnChangeLayerStart-=OnChangeLayerStart;
			AMCore.Instance.gameLayerManager.OnChangeLayerComplete-=OnChangeLayerComplete;
		}
	}

	// Bridge Management
	// ==================
	void handleConnectionRated( AirplaneWO sender, float data )
	{
		// Looks up the bridge for the airplane's current connection in either key order without
		// creating one. A positive rating pulses it 5 times in green and a negative one in red. A
		// rating of exactly 0 leaves the color white, so no pulse starts.
		if( sender != null && sender.CurrentConnection != null )
		{
			PassengerBridge bridge = GetBridge(sender.CurrentConnection.StartKey,sender.CurrentConnection.DestinationKey,false,false);
			if( bridge == null )
			{
				bridge = GetBridge(sender.CurrentConnection.DestinationKey,sender.CurrentConnection.StartKey,false,false);
			}
			if(bridge == null)
			{
				return;
			}
			Color failReviewColor = Color.white;
			if( data > 0f )
			{
				failReviewColor = Color.green;
			}
			else if( data < 0f )
			{
				failReviewColor = Color.red;
			}
			if(failReviewColor!=Color.white)
				bridge.StartPulsing( 5, failReviewColor );
		}
	}

	/// <summary>
	/// Creates or reuses a bridge for every listed connection and marks it connected. If both
	/// directions of a pair are listed, GetBridge resolves them to the same bridge, which is simply
	/// initialized and shown again.
	/// </summary>
	void BuildExistingConnections()
	{
		List<AirportWO> airports = AMCore.Instance.worldData.airports;

		foreach (AirportWO airport in airports) 
		{
			foreach (ConnectionData conn in airport.Connections) 
			{
				PassengerBridge bridge = GetBridge(conn.StartKey, conn.DestinationKey);
				bridge.isConnected = true;
				bridge.Init();
				bridge.Show();
			}
		}
	}

	/// <summary>
	/// Only connA's keys find or create the bridge. The add-type particle trail then runs along its
	/// line points.
	/// </summary>
	void OnConnectionsCreated(ConnectionData connA, ConnectionData connB)
	{
		PassengerBridge bridge = GetBridge(connA.StartKey, connA.DestinationKey);
		if(bridge == null) {
			return;
		}
		bridge.isConnected = true;
		bridge.Init();
		bridge.Show();
		SpawnParticles(bridge.linePoints, ParticleType.add);
	}

	/// <summary>
	/// Both gate states are removed before the null check, so they go even when no bridge exists.
	/// Unity defers Destroy to the end of the frame, so bridge.linePoints is still available for
	/// the removal particles.
	/// </summary>
	void OnConnectionsRemoved(ConnectionData connA, ConnectionData connB)
	{
		PassengerBridge bridge = GetBridge(connA.StartKey, connA.DestinationKey, false, false);
		bridgePlatformStates.Remove(connA.Gate.ID);
		bridgePlatformStates.Remove(connB.Gate.ID);
		if(bridge == null) {
			return;
		}
		bridge.isConnected = false;
		DestroyBridge(bridge);
		SpawnParticles(bridge.linePoints, ParticleType.remove);
	}

	/// <summary>
	/// Spawns walking sprites only when zoomed in, and only for transitions into isLeaving or
	/// inGateQueue. The bridge between the current and destination airports must exist, be
	/// connected and be visible.
	/// </summary>
	void OnPassengerStateChanged(PassengerWO sender, PassengerState currentState, PassengerState targetState)
	{
		if(cameraController.zoomDistanceLerp<CameraZoomLerpDist) {
			if(!string.IsNullOrEmpty(sender.CurrentAirportKey)) {
				if(targetState == PassengerState.isLeaving || targetState == PassengerState.inGateQueue) {
					string thisAirport = sender.CurrentAirportKey;
					string nextAirport = sender.DestinationKey;
					if(thisAirport==null || thisAirport==string.Empty) {
						return;
					}
					if(nextAirport==null || nextAirport==string.Empty) {
						return;
					}
				
					PassengerBridge bridge = GetBridge(thisAirport, nextAirport, false, false);
					if(bridge!=null && bridge.isConnected && bridge.isVisible) {
						Vector3 airportPos = sender.CurrentAirport.WorldPosition;
						// Picks the platform at this passenger's airport end of the bridge.
						Vector3 platformPos = bridge.airportKeyA==sender.CurrentAirportKey ? bridge.platformPosA : bridge.platformPosB;
						// For example, UnitSize 25 with factor 0.1 gives 2.5, truncated to 2
						// sprites. Any product under 2 gives 1 sprite.
						int iterations = (int)Mathf.Max(sender.UnitSize * VisualizeEnterExitUnitsizeFactor, 1);
						// The pre-decrement loop runs exactly iterations times.
						while(--iterations>-1) {
							DoodleEnterExitInfo exitInfo = new DoodleEnterExitInfo();
							exitInfo.parentID = sender.ParentID;
							// isLeaving walks from the platform to the airport. inGateQueue walks
							// from the airport to the platform.
							if(targetState == PassengerState.isLeaving) {
								exitInfo.startPos = platformPos;
								exitInfo.endPos = airportPos;
								exitInfo.isLeaving = true;
							} else {
								exitInfo.startPos = airportPos;
								exitInfo.endPos = platformPos;
								exitInfo.isLeaving = false;
							}
							// Only unhappy and angry passengers set isHappy to false. That selects
							// the angry texture and the slower PassengerAngryAnimationTime.
							HappinessClassification currentHappiness = GameStatsHelper.CalcHappinessClassification(sender.Happiness);
							if(currentHappiness == HappinessClassification.unhappy || currentHappiness == HappinessClassification.angry) {
								exitInfo.isHappy = false;
							}
							enterExitPassengers.Add(exitInfo);
						}
					}
				}
			}			
		}
	}	

	/// <summary>
	/// When the event reports the world layer, all real bridges are hidden. OnChangeLayerComplete
	/// re-shows only the connected ones for the same layer value.
	/// </summary>
	void OnChangeLayerStart(GameLayerType currentGameLayer) {
		if(currentGameLayer == GameLayerType.world) {
			foreach(KeyValuePair<string, PassengerBridge> kvp in realBridges) {
				kvp.Value.Hide();			
			}			
		}
	}
		
	void OnChangeLayerComplete(GameLayerType currentGameLayer) {
		if(currentGameLayer == GameLayerType.world) {
			foreach(KeyValuePair<string, PassengerBridge> kvp in realBridges) {
				if(kvp.Value.isConnected) {
					kvp.Value.Show();
				}
			}			
		}
	}

	void Update()
	{
		// All per-frame camera math needs the main camera, so without one nothing here updates.
		if(Camera.main == null) { return; }
		cam = Camera.main;
		camPos = cam.transform.position;
		// The camera's direction from the world origin. Points whose own direction has a high dot
		// product with it face the camera.
		camDirNorm = camPos.normalized;

		// While the route wizard is active, any selection is dropped. Zeroing selectedBridgeLerp
		// makes the balloon disappear at once instead of fading.
		if(selectedBridge!=null && AMCore.Instance.routeWizard.isEnabled) {
			selectedBridge.isSelected = false;
			selectedBridge.StopPulsing();
			selectedBridge = null;
		}

		if(AMCore.Instance.routeWizard != null && AMCore.Instance.routeWizard.isEnabled ) {
			selectedBridgeLerp = 0;
			DeselectBridge();
		}

		switch (state) {
		case PassengerVisualizerState.fadeIn:
			// For example, with FadeDuration 0.5 at 60 fps, each frame adds about 0.033, so alpha
			// reaches 1 after 0.5 seconds.
			globalAlpha += Time.deltaTime / FadeDuration;
			if (globalAlpha >= 1) {
				globalAlpha = 1;
				state = PassengerVisualizerState.idle;
			}
			break;

		case PassengerVisualizerState.fadeOut:
			globalAlpha -= Time.deltaTime / FadeDuration;
			if (globalAlpha <= 0) {
				globalAlpha = 0;
				state = PassengerVisualizerState.idle;
			}
			break;

		case PassengerVisualizerState.idle:
			break;
		}

		UpdateEnterExitPassengers();

		// Gate stats refresh only on every 15th frame. UpdateGateInfo further limits each gate to
		// one refresh per UpdateGateInfoThreshold seconds.
		if(Time.frameCount % 15 == 0) {
			UpdatePlatformVisualization();
		}
	}
	
	/// <summary>
	/// Refreshes both gate states of every visible, connected real bridge. Setting instant bypasses
	/// the per-gate timer.
	/// </summary>
	public void UpdatePlatformVisualization(bool instant = false) {
		foreach(KeyValuePair<string, PassengerBridge> kvp in realBridges) {
			PassengerBridge bridge = kvp.Value;
			if(!bridge.isVisible || !bridge.isConnected) {
				continue;
			}
			UpdateGateInfo(bridge.connectionAB.Gate, instant);
			UpdateGateInfo(bridge.connectionBA.Gate, instant);

		}
	}

	/// <summary>
	/// A new gate's timestamp is pushed up to UpdateGateInfoThreshold seconds into the future.
	/// Gates created together therefore refresh on different frames rather than all at once.
	/// </summary>
	void UpdateGateInfo(GateWO gate, bool instant = false) {
		float rTime = Time.realtimeSinceStartup;
		int id = gate.ID;
		if(!bridgePlatformStates.ContainsKey(gate.ID)) {
			DoodleStateInfo state = new DoodleStateInfo();
			state.updateTimeStamp = rTime + UnityEngine.Random.Range(0.0f, UpdateGateInfoThreshold);
			state.animationIdleTimeStamp = rTime;
			state.gate = gate;
			bridgePlatformStates.Add(id, state);
		}
		DoodleStateInfo dState = bridgePlatformStates[id];
		float diff = rTime - dState.updateTimeStamp;
		// For example, with threshold 5, a stamp of 102 and the clock at 108, diff is 6, so
		// activity is re-read. Happiness keeps its last value while the gate is empty.
		if(instant || diff > UpdateGateInfoThreshold) {
			dState.updateTimeStamp = rTime;
			dState.activity = GameStatsHelper.GetCurrent_GateActivity(gate);
			if(dState.activity != GateActivityClassification.empty) {
				// Only determine happiness when some activity is there; otherwise we have nothing to show anyway.
				dState.happiness = GameStatsHelper.GetCurrent_GateHappiness(gate);
			}
		}
	}

	/// <summary>
	/// Tries the A_B name first, then the B_A name, so argument order does not matter for lookup. A
	/// new bridge is stored under A_B with airportKeyA and airportKeyB in the order given, and its
	/// material set is fixed at creation.
	/// </summary>
	public PassengerBridge GetBridge(string airportKeyA, string airportKeyB, bool isPreview=false, bool createIfNotFound=true) {
		string prefix = isPreview ? "prev_" : string.Empty;
		Dictionary<string, PassengerBridge> bridges = isPreview ? previewBridges : realBridges;
		string name = prefix + "bridge_"+airportKeyA+"_"+airportKeyB;
		if(bridges.ContainsKey(name)) {
			return bridges[name];
		}
		string reverseName = prefix + "bridge_"+airportKeyB+"_"+airportKeyA;
		if(bridges.ContainsKey(reverseName)) {
			return bridges[reverseName];
		}
		if(createIfNotFound) {
			PassengerBridge bridge = PassengerBridge.FromObject(name, myTransform);
			bridge.airportKeyA = airportKeyA;
			bridge.airportKeyB = airportKeyB;
			if(GRPCore.Instance.platformWatchdog != null && GRPCore.Instance.platformWatchdog.performanceIndex == PlatformPerformanceIndex.fallbackRequired) {
				bridge.platformMaterial = BridgePlatformMaterialFallback;
				bridge.lineMaterial = BridgeLineMaterialFallback;
				bridge.hasFallbackMaterials = true;
			} else {
				bridge.platformMaterial = BridgePlatformMaterial;
				bridge.lineMaterial = BridgeLineMaterial;
			}
			bridge.lockdownRingsMaterial = BridgeLockdownRingsMaterial;
			bridge.lockdownLineMaterial = BridgeLockdownLineMaterial;
			bridge.isPreview = isPreview;
			bridge.tag = "passengerBridge";
			bridges.Add(name, bridge);
			return bridge;
		}
		return null;
	}

	/// <summary>
	/// Removal relies on bridge.name equalling the key it was stored under. The dictionary is
	/// chosen by isPreview, just as in GetBridge.
	/// </summary>
	public void DestroyBridge(PassengerBridge bridge)
	{
		Dictionary<string, PassengerBridge> bridges = bridge.isPreview ? previewBridges : realBridges;
		bridges.Remove(bridge.name);
		Destroy(bridge.gameObject);
	}

	// Drawn passenger doodles
	// ==================
	void OnGUI() {
		// Draws only during Repaint, after Init, while globalAlpha is above 0, outside the route
		// wizard and on the world layer. Walking sprites are drawn first, so gate sprites land on
		// top of them.
		if(!isInited) {
			return;
		}
		if(globalAlpha == 0f || Event.current.type != EventType.Repaint) {
			return;
		}
		if((AMCore.Instance.routeWizard != null && AMCore.Instance.routeWizard.isEnabled) || (AMCore.Instance.gameLayerManager != null && AMCore.Instance.gameLayerManager.currentGameLayer != GameLayerType.world)) {
			return;
		}
		if(DrawPassengersAndBoosters) {
			DrawAllEnterExitPassengers();
			DrawAllPassengers();
		}
		if(DrawSelectedBridgeDialog) {
			DrawSelectedBridge();
		}
	}

	// Passenger sprite doodles
	// ==================
	void DrawAllPassengers() {
		// Relies on cam, which Update sets only when a main camera exists.
		if(cam == null) {
			return;
		}
		// Counts whole animation frames elapsed since the last draw. For example, at 12 fps over
		// 0.1 s, currentFrame grows by 1.2, giving an increment of 1 and leaving 0.2.
		int frameIncrement = 0;
		currentFrame += Time.deltaTime * AnimationFrameSpeed;
		if(currentFrame > 1) {
			frameIncrement = (int)Mathf.Floor(currentFrame);
			currentFrame -= frameIncrement;
		}

		// Screen positions of active airplanes that face the camera, used to dim gate sprites they
		// overlap.
		List<Vector3> airplanePositions = new List<Vector3>();
		List<AirplaneWO> airplanes = AMCore.Instance.worldData.airplanes;
		foreach(AirplaneWO plane in airplanes) {
			if(plane.myComponent!=null && plane.myComponent.gameObject.activeInHierarchy) {
				Vector3 planePos = plane.myComponent.transform.position;
				if(Vector3.Dot(camDirNorm, planePos.normalized) > PassengerClippingAngleDot) {
					airplanePositions.Add(cam.WorldToScreenPoint(planePos));
				}
			}
		}

		// A bridge contributes only once UpdateGateInfo has created both of its gate states.
		// platformPos is copied on every draw, so each state follows its bridge's current
		// platforms.
		List<DoodleStateInfo> allDoodleStates = new List<DoodleStateInfo>();
		foreach(KeyValuePair<string, PassengerBridge> kvp in realBridges) {
			if(kvp.Value == null || !kvp.Value.isVisible || !kvp.Value.isConnected) {
				continue;
			}
			int id1 = kvp.Value.connectionAB.Gate.ID;
			int id2 = kvp.Value.connectionBA.Gate.ID;
			if(bridgePlatformStates.ContainsKey(id1) && bridgePlatformStates.ContainsKey(id2)) {
				DoodleStateInfo stateA = bridgePlatformStates[id1];
				DoodleStateInfo stateB = bridgePlatformStates[id2];
				stateA.platformPos = kvp.Value.platformPosA;
				stateB.platformPos = kvp.Value.platformPosB;
				allDoodleStates.Add(stateA);
				allDoodleStates.Add(stateB);
			}
		}

		foreach(DoodleStateInfo state in allDoodleStates) {
			state.screenPos = cam.WorldToScreenPoint(state.platformPos);
		}

		// While the booster has a selection, the other gates draw at 0.65 alpha. The selected gate
		// is drawn last, after the booster buttons, so it sits on top. If no gate is selected for
		// boost, every gate draws at 0.65 and no buttons are drawn.
		if(AMCore.Instance.visualizers.passengerBooster.hasSelection) {
			DoodleStateInfo selectedState = allDoodleStates.Find(item => item.gate.isSelectedForBoost);
			foreach(DoodleStateInfo state in allDoodleStates) {
				if(state != selectedState) {
					DrawGateDoodles(state, frameIncrement, airplanePositions, 0.65f);
				}
			}
			if(selectedState != null) {
				AMCore.Instance.visualizers.passengerBooster.DrawBoosterButtons();
				DrawGateDoodles(selectedState, frameIncrement, airplanePositions, 1f);
			}
		} else {
			foreach(DoodleStateInfo state in allDoodleStates) {
				DrawGateDoodles(state, frameIncrement, airplanePositions);
			}
		}

	}

	private struct DoodleDrawElement {
		public Rect destRect;
		public Rect sourceRect;
	}

	/// <summary>
	/// Uses the sprite-sheet row matching the gate's happiness and activity, and draws nothing if
	/// no row matches. A gate alternates between an idle phase of idleTimeDuration seconds and an
	/// animated phase that advances currentFrame.
	/// </summary>
	void DrawGateDoodles(DoodleStateInfo state, int frameIncrement, List<Vector3> airplanePositions, float alpha = 1f) {
		if(state == null) {
			return;
		}
		float realTime = Time.realtimeSinceStartup;
		DoodleSpriteRowdata rowData = SpriteSheet.rows.Find(item => item.happiness == state.happiness && item.activity == state.activity);
		if(rowData!=null) {
			if(state.isIdle) {
				DrawSpriteFromRow(state, rowData, rowData.defaultFrameIdx, airplanePositions, alpha);
				if(realTime - state.animationIdleTimeStamp > rowData.idleTimeDuration) {
					state.animationIdleTimeStamp = realTime;
					state.isIdle = false;
				}
			} else {
				DrawSpriteFromRow(state, rowData, state.currentFrame, airplanePositions, alpha);
				state.currentFrame+=frameIncrement;
				// The number of frame columns in the sheet. For example, a 512-pixel-wide texture
				// with 64-pixel sprites gives 8, so frames 0 to 7 play before the gate returns to
				// idle.
				int maxIterations = (int)Mathf.Floor(SpriteSheet.texture.width / SpriteSheet.spriteWidth);
				if(state.currentFrame >= maxIterations) {
					state.isIdle = true;
					state.currentFrame = 0;
				}
			}
		} else {
			return;
		}

	}

	/// <summary>
	/// Culls sprites whose flipped position is off screen, allowing one sprite width or height past
	/// the left or top edge. It then fades the gate's localAlpha before drawing.
	/// </summary>
	void DrawSpriteFromRow(DoodleStateInfo state, DoodleSpriteRowdata rowData, int frameIndex, List<Vector3> airplanePositions, float alpha) { 
		// WorldToScreenPoint returns y up, while drawing inside OnGUI uses y down, hence the flip.
		Vector2 screenPosFlipped = new Vector2(state.screenPos.x, Screen.height - state.screenPos.y);
		if(screenPosFlipped.x < -SpriteSheet.spriteWidth || screenPosFlipped.x > Screen.width) {
			return;
		}
		if(screenPosFlipped.y < -SpriteSheet.spriteHeight || screenPosFlipped.y > Screen.height) {
			return;
		}

		// When zoomed out, when the gate is empty or when no camera controller exists, the gate
		// fades out. A gate overlapped by an airplane fades at double speed and is held between
		// 0.35 and 1. Otherwise it fades in when facing the camera and out when turned away.
		if(cameraController!=null) {
			float overlapSqrRadius = AirplaneOverlapRadius * AirplaneOverlapRadius;
			if(state.activity != GateActivityClassification.empty && cameraController.zoomDistanceLerp<CameraZoomLerpDist) {
				bool stateIsoverlapped = false;
				int airplanePosIterator = airplanePositions.Count;
				while(--airplanePosIterator>-1) {
					if((airplanePositions[airplanePosIterator] - state.screenPos).sqrMagnitude < overlapSqrRadius) {
						stateIsoverlapped = true;
						break;
					}
				}
				if(!stateIsoverlapped) {
					if(Vector3.Dot(camDirNorm, state.platformPos.normalized) > PassengerClippingAngleDot) {
						state.localAlpha = Mathf.Clamp01(state.localAlpha + Time.deltaTime / FadeDuration);
					} else {
						state.localAlpha = Mathf.Clamp01(state.localAlpha - Time.deltaTime / FadeDuration);
					}
				} else {
					state.localAlpha = Mathf.Clamp(state.localAlpha - Time.deltaTime * 2f / FadeDuration, 0.35f, 1f);
				}
			} else {
				state.localAlpha = Mathf.Clamp01(state.localAlpha - Time.deltaTime / FadeDuration);					
			}
		} else {
			state.localAlpha = Mathf.Clamp01(state.localAlpha - Time.deltaTime / FadeDuration);
		}

		if(state.localAlpha > 0) {
			Rect destRect = new Rect(
				Mathf.Round(screenPosFlipped.x - SpriteSheet.spriteWidth / 2),
				Mathf.Round(screenPosFlipped.y - SpriteSheet.spriteHeight + SpriteOfsetY),
				SpriteSheet.spriteWidth,
				SpriteSheet.spriteHeight);
			// Source UVs come from the frame column and the row index. Frame 0 is the rightmost
			// column and row 0 is the top row. For example, with 8 columns, frame 2 gives x = 1 -
			// 2/8 - 1/8 = 0.625.
			float iterationsX = Mathf.Floor(SpriteSheet.texture.width / SpriteSheet.spriteWidth);
			float iterationsY = Mathf.Floor(SpriteSheet.texture.height / SpriteSheet.spriteHeight);
			float uvSpriteWidth = (float)SpriteSheet.spriteWidth/(float)SpriteSheet.texture.width;
			float uvSpriteHeight = (float)SpriteSheet.spriteHeight/(float)SpriteSheet.texture.height;
			Rect sourceRect = new Rect(
				1 - state.currentFrame / iterationsX - uvSpriteWidth,
				1 - rowData.rowIndex / iterationsY - uvSpriteHeight,
				uvSpriteWidth,
				uvSpriteHeight);
			if(!DebugSkipDrawing) {
				// Graphics.DrawTexture treats 0.5 as the neutral color value, so RGB 0.5 keeps the
				// texture's colors and alpha is halved to map the 0..1 product onto that scale.
				Color c = new Color(.5f, .5f, .5f, state.localAlpha * globalAlpha * alpha / 2);
				Graphics.DrawTexture(destRect, SpriteSheet.texture, sourceRect, 0, 0, 0, 0, c);
			}
		}
	}

	/// <summary>
	/// Advances each walking sprite by game-time-scaled progress. Finished sprites are collected
	/// and removed after the loop, so the list is never changed while being indexed. Visible
	/// sprites get a screen position on the straight line from start to end.
	/// </summary>
	void UpdateEnterExitPassengers() {
		List<DoodleEnterExitInfo> removeThese = new List<DoodleEnterExitInfo>();
		for(int i=0; i<enterExitPassengers.Count; ++i) {
			DoodleEnterExitInfo info = enterExitPassengers[i];
			float animTime = info.isHappy ? PassengerHappyAnimationTime : PassengerAngryAnimationTime;
			// For example, a happy time of 0.75 at 60 fps and time scale 1 adds about 0.022 per
			// frame, finishing in 0.75 s. A time scale of 0 freezes the sprites.
			float timeStep = (Time.deltaTime / animTime) * GameTime.TimeScale;
			info.progression = Mathf.Min(info.progression + timeStep, 1);
			if(info.progression >= 1) {
				removeThese.Add(info);
			} else {
				Vector3 pointOnEarthDirNorm = info.startPos.normalized;
				// Facing is judged from the start point only. The on-screen test then uses the
				// interpolated position.
				if(Vector3.Dot(camDirNorm, pointOnEarthDirNorm) > PassengerClippingAngleDot) {
					info.isVisible = true;
					Vector3 pointInWorld = Vector3.Lerp(info.startPos, info.endPos, info.progression);
					info.screenPos = cam.WorldToScreenPoint(pointInWorld);
					if(info.screenPos.x<0 || info.screenPos.x > Screen.width) {
						info.isVisible = false;
					}
					if(info.screenPos.y<0 || info.screenPos.y > Screen.height) {
						info.isVisible = false;
					}
				} else {
					info.isVisible = false;
				}
			}
		}
		foreach(DoodleEnterExitInfo info in removeThese) {
			enterExitPassengers.Remove(info);
		}
	}

	void DrawAllEnterExitPassengers() {
		if(cameraController.zoomDistanceLerp>=CameraZoomLerpDist) {
			return;
		}
		foreach(DoodleEnterExitInfo info in enterExitPassengers) {
			if(!info.isVisible || info.progression<=0f) {
				continue;
			}
			Texture2D spriteToDraw = info.isHappy ? PassengerHappy : PassengerAngry;
			Vector2 screenPos = new Vector2(info.screenPos.x, Screen.height - info.screenPos.y);
			float localAlpha = 0f;
			// Fades in over the first third of the walk and out over the last third. For example,
			// progression 0.1 gives alpha 0.3, and 0.8 gives 1 - 0.402 = 0.598.
			if(info.progression < 0.333f) {
				localAlpha = Mathf.Clamp01(info.progression * 3f);
			} else if(info.progression > 0.666f) {
				localAlpha = 1f - Mathf.Clamp01((info.progression - 0.666f) * 3f);
			} else {
				localAlpha = 1f;
			}
			// Centered horizontally on the point with its bottom SpriteOfsetY pixels below it,
			// like the gate sprites. The 0..1 source rect draws the whole texture.
			Rect destRect = new Rect(
				screenPos.x - spriteToDraw.width / 2f,
				screenPos.y - spriteToDraw.height + SpriteOfsetY,
				spriteToDraw.width,
				spriteToDraw.height);
			Rect sourceRect = new Rect(
				0,
				0,
				1,
				1);
			if(!DebugSkipDrawing) {
				Color c = new Color(.5f, .5f, .5f, localAlpha * globalAlpha / 2);
				Graphics.DrawTexture(destRect, spriteToDraw, sourceRect, 0, 0, 0, 0, c);
			}
		}
	}

	/// <summary>
	/// Returns true when the tap hit a balloon control and was consumed. The order of tests
	/// matters. In normal mode the delete area enters delete mode, and in delete mode the confirm
	/// area removes the connections. Any other hit on the balloon leaves delete mode and keeps the
	/// selection, so the cancel branch only fires for the part of its rectangle outside
	/// tapBalloonRect. A tap anywhere else deselects and returns false.
	/// </summary>
	public bool OnTapUpdate(Vector2 fingerPos) {
		if(selectedBridge!=null) {
			// Converts the finger position from screen coordinates (y up) to GUI coordinates (y
			// down) to match the stored rectangles.
			fingerPos.y = Screen.height - fingerPos.y;
			if(!isDeleteMode && tapDeleteRect.Contains(fingerPos)) {
				AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Remove connection", "On world", 0L);
				selectedBridge.StartPulsing(int.MaxValue, new Color(1.0f, 0.5f, 0.0f)); // orange
				isDeleteMode = true;
				return true;
			} else if( isDeleteMode && tapDeleteConfirmRect.Contains(fingerPos)) {
				AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Remove connection - Confirm", "On world", 0L);
				DeleteSelectedBridgeConnections();
				return true;
			} else if(tapBalloonRect.Contains(fingerPos)) {
				AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Remove connection - Cancel (tap on card)", "On world", 0L);
				selectedBridge.StopPulsing();
				isDeleteMode = false;
				return true;
			} else if(isDeleteMode && tapDeleteCancelRect.Contains(fingerPos)) {
				AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Remove connection - Cancel", "On world", 0L);
				DeselectBridge();
				return true;
			}
			DeselectBridge();
			return false;
		} else {
			return false;
		}
	}

	/// <summary>
	/// Replaces any previous selection, resets delete mode and anchors the balloon at pointOnPath.
	/// Airplanes depending on connectionAB are shown as cards, and the airport icons are hidden
	/// while the balloon is up.
	/// </summary>
	public void SelectBridge(PassengerBridge bridge, Vector3 pointOnPath) {
		if(bridge==null) {
			return;
		}
		AnalyticsBinding.doEvent(AnalyticsEventTypes.InteractableTap, "Connection", bridge.airportKeyA+" - "+bridge.airportKeyB, 0L);
		if (selectedBridge != null) {
			selectedBridge.isSelected = false;
		}
		isDeleteMode = false;
		selectedBridge = bridge;
		selectedBridge.isSelected = true;
		selectedBridgePathPoint = pointOnPath;
		drawSelectedBridge = true;
		if(bridge.connectionAB != null) {
			// populate planes cards
			AirplaneWO[] planesAcrossConnections = GameStatsHelper.GetCurrent_ConnectionAirplaneDependencies(bridge.connectionAB);
			if(planesAcrossConnections != null && planesAcrossConnections.Length>0) {
				AMCore.Instance.hudManager.cardManager.PopulateCards<AirplaneWO>(new List<AirplaneWO>(planesAcrossConnections), null, new Vector2(-300, 0), false, true);
			}
		}
		if(AMCore.Instance.visualizers.worldAirportIcons != null) {
			AMCore.Instance.visualizers.worldAirportIcons.Hide(false);
		}
	}

	/// <summary>
	/// Clears the selection at once and shows the airport icons again. drawSelectedBridge stays
	/// true, so DrawSelectedBridge can fade the balloon out.
	/// </summary>
	public void DeselectBridge() {
		if (selectedBridge != null) {
			selectedBridge.isSelected = false;
			selectedBridge.StopPulsing();
		}
		selectedBridge = null;
		if(AMCore.Instance.visualizers.worldAirportIcons != null) {
			AMCore.Instance.visualizers.worldAirportIcons.Show();
		}
	}

	public bool hasConnectionSelected {
		get { return selectedBridge != null; }
	}

	/// <summary>
	/// True while the balloon is still fading, even after deselection.
	/// </summary>
	public bool balloonStillVisible {
		get { return selectedBridgeLerp != 0f; }
	}

	public bool passengerDoodlesVisible {
		get { return cameraController != null && cameraController.zoomDistanceLerp<CameraZoomLerpDist; }
	}

	/// <summary>
	/// Builds a new list on each call, holding the real bridges that are visible and connected.
	/// </summary>
	public List<PassengerBridge> GetVisibleBridges() {
		List<PassengerBridge> bridges = new List<PassengerBridge>();
		foreach(KeyValuePair<string, PassengerBridge> kvp in realBridges) {
			if(!kvp.Value.isPreview && kvp.Value.isVisible && kvp.Value.isConnected) {
				bridges.Add(kvp.Value);
			}
		}
		return bridges;
	}

	/// <summary>
	/// Starts with every real bridge as deletable. Each bridge used by an airplane whose
	/// connections do not include the selected connectionAB is spared. Every remaining bridge other
	/// than the selected one has its connections removed, including bridges that no airplane uses.
	/// </summary>
	void DeleteOtherBridgesConnections() {
		// the connections of airplanes that do not use the selected connection should not be deleted
		List<AirplaneWO> planes = AMCore.Instance.worldData.airplanes;
		List<PassengerBridge> deletables = new List<PassengerBridge>();
		deletables.AddRange(realBridges.Values);
		foreach(AirplaneWO plane in planes) {
			List<ConnectionData> conns = new List<ConnectionData>();
			conns.AddRange(plane.GetConnections());
			if(!conns.Contains(selectedBridge.connectionAB)) {
				foreach(ConnectionData conn in conns) {
					if(conn != null && conn.StartKey != null && conn.DestinationKey != null) { 
						PassengerBridge aBridge = GetBridge(conn.StartKey, conn.DestinationKey, false, false);
						deletables.Remove(aBridge);
					}
				}			
			}			
		}
		// deletables is a separate list, so realBridges can change while connections are removed
		// without breaking this loop.
		foreach(PassengerBridge passBridge in deletables) {
			if(passBridge!=selectedBridge) {
				AMCore.Instance.controllers.airports.RemoveConnections(passBridge.connectionAB.StartKey, passBridge.connectionAB.DestinationKey, true);
			}
		}
	}

	/// <summary>
	/// Removes the selected connection first, then the others chosen by
	/// DeleteOtherBridgesConnections, which still reads selectedBridge. Only after that does it
	/// deselect, log the action and clear the airplane cards.
	/// </summary>
	void DeleteSelectedBridgeConnections() {
		if(selectedBridge == null) {
			return;
		}
		AMCore.Instance.controllers.airports.RemoveConnections(selectedBridge.connectionAB.StartKey, selectedBridge.connectionAB.DestinationKey, true);
		DeleteOtherBridgesConnections();
		DeselectBridge();
		AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction, "Removed connection", "On world", 0L);
		AMCore.Instance.hudManager.cardManager.removeAllCards();
	}

	/// <summary>
	/// Raycasts onto the earth under the finger and keeps visible bridges that have line points and
	/// at least one platform in the hit point's hemisphere. It ranks them by the larger of the two
	/// angles the finger makes at the ends of the projected platform segment. Among the top
	/// SelectBridgeConsidderTop, it picks the camera-facing line point nearest the finger within
	/// SelectBridgeMaxDistance2D pixels.
	/// </summary>
	public bool TrySelectConnection(Vector2 fingerPos, out PassengerBridge foundBridge, out Vector3 closestPointOnPath) {
		closestPointOnPath = Vector3.zero;
		RaycastHit hit;
		// fingerPos is expected in screen coordinates (y up), which matches WorldToScreenPoint
		// below.
		if(Physics.Raycast(cam.ScreenPointToRay((Vector3)fingerPos), out hit, Mathf.Infinity, (int)EarthLayerMask)) {
			Vector3 pointOnEarth = hit.point;
			List<PassengerBridge> candidates = new List<PassengerBridge>();
			foreach(KeyValuePair<string, PassengerBridge> kvp in realBridges) {
				PassengerBridge bridge = kvp.Value;
				if(!bridge.isVisible || bridge.linePoints == null || bridge.linePoints.Length == 0) {
					continue;
				}
				if(Vector3.Dot(bridge.platformPosA, pointOnEarth) < 0 && Vector3.Dot(bridge.platformPosB, pointOnEarth) < 0) {
					continue;
				}
				Vector2 posA = cam.WorldToScreenPoint(bridge.platformPosA);
				Vector2 posB = cam.WorldToScreenPoint(bridge.platformPosB);
				// For example, a finger midway along the segment gives angles near 0 at both ends.
				// A finger beyond B makes angleB near 180, which pushes that bridge down the
				// ranking.
				float angleA = Vector2.Angle(posB - posA, fingerPos - posA);
				float angleB = Vector2.Angle(posA - posB, fingerPos - posB);
				bridge.maxedInputAngle = Mathf.Max(angleA, angleB);
				candidates.Add(bridge);
			}
			if(candidates.Count > 0) {
				candidates.Sort((PassengerBridge a, PassengerBridge b) => { return a.maxedInputAngle.CompareTo(b.maxedInputAngle); });
				PassengerBridge selectBridge = null;
				float sqrDistOnBridge = Single.MaxValue;
				float sqrSelectionLimit = SelectBridgeMaxDistance2D * SelectBridgeMaxDistance2D;
				for(int i=0; i<Mathf.Min(SelectBridgeConsidderTop, candidates.Count); ++i) {
					PassengerBridge bridge = candidates[i];
					foreach(Vector3 point in bridge.linePoints) {
						float normDot = Vector3.Dot(camDirNorm, point.normalized);
						if(normDot > 0) {
							Vector2 screenPos = (Vector2)cam.WorldToScreenPoint(point);
							float ppdSqrDist = (screenPos - fingerPos).sqrMagnitude;
							if(ppdSqrDist < sqrDistOnBridge && ppdSqrDist < sqrSelectionLimit) {
								sqrDistOnBridge = ppdSqrDist;
								closestPointOnPath = point; 
								selectBridge = bridge;
							}
						}
					}
				}
				foundBridge = selectBridge;
				return foundBridge != null;
			} 
		}
		foundBridge = null;
		return false;
	}

	/// <summary>
	/// After deselection the balloon shrinks at double fade speed. Once the lerp reaches 0, both
	/// textures are destroyed and drawing stops. While a bridge is selected the balloon grows in,
	/// and it is dropped if its anchor turns away or leaves the screen.
	/// </summary>
	void DrawSelectedBridge() {
		if( !drawSelectedBridge ) {
			return;
		}
		if( selectedBridge == null) {
			selectedBridgeLerp = Mathf.Clamp01(selectedBridgeLerp - Time.deltaTime / FadeDuration * 2f);
			if(selectedBridgeLerp == 0) {
				if(selectedBridgeBalloon != null) {
					Destroy(selectedBridgeBalloon);
					selectedBridgeBalloon = null;
				}
				if(deletionBridgeBalloon != null) {
					Destroy(deletionBridgeBalloon);
					deletionBridgeBalloon = null;
				}
				drawSelectedBridge = false;
			}
		} else {
			selectedBridgeLerp = Mathf.Clamp01(selectedBridgeLerp + Time.deltaTime / FadeDuration);
			if(Vector3.Dot(camDirNorm, selectedBridgePathPoint.normalized) < SelectedBridgeClippingAngleDot) { // dot product check to filter out the points on the back of the earth
				DeselectBridge();
			}
			Texture2D balloonToDraw = null;
			if(!isDeleteMode) {
				if( selectedBridgeBalloon == null || Time.frameCount % 90 == 0 ) { // update the texture by firing FlattenAndUpdateInfoBalloon (where selectedBridge != had been selected) or automatically every 90 frames (anim progress)
					FlattenAndUpdateInfoBalloon();
				}
				balloonToDraw = selectedBridgeBalloon;
			}  else {
				if( deletionBridgeBalloon == null || Time.frameCount % 90 == 0 ) { // update the texture by firing FlattenAndUpdateInfoBalloon (where selectedBridge != had been selected) or automatically every 90 frames (anim progress)
					FlattenAndUpdateInfoBalloon();
				}
				balloonToDraw = deletionBridgeBalloon;
			}
			if(balloonToDraw != null) {
				// Deselecting here still lets this frame's draw finish, and the fade-out starts on
				// the next repaint.
				Vector2 screenPos = (Vector2)cam.WorldToScreenPoint(selectedBridgePathPoint);
				screenPos.y = Screen.height - screenPos.y;
				if(screenPos.x<0 || screenPos.x > Screen.width || screenPos.y<0 || screenPos.y > Screen.height) {
					DeselectBridge();
				}
				// The balloon is centered on the anchor using the background width, then shifted
				// by SelectedBridgeBGOfset. The tap rectangles are rebuilt from this origin on
				// every repaint, so they follow the balloon.
				Vector2 balloonOrigin = new Vector2(screenPos.x - SelectedBridgeBG.width / 2f + SelectedBridgeBGOfset.x, screenPos.y + SelectedBridgeBGOfset.y);
				Rect destRect = new Rect(balloonOrigin.x, balloonOrigin.y, balloonToDraw.width, balloonToDraw.height);
				tapBalloonRect = new Rect(balloonOrigin.x, balloonOrigin.y, SelectedBridgeBG.width, SelectedBridgeBG.height);
				if(!isDeleteMode) {
					tapDeleteRect = new Rect(
						balloonOrigin.x + SelectedBridgeDelRect.x,
						balloonOrigin.y + SelectedBridgeDelRect.y,
						SelectedBridgeDelRect.width, 
						SelectedBridgeDelRect.height);
				} else {
					tapDeleteConfirmRect = new Rect(
						balloonOrigin.x + SelectedBridgeDelConfirmRect.x,
						balloonOrigin.y + SelectedBridgeDelConfirmRect.y,
						SelectedBridgeDelConfirmRect.width, 
						SelectedBridgeDelConfirmRect.height);
					tapDeleteCancelRect = new Rect(
						balloonOrigin.x + SelectedBridgeDelCancelRect.x,
						balloonOrigin.y + SelectedBridgeDelCancelRect.y,
						SelectedBridgeDelCancelRect.width, 
						SelectedBridgeDelCancelRect.height);
				}
				Matrix4x4 origMat = GUI.matrix;
				// Eases the scale from 0 up to SelectBridgeBalloonScale around the anchor point.
				// GUI.matrix is restored afterwards, so later GUI drawing is not scaled.
				float scale = MathHelper.EaseOutQ(selectedBridgeLerp, 0, 1, 1) * SelectBridgeBalloonScale;
				GUIUtility.ScaleAroundPivot(new Vector2(scale, scale), screenPos);
				GUI.color = new Color(1, 1, 1, selectedBridgeLerp * globalAlpha);
				GUI.DrawTexture(destRect, balloonToDraw);
				GUI.matrix = origMat;
			}
		}
	}

	/// <summary>
	/// The left column gets the connection whose start airport projects left of the anchor. The
	/// background and text are then baked into one texture at pixel positions inside the
	/// background. The info variant shows the left direction's airplane count, both airport keys, a
	/// localized delete label, gate passenger units and popularity points against slots. The delete
	/// variant shows both keys and a localized prompt.
	/// </summary>
	void FlattenAndUpdateInfoBalloon() {
		if(cam == null || selectedBridge == null || selectedBridge.connectionAB == null) {
			return;
		}
		ConnectionData left = null;
		ConnectionData right = null;
		if( cam.WorldToScreenPoint( selectedBridge.connectionAB.StartAirport.WorldPosition ).x < cam.WorldToScreenPoint( selectedBridgePathPoint ).x )
		{
			left = selectedBridge.connectionAB;
			right = selectedBridge.connectionBA;
		}
		else
		{
			left = selectedBridge.connectionBA;
			right = selectedBridge.connectionAB;
		}

		if(!isDeleteMode) {
			if(selectedBridgeBalloon == null || selectedBridge != null || Time.realtimeSinceStartup - updateBalloonTime > UpdateSelectionTimeThreshold) {
				updateBalloonTime = Time.realtimeSinceStartup;
				if(selectedBridgeBalloon != null) {
					Destroy(selectedBridgeBalloon);
				}
				// Color: 003145
				Color infoTextStripColor = ColorHelper.HexToColor("003145");
				List<FlattenTextureData> datas = new List<FlattenTextureData>();
				datas.Add(new FlattenTextureData(0, 0, SelectedBridgeBG, 1f));
				datas.Add(new FlattenTextureData(53, 63, ""+ GameStatsHelper.GetCurrent_ConnectionAirplaneDependencies(left).Length, Color.white, LCFont.Verdana, LCFontSize._24, TextAnchor.LowerCenter));
				datas.Add(new FlattenTextureData(55, 92, "" + left.StartKey, Color.white, LCFont.Verdana, LCFontSize._24, TextAnchor.LowerCenter));
				datas.Add(new FlattenTextureData(185, 92, "" + right.StartKey, Color.white, LCFont.Verdana, LCFontSize._24, TextAnchor.LowerCenter));
				datas.Add(new FlattenTextureData(185, 30, DictionaryDeserializer.GetText("Delete"), Color.white, LCFont.Verdana, LCFontSize._24, TextAnchor.UpperCenter, -1, true));
				datas.Add(new FlattenTextureData(50, 135, "" + left.Gate.gatePassengers.GetPassengerUnits(), infoTextStripColor, LCFont.Verdana, LCFontSize._24, TextAnchor.LowerLeft));
				datas.Add(new FlattenTextureData(50, 165, "" + right.PopularityPoints + "/" + right.DestinationAirport.GetPopularitySlots(), infoTextStripColor, LCFont.Verdana, LCFontSize._24, TextAnchor.LowerLeft));
				datas.Add(new FlattenTextureData(160, 135, "" + right.Gate.gatePassengers.GetPassengerUnits(), infoTextStripColor, LCFont.Verdana, LCFontSize._24, TextAnchor.LowerLeft));
				datas.Add(new FlattenTextureData(160, 165, "" + left.PopularityPoints + "/" + left.DestinationAirport.GetPopularitySlots(), infoTextStripColor, LCFont.Verdana, LCFontSize._24, TextAnchor.LowerLeft));
				selectedBridgeBalloon = GRPCore.Instance.textureUtility.FlattenTexture(SelectedBridgeBG.width, SelectedBridgeBG.height, datas.ToArray());
				selectedBridgeBalloon.filterMode = FilterMode.Trilinear;
				selectedBridgeBalloon.anisoLevel = 5;
			}
		} else {
			// The delete balloon is rebuilt only when it is missing or older than
			// UpdateSelectionTimeThreshold seconds.
			if(deletionBridgeBalloon == null || Time.realtimeSinceStartup - updateBalloonTime > UpdateSelectionTimeThreshold) {
				updateBalloonTime = Time.realtimeSinceStartup;
				if(deletionBridgeBalloon != null) {
					Destroy(deletionBridgeBalloon);
				}
				List<FlattenTextureData> datas = new List<FlattenTextureData>();
				datas.Add(new FlattenTextureData(0, 0, DeletionBridgeBG, 1f));
				datas.Add(new FlattenTextureData(55, 125, "" + left.StartKey, Color.white, LCFont.Verdana, LCFontSize._24, TextAnchor.LowerCenter));
				datas.Add(new FlattenTextureData(185, 125, "" + right.StartKey, Color.white, LCFont.Verdana, LCFontSize._24, TextAnchor.LowerCenter));
				datas.Add(new FlattenTextureData(120, 132, DictionaryDeserializer.GetText("DeleteConnections"), Color.white, LCFont.Noa, LCFontSize._20, TextAnchor.UpperCenter, -1, true));
				deletionBridgeBalloon = GRPCore.Instance.textureUtility.FlattenTexture(DeletionBridgeBG.width, DeletionBridgeBG.height, datas.ToArray());
				deletionBridgeBalloon.filterMode = FilterMode.Trilinear;
				deletionBridgeBalloon.anisoLevel = 5;
			}
		}
	}

	/// <summary>
	/// Does nothing for null points, when this component is disabled, off the world layer, or
	/// without a child particle system. The particle texture is swapped only when the type changes.
	/// The named coroutine is stopped and restarted, so a new trail replaces one still running.
	/// </summary>
	public void SpawnParticles(Vector3[] particleEmissionPoints, ParticleType particleType) {
		if(particleEmissionPoints == null) {
			return;
		}
		if(!enabled || AMCore.Instance.gameLayerManager.currentGameLayer != GameLayerType.world) {
			return;
		}
		if(particles == null) {
			return;
		}
		if(particleType != particleTypeState) {
			particleTypeState = particleType;
			switch(particleTypeState) {
				case ParticleType.add:
					particles.renderer.material.SetTexture(particleMaterialPropertyName, EditConnectionsParticleAdd);
					break;
				case ParticleType.remove:
					particles.renderer.material.SetTexture(particleMaterialPropertyName, EditConnectionsParticleRemove);
					break;
			}
		}
		StopCoroutine("SpawnParticlesRoutine");
		StartCoroutine("SpawnParticlesRoutine", particleEmissionPoints);
	}

	/// <summary>
	/// Waits for the end of the frame, then emits one particle per line point, pointing away from
	/// the world origin, and skips NaN points. Points are spaced at least 0.01 s apart, so a
	/// 50-point line takes at least 0.5 s, or about one frame per point at lower frame rates.
	/// </summary>
	IEnumerator SpawnParticlesRoutine(Vector3[] particleEmissionPoints) {
		yield return new WaitForEndOfFrame();
		foreach(Vector3 point in particleEmissionPoints) {
			if(float.IsNaN(point.x) || float.IsNaN(point.y) || float.IsNaN(point.z)) {
				continue;
			}
			particles.transform.position = point;
			particles.transform.forward = point.normalized;
			particles.Emit(1);
			yield return new WaitForSeconds(0.01f);
		}
	}

	/// <summary>
	/// Context menu entries let a fade be triggered from the Inspector. Update performs the actual
	/// alpha ramp.
	/// </summary>
	[ContextMenu("FadeIn")]
	void FadeIn() {
		state = PassengerVisualizerState.fadeIn;
	}

	[ContextMenu("FadeOut")]
	void FadeOut() {
		state = PassengerVisualizerState.fadeOut;
	}

	/// <summary>
	/// Set at the end of Init. OnGUI draws nothing before then.
	/// </summary>
	private bool isInited = false;
}
