/*
 * Shows a review prompt after the game scene first finishes loading. Start subscribes to the
 * scene-loaded event, and the handler unsubscribes itself so it runs once. It asks EtceteraAndroid
 * for a review when the Android flag is on, then destroys this GameObject, which also stops Update
 * and OnGUI. Until then, a debug drag gesture can toggle a button that resets the plugin's review
 * state.
 */
using UnityEngine;

public class RateThisApp : UniqueMonoBehaviour {
	
	public int launchesUntilPrompt = 1;
	public int hoursUntilFirstPromt = 1;
	public int hoursBetweenPrompts = 1;
	
	// change the keys to what ever suits best...
	public string RateAppTitleKey = "RateThisAppTitle";
	public string RateAppMessageKey = "RateThisAppText";
		
	public bool DrawDebugControlls = false;

    bool _debugMouseCornerDown = false;
    bool isAmazonAppStore = false;

    void Start()
	{
		GRPCore.Instance.sceneTransitionManager.OnGameSceneLoaded += OnLevelLoadComplete;
	}
    
	// Because Amazon has a blocking Popup which triggers onPause & onResume(), lets wait until the game start loaded -> popup!
    void OnLevelLoadComplete(SceneTransitionManager.GameStartMode startMode)
    {
        GRPCore.Instance.sceneTransitionManager.OnGameSceneLoaded -= OnLevelLoadComplete;

        if (GRPCore.Instance.debugMaster.RateThisAppEnableAndroid)
            EtceteraAndroid.askForReview(launchesUntilPrompt, hoursUntilFirstPromt, hoursBetweenPrompts, DictionaryDeserializer.GetText(RateAppTitleKey, true), DictionaryDeserializer.GetText(RateAppMessageKey, true), isAmazonAppStore);
		        
        // Clean up
        Destroy(gameObject);
    }

	void Update()
	{
        if(GRPCore.Instance.debugMaster.RateThisAppDebugPanel)
        {
            if (Input.GetMouseButtonDown(0))
            {
                // Mouse y counts up from the bottom, so pressing in the bottom 100 px (outside the
                // right 100 px) arms the gesture; releasing in the top 100 px, right of x=100,
                // toggles the panel.
                _debugMouseCornerDown = Input.mousePosition.x < Screen.width - 100 && Input.mousePosition.y < 100f;
            }
            else if (_debugMouseCornerDown && Input.GetMouseButtonUp(0))
            {
                if (Input.mousePosition.x > 100f)
                {
                    if (Input.mousePosition.y > Screen.height - 100)
                    {
                        DrawDebugControlls = !DrawDebugControlls;
                    }
                }
            }
        }
	}
	
	void OnGUI()
	{
        if (DrawDebugControlls)
        {
            // A lower depth draws this button above other OnGUI layers.
            GUI.depth = -100000;
            if (GUI.Button(new Rect(100, 100, 350, 50), "Reset 'rateThisApp'"))
            {
                ResetEtcetera();
            }
        }
	}
	
	void ResetEtcetera()
	{
        if (GRPCore.Instance.debugMaster.RateThisAppEnableAndroid)
		    EtceteraAndroid.resetAskForReview();
	}
}
