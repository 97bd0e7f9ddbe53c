// Unity engine stand-in: math types AnimationCurve, Keyframe and WrapMode (curve evaluation by Hermite interpolation), written from the game's callers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Clamp = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8,
	}

	[Serializable]
	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;
	}

	/// <summary>Curve through keys sorted by time; between two keys a cubic Hermite spline built from their tangents.</summary>
	[Serializable]
	public class AnimationCurve
	{
		readonly List<Keyframe> m_keys = new List<Keyframe>();

		public WrapMode preWrapMode = WrapMode.Clamp;
		public WrapMode postWrapMode = WrapMode.Clamp;

		public AnimationCurve() { }

		public float Evaluate(float time)
		{
			int n = m_keys.Count;
			if (n == 0) return 0f;
			if (n == 1) return m_keys[0].value;
			Keyframe first = m_keys[0], last = m_keys[n - 1];
			float span = last.time - first.time;
			if (time < first.time) time = Wrap(time, first.time, span, preWrapMode);
			else if (time > last.time) time = Wrap(time, first.time, span, postWrapMode);
			if (time <= first.time) return first.value;
			if (time >= last.time) return last.value;

			int i = 1;
			while (m_keys[i].time < time) i++;
			Keyframe k0 = m_keys[i - 1], k1 = m_keys[i];
			float dt = k1.time - k0.time;
			if (dt <= 0f) return k1.value;
			// an infinite tangent means a step: hold the left key's value
			if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
			float s = (time - k0.time) / dt, s2 = s * s, s3 = s2 * s;
			float h00 = 2f * s3 - 3f * s2 + 1f, h10 = s3 - 2f * s2 + s, h01 = -2f * s3 + 3f * s2, h11 = s3 - s2;
			return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
		}

		static float Wrap(float time, float start, float span, WrapMode mode)
		{
			if (span <= 0f) return start;
			if (mode == WrapMode.Loop) return start + Mathf.Repeat(time - start, span);
			if (mode == WrapMode.PingPong) return start + Mathf.PingPong(time - start, span);
			return time; // Clamp / ClampForever / Once / Default: hold the end key's value
		}
	}
}
