/*
 * Lets the player place hurricane countermeasures during an active world event. Airport and
 * connection countermeasures are placed by dragging a selector marker onto the globe, while the
 * weather report and super manager are applied at once. SelectAndApply highlights valid targets
 * and creates a selector. OnDrag and OnTap move it, and SnapSelectorToGlobeItem checks the object
 * under the finger, undoes any earlier placement and calls AddNewCountermeasure, which applies the
 * effect and stores it in the event's activeCountermeasures list. Update animates every selector
 * each frame, and the shared protectedObjects list keeps a target from receiving two
 * countermeasures.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// isActivated, activeWorldEvent, myTransform and the game loop hooks overridden here are not
/// declared in this class; they come from the generic base bound to HurricaneWorldEvent.
/// </summary>
public class HurricaneCountermeasureManager : BaseCountermeasureManager<HurricaneWorldEvent>, IGameTimeListener
{
    /// <summary>
    /// UpdateCMSelectors subtracts this gap, together with the marker height, when it places a
    /// selector above its screen point.
    /// </summary>
    private const float selectorScreenOfsetY = 5f;  // Offset for selector screen placement

    // System Variables
    public static List<HurricaneCMSharedInfo> countermeasureSharedInfo;

    // Private Variables
    private HurricaneCountermeasureController visualizer;
    /// <summary>
    /// Holds every selector marker on screen, in creation order. Loops walk it from the end, so
    /// removing the current entry never skips another one.
    /// </summary>
    private List<ActiveCMSelector> activeSelectors = new List<ActiveCMSelector>();

    /// <summary>
    /// Set by ActivateApplyMode. Every call site checks it for null first, so selectors also work
    /// without one.
    /// </summary>
    private SelectorCallback selectCallback;
    /// <summary>
    /// Set by SelectAndApply. Only the none value changes behaviour there: the countermeasure is
    /// applied directly instead of through a selector.
    /// </summary>
    private GlobeSelectionMode currentSelectMode;
    /// <summary>
    /// ApplyCountermeasure adds airport and connection targets, UndoCountermeasure removes them,
    /// and RemoveAllCountermeasures empties the list. SnapSelectorToGlobeItem and
    /// Highlight_InRangeConnections skip anything listed here.
    /// </summary>
    private List<object> protectedObjects = new List<object>();    // Objects that already carry a countermeasure

    /// <summary>
    /// This is the selector being created, dragged or last picked. SelectAndApply refuses a second
    /// request of the same type while it is set, and OnTap clears it after a successful snap so
    /// another selector can follow.
    /// </summary>
    private ActiveCMSelector currentSelector;
    private HurricaneEventScreen eventScreen;

    #region Callback's

    /// <summary>
    /// These are the actions reported through SelectorCallback.
    /// </summary>
    public enum SelectorCallbackType
    {
        unknown,    // Not used
        snapped,    // Selector is snapping
        unsnapped,  // Selector is unsnapping
        removed     // Selector gets removed
    }

    /// <summary>
    /// Receives the countermeasure type and what happened to its selector. SelectAndApply also
    /// sends snapped for countermeasures that are applied without a selector.
    /// </summary>
    public delegate void SelectorCallback(CounterMeasureType countermeasureType, SelectorCallbackType actionType);

    #endregion

    // ========= Inherited functions ========= //

    #region Init Functions

    static HurricaneCountermeasureManager()
    {
        // Setup predefined countermeasure settings
        List<HurricaneCMSharedInfo> counterMeasures = new List<HurricaneCMSharedInfo>();
        // The static constructor fills the shared table before the class is first used.
        // RemoveEachTurnCountermeasures looks entries up by type, and it treats a type missing
        // from this table as one to remove each turn.
        counterMeasures.Add(new HurricaneCMSharedInfo(CounterMeasureType.ConnectionLockdown, "Flight cancelled", "Locks a connection from trafic.", new int[] { 100, 200, 300, 400 }, 1.5f, 15, true, "EventCard_Connection-lockdown_bg"));
        counterMeasures.Add(new HurricaneCMSharedInfo(CounterMeasureType.AirportLockdown, "Airport closed", "Will lock your airport from trafic.", new int[] { 500, 1000, 1500, 2000 }, 1f, 5, true, "EventCard_Airport-lockdown_bg"));
        counterMeasures.Add(new HurricaneCMSharedInfo(CounterMeasureType.DiversionAirport, "Alternate airport", "Assign any airport to divert your planes to.", new int[] { 500, 1000, 1500, 2000 }, 1.5f, 3, true, "EventCard_Diversion-airport_bg"));
        counterMeasures.Add(new HurricaneCMSharedInfo(CounterMeasureType.WeatherReport, "Weather report", "Shows you where the hurricane will travel.", new int[] { 3500, 5000, 7500, 12500 }, 0f, 1, false, "EventCard_Weather-report-uitgebreid_bg"));
        counterMeasures.Add(new HurricaneCMSharedInfo(CounterMeasureType.SuperManager, "Super CEO", "Will manage your entire fleet during the hurricane.", new int[] { 5000, 10000, 15000, 20000 }, 0f, 1, false, "EventCard_Super-manager_bg"));

        countermeasureSharedInfo = counterMeasures;
    }

    #endregion

    #region Game Loop

    /// <summary>
    /// Runs the base setup first, then creates the visualizer on this transform and subscribes to
    /// drag and tap gestures. OnDestroy unsubscribes exactly these two handlers.
    /// </summary>
    protected override void Init()
    {
        base.Init();

        // Create visualizer
        visualizer = new HurricaneCountermeasureController(myTransform);

        // Listen to user input events
        FingerGestureManager.Instance.OnDrag += OnDrag;
        FingerGestureManager.Instance.OnTap += OnTap;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Remove user input listeners
        FingerGestureManager.Instance.OnDrag -= OnDrag;
        FingerGestureManager.Instance.OnTap -= OnTap;
    }

    /// <summary>
    /// Stores the callback that selectors report to, and dims every visible connection so that
    /// later highlights stand out.
    /// </summary>
    internal void ActivateApplyMode(SelectorCallback selectCallback)
    {
        this.selectCallback = selectCallback;
        Dimm_AllConnections(); // Make unselectable connections less visible
    }

    /// <summary>
    /// Clears highlights and disposes all selectors without a fade-out. Countermeasures already
    /// applied stay in effect and stay in activeCountermeasures.
    /// </summary>
    internal void DeactivateApplyMode()
    {
        Unhighlight_Connections();
        Unhighlight_Airports();
        // Cleanup selection manually. Done directly instead of listed, same with the CM and animators.
        RemoveAllSelectors();
    }

    /// <summary>
    /// Besides clearing highlights and selectors, this calls RemoveAllCountermeasures, which undoes
    /// every visual effect and empties protectedObjects.
    /// </summary>
    public override void Deactivate()
    {
        base.Deactivate();

        Unhighlight_Connections();
        Unhighlight_Airports();
        // Cleanup countermeasures if we manually abort the escape (should not happen)
        RemoveAllSelectors();
        RemoveAllCountermeasures();
    }

    /// <summary>
    /// Game time reaches the visualizer only while the event is activated, and only after the base
    /// class has handled it.
    /// </summary>
    public override void UpdateGameTime(float globalGameTime, float deltaGameTime)
    {
        base.UpdateGameTime(globalGameTime, deltaGameTime);

        if (isActivated)
        {
            visualizer.UpdateGameTime(globalGameTime, deltaGameTime);
        }
    }

    /// <summary>
    /// Countermeasure visuals are shown only on the world layer and hidden on every other layer.
    /// </summary>
    protected override void OnGameLayerChanged(GameLayerType layerType)
    {
        base.OnGameLayerChanged(layerType);

        if (isActivated)
        {
            visualizer.SetVisibility(layerType == GameLayerType.world);
        }
    }

    /// <summary>
    /// The visualizer and the selector animation run only while activated, but the editor debug
    /// keys are checked every frame.
    /// </summary>
    private void Update()
    {
        if (isActivated)
        {
            visualizer.Update();
            UpdateCMSelectors();
        }

        UpdateDebug();
    }

    #endregion

    // ========= Public functions ========= //

    #region Apply countermeasures

    public bool SelectAndApply(CounterMeasureType type)
    {
        // If we try to add the same countermeasure don't do anything.
        if (currentSelector != null && currentSelector.type == type) { return false; }

        // Find all selectors that are still floating around an remove them since we want to create a new selector
        List<ActiveCMSelector> selectorsInDrag = activeSelectors.FindAll(item => item.snapToObject == null);

        // Only selectors that never snapped are faded out; snapped ones keep their countermeasure.
        // Each fade reports removed and clears all highlights, and the switch below sets
        // highlights again.
        foreach (ActiveCMSelector selector in selectorsInDrag)
        {
            FadeAndRemoveSelector(selector);
        }

        // Airport and connection countermeasures choose a selection mode and highlight their valid
        // targets. Every other type, such as WeatherReport or SuperManager, gets mode none and
        // needs no target.
        switch (type)
        {
            case CounterMeasureType.AirportLockdown:
                currentSelectMode = GlobeSelectionMode.airport;
                Dimm_AllConnections(); // Make unselectable connections less visible
                Highlight_LockdownAirports(); // Highlight selectable objects
                break;

            case CounterMeasureType.DiversionAirport:
                currentSelectMode = GlobeSelectionMode.airport;
                Dimm_AllConnections(); // Make unselectable connections less visible
                Highlight_DiversionAirports(); // Highlight selectable objects
                break;

            case CounterMeasureType.ConnectionLockdown:
                currentSelectMode = GlobeSelectionMode.connection;
                // Airport highlights left from an earlier airport selection are cleared, since
                // only connections are targets here.
                Unhighlight_Airports();
                Dimm_AllConnections(); // Make unselectable connections less visible
                Highlight_InRangeConnections(); // Highlight selectable objects
                break;

            default:
                currentSelectMode = GlobeSelectionMode.none;
                Dimm_AllConnections();
                Unhighlight_Airports();
                break;
        }

        // A targeted countermeasure gets a selector that the player must drop on the globe.
        // Otherwise it is applied at once with a null target key and audio on, and reported as
        // snapped. True is returned in both branches, even when no selector could be created.
        if (currentSelectMode != GlobeSelectionMode.none)
        {
            AddNewSelector(type, false);
        }
        else
        {
            AddNewCountermeasure(type, null, true);

            // Notify the selection callback
            if (selectCallback != null)
            {
                selectCallback.Invoke(type, SelectorCallbackType.snapped);
            }
        }

        return true;
    }

    #endregion

    // ========= Private functions ========= //

    #region Countermeasure selectors

    private ActiveCMSelector AddNewSelector(CounterMeasureType type, bool isNormal)
    {
        // Selectors live in the current event screen's countermeasure container. With no event
        // screen open, nothing is created and null is returned; LinkNewSelectorToCM checks for
        // that.
        BaseWorldEventScreen eventScreen = AMCore.Instance.worldEvents.manager.currentEventScreen;
        if (eventScreen != null)
        {
            ActiveCMSelector selector = ActiveCMSelector.CreateSelectorMarker(type);
            if (selector == null) return null;

            // The name uses the count before adding, e.g. a third selector for an airport lockdown
            // becomes CMSelector_2_AirportLockdown.
            selector.nameID = "CMSelector_" + activeSelectors.Count + "_" + type.ToString();
            // isNormal is true for selectors rebuilt around countermeasures that are already
            // applied. OnDrag also calls SetNormal once a drag moves an idle selector.
            if (isNormal) selector.SetNormal();
            eventScreen.counterMeasuresContainer.addChild(selector);
            activeSelectors.Add(selector);
            // The new selector becomes current, so SelectAndApply rejects the same type until this
            // one is tapped into place, dropped or removed.
            currentSelector = selector;
            return selector;
        }
        return null;
    }

    /// <summary>
    /// Starts a fade-out rather than disposing the selector. UpdateCMSelectors lowers
    /// stateProgression by 2 per second and calls RemoveSelector at 0, so a fully shown selector is
    /// gone after about half a second. No countermeasure is undone here, and callers pass only
    /// selectors that have no snap target.
    /// </summary>
    private void FadeAndRemoveSelector(ActiveCMSelector selector)
    {
        // Notify the selection callback
        if (selectCallback != null)
        {
            selectCallback.Invoke(selector.type, SelectorCallbackType.removed);
        }

        selector.state = ActiveCMSelector.State.fadeOut;

        // All highlights are cleared; a caller that starts a new selection highlights again
        // afterwards.
        Unhighlight_Connections();
        Unhighlight_Airports();
    }

    /// <summary>
    /// Disposes only selectors still in the list, so a second call for the same selector does
    /// nothing.
    /// </summary>
    private void RemoveSelector(ActiveCMSelector selector)
    {
        if (selector == null || activeSelectors == null) return;
        if (activeSelectors.Contains(selector))
        {
            activeSelectors.Remove(selector);
            selector.Dispose();
        }
    }

    /// <summary>
    /// Disposes every selector immediately without a fade, then clears the list and the current
    /// selector. No callback is invoked and no countermeasure is undone.
    /// </summary>
    private void RemoveAllSelectors()
    {
        if (activeSelectors == null || activeSelectors.Count == 0) return;

        for (int i = activeSelectors.Count; --i > -1;)
        {
            ActiveCMSelector selector = activeSelectors[i];
            activeSelectors[i].Dispose();
        }
        activeSelectors.Clear();
        currentSelector = null;
    }

    #endregion

    #region Find / Hover / Snap to items

    /// <summary>
    /// Moves, scales and fades every selector each frame. A selector with a snap target eases
    /// toward the target's projected screen point until it is within 5 pixels, then locks to it and
    /// follows the globe exactly. A selector without a target eases toward the finger.
    /// </summary>
    private void UpdateCMSelectors()
    {
        // Get camera to globe
        Camera cam = Camera.main;
        // Without an enabled main camera the globe cannot be projected, so nothing moves this
        // frame.
        if (cam == null || !cam.enabled) { return; }

        // Check if we have any levels
        if (activeSelectors == null || activeSelectors.Count == 0) { return; }

        // Walks backward because a finished fade-out removes the selector from the list inside the
        // loop.
        for (int a = activeSelectors.Count; --a > -1;)
        {
            // Get level
            ActiveCMSelector selector = activeSelectors[a];

            // Determine position on screen
            if (selector.snapWorldPos != Vector3.zero)
            {
                // A non-zero snapWorldPos is how a snap target is marked. SnapSelectorToGlobeItem
                // resets it to zero when it clears one.
                Vector2 goalScreenPos = cam.WorldToScreenPoint(selector.snapWorldPos);
                // Unity screen points count y from the bottom, while selector positions count from
                // the top. On a 1080-pixel-high screen, a projected y of 200 becomes 880.
                goalScreenPos.y = Screen.height - goalScreenPos.y;

                if (selector.isSnapped)
                {
                    selector.currentScreenPos = goalScreenPos;
                }
                else
                {
                    // A t of deltaTime times 30 closes about half the gap per frame at 60 frames
                    // per second. Vector2.Lerp clamps t at 1, so below 30 frames per second the
                    // selector jumps straight to the goal.
                    selector.currentScreenPos = Vector2.Lerp(selector.currentScreenPos, goalScreenPos, Time.deltaTime * 30f);
                    // A squared distance under 25 means closer than 5 pixels. From then on the
                    // selector is marked snapped and stops easing.
                    if ((selector.currentScreenPos - goalScreenPos).sqrMagnitude < 25)
                    {
                        selector.isSnapped = true;
                    }
                }
            }
            else
            {
                // Unsnapped selectors chase the finger position that OnDrag stores during a drag.
                selector.currentScreenPos = Vector2.Lerp(selector.currentScreenPos, selector.fingerScreenPos, Time.deltaTime * 30f);
            }

            // Get the information based on the current state
            Vector2 screenPos = selector.currentScreenPos;
            // width and height still hold last frame's size until the texture-based size below
            // replaces them. The fade-in start point uses them as an offset.
            float scaleWidth = selector.width;
            float scaleHeight = selector.height;

            // Fade-in raises stateProgression by 2 per second, so it lasts half a second. It
            // overwrites the position computed above: the start point is rebuilt each frame next
            // to the mouse, half a width right and one height down, and the selector slides from
            // there to the screen centre. Clamp01 makes the value reach exactly 1, which switches
            // the state to idle.
            if (selector.state == ActiveCMSelector.State.fadeIn)
            {
                selector.stateProgression = Mathf.Clamp01(selector.stateProgression + (Time.deltaTime * 2f));
                screenPos = new Vector2(Input.mousePosition.x + (scaleWidth / 2), Screen.height - Input.mousePosition.y + scaleHeight);
                selector.currentScreenPos = Vector2.Lerp(screenPos, new Vector2(Screen.width / 2f, Screen.height / 2f), selector.stateProgression);

                if (selector.stateProgression == 1) { selector.state = ActiveCMSelector.State.idle; }
            }
            else if (selector.state == ActiveCMSelector.State.fadeOut)
            {
                // Fade-out lowers stateProgression by 2 per second. At 0 the selector is disposed
                // and the rest of the loop body is skipped for it.
                selector.stateProgression = Mathf.Clamp01(selector.stateProgression - (Time.deltaTime * 2f));

                if (selector.stateProgression == 0)
                {
                    RemoveSelector(selector);
                    continue;
                }
            }

            if (selector.texture != null)
            {
                // A dragged selector is drawn at full texture size. Otherwise the scale grows with
                // stateProgression up to 0.75 for the current selector and 0.5 for others, e.g. a
                // 128-pixel texture gives 96 and 64 pixels when fully shown.
                selector.scaleFactor = selector.isDrag ? 1f : selector.stateProgression * ((selector == currentSelector) ? 0.75f : 0.5f);
                scaleWidth = selector.texture.width * selector.scaleFactor;
                scaleHeight = selector.texture.height * selector.scaleFactor;
            }

            // Fine tune settings
            selector.width = scaleWidth;
            selector.height = scaleHeight;
            // The local clickable rectangle follows the scaled size.
            selector.clickableArea = new Rect(0, 0, scaleWidth, scaleHeight);
            // The marker is centred on its point with its bottom edge selectorScreenOfsetY pixels
            // above it. For example, a 96 by 96 marker at (500, 400) is placed at x 452 and y 299.
            selector.y = selector.currentScreenPos.y - scaleHeight - selectorScreenOfsetY;
            selector.x = selector.currentScreenPos.x - (scaleWidth / 2);
            // Alpha is already full at a third of the progression, so a fade-out only turns the
            // marker transparent during its last sixth of a second.
            selector.alpha = Mathf.Clamp01(selector.stateProgression * 3f);
        }
    }

    // ========= User Interaction ========= //

    #region User Interaction Code

    void OnDrag(DragGesture gesture)
    {
        // At drag start, the first idle selector under the pointer, searched from the newest,
        // becomes current. A different current selector that never snapped is faded out first.
        // Clearing isSnapped makes UpdateCMSelectors ease the picked selector again toward
        // whatever target the next snap check gives it.
        if (gesture.Phase == ContinuousGesturePhase.Started)
        {
            // Update mouse position
            Vector2 mousePos = new Vector2(gesture.Position.x, Screen.height - gesture.Position.y);

            // Check for new picked visualized markers
            for (int i = activeSelectors.Count; --i > -1;)
            {
                ActiveCMSelector selector = activeSelectors[i];

                if (selector.state == ActiveCMSelector.State.idle && selector.IsMouseOverCurrently())
                {
                    // Remove previous selector if it was not snapped and the new selector is not the previous one
                    if (currentSelector != null && currentSelector != selector && currentSelector.snapToObject == null)
                    {
                        FadeAndRemoveSelector(currentSelector);
                    }
                    currentSelector = selector;
                    currentSelector.isSnapped = false;
                    break;
                }
            }
        }
        else if (gesture.Phase == ContinuousGesturePhase.Updated)
        {
            // Check for picking marker
            if (currentSelector != null)
            {
                // Update mouse position
                Vector2 mousePos = new Vector2(gesture.Position.x, Screen.height - gesture.Position.y);

                // Selectors that are still fading in or out are ignored while dragging.
                if (currentSelector.state == ActiveCMSelector.State.idle)
                {
                    currentSelector.SetNormal();
                    currentSelector.fingerScreenPos = mousePos;

                    // The pointer position is stored on every update, but the globe search runs
                    // only on frames whose count is a multiple of 10, about six times a second at
                    // 60 frames per second.
                    if ((Time.frameCount % 10) == 0)
                    {
                        SnapSelectorToGlobeItem(gesture.Position, currentSelector);
                    }
                }
            }
        }
        else
        {
            // Remove selection
            if (currentSelector != null && currentSelector.snapToObject == null)
            {
                // In any phase other than start and update, a selector left without a target is
                // faded out. In every case, no selector is current afterwards.
                FadeAndRemoveSelector(currentSelector);
            }
            currentSelector = null;
        }
    }

    /// <summary>
    /// A tap drops the current selector at the tapped point. Only a successful snap clears
    /// currentSelector, so after a miss the same selector can be tapped or dragged again.
    /// </summary>
    void OnTap(TapGesture gesture)
    {
        // Check for picking marker
        if (currentSelector != null && SnapSelectorToGlobeItem(gesture.Position, currentSelector))
        {
            // Remove selection
            currentSelector = null;
        }
    }

    #endregion

    /// <summary>
    /// Returns true when the object nearest the screen point is a valid, unprotected target. For a
    /// new target, the countermeasure placed on the previous one is undone, the new position and
    /// object are stored, a fresh countermeasure is applied and snapped is reported. Audio plays
    /// only on the selector's first placement. Landing on nothing valid undoes any previous
    /// placement, reports unsnapped and clears the snap fields.
    /// </summary>
    private bool SnapSelectorToGlobeItem(Vector2 screenPos, ActiveCMSelector selector)
    {
        // Use method in managers
        object foundObject = null;
        Vector3 foundWorldPos = Vector3.zero;

        AMCore.Instance.worldInputManager.FindClosestItemOnGlobe(screenPos, out foundObject, out foundWorldPos);

        // Check if we found object
        if (foundObject != null)                                // And we have an object
        {
            // A protected object, including the selector's own target once ApplyCountermeasure has
            // added it, returns false before any field changes, so the existing snap stays as it
            // is.
            if (protectedObjects.Contains(foundObject)) return false;   // We already locked this.. no thx.

            // Check if object has a certain type we want
            if (ValidateObjectUnderFinger(selector.type, foundObject))
            {
                // Check on new object
                if (selector.snapToObject != foundObject)
                {
                    // Cleanup previous countermeasure
                    if (selector.snapToObject != null)
                    {
                        // Undoing with highlightAfterwards set restores the target highlights, so
                        // the previous object becomes selectable again.
                        UndoCountermeasure(selector.resultCountermeasure, true);
                    }

                    // Update snap reference
                    selector.snapWorldPos = foundWorldPos;
                    selector.snapToObject = foundObject;

                    // Add new countermeasure
                    selector.resultCountermeasure = AddNewCountermeasure(selector.type, GetCMTargetKeyFromObject(foundObject), selector.isFirstTime);
                    selector.isFirstTime = false;

                    // Notify the selection callback
                    if (selectCallback != null)
                    {
                        selectCallback.Invoke(selector.type, SelectorCallbackType.snapped);
                    }
                }
                // True is also returned when the selector already points at this object.
                return true;
            }
        }

        // Clear selector reference
        if (selector.snapToObject != null)
        {
            // Cleanup previous countermeasure
            UndoCountermeasure(selector.resultCountermeasure, true);

            // Notify the selection callback
            if (selectCallback != null)
            {
                selectCallback.Invoke(selector.type, SelectorCallbackType.unsnapped);
            }
        }

        // Update snap reference
        selector.snapWorldPos = Vector3.zero;
        selector.snapToObject = null;
        return false;
    }

    /// <summary>
    /// Airport lockdown accepts an owned airport that is neither a diversion airport nor
    /// activity-locked. A diversion airport needs only the last two conditions, so unowned airports
    /// qualify. Connection lockdown accepts a connection that the zone reports as affected at 1.25,
    /// the same call Highlight_InRangeConnections uses. Every other pairing is rejected.
    /// </summary>
    bool ValidateObjectUnderFinger(CounterMeasureType requestType, object objUnderFinger)
    {
        // Check if object is airport and we can use airports
        if (objUnderFinger is AirportWO)
        {
            AirportWO airport = (AirportWO)objUnderFinger;

            if (requestType == CounterMeasureType.AirportLockdown)
            {
                return (airport.Owned && !airport.isDiversionAirport && !airport.ActivityLocked);
            }
            else if (requestType == CounterMeasureType.DiversionAirport)
            {
                return (!airport.isDiversionAirport && !airport.ActivityLocked);
            }
        }
        // Check if we have connection object and we can use connections
        else if (objUnderFinger is PassengerBridge)
        {
            if (requestType == CounterMeasureType.ConnectionLockdown)
            {
                return activeWorldEvent.zone.GetAffectedConnections(1.25f).Contains((PassengerBridge)objUnderFinger);
            }
        }

        return false;
    }

    /// <summary>
    /// Returns an airport's Key, or a connection's two airport keys joined by an underscore, e.g.
    /// keys A and B give A_B. Any other object gives null.
    /// </summary>
    string GetCMTargetKeyFromObject(object objUnderFinger)
    {
        // Check if object is airport
        if (objUnderFinger is AirportWO)
        {
            // Add airport countermeasure
            return ((AirportWO)objUnderFinger).Key;
        }
        // Check if we have connection object
        else if (objUnderFinger is PassengerBridge)
        {
            // Add connection countermeasure
            PassengerBridge connection = (PassengerBridge)objUnderFinger;
            return connection.airportKeyA + "_" + connection.airportKeyB;
        }

        return null;
    }


    #endregion

    #region Visualize game globe items

    /// <summary>
    /// Stops pulsing on every visible connection, then marks each one selected in a dark grey at
    /// half opacity. Highlight calls that follow pulse the valid connections on top of this.
    /// </summary>
    void Dimm_AllConnections()
    {
        // Get passenger visualizer
        PassengerConnectionVisualizer visualizer = AMCore.Instance.visualizers.passengerConnections;
        if (visualizer == null) { return; }

        SetConnectionPulse(visualizer.GetVisibleBridges(), Color.white, true);
        SetConnectionColor(visualizer.GetVisibleBridges(), new Color(0.25f, 0.25f, 0.25f, 0.5f), false);
    }

    /// <summary>
    /// Stops pulses and clears the selected flag on every visible connection.
    /// </summary>
    void Unhighlight_Connections()
    {
        // Get passenger visualizer
        PassengerConnectionVisualizer visualizer = AMCore.Instance.visualizers.passengerConnections;
        if (visualizer == null) { return; }

        SetConnectionPulse(visualizer.GetVisibleBridges(), Color.white, true);
        SetConnectionColor(visualizer.GetVisibleBridges(), Color.white, true);
    }

    /// <summary>
    /// Pulses green every connection the zone reports as affected at 1.25, except protected ones.
    /// No other pulse is stopped here, so connections pulsed earlier keep pulsing until
    /// Dimm_AllConnections or Unhighlight_Connections runs.
    /// </summary>
    void Highlight_InRangeConnections()
    {
        if (activeWorldEvent == null) { return; }

        List<PassengerBridge> allAffectedConnections = activeWorldEvent.zone.GetAffectedConnections(1.25f);
        allAffectedConnections = allAffectedConnections.FindAll(item => !protectedObjects.Contains(item));

        SetConnectionPulse(allAffectedConnections, Color.green, false);
    }

    /// <summary>
    /// Sorts airports into three groups: unowned in red, owned and inside the zone in green, owned
    /// and outside it in cyan. Owned airports that are activity-locked or already diversion
    /// airports get no highlight, which matches the lockdown rule in ValidateObjectUnderFinger.
    /// Existing highlights are stopped first, so airports that changed group lose their old colour.
    /// </summary>
    private void Highlight_LockdownAirports()
    {
        List<AirportWO> allAirports = AMCore.Instance.worldData.airports;
        List<AirportWO> allAffectedAirports = activeWorldEvent.zone.GetAffectedAirports();

        List<AirportWO> GoodAffectedAirports = new List<AirportWO>();    // Will be highlight in green [First check list,  Second Check list]
        List<AirportWO> BadAffected = new List<AirportWO>(); // Will be hightlighted red
        List<AirportWO> Others = new List<AirportWO>();      // Will be highlighted cyan

        // Loop thru all airports to find Good, Bad and Others
        for (int i = allAirports.Count; --i > -1;)
        {
            AirportWO current = allAirports[i];

            // Check for BAD
            if (!current.Owned)
            {
                BadAffected.Add(current);
            }
            else
            {
                // Check for OTHERS
                if (current.ActivityLocked || current.isDiversionAirport)
                {
                    continue;   // Skip this one because we don't want it in any group
                }

                // Check for GOOD
                if (allAffectedAirports.Contains(current))
                {
                    GoodAffectedAirports.Add(current);
                }
                else
                {
                    Others.Add(current);
                }
            }
        }

        // Now start highlighting with the groups
        AirportHighlighter highlighter = AMCore.Instance.visualizers.airportHighlighter;
        highlighter.StopAllHighlights();
        highlighter.HighlightAirports(GoodAffectedAirports, Color.green, 1.25f);  // Will be green
        highlighter.HighlightAirports(Others, Color.cyan, 1.0f); // Will be cyan
        highlighter.HighlightAirports(BadAffected, Color.red, 0.75f);  // Will be red
    }

    /// <summary>
    /// Uses the same grouping as Highlight_LockdownAirports, but unowned airports are shown in cyan
    /// at 0.65 instead of red. This matches ValidateObjectUnderFinger, which accepts unowned
    /// airports as diversion targets.
    /// </summary>
    private void Highlight_DiversionAirports()
    {
        List<AirportWO> allAirports = AMCore.Instance.worldData.airports;
        List<AirportWO> allAffectedAirports = activeWorldEvent.zone.GetAffectedAirports();

        List<AirportWO> GoodAffectedAirports = new List<AirportWO>();    // Will be highlight in green [First check list,  Second Check list]
        List<AirportWO> BadAffected = new List<AirportWO>(); // Will be hightlighted cyan
        List<AirportWO> Others = new List<AirportWO>();      // Will be highlighted cyan

        // Loop thru all airports to find Good, Bad and Others
        for (int i = allAirports.Count; --i > -1;)
        {
            AirportWO current = allAirports[i];

            // Check for BAD
            if (!current.Owned)
            {
                BadAffected.Add(current);
            }
            else
            {
                // Check for OTHERS
                if (current.ActivityLocked || current.isDiversionAirport)
                {
                    continue;   // Skip this one because we don't want it in any group
                }

                // Check for GOOD
                if (!allAffectedAirports.Contains(current))
                {
                    Others.Add(current);
                }
                else
                {
                    GoodAffectedAirports.Add(current);
                }
            }
        }

        // Now start highlighting with the groups
        AirportHighlighter highlighter = AMCore.Instance.visualizers.airportHighlighter;
        highlighter.StopAllHighlights();
        highlighter.HighlightAirports(GoodAffectedAirports, Color.green, 1.25f);  // Will be green
        highlighter.HighlightAirports(Others, Color.cyan, 1.0f); // Will be cyan
        highlighter.HighlightAirports(BadAffected, Color.cyan, 0.65f);  // Will be cyan
    }

    /// <summary>
    /// This also stops the single-airport highlights set by UndoCountermeasure.
    /// </summary>
    void Unhighlight_Airports()
    {
        AMCore.Instance.visualizers.airportHighlighter.StopAllHighlights();
    }

    /// <summary>
    /// When restore is set, pulsing stops and the colour is ignored. Otherwise each bridge starts
    /// pulsing in the colour, with int.MaxValue passed as the first argument.
    /// </summary>
    void SetConnectionPulse(IEnumerable<PassengerBridge> conns, Color color, bool restore)
    {
        const int FOREVER = int.MaxValue;
        foreach (PassengerBridge bridge in conns)
        {
            if (restore)
            {
                bridge.StopPulsing();
            }
            else
            {
                bridge.StartPulsing(FOREVER, color);
            }
        }
    }

    /// <summary>
    /// When restore is set, only isSelected is cleared and isSelectedColor is left as it was.
    /// Otherwise both are set.
    /// </summary>
    void SetConnectionColor(IEnumerable<PassengerBridge> conns, Color color, bool restore)
    {
        foreach (PassengerBridge bridge in conns)
        {
            if (restore)
            {
                bridge.isSelected = false;
            }
            else
            {
                bridge.isSelected = true;
                bridge.isSelectedColor = color;
            }
        }
    }

    #endregion

    #region CounterMeasures

    /// <summary>
    /// Reapplies the countermeasures stored on the event without unhighlighting or audio. It skips
    /// AddNewCountermeasure, which would add each one to the list a second time. In the
    /// turn_applyCM state, each countermeasure also gets a selector already snapped to its target.
    /// A SuperManager entry removes the effects and selectors restored earlier in this loop, but
    /// the list itself is not changed, so the loop continues.
    /// </summary>
    public void ResumeActiveCountermeasures()
    {
        if (activeWorldEvent == null || activeWorldEvent.activeCountermeasures == null || activeWorldEvent.activeCountermeasures.Count == 0)
        {
            return;
        }

        // Apply all the counter measures
        foreach (ActiveHurricaneCM cm in activeWorldEvent.activeCountermeasures)
        {
            if (DebugMaster.LOGS_LEVEL >= 3)
            {
                Debug.Log("ResumeActiveCountermeasures: " + cm.type + " -> " + cm.targetKey);
            }

            // Use direct applying instead of AddNewCountermeasure
            ApplyCountermeasure(cm, false, false);

            // Check if we want to fly the cm selectors to the countermeasures
            if (activeWorldEvent.state == WorldEventState.turn_applyCM)
            {
                LinkNewSelectorToCM(cm);
            }
        }
    }

    // We need to create selectors that are linked to the already applied cm's
    void LinkNewSelectorToCM(ActiveHurricaneCM counterMeasure)
    {
        // The selector starts fully shown and idle, with no fade-in. It keeps a reference to the
        // countermeasure, so moving it later undoes this one.
        if (counterMeasure == null) { return; }

        // Create a new selector
        ActiveCMSelector selector = AddNewSelector(counterMeasure.type, true);

        // Check if we were successful
        if (selector == null) { return; }

        // Apply snap settings
        selector.isSnapped = true;
        selector.state = ActiveCMSelector.State.idle;
        selector.stateProgression = 1.0f;
        selector.resultCountermeasure = counterMeasure;

        // Based on type determine what to snap TO
        switch (selector.type)
        {
            case CounterMeasureType.ConnectionLockdown:
                // Try to get the actual bridge instance
                PassengerBridge connection = GetBridgeByTargetKey(counterMeasure.targetKey);

                // The anchor is the connection's middle line point, e.g. 7 points give index 3. A
                // connection that is missing or has fewer than three points gets no snap target
                // here.
                if (connection != null && connection.linePoints != null && connection.linePoints.Length > 2)
                {
                    selector.snapToObject = connection;
                    selector.snapWorldPos = connection.linePoints[connection.linePoints.Length / 2];
                }

                break;

            case CounterMeasureType.AirportLockdown:
            case CounterMeasureType.DiversionAirport:

                // Try to get the actual airport instance
                AirportWO airport = AMCore.Instance.worldData.GetAirportByKey(counterMeasure.targetKey);

                // A missing airport leaves the selector without a snap target. Weather report and
                // super manager selectors never get one.
                if (airport != null)
                {
                    selector.snapToObject = airport;
                    selector.snapWorldPos = airport.WorldPosition;
                }

                break;

            default:
                // Nothing special today
                break;
        }
    }

    /// <summary>
    /// Creates, applies and records a countermeasure, and returns it, or null when no event is
    /// active. It is recorded even if applying it reports false.
    /// </summary>
    public ActiveHurricaneCM AddNewCountermeasure(CounterMeasureType type, string targetKey, bool playAudio = true)
    {
        if (activeWorldEvent == null) { return null; }

        if (DebugMaster.LOGS_LEVEL >= 3)
            Debug.Log("AddNewCountermeasure: " + type);

        // Create new countermeasure
        ActiveHurricaneCM cm = new ActiveHurricaneCM(type, targetKey);

        // The list is cleared before applying, and applying a SuperManager removes every other
        // effect. Afterwards the list holds only the super manager.
        if (type == CounterMeasureType.SuperManager)
        {
            activeWorldEvent.activeCountermeasures.Clear();    // Always clear all CM's that exists before adding a super manager
        }

        // Add to visualizer
        ApplyCountermeasure(cm, true, playAudio);

        // Remember which countermeasures this event has (store for savegame)
        activeWorldEvent.activeCountermeasures.Add(cm);

        return cm;
    }

    /// <summary>
    /// Returns what the effect call reports. It returns false when world data, the countermeasure
    /// or the event is missing, when a bridge cannot be resolved, or when the type has no effect.
    /// An analytics event is sent on every call, including calls from ResumeActiveCountermeasures.
    /// </summary>
    public bool ApplyCountermeasure(ActiveHurricaneCM countermeasure, bool unhighlightAfterwards, bool playAudio)
    {
        WorldData worldData = AMCore.Instance.worldData;
        if (worldData == null || countermeasure == null) { return false; }

        if (activeWorldEvent == null) { return false; }

        AnalyticsBinding.doEvent(AnalyticsEventTypes.InteractableTap, "Place countermeasure", countermeasure.type.ToString());

        switch (countermeasure.type)
        {
            case CounterMeasureType.AirportLockdown:

                // The airport joins protectedObjects so no selector can pick it again.
                // unhighlightAfterwards removes only this airport's highlight.
                AirportWO tgtAirport = worldData.GetAirportByKey(countermeasure.targetKey);
                protectedObjects.Add(tgtAirport);
                if (unhighlightAfterwards)
                    AMCore.Instance.visualizers.airportHighlighter.StopHighlight(countermeasure.targetKey);

                if (playAudio)
                    GRPCore.Instance.simpleAudioManager.Play(2, "AirportClosed");

                return visualizer.ApplyCounterMeasure_LockAirport(tgtAirport);

            case CounterMeasureType.ConnectionLockdown:

                // Dimming removes the green pulses from all in-range connections, not only from
                // the chosen one.
                if (unhighlightAfterwards)
                    Dimm_AllConnections();

                // If no bridge matches the key, nothing is protected and the method returns false.
                PassengerBridge bridge = GetBridgeByTargetKey(countermeasure.targetKey);
                if (bridge != null)
                {
                    protectedObjects.Add(bridge);

                    if (playAudio)
                        GRPCore.Instance.simpleAudioManager.Play(2, "FlightCancelled");
                    return bridge.LockActivity();
                }

                break;

            case CounterMeasureType.DiversionAirport:

                AirportWO tgtAirport2 = worldData.GetAirportByKey(countermeasure.targetKey);
                protectedObjects.Add(tgtAirport2);
                if (unhighlightAfterwards)
                    AMCore.Instance.visualizers.airportHighlighter.StopHighlight(countermeasure.targetKey);

                if (playAudio)
                    GRPCore.Instance.simpleAudioManager.Play(2, "AlternateAirport");

                return visualizer.ApplyCounterMeasure_DiversionAirport(tgtAirport2);

            // All visual effects and selectors are removed, and protectedObjects is emptied,
            // before the super manager is applied.
            case CounterMeasureType.SuperManager:
                RemoveAllCountermeasures();
                RemoveAllSelectors();

                if (playAudio)
                    GRPCore.Instance.simpleAudioManager.Play(2, "SuperManager");

                return visualizer.ApplyCounterMeasure_SuperManager(activeWorldEvent);

            case CounterMeasureType.WeatherReport:

                if (playAudio)
                    GRPCore.Instance.simpleAudioManager.Play(2, "WeatherReport");

                return visualizer.ApplyCounterMeasure_WeatherInfo(activeWorldEvent);

            default:

                // Nothing special today
                break;
        }

        return false;
    }

    /// <summary>
    /// Reverses one countermeasure and removes it from the event's list if it is present. With
    /// highlightAfterwards set, the matching targets are highlighted again. Otherwise a released
    /// airport only loses its highlight.
    /// </summary>
    public void UndoCountermeasure(ActiveHurricaneCM countermeasure, bool highlightAfterwards)
    {
        WorldData worldData = AMCore.Instance.worldData;
        if (worldData == null || countermeasure == null) { return; }

        if (activeWorldEvent == null) { return; }

        AnalyticsBinding.doEvent(AnalyticsEventTypes.InteractableTap, "Undo countermeasure", countermeasure.ToString());

        AirportWO unlockAfterwards = null;

        switch (countermeasure.type)
        {
            case CounterMeasureType.AirportLockdown:
                AirportWO airport = worldData.GetAirportByKey(countermeasure.targetKey);
                visualizer.UndoCounterMeasure_LockAirport(airport);
                protectedObjects.Remove(airport);

                // Stored so the code after the switch can set this airport's own highlight.
                unlockAfterwards = airport;

                // The whole lockdown grouping is redrawn first, and the code after the switch then
                // paints this airport green on top.
                if (highlightAfterwards)
                    Highlight_LockdownAirports();

                break;

            case CounterMeasureType.ConnectionLockdown:

                PassengerBridge bridge = GetBridgeByTargetKey(countermeasure.targetKey);
                if (bridge != null)
                {
                    bridge.UnlockActivity();
                    protectedObjects.Remove(bridge);

                    if (highlightAfterwards)
                        Highlight_InRangeConnections();
                }

                break;

            case CounterMeasureType.DiversionAirport:

                AirportWO airport2 = worldData.GetAirportByKey(countermeasure.targetKey);
                visualizer.UndoCounterMeasure_DiversionAirport(airport2);
                protectedObjects.Remove(airport2);

                unlockAfterwards = airport2;

                if (highlightAfterwards)
                    Highlight_DiversionAirports();
                break;

            case CounterMeasureType.SuperManager:
                visualizer.UndoCounterMeasures_SuperManagers();
                break;

            case CounterMeasureType.WeatherReport:
                visualizer.UndoCounterMeasures_WeatherInfo();
                break;

            default:

                // Nothing special today
                break;
        }

        // Only the two airport cases set this, so the other types skip the single-airport step.
        if (unlockAfterwards != null)
        {
            if (highlightAfterwards)
                AMCore.Instance.visualizers.airportHighlighter.HighlightAirport(unlockAfterwards, Color.green);
            else
                AMCore.Instance.visualizers.airportHighlighter.StopHighlight(unlockAfterwards.Key);
        }

        // Remove from world event
        if (activeWorldEvent.activeCountermeasures != null && activeWorldEvent.activeCountermeasures.Contains(countermeasure))
        {
            activeWorldEvent.activeCountermeasures.Remove(countermeasure);
        }
    }

    /// <summary>
    /// Walks the list backward because entries are removed inside the loop. A countermeasure whose
    /// shared info has removeEachTurn set, or which has no shared info, is undone without new
    /// highlights; the others stay active. Afterwards every selector is disposed, including
    /// selectors of countermeasures that remain.
    /// </summary>
    public void RemoveEachTurnCountermeasures()
    {
        if (activeWorldEvent != null && activeWorldEvent.activeCountermeasures != null)
        {
            for (int i = activeWorldEvent.activeCountermeasures.Count; --i > -1;)
            {
                ActiveHurricaneCM cm = activeWorldEvent.activeCountermeasures[i];
                HurricaneCMSharedInfo cmInf = countermeasureSharedInfo.Find(item => item.type == cm.type);

                if (cmInf == null || cmInf.removeEachTurn)
                {
                    UndoCountermeasure(cm, false);
                    activeWorldEvent.activeCountermeasures.Remove(cm);
                }
            }
        }

        RemoveAllSelectors();	// Remove selectors not linked to any
    }

    /// <summary>
    /// Disposes all selectors, undoes every kind of effect through the visualizer and empties
    /// protectedObjects. The event's activeCountermeasures list is left unchanged.
    /// </summary>
    public void RemoveAllCountermeasures()
    {
        RemoveAllSelectors();
        visualizer.UndoCounterMeasures_LockAirport();
        visualizer.UndoCounterMeasures_LockedConnections();
        visualizer.UndoCounterMeasures_DiversionAirports();
        visualizer.UndoCounterMeasures_WeatherInfo();
        visualizer.UndoCounterMeasures_SuperManagers();

        protectedObjects.Clear();
    }

    /// <summary>
    /// If GetConnectionKeys cannot split the key, null is returned without asking the connection
    /// visualizer.
    /// </summary>
    private PassengerBridge GetBridgeByTargetKey(string targetKey)
    {
        // Split into airport keys
        string airportKeyA, airportKeyB;
        if (!ActiveHurricaneCM.GetConnectionKeys(targetKey, out airportKeyA, out airportKeyB))
        {
            return null;
        }

        // Try to get the actual bridge instance
        return AMCore.Instance.visualizers.passengerConnections.GetBridge(airportKeyA, airportKeyB);
    }

    #endregion

    // ========= Debug functions ========= //

    #region Debug Functions

    void UpdateDebug()
    {
        // These keys work only when running in the Windows or macOS editor. Keys 1, 2 and 3 start
        // the same selection flow the player uses.
        if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
        {
            // Will use at all times. To apply counter measures.
            if (Input.GetKeyUp("1"))
            {
                SelectAndApply(CounterMeasureType.AirportLockdown);
            }
            if (Input.GetKeyUp("2"))
            {
                SelectAndApply(CounterMeasureType.ConnectionLockdown);
            }
            if (Input.GetKeyUp("3"))
            {
                SelectAndApply(CounterMeasureType.DiversionAirport);
            }
            // Undoes all visual effects and clears the stored list in one step, without going
            // through UndoCountermeasure or its highlights.
            if (Input.GetKeyUp("u"))
            {
                // Undo all
                visualizer.UndoCounterMeasures_LockAirport();
                visualizer.UndoCounterMeasures_LockedConnections();
                visualizer.UndoCounterMeasures_DiversionAirports();
                visualizer.UndoCounterMeasures_SuperManagers();
                visualizer.UndoCounterMeasures_WeatherInfo();

                if(activeWorldEvent != null)
                { activeWorldEvent.activeCountermeasures.Clear(); }
            }
            // Marks every airport as disabled. With an active event, the same key press also
            // reaches the d branch below, which adds a diversion airport countermeasure.
            if (Input.GetKeyUp("d"))
            {
                foreach (AirportWO airport in AMCore.Instance.worldData.airports)
                {
                    airport.IsDisabled = true;
                }
            }

            // Need active CM event for these debug operations.
            if (isActivated && activeWorldEvent != null)
            {
                // These keys skip selectors and add countermeasures with audio. l and d use the
                // first selected airport, c uses the selected bridge, and s and w need no target.
                if (Input.GetKeyUp("l"))
                {
                    AirportWO airport = AMCore.Instance.worldData.airports.Find(item => item.myComponent != null && item.myComponent.isSelected);

                    if (airport != null)
                    {
                        AddNewCountermeasure(CounterMeasureType.AirportLockdown, airport.Key);
                    }
                }
                else if (Input.GetKeyUp("c"))
                {
                    PassengerBridge connection = AMCore.Instance.visualizers.passengerConnections.selectedBridge;
                    if (connection != null)
                    {
                        // The key joins the connection's start and destination keys with an
                        // underscore, the shape GetBridgeByTargetKey splits.
                        AddNewCountermeasure(CounterMeasureType.ConnectionLockdown, connection.connectionAB.StartKey + "_" + connection.connectionAB.DestinationKey);
                    }
                }
                else if (Input.GetKeyUp("d"))
                {
                    AirportWO airport = AMCore.Instance.worldData.airports.Find(item => item.myComponent != null && item.myComponent.isSelected);

                    if (airport != null)
                    {
                        AddNewCountermeasure(CounterMeasureType.DiversionAirport, airport.Key);
                    }
                }
                else if (Input.GetKeyUp("s"))
                {
                    AddNewCountermeasure(CounterMeasureType.SuperManager, null);
                }
                else if (Input.GetKeyUp("w"))
                {
                    AddNewCountermeasure(CounterMeasureType.WeatherReport, null);
                }
            }
        }

    }

    #endregion
}
