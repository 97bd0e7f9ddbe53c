using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
	public class J13Scratch : GameSession
	{
		readonly ITestOutputHelper output;
		public J13Scratch(ITestOutputHelper output) { this.output = output; }

		void Dump(string what)
		{
			output.WriteLine("== " + what);
			foreach (var e in UnityHost.Exceptions.Take(3)) output.WriteLine("EXC " + e.ToString().Substring(0, Math.Min(1200, e.ToString().Length)));
			UnityHost.Exceptions.Clear();
			foreach (var l in UnityHost.Log.Where(l => l.StartsWith("Error") || l.StartsWith("Exception")).Take(4)) output.WriteLine(l.Length > 400 ? l.Substring(0, 400) : l);
			UnityHost.Log.Clear();
		}
		string Screen2() { return string.Join("\n", UnityHost.DescribeScreen().Split('\n').Where(l => !l.Contains("rounded_") && !l.Contains("top_") && !l.Contains("btn_menu") && !l.Contains("White_2X2") && !l.Contains("avatar"))); }

		[Fact]
		public void Explore()
		{
			UnityEngine.Random.seed = 7;
			StartNewGame(true);
			UnityHost.RunContextMenu("WorldData", "Set all Airports to OWNED");
			UnityHost.RunContextMenu("AirportInjector", "Inject AirportData to all airports");
			for (int i = 0; i < 5; i++) UnityHost.RunContextMenu("SufferingRewardManager", "Give Present For Suffering Players");
			UnityHost.Seconds(3);
			Dump("setup");
			output.WriteLine("inv planes " + AMCore.Instance.inventoryData.Airplanes.Count + " AMS ents " + string.Join(",", AMCore.Instance.worldData.airports[0].GetAllAirportEntities(true).Select(e => e.myData.airportEntityType)));
			var m = AMCore.Instance.worldEvents.manager;
			var ev = (HurricaneWorldEvent)m.SpawnNewEvent(true);
			ev.eventChance = 100;
			output.WriteLine("zone " + ev.zone.zoneOrigin + " r " + ev.zone.zoneRadius + " affected " + string.Join(",", ev.zone.GetAffectedAirports().Select(a => a.Key)));
			output.WriteLine("path " + string.Join(" ", ev.pathPoints ?? new Vector3[0]));
			foreach (var a in AMCore.Instance.worldData.airports) output.WriteLine(a.Key + " " + a.WorldPosition + " minPathDist " + ev.pathPoints.Select((p, i) => i + ":" + (p - a.WorldPosition).magnitude.ToString("0.0")).OrderBy(s => float.Parse(s.Split(':')[1])).First());
			Dump("spawned");
			string locked = null;
			for (int i = 0; i < 400 && m.CheckEventPresent(); i++)
			{
				var st = ev.state;
				UnityHost.Seconds(1);
				if (ev.state != st) { output.WriteLine(i + " state " + st + " -> " + ev.state + " turn " + ev.currentTurn + " touched " + string.Join(",", ev.touchedAirportIDs ?? new List<int>()) + " damaged " + string.Join(",", ev.damagedAirportIDs ?? new List<int>())); Dump("step"); }
				if (ev.state == WorldEventState.prepareCM)
				{
					UnityHost.Seconds(2);
					for (int k = 0; k < 5; k++) m.HandleClick("AirportLockdown_plus");
					m.HandleClick("btn_SkipTurn");
				}
				else if (ev.state == WorldEventState.turn_applyCM)
				{
					UnityHost.Seconds(2);
					int t = ev.currentTurn;
					var target = AMCore.Instance.worldData.airports.Where(a => locked == null && ((ev.pathPoints[t + 1] - a.WorldPosition).magnitude < 7)).FirstOrDefault();
					if (target != null)
					{
						output.WriteLine(Screen2());
						var use = UnityHost.LastDrawList.First(d => d.Texture != null && d.Texture.Contains("Use cm"));
						Tap(use.Rect.center.x, use.Rect.center.y);
						UnityHost.Seconds(1);
						Vector3 sp = Camera.main.WorldToScreenPoint(target.WorldPosition);
						output.WriteLine("target " + target.Key + " turn " + t + " cam " + Camera.main.transform.position + " screen " + sp + " gui " + sp.x + "," + (Screen.height - sp.y));
						Tap(sp.x, Screen.height - sp.y);
						UnityHost.Seconds(1);
						output.WriteLine("locked " + target.ActivityLocked + " active " + string.Join(",", ev.activeCountermeasures.Select(c => c.type + ":" + c.targetKey)));
						if (target.ActivityLocked) locked = target.Key;
						output.WriteLine(Screen2());
					}
					m.HandleClick("btn_SkipTurn");
				}
				else if (ev.state == WorldEventState.completed && ev.stateProgression < 0.1f)
				{
					UnityHost.Seconds(2);
					output.WriteLine(Screen2());
				}
			}
			Dump("end");
			var keys = AMCore.Instance.worldData.airports.ToDictionary(a => a.ID, a => a.Key);
			output.WriteLine("disabled " + string.Join(",", AMCore.Instance.worldData.airports.Where(a => a.IsDisabled).Select(a => a.Key + " removed " + string.Join("/", a.TypesRemovedByEvent))));
			output.WriteLine(Screen2());
			var dis = AMCore.Instance.worldData.airports.FirstOrDefault(a => a.IsDisabled);
			if (dis != null)
			{
				var lab = UnityHost.LastDrawList.FirstOrDefault(d => d.Texture == dis.Key);
				output.WriteLine("label " + (lab == null ? "none" : lab.Rect.ToString()));
				if (lab != null) { Tap(lab.Rect.center.x, lab.Rect.center.y); UnityHost.Seconds(1); Dump("destr"); output.WriteLine(Screen2()); }
			}
		}
	}
}
