using UnityEngine;

namespace JalteVex.RALTAVEL
{
	/// <summary>
	/// Easing, rounding and vector helpers.
	/// The eases follow the (t, b, c, d) convention: t = time, b = begin value, c = change, d = duration.
	/// </summary>
	public class MathHelper
	{
		protected MathHelper() { }

		#region Easing
		public static float EaseInQ(float t, float b = 0f, float c = 1f, float d = 1f)
		{
			t /= d;
			return c * t * t + b;
		}

		public static float EaseOutQ(float t, float b = 0f, float c = 1f, float d = 1f)
		{
			t /= d;
			return -c * t * (t - 2f) + b;
		}

		public static float EaseInOutQ(float t, float b = 0f, float c = 1f, float d = 1f)
		{
			t /= d / 2f;
			if (t < 1f)
				return c / 2f * t * t + b;
			t--;
			return -c / 2f * (t * (t - 2f) - 1f) + b;
		}

		public static float EaseOutCubic(float t, float b = 0f, float c = 1f, float d = 1f)
		{
			t = t / d - 1f;
			return c * (t * t * t + 1f) + b;
		}

		public static float EaseInQuint(float t, float b = 0f, float c = 1f, float d = 1f)
		{
			t /= d;
			return c * t * t * t * t * t + b;
		}

		public static float EaseInExpo(float t, float b = 0f, float c = 1f, float d = 1f)
		{
			if (t <= 0f)
				return b;
			return c * Mathf.Pow(2f, 10f * (t / d - 1f)) + b;
		}

		public static float EaseOutExpo(float t, float b = 0f, float c = 1f, float d = 1f)
		{
			if (t >= d)
				return b + c;
			return c * (-Mathf.Pow(2f, -10f * t / d) + 1f) + b;
		}

		/// <summary>
		/// Smooth 0..1 curve (smoothstep) of a lerp value.
		/// </summary>
		public static float LerpEase(float t)
		{
			t = Mathf.Clamp01(t);
			return t * t * (3f - 2f * t);
		}

		/// <summary>
		/// 0 at t = 0 and 1 at t = 1, overshooting and settling in the given number of bounces on the way.
		/// easeIn: start slow; fadeOut: the curve falls back to 0 at the end instead of settling at 1.
		/// </summary>
		public static float LerpBounce(float t, int bounces = 3, bool easeIn = false, bool fadeOut = false)
		{
			t = Mathf.Clamp01(t);
			if (easeIn)
				t = EaseInQ(t);

			float damping = (1f - t) * (1f - t);
			float value = 1f - damping * Mathf.Cos(t * Mathf.PI * (bounces + 0.5f));

			if (fadeOut)
				value *= 1f - EaseInQ(t);

			return value;
		}
		#endregion

		#region Rounding
		public static int RoundToInt(float value)
		{
			return (int)System.Math.Round(value, System.MidpointRounding.AwayFromZero);
		}

		public static float RoundWithPrecision(float value, int decimals)
		{
			return (float)System.Math.Round(value, Mathf.Clamp(decimals, 0, 15), System.MidpointRounding.AwayFromZero);
		}

		public static bool IsPowerOfTwo(int value)
		{
			return value > 0 && (value & (value - 1)) == 0;
		}

		/// <summary>
		/// Nearest power of two of value; roundUp gives the smallest power of two that is >= value.
		/// </summary>
		public static int MakePowerOfTwo(int value, bool roundUp)
		{
			if (value <= 1)
				return 1;
			if (IsPowerOfTwo(value))
				return value;

			int upper = 1;
			while (upper < value)
				upper <<= 1;

			if (roundUp)
				return upper;

			int lower = upper >> 1;
			return (value - lower) < (upper - value) ? lower : upper;
		}
		#endregion

		#region Angles & vectors
		/// <summary>
		/// Clamps an euler angle to [min, max], after bringing it into the -180..180 range.
		/// </summary>
		public static float ClampAngle(float angle, float min, float max)
		{
			angle = angle % 360f;
			if (angle > 180f)
				angle -= 360f;
			if (angle < -180f)
				angle += 360f;
			return Mathf.Clamp(angle, min, max);
		}

		/// <summary>
		/// Signed side of direction relative to forward, around the up axis: -1 full left .. 1 full right.
		/// </summary>
		public static float GetPosNegAnlge(Vector3 up, Vector3 forward, Vector3 direction)
		{
			Vector3 right = Vector3.Cross(up, forward);
			float angle = Vector3.Angle(forward, direction);
			float side = Vector3.Dot(right, direction) < 0f ? -1f : 1f;
			return Mathf.Clamp(side * Mathf.Sin(angle * Mathf.Deg2Rad), -1f, 1f);
		}

		/// <summary>
		/// Projection of vector on onNormal.
		/// </summary>
		public static Vector3 ProjectVector(Vector3 vector, Vector3 onNormal)
		{
			float sqrMag = Vector3.Dot(onNormal, onNormal);
			if (sqrMag < 0.0000001f)
				return Vector3.zero;
			return onNormal * (Vector3.Dot(vector, onNormal) / sqrMag);
		}

		/// <summary>
		/// Signed length of the projection of vector on onNormal.
		/// </summary>
		public static float ProjectVectorMag(Vector3 vector, Vector3 onNormal)
		{
			float mag = onNormal.magnitude;
			if (mag < 0.0000001f)
				return 0f;
			return Vector3.Dot(vector, onNormal) / mag;
		}
		#endregion
	}
}

/// <summary>
/// The same helper for the callers in the global namespace.
/// </summary>
public class MathHelper : JalteVex.RALTAVEL.MathHelper { }
