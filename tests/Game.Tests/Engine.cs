using System;
using System.IO;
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
			// the game's service locators look their objects up again
			GRPCore.SetDirty();
			AMCore.SetDirty();
		}

		public virtual void Dispose()
		{
			UnityHost.Reset();
			try { Directory.Delete(DataPath, true); } catch (IOException) { }
		}
	}
}
