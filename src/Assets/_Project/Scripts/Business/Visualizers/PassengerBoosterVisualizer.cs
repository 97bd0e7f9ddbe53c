using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Visualizer for handling: PassengerGate boosters (drawing buttons around gates)
/// </summary>
public class PassengerBoosterVisualizer : MonoBehaviour
{
    #region EXPOSED CONSTANTS / HANDLES
    public int GUIDepth = -1;
    public float tapGateMaxDist = 200f;

    // Textures
    public Texture2D btnFastForward_Normal;
    public Texture2D btnFastForward_Over;
    public Texture2D btnSleep_Normal;
    public Texture2D btnSleep_Over;
    public Texture2D btnPresent_Normal;
    public Texture2D btnPresent_Over;
    public Texture2D infoBG;
    public Material guiBoosterMaterial;
    #endregion

    #region HIDDEN CONSTANTS / HANDLES
    private float buttonTapExtraTime = 0.1f;    // Buffer time for GUI to detect taps while animating
    private float fadeTime = 0.85f;
    #endregion

    #region PROPERTIES
    public bool isActive;
    public bool hasSelection {
        get {
            return !(currentGate == null);
        }
    }
    #endregion

    #region INTERNALS
    /// <summary>
    /// Generic Types of Boosters
    /// </summary>
    private enum PassengerBoosterType { fastForward, sleep, present };

    private GateWO currentGate = null;
    private Vector3 currentGatePos = Vector3.zero;

    public Rect btnFastForwardRect = new Rect();
    public Rect btnSleepRect = new Rect();
    public Rect btnPresentRect = new Rect();
    private Dictionary<PassengerBoosterType, Texture2D> priceTextures = new Dictionary<PassengerBoosterType, Texture2D>();    // Passenger booster button values
    private Texture2D txtInfoPassengers = null;  // Gate passengers value label
    private Texture2D txtInfoPopularity = null;  // Gate popularity value label

    // Particle stuff
    public Texture2D particlesFastForward;
    private Material fastForwardMaterial;
    private int currentFastForwardPrice = 0;
    public Texture2D particlesSleep;
    private Material sleepMaterial;
    private int currentSleepPrice = 0;
    public Texture2D particlesPresent;
    private Material presentMaterial;
    private int currentPresentPrice = 0;

    // Replenish times
    public float replenishFastForwardTime = 30f;
    public float replenishSleepTime = 10f;
    public float replenishPresentTime = 20f;
    private Dictionary<PassengerBoosterType, float> replenishTimes = new Dictionary<PassengerBoosterType, float>(); // Stored as GlobalGameTime, if no cooldown stored as -1

    private bool fadeIn = false;
    private bool fadeOut = false;
    private float fadeLerp = 0f;
    private Dictionary<PassengerBoosterType, float> tapTimes = new Dictionary<PassengerBoosterType, float>();   // Stored as last tap, for button feedback
    #endregion


    #region MAIN
    // Use this for initialization
    void Start() {
        fastForwardMaterial = (Material)Material.Instantiate(guiBoosterMaterial);
        sleepMaterial = (Material)Material.Instantiate(guiBoosterMaterial);
        presentMaterial = (Material)Material.Instantiate(guiBoosterMaterial);

        AMCore.Instance.gameLayerManager.OnChangeLayerStart += OnChangeLayerStart;  // Register layer change event
    }

    void OnDestroy() {
        if (AMCore.Instance.gameLayerManager != null) {
            AMCore.Instance.gameLayerManager.OnChangeLayerStart -= OnChangeLayerStart;  // Unregister layer change event
        }
    }
    /// <summary>
    /// Event: When current game layer starts changing
    /// </summary>
    /// <param name="currentGameLayer"></param>
    void OnChangeLayerStart(GameLayerType currentGameLayer) {
        if (currentGameLayer == GameLayerType.world) {
            Deselect(false, true);
        }
    }
    #endregion

    #region BOOSTER SELECTION
    /// <summary>
    /// Try trapping the games position for nearest PassengerBridge (and consequently PassengerGate) to open up PassengerBoosterVisualization.
    /// </summary>
    /// <param name="fingerPos"></param>
    /// <returns></returns>
    public bool TryTapGatePassengers(Vector2 fingerPos) {
        GateWO gateUnderFinger = null;
        if (TrySelectGatePassengers(fingerPos, out gateUnderFinger)) {
            SelectGate(gateUnderFinger);    // we selected a gote
            return true;
        } else {
            Deselect();     // deselect (for any reason)
            return false;
        }
    }
    /// <summary>
    /// Try to select a PassengerGate at a certain screen position (fingerPos).
    /// </summary>
    /// <param name="fingerPos"></param>
    /// <param name="gateUnderFinger"></param>
    /// <returns></returns>
    public bool TrySelectGatePassengers(Vector2 fingerPos, out GateWO gateUnderFinger) {
        List<PassengerBridge> validBridges = AMCore.Instance.visualizers.passengerConnections.GetVisibleBridges();

        Camera cam = Camera.main;
        Vector3 camPos = cam.transform.position;

        // Loop through valid bridges to and see if were near, keep track of closest bridge
        float closestDist = float.MaxValue;
        GateWO closestGate = null;
        foreach (PassengerBridge bridge in validBridges) {
            if (Vector3.Dot(camPos, bridge.platformPosA) > 0) {  // only calc for platforms which we're facing
                float sqrDist = ((Vector2)cam.WorldToScreenPoint(bridge.platformPosA) - fingerPos).sqrMagnitude;
                if (sqrDist < closestDist) {
                    closestDist = sqrDist;
                    closestGate = bridge.connectionAB.Gate;
                }
            }

            if (Vector3.Dot(camPos, bridge.platformPosB) > 0) {  // only calc for platforms which we're facing
                float sqrDist = ((Vector2)cam.WorldToScreenPoint(bridge.platformPosB) - fingerPos).sqrMagnitude;
                if (sqrDist < closestDist) {
                    closestDist = sqrDist;
                    closestGate = bridge.connectionBA.Gate;
                }
            }
        }

        if (closestGate != null && Mathf.Sqrt(closestDist) < tapGateMaxDist) {
            gateUnderFinger = closestGate;
            return true;
        } else {
            gateUnderFinger = null;
            return false;
        }
    }

    /// <summary>
    /// Call this on MouseDown so individual booster button will get a "input mouse" state.
    /// </summary>
    /// <param name="fingerPos"></param>
    public void OnMouseDownUpdate(Vector2 fingerPos) {
        if (!isActive || currentGate == null) {
            return;
        }

        // Convert screen space
        fingerPos.y = Screen.height - fingerPos.y;

        if (btnFastForwardRect.Contains(fingerPos)) {
            SetTapTimeStamp(PassengerBoosterType.fastForward);
        } else if (btnPresentRect.Contains(fingerPos)) {
            SetTapTimeStamp(PassengerBoosterType.present);
        } else if (btnSleepRect.Contains(fingerPos)) {
            SetTapTimeStamp(PassengerBoosterType.sleep);
        }
    }
    /// <summary>
    /// If we've tapped/clicked one of the PassengerBooster buttons (on the gate)
    /// </summary>
    /// <param name="fingerPos"></param>
    /// <returns></returns>
    public bool OnTapUpdate(Vector2 fingerPos) {
        // Safetycheck
        if (!isActive || currentGate == null) {
            return false;
        }

        // Convert screen space
        fingerPos.y = Screen.height - fingerPos.y;

        // Button FastForward
        if (btnFastForwardRect.Contains(fingerPos)) {      // GotoNextGate
            if (GetBoostProgress(PassengerBoosterType.fastForward) == 1f && currentFastForwardPrice > 0) {
                if (currentGate != null) {
                    AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Passenger booster - Send away", currentGate.ParentAirportKey);
                    AnalyticsBinding.doEvent(AnalyticsEventTypes.InteractableTap, "Passenger booster", "Send away");
                }
                ExecuteBooster_FastForward();
            } else {
                GRPCore.Instance.simpleAudioManager.Play(AEAudioChannel.worldLayer, "NotEnoughMoney", 1f);
            }
            return true;

            // Button Present
        } else if (btnPresentRect.Contains(fingerPos)) {      // GivePresents
            if (GetBoostProgress(PassengerBoosterType.present) == 1f && currentPresentPrice > 0) {
                if (currentGate != null) {
                    AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Passenger booster - Give presents", currentGate.ParentAirportKey);
                    AnalyticsBinding.doEvent(AnalyticsEventTypes.InteractableTap, "Passenger booster", "Give presents");
                }
                ExecuteBooster_GivePresents();
            } else {
                GRPCore.Instance.simpleAudioManager.Play(AEAudioChannel.worldLayer, "NotEnoughMoney", 1f);
            }
            return true;

            // Button Bed
        } else if (btnSleepRect.Contains(fingerPos)) {      // GotoSleep
            if (GetBoostProgress(PassengerBoosterType.sleep) == 1f && currentSleepPrice > 0) {
                if (currentGate != null) {
                    AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Passenger booster -  Bed", currentGate.ParentAirportKey);
                    AnalyticsBinding.doEvent(AnalyticsEventTypes.InteractableTap, "Passenger booster", "Bed");
                }
                ExecuteBooster_GotoSleep();
            } else {
                GRPCore.Instance.simpleAudioManager.Play(AEAudioChannel.worldLayer, "NotEnoughMoney", 1f);
            }
            return true;
        } else {
            Deselect();
            return false;
        }
    }
    #endregion


    /// <summary>
    /// Select a PassengerGate to generate Gate Information and Gate Booster buttons
    /// </summary>
    /// <param name="currentGate"></param>
    public void SelectGate(GateWO currentGate) {
        if (isActive || currentGate == null) {
            return;
        }

        // Analytics
        AnalyticsBinding.doEvent(AnalyticsEventTypes.InteractableTap, "Passenger", currentGate.ParentAirportKey);

        isActive = true;

        // We're doing something on the card manager so disable other taps :]
        CardManager.selectedPassengerVisualiser = true;
        fadeIn = true;

        // Set flag in Gate for Boost
        currentGate.isSelectedForBoost = true;
        this.currentGate = currentGate;

        // Try to get bridge for nicer grip on positions :P
        PassengerBridge bridge = AMCore.Instance.visualizers.passengerConnections.GetBridge(currentGate.ParentAirportKey, currentGate.DestinationKey, false, true);
        if (bridge == null) {
            return;
        }

        // Update positions and calc new stats & layout
        currentGatePos = (currentGate.ParentAirportKey == bridge.airportKeyA) ? bridge.platformPosA : bridge.platformPosB;

        UpdatePriceTextures();
        UpdateGateInfoTextures();

        // Change the card
        AMCore.Instance.hudManager.cardManager.PopulateCards(new List<object>(), currentGate, new Vector2(-300f, 0f), false, true);

        // We don't want icons
        if (AMCore.Instance.visualizers.worldAirportIcons != null) {
            AMCore.Instance.visualizers.worldAirportIcons.Hide(false);
        }
    }
    /// <summary>
    /// Deselect active PassengerGate 
    /// </summary>
    /// <param name="instant"></param>
    public void Deselect(bool enableAirportIcons = true, bool instant = false) {
        if (!isActive) {
            return;
        }

        if (instant) {      // we need to stop a perhaps running coroutine / fade anims
            executeDeselect();
        } else {
            fadeOut = true;
        }

        // Back to Gate window, hide all detailed stuff
        if (enableAirportIcons && AMCore.Instance.visualizers.worldAirportIcons != null) {
            AMCore.Instance.visualizers.worldAirportIcons.Show();
        }
    }
    void executeDeselect() {
        isActive = false;
        CardManager.selectedPassengerVisualiser = false;

        // Reset Gate
        if (currentGate != null) {
            currentGate.isSelectedForBoost = false;
        }
        currentGate = null;
        currentGatePos = Vector3.zero;
    }


    #region UPDATE
    void Update() {
        // Safety check
        if (!isActive) {
            return;
        }

        // Update textures sometimes (time - passengers flying in)
        if (Time.frameCount % 90 == 0) {
            UpdatePriceTextures();
            UpdateGateInfoTextures();
        }

        // Check if gates dissapear as we're hiding / deselecting all this crap
        if (AMCore.Instance.visualizers.passengerConnections != null && !AMCore.Instance.visualizers.passengerConnections.passengerDoodlesVisible) {
            Deselect();
        }

        // Fade in / Fade out
        if (fadeIn) {
            fadeLerp = Mathf.Clamp01(fadeLerp + Time.deltaTime / fadeTime);
            if (fadeLerp == 1f) {
                fadeIn = false;
            }
        } else if (fadeOut) {
            fadeLerp = Mathf.Clamp01(fadeLerp - Time.deltaTime / fadeTime);
            if (fadeLerp == 0f) {
                fadeOut = false;
                executeDeselect();
            }
        }
    }

    #endregion

    #region BOOSTER BUTTONS (GStates)
    /// <summary>
    /// Draw GUIs buttons on the Gate's directional vector
    /// </summary>
    public void DrawBoosterButtons() {
        int prevDepth = GUI.depth;  // Store GUIDepth to not mess with other GUIs

        if (!isActive) {
            return;
        }

        // Booster button textures
        Texture2D btnTexFF = GetBtnTexture(PassengerBoosterType.fastForward);
        Texture2D btnTexSleep = GetBtnTexture(PassengerBoosterType.sleep);
        Texture2D btnTexPresent = GetBtnTexture(PassengerBoosterType.present);

        Vector2 screenPos = Camera.main.WorldToScreenPoint(currentGatePos);
        screenPos.y = Screen.height - screenPos.y;

        if (screenPos.x < -150 || screenPos.x > Screen.width + 150) {
            Deselect();
        }
        if (screenPos.y < -150 || screenPos.y > Screen.height +150) {
            Deselect();
        }

        // Draw info field
        float infoPosScale = Mathf.Clamp01(fadeLerp * 3f);
        GUI.color = new Color(1f, 1f, 1f, infoPosScale);
        Rect rectInfoBG = new Rect(screenPos.x - (infoBG.width * infoPosScale) / 2, screenPos.y - (110f * infoPosScale), infoBG.width * infoPosScale, infoBG.height * infoPosScale);
        Rect rectInfoPassengers = new Rect(screenPos.x - (10f * infoPosScale), screenPos.y - (100f * infoPosScale), txtInfoPassengers.width * infoPosScale, txtInfoPassengers.height * infoPosScale);
        Rect rectInfoPopularity = new Rect(screenPos.x - (10f * infoPosScale), screenPos.y - (70f * infoPosScale), txtInfoPopularity.width * infoPosScale, txtInfoPopularity.height * infoPosScale);
        GUI.DrawTexture(rectInfoBG, infoBG);            // BG
        GUI.DrawTexture(rectInfoPassengers, txtInfoPassengers); // TEXT
        GUI.DrawTexture(rectInfoPopularity, txtInfoPopularity); // TEXT
        GUI.color = Color.white;

        // Animate all GUI buttons
        float posScale = Mathf.Clamp01(fadeLerp * 3f - 0.2f);
        float posScale2 = Mathf.Clamp01(fadeLerp * 3f - 0.4f);
        float posScale3 = Mathf.Clamp01(fadeLerp * 3f - 0.6f);

        // Pos pixel offset
        Vector2 btnOffset = new Vector2(85, 75);
        float btnHeightOffset = 180;
        btnFastForwardRect = new Rect(screenPos.x - (btnTexFF.width / 2f - btnOffset.x) * posScale, screenPos.y - (btnTexFF.height / 2f + btnOffset.y) * posScale, btnTexFF.width * posScale, btnTexFF.height * posScale);
        btnSleepRect = new Rect(screenPos.x - (btnTexSleep.width / 2f + btnOffset.x) * posScale3, screenPos.y - (btnTexSleep.height / 2f + btnOffset.y) * posScale3, btnTexSleep.width * posScale3, btnTexSleep.height * posScale3);
        btnPresentRect = new Rect(screenPos.x - (btnTexSleep.width / 2f) * posScale2, screenPos.y - (btnHeightOffset) * posScale2, btnTexSleep.width * posScale2, btnTexSleep.height * posScale2);

        GUI.depth = GUIDepth;

        float progressFF = GetBoostProgress(PassengerBoosterType.fastForward);
        float progressSleep = GetBoostProgress(PassengerBoosterType.sleep);
        float progressPresent = GetBoostProgress(PassengerBoosterType.present);

        float fadeLerpFF = progressFF == 1f ? fadeLerp : fadeLerp * 0.65f;
        float fadeLerpSleep = progressSleep == 1f ? fadeLerp : fadeLerp * 0.65f;
        float fadeLerpPresent = progressPresent == 1f ? fadeLerp : fadeLerp * 0.65f;

        fastForwardMaterial.SetFloat("_Alpha", fadeLerpFF);
        fastForwardMaterial.SetFloat("_Progress", progressFF);
        Graphics.DrawTexture(btnFastForwardRect, btnTexFF, fastForwardMaterial);

        sleepMaterial.SetFloat("_Alpha", fadeLerpSleep);
        sleepMaterial.SetFloat("_Progress", progressSleep);
        Graphics.DrawTexture(btnSleepRect, btnTexSleep, sleepMaterial);

        presentMaterial.SetFloat("_Alpha", fadeLerpPresent);
        presentMaterial.SetFloat("_Progress", progressPresent);
        Graphics.DrawTexture(btnPresentRect, btnTexPresent, presentMaterial);

        // Draw Price Labels
        if (fadeLerpFF == 1f) {
            DrawPriceLabel(PassengerBoosterType.fastForward, btnFastForwardRect);
        }
        if (fadeLerpSleep == 1f) {
            DrawPriceLabel(PassengerBoosterType.sleep, btnSleepRect);
        }
        if (fadeLerpPresent == 1f) {
            DrawPriceLabel(PassengerBoosterType.present, btnPresentRect);
        }

        // Set GUI.depth back
        GUI.depth = prevDepth;
    }
    /// <summary>
    /// Draw Price Label on parent button rect
    /// </summary>
    /// <param name="type"></param>
    /// <param name="parentBtnRect"></param>
    private void DrawPriceLabel(PassengerBoosterType type, Rect parentBtnRect) {
        Texture2D priceTexture = priceTextures[type];
        Rect priceRect = new Rect(parentBtnRect.x + 22f, parentBtnRect.y + 8f, priceTexture.width, priceTexture.height);

        Graphics.DrawTexture(priceRect, priceTexture);
    }

    /// <summary>
    /// Mouse button feedback stuff (ie not tapping but holding the mouse down)
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    private void SetTapTimeStamp(PassengerBoosterType type) {
        if (!tapTimes.ContainsKey(type)) {
            tapTimes.Add(type, GameTime.GlobalGameTime);
        } else {
            tapTimes[type] = GameTime.GlobalGameTime;
        }
    }
    /// <summary>
    /// Mouse button feedback stuff (ie not tapping but holding the mouse down)
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    private Texture2D GetBtnTexture(PassengerBoosterType type) {
        if (!tapTimes.ContainsKey(type)) {
            tapTimes.Add(type, -1f);
        }

        // Determine if this button was tapped last x seconds -> else return normal
        bool returnNormalState = false;

        if (tapTimes[type] == -1f) {      // no value for type
            returnNormalState = true;
        } else {        // check for active tap
            if (Input.GetMouseButton(0)) {
                tapTimes[type] = GameTime.GlobalGameTime;       // update time to make "button down" active
                returnNormalState = false;
            } else {
                if (tapTimes[type] != -1f) {   // current preset time
                    float diff = GameTime.GlobalGameTime - tapTimes[type];
                    if (diff > buttonTapExtraTime) {
                        tapTimes[type] = -1f;
                        returnNormalState = true;
                    } else {
                        returnNormalState = false;
                    }
                } else {
                    returnNormalState = true;
                }
            }
        }

        if (!returnNormalState) {       // over state
            switch (type) {
                case PassengerBoosterType.fastForward: return btnFastForward_Over;
                case PassengerBoosterType.present: return btnPresent_Over;
                case PassengerBoosterType.sleep: return btnSleep_Over;
            }
        } else {                        // normal state
            switch (type) {
                case PassengerBoosterType.fastForward: return btnFastForward_Normal;
                case PassengerBoosterType.present: return btnPresent_Normal;
                case PassengerBoosterType.sleep: return btnSleep_Normal;
            }
        }

        // No state, return null
        return null;
    }

    /// <summary>
    /// Generate (update) labels for buttons
    /// </summary>
    public void UpdatePriceTextures() {
        if (currentGate == null || currentGate.gatePassengers == null) {
            return;
        }

        // Calc new bases and prices
        List<PassengerWO> gatePassengers = currentGate.gatePassengers.GetList();
        currentFastForwardPrice = (int)((gatePassengers.Count + CalcSpawnExtraPassengers()) * AMCore.Instance.settings.financial.BoosterPricePerUnit_FastForward);
        currentSleepPrice = (int)(gatePassengers.Count * AMCore.Instance.settings.financial.BoosterPricePerUnit_Sleep);
        currentPresentPrice = (int)(gatePassengers.Count * AMCore.Instance.settings.financial.BoosterPricePerUnit_Present);

        CreatePriceTexture(currentFastForwardPrice, PassengerBoosterType.fastForward);
        CreatePriceTexture(currentSleepPrice, PassengerBoosterType.sleep);
        CreatePriceTexture(currentPresentPrice, PassengerBoosterType.present);
    }

    /// <summary>
    /// Create price texture
    /// </summary>
    /// <param name="value"></param>
    /// <param name="type"></param>
    private void CreatePriceTexture(int value, PassengerBoosterType type) {
        // Cleanup of perhaps created old texture
        if (priceTextures.ContainsKey(type)) {
            Texture2D oldTex = priceTextures[type];
            GRPCore.Instance.textureUtility.TryDestroySafely(ref oldTex);
            priceTextures.Remove(type);
        }

        // Create new texture
        priceTextures.Add(type, GRPCore.Instance.textureUtility.TextToTexture2D(value.ToString(), Color.white, LCFontSize._16, LCFont.Verdana, -1, true, true));
    }

    /// <summary>
    /// Generate (update) labels for gate info (bottom GUI)
    /// </summary>
    private void UpdateGateInfoTextures() {
        // Safety check
        if (currentGate == null) {
            return;
        }

        if (currentGate.Connection == null) { 
            return;
        }

        if (txtInfoPassengers != null) {
            GRPCore.Instance.textureUtility.TryDestroySafely(ref txtInfoPassengers);
        }
        if (txtInfoPopularity != null) {
            GRPCore.Instance.textureUtility.TryDestroySafely(ref txtInfoPopularity);
        }

        Color colorText = ColorHelper.HexToColor("0x105c83");
        txtInfoPassengers = GRPCore.Instance.textureUtility.TextToTexture2D(currentGate.gatePassengers.GetPassengerUnits().ToString(), colorText, LCFontSize._18, LCFont.Verdana, -1, true, true);
        txtInfoPopularity = GRPCore.Instance.textureUtility.TextToTexture2D(currentGate.Connection.PopularityPoints + "/" + currentGate.Destination.GetPopularitySlots(), colorText, LCFontSize._18, LCFont.Verdana, -1, true, true);
    }
    #endregion

    #region GSTATE HANDLERS (GSTATE BUTTONS CALL THE APPROPRIATE FUNC.)
    /// <summary>
    /// Start cooldown for a specific type
    /// </summary>
    /// <param name="type"></param>
    void StartReplenishing(PassengerBoosterType type) {
        if (!replenishTimes.ContainsKey(type)) {
            replenishTimes.Add(type, GameTime.GlobalGameTime);
        } else {
            replenishTimes[type] = GameTime.GlobalGameTime;
        }
    }
    /// <summary>
    /// Determine if we can use an booster
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    bool CheckBoosterAvailability(PassengerBoosterType type) {
        return !replenishTimes.ContainsKey(type) || replenishTimes[type] == -1f;
    }
    /// <summary>
    /// Determine a boosters progress: 0 == not ready, 1 == ready
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    private float GetBoostProgress(PassengerBoosterType type) {
        // Determine if we have a key and add it for a failsafe!
        if (!replenishTimes.ContainsKey(type)) {
            replenishTimes.Add(type, -1f);
        }

        // Determine state
        if (replenishTimes[type] == -1f) {
            return 1f;
        } else {
            float progress = (GameTime.GlobalGameTime - replenishTimes[type]) / GetReplenishTime(type);
            if (progress >= 1f) {
                replenishTimes[type] = -1f; // PassengerBoosterType complete, reset timer
                return 1f;
            } else {
                return progress;
            }
        }
    }
    /// <summary>
    /// Get REplenish time for a certain PassengerBoosterType
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    private float GetReplenishTime(PassengerBoosterType type) {
        switch (type) {
            case PassengerBoosterType.fastForward: return replenishFastForwardTime;
            case PassengerBoosterType.present: return replenishPresentTime;
            case PassengerBoosterType.sleep: return replenishSleepTime;
        }
        return 0f;
    }
    /// <summary>
    /// Generate particles in a certain state
    /// </summary>
    /// <param name="pos"></param>
    /// <param name="type"></param>
    private void SpawnNotificationParticles(Vector3 pos, PassengerBoosterType type) {
        GameObject go = (GameObject)GameObject.Instantiate(AMCore.Instance.libraries.fx.PassengerBooster_NotificationParticles);
        go.transform.position = pos;
        go.transform.up = pos.normalized;

        ParticleSystem particleSys = go.GetComponentInChildren<ParticleSystem>();
        if (particleSys != null) {
            switch (type) {
                case PassengerBoosterType.fastForward: particleSys.renderer.material.SetTexture("_MainTex", particlesFastForward); break;
                case PassengerBoosterType.sleep: particleSys.renderer.material.SetTexture("_MainTex", particlesSleep); break;
                case PassengerBoosterType.present: particleSys.renderer.material.SetTexture("_MainTex", particlesPresent); break;
            }
        }
    }

    /// <summary>
    /// Booster Types (ie possible button selections)
    /// </summary>
    # region BOOSTER HANDLERS
    private void ExecuteBooster_GotoSleep() {
        if (currentGate == null || currentGate.gatePassengers == null) {
            return;
        }

        // Make passengers leave
        List<PassengerWO> waitingPassengers = currentGate.gatePassengers.GetList();
        StartCoroutine(LeavePassengersOverTime(waitingPassengers.ToArray()));

        // Update popularity up the wazoo!
        currentGate.Connection.PopularityPoints += (int)Mathf.Clamp(currentGate.Connection.PopularityPoints * 0.333f, 2, currentGate.ParentAirport.GetPopularitySlots());
        if (AMCore.Instance.visualizers.passengerConnections != null) {
            AMCore.Instance.visualizers.passengerConnections.UpdatePlatformVisualization(true);
        }

        // Notification particles
        SpawnNotificationParticles(currentGatePos, PassengerBoosterType.sleep);

        // Finally, update cooldown logic
        StartReplenishing(PassengerBoosterType.sleep);

        // Remove money..
        AMCore.Instance.inventoryData.changeCredits(-currentSleepPrice, true, ChangeCreditsType.generic, 2014);

        GRPCore.Instance.simpleAudioManager.Play(AEAudioChannel.worldLayer, "LessPeople", 0.5f);
    }
    /// <summary>
    /// Make passengers leave slowly
    /// </summary>
    private IEnumerator LeavePassengersOverTime(PassengerWO[] waitingPassengers) {
        for (int i = waitingPassengers.Length; --i > -1; ) {
            PassengerWO passenger = waitingPassengers[i];
            passenger.Happiness = 100f;
            AMCore.Instance.controllers.passengers.ChangeState(passenger, PassengerState.isLeaving, passenger.CurrentAirport);
            yield return new WaitForSeconds(0.1f);
        }
    }
    private void ExecuteBooster_GivePresents() {
        if (currentGate == null || currentGate.gatePassengers == null) {
            return;
        }

        // Love everyone!
        List<PassengerWO> waitingPassengers = currentGate.gatePassengers.GetList();
        foreach (PassengerWO passenger in waitingPassengers) {
            passenger.Happiness = 300f;
        }

        if (AMCore.Instance.visualizers.passengerConnections != null) {
            AMCore.Instance.visualizers.passengerConnections.UpdatePlatformVisualization(true);
        }
        // Notification particles
        SpawnNotificationParticles(currentGatePos, PassengerBoosterType.present);

        // Finally, update cooldown logic
        StartReplenishing(PassengerBoosterType.present);

        // Remove money..
        AMCore.Instance.inventoryData.changeCredits(-currentPresentPrice, true, ChangeCreditsType.generic, 2014);

        GRPCore.Instance.simpleAudioManager.Play(AEAudioChannel.worldLayer, "HappyPeople", 0.85f);
    }

    private void ExecuteBooster_FastForward() {
        if (currentGate == null || currentGate.gatePassengers == null) {
            return;
        }

        // Make waiting passengers enter gate
        int unitSize = 0;
        List<PassengerWO> gatePassengers = currentGate.gatePassengers.GetList();
        for (int i = gatePassengers.Count; --i > -1; ) {
            PassengerWO passenger = gatePassengers[i];
            unitSize = Mathf.Max(unitSize, passenger.UnitSize);

            if (passenger.State == PassengerState.atGate) {
                AMCore.Instance.controllers.passengers.ChangeState(passenger, PassengerState.inGateQueue, currentGate);
                passenger.StatePosition = 1f;
            } else if (passenger.State == PassengerState.inGateQueue) {
                passenger.StatePosition = 1f;
            }
        }
        if (unitSize == 0) {
            unitSize = AMCore.Instance.settings.waveGenerator.UnitSizeJet;
        }

        // Spawn extra passengers
        int extraPassengers = CalcSpawnExtraPassengers() / unitSize;
        AMCore.Instance.controllers.passengers.SpawnPassengersAtGate(currentGate, extraPassengers, 0f, false, unitSize, true);

        // Notification particles
        SpawnNotificationParticles(currentGatePos, PassengerBoosterType.fastForward);

        // Finally, update cooldown logic
        StartReplenishing(PassengerBoosterType.fastForward);

        // Remove money..
        AMCore.Instance.inventoryData.changeCredits(-currentFastForwardPrice, true, ChangeCreditsType.generic, 2014);

        GRPCore.Instance.simpleAudioManager.Play(AEAudioChannel.worldLayer, "MorePeople", 0.5f);
    }
    /// <summary>
    /// Calc extra spawns for passenger fast forward
    /// </summary>
    private int CalcSpawnExtraPassengers() {
        // Get value based upon airplanes flying to the destination
        List<AirplaneWO> flyingAirplanes = AMCore.Instance.worldData.airplanes;
        flyingAirplanes = flyingAirplanes.FindAll(delegate(AirplaneWO item) {
            return item.DestinationKeys.Contains(currentGate.DestinationKey);
        });

        // Determine capping, half of largest passenger capacity... Its a lot, but we want the player to enjoy jetting around
        int extraPassengers = AMCore.Instance.settings.waveGenerator.UnitSizeModern * 2;
        foreach (AirplaneWO plane in flyingAirplanes) {
            extraPassengers = Mathf.Max(extraPassengers, plane.mySharedInfo.Capacity / 2);
        }

        return extraPassengers;
    }
    #endregion

    #endregion
}
