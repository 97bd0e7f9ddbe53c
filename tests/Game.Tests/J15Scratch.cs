using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
	public class J15Scratch : GameSession
	{
		readonly ITestOutputHelper output;
		public J15Scratch(ITestOutputHelper output) { this.output = output; }

		[Fact]
		public void Explore()
		{
			StartNewGame(false);
			UnityHost.Key(KeyCode.Period); UnityHost.PlayInput(); UnityHost.Seconds(2);
			Tap(665, 175); UnityHost.Seconds(5); Tap(640, 300); UnityHost.Seconds(5);
			UnityHost.Key(KeyCode.Alpha0); UnityHost.PlayInput();
			HudManager hud = AMCore.Instance.hudManager;
			output.WriteLine("before close " + hud.highlightRewardType + " " + hud.highlightRewardKey + " cam " + AMCore.Instance.controllers.worldCamera.camState + " tl " + hud.timelineScreen.visible);
			Tap(1230, 40);
			output.WriteLine("after close " + hud.highlightRewardType + " " + hud.highlightRewardKey + " cam " + AMCore.Instance.controllers.worldCamera.camState + " tl " + hud.timelineScreen.visible);
			UnityHost.Seconds(3);
			output.WriteLine(string.Join("\n", AudioSource.PlayLog.Skip(AudioSource.PlayLog.Count - 5)));
			foreach (var e in UnityHost.Exceptions.Take(3)) output.WriteLine("EXC " + e);
		}
	}
}
