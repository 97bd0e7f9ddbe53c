/*
 * Starts games from the booted main menu and checks the game scene they land in: world populated,
 * an owned airport, time advancing, the AMS label drawn. The advanced test returns to the menu and
 * starts again in advanced mode to compare credits. The escape test confirms the exit dialog and
 * expects a menu offering Continue.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// New game from the menu loads the world through LoadScene into GameScene; advanced mode starts with its extra credits
	public class NewGameTests : GameSession
	{
		[Fact]
		public void NewGameLoadsThePopulatedWorldWithTimeRunning()
		{
			StartNewGame(false);
			Assert.Equal(SceneTransitionManager.SceneName_GameScene, Application.loadedLevelName);
			Assert.True(AMCore.Instance.worldPopulator.IsComplete);
			Assert.Contains(AMCore.Instance.worldData.airports, a => a.Owned);
			float gameTime = GameTime.GlobalGameTime;
			UnityHost.Seconds(2);
			Assert.True(GameTime.GlobalGameTime > gameTime);
			Assert.True(Shows("AMS"));
		}

		[Fact]
		public void AdvancedModeStartsWithExtraCredits()
		{
			StartNewGame(false);
			int story = AMCore.Instance.inventoryData.Credits;
			GRPCore.Instance.sceneTransitionManager.GotoMainMenu(false);
			UnityHost.Seconds(10);
			StartNewGame(true);
			// Advanced mode starts with exactly 150000 more than story mode; e.g. 100000 story
			// credits would give 250000.
			Assert.Equal(story + 150000, AMCore.Instance.inventoryData.Credits);
		}
	
		[Fact]
		public void EscapeInTheGameSavesAndExitsToAMenuThatOffersContinue()
		{
			// Before any game has been saved, the menu shows no Continue button.
			Assert.False(Shows("Continue game button"));
			StartNewGame(false);
			UnityHost.Key(KeyCode.Escape);
			UnityHost.PlayInput();
			UnityHost.Frames(3);
			Assert.True(Shows("Back menu choice window msg"));
			Tap(610, 490);
			UnityHost.Seconds(10);
			Assert.Equal(SceneTransitionManager.SceneName_MainMenu, Application.loadedLevelName);
			Assert.True(Shows("Continue game button"));
		}
	}
}
