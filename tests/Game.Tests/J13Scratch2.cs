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
		public void Stats()
		{
			StartNewGame(true);
			UnityHost.RunContextMenu("ConnectionStressTester", "Add lots of popular Connections");
			UnityHost.RunContextMenu("AirplaneStressTester", "Add lots of airplanes to Existing connections");
			UnityHost.Seconds(3);
			var m = AMCore.Instance.worldEvents.manager;
			var keys = AMCore.Instance.worldData.airports.ToDictionary(a => a.ID, a => a.Key);
			for (int run = 0; run < 12; run++)
			{
				m.GetSaveData().lastKnownEventOrigin = Vector3.zero;
				var ev = (HurricaneWorldEvent)m.SpawnNewEvent(true);
				ev.eventChance = 100;
				var firstTouch = new Dictionary<int, int>();
				string zone = ev.zone.zoneOrigin.ToString();
				for (int i = 0; i < 600 && !ev.isDisposed; i++)
				{
					UnityHost.Frames(10);
					if (ev.state == WorldEventState.prepareCM || ev.state == WorldEventState.turn_applyCM) m.HandleClick("btn_SkipTurn");
					if (ev.touchedAirportIDs != null) foreach (int id in ev.touchedAirportIDs) if (!firstTouch.ContainsKey(id)) firstTouch[id] = ev.currentTurn;
				}
				output.WriteLine(run + " zone " + zone + " touched " + string.Join(" ", firstTouch.Select(kv => keys[kv.Key] + "@" + kv.Value)));
			}
			output.WriteLine("exc " + UnityHost.Exceptions.Count);
		}
	}
}
