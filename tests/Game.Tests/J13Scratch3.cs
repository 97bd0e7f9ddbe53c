using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
	public class J13Scratch3 : GameSession
	{
		readonly ITestOutputHelper output;
		public J13Scratch3(ITestOutputHelper output) { this.output = output; }
		void Dump(string what)
		{
			output.WriteLine("== " + what);
			foreach (var e in UnityHost.Exceptions) output.WriteLine("EXC " + e.ToString().Substring(0, Math.Min(1500, e.ToString().Length)));
			UnityHost.Exceptions.Clear();
			foreach (var l in UnityHost.Log.Where(l => l.StartsWith("Error") || l.StartsWith("Exception"))) output.WriteLine(l.Length > 400 ? l.Substring(0, 400) : l);
			UnityHost.Log.Clear();
		}

		[Fact]
		public void Fly()
		{
			StartNewGame(true);
			UnityHost.RunContextMenu("ConnectionStressTester", "Add lots of popular Connections");
			UnityHost.RunContextMenu("AirplaneStressTester", "Add lots of airplanes to Existing connections");
			UnityHost.Seconds(20);
			Dump("setup");
			output.WriteLine(string.Join(",", AMCore.Instance.worldData.airplanes.Select(a => a.Key + ":" + a.State)));
			Tap(38, 646);
			UnityHost.Seconds(1);
			output.WriteLine(UnityHost.DescribeScreen());
			var fly = UnityHost.LastDrawList.FirstOrDefault(d => d.Texture != null && d.Texture.Contains("fly"));
			output.WriteLine("fly " + (fly == null ? "none" : fly.Texture + " " + fly.Rect));
			Dump("cards");
			AMCore.Instance.hudManager.OnElementTapped += e => output.WriteLine("TAPPED " + e.nameID);
			Tap(fly.Rect.center.x, fly.Rect.yMax - 6);
			UnityHost.Seconds(1);
			Dump("tapped fly");
			output.WriteLine("enabled " + FlyAirplane.minigameEnabled);
			output.WriteLine(UnityHost.DescribeScreen());
			UnityHost.Seconds(7);
			Dump("countdown");
			output.WriteLine(UnityHost.DescribeScreen());
			for (int i = 0; i < 40 && FlyAirplane.minigameEnabled; i++) { UnityHost.Seconds(1); if (i % 5 == 0) output.WriteLine(UnityHost.DescribeScreen()); }
			Dump("end");
			output.WriteLine("enabled " + FlyAirplane.minigameEnabled + " credits " + AMCore.Instance.inventoryData.Credits);
			output.WriteLine(UnityHost.DescribeScreen());
		}
	}
}
