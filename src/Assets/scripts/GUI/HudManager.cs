/*
 * Builds and runs the in-game HUD as a tree of Element2D panels rooted at `stage`. Start creates
 * the tree in a fixed order. Each frame, Update advances the gameplay timers, the blink
 * highlights, every panel's own update, the global fade and the help arrow. OnGUI activates the
 * cards that are in view and renders the stage through Element2DRenderer, which writes the tapped
 * element into `tappedElement`. LateUpdate passes that element's nameID to the panels in priority
 * order until one claims it, then clears it. Coroutines drive the timeline switch and unlock
 * animations, warning popups, timed blinks and reward fireworks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// A MonoBehaviour, so Unity calls Start once and then Update, LateUpdate and OnGUI every frame.
/// Most other objects reach this instance through AMCore.Instance.hudManager.
/// </summary>
public class HudManager : MonoBehaviour
{

	// ----------------------------------------
    // VARIABLES
    // ----------------------------------------

	[HideInInspector] public RewardType highlightRewardType = RewardType.none;
	[HideInInspector] public string highlightRewardKey = string.Empty;

    /// <summary>
    /// Copied into GUI.depth just before the stage is rendered. In Unity, a lower depth draws on
    /// top of other OnGUI behaviours.
    /// </summary>
    public int GUIDepth = -1000;
    /// <summary>
    /// Template materials. executeBlink instantiates a fresh copy for each blink: the colour one
    /// for slide blinks, the texture one otherwise. updateBlinks destroys each copy when its blink
    /// ends.
    /// </summary>
    public Material GuiBlinkColorMaterial;
    public Material GuiBlinkTextureMaterial;
	/// <summary>
	/// Read only in Start, where it becomes cardsContainer.isGroup, so changing it later has no
	/// effect on the container.
	/// </summary>
	public bool UseCardsContainerMasking = true;
	/// <summary>
	/// Static and rewritten by the renderer on every OnGUI pass while rendering is enabled. It
	/// keeps its last value while rendering is disabled.
	/// </summary>
	[HideInInspector] public static bool isMouseOver = false;

	/// <summary>
	/// Global HUD opacity, kept between 0 and 1. Update moves it during a fade and copies it to
	/// stage.alpha.
	/// </summary>
	private float alpha = 1f;
	/// <summary>
	/// When false, handleButtons skips the panel dispatch chain. The choice window, blink stopping,
	/// pointer removal and OnElementTapped still receive the tap.
	/// </summary>
	private bool inputEnabled = true;
	/// <summary>
	/// Gates only the stage rendering in OnGUI. While it is false the renderer does not run, so no
	/// new tappedElement is produced.
	/// </summary>
	private bool renderingEnabled = true;

    private Rect defaultSourceRect = new Rect(0.0f, 0.0f, 1.0f, 1.0f);

	

	public Element2D stage;
	public Element2D worldEventContainer;
	public Element2D mainPanelContainer;
	public Element2D topbarContainer;
	public LayerControlPanel layerControlPanel;
	public AdvisorInterface advisorButtonsPanel;
    public GenericHudLabel genericHudLabel;
    public RankingWindow rankingWindow;
	public StatsWindow statsWindow;
    public SettingsPanel settingsPanel;
    public HelpScreen helpScreen;
    public FlyAirplaneHud flyAirplaneHud;
    public Element2D popupsLayer;

    public Element2D parentCardContainer;
    public Element2D cardsContainer;
    public Element2D cardsSubContainer;
    public Element2D movingCardContainer;
    public CardManager cardManager;
	[HideInInspector]public bool isBusy = false;
	[HideInInspector]public bool isHidden = false;
	[HideInInspector]public bool isMinimized = false;


	public Topbar topbar;
	public Checklist checklist;
	public ChoiceWindow choiceWindow;
	public TimelineScreen timelineScreen;
	public FlightChart flightChart;
    public BlueSquareRewardScreen blueSquareRewardScreen;
	public AchievementPopup achievementPopup;
    public StorePopup storePopup;
    public Element2D blackBgOverlay;
    public InventoryBar inventoryBar;
    public WorldEventDestructionScreen destructionScreen;
    public IngameLoginPopup loginPopup;
	public GiftPopupHelper giftPopupHelper;

	/// <summary>
	/// Fade direction flags, acted on in Update. If both are set, the fade-in runs first; the
	/// fade-out starts once alpha reaches 1.
	/// </summary>
	private bool fadeIn = false;
	private bool fadeOut = false;

	/// <summary>
	/// Active highlights. An item stays here until its isBlinking goes false; updateBlinks then
	/// destroys its material copy and removes it.
	/// </summary>
	private List<BlinkItem> blinkItems = new List<BlinkItem>();

	/// <summary>
	/// Raised after the built-in handling of a tap, with the tapped element as its argument, so
	/// outside code can react to any tap.
	/// </summary>
	public Element2DEvent OnElementTapped;
    /// <summary>
    /// Filled by reference from Element2DRenderer in OnGUI, then consumed and reset to null in
    /// LateUpdate.
    /// </summary>
    public Element2D tappedElement;

    public HelpArrow currentArrow;
	/// <summary>
	/// Set by drag gestures. An empty-tap pass of handleButtons reads it so that ending a drag does
	/// not clear the open cards, then resets it.
	/// </summary>
	public bool isSliding;

    /// <summary>
    /// Seconds since the last firework burst, compared against createWhen in checkShowReward.
    /// </summary>
    private float fireworksCounter = 0;
    private bool fireworksActive = false;
    public float createWhenMin = 2;
    public float createWhenMax = 3;
    /// <summary>
    /// Delay before the next burst, re-rolled between createWhenMin and createWhenMax after each
    /// burst. With 2 and 3, each follow-up burst comes 2 to 3 seconds after the previous one.
    /// </summary>
    public float createWhen = 1;
    /// <summary>
    /// Bursts per celebration. Trace: unlockFestively spawns burst 1, timed calls spawn bursts 2 to
    /// 5, and the sixth timed call finds 5 not greater than 5 and deactivates.
    /// </summary>
    private int numberOfFireworks = 5;
    private int numberOfFireworksCreated = 0;
    /// <summary>
    /// Where follow-up bursts spawn. Vector3.zero counts as "no position", and checkShowReward then
    /// starts no timed bursts.
    /// </summary>
    private Vector3 fireworksPosition = Vector3.zero;
    public float fireworkAngle = 10;
    private Firework newFirework;
    /// <summary>
    /// When true, startBlinking still raises the alert and sound for advisor buttons but does not
    /// blink them.
    /// </summary>
    private bool dontBlinkAdvisor = false;
    
	

	// ----------------------------------------
    // START
    // ----------------------------------------



  
	private int testCount = 0;
    /// <summary>
    /// Listeners are attached first. Every panel is then created and parented under `stage` in this
    /// order. All panel fields are null until Start has run, which is why several methods check
    /// them for null.
    /// </summary>
    void Start()
    {
		InitListeners();

		// Added as a component on this GameObject, so the CardManager receives its own Unity
		// callbacks.
		cardManager = gameObject.AddComponent<CardManager>();

		stage = new Element2D();
		stage.InitElement2D(Vector2.zero, null);
		stage.nameID = "stage";

		mainPanelContainer = new Element2D();
		mainPanelContainer.InitElement2D(new Vector2(0, 0), null);
		mainPanelContainer.nameID = "mainPanelContainer";

		// The group size is taken from the screen once, here. A later change of resolution does
		// not resize the group.
		cardsContainer = new Element2D();
		cardsContainer.InitElement2D(new Vector2(0, 0), null);
		cardsContainer.nameID = "cardsContainer";
		cardsContainer.isGroup = UseCardsContainerMasking;
		cardsContainer.groupWidth = Screen.width - 150; // share 150px width with parent/moving card containers
		cardsContainer.groupHeight = Screen.height;

		cardsSubContainer = new Element2D();
		cardsSubContainer.InitElement2D(new Vector2(0, 0), null);
		cardsSubContainer.nameID = "cardsSubContainer";

		parentCardContainer = new Element2D();
		parentCardContainer.InitElement2D(new Vector2(0, 0), null);
		parentCardContainer.nameID = "parentCardContainer";

		movingCardContainer = new Element2D();
		movingCardContainer.InitElement2D(new Vector2(0, 0), null);
		movingCardContainer.nameID = "movingCardContainer";



		// The first child of the stage.
		worldEventContainer = new Element2D();
		worldEventContainer.InitElement2D();
		stage.addChild(worldEventContainer);

		//topbar
		topbarContainer = new Element2D();
		topbarContainer.InitElement2D(new Vector2(0,0), null);
		// The topbar lives in its own container, which is added to the stage after the checklist.
		topbar = new Topbar();
		topbarContainer.addChild(topbar);

		//checklist
		checklist = new Checklist();
		stage.addChild(checklist);

		stage.addChild(topbarContainer);

		//advisor
		advisorButtonsPanel = AdvisorManager.Instance.makeButtonpanel();

        // Shown only in the airport layer; showAll and loopChildren both check the current game
        // layer before touching it.
        genericHudLabel = new GenericHudLabel();
        stage.addChild(genericHudLabel);

		//maincontainer
		stage.addChild(mainPanelContainer);
		// Cards are split across three sibling containers under mainPanelContainer.
		// cardsSubContainer sits inside the grouped cardsContainer, and UpdateContainers adds its
		// x offset to the cards' positions.
		mainPanelContainer.addChild(cardsContainer);
		mainPanelContainer.addChild(parentCardContainer);
		mainPanelContainer.addChild(movingCardContainer);
		cardsContainer.addChild(cardsSubContainer);

		//chart
		flightChart = new FlightChart();
		// Placed inside cardsContainer, so the chart shares that container's group.
		cardsContainer.addChild(flightChart);

		//layercontrols
		layerControlPanel = new LayerControlPanel();
		stage.addChild(layerControlPanel);

        inventoryBar = new InventoryBar();
        stage.addChild(inventoryBar);

		// Built earlier by AdvisorManager, but only added to the stage here, after the inventory
		// bar.
		stage.addChild(advisorButtonsPanel);

        blackBgOverlay = new Element2D();
        // A full-screen black overlay created at alpha 0.
        blackBgOverlay.InitElement2D(new Vector2(0,0), GRPCore.Instance.textureLoader["Black_2X2"]);
        blackBgOverlay.width = Screen.width;
        blackBgOverlay.height = Screen.height;
		blackBgOverlay.clickableArea = new Rect(0, 0, Screen.width, Screen.height);
		blackBgOverlay.alpha = 0f;
		blackBgOverlay.isTappable = false; // never shown: it must not take the taps meant for the panels under it
        stage.addChild(blackBgOverlay);
        
        storePopup = new StorePopup();
        stage.addChild(storePopup);

        
		achievementPopup = new AchievementPopup();
		stage.addChild(achievementPopup);

		// A layer for transient popups. The login popup and warning popups are parented here, so
		// hideAll and showAll hide and show them together.
		popupsLayer = new Element2D();
		stage.addChild(popupsLayer);
        
        rankingWindow = new RankingWindow();
        stage.addChild(rankingWindow);

       
        //timeline
        timelineScreen = new TimelineScreen();
        stage.addChild(timelineScreen);

        //help screen
        helpScreen = new HelpScreen();
        stage.addChild(helpScreen);

        flyAirplaneHud = new FlyAirplaneHud();
        stage.addChild(flyAirplaneHud);

        blueSquareRewardScreen = new BlueSquareRewardScreen();
        stage.addChild(blueSquareRewardScreen);

		cardManager.visible = true;

		statsWindow = new StatsWindow();
		stage.addChild(statsWindow);

        settingsPanel = new SettingsPanel();
        stage.addChild(settingsPanel);

        //choiceWindow
        choiceWindow = new ChoiceWindow();
        stage.addChild(choiceWindow);

		giftPopupHelper = new GiftPopupHelper();
		// The gift helper is not part of the stage tree. It starts requesting now, and OnDestroy
		// removes its listeners.
		giftPopupHelper.StartRequesting();

        // The destruction screen is never added to the stage here; this class only updates it and
        // offers it taps.
        destructionScreen = new WorldEventDestructionScreen();

        loginPopup = new IngameLoginPopup();

        // Parented under popupsLayer rather than directly under the stage.
        popupsLayer.addChild(loginPopup);
    }

	/// <summary>
	/// Only the Started and Updated phases set isSliding. Nothing here clears it; the next
	/// empty-tap pass of handleButtons does.
	/// </summary>
	private void OnDrag(DragGesture gesture)
	{
		switch (gesture.Phase)
		{
		case ContinuousGesturePhase.Started:
		case ContinuousGesturePhase.Updated:
			isSliding = true;
			break;
		}

	}



	/// <summary>
	/// Only the stage rendering in OnGUI stops. Update keeps running every panel, the timers and
	/// the fades.
	/// </summary>
	public void EnableRendering()
	{
		renderingEnabled = true;
	}

	public void DisableRendering()
	{
		renderingEnabled = false;
	}

	/// <summary>
	/// Toggled by the timeline coroutine so that taps on the HUD are not dispatched while the
	/// timeline is being built.
	/// </summary>
	public void EnableInput()
	{
		inputEnabled = true;
	}

	public void DisableInput()
	{
		inputEnabled = false;
	}

	/// <summary>
	/// These subscriptions go to objects outside this component, so each one must stay paired with
	/// the matching removal in OnDestroy.
	/// </summary>
	private void InitListeners()
	{
		FingerGestureManager.Instance.OnDrag += OnDrag;
        GRPCore.Instance.socialNetworkingManager.startedLogin += OnStartedLogin;
        GRPCore.Instance.socialNetworkingManager.gigya.onFinishLoadingData += OnFinishLoadingData;
	}

	private void OnDestroy()
	{
		FingerGestureManager.Instance.OnDrag -= OnDrag;
        GRPCore.Instance.socialNetworkingManager.startedLogin -= OnStartedLogin;
        GRPCore.Instance.socialNetworkingManager.gigya.onFinishLoadingData -= OnFinishLoadingData;
		giftPopupHelper.RemoveListeners();
	}

    /// <summary>
    /// Closes the loading message opened by OnStartedLogin, whether or not the load succeeded.
    /// </summary>
    private void OnFinishLoadingData(bool success)
    {
        if ( DebugMaster.LOGS_LEVEL >= 3)
        {
            Debug.Log("Finish loading the data with result " + success);
        }
        choiceWindow.close();
    }

    /// <summary>
    /// Opens the choice window with only the localized loading text; OnFinishLoadingData closes it.
    /// </summary>
    private void OnStartedLogin(string type)
    {
        if (DebugMaster.LOGS_LEVEL >= 3)
        {
            Debug.Log("Started login with type " + type);
        }
        choiceWindow.createChoice(DictionaryDeserializer.GetText("LoadingAfterLogin", true), null, null, null, null, true, false, false);
    }

	/// <summary>
	/// Updates each active blink and removes finished ones. Only one finished item is removed per
	/// call, and the items after it in the list skip their update that frame. Example: with [A
	/// finished, B blinking], A is removed and B is updated on the next frame.
	/// </summary>
	private void updateBlinks()
	{
		foreach (BlinkItem bi in blinkItems)
		{
			if (bi.isBlinking == true)
			{
				bi.update();
			}
			else
			{
				Destroy(bi.cloneMaterial);
				blinkItems.Remove(bi);
				break;// we can't continue when we changed the contents of blinkItems. 
			}
		}
    }
    
    /// <summary>
    /// Runs once per frame: timers, debug key, blinks, every panel's update, then the global fade
    /// and the help arrow.
    /// </summary>
    private void Update()
    {
		updateGameplayTimers();
		// Debug shortcut: the period key force-completes the current objective's subobjectives.
		if (Input.GetKeyUp(KeyCode.Period))
		{
			AMCore.Instance.objectiveManager.getCurrentObjective().forceCompleteSubobjectives();
		}

		updateBlinks();
        flightChart.update();
        statsWindow.update();
        destructionScreen.Update();
        timelineScreen.update();
        checklist.update();
        topbar.update();
        layerControlPanel.Update();

		if(advisorButtonsPanel != null) advisorButtonsPanel.update();
		if(giftPopupHelper != null) giftPopupHelper.update();
        genericHudLabel.update();
       
        rankingWindow.Update();
		settingsPanel.Update();
        if (achievementPopup != null ) achievementPopup.Update();
		storePopup.Update();

		if (fadeIn)
		{
		    // The fade runs at 2 alpha units per second, so a full fade takes about 0.5 s. At a
		    // deltaTime of 0.02, alpha goes from 1 to 0.96 in one frame. Clamp01 makes the end
		    // values exactly 1 or 0, which the equality checks below rely on.
		    alpha = Mathf.Clamp01(alpha + (Time.deltaTime * 2));
		    stage.alpha = alpha;
		    fadeIn = (alpha == 1.0f) ? false : true;
		}
		else if (fadeOut)
		{
		    alpha = Mathf.Clamp01(alpha - (Time.deltaTime * 2));
		    stage.alpha = alpha;
		    if (alpha == 0.0f)
			{
		        fadeOut = false;
			}
		}
		updateArrow();
    }

	/// <summary>
	/// Celebrates a pending reward only when the timeline is hidden, the store is not open, and the
	/// world camera is not entering or leaving the world. It also drives the timed follow-up
	/// fireworks, so it must be called every frame for fireworksCounter to advance.
	/// </summary>
	public void checkShowReward()
	{
        if (highlightRewardType != RewardType.none)
        {
            if (timelineScreen.visible == false
            && storePopup.isCreated == false &&
            AMCore.Instance.controllers.worldCamera.camState != WorldCameraController.CameraState.exitWorld &&
            AMCore.Instance.controllers.worldCamera.camState != WorldCameraController.CameraState.enterWorld)
            {
                unlockFestively(highlightRewardType, highlightRewardKey);
            }
		}

        fireworksCounter += Time.deltaTime;

        // A follow-up burst needs the delay to have passed, an active celebration, and a recorded
        // non-zero position.
        if (fireworksCounter > createWhen && fireworksActive && fireworksPosition != Vector3.zero)
        {
            makeFireworks(fireworksPosition);
        }
    }

    /// <summary>
    /// An airport reward starts a firework celebration, moves the camera to the airport and fires
    /// the first burst. An airplane reward closes the checklist unless the game is free to play.
    /// Both clear the highlight, so they fire once. Any other reward type is left pending and is
    /// retried on each checkShowReward call.
    /// </summary>
    public void unlockFestively(RewardType rewardType, string rewardKey)
    {
        if (rewardType == RewardType.airport)
        {
            fireworksActive = true;
            fireworksCounter = 0;

            // Looks up the airport by Key. If no airport matches, an error is logged at log level
            // 1 or above, but the highlight is still cleared.
            AirportWO foundAirport = AMCore.Instance.worldData.airports.Find(item => item.Key == rewardKey);
            if (foundAirport != null)
            {
                AMCore.Instance.controllers.worldCamera.MoveTo(foundAirport.WorldPosition);
                makeFireworks(foundAirport.WorldPosition);
            }
            else
            {
                if ( DebugMaster.LOGS_LEVEL >= 1 )
                {
                    Debug.LogError("No airplane found with key: " + rewardKey); 
                }
            }
            highlightRewardType = RewardType.none;
            highlightRewardKey = string.Empty;
        }
        else if ( rewardType == RewardType.airplane)
        {
            if (!AMCore.Instance.objectiveManager.freeToPlay)
            {
                AMCore.Instance.hudManager.checklist.close(false);
            }
            highlightRewardType = RewardType.none;
            highlightRewardKey = string.Empty;
        }
    }

    /// <summary>
    /// Records the position and resets the counter, so the next burst is timed from now. Each burst
    /// faces outward from the world origin along the normalized position, tilted at random by up to
    /// fireworkAngle degrees on x and y. The integer Random.Range(1, 4) picks a sound from 1 to 3.
    /// </summary>
    private void makeFireworks(Vector3 position)
    {
        fireworksPosition = position;
        fireworksCounter = 0;

        GameObject fireworksPrefab = AMCore.Instance.libraries.fx.fireworks;
        if (fireworksPrefab != null)
        {
            if (numberOfFireworks > numberOfFireworksCreated)
            {
                GameObject newFireworks = Instantiate(fireworksPrefab, position, Quaternion.LookRotation(position.normalized, Vector3.up)) as GameObject;
                if (newFireworks != null)
                {
                    int playingNumber = UnityEngine.Random.Range(1, 4);
                    GRPCore.Instance.simpleAudioManager.Play(2, "Firework" + playingNumber, 0.8f, false, 2f, 1f, false);
                    if (newFireworks.transform != null)
                    {
                        newFireworks.transform.Rotate(UnityEngine.Random.Range(-fireworkAngle, fireworkAngle), UnityEngine.Random.Range(-fireworkAngle, fireworkAngle), 0);
                    }
                }

                createRandomTime();
                numberOfFireworksCreated++;
            }
            else
            {
                // The cap has been reached. Deactivating also resets the count, so the next
                // celebration gets a full set of bursts.
                deactivateFireworks();
            }
        }
    }

    public void deactivateFireworks()
    {
        numberOfFireworksCreated = 0;
        fireworksActive = false;
    }

    private void createRandomTime()
    {
        // The float overload of Random.Range, so any delay between the two bounds is possible.
        createWhen = UnityEngine.Random.Range(createWhenMin, createWhenMax);
    }

	/// <summary>
	/// Adds this frame's deltaTime to GameTime buckets. The airport and world view times exclude
	/// each other, as do play and pause time. The timeline, shop, help and statistics times are
	/// separate checks and can all grow in the same frame.
	/// </summary>
	private void updateGameplayTimers()
	{
		if(AMCore.Instance.gameLayerManager.currentGameLayer == GameLayerType.airport) GameTime.AirportViewTime += Time.deltaTime;
		else if(AMCore.Instance.gameLayerManager.currentGameLayer == GameLayerType.world) GameTime.WorldViewTime += Time.deltaTime;

		if(!GameTime.IsPaused) GameTime.PlayTime += Time.deltaTime;
		else GameTime.PauseTime += Time.deltaTime;

		if(timelineScreen.visible) GameTime.TimelineTime += Time.deltaTime;
		if(storePopup.isCreated) GameTime.ShopTime += Time.deltaTime;
		if(helpScreen.visible) GameTime.HelpTime += Time.deltaTime;
		if(rankingWindow.panelContainer.visible) GameTime.StatisticsTime += Time.deltaTime;

		// Debug keys. "5" logs play and pause time. "0" and "9" queue a test airport or airplane
		// reward with a fixed key, for checkShowReward to pick up.
		if (Input.GetKeyUp("5"))
		{
			Utils.Log("Time since play: " + GameTime.PlayTime, UtilsLogUser.niels);
			Utils.Log("Pause time: " + GameTime.PauseTime, UtilsLogUser.niels);
		}
		else if(Input.GetKeyUp("0"))
		{
            highlightRewardKey = "AMS";
            highlightRewardType = RewardType.airport;
		}
		else if(Input.GetKeyUp("9"))
		{
            highlightRewardKey = "B747";
            highlightRewardType = RewardType.airplane;
		}
	}

	/// <summary>
	/// Pushes the global alpha into each HUD panel that exists. The null checks let it run before
	/// Start has created the panels.
	/// </summary>
	private void loopChildren()
	{
		// this is very bad!
		// alpha will be set from the moment it gets made.
		// There should be a function setting the object's alpha once instead of constantly.
		// The same is true for the size of the screen.
        if (topbar != null ) topbar.alpha = alpha;
        if (checklist != null) checklist.alpha = alpha;
        if (layerControlPanel != null) layerControlPanel.alpha = alpha;
        if (advisorButtonsPanel != null) advisorButtonsPanel.alpha = alpha;
        if (movingCardContainer != null ) movingCardContainer.alpha = alpha;
        if (cardManager != null ) cardManager.alpha(alpha);    
        if (genericHudLabel != null && AMCore.Instance.gameLayerManager.currentGameLayer == GameLayerType.airport) {
            genericHudLabel.alpha = alpha;
        }
        if (rankingWindow != null ) rankingWindow.alpha = alpha;
        if (settingsPanel != null ) settingsPanel.alpha = alpha;
        if (flightChart != null ) flightChart.alpha = alpha;
        if (currentArrow != null) currentArrow.alpha = alpha;
        if (storePopup != null) storePopup.alpha = alpha;
	}

    /// <summary>
    /// The if/else-if chain gives the tap to the first handler that returns true; later handlers
    /// are not asked. The order is therefore the priority, from world events first to social
    /// sharing last. Panels are skipped entirely during a fade, while the airplane minigame runs,
    /// or while input is disabled.
    /// </summary>
    private void handleButtons()
    {
        if (tappedElement != null)
        {
			string tappedElementName = tappedElement.nameID;
            if (!fadeOut && !fadeIn && !FlyAirplane.minigameEnabled && inputEnabled)
            {
                if (AMCore.Instance.worldEvents.manager.HandleClick(tappedElementName))  { }
                else if (blueSquareRewardScreen.handleClick(tappedElementName)) { }
                else if (advisorButtonsPanel.handleAdvisorClick(tappedElementName)) { }
                else if (topbar.handleClick(tappedElementName)) { }
                else if (layerControlPanel.handleClick(tappedElementName)) { }
                else if (cardManager.handleClick(tappedElementName)) { }
                else if (checklist.handleClick(tappedElementName)) { }
                else if (timelineScreen.handleClick(tappedElementName)) { }
                else if (genericHudLabel.handleClick(tappedElementName)) { }
                else if (rankingWindow.handleClick(tappedElementName)) { }
                else if (statsWindow.handleClick(tappedElementName)) { }
                else if (settingsPanel.handleClick(tappedElementName)) { }
                else if (flightChart.handleClick(tappedElementName)) { }
                else if (helpScreen.handleClick(tappedElementName)) { }
                else if (achievementPopup.handleClick(tappedElementName)) { }
                else if (storePopup.handleClick(tappedElementName)) { }
                else if (inventoryBar.HandleClick(tappedElementName)) { }
                else if (giftPopupHelper.HandleClick(tappedElementName)) { }
                else if (destructionScreen.HandleClick(tappedElementName)) { }
                else if (loginPopup.HandleClick(tappedElementName)) { }
                else if (GRPCore.Instance.socialSharingManager.HandleTap(tappedElementName)) { }
            }

            // Everything from here runs whether or not the panels were offered the tap, so an open
            // choice window stays usable during fades and while input is disabled.
            choiceWindow.ButtonPressed(tappedElementName);

            // A tap ends any blink on the tapped element, and removes the help arrow if it pointed
            // at that element.
            stopBlinking(tappedElementName);
			stopPointer(tappedElementName);

            if (OnElementTapped != null)
			{
				OnElementTapped(tappedElement);
            }
        }
        else
        {
            //not gotten any input but still want to update the top buttons (such as on dragging the city)
            advisorButtonsPanel.handleAdvisorClick(null);
            // With no tap, the advisor panel and timeline still get a "nothing" click. Cards are
            // cleared only if no drag happened since the last such pass.
            timelineScreen.handleClick("NothingClicked");
            if (!isSliding)
            {
                cardManager.removeAllCards();
                if (flightChart.visible)
                {
                    flightChart.clearCurrent();
                }
            }

			isSliding = false;
        }
	}
    
    /// <summary>
    /// If the timeline is hidden, this clears the cards, completes the current objective and moves
    /// to the next, and closes the store and inventory. After one frame it builds the timeline and
    /// keeps both world and HUD input disabled until timelineIsCreated is true. It then re-enables
    /// input, waits a frame, shows the timeline, collapses the settings panel and hides the arrow.
    /// If the timeline is already visible, it only shows the arrow again.
    /// </summary>
    private IEnumerator SwitchToTimelineCoRoutine()
    {
        if (!timelineScreen.visible)
        {

			cardManager.removeAllCards();
			AMCore.Instance.objectiveManager.completeAndGotoNext(false);
            storePopup.Close();
			inventoryBar.Close();
			yield return new WaitForEndOfFrame();
            timelineScreen.createTimeline();
            while (!timelineScreen.timelineIsCreated)
            {
                AMCore.Instance.worldInputManager.DisableInput();
                DisableInput();
                yield return new WaitForEndOfFrame();
            }
            EnableInput();
            AMCore.Instance.worldInputManager.EnableInput();
            yield return new WaitForEndOfFrame();
            timelineScreen.show();
            settingsPanel.Expand(false, "SP_setting");
            showArrow(false);
        }
        else
        {
            showArrow(true);
        }

        yield return null;
    }

    /// <summary>
    /// StopCoroutine with a string only stops coroutines that were started by that string, which is
    /// why the string form is used for both calls. Calling this again restarts the switch from the
    /// beginning.
    /// </summary>
    public void switchToTimeline()
    {
        StopCoroutine("SwitchToTimelineCoRoutine");
        StartCoroutine("SwitchToTimelineCoRoutine");
    }

    /// <summary>
    /// The arrow is visible only when p is true and the checklist is open.
    /// </summary>
    public void showArrow(bool p)
    {
        HelpArrow arrow = AMCore.Instance.objectiveManager.getCurrentObjective().currentHelpArrow;
        if (arrow != null)
        {
            arrow.visible = p && checklist.isOpen;
        }
    }

    public void updateArrow()
    {
        HelpArrow arrow = AMCore.Instance.objectiveManager.getCurrentObjective().currentHelpArrow;
        if (arrow != null)
        {
            arrow.update();
        }
    }

	/// <summary>
	/// Makes the HUD panels visible again and shows the world notifications and exclamations. The
	/// generic label is restored only in the airport layer while the layer panel is in CITY mode.
	/// </summary>
	public void showAll()
	{
		if (topbar != null) topbar.visible = true;
        if (checklist != null ) checklist.visible = true;
        if (layerControlPanel != null )layerControlPanel.visible = true;
		if (advisorButtonsPanel != null ) advisorButtonsPanel.visible = true;
        if (movingCardContainer != null ) movingCardContainer.visible = true;
		if (cardManager != null ) cardManager.visible = true;
        if (genericHudLabel != null && AMCore.Instance.gameLayerManager.currentGameLayer == GameLayerType.airport &&
            layerControlPanel != null && layerControlPanel.panelMode == PanelMode.CITY)
        {
            genericHudLabel.visible = true;
        }
        if (rankingWindow != null ) rankingWindow.visible = true;
        if (settingsPanel != null ) settingsPanel.visible = true;
		if (worldEventContainer != null ) worldEventContainer.visible = true;

		if (achievementPopup != null ) achievementPopup.setVisible(true);
		if (popupsLayer != null ) popupsLayer.visible = true;
		if(inventoryBar != null) inventoryBar.visible = true;

        AMCore.Instance.visualizers.worldActivityNotifier.ShowNotifications();
        AMCore.Instance.visualizers.worldActivityNotifier.ShowExclamations();
	}

	/// <summary>
	/// Besides hiding the panels, this calls Show(false) on the generic label and closes the
	/// inventory bar, and it hides the world notifications and exclamations.
	/// </summary>
	public void hideAll()
	{
        if (topbar != null) topbar.visible = false;
        if (checklist != null) checklist.visible = false;
        if (layerControlPanel != null) layerControlPanel.visible = false;
        if (advisorButtonsPanel != null) advisorButtonsPanel.visible = false;
        if (movingCardContainer != null) movingCardContainer.visible = false;
        if (cardManager != null) cardManager.visible = false;
        if (genericHudLabel != null) {
            genericHudLabel.visible = false;
			AMCore.Instance.hudManager.genericHudLabel.Show(false);
        }
        if (flightChart != null) flightChart.visible = false;
		if (rankingWindow != null ) rankingWindow.visible = false;
		if (settingsPanel != null ) settingsPanel.visible = false;
		if (worldEventContainer != null ) worldEventContainer.visible = false;
		if (popupsLayer != null ) popupsLayer.visible = false;

		if (achievementPopup != null ) achievementPopup.setVisible(false);

		if(inventoryBar != null)
		{
			inventoryBar.visible = false;	
			AMCore.Instance.hudManager.inventoryBar.Close();
		}

        AMCore.Instance.visualizers.worldActivityNotifier.HideNotifications();
        AMCore.Instance.visualizers.worldActivityNotifier.HideExclamations();
	}

	/// <summary>
	/// Only sets a flag; Update performs the fade.
	/// </summary>
	public void fadeOutScreen()
	{
        fadeOut = true;
	}

	public void fadeInScreen()
    {
        fadeIn = true;
    }


    /// <summary>
    /// A timed blink that starts now and fades itself out after blinkForSeconds.
    /// </summary>
    private IEnumerator blinkCoroutine(string childName, bool slideBlink, float blinkForSeconds, float blinkSpeed)
    {
        executeBlink(childName, slideBlink, blinkSpeed);
        yield return new WaitForSeconds(blinkForSeconds);
        stopBlinking(childName, true);
    }

    /// <summary>
    /// Marks the objective done in the topbar and the checklist, opens the checklist, and removes
    /// the help arrow; the force flag makes the name passed to stopPointer irrelevant.
    /// </summary>
    public void setObjectiveDone()
    {
        topbar.objectiveBar.setObjectiveDone();
        checklist.setObjectiveDone();
        checklist.open();
        stopPointer("forceMe", true);
    }

	/// <summary>
	/// Reports true whenever the named element has any material set, and false for an unknown name.
	/// </summary>
	public bool getBlinkingState(string childName)
    {
		Element2D foundChild = stage.getObjectByname(childName);
		if (foundChild != null)
        {
			return (foundChild.material != null);
		}
		return false;
	}

    /// <summary>
    /// Any name containing "advisorButton" raises the advisor alert and plays the glow sound, even
    /// when dontBlinkAdvisor stops the blink itself. A blinkForSeconds of 0 or less blinks until
    /// stopBlinking is called for that name.
    /// </summary>
    public void startBlinking(string childName, bool slideBlink = false, float blinkForSeconds = 0, float blinkSpeed = 1)
	{
		if (childName.Contains("advisorButton"))
		{
			AdvisorManager.Instance.advisorInterface().showAlert(true);
            GRPCore.Instance.simpleAudioManager.Play(2, "ObjectGlowSound", 0.35f, false, 0, 1, false);
		}
        if (!dontBlinkAdvisor || !childName.Contains("advisorButton"))
        {
            if (blinkForSeconds > 0)
            {
                StartCoroutine(blinkCoroutine(childName, slideBlink, blinkForSeconds, blinkSpeed));
            }
            else
            {
                executeBlink(childName, slideBlink);
            }
             
        }
	}

    /// <summary>
    /// Does nothing for an unknown name. Every call adds a new BlinkItem with its own material
    /// copy, even if the element is already blinking.
    /// </summary>
    private void executeBlink(string childName, bool slideBlink = false, float blinkSpeed = 1)
    {
        Element2D foundChild = stage.getObjectByname(childName);

        if (foundChild != null)
        {
            BlinkItem newBlinkItem;
            if (slideBlink)
            {
                newBlinkItem = new BlinkItem((Material)Instantiate(GuiBlinkColorMaterial), foundChild, blinkSpeed);
            }
            else
            {
                newBlinkItem = new BlinkItem((Material)Instantiate(GuiBlinkTextureMaterial), foundChild, blinkSpeed);
            }

            if (newBlinkItem != null)
            {
                newBlinkItem.startFade("in");
                blinkItems.Add(newBlinkItem);
            }
        }
    }

	/// <summary>
	/// Removes the current help arrow when the tapped name is its target label, when the name is
	/// HelpArrow.NAME, or when force is true. In that case the objective's arrow reference is also
	/// set to null.
	/// </summary>
	public void stopPointer(string tappedElementName, bool force = false)
	{
		Element2D foundTappedElement = stage.getObjectByname(tappedElementName);
		if (AMCore.Instance.objectiveManager.getCurrentObjective().currentHelpArrow != null)
		{
			if (AMCore.Instance.objectiveManager.getCurrentObjective().currentHelpArrow.targetLabel() == tappedElementName || force || tappedElementName == HelpArrow.NAME)
			{
				stage.removeChild(AMCore.Instance.objectiveManager.getCurrentObjective().currentHelpArrow);
				AMCore.Instance.objectiveManager.getCurrentObjective().currentHelpArrow = null;
			}
		}
	}

	/// <summary>
	/// Starts the fade-out of every blink on the named element. updateBlinks removes the items
	/// after their isBlinking turns false.
	/// </summary>
	public void stopBlinking(string childName, bool auto = false)
    {
		if (childName != string.Empty && childName.Contains("advisorButton"))
        {
			AdvisorManager.Instance.advisorInterface().showAlert(false);
            GRPCore.Instance.simpleAudioManager.Stop("ObjectGlowSound");
		}

        Element2D foundChild = stage.getObjectByname(childName);
        if (foundChild != null)
        {
            foreach (BlinkItem blinkItem in blinkItems)
            {
                if (blinkItem.subject == foundChild)
                {
                    blinkItem.startFade("out");
                }
            }
        }
    }

    public void NotEnoughMoney()
    {
        // Blinks the money icon for 2 seconds at speed 3, together with a sound.
        startBlinking("topMoneyIcon", false, 2, 3);
        GRPCore.Instance.simpleAudioManager.Play(4, "NotEnoughMoney", 1, false, 0.2f, 1, false);
    }


    /// <summary>
    /// Draws the debug buttons enabled in debugMaster, then updates the cards and renders the
    /// stage. The route-wizard mask is on only when a route wizard exists and is disabled.
    /// </summary>
    void OnGUI()
	{
        if (GRPCore.Instance.debugMaster.CompleetAchievementDebugButton)
        {
            if (GUI.Button(new Rect(950, 70, 50, 30), "Click"))
            {
                AMCore.Instance.hudManager.achievementPopup.CreateRandomPopup();
            }
        }

        if (GRPCore.Instance.debugMaster.OpenShopAtRandomItemDebugButton)
        {
            if (GUI.Button(new Rect(10, 70, 100, 30), "Planes"))
            {
                storePopup.OpenRandom((int)Category.FLIGHTS);
            }

            if (GUI.Button(new Rect(10, 110, 100, 30), "Airports"))
            {
                storePopup.OpenRandom((int)Category.AIRPORTS);
            }

            if (GUI.Button(new Rect(10, 150, 100, 30), "Buildings"))
            {
                storePopup.OpenRandom((int)Category.CITY_BUILDINGS);
            }

            if (GUI.Button(new Rect(10, 190, 100, 30), "Inventory"))
            {
                inventoryBar.Open(InventoryBar.InventoryContentType.Root);
            }
        }

		statsWindow.onGui();

        testCount = 0;
        UpdateContainers();
		if (renderingEnabled)
		{
			GUI.depth = GUIDepth;
			// Reports whether the pointer is over the HUD through isMouseOver, and the tapped
			// element through tappedElement.
			bool mask = AMCore.Instance.routeWizard != null && !AMCore.Instance.routeWizard.isEnabled;
            Element2DRenderer.StartRendering(stage, mask, out isMouseOver, ref tappedElement);
		}
	}


    // main handler for tapping buttons
    // LateUpdate is called last in the frame. At this point, I assume that all the buttons that were tapped are gotten be the hudmanager OnGui.
    void LateUpdate()
	{
		// In Unity, OnGUI runs after LateUpdate within a frame, so the tap recorded by the
		// renderer is handled here on the next frame. Resetting the field afterwards means each
		// tap is dispatched only once.
		if (tappedElement != null)
		{
			handleButtons();
		}
		tappedElement = null;
	}

    /// <summary>
    /// A card in the scrolling sub-container is activated and counted as in view when its on-screen
    /// x is within 300 px of the screen's left or right edge. Example: on a 1024 px screen, a card
    /// at x 1200 with the container at -100 gives 1100, which is below 1324, so it is activated.
    /// Cards in parentCardContainer are always activated.
    /// </summary>
    void UpdateContainers()
    {
        if (cardsSubContainer != null && !cardsSubContainer.isDisposed)
        {
            foreach (Element2D c2d in cardsSubContainer.children )
            {
                float cardX = c2d.x + cardsSubContainer.x;
                if (cardX > -300f && (cardX) < (Screen.width + 300))
                {
                    if (c2d is Card)
                    {
                        Card tempFlightCard = (Card)c2d;
                        tempFlightCard.Activate();
                        tempFlightCard.IncreaseTimeIsInView();
                    }
                }
            }
        }

        if (parentCardContainer != null && !parentCardContainer.isDisposed)
        {
            foreach (Element2D c2d in parentCardContainer.children )
            {
                if (c2d is Card)
                {
                    Card tempFlightCard = (Card)c2d;
                    tempFlightCard.Activate();
                    tempFlightCard.IncreaseTimeIsInView();
                }
            }
        }
    }

    /// <summary>
    /// At most one warning popup is tracked. Creating a new one stops the old one's animation and
    /// disposes it.
    /// </summary>
    ColoredElement2D warningPopup = null;
    public void createWarningPopup(string warningMessage)
    {
        if(warningPopup != null)
        {
            AMCore.Instance.hudManager.StopCoroutine("PopupAnimation");
            AMCore.Instance.hudManager.popupsLayer.removeChild(warningPopup);
            warningPopup.Dispose();
        }

        // Width is half the screen but at least 600 px. Example: on a 1920 px screen, the width is
        // 960 and the text wraps at 940. On a 1024 px screen, the width is 600.
        int normalWidth = Mathf.Max(600, Mathf.RoundToInt(Screen.width / 2));
        int paddingXY = 10;


        warningPopup = new ColoredElement2D();

        int oneLineWidth = 0;
        int oneLineHeight = 0;
        Texture2D oneLine = GRPCore.Instance.textureUtility.TextToTexture2D(warningMessage, out oneLineWidth, out oneLineHeight, ColorHelper.HexToColor("0xffffff"), LCFontSize._24, LCFont.Noa, (normalWidth - paddingXY * 2 ) ,true, true, false);

		int extraHeight = 30;

		int newWidth = normalWidth;
		// The box is the text height plus 30 px tall, and the box is placed roughly in the middle
		// of the screen.
		int newHeight = (oneLineHeight) + extraHeight;

		warningPopup = NineSliceHelper.nineSliceWindow(new Vector2(Screen.width/2  - (newWidth / 2) , (Screen.height / 2) - ((oneLineHeight + paddingXY * 2) / 2)), newWidth, newHeight, 1, ColorHelper.HexToColor("0xff0000"), string.Empty, NineSliceCornerSize.Automatic, false);

        Element2D textElement = new Element2D();

		// Centres the rendered text inside the box.
		int oneLineLeft = (newWidth / 2) - (oneLineWidth / 2);
		int oneLineTop = (newHeight / 2) - (oneLineHeight / 2) ;
		textElement.InitElement2D(new Vector2(oneLineLeft, oneLineTop), oneLine);

        warningPopup.addChild(textElement);
        

        AMCore.Instance.hudManager.popupsLayer.addChild(warningPopup);
        // Started by name so that the next createWarningPopup can cancel it with
        // StopCoroutine("PopupAnimation").
        AMCore.Instance.hudManager.StartCoroutine("PopupAnimation");
    }

    /// <summary>
    /// A bounce-in over 0.65 s, a 2.5 s hold, then a linear fade over 1 s. After that the popup is
    /// removed from popupsLayer and disposed, about 4.15 s in total.
    /// </summary>
    IEnumerator PopupAnimation()
    {
        float animationTime = 0.65f;
        float count = 0;
        float showTime = 2.5f;
        float hideTime = 1;

        if (warningPopup != null)
        {
            while (count < animationTime)
            {
                warningPopup.alpha = MathHelper.LerpBounce(count / animationTime, 2, false, false);

                yield return new WaitForEndOfFrame();

                count += Time.deltaTime;
            }

            yield return new WaitForSeconds(showTime);

            count = 0;
            while (count < hideTime)
            {
                warningPopup.alpha = 1 - (count / hideTime);

                yield return new WaitForEndOfFrame();

                count += Time.deltaTime;
            }

            AMCore.Instance.hudManager.popupsLayer.removeChild(warningPopup);
            warningPopup.Dispose();
        }
    }

    public void ShowElementTillClickStarter(Element2D item)
    {
        StartCoroutine(ShowElementTillClicked(item));
    }

    /// <summary>
    /// Fades the element in at 2 alpha per second (about 0.5 s), holds it for 1.5 s, fades it out
    /// the same way, then removes it from its parent. The element must have a parent when the fade
    /// ends.
    /// </summary>
    IEnumerator ShowElementTillClicked(Element2D item)
    {
        float showTime = 1.5f;

        item.alpha = 0;
        while (item.alpha < 1)
        {
            item.alpha += Time.deltaTime * 2;
            yield return new WaitForEndOfFrame();
        }

        yield return new WaitForSeconds(showTime);

        while (item.alpha > 0)
        {
            item.alpha -= Time.deltaTime * 2;
            yield return new WaitForEndOfFrame();
        }

        item.parent.removeChild(item);
    }

	/// <summary>
	/// State of the timeline unlock animation: the item index, whether the phase 0 animation is
	/// running, and the current phase (0, 1 or 2).
	/// </summary>
	public int animatingTimelineItem = -1;
	public bool animatingTimeline = false;
	public int animatingTimelineFase = 0;


	/// <summary>
	/// Records the item and phase, takes any warning popup off the popups layer, and restarts the
	/// unlock routine for that phase.
	/// </summary>
	public void unlockTimelineItem(int i, int fase = 0, bool automatic = true)
	{
		animatingTimelineItem = i;
		if (warningPopup != null)
		{
			popupsLayer.removeChild(warningPopup);
		}
		animatingTimelineFase = fase;
		StopCoroutine("unlockTimelineItemRoutine");
		StartCoroutine(unlockTimelineItemRoutine(i, fase, automatic));
	}

	/// <summary>
	/// Phase 0 isolates and enlarges the item's background, adds light beams, and after 2 s moves
	/// items with stickers to animation step 2. Phase 0 ends with the timeline still locked; only
	/// phase 2 unlocks it. Phase 1 restores the layout, unlocks the item, fills the progress bar
	/// and then chains into phase 2 by itself.
	/// </summary>
	internal IEnumerator unlockTimelineItemRoutine(int i, int fase = 0, bool automatic = true)
	{
		timelineScreen.locked = true;
	    animatingTimeline = true;
		if (fase == 0)
		{
			timelineScreen.hideElementsExceptThisBackground(i);
            timelineScreen.backgroundItems[i].setScale(1, false, true);
            timelineScreen.backgroundItems[i].setExtraScale(2);
            timelineScreen.backgroundItems[i].setAnimStep(1);
            timelineScreen.addLightBeams();

            yield return new WaitForSeconds(2);
            if (timelineScreen.backgroundItems[i].hasStickers && timelineScreen.backgroundItems[i].currentStep < 2)
            {
                timelineScreen.backgroundItems[i].setAnimStep(2);
            }
		}
        else if (fase == 1)
        {
            timelineScreen.removeLightBeams();

            animatingTimeline = false;
            timelineScreen.placeImageBack(i);
            timelineScreen.showAll(i);
            yield return new WaitForSeconds(1);
            timelineScreen.unlockItem(i);
            timelineScreen.fillProgressBarTill(i);
            yield return new WaitForSeconds(2);
            unlockTimelineItem(i, 2, true);
        }
        else if (fase == 2)
        {
            // When phase 2 is reached directly rather than through phase 1, the progress fill and
            // the unlock have not happened yet, so they are done here.
            if (!automatic)
            {
                timelineScreen.fillProgressBarTill(i, true);
                timelineScreen.unlockItem(i);
            }

            if (!AMCore.Instance.objectiveManager.freeToPlay)
            {
                timelineScreen.focusOnNextObjective(i);
            }

            timelineScreen.showCloseBtn(true);
            timelineScreen.locked = false;
        }
	}

	internal void activateTopbar()
	{
		// Uses the first active objective. Find returns null if no objective is active.
		Objective current = AMCore.Instance.objectiveManager.objectiveContent.objectives.Find(item => item.active);
		topbar.objectiveBar.UpdateObjectiveBar(current);
		checklist.initSubobjectives(current);
	}

	internal void hideCardButtons()
	{
		layerControlPanel.visible = false;
	}

	internal void showCardButtons()
	{
		layerControlPanel.visible = true;
	}

    /// <summary>
    /// Outside the Pioneers era, this offers a switch to advanced mode and listens for the answer.
    /// In the Pioneers era, it shows an error message with only an Ok button.
    /// </summary>
    internal void createSwitchPopup()
    {
        if (AMCore.Instance.gameLayerManager.currentEra != Era.Pioneers)
        {
			choiceWindow.createChoice(DictionaryDeserializer.GetText("SwitchAdvancedBody", true), DictionaryDeserializer.GetText("SwitchAdvancedChoiceAdvanced", true), DictionaryDeserializer.GetText("SwitchAdvancedChoiceStory", true));
            ChoiceWindow.OnChoiceMade += OnSwitchChoice;
        }
        else
        {
			choiceWindow.createChoice(DictionaryDeserializer.GetText("SwitchAdvancedErrorAlert", true), DictionaryDeserializer.GetText("Ok", true));
        }
    }

    /// <summary>
    /// Choice 1 switches the game mode and confirms; choice 2 cancels. Both unsubscribe and send an
    /// analytics event. Any other value keeps the listener attached.
    /// </summary>
    private void OnSwitchChoice(int choice)
    {
        if (choice == 1)
        {
            ChoiceWindow.OnChoiceMade -= OnSwitchChoice;

            AMCore.Instance.objectiveManager.SwitchGamemode();
            choiceWindow.close();
			choiceWindow.createChoice(DictionaryDeserializer.GetText("SwitchAdvancedSwitchedAlert", true), DictionaryDeserializer.GetText("Ok", true));
            AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction, "Switch to Advanced mode", "Done");
        }
        else if (choice == 2)
        {
            ChoiceWindow.OnChoiceMade -= OnSwitchChoice;
            AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction, "Switch to Advanced mode", "Cancel");
        }
    }

	/// <summary>
	/// Can also be run from the component's context menu in the Unity editor.
	/// </summary>
	[ContextMenu("Show call to action popup")]
	public void ShowCallToAction()
	{
		if(loginPopup != null)
		{
			loginPopup.ShowLoginPopup();
		}
	}
}
