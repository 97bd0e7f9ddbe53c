using System.Linq;
using UnityEngine;

namespace Game.Tests
{
	// a test that plays the game from its start: boots to the main menu, and can start a game as the menu does
	public abstract class GameSession : EngineTest
	{
		readonly int width, height;

		protected GameSession() : this(1280, 720) { }

		protected GameSession(int width, int height)
		{
			this.width = width;
			this.height = height;
			Launch();
		}

		void Launch()
		{
			UnityHost.SetScreenSize(width, height);
			UnityHost.SceneHook = GameStart.BuildScene;
			UnityHost.LoadScene(SceneTransitionManager.SceneName_ResolutionChanger);
			UnityHost.Seconds(5);
		}

		// the app started again, on what the last run left in its data folder
		protected void Relaunch()
		{
			Restart();
			Launch();
		}

		public override void Dispose()
		{
			UnityHost.SceneHook = null;
			Application.platform = RuntimePlatform.LinuxPlayer;
			base.Dispose();
		}

		// New game from the menu, as its choice window starts it (advanced: the free-to-play mode), played until the world is up
		protected static void StartNewGame(bool advanced = false)
		{
			GRPCore.Instance.mainMenu.startNewGame(advanced);
			PlayUntilInWorld();
		}

		// Continue from the menu
		protected static void ContinueGame()
		{
			GRPCore.Instance.mainMenu.startResumeGame(false);
			PlayUntilInWorld();
		}

		protected static void PlayUntilInWorld()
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

		// taps the middle of the topmost thing the last frame drew under this name (texture, rendered text or button text)
		protected static void TapOn(string name)
		{
			UnityHost.DrawItem item = UnityHost.LastDrawList.Last(d => (d.Texture != null && d.Texture.Replace('\n', ' ').Contains(name)) || d.Text == name);
			Tap(item.Rect.center.x, item.Rect.center.y);
		}

		// whether the last frame drew a texture whose name (for rendered text: the text) holds this
		protected static bool Shows(string text)
		{
			return UnityHost.LastDrawList.Any(d => d.Texture != null && d.Texture.Replace('\n', ' ').Contains(text));
		}
	}
}
