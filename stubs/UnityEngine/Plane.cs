// Stand-in for UnityEngine.Plane: the points p with Dot(normal, p) + distance == 0.
using System;
using System.Globalization;

namespace UnityEngine
{
	[Serializable]
	public struct Plane
	{
		private Vector3 m_Normal;
		private float m_Distance;

		// Through inPoint, facing inNormal.
		public Plane(Vector3 inNormal, Vector3 inPoint)
		{
			m_Normal = inNormal.normalized;
			m_Distance = -Vector3.Dot(m_Normal, inPoint);
		}

		public Plane(Vector3 inNormal, float d)
		{
			m_Normal = inNormal.normalized;
			m_Distance = d;
		}

		// Through three points; the normal is Cross(b - a, c - a), normalized.
		public Plane(Vector3 a, Vector3 b, Vector3 c)
		{
			m_Normal = Vector3.Cross(b - a, c - a).normalized;
			m_Distance = -Vector3.Dot(m_Normal, a);
		}

		public Vector3 normal
		{
			get { return m_Normal; }
			set { m_Normal = value; }
		}

		// Signed distance from the plane to the origin, measured against the normal.
		public float distance
		{
			get { return m_Distance; }
			set { m_Distance = value; }
		}

		public void SetNormalAndPosition(Vector3 inNormal, Vector3 inPoint)
		{
			m_Normal = inNormal.normalized;
			m_Distance = -Vector3.Dot(m_Normal, inPoint);
		}

		// Positive on the side the normal points to.
		public float GetDistanceToPoint(Vector3 point)
		{
			return Vector3.Dot(m_Normal, point) + m_Distance;
		}

		// Distance along the ray to the plane. False (enter 0) when parallel; false with a negative enter when the plane is behind.
		public bool Raycast(Ray ray, out float enter)
		{
			float along = Vector3.Dot(ray.direction, m_Normal);
			float offset = -Vector3.Dot(ray.origin, m_Normal) - m_Distance;
			// Treats |along| below 1e-6 as parallel. Unity's Plane.Raycast uses
			// Mathf.Approximately against zero, whose tolerance there is far smaller.
			if (Math.Abs(along) < 1e-6f)
			{
				enter = 0f;
				return false;
			}
			enter = offset / along;
			return enter > 0f;
		}

		public override string ToString()
		{
			return "(normal:" + m_Normal.ToString() + ", distance:" + m_Distance.ToString("F1", CultureInfo.InvariantCulture) + ")";
		}
	}
}
