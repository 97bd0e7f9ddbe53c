using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// the engine stand-in is one static world: tests run one at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	// a fresh engine for each test, with its own persistent data folder
	public abstract class EngineTest : IDisposable
	{
		protected readonly string DataPath;

		protected EngineTest()
		{
			// Every test gets its own folder under the temp path, so saves and settings written by
			// one test are never read by another.
			DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
			UnityHost.EchoLog = false;
			Restart();
		}

		// a new launch of the app on what it left in its data folder
		protected void Restart()
		{
			UnityHost.Reset(DataPath);
			FreshLaunch();
		}

		// the game keeps statics for the life of the app (service locators, plain-class singletons holding the HUD elements
		// of the scene they were made in, the menu's first load, listeners); a new launch starts without them
		static void FreshLaunch()
		{
			// Resetting these statics by field name throws if one is renamed or its type is not
			// found, so the setup fails loudly rather than leaking state.
			GRPCore.SetDirty();
			AMCore.SetDirty();
			foreach (string type in new[] { "AdvisorManager", "RewardManager", "TechtreeManager", "ScoreManager", "MainMenuGigyaHelper" })
				SetStatic(typeof(HudManager).Assembly.GetType(type), "_instance", null);
			SetStatic(typeof(UnityUrlPlugin), "_instane", null);
			SetStatic(typeof(MainMenu), "isFirstLoad", true);
			CardManager.currentCardType = CurrentCardType.none;
			ChoiceWindow.OnChoiceMade = null;
			FlyAirplane.minigameEnabled = false;
			GigyaBinding.GameificationEnabled = true;
			EtceteraAndroid.resetAskForReview();
			GameTime.Stop();
			// Priority pauses left by an earlier test are undone only once GameTime has been set
			// up.
			if ((bool)typeof(GameTime).GetField("isInited", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null))
				GameTime.ResumeAllPrios();
			lock (GigyaStandIn.AnalyticsNative.Calls) GigyaStandIn.AnalyticsNative.Calls.Clear();
		}

		static void SetStatic(Type type, string field, object value)
		{
			// GetField returns null for a missing field, so a wrong name ends in a
			// NullReferenceException here.
			type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, value);
		}

		public virtual void Dispose()
		{
			UnityHost.Reset();
			// A folder that cannot be removed is left in the temp path rather than failing the
			// test.
			try { Directory.Delete(DataPath, true); } catch (IOException) { }
		}
	}
}
