using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
	public class J13Scratch2 : GameSession
	{
		readonly ITestOutputHelper output;
		public J13Scratch2(ITestOutputHelper output) { this.output = output; }

		[Fact]
		public void SeedRun()
		{
			int seed = int.Parse(Environment.GetEnvironmentVariable("J13_SEED") ?? "34");
			StartNewGame(true);
			UnityHost.SetField("DebugMaster", "HudmananagerDebugPanel", "true");
			UnityHost.Drag(new Vector2(75, 75), new Vector2(1205, 75), new Vector2(1205, 645), new Vector2(75, 645), new Vector2(640, 360));
			UnityHost.PlayInput();
			UnityHost.Frames(2);
			Tap(210, 225); UnityHost.Seconds(2);
			Tap(210, 375); UnityHost.Seconds(2);
			UnityEngine.Random.seed = seed;
			Tap(210, 475);
			Tap(210, 25);
			var m = AMCore.Instance.worldEvents.manager;
			var ev = (HurricaneWorldEvent)m.GetCurrentEvent();
			UnityHost.Seconds(10);
			Tap(340, 683); UnityHost.Seconds(1);
			Tap(1237, 677); UnityHost.Seconds(3);
			Tap(1237, 677);
			var keys = AMCore.Instance.worldData.airports.ToDictionary(a => a.ID, a => a.Key);
			var firstTouch = new Dictionary<int, int>();
			var gui = new Dictionary<int, string>();
			string last = "";
			bool lockMode = Environment.GetEnvironmentVariable("J13_LOCK") != null;
			for (int i = 0; i < 600 && !ev.isDisposed; i++)
			{
				string st = ev.state + " turn " + ev.currentTurn;
				if (st != last) { output.WriteLine("T+" + i + " " + st); last = st; }
				if (lockMode && ev.state == WorldEventState.turn_applyCM && ev.currentTurn == 4 && !AMCore.Instance.worldData.GetAirportByKey("LON").ActivityLocked)
				{
					UnityHost.Seconds(2);
					output.WriteLine(UnityHost.DescribeScreen());
					Tap(577, 547); UnityHost.Seconds(1);
					Tap(744, 257); UnityHost.Seconds(1);
					output.WriteLine("LOCKED " + AMCore.Instance.worldData.GetAirportByKey("LON").ActivityLocked);
				}
				UnityHost.Seconds(1);
				if (ev.touchedAirportIDs != null) foreach (int id in ev.touchedAirportIDs) if (!firstTouch.ContainsKey(id)) firstTouch[id] = ev.currentTurn;
			}
			output.WriteLine("SEED " + seed + " zone " + ev.zone?.zoneOrigin + " falseAlarm " + ev.isFalseAlarm + " touched " + string.Join(" ", firstTouch.Select(kv => keys[kv.Key] + "@" + kv.Value)) + " disabled " + string.Join(",", AMCore.Instance.worldData.airports.Where(a => a.IsDisabled).Select(a => a.Key)) + " exc " + UnityHost.Exceptions.Count);
			foreach (var kv in gui) output.WriteLine("GUI apply turn " + kv.Key + ": " + kv.Value);
		}
	}
}
