using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The airport layer: entering an airport from the world, its buildings, its ground traffic
	public class AirportTests : GameSession
	{
		// the HUD's Airports button, then Amsterdam's card zoom-in button, played until the airport is up
		static void EnterAmsterdam()
		{
			Tap(38, 574);
			// These waits let the airport list and then the airport layer finish loading before
			// the next tap or assert.
			UnityHost.Seconds(2);
			Tap(130, 700);
			UnityHost.Seconds(10);
		}

		// a tap on the building in the middle of the screen, on its remove button, then on ok
		static void RemoveBuildingAt(float x, float y)
		{
			Tap(x, y);
			// Ten frames after each tap let the building's popup, then the confirmation, appear
			// before the next tap.
			UnityHost.Frames(10);
			Tap(641, 242);
			UnityHost.Frames(10);
			Tap(602, 242);
			UnityHost.Frames(10);
		}

		[Fact]
		public void EntersAnAirportFromItsCardSwitchesToTheNextAndReturnsToTheWorld()
		{
			StartNewGame(false);
			EnterAmsterdam();
			GameLayerManager layers = AMCore.Instance.gameLayerManager;
			Assert.Equal(GameLayerType.airport, layers.currentGameLayer);
			Assert.Equal("AMS", layers.currentAirportWorldObject.Key);
			Assert.Equal(4, AMCore.Instance.airportManager.entities.Count); // runway, terminal and its two gates
			// The airport ground is instantiated from a prefab, hence the "(Clone)" suffix in its
			// name.
			Assert.NotNull(Object.FindObjectOfType<ModularAirportManager>().transform.FindChild("AirportGround_Pioneers(Clone)"));
			// Inside an airport the HUD offers the World button in place of the Airport button.
			Assert.True(Shows("Amsterdam Schiphol") && Shows("Button_World") && !Shows("Button_Airport"));

			Tap(709, 610); // the label's next airport
			UnityHost.Seconds(3);
			Assert.Equal("LON", layers.currentAirportWorldObject.Key);
			Assert.True(Shows("London Heathrow"));

			Tap(38, 646); // the world button
			UnityHost.Seconds(6);
			Assert.Equal(GameLayerType.world, layers.currentGameLayer);
			// Leaving the airport layer unloads its entities.
			Assert.Empty(AMCore.Instance.airportManager.entities);
			Assert.True(Shows("Button_Airport") && Shows("Button_Inv") && Shows("AMS"));
			Assert.False(Shows("London Heathrow"));
		}

		[Fact]
		public void PlacesABuildingFromTheInventoryMovesItAndRemovesIt()
		{
			StartNewGame(false);
			EnterAmsterdam();
			AirportWO amsterdam = AMCore.Instance.gameLayerManager.currentAirportWorldObject;
			InventoryData inventory = AMCore.Instance.inventoryData;
			// Taken before any change, so the terminal's share of the popularity slots can be
			// measured.
			int popularitySlots = amsterdam.GetPopularitySlots();

			RemoveBuildingAt(640, 486); // the terminal
			Assert.Empty(amsterdam.Terminals);
			// Removing the terminal takes 2 popularity slots away and puts one terminal into the
			// inventory.
			Assert.Equal(popularitySlots - 2, amsterdam.GetPopularitySlots());
			Assert.Equal(1, inventory.GetAmountForKey("terminalOld", AEStoreItemType.Buildings));

			Tap(1242, 646); // the inventory, its buildings
			UnityHost.Seconds(2);
			Tap(472, 692); // "use" on the terminal: it snaps to the closest free terminal place
			UnityHost.Frames(10);
			// "use" takes the camera into placement mode with a placement object to move.
			Assert.Equal(CameraMode.PLACEMENT, AMCore.Instance.controllers.airportCamera.cameraMode);
			DraggableObject placing = AirportHelper.placementObject.GetComponent<DraggableObject>();
			Assert.Equal("area_terminal_1", placing.myAirportEntityData.areaName);

			UnityHost.Drag(640, 360, 800, 360); // drag it off, tap the other terminal place
			UnityHost.PlayInput();
			UnityHost.Frames(10);
			Tap(848, 360);
			UnityHost.Frames(10);
			Assert.Equal("area_terminal_2", placing.myAirportEntityData.areaName);
			Tap(602, 242); // ok
			UnityHost.Frames(10);
			Assert.Equal("area_terminal_2", amsterdam.Terminals.Single().myData.areaName);
			// Placing uses the inventory's terminal and gives its 2 popularity slots back.
			Assert.Equal(0, inventory.GetAmountForKey("terminalOld", AEStoreItemType.Buildings));
			Assert.Equal(popularitySlots, amsterdam.GetPopularitySlots());

			RemoveBuildingAt(640, 360); // the placed terminal, now in the middle
			Assert.Empty(amsterdam.Terminals);
			Assert.Equal(1, inventory.GetAmountForKey("terminalOld", AEStoreItemType.Buildings));
		}

		[Fact]
		public void PlanesLandTaxiToTheGateAndBackOnTheAirportGridAndTheAirportSoundReplacesTheWorlds()
		{
			Random.seed = 1; // the weather and the passengers are random: the same for each run
			StartNewGame(false);
			AMCore.Instance.controllers.airports.CreateConnections("LON", "AMS", 10);
			AirplaneWO plane = AMCore.Instance.controllers.airplanes.CreateNewAirplaneWO("DC3", -1); // London to Amsterdam and back
			AMCore.Instance.controllers.airplanes.AttachAirplaneComponent(plane);
			plane.CurrentAirportKey = "LON";
			// The airplane's destinations are London then Amsterdam, so it flies out of London
			// first.
			AirplanesStateHelper.AddAirplaneDestination(plane, "LON");
			AirplanesStateHelper.AddAirplaneDestination(plane, "AMS");
			GameTime.SetFastForward(); // the top bar's fast forward while it flies, until it is close
			// The frame caps here and in PlayUntil make a plane that never reaches the state fail
			// the assert instead of hanging. Entering Amsterdam at 0.3 of the flight gets there
			// before it lands.
			for (int i = 0; i < 3000 && !(plane.State == AirplaneState.isFlying && plane.StatePosition > 0.3f); i++)
				UnityHost.Frame();
			EnterAmsterdam();
			SimpleAudioManager audio = GRPCore.Instance.simpleAudioManager;
			Assert.NotNull(audio.transform.FindChild("audio: goodAmbience"));
			// In the airport the airport channel plays at full volume and the world channel is
			// silent.
			Assert.Equal(1f, audio.GetAudioChannelVolume(AEAudioChannel.airportLayer));
			Assert.Equal(0f, audio.GetAudioChannelVolume(AEAudioChannel.worldLayer));

			// it lands, taxis from the runway's end to a gate, and later from the gate to the runway's start: A* paths of walkable cells
			AStarManager ground = AMCore.Instance.airportManager.GetComponent<AStarManager>();
			L2Airplane l2 = PlayUntil(ground, plane, AirplaneState.taxiToDropOff);
			Assert.True(l2.path.Count > 2 && l2.path.All(n => n.walkable));
			// The path ends on the grid cell of the gate it taxis to.
			Assert.Equal(ground.getTransformGridPoint(l2.destinationEntity), new Vector2(l2.path.Last().x, l2.path.Last().y));
			l2 = PlayUntil(ground, plane, AirplaneState.taxiToRunway);
			// Taken at the gate, before the taxi back, to measure how far the departure takes it.
			Vector3 atGate = l2.transform.position;
			Assert.True(l2.path.Count > 2 && l2.path.All(n => n.walkable));
			Assert.Equal(ground.getTransformGridPoint(l2.currentRunwayStart), new Vector2(l2.path.Last().x, l2.path.Last().y));
			PlayUntil(ground, plane, AirplaneState.isDeparting);
			// The plane must end well away from the gate, not be left standing at it.
			Assert.True(Vector3.Distance(atGate, l2.transform.position) > 500f);

			Tap(38, 646); // back to the world: its sound comes back
			UnityHost.Seconds(6);
			Assert.Equal(0f, audio.GetAudioChannelVolume(AEAudioChannel.airportLayer));
			Assert.Equal(1f, audio.GetAudioChannelVolume(AEAudioChannel.worldLayer));
		}

		/// <summary>
		/// Plays frames until the airplane reaches the state, then returns its ground-layer
		/// airplane. The find gives null if the ground has no L2Airplane for it.
		/// </summary>
		static L2Airplane PlayUntil(AStarManager ground, AirplaneWO plane, AirplaneState state)
		{
			for (int i = 0; i < 5000 && plane.State != state; i++)
				UnityHost.Frame();
			Assert.Equal(state, plane.State);
			return ground.airplanes.Find(p => p.myAirplaneWO == plane);
		}

		[Fact]
		public void PeopleWalkFromTheTerminalsDoorsAndCarsDriveTheRoadUntilTheTerminalIsRemoved()
		{
			Random.seed = 1; // people walk random paths: the same for each run
			StartNewGame(false);
			EnterAmsterdam();
			ParticleSystem people = Object.FindObjectOfType<L2DroneManager>().GetComponent<ParticleSystem>();
			GameObject car = UnityHost.AllObjects().First(o => o.name.StartsWith("l2_Car"));
			Vector3 carAt = car.transform.position;
			UnityHost.Seconds(1);
			Assert.True(people.particleCount > 0);
			// The car's x grows as it drives along the road.
			Assert.True(car.transform.position.x > carAt.x); // along the road to its exit

			Tap(38, 646); // back to the world: the airport's ground life ends
			UnityHost.Seconds(6);
			// Leaving the airport clears every particle and destroys the cars.
			Assert.Equal(0, people.particleCount);
			Assert.DoesNotContain(UnityHost.AllObjects(), o => o.name.StartsWith("l2_Car"));
			EnterAmsterdam();

			RemoveBuildingAt(640, 486); // the terminal with its gates: no one comes out of their doors any more, those walking go in
			// The wait lets those still walking reach a door. The exception check shows the
			// removal breaks none of them.
			UnityHost.Seconds(90);
			Assert.Equal(0, people.particleCount);
			Assert.Empty(UnityHost.Exceptions);
		}

		[Fact]
		public void ABuildingGoesOnlyOnAFreeSlotOfItsAreaType()
		{
			StartNewGame(false);
			EnterAmsterdam();
			Airport airport = AMCore.Instance.airportManager;
			// Only free slots of the matching area type are offered. Terminal 1 is taken, so only
			// terminal 2's main slot is left.
			Assert.Equal(new[] { "area_maintenance_hangar/slot_main" }, Slots(airport.GetCompatibleSlots(AirportEntityType.hangarOld)));
			Assert.Equal(new[] { "area_terminal_2/slot_main" }, Slots(airport.GetCompatibleSlots(AirportEntityType.terminalOld)));
			Assert.Empty(airport.GetCompatibleSlots(AirportEntityType.terminalGateOld)); // both gates of the terminal are taken
			Assert.Empty(airport.GetCompatibleSlots(AirportEntityType.hangarOldRepairStation)); // no hangar to upgrade

			RemoveBuildingAt(724, 460); // a gate
			// Removing a gate frees its own slot, and that is the only gate slot offered.
			Assert.Equal(new[] { "area_terminal_1/slot_gate_1" }, Slots(airport.GetCompatibleSlots(AirportEntityType.terminalGateOld)));
		}

		/// <summary>
		/// Gives each slot as "area/slot", the form the asserts compare.
		/// </summary>
		static string[] Slots(List<Slot> slots)
		{
			return slots.Select(s => s.parentArea.name + "/" + s.name).ToArray();
		}

		[Fact]
		public void ABuildingOfALaterEraWithoutItsRequiredBuildingOrWithoutAFreeSlotIsRefusedWithAWarning()
		{
			StartNewGame(false);
			EnterAmsterdam();
			Airport airport = AMCore.Instance.airportManager;
			Assert.Null(airport.RequestBuildingPlacement(AirportEntityType.runwayTarmac)); // the Global era's runway, in 1919
			UnityHost.Frames(2);
			// A refusal leaves the camera in default mode and creates no placement object.
			Assert.Equal(CameraMode.DEFAULT, AMCore.Instance.controllers.airportCamera.cameraMode);
			Assert.Null(AirportHelper.placementObject);
			Assert.True(Shows("belongs to a later era"));

			// Unlike the era refusal, which returns null, a refusal for want of a slot still
			// returns the type's name.
			Assert.Equal("terminalGateOld", airport.RequestBuildingPlacement(AirportEntityType.terminalGateOld)); // both gates taken
			UnityHost.Frames(2);
			Assert.Null(AirportHelper.placementObject);
			Assert.True(Shows("no free place for the Old gate"));

			RemoveBuildingAt(640, 486); // the terminal: its gates can't be built without one
			// The result is not checked here; the warning names the missing main building.
			airport.RequestBuildingPlacement(AirportEntityType.terminalGateOld);
			UnityHost.Frames(2);
			Assert.Null(AirportHelper.placementObject);
			Assert.True(Shows("Missing buildings: Old terminal."));
		}

		[Fact]
		public void RemovingAMainBuildingReturnsItAndItsUpgradesToTheInventory()
		{
			StartNewGame(false);
			EnterAmsterdam();
			InventoryData inventory = AMCore.Instance.inventoryData;
			RemoveBuildingAt(640, 486); // the terminal with its two gates
			Assert.Equal(1, inventory.GetAmountForKey("terminalOld", AEStoreItemType.Buildings));
			Assert.Equal(2, inventory.GetAmountForKey("terminalGateOld", AEStoreItemType.Buildings));
			// Buildings of other areas are not touched, so the runway stays and is the one entity
			// left.
			Assert.Equal(0, inventory.GetAmountForKey("runwaySand", AEStoreItemType.Buildings)); // other areas' buildings stay
			Assert.Single(AMCore.Instance.airportManager.entities);
		}
	}

	// The A* search of the airport's ground traffic, on its own grid
	public class AirportPathTests : EngineTest
	{
		[Fact]
		public void APathGoesAroundABlockedNode()
		{
			Grid grid = new Grid(5, 3);
			foreach (Node n in grid.nodes)
				n.walkable = true;
			grid.setWalkable(2, 1, false);
			grid.setWalkable(2, 2, false); // a wall in the middle column, open only at its top
			grid.setStartNode(0, 1);
			grid.setEndNode(4, 1);
			AStar aStar = new AStar();
			Assert.True(aStar.findPath(grid));
			List<Node> path = aStar.path;
			// Each step moves one column, so the path is the five nodes x = 0 to 4. It climbs to
			// the gap at (2, 0) by diagonal steps.
			Assert.Equal(new[] { 0, 1, 2, 3, 4 }, path.Select(n => n.x));
			Assert.Equal(0, path[2].y); // through the gap
			Assert.All(path, n => Assert.True(n.walkable));

			grid.setWalkable(2, 0, false); // the wall closed: no path
			// The same AStar object is used again after the wall is closed.
			Assert.False(aStar.findPath(grid));
		}
	}
}
