using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// the runtime debug panels and cheat keys, and the editor data tools ([ContextMenu] commands)
	public class DebugToolsTests : GameSession
	{
		// the game's speed is static: the panel's fast forward is undone for the tests that follow
		readonly float timeScale = GameTime.TimeScale;

		public override void Dispose()
		{
			// The time scale is restored before the base class's teardown.
			GameTime.SetTimeScale(timeScale);
			base.Dispose();
		}

		// HudDebugPanel's gesture: one finger through the four corners of the screen to the middle
		static void PanelGesture()
		{
			UnityHost.Drag(new Vector2(75, 75), new Vector2(1205, 75), new Vector2(1205, 645), new Vector2(75, 645), new Vector2(640, 360));
			UnityHost.PlayInput();
		}

		/// <summary>
		/// Matches only Button entries of the last frame's draw list, by their exact text.
		/// </summary>
		static bool ShowsButton(string text)
		{
			return UnityHost.LastDrawList.Any(d => d.Kind == "Button" && d.Text == text);
		}

		[Fact]
		public void TheDebugPanelOpensOnlyWhenDebugMasterAllowsItAndItsButtonsCheat()
		{
			StartNewGame(false);
			PanelGesture();
			Assert.False(ShowsButton("HIDE THIS PANEL")); // off as the game ships

			// The flag is read when the gesture ends, so it is set before the second gesture.
			GRPCore.Instance.debugMaster.HudmananagerDebugPanel = true;
			PanelGesture();
			Assert.True(ShowsButton("SKIP CURRENT OBJECTIVE"));
			Tap(200, 75);
			UnityHost.Seconds(1);
			Assert.True(Shows("Objective complete!"));
			Tap(200, 125); // lots of money
			// At least, since the cheat adds to the credits already there.
			Assert.True(AMCore.Instance.inventoryData.Credits >= 999999);
			WorldData world = AMCore.Instance.worldData;
			Tap(200, 275); // random popular connections: every airport owned, routes between them
			Assert.All(world.airports, a => Assert.True(a.Owned));
			Assert.True(world.airports.Sum(a => a.Connections.Count) > 2);
			Tap(200, 325); // lots of airplanes: one on each route
			// One airplane per connection: the airplane count equals the summed connections of all
			// airports.
			Assert.Equal(world.airports.Sum(a => a.Connections.Count), world.airplanes.Count);
			Tap(200, 425); // super fast forward
			Assert.Equal(50f, GameTime.TimeScale);
			Tap(200, 475); // a world event
			Assert.Single(AMCore.Instance.worldEvents.manager.GetSaveData().currentEvents);
			// The panel's hide button.
			Tap(200, 25);
			Assert.False(ShowsButton("HIDE THIS PANEL"));
			Assert.Empty(UnityHost.Exceptions);
		}

		[Fact]
		public void CheatKeysCompleteTheObjectiveAndPickTheRewardToShow()
		{
			StartNewGame(false);
			UnityHost.Key(KeyCode.Alpha0); // Amsterdam as the reward to show: shown when the timeline closes
			UnityHost.PlayInput();
			Tap(1290, 80);
			UnityHost.Seconds(2);
			Tap(100, 160);
			UnityHost.Seconds(5);
			Tap(1230, 40);
			UnityHost.Seconds(2);
			Assert.NotNull(GameObject.Find("fireworks(Clone)"));
			Assert.Contains(AudioSource.PlayLog, p => p.Clip.StartsWith("Firework"));

			// Period completes the current objective.
			UnityHost.Key(KeyCode.Period);
			UnityHost.PlayInput();
			UnityHost.Seconds(1);
			Assert.True(Shows("Objective complete!"));
		}

		[Fact]
		public void EditorCommandsRunOnTheLiveComponents()
		{
			StartNewGame(false);
			WorldData world = AMCore.Instance.worldData;
			// RunContextMenu finds the live component by its type name and runs the command by its
			// exact menu text.
			UnityHost.RunContextMenu("WorldData", "Set all Airports to OWNED");
			Assert.All(world.airports, a => Assert.True(a.Owned));

			UnityHost.RunContextMenu("ConnectionStressTester", "Add lots of popular Connections");
			UnityHost.RunContextMenu("PassengerStressTester", "Add lots of passengers to Existing connections");
			Assert.NotEmpty(world.passengers);
			UnityHost.RunContextMenu("ConnectionStressTester", "Remove all Connections");
			// Removal empties the connections of every airport.
			Assert.All(world.airports, a => Assert.Empty(a.Connections));

			UnityHost.RunContextMenu("GameLayerManager", "TEST GOTO AIRPORT");
			UnityHost.Seconds(8);
			Assert.Equal(GameLayerType.airport, AMCore.Instance.gameLayerManager.currentGameLayer);
			Assert.Empty(UnityHost.Exceptions);
		}
	}
}
