/*
 * Runs the transitions between the resolution changer, main menu, intermediate load scene and game
 * scene, and draws a full-screen loading overlay while they run. The public entry points check
 * isBusy and the current scene, set the overlay label, then start a coroutine. Each coroutine
 * fades the overlay in, moves through the load scene, frees memory, loads the target scene
 * asynchronously while updating progression, and fades out. The alpha field links the coroutines
 * to Update and OnGUI: both do nothing at zero, so the overlay is drawn and animated only during a
 * fade or load.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SceneTransitionManager : UniqueMonoBehaviour
{
	/// <summary>
	/// Plain public statics, not constants; Start and the loaders match Application.loadedLevelName
	/// against these exact strings.
	/// </summary>
	public static string SceneName_ResolutionChanger = "ResolutionChanger";
	public static string SceneName_GameScene = "GameScene";
	public static string SceneName_LoadScene = "LoadScene";
	public static string SceneName_MainMenu = "MainMenu";

	/// <summary>
	/// Names of GameObjects that ExecuteManhattanProject looks up with GameObject.Find and destroys
	/// when the world is torn down.
	/// </summary>
	private string[] postApocalypseCleaning = { "Mouse Gestures" };

	public enum GameScene
	{
		resolutionChanger,
		mainMenu,
		loadScene,
		gameScene
	}

	public enum GameStartMode
	{
		newGame,
		resumeGame,
		resumeCloudGame
	}
   
	/// <summary>
	/// If Start finds no matching scene name, this keeps the enum default, which is
	/// resolutionChanger.
	/// </summary>
	public GameScene currentScene { get; private set; }
	/// <summary>
	/// Set at the start of each transition coroutine and cleared only after its fade-out, so
	/// overlapping requests are dropped.
	/// </summary>
	public bool isBusy { get; private set; }

	public delegate void GameSceneLoadEvent(GameStartMode startMode);
	public GameSceneLoadEvent OnGameSceneLoaded;

	/// <summary>
	/// Load progress from 0 to 1, written in stages by the coroutines below.
	/// </summary>
	public float progression = 0f;
	/// <summary>
	/// Stored by StartNewGame before loading, because LoadGameScene reads it later for start
	/// objectives and analytics.
	/// </summary>
	public bool freeToPlaySelected = false;

	//==============================
	// LOADING OVERLAY
	//==============================
	private Element2D stage;
	private Element2D loadingIndicatorLevelLoad;
	private Element2D loadingLabel;
	private Element2D savegameWarning;
	/// <summary>
	/// Overlay opacity from 0 to 1, shared by the fade helpers, Update and OnGUI.
	/// </summary>
	private float alpha;
	[SerializeField]
	public List<TransitionScreen> loadingScreens;
	[SerializeField]
	private Texture2D[] loaderImages;
	[SerializeField]
	private Texture2D loadingIndicator;
	/// <summary>
	/// Ensures the overlay hierarchy is built only once per instance; later transitions reuse it
	/// and only replace the label.
	/// </summary>
	private bool overlayReady = false;

	public AMEvent OnWorldDestroyedBubble; 
	
	void Start()
	{
		AMCore.SetDirty();
		GRPCore.SetDirty();

		string sceneName = Application.loadedLevelName;

		if (sceneName == SceneName_ResolutionChanger)
			currentScene = GameScene.resolutionChanger;
		if (sceneName == SceneName_MainMenu)
			currentScene = GameScene.mainMenu;
		if (sceneName == SceneName_LoadScene)
			currentScene = GameScene.loadScene;
		if (sceneName == SceneName_GameScene)
			currentScene = GameScene.gameScene;
	}

	/// <summary>
	/// The overlay is built on the first call only, but the label texture is rebuilt on every call.
	/// </summary>
	private void InitLoadingScreen(string label)
	{
		if (!overlayReady)
		{
			CreateLoadingOverlay();
			overlayReady = true;
		}

		SetLoadingLabel(label);
	}
   
	private void CreateLoadingOverlay()
	{
		stage = new Element2D();

		Element2D loadingBGObject = new Element2D();
		// The background comes from whichever TransitionScreen is first after Shuffle, so
		// loadingScreens must not be empty.
		loadingScreens.Shuffle();
		TransitionScreen curTransitionScreen = loadingScreens[0];
		// The texture key is the screen's backgroundPath with the suffix from
		// DictionaryDeserializer appended.
		Texture2D loadingBG = GRPCore.Instance.textureLoader[curTransitionScreen.backgroundPath+ DictionaryDeserializer.GetImageSuffix()];

		loadingBG.filterMode = FilterMode.Trilinear;
		loadingBGObject.InitElement2D(Vector2.zero, loadingBG);
		loadingBGObject.nameID = "loadingBG";
		loadingBGObject.width = Screen.width;
		loadingBGObject.height = Screen.height;
		loadingBGObject.scaleMode = ScaleMode.ScaleAndCrop;

		stage.addChild(loadingBGObject);

		loadingIndicatorLevelLoad = new Element2D();
		loadingIndicator = GRPCore.Instance.textureLoader["raltavel_loader_circle"];
		// Bottom-right with a 20-pixel margin; on a 1920x1080 screen a 64-pixel texture lands at
		// (1836, 996).
		loadingIndicatorLevelLoad.InitElement2D(new Vector2(Screen.width-loadingIndicator.width-20, Screen.height-loadingIndicator.height-20), loadingIndicator);
		stage.addChild(loadingIndicatorLevelLoad);

		loadingLabel = new Element2D();
		stage.addChild(loadingLabel);
		
		savegameWarning = new Element2D();
		stage.addChild(savegameWarning);

		// The stage starts invisible; OnGUI copies the live alpha into it on every frame it
		// renders.
		stage.alpha = 0f;

		// All text entries are drawn into one texture the size of the background. It uses the same
		// ScaleAndCrop sizing as the background, so the text stays lined up with the image at any
		// screen size.
		if(curTransitionScreen.stringMapper !=null && curTransitionScreen.stringMapper.Count!=0)
		{
			List<FlattenTextureData> flattenData = new List<FlattenTextureData>();
			for (int i = 0; i < curTransitionScreen.stringMapper.Count; i++)
			{
				VectorStringMap curVSM = curTransitionScreen.stringMapper[i];
				// Positions are cast to int, so a coordinate of 12.7 becomes 12; each text comes
				// from DictionaryDeserializer.GetText.
				FlattenTextureData DYKFTD = new FlattenTextureData((int)curVSM.position.x,(int)curVSM.position.y, DictionaryDeserializer.GetText(curVSM.text, true), Color.white, LCFont.Noa, curVSM.textSize, TextAnchor.UpperLeft, -1, true);
				flattenData.Add(DYKFTD);
			}
	
			Texture2D textOverLoadingImage = GRPCore.Instance.textureUtility.FlattenTexture(loadingBG.width, loadingBG.height, flattenData.ToArray(), true, false, false);
			Texture2D instTextOverLoadingImage = (Texture2D)Instantiate(textOverLoadingImage);

			Element2D textOverLoadingBGObject = new Element2D();
			textOverLoadingBGObject.InitElement2D(Vector2.zero, instTextOverLoadingImage);
			textOverLoadingBGObject.width = Screen.width;
			textOverLoadingBGObject.height = Screen.height;
			textOverLoadingBGObject.scaleMode = ScaleMode.ScaleAndCrop;
			instTextOverLoadingImage.filterMode = FilterMode.Trilinear;
			stage.addChild(textOverLoadingBGObject);
		}
	}
	
	private void SetLoadingLabel(string text)
	{
		int width, height;
		// Width and height of the rendered text come back through out parameters and are used to
		// center the label.
		Texture2D labelTex = GRPCore.Instance.textureUtility.TextToTexture2D(text, out width, out height, Color.white, LCFontSize._24, LCFont.Noa, -1, true, false, false);
		Texture2D instLabelTex = (Texture2D)Instantiate(labelTex);
		// Centered horizontally and placed 2% down from the top. For example, a 300-pixel label on
		// a 1920x1080 screen goes to (810, 21.6).
		loadingLabel.InitElement2D(new Vector2(Screen.width/2f - width/2f, Screen.height*0.02f), instLabelTex);
		loadingLabel.visible = true;
	}
	
	/// <summary>
	/// From the resolution changer the main menu loads at once with no overlay. From the game scene
	/// a fading coroutine runs. In the main menu or load scene the call does nothing.
	/// </summary>
	public void GotoMainMenu(bool saveGameOnExit = true)
	{
		if (isBusy)
			return;
		
		if (currentScene == GameScene.mainMenu)
			return;
		
		if (currentScene == GameScene.resolutionChanger)
		{
			Application.LoadLevel(SceneName_MainMenu);
			AMCore.SetDirty();
			GRPCore.SetDirty();
			currentScene = GameScene.mainMenu;
		}
		else if (currentScene == GameScene.gameScene)
		{
			InitLoadingScreen(DictionaryDeserializer.GetText("SavingGame", true));
			
			StartCoroutine(DestroyWorldAndLoadMainMenu(saveGameOnExit));
		}
	}
	
	/// <summary>
	/// Ignored while busy or in the load scene. The flag is stored before the coroutine starts
	/// because the load reads it after the scene switch.
	/// </summary>
	public void StartNewGame(bool freeToPlay, GameSceneLoadEvent callBack=null)
	{
		if (isBusy)
			return;

		if (currentScene == GameScene.loadScene)
			return;

		InitLoadingScreen(DictionaryDeserializer.GetText("CreatingWorldTransition", true));
		freeToPlaySelected = freeToPlay;

		StartCoroutine(LoadGameScene(GameStartMode.newGame, callBack));
	}
	
	/// <summary>
	/// Ignored while busy or in the load scene; isCloudGame only selects the start mode passed to
	/// the load and to callbacks.
	/// </summary>
	internal void ResumeGame(bool isCloudGame, GameSceneLoadEvent OnLevelLoadComplete = null)
	{
		if (isBusy)
			return;
		
		if (currentScene == GameScene.loadScene)
			return;
		
		InitLoadingScreen(DictionaryDeserializer.GetText("LoadingGameTransition", true));

		StartCoroutine(LoadGameScene(isCloudGame ? GameStartMode.resumeCloudGame : GameStartMode.resumeGame, OnLevelLoadComplete));
	}
	
	/// <summary>
	/// StartCoroutine runs this up to its first yield right away, so isBusy is already true when
	/// GotoMainMenu returns.
	/// </summary>
	private IEnumerator DestroyWorldAndLoadMainMenu(bool saveGameOnExit)
	{
		isBusy = true;
		
		GameTime.Stop();

		AnalyticsBinding.doPageVisit("/Game/Load Home");

		// At 1.5 alpha per second the fade takes about two thirds of a second, or roughly 40
		// frames at 60 fps.
		while (!IncrementAlpha())
			yield return new WaitForEndOfFrame();

		// Gives at least two more frames at full opacity before the blocking LoadLevel call.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		float startLoadingTime = Time.time;
		progression = 0f;
			
		if (saveGameOnExit)
		{
			GRPCore.Instance.saveGameManager.SaveGameToStorage(SaveGameManager.SavePackageKey_Resume, "Auto");
			// When saving, progression climbs 0.01 per frame to 0.2, taking about 20 frames.
			while (progression < 0.2f)
			{
				progression += 0.01f;
				yield return new WaitForEndOfFrame();
			}
		}

		yield return new WaitForEndOfFrame();

		Application.LoadLevel(SceneName_LoadScene);
		currentScene = GameScene.loadScene; 
		
		// World teardown happens only after the load scene has been requested, while the opaque
		// overlay hides the change.
		ExecuteManhattanProject();
		
		GRPCore.Instance.memoryManager.StopAutoClean();
		GRPCore.Instance.memoryManager.PerformCleanupOverTime_Full(false);
		// The main menu is not requested until the memory manager reports that cleanup has
		// finished.
		while (GRPCore.Instance.memoryManager.isBusyCleaning)
		{
			yield return new WaitForEndOfFrame();	
		}
		
		progression = 0.15f;
		AsyncOperation async = Application.LoadLevelAsync(SceneName_MainMenu);
		while (!async.isDone)
		{
			yield return new WaitForEndOfFrame();
			// Maps async progress onto 0.2 to 1.0; for example, a progress of 0.5 gives 0.6.
			progression = 0.2f+async.progress*0.8f;
		}

		AMCore.SetDirty();
		GRPCore.SetDirty();
		
		currentScene = GameScene.mainMenu;

		// Game audio channels are stopped only once the main menu has finished loading.
		StopGameAudio();

		progression = 1f;

		while (!DecrementAlpha())
			yield return new WaitForEndOfFrame();

		isBusy = false;
		
		// Measured from after the fade-in, so fade time is not counted.
		AnalyticsBinding.doTimingEvent(AnalyticsEventTypes.ResourcesTime, Time.time - startLoadingTime, "Time to load home");
	}

	/// <summary>
	/// Public, so it can be started directly. It then builds the overlay itself but does not set a
	/// label.
	/// </summary>
	public IEnumerator LoadGameScene(GameStartMode startMode, GameSceneLoadEvent callBack)
	{
		AnalyticsBinding.doPageVisit("/Home/Load Game");

		isBusy = true;

		if (!overlayReady)
		{
			CreateLoadingOverlay();
			overlayReady = true;
		}
		
		while (!IncrementAlpha())
			yield return new WaitForEndOfFrame();
		
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		float startLoadingTime = Time.time;
		progression = 0f;

		Application.LoadLevel(SceneName_LoadScene);
		currentScene = GameScene.loadScene;
		// About 10 frames to reach 0.1 while the load scene is in place.
		while (progression < 0.1f)
		{
			progression += 0.01f;
			yield return new WaitForEndOfFrame();
		}
		
		GRPCore.Instance.memoryManager.StartAutoClean();
		GRPCore.Instance.memoryManager.PerformCleanupOverTime_Full(true);
		while (GRPCore.Instance.memoryManager.isBusyCleaning)
		{
			yield return new WaitForEndOfFrame();	
		}
		
		AsyncOperation async = Application.LoadLevelAsync(SceneName_GameScene);
		while (!async.isDone)
		{
			yield return new WaitForEndOfFrame();
			// Async progress fills 0.1 to 0.7, so a progress of 0.5 gives 0.4.
			progression = 0.1f+async.progress*0.6f;
		}

		AMCore.SetDirty();
		GRPCore.SetDirty();

		yield return new WaitForEndOfFrame();

		progression = 0.7f;
		
		yield return new WaitForEndOfFrame();

		bool waitForWarning = false;

		// A failure while loading or creating the save is only logged, so the load continues and
		// the overlay still fades out.
		try
		{
			if (startMode != GameStartMode.newGame) 
			{
				GRPCore.Instance.saveGameManager.LoadSaveGameFromStorage(SaveGameManager.SavePackageKey_Resume);
			}
			else
			{
				GRPCore.Instance.saveGameManager.SaveGameToStorage(SaveGameManager.SavePackageKey_Resume, "Auto");
				// New games write an autosave first, then activate start objectives according to
				// freeToPlaySelected.
				AMCore.Instance.objectiveManager.activateStartObjectives(freeToPlaySelected);
			}
		}
		catch (System.Exception e)
		{
			if (DebugMaster.LOGS_LEVEL >= 1)
				Debug.LogError("LoadGameScene ERROR: " + e.Message + e.StackTrace);	
		}

		if (waitForWarning)
		{
			yield return new WaitForSeconds(6f);
		}
		
		// Autosave is started only after the save has been loaded or created.
		GRPCore.Instance.saveGameManager.StartAutoSave();

		while (progression < 0.8f)
		{
			progression += 0.01f;
			yield return new WaitForEndOfFrame();
		}

		// Analytics errors are caught so they cannot stop the world from populating.
		try 
		{
			AnalyticsBinding.doTimingEvent(AnalyticsEventTypes.ResourcesTime, Time.time - startLoadingTime, "Time to load game", startMode==GameStartMode.newGame ? "New game" : "Continue game");
			AnalyticsBinding.doPageVisit("/Game/World");

			AnalyticsBinding.doEvent(AnalyticsEventTypes.GameAction, 	"Gamestate - Current year", (AMCore.Instance.objectiveManager.getCurrentObjective().year).ToString(), 	AMCore.Instance.objectiveManager.getCurrentObjective().year);
			AnalyticsBinding.doEvent(AnalyticsEventTypes.GameAction, 	"Gamestate - Current money", (AMCore.Instance.inventoryData.Credits).ToString(),                AMCore.Instance.inventoryData.Credits);
			AnalyticsBinding.doEvent(AnalyticsEventTypes.GameAction, 	"Gamestate - Amount of planes", (AMCore.Instance.worldData.airplanes.Count).ToString(),         AMCore.Instance.worldData.airplanes.Count);
			// Only airports with Owned set are counted.
			AnalyticsBinding.doEvent(AnalyticsEventTypes.GameAction, 	"Gamestate - Amount of airports", (AMCore.Instance.worldData.airports.FindAll( item => item.Owned ).Count).ToString(), AMCore.Instance.worldData.airports.FindAll( item => item.Owned ).Count);

            if (freeToPlaySelected) 
            {
                AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction, "Started game - type", "Advanced mode", 0);
                AnalyticsBinding.doEvent(AnalyticsEventTypes.GameAction, "Gamestate - Game mode", "Advanced mode");
            } 
            else 
            {
                AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction, "Started game - type", "Story mode", 0);
                AnalyticsBinding.doEvent(AnalyticsEventTypes.GameAction, "Gamestate - Game mode", "Story mode");
            }
		}
		catch (System.Exception e)
		{
			if (DebugMaster.LOGS_LEVEL >= 1)
				Debug.LogError("AnalyticsBinding.doEvent ERROR: Please programm more defensively (too much things can be null, this part of the code is too critical to mess up!)\n\n" + e.Message + "\n" + e.StackTrace);			
		}
		
		AMCore.Instance.worldPopulator.PopulateWorld(false, true);
		while (!AMCore.Instance.worldPopulator.IsComplete)
		{
			// World population fills the last fifth, so a Progress of 0.5 gives 0.9.
			progression = 0.8f + AMCore.Instance.worldPopulator.Progress*0.2f;
			yield return new WaitForEndOfFrame();
		}

		yield return new WaitForEndOfFrame();

		AMCore.Instance.gameLayerManager.SetAirportLayerEnabled(false);
		yield return new WaitForEndOfFrame();

		GameTime.SetNormal();

		yield return new WaitForEndOfFrame();
		
		GRPCore.Instance.blueSquareRewardManager.CheckRewardsOnEnterWorld(startMode);

		// Main menu audio is stopped only after the world has been populated, and the game clock
		// starts just before the fade-out.
		StopMainMenuAudio();
		GameTime.SetNormal();
		GameTime.Start();

		currentScene = GameScene.gameScene;
		progression = 1f;
		while (!DecrementAlpha())
			yield return new WaitForEndOfFrame();

		savegameWarning.visible = false;
		// isBusy is cleared before the callbacks run, so a handler can start another transition.
		isBusy = false;
		
		// The per-call callback runs first, then every subscriber of OnGameSceneLoaded, both with
		// the same start mode.
		if (callBack != null)
			callBack(startMode);
		
		if (OnGameSceneLoaded != null)
			OnGameSceneLoaded(startMode);

		yield break;
	}
	
	/// <summary>
	/// Returns true once alpha passes 1, clamping it there, which lets the loops above wait frame
	/// by frame until the fade ends.
	/// </summary>
	private bool IncrementAlpha()
	{
		alpha += Time.deltaTime * 1.5f;
		
		if (alpha > 1f)
		{
			alpha = 1f;
			return true;
		}
		
		return false;	
	}
	
	/// <summary>
	/// Mirror of IncrementAlpha: returns true once alpha drops below 0, clamping it to 0.
	/// </summary>
	private bool DecrementAlpha()
	{
		alpha -= Time.deltaTime * 1.5f;
		
		if (alpha < 0f)
		{
			alpha = 0f;
			return true;
		}
		
		return false;	
	}
	
	private void Update()
	{
		if (alpha <= 0f || loadingIndicatorLevelLoad == null)
			return;
		
		// Spins the indicator half a turn per second, and only while the overlay is visible.
		loadingIndicatorLevelLoad.rotation -= Time.deltaTime * 180f;
	}

	private void OnGUI()
	{
		if (alpha <= 0f)
			return;
		
		// A very low GUI.depth draws the overlay in front of other OnGUI output.
		GUI.depth = -10000;
		stage.alpha = alpha;

		bool hasClick;
		Element2D elementClicked = null;
		Element2DRenderer.StartRendering(stage, false, out hasClick, ref elementClicked);
	}

	/// <summary>
	/// Public and not guarded by isBusy. It destroys the listed objects, resets the advisor and
	/// tech tree managers, stops autosave and the game clock, then raises OnWorldDestroyedBubble
	/// with this manager.
	/// </summary>
	public void ExecuteManhattanProject()
	{
		if (DebugMaster.LOGS_LEVEL >= 2)
			Debug.LogWarning("...Now, I am become Death, the Destroyer of worlds...");

		foreach (string pac in postApocalypseCleaning)
		{
			// GameObject.Find returns only active objects; missing ones are skipped.
			GameObject go = GameObject.Find(pac);
			if (go != null)
			{
				Destroy(go);
			}
		}
		
		AdvisorManager.Instance.ResetToIdentity();
		TechtreeManager.Instance.ResetToIdentity();

		AMCore.SetDirty();
		GRPCore.SetDirty();

		GRPCore.Instance.saveGameManager.StopAutoSave();

		GameTime.Stop();

		if (OnWorldDestroyedBubble != null)
			OnWorldDestroyedBubble(this);

		if (DebugMaster.LOGS_LEVEL >= 2)
			Debug.LogWarning("...a brave empty world...");
	}

	/// <summary>
	/// Stops the world, airport and shared audio channels, each with an argument of 1f.
	/// </summary>
	private void StopGameAudio()
	{
		//background music
		GRPCore.Instance.simpleAudioManager.KillSoundChannel(AEAudioChannel.worldLayer, 1f);
		//---UI sounds
		GRPCore.Instance.simpleAudioManager.KillSoundChannel(AEAudioChannel.airportLayer, 1f);
		GRPCore.Instance.simpleAudioManager.KillSoundChannel(AEAudioChannel.sharedLayers, 1f);
	}

	private void StopMainMenuAudio()
	{
		GRPCore.Instance.simpleAudioManager.KillSoundChannel(AEAudioChannel.mainMenu, 1f);
	}

	/// <summary>
	/// Runs from the component's context menu in the Inspector.
	/// </summary>
	[ContextMenu("LANGUAGE >> Print did you know text")]
	public void PrintDYKText()
	{
		string output ="";

		foreach(TransitionScreen curTS in loadingScreens)
		{
			for (int i = 0; i < curTS.stringMapper.Count; i++)
			{
				VectorStringMap curVSM = curTS.stringMapper[i];
				// Writes one line per text entry as LoadingText plus the backgroundPath, an
				// underscore and the index, then a semicolon and the text, with newlines escaped
				// as a literal \n.
				output += "LoadingText"+curTS.backgroundPath+"_"+i+";"+curVSM.text.Replace('\n'.ToString(),"\\n")+"\n";
			}
		}

		// The text is built in full even when the log level is below 3 and nothing is printed.
		if (DebugMaster.LOGS_LEVEL >= 3)
			Debug.Log(output);
	}
}
