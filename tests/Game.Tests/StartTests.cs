using UnityEngine;
using Xunit;
using static Game.Tests.GameSession;

namespace Game.Tests
{
	// the game's start: the engine loads the boot scene, the splash goes on to the main menu and its screens answer input
	public class StartTests : EngineTest
	{
		public StartTests()
		{
			// Every scene the host loads is built by GameStart.BuildScene. Dispose clears this
			// hook and puts the platform back, so later tests start from the defaults.
			UnityHost.SceneHook = GameStart.BuildScene;
		}

		public override void Dispose()
		{
			UnityHost.SceneHook = null;
			Application.platform = RuntimePlatform.LinuxPlayer;
			base.Dispose();
		}

		static void Boot() { UnityHost.LoadScene(SceneTransitionManager.SceneName_ResolutionChanger); }

		[Fact]
		public void BootGoesThroughTheSplashToTheMainMenu()
		{
			Boot();
			Assert.NotNull(GameObject.Find("SplashScreen").GetComponent<SplashScreen>());
			UnityHost.Seconds(5);
			Assert.Equal(SceneTransitionManager.SceneName_MainMenu, Application.loadedLevelName);
			Assert.True(Shows("New game button"));
			Assert.False(Shows("Continue"));
			Assert.Empty(UnityHost.Exceptions);
		}

		[Fact]
		public void EscapeInTheMenuAsksToQuit()
		{
			Boot();
			// The first Escape comes during boot; only the one pressed five seconds later, in the
			// menu, is checked for the quit question.
			UnityHost.Key(KeyCode.Escape);
			UnityHost.PlayInput();
			UnityHost.Seconds(5);
			UnityHost.Key(KeyCode.Escape);
			UnityHost.PlayInput();
			UnityHost.Frames(3);
			Assert.True(Shows("Quit app choice window msg"));
			Assert.Empty(UnityHost.Exceptions);
		}
	
		[Fact]
		public void AnAndroidDeviceBelowTheSupportedResolutionGetsOnlyTheNotSupportedMessage()
		{
			Application.platform = RuntimePlatform.Android;
			// Each side is one below the minimum in AESystemSpecs, so the boot must stop at the
			// message instead of reaching the menu.
			UnityHost.SetScreenSize(AESystemSpecs.minSupportWidth - 1, AESystemSpecs.minSupportHeight - 1);
			Boot();
			UnityHost.Seconds(5);
			Assert.True(Shows("This device is not supported"));
			Assert.False(Shows("New game button"));
		}
	}
}
