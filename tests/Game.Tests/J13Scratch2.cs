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
		void Dump(string what)
		{
			output.WriteLine("== " + what);
			foreach (var e in UnityHost.Exceptions.Take(3)) output.WriteLine("EXC " + e.ToString().Substring(0, Math.Min(1500, e.ToString().Length)));
			UnityHost.Exceptions.Clear();
			foreach (var l in UnityHost.Log.Where(l => l.StartsWith("Error") || l.StartsWith("Exception")).Take(5)) output.WriteLine(l.Length > 400 ? l.Substring(0, 400) : l);
			UnityHost.Log.Clear();
		}

		[Fact]
		public void Weather()
		{
			StartNewGame(false);
			var wm = AMCore.Instance.weatherManager;
			var ams = AMCore.Instance.worldData.airports.Find(a => a.Key == "AMS");
			output.WriteLine("era " + AMCore.Instance.gameLayerManager.currentEra + " AMS " + ams.weatherCondition + " slots " + ams.GetLandingSlots() + " ents " + string.Join(",", ams.GetAllAirportEntities(true).Select(e => e.myData.airportEntityType + (e.mySharedInfo.isAntiStorm ? "[storm]" : "") + (e.mySharedInfo.isAntiFog ? "[fog]" : "") + (e.mySharedInfo.isAntiSnow ? "[snow]" : "") + "+" + e.mySharedInfo.LandingSlotsInc)));
			foreach (WeatherCondition wc in new[] { WeatherCondition.rain, WeatherCondition.snow, WeatherCondition.fog, WeatherCondition.good })
			{
				wm.airportSetWeatherCondition(ams, wc);
				UnityHost.Frames(2);
				output.WriteLine(wc + " slots " + ams.GetLandingSlots() + " mult " + wm.getWeatherEffectMultiplier(ams));
			}
			Dump("forced");
			var anti = AMCore.Instance.libraries.sharedInfo.AirportEntitySharedInfo.Where(i => i.isAntiStorm || i.isAntiFog || i.isAntiSnow).Select(i => i.EntityType + (i.isAntiStorm ? "[storm]" : "") + (i.isAntiFog ? "[fog]" : "") + (i.isAntiSnow ? "[snow]" : "") + " era " + i.EraClass + " func " + i.EntityFunction);
			output.WriteLine("anti: " + string.Join("; ", anti));
			UnityHost.RunContextMenu("WeatherManager", "Randomize Weather test");
			UnityHost.Frames(2);
			output.WriteLine("randomized " + string.Join(",", AMCore.Instance.worldData.airports.Select(a => a.Key + ":" + a.weatherCondition)));
			output.WriteLine(UnityHost.DescribeScene().Split('\n').Where(l => l.Contains("L1")).Aggregate("", (a, b) => a + b + "\n"));
			Dump("menu");
			AMCore.Instance.gameLayerManager.currentEra = Era.Global;
			var before = string.Join(",", AMCore.Instance.worldData.airports.Select(a => a.weatherCondition));
			for (int i = 0; i < 6; i++) { UnityHost.Seconds(10); output.WriteLine("t " + GameTime.GlobalGameTime + " " + string.Join(",", AMCore.Instance.worldData.airports.Select(a => a.Key + ":" + a.weatherCondition))); }
			Dump("global");
		}
	}
}
