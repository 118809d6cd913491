// Stand-in for UnityEngine.Quaternion: a rotation as a unit quaternion (x, y, z, w); Euler angles in degrees, applied Z, then X, then Y.
using System;
using System.Globalization;

namespace UnityEngine
{
	[Serializable]
	public struct Quaternion : IEquatable<Quaternion>
	{
		public const float kEpsilon = 1e-6f;

		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

		#region Instance members

		public float this[int index]
		{
			get
			{
				switch (index)
				{
					case 0: return x;
					case 1: return y;
					case 2: return z;
					case 3: return w;
					default: throw new IndexOutOfRangeException("Invalid Quaternion index " + index);
				}
			}
			set
			{
				switch (index)
				{
					case 0: x = value; break;
					case 1: y = value; break;
					case 2: z = value; break;
					case 3: w = value; break;
					default: throw new IndexOutOfRangeException("Invalid Quaternion index " + index);
				}
			}
		}

		public void Set(float newX, float newY, float newZ, float newW)
		{
			x = newX;
			y = newY;
			z = newZ;
			w = newW;
		}

		// Euler angles in degrees, each in [0, 360).
		public Vector3 eulerAngles
		{
			get { return ToEulerDegrees(this); }
			set { this = Euler(value); }
		}

		public Quaternion normalized { get { return Normalize(this); } }

		public void Normalize()
		{
			this = Normalize(this);
		}

		// The rotation as an angle in degrees about a unit axis.
		public void ToAngleAxis(out float angle, out Vector3 axis)
		{
			Quaternion q = Normalize(this);
			if (q.w < 0f)
				q = new Quaternion(-q.x, -q.y, -q.z, -q.w);
			float sinHalf = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z);
			angle = 2f * (float)Math.Atan2(sinHalf, q.w) * Mathf.Rad2Deg;
			if (sinHalf < 1e-6f)
				axis = Vector3.right;
			else
				axis = new Vector3(q.x / sinHalf, q.y / sinHalf, q.z / sinHalf);
		}

		#endregion

		#region Construction

		// Rotation by angle degrees about axis (clockwise looking along the axis, as in Unity's left-handed space).
		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			Vector3 n = axis.normalized;
			if (n.sqrMagnitude == 0f)
				return identity;
			double half = angle * Mathf.Deg2Rad * 0.5;
			float s = (float)Math.Sin(half);
			return new Quaternion(n.x * s, n.y * s, n.z * s, (float)Math.Cos(half));
		}

		// Rotates z degrees about z, then x degrees about x, then y degrees about y.
		public static Quaternion Euler(float x, float y, float z)
		{
			double hx = x * Mathf.Deg2Rad * 0.5;
			double hy = y * Mathf.Deg2Rad * 0.5;
			double hz = z * Mathf.Deg2Rad * 0.5;
			Quaternion qx = new Quaternion((float)Math.Sin(hx), 0f, 0f, (float)Math.Cos(hx));
			Quaternion qy = new Quaternion(0f, (float)Math.Sin(hy), 0f, (float)Math.Cos(hy));
			Quaternion qz = new Quaternion(0f, 0f, (float)Math.Sin(hz), (float)Math.Cos(hz));
			return qy * qx * qz;
		}

		public static Quaternion Euler(Vector3 euler)
		{
			return Euler(euler.x, euler.y, euler.z);
		}

		// The rotation whose local z points along forward and whose local y is as close to upwards as possible.
		public static Quaternion LookRotation(Vector3 forward)
		{
			return LookRotation(forward, Vector3.up);
		}

		public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
		{
			Vector3 zAxis = forward.normalized;
			// A zero forward gives identity with no message, where Unity also returns identity but
			// logs that the look rotation viewing vector is zero.
			if (zAxis.sqrMagnitude == 0f)
				return identity;
			Vector3 xAxis = Vector3.Cross(upwards, zAxis);
			if (xAxis.sqrMagnitude < 1e-12f)
				return FromToRotation(Vector3.forward, zAxis);
			xAxis = xAxis.normalized;
			Vector3 yAxis = Vector3.Cross(zAxis, xAxis);
			return FromBasis(xAxis, yAxis, zAxis);
		}

		// The shortest rotation that turns fromDirection onto toDirection.
		public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
		{
			Vector3 a = fromDirection.normalized;
			Vector3 b = toDirection.normalized;
			if (a.sqrMagnitude == 0f || b.sqrMagnitude == 0f)
				return identity;
			float cos = Mathf.Clamp(Vector3.Dot(a, b), -1f, 1f);
			if (cos > 1f - 1e-7f)
				return identity;
			Vector3 axis = Vector3.Cross(a, b);
			if (axis.sqrMagnitude < 1e-12f)
				axis = Vector3.AnyPerpendicular(a);
			return AngleAxis((float)Math.Acos(cos) * Mathf.Rad2Deg, axis);
		}

		// The rotation taking the unit axes to the given orthonormal axes (the columns of its matrix).
		internal static Quaternion FromBasis(Vector3 xAxis, Vector3 yAxis, Vector3 zAxis)
		{
			float m00 = xAxis.x, m01 = yAxis.x, m02 = zAxis.x;
			float m10 = xAxis.y, m11 = yAxis.y, m12 = zAxis.y;
			float m20 = xAxis.z, m21 = yAxis.z, m22 = zAxis.z;
			float trace = m00 + m11 + m22;
			Quaternion q;
			if (trace > 0f)
			{
				float s = (float)Math.Sqrt(trace + 1f) * 2f;
				q = new Quaternion((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, 0.25f * s);
			}
			else if (m00 > m11 && m00 > m22)
			{
				float s = (float)Math.Sqrt(1f + m00 - m11 - m22) * 2f;
				q = new Quaternion(0.25f * s, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s);
			}
			else if (m11 > m22)
			{
				float s = (float)Math.Sqrt(1f + m11 - m00 - m22) * 2f;
				q = new Quaternion((m01 + m10) / s, 0.25f * s, (m12 + m21) / s, (m02 - m20) / s);
			}
			else
			{
				float s = (float)Math.Sqrt(1f + m22 - m00 - m11) * 2f;
				q = new Quaternion((m02 + m20) / s, (m12 + m21) / s, 0.25f * s, (m10 - m01) / s);
			}
			return Normalize(q);
		}

		#endregion

		#region Euler decomposition

		private static float WrapDegrees(float angle)
		{
			angle %= 360f;
			if (angle < 0f)
				angle += 360f;
			if (angle >= 360f)
				angle -= 360f;
			return angle;
		}

		// Inverse of Euler: the rotation matrix is Ry * Rx * Rz, whose entries give the angles back.
		private static Vector3 ToEulerDegrees(Quaternion q)
		{
			q = Normalize(q);
			float xx = q.x * q.x, yy = q.y * q.y, zz = q.z * q.z;
			float xy = q.x * q.y, xz = q.x * q.z, yz = q.y * q.z;
			float wx = q.w * q.x, wy = q.w * q.y, wz = q.w * q.z;

			float m00 = 1f - 2f * (yy + zz);
			float m02 = 2f * (xz + wy);
			float m10 = 2f * (xy + wz);
			float m11 = 1f - 2f * (xx + zz);
			float m12 = 2f * (yz - wx);
			float m20 = 2f * (xz - wy);
			float m22 = 1f - 2f * (xx + yy);

			float sinX = Mathf.Clamp(-m12, -1f, 1f);
			float ex, ey, ez;
			ex = (float)Math.Asin(sinX);
			if (Math.Abs(sinX) < 0.99999f)
			{
				ey = (float)Math.Atan2(m02, m22);
				ez = (float)Math.Atan2(m10, m11);
			}
			else
			{
				// Gimbal lock: only y + z (or y - z) is known; put it all in y.
				ey = (float)Math.Atan2(-m20, m00);
				ez = 0f;
			}
			return new Vector3(WrapDegrees(ex * Mathf.Rad2Deg), WrapDegrees(ey * Mathf.Rad2Deg), WrapDegrees(ez * Mathf.Rad2Deg));
		}

		#endregion

		#region Interpolation and comparison

		public static float Dot(Quaternion a, Quaternion b)
		{
			return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
		}

		// Angle in degrees of the rotation between a and b.
		public static float Angle(Quaternion a, Quaternion b)
		{
			float dot = Math.Min(Math.Abs(Dot(a, b)), 1f);
			if (dot > 1f - kEpsilon)
				return 0f;
			return (float)Math.Acos(dot) * 2f * Mathf.Rad2Deg;
		}

		public static Quaternion Inverse(Quaternion rotation)
		{
			float sqr = Dot(rotation, rotation);
			if (sqr == 0f)
				return rotation;
			return new Quaternion(-rotation.x / sqr, -rotation.y / sqr, -rotation.z / sqr, rotation.w / sqr);
		}

		public static Quaternion Normalize(Quaternion q)
		{
			float mag = (float)Math.Sqrt(Dot(q, q));
			if (mag < Mathf.Epsilon)
				return identity;
			return new Quaternion(q.x / mag, q.y / mag, q.z / mag, q.w / mag);
		}

		// Component-wise blend along the shorter way round, then normalized.
		public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
		{
			return LerpUnclamped(a, b, Mathf.Clamp01(t));
		}

		public static Quaternion LerpUnclamped(Quaternion a, Quaternion b, float t)
		{
			if (Dot(a, b) < 0f)
				b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
			return Normalize(new Quaternion(
				a.x + (b.x - a.x) * t,
				a.y + (b.y - a.y) * t,
				a.z + (b.z - a.z) * t,
				a.w + (b.w - a.w) * t));
		}

		// Constant-speed blend along the shorter arc.
		public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
		{
			return SlerpUnclamped(a, b, Mathf.Clamp01(t));
		}

		public static Quaternion SlerpUnclamped(Quaternion a, Quaternion b, float t)
		{
			a = Normalize(a);
			b = Normalize(b);
			float cos = Dot(a, b);
			if (cos < 0f)
			{
				b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
				cos = -cos;
			}
			if (cos > 0.9995f)
				return LerpUnclamped(a, b, t);
			double theta = Math.Acos(Math.Min(cos, 1f));
			double sinTheta = Math.Sin(theta);
			float wa = (float)(Math.Sin((1.0 - t) * theta) / sinTheta);
			float wb = (float)(Math.Sin(t * theta) / sinTheta);
			return Normalize(new Quaternion(
				a.x * wa + b.x * wb,
				a.y * wa + b.y * wb,
				a.z * wa + b.z * wb,
				a.w * wa + b.w * wb));
		}

		#endregion

		#region Operators

		// Composition: (a * b) applies b first, then a.
		public static Quaternion operator *(Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		// Rotates the point by the rotation.
		public static Vector3 operator *(Quaternion rotation, Vector3 point)
		{
			Vector3 u = new Vector3(rotation.x, rotation.y, rotation.z);
			float s = rotation.w;
			Vector3 t = 2f * Vector3.Cross(u, point);
			return point + s * t + Vector3.Cross(u, t);
		}

		// Nearly the same quaternion (their dot product within 1e-6 of 1).
		public static bool operator ==(Quaternion a, Quaternion b)
		{
			return Dot(a, b) > 1f - kEpsilon;
		}

		public static bool operator !=(Quaternion a, Quaternion b)
		{
			return !(a == b);
		}

		#endregion

		#region Equality and text

		public bool Equals(Quaternion other)
		{
			return x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z) && w.Equals(other.w);
		}

		public override bool Equals(object other)
		{
			return other is Quaternion && Equals((Quaternion)other);
		}

		public override int GetHashCode()
		{
			return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1);
		}

		public override string ToString()
		{
			return ToString("F1");
		}

		public string ToString(string format)
		{
			return "(" + x.ToString(format, CultureInfo.InvariantCulture) + ", "
				+ y.ToString(format, CultureInfo.InvariantCulture) + ", "
				+ z.ToString(format, CultureInfo.InvariantCulture) + ", "
				+ w.ToString(format, CultureInfo.InvariantCulture) + ")";
		}

		#endregion
	}
}
