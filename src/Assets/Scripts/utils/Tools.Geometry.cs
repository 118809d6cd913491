using System.Collections.Generic;

using UnityEngine;

namespace alrato
{
	/// <summary>
	/// Geometry on the ground plane (x, z), sectors, angles and overlaps; random values.
	/// </summary>
	public static partial class Tools
	{
		#region Ground plane
		// The point on the ground plane (y = 0).
		public static Vector3 HorizontalPosition(Vector3 v)
		{
			return new Vector3(v.x, 0.0f, v.z);
		}

		// The direction on the ground plane, unit length (zero stays zero).
		public static Vector3 HorizontalNormalize(Vector3 v)
		{
			return new Vector3(v.x, 0.0f, v.z).normalized;
		}

		// The yaw of the direction in degrees: 0 along +z, 90 along +x.
		public static float HorizontalAngle(Vector3 direction)
		{
			return Mathf.Atan2(direction.x, direction.z) * Mathf.Rad2Deg;
		}

		public static float XZSqrMagnitude(Vector3 a, Vector3 b)
		{
			float dx = a.x - b.x;
			float dz = a.z - b.z;
			return dx * dx + dz * dz;
		}

		// The larger side of the bounds on the ground plane.
		public static float MaxXZ(Bounds bounds)
		{
			return Mathf.Max(bounds.size.x, bounds.size.z);
		}
		#endregion

		#region Angles and sectors
		// The angle brought to -180..180 and clamped to min..max.
		public static float ClampAngle(float angle, float min, float max)
		{
			angle = Mathf.Repeat(angle + 180.0f, 360.0f) - 180.0f;
			return Mathf.Clamp(angle, min, max);
		}

		// Where the point lies in the sector from the centre along the direction, as far as the distance and the angle
		// (each way) reach: 0 at the centre dead ahead, up to 1 at the edge of the sector, above 1 outside it.
		// Inside it is the mean of the share of the distance and the share of the angle.
		public static float PointInSectorValue(Vector3 center, Vector3 point, Vector3 direction, float distance, float angle)
		{
			Vector3 offset = point - center;
			float d = distance > 0.0f ? offset.magnitude / distance : float.PositiveInfinity;

			Vector3 flat = HorizontalPosition(offset);
			float deviation = flat.sqrMagnitude > 0.0f ? Vector3.Angle(HorizontalNormalize(direction), flat) : 0.0f;
			float a = angle > 0.0f ? deviation / angle : (deviation > 0.0f ? float.PositiveInfinity : 0.0f);

			if (d <= 1.0f && a <= 1.0f)
			{
				return (d + a) * 0.5f;
			}

			return Mathf.Max(d, a);
		}

		// The radius of the circle through the corners of an isosceles triangle (legs side, base b).
		public static float CircleRadiusIsoTriangle(float side, float b)
		{
			float q = 4.0f * side * side - b * b;
			if (q <= 0.0f)
			{
				return b * 0.5f;
			}

			return side * side / Mathf.Sqrt(q);
		}

		// Where the screen point's ray from the camera meets the plane (the ray's origin on the plane when it does not).
		public static Vector3 ScreenPointToWorldPointOnPlane(Vector3 screenPoint, Plane plane, Camera camera)
		{
			Ray ray = camera.ScreenPointToRay(screenPoint);

			float enter;
			if (plane.Raycast(ray, out enter))
			{
				return ray.GetPoint(enter);
			}

			return ray.origin - plane.normal * plane.GetDistanceToPoint(ray.origin);
		}
		#endregion

		#region Colliders
		// The gap between two colliders, measured from the first one's side facing the point.
		public static float Distance(Vector3 position, Collider a, Collider b)
		{
			if (a == null || b == null)
			{
				Vector3 pa = a != null ? a.bounds.center : position;
				Vector3 pb = b != null ? b.bounds.center : position;
				return Vector3.Distance(pa, pb);
			}

			Vector3 onB = b.ClosestPointOnBounds(position);
			Vector3 onA = a.ClosestPointOnBounds(onB);
			onB = b.ClosestPointOnBounds(onA);

			return Vector3.Distance(onA, onB);
		}

		// The colliders (on any layer, triggers too) whose bounds meet a box of the bounds' size at the position.
		public static Collider[] OverlapBounds(Vector3 position, Bounds bounds)
		{
			Bounds box = new Bounds(position, bounds.size);
			Collider[] colliders = Physics.OverlapSphere(position, bounds.extents.magnitude, ~0);

			List<Collider> result = new List<Collider>(colliders.Length);
			for (int i = 0; i < colliders.Length; ++i)
			{
				if (colliders[i] != null && colliders[i].bounds.Intersects(box))
				{
					result.Add(colliders[i]);
				}
			}

			return result.ToArray();
		}
		#endregion

		#region Values
		// Never below zero.
		public static float ClampNoneZero(float value)
		{
			return Mathf.Max(value, 0.0f);
		}

		public static Vector3 ClampNoneZero(Vector3 value)
		{
			return new Vector3(Mathf.Max(value.x, 0.0f), Mathf.Max(value.y, 0.0f), Mathf.Max(value.z, 0.0f));
		}

		// A random value in min..max; the deviation (0..1) is how far from the middle it may go (1: all the range).
		public static float RandomRangeDeviation(float min, float max, float deviation)
		{
			float middle = (min + max) * 0.5f;
			float half = (max - min) * 0.5f * Mathf.Clamp01(deviation);
			return Random.Range(middle - half, middle + half);
		}

		// A random value in min..max with a random sign.
		public static float RandomSignRange(float min, float max)
		{
			float value = Random.Range(min, max);
			return Random.Range(0, 2) == 0 ? -value : value;
		}
		#endregion
	}
}
