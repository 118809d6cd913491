// Stand-in for UnityEngine.Mathf: float maths helpers (trigonometry, clamping, interpolation, angles, damping, noise).
using System;

namespace UnityEngine
{
	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Infinity = float.PositiveInfinity;
		public const float NegativeInfinity = float.NegativeInfinity;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;
		public static readonly float Epsilon = float.Epsilon;

		#region Elementary functions

		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Cos(float f) { return (float)Math.Cos(f); }
		public static float Tan(float f) { return (float)Math.Tan(f); }
		public static float Asin(float f) { return (float)Math.Asin(f); }
		public static float Acos(float f) { return (float)Math.Acos(f); }
		public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
		public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
		public static float Abs(float f) { return Math.Abs(f); }
		public static int Abs(int value) { return Math.Abs(value); }
		public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
		public static float Log(float f) { return (float)Math.Log(f); }
		public static float Log(float f, float p) { return (float)Math.Log(f, p); }

		public static float Min(float a, float b) { return a < b ? a : b; }
		public static int Min(int a, int b) { return a < b ? a : b; }
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static int Max(int a, int b) { return a > b ? a : b; }

		public static float Min(params float[] values)
		{
			if (values == null || values.Length == 0)
				return 0f;
			float m = values[0];
			for (int i = 1; i < values.Length; i++)
				if (values[i] < m)
					m = values[i];
			return m;
		}

		public static int Min(params int[] values)
		{
			if (values == null || values.Length == 0)
				return 0;
			int m = values[0];
			for (int i = 1; i < values.Length; i++)
				if (values[i] < m)
					m = values[i];
			return m;
		}

		public static float Max(params float[] values)
		{
			if (values == null || values.Length == 0)
				return 0f;
			float m = values[0];
			for (int i = 1; i < values.Length; i++)
				if (values[i] > m)
					m = values[i];
			return m;
		}

		public static int Max(params int[] values)
		{
			if (values == null || values.Length == 0)
				return 0;
			int m = values[0];
			for (int i = 1; i < values.Length; i++)
				if (values[i] > m)
					m = values[i];
			return m;
		}

		#endregion

		#region Rounding

		// Round half to even, as System.Math.Round does by default (and as Unity does).
		public static float Round(float f) { return (float)Math.Round(f); }
		public static float Floor(float f) { return (float)Math.Floor(f); }
		public static int RoundToInt(float f) { return (int)Math.Round(f); }
		public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
		public static int FloorToInt(float f) { return (int)Math.Floor(f); }

		// 1 for zero and positive numbers, -1 for negative ones.
		public static float Sign(float f) { return f >= 0f ? 1f : -1f; }

		#endregion

		#region Clamping and interpolation

		public static float Clamp(float value, float min, float max)
		{
			if (value < min)
				return min;
			if (value > max)
				return max;
			return value;
		}

		public static int Clamp(int value, int min, int max)
		{
			if (value < min)
				return min;
			if (value > max)
				return max;
			return value;
		}

		public static float Clamp01(float value)
		{
			if (value < 0f)
				return 0f;
			if (value > 1f)
				return 1f;
			return value;
		}

		public static float Lerp(float a, float b, float t)
		{
			return a + (b - a) * Clamp01(t);
		}

		public static float LerpUnclamped(float a, float b, float t)
		{
			return a + (b - a) * t;
		}

		// Where value lies between a and b, as 0..1 (0 when a == b).
		public static float InverseLerp(float a, float b, float value)
		{
			if (a == b)
				return 0f;
			return Clamp01((value - a) / (b - a));
		}

		public static float MoveTowards(float current, float target, float maxDelta)
		{
			if (Math.Abs(target - current) <= maxDelta)
				return target;
			return current + Sign(target - current) * maxDelta;
		}

		#endregion

		#region Repetition and angles

		// t wrapped into [0, length).
		public static float Repeat(float t, float length)
		{
			return Clamp(t - Floor(t / length) * length, 0f, length);
		}

		// Shortest signed difference from current to target, in degrees (-180..180].
		public static float DeltaAngle(float current, float target)
		{
			float delta = Repeat(target - current, 360f);
			if (delta > 180f)
				delta -= 360f;
			return delta;
		}

		public static float LerpAngle(float a, float b, float t)
		{
			return a + DeltaAngle(a, b) * Clamp01(t);
		}

		#endregion

		#region Damping

		// A critically damped spring towards target; smoothTime is roughly the time to get there.
		// deltaTime is passed explicitly (the game never calls these; Unity's Time.deltaTime default is left out).
		// The exponential decay is approximated by a rational function of omega * dt.
		public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime, float maxSpeed, float deltaTime)
		{
			smoothTime = Max(0.0001f, smoothTime);
			float omega = 2f / smoothTime;
			float x = omega * deltaTime;
			float decay = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);

			float goal = target;
			float change = current - target;
			float maxChange = maxSpeed * smoothTime;
			change = Clamp(change, -maxChange, maxChange);
			target = current - change;

			float temp = (currentVelocity + omega * change) * deltaTime;
			currentVelocity = (currentVelocity - omega * temp) * decay;
			float result = target + (change + temp) * decay;

			// Do not overshoot the goal.
			if ((goal - current > 0f) == (result > goal))
			{
				result = goal;
				currentVelocity = 0f;
			}
			return result;
		}

		#endregion
	}
}
