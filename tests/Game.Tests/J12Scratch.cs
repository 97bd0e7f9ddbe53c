using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
	public class J12Scratch : GameSession
	{
		readonly ITestOutputHelper output;
		public J12Scratch(ITestOutputHelper output) { this.output = output; }

		void Dump(string what)
		{
			output.WriteLine("== " + what);
			foreach (var e in UnityHost.Exceptions) output.WriteLine("EXC " + e);
			UnityHost.Exceptions.Clear();
			foreach (var l in UnityHost.Log.Where(l => l.StartsWith("Error") || l.StartsWith("Exception"))) output.WriteLine(l.Length > 400 ? l.Substring(0, 400) : l);
			UnityHost.Log.Clear();
		}

		void Hits(Element2D e, float px, float py, Vector2 p)
		{
			if (e == null || !e.visible) return;
			float x = px + e.x, y = py + e.y;
			Rect r = new Rect(x + e.clickableArea.x, y + e.clickableArea.y, e.clickableArea.width, e.clickableArea.height);
			if (e.isTappable && r.Contains(p)) output.WriteLine("HIT " + e.nameID + " " + r + " tex " + (e.texture != null ? e.texture.name : "-"));
			foreach (var c in e.children.ToList()) Hits(c, x, y, p);
		}

		[Fact]
		public void Explore()
		{
			StartNewGame(false);
			Dump("started");
			AMCore.Instance.hudManager.OnElementTapped += e => output.WriteLine("TAP " + e.nameID);
			UnityHost.RunContextMenu("ConnectionStressTester", "Add lots of popular Connections");
			UnityHost.RunContextMenu("AirplaneStressTester", "Add lots of airplanes to Existing connections");
			UnityHost.Seconds(30);
			Dump("stress");
			UnityHost.Seconds(30);
			Hits(AMCore.Instance.hudManager.stage, 0, 0, new Vector2(1242, 572));
			Tap(1242, 572);
			UnityHost.Frames(20);
			Dump("tapped");
			output.WriteLine(UnityHost.DescribeScreen());
		}
	}
}
