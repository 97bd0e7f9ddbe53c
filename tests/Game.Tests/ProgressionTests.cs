/*
 * Each test starts a game with StartNewGame, story mode when the argument is false and advanced
 * mode when true, then plays it through the GameSession helpers. Tap and TapOn press a screen
 * point or a drawn label, UnityHost.Seconds lets game time run, and Shows and Drawn check what the
 * last frame drew. Objective state is read through the AMCore and GRPCore singletons between these
 * steps. Most tests end by asserting that no exception was logged while the game ran.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// progression: the objectives checked every 2 s tick off on the checklist, a completed one gives its reward and opens the
	// next; the timeline, the story/advanced switch, the advisors with their tips and help arrows; the rules of the conditions,
	// the rewards, bankruptcy and buying years in advanced mode
	public class ProgressionTests : GameSession
	{
		/// <summary>
		/// Read through AMCore.Instance at each use, so every test sees the manager of the game it
		/// started and not one kept from an earlier session.
		/// </summary>
		static ObjectiveManager Objectives { get { return AMCore.Instance.objectiveManager; } }

		// the advisor button of the checklist, then the tip it opens (closed by tapping it once it has been read)
		static string ReadAdvisor(string button)
		{
			TapOn(button);
			UnityHost.Seconds(2);
			// FirstOrDefault gives null when no matching tip was drawn, so the Assert.NotNull
			// below fails the test with a clear message instead of a null reference.
			UnityHost.DrawItem tip = Drawn("Did you know?").FirstOrDefault(d => d.Texture.StartsWith("flattendTexture_"));
			Assert.NotNull(tip);
			// The tap lands 20 across and 200 down inside the tip's rectangle, and the 3 seconds
			// after it let the tip close before the next step.
			Tap(tip.Rect.x + 20, tip.Rect.y + 200);
			UnityHost.Seconds(3);
			return tip.Texture;
		}

		// the timeline animates the unlock until a tap, then offers Close
		static void CloseTimeline()
		{
			// Three seconds let the unlock animation start; the tap in mid-screen stops it, and
			// Close is only offered some seconds later.
			UnityHost.Seconds(3);
			Tap(640, 300);
			UnityHost.Seconds(5);
			TapOn("Close");
			UnityHost.Seconds(1);
		}

		// the game's own skip key ('.' in HudManager completes the current objective's conditions); the auto-check marks it
		// done, the checklist's "Show on timeline" collects it and opens the next
		static void SkipObjective()
		{
			// The key is only handed to the game by PlayInput, and the 3 seconds that follow cover
			// at least one pass of the 2-second check, so the objective is already marked done
			// when "Show on timeline" is tapped.
			UnityHost.Key(KeyCode.Period);
			UnityHost.PlayInput();
			UnityHost.Seconds(3);
			TapOn("Show on timeline");
			CloseTimeline();
		}

		static void OpenSettingsAndTap(string button)
		{
			// The settings button at the top right; the same point is tapped directly later to
			// reopen the menu.
			Tap(1275, 70);
			UnityHost.Seconds(1);
			TapOn(button);
			UnityHost.Seconds(2);
		}

		[Fact]
		public void FirstObjectivesTickOffThenGiveTheirRewardAndOpenTheNext()
		{
			StartNewGame(false);
			Assert.True(Shows("Welcome to Aviation Empire! Meet your advisors."));
			Assert.True(Shows("See what the airport advisor has to say"));
			ReadAdvisor("advisor_hud_build");
			// Of the two advisors to read, one is done: 1 of 2 conditions shows 50%.
			Assert.True(Shows("50%"));
			Assert.True(Shows("check_vink"));
			ReadAdvisor("advisor_hud_plane");
			Assert.True(Shows("Objective complete!"));
			Assert.True(Shows("100%"));

			TapOn("Show on timeline");
			CloseTimeline();
			// The finished objective is collected only once the timeline has been closed.
			Assert.Equal(19191, Objectives.getCurrentObjective().ID);
			Tap(500, 20); // the objective bar opens the checklist again
			UnityHost.Seconds(1);
			Assert.True(Shows("Learn about the interface from the advisors"));
			ReadAdvisor("advisor_hud_build");
			ReadAdvisor("advisor_hud_plane");
			int credits = AMCore.Instance.inventoryData.Credits;
			TapOn("Get reward");
			UnityHost.Seconds(1);
			// The reward of this objective is 20000 credits, counted from the credits just before
			// the tap.
			Assert.Equal(credits + 20000, AMCore.Instance.inventoryData.Credits);
			Assert.Equal(19200, Objectives.getCurrentObjective().ID);
			Assert.True(Shows("Learn about buying and using airplanes"));
			Assert.True(Shows("1920"));
			Assert.True(Shows("Create a flight from London to Amsterdam"));
			Assert.Empty(UnityHost.Exceptions);
		}

		[Fact]
		public void TimelineFromTheSettingsCollectsTheObjectiveAndAnimatesItsUnlock()
		{
			StartNewGame(false);
			UnityHost.Key(KeyCode.Period);
			UnityHost.PlayInput();
			UnityHost.Seconds(3);
			OpenSettingsAndTap("Timeline");
			UnityHost.Seconds(2);
			TimelineScreen timeline = AMCore.Instance.hudManager.timelineScreen;
			Assert.True(timeline.visible);
			// While the unlock animates, the timeline is both visible and locked.
			Assert.True(timeline.locked);
			Assert.True(Shows("start_lightbeams"));
			Assert.True(Shows("12 September 1919 Queen Wilhelmina awards RALTAVEL"));
			Assert.Equal(19191, Objectives.getCurrentObjective().ID);

			CloseTimeline();
			Assert.False(timeline.visible);
			// Closing the timeline marks the collected objective as unlocked in it and leaves the
			// game running.
			Assert.True(Objectives.getObjectiveByID(19190).unlockedInTimeline);
			Assert.False(GameTime.IsPaused);
			Assert.Empty(UnityHost.Exceptions);
		}

		[Fact]
		public void SwitchToAdvancedIsRefusedInThePioneersEraAndMadeAfterIt()
		{
			StartNewGame(false);
			OpenSettingsAndTap("Switch mode");
			Assert.True(Shows("You can switch to Advanced mode once your airline has left the Pioneers era."));
			TapOn("Ok");
			// The refusal leaves the game in story mode.
			Assert.False(Objectives.freeToPlay);

			// the reward of 1936 opens the Global era and its buildings
			int buildings = TechtreeManager.Instance.getBuildings().Count;
			// Grants the reward directly, without playing up to that objective.
			RewardManager.Instance.unlockCurrentRewards(Objectives.getObjectiveByID(19360).rewardData);
			Assert.Equal(Era.Global, AMCore.Instance.gameLayerManager.currentEra);
			Assert.True(TechtreeManager.Instance.getBuildings().Count > buildings);

			OpenSettingsAndTap("Switch mode");
			Assert.True(Shows("Switch to Advanced mode?"));
			TapOn("Advanced mode");
			UnityHost.Seconds(1);
			Assert.True(Objectives.freeToPlay);
			Assert.True(Shows("You are now playing in Advanced mode."));
			Assert.True(Shows("Pay dividends"));
			Assert.True(Shows("Unlock the next year for 0 credits"));
			TapOn("Ok");
			Tap(1275, 70);
			UnityHost.Seconds(1);
			// In advanced mode the settings menu no longer offers the mode switch.
			Assert.False(Shows("Switch mode"));
			Assert.Empty(UnityHost.Exceptions);
		}

		[Fact]
		public void AdvisorTipsPauseTheGameAndHelpArrowsPointAtTheAdvisor()
		{
			StartNewGame(false);
			Assert.True(Shows("advisor_uitroepteken"));
			TapOn("advisor_hud_build");
			UnityHost.Seconds(2);
			Assert.True(Shows("Did you know?_Hi and welcome to"));
			// An open tip pauses game time until it is closed.
			Assert.True(GameTime.IsPaused);
			UnityHost.DrawItem tip = Drawn("Did you know?").First();
			Tap(tip.Rect.x + 20, tip.Rect.y + 200);
			UnityHost.Seconds(3);
			Assert.False(Shows("Did you know?"));
			Assert.False(GameTime.IsPaused);
			Assert.True(Objectives.getCurrentObjective().subobjectives[0].done);

			UnityHost.Key(KeyCode.Period);
			UnityHost.PlayInput();
			UnityHost.Seconds(3);
			TapOn("Show on timeline");
			CloseTimeline();
			Tap(500, 20);
			UnityHost.Seconds(1);
			HelpArrow arrow = AMCore.Instance.hudManager.currentArrow;
			// The arrow points at the first advisor and moves on to the second once the first has
			// been read.
			Assert.Equal("advisorButton1", arrow.targetLabel());
			Assert.True(Shows("help_arrow"));
			ReadAdvisor("advisor_hud_build");
			Assert.Equal("advisorButton2", AMCore.Instance.hudManager.currentArrow.targetLabel());
			Assert.True(Shows("help_arrow"));
			Assert.Empty(UnityHost.Exceptions);
		}

		[Fact]
		public void AnObjectiveIsCompleteOnlyWhenAllItsConditionsAreMet()
		{
			StartNewGame(false);
			SkipObjective();
			SkipObjective();
			Objective objective = Objectives.getCurrentObjective();
			Assert.Equal(19200, objective.ID);
			UnityHost.Seconds(3);
			// A new objective shows 0% even after a check has run.
			Assert.Equal(0, objective.percentageDone);

			MakeRouteAsConfirmDoes("DH9B", "AMS", "LON");
			UnityHost.Seconds(3);
			// The route meets only the second of its two conditions, so the objective stays at 50%
			// and is not complete.
			Assert.True(objective.subobjectives[1].done);
			Assert.False(objective.done);
			Assert.True(Shows("50%"));
			Assert.False(Shows("Objective complete!"));

			AMCore.Instance.store.manager.Buy("DH9B");
			UnityHost.Seconds(3);
			Assert.True(objective.done);
			Assert.True(Shows("Objective complete!"));
			Assert.Empty(UnityHost.Exceptions);
		}

		// a building objective counts the buildings it names: a service centre in Amsterdam, flight simulators anywhere
		[Fact]
		public void ABuildingObjectiveCountsTheBuildingsItNames()
		{
			StartNewGame(false);
			AirportWO amsterdam = ObjectiveHelper.GetAirport("AMS", true);
			// Creates the entity at Amsterdam first and sets its type afterwards.
			void Build(AirportEntityType type, int count)
			{
				for (int i = 0; i < count; i++)
					AMCore.Instance.controllers.airportEntities.CreateNewAirportEntityWO(amsterdam).myData.airportEntityType = type;
			}
			float Achieved(int objectiveID)
			{
				SubObjective sub = Objectives.getObjectiveByID(objectiveID).subobjectives[0];
				// Asks the interpreter directly about the first condition only, so no game time
				// has to pass.
				return ObjectiveInterpreter.objectiveAchieved(sub.objective, sub.objectiveParams);
			}

			Build(AirportEntityType.serviceCenter, 1);
			Build(AirportEntityType.securityCenterMedicalStation, 5);
			// One service centre fully meets 19530, while five medical stations add nothing to
			// 19910.
			Assert.Equal(1f, Achieved(19530)); // the service centre
			Assert.Equal(0f, Achieved(19910)); // the flight simulators

			Build(AirportEntityType.crewCenterFlightSim, 5);
			Assert.Equal(1f, Achieved(19910));
		}

		[Fact]
		public void ARewardIsGrantedOnce()
		{
			StartNewGame(false);
			SkipObjective();
			// Completes the next objective's conditions without collecting them, so the Get reward
			// button pays the 20000.
			UnityHost.Key(KeyCode.Period);
			UnityHost.PlayInput();
			UnityHost.Seconds(3);
			int credits = AMCore.Instance.inventoryData.Credits;
			TapOn("Get reward");
			UnityHost.Seconds(3);
			Assert.Equal(credits + 20000, AMCore.Instance.inventoryData.Credits);

			// the timeline collects a completed objective too: the one just collected pays nothing more
			AMCore.Instance.hudManager.switchToTimeline();
			CloseTimeline();
			UnityHost.Seconds(4);
			Assert.Equal(credits + 20000, AMCore.Instance.inventoryData.Credits);
			Assert.Equal(19200, Objectives.getCurrentObjective().ID);
		}

		[Fact]
		public void DebtBeyondAQuarterOfTheFleetsSaleValueStartsTheBankruptcyObjective()
		{
			StartNewGame(false);
			InventoryData inventory = AMCore.Instance.inventoryData;
			inventory.AddAirplane("DH9B"); // sells for 500: a debt up to 125 is carried
			// Sets the credits to exactly -100, inside the 125 the fleet carries.
			inventory.changeCredits(-inventory.Credits - 100);
			Assert.False(Objectives.objectiveContent.bankruptcy.active);

			// Now at -200, the debt is past 125 and the bankruptcy objective becomes the current
			// one.
			inventory.changeCredits(-100);
			Assert.True(Objectives.objectiveContent.bankruptcy.active);
			Assert.Same(Objectives.objectiveContent.bankruptcy, Objectives.getCurrentObjective());
			Assert.Equal(new[] { 19190 }, Objectives.objectiveContent.bankruptcy.unlocksObjective);

			// Back at +100 the bankruptcy ends and the objective it unlocks becomes current again.
			inventory.changeCredits(300);
			Assert.False(Objectives.objectiveContent.bankruptcy.active);
			Assert.Equal(19190, Objectives.getCurrentObjective().ID);
		}

		[Fact]
		public void AdvancedModeBuysTheNextYearOnlyWithEnoughCredits()
		{
			StartNewGame(true);
			TapOn("Unlock the next year for 0 credits");
			UnityHost.Seconds(1);
			Assert.Equal(19191, Objectives.getCurrentObjective().ID);

			InventoryData inventory = AMCore.Instance.inventoryData;
			// Sets the credits to exactly 1000, below the 1919 the next year costs.
			inventory.changeCredits(1000 - inventory.Credits);
			Tap(500, 20); // the checklist closed when the credits fell short; the objective bar opens it
			UnityHost.Seconds(1);
			Assert.True(Shows("Unlock the next year for 1919 credits"));
			// The gray button refuses the purchase: the credits stay at 1000 and the objective
			// does not change.
			TapOn("btn_default_bg_gray_360");
			UnityHost.Seconds(1);
			Assert.Equal(1000, inventory.Credits);
			Assert.Equal(19191, Objectives.getCurrentObjective().ID);

			inventory.changeCredits(1000);
			UnityHost.Seconds(1);
			TapOn("btn_default_bg_360");
			UnityHost.Seconds(1);
			// 1000 + 1000 = 2000 credits, of which 1919 are paid, leaving 81.
			Assert.Equal(2000 - 1919, inventory.Credits);
			Assert.Equal(19200, Objectives.getCurrentObjective().ID);
		}
	}
}
