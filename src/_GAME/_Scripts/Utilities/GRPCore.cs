/*
 * Lazily created locator for scene-wide managers. On the first Instance read, and on the next read
 * after SetDirty, it reloads settings and fills each public field with FindObjectOfType, which
 * yields null when no active object of that type is loaded. The fields are plain references that
 * are not refreshed by themselves, so callers use SetDirty after the scene objects change.
 * SetDirty only sets a flag, and the re-scan runs lazily inside the getter.
 */
using UnityEngine;

public class GRPCore
{
    private static GRPCore _instance;
    public SaveGameManager              saveGameManager;
    public SceneTransitionManager       sceneTransitionManager;
	public MainMenu 					mainMenu;
	public MainMenuGuiLibrary 			mainMenuGuiLib;
	
	public TextureResourceLoader 		textureLoader;
	public TextureUtility				textureUtility;
	public TextUtility					textUtility;
	
	public BlueSquareManager			blueSquareManager;		//Check for new Landmarks
	public BlueSquareAEManager			blueSquareRewardManager;//Gives rewards for new Landmarks

    public PlatformPerformanceWatchdog  platformWatchdog;
    public DebugMaster                  debugMaster;
    public MemoryManager                memoryManager;
    public SimpleAudioManager           simpleAudioManager;
    public SocialNetworkingManager      socialNetworkingManager;
    public SocialSharingManager         socialSharingManager;

	public GRPCore()
    {
        Init();
    }
    
    /// <summary>
    /// Static, so one flag covers the single shared instance.
    /// </summary>
    private static bool _isDirty = false;
	public static GRPCore Instance
	{
        get
        {
            if(_instance == null)
            {
                _instance = new GRPCore();
            }

            // A pending SetDirty re-runs Init on this read and then clears the flag, so repeated
            // SetDirty calls cause a single re-scan.
            if(_isDirty)
            {
                _instance.Init();
                _isDirty = false;
            }

		    return _instance;
    	}
	}

    public static void SetDirty()
    {
        _isDirty = true;
    }
	
    /// <summary>
    /// Drops the shared instance, so the next Instance read builds a new one and scans again.
    /// </summary>
    private void OnBeforeLoad(MonoBehaviour sender)
    {
        // cleaning up
        _instance = null;
    }
	
    private void Init()
    {
        // Settings are reloaded on every Init, before any lookup.
        Settings.LoadVariables();

        textureLoader = (TextureResourceLoader)Object.FindObjectOfType(typeof(TextureResourceLoader));
        textureUtility = (TextureUtility)Object.FindObjectOfType(typeof(TextureUtility));
        textUtility = (TextUtility)Object.FindObjectOfType(typeof(TextUtility));
        
        // Built after textureLoader is found because it takes that loader; each Init makes a new
        // library, possibly holding a null loader.
        mainMenuGuiLib = new MainMenuGuiLibrary(textureLoader);
        mainMenu = (MainMenu)Object.FindObjectOfType(typeof(MainMenu));        
        saveGameManager = (SaveGameManager)Object.FindObjectOfType(typeof(SaveGameManager));
        sceneTransitionManager = (SceneTransitionManager)Object.FindObjectOfType(typeof(SceneTransitionManager));
        blueSquareManager = (BlueSquareManager)Object.FindObjectOfType(typeof(BlueSquareManager));
        blueSquareRewardManager = (BlueSquareAEManager)Object.FindObjectOfType(typeof(BlueSquareAEManager));
        platformWatchdog = (PlatformPerformanceWatchdog)Object.FindObjectOfType(typeof(PlatformPerformanceWatchdog));
        debugMaster = (DebugMaster)Object.FindObjectOfType(typeof(DebugMaster));
        memoryManager = (MemoryManager)Object.FindObjectOfType (typeof(MemoryManager));
        simpleAudioManager = (SimpleAudioManager)Object.FindObjectOfType (typeof(SimpleAudioManager));
        socialNetworkingManager = (SocialNetworkingManager)Object.FindObjectOfType(typeof(SocialNetworkingManager));
        socialSharingManager = (SocialSharingManager)Object.FindObjectOfType(typeof(SocialSharingManager));
    }
}
