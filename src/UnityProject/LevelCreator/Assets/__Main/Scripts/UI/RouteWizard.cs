/*
 * Runs a route-building mode for one airplane taken from the inventory: the player taps owned
 * airports on the globe one after another, and on confirm the code creates any missing
 * connections, spawns the airplane at the first airport and gives it every picked airport as a
 * destination. StartWizard snapshots free gate counts into availableGates and builds
 * filteredAirports, and each tap re-checks every airport against the current route and highlights
 * the results. OnGUI draws the prompt balloon, the stack of picked airports, the confirm/cancel
 * buttons and a checklist window that explains why the last tapped airport was accepted or
 * refused. Removal is deferred: RemoveLastAirport starts an animation and the list entry is
 * dropped only when DrawStackedBalloons finishes it. Most calls do nothing unless globeHandler is
 * in the expected state, so it is globeHandler's fade that opens and closes the mode.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class RouteWizard : MonoBehaviour {
    

    /// <summary>
    /// Background for the top prompt balloon; Init draws localized text onto copies of it to build
    /// the three private balloon variants below.
    /// </summary>
    public Texture2D FeedbackBalloon_All;
    private Texture2D FeedbackBalloon_StartFull;
    private Texture2D FeedbackBalloon_FirstFull;
    private Texture2D FeedbackBalloon_NextFull;

	public Texture2D Buttons_Normal;
	public Texture2D Buttons_GrayedOut;
    
	public Texture2D CheckListWindow_BG;
	public Texture2D CheckListWindow_Error;
	public Texture2D CheckListWindow_Okay;
    public Texture2D CheckListWindow_LinkageArrow;

	/// <summary>
	/// The check result shown in the checklist window; a default value has a null airport, and
	/// DrawCheckListWindow treats that as nothing to point at.
	/// </summary>
	private LegitAirport checkListFollowAirport;
	/// <summary>
	/// World point the checklist arrow aims at, normally the tapped airport but the last route
	/// airport when that one has run out of gates.
	/// </summary>
	private Vector3 checkListFollowPos;
    public float CheckListPopSpeed = 2.0f;
    public float CheckListShowMinTime = 2.0f;
    public float CheckListShowMaxTime = 4.0f;
    /// <summary>
    /// Compared with the dot product of camera and airport directions; 0.8 means the window may
    /// close early once the airport is more than about 37 degrees away from the view direction.
    /// </summary>
    public float CheckListDotProductThreshold = 0.8f;
    /// <summary>
    /// fadeInOkay and fadeInError grow checkListLerp to 1 and then switch to idle, idle waits for a
    /// timeout or the camera turning away, and fadeOut shrinks it to 0 and ends in hidden.
    /// </summary>
    public enum CheckListState { hidden, idle, fadeInOkay, fadeInError, fadeOut }
    private CheckListState checkListState = CheckListState.hidden;
    private float checkListLerp;
    /// <summary>
    /// Prebuilt message textures keyed by check result, filled once by PopulateErrorOkayMassages; a
    /// result with no entry is simply not drawn.
    /// </summary>
    private Dictionary<ErrorType, Texture2D> checkListErrorMessages = new Dictionary<ErrorType, Texture2D>();
    private Dictionary<OkayType, Texture2D> checkListOkayMessages = new Dictionary<OkayType, Texture2D>();
    private float checkListStartTime=0f;

	public Texture2D StackBalloonTop;
	public Texture2D StackBalloonMiddle;
	public Texture2D StackBalloonBottom;
	public Texture2D StackBalloonRemove; 
    public Texture2D StackBalloonNewConnection;
    public Texture2D StackBalloonEmpty;
    /// <summary>
    /// Seconds for the add animation; removal runs twice as fast because its step is doubled.
    /// </summary>
    public float StackBalloonAddRemoveTime = 2.5f;
    private Rect removeAirportRect = new Rect();
    /// <summary>
    /// Vertical pixel step between stacked route balloons; TapAirport also uses it to size the
    /// stack's touch area.
    /// </summary>
    private int stackBalloonPosYIncrement = 45;
    private StackBalloonState stackBalloonState = StackBalloonState.idle;
    private float stackBalloonLerp;
	
    /// <summary>
    /// Most airports a route may hold; GetLegitAirports refuses new ones at this count and
    /// DrawStackedBalloons draws empty slots up to it.
    /// </summary>
    public int AirplaneMaxDestinations = 8;

	/// <summary>
	/// These offsets are used as plain top-left GUI coordinates; the button block, for example, is
	/// placed at (GeneralGuiRightOffset, GeneralGuiBottomOffset).
	/// </summary>
	public float GeneralGuiBottomOffset = 40;
	public float GeneralGuiTopOffset = 30;
	public float GeneralGuiLeftOffset = 30;
	public float GeneralGuiRightOffset = 30;

    /// <summary>
    /// Cache of rendered airport key labels so each key's texture is built only once.
    /// </summary>
    private Dictionary<string, Texture2D> airportKeyLabels = new Dictionary<string, Texture2D>();
    /// <summary>
    /// The route in tap order; while a removal animation runs its last entry is still present.
    /// </summary>
    private List<AirportWO> routeAirports = new List<AirportWO>();
	/// <summary>
	/// Bridges touched for the current route, either preview bridges to destroy or existing ones
	/// whose colours must be reset on leaving.
	/// </summary>
	private List<PassengerBridge> visualizers = new List<PassengerBridge>();
    // A dictionary of airport keys can contain available gate count
    // This keeps track of available gates for every airport for speed
    private Dictionary<string, int> availableGates = new Dictionary<string, int>();

    /// <summary>
    /// Gates OnGUI; set by StartWizard and cleared by CancelWizard and ConfirmWizard.
    /// </summary>
    [HideInInspector]
    public bool isEnabled; 
    
    private float guiLastTime;
    /// <summary>
    /// Fixed step added per OnGUI call by every animation here, not the real frame time, so speeds
    /// depend on how often OnGUI runs.
    /// </summary>
    private float guiDeltaTime = 0.1f;

    /// <summary>
    /// Lazily created "New" text texture shared by every new-connection mark in the stack.
    /// </summary>
    private Texture2D newConnectionTex;
    private int newConnectionTexWidth;
    private int newConnectionTexHeight;
    
  
	WorldData worldData;
	InventoryData inventoryData;
	SharedInfoLibrary infoLib;
    private AirplaneSharedInfo selectedAirplaneInfo;
    private GlobeVisualStateHandler globeHandler;
	AirportHighlighter highLighter;

	/// <summary>
	/// Result of the last GetLegitAirports call; TryAddAirport looks up taps in it so the checklist
	/// matches the current highlighting.
	/// </summary>
	List<LegitAirport> filteredAirports;

    /// <summary>
    /// Init needs the populated world, so it runs at once if population is done, otherwise when the
    /// populator raises its event.
    /// </summary>
    void Start () {
        if (AMCore.Instance.worldPopulator.IsComplete)
        {
            Init();
        }
        else
        {
            AMCore.Instance.worldPopulator.OnWorldPopulated += OnWorldPopulated;
        }
	}
    
    void OnWorldPopulated(object sender)
    {
        // Unsubscribes first so Init runs only once even if the event fires again.
        AMCore.Instance.worldPopulator.OnWorldPopulated -= OnWorldPopulated;
        Init();
    }

    /// <summary>
    /// Caches core references and prebuilds all message and balloon textures; it must finish before
    /// StartWizard, which reads globeHandler and worldData.
    /// </summary>
    void Init() {
        worldData = AMCore.Instance.worldData;
        inventoryData = AMCore.Instance.inventoryData;
		infoLib = AMCore.Instance.libraries.sharedInfo;
        globeHandler = (GlobeVisualStateHandler)FindObjectOfType(typeof(GlobeVisualStateHandler));
        
		highLighter = AMCore.Instance.visualizers.airportHighlighter;

		// Uses Dictionary.Add, so a second Init would throw on duplicate keys.
		PopulateErrorOkayMassages();

        List<FlattenTextureData> data = new List<FlattenTextureData>();

        // Each balloon is the background at (0,0) plus centred text at half the width; the
        // flattened texture replaces per-frame text rendering.
        data.Add(new FlattenTextureData(0, 0, FeedbackBalloon_All));
        data.Add(new FlattenTextureData(FeedbackBalloon_All.width / 2, 22,
            DictionaryDeserializer.GetText("SelectStartAirport"),
            Color.white,
            LCFont.Noa,
            LCFontSize._24,
            TextAnchor.MiddleCenter));
    
        // Prompt for an empty route; DrawFeedbackBalloon picks it when no airport is selected yet.
        FeedbackBalloon_StartFull = GRPCore.Instance.textureUtility.FlattenTexture(FeedbackBalloon_All.width, FeedbackBalloon_All.height, data.ToArray(), true, false, true);
    
        data.Clear();

        data.Add(new FlattenTextureData(0, 0, FeedbackBalloon_All));
        data.Add(new FlattenTextureData(FeedbackBalloon_All.width / 2, 18,
            DictionaryDeserializer.GetText("SelectNextDestination"),
            Color.white,
            LCFont.Noa,
            LCFontSize._24,
            TextAnchor.MiddleCenter));
        data.Add(new FlattenTextureData(FeedbackBalloon_All.width / 2, 35,
             DictionaryDeserializer.GetText("OrConfirm"),
            Color.white,
            LCFont.Noa,
            LCFontSize._16,
            TextAnchor.MiddleCenter));

        FeedbackBalloon_NextFull = GRPCore.Instance.textureUtility.FlattenTexture(FeedbackBalloon_All.width, FeedbackBalloon_All.height, data.ToArray(), true, false, true);

        data.Clear();

        data.Add(new FlattenTextureData(0, 0, FeedbackBalloon_All));
        data.Add(new FlattenTextureData(FeedbackBalloon_All.width / 2, 22,
             DictionaryDeserializer.GetText("SelectNextDestination"),
            Color.white,
            LCFont.Noa,
            LCFontSize._24,
            TextAnchor.MiddleCenter));

        FeedbackBalloon_FirstFull = GRPCore.Instance.textureUtility.FlattenTexture(FeedbackBalloon_All.width, FeedbackBalloon_All.height, data.ToArray(), true, false, true);

    }

	/// <summary>
	/// Enters route mode for the given airplane, but only from a fully disabled globe, so a second
	/// call during a fade is ignored.
	/// </summary>
	public void StartWizard(AirplaneSharedInfo airplaneSharedInfo) {

        if (globeHandler.state != GlobeVisualState.disabled) return;

        // Snapshots free gates per airport key; later adds and removes adjust these numbers
        // instead of asking the airports again, and a repeated key would make Add throw.
        availableGates.Clear();
        foreach (AirportWO airport in worldData.airports) {
            availableGates.Add(airport.Key, airport.GetAvailableGates().Length);
        }
        selectedAirplaneInfo = airplaneSharedInfo;
        AMCore.Instance.hudManager.fadeOutScreen();
        AirplanesStateHelper.HideAllPlanes();
        AMCore.Instance.hudManager.showArrow(false);
        AMCore.Instance.visualizers.worldActivityNotifier.HideExclamations();
        AMCore.Instance.worldEvents.manager.ChangeEventVisibility(false);
		AMCore.Instance.worldInputManager.EnableInput();
        isEnabled = true;
        globeHandler.FadeIn();
        GameTime.Pause();
        // The route and bridge list are reset here rather than on cancel, so a cancelled route
        // leaves its entries until the next start.
        routeAirports.Clear();
        ClearUsedVisualizers();  
        
        checkListLerp = 0;
        stackBalloonLerp = 0;
        checkListStartTime = 0.0f;
		// GetLegitAirports returns null while the globe is still disabled, so highlighting is
		// skipped if FadeIn has not changed the state yet.
		filteredAirports = GetLegitAirports();
		if (filteredAirports != null) {
			HighlightFilteredAirports(filteredAirports);
		}

    }

    /// <summary>
    /// Leaves route mode without creating anything; refused while the globe is mid-fade so a fade
    /// is not reversed halfway.
    /// </summary>
    public void CancelWizard() {

        // Accepts the enabled and the disabled state; only the two transition states are refused.
        if (globeHandler.state != GlobeVisualState.transitionIn && globeHandler.state != GlobeVisualState.transitionOut) {
            AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Route manager - Cancel", null);
            isEnabled = false;
            globeHandler.FadeOut();
            GameTime.Resume();
            ClearUsedVisualizers();
            AirplanesStateHelper.ShowAllPlanes();
            selectedAirplaneInfo = null;
            AMCore.Instance.hudManager.showArrow(true);
            AMCore.Instance.visualizers.worldActivityNotifier.ShowExclamations();
            AMCore.Instance.worldEvents.manager.ChangeEventVisibility(true);
            ShowInventory();
        } else {
            if (DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("Can't close. Already in transition.");
        }    
    }

    /// <summary>
    /// Commits the route; expects at least one airport in routeAirports, and the confirm button
    /// only calls it when there are two or more.
    /// </summary>
    public void ConfirmWizard() {

        // Only from a fully shown globe, which also stops a double confirm once FadeOut has begun.
        if (globeHandler.state != GlobeVisualState.enabled) return;

        isEnabled = false;
        globeHandler.FadeOut();
        ClearUsedVisualizers();
        AirplanesStateHelper.ShowAllPlanes();
        GameTime.Resume();

        // Walks consecutive pairs, e.g. route A,B,C checks A→B and B→C, and creates a connection
        // only where the earlier airport has no destination key for the later one.
        for (int i = 1; i < routeAirports.Count; i++) {
            var startAirport = routeAirports[i - 1];
            var endAirport = routeAirports[i];
            if (!startAirport.GetDestinationKeys().Contains(endAirport.Key)) {
                AMCore.Instance.controllers.airports.CreateConnections(startAirport.Key, endAirport.Key, 1);
            }
        }
        // make new airplaneWO
        var newAirplane = AMCore.Instance.controllers.airplanes.CreateNewAirplaneWO(selectedAirplaneInfo.Key);
        // The plane starts at the first route airport, which is also added as its first
        // destination in the loop below.
        newAirplane.CurrentAirportKey = routeAirports[0].Key;

        foreach (var airport in routeAirports) {
            AirplanesStateHelper.AddAirplaneDestination(newAirplane, airport.Key);
        }
        AMCore.Instance.controllers.airplanes.AttachAirplaneComponent(newAirplane);
        // The airplane leaves the inventory only after its world object and component exist.
        AMCore.Instance.inventoryData.RemoveAirplane(selectedAirplaneInfo.Key);
        ScoreManager.Instance.checkRoutes();
        AMCore.Instance.hudManager.showArrow(true);
        AMCore.Instance.visualizers.worldActivityNotifier.ShowExclamations();
        AMCore.Instance.worldEvents.manager.ChangeEventVisibility(true);
        ShowInventory();
        GRPCore.Instance.simpleAudioManager.Play(AEAudioChannel.sharedLayers, "ConfirmAddConnection");
        selectedAirplaneInfo = null;
        routeAirports.Clear();
        AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction, "Appoint plane to route", newAirplane.Key);

    }

    /// <summary>
    /// Entry point for globe taps; ignores taps that land on the stack balloons or the button
    /// block, since those are handled in OnGUI.
    /// </summary>
    public void TapAirport(AirportWO airportWO, Vector2 fingerPos) {

        if (globeHandler.state != GlobeVisualState.enabled) return;

        // Must match the layout in DrawStackedBalloons: e.g. top offset 30 plus a 100 px button
        // gives a stack starting at y 160, 45 × 8 = 360 px tall.
        Vector2 ballonStackPos = new Vector2(GeneralGuiLeftOffset, GeneralGuiTopOffset + Buttons_Normal.height + 30);
        Rect stackBalloonRect = new Rect(ballonStackPos.x, ballonStackPos.y, StackBalloonTop.width, stackBalloonPosYIncrement * AirplaneMaxDestinations);
        // Uses the normal button texture size even when the grayed texture is drawn.
        Rect cancelButtonRect = new Rect(GeneralGuiRightOffset, GeneralGuiBottomOffset, Buttons_Normal.width, Buttons_Normal.height);

        // Invert y position
        fingerPos.y = Screen.height - fingerPos.y;

        // Touch coordinates have y from the bottom while GUI rects have y from the top, hence the
        // inversion above before these tests.
        if (stackBalloonRect.Contains(fingerPos) || cancelButtonRect.Contains(fingerPos)) {
            return;
        }
        TryAddAirport(airportWO);

    }

    /// <summary>
    /// Reopens the airplane inventory bar only when there is still an airplane to show.
    /// </summary>
    private void ShowInventory() {
        if (AMCore.Instance.inventoryData.Airplanes.Count > 0) {
            AMCore.Instance.hudManager.inventoryBar.Open(InventoryBar.InventoryContentType.Airplanes);
        }
    }

    /// <summary>
    /// Preview bridges exist only for this mode and are destroyed; bridges of existing connections
    /// are restored to default colours and unselected.
    /// </summary>
    private void ClearUsedVisualizers() {
        foreach (PassengerBridge visualizer in visualizers) {
            // Destroy temporary bridge
            if (visualizer.isPreview) {
                AMCore.Instance.visualizers.passengerConnections.DestroyBridge(visualizer);
            }
            // Default original bridge
            else {
                visualizer.mainColor = PassengerBridge.defaultMainColor;
                visualizer.isSelectedColor = PassengerBridge.defaultIsSelectedColor;
                visualizer.pulseColor = PassengerBridge.defaultPulseColor;
                visualizer.isSelected = false;
                visualizer.StopPulsing();
            }
        }
        visualizers.Clear();
    }

	/// <summary>
	/// Checks the airport against filteredAirports, adds it if it passed, then refreshes checks and
	/// highlights since every rule depends on the route's last airport; always opens the checklist
	/// window.
	/// </summary>
	public bool TryAddAirport(AirportWO airport) {
        // Taps during a fade are rejected before the lookup, since filteredAirports may be null
        // then.
        if (airport == null || globeHandler.state != GlobeVisualState.enabled) return false;

        // By using the list that was set up at the wizard start,
        // then the same list is used for the highlighted airports and checkList
        LegitAirport legitAirport = filteredAirports.Find(item=>item.airport == airport);

		Vector3 arrowPos = Vector3.zero;

		// Find on a struct list returns a default LegitAirport when nothing matches, so a null
		// airport means the tap was not in the list.
		if (legitAirport.airport == null) {
			if (DebugMaster.LOGS_LEVEL >= 1) Debug.LogError("WTF? filteredAirports does not contain this tapped airport!");
			return false;
		}


        // isLegit was computed before this tap, so the add relies on the route not having changed
        // since the last refresh.
        if (legitAirport.isLegit)
        {
          AddAirportToRoute(airport);
          // Recomputed after the add so the new last airport drives the range and gate checks.
          filteredAirports = GetLegitAirports();
		  if (filteredAirports != null) {
			  HighlightFilteredAirports(filteredAirports);
		  }
          AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction, "Routewizard - Added airport", airport.Key);
        }
        else   {
            GRPCore.Instance.simpleAudioManager.Play(AEAudioChannel.sharedLayers, "DenyOrErrorSound");
            // When the departure side is out of gates the arrow points at the last route airport
            // instead of the tapped one.
            if (legitAirport.negativeFeedback.Contains(ErrorType.noFreeGatesLastAdded))
            {
                arrowPos = routeAirports[routeAirports.Count - 1].WorldPosition;
            }
            AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction, "Routewizard - Could not add airport", airport.Key);
        }

		// arrowPos stays Vector3.zero unless set above; ShowChecklistWindow reads zero as "use the
		// tapped airport".
		ShowChecklistWindow(legitAirport, arrowPos);
		return legitAirport.isLegit;

	}

	/// <summary>
	/// Builds one check result per live airport against the current route; returns null when world
	/// data is missing or the globe is disabled.
	/// </summary>
	public List<LegitAirport> GetLegitAirports() {

        // The disabled state check keeps these checks from running outside route mode.
        if (AMCore.Instance.worldData == null || globeHandler.state == GlobeVisualState.disabled) return null;

		List<AirportWO> allAirports = AMCore.Instance.worldData.airports;
        if (allAirports == null) return null;

        int numAirports = allAirports.Count;

		// Indexed like allAirports so order is kept; skipped slots stay default with a null
		// airport and are dropped at the end.
		LegitAirport[] filter = new LegitAirport[numAirports];
		// Range and gate checks compare against the last route airport; with an empty route they
		// are skipped, so any owned, working airport can start.
		var lastAirport = routeAirports.Count > 0 ? routeAirports[routeAirports.Count - 1] : null;

        // Find reasons why airport could not be added
        for (int a = numAirports; --a > -1; ) {
            // The loop runs a from numAirports-1 down to 0.
            var airport = allAirports[a];
			if (airport == null || airport.isDisposed) {
				continue;
			}
			List<OkayType> positiveFeedback = new List<OkayType>();
			List<ErrorType> negativeFeedback = new List<ErrorType>();

            // These first checks are exclusive and ordered: a disabled airport reports only
            // outOfOrder, and a full route reports only maxDestinationsReached even for unowned
            // airports.
            if (airport.IsDisabled) {
                negativeFeedback.Add(ErrorType.outOfOrder);
            } else if (routeAirports.Count >= AirplaneMaxDestinations ) { 
                negativeFeedback.Add(ErrorType.maxDestinationsReached);           
            }
            else if (!airport.Owned) {
				negativeFeedback.Add(ErrorType.unOwned);                
			}
            else {
				// Owned airports always get this positive line, even if later checks fail.
				positiveFeedback.Add(OkayType.owned);
				if (routeAirports.Contains(airport)) {
					negativeFeedback.Add(ErrorType.alreadyAdded);
				}
				else if (lastAirport != null) {
					// Distance class between this airport and the last one must not exceed the
					// plane's range class; with no selected plane it counts as out of range.
					var distanceClass = GlobeHelper.CalcDistanceClassification(airport, lastAirport);
					if (selectedAirplaneInfo == null) {
						negativeFeedback.Add(ErrorType.outOfrange);
					}
					else if (distanceClass > selectedAirplaneInfo.RangeClass) {
						negativeFeedback.Add(ErrorType.outOfrange);
					} else {
						positiveFeedback.Add(OkayType.inRange);
					}
				}
				// Infrastructure checks also run for airports already in the route, which can add
				// errors on top of alreadyAdded.
				if (airport.Terminals.Count == 0) {
					negativeFeedback.Add(ErrorType.noTerminals);
				} else if (airport.Entities.Find(entity=>entity.mySharedInfo.EntityFunction == AirportEntityFunction.runway) == null) {
					negativeFeedback.Add(ErrorType.noRunway);
				}
				else {
					// Counts all gates in every terminal; the free-gate test below uses the
					// availableGates snapshot instead.
					int gateCount = 0;
					foreach (var terminal in airport.Terminals) {
						gateCount += terminal.Gates.Count;
					}
					if (gateCount == 0) {
						negativeFeedback.Add(ErrorType.noGates);
					}
					else if (lastAirport != null) {
                        // An existing connection needs no new gates, so it passes without checking
                        // availableGates; otherwise the departure airport is checked before the
                        // destination.
                        if (lastAirport.Connections.Find(item => item.DestinationKey == airport.Key) != null)
                        {
                            positiveFeedback.Add(OkayType.alreadyConnected);
                        }
                        else if (availableGates[lastAirport.Key] <= 0)
                        {
                            negativeFeedback.Add(ErrorType.noFreeGatesLastAdded);                            
                        }
                        else if (availableGates[airport.Key] <= 0)
                        {
                            negativeFeedback.Add(ErrorType.noFreeGatesSelected);                            
                        }
                        else
                        {
                            positiveFeedback.Add(OkayType.gateFree);
                        }
					} else {			
						positiveFeedback.Add(OkayType.gateFree);
					}
				}	
				// Every required building type must be present at least once; e.g. two required
				// types with only one found gives match 1 and a needsEntity error.
				if (selectedAirplaneInfo.requiredBuildingTypes.Count > 0) {
					var entities = airport.GetAllAirportEntities();
					int match = 0;
					foreach (var requiredType in selectedAirplaneInfo.requiredBuildingTypes) {
						if (entities.Find(item=>item.myData.airportEntityType == requiredType) != null) {
							match++;
						}
					}
					if (match != selectedAirplaneInfo.requiredBuildingTypes.Count) {
						negativeFeedback.Add(ErrorType.needsEntity);                    
					}
					else {
						positiveFeedback.Add(OkayType.hasEntity);   
					}
				}
			}

			// An airport is legit only with an empty error list; positive lines do not offset
			// errors.
			filter[a] = new LegitAirport
			{
			    airport = airport,
			    positiveFeedback = positiveFeedback,
			    negativeFeedback = negativeFeedback,
			    isLegit = negativeFeedback.Count == 0,
			};
		}

		// Drops the slots left default by skipped null or disposed airports.
		return new List<LegitAirport>(filter).FindAll(item => item.airport != null);
	}

	/// <summary>
	/// Splits airports into four colour groups: unowned, owned passable, owned failing, and already
	/// in the route.
	/// </summary>
	private void HighlightFilteredAirports(List<LegitAirport> filteredAirports) {

		// Unowned airports fall only in this group, since both coloured groups below require
		// ownership.
		List<LegitAirport> grayed = filteredAirports.FindAll(item=>item.airport.Owned == false);
		List<LegitAirport> legit = filteredAirports.FindAll(item => item.airport.Owned && item.isLegit && routeAirports.Contains(item.airport) == false);
		List<LegitAirport> redlit = filteredAirports.FindAll(item => item.airport.Owned && item.isLegit == false && routeAirports.Contains(item.airport) == false);
		List<LegitAirport> selected = filteredAirports.FindAll(item => routeAirports.Contains(item.airport));

		highLighter.HighlightAirports(LegitListToAirports(grayed), new Color(.35f, .1f, .1f), .65f);
		highLighter.HighlightAirports(LegitListToAirports(legit), Color.green, 1f);
		highLighter.HighlightAirports(LegitListToAirports(redlit), Color.red, .85f);
		highLighter.HighlightAirports(LegitListToAirports(selected), Color.cyan, .65f);
	
	}

	/// <summary>
	/// Copies the airports out of the results into an array in the same order.
	/// </summary>
	private AirportWO[] LegitListToAirports(List<LegitAirport> legitList) {
		AirportWO[] objs = new AirportWO[legitList.Count];
        int c = legitList.Count;
        while (--c > - 1) { objs[c] = legitList[c].airport; }
        return objs;
	}

    /// <summary>
    /// Draws every overlay while active; later draws appear on top, so the checklist window covers
    /// the rest.
    /// </summary>
    void OnGUI() {

        if (!isEnabled) return;

        float time = Time.realtimeSinceStartup;
        guiLastTime = time;

        // Each helper takes its opacity from globeHandler.transitionLerp, so the whole overlay
        // fades with the globe.
        DrawFeedbackBalloon();
        DrawStackedBalloons();
        DrawMainButtons();
        DrawCheckListWindow();    
       
    }

    /// <summary>
    /// Chooses the prompt by route length: none selected, one selected, or two or more, when
    /// confirming becomes possible.
    /// </summary>
    private void DrawFeedbackBalloon()
    {
        Texture2D fullBalloon = FeedbackBalloon_NextFull;
        if (routeAirports.Count == 0)
        {
            fullBalloon = FeedbackBalloon_StartFull;
        } else if (routeAirports.Count == 1)
        {
            fullBalloon = FeedbackBalloon_FirstFull;
        }
        // Sets GUI.color with no reset; the next Draw call sets its own colour.
        GUI.color = new Color(1, 1, 1, globeHandler.transitionLerp);
        GUI.DrawTexture(new Rect(Screen.width / 2f - fullBalloon.width / 2,
            GeneralGuiTopOffset,
            fullBalloon.width,
            fullBalloon.height), fullBalloon); 
    }

    /// <summary>
    /// Draws the confirm/cancel block and handles its clicks; it is scaled and faded in from its
    /// centre.
    /// </summary>
    private void DrawMainButtons()
    {

		// Doubling the transition value makes the buttons reach full size halfway through the
		// globe fade, e.g. transitionLerp 0.5 already gives 1.
		float clampedLerp = MathHelper.EaseInOutQ(Mathf.Clamp01(globeHandler.transitionLerp * 2), 0, 1);

        if (clampedLerp > 0) {

            // Confirm needs at least two airports, i.e. one leg.
            bool buttonsAreGrayedOut = routeAirports.Count < 2;
            Texture2D btnTex = buttonsAreGrayedOut ? Buttons_GrayedOut : Buttons_Normal;
            Rect btnRect = new Rect(GeneralGuiRightOffset,
                GeneralGuiBottomOffset, btnTex.width,
                btnTex.height);

            // ScaleAroundPivot changes GUI.matrix, so it is saved here and restored right after
            // drawing.
            Matrix4x4 guiMatrix = GUI.matrix;
            GUIUtility.ScaleAroundPivot(new Vector2(clampedLerp, clampedLerp), new Vector2(btnRect.x + btnRect.width / 2, btnRect.y + btnRect.height / 2));
            
            GUI.color = new Color(1, 1, 1, clampedLerp);
            GUI.DrawTexture(btnRect, btnTex);

            // Restore matrix
            GUI.matrix = guiMatrix;

            // Check if clicked
            if (Input.GetMouseButtonDown(0)) {
                // Convert Unity to Windows axis
                Vector2 fingerPos = (Vector2)Input.mousePosition;
                fingerPos.y = Screen.height - fingerPos.y;
                    
                // Hit areas are fixed 64×64 squares inside the button texture, confirm on the
                // right at x+80 and cancel on the left at x+4.
                Rect confirmRect = new Rect(btnRect.x + 80, btnRect.y + 4, 64, 64);
                Rect cancelRect= new Rect(btnRect.x + 4, btnRect.y + 4, 64, 64);
                    
                // Mouse state is read directly, so a click counts in every OnGUI call of that
                // frame.
                if (confirmRect.Contains(fingerPos)) {
                    if (!buttonsAreGrayedOut) { 
                        AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Route manager - Confirm", "Ok"); 
                        ConfirmWizard();
                    }
                    else {
                        AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Route manager - Confirm", "No route"); 
                    }
                } else if (cancelRect.Contains(fingerPos)) {                  
						CancelWizard();
                }
            }
        }
    }


    /// <summary>
    /// Appends the airport, charges a gate on both ends when the new leg has no existing
    /// connection, shows its bridge and starts the add animation; refuses duplicates.
    /// </summary>
    public bool AddAirportToRoute(AirportWO airport) {

        if (routeAirports.Contains(airport)) {
            GRPCore.Instance.simpleAudioManager.Play(AEAudioChannel.sharedLayers, "DenyOrErrorSound");
            return false;
        }

        // Restarts the slide-in of the new bottom balloon from 0.
        stackBalloonLerp = 0;
        stackBalloonState = StackBalloonState.addLast;

        routeAirports.Add(airport);

        // A leg exists only from the second airport on; the first airport adds no bridge and
        // spends no gate.
        if (routeAirports.Count > 1) {
            AirportWO airportA = routeAirports[routeAirports.Count - 2];
            AirportWO airportB = routeAirports[routeAirports.Count - 1];
            // Gates are spent only for a connection that would be new; RemoveLastAirport refunds
            // under the same test.
            if (airportA.Connections.Find(item => item.DestinationKey == airportB.Key) == null) {
                availableGates[airportA.Key]--;
                availableGates[airportB.Key]--;
            }
            
			// True when airportA already has a connection to airportB; its negation is passed to
			// GetBridge and pulsing happens only when it is false.
			bool isNewConnection = CheckIfNewConnection(airportA.Key, airportB.Key);
			var bridge = AMCore.Instance.visualizers.passengerConnections.GetBridge(airportA.Key, airportB.Key, !isNewConnection, true);
			bridge.Init();
			bridge.mainColor = PassengerBridge.defaultMainColor;
			bridge.isSelectedColor = PassengerBridge.defaultIsSelectedColorNewRoute;
			bridge.isSelected = true;

			// Legs without an existing connection pulse green for attention.
			if (!isNewConnection) {
				bridge.StartPulsing(5, Color.green);
			}
			bridge.Show();
			visualizers.Add(bridge);
        }
        GRPCore.Instance.simpleAudioManager.Play(AEAudioChannel.sharedLayers, "ClickAddDestination");
        return true;
    }

    /// <summary>
    /// Starts removing the last airport; the entry stays in the route until the remove animation
    /// completes and OnRemoveLastItemComplete drops it.
    /// </summary>
    public bool RemoveLastAirport() {

        if (routeAirports.Count == 0) {
            AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Route manager - Remove airport", "Denied");
            GRPCore.Instance.simpleAudioManager.Play(AEAudioChannel.sharedLayers, "DenyOrErrorSound");
            return false;
        }

        AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Route manager - Remove airport", "Ok");
        GRPCore.Instance.simpleAudioManager.Play(AEAudioChannel.sharedLayers, "ClickRemoveDestination");
        // Animation runs from 1 down to 0, the reverse of adding.
        stackBalloonLerp = 1;
        stackBalloonState = StackBalloonState.removeLast;

        // Only removing a second or later airport undoes a leg; the first airport has no gate cost
        // or bridge.
        if (routeAirports.Count > 1) {
            AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction, "Routewizard - Removed airport", routeAirports[routeAirports.Count - 1].Key);
            string airportA = routeAirports[routeAirports.Count - 2].Key;
            string airportB = routeAirports[routeAirports.Count - 1].Key;
            // Refunds the gates that AddAirportToRoute spent for a leg with no existing
            // connection.
            if (routeAirports[routeAirports.Count - 2].Connections.Find(item => item.DestinationKey == airportB) == null) {
                availableGates[airportA]++;
                availableGates[airportB]++;
            }
			// Without an existing connection the bridge is hidden; an existing one has its default
			// colours restored and leaves the visualizer list.
			bool isNewConnection = CheckIfNewConnection(airportA, airportB);			
			var bridge = AMCore.Instance.visualizers.passengerConnections.GetBridge(airportA, airportB, !isNewConnection, true);
            if (!isNewConnection)
            {
                bridge.Hide();
            }
            else
            {
                bridge.mainColor = PassengerBridge.defaultMainColor;
                bridge.isSelectedColor = PassengerBridge.defaultIsSelectedColor;
                bridge.pulseColor = PassengerBridge.defaultPulseColor;
                bridge.isSelected = false;
                bridge.StopPulsing();
                visualizers.Remove(bridge);
            }
        }
        // The checklist may describe an airport whose result no longer holds, so it is faded out.
        if (checkListState != CheckListState.hidden) checkListState = CheckListState.fadeOut;
        return true;
    }

    /// <summary>
    /// True when the airport keyed airportA has a connection whose destination is airportB; false
    /// when either is missing.
    /// </summary>
    private bool CheckIfNewConnection(string airportA, string airportB)
    {        
        return AMCore.Instance.worldData.airports.Find(airportItem => airportItem.Key == airportA && airportItem.Connections.Find(connDataItem => connDataItem.DestinationKey == airportB) != null) != null;        
    }


    /// <summary>
    /// Called by DrawStackedBalloons when the remove animation reaches 0; drops the entry and
    /// refreshes checks since the last airport changed.
    /// </summary>
    private void OnRemoveLastItemComplete() {
        if (routeAirports.Count == 0){
            if (DebugMaster.LOGS_LEVEL >= 1) Debug.LogError("No airports found in this route, which should be impossible...");
            return;    
        }
        // Removing here rather than in RemoveLastAirport lets the balloon keep drawing its key
        // during the slide-out.
        routeAirports.RemoveAt(routeAirports.Count-1);
		filteredAirports = GetLegitAirports();
		if (filteredAirports != null) {
			HighlightFilteredAirports(filteredAirports);
		}
    }

    /// <summary>
    /// Returns a 128×64 texture with the key in white text, built on first use and cached in
    /// airportKeyLabels.
    /// </summary>
    private Texture2D GetAirportKeyLabel(string AirportKey) {

        Texture2D tex = null;

        if (!airportKeyLabels.ContainsKey(AirportKey)) {
            // create label

            var fdata = new FlattenTextureData(0, 3,
                 AirportKey,
                Color.white,
                LCFont.Verdana,
                LCFontSize._32,
                TextAnchor.UpperLeft);

            // Rendered once per key; the cache is never cleared, so labels persist across wizard
            // runs.
            tex = GRPCore.Instance.textureUtility.FlattenTexture(128, 64, new FlattenTextureData[]{fdata}, true, false, true);

            airportKeyLabels.Add(AirportKey, tex);

        }
        else {
            tex = airportKeyLabels[AirportKey];
        }

        return tex;

    }

    /// <summary>
    /// Draws one balloon per route airport top-down, animates the last one, draws the remove button
    /// and then empty slots up to AirplaneMaxDestinations.
    /// </summary>
    public void DrawStackedBalloons()
    {
        // Same origin TapAirport uses for its blocked area.
        Vector2 ballonStackPos = new Vector2(GeneralGuiLeftOffset, GeneralGuiTopOffset + Buttons_Normal.height + 30);

        // Needs to be defined outise of for loop for remove button use
        Rect ballonRect = new Rect();

        // ballonRect is reassigned each pass, so after the loop it holds the last balloon's rect
        // where the remove button goes.
        for (int i = 0; i < routeAirports.Count; i++) {

			// Select balloon top, middle or bottom
				Texture2D balloonTex = StackBalloonMiddle;
				// The rect is sized from the middle texture even when top or bottom is drawn.
				ballonRect = new Rect(ballonStackPos.x, ballonStackPos.y, balloonTex.width, balloonTex.height);
				
				// Iniitally fade in from top
				GUI.color = new Color(1, 1, 1, globeHandler.transitionLerp);
				// The first balloon is always the top piece, so a one-airport route shows only the
				// top piece.
				if (i == 0) {
					balloonTex = StackBalloonTop;
				}
				else if (i == routeAirports.Count - 1) {
					balloonTex = StackBalloonBottom;
				}
				// Add backgrounds and remove background balloon overlay
				if (i == routeAirports.Count - 1) {
					// Only the last balloon animates; it slides between the screen bottom and its
					// slot, tinted from transparent green on add or red on remove to white.
					if (stackBalloonState == StackBalloonState.addLast) {
                        // With guiDeltaTime 0.1 and 2.5 s this adds 0.04 per call, so about 25
                        // OnGUI calls to finish.
                        stackBalloonLerp += guiDeltaTime / StackBalloonAddRemoveTime;
						// Animation balloon overlay add 
						if (stackBalloonLerp > 1) {
							stackBalloonLerp = 1;
						stackBalloonState = StackBalloonState.idle;
						}				                
						GUI.color = Color.Lerp(new Color(0, 1, 0, 0), Color.white, globeHandler.transitionLerp * MathHelper.EaseOutQ(stackBalloonLerp, 0, 1));
						ballonRect.y = Mathf.Lerp(Screen.height, ballonStackPos.y, stackBalloonLerp);
					} 
					else if (stackBalloonState == StackBalloonState.removeLast) {
                        // Doubled step: 0.08 per call, so from 1 it goes below 0 after 13 calls.
                        stackBalloonLerp -= guiDeltaTime / StackBalloonAddRemoveTime * 2;
						// Animation balloon overlay remove
						if (stackBalloonLerp < 0) {
							stackBalloonLerp = 0;
							stackBalloonState = StackBalloonState.idle;
							// Returns right away because the list just shrank; this call skips the
							// remaining balloons, the remove button and the empty slots.
							OnRemoveLastItemComplete();
							return;
						}			                
						GUI.color = Color.Lerp(new Color(1, 0, 0, 0), Color.white, globeHandler.transitionLerp * MathHelper.EaseOutQ(stackBalloonLerp, 0, 1));
						ballonRect.y = Mathf.Lerp(Screen.height, ballonStackPos.y, stackBalloonLerp);
					}
					else
						ballonRect.y = ballonStackPos.y;
				}	else
					ballonRect.y = ballonStackPos.y;
				
				// Connection mark
				if (i < routeAirports.Count - 1)	{
					// The leg into the animating last balloon gets its mark only once the
					// animation is idle.
					if (i < routeAirports.Count - 2 || stackBalloonState == StackBalloonState.idle) {                     
                        // The "New" mark shows on legs whose earlier airport has no connection yet
                        // to the next one.
                        if( routeAirports[i].Connections.Find(item=>item.DestinationKey == routeAirports[i + 1].Key) == null) { 
		                    int width;
		                    int height;
		                    // Text is rendered once and its size kept in the two fields for later
		                    // calls.
		                    if (newConnectionTex == null) {
		                        newConnectionTex = GRPCore.Instance.textureUtility.TextToTexture2D(DictionaryDeserializer.GetText("New"), out newConnectionTexWidth, out newConnectionTexHeight, ColorHelper.HexToColor("#ffffff"), LCFontSize._16,  LCFont.Noa);
		                    }
		                    width = newConnectionTexWidth;
		                    height = newConnectionTexHeight;
		                    Texture2D newText = newConnectionTex;
                            Rect newBalloonRect = new Rect(ballonRect.x + 10,
						        ballonRect.y + 14,
						        StackBalloonNewConnection.width + 10,
						        StackBalloonNewConnection.height);
			                GUI.DrawTexture(newBalloonRect, StackBalloonNewConnection);  
                            
                            Rect textRect = new Rect(newBalloonRect.x + newBalloonRect.width - 17 - width / 2,
                                newBalloonRect.y,
                                width,
                                height);

                            GUI.DrawTexture(textRect, newText);
                        }
					}
				}
				
				//  Draw balloon body
				GUI.DrawTexture(ballonRect, balloonTex);
				
				Texture2D airportKeyTex = GetAirportKeyLabel(routeAirports[i].Key);
				GUI.DrawTexture(new Rect(ballonRect.x + 76 - airportKeyTex.width / 2, ballonRect.y + 40 - airportKeyTex.height / 2,
					airportKeyTex.width, airportKeyTex.height), airportKeyTex);
				
				ballonStackPos.y += stackBalloonPosYIncrement;
	
		}
		
		// Only draw if there are balloons stacked
		if (routeAirports.Count > 0) {
			// The only interactive element in the stack, anchored to the last balloon's rect.
			removeAirportRect = new Rect(ballonRect.x + 70,
			ballonRect.y + 10,
			StackBalloonRemove.width,
			StackBalloonRemove.height);
			
			// Only button enabled, rest is visual feedback only
			GUI.DrawTexture(removeAirportRect, StackBalloonRemove);  
			
	     
		    
            // Remove last airport button
		    if (Input.GetMouseButtonDown(0)) {
                // Convert Unity to Windows axis
				Vector2 fingerPos = (Vector2)Input.mousePosition;
                fingerPos.y = Screen.height - fingerPos.y;

                // Clicking during a running remove starts another removal of the same
                // still-present last entry.
                if (removeAirportRect.Contains(fingerPos)) {
					RemoveLastAirport();
				}
			}
		}

        // Draw remaining empty balloons
        for (int i = routeAirports.Count; i < AirplaneMaxDestinations; i++)
        {
            // Empty slots continue below the last airport.
            ballonRect = new Rect(ballonStackPos.x, ballonStackPos.y, StackBalloonEmpty.width, StackBalloonEmpty.height);
            GUI.DrawTexture(ballonRect, StackBalloonEmpty);
            ballonStackPos.y += stackBalloonPosYIncrement;
        }


    }

	/// <summary>
	/// Records the result and the point to aim at, then starts the pop-in animation for an accepted
	/// or refused airport.
	/// </summary>
	private void ShowChecklistWindow(LegitAirport followAirport, Vector3 aimArrowPos) {
        checkListFollowAirport = followAirport;             
        // Vector3.zero means no override, so the tapped airport's own position is used.
        checkListFollowPos = (aimArrowPos != Vector3.zero) ? aimArrowPos : followAirport.airport.WorldPosition;           
        checkListStartTime = Time.realtimeSinceStartup;
        // An accepted result keeps the current checkListLerp and only grows it; a refusal resets
        // to 0 so the bounce plays in full.
        if ( checkListFollowAirport.isLegit ) {
            checkListState = CheckListState.fadeInOkay;
        } else {
            checkListLerp = 0;
            checkListState = CheckListState.fadeInError;
        }       
    }

	/// <summary>
	/// Builds one message texture per result type; the keys here decide which lines the checklist
	/// can show.
	/// </summary>
	private void PopulateErrorOkayMassages() {

        checkListErrorMessages.Add(ErrorType.unOwned, CreateErrorOkayLabel(DictionaryDeserializer.GetText("DoNotOwnAirport"), CheckListWindow_Error));
        checkListErrorMessages.Add(ErrorType.alreadyAdded, CreateErrorOkayLabel(DictionaryDeserializer.GetText("AirportAlreadyAdded"), CheckListWindow_Error));
        checkListErrorMessages.Add(ErrorType.noRunway, CreateErrorOkayLabel(DictionaryDeserializer.GetText("NoRunways"), CheckListWindow_Error));
        checkListErrorMessages.Add(ErrorType.noTerminals, CreateErrorOkayLabel(DictionaryDeserializer.GetText("NoTerminals"), CheckListWindow_Error));
        checkListErrorMessages.Add(ErrorType.noGates, CreateErrorOkayLabel(DictionaryDeserializer.GetText("NoGates"), CheckListWindow_Error));
        checkListErrorMessages.Add(ErrorType.noFreeGatesSelected, CreateErrorOkayLabel(DictionaryDeserializer.GetText("DestinationOutOfGates"), CheckListWindow_Error));
        checkListErrorMessages.Add(ErrorType.noFreeGatesLastAdded, CreateErrorOkayLabel(DictionaryDeserializer.GetText("DepartureOutOfGates"), CheckListWindow_Error));
        checkListErrorMessages.Add(ErrorType.outOfrange, CreateErrorOkayLabel(DictionaryDeserializer.GetText("OutOfRange"), CheckListWindow_Error));
        checkListErrorMessages.Add(ErrorType.needsEntity, CreateErrorOkayLabel(DictionaryDeserializer.GetText("BuildingRequired"), CheckListWindow_Error));
        checkListErrorMessages.Add(ErrorType.maxDestinationsReached, CreateErrorOkayLabel(DictionaryDeserializer.GetText("MaxAirportsAdded"), CheckListWindow_Error));
        checkListErrorMessages.Add(ErrorType.outOfOrder, CreateErrorOkayLabel(DictionaryDeserializer.GetText("OutOfOrder"), CheckListWindow_Error));
		
        checkListOkayMessages.Add(OkayType.owned, CreateErrorOkayLabel(DictionaryDeserializer.GetText("OwnedByYou"), CheckListWindow_Okay));
        checkListOkayMessages.Add(OkayType.gateFree, CreateErrorOkayLabel(DictionaryDeserializer.GetText("GateAvailable"), CheckListWindow_Okay));
        checkListOkayMessages.Add(OkayType.alreadyConnected, CreateErrorOkayLabel(DictionaryDeserializer.GetText("ConnectionCreated"), CheckListWindow_Okay));
        checkListOkayMessages.Add(OkayType.inRange, CreateErrorOkayLabel(DictionaryDeserializer.GetText("InRange"), CheckListWindow_Okay));
        checkListOkayMessages.Add(OkayType.hasEntity, CreateErrorOkayLabel(DictionaryDeserializer.GetText("RequiredBuildingFound"), CheckListWindow_Okay));

    }




    /// <summary>
    /// Combines the given background with text at (38,27), anchored lower left, into one texture of
    /// the background's size.
    /// </summary>
    private Texture2D CreateErrorOkayLabel(string text, Texture2D bg)
    {
        FlattenTextureData[] combo = new FlattenTextureData[2];

        combo[0] = new FlattenTextureData(0,0,bg);
        // The lower-left anchor keeps the text baseline fixed whatever the string length.
        combo[1] = new FlattenTextureData(38,27, 
            text,
            Color.white,
            LCFont.Verdana,
            LCFontSize._24,
            TextAnchor.LowerLeft);

        // The second flag differs from the balloon and label calls; its meaning is set by
        // FlattenTexture.
        return GRPCore.Instance.textureUtility.FlattenTexture(bg.width, bg.height, combo, true, true, true);
        
    }

    /// <summary>
    /// Advances the checklist state machine one step and, unless hidden, draws the arrow to the
    /// airport and the window with its messages.
    /// </summary>
    private void DrawCheckListWindow() {
        float windowLerp = globeHandler.transitionLerp;
        Color guiColor = Color.white;

        // Convert world pos of airport to screen coords
        Vector2 airportScreenPos = new Vector2(0, 0);
        // Projected each call so the arrow follows the airport as the globe turns; stays (0,0)
        // with no airport, which suppresses the arrow.
        if (checkListFollowAirport.airport != null) {
            airportScreenPos = Camera.main.WorldToScreenPoint(checkListFollowPos);
            // Remap to system gui axis (0,0 upperleft)
            airportScreenPos.y = Screen.height - airportScreenPos.y;
        }


        // Handle state
        switch (checkListState) {
            // Grows by 0.2 per call with default speed, so about 5 calls to idle, tinting from
            // transparent green to white.
            case CheckListState.fadeInOkay:
                checkListLerp += guiDeltaTime * CheckListPopSpeed;
                if (checkListLerp > 1) {
                    checkListLerp = 1;
                    checkListState = CheckListState.idle;
                }
                guiColor = Color.Lerp(new Color(0, 1, 0, 0), Color.white, checkListLerp);
                break;
            // The bounce scales only the window size; on the last step the colour stays white and
            // no bounce applies.
            case CheckListState.fadeInError:
                checkListLerp += guiDeltaTime * CheckListPopSpeed;
                if (checkListLerp > 1) {
                    checkListLerp = 1;
                    checkListState = CheckListState.idle;
                } else {
                    // Multiplies the globe's transition value, so the bounce never enlarges a
                    // window that is still fading in.
                    windowLerp *= MathHelper.LerpBounce(checkListLerp, 2, false, false);
                    guiColor = Color.Lerp(new Color(1, 0, 0, 0), Color.white, checkListLerp);
                }
                break;
            // Both positions are normalized as directions from the world origin, so the dot
            // product measures how far the airport is from the view direction.
            case CheckListState.idle:
                if (checkListFollowAirport.airport != null) {
                    var dir = Camera.main.transform.position.normalized;
                    var aimDir = checkListFollowAirport.airport.WorldPosition.normalized;
                    float t = Time.realtimeSinceStartup - checkListStartTime;
                    // After CheckListShowMaxTime the window closes anyway; between min and max it
                    // closes only once the airport leaves the view direction.
                    if ( t > CheckListShowMaxTime )
                    {
                        checkListState = CheckListState.fadeOut;
                    } else 
                    if (t > CheckListShowMinTime && Vector3.Dot(dir, aimDir) < CheckListDotProductThreshold) {
                        checkListState = CheckListState.fadeOut;
                    }
                }

                break;
            // Shrinks by the same step as fade-in and hides at 0; only the alpha fades, with no
            // tint.
            case CheckListState.fadeOut:
                checkListLerp -= guiDeltaTime * CheckListPopSpeed;
                if (checkListLerp < 0) {
                    checkListLerp = 0;
                    checkListState = CheckListState.hidden;
                }

                // Reverse colors
                guiColor = Color.Lerp(new Color(1, 1, 1, 0), Color.white, checkListLerp);
                break;
        }

        // Skips drawing when hidden or fully transparent or zero-sized, e.g. while the globe has
        // not started its fade.
        if (checkListState != CheckListState.hidden && windowLerp>0 && guiColor.a>0) {

            GUI.color = guiColor;

           
            Vector2 offset = new Vector2(3, 26);
            

            var guiStash = GUI.matrix;

            

            // The window sits at the bottom left, its bottom edge GeneralGuiBottomOffset above the
            // screen bottom.
            Rect windowRect = new Rect(GeneralGuiLeftOffset, Screen.height - GeneralGuiBottomOffset - CheckListWindow_BG.height, CheckListWindow_BG.width, CheckListWindow_BG.height);
            Vector2 windowPivot = new Vector2(windowRect.x + windowRect.width / 2, windowRect.y + windowRect.height / 2);

            if (airportScreenPos != Vector2.zero) {
                // The arrow starts at the window centre when small and moves to a fixed point near
                // its top edge as windowLerp reaches 1, green for accepted and red for refused.
                DrawLinkageArrow(Vector2.Lerp(windowPivot, new Vector2(windowRect.x + 352, windowRect.y + 6), windowLerp), airportScreenPos, checkListFollowAirport.isLegit ? new Color(0, 1, 0, windowLerp) : new Color(1, 0, 0, windowLerp));
            }

            // Reset before scaling so the window is scaled around its own centre.
            GUI.matrix = guiStash; // Restore matrix; DrawLinkageArrow uses it
            GUIUtility.ScaleAroundPivot(new Vector2(windowLerp, windowLerp), windowPivot);
            GUI.DrawTexture(windowRect, CheckListWindow_BG);

            // Positive lines are listed first, then errors, each below the last with a 4 px gap
            // starting 26 px below the window top.
            int Marge = 4;
            
            // Draw messages
            foreach (OkayType okType in checkListFollowAirport.positiveFeedback)
            {
                if (checkListOkayMessages.ContainsKey(okType))
                {
                    Texture2D tex = checkListOkayMessages[okType];
                    GUI.DrawTexture(new Rect(windowRect.x + offset.x, windowRect.y + offset.y, tex.width, tex.height), tex);
                    offset.y += tex.height + Marge;
                }
            }
            // Draw error messages
            foreach (ErrorType errType in checkListFollowAirport.negativeFeedback)
            {
                if (checkListErrorMessages.ContainsKey(errType))
                {
                    Texture2D tex = checkListErrorMessages[errType];
                    GUI.DrawTexture(new Rect(windowRect.x + offset.x, windowRect.y + offset.y, tex.width, tex.height), tex);
                    offset.y += tex.height + Marge;
                }
            }            

            // Restore matrix
            GUI.matrix = guiStash;
        }

    }

  
    // Draws red (or green) arrow that points from UI window to selected airport
    private void DrawLinkageArrow(Vector2 arrowPos, Vector2 airportPos, Color color, float thickness = 10) {

        // Saves and restores the colour, but the rotation is left in GUI.matrix for the caller to
        // restore.
        Color stashColor = GUI.color;
        GUI.color = color;

        // The drawn texture is stretched to this length, so it reaches the airport whatever the
        // distance.
        float distance = Vector2.Distance(arrowPos, airportPos);
        // Half the thickness is subtracted vertically so the bar's centre line, not its top edge,
        // aims at the airport.
        float angle = (Mathf.Atan2(airportPos.y - arrowPos.y - thickness / 2, airportPos.x - arrowPos.x));

        // Rotation is about the start point, so the unrotated rect drawn from there along +x turns
        // toward the airport.
        GUIUtility.RotateAroundPivot(angle * Mathf.Rad2Deg, arrowPos);

        // Values are rounded to whole pixels.
        GUI.DrawTexture(new Rect(Mathf.Round(arrowPos.x), Mathf.Round(arrowPos.y), Mathf.Round(distance), Mathf.Round(thickness)), CheckListWindow_LinkageArrow);

        GUI.color = stashColor;

    }

    /// <summary>
    /// Positive checklist lines; each has a message texture from PopulateErrorOkayMassages.
    /// </summary>
    public enum OkayType {
        owned,
        gateFree,
        alreadyConnected,
        inRange,
        hasEntity
    }

    /// <summary>
    /// Reasons an airport cannot be added; any one in a result makes it not legit.
    /// </summary>
    public enum ErrorType {
        unOwned,
        alreadyAdded,
        noRunway,        
        noTerminals,
        noGates,
        noFreeGatesSelected,
        noFreeGatesLastAdded,
        outOfrange,
        needsEntity,
        maxDestinationsReached,
        outOfOrder
    }

    /// <summary>
    /// One airport's check result; default(LegitAirport) with a null airport marks "not found".
    /// </summary>
    public struct LegitAirport {
		public AirportWO airport;
		public bool isLegit;
		public List<OkayType> positiveFeedback;
		public List<ErrorType> negativeFeedback;
    }
    
    /// <summary>
    /// Animation mode of the last stack balloon; addLast and removeLast return to idle when their
    /// lerp reaches its end.
    /// </summary>
    public enum StackBalloonState {
        idle,
        addLast,
        removeLast
    }

}
