/*
 * Holds inspector toggles and fixed configuration values, plus a static log threshold that this
 * class and SocialTradingManager check before logging. While displayFPS is on, Update counts
 * frames in one-second windows and OnGUI draws the last count. While detectingLeaks is on, OnGUI
 * draws buttons that count loaded objects, force garbage collection or unload unused assets. The
 * getters return one fixed key, app id or URL each; SocialTradingManager.init takes its request
 * URL from GetActiveGiftingUrl.
 */
using UnityEngine;

public class DebugMaster : UniqueMonoBehaviour
{
	/// <summary>
	/// A message is logged only when this is at least its level. At 1 only the error logs pass; at
	/// 3 the per-request traces in SocialTradingManager are printed too.
	/// </summary>
	public static int LOGS_LEVEL = 1; 

	// The levels LOGS_LEVEL is compared with: a message is logged when LOGS_LEVEL >= its level
	public static class LogsLevel
	{
		public const int Errors = 1;
		public const int Warnings = 2;
		public const int DebugInfos = 3;
	}

	[Header("Hidden settings")]
	public bool SendGiftingEncrypted = false;
	[Header("IMPORTANT! REMOVE FOR RELEASE FULLY")]
	public bool sendFBEvents = false;

	[Header("Visible settings")]
	public bool RateThisAppEnableIOS = false;
	public bool RateThisAppEnableAndroid = false;
	public bool RateThisAppDebugPanel = false;
	
	public bool MemoryManager_UnloadUnusedResources = false;
	public bool WorldEvents_DrawDebugGUI = false;
	public bool EnableRealCash = false;
	
	public bool HudmananagerDebugPanel = false;
	public bool CompleetAchievementDebugButton = false;
	public bool OpenShopAtRandomItemDebugButton = false;
	
	public bool BluesquaremanagerDebugPanel = false;
	
	private string GOOGLE_PLAY_PUBLIC_KEY_LC = "YOUR_GOOGLE_PLAY_PUBLIC_KEY_LC";
	private string GOOGLE_PLAY_PUBLIC_KEY_RALTAVEL = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";

	private string GIFTING_URL_TESTING = "https://gifting-acceptance.example/interface.php";
	private string GIFTING_URL_RALTAVEL = "https://gifting.example/interface.php";
	private string GIFTING_URL_LC = "http://gifting-backup.example/interface.php";

	public bool LocalIapTesting = true;
	public string iosAppID = "YOUR_IOS_APP_ID";
	public string facebookURLId = "YOUR_FACEBOOK_APP_ID";
	// Is this a facebook version or Gigya version
	public bool usingGigya = true;
	public bool WorldEvents_Enabled = true;
	public bool WorldEvents_SpawnEventsOverTime = true;
	public bool LocalGiftTesting = true;
	public bool BluesquareEnableSpoofDetection = true;
	// Autoplayer enable 
	public bool AutoplayerEnabled = true;
	// Force a certain language while testing in the editor
	public SystemLanguage EditorLanguage = SystemLanguage.Dutch;

	private static string GIGYA_KEY_BETA = "YOUR_GIGYA_BETA_KEY";
	private static string GIGYA_KEY_LIVE = "YOUR_GIGYA_LIVE_KEY";
	private static string GIGYA_KEY_LIVE_NEW = "YOUR_GIGYA_API_KEY";

	private static string GIGYA_KEY = "YOUR_GIGYA_API_KEY";

	
	/// <summary>
	/// The start of the current one-second FPS window, measured in Time.timeSinceLevelLoad.
	/// </summary>
	private float timeA;

	/// <summary>
	/// Frames counted so far in the current window; lastFPS keeps the total of the last finished
	/// window for display.
	/// </summary>
	private int fps;
	private int lastFPS;

    void Start()
    {
		timeA = Time.timeSinceLevelLoad;
    }

	/// <summary>
	/// The frame that crosses the one-second mark is counted in lastFPS, which is why fps+1 is
	/// stored. If 59 frames fall within the window, the 60th sets lastFPS to 60 and starts a new
	/// window with fps at 0.
	/// </summary>
	void Update()
	{
		if (displayFPS)
		{
			if (Time.timeSinceLevelLoad - timeA <= 1)
				fps++;
			else
			{
				lastFPS = fps+1;
				timeA = Time.timeSinceLevelLoad;
				fps = 0;
			}
		}

	}

	bool detectingLeaks = false;
	public bool displayFPS = false;
	/// <summary>
	/// Shown in the FPS box as it is; nothing in this class computes it.
	/// </summary>
	public float averageRenderText = 0f;
	void OnGUI()
	{
		if (detectingLeaks)
		{
			// A very low GUI.depth makes Unity draw these controls on top of the GUI of other
			// scripts.
			GUI.depth = -10000000;
			if (GUI.Button(new Rect(Screen.width / 2, Screen.height / 2, 250, 20), "Debug resources"))
			{
				DebugResources();
			}
			
			if (GUI.Button(new Rect(Screen.width / 2, Screen.height / 2 + 20, 250, 20), "Get garbage"))
			{
				// Forces a blocking collection of every generation.
				System.GC.Collect(System.GC.MaxGeneration, System.GCCollectionMode.Forced);
			}
			
			if (GUI.Button(new Rect(Screen.width / 2, Screen.height / 2 + 40, 250, 20), "Do otherCleanup"))
			{
				Resources.UnloadUnusedAssets();
			}
		}

		if (displayFPS)
		{
			GUI.depth = -10000000;
			GUI.Box(new Rect(Screen.width/2-80, Screen.height-80, 160, 40), "FPS: "+lastFPS+"\nAvg secs: "+averageRenderText);
			
		}
	}

	/// <summary>
	/// Builds one multi-line report of live object counts from FindObjectsOfType, per Unity type,
	/// plus an overall Object count. It logs the report as an error, so it shows whenever
	/// LOGS_LEVEL is at least 1.
	/// </summary>
	void DebugResources()
	{
		string resourcesText = "Resources loaded: \n";
		resourcesText += "All " + FindObjectsOfType(typeof(Object)).Length + "\n";
		resourcesText += "Textures " + FindObjectsOfType(typeof(Texture)).Length + "\n";
		resourcesText += "AudioClips " + FindObjectsOfType(typeof(AudioClip)).Length + "\n";
		resourcesText += "Meshes " + FindObjectsOfType(typeof(Mesh)).Length + "\n";
		resourcesText += "Materials " + FindObjectsOfType(typeof(Material)).Length + "\n";
		resourcesText += "GameObjects " + FindObjectsOfType(typeof(GameObject)).Length + "\n";
		resourcesText += "Components " + FindObjectsOfType(typeof(Component)).Length + "\n";
		
		if (LOGS_LEVEL >= 1)
			Debug.LogError(resourcesText);
	}

	/// <summary>
	/// Returns the same key field every time; no build or store setting is checked.
	/// </summary>
	public string GetActiveStoreKey()
	{
		return GOOGLE_PLAY_PUBLIC_KEY_RALTAVEL;
	}

	/// <summary>
	/// At LOGS_LEVEL 2 or higher, the key is written to the log before it is returned.
	/// </summary>
	public string GetActiveGigyaKey()
	{
		if (LOGS_LEVEL >= 2)
			Debug.LogWarning("Current Gigya Key: " + GIGYA_KEY);

		return GIGYA_KEY;
	}

	public string GetIosAppId()
	{
		return iosAppID;
	}

	/// <summary>
	/// SocialTradingManager.init copies this into its baseUrl, so every gifting request posts to
	/// this address.
	/// </summary>
	public string GetActiveGiftingUrl()
	{
		return GIFTING_URL_RALTAVEL;
	}
}
