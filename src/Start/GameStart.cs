using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

/**
 * The game's start: Unity builds each scene from scene files that this project doesn't have, so
 * this class creates the GameObjects each scene holds, with their components and the inspector
 * fields the code reads. The engine calls BuildScene with the name of the scene it loads.
**/
public static partial class GameStart
{
	public static void BuildScene(string sceneName)
	{
		if (sceneName == SceneTransitionManager.SceneName_ResolutionChanger)
			BuildResolutionChanger();
		else if (sceneName == SceneTransitionManager.SceneName_MainMenu)
			BuildMainMenu();
		else if (sceneName == SceneTransitionManager.SceneName_GameScene)
			BuildGameScene();
		// LoadScene is an empty buffer scene
	}

	// the boot scene: the persistent services (each a singleton on its own object, kept by DontDestroyOnLoad)
	static void BuildResolutionChanger()
	{
		Add<ResolutionChanger>("ResolutionChanger");
		Add<SplashScreen>("SplashScreen").splashImage = Resources.Load("Textures/SplashScreen", typeof(Texture2D)) as Texture2D;
		Add<TextureResourceLoader>("TextureResourceLoader").resourcePaths = Lines("Data/TexturePaths");
		Font noa = new Font("Noa"), verdana = new Font("Verdana");
		TextureUtility textures = Add<TextureUtility>("TextureUtility");
		Set(textures, "NoaFont", noa);
		Set(textures, "VerdanaFont", verdana);
		TextUtility text = Add<Camera>("TextUtility").gameObject.AddComponent<TextUtility>();
		Set(text, "NoaFont", noa);
		Set(text, "VerdanaFont", verdana);
		Add<SaveGameManager>("SaveGameManager");
		SceneTransitionManager transitions = Add<SceneTransitionManager>("SceneTransitionManager");
		transitions.loadingScreens = Data<List<TransitionScreen>>("Data/LoadingScreens");
		BlueSquareManager blueSquare = Add<BlueSquareManager>("BlueSquareManager");
		blueSquare.BlueSquareLandmarks = Data<RALTAVEL.BlueSquare.BlueSquareLandmarkData>("Data/Landmarks");
		blueSquare.BlueSquareAppBlackList = Data<RALTAVEL.BlueSquare.BlackListData>("Data/AppBlackList");
		Add<BlueSquareAEManager>("BlueSquareAEManager").BlueSquareRewardsData = Data<CheckinRewardData>("Data/CheckinRewards");
		Add<PlatformPerformanceWatchdog>("PlatformPerformanceWatchdog");
		DebugMaster debugMaster = Add<DebugMaster>("DebugMaster");
		debugMaster.AutoplayerEnabled = false;
		debugMaster.LocalIapTesting = false; // release settings: real-money prices come from the billing, gifts go to the Gigya friends
		debugMaster.LocalGiftTesting = false;
		debugMaster.RateThisAppEnableAndroid = true; // the Android app asks for a review once the game has loaded
		Add<MemoryManager>("MemoryManager");
		Add<SimpleAudioManager>("SimpleAudioManager").resourcePaths = Lines("Data/SoundPaths");
		Add<SocialNetworkingManager>("SocialNetworkingManager");
		Add<SocialSharingManager>("SocialSharingManager");
		Add<AndroidInputManager>("AndroidInputManager");
		GameObject storeManager = new GameObject("StoreManager");
		storeManager.SetActive(false); // the store items (their billing product ids) are set before Awake, as a scene load does
		storeManager.AddComponent<StoreManager>().StoreItems = Data<List<StoreItem>>("Data/StoreItems");
		storeManager.SetActive(true);
		Add<RateThisApp>("RateThisApp");
		GameObject gestures = new GameObject("Mouse Gestures");
		gestures.AddComponent<DragRecognizer>();
		gestures.AddComponent<PinchRecognizer>();
		gestures.AddComponent<TwistRecognizer>();
		gestures.AddComponent<TapRecognizer>();
		gestures.AddComponent<LongPressRecognizer>();
		gestures.AddComponent<FingerGestureManager>();
	}

	static void BuildMainMenu()
	{
		Add<MainMenu>("MainMenu");
	}

	// a new object with one component
	static T Add<T>(string name, Transform parent = null) where T : Component
	{
		GameObject go = new GameObject(name);
		if (parent != null)
			go.transform.parent = parent;
		return go.AddComponent<T>();
	}

	// a list the inspector held, shipped as a text file in Resources, one entry a line
	static List<string> Lines(string resourcePath)
	{
		TextAsset asset = Resources.Load(resourcePath, typeof(TextAsset)) as TextAsset;
		return new List<string>(asset.text.Split(new[] { '\n', '\r' }, System.StringSplitOptions.RemoveEmptyEntries));
	}

	// game data the inspector held, shipped as XML in Resources
	static T Data<T>(string resourcePath)
	{
		TextAsset asset = Resources.Load(resourcePath, typeof(TextAsset)) as TextAsset;
		if (asset == null)
		{
			Debug.LogError("GameStart: missing data " + resourcePath);
			return default(T);
		}
		using (StringReader reader = new StringReader(asset.text))
			return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
	}
}
