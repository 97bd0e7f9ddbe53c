/*
 * Drives GameTime through a GameTimer component on a bare engine with no game scene, and watches
 * it through one listener registered at the airplanesController priority. The constructor makes
 * the timer object, registers the listener and starts the clock. Dispose removes the listener and
 * resumes every priority and the global pause before stopping, so no paused state is left for the
 * next launch. Each test steps frames and then reads the listener's recorded deltas or
 * GameTime.GlobalGameTime.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// GameTime: game seconds pass at the chosen speed, driven by the GameTimer component each frame
	public class GameTimeTests : EngineTest
	{
		class Listener : IGameTimeListener
		{
			/// <summary>
			/// One entry per UpdateGameTime call, in call order, so an empty list means the
			/// listener was not called at all.
			/// </summary>
			public readonly List<float> deltas = new List<float>();
			public void UpdateGameTime(float globalGameTime, float deltaGameTime) { deltas.Add(deltaGameTime); }
		}

		readonly Listener listener = new Listener();

		public GameTimeTests()
		{
			new GameObject("GameTimer").AddComponent<GameTimer>();
			GameTime.AddListener(GameTimePriority.airplanesController, listener);
			GameTime.Start();
		}

		public override void Dispose()
		{
			GameTime.RemoveListener(GameTimePriority.airplanesController, listener);
			GameTime.ResumeAllPrios();
			GameTime.Resume();
			GameTime.Stop();
			base.Dispose();
		}

		[Fact]
		public void SpeedsScaleTheGameTimeOfEachFrame()
		{
			// The expected step is the host frame time capped at MaxDeltaGameTime, so the
			// comparison still holds if a frame is longer than the cap.
			float frame = Mathf.Min(UnityHost.FrameDeltaTime, GameTime.MaxDeltaGameTime);
			UnityHost.Frame();
			Assert.Equal(frame * GameTime.TimeScaleNormal, listener.deltas[listener.deltas.Count - 1], 4);
			GameTime.SetFastForward();
			UnityHost.Frame();
			Assert.Equal(frame * GameTime.TimeScaleFast, listener.deltas[listener.deltas.Count - 1], 4);
			Assert.Equal(GameTimeStatus.speedFast, GameTime.CurrentTimeStatus);
		}

		[Fact]
		public void PauseStopsTimeAndPausingAPriorityStopsOnlyItsListeners()
		{
			// Pausing one priority holds only its listeners: this listener gets no delta while
			// GlobalGameTime still advances.
			GameTime.PauseByPrio(GameTimePriority.airplanesController);
			float before = GameTime.GlobalGameTime;
			UnityHost.Frames(3);
			Assert.Empty(listener.deltas);
			Assert.True(GameTime.GlobalGameTime > before);

			GameTime.ResumeByPrio(GameTimePriority.airplanesController);
			GameTime.Pause();
			before = GameTime.GlobalGameTime;
			UnityHost.Frames(3);
			Assert.Empty(listener.deltas);
			Assert.Equal(before, GameTime.GlobalGameTime);

			GameTime.Resume();
			UnityHost.Frames(2);
			Assert.Equal(2, listener.deltas.Count);
		}

		[Fact]
		public void AnUnfocusedApplicationHoldsTheGameTime()
		{
			UnityHost.ApplicationPause(true);
			float before = GameTime.GlobalGameTime;
			UnityHost.Frames(3);
			Assert.Equal(before, GameTime.GlobalGameTime);
			UnityHost.ApplicationPause(false);
			UnityHost.Frame();
			Assert.True(GameTime.GlobalGameTime > before);
		}
	}
}
