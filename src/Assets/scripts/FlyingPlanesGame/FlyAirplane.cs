/*
 * Runs a timed minigame in which an airplane flies over the globe, the player steers it with an
 * on-screen pad or by tilting the device, and each ring it passes through earns credits. Start
 * builds a chain of helper transforms under a pivot at the globe's center and disables the
 * component. StartFlightGame hides the world UI, loads the tuning values for the airplane's speed
 * class, spawns the model and runs a countdown coroutine that generates the rings and moves
 * playMode from 0 to 1. Update then reads input, collects rings and moves the plane each frame,
 * and playMode 2 marks an ended session. EndGameplay shows the tally through a coroutine, and
 * EndFlyGame removes everything and restores the world managers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/**
 * MonoBehaviour class for the fly airplane game.
 */
public class FlyAirplane : MonoBehaviour
{
	//	PUBLIC
	public static bool minigameEnabled = false;
	
	//	PRIVATE AND PROTECTED
	/** Close Screen button*/
	private Element2D closeScreenButton;

	/** Game mode */
	private int playMode;
	
	/** Time elapsed in the current mode */
	private float elapsedModeTime;
	
	/** challenge duration in sec*/
	private int challengeTime = 30;
	
	/** used to compute when the countdown has to be updated */
	private int lastElapsedTime;
	
	/** Flight rings status list */
	private List<FlyAirplaneRing> rings = new List<FlyAirplaneRing>();
	
	/** Finger area for controlling the gamepad*/
	private Texture2D FlyGameFingerArea;
	
	/** Calculated Rect for the right gamepad area */
	private Rect FlyGameFingerAreaRectRight;
	
	/** Margin offset for the gamepad area */
	private Vector2 FlyGameFingerAreaPositionOffset = new Vector2(35f, -35f);
	
	/** Total number of rings in this game instance */
	private int totalRings;
	
	/** X rotation of the cameraDummy looking at the airplane in local coordinates */
	public float cameraDummyRotationX = 30f;
	
	/** Local location of the camera relative to the airplane  */
	public Vector3 cameraDistanceToAirplane = new Vector3(0f, 0f, -15f);
	
	/** Minimal distance required to collect a ring */
	public float collectRingMinDistance = 10;
	
	//	SHARED INFO
	/** Current airplane key */
	public string currentAirplaneKey = string.Empty;
	
	/// <summary>
	/// GetAirplaneSpecs sets these from the speed table and gives each a random sign. GenerateRings
	/// uses them as the strength of the sine (yaw) and cosine (pitch) curves that shape the ring
	/// path.
	/// </summary>
	public float yawAmplitude;
	public float altitudeAmplitude;
	
	/// <summary>
	/// Base speed. GetAirplaneSpecs overwrites it with the class value times 0.95, and HandleFlight
	/// adds a pitch-dependent term. altitude is the distance of airplaneDummy from the globe's
	/// center and is reset to the midpoint of the band, 120 + 40/2 = 140.
	/// </summary>
	public float airSpeed = 0.05f;
	public float altitude = 130f;
	public float maxAltitude = 160f;
	public float minAltitude = 120f;
	/// <summary>
	/// GenerateRings steps i from -spawnRingFrom up to numIterations - 1. Negative steps only move
	/// the simulated plane forward and place no ring. GetAirplaneSpecs overwrites both values.
	/// </summary>
	public int numIterations = 50;	
	public int spawnRingFrom = 7;
	
	/// <summary>
	/// GenerateRings divides the step index by these values, so a larger value gives a slower,
	/// wider oscillation of heading or pitch along the ring path.
	/// </summary>
	public float yawFrequency = 10f;
	public float altitudeFrequency = 10f;
	
	/// <summary>
	/// In GenerateRings each step turns the pivot by the simulated speed times
	/// generateRingAngleStep degrees, which sets the spacing between rings.
	/// generateRingsAltitudeFactor scales how much altitude each step gains or loses.
	/// </summary>
	public float generateRingAngleStep = 100f;
	public float generateRingsAltitudeFactor = 500f;
	
	/// <summary>
	/// GenerateRings keeps the path straight until the step index passes these values and only then
	/// starts the yaw or pitch oscillation.
	/// </summary>
	public int startYawFrom = 3;
	public int startPitchFrom = 6;
	
	/// <summary>
	/// A ring is placed at step i when i % multipleOf &lt; segmentLength. With 4 and 6 this gives
	/// rings at steps 0-3, 6-9, 12-15 and so on, i.e. groups separated by gaps.
	/// </summary>
	public int segmentLength = 2;
	public int multipleOf = 4;

	/** Calculated boundaries used to constrain the mouse (during gamepad mode) for  50px gap around the circle inside the square gamepad, 250f previously*/
	public float gamepadCircleBoundaries = 250f;

	/** World airplane scale factor*/
	private float worldAirplaneScaleFactor = 0.03f;


	/// <summary>
	/// Airplane list: Start reads the default key from it, and GetAirplaneSpecs looks up the spec
	/// for the current key.
	/// </summary>
	private SharedInfoLibrary sharedInfoLibrary;

	/** Ring game object*/
	private GameObject ringGOResource;

	/** Plane's pivot from globe's center*/
	private Transform airplanePivot;

	/** Plane's height from globe's center*/
	private Transform airplaneDummy;

	/** Camera world position dummy */
	private Transform cameraDummy;

	/** Camera look at dummy */
	private Transform cameraDummy2;

	/** World airplane transform */
	private Transform worldAirplane;

	/** World airplane alternative conductor */
	private Transform worldAirplaneDummy;

	/** Atmosphere dome container */
	private Transform atmospherePlane;

	/** Atmosphere dome*/
	private Transform atmospherePlaneDome;

	/** Atmosphere dome direction container */
	private Transform atmospherePlanePivot;

	/** How many rings have been collected*/
	private int numCollectedRings;

	/// <summary>
	/// Added to yaw on the Y rotation of both worldAirplaneDummy and cameraDummy, so that the model
	/// and the camera face along the direction in which the pivot rotation carries the plane.
	/// </summary>
	private float cameraAngleOffset = -90f;

	/** Airplane game speed classification, from snail to cheetah*/
	private SpeedClassification speedClassification;

	/** Maximum delta time */
	private float maxDeltaTime = 0.0555f;
	
	/// <summary>
	/// yaw is the heading in degrees. It sets the axis (sin yaw, 0, cos yaw) about which
	/// airplanePivot turns, and the Y rotation of the dummies. yawForce is the per-second turn
	/// rate, clamped to ±maxYawForce; it also drives the sky scroll direction.
	/// </summary>
	private float yaw;
	private float yawForce;
	
	/// <summary>
	/// Degrees applied to worldAirplaneDummy. HandleFlight clamps pitch to ±maxPitch, and the input
	/// handlers clamp roll to ±maxRoll.
	/// </summary>
	private float roll;
	private float pitch;
	
	/// <summary>
	/// Target pitch that pitch eases toward in the input and bounce handlers.
	/// </summary>
	private float pitchForce;
	
	/// <summary>
	/// Gain that turns the sine of the pitch into altitude change per second in HandleFlight.
	/// </summary>
	private float altitudeSpeedFactor = 240f;

	/// <summary>
	/// yawFeed is the input-to-turn gain, and maxYawForce caps the resulting turn rate.
	/// </summary>
	public float maxYawForce = 0.4f;
	public float yawFeed = 1f;
	
	/// <summary>
	/// rollFactor converts the gamepad's horizontal offset into a target roll in degrees, and
	/// maxRoll caps roll for both input methods.
	/// </summary>
	public float rollFactor = 0.5f;
	public float maxRoll = 60f;
	
	/// <summary>
	/// pitchFeed is the input gain. maxPitchForce caps the target pitch, and maxPitch is the hard
	/// limit HandleFlight applies.
	/// </summary>
	public float maxPitchForce = 0.4f;
	public float pitchFeed = 1.5f;
	public float maxPitch = 20f;
	
	/// <summary>
	/// Camera pose recorded in StartFlightGame after the camera is snapped behind the plane.
	/// </summary>
	private Vector3 oldCamPosition = Vector3.zero;
	private Quaternion oldCamRotation = Quaternion.identity;

	/// <summary>
	/// oldWorldAirplaneLocalEuler holds the model's "body" child rotation as it came from the
	/// prefab. worldAirplaneLocalEuler replaces that rotation in InstantiateWorldAirplane.
	/// </summary>
	private Vector3 oldWorldAirplaneLocalEuler = Vector3.zero;
	public Vector3 worldAirplaneLocalEuler = new Vector3(20f, 0f, 0f);
	
	/** Ring collected */
	private int ringCollected = -1;
	
	/** Money earned per ring*/
	private int pricePerRing = 50;
	
	/** On/Off flag for the timer for the challenge */
	private bool timeChallengeOn = true;
	
	/** Old flight ring index */
	private int oldRingIndex = -1;

	/// <summary>
	/// Recorded in StartFlightGame before the far clip is raised to 1000, and written back in
	/// EnableOtherManagers.
	/// </summary>
	float oldCamFov;
	float oldCamFarClipping;
	
	/** Number of flyable airplanes */
	private int numAirplanes;
	
	/** Index of the current selected airplane */
	private int currentAirplaneIndex;

	/** Ring collected overlay alpha*/
	private float ringCollectedOverlayAlpha;

	/** Total credits collected this flight */
	private int totalCreditsCollected;
	/// <summary>
	/// sessionEnded makes EndGameplay act once per session. inARowCount counts consecutive ring
	/// indices for combo rewards.
	/// </summary>
	bool debugScreenOn;
	bool sessionEnded;
	int inARowCount;
	
	/// <summary>
	/// Credit balance captured when the session starts.
	/// </summary>
	float initialCredits;

	/** Camera used in this mode */
	private Camera cam;
	
	/** List of combo rewards */
	private int[] comboRewards = new int[4]{250, 1000, 2000, 5000};
	
	/** Flag that indicates the people sound playing */
	private bool peopleReactionSoundIsPlaying;
	
	/** Amount of time playing the people reaction sound */
	private float peopleReactionSoundIsPlayingElapsedTime;
	
	/** Amount of time to wait for playing the people reaction again */
	private float peopleReactionSoundIsPlayingInterval = 1.1f;
	
	/** Amount of time at the pitch limit */
	private float elapsedTimeOfMaxPitch;
	
	/** Amount of time the pitch has to be at limit to play the sound*/
	private float elapsedTimeOfMaxPitchInterval = 0.2f;
	
	/** List of all the pilot feedback clip names */
	private List<string> pilotFeedbackClipNames = new List<string>();
	
	/** Information about all ring collected flag - used to play the fifth voice over*/
	private bool allRingsCollected;
	
	/** Elapsed time from last reaction sound */
	private float elapsedTimeSinceLastPeopleSound;
	
	/** The at least amount of time to pass to play the same sound reaction*/
	private float peopleSoundMinimalTimeInterval = 1.5f;
	
	/** Name of the very last people sound played */
	private string lastPeopleSound = string.Empty;
	
	/** Atmosphere dome gameObject*/
	private GameObject atmosphereGO;
	
	/** Audio volume offset for the whole game */
	private float volumeOffset = 0.5f;
	
	/// <summary>
	/// Accumulated texture offset of the sky dome materials, advanced each frame by
	/// HandleAtmosphereDome.
	/// </summary>
	private float uvX;
	private float uvY;
	
	/// <summary>
	/// Effective speed this frame, computed by HandleFlight from airSpeed and pitch and clamped to
	/// 0.01..2.
	/// </summary>
	private float _airspeed;
	
	/// <summary>
	/// True only while a press that began inside the gamepad rectangle is held. While true, tilt
	/// input is ignored.
	/// </summary>
	private bool FingerIsDown;
	
	/// <summary>
	/// Set when altitude leaves the min/max band. While set, handleAirplaneBounce steers the plane
	/// and both input handlers stop changing yaw, pitch and roll.
	/// </summary>
	private bool reachedLimits;
	
	/// <summary>
	/// Time spent in the current bounce. It resets after timeIntervalAfterBounce.
	/// </summary>
	private float elapsedTimeSinceReachedLimits;
	
	private bool allowSpawnMessage = true;
	
	/// <summary>
	/// Scales the sine of the pitch into an offset from the engine sound's normal pitch of 1.
	/// </summary>
	public float engineSoundRollFactor = 0.35f;
	
	/// <summary>
	/// Engine audio pitch after smoothing. It starts at 1, the unshifted sound.
	/// </summary>
	private float easedEngineSoundRoll = 1f;
	
	public float engineSoundPanFactor = 0.0075f;
	
	/// <summary>
	/// Sky texture units scrolled per second.
	/// </summary>
	public float uvSpeedFactor = 0.2f;
	
	/// <summary>
	/// Last accelerometer reading mapped to flight axes: ay drives yaw and roll, ax drives pitch.
	/// </summary>
	private float ax = -1f;
	private float ay = -1f;
	private float az = -1f;
	
	/// <summary>
	/// Sign applied to the tilt-based pitch force.
	/// </summary>
	private float verticalDirection = 1f;
	
	/// <summary>
	/// Gains that turn tilt magnitude into yaw force (ayFactor) and pitch force (azFactor) before
	/// clamping.
	/// </summary>
	private float ayFactor = 260f;
	private float azFactor = 260f;
	
	private float worldAirplaneEasing = 0.12f;
	
	/// <summary>
	/// Converts tilt magnitude into a target roll in degrees.
	/// </summary>
	private float accRollFactor = 100f;
	private float accelerationOffsetX = 0.75f;
	
	/// <summary>
	/// Tilt below the threshold counts as neutral, and yaw and roll then decay. Above it, the
	/// magnitude is raised to the exponent before the gains are applied.
	/// </summary>
	private float accDeadZoneThresholdY = 0.12f;
	private float accDeadZoneThresholdX = 0.07f;
	private float accelerometerDeadZoneExponentY = 0.9f;
	private float accelerometerDeadZoneExponentX = 0.9f;
	
	/// <summary>
	/// Exponent on the normalized gamepad offset. With 1, force = offset × feed × (|offset| /
	/// radius), so the response grows with the square of the offset.
	/// </summary>
	public float deadZoneExponent = 1f;
	
	/// <summary>
	/// A bounce lasts this many seconds. bounceVerticalDir is the sign of its target pitch: -1
	/// after hitting the floor, +1 after hitting the ceiling.
	/// </summary>
	private float timeIntervalAfterBounce = 1f;
	private float bounceVerticalDir = 1f;
	
	/// <summary>
	/// Bounce target pitch before clamping to ±maxPitchForce.
	/// </summary>
	public float bounceFactor = 11f;
    
    //	PRIVATE METHODS
    /** Plays a people sound if its not playing and if the sounds is different or the elapsed
     * time since the latest time is bigger than a minimal value */
	private void PlayPeopleSound(string clipName) 
	{
		// A reaction plays only when none is marked as playing. The same clip as last time also
		// needs peopleSoundMinimalTimeInterval (1.5 s) of silence; a different clip plays at once.
		if(!peopleReactionSoundIsPlaying)
		{
			if(clipName == lastPeopleSound)
			{
				if(elapsedTimeSinceLastPeopleSound >=  peopleSoundMinimalTimeInterval)
				{
					// Channel 1 at 0.5 + volumeOffset, which is 1.0 with the default offset. The
					// playing flag then blocks further reactions for
					// peopleReactionSoundIsPlayingInterval.
					GRPCore.Instance.simpleAudioManager.Play(1, clipName, 0.5f + volumeOffset);
					peopleReactionSoundIsPlayingElapsedTime = 0f;
					peopleReactionSoundIsPlaying = true;
					elapsedTimeSinceLastPeopleSound = 0f;
					lastPeopleSound = clipName;
				}
			}
			else
			{
				GRPCore.Instance.simpleAudioManager.Play(1, clipName, 0.5f + volumeOffset);
				peopleReactionSoundIsPlayingElapsedTime = 0f;
				peopleReactionSoundIsPlaying = true;
				elapsedTimeSinceLastPeopleSound = 0f;
				lastPeopleSound = clipName;
			}
		}
	}
	
	/** Handles the playing of the people sound*/
	private void HandlePeopleSound(float dt) 
	{
		// Counts as near the limit at 82% of maxPitch, 16.4 degrees with maxPitch 20. The pitch
		// must stay there for elapsedTimeOfMaxPitchInterval (0.2 s) during play before a reaction
		// is requested. Once the pitch drops back, the timer resets.
		if(Mathf.Abs(pitch) >= maxPitch * 0.82f)
		{
			elapsedTimeOfMaxPitch += dt;
			
			if(elapsedTimeOfMaxPitch >= elapsedTimeOfMaxPitchInterval && playMode == 1)
			{
				if(pitch > 0f)
				{
					PlayPeopleSound("PeopleReaction_PlaneGoesDown");
				}
				else
				{	
					PlayPeopleSound("PeopleReaction_PlaneGoesUp");
				}
			}
			
		}
		else
		{
			elapsedTimeOfMaxPitch = 0f;
		}
		
		// A reaction counts as playing for 1.1 s. After that the silence timer starts from zero
		// and grows while nothing plays.
		if(peopleReactionSoundIsPlaying)
		{
			peopleReactionSoundIsPlayingElapsedTime += dt;
			if(peopleReactionSoundIsPlayingElapsedTime >= peopleReactionSoundIsPlayingInterval)
			{
				peopleReactionSoundIsPlaying = false;
				elapsedTimeSinceLastPeopleSound = 0f;
			}
		}
		else
		{
			elapsedTimeSinceLastPeopleSound += dt;
		}
	}
	
	/** Starts the flight game */
	void Start()
	{
		// Pool from which handleInARowPoints picks a random voice line after each combo reward.
		pilotFeedbackClipNames.Add("VoiceOver_Awesome");
		pilotFeedbackClipNames.Add("VoiceOver_Fantastic");
		pilotFeedbackClipNames.Add("VoiceOver_GoodJob");
		pilotFeedbackClipNames.Add("VoiceOver_Great");
		pilotFeedbackClipNames.Add("VoiceOver_KeepGoing");
		pilotFeedbackClipNames.Add("VoiceOver_NiceFlying");
		pilotFeedbackClipNames.Add("VoiceOver_NicelyDone");
		pilotFeedbackClipNames.Add("VoiceOver_NiceManeouvre");
		pilotFeedbackClipNames.Add("VoiceOver_Perfect");
		pilotFeedbackClipNames.Add("VoiceOver_WellDone");

		// Midpoint of the allowed band: 120 + (160 - 120) / 2 = 140.
		altitude = minAltitude + (maxAltitude - minAltitude)/2f;		
		ringGOResource = Resources.Load("Prefabs/misc/StuntRing") as GameObject;
	
		FlyGameFingerArea = AMCore.Instance.libraries.airportGUI.FlyGameFingerArea;
		// Radius used to normalize gamepad offsets: half the finger-area texture width × 1.05, so
		// a finger on the drawn rim gives about 0.95.
		gamepadCircleBoundaries = (FlyGameFingerArea.width/2) * 1.05f;
		
		sharedInfoLibrary = AMCore.Instance.libraries.sharedInfo;
		numAirplanes = sharedInfoLibrary.AirplanesSharedInfo.Count;
		
		// Default airplane until StartFlightGame supplies one. The library needs at least three
		// entries.
		currentAirplaneIndex = 2;
		currentAirplaneKey = sharedInfoLibrary.AirplanesSharedInfo[currentAirplaneIndex].Key;
		
		cam = Camera.main;
		
		GameObject globeGO = GameObject.Find("Globe");
		
		// Pivot at the globe's center. Rotating it carries every child along the sphere, which is
		// how the plane moves forward.
		airplanePivot = new GameObject().transform;
		airplanePivot.name = "airplanePivot";
		airplanePivot.position = globeGO.transform.position;
		
		airplaneDummy = new GameObject().transform;
		airplaneDummy.name = "airplaneDummy";
		airplaneDummy.parent = airplanePivot.transform;
		// Sits altitude units above the globe center in the pivot's frame. HandleFlight rewrites
		// this position each frame.
		airplaneDummy.localPosition = new Vector3(0f, altitude, 0f);

		worldAirplaneDummy = new GameObject().transform;
		airplaneDummy.name = "worldAirplaneDummy";
		worldAirplaneDummy.parent = airplaneDummy.transform;
		worldAirplaneDummy.localPosition = Vector3.zero;
		
		// Shares the plane's origin. Its rotation swings cameraDummy2, which is offset by
		// cameraDistanceToAirplane (15 units back), around the plane to give the chase-camera
		// target.
		cameraDummy = new GameObject().transform;
		cameraDummy.name = " cameraDummy";
		cameraDummy.parent = airplaneDummy.transform;
		cameraDummy.localPosition = Vector3.zero;
		
		cameraDummy2 = new GameObject().transform;
		cameraDummy2.name = " cameraDummy2";
		cameraDummy2.parent = cameraDummy;
		cameraDummy2.localPosition = cameraDistanceToAirplane;
		cameraDummy2.localRotation = Quaternion.identity;
		
		
		// Second pivot at the same altitude that holds the sky dome prefab.
		atmospherePlanePivot = new GameObject().transform;
		atmospherePlanePivot.name = " atmospherePlanePivot";
		atmospherePlanePivot.parent = airplanePivot.transform;
		atmospherePlanePivot.localPosition = new Vector3(0f, altitude, 0f);
		
		GameObject atmospherePlaneResource = Instantiate(Resources.Load("Prefabs/misc/MinigameAtmospherePlane"), Vector3.zero, Quaternion.identity) as GameObject;
		if(atmospherePlaneResource != null)
		{
			atmospherePlane = atmospherePlaneResource.transform;
		}
		else
		{
			if(DebugMaster.LOGS_LEVEL >= 1)
			{
				UnityEngine.Debug.LogError("Could not instantiate atmosphere airplane from : Prefabs/misc/MinigameAtmospherePlane");
			}	
		}
		// The dome is parented, zeroed and hidden until StartFlightGame shows it.
		atmospherePlane.parent = atmospherePlanePivot;
		atmospherePlane.localPosition = Vector3.zero;
		atmospherePlane.localRotation = Quaternion.identity;
		atmospherePlane.gameObject.SetActive(false);
		
		// Child whose materials 1 and 2 are scrolled by HandleAtmosphereDome.
		atmospherePlaneDome = atmospherePlane.FindChild("minigame_sky");
		
		rings.Clear();
		
		// Keeps Update and OnGUI from running until StartFlightGame enables the component.
		enabled = false;
	}
	
	/** Starts the fly airplane game */
	public void StartFlightGame(AirplaneSharedInfo airplaneSharedInfo) 
	{
		
		AnalyticsBinding.doEvent(AnalyticsEventTypes.GameAction, "Start minigame", this.currentAirplaneKey);
		AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction, "Started minigame");
        
		// Pauses game time and hides the world UI first. It also re-centers the pivot on the globe
		// before the dummies are reset below.
		DisableOtherManagers();
		
		// Puts the dummies and camera target back to their start pose, because the previous
		// session left them moved.
		altitude = minAltitude + (maxAltitude - minAltitude)/2f;
		
		airplaneDummy.localPosition = new Vector3(0f, altitude, 0f);
		cameraDummy.localPosition = Vector3.zero;
		cameraDummy2.localPosition = cameraDistanceToAirplane;
		cameraDummy2.localRotation = Quaternion.identity;
		
		reachedLimits = false;
		elapsedTimeSinceReachedLimits = 0f;
		
		allRingsCollected = false;
		initialCredits = AMCore.Instance.inventoryData.Credits;
		debugScreenOn = false;

		minigameEnabled = true;
		AMCore.Instance.hudManager.cardManager.removeAllCards();
		
		altitude = minAltitude + (maxAltitude - minAltitude)/2f;
		
		sessionEnded = false;
			
		// Random start heading, so the plane and the ring path generated later face a different
		// direction each run.
		yaw = Random.Range(0f, 360f);
		yawForce = 0f;
		
		roll = 0f;
		
		pitch = 0f;
		pitchForce = 0f;
		
		currentAirplaneKey = airplaneSharedInfo.Key;
		
		// Looping engine sound on channel 5, keyed by the airplane key. HandleEngineSound bends
		// its pitch, and EndFlyGame stops it by the same key.
		GRPCore.Instance.simpleAudioManager.Play(5, this.currentAirplaneKey, 0.2f, true);
		
		speedClassification = airplaneSharedInfo.SpeedClassification;
		// Must run before the countdown reaches GenerateRings, because ring generation reads the
		// fields this sets.
		GetAirplaneSpecs();
		
		InstantiateWorldAirplane();
		
		atmospherePlane.gameObject.SetActive(true);
		
		// Snaps the camera onto the target so the per-frame lerp in HandleFlight starts settled
		// rather than flying in from the world view.
		cameraDummy.localEulerAngles = new Vector3(cameraDummyRotationX, yaw + cameraAngleOffset, 0f);
		cameraDummy2.localPosition = cameraDistanceToAirplane;
		
		cam.transform.position = cameraDummy2.position;
		cam.transform.rotation = cameraDummy2.rotation;
		
		oldCamFov = cam.fieldOfView;
		oldCamFarClipping = cam.farClipPlane;
		
		oldCamPosition = cam.transform.position;
		oldCamRotation = cam.transform.rotation;
		
		cam.farClipPlane = 1000f;

		// Update starts now with playMode 0: flight runs during the countdown but no steering
		// input is read.
		enabled = true;
		
		oldRingIndex = -1;
		
		inARowCount = 0;
		playMode = 0; 
		elapsedModeTime = 0f;
		totalCreditsCollected = 0;
		numCollectedRings = 0;
		
		AMCore.Instance.hudManager.flyAirplaneHud.ShowScores(false);
		
		AMCore.Instance.hudManager.flyAirplaneHud.setRingsValue("0/" + totalRings);
		AMCore.Instance.hudManager.flyAirplaneHud.setTimeValue("" + challengeTime);
		AMCore.Instance.hudManager.flyAirplaneHud.setMoneyValue("" + 0);
	    // Hides the world's own airplanes during the minigame; EnableOtherManagers shows them
	    // again.
	    foreach (AirplaneWO aircraft in AMCore.Instance.worldData.airplanes)
	    {
			if(aircraft.myComponent != null)
			{
	       		aircraft.myComponent.Visualize = false;
			}
	    }

		// Cancels coroutines left from an earlier session, such as end-screen or delayed-sound
		// coroutines, before the countdown starts.
		StopAllCoroutines();
		
		StartCoroutine(StartMiniGameCoroutine());
	}
	
	/** Disable other managers */
	private void DisableOtherManagers()
	{
		// Mirrored by EnableOtherManagers, which resumes time, re-enables input and the world
		// camera, and shows the hidden HUD and visualizers.
		GameTime.Pause();
		
		AMCore.Instance.worldInputManager.DisableInput();
		AMCore.Instance.controllers.worldCamera.gameObject.SetActive(false);
		
		AMCore.Instance.visualizers.worldAirportIcons.Hide();
		
		AMCore.Instance.visualizers.passengerConnections.gameObject.SetActive(false);
		AMCore.Instance.visualizers.passengerBooster.gameObject.SetActive(false);

		AMCore.Instance.worldEvents.manager.ChangeEventVisibility(false);
		
		AMCore.Instance.hudManager.hideAll();
		AMCore.Instance.hudManager.topbar.visible = true;
		AMCore.Instance.hudManager.topbar.ShowOnlyMoney(true);
		AMCore.Instance.hudManager.flyAirplaneHud.Show(true);

		AMCore.Instance.hudManager.checklist.close();
		
		// Hides the current objective's help arrow if one exists.
		if(AMCore.Instance.objectiveManager.getCurrentObjective() != null && AMCore.Instance.objectiveManager.getCurrentObjective().currentHelpArrow != null)
		{
			AMCore.Instance.objectiveManager.getCurrentObjective().currentHelpArrow.visible = false;
		}

		GameObject globeGO = GameObject.Find("Globe");
		
		if(AMCore.Instance.visualizers.worldActivityNotifier != null)
		{
			AMCore.Instance.visualizers.worldActivityNotifier.ClearAirportExclamations();
		}			
		
		// Re-centers the flight pivot on the globe's current position.
		if(globeGO != null)
		{
			airplanePivot.position = globeGO.transform.position;
		}
		
		// Keeps a reference to the world atmosphere object so EndFlyGame can turn it back on after
		// the minigame's own dome is removed.
		atmosphereGO = GameObject.Find("Atmosphere");
		if(atmosphereGO != null)
		{
			atmosphereGO.SetActive(false);
		}
	}
	
	/** Enables other managers */
	private void EnableOtherManagers()
	{
		AMCore.Instance.worldInputManager.EnableInput();
		AMCore.Instance.controllers.worldCamera.gameObject.SetActive(true);
		
		AMCore.Instance.visualizers.worldAirportIcons.Show();
		AMCore.Instance.visualizers.passengerConnections.gameObject.SetActive(true);
		AMCore.Instance.visualizers.passengerBooster.gameObject.SetActive(true);
		
		AMCore.Instance.hudManager.stage.visible = true;
		AMCore.Instance.worldEvents.manager.ChangeEventVisibility(true);

		// Restores the camera settings captured in StartFlightGame.
		cam.fieldOfView = oldCamFov;
		cam.farClipPlane = oldCamFarClipping;
		
		GameTime.Resume();
		
		AMCore.Instance.hudManager.showAll();
		
		AMCore.Instance.hudManager.topbar.visible = true;
		AMCore.Instance.hudManager.topbar.ShowOnlyMoney(false);
		AMCore.Instance.hudManager.checklist.open();
		
		AMCore.Instance.hudManager.flyAirplaneHud.ShowScores(false);
		AMCore.Instance.hudManager.flyAirplaneHud.Show(false);
		
		// Leaves the objective help arrow hidden after the minigame as well.
		if(AMCore.Instance.objectiveManager.getCurrentObjective() != null && AMCore.Instance.objectiveManager.getCurrentObjective().currentHelpArrow != null)
		{
			AMCore.Instance.objectiveManager.getCurrentObjective().currentHelpArrow.visible = false;
		}

	    foreach (AirplaneWO aircraft in AMCore.Instance.worldData.airplanes)
	    {
			if(aircraft.myComponent != null)
			{
	       		aircraft.myComponent.Visualize = true;
			}
	    }
	}
	
	/** Plays soud delayed by delay seconds */
	private IEnumerator PlaySoundDelayed(string clipName, float delay = 0, float volume = 1)
	{
		// Waits delay seconds, then plays on channel 5 at volume + volumeOffset.
		yield return new WaitForSeconds(delay);
		GRPCore.Instance.simpleAudioManager.Play(5, clipName, volume + volumeOffset);
	}

	/** Starts the number of iterations as indicate props with configured delta
	 * number of gap between the rings, angle step for each increasing the rotation,
	 * and the delay between the iterations
	 */
	private IEnumerator StartMiniGameCoroutine()
	{
		// Sequence: 2.5 s of instructions, "3", "2" and "1" one second apart, "Go", then 0.5 s.
		// Play therefore starts about 6 s after StartFlightGame.
		AMCore.Instance.hudManager.flyAirplaneHud.setSpecialMessage(DictionaryDeserializer.GetText("MiniGameInstructions", true), 2.5f);
		yield return new WaitForSeconds(2.5f);	
		
		AMCore.Instance.hudManager.flyAirplaneHud.setSpecialMessage(DictionaryDeserializer.GetText("MiniGameCountdown3", true), 2.5f);
		GRPCore.Instance.simpleAudioManager.Play(5, "CountdownThree", 0.5f + volumeOffset);
		
		yield return new WaitForSeconds(1f);
		
		AMCore.Instance.hudManager.flyAirplaneHud.setSpecialMessage(DictionaryDeserializer.GetText("MiniGameCountdown2", true), 2.5f);
		GRPCore.Instance.simpleAudioManager.Play(5, "CountdownTwo", 0.5f + volumeOffset);
		
		yield return new WaitForSeconds(1f);
		
		AMCore.Instance.hudManager.flyAirplaneHud.setSpecialMessage(DictionaryDeserializer.GetText("MiniGameCountdown1", true), 2.5f);
		GRPCore.Instance.simpleAudioManager.Play(5, "CountdownOne", 0.5f + volumeOffset);

		yield return new WaitForSeconds(1f);

		AMCore.Instance.hudManager.flyAirplaneHud.setSpecialMessage(DictionaryDeserializer.GetText("MiniGameCountdownGo", true), 2.5f);
		GRPCore.Instance.simpleAudioManager.Play(5, "CountdownGo", 0.5f + volumeOffset);

		yield return new WaitForSeconds(0.5f);
		
		GRPCore.Instance.simpleAudioManager.Play(5, "MiniGameMusic", 0.2f, true);
		
		// Rings are generated only now, from wherever the plane has flown during the countdown, so
		// the path starts ahead of its current position.
		GenerateRings();
		AMCore.Instance.hudManager.flyAirplaneHud.setRingsValue("" + numCollectedRings + "/" + totalRings);
		AMCore.Instance.hudManager.flyAirplaneHud.ShowScores(true);
		
		elapsedModeTime = 0f;
		
		// Switching to mode 1 starts the countdown timer, steering input and ring collection in
		// Update.
		playMode = 1;
	}
	
	/** Stops the plane and shows the earn credits message for the collected rings */
	private IEnumerator EndGameplayCoroutine(float delay = 1f)
	{
		// Hides the scores and zeroes pitch and turn rate before the tally is shown.
		AMCore.Instance.hudManager.flyAirplaneHud.ShowScores(false);
		
		pitch = 0;
		pitchForce = 0;
		
		yawForce = 0;
		
		// With the default delay of 1 the tally runs 1 + 0.75 + 2 + 0.75 + 2 = 6.5 s before
		// EndFlyGame tears the game down.
		yield return new WaitForSeconds(delay);

		AMCore.Instance.hudManager.flyAirplaneHud.setSpecialMessage(DictionaryDeserializer.GetText("RingsPassedFlyingGame", true), 2.5f);
		GRPCore.Instance.simpleAudioManager.Play(5, "FlyingThroughCircle", 0.5f + volumeOffset);
		
		yield return new WaitForSeconds(0.75f);
		
		AMCore.Instance.hudManager.flyAirplaneHud.setSpecialMessage("" + numCollectedRings + "/" + totalRings, 2.5f);
		GRPCore.Instance.simpleAudioManager.Play(5, "FlyingThroughCircle", 0.5f + volumeOffset);
		
		// An extra cheer plays only if handleInARowPoints saw every ring taken in one unbroken
		// run.
		if(allRingsCollected)
		{
			GRPCore.Instance.simpleAudioManager.Play(5, "PeopleReaction_PlaneGoesUp", 0.5f + volumeOffset);
		}
		
		yield return new WaitForSeconds(2f);
	
		AMCore.Instance.hudManager.flyAirplaneHud.setSpecialMessage(DictionaryDeserializer.GetText("CreditsWonFlyingGame", true), 2.5f);
		GRPCore.Instance.simpleAudioManager.Play(5, "FlyingThroughCircle", 0.5f + volumeOffset);
	
		yield return new WaitForSeconds(0.75f);
	
		AMCore.Instance.hudManager.flyAirplaneHud.setSpecialMessage("" + totalCreditsCollected, 2.5f);
		GRPCore.Instance.simpleAudioManager.Play(5, "FlyingThroughCircle", 0.5f + volumeOffset);
	
		yield return new WaitForSeconds(2f);
	
		EndFlyGame();
	}
	
	/** UPDATE */
	void Update()
    {
		// Caps the step at 0.0555 s (about 18 fps), so a long frame cannot fling the plane or the
		// camera.
		float dt = Mathf.Clamp(Time.deltaTime, 0f, maxDeltaTime);
			
		if(playMode == 0)
		{
			HandleRingsCollection(dt);
		}
		else if(playMode == 1)
		{
			// Whole seconds remaining, e.g. challengeTime 40 and 12.7 s elapsed gives 40 - 12 =
			// 28. The HUD is only updated when this number changes.
			int currentElapsedTime = challengeTime - (int)elapsedModeTime;
			if(currentElapsedTime != lastElapsedTime)
			{
				AMCore.Instance.hudManager.flyAirplaneHud.setTimeValue(""+currentElapsedTime);
			}
			
			// At zero the session ends and the frame returns early, skipping flight and sound
			// updates for that one frame.
			if(currentElapsedTime == 0 && timeChallengeOn)
			{
				EndGameplay(1f);
				return;
			}
			
			elapsedModeTime += dt;
			lastElapsedTime = currentElapsedTime;
			
			// The gamepad is read first because it sets FingerIsDown, which HandleTiltControls
			// checks to ignore tilt while the pad is in use.
			HandleGamepad(dt);
			HandleTiltControls(dt);
			HandleRingsCollection(dt);
		}
		else if(playMode == 2)
		{
			// After the session ends, the pad is still read so the plane can be steered during the
			// tally.
			HandleGamepad(dt);
		}
		
		// These run in every mode: the bounce and flight integration, the crowd reactions, the sky
		// scroll and the engine pitch.
		HandleFlight(dt);
		HandlePeopleSound(dt);
		HandleAtmosphereDome(dt);
		HandleEngineSound(dt);
	}
	
	/** Handles the plane's engine sound */
	private void HandleEngineSound(float dt)
	{
		// Sine of the dummy's local X angle. Because the sine is used, raw Euler values in 0..360
		// such as 350 still give the right signed value. Example: pitch 10 gives 0.174 × 0.35 =
		// 0.061, a target audio pitch of 1.061.
		float invPitch = Mathf.Sin(worldAirplaneDummy.localEulerAngles.x * Mathf.Deg2Rad);		
		float pitchSntd = Mathf.Clamp(invPitch * engineSoundRollFactor, -1f, 1f);
		
		// Eases toward the target at about 10 per second, scaled by dt.
		easedEngineSoundRoll += (1 + pitchSntd - easedEngineSoundRoll) * dt * 10f;
		
		GRPCore.Instance.simpleAudioManager.SetPitch(this.currentAirplaneKey, easedEngineSoundRoll);
	}
	
	/** Handles the position of the uv of the atmosphere dome */
	private void HandleAtmosphereDome(float dt)
	{
		// Scrolls the sky along a direction set by yawForce read as an angle. At yawForce 0 only
		// uvY moves, by uvSpeedFactor per second.
		uvX -= Mathf.Sin(yawForce * Mathf.Deg2Rad) * dt * uvSpeedFactor;
		uvY += Mathf.Cos(yawForce * Mathf.Deg2Rad) * dt * uvSpeedFactor;
		
		atmospherePlaneDome.renderer.materials[1].SetTextureOffset("_MainTex", new Vector2(uvX, uvY));
		atmospherePlaneDome.renderer.materials[2].SetTextureOffset("_MainTex", new Vector2(uvX, uvY));
	}
	
	
	private void EndGameplay(float delay)
	{
		// Guard so the timer path and the last-ring path cannot both start the end sequence.
		if(sessionEnded == false)
		{
			sessionEnded = true;
		
			RemoveAllRings();
			playMode = 2;
		
			GRPCore.Instance.simpleAudioManager.Stop("MiniGameMusic", 0.25f);
						
			// Stops pending countdown or delayed-sound coroutines before the tally coroutine
			// starts.
			StopAllCoroutines();
			StartCoroutine(EndGameplayCoroutine(delay));
		}
	}
	
	/** Handle the consecutive rings collection */
	private void handleInARowPoints(int index)
	{
		// Index is the ring's generation order, so the count grows only when the ring taken is the
		// one right after the previous one. Skipping a ring restarts the count at 1.
		if(index == oldRingIndex + 1)
		{
			inARowCount++;
		}
		else
		{
			inARowCount = 1;
		}
		
		if(inARowCount == 5)
		{
			DictionaryTextVariable[] dictionaryVariables2 = new DictionaryTextVariable[1]
			{
				new DictionaryTextVariable("Combo reward", comboRewards[0]),
			};
			
			AMCore.Instance.hudManager.flyAirplaneHud.setSpecialMessage(DictionaryDeserializer.GetDynamicText("FiveRowFlyingGame", dictionaryVariables2), 2.5f);
			
			totalCreditsCollected += comboRewards[0];
			AMCore.Instance.inventoryData.changeCredits(comboRewards[0], false, ChangeCreditsType.reward, 2014);
			GRPCore.Instance.simpleAudioManager.Play(5, "ComboPoint", 0.5f + volumeOffset);
			
			StartCoroutine(PlaySoundDelayed(pilotFeedbackClipNames[Random.Range(0, pilotFeedbackClipNames.Count)], 
				0.5f, 1f));
		}
		else if(inARowCount == 10)
		{
			DictionaryTextVariable[] dictionaryVariables2 = new DictionaryTextVariable[1]
			{
				new DictionaryTextVariable("Combo reward", comboRewards[1]),
			};
			
			AMCore.Instance.hudManager.flyAirplaneHud.setSpecialMessage(DictionaryDeserializer.GetDynamicText("TenRowFlyingGame", dictionaryVariables2), 2.5f);
			
			AMCore.Instance.inventoryData.changeCredits(comboRewards[1], false, ChangeCreditsType.reward, 2014);
			
			totalCreditsCollected += comboRewards[1];
			GRPCore.Instance.simpleAudioManager.Play(5, "ComboPoint", 0.5f + volumeOffset, false, 0f, 1.1f);
			
			StartCoroutine(PlaySoundDelayed(pilotFeedbackClipNames[Random.Range(0, pilotFeedbackClipNames.Count)], 
				0.5f, 1f));
		}
		else if(inARowCount == 20)
		{
			DictionaryTextVariable[] dictionaryVariables2 = new DictionaryTextVariable[1]
			{
				new DictionaryTextVariable("Combo reward", comboRewards[2]),
			};
						
			AMCore.Instance.hudManager.flyAirplaneHud.setSpecialMessage(DictionaryDeserializer.GetDynamicText("TwentyRowFlyingGame", dictionaryVariables2), 2.5f);
			
			totalCreditsCollected += comboRewards[2];
			AMCore.Instance.inventoryData.changeCredits(comboRewards[2], false, ChangeCreditsType.reward, 2014);
			GRPCore.Instance.simpleAudioManager.Play(5, "ComboPoint", 0.5f + volumeOffset, false, 0f, 1.2f);
			
			StartCoroutine(PlaySoundDelayed(pilotFeedbackClipNames[Random.Range(0, pilotFeedbackClipNames.Count)], 
				0.5f, 1f));
		}

		// A separate check, not part of the chain above: a full unbroken run pays 5000 in
		// addition. If totalRings is 5, 10 or 20, the same ring pays both rewards.
		if(inARowCount == totalRings)
		{
			DictionaryTextVariable[] dictionaryVariables2 = new DictionaryTextVariable[1]
			{
				new DictionaryTextVariable("Combo reward", comboRewards[3]),
			};
						
			AMCore.Instance.hudManager.flyAirplaneHud.setSpecialMessage(DictionaryDeserializer.GetDynamicText("AllRowFlyingGame", dictionaryVariables2), 2.5f);
			
			totalCreditsCollected += comboRewards[3];
			AMCore.Instance.inventoryData.changeCredits(comboRewards[3], false, ChangeCreditsType.reward, 2014);
			GRPCore.Instance.simpleAudioManager.Play(5, "ComboPoint", 0.5f + volumeOffset, false, 0f, 1.4f);
			
			StartCoroutine(PlaySoundDelayed(pilotFeedbackClipNames[Random.Range(0, pilotFeedbackClipNames.Count)], 
				0.5f, 1f));
			
			allRingsCollected = true;
		}
		
		// Remembered for the next call's consecutive check. It is -1 at session start, so ring 0
		// begins a run.
		oldRingIndex = index;
	}		
	
	/** Handles the ring collection. Gets minimum distance between rings, gets
	 * the rings to display and calculates the rings listo display and
	 * removes ones behind the plane. Finally checks collisions to the rings */ 
	private void HandleRingsCollection(float dt)
	{	
		// Only the first three entries of the list can appear and be collected. As passed rings
		// are removed from the front, the window moves along the path.
		float ringAppearDistance = 210;
		int visibleRings = 3;
		
		FlyAirplaneRing closestRing = null ;
		float minDist = float.MaxValue;
		
		for(int i = 0; i <rings.Count; i++)
		{
			FlyAirplaneRing ring = rings[i];

			float dist = Vector3.Distance(worldAirplaneDummy.position, ring.transform.position);
			Vector3 toRing = ring.transform.position - worldAirplaneDummy.position;
			toRing.Normalize();
			
			if(!ring.collected)
			{
				// A positive dot product means the ring is ahead of the plane. Only rings ahead
				// compete to be the highlighted nearest one.
				float dot = Vector3.Dot(toRing, worldAirplaneDummy.forward);
				
				if(dot > 0f)
				{
					if(dist < minDist)
					{
						minDist = dist;
						closestRing = ring;
					}
				}
				
				if(i<visibleRings && dot > 0)
				{
					if(!ring.isActive && !ring.markedForDeletion)
					{
						ring.Activate();
					}
				
					// Grows as the plane approaches: (210 - dist) / 420, clamped to 0..1. Example:
					// dist 105 gives 0.25. It reaches 0.5 at distance 0 and is 0 at 210 or
					// farther.
					float scale = Mathf.Clamp01((ringAppearDistance - dist)/(ringAppearDistance * 2f));
					
					ring.SetAnimationPercentage(scale);

					// Within collectRingMinDistance (10 units) of the ring's center counts as
					// flying through it.
					if(dist < collectRingMinDistance)
					{
						AMCore.Instance.inventoryData.changeCredits(pricePerRing, false, ChangeCreditsType.generic, 2014);
						
						ring.collected = true;
						numCollectedRings ++;		
						
						totalCreditsCollected += pricePerRing;
						
						// A failure in ScoreManager is logged and does not stop the collection
						// steps that follow.
						try
						{
							ScoreManager.Instance.clearedHoops();
						}
						catch(System.Exception ex)
						{
							if(DebugMaster.LOGS_LEVEL >= 1) {UnityEngine.Debug.LogError(ex.Message + ex.StackTrace);}
						}
						
						handleInARowPoints(ring.originalIndexNumber);
						
						ring.PlayAnimation("end");
						
						AMCore.Instance.hudManager.flyAirplaneHud.setMoneyValue(""+totalCreditsCollected);
						AMCore.Instance.hudManager.flyAirplaneHud.setRingsValue("" + numCollectedRings +"/" + totalRings);
						
						
						GRPCore.Instance.simpleAudioManager.Play(1, "FlyingThroughCircle", 0.5f + volumeOffset);
						
						// Arguments map as delay = 0.5 + volumeOffset (1 s by default) and volume
						// = 0.25, to which PlaySoundDelayed adds volumeOffset again.
						StartCoroutine(PlaySoundDelayed("GainMoneySound", 0.5f + volumeOffset, 0.25f));

						// Taking the last ring ends the session, and the loop stops so no further
						// rings are processed.
						if(numCollectedRings >= totalRings)
						{
							EndGameplay(1f);
							break;
						}
					}
				}
				
				// Once more than three rings remain, an active ring that is behind the plane and
				// at least twice the collect distance away is marked for removal.
				if(rings.Count > visibleRings && ring.isActive && dot < 0 && dist >= collectRingMinDistance * 2)
				{
					ring.markedForDeletion = true;
				}
			}
			
			// Removes at most one ring per frame. The break stops the loop right after RemoveAt
			// shifts the remaining indices.
			if(ring.markedForDeletion)
			{
				ring.Dispose();
				Destroy(rings[i].gameObject);
				rings.RemoveAt(i);
				
				break;
			}	
		}
		
		// The nearest uncollected ring ahead is drawn opaque white; every other ring is drawn
		// white at alpha 0.25.
		for(int i = 0; i <rings.Count; i++)
		{
			FlyAirplaneRing ring = rings[i];
			
			if(ring == closestRing)
			{
				ring.SetColor(Color.white);
			}
			else
			{
				ring.SetColor(new Color(255f/255f, 255f/255f, 255f/255f, 0.25f));
			}
		}
	}
	
	
	/** Handles the flight. The flight is handled by an airplane pivot, a set of support dummies used to compute
	 * the movement and a second pivot to handle the atmosphere dome which is slower than the actual aircraft and has
	 * the same position, but rotated 180 degrees on the Y axis to cover everything behind it. The support dummies are:
	 * 
	 * airplaneDummy: is located in globe coordinates relative to the altitude the aircraft is supposed to be.
	 * worldAirplaneDummy: it's located inside airplaneDummy and it's in charge of computing the world airplane pitch, roll and heading
	 * cameraDummy: it's located within airplaneDummy and it's located relative to the orientation of the airplane
	 * cameraDummy2: its located relative to cameraDummy and is used to store a coordinate in the back of the world airplane
	 * 
	 */
	private void HandleFlight(float dt)
	{			
		// The bounce runs first so it can override the target pitch before the clamp and the
		// integration below.
		handleAirplaneBounce(dt);
		
		pitch = Mathf.Clamp(pitch, -maxPitch, maxPitch);
		
		// Nose-down (positive sine) speeds the plane up and lowers it. Example: pitch 10 gives sin
		// 0.174, speed + 0.0058, and a drop of 0.174 × dt × speed × 240 units.
		float invPitch = Mathf.Sin(worldAirplaneDummy.localEulerAngles.x * Mathf.Deg2Rad);
		_airspeed = Mathf.Clamp(airSpeed + (invPitch/30f), 0.01f, 2f);
		
		altitude -= invPitch * dt * _airspeed * altitudeSpeedFactor;
		
		// Turns the pivot by speed × dt × 70 degrees about a horizontal axis chosen by yaw. A
		// snail-class speed of 0.1615 gives about 11.3 degrees per second around the globe.
		airplanePivot.Rotate(new Vector3(Mathf.Sin(yaw * Mathf.Deg2Rad), 0, Mathf.Cos(yaw * Mathf.Deg2Rad)), _airspeed * dt * 70f);
		
		airplaneDummy.localPosition = new Vector3(0f, altitude, 0f);
		
		worldAirplaneDummy.localEulerAngles = new Vector3(pitch, yaw + cameraAngleOffset, roll);		
		cameraDummy.localEulerAngles = new Vector3(cameraDummyRotationX, yaw + cameraAngleOffset, 0f);
		cameraDummy2.localPosition = new Vector3(cameraDistanceToAirplane.x, cameraDistanceToAirplane.y, cameraDistanceToAirplane.z);
			
		
		// The camera follows the target with easing: position at rate 8, rotation at rate 5 per
		// second.
		cam.transform.position = Vector3.Lerp(cam.transform.position, cameraDummy2.position, dt * 8f);
		cam.transform.rotation = Quaternion.Slerp(cam.transform.rotation, cameraDummy2.rotation, dt * 5f);
		
		// The dome stays 50 units above its pivot and copies the camera's rotation, so it always
		// surrounds the view.
		atmospherePlane.localPosition = new Vector3(0f, 50, 0f);
		atmospherePlane.rotation = cam.transform.rotation;
		
		// The visible model trails the dummy: position eases at rate 13 × dt, and rotation moves a
		// fixed 0.33 of the way each frame.
		worldAirplane.position = Vector3.Lerp(worldAirplane.position, worldAirplaneDummy.position, dt * 13f);
		worldAirplane.rotation = Quaternion.Slerp(worldAirplane.rotation, worldAirplaneDummy.rotation, 0.33f);
	}
	
	/** Remove all the rings */
	private void RemoveAllRings() 
	{
		// Destroys every ring object and empties the list. Callers rely on this to start with no
		// rings.
		for(int i = 0; i < rings.Count; i ++) 
		{
			Destroy(rings[i].gameObject);
			rings[i] = null;
		}
		
		rings.Clear();
	}
	
	/** Generate the rings. Instantiate the ring game object using the rotation and angle offset */
	private void GenerateRings()
	{
		// Plans the ring path by flying the real dummy transforms forward step by step and
		// dropping rings at sampled spots. The saved values below let the plane's actual state be
		// restored afterwards.
		RemoveAllRings();
		
		Quaternion airplanePivotQ = airplanePivot.rotation;
		
		Vector3 worldairplaneDummyEuler =  worldAirplaneDummy.localEulerAngles;
		Vector3 cameraDummyEuler = cameraDummy.localEulerAngles;
		
		float oldYaw = yaw;
		float oldPitch = pitch;
		
		float oldAltitude = altitude;
		
		
		// Fixed simulated step of about one 60 fps frame, independent of the real frame time.
		float dt = 0.016f;
		altitude = minAltitude + (maxAltitude - minAltitude)/2f;
		pitch = 0f;
		int ringCounter = 0; 
		
		for(int i = -spawnRingFrom; i < numIterations; i++)
		{			
			if(i > startYawFrom)
			{
				// Yaw accumulates a sine, so the heading sweeps back and forth. Pitch is set
				// straight from a cosine, so the altitude rises and falls.
				yaw += Mathf.Sin(i/yawFrequency) * yawAmplitude;
			}

			if(i > startPitchFrom)
			{
				pitch =  Mathf.Cos(i/altitudeFrequency) * altitudeAmplitude;
			}
			
			// Reads the dummy pitch that was set on the previous step of this loop.
			float invPitch = Mathf.Sin(worldAirplaneDummy.localEulerAngles.x * Mathf.Deg2Rad);
			// Local speed with a floor of 0.02, so each step still moves forward. Example: 0.02 ×
			// 900 gives an 18 degree turn of the pivot per step.
			float airSpeed = Mathf.Clamp(invPitch/30f, 0.02f, 2f);
			
			altitude -= invPitch * dt * airSpeed * altitudeSpeedFactor * generateRingsAltitudeFactor;
			// Keeps the rings within 132..144, inside the 120..160 band, so reaching a ring never
			// forces a bounce.
			altitude = Mathf.Clamp(altitude, minAltitude * 1.1f, maxAltitude * 0.9f);
			
			airplanePivot.Rotate(new Vector3(Mathf.Sin(yaw * Mathf.Deg2Rad), 0, Mathf.Cos(yaw * Mathf.Deg2Rad)), airSpeed * generateRingAngleStep);

			airplaneDummy.localPosition = new Vector3(0f, altitude, 0f);
						
			worldAirplaneDummy.localEulerAngles = new Vector3(pitch, yaw + cameraAngleOffset, roll);
			cameraDummy.localEulerAngles = new Vector3(cameraDummyRotationX, yaw + cameraAngleOffset, 0f);
			
			if(i % multipleOf < segmentLength && i >= 0)
			{	
				// Takes the camera dummy's orientation, then undoes its downward tilt so the ring
				// faces along the flight heading.
				GameObject ringGO = Instantiate(ringGOResource, worldAirplaneDummy.position, cameraDummy.rotation) as GameObject;
				if(ringGO != null)
				{
					ringGO.transform.Rotate(new Vector3(-cameraDummyRotationX, 0f, 0f), Space.Self);
					
					FlyAirplaneRing flyAirplaneRing = ringGO.transform.GetComponent<FlyAirplaneRing>();
					
					// Consecutive numbers in creation order; handleInARowPoints relies on this
					// order to detect combos.
					flyAirplaneRing.originalIndexNumber = ringCounter;
				
					rings.Add(flyAirplaneRing);
					ringCounter ++;
				}
				else
				{
					if(DebugMaster.LOGS_LEVEL >= 1)
					{
						UnityEngine.Debug.LogError("Could not load stuntRing from "+ringGOResource);
					}	
				}
			}
		}
		
		totalRings = rings.Count;		
		
		AMCore.Instance.hudManager.flyAirplaneHud.setRingsValue("0/" + totalRings);
		
		// Puts the altitude, angles, pivot and dummies back so the live flight continues from
		// where it was.
		altitude = oldAltitude;
		
		yaw = oldYaw;
		pitch = oldPitch;
		
		airplanePivot.rotation = airplanePivotQ;
		
		airplaneDummy.localPosition = new Vector3(0f, altitude, 0f);
		

		worldAirplaneDummy.localEulerAngles = worldairplaneDummyEuler;
		cameraDummy.localEulerAngles = cameraDummyEuler;
	}
	
	private void OnGUI()
	{
		// Pad area in the bottom-right corner, 35 px in from the right and 35 px up from the
		// bottom, in GUI coordinates (origin at top left). It is recomputed each frame because
		// HandleGamepad hit-tests against this rectangle.
		FlyGameFingerAreaRectRight = new Rect((-FlyGameFingerAreaPositionOffset.x + Screen.width) - FlyGameFingerArea.width, FlyGameFingerAreaPositionOffset.y + 
			Screen.height - FlyGameFingerArea.height, FlyGameFingerArea.width, FlyGameFingerArea.height);
		
		GUI.DrawTexture(FlyGameFingerAreaRectRight, AMCore.Instance.libraries.airportGUI.FlyGameFingerArea);
	}
	
	/** Ends the fly game */
	private void EndFlyGame() 
	{	
		// Stops the tally and any delayed-sound coroutines before teardown.
		StopAllCoroutines();
		
		// Reports the time counted in the current play mode.
		AnalyticsBinding.doTimingEvent(AnalyticsEventTypes.PlayerTimeSpent, this.elapsedModeTime, "Time played minigame", null);
		AnalyticsBinding.doEvent(AnalyticsEventTypes.GameAction, "Stop minigame", this.currentAirplaneKey);
		AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction, "Ended minigame");
		        
		// Finds the model by the name InstantiateWorldAirplane gave it.
		GameObject worldAirplaneResourceGO = GameObject.Find("worldAirplane");
		if(worldAirplaneResourceGO != null)
		{
			if(worldAirplaneResourceGO.transform.FindChild("shadowPlane") != null)
			{
				worldAirplaneResourceGO.transform.FindChild("shadowPlane").renderer.enabled = false;
			}
			
			Destroy(worldAirplaneResourceGO);
			worldAirplaneResourceGO = null;
		}
		
		RemoveAllRings();
		
		// Disabling the component stops Update and OnGUI until the next StartFlightGame.
		enabled = false;
		
		atmospherePlane.gameObject.SetActive(false);
		
		EnableOtherManagers();
		
		if(atmosphereGO != null)
		{
			atmosphereGO.SetActive(true);
		}

		GRPCore.Instance.simpleAudioManager.Stop(this.currentAirplaneKey, 0.25f);
		GRPCore.Instance.simpleAudioManager.Stop("MiniGameMusic", 0.25f);

		minigameEnabled = false;
	}
	
	/** Instantiates the world airplanre and associates some components and positions them accordingly */
	private void InstantiateWorldAirplane()
	{
		// Removes a model left over from an earlier session so only one object named
		// "worldAirplane" exists.
		GameObject worldAirplaneResourceGO = GameObject.Find("worldAirplane");
		if(worldAirplaneResourceGO != null)
		{
			Destroy(worldAirplaneResourceGO);
			worldAirplaneResourceGO = null;
		}
		
		// The prefab path is built from the airplane key. If nothing is found, worldAirplane keeps
		// its previous reference.
		Object worldAirplaneResource = Resources.Load("Prefabs/Airplanes/MinigameAirplanes/" + currentAirplaneKey);
		if(worldAirplaneResource != null) 
		{
			worldAirplaneResourceGO = Instantiate(worldAirplaneResource) as GameObject;
			
			if(worldAirplaneResourceGO == null)
			{
				if(DebugMaster.LOGS_LEVEL >= 1)
				{
					UnityEngine.Debug.LogError("Could not instantiate WorldAirplaneGo from Prefabs/Airplanes/MinigameAirplanes/" + currentAirplaneKey);
				}	
				
				return;
			}
			
			worldAirplaneResourceGO.name = "worldAirplane";
			worldAirplane = worldAirplaneResourceGO.transform;
			// Shrinks the model to 0.03 of its prefab size.
			worldAirplane.localScale = new Vector3(worldAirplaneScaleFactor, worldAirplaneScaleFactor, worldAirplaneScaleFactor);
			
			if(worldAirplane.FindChild("shadowPlane") != null)
			{
				worldAirplane.FindChild("shadowPlane").renderer.enabled = false;
			}
			
			Transform body = worldAirplane.FindChild("body");
			if(body != null)
			{
				oldWorldAirplaneLocalEuler = body.localEulerAngles;
				body.localEulerAngles = worldAirplaneLocalEuler;
			}
			
			// Aligns the dummies and places the model right on them, so the first frame's lerp
			// starts from the correct pose.
			worldAirplaneDummy.localEulerAngles = new Vector3(pitch, yaw + cameraAngleOffset, roll);		
			cameraDummy.localEulerAngles = new Vector3(cameraDummyRotationX, yaw + cameraAngleOffset, 0f);
			cameraDummy2.localPosition = cameraDistanceToAirplane;
			
			worldAirplane.position = worldAirplaneDummy.position;
			worldAirplane.rotation = worldAirplaneDummy.rotation;
		}
	}
	
	
	/** Get the specs of the airplane regarding the given speed classification */
	private void GetAirplaneSpecs()
	{
		// Looks up the spec by key. If the key is not found, every tuning field keeps its current
		// value.
		AirplaneSharedInfo airplaneSharedInfo = 
			sharedInfoLibrary.AirplanesSharedInfo.Find(delegate(AirplaneSharedInfo item) { return item.Key == currentAirplaneKey; });
		
		if(airplaneSharedInfo != null)
		{
			// Random signs mirror the ring path's turns and climbs, so runs with the same class
			// differ.
			float yawAmpMultiplier = Random.Range(0f, 1f) < 0.5f ? 1 : -1;
			float altitudeAmpMultiplier = Random.Range(0f, 1f) < 0.5f ? 1 : -1;
			

			// Array layout per class: 0 airSpeed, 1 yawFeed, 2 pitchFeed, 3 startPitchFrom, 4
			// startYawFrom, 5 segmentLength, 6 multipleOf, 7 yawFrequency, 8 yawAmplitude, 9
			// altitudeFrequency, 10 altitudeAmplitude, 11 generateRingAngleStep, 12 numIterations,
			// 13 challengeTime.
			Dictionary <SpeedClassification, float[]> airplaneconfigs = new Dictionary<SpeedClassification, float[]>();
			
			float globalFactor = 0.95f;
			
			airplaneconfigs.Add(SpeedClassification.snail, new float[14]{
				0.170f, 0.42f, 0.25f, // 0
				3, 3, 3, 6, // 3	
				.7f, 22f, 1.6f, 13f, // 7	
				900, 19f, 40f // 11		
				});
			
			airplaneconfigs.Add(SpeedClassification.turtle, new float[14]{
				0.200f, 0.42f, 0.25f, // 0
				2, 2, 4, 6, // 3	
				1.3f, 20f, 1.9f, 13f, // 7	
				900, 14f, 40f // 11		
				});
			
			airplaneconfigs.Add(SpeedClassification.rabbit, new float[14]{
				0.230f, 0.42f, 0.24f, // 0
				1, 1, 4, 6, // 3
				1.8f, 18f, 2.4f, 13f, // 7
				1000, 21f, 60f // 11
				});
			
			airplaneconfigs.Add(SpeedClassification.ram, new float[14]{
				0.260f, 0.41f, 0.23f, // 0
				1, 0, 5, 6, // 3
				2f, 13, 2f, 12f, // 7
				1100, 24f, 60f // 11
				});
			
			airplaneconfigs.Add(SpeedClassification.cheetah, new float[14]{
				0.3f, 0.4f, 0.22f, // 0
				2, 2, 4, 6, // 3
				1.9f, 13, 1.5f, 13f, // 7
				1200, 37f, 60f // 11
				});
			
			speedClassification = airplaneSharedInfo.SpeedClassification;

			// Example: rabbit 0.23 × 0.95 = 0.2185.
			airSpeed = airplaneconfigs[speedClassification][0] * globalFactor;
			
			yawFeed = airplaneconfigs[speedClassification][1];
			pitchFeed = airplaneconfigs[speedClassification][2];

			startPitchFrom = (int)airplaneconfigs[speedClassification][3];
			startYawFrom = (int)airplaneconfigs[speedClassification][4];
			segmentLength = (int)airplaneconfigs[speedClassification][5];
			multipleOf = (int)airplaneconfigs[speedClassification][6];
			
			yawFrequency = airplaneconfigs[speedClassification][7];
			yawAmplitude = airplaneconfigs[speedClassification][8] * yawAmpMultiplier;
			
			altitudeFrequency = airplaneconfigs[speedClassification][9];
			altitudeAmplitude = airplaneconfigs[speedClassification][10] * altitudeAmpMultiplier;
			
			generateRingAngleStep = airplaneconfigs[speedClassification][11];
			
			numIterations = (int)airplaneconfigs[speedClassification][12];
			challengeTime = (int)airplaneconfigs[speedClassification][13];
			
			spawnRingFrom = 3;
		}
	}
	
	/** Handles the acceleromter flight controls - for iPad, iPhone and android devices */
	private void HandleTiltControls(float dt)
	{
		// On iPhone in landscape-right the yaw and roll sign is flipped so the controls match how
		// the device is held.
		int normal = 1;
			
		if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
			normal = Screen.orientation == ScreenOrientation.LandscapeRight ? -1: 1;
		}
		
		// Tilt is ignored while the pad is held or a bounce is under way.
		if(!FingerIsDown && !reachedLimits)
		{
			// Frame-rate-independent decay to 1% per second. With dt 0.016 it gives about 0.929
			// per frame.
			float sntd = Mathf.Pow(0.01f, dt);
		
			ay = -Input.acceleration.x;		
			ax =  Input.acceleration.y;
			
			if(Application.platform == RuntimePlatform.IPhonePlayer)
			{
				if(Screen.orientation == ScreenOrientation.LandscapeRight)
				{
					ax = -ax;	
				}

			}
			
			float near_ay = Mathf.Abs(ay);
			float near_ax = Mathf.Abs(ax);

			// Example: ay 0.3 gives 0.3^0.9 = 0.338, so yawForce = 0.42 × 0.338 × 260 = 36.9,
			// clamped to 0.4. The target roll is 0.338 × 100 = 33.8 degrees, eased at rate 6 and
			// capped at 60.
			if(near_ay > accDeadZoneThresholdY)
			{					
				float clampedMag = normal * Mathf.Pow(near_ay, accelerometerDeadZoneExponentY) * (ay > 0 ? 1f : -1f);
				
				
				yawForce = yawFeed * clampedMag * ayFactor;
				yawForce = Mathf.Clamp(yawForce, -maxYawForce, maxYawForce);
				yaw += -yawForce * dt;
				
				float tRoll = clampedMag * accRollFactor;
				
				roll += (tRoll - roll) * dt * 6f;
				roll = Mathf.Clamp(roll, -maxRoll, maxRoll);			
			}
			else
			{		
				yawForce *= sntd;														
				roll *= sntd;
			}
			
			// A tilt reading of 0.7 on this axis means level flight; readings above or below it
			// give a climb or dive force. Example: 0.5 gives ac = -0.2, so 0.25 × -0.2 × -1 × 260
			// = 13, clamped to 0.4.
			float ac =  near_ax - 0.7f;

			if(ac > 0)
			{
				ax  *= 1.5f;
			}
	
				
			pitchForce = pitchFeed * ac * -verticalDirection * azFactor;
			pitchForce = Mathf.Clamp(pitchForce, -maxPitchForce, maxPitchForce);
			pitch += (pitchForce - pitch) * dt * 6f;
		}
	}
	
	/** Handles the mouse / gamepad controls - used for iPad, iPhone, and android devices. Also rolls the plane when using the gamepad*/
	private void HandleGamepad(float dt)
	{

		// On press, flips the mouse y from a bottom-left origin to GUI coordinates and arms the
		// pad only if the press lands in the rectangle drawn by OnGUI.
		if(Input.GetMouseButtonDown(0))
		{
			Vector2 fingerPos = Input.mousePosition;
			fingerPos.y = Screen.height - fingerPos.y;
			
			FingerIsDown =  FlyGameFingerAreaRectRight.Contains(fingerPos);
		}
		else if(Input.GetMouseButton(0) && FingerIsDown)
		{
			if(!reachedLimits)
			{
				// Offsets from the pad center: xMouse is positive left of center, zMouse is
				// positive above center. A positive xMouse lowers yaw and gives positive roll.
				float xMouse = (FlyGameFingerAreaRectRight.x + FlyGameFingerAreaRectRight.width/2f) - Input.mousePosition.x;
				float zMouse = (FlyGameFingerAreaRectRight.y + FlyGameFingerAreaRectRight.height/2f) - (Screen.height - Input.mousePosition.y);
				
				// The offset is normalized by gamepadCircleBoundaries and raised to
				// deadZoneExponent. Example: offset 100, radius 200 and exponent 1 give 0.5, so
				// yawForce = 100 × yawFeed × 0.5, which is then clamped to ±maxYawForce.
				float nearX = Mathf.Abs(xMouse)/gamepadCircleBoundaries;
				float nearXForce = Mathf.Pow(nearX, deadZoneExponent);
				
				float nearZ = Mathf.Abs (zMouse)/gamepadCircleBoundaries;
				float nearZForce = Mathf.Pow(nearZ, deadZoneExponent);
				
				yawForce = xMouse * yawFeed * nearXForce;
				yawForce = Mathf.Clamp(yawForce, -maxYawForce, maxYawForce);
				yaw += -yawForce * dt;
	
				pitchForce = zMouse * pitchFeed * nearZForce;
				pitchForce = Mathf.Clamp(pitchForce, -maxPitchForce, maxPitchForce);
				pitch += (pitchForce - pitch) * dt * 6f;
				
				
				float tRoll = xMouse * nearXForce * rollFactor;
				
				roll += (tRoll - roll) * dt * 6f;
				roll = Mathf.Clamp(roll, -maxRoll, maxRoll);
			}
		}
		else
		{
			// Releasing the button or pressing outside the pad clears the flag, which hands
			// control back to tilt.
			FingerIsDown = false;
		}
	}

	/** Handles the bouce off the limits*/
	private void handleAirplaneBounce(float dt)
	{
		// During a bounce the target pitch is ±bounceFactor clamped to ±maxPitchForce, roll eases
		// to 0 and turning stops. Control returns after timeIntervalAfterBounce (1 s).
		if(reachedLimits)
		{
			pitchForce = Mathf.Clamp(bounceVerticalDir * bounceFactor, -maxPitchForce, maxPitchForce);
			pitch += (pitchForce - pitch) * dt * 6f;
			roll += (0f - roll) * dt * 6f;
			yawForce = 0f;
			
			yaw += -yawForce * dt;

			elapsedTimeSinceReachedLimits += dt;
			if(elapsedTimeSinceReachedLimits > timeIntervalAfterBounce)
			{
				elapsedTimeSinceReachedLimits = 0f;
				reachedLimits = false;
			}
		}
		else
		{
			// Leaving the band clamps the altitude to the edge. The bounce sign is chosen so the
			// resulting pitch drives the altitude back inside: -1 at the floor climbs, +1 at the
			// ceiling descends.
			if(altitude < minAltitude)
			{
				reachedLimits = true;
				bounceVerticalDir = -1f;
				altitude = minAltitude;
			}
			else if(altitude > maxAltitude)
			{
				reachedLimits = true;
				bounceVerticalDir = 1f;
				altitude = maxAltitude;
			}
		}
	}
}
