using System.Linq;
using UnityEngine;

namespace Game.Tests
{
	// a test that plays the game from its start: boots to the main menu, and can start a game as the menu does
	public abstract class GameSession : EngineTest
	{
		protected GameSession()
		{
			UnityHost.SceneHook = GameStart.BuildScene;
			UnityHost.LoadScene(SceneTransitionManager.SceneName_ResolutionChanger);
			UnityHost.Seconds(5);
		}

		public override void Dispose()
		{
			UnityHost.SceneHook = null;
			GameTime.Stop();
			base.Dispose();
		}

		// New game from the menu, as its choice window starts it (advanced: the free-to-play mode), played until the world is up
		protected void StartNewGame(bool advanced)
		{
			GRPCore.Instance.mainMenu.startNewGame(advanced);
			PlayUntilInWorld();
		}

		// Continue from the menu
		protected void ContinueGame()
		{
			GRPCore.Instance.mainMenu.startResumeGame(false);
			PlayUntilInWorld();
		}

		protected void PlayUntilInWorld()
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
	}
}
