/*
 * Builds a minimal GameScene world for tests: a SharedInfoLibrary with two airplane types and a
 * few building types, and empty world lists. Helpers create airports, buildings, airplanes and
 * passengers. Airports and airplanes made by the helpers are added to the world; passengers are
 * only created and initialised.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.Tests
{
	// a small world as the GameScene holds it (world data, shared info, settings), found by AMCore
	public abstract class WorldTest : EngineTest
	{
		protected readonly WorldData world;
		protected readonly AirplaneStateSettings airplaneSettings;

		protected WorldTest()
		{
			SharedInfoLibrary shared = new GameObject("SharedInfoLibrary").AddComponent<SharedInfoLibrary>();
			// Only heavy names a required building, the reinforced runway.
			shared.AirplanesSharedInfo = new List<AirplaneSharedInfo>
			{
				new AirplaneSharedInfo { Key = "small", MaxHealth = 200, LandingPoints = 1, Capacity = 20 },
				new AirplaneSharedInfo { Key = "heavy", MaxHealth = 400, LandingPoints = 3, Capacity = 200,
					requiredBuildingTypes = new List<AirportEntityType> { AirportEntityType.runwayReinforced } },
			};
			shared.AirportEntitySharedInfo = new List<AirportEntitySharedInfo>
			{
				Info(AirportEntityType.runwaySand, AirportEntityFunction.runway, Era.Pioneers, true),
				Info(AirportEntityType.runwayReinforced, AirportEntityFunction.runway, Era.Jet, true),
				Info(AirportEntityType.hangarOld, AirportEntityFunction.maintenance, Era.Global, true, 10),
				Info(AirportEntityType.hangarModern, AirportEntityFunction.maintenance, Era.Modern, true, 25),
				Info(AirportEntityType.fitnessSpa, AirportEntityFunction.none, Era.Jet, false),
			};
			// The de-icing station is added after Info because Info has no parameter for its
			// isAntiSnow flag.
			AirportEntitySharedInfo deicing = Info(AirportEntityType.hangarModernDeicingStation, AirportEntityFunction.subMaintenance, Era.Jet, false);
			deicing.isAntiSnow = true;
			shared.AirportEntitySharedInfo.Add(deicing);

			// airplaneSettings is kept for subclasses, while FinancialSettings is created without
			// keeping a reference.
			airplaneSettings = new GameObject("AirplaneStateSettings").AddComponent<AirplaneStateSettings>();
			new GameObject("FinancialSettings").AddComponent<FinancialSettings>();
			world = new GameObject("WorldData").AddComponent<WorldData>();
			// The lists start empty, so each test sees only what its helpers add.
			world.airports = new List<AirportWO>();
			world.airplanes = new List<AirplaneWO>();
			world.passengers = new List<PassengerWO>();
			// found anew once the world is built, whatever looked AMCore up while it was being built
			AMCore.SetDirty();
		}

		/// <summary>
		/// maintenance defaults to 0, which the runways, the spa and the de-icing station keep.
		/// </summary>
		static AirportEntitySharedInfo Info(AirportEntityType type, AirportEntityFunction function, Era era, bool main, float maintenance = 0)
		{
			return new AirportEntitySharedInfo { EntityType = type, EntityFunction = function, EraClass = era, isMainBuilding = main, MaintenancePercentageInc = maintenance };
		}

		// an airport of the world with these buildings, each in an area of its own unless given
		protected AirportWO Airport(string key, params AirportEntityType[] buildings)
		{
			AirportWO airport = new AirportWO { Key = key, FullName = key };
			airport.Init();
			foreach (AirportEntityType type in buildings)
				Building(airport, type, "area_" + airport.Entities.Count);
			world.airports.Add(airport);
			return airport;
		}

		protected AirportEntityWO Building(AirportWO airport, AirportEntityType type, string area)
		{
			AirportEntityWO entity = new AirportEntityWO { ParentAirportKey = airport.Key };
			entity.myData.airportEntityType = type;
			entity.myData.areaName = area;
			entity.Init();
			airport.Entities.Add(entity);
			// Set false because the entity list was changed directly.
			airport.entitiesUpToDate = false;
			return entity;
		}

		protected AirplaneWO Airplane(string key, string at, string to = null)
		{
			// With no destination given, CurrentDestinationKey stays null.
			AirplaneWO airplane = new AirplaneWO { Key = key, CurrentAirportKey = at, CurrentDestinationKey = to };
			airplane.Init();
			world.airplanes.Add(airplane);
			return airplane;
		}

		protected static PassengerWO Passenger(float happiness, int unitSize = 1)
		{
			// The helper adds the passenger to no queue and not to the world; callers do that
			// themselves.
			PassengerWO passenger = new PassengerWO { Happiness = happiness, UnitSize = unitSize };
			passenger.Init();
			return passenger;
		}
	}
}
