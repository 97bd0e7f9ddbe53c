using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
	public class AirportTests : GameSession
	{
		readonly ITestOutputHelper output;
		public AirportTests(ITestOutputHelper output) { this.output = output; }

		[Fact]
		public void Scratch()
		{
			StartNewGame(false);
			UnityHost.EchoLog = true;
			Object.FindObjectOfType<ConnectionStressTester>().AddLotsOfPopularConnections();
			Object.FindObjectOfType<AirplaneStressTester>().AddLotsOfAirplanesToExistingConnections();
			UnityHost.Seconds(2);
			foreach (AirplaneWO a in AMCore.Instance.worldData.airplanes)
				output.WriteLine("plane " + a.Key + " " + a.State + " at " + a.CurrentAirportKey + " to " + a.CurrentDestinationKey + " gate " + a.CurrentGateID + " runway " + a.CurrentRunwayID);
			Tap(38, 574);
			UnityHost.Seconds(2);
			Tap(130, 700);
			UnityHost.Seconds(10);
			output.WriteLine("layer " + AMCore.Instance.gameLayerManager.currentGameLayer + " " + AMCore.Instance.gameLayerManager.currentAirportWorldObject.Key);
			AStarManager astar = AMCore.Instance.airportManager.GetComponent<AStarManager>();
			for (int i = 0; i < 20; i++)
			{
				UnityHost.Seconds(3);
				foreach (L2Airplane p in astar.airplanes)
					output.WriteLine(i + " l2 " + p.myAirplaneWO.Key + " " + p.myAirplaneWO.State + " " + p.myAirplaneWO.StatePosition + " pos " + p.transform.position + " path " + (p.path != null ? p.path.Count : -1) + " dest " + p.destinationEntity);
			}
		}
	}
}
