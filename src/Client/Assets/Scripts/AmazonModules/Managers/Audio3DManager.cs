/*
 * Keeps a registry of Unity AudioSources: 2D sources keyed by clip name and parented under this
 * object, and looping 3D sources keyed by the emitter Transform they are attached to, each with a
 * settings entry holding base volume, target volume, range and curve. Public calls such as Play2D,
 * Play3D, Fade, PitchBend and PanFade look up or create a source and record a target in the
 * faders, pitchBends or panFades dictionaries. Update then steps those values toward their targets
 * each frame, sets volume and pan of active 3D sources from camera distance and angle, and drives
 * ambience from either the world camera zoom or nearby airport entities, depending on zoomedIn.
 * Awake must run before Start, because Start's AddSource calls use the dictionaries and emptyClip
 * created in Awake. Event handlers subscribed in Start react to layer changes, airplane state
 * changes and airport selection, and masterVolume fades toward masterTarget and scales most
 * ambience volumes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A 3D audio system that plays a pool of mixed 2D and 3D sounds using the assets loaded through the JIT resource loader
/// </summary>
public class Audio3DManager : JITResourceLoader
{
    /// <summary>
    /// Prefixes for the names of the GameObjects that AddSource creates; the clip key is appended,
    /// so a 2D source for "SeaAmbience" gets the 2D prefix followed by that key.
    /// </summary>
    String prefix3d = "3D audio: ";
    String prefix2d = "2D audio: ";

    [SerializeField]
    private bool JustDontLoadAnySounds;

    /// <summary>
    /// Zoom distance above zoomDistanceMin where space ambience starts to rise; Update maps the
    /// zoom range above that point onto a space volume from 0 to 1.
    /// </summary>
    [SerializeField]
    private float spaceAmbienceStart=50;

    /// <summary>
    /// Returned by GetAudioClips in place of a missing asset, so callers get a playable clip and a
    /// logged warning rather than a null clip.
    /// </summary>
    AudioClip emptyClip;
    /// <summary>
    /// One 2D source per clip key; Dictionary.Add throws on a duplicate key, so sources are created
    /// only after SourceExcists finds none for that key.
    /// </summary>
    Dictionary<string, AudioSource> sources2d;
    /// <summary>
    /// Looping 3D sources keyed by the emitter they are parented to, one per emitter; one-shot 3D
    /// sounds from AddSource are not stored here, so Update3D never adjusts them.
    /// </summary>
    Dictionary<Transform, AudioSource> sources3d;
    /// <summary>
    /// Per-source base volume, target volume, range and curve; AddSource adds an entry for every
    /// source it creates, and the fade loop and Update3D index it without checking.
    /// </summary>
    Dictionary<AudioSource, AudioSourceSettings> settings = new Dictionary<AudioSource, AudioSourceSettings>();
    /// <summary>
    /// Filled once in Start with one clip per entity type that has a sound key; types without a key
    /// are absent and skipped by the building ambience loop.
    /// </summary>
    Dictionary<AirportEntityType, AudioClip> entitySounds = new Dictionary<AirportEntityType, AudioClip>();
    /// <summary>
    /// Plane ID to voice number from 1 to 3, chosen at random the first time an ID is asked for and
    /// kept after that.
    /// </summary>
    Dictionary<int, int> voices = new Dictionary<int, int>();
    /// <summary>
    /// Voice overs waiting or playing; the head entry is the one playing, and Update destroys its
    /// source once it stops.
    /// </summary>
    List<string> voiceOverQueue = new List<string>();

    [HideInInspector]
    public AStarManager aStarManager;
    Transform cameraTransform;

    /// <summary>
    /// Checks if the camera is pointed at the earth
    /// </summary>
    private int rayCastCountdown = 0;
    /// <summary>
    /// Update counts rayCastCountdown up by one per frame while in the world view and runs the
    /// earth raycasts when it reaches this value, so the ground and sea checks run once every 15
    /// frames.
    /// </summary>
    private int rayCastCountdownTarget = 15;
    /// <summary>
    /// Viewport points, four around the centre plus the centre itself; each point whose ray hits
    /// the earth adds a fifth of the maximum ground or sea volume, so five hits give the full
    /// maximum.
    /// </summary>
    private Vector3[] rayCastOrigins = new Vector3[]
    { new Vector3(0.3f,0.3f,50),
      new Vector3(0.3f,0.7f,50),
      new Vector3(0.5f,0.5f,50),
      new Vector3(0.7f,0.3f,50),
      new Vector3(0.7f,0.7f,50) };

    /// <summary>
    /// Pan added for a hit at the viewport point with the same index: left points add -0.4, the
    /// centre adds 0 and right points add 0.4; land hits at both left points sum to a ground pan of
    /// -0.8.
    /// </summary>
    float[] panDirecions = new float[]
    { -0.4f,
      -0.4f,
        0f,
      0.4f,
      0.4f };
    /// <summary>
    /// World camera whose zoom values drive the space and wind ambience; cached in Awake.
    /// </summary>
    WorldCameraController worldCamera;
    GameObject earth;
    GameObject water;
    /// <summary>
    /// Mask for the "Earth" layer that limits the viewport raycasts in Update.
    /// </summary>
    LayerMask earthLayer;

    /// <summary>
    /// Source to signed volume change per second; FadeSource makes the value negative when fading
    /// down, and Update removes the entry once the target volume is reached.
    /// </summary>
    Dictionary<AudioSource, float> faders = new Dictionary<AudioSource, float>();
    /// <summary>
    /// Source to target pitch; Update moves pitch toward it by bendSpeed per second and drops the
    /// entry on arrival.
    /// </summary>
    Dictionary<AudioSource, float> pitchBends;
    /// <summary>
    /// Source to target pan; Update moves pan toward it by a step of eight times the frame time and
    /// drops the entry on arrival.
    /// </summary>
    Dictionary<AudioSource, float> panFades;

    /// <summary>
    /// Upper volumes for the world-view ambience; sea and ground are shared out across the five
    /// raycast hits, wind is the peak of the zoom-based wind curve, and space also scales every 3D
    /// source in Update3D.
    /// </summary>
    [SerializeField]
    private float maxVolumeSea = 0.6f;
    [SerializeField]
    private float maxVolumeGround = 0.9f;
    [SerializeField]
    private float maxVolumeWind = 0.4f;
    [SerializeField]
    private float maxVolumeSpace = 1f;
    [SerializeField]
    private float maxVolumeBuildingAmbient = 0.5f;
    /// <summary>
    /// Pitch change per second applied by the pitch bend loop; bending from 2 to 1 at 0.1 takes 10
    /// seconds.
    /// </summary>
    [SerializeField]
    private float bendSpeed = 0.1f;
    [SerializeField]
    private float swooshVolume = 1f;

    /// <summary>
    /// Target volume and range given to a world-view plane source when it starts flying; the range
    /// is the distance at which Update3D's linear falloff reaches zero.
    /// </summary>
    [SerializeField]
    private float planeVolumeL1 = 0.3f;
    [SerializeField]
    private float planeRadiusL1 = 85;

    /// <summary>
    /// Target volume for an airport-view plane while it moves, and the range set after it has
    /// landed.
    /// </summary>
    [SerializeField]
    private float planeVolumeL2 = 0.25f;
    [SerializeField]
    private float planeRadiusL2 = 1200;

    /// <summary>
    /// False in the world view, true once the airport layer has finished loading; Update picks
    /// world ambience or building ambience from it.
    /// </summary>
    bool zoomedIn;
    /// <summary>
    /// Starts at 0 and is raised toward masterTarget by Update, so sounds scaled by it fade in
    /// after Start.
    /// </summary>
    public float masterVolume;
    /// <summary>
    /// Target and per-second speed of the master fade run at the end of Update.
    /// </summary>
    float masterTarget = 1;
    float masterFadeSpeed = 0.5f;
    public float L1Volume = 1f;
    public float L2volume = 1f;
    /// <summary>
    /// Fade speed for the sea and land ambience targets set after each raycast pass.
    /// </summary>
    float L1AmbienceFadeSpeed = 0.4f;
    /// <summary>
    /// Volume an airport's 3D source fades back to when the airport is deselected.
    /// </summary>
    float airportVolume = 0.2f;

    /// <summary>
    /// Seconds until the next pass that drops destroyed sources; the first pass runs after 5
    /// seconds and later ones every 10.
    /// </summary>
    public float purgeTimer = 5;

    /// <summary>
    /// Airport found when the airport layer loads, whose entities drive the building ambience.
    /// </summary>
    Airport airport;
    /// <summary>
    /// Airport whose entities are muted when the airport view is left; found in Start and again
    /// when the airport layer loads.
    /// </summary>
    Airport currentAirport;

    /// <summary>
    /// Keys of the plane and weather loops in sources2d; UpdateL2AirportSound swaps them, and
    /// handleCrossFade and the layer handlers work on whatever they hold.
    /// </summary>
    String currentPlaneSound = "oldAirplanes";
    String currentWeatherSound = "goodAmbience";

    List<AudioSource> ambientSounds;

    /// <summary>
    /// Turns off the per-entity building ambience in the airport view.
    /// </summary>
    [SerializeField]
    private bool EnableAmbientBuildingSounds = true;

    protected override void Awake()
    {
        // Runs the resource loader's own setup first so GetAssetByKey can serve assets once Start
        // adds the sources.
        base.Awake();
        float startAwake = Time.realtimeSinceStartup;

        // Loaded from Resources, not through the asset keys, so it can stand in for any key the
        // loader cannot find.
        emptyClip = (AudioClip)Resources.Load("emptyClip", typeof(AudioClip));

        // Created here rather than at declaration; Update checks pitchBends for null before use.
        pitchBends = new Dictionary<AudioSource, float>();
        panFades = new Dictionary<AudioSource, float>();
        // Cache Yo' stuff
        cameraTransform = Camera.main.transform;
        worldCamera = AMCore.Instance.controllers.worldCamera;
        // Mask used by the raycasts in Update to hit only earth colliders.
        earthLayer = PhysicsHelper.LayerNameToMask("Earth");

        // Main obj references only needed on load
        aStarManager = (AStarManager)FindObjectOfType(typeof(AStarManager));

        // first pass setup of runtime objects
        sources2d = new Dictionary<string, AudioSource>();
        // Both registries must exist before Start, as AddSource writes into them.
        sources3d = new Dictionary<Transform, AudioSource>();
    }

    /// <summary>
    /// Creates the ambience loops at volume 0, then starts the master fade and subscribes to the
    /// game events; OnDestroy removes the same subscriptions.
    /// </summary>
    private void Start()
    {
        // Setting up  2D (ambience) sound sources
        AddSource("MainScreenAmbience", 0.0f, null, true, 10000);
        // Each AddSource call also starts playback through Play2D, so these loops run silently
        // until a fade or Update raises their volume.
        AddSource("SpaceAmbience", 0.0f, null, true, 10000);
        AddSource("LandAmbience", 0.0f, null, true, 10000);
        AddSource("SeaAmbience", 0.0f, null, true, 10000);
        // Wind gets a much larger range than the other loops; range becomes maxDistance on the 2D
        // source.
        AddSource("WindAmbience", 0.0f, null, true, 10000000);
        AddSource("AirTrafficControlAmbience", 0.0f, null, true, 10000);
        AddSource("TransitionSwooshWorld", 0.0f, null, false, 10000);
        AddSource(currentPlaneSound, 0.0f, null, true, 10000);
        AddSource(currentWeatherSound, 0.0f, null, true, 10000);

        // Preventing doppler from mattering on these
        sources2d["SeaAmbience"].rolloffMode = AudioRolloffMode.Linear;
        sources2d["LandAmbience"].rolloffMode = AudioRolloffMode.Linear;
        sources2d["LandAmbience"].dopplerLevel = 0;
        sources2d["SeaAmbience"].dopplerLevel = 0;
        sources2d["SpaceAmbience"].dopplerLevel = 0;
        sources2d["WindAmbience"].dopplerLevel = 0;
        sources2d["AirTrafficControlAmbience"].dopplerLevel = 0;
        sources2d[currentPlaneSound].dopplerLevel = 0;
        sources2d[currentWeatherSound].dopplerLevel = 0;
        // making all 2D ambience sounds quiet as their managers will take over later
        foreach (KeyValuePair<string, AudioSource> source in sources2d)
        {
            source.Value.volume = 0;
        }

        // Master rises from 0 toward 1 at 0.5 per second, reaching 1 after about 2 seconds; the 2D
        // fades it queues target each source's base volume times 1, which is 0 for the loops
        // above.
        SetMasterFade(1, 0.5f);

        // finding objects only at Start()
        currentAirport = GameObjectHelper.FindHiddenObjectOfType<Airport>(null);

        // Keys that return null are skipped; keys whose asset is missing map to emptyClip through
        // GetAudioClips.
        foreach (AirportEntityType entityType in Enum.GetValues(typeof(AirportEntityType)))
        {
            string soudnKey = SoundEntityLibrary.getAmbientSoundByEntity(entityType);

            if (soudnKey != null)
            {
                entitySounds.Add(entityType, GetAudioClips(soudnKey));
            }
        }
        // Looping glow sound at volume 0.25, panned 0.8 to the right; FadeAllBut is called with it
        // as the exception, so layer changes leave it playing.
        Play2D("ObjectGlowSound", 0.25f, true, 0.8f, 1);

        // Each handler added here is removed in OnDestroy, guarded by a null check on its
        // publisher.
        AMCore.Instance.controllers.airplanes.AfterAirplaneComponentAttached += OnAirplaneCommponentAttached;
        AMCore.Instance.controllers.airplanes.BeforeAirplaneComponentDettached += OnAirplaneCommponentDettached;
        AMCore.Instance.controllers.airplanes.OnAirplaneStateChanged += AirplaneStageChange;
        AMCore.Instance.gameLayerManager.OnExitGameLayer += OnLayerChangeStart;
        AMCore.Instance.gameLayerManager.OnChangeLayerComplete += OnLayerChangeEnd;
        AMCore.Instance.worldInputManager.OnAirportSelect += OnAirportSelected;
        AMCore.Instance.worldInputManager.OnAirportDeselect += OnAirportDeselected;
    }

    /// <summary>
    /// Removes the event handlers so the publishers stop calling into a destroyed manager; removing
    /// a handler that was never added leaves the event unchanged.
    /// </summary>
    private void OnDestroy()
    {
        if (AMCore.Instance.controllers.airplanes != null)
        {
            AMCore.Instance.controllers.airplanes.AfterAirplaneComponentAttached -= OnAirplaneCommponentAttached;
            AMCore.Instance.controllers.airplanes.BeforeAirplaneComponentDettached -= OnAirplaneCommponentDettached;
            AMCore.Instance.controllers.airplanes.OnAirplaneStateChanged -= AirplaneStageChange;
        }

        if (AMCore.Instance.controllers.airports != null)
        {
            AMCore.Instance.controllers.airports.AfterAirportComponentAttached -= OnAirportAttached;
        }

        if (AMCore.Instance.gameLayerManager != null)
        {
            AMCore.Instance.gameLayerManager.OnExitGameLayer -= OnLayerChangeStart;
            AMCore.Instance.gameLayerManager.OnChangeLayerComplete -= OnLayerChangeEnd;
        }

        if (AMCore.Instance.worldInputManager != null)
        {
            AMCore.Instance.worldInputManager.OnAirportSelect -= OnAirportSelected;
            AMCore.Instance.worldInputManager.OnAirportDeselect -= OnAirportDeselected;
        }
    }


    /// <summary>
    /// Looks the asset up by key and returns it as an AudioClip, or logs a warning and returns
    /// emptyClip when the lookup gives null.
    /// </summary>
    private AudioClip GetAudioClips(string key)
    {
        if (GetAssetByKey(key, true)==null)
        {
            Debug.LogWarning("Null sound! : " + key);
            return emptyClip;
        }

        return (AudioClip)GetAssetByKey(key, true);
    }

    /// <summary>
    /// This function registers a new sound entity in the manager; it can update the volume on the fly as well, so that you can just ask for adding a pre-loaded sound and it won't override the information unless it's set as such
    /// </summary>
    /// <param name="clip">Name of the AudioClip that has been preloaded</param>
    /// <param name="volume">Volume to be added</param>
    /// <param name="emitter">Transform that belongs to the 3d Object it represents in the world and will attach as a sound source</param>
    /// <param name="loop">Speciify if the sound should loop; if not, it will be destroyed after played by Unity's auido engine</param>
    /// <param name="range">Radius that the sound will play from its source</param>
    /// <param name="curve">Distance curve the sound is going to use to nullify volume based on distance</param>
    /// <returns></returns>
    private bool AddSource(string clip, float volume, Transform emitter, bool loop = false, float range = 10000, AnimationCurve curve = null)
    {
        // GetAudioClips substitutes emptyClip for a missing asset, so this check returns false
        // only when emptyClip itself is null.
        AudioClip source = GetAudioClips(clip);
        if (source == null)
        {
            return false;
        }
        // 3D branch: the new object becomes a child of the emitter at its origin, so it follows
        // the emitter and is destroyed with it.
        if (emitter != null)
        {
            // Create some space
            GameObject audioObj = new GameObject(prefix3d + clip);
            // Attach positions
            audioObj.transform.parent = emitter;
            audioObj.transform.localPosition = Vector3.zero;
            // Create a Unity audio source with the AudioClip fetched above
            AudioSource audio = audioObj.AddComponent<AudioSource>();
            audio.clip = source;
            audio.dopplerLevel = 0;
            settings.Add(audio, new AudioSourceSettings());

            audio.volume = volume;
            // Sounds within 300 units are not attenuated by Unity's rolloff; Update3D also sets
            // the volume from distance itself.
            audio.minDistance = 300;

            settings[audio].volume = volume;
            settings[audio].range = range;
            settings[audio].curve = curve;

            // Looping 3D sounds are registered and started through Play3D, which now finds this
            // source under the emitter, enables it and plays it.
            if (loop)
            {
                sources3d.Add(emitter, audio);
                Play3D(clip, emitter, volume, loop, range);
            }
            else
            {
                // Play the AudioClip once if it's a non-repetitive sound
                audio.Play();
                // Destroy the game object that the AudioClip is sitting on automatically
                Destroy(audioObj, audio.clip.length);
            }

            // A source on an inactive emitter starts disabled; Update3D enables it again once the
            // emitter's object is active.
            if (emitter.active == false)
            {
                audio.enabled = false;
            }
        }
        else
        {
            // Create space
            GameObject audioObj = new GameObject(prefix2d + clip);
            // Position yourself
            audioObj.transform.position = Vector3.zero;
            audioObj.transform.parent = this.transform;

            // Get or set the AudioSource component
            AudioSource audio = audioObj.AddComponent<AudioSource>();
            audio.clip = source;
            audio.dopplerLevel = 0;
            settings.Add(audio, new AudioSourceSettings());
            // Preferences
            audio.minDistance = 300;
            // Linear rolloff ends at the given range, so with range 10000 the sound fades out only
            // at that distance.
            audio.maxDistance = range;
            audio.rolloffMode = AudioRolloffMode.Linear;
            audio.volume = volume*masterVolume;

            // Save for future retrieval
            sources2d.Add(clip, audio);

            settings[audio].volume = volume;
            // toVolume starts at 1 until a fade sets a different target.
            settings[audio].toVolume = 1;

            audio.loop = loop;
            // Play2D now finds the source just added, sets the unscaled volume and starts it.
            Play2D(clip, volume);
        }
        return true;
    }

    public void OnL2AirplaneCreated(L2Airplane plane, AirplaneWO airPlaneWO)
    {
    }

    private void OnAirportAttached(WorldObject sender)
    {
    }

    /// <summary>
    /// This function handles the different voices for the airplane pilots depending on the specific airplane
    /// </summary>
    /// <param name="num"></param>
    /// <returns></returns>
    public int GetVoice(int num)
    {
        if (!voices.ContainsKey(num))
        {
            voices.Add(num, UnityEngine.Random.Range(1, 4));
        }
        return voices[num];
    }

    private void OnAirplaneCommponentAttached(WorldObject sender)
    {
    }

    /// <summary>
    /// this function handles the cross fading process between both AMCore application game layers and its transition swoosh sound as well.
    /// </summary>
    /// <param name="layer"></param>
    private void OnLayerChangeStart(GameLayerType layer)
    {
        switch (layer)
        {
            case GameLayerType.airport:
                Play2D("TransitionSwooshWorld", 0.4f);
                // This function fades out all sounds across the world view but the object glow
                FadeAllBut(new List<string> { "ObjectGlowSound" });
                // Weather and plane loops fall to silence at 1 per second, about one second from
                // full volume.
                Fade(currentWeatherSound,1,0.0f);
                Fade(currentPlaneSound, 1, 0.0f);
                zoomedIn = false;

                // Mute with false disables the source, so airport-view planes go quiet while
                // flying or descending world planes are enabled again.
                foreach (L2Airplane thePlane in aStarManager.airplanes)
                {
                    Mute(thePlane.transform, false);
                }
                foreach (AirplaneWO plane in AMCore.Instance.worldData.airplanes)
                {
                    if (plane.State == AirplaneState.isFlying || plane.State == AirplaneState.isDescending)
                    {
                        Mute(plane.myComponent.transform, true);
                    }
                }
                // Single-argument Mute toggles the enabled state of any 3D source registered for
                // the entity.
                foreach (AirportEntity entity in currentAirport.entities)
                {
                    Mute(entity.transform);
                }
                break;

            case GameLayerType.world:

                // World case: every world plane source fades to silence at 0.3 per second.
                foreach (AirplaneWO plane in AMCore.Instance.worldData.airplanes)
                {
                    Fade(plane.myComponent.transform, 0.3f, 0);
                }
                Play2D("TransitionSwooshWorld", 0.4f);
                FadeAllBut(new List<string> { "ObjectGlowSound" });
                break;
        }
    }

    /// <summary>
    /// This function handles the different process to take place once both the world and airport transitions have gone through
    /// </summary>
    /// <param name="layer"></param>
    private void OnLayerChangeEnd(GameLayerType layer)
    {
        switch (layer)
        {
            case GameLayerType.airport:
                // Sets fade targets for the plane and weather loops from the airport camera
                // distance before the other sounds are handled.
                handleCrossFade();
                zoomedIn = true;

                Fade("LandAmbience", 1.0f, 0.0f);
                Fade("SeaAmbience", 1.0f, 0.0f);
                Fade("SpaceAmbience", 1.0f, 0.0f);

                airport = (Airport)FindObjectOfType(typeof(Airport));

                if (aStarManager != null)
                {
                    foreach (L2Airplane thePlane in aStarManager.airplanes)
                    {
                        // Grounded planes get their sources enabled; flying or descending planes
                        // are left as they were.
                        if (thePlane.myAirplaneWO.State != AirplaneState.isFlying && thePlane.myAirplaneWO.State != AirplaneState.isDescending)
                            Mute(thePlane.transform, true);

                        if (sources3d.ContainsKey(thePlane.transform))
                        {
                            // Landing or departing planes jump straight to pitch 2, without a
                            // bend.
                            if (thePlane.myAirplaneWO.State == AirplaneState.isLanding || thePlane.myAirplaneWO.State == AirplaneState.isDeparting)
                            {
                                sources3d[thePlane.transform].pitch = 2;
                            }
                        }
                    }
                }
                currentAirport = GameObjectHelper.FindHiddenObjectOfType<Airport>(null);
                break;

            case GameLayerType.world:
                break;
        }
    }


    /// <summary>
    /// This function handles the different process to take place once an airplane is destroyed, which is the pausing of its 3D audio source
    /// </summary>
    /// <param name="sender"></param>
    private void OnAirplaneCommponentDettached(WorldObject sender)
    {
        AirplaneWO airplane = (AirplaneWO)sender;
        if (sources3d.ContainsKey(airplane.myComponent.transform))
        {
            sources3d[airplane.myComponent.transform].Pause();
        }
    }

    /// <summary>
    /// Method that triggers a change in the pitch of an audio source that's being played
    /// </summary>
    /// <param name="clip"></param>
    /// <param name="emitter"></param>
    /// <param name="pitch"></param>
    public void Pitch(String clip, Transform emitter, float pitch)
    {
        // The emitter's 3D source is preferred; with no 3D source the 2D source for the clip key
        // is used.
        AudioSource source = SourceExcists(clip, emitter);
        if (source != null)
        {
            source.pitch = pitch;
        }
    }

    /// <summary>
    /// Pauses the specified AudioSource
    /// </summary>
    /// <param name="clip"></param>
    public void Pause(String clip)
    {
        // Calls the two-argument overload with a null emitter, which resolves to the same 2D
        // source.
        if (SourceExcists(clip) != null)
        {
            Pause(clip, null);
        }
    }
    /// <summary>
    /// Pauses the specified AudioSource
    /// </summary>
    /// <param name="clip"></param>
    /// <param name="emitter"></param>
    public void Pause(String clip, Transform emitter)
    {
        AudioSource source = SourceExcists(clip, emitter);
        if (source != null)
        {
            source.Pause();
        }
    }
    /// <summary>
    /// Pauses the specified AudioSource
    /// </summary>
    /// <param name="source"></param>
    public void Pause(Transform sourceKey)
    {
        // The key must already be registered, since the dictionary indexer throws
        // KeyNotFoundException for a missing one.
        AudioSource source = sources3d[sourceKey];
        if (source != null)
        {
            source.Pause();
        }
    }

    /// <summary>
    /// Mutes/Unmutes the specified AudioSource
    /// </summary>
    /// <param name="source"></param>
    public void Mute(Transform source)
    {
        if (source == null)
        {
            return;
        }
        if (!sources3d.ContainsKey(source))
        {
            return;
        }
        sources3d[source].enabled = !sources3d[source].enabled;
    }
    /// <summary>
    /// Mutes the specified AudioSource
    /// </summary>
    /// <param name="source"></param>
    public void Mute(Transform source, bool value)
    {
        if (source != null && sources3d.ContainsKey(source))
        {
            sources3d[source].enabled = value;
        }
    }
    /// <summary>
    /// Mutes the specified AudioSource
    /// </summary>
    /// <param name="source"></param>
    public void Mute(string source, bool value)
    {
        if (sources2d.ContainsKey(source))
        {
            sources2d[source].enabled = value;
        }
    }

    /// <summary>
    /// Fades out all sources currently being played except the given ones, 2D sources first, then 3D
    /// </summary>
    public void FadeAllBut(List<String> exceptions, float target = 0)
    {
        foreach (AudioSource source in sources2d.Values)
        {
            if (source == null)
            {
                sources2d.Remove(source.clip.name);
            }
            else if (!exceptions.Contains(source.clip.name))
            {
                Fade(source.clip.name, 1.0f, target);
            }
            else
            {
                // don't touch it!
            }
        }

        foreach (AudioSource source in sources3d.Values)
        {
            if (source == null)
            {
                continue;
            }
            if (!exceptions.Contains(source.clip.name))
            {
                // The parent of a 3D source's object is the emitter that keys it in sources3d, and
                // Fade enables the source before fading.
                Fade(source.transform.parent, 1.0f, target);
            }
        }
    }

    /// <summary>
    /// This function is called for the plane playing of 3d sounds, that are positional and correlate position with volume
    /// </summary>
    /// <param name="clip"></param>
    /// <param name="emitter"></param>
    /// <param name="volume"></param>
    /// <param name="loop"></param>
    /// <param name="range"></param>
    /// <param name="curve"></param>
    public void Play3D(String clip, Transform emitter, float volume = 1, bool loop = false, float range = 200, AnimationCurve curve = null)
    {
        // If there is one
        AudioSource source = SourceExcists(clip, emitter);
        // If the emitter has no 3D source but a 2D source with this clip key exists, that 2D
        // source is the one configured and played.
        if (source != null)
        {
            Mute(emitter, true);

            if (!source.isPlaying)
            {
                source.volume = volume;
                settings[source].volume = volume;
                settings[source].range = range;
                source.dopplerLevel = 0;
                source.loop = loop;
                source.dopplerLevel = 0;
                source.Play();
            }
        }
        // If there is not
        else
        {
            AddSource(clip, volume, emitter, loop, range, curve);
        }
    }

    /// <summary>
    /// Starts the voice over only when the queue is empty, otherwise the request is dropped; Update
    /// destroys its source once it stops, so each voice over gets a new source.
    /// </summary>
    public void PlayVoiceOverIfNonePlaying(string name, float volume = 0.5f)
    {
        AudioClip testSource = GetAudioClips(name);
        // Missing assets come back as emptyClip, so this passes unless emptyClip itself is null.
        if (testSource != null)
        {
            if (voiceOverQueue.Count == 0)
            {
                Play2D(name, volume);
                voiceOverQueue.Add(name);
            }
        }
    }

    public void Play2D(String clip)
    {
        // Defaults: full volume, no loop, centred pan, normal pitch.
        Play2D(clip, 1, false, 0,1);
    }

    /// <summary>
    /// AudioSource.Play restarts a source that is already playing, so both branches start the clip
    /// from the beginning with the new volume, pan and pitch.
    /// </summary>
    public void Play2D(String clip, float volume, bool looping = false, float pan = 0, float pitch = 1)
    {
        // If there is one
        AudioSource source = SourceExcists(clip);
        if (source != null)
        {
            if (!source.isPlaying)
            {
                source.volume = volume;
                source.Play();
                source.pan = pan;
                source.pitch = pitch;
            }
            else
            {
                source.volume = volume;
                source.Play();
                source.pan = pan;
                source.pitch = pitch;
            }
        }
        else
        {
            // AddSource creates the source and starts it through a nested Play2D; pan and pitch
            // are set only after that.
            AddSource(clip, volume, null, looping);
            sources2d[clip].pan = pan;
            sources2d[clip].pitch = pitch;
        }
    }

    /// <summary>
    /// Clears the source from the fade, pan and pitch tables and from settings before destroying
    /// it, so Update's loops never touch a destroyed source.
    /// </summary>
    public void RemoveSource(Transform source)
    {
        if (sources3d.ContainsKey(source))
        {
            if (faders.ContainsKey(sources3d[source]))
            {
                faders.Remove(sources3d[source]);
            }
            if (panFades.ContainsKey(sources3d[source]))
            {
                panFades.Remove(sources3d[source]);
            }
            if (pitchBends.ContainsKey(sources3d[source]))
            {
                pitchBends.Remove(sources3d[source]);
            }
            settings.Remove(sources3d[source]);
            Destroy(sources3d[source].gameObject);
            sources3d.Remove(source);
        }
    }
    public void RemoveSource(String clip)
    {
        if (sources2d.ContainsKey(clip))
        {
            if (faders.ContainsKey(sources2d[clip]))
            {
                faders.Remove(sources2d[clip]);
            }
            if (panFades.ContainsKey(sources2d[clip]))
            {
                panFades.Remove(sources2d[clip]);
            }
            if (pitchBends.ContainsKey(sources2d[clip]))
            {
                pitchBends.Remove(sources2d[clip]);
            }
            settings.Remove(sources2d[clip]);
            Destroy(sources2d[clip].gameObject);
            sources2d.Remove(clip);
        }
    }

    /// <summary>
    /// This function verifies if a given AudioSource currently exist and returns as such
    /// </summary>
    /// <param name="clip"></param>
    /// <returns></returns>
    private AudioSource SourceExcists(String clip)
    {
        if (sources2d.ContainsKey(clip))
        {
            return sources2d[clip];
        }
        return null;
    }
    /// <summary>
    /// This function verifies if the 3D object has a 3D audio source and it exists, then return it
    /// </summary>
    /// <param name="target"></param>
    /// <returns></returns>
    private AudioSource SourceExcists(Transform target)
    {
        if (target != null)
        {
            if (sources3d.ContainsKey(target))
            {
                return sources3d[target];
            }
        }
        return null;
    }
    /// <summary>
    /// This function returns the 3D AudioSource of the target if it has one, otherwise the 2D AudioSource of the clip
    /// </summary>
    /// <param name="clip"></param>
    /// <param name="target"></param>
    /// <returns></returns>
    private AudioSource SourceExcists(String clip, Transform target)
    {
        if (target != null && sources3d.ContainsKey(target))
        {
            return sources3d[target];
        }
        if (sources2d.ContainsKey(clip))
        {
            return sources2d[clip];
        }
        return null;
    }

    /// <summary>
    /// This function allows for external scripts for interfering with the volume of AudioSources regardless of their type
    /// </summary>
    /// <param name="clipname"></param>
    /// <param name="volume"></param>
    public void SetVolume(String clipname, float volume)
    {
        sources2d[clipname].volume = volume;
    }

    /// <summary>
    /// For an active 3D source with a nonzero base volume, Update3D overwrites this value on the
    /// next frame from distance.
    /// </summary>
    public void SetVolume(Transform trans, float volume)
    {
        if (trans != null)
        {
            sources3d[trans].volume = volume;
        }
    }

    /// <summary>
    /// This function handles the fading of AudioSources in and out by generating a float value that's sent to the hash of AudioSources in the manager, effectively integrating this to the Update() function
    /// </summary>
    /// <param name="name"></param>
    /// <param name="speed"></param>
    /// <param name="toVolume"></param>
    public void Fade(String name, float speed, float toVolume = 0)
    {
        AudioSource source = SourceExcists(name);
        Mute(name, true);
        FadeSource(source, speed, toVolume);
    }

    public void Fade(Transform emitter, float speed, float toVolume = 0)
    {
        AudioSource source = SourceExcists(emitter);
        Mute(emitter, true);
        FadeSource(source, speed, toVolume);
    }

    /// <summary>
    /// Picks the direction by comparing the target with the current volume and records a signed
    /// speed: volume 0.8 to 0.2 at speed 0.5 becomes -0.5, and Update reaches 0.2 after 1.2
    /// seconds.
    /// </summary>
    private void FadeSource(AudioSource source, float speed, float toVolume)
    {
        if (source != null)
        {
            if (toVolume < source.volume)
            {
                speed = -speed;
            }

            settings[source].toVolume = toVolume;
            // Base volume becomes the current volume; for a 3D source this is also the value
            // Update3D multiplies by.
            settings[source].volume = source.volume;
            // A new fade on the same source replaces the running one's speed and target.
            if (faders.ContainsKey(source))
            {
                faders[source] = speed;
            }
            else
            {
                faders.Add(source, speed);
            }
        }
    }


    /// <summary>
    /// This function sets the pitch of a given AudioSource at once and cancels any running pitch bend on it
    /// </summary>
    /// <param name="source"></param>
    /// <param name="target"></param>
    public void PitchSet(Transform source, float target)
    {
        AudioSource s = SourceExcists(source);
        if (s == null)
        {
            return;
        }
        s.pitch = target;
        if (pitchBends.ContainsKey(s))
        {
            pitchBends.Remove(s);
        }
    }

    public void PitchSet(string source, float target)
    {
        AudioSource s = SourceExcists(source);
        if (s == null)
        {
            return;
        }
        s.pitch = target;
        if (pitchBends.ContainsKey(s))
        {
            pitchBends.Remove(s);
        }
    }

    /// <summary>
    /// Only looks up the 2D source; unlike the Transform overload, it does not enable the source.
    /// </summary>
    public void PitchBend(string name, float target)
    {
        PitchBend(SourceExcists(name), target);
    }

    public void PitchBend(Transform source, float target)
    {
        Mute(source, true);
        PitchBend(SourceExcists(source), target);
    }

    /// <summary>
    /// This function again integrates with the Update() function to modulate over time the pitch of the different AudioSources
    /// </summary>
    /// <param name="source"></param>
    /// <param name="target"></param>
    private void PitchBend(AudioSource source, float target)
    {
        if (source != null)
        {
            if (pitchBends.ContainsKey(source))
            {
                pitchBends[source] = target;
            }
            else
            {
                pitchBends.Add(source, target);
            }
        }
    }

    /// <summary>
    /// Sets the master at once but leaves masterTarget as it is, so Update fades back toward
    /// masterTarget if the two differ.
    /// </summary>
    public void SetMasterHard(float volume)
    {
        masterVolume = volume;
    }

    /// <summary>
    /// Besides the master fade, each 2D source is enabled and faded at 0.5 per second, not at
    /// fadeSpeed, to its base volume times the new master; base 0.4 with volume 0.5 targets 0.2.
    /// </summary>
    public void SetMasterFade(float volume, float fadeSpeed)
    {
        masterTarget = volume;
        masterFadeSpeed = fadeSpeed;

        foreach (KeyValuePair<string, AudioSource> value in sources2d)
        {
            Fade(value.Key, 0.5f, settings[value.Value].volume * volume);
        }
    }

    /// <summary>
    /// Moves only the master toward targetVol; the sources' own fades are left as they are.
    /// </summary>
    public void FadeOnlyMaster(float targetVol, float fadeSpeed)
    {
        masterTarget = targetVol;
        masterFadeSpeed = fadeSpeed;
    }

    /// <summary>
    /// This function gets called on airplane state change and handles the airplane's sounds and voice overs for the new state
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="oldState"></param>
    /// <param name="targetState"></param>
    private void AirplaneStageChange(AirplaneWO sender, AirplaneState oldState, AirplaneState targetState)
    {
        if(sender.myComponent != null && sender.myComponent.isSelected)
        {
            PlayVoiceOverIfNonePlaying(sender.State.ToString() + GetVoice(sender.ID));
        }
        // World-view plane starts flying: its source is enabled and fades to planeVolumeL1 times
        // L1Volume, 0.3 by default, which takes 10 seconds from 0 at 0.03 per second; its range
        // becomes planeRadiusL1.
        if (targetState == AirplaneState.isFlying && sender.myComponent != null)
        {
            Mute(sender.myComponent.transform, true);
            Fade(sender.myComponent.transform, 0.03f, planeVolumeL1 * L1Volume);
            if (sources3d.ContainsKey(sender.myComponent.transform) == true)
            {
                if (sources3d[sender.myComponent.transform] != null)
                    settings[sources3d[sender.myComponent.transform]].range = planeRadiusL1;
            }
        }
        else if (targetState == AirplaneState.isDescending)
        {
            Fade(sender.myComponent.transform, 0.03f, 0);
        }
        else if (targetState == AirplaneState.isLanding)
        {
            Mute(sender.myComponent.transform, false);
        }


        // Finds the airport-view plane wrapping this world object by reference; if several match,
        // the last one wins.
        L2Airplane l2Plane = null;

        if (aStarManager != null)
        {
            for (int i = 0; i < aStarManager.airplanes.Count; i++)
            {
                if (aStarManager.airplanes[i].myAirplaneWO == sender)
                {
                    l2Plane = aStarManager.airplanes[i];
                }
            }
        }
        // Planes not managed by the A* manager get nothing beyond the world-view handling above.
        if (l2Plane == null)
        {
            return;
        }
        // if for some reason it doesn't have a cool airplane sound source...
        if (!sources3d.ContainsKey(l2Plane.transform))
        {
            Play3D(l2Plane.myAirplaneWO.Key, l2Plane.transform, 0.2f, true, 200);
        }

        // Only the first matching branch runs: leaving a ground state fades in, entering one fades
        // out, leaving landing resets pitch to 1 and widens range, and departing bends pitch up to
        // 2.
        if (oldState == AirplaneState.atMaintenance || oldState == AirplaneState.atDropOff || oldState == AirplaneState.atMaintenance || oldState == AirplaneState.atGate || oldState == AirplaneState.idle)
        {
            {
                Fade(l2Plane.transform, 0.2f, planeVolumeL2 * L2volume);
            }
        }
        else if (targetState == AirplaneState.atMaintenance || targetState == AirplaneState.atDropOff || targetState == AirplaneState.atMaintenance || targetState == AirplaneState.atGate || targetState == AirplaneState.idle)
        {
            {
                Fade(l2Plane.transform, 0.2f, 0);
            }
        }
        else if (oldState == AirplaneState.isLanding)
        {
            Mute(l2Plane.transform, true);
            PitchBend(l2Plane.transform, 1.0f);
            settings[sources3d[l2Plane.transform]].range = planeRadiusL2;
        }
        else if (targetState == AirplaneState.isDeparting)
        {
            PitchBend(l2Plane.transform, 2f);
        }

        // Landing: the source restarts from silence with base volume 0, fades to the L2 plane
        // volume at 0.3 per second, jumps to pitch 2 and is enabled.
        if (targetState == AirplaneState.isLanding)
        {
            sources3d[l2Plane.transform].volume = 0;
            settings[sources3d[l2Plane.transform]].volume = 0;
            Fade(l2Plane.transform, 0.3f, planeVolumeL2 * L2volume);
            sources3d[l2Plane.transform].pitch = 2;
            Mute(l2Plane.transform, true);
        }
        else if (targetState == AirplaneState.isFlying && sender.myComponent != null)
        {
            Mute(sender.myComponent.transform, false);
        }
    }

    /// <summary>
    /// Waits 0.75 seconds and stops if the world layer is no longer current, then raises the
    /// airport's 3D sound and, for an owned airport, starts air traffic ambience and one voice
    /// over.
    /// </summary>
    IEnumerator PlayAirportVoice(WorldObject sender)
    {
        yield return new WaitForSeconds(0.75f);
        if (AMCore.Instance.gameLayerManager.currentGameLayer != GameLayerType.world)
            yield break;

        AirportWO airport = (AirportWO)sender;

        if (sources3d.ContainsKey(airport.myComponent.transform))
        {
            // Range becomes ten times planeRadiusL1, 850 with the default radius, before fading to
            // 0.5.
            settings[sources3d[airport.myComponent.transform]].range = planeRadiusL1 * 10;
            Fade(airport.myComponent.transform, 0.5f, 0.5f);
        }
                

        // Weather other than good picks a weather voice; otherwise CheckAvailableGate returning
        // true picks "LackOfInfrastructure", and false picks "Operational"; each key ends with a
        // random number from 1 to 3.
        if (airport.Owned)
        {
            Fade("AirTrafficControlAmbience", 1.0f, 0.25f);
            if (airport.weatherCondition != WeatherCondition.good)
            {
                PlayVoiceOverIfNonePlaying("ATC_" + airport.weatherCondition.ToString() +
                                        UnityEngine.Random.Range(1, 4), 0.25f);
            }
            else if (airport.CheckAvailableGate())
            {
                PlayVoiceOverIfNonePlaying("ATC_" + "LackOfInfrastructure" +
                                        UnityEngine.Random.Range(1, 4), 0.25f);
            }
            else
            {
                PlayVoiceOverIfNonePlaying("ATC_" + "Operational" + UnityEngine.Random.Range(1, 4), 0.25f);
            }
        }
    }


    private void OnAirportSelected(WorldObject sender)
    {
        // Starts the coroutine by method name, passing the selected airport as its single
        // argument.
        base.StartCoroutine("PlayAirportVoice", sender);
    }

    private void OnAirportDeselected(WorldObject sender)
    {
        // Casts the sender to AirportWO; the airport's source fades to airportVolume and the air
        // traffic ambience to silence, both at 1 per second.
        AirportWO airport = (AirportWO)sender;
        Fade(airport.myComponent.transform, 1.0f, airportVolume);
        Fade("AirTrafficControlAmbience", 1.0f, 0.0f);
    }

    /// <summary>
    /// This function modulates over time the pan of the 2D audio source that belongs to a given 3D object in the world
    /// </summary>
    /// <param name="name"></param>
    /// <param name="toPan"></param>
    public void PanFade(string name, float toPan)
    {
        if (!sources2d.ContainsKey(name))
        {
            return;
        }
        AudioSource source = sources2d[name];
        if (panFades.ContainsKey(source))
        {
            panFades[source] = toPan;
        }
        else
        {
            panFades.Add(source, toPan);
        }
    }

    /// <summary>
    /// This function crossfades the ambient sound in accordance to the moment in the game
    /// </summary>
    public void UpdateL2AirportSound()
    {
        if (currentPlaneSound == "oldAirplanes" && (int)AMCore.Instance.gameLayerManager.currentEra > 1)
        {
            currentPlaneSound = "modernAirplanes";
            // The old loop is destroyed rather than faded, and currentPlaneSound never switches
            // back here.
            RemoveSource("oldAirplanes");
            Play2D(currentPlaneSound, 0, true);
        }

        // Weather key is the condition name followed by "Ambience"; the old weather loop fades out
        // at 0.3 per second but stays registered.
        string weatherCondition = AMCore.Instance.gameLayerManager.currentAirportWorldObject.weatherCondition.ToString() + "Ambience";

        if (weatherCondition != currentWeatherSound)
        {
            Fade(currentWeatherSound, 0.3f, 0.0f);
            currentWeatherSound = weatherCondition;
            Play2D(currentWeatherSound, 0, true);
        }

        // Rain fades to full volume at 0.1 per second, 10 seconds from silence, and
        // handleCrossFade leaves rain out.
        if (currentWeatherSound == "rainAmbience")
        {
            Fade(currentWeatherSound, 0.1f, 1);
        }
        handleCrossFade();
    }

    /// <summary>
    /// This function is in charge of handling the majority of the logic behind the  state of the sounds at any given moment in the game
    /// </summary>
    public void Update()
    {
        // Pressing A logs every registered source and every running volume and pan fade.
        if ((Input.GetKeyDown(KeyCode.A)))
        {
            foreach (AudioSource source in sources2d.Values)
            {
                Debug.Log("Source 2D: " + source);
            }
            foreach (AudioSource source in sources3d.Values)
            {
                Debug.Log("Source 3D: " + source);
            }
            foreach (AudioSource source in faders.Keys)
            {
                Debug.Log("Faders: " + source);
            }
            foreach (AudioSource source in panFades.Keys)
            {
                Debug.Log("Pans: " + source);
            }
        }

        // When the head voice over stops, its source is destroyed and the next queued name, if
        // any, starts; the head key must still be in sources2d, since the indexer throws
        // otherwise.
        if (voiceOverQueue.Count != 0 && sources2d[voiceOverQueue[0]].isPlaying == false)
        {
            RemoveSource(voiceOverQueue[0]);
            voiceOverQueue.RemoveAt(0);
            if (voiceOverQueue.Count != 0)
            {
                Play2D(voiceOverQueue[0]);
            }
        }
        // Unity compares destroyed objects equal to null, so this pass drops entries whose source
        // is gone; 3D sources are children of their emitter and die with it. Keys are gathered
        // first because removing while enumerating a Dictionary throws.
        purgeTimer -= Time.deltaTime;
        if (purgeTimer <= 0)
        {
            List<String> toRemove = new List<String>();
            List<Transform> toRemove3 = new List<Transform>();

            purgeTimer = 10;
            foreach (KeyValuePair<String, AudioSource> item in sources2d)
            {
                if (item.Value == null)
                {
                    toRemove.Add(item.Key);
                }
            }
            foreach (String key in toRemove)
            {
                sources2d.Remove(key);
            }
            foreach (KeyValuePair<Transform, AudioSource> item in sources3d)
            {
                if (item.Value == null)
                {
                    toRemove3.Add(item.Key);
                }
            }
            foreach (Transform key in toRemove3)
            {
                sources3d.Remove(key);
            }
        }
        // One step per frame per fade; after a fade finishes and its entry is removed, the loop
        // breaks because changing the dictionary ends a foreach, and the rest continue next frame.
        foreach (KeyValuePair<AudioSource, float> item in faders)
        {
            AudioSource source = item.Key;
            float speed = item.Value;

            source.volume += speed * Time.deltaTime;

            if (speed > 0)
            {
                if (source.volume >= settings[source].toVolume)
                {
                    source.volume = settings[source].toVolume;
                    faders.Remove(source);
                    break;
                }
            }
            else
            {

                if (source.volume <= settings[source].toVolume)
                {
                    // Fades downward end at toVolume times masterVolume: a target of 0.2 with
                    // master 0.5 ends at 0.1.
                    source.volume = settings[source].toVolume * masterVolume;
                    faders.Remove(source);
                    if (source.volume == 0 && source.clip.name != "SeaAmbience" && source.clip.name != "LandAmbience")
                    {
                        Mute(source.transform, false);
                    }
                    // Once the air traffic ambience finishes a downward fade, its range is reset
                    // to planeRadiusL1.
                    if (source.clip.name == "AirTrafficControlAmbience")
                    {
                        settings[source].range = planeRadiusL1;
                    }
                    break;
                }
            }
        }

        // Same single-removal-then-break pattern as the fade loop; a pitch equal to its target
        // takes the downward branch and finishes at once.
        if (pitchBends != null)
        {
            foreach (KeyValuePair<AudioSource, float> item in pitchBends)
            {
                if (item.Key == null)
                {
                    continue;
                }
                if (item.Key.pitch < item.Value)
                {
                    item.Key.pitch += bendSpeed * Time.deltaTime;
                    if (item.Key.pitch >= item.Value)
                    {
                        item.Key.pitch = item.Value;
                        pitchBends.Remove(item.Key);
                        break;
                    }
                }
                else
                {
                    item.Key.pitch -= bendSpeed * Time.deltaTime;
                    if (item.Key.pitch <= item.Value)
                    {
                        item.Key.pitch = item.Value;
                        pitchBends.Remove(item.Key);
                        break;
                    }
                }
            }
        }

        // Sources under an inactive emitter are skipped, and so are keys whose emitter was
        // destroyed.
        if (sources3d != null)
        {
            foreach (KeyValuePair<Transform, AudioSource> item in sources3d)
            {
                if (item.Key == null)
                {
                    continue;
                }

                if (item.Key.gameObject.active)
                {
                    Update3D(item.Value);
                }
            }
        }

        // World view while the store is not open: space and wind follow zoom each frame, and sea
        // and land follow the raycasts.
        if (!zoomedIn)
        {
            if (!AMCore.Instance.store.manager.shopReady)
            {
                float camRange = 60.0f;
                // With zoomDistanceMin 100, zoomDistanceMax 400 and spaceAmbienceStart 50, a zoom
                // of 300 gives (300-150)/(400-150) = 0.6.
                float targetVolumeSpace = Mathf.Clamp((worldCamera.zoomDistance - (worldCamera.zoomDistanceMin+spaceAmbienceStart)) / ((worldCamera.zoomDistanceMax - (worldCamera.zoomDistanceMin + spaceAmbienceStart))), 0.0f, 1.0f);
                // Simplifies to (60 - |zoom - max + 60|) / 60 times maxVolumeWind: peak 0.4 at 60
                // units below the maximum zoom, zero at the maximum and at 120 below it, and with
                // zoomDistanceMax 400 a zoom of 370 gives 0.2. It is not clamped.
                float targetVolumeWind = ((camRange - Mathf.Abs(worldCamera.zoomDistance - worldCamera.zoomDistanceMin - ((worldCamera.zoomDistanceMax - worldCamera.zoomDistanceMin)) + camRange)) / camRange) * maxVolumeWind;


                // Space and wind are set directly each frame, not through faders, so they follow
                // the zoom without lag.
                if (sources2d.ContainsKey("WindAmbience"))
                {
                    sources2d["SpaceAmbience"].volume = targetVolumeSpace * masterVolume * L1Volume;
                    sources2d["WindAmbience"].volume = targetVolumeWind * masterVolume * L1Volume;
                }
                rayCastCountdown += 1;

                // Checks which area the camera is pointed at for sea/ground ambient
                if (rayCastCountdown == rayCastCountdownTarget)
                {
                    rayCastCountdown = 0;

                    float targetVolumeGround = 0.0f;
                    float targetVolumeSea = 0.0f;

                    float targetPanGround = 0.0f;
                    float targetPanSea = 0.0f;

                    for (int i = 0; i < rayCastOrigins.Length; i++)
                    {
                        Ray cameraRay = Camera.main.ViewportPointToRay(rayCastOrigins[i]);
                        RaycastHit aHit = new RaycastHit();

                        // Rays reach 200 units; a hit whose collider object has an x position
                        // other than 0 counts as ground, and one at x 0 counts as sea.
                        if (Physics.Raycast(cameraRay, out aHit, 200, earthLayer))
                        {
                            Vector3 earthPos = aHit.collider.transform.position;

                            if (earthPos.x != 0)
                            {
                                targetVolumeGround += maxVolumeGround * 0.2f;
                                targetPanGround += panDirecions[i];
                            }
                            else
                            {
                                targetVolumeSea += maxVolumeSea * 0.2f;
                                targetPanSea += panDirecions[i];
                            }
                        }
                    }
                    // Space and part of the wind are subtracted so surface ambience thins as the
                    // camera pulls out: sea 0.36 with space 0.2 and wind 0.2 becomes 0.36 - (0.2 +
                    // 0.07) = 0.09.
                    targetVolumeSea -= targetVolumeSpace + targetVolumeWind * 0.35f;
                    targetVolumeGround -= targetVolumeSpace + targetVolumeWind * 0.6f;

                    // Pan targets are the sums of panDirecions over the hits, so two left hits
                    // give -0.8.
                    PanFade("LandAmbience", targetPanGround);
                    PanFade("SeaAmbience", targetPanSea);
                    Fade("SeaAmbience", L1AmbienceFadeSpeed, targetVolumeSea * masterVolume * L1Volume);
                    Fade("LandAmbience", L1AmbienceFadeSpeed, targetVolumeGround * masterVolume * L1Volume);

                }

            }
        }
        else if (zoomedIn && !AMCore.Instance.store.manager.shopReady && EnableAmbientBuildingSounds)
        {
            // Runs once every 10 frames.
            if (Time.frameCount % 10 == 0)
            {

                float ambientRadius = 400.0f;

                // Peak building volume, scaled below by distance.
                float buildingAmbientVolume = 0.75f * masterVolume;

                List<AirportEntity> entitiesOnLocation = airport.entities;

                foreach (AirportEntityType type in Enum.GetValues(typeof(AirportEntityType)))
                {

                    if (!entitySounds.ContainsKey(type))
                    {
                        continue;
                    }

                    AudioClip audio = entitySounds[type];

                    // closest starts at the radius, so entities at 400 or more never count.
                    float closest = ambientRadius;

                    float distance = ambientRadius;

                    float totalVolume = 0;
                    float totalPan = 0;

                    List<AirportEntity> entitiesOfThisType;

                    entitiesOfThisType = entitiesOnLocation.FindAll((item => item.airportEntityWO.mySharedInfo.EntityType == type));

                    if (entitiesOfThisType.Count == 0)
                    {
                        continue;
                    }

                    foreach (AirportEntity entity in entitiesOfThisType)
                    {
                        if (entity.entityAsset == null)
                        {
                            continue;
                        }

                        distance = Vector3.Distance(Camera.main.transform.position, entity.entityAsset.transform.position);


                        // Only an entity nearer than every earlier one of its type updates pan and
                        // count, so totalVolume counts the times a new nearest entity was found.
                        if (distance < closest)
                        {
                            closest = distance;

                            Vector3 relativeScreenPos = Camera.main.transform.InverseTransformPoint(entity.entityAsset.transform.position);

                            float pan = relativeScreenPos.x;

                            // Calculates the pan in the -1 to 1 range
                            totalPan += MathHelper.GetPosNegAnlge(Camera.main.transform.up, Camera.main.transform.forward, entity.transform.position - Camera.main.transform.position);

                            if (totalPan >= 0)
                            {
                                // The remap is applied to the running sum: 45 gives 0.5, 90 gives
                                // 1 and 135 gives 0.5; on the negative side -90 gives -1.
                                totalPan = (Mathf.Abs(Mathf.Abs(totalPan - 90) - 90)) / 90;
                            }
                            else
                            {
                                totalPan = (Mathf.Abs(totalPan + 90) - 90) / 90;
                            }

                            totalVolume++;
                        }
                    }

                    // Volume falls off linearly with the nearest distance: at 100 units it is 0.75
                    // times master times 300/400, that is 0.5625 times master.
                    if (closest < ambientRadius)
                    {
                        // The clip's asset name serves as the sources2d key, so AddSource looks
                        // the asset up under that name.
                        string clip = audio.name;

                        if (!sources2d.ContainsKey(clip))
                        {
                            // Crude attempt to keep volume consitent when added
                            AddSource(clip, buildingAmbientVolume * ((ambientRadius - closest) / ambientRadius), null, true);
                        }

                        Fade(clip, 0.5f, buildingAmbientVolume * ((ambientRadius - closest) / ambientRadius));
                        // Pan is the averaged sum divided by the number of counted entities.
                        PanFade(audio.name, totalPan / totalVolume);
                    }
                    else
                    {
                        // Out of range: fade out at 1.5 per second and centre the pan; both calls
                        // are ignored when no source exists under that name.
                        Fade(audio.name, 1.5f, 0f);
                        PanFade(audio.name, 0);
                    }
                }
            }
        }

        // Pan step per frame, clamped to at most 1: at 60 frames per second it is about 0.13.
        float panFadeSpeed = Mathf.Clamp01(Time.deltaTime * 8);

        // Same single-removal-then-break pattern as the fade loop; reaching the target clamps pan
        // onto it.
        foreach (KeyValuePair<AudioSource, float> item in panFades)
        {
            if (item.Key.pan < item.Value)
            {
                item.Key.pan += panFadeSpeed;
                if (item.Key.pan >= item.Value)
                {
                    item.Key.pan = item.Value;
                    panFades.Remove(item.Key);
                    break;
                }
            }
            else
            {
                item.Key.pan -= panFadeSpeed;
                if (item.Key.pan <= item.Value)
                {
                    item.Key.pan = item.Value;
                    panFades.Remove(item.Key);
                    break;
                }
            }
        }

        // Linear fade of the master at masterFadeSpeed per second, clamped at masterTarget.
        if (masterTarget != masterVolume)
        {
            if (masterTarget > masterVolume)
            {
                masterVolume += masterFadeSpeed * Time.deltaTime;
                if (masterVolume >= masterTarget)
                {
                    masterVolume = masterTarget;
                }
            }
            else
            {
                masterVolume -= masterFadeSpeed * Time.deltaTime;
                if (masterVolume <= masterTarget)
                {
                    masterVolume = masterTarget;
                }
            }
        }
    }

    /// <summary>
    /// Handles the generation of the volume and pan of a 3D source as a function of distance and direction
    /// </summary>
    /// <param name="source"></param>
    private void Update3D(AudioSource source)
    {
        if (source == null)
        {
            return;
        }
        if (source.transform.parent.gameObject.active && !source.enabled)
        {
            source.enabled = true;
        }
        if (settings[source].volume == 0)
        {
            return;
        }
        float distance = Vector3.Distance(Camera.main.transform.position, source.transform.position);

        float curvedVol = 1;

        float targetVolume = 0;

        // Same angle-to-pan remap as the building ambience: 90 on either side maps to full left or
        // right, and 0 or 180 to the centre.
        float pan = MathHelper.GetPosNegAnlge(Camera.main.transform.up, Camera.main.transform.forward, source.transform.position - Camera.main.transform.position);

        if(pan >= 0)
        {
            pan = (Mathf.Abs(Mathf.Abs(pan - 90) - 90)) / 90;
        }
        else
        {
            pan = (Mathf.Abs(pan + 90) - 90) / 90;
        }

        // With a curve, volume is the curve's value at distance divided by range; without one it
        // falls off linearly and passes below zero past the range.
        if (settings[source].curve != null)
        {
            curvedVol = settings[source].curve.Evaluate(distance / settings[source].range);
            
            targetVolume = maxVolumeSpace *  curvedVol * settings[source].volume;
        }
        else
        {
           
            // Base 0.3, range 85 and distance 42.5 with maxVolumeSpace 1 give 1 × (1 - 0.5) × 0.3
            // = 0.15.
            targetVolume = maxVolumeSpace * (1 - (distance / settings[source].range)) * settings[source].volume * curvedVol;
        }

        source.volume = targetVolume;
        source.pan = pan;
    }

    /// <summary>
    /// Handles the transition between airport and world AMCore game layers AudioSource modulation
    /// </summary>
    public void handleCrossFade()
    {
        // Crossfades between close ambience and far ambience based on the camera's distance
        AirportCameraController thecam = AMCore.Instance.controllers.airportCamera;

        // 0 at the closest camera distance and 1 at the farthest; outside those limits it leaves 0
        // to 1, and the clamps below bound it.
        float fade = (thecam.distance - thecam.minDistance) / (thecam.maxDistance - thecam.minDistance);

        // At the farthest distance fade is 1, giving a plane target of 0.5 times master.
        Fade(currentPlaneSound, 0.2f, Mathf.Clamp((fade) / 2, 0, 1) * masterVolume);
        if (currentWeatherSound != "rainAmbience")
        {
            // Weather never goes below 0.15 times master, even with the camera closest in.
            Fade(currentWeatherSound, 0.2f, Mathf.Clamp((fade) / 2, 0.15f, 1) * masterVolume);
        }

        sources2d[currentWeatherSound].pan = 0;
        sources2d[currentPlaneSound].pan = 0;
    }
}
