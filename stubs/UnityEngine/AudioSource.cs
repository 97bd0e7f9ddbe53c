// Unity engine stand-in: AudioSource (plays nothing, records each play in AudioSource.PlayLog), AudioClip, AudioListener, AudioRolloffMode, written from the game's callers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AudioRolloffMode { Logarithmic, Linear, Custom }

	public class AudioClip : Object
	{
		// a blank placeholder (as Resources gives for a missing sound): one second of silence
		AudioClip() { samples = 44100; frequency = 44100; }

		public int samples { get; private set; }
		public int frequency { get; private set; }
		public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }
	}

	public class AudioListener : Behaviour
	{
	}

	public class AudioSource : Behaviour
	{
		// what was played, oldest first (at most PlayLogLimit entries), for the player and the tests
		public class PlayRecord
		{
			public string Clip;        // clip name
			public string Source;      // name of the GameObject that played it
			public float Volume;       // the source's volume (times the one-shot scale)
			public float Pitch;
			public bool Loop;
			public bool Mute;
			public bool OneShot;
			public override string ToString()
			{
				return Clip + " on " + Source + " vol " + Volume.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture)
					+ (Pitch != 1f ? " pitch " + Pitch.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture) : "")
					+ (Loop ? " loop" : "") + (Mute ? " muted" : "") + (OneShot ? " one-shot" : "");
			}
		}
		public static readonly List<PlayRecord> PlayLog = new List<PlayRecord>();
		public static int PlayLogLimit = 1000;

		float volumeValue = 1f;
		bool started, paused;
		float startedAt, pausedAt;   // Time.realtimeSinceStartup (audio does not follow the time scale)

		public AudioClip clip { get; set; }
		public float volume { get { return volumeValue; } set { volumeValue = Mathf.Clamp01(value); } }
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public float pan { get; set; }
		public float dopplerLevel { get; set; } = 1f;
		public AudioRolloffMode rolloffMode { get; set; } = AudioRolloffMode.Logarithmic;
		public float minDistance { get; set; } = 1f;
		public float maxDistance { get; set; } = 500f;

		static void Record(AudioSource source, AudioClip clip, float volume, bool oneShot)
		{
			PlayRecord r = new PlayRecord();
			r.Clip = clip != null ? clip.name : null;
			r.Source = source.gameObject != null ? source.gameObject.name : source.name;
			r.Volume = volume;
			r.Pitch = source.pitch;
			r.Loop = !oneShot && source.loop;
			r.Mute = source.mute;
			r.OneShot = oneShot;
			PlayLog.Add(r);
			if (PlayLog.Count > PlayLogLimit && PlayLogLimit >= 0) PlayLog.RemoveRange(0, PlayLog.Count - PlayLogLimit);
		}

		static float Now { get { return UnityEngine.Time.realtimeSinceStartup; } }
		float Elapsed { get { return ((paused ? pausedAt : Now) - startedAt) * Math.Abs(pitch); } }

		// playing: started, not paused, and (looping or) not past the clip's end
		public bool isPlaying
		{
			get
			{
				if (!started || paused || clip == null) return false;
				return loop || Elapsed < clip.length;
			}
		}

		public void Play()
		{
			if (clip == null) return;
			started = true;
			paused = false;
			startedAt = Now;
			Record(this, clip, volume, false);
		}
		public void Stop() { started = false; paused = false; }
		public void Pause()
		{
			if (!started || paused) return;
			paused = true;
			pausedAt = Now;
		}

		internal static void Reset()
		{
			PlayLog.Clear();
		}
	}
}
