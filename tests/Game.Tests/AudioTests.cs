using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Audio: SimpleAudioManager's clips on their channels, muted by the Sound setting
	public class AudioTests : GameSession
	{
		/// <summary>
		/// Taps Amsterdam on the world map.
		/// </summary>
		static void TapAmsterdam()
		{
			Tap(900, 500); // the sea first: a press right after a HUD tap goes to the HUD
			UnityHost.Frames(3);
			Tap(617, 256);
		}

		// the settings tab of the menu, Sound: Enable or Disable, closed again
		static void SetSound(bool on)
		{
			Tap(1290, 80);
			// These waits let the menu open, apply the setting and close before the next tap.
			UnityHost.Seconds(2);
			Tap(on ? 460 : 610, 190);
			UnityHost.Seconds(1);
			Tap(1230, 40);
			UnityHost.Seconds(2);
		}

		[Fact]
		public void TheWorldsAmbienceAndAnOwnedAirportsTowerPlayOnTheWorldChannel()
		{
			StartNewGame(false);
			SimpleAudioManager audio = GRPCore.Instance.simpleAudioManager;
			SimpleAudioClipData space = audio.GetActiveClipByKey("SpaceAmbience");
			Assert.Equal(AEAudioChannel.worldLayer, space.audioChannelIdx);
			Assert.True(space.source.isPlaying && space.source.volume > 0.5f); // zoomed out: space is heard

			// Only the plays after this count are looked at, so earlier sounds don't match.
			int played = AudioSource.PlayLog.Count;
			TapAmsterdam();
			// A tap on an airport plays exactly one tower clip.
			AudioSource.PlayRecord tower = AudioSource.PlayLog.Skip(played).Single(p => p.Clip.StartsWith("ATC_"));
			// The clip is one of the two tower kinds, in variant 1, 2 or 3.
			Assert.Matches("^ATC_(Operational|LackOfInfrastructure)[123]$", tower.Clip);
			Assert.Equal(AEAudioChannel.worldLayer, audio.GetActiveClipByKey(tower.Clip).audioChannelIdx);
		}

		[Fact]
		public void TheSoundSettingMutesEverySoundUntilItIsOnAgain()
		{
			StartNewGame(false);
			SetSound(false);
			AudioSource[] playing = Object.FindObjectsOfType<AudioSource>().Where(s => s.isPlaying).ToArray();
			Assert.NotEmpty(playing);
			// With sound off the sources keep playing at volume 0; they are not stopped.
			Assert.All(playing, s => Assert.Equal(0f, s.volume));
			int played = AudioSource.PlayLog.Count;
			TapAmsterdam();
			Assert.Contains(AudioSource.PlayLog.Skip(played), p => p.Clip.StartsWith("ATC_"));
			// Clips started while sound is off also start at volume 0.
			Assert.All(AudioSource.PlayLog.Skip(played), p => Assert.Equal(0f, p.Volume));

			SetSound(true);
			Assert.True(GRPCore.Instance.simpleAudioManager.GetActiveClipByKey("SpaceAmbience").source.volume > 0.5f);
		}
	}
}
