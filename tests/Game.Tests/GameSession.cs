using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// a test that plays the game from its start: boots to the main menu, and can start a game as the menu does
	public abstract class GameSession : EngineTest
	{
		/// <summary>
		/// Every launch, Relaunch included, uses this size, and the tests' tap coordinates assume
		/// 1280x720.
		/// </summary>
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
			// The hook must be set before LoadScene, so each loaded scene is built by
			// GameStart.BuildScene; boot starts at the resolution changer as the app does, and
			// five seconds let it reach the main menu.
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
			// The hook and the platform are statics, so both go back to their defaults for the
			// next test.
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
			// The loop gives up after 3000 frames, so a game scene that never loads fails the
			// test's own asserts instead of hanging; it also waits out a transition still running.
			for (int i = 0; i < 3000 && (Application.loadedLevelName != SceneTransitionManager.SceneName_GameScene || GRPCore.Instance.sceneTransitionManager.isBusy); i++)
				UnityHost.Frame();
			UnityHost.Seconds(1);
		}

		protected static void Tap(float x, float y)
		{
			UnityHost.Click(x, y);
			UnityHost.PlayInput();
		}

		// the last frame's drawn items whose texture name (for rendered text: the text) holds this, in drawing order
		protected static List<UnityHost.DrawItem> Drawn(string text)
		{
			return UnityHost.LastDrawList.Where(d => d.Texture != null && d.Texture.Replace('\n', ' ').Contains(text)).ToList();
		}

		// taps the middle of the topmost thing the last frame drew under this name (texture, rendered text or button text)
		protected static void TapOn(string name)
		{
			// Last picks the topmost item, since items are kept in drawing order. Textures match
			// on containment, button text only exactly, and no match throws.
			UnityHost.DrawItem item = UnityHost.LastDrawList.Last(d => (d.Texture != null && d.Texture.Replace('\n', ' ').Contains(name)) || d.Text == name);
			Tap(item.Rect.center.x, item.Rect.center.y);
		}

		// whether the last frame drew a texture whose name (for rendered text: the text) holds this (also for the boot tests)
		internal static bool Shows(string text)
		{
			return Drawn(text).Count > 0;
		}

		// a route flown by a new airplane, made with the calls the route wizard's Confirm makes (no wizard, no inventory)
		protected static AirplaneWO MakeRouteAsConfirmDoes(string airplane, params string[] airports)
		{
			// Only consecutive airports that are not yet linked get a connection, and with one
			// airport none is made; the first airport is where the plane stands.
			for (int i = 1; i < airports.Length; i++)
				if (!AMCore.Instance.worldData.GetAirportByKey(airports[i - 1]).GetDestinationKeys().Contains(airports[i]))
					AMCore.Instance.controllers.airports.CreateConnections(airports[i - 1], airports[i], 1);
			AirplaneWO plane = AMCore.Instance.controllers.airplanes.CreateNewAirplaneWO(airplane);
			plane.CurrentAirportKey = airports[0];
			foreach (string airport in airports)
				AirplanesStateHelper.AddAirplaneDestination(plane, airport);
			AMCore.Instance.controllers.airplanes.AttachAirplaneComponent(plane);
			return plane;
		}

		// an airplane of the inventory on a new route, through the route wizard: started with it, the airports added, confirmed
		protected static AirplaneWO MakeRouteThroughTheWizard(string airplane, params string[] airports)
		{
			RouteWizard wizard = AMCore.Instance.routeWizard;
			wizard.StartWizard(AMCore.Instance.libraries.sharedInfo.AirplanesSharedInfo.Find(a => a.Key == airplane));
			UnityHost.Seconds(2);
			foreach (string airport in airports)
				Assert.True(wizard.TryAddAirport(AMCore.Instance.worldData.GetAirportByKey(airport)));
			wizard.ConfirmWizard();
			UnityHost.Seconds(2);
			// This relies on the new airplane being appended to the end of worldData.airplanes.
			return AMCore.Instance.worldData.airplanes.Last();
		}
	}
}
