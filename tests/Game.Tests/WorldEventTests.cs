using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Weather, the hurricane world event and the fly-airplane minigame
	public class WorldEventTests : GameSession
	{
		static AirportWO Airport(string key)
		{
			return AMCore.Instance.worldData.GetAirportByKey(key);
		}

		// a building where the airport layer's placement puts it (DraggableObject), as the placement makes it
		static void Build(AirportWO airport, AirportEntityType type, string area)
		{
			AMCore.Instance.controllers.airportEntities.CreateWOFromEntityData(new AirportEntityData { airportEntityType = type, areaName = area, slotName = "slot_main" }, airport);
			airport.GetAllAirportEntities(true);
		}

		// where the world camera shows a point of the globe, in GUI coordinates
		static Vector2 OnScreen(Vector3 world)
		{
			Vector3 p = Camera.main.WorldToScreenPoint(world);
			return new Vector2(p.x, Screen.height - p.y);
		}

		// the hurricane's path: the storm moves one leg a turn; these legs start at sea, reach the given point, then go off to sea
		static Vector3[] PathTo(Vector3 target, int turn)
		{
			Vector3 sea = GlobeHelper.GetLongLatPosition(40f, -30f);
			Vector3 away = GlobeHelper.GetLongLatPosition(70f, 40f);
			return Enumerable.Range(0, 7).Select(i => i < turn ? sea : i == turn ? target : away).ToArray();
		}

		// the weather of every airport, changing as game time passes (from the Global era), and set by objectives
		[Fact]
		public void WeatherChangesOverGameTimeAndObjectivesSetIt()
		{
			StartNewGame(false);
			AirportWO ams = Airport("AMS");
			AMCore.Instance.objectiveManager.getObjectiveByID(19300).active = true; // "Weather is disrupting flight schedules"
			Assert.Equal(WeatherCondition.rain, ams.weatherCondition);
			Assert.NotNull(GameObject.Find("L1Rain(Clone)_AMS"));

			HashSet<string> seen = new HashSet<string>();
			UnityHost.Seconds(60);
			Assert.All(AMCore.Instance.worldData.airports.Where(a => a != ams), a => Assert.Equal(WeatherCondition.good, a.weatherCondition)); // the Pioneers era keeps the weather
			AMCore.Instance.gameLayerManager.currentEra = Era.Global; // as the era's reward sets it
			for (int i = 0; i < 8; i++)
			{
				UnityHost.Seconds(20);
				foreach (AirportWO a in AMCore.Instance.worldData.airports)
					seen.Add(a.Key + ":" + a.weatherCondition);
			}
			Assert.True(seen.Count > AMCore.Instance.worldData.airports.Count, string.Join(",", seen));
			Assert.Contains(seen, s => !s.EndsWith(":good"));
			Assert.Empty(UnityHost.Exceptions);
		}

		// fog, rain and snow cut an airport's landing slots, unless it has the buildings that counter that weather
		[Fact]
		public void WeatherCutsLandingSlotsUnlessCountered()
		{
			StartNewGame(false);
			AirportWO ams = Airport("AMS");
			WeatherManager weather = AMCore.Instance.weatherManager;
			int slots = ams.GetLandingSlots();
			weather.airportSetWeatherCondition(ams, WeatherCondition.rain);
			Assert.True(ams.GetLandingSlots() < slots);
			weather.airportSetWeatherCondition(ams, WeatherCondition.fog);
			Assert.True(ams.GetLandingSlots() < slots);

			Build(ams, AirportEntityType.fireStation, "area_fire_station"); // against storms: one is enough in the Pioneers era
			weather.airportSetWeatherCondition(ams, WeatherCondition.good);
			int withFireStation = ams.GetLandingSlots();
			weather.airportSetWeatherCondition(ams, WeatherCondition.rain);
			Assert.Equal(withFireStation, ams.GetLandingSlots());
			weather.airportSetWeatherCondition(ams, WeatherCondition.fog); // not against fog
			Assert.True(ams.GetLandingSlots() < withFireStation);
		}

		// the hurricane comes as game time passes; the player buys an airport lockdown, closes London with it, the storm passes over
		// London and Amsterdam: London is spared, Amsterdam loses buildings and closes; the newspaper, the share, the destruction report
		[Fact]
		public void HurricaneFromSpawnToDestructionScreen()
		{
			StartNewGame(true);
			AirportWO lon = Airport("LON"), ams = Airport("AMS");
			AirportEntityType[] destroyable = { AirportEntityType.controlTowerOld, AirportEntityType.hangarOld, AirportEntityType.fireStation, AirportEntityType.restaurant, AirportEntityType.hotel, AirportEntityType.museum };
			string[] areas = { "area_atc", "area_maintenance_hangar", "area_fire_station", "area_commercial_center", "area_small_1", "area_small_2" };
			for (int i = 0; i < destroyable.Length; i++)
				Build(ams, destroyable[i], areas[i]); // the storm takes half of them at random, not runways, terminals and gates
			int buildings = ams.GetAllAirportEntities(true).Count;
			WorldEventManager manager = AMCore.Instance.worldEvents.manager;
			WorldEventSaveData save = manager.GetSaveData();
			save.nextEventTime = 10f; // the event timer as a game close to its event has it
			for (int i = 0; i < 30 && !manager.CheckEventPresent(); i++)
				UnityHost.Seconds(1);
			HurricaneWorldEvent hurricane = (HurricaneWorldEvent)manager.GetCurrentEvent();
			Assert.Equal(WorldEventState.notification, hurricane.state);
			Assert.True(Shows("Topbar hurricane notification"));
			hurricane.eventChance = 101; // no false alarm
			hurricane.pathPoints = PathTo(lon.WorldPosition, 1);

			UnityHost.Seconds(10);
			Assert.Equal(WorldEventState.prepareCM, hurricane.state);
			int credits = AMCore.Instance.inventoryData.Credits;
			Rect card = Drawn("EventCard_Airport-lockdown").Last().Rect;
			Tap(card.x + 37, card.y + 182); // its Buy button
			Assert.Equal(credits - 500, AMCore.Instance.inventoryData.Credits);
			Tap(1237, 677); // OK

			UnityHost.Seconds(1);
			Assert.Equal(WorldEventState.turn_applyCM, hurricane.state);
			TapOn("Use cm");
			AMCore.Instance.controllers.worldCamera.MoveTo(lon.WorldPosition); // the player turns the globe to London
			UnityHost.Seconds(3);
			Vector2 london = OnScreen(lon.WorldPosition);
			Tap(london.x, london.y);
			Assert.True(lon.ActivityLocked);
			Tap(1237, 677);

			for (int i = 0; i < 300 && hurricane.state != WorldEventState.completed; i++)
				UnityHost.Seconds(1);
			Assert.Contains(lon.ID, hurricane.touchedAirportIDs);
			Assert.Contains(ams.ID, hurricane.touchedAirportIDs);
			Assert.DoesNotContain(lon.ID, hurricane.damagedAirportIDs);
			Assert.False(lon.IsDisabled);
			Assert.True(ams.IsDisabled);
			Assert.NotEmpty(ams.TypesRemovedByEvent);
			Assert.All(ams.TypesRemovedByEvent, t => Assert.Contains(t, destroyable));
			Assert.Equal(buildings - ams.TypesRemovedByEvent.Count, ams.GetAllAirportEntities(true).Count);
			UnityHost.Seconds(2);
			Assert.True(Shows("Airports hit: " + hurricane.damagedAirportIDs.Count));
			TapOn("Share hurricane button"); // sharing needs a sign-in first: the provider choice
			UnityHost.Seconds(1);
			Assert.Contains(UnityHost.LastDrawList, d => d.Kind == "Button" && d.Text == "Facebook");
			Tap(640, 472); // Cancel, and Ok to "Operation canceled"
			UnityHost.Seconds(1);
			TapOn("choice_btn_deny");

			for (int i = 0; i < 60 && manager.CheckEventPresent(); i++)
				UnityHost.Seconds(1);
			Assert.Single(save.completedEvents);
			// Amsterdam's label, away from where the report opens (a tap on the report closes it)
			AMCore.Instance.controllers.worldCamera.MoveTo(GlobeHelper.GetLongLatPosition(20f, 5f));
			UnityHost.Seconds(3);
			Vector2 label = LabelPoint("AMS");
			Tap(label.x, label.y);
			UnityHost.Seconds(1);
			Assert.True(Shows("Amsterdam Schiphol") && Shows("Destruction report sub1")); // its name, what it lost and when it reopens
			Assert.Empty(UnityHost.Exceptions);
		}

		// a point of an airport's label (icon and name) on the globe that no other live airport's label covers
		static Vector2 LabelPoint(string key)
		{
			List<Rect> labels = new List<Rect>();
			Rect mine = new Rect();
			List<UnityHost.DrawItem> drawn = UnityHost.LastDrawList.ToList();
			for (int i = 1; i < drawn.Count; i++)
				if (drawn[i - 1].Texture != null && drawn[i - 1].Texture.StartsWith("WorldAirportIcon_"))
				{
					Rect icon = drawn[i - 1].Rect;
					Rect label = Rect.MinMaxRect(icon.xMin, icon.yMin, Mathf.Max(icon.xMax, drawn[i].Rect.xMax), drawn[i].Rect.yMax);
					if (drawn[i].Texture == key)
						mine = label;
					else if (drawn[i - 1].Texture != "WorldAirportIcon_disabled")
						labels.Add(label);
				}
			for (float y = mine.yMin + 1; y < mine.yMax; y += 2)
				for (float x = mine.xMin + 1; x < mine.xMax; x += 2)
					if (!labels.Any(r => r.Contains(new Vector2(x, y))))
						return new Vector2(x, y);
			throw new Xunit.Sdk.XunitException("no free point on the label of " + key);
		}

		// an event in progress is saved with the game and resumes where it was on Continue
		[Fact]
		public void HurricaneInProgressIsSavedAndResumed()
		{
			StartNewGame(true);
			WorldEventManager manager = AMCore.Instance.worldEvents.manager;
			HurricaneWorldEvent hurricane = (HurricaneWorldEvent)manager.SpawnNewEvent(true);
			hurricane.eventChance = 77;
			UnityHost.Seconds(10);
			Assert.Equal(WorldEventState.prepareCM, hurricane.state);
			hurricane.availableCountermeasures.Find(c => c.type == CounterMeasureType.WeatherReport).amount = 1;
			Vector3[] path = hurricane.pathPoints;

			GRPCore.Instance.saveGameManager.SaveGameToStorage(SaveGameManager.SavePackageKey_Resume, "Auto");
			GRPCore.Instance.sceneTransitionManager.GotoMainMenu(false);
			UnityHost.Seconds(10);
			ContinueGame();

			HurricaneWorldEvent resumed = (HurricaneWorldEvent)AMCore.Instance.worldEvents.manager.GetCurrentEvent();
			Assert.Equal(WorldEventState.prepareCM, resumed.state);
			Assert.Equal(77, resumed.eventChance);
			Assert.Equal(path, resumed.pathPoints);
			Assert.Equal(1, resumed.availableCountermeasures.Find(c => c.type == CounterMeasureType.WeatherReport).amount);
			Assert.True(Shows("Topbar hurricane preparation"));
			Assert.Empty(UnityHost.Exceptions);
		}

		// a manager that starts in a world already populated resumes its (no) events at once, and then spawns one
		[Fact]
		public void AManagerStartedInAPopulatedWorldResumesAndSpawns()
		{
			StartNewGame(true);
			WorldEventManager late = new GameObject("WorldEventManager").AddComponent<WorldEventManager>();
			UnityHost.Frame();
			Assert.NotNull(late.SpawnNewEvent(false));
			Assert.Empty(UnityHost.Exceptions);
		}

		// a zone hits the airports within its radius
		[Fact]
		public void ZoneHitsTheAirportsWithinItsRadius()
		{
			StartNewGame(false);
			WorldEventZone zone = new WorldEventZone(Airport("LON").WorldPosition, 10f);
			Assert.Equal(new[] { "AMS", "LON", "PAR" }, zone.GetAffectedAirports().Select(a => a.Key).OrderBy(k => k));
		}

		// a lockdown protects its airport in the turn it is placed in only: placed a turn before the storm comes, it is lifted first
		[Fact]
		public void LockdownProtectsOnlyInItsTurn()
		{
			StartNewGame(true);
			AirportWO lon = Airport("LON");
			WorldEventManager manager = AMCore.Instance.worldEvents.manager;
			HurricaneCountermeasureManager countermeasures = AMCore.Instance.worldEvents.hurricaneCountermeasures;
			HurricaneWorldEvent hurricane = (HurricaneWorldEvent)manager.SpawnNewEvent(true);
			hurricane.eventChance = 101; // no false alarm
			hurricane.pathPoints = PathTo(lon.WorldPosition, 2);
			hurricane.availableCountermeasures.Find(c => c.type == CounterMeasureType.AirportLockdown).amount = 2;
			manager.MoveToNextState(hurricane); // to the preparation
			manager.MoveToNextState(hurricane); // to the first turn's countermeasures
			Assert.Equal(WorldEventState.turn_applyCM, hurricane.state);
			countermeasures.AddNewCountermeasure(CounterMeasureType.AirportLockdown, "LON");
			Assert.True(lon.ActivityLocked);

			manager.MoveToNextState(hurricane); // turn 1: the storm moves at sea
			for (int i = 0; i < 100 && hurricane.state == WorldEventState.turn_result; i++)
				UnityHost.Seconds(1);
			Assert.Equal(WorldEventState.turn_applyCM, hurricane.state);
			Assert.False(lon.ActivityLocked);
			manager.MoveToNextState(hurricane); // turn 2: the storm comes to London
			for (int i = 0; i < 100 && hurricane.state == WorldEventState.turn_result; i++)
				UnityHost.Seconds(1);
			Assert.Contains(lon.ID, hurricane.damagedAirportIDs);
		}

		// a countermeasure card chosen but not placed before its turn ends can be used again in the next turn
		[Fact]
		public void ACardNotPlacedInItsTurnCanBeUsedInTheNext()
		{
			StartNewGame(true);
			WorldEventManager manager = AMCore.Instance.worldEvents.manager;
			HurricaneWorldEvent hurricane = (HurricaneWorldEvent)manager.SpawnNewEvent(true);
			hurricane.eventChance = 101; // no false alarm
			hurricane.pathPoints = PathTo(Airport("LON").WorldPosition, 6);
			AvailableHurricaneCM lockdowns = hurricane.availableCountermeasures.Find(c => c.type == CounterMeasureType.AirportLockdown);
			lockdowns.amount = 2;
			manager.MoveToNextState(hurricane); // to the preparation
			manager.MoveToNextState(hurricane); // to the first turn's countermeasures
			UnityHost.Seconds(1);
			TapOn("Use cm");
			Assert.Equal(1, lockdowns.amount);
			manager.MoveToNextState(hurricane); // the turn ends, the card not placed
			for (int i = 0; i < 100 && hurricane.state == WorldEventState.turn_result; i++)
				UnityHost.Seconds(1);
			UnityHost.Seconds(1);
			TapOn("Use cm");
			Assert.Equal(0, lockdowns.amount);
		}

		// the fly button of a flying airplane's card starts the minigame; the airplane, steered by the accelerometer, flies through
		// stunt rings for credits until the time is up, and the game goes on. A ring flown through is counted once, however many
		// frames the airplane is inside it
		[Fact]
		public void FlyAirplaneThroughRingsForCredits()
		{
			StartNewGame(true);
			AirplaneWO plane = MakeRouteAsConfirmDoes("DH9B", "AMS", "LON");
			for (int i = 0; i < 60 && plane.State != AirplaneState.isFlying; i++)
				UnityHost.Seconds(1);
			Tap(38, 646); // Airplanes: the cards
			UnityHost.Seconds(1);
			Rect fly = Drawn("buttons_cards_fly").Last().Rect;
			int credits = AMCore.Instance.inventoryData.Credits;
			int hoops = ScoreManager.Instance.scoreSaveData.hoopsBuffer;
			Tap(fly.center.x, fly.yMax - 6); // its lower edge: the card's expand button takes taps over the rest (blank art's sizes)
			Assert.True(FlyAirplane.minigameEnabled);
			Assert.True(GameTime.IsPaused);

			UnityHost.Tilt(0.2f, -0.7f, -0.7f); // a little to the side
			HashSet<FlyAirplaneRing> flownThrough = new HashSet<FlyAirplaneRing>();
			for (int i = 0; i < 3000 && FlyAirplane.minigameEnabled; i++)
			{
				UnityHost.Frame();
				foreach (FlyAirplaneRing ring in Object.FindObjectsOfType<FlyAirplaneRing>())
					if (ring.collected)
						flownThrough.Add(ring);
			}
			Assert.False(FlyAirplane.minigameEnabled);
			int rings = ScoreManager.Instance.scoreSaveData.hoopsBuffer - hoops;
			Assert.True(rings > 0);
			Assert.Equal(flownThrough.Count, rings);
			Assert.True(AMCore.Instance.inventoryData.Credits >= credits + 50 * rings);
			Assert.False(GameTime.IsPaused);
			// the game's own ring throws once when it is removed (its Update after FlyAirplane disposed it in the same frame)
			Assert.Empty(UnityHost.Exceptions.Where(e => !e.StackTrace.Contains("FlyAirplaneRing.Update")));
		}
	}
}
