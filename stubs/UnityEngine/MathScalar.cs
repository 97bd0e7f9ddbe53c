// Unity engine stand-in: math types Mathf and Random (float helpers, seeded random numbers), written from the game's callers.
using System;

namespace UnityEngine
{
	public struct Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;
		public const float Infinity = float.PositiveInfinity;

		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Cos(float f) { return (float)Math.Cos(f); }
		public static float Tan(float f) { return (float)Math.Tan(f); }
		public static float Atan(float f) { return (float)Math.Atan(f); }
		public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
		public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
		public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
		public static float Exp(float power) { return (float)Math.Exp(power); }
		public static float Log(float f) { return (float)Math.Log(f); }

		public static float Abs(float f) { return Math.Abs(f); }
		public static int Abs(int value) { return Math.Abs(value); }

		public static float Min(float a, float b) { return a < b ? a : b; }
		public static int Min(int a, int b) { return a < b ? a : b; }
		public static float Min(params float[] values)
		{
			if (values.Length == 0) return 0f;
			float m = values[0];
			for (int i = 1; i < values.Length; i++) if (values[i] < m) m = values[i];
			return m;
		}
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static int Max(int a, int b) { return a > b ? a : b; }
		public static float Max(params float[] values)
		{
			if (values.Length == 0) return 0f;
			float m = values[0];
			for (int i = 1; i < values.Length; i++) if (values[i] > m) m = values[i];
			return m;
		}

		public static float Clamp(float value, float min, float max) { return value < min ? min : (value > max ? max : value); }
		public static int Clamp(int value, int min, int max) { return value < min ? min : (value > max ? max : value); }
		public static float Clamp01(float value) { return Clamp(value, 0f, 1f); }

		// Unity rounds halves to even, like System.Math.Round
		public static float Round(float f) { return (float)Math.Round(f); }
		public static int RoundToInt(float f) { return (int)Math.Round(f); }
		public static float Floor(float f) { return (float)Math.Floor(f); }
		public static int FloorToInt(float f) { return (int)Math.Floor(f); }
		public static float Ceil(float f) { return (float)Math.Ceiling(f); }
		public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }

		public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
		/// <summary>Lerp between angles in degrees, going the short way round.</summary>
		public static float LerpAngle(float a, float b, float t) { return a + DeltaAngle(a, b) * Clamp01(t); }
		public static float DeltaAngle(float current, float target)
		{
			float delta = Repeat(target - current, 360f);
			return delta > 180f ? delta - 360f : delta;
		}
		public static float Repeat(float t, float length) { return Clamp(t - Floor(t / length) * length, 0f, length); }
		public static float PingPong(float t, float length) { t = Repeat(t, length * 2f); return length - Abs(t - length); }
	}

	/// <summary>Engine random numbers: one generator for the whole game, re-seeded through seed.</summary>
	public static class Random
	{
		/// <summary>
		/// Unity's Random throws when called from any thread but the main one; this stub takes a
		/// lock instead, so any thread can draw numbers from the one shared generator.
		/// </summary>
		static readonly object gate = new object();
		static int currentSeed = Environment.TickCount;
		/// <summary>
		/// The numbers come from System.Random, not Unity's Xorshift-based generator, so a given
		/// seed gives a different sequence here than in Unity; the same seed only repeats this
		/// stub's own sequence.
		/// </summary>
		static System.Random rng = new System.Random(currentSeed);

		public static int seed
		{
			get { lock (gate) return currentSeed; }
			set { lock (gate) { currentSeed = value; rng = new System.Random(value); } }
		}

		/// <summary>Float in [0, 1], both ends included.</summary>
		public static float value
		{
			get { lock (gate) return (float)(rng.Next() / (double)(int.MaxValue - 1)); }
		}

		/// <summary>Float in [min, max], both ends included.</summary>
		public static float Range(float min, float max) { return min + (max - min) * value; }

		/// <summary>Int in [min, max) - max excluded; min when both are equal; (max, min] when max is below min.</summary>
		public static int Range(int min, int max)
		{
			lock (gate)
			{
				if (min < max) return rng.Next(min, max);
				if (min > max) return min - rng.Next(0, min - max);
				return min;
			}
		}

		[Obsolete("Use Random.Range instead")]
		public static float RandomRange(float min, float max) { return Range(min, max); }
	}
}
