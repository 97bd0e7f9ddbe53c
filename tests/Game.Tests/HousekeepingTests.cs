using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Memory and performance housekeeping: MemoryManager's cleanups, the prefab pools
	public class HousekeepingTests : GameSession
	{
		[Fact]
		public void LeavingAnAirportEmptiesThePoolOfItsBuildings()
		{
			StartNewGame(false);
			MemoryManager memory = GRPCore.Instance.memoryManager;
			Assert.True(memory.autoCleanEnabled); // started with the game scene
			// The coordinates are for the 1280x720 screen.
			Tap(38, 574); // Amsterdam's card: into its airport
			UnityHost.Seconds(2);
			Tap(130, 700);
			UnityHost.Seconds(10);
			Tap(38, 646); // back to the world: the four buildings go back to the pool, the cleanup destroys them
			UnityHost.Seconds(6);
			Assert.Equal(GameLayerType.world, AMCore.Instance.gameLayerManager.currentGameLayer);
			Assert.Equal(0, AMCore.Instance.libraries.prefabs.airportEntitiePool.transform.childCount);

			UnityHost.SendMessage("MemoryManager", "receivedLowMemoryWarning", ""); // iOS: a cleanup over time
			Assert.True(memory.isBusyCleaning);
			UnityHost.Seconds(2);
			Assert.False(memory.isBusyCleaning);
		}

		[Fact]
		public void APoolHandsOutAgainWhatWasReturnedAndKeepsAtMostThreeOfAKind()
		{
			StartNewGame(false);
			PrefabPool pool = AMCore.Instance.libraries.prefabs.airportEntitiePool;
			const string key = "l2_building_runwaySand";
			GameObject runway = pool.Fetch(key);
			PrefabPool.ReturnToPool(runway);
			Assert.False(runway.activeSelf);
			Assert.Same(pool.transform, runway.transform.parent);
			Assert.Same(runway, pool.Fetch(key));
			Assert.True(runway.activeSelf);

			// The four extra runways are fetched while the first is still out, so all five are
			// distinct objects.
			GameObject[] runways = Enumerable.Range(0, 4).Select(i => pool.Fetch(key)).Concat(new[] { runway }).ToArray();
			Assert.Equal(5, runways.Distinct().Count());
			foreach (GameObject r in runways)
				PrefabPool.ReturnToPool(r);
			// Destroyed objects only read as null after the frame ends.
			UnityHost.Frame();
			Assert.Equal(pool.MaxPrefabsPerKey, pool.GetStoredPrefabCountByKey(key));
			// Five were returned and the pool keeps MaxPrefabsPerKey (three), so two are
			// destroyed.
			Assert.Equal(2, runways.Count(r => r == null)); // the rest were destroyed
		}
	}
}
