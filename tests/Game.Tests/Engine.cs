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
			DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
			UnityHost.EchoLog = false;
			UnityHost.Reset(DataPath);
			// the game's service locators look their objects up again, and its plain-class singletons, which keep the
			// HUD elements of the scene they were made in, start anew as in a new process
			GRPCore.SetDirty();
			AMCore.SetDirty();
			foreach (string type in new[] { "AdvisorManager", "RewardManager", "TechtreeManager" })
				typeof(HudManager).Assembly.GetType(type).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		}

		public virtual void Dispose()
		{
			UnityHost.Reset();
			try { Directory.Delete(DataPath, true); } catch (IOException) { }
		}
	}
}
