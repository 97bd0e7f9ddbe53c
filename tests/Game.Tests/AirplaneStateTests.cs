/*
 * Tests AirplanesStateHelper against small worlds built with the WorldTest helpers Airport and
 * Airplane. Each test sets a field or two on an airplane, airport or route, then checks the
 * helper's answer and, for landing and takeoff, the runway, reason or runway ID it fills in.
 * Together they cover the maintenance and deicing thresholds, the choice of hangar and deicing
 * building, the deice speed, the runway choice on landing, and the takeoff hold.
 */
using Xunit;

namespace Game.Tests
{
	// AirplanesStateHelper: when an airplane needs maintenance or deicing, where it gets it, and when it may land or take off
	public class AirplaneStateTests : WorldTest
	{
		[Fact]
		public void MaintenanceIsNeededBelowTheHealthThresholdAndDeicingAboveTheIceThreshold()
		{
			AirplaneWO airplane = Airplane("small", "A");
			// Health sits one unit above and then below 200 times the threshold fraction, and ice
			// 0.01 below and then above its threshold. So the first pair of checks must need
			// nothing and the second pair must need both.
			float threshold = 200 * airplaneSettings.maintenanceHealthThreshold;
			airplane.Health = threshold + 1;
			airplane.AmountOfIce = airplaneSettings.deicingAmountThreshold - 0.01f;
			Assert.False(AirplanesStateHelper.CheckNeedsMaintenance(airplane));
			Assert.False(AirplanesStateHelper.CheckNeedsDeicing(airplane));

			airplane.Health = threshold - 1;
			airplane.AmountOfIce = airplaneSettings.deicingAmountThreshold + 0.01f;
			Assert.True(AirplanesStateHelper.CheckNeedsMaintenance(airplane));
			Assert.True(AirplanesStateHelper.CheckNeedsDeicing(airplane));
		}

		[Fact]
		public void AnAirportRepairsInItsBestHangarAndDeicesFasterWithEachDeicingStation()
		{
			AirportWO airport = Airport("A", AirportEntityType.hangarOld, AirportEntityType.hangarModern,
				AirportEntityType.hangarModernDeicingStation, AirportEntityType.hangarModernDeicingStation);
			AirportWO bare = Airport("B", AirportEntityType.runwaySand);

			Assert.Equal(AirportEntityType.hangarModern, AirplanesStateHelper.GetPrimairyMaintenanceBuilding(airport).myData.airportEntityType);
			Assert.Equal(AirportEntityType.hangarModernDeicingStation, AirplanesStateHelper.GetPrimairyDeicingBuilding(airport).myData.airportEntityType);
			// Two deicing stations give base speed plus twice the extra speed, compared to 5
			// decimal places.
			Assert.Equal(airplaneSettings.deicingBaseRepairSpeed + 2 * airplaneSettings.deicingExtraRepairSpeed, AirplanesStateHelper.GetDeiceSpeed(airport), 5);

			// An airport with only a runway has no hangar and no deicing building, yet it still
			// deices at the base speed.
			Assert.Null(AirplanesStateHelper.GetPrimairyMaintenanceBuilding(bare));
			Assert.Null(AirplanesStateHelper.GetPrimairyDeicingBuilding(bare));
			Assert.Equal(airplaneSettings.deicingBaseRepairSpeed, AirplanesStateHelper.GetDeiceSpeed(bare), 5);
		}

		[Fact]
		public void LandingNeedsAFreeRunwayTheAirplaneCanUse()
		{
			Airport("A", AirportEntityType.runwaySand);
			AirportWO sandOnly = Airport("B", AirportEntityType.runwaySand);
			AirportWO both = Airport("C", AirportEntityType.runwaySand, AirportEntityType.runwayReinforced);
			both.isDiversionAirport = true; // takes any airplane, whatever its landing slots
			AirportEntityWO sand = both.Entities[0], reinforced = both.Entities[1];
			AirportEntityWO runway = null;
			AirplaneInAirQueueReason reason = AirplaneInAirQueueReason.none;

			AirplaneWO heavy = Airplane("heavy", "A", "B");
			// The heavy airplane bound for B finds only a sand runway there, so it stays in the
			// air queue with the reinforced-runway reason.
			Assert.False(AirplanesStateHelper.CheckReadyForLanding(heavy, ref runway, ref reason));
			Assert.Equal(AirplaneInAirQueueReason.needsReinforcedRunway, reason);

			heavy.CurrentDestinationKey = "C";
			// Another airplane on C's reinforced runway leaves the heavy airplane no runway it can
			// use, so the reason becomes ranwaysOccupied.
			Airplane("small", "C").CurrentRunwayID = reinforced.ID;
			Assert.False(AirplanesStateHelper.CheckReadyForLanding(heavy, ref runway, ref reason));
			Assert.Equal(AirplaneInAirQueueReason.ranwaysOccupied, reason);

			AirplaneWO small = Airplane("small", "A", "C");
			// The small airplane can use sand, so it gets C's free sand runway and joins C's
			// airplane list.
			Assert.True(AirplanesStateHelper.CheckReadyForLanding(small, ref runway, ref reason));
			Assert.Same(sand, runway);
			Assert.True(both.airportAirplanes.Contains(small));
		}

		[Fact]
		public void TakeoffIsHeldWhileAnAirportOrTheRouteIsLockedDown()
		{
			AirportWO from = Airport("A", AirportEntityType.runwaySand);
			AirportWO to = Airport("B", AirportEntityType.runwaySand);
			ConnectionData route = new ConnectionData("A", "B");
			from.Connections.Add(route);
			AirplaneWO airplane = Airplane("small", "A", "B");
			airplane.CurrentRunwayID = from.Entities[0].ID;
			Assert.True(AirplanesStateHelper.CheckTakeoffClearance(airplane));

			to.ActivityLocked = true;
			Assert.False(AirplanesStateHelper.CheckTakeoffClearance(airplane));
			to.isDiversionAirport = true; // a diversion airport takes in none but the airplanes diverted to it
			Assert.False(AirplanesStateHelper.CheckTakeoffClearance(airplane));

			to.ActivityLocked = false;
			// Locking only the route, with both airports open, is enough to hold the takeoff.
			route.activityLocked = true;
			Assert.False(AirplanesStateHelper.CheckTakeoffClearance(airplane));
		}

		[Fact]
		public void AnAirplaneWhoseRunwayWasRemovedTakesAnotherFreeOneOrWaits()
		{
			AirportWO from = Airport("A", AirportEntityType.runwaySand, AirportEntityType.runwayReinforced);
			Airport("B", AirportEntityType.runwaySand);
			AirplaneWO airplane = Airplane("small", "A", "B");
			// 99999 matches no runway entity, which stands for a runway that was removed.
			airplane.CurrentRunwayID = 99999;
			Airplane("small", "A").CurrentRunwayID = from.Entities[0].ID;

			// The first runway is taken, so clearance moves the airplane onto the second one.
			Assert.True(AirplanesStateHelper.CheckTakeoffClearance(airplane));
			Assert.Equal(from.Entities[1].ID, airplane.CurrentRunwayID);

			airplane.CurrentRunwayID = 99999;
			Airplane("small", "A").CurrentRunwayID = from.Entities[1].ID;
			// With both runways taken, clearance is refused and the airplane waits.
			Assert.False(AirplanesStateHelper.CheckTakeoffClearance(airplane));
		}
	}
}
