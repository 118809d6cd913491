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

		public static Vector3 NearestPoint(Vector3 lineStart, Vector3 lineEnd, Vector3 point)
		{
			return lineStart + (lineEnd - lineStart) * NearestPointFactor(lineStart, lineEnd, point);
		}

		public static Vector3 NearestPointStrict(Vector3 lineStart, Vector3 lineEnd, Vector3 point)
		{
			return lineStart + (lineEnd - lineStart) * Clamp01(NearestPointFactor(lineStart, lineEnd, point));
		}

		// Squared distances from p to the segment, as A* answers them.
		public static float DistancePointSegment(Vector3 a, Vector3 b, Vector3 p)
		{
			return (NearestPointStrict(a, b, p) - p).sqrMagnitude;
		}

		public static float DistancePointSegmentStrict(Vector3 a, Vector3 b, Vector3 p)
		{
			return (NearestPointStrict(a, b, p) - p).sqrMagnitude;
		}

		public static float MagnitudeXZ(Vector3 a, Vector3 b)
		{
			float dx = a.x - b.x, dz = a.z - b.z;
			return (float)Math.Sqrt(dx * dx + dz * dz);
		}

		public static float SqrMagnitudeXZ(Vector3 a, Vector3 b)
		{
			float dx = a.x - b.x, dz = a.z - b.z;
			return dx * dx + dz * dz;
		}

		public static Vector3 CubicBezier(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
		{
			t = Clamp01(t);
			float u = 1f - t;
			return u * u * u * p0 + 3f * u * u * t * p1 + 3f * u * t * t * p2 + t * t * t * p3;
		}

		public static float MapTo(float startMin, float startMax, float value)
		{
			return startMax == startMin ? 0f : Clamp01((value - startMin) / (startMax - startMin));
		}
	}
}
