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
			Tap(38, 574);
			UnityHost.Seconds(2);
			Tap(130, 700);
			UnityHost.Seconds(10);
			Camera cam = Camera.main;
			output.WriteLine("layer " + AMCore.Instance.gameLayerManager.currentGameLayer + " cam " + cam.transform.position + " rot " + cam.transform.eulerAngles + " fov " + cam.fieldOfView);
			foreach (Area a in AMCore.Instance.airportManager.areas)
				foreach (Slot s in a.slots)
				{
					Vector3 p = cam.WorldToScreenPoint(s.transform.position);
					output.WriteLine(a.name + "/" + s.name + " " + s.transform.position + " screen " + p.x + "," + (Screen.height - p.y) + " occ " + s.occupied);
				}
		}
	}
}
