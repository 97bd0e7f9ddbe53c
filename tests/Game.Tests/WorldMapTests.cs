/*
 * Drives the running game with simulated taps, drags and pinches, then checks world-map behaviour
 * by reading state through AMCore.Instance. Each WorldMapTests case starts a session with
 * StartNewGame and often adds a DH9B to the inventory. It then builds a route, either through the
 * wizard or with MakeRouteAsConfirmDoes. After that it advances frames or seconds, sometimes in
 * bounded polling loops that never fail by themselves, and leaves failure to the asserts after
 * them. The helpers turn world positions into top-left GUI points and keep taps from being
 * swallowed by the HUD hover check. TicketIncomeTests calls the ticket and fuel calculation
 * directly on world objects, with no input at all.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The world map: navigate and select on the globe, cards, route wizard, inspect and delete a route,
	// passenger booster, the simulation over game time, game speed; and the route legality the wizard rests on
	public class WorldMapTests : GameSession
	{
		/// <summary>
		/// Looks up the airport world object by its key, such as "AMS" or "LON", from the world
		/// data.
		/// </summary>
		static AirportWO Airport(string key) { return AMCore.Instance.worldData.airports.Find(a => a.Key == key); }
		static HudManager Hud { get { return AMCore.Instance.hudManager; } }

		// the GUI point (top left origin) where the camera sees this world position
		static Vector2 OnScreen(Vector3 world)
		{
			// WorldToScreenPoint gives pixels with a bottom-left origin, and its depth in z is
			// dropped here.
			Vector3 s = Camera.main.WorldToScreenPoint(world);
			// Flips y into GUI space. With a 720-pixel screen, a screen y of 100 becomes a GUI y
			// of 620.
			return new Vector2(s.x, Screen.height - s.y);
		}

		// a tap on the globe. WorldInputManager reads HudManager.isMouseOver in Update, before this frame's OnGUI: a press
		// right after the pointer was over the HUD goes nowhere, so the pointer comes to the point first (that press only moves it)
		static void TapGlobe(Vector2 p)
		{
			if (HudManager.isMouseOver)
				Tap(p.x, p.y);
			// This is the tap that acts. When the pointer was already off the HUD, it is the only
			// tap.
			Tap(p.x, p.y);
		}

		// a tap on an airport's icon (drawn above the airport's point, its code below it)
		static void TapAirport(string key)
		{
			// In GUI space y grows downward, so subtracting 24 moves the tap up onto the icon and
			// away from the code label below the point.
			TapGlobe(OnScreen(Airport(key).WorldPosition) - new Vector2(0f, 24f));
		}

		static void TapOn(Element2D element)
		{
			// Taps the element's centre. An element at (100, 200) that is 40 by 20 gets tapped at
			// (120, 210).
			Tap(element.screenCoordinates.x + element.width / 2f, element.screenCoordinates.y + element.height / 2f);
		}

		/// <summary>
		/// Queues a pinch, plays the input, then waits a second for the camera to settle. The tests
		/// that need close-up detail call it three times with 300.
		/// </summary>
		static void ZoomIn(float pinch)
		{
			UnityHost.Pinch(pinch);
			UnityHost.PlayInput();
			UnityHost.Seconds(1);
		}

		static T Private<T>(object target, string field)
		{
			// Reads a non-public instance field by reflection. An unknown name makes GetField
			// return null and the call throw, and a wrong T fails the cast.
			return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
		}

		[Fact]
		public void DragAndPinchMoveTheGlobeAndTapsSelectAirportsOpenTheStoreOrZoomIn()
		{
			StartNewGame(false);
			Transform camera = Camera.main.transform;
			// London lies west of Amsterdam, so a smaller x confirms the globe's orientation
			// before the drag is judged.
			Assert.True(OnScreen(Airport("LON").WorldPosition).x < OnScreen(Airport("AMS").WorldPosition).x); // east is right

			float amsX = OnScreen(Airport("AMS").WorldPosition).x;
			// Same guard as TapGlobe, so the drag's press is not lost to the HUD.
			if (HudManager.isMouseOver)
				Tap(660f, 420f);
			// Drags 20 pixels to the left. After three seconds Amsterdam must have moved more than
			// 20 pixels left.
			UnityHost.Drag(660f, 420f, 640f, 420f);
			UnityHost.PlayInput();
			UnityHost.Seconds(3);
			Assert.True(OnScreen(Airport("AMS").WorldPosition).x < amsX - 20f); // the globe turned with the finger
			// The magnitude is the camera's distance from the world origin. This test treats the
			// origin as the globe's centre, as the angle check below also does.
			float distance = camera.position.magnitude;
			ZoomIn(100f);
			Assert.True(camera.position.magnitude < distance - 10f);

			TapAirport("PAR");
			UnityHost.Seconds(3);
			Assert.True(Airport("PAR").myComponent.isSelected);
			// When the camera looks at the centre from above Paris, -forward points along Paris's
			// position vector, and the test allows up to 10 degrees between them.
			Assert.True(Vector3.Angle(-camera.forward, Airport("PAR").WorldPosition) < 10f); // the camera flew there
			// A second tap on the selected airport opens the store here. That is why the store
			// popup and the inventory bar are closed before Amsterdam is tapped.
			TapAirport("PAR");
			UnityHost.Frames(10);
			Assert.True(Hud.storePopup.isOpen);
			Assert.True(Shows("Buy for credits"));
			Hud.storePopup.Close();
			Hud.inventoryBar.Close();
			UnityHost.Seconds(1);

			TapAirport("AMS");
			UnityHost.Seconds(3);
			Assert.True(Airport("AMS").myComponent.isSelected);
			Assert.True(AMCore.Instance.visualizers.airportHighlighter.transform.Find("AMS").gameObject.activeSelf);
			Assert.True(Shows("Amsterdam (AMS)")); // its card
			// A second tap on the selected Amsterdam switches to the airport layer. Six seconds
			// leave time for that transition.
			TapAirport("AMS");
			UnityHost.Seconds(6);
			Assert.Equal(GameLayerType.airport, AMCore.Instance.gameLayerManager.currentGameLayer);
			Assert.True(Shows("Amsterdam Schiphol"));
		}

		[Fact]
		public void ATapOnAFlyingPlaneSelectsItAndTheCameraFollowsIt()
		{
			StartNewGame(true);
			AMCore.Instance.inventoryData.AddAirplane("DH9B");
			AirplaneWO airplane = MakeRouteThroughTheWizard("DH9B", "AMS", "LON");
			TapAirport("AMS");
			UnityHost.Seconds(3);
			ZoomIn(300f);
			ZoomIn(300f);
			ZoomIn(300f);
			// Polls for at most 300 × 15 = 4500 frames, until the plane is flying and past 45% of
			// its leg, so the tap lands mid-flight.
			for (int i = 0; i < 300 && !(airplane.State == AirplaneState.isFlying && airplane.StatePosition > 0.45f); i++)
				UnityHost.Frames(15);
			TapGlobe(OnScreen(airplane.myComponent.transform.position));
			UnityHost.Seconds(3);
			Assert.True(airplane.myComponent.isSelected);
			Assert.Equal(WorldCameraController.CameraState.followTransform, AMCore.Instance.controllers.worldCamera.camState);
			Assert.True(Hud.flightChart.visible);
			// Records the angle between camera and plane, then requires it three seconds later to
			// be no larger than before (or 2 degrees) plus 1. A starting angle of 0.5 allows 3
			// degrees.
			float angle = Vector3.Angle(Camera.main.transform.position, airplane.myComponent.transform.position);
			UnityHost.Seconds(3);
			Assert.True(Vector3.Angle(Camera.main.transform.position, airplane.myComponent.transform.position) < Mathf.Max(angle, 2f) + 1f);
		}

		[Fact]
		public void CardsFromTheHudButtonsExpandAndCollapseAndTheirSlidersSetPriorityAndTicketPrice()
		{
			StartNewGame(true);
			AMCore.Instance.inventoryData.AddAirplane("DH9B");
			AirplaneWO airplane = MakeRouteThroughTheWizard("DH9B", "AMS", "LON");
			Hud.inventoryBar.Close();
			UnityHost.Seconds(1);

			// HUD buttons are hit at fixed pixel coordinates, so these taps depend on the screen
			// size the host uses.
			Tap(38, 574); // Airports
			UnityHost.Seconds(1);
			Assert.True(Shows("Amsterdam (AMS)") && Shows("London (LON)"));
			// Cards are matched to their data by reference to the source object.
			Card card = Hud.cardManager.cards.Find(c => c.sourceDataObject == Airport("AMS"));
			TapOn(card.expandButton);
			UnityHost.Seconds(1);
			Assert.Equal(CardMode.expanded, card.cardMode);
			Assert.True(Shows("The airport of Amsterdam."));
			TapOn(card.expandButton);
			UnityHost.Seconds(1);
			Assert.Equal(CardMode.collapsed, card.cardMode);

			Tap(38, 646); // Airplanes
			UnityHost.Seconds(1);
			card = Hud.cardManager.cards.Find(c => c.sourceDataObject == airplane);
			TapOn(card.expandButton);
			UnityHost.Seconds(1);
			// A new plane starts with fixed-time boarding, and the "Continue boarding" button
			// switches it to wait for full capacity.
			Assert.Equal(AirplaneBordingPriority.fixedTime, airplane.BordingPriority);
			TapOn("Continue boarding");
			UnityHost.Frames(5);
			Assert.Equal(AirplaneBordingPriority.maxCapacity, airplane.BordingPriority);

			// the gate card of Amsterdam's route, as a tap on its waiting passengers (shown when zoomed in) opens it
			ZoomIn(300f);
			ZoomIn(300f);
			ZoomIn(300f);
			// The gate belongs to Amsterdam's connection toward London.
			GateWO gate = Airport("AMS").Connections.Find(c => c.DestinationKey == "LON").Gate;
			AMCore.Instance.visualizers.passengerBooster.SelectGate(gate);
			UnityHost.Seconds(1);
			Assert.True(Shows("Price: Normal price"));
			// One step up from the normal price gives expensive.
			TapOn("slider_button_up_+");
			UnityHost.Frames(5);
			Assert.Equal(TicketPriceIndicator.expensive, gate.Connection.priceIndicator);
			Assert.True(Shows("Price: Expensive"));
			TapGlobe(new Vector2(1000f, 400f)); // elsewhere: the gate is let go, its card closes
			UnityHost.Seconds(1);
			Assert.False(CardManager.selectedPassengerVisualiser);
		}

		// the airplane card rates the last flight on its income against its costs together (fuel, maintenance, penalties)
		[Fact]
		public void TheAirplaneCardRatesAFlightWhoseCostsEatItsIncomeAsCostly()
		{
			StartNewGame(true);
			AirplaneWO airplane = MakeRouteAsConfirmDoes("DH9B", "AMS", "LON");
			// Income of 500 against costs of 400 + 300 + 100 = 800 leaves a loss, which must show
			// the costly icon.
			AMCore.Instance.historyManager.historyData.currentFlights.Add(new FlightData {
				airplaneId = airplane.ID, income = 500, fuelCost = 400, maintenanceCost = 300, penaltyCost = 100 });
			Tap(38, 646); // Airplanes
			UnityHost.Frames(20);
			Assert.True(Shows("moneyMakerIcons_costly"));
		}

		[Fact]
		public void TheRouteWizardRefusesAnUnownedAirportCancelsWithoutChangeAndConfirmsTheRouteWithThePlane()
		{
			StartNewGame(true);
			AMCore.Instance.inventoryData.AddAirplane("DH9B");
			Hud.inventoryBar.Open(InventoryBar.InventoryContentType.Airplanes);
			UnityHost.Seconds(1);
			// Using the airplane from the inventory opens the route wizard, and game time is
			// paused while it is open.
			TapOn("inv_use_btn_blauw");
			UnityHost.Seconds(2);
			Assert.True(AMCore.Instance.routeWizard.isEnabled);
			Assert.True(GameTime.IsPaused);

			TapAirport("AMS");
			// Paris is not among the owned airports, so the wizard shows the refusal instead of
			// adding it.
			TapAirport("PAR");
			UnityHost.Frames(5);
			Assert.True(Shows("Do not own airport"));
			// After Cancel the world must be unchanged: no connection, no plane, and the DH9B
			// still in the inventory.
			Tap(60, 75); // Cancel
			UnityHost.Seconds(2);
			Assert.False(AMCore.Instance.routeWizard.isEnabled);
			Assert.False(GameTime.IsPaused);
			Assert.Empty(Airport("AMS").Connections);
			Assert.Empty(AMCore.Instance.worldData.airplanes);
			Assert.Contains("DH9B", AMCore.Instance.inventoryData.Airplanes);

			UnityHost.Seconds(1);
			TapOn("inv_use_btn_blauw");
			UnityHost.Seconds(2);
			TapAirport("AMS");
			TapAirport("LON");
			UnityHost.Frames(5);
			// Confirm links both airports in both directions and places the plane with its stops
			// in the order tapped. It also takes the plane out of the inventory.
			Tap(140, 75); // Confirm
			UnityHost.Seconds(1);
			Assert.Contains("LON", Airport("AMS").GetDestinationKeys());
			Assert.Contains("AMS", Airport("LON").GetDestinationKeys());
			AirplaneWO airplane = Assert.Single(AMCore.Instance.worldData.airplanes);
			Assert.Equal(new[] { "AMS", "LON" }, airplane.DestinationKeys);
			Assert.DoesNotContain("DH9B", AMCore.Instance.inventoryData.Airplanes);
		}

		[Fact]
		public void ATapOnARouteSelectsItsBridgeAndDeleteConfirmRemovesTheConnections()
		{
			StartNewGame(true);
			// Copenhagen is made owned so that the wizard accepts it.
			AMCore.Instance.inventoryData.AddAirport(Airport("CPH"));
			AMCore.Instance.inventoryData.AddAirplane("DH9B");
			AirplaneWO airplane = MakeRouteThroughTheWizard("DH9B", "AMS", "CPH");
			Hud.inventoryBar.Close();
			PassengerConnectionVisualizer connections = AMCore.Instance.visualizers.passengerConnections;
			// The same arguments are used at the end to show that the bridge no longer exists.
			PassengerBridge bridge = connections.GetBridge("AMS", "CPH", false, false);
			AMCore.Instance.controllers.worldCamera.MoveTo((Airport("AMS").WorldPosition + Airport("CPH").WorldPosition) / 2f);
			UnityHost.Seconds(3);
			ZoomIn(270f);

			// The middle line point lies on the drawn route, away from both airports. With 21
			// points that is index 10.
			TapGlobe(OnScreen(bridge.linePoints[bridge.linePoints.Length / 2]));
			UnityHost.Frames(10);
			Assert.Same(bridge, connections.selectedBridge);
			Assert.True(Shows("AMS_CPH_Delete")); // its balloon
			// The balloon's delete area and its confirm area are private rects, read by reflection
			// and tapped at their centres.
			TapGlobe(Private<Rect>(connections, "tapDeleteRect").center);
			UnityHost.Frames(10);
			Assert.True(Shows("Delete connections"));
			TapGlobe(Private<Rect>(connections, "tapDeleteConfirmRect").center);
			UnityHost.Seconds(1);
			Assert.DoesNotContain("CPH", Airport("AMS").GetDestinationKeys());
			Assert.DoesNotContain("AMS", Airport("CPH").GetDestinationKeys());
			// Deleting the route also removes the plane that flew it.
			Assert.DoesNotContain(airplane, AMCore.Instance.worldData.airplanes);
			Assert.Null(connections.GetBridge("AMS", "CPH", false, false));
		}

		[Fact]
		public void ABoosterAtAGateCostsItsPricePerWaitingPassengerAndIsRefusedWhileItReplenishes()
		{
			StartNewGame(true);
			AMCore.Instance.inventoryData.AddAirplane("DH9B");
			AirplaneWO airplane = MakeRouteThroughTheWizard("DH9B", "AMS", "LON");
			Hud.inventoryBar.Close();
			GateWO gate = Airport("AMS").Connections.Find(c => c.DestinationKey == "LON").Gate;
			// Waits for passengers at the gate while the plane is away from Amsterdam, so they are
			// not boarded before the booster is used.
			for (int i = 0; i < 300 && (gate.gatePassengers.GetList().Count == 0 || airplane.CurrentAirportKey == "AMS"); i++)
				UnityHost.Frames(15);
			TapAirport("AMS");
			UnityHost.Seconds(3);
			ZoomIn(300f);
			ZoomIn(300f);
			ZoomIn(300f);

			// near the passengers waiting at Amsterdam's gate, off the route (the airport and the plane are taken first)
			PassengerBridge bridge = AMCore.Instance.visualizers.passengerConnections.GetBridge("AMS", "LON", false, false);
			// The bridge may store Amsterdam as either end, so the platform is picked by
			// airportKeyA.
			Vector2 platform = OnScreen(bridge.airportKeyA == "AMS" ? bridge.platformPosA : bridge.platformPosB);
			// Rotating the route's direction by 90 degrees as (-y, x) gives an offset across the
			// route. A route direction of (1, 0) moves the tap 40 pixels down in GUI space.
			Vector2 route = (OnScreen(Airport("LON").WorldPosition) - OnScreen(Airport("AMS").WorldPosition)).normalized;
			TapGlobe(platform + new Vector2(-route.y, route.x) * 40f);
			UnityHost.Seconds(1);
			PassengerBoosterVisualizer booster = AMCore.Instance.visualizers.passengerBooster;
			Assert.True(booster.isActive && gate.isSelectedForBoost);

			booster.UpdatePriceTextures(); // as it does every 90 frames
			// A snapshot list, because the gate's list changes once the passengers leave.
			List<PassengerWO> waiting = gate.gatePassengers.GetList().ToList();
			int price = Private<int>(booster, "currentSleepPrice");
			// The price is the waiting count times the per-unit price, truncated by the int cast.
			// For example, 7 passengers at 2.5 gives 17.5, which becomes 17.
			Assert.Equal((int)(waiting.Count * AMCore.Instance.settings.financial.BoosterPricePerUnit_Sleep), price);
			Assert.True(price > 0);
			// the booster's charges (the plane's tickets and fuel, which may come in meanwhile, are of other kinds)
			List<int> charges = new List<int>();
			// Only generic credit changes are collected, so ticket and fuel changes during the
			// wait don't count.
			AMCore.Instance.inventoryData.OnCreditsChanged += (sender, value, type) => { if (type == ChangeCreditsType.generic) charges.Add(value); };
			TapGlobe(booster.btnSleepRect.center);
			// Checked before any time passes, so the single charge of minus the price has to
			// happen within the tap itself.
			Assert.Equal(new[] { -price }, charges);
			UnityHost.Seconds(2);
			Assert.All(waiting, p => Assert.True(p.State == PassengerState.isLeaving || p.isDisposed));

			charges.Clear();
			// A second tap while the booster replenishes must charge nothing.
			TapGlobe(booster.btnSleepRect.center);
			Assert.Empty(charges);
			TapGlobe(new Vector2(1000f, 400f)); // elsewhere: the gate is let go
			UnityHost.Seconds(1);
			Assert.False(booster.isActive || gate.isSelectedForBoost);
		}

		[Fact]
		public void OverGameTimePassengersBoardThePlaneFliesAndLandsAndMoneyAndMoodsChange()
		{
			StartNewGame(true);
			AMCore.Instance.inventoryData.AddAirplane("DH9B");
			AirplaneWO airplane = MakeRouteThroughTheWizard("DH9B", "AMS", "LON");
			Hud.inventoryBar.Close();
			int credits = AMCore.Instance.inventoryData.Credits;
			bool boarded = false, flew = false, earned = false, paid = false, mood = false;
			// Runs at most 800 × 5 = 4000 frames. Each flag is OR-ed, so one frame is enough, and
			// credits is resampled each step so earned and paid see rises and falls between
			// samples.
			for (int i = 0; i < 800 && airplane.CurrentAirportKey != "LON"; i++)
			{
				UnityHost.Frames(5);
				boarded |= airplane.airplanePassengers.GetPassengerUnits() > 0;
				flew |= airplane.State == AirplaneState.isFlying;
				earned |= AMCore.Instance.inventoryData.Credits > credits;
				paid |= AMCore.Instance.inventoryData.Credits < credits;
				credits = AMCore.Instance.inventoryData.Credits;
				mood |= Shows("moodpositive") || Shows("moodnegative");
			}
			Assert.Equal("LON", airplane.CurrentAirportKey);
			Assert.True(boarded && flew && earned && paid && mood);
			Assert.NotEmpty(AMCore.Instance.worldData.passengers);
			// A completed flight must wear the plane below its maximum health.
			Assert.True(airplane.Health < airplane.mySharedInfo.MaxHealth);
			Assert.Contains(AMCore.Instance.historyManager.historyData.currentFlights, f => f.startAirport == "AMS" && f.destinationAirport == "LON");
		}

		[Fact]
		public void TheSpeedButtonTogglesFastForwardAndTheSettingsMenuPausesTheGameTime()
		{
			StartNewGame(false);
			// The speed button toggles between the fast and normal time scales, so two taps return
			// to normal.
			Tap(1146, 30);
			UnityHost.Frames(2);
			Assert.Equal(GameTime.TimeScaleFast, GameTime.TimeScale);
			Assert.True(Shows("btn_toggle_fastforward"));
			Tap(1146, 30);
			UnityHost.Frames(2);
			Assert.Equal(GameTime.TimeScaleNormal, GameTime.TimeScale);
			Assert.True(Shows("btn_toggle_play"));

			Tap(1290, 80); // the settings cog
			UnityHost.Seconds(1);
			float time = GameTime.GlobalGameTime;
			UnityHost.Seconds(2);
			// With the settings menu open, game time must stay exactly the same over two seconds.
			Assert.Equal(time, GameTime.GlobalGameTime);
			Tap(1238, 42); // close
			UnityHost.Seconds(1);
			Assert.True(GameTime.GlobalGameTime > time);
		}

		[Fact]
		public void TheWizardTakesOnlyOwnedAirportsInRangeWithTheBuildingsThePlaneNeedsOnce()
		{
			StartNewGame(true);
			// Bucharest is made owned, so that its only error is range.
			AMCore.Instance.inventoryData.AddAirport(Airport("BUH"));
			RouteWizard wizard = AMCore.Instance.routeWizard;
			wizard.StartWizard(AMCore.Instance.libraries.sharedInfo.AirplanesSharedInfo.Find(a => a.Key == "DH9B"));
			UnityHost.Seconds(2);
			Assert.True(wizard.TryAddAirport(Airport("AMS")));
			List<RouteWizard.LegitAirport> legit = wizard.GetLegitAirports();
			// negativeFeedback is compared as an exact sequence, so any extra error type fails the
			// test.
			RouteWizard.LegitAirport Check(string key) { return legit.Find(l => l.airport.Key == key); }
			Assert.True(Check("LON").isLegit); // short haul, owned, a free gate
			Assert.Equal(new[] { RouteWizard.ErrorType.unOwned }, Check("PAR").negativeFeedback);
			Assert.Equal(new[] { RouteWizard.ErrorType.alreadyAdded }, Check("AMS").negativeFeedback);
			Assert.Equal(new[] { RouteWizard.ErrorType.outOfrange }, Check("BUH").negativeFeedback); // medium haul for a short haul plane
			Assert.False(wizard.TryAddAirport(Airport("BUH")));
			wizard.CancelWizard();
			UnityHost.Seconds(2);

			// a plane that needs a tarmac runway: the sand runways of the airports refuse it
			wizard.StartWizard(AMCore.Instance.libraries.sharedInfo.AirplanesSharedInfo.Find(a => a.Key == "CV240"));
			UnityHost.Seconds(2);
			// Contains is used here rather than Equal, because other errors may be listed beside
			// the missing entity.
			Assert.Contains(RouteWizard.ErrorType.needsEntity, wizard.GetLegitAirports().Find(l => l.airport.Key == "AMS").negativeFeedback);
			Assert.False(wizard.TryAddAirport(Airport("AMS")));
			wizard.CancelWizard();
		}

		// taking the last stop off a route in the wizard frees gates only for a new link: one on an existing connection took none
		[Fact]
		public void TakingOffAStopOnAnExistingConnectionFreesNoGates()
		{
			StartNewGame(true);
			AMCore.Instance.inventoryData.AddAirport(Airport("CPH"));
			AMCore.Instance.inventoryData.AddAirport(Airport("PAR"));
			MakeRouteAsConfirmDoes("DH9B", "AMS", "LON");
			// The two routes leave Amsterdam with no free gate.
			MakeRouteAsConfirmDoes("DH9B", "AMS", "CPH"); // Amsterdam's two gates are taken
			RouteWizard wizard = AMCore.Instance.routeWizard;
			wizard.StartWizard(AMCore.Instance.libraries.sharedInfo.AirplanesSharedInfo.Find(a => a.Key == "DH9B"));
			UnityHost.Seconds(2);
			Assert.True(wizard.TryAddAirport(Airport("AMS")));
			// Amsterdam–London is already connected, so adding it takes no new gate.
			Assert.True(wizard.TryAddAirport(Airport("LON")));
			UnityHost.Seconds(1);
			// Removes the last stop, London, from the wizard's route.
			TapOn("StackBalloonRemove");
			UnityHost.Seconds(2);
			// No gate was freed, so Paris cannot be added.
			Assert.False(wizard.TryAddAirport(Airport("PAR"))); // a new connection from Amsterdam needs a free gate there
		}
	}

	// The ticket income of a flight: each passenger pays the base price plus a price per km, times the ticket price class
	// of the connection, times its happiness; the fuel costs do not depend on the price class
	public class TicketIncomeTests : WorldTest
	{
		[Fact]
		public void TicketsPayThePriceClassAndTheHappinessOfEachPassenger()
		{
			AirportWO ams = Airport("AMS");
			// Real coordinates are set so that RealGlobeDistance is the distance between these two
			// points.
			ams.RealLatitude = 52.3f; ams.RealLongitude = 4.76f;
			AirportWO lon = Airport("LON");
			lon.RealLatitude = 51.47f; lon.RealLongitude = -0.45f;
			ConnectionData connection = new ConnectionData(ams, lon);
			ams.Connections.Add(connection);
			AirplaneWO airplane = Airplane("small", "AMS", "LON");
			airplane.airplanePassengers.Add(Passenger(100f));
			// The expected factor of 3 means this passenger counts twice at full happiness, beside
			// one at 100.
			airplane.airplanePassengers.Add(Passenger(100f, 2));
			FinancialSettings financial = AMCore.Instance.settings.financial;

			AirplanesStateHelper.CalcPassengerTicketsAndFuel(airplane);
			int normal = airplane.CurrentTripIncome, fuel = airplane.CurrentTripExpense;
			float ticket = financial.TicketBasePrice + connection.RealGlobeDistance * financial.TicketDistanceMultiplierPioneers;
			// Rounding comes after the multiplication: a ticket of 40.3 gives 3 × 40.3 = 120.9,
			// which rounds to 121.
			Assert.Equal(Mathf.RoundToInt(3 * ticket), normal);
			connection.priceIndicator = TicketPriceIndicator.vip;
			AirplanesStateHelper.CalcPassengerTicketsAndFuel(airplane);
			Assert.Equal(Mathf.RoundToInt(3 * ticket * financial.TicketPriceIndicatorMultiplierVIP), airplane.CurrentTripIncome);
			// The VIP class leaves the fuel expense unchanged.
			Assert.Equal(fuel, airplane.CurrentTripExpense);
			connection.priceIndicator = TicketPriceIndicator.cheap;
			airplane.airplanePassengers.Add(Passenger(50f));
			AirplanesStateHelper.CalcPassengerTicketsAndFuel(airplane);
			// The new passenger at happiness 50 adds half a ticket: 1 + 2 + 0.5 = 3.5, times the
			// cheap multiplier.
			Assert.Equal(Mathf.RoundToInt(3.5f * ticket * financial.TicketPriceIndicatorMultiplierCheap), airplane.CurrentTripIncome);
		}
	}
}
