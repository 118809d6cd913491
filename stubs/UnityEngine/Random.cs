// Stand-in for UnityEngine.Random: a seedable pseudo-random generator with Unity's ranges and shapes.
using System;

namespace UnityEngine
{
	public static class Random
	{
		private static int s_seed = Environment.TickCount;
		private static System.Random s_pGenerator = new System.Random(s_seed);

		// Setting the seed restarts the sequence.
		public static int seed
		{
			get { return s_seed; }
			set
			{
				s_seed = value;
				s_pGenerator = new System.Random(value);
			}
		}

		// 0..1, both ends included.
		public static float value
		{
			get { return (float)(s_pGenerator.Next(0, 16777217) / 16777216.0); }
		}

		// min..max, both ends included.
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		// min..max-1 (max excluded); min when the range is empty.
		public static int Range(int min, int max)
		{
			if (min == max)
				return min;
			if (max > min)
				return (int)(min + (long)(s_pGenerator.NextDouble() * ((long)max - min)));
			// Reversed: max+1..min.
			return (int)(min - (long)(s_pGenerator.NextDouble() * ((long)min - max)));
		}

		// A uniformly distributed rotation (from three uniform numbers, mapped onto the unit 4-sphere).
		public static Quaternion rotation
		{
			get
			{
				double u1 = s_pGenerator.NextDouble();
				double u2 = s_pGenerator.NextDouble() * 2.0 * Math.PI;
				double u3 = s_pGenerator.NextDouble() * 2.0 * Math.PI;
				double a = Math.Sqrt(1.0 - u1);
				double b = Math.Sqrt(u1);
				return new Quaternion((float)(a * Math.Sin(u2)), (float)(a * Math.Cos(u2)), (float)(b * Math.Sin(u3)), (float)(b * Math.Cos(u3)));
			}
		}
	}
}
