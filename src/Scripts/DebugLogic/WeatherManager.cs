/*
 * Drives a globe weather system: it assigns each airport a random weather condition, shows that
 * weather as particle effects, and turns weather into gameplay numbers. Start loads the prefabs
 * and the landing-slot table, then runs Init once the world is populated; Init builds one layer-1
 * item per airport and hooks the game-time speed callback. Each frame, Update works out four
 * seasonal curves from game time, passes the winter curves to the globe visualizer, re-rolls
 * weather every refresh interval outside the Pioneers era, destroys faded effects and hides
 * effects facing away from the camera. InitLayer2 and DisposeLayer2 switch between the globe view
 * and a single-airport view. The getters and ApplyEffectOfWeatherOnAirplanes turn the current
 * condition into slot multipliers and aircraft damage.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WeatherManager : MonoBehaviour
{
    /// <summary>
    /// One entry per airport that had a scene component when Init ran, matched to airports by
    /// airportKey; entries for good weather hold a null myGO.
    /// </summary>
    List<WeatherConditionItem> layer1WeatherItems = new List<WeatherConditionItem>();
    private GameObject layer2WeatherConditionGameObject;
    List<GameObject> layer2Props = new List<GameObject>();
    /// <summary>
    /// Old effect instances whose particle loops were switched off; they stay in the scene until
    /// every child system has finished and handleDestroyDeadParticleSystems removes them.
    /// </summary>
    List<GameObject> disposableWeatherPrefabs = new List<GameObject>();
    /// <summary>
    /// Refresh interval in scaled game seconds; because the timer starts at 1.5, the first refresh
    /// comes after 38.5 scaled seconds and each later one after 40.
    /// </summary>
    private float refreshIntervalDuration = 40;
    private float elapsedTimeSinceLastRefresh = 1.5f;
    Dictionary<WeatherCondition, GameObject> layer1WeatherConditionPrefabs = new Dictionary<WeatherCondition, GameObject>();
    Dictionary<WeatherCondition, GameObject> layer2WeatherConditionPrefabs = new Dictionary<WeatherCondition, GameObject>();
    /// <summary>
    /// Filled in Start; getWeatherEffectMultiplier looks conditions up here, so calling it before
    /// Start throws KeyNotFoundException.
    /// </summary>
    Dictionary<WeatherCondition, float> weatherEffectOnLandingSlotsMultipliers = new Dictionary<WeatherCondition, float>();
    private bool debugViewToggle = false;

    /// <summary>
    /// Seasonal curve values written every Update; RandomizeAirportWeatherCondition only checks
    /// whether northWinter and southWinter are above zero.
    /// </summary>
    private float northWinter = 0;
    private float southWinter = 0;
    private float northSpring = 0;
    private float southSpring = 0;
    /// <summary>
    /// Gates handleInView: while false, off-screen culling never turns layer-1 effects back on.
    /// </summary>
    private bool l1ParticlesVisible = true;

    // Use this for initialization
    void Start()
    {
        // Resources.Load cast with "as" gives null when an asset is missing, and InitLayer2 or
        // createWeatherConditionItem would then hand that null to Instantiate.
        layer1WeatherConditionPrefabs.Add(WeatherCondition.fog, Resources.Load("Prefabs/Weather/Layer1/L1Fog") as GameObject);
        layer1WeatherConditionPrefabs.Add(WeatherCondition.good, Resources.Load("Prefabs/Weather/Layer1/L1Good") as GameObject);
        layer1WeatherConditionPrefabs.Add(WeatherCondition.rain, Resources.Load("Prefabs/Weather/Layer1/L1Rain") as GameObject);
        layer1WeatherConditionPrefabs.Add(WeatherCondition.snow, Resources.Load("Prefabs/Weather/Layer1/L1Snow") as GameObject);
        layer2WeatherConditionPrefabs.Add(WeatherCondition.fog, Resources.Load("Prefabs/Weather/Layer2/L2Fog") as GameObject);
        layer2WeatherConditionPrefabs.Add(WeatherCondition.good, Resources.Load("Prefabs/Weather/Layer2/L2Good") as GameObject);
        layer2WeatherConditionPrefabs.Add(WeatherCondition.rain, Resources.Load("Prefabs/Weather/Layer2/L2Rain") as GameObject);
        layer2WeatherConditionPrefabs.Add(WeatherCondition.snow, Resources.Load("Prefabs/Weather/Layer2/L2Snow") as GameObject);

        //WARNING: better to keep this within the range of 0.0 - 1.0! (read the warnings in the AirportWO class!)
        weatherEffectOnLandingSlotsMultipliers.Add(WeatherCondition.good, 1.0f);
        weatherEffectOnLandingSlotsMultipliers.Add(WeatherCondition.rain, 0.4f);
        weatherEffectOnLandingSlotsMultipliers.Add(WeatherCondition.snow, 0.3f);
        weatherEffectOnLandingSlotsMultipliers.Add(WeatherCondition.fog, 0.2f);

        // Reset to zero so that nothing reads old values before the first Update.
        northSpring = northWinter = southSpring = southWinter = 0f;

        // Init must run after airports and their components exist; when the populator has not
        // finished yet, the call waits for its event.
        if (AMCore.Instance.worldPopulator.IsComplete)
        {
            Init();
        }
        else
        {
            AMCore.Instance.worldPopulator.OnWorldPopulated += OnWorldPopulated;
        }
    }

    /// <summary>
    /// Unsubscribes only when the populator still exists, and clears the static time-change
    /// callback so it no longer points at this destroyed manager.
    /// </summary>
    void OnDestroy()
    {
        if (AMCore.Instance.worldPopulator != null)
        {
            AMCore.Instance.worldPopulator.OnWorldPopulated -= OnWorldPopulated;
        }

        // Sets the callback to null outright instead of removing this handler, so any other
        // handler stored there is cleared as well.
        GameTime.OnGameTimeChange = null;
    }

    /// <summary>
    /// Unsubscribes before calling Init, so a second populate event cannot build a second set of
    /// layer-1 items.
    /// </summary>
    private void OnWorldPopulated(object sender)
    {
        AMCore.Instance.worldPopulator.OnWorldPopulated -= OnWorldPopulated;
        Init();
    }

    public void Refresh()
    {
        // Passes every airport, so the list count is the upper limit.
        RandomizeAirportWeatherCondition(AMCore.Instance.worldData.airports, AMCore.Instance.worldData.airports.Count);
    }

    /// <summary>
    /// Accumulates scaled game time only while the game is not paused; the timer resets to zero, so
    /// any overshoot past the interval is dropped and does not carry into the next cycle.
    /// </summary>
    private void handleRefresh()
    {
        if (!GameTime.IsPaused)
        {
            elapsedTimeSinceLastRefresh += Time.deltaTime * GameTime.TimeScale;
        }
        if (elapsedTimeSinceLastRefresh >= refreshIntervalDuration)
        {
            Refresh();
            elapsedTimeSinceLastRefresh = 0;
        }
    }

    public void Init()
    {
        AddWeatherConditionItems();
        // Plain assignment, so this manager replaces whatever handler was stored on GameTime
        // before.
        GameTime.OnGameTimeChange = onTimeChanged;
    }

    private void AddWeatherConditionItems()
    {
        foreach (AirportWO airport in AMCore.Instance.worldData.airports)
        {
            // Airports without a live component get no item, so later FindIndex lookups for them
            // return -1 and their visuals are never rebuilt.
            if (airport.myComponent != null && ((Component)airport.myComponent).gameObject != null)
            {
                layer1WeatherItems.Add(createWeatherConditionItem(airport));
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Each of the four seasonal curves covers a quarter of this loop: by fraction of the loop,
        // north winter takes [0, 0.25), south spring [0.25, 0.5), south winter [0.5, 0.75) and
        // north spring [0.75, 1).
        float iterationDuration = 480f; // duration of one full seasonal loop

        // GetHemisphereLerp produces a 0-to-1-to-0 triangle for the season's quarter and 0
        // otherwise; EaseOutQ then reshapes that triangle.
        northSpring = MathHelper.EaseOutQ(GetHemisphereLerp(GameTime.GlobalGameTime, 0.25f, 0.25f, iterationDuration), 0f, 1f, 1f);
        northWinter = MathHelper.EaseOutQ(GetHemisphereLerp(GameTime.GlobalGameTime, 0f, 0.25f, iterationDuration), 0f, 1f, 1f);
        southSpring = MathHelper.EaseOutQ(GetHemisphereLerp(GameTime.GlobalGameTime, 0.75f, 0.25f, iterationDuration), 0f, 1f, 1f);
        southWinter = MathHelper.EaseOutQ(GetHemisphereLerp(GameTime.GlobalGameTime, .5f, .25f, iterationDuration), 0f, 1f, 1f);

        // Only the winter curves go to the visualizer, and only while the world layer is showing.
        if (AMCore.Instance.visualizers.globeStateHandler == null)
        {
            if (DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("visualizer null!");
        }
        else if (AMCore.Instance.gameLayerManager.currentGameLayer == GameLayerType.world)
        {
            AMCore.Instance.visualizers.globeStateHandler.SetWeatherLerps(northWinter, southWinter);
        }

        // RefreshWeather
        if (AMCore.Instance.gameLayerManager.currentEra != Era.Pioneers)
        {
            handleRefresh();
        }

        // cleanup disposable weather systems
        handleDestroyDeadParticleSystems();

        handleInView();
    }

    /// <summary>
    /// Gives a triangle wave: pos is the fractional part of time/duration plus offset, always in
    /// [0, 1), also for negative time. Example with time 60, duration 480, offset 0, range 0.25:
    /// pos 0.125, halfRange 0.125, result 1 - 0/0.125 = 1, the peak. With offset 0.25, pos 0.375 is
    /// outside the range and the result is 0.
    /// </summary>
    private float GetHemisphereLerp(float time, float offset, float range, float duration)
    {
        float pos = ((time / duration) + offset);
        pos = pos - Mathf.Floor(pos);
        float res = pos;

        float halfRange = range / 2f;
        if (res < range)
        {
            if (res < halfRange)
            {
                return res / halfRange;
            }
            else
            {
                return 1 - (res - halfRange) / halfRange;
            }
        }
        return 0;
    }

    [ContextMenu("Randomize Weather test")]
    private void DebugRandomizeWeather()
    {
        // Find returns null when no airport has this key, so the log line below then depends on
        // that lookup having succeeded.
        AirportWO testAirport = AMCore.Instance.worldData.airports.Find(item => item.Key == "AMS");
        RandomizeAirportWeatherCondition(AMCore.Instance.worldData.airports, AMCore.Instance.worldData.airports.Count);
        // Logs the test airport after the randomization so the printed weather and landing slots
        // are the new values.
        if (DebugMaster.LOGS_LEVEL >= 3) Debug.Log("[Debug: AMSTERDAM] Weather: " + testAirport.weatherCondition + ", current era: " + AMCore.Instance.gameLayerManager.currentEra + ", landing slots: " + testAirport.GetLandingSlots());
    }

    /// <summary>
    /// The order matters: faded effects are destroyed first, then layer-1 items are hidden and
    /// culling is paused, then any old layer-2 instance is removed, and only then is the new one
    /// created, so only one layer-2 instance exists at a time.
    /// </summary>
    public void InitLayer2(AirportWO currentAirportWO)
    {
        DestroyAllDisposables();
        setLayer1WeatherItemsActive(false);
        removeLayer2WeatherConditionGameObject();
        // The dictionary indexer throws when the airport's condition has no layer-2 prefab; the
        // instance is placed at the world origin.
        layer2WeatherConditionGameObject = Instantiate(layer2WeatherConditionPrefabs[currentAirportWO.weatherCondition], Vector3.zero, Quaternion.identity) as GameObject;
        if (layer2WeatherConditionGameObject != null && layer2WeatherConditionGameObject.transform != null)
        {
            ParticleSystem[] pss = layer2WeatherConditionGameObject.GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem ps in pss)
            {
                // Simulating one second ahead makes the effect appear already running rather than
                // starting empty, and looping is switched back on in case the prefab was saved
                // with it off.
                ps.Simulate(1);
                ps.loop = true;
                ps.Play();
            }
            layer2Props.Add(layer2WeatherConditionGameObject);
            // The shader manager is optional; without one, only the particle effect changes.
            WeatherShaderManager shm = (WeatherShaderManager)FindObjectOfType(typeof(WeatherShaderManager));
            if (shm != null)
            {
                shm.ClearWeatherShader();
                shm.ChangeWeather(currentAirportWO.weatherCondition, 1.5f);
            }
        }
    }

    /// <summary>
    /// Turning layer-1 items back on also sets l1ParticlesVisible, so culling resumes, and destroys
    /// any leftover disposables.
    /// </summary>
    public void DisposeLayer2()
    {
        setLayer1WeatherItemsActive(true);
        removeLayer2WeatherConditionGameObject();
    }

    /// <summary>
    /// Only the speedNormal and speedFast statuses change playback speed, to 1x and 2x; any other
    /// status leaves each system at its current speed. Only layer-1 items are adjusted, not the
    /// layer-2 or disposable instances.
    /// </summary>
    public void onTimeChanged(GameTimeStatus status)
    {
        int i = layer1WeatherItems.Count;
        while (--i > -1)
        {
            GameObject go = layer1WeatherItems[i].myGO;
            if (go != null && go.transform != null)
            {
                ParticleSystem[] pss = go.GetComponentsInChildren<ParticleSystem>();
                for (int j = 0; j < pss.Length; j++)
                {
                    if (status == GameTimeStatus.speedNormal)
                    {
                        pss[j].playbackSpeed = 1;
                    }
                    else if (status == GameTimeStatus.speedFast)
                    {
                        pss[j].playbackSpeed = 2;
                    }
                }
            }
        }
    }

    private void handleDestroyDeadParticleSystems()
    {
        // Runs on every tenth frame to limit the cost of GetComponentsInChildren.
        if (Time.frameCount % 10 == 0)
        {
            int i = disposableWeatherPrefabs.Count;
            // Walks backwards so that RemoveAt does not shift entries that are still to be
            // visited.
            while ((i = --i) > -1)
            {
                GameObject go = disposableWeatherPrefabs[i];
                if (go != null && go.transform != null)
                {
                    // Starts as true, so an object with no particle systems at all is destroyed at
                    // its first check.
                    bool toDestroy = true;
                    ParticleSystem[] pss = go.GetComponentsInChildren<ParticleSystem>();
                    for (int j = 0; j < pss.Length; j++)
                    {
                        if (pss[j].IsAlive())
                        {
                            toDestroy = false;
                            break;
                        }
                    }
                    if (toDestroy)
                    {
                        Destroy(go);
                        disposableWeatherPrefabs.RemoveAt(i);
                    }
                }
            }
        }
    }

    private void handleInView()
    {
        // disable any layer1 weather condition prefabs out of camera view
        if (l1ParticlesVisible == true)
        {
            // Checks visibility every tenth frame only, so items can show or hide up to nine
            // frames late.
            if (Time.frameCount % 10 == 0)
            {
                Vector3 camPosNormalized = Camera.main.transform.position.normalized;
                int i = layer1WeatherItems.Count;
                while (--i > -1)
                {
                    WeatherConditionItem wci = layer1WeatherItems[i];
                    if (wci != null && wci.myGO != null)
                    {
                        // Both positions are normalized directions from the world origin; a dot
                        // product above 0.375 means the item lies within about 68 degrees of the
                        // camera's direction, and anything further round is deactivated.
                        float dot = Vector3.Dot(camPosNormalized, wci.myGO.transform.position.normalized);
                        if (dot > 0.375f)
                        {//make sure the airport is facing camera/player
                            if (!wci.myGO.activeSelf)
                            {
                                // destroy old particlesystems first ( if any )
                                if (disposableWeatherPrefabs.Contains(wci.myGO))
                                {
                                    Destroy(wci.myGO);
                                    disposableWeatherPrefabs.RemoveAt(i);
                                }
                                else
                                {
                                    wci.myGO.SetActive(true);
                                }
                            }
                        }
                        else
                        {
                            if (wci.myGO.activeSelf)
                            {
                                wci.myGO.SetActive(false);
                            }
                        }
                    }
                }
            }
        }
    }

    private WeatherConditionItem createWeatherConditionItem(AirportWO a)
    {
        // Good weather creates no instance; the item is still returned with a null myGO so the
        // list keeps one entry per airport.
        GameObject go = null;
        if (a.weatherCondition != WeatherCondition.good)
        {
            go = Instantiate(layer1WeatherConditionPrefabs[a.weatherCondition], ((Component)a.myComponent).gameObject.transform.position, ((Component)a.myComponent).transform.rotation) as GameObject;
            // Adds the airport key to the instance name so the clones can be told apart in the
            // scene hierarchy.
            go.name = go.name + "_" + a.Key;
        }
        WeatherConditionItem wci = new WeatherConditionItem(a.weatherCondition, go, a.Key);
        return wci;
    }

    /// <summary>
    /// Sets the new WeatherCondition in the AirportWO, 
    /// then updates the prefab instance in WeatherManager.layer1WeatherItems, 
    /// removes any current instance in the layer2 GameObjects list 
    /// and finally switches the weather FX off for all particles in the new layer2 instantiated WeatherCondition game object.
    /// </summary>
    /// <param name="a"></param>
    /// <param name="wc"></param>
    public void airportSetWeatherCondition(AirportWO a, WeatherCondition wc, bool setIsAffectedByGlobalClimate = true)
    {
        // The condition is stored right away, while the visual update below compares against
        // oldWeatherCondition, which is overwritten only at the end of the method; updating it
        // earlier would skip every visual change.
        a.weatherCondition = wc;
        if (layer1WeatherItems.Count > 0 && a.oldWeatherCondition != wc)
        {
            int index = layer1WeatherItems.FindIndex(item => item.airportKey == a.Key);
            if (index != -1)
            {
                WeatherConditionItem oldWcItem = layer1WeatherItems[index];
                // On the globe, the old effect fades out naturally: its loops are turned off and
                // it waits in the disposable list. In an airport view it is destroyed at once.
                if (AMCore.Instance.gameLayerManager.currentGameLayer == GameLayerType.world)
                {
                    if (oldWcItem.myGO != null)
                    {
                        SwitchParticleSystemOff(oldWcItem.myGO);
                        disposableWeatherPrefabs.Add(oldWcItem.myGO);
                    }
                }
                else
                {
                    if (oldWcItem.myGO != null)
                    {
                        Destroy(oldWcItem.myGO);
                    }
                }
                // Replaces the entry in place, so the list keeps its order and size; the new
                // item's object is created active no matter which layer is showing.
                layer1WeatherItems[index] = createWeatherConditionItem(a);
                // Destroy takes effect at the end of the frame, so the object can still be
                // deactivated here.
                if (AMCore.Instance.gameLayerManager.currentGameLayer != GameLayerType.world && oldWcItem.myGO != null)
                {
                    oldWcItem.myGO.SetActive(false);
                }
            }
        }

        // In an airport view, layer 2 is rebuilt only for the airport being shown and only when
        // its condition really changed; the old layer-2 instance fades through the disposable list
        // instead of vanishing at once.
        if (AMCore.Instance.gameLayerManager.currentGameLayer != GameLayerType.world && a.oldWeatherCondition != wc && a.Key == AMCore.Instance.gameLayerManager.currentAirportWorldObject.Key)
        {
            if (layer2WeatherConditionGameObject != null)
            {
                SwitchParticleSystemOff(layer2WeatherConditionGameObject);
                disposableWeatherPrefabs.Add(layer2WeatherConditionGameObject);
            }
            // No prewarm here, unlike InitLayer2, so the new effect starts empty and builds up.
            layer2WeatherConditionGameObject = Instantiate(layer2WeatherConditionPrefabs[a.weatherCondition], Vector3.zero, Quaternion.identity) as GameObject;
            layer2Props.Add(layer2WeatherConditionGameObject);
            WeatherShaderManager shm = (WeatherShaderManager)FindObjectOfType(typeof(WeatherShaderManager));
            if (shm != null)
            {
                shm.ChangeWeather(wc, 1.5f);
            }
        }
        a.oldWeatherCondition = wc;
        // Random refreshes pass true; a caller that passes false takes this airport out of later
        // RandomizeAirportWeatherCondition runs, since those only touch airports with the flag
        // set.
        a.IsAffectedByGlobalClimate = setIsAffectedByGlobalClimate;
    }

    /// <summary>
    /// Turns off looping only; systems that are already playing finish their current cycle, which
    /// lets IsAlive eventually go false for cleanup.
    /// </summary>
    private void SwitchParticleSystemOff(GameObject go)
    {
        if (go != null && go.transform != null)
        {
            ParticleSystem[] pss = go.GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem ps in pss)
            {
                ps.loop = false;
            }
        }
    }

    private void removeLayer2WeatherConditionGameObject()
    {
        if (layer2WeatherConditionGameObject != null)
        {
            Destroy(layer2WeatherConditionGameObject);
            layer2WeatherConditionGameObject = null;
        }
    }

    /// <summary>
    /// Also sets l1ParticlesVisible, which pauses or resumes the culling in handleInView, and
    /// always destroys pending disposables no matter what value is passed.
    /// </summary>
    private void setLayer1WeatherItemsActive(bool val)
    {
        l1ParticlesVisible = val;
        foreach (WeatherConditionItem item in layer1WeatherItems)
        {
            if (item != null && item.myGO != null && item.myGO.transform != null)
            {
                item.myGO.SetActive(val);
            }
        }
        DestroyAllDisposables();
    }

    private void DestroyAllDisposables()
    {
        if (disposableWeatherPrefabs != null)
        {
            int i = disposableWeatherPrefabs.Count;
            while (--i > -1)
            {
                Destroy(disposableWeatherPrefabs[i]);
            }
            disposableWeatherPrefabs.Clear();
        }
    }

    /// <summary>
    /// Unlike setLayer1WeatherItemsActive, disposables are destroyed only when turning effects off;
    /// turning them on leaves fading instances where they are.
    /// </summary>
    public void ToggleWeatherFX(bool state)
    {
        l1ParticlesVisible = state;
        if (layer1WeatherItems != null && layer1WeatherItems.Count > 0)
        {

            foreach (WeatherConditionItem item in layer1WeatherItems)
            {
                if (item != null && item.myGO != null)
                {
                    item.myGO.SetActive(state);
                }
            }
        }
        if (!state)
        {
            DestroyAllDisposables();
        }
    }

    /// <summary>
    /// Randomizes the airports which are affected by global climate.
    /// If you pass it a smaller list, make sure it is sorted by the proper order (e.g., airports within airline base radius are passed as first)
    /// </summary>
    /// <param name="airports">The airports list.</param>
    /// <param name="maxNumberOfAirports">The maximum number of airports to randomize</param>
    public void RandomizeAirportWeatherCondition(List<AirportWO> airports, int maxNumberOfAirports)
    {
        // Both names refer to the same list object, so Shuffle acts on the caller's list, which
        // for Refresh is the world's airport list.
        List<AirportWO> shuffledList = airports;
        shuffledList.Shuffle();

        int rainCount = 0;
        int snowCount = 0;
        int fogCount = 0;

        // A season counts as winter for the whole refresh as soon as its eased curve is above
        // zero.
        bool nW = northWinter > 0; //its winter in northern hemisphere
        bool sW = southWinter > 0; //its winter in southern hemisphere

        int cnt = 0;
        foreach (AirportWO a in shuffledList)
        {
            // Airports whose flag was cleared keep their current weather and are skipped.
            if (a.IsAffectedByGlobalClimate)
            {
                cnt++;
                WeatherCondition wc = randomWeather(a, nW, sW);
                airportSetWeatherCondition(a, wc, true);
                if (wc == WeatherCondition.rain) rainCount++;
                if (wc == WeatherCondition.snow) snowCount++;
                if (wc == WeatherCondition.fog) fogCount++;
            }
        }
        // In an airport view, newly created layer-1 instances would otherwise show, so they are
        // hidden again and culling stays paused.
        if (AMCore.Instance.gameLayerManager.currentGameLayer != GameLayerType.world)
        {
            setLayer1WeatherItemsActive(false);
        }
    }

    /// <summary>
    /// Picks a weather band from the integer part of the absolute game latitude, picks the season
    /// from the sign of the real latitude and the two winter flags, then compares one uniform roll
    /// r against cumulative thresholds. Example in winter at 40 degrees: r below 0.1 gives snow, up
    /// to 0.15 fog, up to 0.2 rain, otherwise good, so good weather comes up about 80% of the time.
    /// </summary>
    public WeatherCondition randomWeather(AirportWO a, bool nWinter, bool sWinter)
    {
        // The cast truncates, so 10.9 falls in the first band, and an absolute latitude below 1
        // matches no band, leaving the weather good.
        int absLat = (int)Math.Abs(a.GameLatitude);
        bool isNorthernHemisphere = a.RealLatitude >= 0;
        WeatherCondition wc = WeatherCondition.good;
        float r = UnityEngine.Random.Range(0.0f, 1.0f);
        // If both winter flags are true, airports in both hemispheres take this winter branch.
        if ((isNorthernHemisphere && nWinter) || (!isNorthernHemisphere && sWinter))
        { // winter, more probability for snow
            if (absLat > 0 && absLat <= 10)
            {
                if (r < 0.001) wc = WeatherCondition.snow;
                else if (r < 0.100) wc = WeatherCondition.fog;
                else if (r < 0.300) wc = WeatherCondition.rain;
                else wc = WeatherCondition.good;
            }
            else if (absLat > 10 && absLat <= 22)
            {
                if (r < 0.010) wc = WeatherCondition.snow;
                else if (r < 0.100) wc = WeatherCondition.fog; // 9
                else if (r < 0.150) wc = WeatherCondition.rain; // 5
                else wc = WeatherCondition.good;
            }
            else if (absLat > 22 && absLat <= 35)
            {
                if (r < 0.050) wc = WeatherCondition.snow;
                else if (r < 0.150) wc = WeatherCondition.fog; // 10
                else if (r < 0.250) wc = WeatherCondition.rain; // 10
                else wc = WeatherCondition.good;
            }
            else if (absLat > 35 && absLat <= 55)
            {
                if (r < 0.100) wc = WeatherCondition.snow;
                else if (r < 0.150) wc = WeatherCondition.fog; // 5
                else if (r < 0.200) wc = WeatherCondition.rain; // 5
                else wc = WeatherCondition.good;
            }
            else if (absLat > 55)
            {
                if (r < 0.400) wc = WeatherCondition.snow;
                else if (r < 0.500) wc = WeatherCondition.fog; // 10
                else if (r < 0.550) wc = WeatherCondition.rain; // 5
                else wc = WeatherCondition.good;
            }
            // sand - dry places - no snow
            if (wc == WeatherCondition.snow && a.EnvironmentType == EnvironmentType.sand) { wc = WeatherCondition.rain; } //sand

        }
        else if ((isNorthernHemisphere && sWinter) || (!isNorthernHemisphere && nWinter))
        { // summer, mainly dry, then humid - then rain
            // The summer bands add no snow below 35 degrees, and the 10 to 22 degree band has only
            // a 1% chance of rain.
            if (absLat > 0 && absLat <= 10)
            {
                if (r < 0.200) wc = WeatherCondition.rain;
                else wc = WeatherCondition.good;
            }
            else if (absLat > 10 && absLat <= 22)
            {
                if (r < 0.010) wc = WeatherCondition.rain;
                else wc = WeatherCondition.good;
            }
            else if (absLat > 22 && absLat <= 35)
            {
                if (r < 0.080) wc = WeatherCondition.fog;
                else if (r < 0.130) wc = WeatherCondition.rain;
                else wc = WeatherCondition.good;
            }
            else if (absLat > 35 && absLat <= 55)
            {
                if (r < 0.010) wc = WeatherCondition.snow;
                else if (r < 0.110) wc = WeatherCondition.fog; // 10
                else if (r < 0.170) wc = WeatherCondition.rain;  // 6
                else wc = WeatherCondition.good;
            }
            else if (absLat > 55)
            {
                if (r < 0.050) wc = WeatherCondition.snow;
                else if (r < 0.150) wc = WeatherCondition.fog; // 10
                else if (r < 0.250) wc = WeatherCondition.rain;
                else wc = WeatherCondition.good;
            }
            if (wc == WeatherCondition.snow && a.EnvironmentType == EnvironmentType.sand) { wc = WeatherCondition.good; } //sand
        }
        else
        { // transition spring/autumn 
            // The transition branch runs whenever neither winter flag applies to either
            // hemisphere's season test, for example when both flags are false.
            if (absLat > 0 && absLat <= 10)
            {
                if (r < 0.100) wc = WeatherCondition.fog;
                else if (r < 0.200) wc = WeatherCondition.rain;
                else wc = WeatherCondition.good;
            }
            else if (absLat > 10 && absLat <= 22)
            {
                if (r < 0.050) wc = WeatherCondition.fog;
                else if (r < 0.100) wc = WeatherCondition.rain; // 5
                else wc = WeatherCondition.good;
            }
            else if (absLat > 22 && absLat <= 35)
            {
                if (r < 0.080) wc = WeatherCondition.fog;
                else if (r < 0.160) wc = WeatherCondition.rain; // 8
                else wc = WeatherCondition.good;
            }
            else if (absLat > 35 && absLat <= 55)
            {
                if (r < 0.010) wc = WeatherCondition.snow;
                else if (r < 0.110) wc = WeatherCondition.fog; // 10
                else if (r < 0.190) wc = WeatherCondition.rain; // 8
                else wc = WeatherCondition.good;
            }
            else if (absLat > 55)
            {
                if (r < 0.100) wc = WeatherCondition.snow;
                else if (r < 0.200) wc = WeatherCondition.fog; // 10
                else if (r < 0.300) wc = WeatherCondition.rain; // 10
                else wc = WeatherCondition.good;
            }
            if (wc == WeatherCondition.snow && a.EnvironmentType == EnvironmentType.sand) { wc = WeatherCondition.good; } //sand
        }
        return wc;
    }

    /// <summary>
    /// Returns the needed number of airport upgrades/buildings to counter a given condition
    /// </summary>
    /// <param name="wc"></param>
    /// <returns></returns>
    public int getRequiredNumberOfBuildingsToCounterWeatherEffect(WeatherCondition wc)
    {
        // Each era has its own table; an era not listed here, or a condition not listed, returns
        // 0. A result of 0 means the penalty is always countered, because any count is at least 0.
        Era e = AMCore.Instance.gameLayerManager.currentEra;
        if (e == Era.Pioneers)
        {
            if (wc == WeatherCondition.good) return 0;
            if (wc == WeatherCondition.rain) return 1;
            if (wc == WeatherCondition.snow) return 1;
            if (wc == WeatherCondition.fog) return 1;
        }
        else if (e == Era.Global)
        {
            if (wc == WeatherCondition.good) return 0;
            if (wc == WeatherCondition.rain) return 0;
            if (wc == WeatherCondition.snow) return 0;
            if (wc == WeatherCondition.fog) return 1;
        }
        else if (e == Era.Jet)
        {
            if (wc == WeatherCondition.good) return 0;
            if (wc == WeatherCondition.rain) return 1;
            if (wc == WeatherCondition.snow) return 0;
            if (wc == WeatherCondition.fog) return 1;
        }
        else if (e == Era.Modern)
        {
            if (wc == WeatherCondition.good) return 0;
            if (wc == WeatherCondition.rain) return 1;
            if (wc == WeatherCondition.snow) return 0;
            if (wc == WeatherCondition.fog) return 1;
        }
        return 0;
    }

    /// <summary>
    /// Returns the weather effect multiplier for an airport, taking into account the based on the current weather condition
    /// </summary>
    /// <returns>The weather effect multiplier.</returns>
    /// <param name="airport">Airport.</param>
    public float getWeatherEffectMultiplier(AirportWO airport)
    {
        // we use those as a bonus multiplier compensation for longer flights (people are more tolerant to minor inconvenience)
        Dictionary<Era, float> eraCompensator = new Dictionary<Era, float>();
        // The dictionary is rebuilt on every call, and an era missing from it makes the lookup
        // below throw KeyNotFoundException.
        eraCompensator.Add(Era.Pioneers, 1.0f);
        eraCompensator.Add(Era.Global, 0.80f);
        eraCompensator.Add(Era.Jet, 0.75f);
        eraCompensator.Add(Era.Modern, 0.70f);

        float ret = weatherEffectOnLandingSlotsMultipliers[airport.weatherCondition];
        // Each entity can count toward more than one counter if it has several anti flags set.
        List<AirportEntityWO> allairportentityWOs = airport.GetAllAirportEntities(false);
        int antistormCount = 0;
        int antisnowCount = 0;
        int antifogCount = 0;
        foreach (AirportEntityWO aeWO in allairportentityWOs)
        {
            if (aeWO.mySharedInfo.isAntiStorm)
            {
                antistormCount++;
            }
            if (aeWO.mySharedInfo.isAntiSnow)
            {
                antisnowCount++;
            }
            if (aeWO.mySharedInfo.isAntiFog)
            {
                antifogCount++;
            }
        }
        float multiplier = eraCompensator[AMCore.Instance.gameLayerManager.currentEra];
        ret *= multiplier;
        int reqbuildings = getRequiredNumberOfBuildingsToCounterWeatherEffect(airport.weatherCondition);
        // Good weather and countered weather both end up at 1.0, overriding the era-scaled value;
        // only an uncountered condition keeps the reduced value.
        if (airport.weatherCondition == WeatherCondition.good)
        {
            ret = 1.0f;
        }
        else if (airport.weatherCondition == WeatherCondition.rain)
        {
            // Rain is countered by anti-storm buildings, since there is no separate rain flag.
            if (antistormCount >= reqbuildings)
            {
                ret = 1.0f;
            }
        }
        else if (airport.weatherCondition == WeatherCondition.snow)
        {
            if (antisnowCount >= reqbuildings)
            {
                ret = 1.0f;
            }
        }
        else if (airport.weatherCondition == WeatherCondition.fog)
        {
            if (antifogCount >= reqbuildings)
            {
                ret = 1.0f;
            }
        }
        return ret;
    }

    /// <summary>
    /// Applies the effect of weather on airplanes (make them lose health & pickup ice).
    /// </summary>
    /// <param name="wc">Weather Condition</param>
    /// <param name="airplanes">Airplanes Instances</param>
    public void ApplyEffectOfWeatherOnAirplanes(WeatherCondition wc, params AirplaneWO[] airplanes)
    {
        // Each array holds health damage at index 0 and ice at index 1; only snow in the Jet and
        // Modern eras adds ice.
        Dictionary<WeatherCondition, float[]> pioneerDamagesAndIce = new Dictionary<WeatherCondition, float[]>();
        pioneerDamagesAndIce.Add(WeatherCondition.good, new float[] { 0f, 0f });
        pioneerDamagesAndIce.Add(WeatherCondition.rain, new float[] { 10, 0f });
        pioneerDamagesAndIce.Add(WeatherCondition.snow, new float[] { 20, 0f });
        pioneerDamagesAndIce.Add(WeatherCondition.fog, new float[] { 0f, 0f });

        Dictionary<WeatherCondition, float[]> globalDamagesAndIce = new Dictionary<WeatherCondition, float[]>();
        globalDamagesAndIce.Add(WeatherCondition.good, new float[] { 0f, 0f });
        globalDamagesAndIce.Add(WeatherCondition.rain, new float[] { 10, 0f });
        globalDamagesAndIce.Add(WeatherCondition.snow, new float[] { 20, 0f });
        globalDamagesAndIce.Add(WeatherCondition.fog, new float[] { 0f, 0f });

        Dictionary<WeatherCondition, float[]> jetDamagesAndIce = new Dictionary<WeatherCondition, float[]>();
        jetDamagesAndIce.Add(WeatherCondition.good, new float[] { 0f, 0f });
        jetDamagesAndIce.Add(WeatherCondition.rain, new float[] { 10, 0f });
        jetDamagesAndIce.Add(WeatherCondition.snow, new float[] { 20, 0.25f });
        jetDamagesAndIce.Add(WeatherCondition.fog, new float[] { 0f, 0f });

        Dictionary<WeatherCondition, float[]> modernDamagesAndIce = new Dictionary<WeatherCondition, float[]>();
        modernDamagesAndIce.Add(WeatherCondition.good, new float[] { 0f, 0f });
        modernDamagesAndIce.Add(WeatherCondition.rain, new float[] { 10, 0f });
        modernDamagesAndIce.Add(WeatherCondition.snow, new float[] { 20, 0.25f });
        modernDamagesAndIce.Add(WeatherCondition.fog, new float[] { 0f, 0f });

        Dictionary<Era, Dictionary<WeatherCondition, float[]>> weatherEffectOnAirplaneFlight = new Dictionary<Era, Dictionary<WeatherCondition, float[]>>();
        weatherEffectOnAirplaneFlight.Add(Era.Pioneers, pioneerDamagesAndIce);
        weatherEffectOnAirplaneFlight.Add(Era.Global, globalDamagesAndIce);
        weatherEffectOnAirplaneFlight.Add(Era.Jet, jetDamagesAndIce);
        weatherEffectOnAirplaneFlight.Add(Era.Modern, modernDamagesAndIce);

        // An empty airplanes array changes nothing.
        foreach (AirplaneWO myAirplane in airplanes)
        {
            Era e = AMCore.Instance.gameLayerManager.currentEra;
            float maxHealth = 400;
            // Clamping max health to 50..400 keeps the scale factor (2 - health/400) between 1.0
            // and 1.875, so sturdier planes take less. Example, Jet era, snow, MaxHealth 200:
            // factor 1.5, damage 30 and ice 0.375, then ×1.7 gives 51 health lost and 0.6375 ice.
            float clampedHealth = Mathf.Clamp(myAirplane.mySharedInfo.MaxHealth, 50, maxHealth);
            // The era and condition lookups throw KeyNotFoundException when either key is missing
            // from the tables above.
            float damage = weatherEffectOnAirplaneFlight[e][wc][0] * (2 - clampedHealth / maxHealth);
            float ice = weatherEffectOnAirplaneFlight[e][wc][1] * (2 - clampedHealth / maxHealth);
            if (e == Era.Pioneers)
            {
                myAirplane.Health -= damage;
                myAirplane.AmountOfIce += ice;
            }
            else if (e == Era.Global)
            {
                myAirplane.Health -= damage * 1.3f;
                myAirplane.AmountOfIce += ice * 1.5f;
            }
            else if (e == Era.Jet)
            {
                myAirplane.Health -= damage * 1.7f;
                myAirplane.AmountOfIce += ice * 1.7f;
            }
            else if (e == Era.Modern)
            {
                myAirplane.Health -= damage * 2.1f;
                myAirplane.AmountOfIce += ice * 2f;
            }
        }
    }
}

/// <summary>
/// Empty component with no fields or methods; it adds nothing beyond MonoBehaviour itself.
/// </summary>
public class WorldDestroyer : MonoBehaviour { }
