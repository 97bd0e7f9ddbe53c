/*
 * Checks world data against the small world of WorldTest. The tests cover happiness averages of a
 * passenger queue, the merge of a loaded savegame into the scene's world, and the context-menu
 * command that removes Modern buildings.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// the world's data: passenger happiness of a queue, a loaded savegame merged into the scene's world, the era clean-up
	public class WorldDataTests : WorldTest
	{
		[Fact]
		public void QueueHappinessIsTheAverageOfItsLivePassengersOptionallyPerUnit()
		{
			PassengersQueue queue = new PassengersQueue();
			Assert.Equal(-1f, queue.GetAverageHappiness());

			PassengerWO gone = Passenger(0);
			queue.Add(Passenger(100, 1));
			queue.Add(gone);
			queue.Add(Passenger(40, 3));
			// The passenger is disposed after being queued, so the averages skip it: (100 + 40) /
			// 2 = 70, per unit (100·1 + 40·3) / 4 = 55, and units 1 + 3 = 4.
			gone.Dispose();

			Assert.Equal(70f, queue.GetAverageHappiness(), 3);
			Assert.Equal(55f, queue.GetAverageHappiness(true), 3);
			// With 1 and 2 the result is 40, the happiness of the 40 passenger alone.
			Assert.Equal(40f, queue.GetAverageHappiness(1, 2), 3);
			Assert.Equal(4, queue.GetPassengerUnits());
		}

		[Fact]
		public void ASavegameGivesTheSceneAirportsThePlayersStateAndBringsItsAirplanes()
		{
			AirportWO sceneAirport = Airport("AMS");
			sceneAirport.Price = 5000;
			AirportWO untouched = Airport("LHR");

			WorldData saved = new GameObject("Saved").AddComponent<WorldData>();
			AirportWO savedAirport = new AirportWO { Key = "AMS", FullName = "old name", Price = 1, Owned = true, ActivityLocked = true, weatherCondition = WeatherCondition.snow };
			savedAirport.SetID(4242);
			savedAirport.Connections.Add(new ConnectionData("AMS", "LHR"));
			saved.airports = new List<AirportWO> { savedAirport, new AirportWO { Key = "GONE" } };
			AirplaneWO airplane = new AirplaneWO { Key = "small", CurrentAirportKey = "AMS" };
			saved.airplanes = new List<AirplaneWO> { airplane };
			saved.passengers = new List<PassengerWO>();

			// Scene airports keep their instance, name and price, and take their ID, ownership,
			// lock, weather and connections from the save. GONE is absent from the scene, so it is
			// dropped. The saved airplane instance itself ends up in the world.
			WorldObjectHelper.MergeWorldData(saved, world);

			Assert.Equal(new[] { "AMS", "LHR" }, world.airports.Select(a => a.Key));
			Assert.Same(sceneAirport, world.GetAirportByKey("AMS"));
			Assert.Equal("AMS", sceneAirport.FullName);
			Assert.Equal(5000, sceneAirport.Price);
			Assert.Equal(4242, sceneAirport.ID);
			Assert.True(sceneAirport.Owned && sceneAirport.ActivityLocked);
			Assert.Equal(WeatherCondition.snow, sceneAirport.weatherCondition);
			Assert.Equal("LHR", sceneAirport.Connections.Single().DestinationKey);
			Assert.Empty(untouched.Connections);
			Assert.Same(airplane, world.airplanes.Single());
		}

		[Fact]
		public void RemovingModernBuildingsKeepsTheJetEraAndResetsRunwaysToSand()
		{
			AirportWO airport = Airport("AMS", AirportEntityType.runwayReinforced, AirportEntityType.hangarOld);
			// The buildings land in area_0 (runway) and area_1 (old hangar), then two go in
			// area_modern and a spa goes in area_1. The result keeps the spa of area_1, drops both
			// area_modern buildings and turns the reinforced runway to sand.
			Building(airport, AirportEntityType.hangarModern, "area_modern");
			Building(airport, AirportEntityType.fitnessSpa, "area_modern");
			Building(airport, AirportEntityType.fitnessSpa, "area_1");

			UnityHost.RunContextMenu("WorldData", "Remove all Modern buildings");

			Assert.Equal(new[] { AirportEntityType.runwaySand, AirportEntityType.hangarOld, AirportEntityType.fitnessSpa },
				airport.Entities.Select(e => e.myData.airportEntityType));
			Assert.Equal("area_1", airport.Entities[2].myData.areaName);
		}
	}
}
