using System;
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
			foreach (var e in UnityHost.Exceptions) output.WriteLine("EXC " + e);
			UnityHost.Exceptions.Clear();
			foreach (var l in UnityHost.Log.Where(l => l.StartsWith("Error") || l.StartsWith("Exception"))) output.WriteLine(l.Length > 400 ? l.Substring(0, 400) : l);
			UnityHost.Log.Clear();
		}

		[Fact]
		public void Explore()
		{
			UnityEngine.Random.seed = 12345;
			StartNewGame(true);
			Dump("started");
			UnityHost.RunContextMenu("ConnectionStressTester", "Add lots of popular Connections");
			UnityHost.RunContextMenu("AirplaneStressTester", "Add lots of airplanes to Existing connections");
			UnityHost.Seconds(3);
			Dump("stress");
			var m = AMCore.Instance.worldEvents.manager;
			var ev = (HurricaneWorldEvent)m.SpawnNewEvent(true);
			ev.eventChance = 100;
			output.WriteLine("zone " + ev.zone.zoneOrigin + " r " + ev.zone.zoneRadius + " affected " + string.Join(",", ev.zone.GetAffectedAirports().Select(a => a.Key)));
			output.WriteLine("path " + string.Join(" ", ev.pathPoints ?? new Vector3[0]));
			foreach (var a in AMCore.Instance.worldData.airports) output.WriteLine(a.Key + " " + a.WorldPosition + " owned " + a.Owned + " ents " + a.GetAllAirportEntities(true).Count);
			Dump("spawned");
			for (int i = 0; i < 400 && m.CheckEventPresent(); i++)
			{
				var st = ev.state;
				UnityHost.Seconds(1);
				if (ev.state != st) { output.WriteLine(i + " state " + st + " -> " + ev.state + " turn " + ev.currentTurn + " touched " + string.Join(",", ev.touchedAirportIDs ?? new System.Collections.Generic.List<int>()) + " damaged " + string.Join(",", ev.damagedAirportIDs ?? new System.Collections.Generic.List<int>())); Dump("step"); }
				if (ev.state == WorldEventState.prepareCM)
				{
					UnityHost.Seconds(2);
					output.WriteLine(UnityHost.DescribeScreen());
					m.HandleClick("AirportLockdown_plus");
					m.HandleClick("SuperManager_plus");
					UnityHost.Seconds(1);
					output.WriteLine("credits " + AMCore.Instance.inventoryData.Credits + " avail " + string.Join(",", ev.availableCountermeasures.Select(c => c.type + ":" + c.amount)));
					output.WriteLine(UnityHost.DescribeScreen());
					m.HandleClick("btn_SkipTurn");
				}
				else if (ev.state == WorldEventState.turn_applyCM)
				{
					UnityHost.Seconds(2);
					output.WriteLine(UnityHost.DescribeScreen());
					if (ev.currentTurn == 0)
					{
						var target = AMCore.Instance.worldData.airports.OrderBy(a => ev.pathPoints.Min(pp => (pp - a.WorldPosition).magnitude)).First();
						output.WriteLine("target " + target.Key);
						var use = UnityHost.LastDrawList.First(d => d.Texture != null && d.Texture.Contains("Use cm"));
						Tap(use.Rect.center.x, use.Rect.center.y);
						UnityHost.Seconds(1);
						Vector3 sp = Camera.main.WorldToScreenPoint(target.WorldPosition);
						output.WriteLine("cam " + Camera.main.transform.position + " target screen " + sp);
						object found; Vector3 fw;
						AMCore.Instance.worldInputManager.FindClosestItemOnGlobe(new Vector2(sp.x, sp.y), out found, out fw);
						var cmm = AMCore.Instance.worldEvents.hurricaneCountermeasures;
						var cs = cmm.GetType().GetField("currentSelector", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(cmm);
						output.WriteLine("found " + found + " selector " + cs + " active " + target.myComponent.gameObject.activeInHierarchy + " taps " + (FingerGestureManager.Instance.OnTap != null ? FingerGestureManager.Instance.OnTap.GetInvocationList().Length : 0));
						Tap(sp.x, Screen.height - sp.y);
						UnityHost.Seconds(1);
						output.WriteLine("locked " + target.ActivityLocked + " active " + string.Join(",", ev.activeCountermeasures.Select(c => c.type + ":" + c.targetKey)));
						output.WriteLine(UnityHost.DescribeScreen());
					}
					m.HandleClick("btn_SkipTurn");
				}
				else if (ev.state == WorldEventState.completed)
				{
					output.WriteLine(UnityHost.DescribeScreen());
				}
			}
			Dump("end");
			output.WriteLine("icon " + (GRPCore.Instance.textureLoader["WorldAirportIcon_owned"] == null) + " disabled " + string.Join(",", AMCore.Instance.worldData.airports.Where(a => a.IsDisabled).Select(a => a.Key)));
			var dis = AMCore.Instance.worldData.airports.FirstOrDefault(a => a.IsDisabled);
			if (dis != null) { Vector3 dp = Camera.main.WorldToScreenPoint(dis.WorldPosition); Tap(dp.x, Screen.height - dp.y + 5); UnityHost.Seconds(1); Dump("destr"); }
			output.WriteLine(UnityHost.DescribeScreen());
		}
	}
}
