// Stand-in for UnityEngine.Bounds: an axis-aligned box kept as center and extents (half the size).
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Bounds : IEquatable<Bounds>
	{
		private Vector3 m_Center;
		private Vector3 m_Extents;

		public Bounds(Vector3 center, Vector3 size)
		{
			m_Center = center;
			m_Extents = size * 0.5f;
		}

		#region Properties

		public Vector3 center
		{
			get { return m_Center; }
			set { m_Center = value; }
		}

		public Vector3 size
		{
			get { return m_Extents * 2f; }
			set { m_Extents = value * 0.5f; }
		}

		public Vector3 extents
		{
			get { return m_Extents; }
			set { m_Extents = value; }
		}

		public Vector3 min
		{
			get { return m_Center - m_Extents; }
			set { SetMinMax(value, max); }
		}

		public Vector3 max
		{
			get { return m_Center + m_Extents; }
			set { SetMinMax(min, value); }
		}

		#endregion

		#region Changing

		public void SetMinMax(Vector3 min, Vector3 max)
		{
			m_Extents = (max - min) * 0.5f;
			m_Center = min + m_Extents;
		}

		// Grows the box to hold point.
		public void Encapsulate(Vector3 point)
		{
			SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point));
		}

		// Grows the box to hold bounds.
		public void Encapsulate(Bounds bounds)
		{
			SetMinMax(Vector3.Min(min, bounds.min), Vector3.Max(max, bounds.max));
		}

		// Grows the size by amount along every axis.
		public void Expand(float amount)
		{
			amount *= 0.5f;
			m_Extents += new Vector3(amount, amount, amount);
		}

		public void Expand(Vector3 amount)
		{
			m_Extents += amount * 0.5f;
		}

		#endregion

		#region Queries

		// Inclusive of the faces.
		public bool Contains(Vector3 point)
		{
			Vector3 lo = min;
			Vector3 hi = max;
			return point.x >= lo.x && point.x <= hi.x
				&& point.y >= lo.y && point.y <= hi.y
				&& point.z >= lo.z && point.z <= hi.z;
		}

		// True when the boxes overlap or touch.
		public bool Intersects(Bounds bounds)
		{
			Vector3 lo = min, hi = max;
			Vector3 otherLo = bounds.min, otherHi = bounds.max;
			return lo.x <= otherHi.x && hi.x >= otherLo.x
				&& lo.y <= otherHi.y && hi.y >= otherLo.y
				&& lo.z <= otherHi.z && hi.z >= otherLo.z;
		}

		// The point of the box nearest to point (point itself when inside).
		public Vector3 ClosestPoint(Vector3 point)
		{
			Vector3 lo = min;
			Vector3 hi = max;
			return new Vector3(
				Mathf.Clamp(point.x, lo.x, hi.x),
				Mathf.Clamp(point.y, lo.y, hi.y),
				Mathf.Clamp(point.z, lo.z, hi.z));
		}

		// Squared distance from point to the box (0 inside).
		public float SqrDistance(Vector3 point)
		{
			return (ClosestPoint(point) - point).sqrMagnitude;
		}

		#endregion

		#region Equality and text

		public static bool operator ==(Bounds a, Bounds b)
		{
			return a.m_Center == b.m_Center && a.m_Extents == b.m_Extents;
		}

		public static bool operator !=(Bounds a, Bounds b)
		{
			return !(a == b);
		}

		public bool Equals(Bounds other)
		{
			return m_Center.Equals(other.m_Center) && m_Extents.Equals(other.m_Extents);
		}

		public override bool Equals(object other)
		{
			return other is Bounds && Equals((Bounds)other);
		}

		public override int GetHashCode()
		{
			return m_Center.GetHashCode() ^ (m_Extents.GetHashCode() << 2);
		}

		public override string ToString()
		{
			return "Center: " + m_Center.ToString() + ", Extents: " + m_Extents.ToString();
		}

		public string ToString(string format)
		{
			return "Center: " + m_Center.ToString(format) + ", Extents: " + m_Extents.ToString(format);
		}

		#endregion
	}
}
