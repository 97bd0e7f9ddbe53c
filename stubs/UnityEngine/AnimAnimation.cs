// Unity engine stand-in: legacy Animation, AnimationState, AnimationClip (states play by Time.time and end after the clip's length), written from the game's callers.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
		public AnimationClip() { }
		// stand-in: no curves are loaded, so the length is set by whoever builds the clip
		public float length { get; set; }
		public WrapMode wrapMode { get; set; }
	}

	// serializable with a public constructor, so that Instantiate gives a copy its own states
	[Serializable]
	public class AnimationState
	{
		public AnimationClip clip;
		public string name = "";
		public int layer;
		public float weight;
		public WrapMode wrapMode;
		float timeValue;
		float speedValue = 1f;
		bool enabledValue;
		float stamp;   // Time.time up to which timeValue is brought

		public AnimationState() { }
		internal AnimationState(AnimationClip clip, string name)
		{
			this.clip = clip;
			this.name = name;
			wrapMode = clip != null ? clip.wrapMode : WrapMode.Default;
		}

		public float length { get { return clip != null ? clip.length : 0f; } }

		// advances a playing state to Time.time; a state that does not loop stops at its end and rewinds
		internal void Sync()
		{
			float now = Time.time;
			float dt = now - stamp;
			stamp = now;
			if (!enabledValue || dt <= 0f) return;
			timeValue += dt * speedValue;
			float len = length;
			if (wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong) return;
			bool ended = speedValue >= 0f ? timeValue >= len : timeValue <= 0f;
			if (!ended) return;
			if (wrapMode == WrapMode.ClampForever) { timeValue = speedValue >= 0f ? len : 0f; return; }
			enabledValue = false;
			timeValue = 0f;
		}

		public bool enabled
		{
			get { Sync(); return enabledValue; }
			set { Sync(); enabledValue = value; }
		}
		public float time
		{
			get { Sync(); return timeValue; }
			set { Sync(); timeValue = value; }
		}
		public float normalizedTime
		{
			get { float len = length; return len > 0f ? time / len : 0f; }
			set { time = value * length; }
		}
		public float speed
		{
			get { return speedValue; }
			set { Sync(); speedValue = value; }
		}
	}

	public class Animation : Behaviour, IEnumerable
	{
		// a List of serializable states, so that a copy made by Instantiate has its own
		List<AnimationState> states = new List<AnimationState>();
		AnimationClip clipValue;

		public WrapMode wrapMode { get; set; }

		AnimationState Find(string name)
		{
			foreach (AnimationState s in states) if (s.name == name) return s;
			return null;
		}

		// null when there is no clip of that name, as in Unity
		public AnimationState this[string name] { get { return Find(name); } }
		public IEnumerator GetEnumerator() { return states.ToArray().GetEnumerator(); }

		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip == null) return;
			RemoveClip(newName);
			AnimationState s = new AnimationState(clip, newName);
			if (s.wrapMode == WrapMode.Default) s.wrapMode = wrapMode;
			states.Add(s);
		}
		public void RemoveClip(string clipName) { states.RemoveAll(s => s.name == clipName); }

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in states) if (s.enabled) return true;
				return false;
			}
		}

		// plays the default clip
		public bool Play() { return clipValue != null && Play(clipValue.name); }
		// plays the named state from its start (if it wasn't playing), stopping the others of its layer
		public bool Play(string animation)
		{
			AnimationState state = Find(animation);
			if (state == null)
			{
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
				return false;
			}
			foreach (AnimationState s in states)
				if (s != state && s.layer == state.layer && s.enabled) { s.enabled = false; s.time = 0f; }
			if (!state.enabled) state.time = 0f;
			state.enabled = true;
			state.weight = 1f;
			return true;
		}
		public void Rewind()
		{
			foreach (AnimationState s in states) s.time = 0f;
		}
	}
}
