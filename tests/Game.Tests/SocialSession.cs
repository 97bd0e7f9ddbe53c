using System.Linq;
using System.Reflection;
using GigyaStandIn;
using UnityEngine;

namespace Game.Tests
{
	// a fresh launch of the app on a 1920x1080 screen (where the menu's home buttons all fit), booted to the main menu
	public abstract class SocialSession : EngineTest
	{
		protected const string PlayerUid = "standin_player_0001"; // the player of the Gigya stand-in's accounts

		protected SocialSession()
		{
			Launch();
		}

		public override void Dispose()
		{
			UnityHost.SceneHook = null;
			GameTime.Stop();
			Application.platform = RuntimePlatform.LinuxPlayer;
			base.Dispose();
		}

		// the app started again, on what the last run left in its data folder
		protected void Relaunch()
		{
			UnityHost.Reset(DataPath);
			GRPCore.SetDirty();
			AMCore.SetDirty();
			Launch();
		}

		static void Launch()
		{
			FreshLaunch();
			UnityHost.SetScreenSize(1920, 1080);
			UnityHost.SceneHook = GameStart.BuildScene;
			UnityHost.LoadScene(SceneTransitionManager.SceneName_ResolutionChanger);
			UnityHost.Seconds(5);
		}

		protected static Gigya Gigya { get { return GRPCore.Instance.socialNetworkingManager.gigya; } }

		// the game's statics outlive a test in this process; a launch of the app starts without them
		static void FreshLaunch()
		{
			SetStatic(typeof(MainMenu), "isFirstLoad", true);
			SetStatic(typeof(ScoreManager), "_instance", null);
			SetStatic(typeof(MainMenuGigyaHelper), "_instance", null);
			SetStatic(typeof(UnityUrlPlugin), "_instane", null);
			ChoiceWindow.OnChoiceMade = null;
			FlyAirplane.minigameEnabled = false;
			GigyaBinding.GameificationEnabled = true;
			EtceteraAndroid.resetAskForReview();
			lock (AnalyticsNative.Calls) AnalyticsNative.Calls.Clear();
		}

		static void SetStatic(System.Type type, string field, object value)
		{
			type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, value);
		}

		// New game (story mode) from the menu, as its choice window starts it, played until the world is up
		protected static void StartNewGame()
		{
			GRPCore.Instance.mainMenu.startNewGame(false);
			PlayUntilInWorld();
		}

		protected static void ContinueGame()
		{
			GRPCore.Instance.mainMenu.startResumeGame(false);
			PlayUntilInWorld();
		}

		static void PlayUntilInWorld()
		{
			for (int i = 0; i < 3000 && (Application.loadedLevelName != SceneTransitionManager.SceneName_GameScene || GRPCore.Instance.sceneTransitionManager.isBusy); i++)
				UnityHost.Frame();
			UnityHost.Seconds(1);
		}

		protected static void Tap(float x, float y)
		{
			UnityHost.Click(x, y);
			UnityHost.PlayInput();
		}

		// whether the last frame drew a texture whose name (for rendered text: the text) holds this
		protected static bool Shows(string text)
		{
			return UnityHost.LastDrawList.Any(d => d.Texture != null && d.Texture.Replace('\n', ' ').Contains(text));
		}

		// taps the middle of the topmost thing the last frame drew under this name (texture, rendered text or button text)
		protected static void TapOn(string name)
		{
			UnityHost.DrawItem item = UnityHost.LastDrawList.Last(d => (d.Texture != null && d.Texture.Replace('\n', ' ').Contains(name)) || d.Text == name);
			Tap(item.Rect.center.x, item.Rect.center.y);
		}

		protected static float Top(string name)
		{
			return UnityHost.LastDrawList.Last(d => d.Texture == name).Rect.y;
		}

		// login from the menu with Facebook in the stand-in's dialog; the newsletter question answered No
		protected static void Login()
		{
			TapOn("Login button");
			TapOn("Facebook");
			UnityHost.Seconds(2);
			TapOn("No");
			UnityHost.Seconds(1);
		}

		protected static bool Analytics(string call)
		{
			lock (AnalyticsNative.Calls) return AnalyticsNative.Calls.Any(c => c.ToString() == call);
		}

		// Escape in the game, then Save and exit: back in the main menu
		protected static void SaveAndExit()
		{
			UnityHost.Key(KeyCode.Escape);
			UnityHost.PlayInput();
			UnityHost.Frames(3);
			TapOn("Save and exit button");
			UnityHost.Seconds(10);
		}
	}

	// an Android phone's side of UnityUrlPlugin (the installed apps): a fake-GPS app is installed
	[AndroidJavaStandIn("com.unity3d.player.UnityPlayer")]
	[AndroidJavaStandIn("com.you.UnityUrlPlugin")]
	public static class PhoneWithFakeGps
	{
		public static readonly AndroidJavaObject currentActivity = new AndroidJavaObject("android.app.Activity");

		public static string getActivities(AndroidJavaObject activity)
		{
			return "com.android.chrome\ncom.lexa.fakegps";
		}
	}
}
