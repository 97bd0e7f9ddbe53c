/*
 * Plays a fresh game from the menu and checks the game scene's information screens and settings
 * panel through the last drawn frame. Each test taps fixed screen points or drawn names, then
 * asserts on HudManager visibility flags, drawn texture names and positions, GameTime, opened URLs
 * and stored settings. Routes are made directly with MakeRouteAsConfirmDoes and owned airports are
 * put straight into the inventory. The statistics test also adds flight history to the history
 * manager, so the rows have known values. The fixed tap points assume the default 1280x720 screen
 * of GameSession.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The information screens and the settings panel of the game scene: flight chart,
	// statistics window, help screen, settings panel with its settings tab
	public class InformationScreensTests : GameSession
	{
		static HudManager Hud { get { return AMCore.Instance.hudManager; } }

		/// <summary>
		/// Marks the world airport with this key as owned by adding it to the inventory, without
		/// buying it through the game.
		/// </summary>
		static void Own(string key)
		{
			AMCore.Instance.inventoryData.AddAirport(AMCore.Instance.worldData.airports.Find(a => a.Key == key));
		}

		static void OpenSettings()
		{
			Tap(1248, 30); // the cog of the top bar
			// Thirty frames let the panel open before its buttons are tapped or read from the
			// drawn frame.
			UnityHost.Frames(30);
		}

		[Fact]
		public void AirplaneCardOpensTheFlightChartOfItsRouteAndItsRemoveButtonTakesThePlaneOffTheRoute()
		{
			StartNewGame(false);
			AirplaneWO airplane = MakeRouteAsConfirmDoes("DH9B", "AMS", "LON");
			// Steps up to 240 game seconds until the plane logs its first income, so the flight
			// chart has a profit to show.
			for (int i = 0; i < 240 && airplane.incomeHistory.Count == 0; i++)
				UnityHost.Seconds(1);
			Assert.True(airplane.incomeHistory.Count > 0);
			// The profit the chart shows is the last income minus the last maintenance expense, or
			// minus 0 when there is none yet; e.g. income 600 and maintenance 100 give the texture
			// moneyGreen_+ 500.
			int profit = airplane.incomeHistory[airplane.incomeHistory.Count - 1].value
				- (airplane.expenseMaintenanceHistory.Count > 0 ? airplane.expenseMaintenanceHistory[airplane.expenseMaintenanceHistory.Count - 1].value : 0);

			Tap(38, 646); // the airplanes of the HUD
			UnityHost.Frames(20);
			Tap(130, 580); // the picture of the airplane's card
			UnityHost.Frames(10);
			Assert.True(Hud.flightChart.visible);
			// One city graphic is drawn for each end of the two-airport route.
			Assert.Equal(2, Drawn("flight_chart_graphics_city").Count);
			Assert.True(profit > 0);
			Assert.True(Shows("moneyGreen_+ " + profit));

			TapOn("remove connection");
			UnityHost.Frames(5);
			TapOn("buttons_confirmation_ok");
			UnityHost.Frames(5);
			Assert.DoesNotContain(airplane, AMCore.Instance.worldData.airplanes);
			// Removing the only plane on the route also removes the AMS connection, and the chart
			// closes.
			Assert.Empty(AMCore.Instance.worldData.airports.Find(a => a.Key == "AMS").GetDestinationKeys());
			Assert.False(Hud.flightChart.visible);
		}

		// the statistics window's rows: for rendered rows the texture is named after the row's values
		static List<string> StatsRows()
		{
			// Keeps the row textures drawn at x = 40, sorts them top to bottom and takes the part
			// after the prefix up to the first underscore; e.g. flattendTexture__AMS - LON_1200
			// gives AMS - LON.
			return Drawn("flattendTexture__").Where(d => d.Rect.x == 40f).OrderBy(d => d.Rect.y).Select(d => d.Texture.Substring("flattendTexture__".Length).Split('_')[0]).ToList();
		}

		[Fact]
		public void StatsButtonOpensTheStatisticsWindowWithItsAirportsFleetAndRoutesTabs()
		{
			StartNewGame(false);
			AirplaneWO airplane = MakeRouteAsConfirmDoes("DH9B", "AMS", "LON");
			Tap(1242, 572); // the stats button of the HUD
			UnityHost.Seconds(1);
			Assert.True(Hud.statsWindow.visible);
			Assert.Equal(new[] { "AMS", "LON" }, StatsRows());

			TapOn("Fleet");
			UnityHost.Seconds(1);
			// The Fleet tab lists each plane under the localized name looked up from its key.
			Assert.Equal(new[] { DictionaryDeserializer.GetText("AirplaneName_" + airplane.Key, true) }, StatsRows());
			TapOn("Routes");
			UnityHost.Seconds(1);
			// A connection is listed once for each direction, so one route between two airports
			// gives two rows.
			Assert.Equal(new[] { "AMS - LON", "LON - AMS" }, StatsRows());

			TapOn("Close");
			UnityHost.Seconds(1);
			Assert.False(Hud.statsWindow.visible);
		}

		// a column's header sorts the rows on it, highest first; a second tap reverses them. Only the owned airports and
		// the routes that planes fly are listed.
		[Fact]
		public void StatsSortOnTheTappedColumnAndListOnlyOwnedAirportsAndFlownRoutes()
		{
			StartNewGame(false);
			Own("PAR");
			Own("CPH");
			Own("BUH");
			MakeRouteAsConfirmDoes("DH9B", "AMS", "LON");
			MakeRouteAsConfirmDoes("DH9B", "LON", "PAR");
			// No plane flies this connection, so CPH and BUH are listed among the owned airports
			// but the route is not listed under Routes.
			Assert.True(AMCore.Instance.controllers.airports.CreateConnections("CPH", "BUH", 1)); // no plane flies it
			string[] routes = { "AMS - LON", "LON - AMS", "LON - PAR", "PAR - LON" };
			// Three flights per route at these incomes total 24000, 3000, 12000 and 6000, so
			// sorting on profit highest first gives AMS - LON, LON - PAR, PAR - LON, LON - AMS.
			int[] incomes = { 8000, 1000, 4000, 2000 };
			for (int i = 0; i < routes.Length; i++)
				for (int n = 0; n < 3; n++)
					AMCore.Instance.historyManager.historyData.historyFlights.Add(new FlightData {
						startAirport = routes[i].Substring(0, 3), destinationAirport = routes[i].Substring(6), income = incomes[i] });

			Tap(1242, 572);
			UnityHost.Seconds(1);
			Assert.Equal(new[] { "AMS", "BUH", "CPH", "LON", "PAR" }, StatsRows());
			TapOn("Routes");
			UnityHost.Seconds(1);
			// The unsorted order is not checked here, only which routes are listed.
			Assert.Equal(routes, StatsRows().OrderBy(r => r));
			TapOn("stats_profit");
			UnityHost.Seconds(1);
			Assert.Equal(new[] { "AMS - LON", "LON - PAR", "PAR - LON", "LON - AMS" }, StatsRows());
			TapOn("stats_profit");
			UnityHost.Seconds(1);
			Assert.Equal(new[] { "LON - AMS", "PAR - LON", "LON - PAR", "AMS - LON" }, StatsRows());
		}

		[Fact]
		public void UserguideShowsTheHelpPagesOneSwipeAtATimeWhileTheGameIsPaused()
		{
			StartNewGame(false);
			OpenSettings();
			TapOn("Userguide");
			UnityHost.Frames(30);
			Assert.True(Hud.helpScreen.visible);
			// The first page is drawn at x = -1; each right-to-left drag brings the next page to x
			// = 0 within two seconds.
			Assert.Equal(-1f, Drawn("HelpScreen_page1").Single().Rect.x);
			float gameTime = GameTime.GlobalGameTime;
			UnityHost.Seconds(1);
			// The help screen pauses the game: a second of frames leaves GlobalGameTime unchanged
			// until it is closed.
			Assert.Equal(gameTime, GameTime.GlobalGameTime);

			for (int page = 2; page <= 3; page++)
			{
				UnityHost.Drag(1000, 360, 200, 360);
				UnityHost.PlayInput();
				UnityHost.Seconds(2);
				Assert.Equal(0f, Drawn("HelpScreen_page" + page).Single().Rect.x, 0);
			}

			TapOn("Button_Sluiten");
			UnityHost.Seconds(1);
			Assert.False(Hud.helpScreen.visible);
			UnityHost.Seconds(1);
			Assert.True(GameTime.GlobalGameTime > gameTime);
		}

		[Fact]
		public void CogPausesTheGameInTheSettingsPanelWhoseButtonsLeadOnAndSaveAndExitEndsInTheMenu()
		{
			StartNewGame(false);
			OpenSettings();
			Assert.True(Hud.settingsPanel.isExpanded);
			Assert.True(GameTime.IsPaused);
			Assert.True(Shows("Save and exit button"));

			TapOn("Questions");
			UnityHost.Frames(3);
			// Questions opens the page URL built from the debug master's facebookURLId.
			Assert.Contains("https://www.facebook.com/" + GRPCore.Instance.debugMaster.facebookURLId, Application.openedUrls);
			TapOn("Close");
			UnityHost.Frames(3);
			Assert.False(Hud.settingsPanel.isExpanded);
			Assert.False(GameTime.IsPaused);

			OpenSettings();
			TapOn("Timeline");
			UnityHost.Seconds(2);
			Assert.True(Hud.timelineScreen.visible);
			TapOn("timelineItemClose");
			UnityHost.Seconds(2);

			OpenSettings();
			TapOn("Save and exit button");
			// Ten seconds cover the save and the scene change back to the menu.
			UnityHost.Seconds(10);
			Assert.Equal(SceneTransitionManager.SceneName_MainMenu, Application.loadedLevelName);
			Assert.True(Shows("Continue game button"));
		}

		// the Chinese build's "Questions" shows where to find the game on Weibo and WeChat instead of opening Facebook
		[Fact]
		public void ChineseBuildShowsTheFindUsTab()
		{
			string language = DictionaryDeserializer.dictionary.Language;
			try
			{
				GRPCore.Instance.mainMenu.startNewGame(false);
				// The language is set after the menu starts the game and before the game scene
				// loads, so only the game scene sees it; finally restores it because the
				// dictionary is static and outlives this test.
				DictionaryDeserializer.dictionary.Language = "Chinese"; // the game scene of the Chinese build
				PlayUntilInWorld();
				OpenSettings();
				TapOn("Questions");
				UnityHost.Frames(3);
				// In this language Questions opens no URL and draws the QR image instead; only the
				// logo tap opens a URL.
				Assert.Empty(Application.openedUrls);
				Assert.True(Shows("wechat_qr"));
				TapOn("weibo_logo");
				UnityHost.Frames(3);
				Assert.Contains("http://weibo.com/exampleairline", Application.openedUrls);
			}
			finally
			{
				DictionaryDeserializer.dictionary.Language = language;
			}
		}

		[Fact]
		public void SoundAndAutoSaveSwitchedOffStayOffAfterARestart()
		{
			StartNewGame(false);
			OpenSettings();
			// Both check marks start at x = 436 and move to x = 586 after the two Disable taps.
			Assert.Equal(new[] { 436f, 436f }, Drawn("menu_check_sign").Select(d => d.Rect.x));
			Tap(600, 130); // AutoSave: Disable
			Tap(600, 190); // Sound: Disable
			UnityHost.Frames(3);
			Assert.Equal(new[] { 586f, 586f }, Drawn("menu_check_sign").Select(d => d.Rect.x));

			// Relaunch starts again on the same data folder, so the stored settings are read back
			// both before and after continuing the game.
			Relaunch();
			Assert.False(Settings.GetBoolValue(Settings.SoundKey));
			Assert.False(Settings.GetBoolValue(Settings.AutoSaveKey));
			ContinueGame();
			OpenSettings();
			Assert.Equal(new[] { 586f, 586f }, Drawn("menu_check_sign").Select(d => d.Rect.x));
		}
	}
}
