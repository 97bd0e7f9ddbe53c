/*
 * Gathers references to the scene's manager components into one lazily created object, which
 * callers reach through the static Instance property. Init looks up each component and builds the
 * grouped holders, which do their own lookups in their constructors, so every reference reflects
 * the scene as it was when Init last ran. SetDirty marks those references stale, and the next
 * Instance read reruns Init on the existing object before clearing the flag. OnBeforeLoad drops
 * the shared object, so a later read builds a new one.
 */
using UnityEngine;
using JalteVex.RALTAVEL.AMCore;

public class AMCore
{
    /// <summary>
    /// Each group is replaced by a new instance on every Init, so a group reference held from an
    /// earlier read is not updated by a later refresh.
    /// </summary>
    public ControllersGroup controllers;
    public StoreGroup store;
    public LibrariesGroup libraries;
    public ViewsGroup views;
    public SettingsGroup settings;
    public WorldEventsGroup worldEvents;
    public VisualizersGroup visualizers;

    //Managers
    public WorldData worldData;
    public InventoryData inventoryData;
    public WorldPopulator worldPopulator;
    public AirportPopulator airportPopulator;
    public GameLayerManager gameLayerManager;
    public WorldInputManager worldInputManager;
    public HudManager hudManager;
    public RouteWizard routeWizard;
    public WeatherManager weatherManager;
    public Airport airportManager;
    public ObjectiveManager objectiveManager;
    public HistoryManager historyManager;
    public Autoplay autoPlay;
    public Audio3DManager audio3dManager;

    /// <summary>
    /// The lookups run as soon as the object is built, so creating an AMCore directly gives a
    /// separate object that Instance never returns.
    /// </summary>
    public AMCore()
    {
        Init();
    }

    public static AMCore Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new AMCore();
            }

            // The flag is also checked right after creation, so if SetDirty ran before the first
            // read, Init runs twice on that read: once in the constructor and once here.
            if (_isDirty)
            {
                _instance.Init();

                _isDirty = false;
            }

            return _instance;
        }
    }

    private static AMCore _instance;
    private static bool _isDirty = false;

    /// <summary>
    /// Only sets the flag. Nothing is looked up until the next Instance read, and several calls
    /// before that read still cause just one refresh. The warning is logged only when
    /// DebugMaster.LOGS_LEVEL is 2 or more.
    /// </summary>
    public static void SetDirty()
    {
        if (DebugMaster.LOGS_LEVEL >= 2)
        {
            Debug.LogWarning("WARNING: AMCORE SET DIRTY!");
        }
        _isDirty = true;
    }

    /// <summary>
    /// Clears the shared object instead of marking it dirty, so the next Instance read constructs a
    /// fresh AMCore. A dirty flag left from earlier is still honoured on that read.
    /// </summary>
    void OnBeforeLoad(MonoBehaviour sender)
    {
        _instance = null;
    }

    /// <summary>
    /// Every field is overwritten with whatever the lookup returns, so a component missing from the
    /// scene does not keep its old reference across a refresh.
    /// </summary>
    private void Init()
    {
        worldData = GameObjectHelper.FindHiddenObjectOfType<WorldData>();
        inventoryData = GameObjectHelper.FindHiddenObjectOfType<InventoryData>();
        worldPopulator = GameObjectHelper.FindHiddenObjectOfType<WorldPopulator>();
        airportPopulator = GameObjectHelper.FindHiddenObjectOfType<AirportPopulator>();
        airportManager = GameObjectHelper.FindHiddenObjectOfType<Airport>();
        gameLayerManager = GameObjectHelper.FindHiddenObjectOfType<GameLayerManager>();
        worldInputManager = GameObjectHelper.FindHiddenObjectOfType<WorldInputManager>();
        hudManager = GameObjectHelper.FindHiddenObjectOfType<HudManager>();
        routeWizard = GameObjectHelper.FindHiddenObjectOfType<RouteWizard>();
        weatherManager = GameObjectHelper.FindHiddenObjectOfType<WeatherManager>();
        objectiveManager = GameObjectHelper.FindHiddenObjectOfType<ObjectiveManager>();
        historyManager = GameObjectHelper.FindHiddenObjectOfType<HistoryManager>();
        autoPlay = GameObjectHelper.FindHiddenObjectOfType<Autoplay>();

        store = new StoreGroup();

        controllers = new ControllersGroup();

        libraries = new LibrariesGroup();

        
        views = new ViewsGroup();
		
        settings = new SettingsGroup();

        //VisualizersGroup
        visualizers = new VisualizersGroup();
			
		//WorldEventsGroup
		worldEvents = new WorldEventsGroup();
    }
}



namespace JalteVex.RALTAVEL.AMCore
{
    /// <summary>
    /// Holds the store group managers, buyable views and libraries.
    /// </summary>
    public class StoreGroup
    {
        public StoreManager manager;
        public AEStoreLibrary library;
        public RenderToTextureViewer renderToTextureViewer;
        public StoreTemplateHelper templateHelper;

        public StoreGroup()
        {
            // These three use Unity's FindObjectOfType, which returns only active objects and null
            // when none is found; casting null keeps it null. The template helper instead goes
            // through the same helper the other groups use.
            library = (AEStoreLibrary)GameObject.FindObjectOfType(typeof(AEStoreLibrary));
            manager = (StoreManager)GameObject.FindObjectOfType(typeof(StoreManager));
            renderToTextureViewer = (RenderToTextureViewer)GameObject.FindObjectOfType(typeof(RenderToTextureViewer));
            templateHelper = GameObjectHelper.FindHiddenObjectOfType<StoreTemplateHelper>();
        }
    }

    /// <summary>
    /// Holds all controllers in a nice fork.
    /// </summary>
    public class ControllersGroup
    {
        public AirportsController airports;
        public AirportEntityController airportEntities;
        public AirplanesController airplanes;
        public PassengersController passengers;
        public WorldCameraController worldCamera;
        public AirportCameraController airportCamera;
        public WorldAudioController worldAudio;
        public AirportAudioController airportAudio;

        /// <summary>
        /// Each controller is looked up on its own, and the group holds no state beyond these
        /// references.
        /// </summary>
        public ControllersGroup()
        {
            airports = GameObjectHelper.FindHiddenObjectOfType<AirportsController>();
            airportEntities = GameObjectHelper.FindHiddenObjectOfType<AirportEntityController>();
            airplanes = GameObjectHelper.FindHiddenObjectOfType<AirplanesController>();
            passengers = GameObjectHelper.FindHiddenObjectOfType<PassengersController>();
            worldCamera = GameObjectHelper.FindHiddenObjectOfType<WorldCameraController>();
            airportCamera = GameObjectHelper.FindHiddenObjectOfType<AirportCameraController>();
            worldAudio = GameObjectHelper.FindHiddenObjectOfType<WorldAudioController>();
            airportAudio = GameObjectHelper.FindHiddenObjectOfType<AirportAudioController>();

        }
    }

    /// <summary>
    /// Holds high-level views.
    /// </summary>
    public class ViewsGroup
    {
        public GameTimeDebugView gameTimeDebugView;
        public AirplanesDebugView airplanesDebugView;
        public PassengersDebugView passengersDebugView;

        public ViewsGroup()
        {
            gameTimeDebugView = GameObjectHelper.FindHiddenObjectOfType<GameTimeDebugView>();
            airplanesDebugView = GameObjectHelper.FindHiddenObjectOfType<AirplanesDebugView>();
            passengersDebugView = GameObjectHelper.FindHiddenObjectOfType<PassengersDebugView>();
        }
    }
}
