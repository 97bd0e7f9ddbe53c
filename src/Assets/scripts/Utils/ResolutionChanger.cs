/*
 * Adjusts the Android render resolution at startup to keep it within target bounds, then shows the
 * splash screen, waiting extra frames after a resize. Awake fixes the frame rate and disables
 * screen sleep. Start waits two frames, calls ChangeScreenResolution, and shows the SplashScreen
 * object's image either at once or after waitFrames frames. With drawDebug set, the object
 * survives scene loads, and after a resize OnGUI prints the original and scaled sizes.
 */
using UnityEngine;
using System.Collections;

public class ResolutionChanger : MonoBehaviour
{
    private int originalWidth;
    private int originalHeight;
    private float highestRatio;
    public bool isResized;
    /// <summary>
    /// Number of frames to wait after a resize before showing the splash image.
    /// </summary>
    public int waitFrames = 15;
    private string calculateRes = string.Empty;
    private string scaling = "No scaling";
    public bool drawDebug = true;

    void Awake()
    {
        Application.targetFrameRate = AESystemSpecs.targetFrameRate;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }
    
    IEnumerator Start()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        
        // The splash image is reached through GameObject.Find, so the scene must contain an object
        // named "SplashScreen" that has a SplashScreen component.
        if (ChangeScreenResolution())
            StartCoroutine(DisplaySplashScreenAfter(waitFrames));
        else{	// resolution is supported
            GameObject.Find("SplashScreen").GetComponent<SplashScreen>().displaySplashImage();
        }
        if (drawDebug)
            DontDestroyOnLoad(gameObject);
    }

    bool ChangeScreenResolution()
    {
        Resolution res = Screen.currentResolution;
        originalHeight = res.height;
        originalWidth = res.width;

		// fallback is only for Android
        if (Application.platform == RuntimePlatform.Android) {
            // Screens below the supported minimum are left unscaled; PlatformPerformanceWatchdog
            // flags the same condition as insufficientScreenRes.
            if (res.width < AESystemSpecs.minSupportWidth || res.height < AESystemSpecs.minSupportHeight) {
                isResized = false; //the game is already downsized to the lowest supported resolution in code
            } else if (res.width > AESystemSpecs.maxTargetWidth || res.height > AESystemSpecs.maxTargetHeight) {
                // Min picks the smaller scale so that both sides fit: with maximums of 1920 by
                // 1080, a 2560x1600 screen gives min(0.75, 0.675) = 0.675 and becomes 1728x1080.
                highestRatio = Mathf.Min((float)AESystemSpecs.maxTargetWidth / res.width, (float)AESystemSpecs.maxTargetHeight / res.height);
                ResizeToRatio(highestRatio);
            } else if (res.width < AESystemSpecs.minTargetWidth || res.height < AESystemSpecs.minTargetHeight) {
                // Max picks the larger scale so that both sides reach their minimums while the
                // aspect ratio is kept.
                highestRatio = Mathf.Max((float)AESystemSpecs.minTargetWidth / res.width, (float)AESystemSpecs.minTargetHeight / res.height);
                ResizeToRatio(highestRatio);
            }
        }

        return isResized;
    }

    void ResizeToRatio(float ratio)
    {
        Resolution res = Screen.currentResolution;
        // Uses highestRatio, which both callers set just before this call, and truncates the
        // result to whole pixels.
        int resizedWidth = (int)(res.width * highestRatio);
        int resizedHeight = (int)(res.height * highestRatio);
        scaling = "scaling to: " + resizedWidth + " - " + resizedHeight;
        // The last argument keeps the game fullscreen.
        Screen.SetResolution(resizedWidth, resizedHeight, true);
        isResized = true;
    }

    void OnGUI()
    {
        if (drawDebug && isResized)
        {
            GUI.depth = -100000;
			GUI.Label(new Rect(Screen.width / 2, 50, 200, 200), "Origional res: " + originalWidth + " - " + originalHeight);
			GUI.Label(new Rect(Screen.width / 2, 100, 200, 200), "Current screen size: " + Screen.width + " - " + Screen.height);
			GUI.Label(new Rect(Screen.width / 2, 150, 200, 200), "Ratio: " + highestRatio + " scaling mode: " + scaling);
        }
    }

    IEnumerator LoadMainMenuAfter(int waitFrames)
    {
        while (--waitFrames > -1)
            yield return new WaitForEndOfFrame();

        GRPCore.Instance.sceneTransitionManager.GotoMainMenu(false);
    }

    /// <summary>
    /// Yields at the end of a frame waitFrames times, e.g. 15 yields for the default of 15, before
    /// showing the splash image.
    /// </summary>
    IEnumerator DisplaySplashScreenAfter(int waitFrames)
    {
        while (--waitFrames > -1) yield return new WaitForEndOfFrame();
        GameObject.Find("SplashScreen").GetComponent<SplashScreen>().displaySplashImage();
    }
}
