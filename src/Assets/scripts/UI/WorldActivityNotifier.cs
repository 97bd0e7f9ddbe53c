/*
 * Shows short-lived text balloons over the world view about passengers, airports and airplanes,
 * and draws pulsing lines from queued airplanes to the airports they wait to land at. Four
 * coroutines start once the world is populated and restart whenever the object is re-enabled.
 * Three of them pick at most one candidate per cycle and add a MoodBalloon to activeMoodBalloons;
 * the fourth rebuilds line targets in airportExclamationStates. OnGUI consumes that shared state:
 * it ages, draws and expires balloons, and on repaint it moves, recolors and removes lines. The
 * last mood shown for each connection and each airport is remembered, so the same message is not
 * shown twice in a row for the same key.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// OnGameLayerChanged deactivates this component's GameObject outside the world layer, which stops
/// its coroutines; OnEnable starts them again.
/// </summary>
public class WorldActivityNotifier : MonoBehaviour {

	/// <summary>
	/// Every non-none value can be chosen. PlaneBroken, PlaneIced, PlaneDelayed, PlaneEmpty, Angry
	/// and Unhappy come from the fixed airplane and gate checks. The other values come from the
	/// shuffled loop in TryNotifyPassengers. The value none means that no mood has been shown yet.
	/// </summary>
	private enum PassengerMood {
		none,
		negative_Unhappy,
		negative_Angry,
		negative_AirportLuxury,
		negative_AirportPopularity,
		negative_AirportConnections,
		negative_PlaneDelayed,
		negative_PlaneIced,
		negative_PlaneBroken,
		negative_PlaneEmpty,
		positive_Happy,
		positive_AirportLuxury,
		positive_AirportPopularity,
		positive_AirportConnections
	}

	/// <summary>
	/// Weather and maintenance moods come from fixed-priority checks in TryNotifyAirport.
	/// NeedConnections, NeedLandingSlots, Flow, Popularity, Size and WeatherGood come only from the
	/// shuffled loop.
	/// </summary>
	private enum AirportMood {
		none,
		negative_WeatherSnow,
		negative_WeatherStorm,
		negative_WeatherFog,
		negative_NeedLandingSlots,
		negative_NeedMaintenance,
		negative_NeedConnections,
		positive_Flow,
		positive_Size,
		positive_Popularity,
		positive_WeatherGood,
		positive_WeatherSnow,
		positive_WeatherStorm,
		positive_WeatherFog,
		positive_NeedMaintenance
	}

	/// <summary>
	/// Airplane moods have no last-mood memory. The queue reason or the flying-state checks in
	/// TryNotifyAirplane decide the mood.
	/// </summary>
	private enum AirplaneMood {
		none,
		negative_LandingSlots,
		negative_LandingReinforced,
		negative_LandingReinforcedLong,
		negative_LandingRunwaysOccupied,
		negative_NeedsDeicing,
		negative_NeedsMaintenance

	}

	/// <summary>
	/// One on-screen balloon. state runs from 0 to 1 over BaloonApearDuration and drives the fade
	/// and the removal. The texture is made for this balloon alone and is destroyed by OnGUI when
	/// state reaches 1. If worldObject is set, pos is refreshed from it on every draw; otherwise
	/// pos stays where the balloon was spawned.
	/// </summary>
	private class MoodBalloon {
		public Texture2D texture;
		public WorldObject worldObject;
		public Vector3 pos;
		public float state;
	}
	/// <summary>
	/// Line state for one airport with queued airplanes. lineRenderers and lineTargets are paired
	/// by index: the coroutine refills the targets, and DrawLineRenderers resizes the renderers to
	/// match. state is a pulse phase that loops every 5 seconds. alpha rises while isActive is true
	/// and falls after it is cleared.
	/// </summary>
	private class AirportExclamation {
		public Vector3 pos;
		public float state;
		public float alpha;
		public bool isActive = true;
		public List<LineRenderer> lineRenderers = new List<LineRenderer>();
		public List<Transform> lineTargets = new List<Transform>();

		public AirportExclamation(Vector3 pos) {
			this.pos = pos;
		}

		/// <summary>
		/// Destroy resolves to UnityEngine.Object.Destroy through the enclosing MonoBehaviour. Only
		/// the line GameObjects are destroyed; the lists are left as they are because the entry is
		/// removed right afterwards.
		/// </summary>
		public void Dispose() {
			foreach(var line in lineRenderers) {
				if(line != null && line.gameObject != null) {
					Destroy(line.gameObject);
				}
			}
		}
	}

	/// <summary>
	/// Passed unchanged to every GetAllAirportEntities call in the airport checks.
	/// </summary>
	public bool ForceGetEntitiesUpdate;

	[Header("Bubble Labels")]
	public Texture2D LabelPassengersPositive;
	public Texture2D LabelPassengersNegative;
	public Texture2D LabelAirportNegative;
	public Texture2D LabelAirportPositive;
	public Texture2D LabelAirplanesNegative;
	public Texture2D LabelAirplanesPositive;
	public Texture2D ExclamationNotifier;
	public Material ExclamationLineMaterial;


	/// <summary>
	/// Balloons (notifications) and lines (exclamations) are switched on and off separately; the
	/// public Show and Hide methods set these flags at runtime.
	/// </summary>
	[Header("Debug Variables")]
	[SerializeField] private bool enableNotifications = true;
	[SerializeField] private bool enableExclamations = true;

    /// <summary>
    /// Assigned to GUI.depth before balloons are drawn; a lower depth draws over other OnGUI
    /// output.
    /// </summary>
    public int GUIDepth = -1;
	/// <summary>
	/// The pixel gap between the tracked point and the bottom of a balloon. DrawBalloons multiplies
	/// it by (1 - zoomDistanceLerp), so the default 35 becomes 17.5 at 0.5.
	/// </summary>
	[Header("Passenger Notifier")]
	public float LabelPos2DOffset = 35;
	public float UpdatePassengersSecondsMin = 10f;	//Min before increase passenger uppdate speed (Conn per sec)
	public float UpdatePassengersSecondsMax = 20f;	//Max before increase passenger uppdate speed (Conn per sec)
	[Header("Airport Notifier")]
	public float UpdateAirportsSecondsMin = 20f;	//Min before increase airport uppdate speed (Conn per sec)
	public float UpdateAirportsSecondsMax = 40f;	//Max before increase airport uppdate speed (Conn per sec)
	[Header("Airplane Notifier")]
	public float UpdateAirplanesSecondsMin = 10f;	//Min before increase airplane uppdate speed (Conn per sec)
	public float UpdateAirplanesSecondsMax = 20f;	//Max before increase airplane uppdate speed (Conn per sec)
	/// <summary>
	/// The initial delay and base period of the exclamation rebuild; the period is divided by a
	/// game time scale clamped to at least 1.
	/// </summary>
	[Header("Airport Exclamations")]
	public float UpdateExclamations = 5f;

	/// <summary>
	/// The whole lifetime of a balloon in seconds, fade-in and fade-out included.
	/// </summary>
	[Header("GeneralSettings")]
	public float BaloonApearDuration = 9f;

	/// <summary>
	/// Set only after StartVisualizing has filled the mood arrays. OnEnable checks it, so the
	/// coroutines never start with null arrays.
	/// </summary>
	private bool isInited;
	private Camera cam;

	private PassengerConnectionVisualizer passengerVisualizer;

	private Dictionary<AirportWO, MoodBalloon> airplanesMoodBalloons = new Dictionary<AirportWO, MoodBalloon>();
	/// <summary>
	/// Filled by the three notification coroutines and emptied by OnGUI as balloons expire.
	/// </summary>
	private List<MoodBalloon> activeMoodBalloons = new List<MoodBalloon>();

	/// <summary>
	/// Keyed by the destination airport of queued planes. An entry outlives its planes until its
	/// fade-out finishes in DrawLineRenderers.
	/// </summary>
	private Dictionary<AirportWO, AirportExclamation> airportExclamationStates = new Dictionary<AirportWO, AirportExclamation>();

	/// <summary>
	/// The one connection that got the latest passenger balloon, shared by all bridges.
	/// TryNotifyPassengers rejects it, so no connection gets two balloons in consecutive successful
	/// notifications.
	/// </summary>
	private ConnectionData lastNotifiedConnection;
	/// <summary>
	/// Each array holds every value of its enum, including none. The array is reshuffled each
	/// cycle, so the optional mood checks are tried in a changing order.
	/// </summary>
	private PassengerMood[] passengerShuffledMoods;
	private AirportMood[] airportShuffledMoods;
	/// <summary>
	/// The last mood shown per connection and per airport. A new key starts at none, so its first
	/// check may pick any mood.
	/// </summary>
	private Dictionary<ConnectionData, PassengerMood> lastNotifiedPassengerMood = new Dictionary<ConnectionData, PassengerMood>();
	private Dictionary<AirportWO, AirportMood> lastNotifiedAirportMood = new Dictionary<AirportWO, AirportMood>();
	private AirplanesController airplanesController;
	private PassengersController passengersController;
	private AirportsController airportsController;


	void Start () {
		// The camera is cached once. DrawLineRenderers reads Camera.main directly instead of using
		// this field.
		cam = Camera.main;
		airplanesController = AMCore.Instance.controllers.airplanes;
		passengersController = AMCore.Instance.controllers.passengers;
		airportsController = AMCore.Instance.controllers.airports;
		passengerVisualizer = AMCore.Instance.visualizers.passengerConnections;




        // If the world populator has already finished, visualizing starts now. Otherwise it waits
        // for the populator's event, and the handler unsubscribes itself.
        if (AMCore.Instance.worldPopulator.IsComplete) {
			StartVisualizing();
		} else {
            AMCore.Instance.worldPopulator.OnWorldPopulated += OnWorldPopulated;
		}
	}

	/// <summary>
	/// Pairs with the subscription in StartVisualizing. Removing a handler that was never added
	/// does nothing on a C# event.
	/// </summary>
	void OnDestroy() {
		AMCore.Instance.gameLayerManager.OnChangeLayerComplete -= OnGameLayerChanged;
	}

	/// <summary>
	/// Deactivation stops all coroutines, so they are restarted here. Before init, Start takes care
	/// of the first start; this avoids two sets of loops.
	/// </summary>
	void OnEnable() {
		if (isInited) {
			StartUpdateCoroutines();
		}
	}

	/// <summary>
	/// Disables the whole notifier, including its coroutines and OnGUI, whenever a finished layer
	/// change leaves the world layer.
	/// </summary>
	private void OnGameLayerChanged(GameLayerType currentLayer) {
		gameObject.SetActive(currentLayer == GameLayerType.world);
	}

	/// <summary>
	/// Unsubscribes first so that a repeated populate event cannot start a second set of
	/// coroutines.
	/// </summary>
	private void OnWorldPopulated(object sender) {
        AMCore.Instance.worldPopulator.OnWorldPopulated -= OnWorldPopulated;
		StartVisualizing();
	}

	private void StartVisualizing() {

		// The arrays must exist before the coroutines run, because every cycle shuffles them.
		// isInited is set last, so OnEnable only restarts loops after a full init.
		passengerShuffledMoods = (PassengerMood[])System.Enum.GetValues(typeof(PassengerMood));
		airportShuffledMoods = (AirportMood[])System.Enum.GetValues(typeof(AirportMood));
		StartUpdateCoroutines();
        AMCore.Instance.gameLayerManager.OnChangeLayerComplete += OnGameLayerChanged;
		isInited = true;
	}

	/// <summary>
	/// Each call starts four new endless loops. They end only when the object is deactivated or
	/// destroyed.
	/// </summary>
	private void StartUpdateCoroutines() {
		StartCoroutine(UpdatePassengerNotifications());
		StartCoroutine(UpdateAirportNotifications());
		StartCoroutine(UpdateAirplanesNotifications());
		StartCoroutine(UpdateAirportExclamations());
	}

	//NOTE: Needed if MapMode (MapModeWorld2) wants to hide notifications but not exclamations (hide only UI in MapMode)
	public void ShowExclamations() {
		enableExclamations = true;
	}

	/// <summary>
	/// Also destroys every line object and forgets all airport states. After ShowExclamations, the
	/// next coroutine cycle rebuilds them from empty.
	/// </summary>
	public void HideExclamations() {
		enableExclamations = false;
        ClearAirportExclamations();
	}
	//NOTE: End

	public void ShowNotifications() {
		enableNotifications = true;
    }

	/// <summary>
	/// Existing balloons stay in activeMoodBalloons, but OnGUI stops aging and drawing them, so
	/// they continue where they left off when shown again.
	/// </summary>
	public void HideNotifications() {
		enableNotifications = false;
	}

	/// <summary>
	/// Each case passes all localized variants of one mood to CreateLabel with type 1. Every call
	/// therefore allocates a new texture, which the balloon owns. none returns null.
	/// </summary>
	private Texture2D GetPassengerMood(PassengerMood mood) {
		switch(mood) {
			case PassengerMood.negative_Unhappy:
                return CreateLabel(1, false, DictionaryDeserializer.GetText("PassengerMoodnegative_Unhappy1", true), DictionaryDeserializer.GetText("PassengerMoodnegative_Unhappy2", true), DictionaryDeserializer.GetText("PassengerMoodnegative_Unhappy3", true));
            case PassengerMood.negative_Angry:
                return CreateLabel(1, false, DictionaryDeserializer.GetText("PassengerMoodnegative_Angry1", true), DictionaryDeserializer.GetText("PassengerMoodnegative_Angry2", true), DictionaryDeserializer.GetText("PassengerMoodnegative_Angry3", true), DictionaryDeserializer.GetText("PassengerMoodnegative_Angry4", true), DictionaryDeserializer.GetText("PassengerMoodnegative_Angry5", true));
            case PassengerMood.negative_AirportConnections:
                return CreateLabel(1, false, DictionaryDeserializer.GetText("PassengerMoodnegative_AirportConnections1", true), DictionaryDeserializer.GetText("PassengerMoodnegative_AirportConnections2", true), DictionaryDeserializer.GetText("PassengerMoodnegative_AirportConnections3", true));
            case PassengerMood.negative_AirportLuxury:
                return CreateLabel(1, false, DictionaryDeserializer.GetText("PassengerMoodnegative_AirportLuxury1", true), DictionaryDeserializer.GetText("PassengerMoodnegative_AirportLuxury2", true), DictionaryDeserializer.GetText("PassengerMoodnegative_AirportLuxury3", true));
            case PassengerMood.negative_AirportPopularity:
                return CreateLabel(1, false, DictionaryDeserializer.GetText("PassengerMoodnegative_AirportPopularity1", true), DictionaryDeserializer.GetText("PassengerMoodnegative_AirportPopularity2", true), DictionaryDeserializer.GetText("PassengerMoodnegative_AirportPopularity3", true));
            case PassengerMood.negative_PlaneBroken:
                return CreateLabel(1, false, DictionaryDeserializer.GetText("PassengerMoodnegative_PlaneBroken1", true), DictionaryDeserializer.GetText("PassengerMoodnegative_PlaneBroken2", true));
            case PassengerMood.negative_PlaneDelayed:
                return CreateLabel(1, false, DictionaryDeserializer.GetText("PassengerMoodnegative_PlaneDelayed1", true), DictionaryDeserializer.GetText("PassengerMoodnegative_PlaneDelayed2", true), DictionaryDeserializer.GetText("PassengerMoodnegative_PlaneDelayed3", true));
            case PassengerMood.negative_PlaneEmpty:
                return CreateLabel(1, false, DictionaryDeserializer.GetText("PassengerMoodnegative_PlaneEmpty1", true), DictionaryDeserializer.GetText("PassengerMoodnegative_PlaneEmpty2", true));
            case PassengerMood.negative_PlaneIced:
                return CreateLabel(1, false, DictionaryDeserializer.GetText("PassengerMoodnegative_PlaneIced1", true), DictionaryDeserializer.GetText("PassengerMoodnegative_PlaneIced2", true), DictionaryDeserializer.GetText("PassengerMoodnegative_PlaneIced3", true));
            case PassengerMood.positive_Happy:
                return CreateLabel(1, true, DictionaryDeserializer.GetText("PassengerMoodpositive_Happy1", true), DictionaryDeserializer.GetText("PassengerMoodpositive_Happy2", true), DictionaryDeserializer.GetText("PassengerMoodpositive_Happy3", true), DictionaryDeserializer.GetText("PassengerMoodpositive_Happy4", true));
            case PassengerMood.positive_AirportConnections:
                return CreateLabel(1, true, DictionaryDeserializer.GetText("PassengerMoodpositive_AirportConnections1", true), DictionaryDeserializer.GetText("PassengerMoodpositive_AirportConnections2", true), DictionaryDeserializer.GetText("PassengerMoodpositive_AirportConnections3", true));
            case PassengerMood.positive_AirportLuxury:
                return CreateLabel(1, true, DictionaryDeserializer.GetText("PassengerMoodpositive_AirportLuxury1", true), DictionaryDeserializer.GetText("PassengerMoodpositive_AirportLuxury2", true), DictionaryDeserializer.GetText("PassengerMoodpositive_AirportLuxury3", true), DictionaryDeserializer.GetText("PassengerMoodpositive_AirportLuxury4", true));
            case PassengerMood.positive_AirportPopularity:
                return CreateLabel(1, true, DictionaryDeserializer.GetText("PassengerMoodpositive_AirportPopularity1", true), DictionaryDeserializer.GetText("PassengerMoodpositive_AirportPopularity2", true), DictionaryDeserializer.GetText("PassengerMoodpositive_AirportPopularity3", true));
			default:
				return null;
		}
	}

	/// <summary>
	/// The same pattern for airports with label type 0. The number of text variants differs per
	/// mood, from two to five.
	/// </summary>
	private Texture2D GetAirportLabel(AirportMood mood) {
		switch(mood) {
            case AirportMood.negative_WeatherSnow:
                return CreateLabel(0, false, DictionaryDeserializer.GetText("AirportMoodnegative_WeatherSnow1", true), DictionaryDeserializer.GetText("AirportMoodnegative_WeatherSnow2", true));
            case AirportMood.negative_WeatherFog:
                return CreateLabel(0, false, DictionaryDeserializer.GetText("AirportMoodnegative_WeatherFog1", true), DictionaryDeserializer.GetText("AirportMoodnegative_WeatherFog2", true));
            case AirportMood.negative_WeatherStorm:
                return CreateLabel(0, false, DictionaryDeserializer.GetText("AirportMoodnegative_WeatherStorm1", true), DictionaryDeserializer.GetText("AirportMoodnegative_WeatherStorm2", true));
            case AirportMood.negative_NeedLandingSlots:
                return CreateLabel(0, false, DictionaryDeserializer.GetText("AirportMoodnegative_NeedLandingSlots1", true), DictionaryDeserializer.GetText("AirportMoodnegative_NeedLandingSlots2", true), DictionaryDeserializer.GetText("AirportMoodnegative_NeedLandingSlots3", true));
            case AirportMood.negative_NeedMaintenance:
                return CreateLabel(0, false, DictionaryDeserializer.GetText("AirportMoodnegative_NeedMaintenance1", true), DictionaryDeserializer.GetText("AirportMoodnegative_NeedMaintenance2", true), DictionaryDeserializer.GetText("AirportMoodnegative_NeedMaintenance3", true));
            case AirportMood.negative_NeedConnections:
                return CreateLabel(0, false, DictionaryDeserializer.GetText("AirportMoodnegative_NeedConnections1", true), DictionaryDeserializer.GetText("AirportMoodnegative_NeedConnections2", true), DictionaryDeserializer.GetText("AirportMoodnegative_NeedConnections3", true), DictionaryDeserializer.GetText("AirportMoodnegative_NeedConnections4", true));
            case AirportMood.positive_Flow:
                return CreateLabel(0, true, DictionaryDeserializer.GetText("AirportMoodpositive_Flow1", true), DictionaryDeserializer.GetText("AirportMoodpositive_Flow2", true), DictionaryDeserializer.GetText("AirportMoodpositive_Flow3", true), DictionaryDeserializer.GetText("AirportMoodpositive_Flow4", true));
            case AirportMood.positive_Popularity:
                return CreateLabel(0, true, DictionaryDeserializer.GetText("AirportMoodpositive_Popularity1", true), DictionaryDeserializer.GetText("AirportMoodpositive_Popularity2", true), DictionaryDeserializer.GetText("AirportMoodpositive_Popularity3", true));
            case AirportMood.positive_Size:
                return CreateLabel(0, true, DictionaryDeserializer.GetText("AirportMoodpositive_Size1", true), DictionaryDeserializer.GetText("AirportMoodpositive_Size2", true));
            case AirportMood.positive_WeatherGood:
                return CreateLabel(0, true, DictionaryDeserializer.GetText("AirportMoodpositive_WeatherGood1", true), DictionaryDeserializer.GetText("AirportMoodpositive_WeatherGood2", true), DictionaryDeserializer.GetText("AirportMoodpositive_WeatherGood3", true), DictionaryDeserializer.GetText("AirportMoodpositive_WeatherGood4", true), DictionaryDeserializer.GetText("AirportMoodpositive_WeatherGood5", true));
            case AirportMood.positive_WeatherFog:
                return CreateLabel(0, true, DictionaryDeserializer.GetText("AirportMoodpositive_WeatherFog1", true), DictionaryDeserializer.GetText("AirportMoodpositive_WeatherFog2", true), DictionaryDeserializer.GetText("AirportMoodpositive_WeatherFog3", true));
            case AirportMood.positive_WeatherSnow:
                return CreateLabel(0, true, DictionaryDeserializer.GetText("AirportMoodpositive_WeatherSnow1", true), DictionaryDeserializer.GetText("AirportMoodpositive_WeatherSnow2", true), DictionaryDeserializer.GetText("AirportMoodpositive_WeatherSnow3", true), DictionaryDeserializer.GetText("AirportMoodpositive_WeatherSnow4", true));
            case AirportMood.positive_WeatherStorm:
                return CreateLabel(0, true, DictionaryDeserializer.GetText("AirportMoodpositive_WeatherStorm1", true), DictionaryDeserializer.GetText("AirportMoodpositive_WeatherStorm2", true), DictionaryDeserializer.GetText("AirportMoodpositive_WeatherStorm3", true), DictionaryDeserializer.GetText("AirportMoodpositive_WeatherStorm4", true));
            case AirportMood.positive_NeedMaintenance:
                return CreateLabel(0, true, DictionaryDeserializer.GetText("AirportMoodpositive_NeedMaintenance1", true), DictionaryDeserializer.GetText("AirportMoodpositive_NeedMaintenance2", true), DictionaryDeserializer.GetText("AirportMoodpositive_NeedMaintenance3", true), DictionaryDeserializer.GetText("AirportMoodpositive_NeedMaintenance4", true));
            default:
                return null;
		}
	}

	/// <summary>
	/// Airplane labels use type 2, and only negative backgrounds are used because every
	/// AirplaneMood value is negative.
	/// </summary>
	private Texture2D GetAirplaneLabel(AirplaneMood mood) {
		switch(mood) {
            case AirplaneMood.negative_LandingSlots:
                return CreateLabel(2, false, DictionaryDeserializer.GetText("AirplaneMoodnegative_LandingSlots1", true), DictionaryDeserializer.GetText("AirplaneMoodnegative_LandingSlots2", true), DictionaryDeserializer.GetText("AirplaneMoodnegative_LandingSlots3", true), DictionaryDeserializer.GetText("AirplaneMoodnegative_LandingSlots4", true));
            case AirplaneMood.negative_LandingReinforced:
                return CreateLabel(2, false, DictionaryDeserializer.GetText("AirplaneMoodnegative_LandingReinforced1", true));
            case AirplaneMood.negative_LandingReinforcedLong:
                return CreateLabel(2, false, DictionaryDeserializer.GetText("AirplaneMoodnegative_LandingReinforcedLong1", true));
            case AirplaneMood.negative_LandingRunwaysOccupied:
                return CreateLabel(2, false, DictionaryDeserializer.GetText("AirplaneMoodnegative_LandingRunwaysOccupied1", true), DictionaryDeserializer.GetText("AirplaneMoodnegative_LandingRunwaysOccupied2", true));
            case AirplaneMood.negative_NeedsDeicing:
                return CreateLabel(2, false, DictionaryDeserializer.GetText("AirplaneMoodnegative_NeedsDeicing1", true), DictionaryDeserializer.GetText("AirplaneMoodnegative_NeedsDeicing2", true), DictionaryDeserializer.GetText("AirplaneMoodnegative_NeedsDeicing3", true));
            case AirplaneMood.negative_NeedsMaintenance:
                return CreateLabel(2, false, DictionaryDeserializer.GetText("AirplaneMoodnegative_NeedsMaintenance1", true), DictionaryDeserializer.GetText("AirplaneMoodnegative_NeedsMaintenance2", true), DictionaryDeserializer.GetText("AirplaneMoodnegative_NeedsMaintenance3", true));
            default:
                return null;
		}
	}

	/// <summary>
	/// The balloon gate: the world layer is active, the camera is in navigator state and the game
	/// is not paused. OnGUI uses the same check, so balloons neither age nor draw while the camera
	/// is in any other state.
	/// </summary>
	private bool CheckActivityDependencies() {
		if(AMCore.Instance.gameLayerManager.currentGameLayer != GameLayerType.world) {
			return false;
		}

		if(AMCore.Instance.controllers.worldCamera.camState != WorldCameraController.CameraState.navigator) {
			return false;
		}

		if(GameTime.IsPaused) {
			return false;
		}

		return true;
	}

	/// <summary>
	/// The same as CheckActivityDependencies without the camera-state check, so lines keep updating
	/// when the camera leaves navigator state.
	/// </summary>
	private bool CheckExclamtionDependencies() {
		if(AMCore.Instance.gameLayerManager.currentGameLayer != GameLayerType.world) {
			return false;
		}

		if(GameTime.IsPaused) {
			return false;
		}

		return true;
	}


	//Type: 0 = airport, 1 = passengers, 2 = airplane
	private Texture2D CreateLabel(int type, bool isPositive, params string[] text) {
		// Random.Range with int bounds excludes the upper bound, so index covers 0 to text.Length
		// - 1; for example, five variants give 0 to 4.
		int index = Random.Range(0, text.Length);

		// Layer 0 is the bubble background and layer 1 is the chosen text. The text position, font
		// size and wrap width differ per type to fit each background image.
		FlattenTextureData[] labelReq = new FlattenTextureData [2];

		if(type == 0) {
			labelReq[0] = new FlattenTextureData(0, 0, (isPositive ? LabelAirportPositive : LabelAirportNegative), 1);
			labelReq[1] = new FlattenTextureData(145, 22, text[index], Color.white, LCFont.Noa, LCFontSize._20, TextAnchor.MiddleCenter, 190, false);
		} else if(type == 1) {
			labelReq[0] = new FlattenTextureData(0, 0, (isPositive ? LabelPassengersPositive : LabelPassengersNegative), 1);
			labelReq[1] = new FlattenTextureData(140, 22, text[index], Color.white, LCFont.Noa, LCFontSize._18, TextAnchor.MiddleCenter, 145, false);
		} else if(type == 2) {
			labelReq[0] = new FlattenTextureData(0, 0, (isPositive ? LabelAirplanesPositive : LabelAirplanesNegative), 1);
			labelReq[1] = new FlattenTextureData(150, 22, text[index], Color.white, LCFont.Noa, LCFontSize._18, TextAnchor.MiddleCenter, 140, false);
		}

		// Flattens both layers into a new 256x64 texture. The caller stores it in a balloon, and
		// OnGUI destroys it when the balloon expires.
		Texture2D label = GRPCore.Instance.textureUtility.FlattenTexture(256, 64, labelReq, true, false, true);
		label.filterMode = FilterMode.Bilinear;

		return label;
	}

	/// <summary>
	/// A random start delay spreads out the loops. Each cycle then tries visible bridges until one
	/// connection gives a balloon, so at most one passenger balloon appears per cycle.
	/// </summary>
	public IEnumerator UpdatePassengerNotifications() {

		//Short pause
		yield return new WaitForSeconds(Random.Range(0, UpdatePassengersSecondsMin));

		//Try to notify passengers
		while(true) {

			//Pause if deps are false
			if(!enableNotifications || !CheckActivityDependencies()) {
				// A fixed 5-second poll is used while balloons are off, the game is paused or the
				// camera is outside navigator, instead of the computed interval.
				yield return new WaitForSeconds(5f);
				continue;
			}

            //Get cam pos and shuffel
			var camPos = cam.transform.position;
			passengerShuffledMoods.Shuffle();

			//Match last notified connection, then apply new one / Then check for passenger happiness, popularity, and luxury
			if(passengerVisualizer != null && passengerVisualizer.passengerDoodlesVisible) {
				var bridges = passengerVisualizer.GetVisibleBridges();
				bridges.Shuffle();
				foreach(var bridge in bridges) {
					if(TryNotifyPassengers(camPos, bridge.platformPosA, bridge.connectionAB, passengerShuffledMoods)) {
						break;
					}
					if(TryNotifyPassengers(camPos, bridge.platformPosB, bridge.connectionBA, passengerShuffledMoods)) {
						break;
					}
                }
            }

			//Calculate wait time from airport count (more airports => less wait time)
			int airportsCount = AMCore.Instance.worldData.airports.Count;
			// Counts the owned airports by walking the list backwards.
			int index = airportsCount;
			int freeAirportsCount = 0;
			while(--index > -1) {
				if(AMCore.Instance.worldData.airports[index].Owned) {
					freeAirportsCount += 1;
				}
			}
			// Example with the default fields: 3 owned out of 12 airports gives lerp 0.25 and
			// Lerp(20, 10, 0.25) = 17.5 s; at TimeScale 2 the wait is 8.75 s. Time scales below 1
			// are clamped to 1, so slow game time never lengthens the wait.
			float lerp = (float)freeAirportsCount / (float)airportsCount;
			float waitInterval = Mathf.Lerp(UpdatePassengersSecondsMax, UpdatePassengersSecondsMin, lerp) / Mathf.Max(1, GameTime.TimeScale);

			//Pause and try again
			yield return new WaitForSeconds(waitInterval);
		}
	}

	/// <summary>
	/// Returns true only when it spawned a balloon. Quick rejections run first, then fixed-priority
	/// airplane and gate moods, then the shuffled optional moods. Any candidate equal to this
	/// connection's last mood is passed over.
	/// </summary>
	private bool TryNotifyPassengers(Vector3 camPos, Vector3 pos, ConnectionData conn, PassengerMood[] shuffeldMoods) {

		//Skip if we are last notified connection
		if(lastNotifiedConnection == conn) {
			return false;
		}

		//Skip if gate null or no passengers
		if(conn.Gate == null || conn.Gate.gatePassengers.Count == 0) {
			return false;
		}

		//Skip if we are outside of view angle
		if(Vector3.Dot(pos, camPos) < 0) {
			// Reached when the point and the camera lie on opposite sides of the world origin; the
			// dot product of their position vectors is negative.
			return false;
		}

		//Skip if pos outside of screen
		Vector2 screenPos = cam.WorldToScreenPoint(pos);
		// The Vector2 conversion drops the depth value, so only the x and y bounds of the screen
		// are tested.
		if(screenPos.x < 0 || screenPos.x > Screen.width) {
			return false;
		}
		if(screenPos.y < 0 || screenPos.y > Screen.height) {
			return false;
		}


		//Init last mood
		if(!lastNotifiedPassengerMood.ContainsKey(conn)) {
			// A new connection starts at none, which no real mood equals, so any mood is allowed
			// for it.
			lastNotifiedPassengerMood.Add(conn, PassengerMood.none);
		}
		var lastMood = lastNotifiedPassengerMood[conn];

		//Check for passenger happiness, popularity, and luxury
		bool foundMood = false;
		PassengerMood foundMoodType = PassengerMood.none;

		//Check for airplane and gate related moods
		if(conn.Gate != null) {
			// Prefers the airplane parked at this gate. Otherwise it takes the first flying
			// airplane whose current airport and destination keys match this connection. Find
			// returns null when nothing matches.
			var connAirplane = AMCore.Instance.worldData.airplanes.Find((item) => item.CurrentGateID == conn.Gate.ID);
			if(connAirplane == null) {
				//Try to find airplane going to conn desti or arrived from conn desti
				connAirplane = AMCore.Instance.worldData.airplanes.Find((item) => item.State == AirplaneState.isFlying &&  item.CurrentAirportKey == conn.StartKey && item.CurrentDestinationKey == conn.DestinationKey);
			}

			if(connAirplane != null) {
				// The priority is broken, then iced, then delayed, then empty. Broken and iced
				// also need a primary maintenance building at the plane's current airport. Empty
				// needs the plane at the gate bound for this destination with plane passengers
				// plus gate passengers below capacity; for example, 20 + 15 against a capacity of
				// 50 qualifies.
				if(lastMood != PassengerMood.negative_PlaneBroken && AirplanesStateHelper.CheckNeedsMaintenance(connAirplane) && AirplanesStateHelper.GetPrimairyMaintenanceBuilding(connAirplane.CurrentAirport) != null) {
					foundMood = true;
					foundMoodType = PassengerMood.negative_PlaneBroken;
				} else if(lastMood != PassengerMood.negative_PlaneIced && AirplanesStateHelper.CheckNeedsDeicing(connAirplane) && AirplanesStateHelper.GetPrimairyMaintenanceBuilding(connAirplane.CurrentAirport) != null) {
					foundMood = true;
					foundMoodType = PassengerMood.negative_PlaneIced;
				} else if (lastMood != PassengerMood.negative_PlaneDelayed && connAirplane.CurrentInAirQueuePanalty > 0) {
					foundMood = true;
					foundMoodType = PassengerMood.negative_PlaneDelayed;
				} else if (lastMood != PassengerMood.negative_PlaneEmpty && connAirplane.State == AirplaneState.atGate && connAirplane.CurrentDestinationKey == conn.DestinationKey && connAirplane.airplanePassengers.GetPassengerUnits() + conn.Gate.gatePassengers.GetPassengerUnits() < connAirplane.mySharedInfo.Capacity) {
					foundMood = true;
					foundMoodType = PassengerMood.negative_PlaneEmpty;
				}
			}

			// Gate happiness is checked only when no airplane mood was found, and angry is tested
			// before unhappy.
			if(!foundMood && conn.Gate != null) {
				GateHappinessClassification gateHapClass = GameStatsHelper.GetCurrent_GateHappiness(conn.Gate);
				if(lastMood != PassengerMood.negative_Angry && gateHapClass == GateHappinessClassification.angry) {
					foundMood = true;
					foundMoodType = PassengerMood.negative_Angry;
				} else if(lastMood != PassengerMood.negative_Unhappy && gateHapClass == GateHappinessClassification.unhappy) {
					foundMood = true;
					foundMoodType = PassengerMood.negative_Unhappy;
				}
			}
		}

		//Find next random mood
		for(int i = 0; i < shuffeldMoods.Length; i++) {
			// Takes the first shuffled mood whose condition holds; after that, foundMood stays
			// true and the remaining iterations do nothing. Values without a case below, such as
			// none and the moods handled above, fall through the switch.
			if(!foundMood) {
				//Make sure its not same as last notified

				if(lastMood == shuffeldMoods[i]) {
					continue;
				}

				//Check connection if mood can be offered
				switch(shuffeldMoods[i]) {
					case PassengerMood.negative_AirportConnections:
						if(conn.StartAirport != null && conn.StartAirport.GetDestinationKeys().Count < 2) {
							foundMood = true;
							foundMoodType = shuffeldMoods[i];
						}
						break;
					case PassengerMood.negative_AirportLuxury:
						if(conn.StartAirport != null && conn.StartAirport.GetHappinessPercentageInc() < 10) {
							foundMood = true;
							foundMoodType = shuffeldMoods[i];
						}
						break;
					case PassengerMood.negative_AirportPopularity:
						// The thresholds are truncated fractions of the start airport's popularity
						// slots. With 30 slots, (int)9.9 = 9, so 8 points or fewer counts as
						// unpopular; (int)19.8 = 19, so 20 points or more counts as popular.
						if(conn.StartAirport != null && conn.PopularityPoints < (int)(conn.StartAirport.GetPopularitySlots() * 0.33f)) {
							foundMood = true;
							foundMoodType = shuffeldMoods[i];
						}
						break;
					case PassengerMood.positive_Happy:
						if(conn.Gate != null && conn.Gate.gatePassengers.GetAverageHappiness(true) > 80) {
							foundMood = true;
							foundMoodType = shuffeldMoods[i];
						}
						break;
					case PassengerMood.positive_AirportConnections:
						if(conn.StartAirport != null && conn.StartAirport.GetDestinationKeys().Count > 4) {
							foundMood = true;
							foundMoodType = shuffeldMoods[i];
						}
						break;
					case PassengerMood.positive_AirportLuxury:
						if(conn.StartAirport != null && conn.StartAirport.GetHappinessPercentageInc() > 40) {
							foundMood = true;
							foundMoodType = shuffeldMoods[i];
						}
						break;
					case PassengerMood.positive_AirportPopularity:
						if(conn.StartAirport != null && conn.PopularityPoints > (int)(conn.StartAirport.GetPopularitySlots() * 0.66f)) {
							foundMood = true;
							foundMoodType = shuffeldMoods[i];
						}
						break;
				}
			}
		}

		// The connection and its mood are recorded only on success, so a connection that found no
		// mood can be tried again next cycle.
		if(foundMood) {

			//Save last mood
			lastNotifiedConnection = conn;
			lastNotifiedPassengerMood[conn] = foundMoodType;

			//Spawn bubble
			SpawnPassengerBubble(pos, foundMoodType);

		}

		return foundMood;
	}

	/// <summary>
	/// A fixed-position balloon at the platform. worldObject stays null, so DrawBalloons never
	/// moves it.
	/// </summary>
	private void SpawnPassengerBubble(Vector3 pos, PassengerMood mood) {
		var newBalloon = new MoodBalloon();
		newBalloon.pos = pos;
		newBalloon.texture = GetPassengerMood(mood);
		activeMoodBalloons.Add(newBalloon);
	}

	/// <summary>
	/// Has the same shape as the passenger loop but works over owned airports in shuffled order.
	/// The first airport that yields a mood ends the scan.
	/// </summary>
	public IEnumerator UpdateAirportNotifications() {

		//Short pause
		yield return new WaitForSeconds(Random.Range(0, UpdateAirportsSecondsMin));

		//Try to notify airports
		while(true) {

			//Pause if deps are false
			if(!enableNotifications || !CheckActivityDependencies()) {
				yield return new WaitForSeconds(5f);
				continue;
			}
			//Get cam pos
			Vector3 camPos = cam.transform.position;

			//Get affected airports
			airportShuffledMoods.Shuffle();
			// Unowned airports never get balloons because only owned airports enter the candidate
			// list.
			var airports = AMCore.Instance.worldData.airports.FindAll((item) => item.Owned == true);

			//Shuffle and notify airport
			airports.Shuffle();
			foreach(var airport in airports) {
				//Try to notify airport
				if(TryNotifyAirport(camPos, airport, airportShuffledMoods)) {
					break;
				}
			}

			//Calculate wait time from airport count (more airports => less wait time)
			int airportsCount = AMCore.Instance.worldData.airports.Count;
			int index = airportsCount;
			int freeAirportsCount = 0;
			while(--index > -1) {
				if(AMCore.Instance.worldData.airports[index].Owned) {
					freeAirportsCount += 1;
				}
			}
			float lerp = (float)freeAirportsCount / (float)airportsCount;
			// Example with the defaults: 6 of 12 airports owned gives lerp 0.5 and Lerp(40, 20,
			// 0.5) = 30 s, before dividing by the time scale.
			float waitInterval = Mathf.Lerp(UpdateAirportsSecondsMax, UpdateAirportsSecondsMin, lerp) / Mathf.Max(1, GameTime.TimeScale);

			//Pause and try again
			yield return new WaitForSeconds(waitInterval);
		}
	}

	/// <summary>
	/// Fog, rain, de-icing and maintenance are checked in that order before the shuffled moods. A
	/// check whose only match is the airport's last mood leaves foundMood false, so later checks
	/// still get a chance. For example, fog without anti-fog entities, right after a
	/// negative_WeatherFog balloon, falls through to the other checks.
	/// </summary>
	private bool TryNotifyAirport(Vector3 camPos, AirportWO airport, AirportMood[] shuffeldMoods) {

		//Skip if we are outside of camera view frustum
		if(Vector3.Angle(airport.WorldPosition, camPos) > 20) {
			// Reached when the airport's direction from the world origin is more than 20 degrees
			// from the camera's; this cut-off is tighter than the 45 degrees used for airplanes.
			return false;
		}

		//Skip if pos outside of screen
		Vector2 screenPos = cam.WorldToScreenPoint(airport.WorldPosition);
		if(screenPos.x < 0 || screenPos.x > Screen.width) {
			return false;
		}
		if(screenPos.y < 0 || screenPos.y > Screen.height) {
			return false;
		}

		//Skip if activity locked or disabled
		if(airport.ActivityLocked || airport.IsDisabled) {
			return false;
		}


		//Init last mood
		if(!lastNotifiedAirportMood.ContainsKey(airport)) {
			lastNotifiedAirportMood.Add(airport, AirportMood.none);
		}
		var lastMood = lastNotifiedAirportMood[airport];

		//Check for airport weather conditions
		bool foundMood = false;
		AirportMood foundMoodType = AirportMood.none;

		//Check for negative_WeatherFog, positive_WeatherFog
		if(airport.weatherCondition == WeatherCondition.fog) {
			// A single entity with isAntiFog switches fog from the negative mood to the positive
			// one; rain uses isAntiStorm in the same way.
			if(airport.GetAllAirportEntities(ForceGetEntitiesUpdate).Find((item) => item.mySharedInfo.isAntiFog) == null) {
				if(lastMood != AirportMood.negative_WeatherFog) {
					foundMood = true;
					foundMoodType = AirportMood.negative_WeatherFog;
				}
			} else if(lastMood != AirportMood.positive_WeatherFog) {
				foundMood = true;
				foundMoodType = AirportMood.positive_WeatherFog;
			}
		}

		//Check for negative_WeatherStorm, positive_WeatherStorm
		if(!foundMood && airport.weatherCondition == WeatherCondition.rain) {
			if(airport.GetAllAirportEntities(ForceGetEntitiesUpdate).Find((item) => item.mySharedInfo.isAntiStorm) == null) {
				if(lastMood != AirportMood.negative_WeatherStorm) {
					foundMood = true;
					foundMoodType = AirportMood.negative_WeatherStorm;
				}
			} else if(lastMood != AirportMood.positive_WeatherStorm) {
				foundMood = true;
				foundMoodType = AirportMood.positive_WeatherStorm;
			}
		}

		//Check for negative_WeatherSnow, positive_WeatherSnow
		if(!foundMood) {
			// Counts planes that are at, or bound for, this airport and need de-icing. With at
			// least one such plane, the mood depends only on whether a primary de-icing building
			// exists.
			int neededDeIceCounter = 0;
			foreach(var plane in AMCore.Instance.worldData.airplanes) {
				if(plane.CurrentAirportKey == airport.Key || plane.CurrentDestinationKey == airport.Key) {
					if(AirplanesStateHelper.CheckNeedsDeicing(plane)) {
						neededDeIceCounter += 1;
					}
				}
			}
			if(neededDeIceCounter > 0) {
				if(AirplanesStateHelper.GetPrimairyDeicingBuilding(airport) == null) {
					if(lastMood != AirportMood.negative_WeatherSnow) {
						foundMood = true;
						foundMoodType = AirportMood.negative_WeatherSnow;
					}
				} else if(lastMood != AirportMood.positive_WeatherSnow) {
					foundMood = true;
					foundMoodType = AirportMood.positive_WeatherSnow;
				}
			}
		}

		//Check for negative_NeedMaintenance, positive_NeedMaintenance
		if(!foundMood) {
			// The same count and decision for maintenance, using the primary maintenance building.
			int neededMaintenanceCounter = 0;
			foreach(var plane in AMCore.Instance.worldData.airplanes) {
				if(plane.CurrentAirportKey == airport.Key || plane.CurrentDestinationKey == airport.Key) {
					if(AirplanesStateHelper.CheckNeedsMaintenance(plane)) {
						neededMaintenanceCounter += 1;
					}
				}
			}
			if(neededMaintenanceCounter > 0) {
				if(AirplanesStateHelper.GetPrimairyMaintenanceBuilding(airport) == null) {
					if(lastMood != AirportMood.negative_NeedMaintenance) {
						foundMood = true;
						foundMoodType = AirportMood.negative_NeedMaintenance;
					}
				} else if(lastMood != AirportMood.positive_NeedMaintenance) {
					foundMood = true;
					foundMoodType = AirportMood.positive_NeedMaintenance;
				}
			}
		}


		//Find next random mood
		for(int i = 0; i < shuffeldMoods.Length; i++) {
			if(!foundMood) {

				//Make sure its not same as last notified
				if(lastMood == shuffeldMoods[i]) {
					continue;
				}

				//Check connection if mood can be offered
				switch(shuffeldMoods[i]) {
					// Only moods with a case here can come from the shuffled loop; the weather and
					// maintenance values are in the array but fall through.
					case AirportMood.negative_NeedConnections:
						if(airport.Connections.Count == 0) {
							foundMood = true;
							foundMoodType = shuffeldMoods[i];
						}
						break;
					case AirportMood.negative_NeedLandingSlots:
						if(GameStatsHelper.GetCurrent_AirportLandingCapacity(airport) == LandingCapacityClassification.shortage) {
							foundMood = true;
							foundMoodType = shuffeldMoods[i];
						}
						break;
					case AirportMood.positive_Flow:
						// Compares happiness classes by enum order, so any class ranked above
						// normal counts as good flow.
						if(GameStatsHelper.GetCurrent_AirportHappinessClass(airport, 100) > HappinessClassification.normal) {
							foundMood = true;
							foundMoodType = shuffeldMoods[i];
						}
						break;

					case AirportMood.positive_Popularity:
						// Needs every connection arriving at this airport to exceed 66% of this
						// airport's popularity slots. If 3 connections arrive and one is at or
						// below the limit, no mood is found; if none arrive, no mood is found
						// either.
						var connections = AMCore.Instance.worldData.GetAllConnections().FindAll((item) => item.DestinationKey == airport.Key);
						if(connections.Count > 0) {
							var connectionsPopulared = connections.FindAll((item) => item.PopularityPoints > (airport.GetPopularitySlots() * 0.66));
							if(connectionsPopulared.Count == connections.Count) {
								foundMood = true;
								foundMoodType = shuffeldMoods[i];
							}
						}
						break;
					case AirportMood.positive_Size:
						var entities = airport.GetAllAirportEntities(ForceGetEntitiesUpdate);
						int requires = 0;
						// Entity thresholds by era are Pioneers 45, Global 60, Jet 75 and Modern
						// 90. An era not listed leaves requires at 0, which any entity count
						// meets.
						switch(AMCore.Instance.gameLayerManager.currentEra) {
							case Era.Pioneers:
								requires = 75 * 60 / 100;
								break;
							case Era.Global:
								requires = 75 * 80 / 100;
								break;
							case Era.Jet:
								requires = 75;
								break;
							case Era.Modern:
								requires = 90;
								break;
						}
						if(entities.Count >= requires) {
							foundMood = true;
							foundMoodType = shuffeldMoods[i];
						}
						break;
					case AirportMood.positive_WeatherGood:
						if(airport.weatherCondition == WeatherCondition.good) {
							foundMood = true;
							foundMoodType = shuffeldMoods[i];
						}
						break;
				}
			}
		}

		// There is no single last-notified airport here, so the same airport can get balloons in a
		// row as long as its mood changes.
		if(foundMood) {

			//Save last mood
			lastNotifiedAirportMood[airport] = foundMoodType;

			//Spawn bubble (like passengers)
			var newBalloon = new MoodBalloon();
			newBalloon.pos = airport.WorldPosition;
			newBalloon.texture = GetAirportLabel(foundMoodType);
			activeMoodBalloons.Add(newBalloon);

		}

		return foundMood;
	}

	//Flying airplane notification
	public IEnumerator UpdateAirplanesNotifications() {

		//Short pause
		yield return new WaitForSeconds(Random.Range(0, UpdateAirplanesSecondsMin));

		//Try to notify airplanes
		while(true) {

			//Pause if deps are false
			if(!enableNotifications || !CheckActivityDependencies()) {
				yield return new WaitForSeconds(5f);
				continue;
			}
			//Get cam pos
			Vector3 camPos = cam.transform.position;

			// The airplane list is copied to an array so it can be shuffled without reordering the
			// world's list.
			var shuffeldPlanes = AMCore.Instance.worldData.airplanes.ToArray();
			shuffeldPlanes.Shuffle();
			foreach(var airplane in shuffeldPlanes) {
				if(TryNotifyAirplane(camPos, airplane)) {
					break;
				}
			}

			//Calculate wait time from airplane count (more airplanes => less wait time)
			float lerp = Mathf.Clamp01(AMCore.Instance.worldData.airplanes.Count / 30f);
			// The load factor comes from the airplane count: 15 planes give 15/30 = 0.5, and 30 or
			// more are clamped to 1. The interval is interpolated between the
			// UpdateAirportsSeconds fields, for example Lerp(40, 20, 0.5) = 30 s with the
			// defaults.
			float waitInterval = Mathf.Lerp(UpdateAirportsSecondsMax, UpdateAirportsSecondsMin, lerp) / Mathf.Max(1, GameTime.TimeScale);

			//Pause and try again
			yield return new WaitForSeconds(waitInterval);
		}
	}

	/// <summary>
	/// Returns true when it spawned a balloon. An airplane in the in-air queue always produces one.
	/// A flying airplane produces one only if it needs de-icing or maintenance; any other state
	/// produces none.
	/// </summary>
	private bool TryNotifyAirplane(Vector3 camPos, AirplaneWO airplane) {

		//Break if there is no airplane or it has no component
		if(airplane == null || airplane.myComponent == null) {
			return false;
		}
		Vector3 planePos = airplane.myComponent.transform.position;


		//Skip if we are outside of camera view frustum
		if(Vector3.Angle(planePos, camPos) > 45) {
			// Reached when the plane's direction from the world origin is more than 45 degrees
			// from the camera's.
			return false;
		}

		//Skip if pos outside of screen
		Vector2 screenPos = cam.WorldToScreenPoint(planePos);
		if(screenPos.x < 0 || screenPos.x > Screen.width) {
			return false;
		}
		if(screenPos.y < 0 || screenPos.y > Screen.height) {
			return false;
		}

		bool foundMood = false;
		AirplaneMood foundMoodType = AirplaneMood.none;

		// negative_LandingSlots is kept as the fallback when the queue reason has no case below.
		if(airplane.State == AirplaneState.inAirQueue) {
			foundMood = true;
			foundMoodType = AirplaneMood.negative_LandingSlots;

			//Check queue reason for mood type
			switch(airplane.CurrentInAirQueueReason) {
				case AirplaneInAirQueueReason.notEnoughCapacity:
					foundMoodType = AirplaneMood.negative_LandingSlots;
                    break;
				case AirplaneInAirQueueReason.ranwaysOccupied:
					foundMoodType = AirplaneMood.negative_LandingRunwaysOccupied;
					break;
                case AirplaneInAirQueueReason.needsReinforcedRunway:
                    foundMoodType = AirplaneMood.negative_LandingReinforced;
                    break;
                case AirplaneInAirQueueReason.needsReinforcedRunwayLong:
                    foundMoodType = AirplaneMood.negative_LandingReinforcedLong;
                    break;
                default:
					if(DebugMaster.LOGS_LEVEL >= 3) {
						Debug.Log("Notify plane: No reason found. Showing default...");
					}
					break;
			}
		} else if(airplane.State == AirplaneState.isFlying) {
			if (AirplanesStateHelper.CheckNeedsDeicing(airplane)) {
				foundMood = true;
				foundMoodType = AirplaneMood.negative_NeedsDeicing;
			} else if(AirplanesStateHelper.CheckNeedsMaintenance(airplane)) {
				foundMood = true;
				foundMoodType = AirplaneMood.negative_NeedsMaintenance;
			}
		}

		if(foundMood) {
			//Spawn bubble (like passengers)
			var newBalloon = new MoodBalloon();
			newBalloon.texture = GetAirplaneLabel(foundMoodType);
			// The balloon follows the airplane: DrawBalloons reads the position of its component
			// on every draw, and OnGUI clears this reference when the balloon expires.
			newBalloon.worldObject = airplane;
			activeMoodBalloons.Add(newBalloon);

			return true;
		}
		return false;
	}


	/// <summary>
	/// Builds a two-point line that tapers from startWidth to endWidth and is colored orange to red
	/// until DrawLineRenderers recolors it. Each line gets its own material instance, so setting
	/// _Alpha on one line leaves the others unchanged.
	/// </summary>
	private LineRenderer CreateLineRenderer(float startWidth = 0.075f, float endWidth = 0) {
		GameObject lineObj = new GameObject("worldActivityLine");
		LineRenderer line = lineObj.AddComponent<LineRenderer>();
		//Set vertex count
		line.SetVertexCount(2);

		//set color
		line.SetColors(ColorHelper.HexToColor("FF8000"), Color.red);

		//Set width
		line.material = Instantiate(ExclamationLineMaterial);
		line.SetWidth(startWidth, endWidth);
		lineObj.transform.parent = transform;
		return line;
	}

	/// <summary>
	/// Rebuilds the line targets every UpdateExclamations seconds, scaled by game time. It only
	/// gathers data; DrawLineRenderers creates, moves and destroys the line objects.
	/// </summary>
	public IEnumerator UpdateAirportExclamations() {

		yield return new WaitForSeconds(UpdateExclamations);

		while(true) {

			if(!enableExclamations || !CheckExclamtionDependencies()) {
				yield return new WaitForSeconds(5);
				continue;
			}

			//Clear line target pos
			foreach(var item in airportExclamationStates) {
				// Targets are rebuilt from scratch each cycle, while the renderer objects survive
				// and are reused.
				item.Value.lineTargets.Clear();
			}

			//Collect all exclamations
			List<AirportWO> stillOveroccupied = new List<AirportWO>();

			// Each queued airplane adds its transform as a target of its destination's entry and
			// creates the entry on first sight. A destination with several queued planes is added
			// to stillOveroccupied once per plane.
			foreach(var plane in AMCore.Instance.worldData.airplanes) {
				if(plane.State == AirplaneState.inAirQueue) {

					AirportExclamation exc = null;
					if(!airportExclamationStates.ContainsKey(plane.CurrentDestination)) {
						exc = new AirportExclamation(plane.CurrentDestination.WorldPosition);
						airportExclamationStates.Add(plane.CurrentDestination, exc);
					} else {
						exc = airportExclamationStates[plane.CurrentDestination];
					}

					if(plane.myComponent != null)
						exc.lineTargets.Add(plane.myComponent.transform);

					stillOveroccupied.Add(plane.CurrentDestination);
				}
			}

			// Entries whose airport had no queued airplane this cycle are marked inactive.
			// DrawLineRenderers then fades them out and drops them.
			foreach(var airport in AMCore.Instance.worldData.airports) {
				if(!airportExclamationStates.ContainsKey(airport)) {
					continue;
				}
				if(!stillOveroccupied.Contains(airport)) {
					airportExclamationStates[airport].isActive = false;
				}
			}

			stillOveroccupied.Clear();

			// As in the balloon loops, time scales below 1 are clamped to 1, so slow game time
			// never stretches the period.
			yield return new WaitForSeconds(UpdateExclamations / Mathf.Max(1, GameTime.TimeScale));
		}
	}

	/// <summary>
	/// Destroys every line object and empties the dictionary at once, with no fade-out step.
	/// </summary>
	public void ClearAirportExclamations() {
		if(airportExclamationStates != null) {
			foreach(var exc in airportExclamationStates) {
				int index = exc.Value.lineRenderers.Count;
				while(--index > -1) {
					if(exc.Value.lineRenderers[index] != null) {
						UnityEngine.Object.Destroy(exc.Value.lineRenderers[index].gameObject);
					}
				}
			}
			airportExclamationStates.Clear();
		}
	}

    /// <summary>
    /// OnGUI runs several times per frame, once for each GUI event. Balloon aging is limited to
    /// Repaint, so state advances once per frame. Balloons are walked backwards so RemoveAt does
    /// not shift entries not yet visited.
    /// </summary>
    void OnGUI () {
		if(CheckActivityDependencies() && enableNotifications) {
			Matrix4x4 backup = GUI.matrix;
			GUI.depth = GUIDepth;

			//DRAW MOOD BALLOONS
			int index = activeMoodBalloons.Count;
			while(--index > -1) {
				var balloon = activeMoodBalloons[index];
				if(Event.current.type == EventType.Repaint) {
					// With BaloonApearDuration at 9, state gains 1/9 per second, so a balloon
					// lives about 9 seconds.
					balloon.state += Time.deltaTime / BaloonApearDuration;
				}

				// Expired balloons release their label texture here; this is the only place the
				// textures made by CreateLabel are destroyed.
				if(balloon.state >= 1) {
					if(balloon.texture != null) {
						Destroy(balloon.texture);
					}
					balloon.worldObject = null;
					activeMoodBalloons.RemoveAt(index);
				} else {
					DrawBalloons (balloon, backup);
				}
			}

		}

		// Lines are updated only on Repaint, so their time-based fade and pulse advance once per
		// frame.
		if(CheckExclamtionDependencies() && enableExclamations && Event.current.type == EventType.Repaint) {
			DrawLineRenderers();
		}
    }

	/// <summary>
	/// Projects the balloon's world point to GUI space and draws the label centered above it. Over
	/// the lifetime fraction, 0 to 0.1 fades and scales in, 0.1 to 0.6 is fully shown, and 0.6 to 1
	/// fades out. With a 9-second lifetime that is 0.9 s in, 4.5 s held and 3.6 s out.
	/// </summary>
	private void DrawBalloons(MoodBalloon balloon, Matrix4x4 backup) {
		if(balloon.worldObject != null && balloon.worldObject.GetMyComponent () != null) {
			balloon.pos = balloon.worldObject.GetMyComponent().GetTransform().position;
		}

		Vector2 pos = cam.WorldToScreenPoint(balloon.pos);
		// Screen space counts y up from the bottom and GUI space counts y down from the top, so y
		// is flipped.
		pos.y = Screen.height - pos.y;

		bool scale = false;
		float targetScale = 1;


		float offset = LabelPos2DOffset;
		if(AMCore.Instance.controllers.worldCamera != null) {
			offset = LabelPos2DOffset * (1 - AMCore.Instance.controllers.worldCamera.zoomDistanceLerp);
		}

		// The left edge sits half the label width left of the point, and the bottom edge sits
		// offset pixels above it. For example, a 256x64 label at (500, 300) with offset 35 starts
		// at (372, 201).
		Rect rect = new Rect((int)(pos.x - balloon.texture.width / 2f), (int)(pos.y - balloon.texture.height - offset), balloon.texture.width, balloon.texture.height);

		float alpha = 1f;
		if(balloon.state < 0.1f) {
			// alpha = state * 10 reaches 1 at state 0.1. The same value scales the label around
			// its anchor point, so the label grows from a point.
			alpha = balloon.state * 10;
			targetScale = alpha;
			scale = true;
		} else if(balloon.state > 0.6f) {
			// At state 0.8, alpha is 1 - 0.2 * 2.5 = 0.5, and at state 1 it reaches 0.
			alpha = 1f - (balloon.state - 0.6f) * 2.5f;
		}

		if(scale) {
			// ScaleAroundPivot changes GUI.matrix, so the matrix is restored from the backup after
			// drawing.
			GUIUtility.ScaleAroundPivot(new Vector2(targetScale, targetScale), pos);
		}
		GUI.color = new Color(1, 1, 1, alpha);

		GUI.DrawTexture(rect, balloon.texture);

		if(scale) {
			GUI.matrix = backup;
		}
	}

	/// <summary>
	/// For each airport entry: advance the pulse phase, fade the alpha, prune targets the camera
	/// faces poorly, resize the renderer list to the target count, then place and color each line
	/// from its plane to the airport. Finished entries are collected and removed after the loop,
	/// because a Dictionary cannot be changed while it is enumerated.
	/// </summary>
	private void DrawLineRenderers() {
		if(airportExclamationStates.Count > 0) {
			var removeAss = new List<AirportWO>();

			foreach(var ass in airportExclamationStates) {
				var ap = ass.Key;
				var exc = ass.Value;

				// The phase loops every 5 seconds. Subtracting 1 instead of zeroing keeps the
				// leftover fraction.
				exc.state += Time.deltaTime / 5;
				if(exc.state >= 1) {
					exc.state--;
				}

				//Control alpha of line renderers
				if(exc.isActive) {
					// The fade-in rises at 1.5 per second, about 0.67 s in total. The fade-out
					// falls at 1 per second; when it reaches 0, the lines are destroyed and the
					// entry is queued for removal.
					exc.alpha += Time.deltaTime * 1.5f;
					if(exc.alpha > 1) {
						exc.alpha = 1;
					}
				} else {
					exc.alpha -= Time.deltaTime;
					if(exc.alpha <= 0) {
						exc.Dispose();
						removeAss.Add(ap);
						continue;
					}
				}


				//Change line renderer color over time
				float lerp = 1;
				// A triangle wave over the phase: 0 at state 0, 1 at state 0.5 and back to 0 at
				// state 1; for example, state 0.75 gives 0.5.
				if(exc.state > 0.5f) {
					lerp = 1 - (exc.state - 0.5f) * 2;
				} else {
					lerp = exc.state * 2;
				}

				//Make sure line renderers have positive dot
				if(Camera.main != null) {
					Vector3 normCamPos = Camera.main.transform.position.normalized;
					int index = exc.lineTargets.Count;
					while(--index > -1) {
						var trans = exc.lineTargets[index];
						// Drops targets that are gone or inactive, or whose direction from the
						// origin is more than about 53 degrees from the camera's (the dot product
						// of the unit vectors is below 0.6). The list is walked backwards so
						// RemoveAt skips nothing.
						if(trans == null || !trans.gameObject.activeInHierarchy || Vector3.Dot(normCamPos, trans.position.normalized) < 0.6f) {
							exc.lineTargets.RemoveAt(index);
						}
					}
				}

				//Manage line renderers objs
				if(exc.lineRenderers.Count > exc.lineTargets.Count) {

					//Remove unused
					int startIndex = exc.lineTargets.Count;
					// Extra renderers are destroyed from the end of the list, so renderer i stays
					// paired with target i.
					for(int i = startIndex; i < exc.lineRenderers.Count; i++) {
						UnityEngine.Object.Destroy(exc.lineRenderers[i].gameObject);
					}
					exc.lineRenderers.RemoveRange(exc.lineTargets.Count, exc.lineRenderers.Count - exc.lineTargets.Count);

				} else if(exc.lineRenderers.Count < exc.lineTargets.Count) {

					//Increase count
					int startIndex = exc.lineRenderers.Count;
					// Missing renderers are appended; for example, 2 renderers and 5 targets
					// create 3 new lines.
					for(int i = startIndex; i < exc.lineTargets.Count; i++) {
						exc.lineRenderers.Add(CreateLineRenderer());
					}
				}

				//Set line render not null
				var baseLineColor = ColorHelper.HexToColor("FF8000");
				for(int i = 0; i < exc.lineRenderers.Count; i++) {
					//Set start/end pos
					LineRenderer line = exc.lineRenderers[i];
					Transform other = exc.lineTargets[i];
					if(line != null && other != null) {
						line.SetPosition(0, other.position);
						line.SetPosition(1, exc.pos);
						// As the wave rises, the start color moves from red toward a brightened
						// orange and the end color moves from orange toward red, which gives one
						// pulse every 5 seconds.
						line.SetColors(Color.Lerp(Color.red, baseLineColor * 1.2f, lerp), Color.Lerp(baseLineColor, Color.red, lerp));

						// _Alpha is set on the line's own material instance, so each airport's
						// fade affects only its own lines.
						line.material.SetFloat("_Alpha", exc.alpha);
					}
				}
			}

			//Remove invisible ass
			foreach(var ap in removeAss) {
				// Removes entries whose fade-out finished during the enumeration above.
				airportExclamationStates.Remove(ap);
			}
		}


	}
}
