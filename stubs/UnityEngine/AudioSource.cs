// Unity engine stand-in: AudioSource (plays nothing, records each play in AudioSource.PlayLog), AudioClip, AudioListener, AudioRolloffMode, written from the game's callers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AudioRolloffMode { Logarithmic, Linear, Custom }

	public class AudioClip : Object
	{
		// a blank placeholder (as Resources gives for a missing sound): one second of silence
		AudioClip() { samples = 44100; frequency = 44100; channels = 1; }

		public int samples { get; private set; }
		public int frequency { get; private set; }
		public int channels { get; private set; }
		public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }
		public bool isReadyToPlay { get { return true; } }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			AudioClip c = new AudioClip();
			c.name = name;
			c.samples = lengthSamples;
			c.channels = channels;
			c.frequency = frequency;
			return c;
		}
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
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
			public float Time;         // Time.time when it started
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
		public bool playOnAwake { get; set; } = true;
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
			r.Time = UnityEngine.Time.time;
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
		public float time
		{
			get
			{
				if (!started || clip == null) return 0f;
				float e = Elapsed;
				float len = clip.length;
				if (len <= 0f) return 0f;
				return loop ? e % len : Math.Min(e, len);
			}
			set
			{
				float p = Math.Abs(pitch) > 0f ? Math.Abs(pitch) : 1f;
				startedAt = (paused ? pausedAt : Now) - value / p;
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
		public void Play(ulong delay) { Play(); }
		public void Stop() { started = false; paused = false; }
		public void Pause()
		{
			if (!started || paused) return;
			paused = true;
			pausedAt = Now;
		}
		public void UnPause()
		{
			if (!paused) return;
			startedAt += Now - pausedAt;
			paused = false;
		}
		// plays over whatever the source plays; does not change isPlaying (as in Unity, one-shots are not tracked)
		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip == null) return;
			Record(this, clip, volume * volumeScale, true);
		}
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { PlayClipAtPoint(clip, position, 1f); }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
		{
			if (clip == null) return;
			GameObject go = new GameObject("One shot audio");
			go.transform.position = position;
			AudioSource s = go.AddComponent<AudioSource>();
			s.clip = clip;
			s.volume = volume;
			s.Play();
			Destroy(go, clip.length);
		}

		internal static void Reset()
		{
			PlayLog.Clear();
			AudioListener.volume = 1f;
			AudioListener.pause = false;
		}
	}
}
