// Stand-in for the A* Pathfinding Project's Pathfinding.AstarMath: small geometry helpers.
using System;
using UnityEngine;

namespace Pathfinding
{
	public static class AstarMath
	{
		public static float Clamp01(float a) { return a < 0f ? 0f : a > 1f ? 1f : a; }

		public static float Clamp(float a, float b, float c) { return a < b ? b : a > c ? c : a; }

		public static int Clamp(int a, int b, int c) { return a < b ? b : a > c ? c : a; }

		public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }

		public static int Max(int a, int b) { return a > b ? a : b; }

		public static int Min(int a, int b) { return a < b ? a : b; }

		// Where the point falls along the line, 0 at lineStart and 1 at lineEnd (not clamped).
		public static float NearestPointFactor(Vector3 lineStart, Vector3 lineEnd, Vector3 point)
		{
			Vector3 dir = lineEnd - lineStart;
			float sqr = dir.sqrMagnitude;
			if (sqr <= 0f) return 0f;
			return Vector3.Dot(point - lineStart, dir) / sqr;
		}

		public static float NearestPointFactor(Int3 lineStart, Int3 lineEnd, Int3 point)
		{
			Int3 dir = lineEnd - lineStart;
			double sqr = dir.sqrMagnitudeLong;
			if (sqr <= 0) return 0f;
			return (float)(Int3.DotLong(point - lineStart, dir) / sqr);
		}
	}
}
