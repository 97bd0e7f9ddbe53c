/*
 * Classifies the device once at startup into a PlatformPerformanceIndex, using the screen
 * resolution and, on Android, the processor count and memory sizes; it can also draw those
 * readings on screen. Awake keeps a single instance alive across scene loads and runs the check
 * there, so performanceIndex is fixed once Awake has run. ValidatePlatformSupport also sends an
 * analytics event when it rejects a device for low resolution or insufficient hardware.
 */
using UnityEngine;

public class PlatformPerformanceWatchdog : MonoBehaviour
{
    /// <summary>
    /// When set, OnGUI draws the index and the hardware readings in the lower right third of the
    /// screen.
    /// </summary>
    public bool DrawDebugInfo;

    private PlatformPerformanceIndex _performanceIndex;

    /// <summary>
    /// Read-only; a duplicate destroyed in Awake never computes it and keeps the enum's default
    /// value.
    /// </summary>
    public PlatformPerformanceIndex performanceIndex { get{ return _performanceIndex; } }

    private void Awake()
    {
        //ensure existence of this object is unique (ignore multpile versions in different scenes)
        if(FindObjectsOfType(typeof(PlatformPerformanceWatchdog)).Length > 1)
        {
            // The newer copy destroys itself, because the earlier instance was alone when its own
            // Awake ran.
            Destroy(gameObject);
        }
        else
        {
            DontDestroyOnLoad(gameObject); 
            ValidatePlatformSupport();
        }
    }

    private void ValidatePlatformSupport()
    {
        int screenSize1     = Screen.width;         // display logical width
        int screenSize2     = Screen.height;        // display logical height
		if (DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning(
			" -------------- START LOGGING SCREEN RES INFO ----------------\n"+
			"screenSize: "			        + screenSize1 + ", " + screenSize2 +
			"\n");

        // Swaps the pair so screenSize1 is the longer side, e.g. a portrait 720x1280 screen
        // becomes 1280 and 720, so the checks hold in either orientation.
        if(screenSize1 < screenSize2)
        {
            screenSize1 = Screen.height;
            screenSize2 = Screen.width;
        }

        if(Application.platform == RuntimePlatform.Android)
        {
            // Only Android is rejected for low resolution, and the early return skips the hardware
            // checks.
            if (screenSize1 < AESystemSpecs.minSupportWidth || screenSize2 < AESystemSpecs.minSupportHeight)
            {
                AnalyticsBinding.doEvent(AnalyticsEventTypes.GameAction,"Device not supported","Resolution too low");
                _performanceIndex = PlatformPerformanceIndex.insufficientScreenRes;
                if (DebugMaster.LOGS_LEVEL >= 3) Debug.Log("[ValidatePlatformSupport] " + _performanceIndex.ToString().ToUpper());
                return;
            }
        }

        // iOS and all other platforms keep this value, since only the Android branch below changes
        // it.
        _performanceIndex = PlatformPerformanceIndex.optimal;  //by default

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }
        else if(Application.platform == RuntimePlatform.Android) 
        {
			if (DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning(
				" -------------- START LOGGING HARDWARE INFO ----------------\n"+
				"systemMemorySize: "	        + SystemInfo.systemMemorySize 	    + "\n" +
                "processorCount: "              + SystemInfo.processorCount         + "\n" +
                "graphicsMemorySize: "          + SystemInfo.graphicsMemorySize     + "\n" +
				"graphicsShaderLevel: "         + SystemInfo.graphicsShaderLevel    + "\n" +
				"graphicsDeviceName: "   	    + SystemInfo.graphicsDeviceName     + "\n" +
				"graphicsDeviceVendor: "        + SystemInfo.graphicsDeviceVendor   + "\n" +
				"graphicsDeviceVersion: "       + SystemInfo.graphicsDeviceVersion  +
				"\n");

            // Both sizes are in megabytes and are simply added, e.g. 2048 + 512 gives 2560.
            int totalMemory = SystemInfo.systemMemorySize + SystemInfo.graphicsMemorySize;

            // Checked before the thresholds, so an invalid reading leaves the device at optimal
            // instead of marking it unsupported.
            if (SystemInfo.systemMemorySize < 0)
            {
                //Sometimes Unity sends negative systemMemorySize like negative infinity(-2147483648), then the totalMemory would not valid.
				if (DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("Optimal because of negative memory (" + SystemInfo.systemMemorySize + ")");
                _performanceIndex = PlatformPerformanceIndex.optimal;
            }
            else if (SystemInfo.graphicsMemorySize < 0)
            {
            	if (DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("Optimal because of negative GPU (" + SystemInfo.graphicsMemorySize + ")");
                _performanceIndex = PlatformPerformanceIndex.optimal;
            }
            else if (SystemInfo.processorCount < AESystemSpecs.androidMinCPUCount || totalMemory < AESystemSpecs.androidMinTotalMemory) 
            {
                AnalyticsBinding.doEvent(AnalyticsEventTypes.GameAction,"Device not supported","Insufficient hardware");
				if (DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("Not supported because of processor or memory or gpu (Total memory: " + totalMemory + ", Cpu count: " + SystemInfo.processorCount + ")");
                _performanceIndex = PlatformPerformanceIndex.insufficientHardware;
            }
            else if (totalMemory < AESystemSpecs.androidFallbackTotalMemory)
            {
            	if (DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("Supported but low specs");
                _performanceIndex = PlatformPerformanceIndex.fallbackRequired;
            }
        }

		if (DebugMaster.LOGS_LEVEL >= 3) Debug.Log("[ValidatePlatformSupport] " + _performanceIndex.ToString().ToUpper());
    }

    private void OnGUI()
    {
        if(DrawDebugInfo)
        {
            // A lower depth draws on top, so the label sits above other OnGUI output.
            GUI.depth = -100000;

            // The label rectangle starts at two thirds of the screen's width and height and spans
            // one third of each.
            GUI.Label(new Rect(Screen.width * 0.666f,Screen.height * 0.666f,Screen.width * 0.333f,Screen.height * 0.333f),
                "Performance Index: " + _performanceIndex.ToString() +
                "\n\nsystemMemorySize: "           + SystemInfo.systemMemorySize       + "\n" +
                "processorCount: "                + SystemInfo.processorCount         + "\n" +
                "graphicsMemorySize: "            + SystemInfo.graphicsMemorySize     + "\n" +
                "graphicsShaderLevel: "           + SystemInfo.graphicsShaderLevel    + "\n" +
                "graphicsDeviceName: "            + SystemInfo.graphicsDeviceName     + "\n" +
                "graphicsDeviceVendor: "          + SystemInfo.graphicsDeviceVendor   + "\n" +
                "graphicsDeviceVersion: "         + SystemInfo.graphicsDeviceVersion        
            );
        }
    }
}
