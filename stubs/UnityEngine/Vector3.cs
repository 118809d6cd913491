// Stand-in for UnityEngine.Vector3: a 3D vector (left-handed, y up, z forward) with Unity's operators and helpers.
using System;
using System.Globalization;

namespace UnityEngine
{
	/// <summary>
	/// Unlike Unity's Vector3, this stub defines no Reflect, SignedAngle, RotateTowards or
	/// OrthoNormalize, so code calling them does not compile against it.
	/// </summary>
	[Serializable]
	public struct Vector3 : IEquatable<Vector3>
	{
		public const float kEpsilon = 1e-5f;

		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public Vector3(float x, float y)
		{
			this.x = x;
			this.y = y;
			this.z = 0f;
		}

		#region Constants

		public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
		public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
		public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
		public static Vector3 down { get { return new Vector3(0f, -1f, 0f); } }
		public static Vector3 left { get { return new Vector3(-1f, 0f, 0f); } }
		public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }
		public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }
		public static Vector3 back { get { return new Vector3(0f, 0f, -1f); } }

		#endregion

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
					default: throw new IndexOutOfRangeException("Invalid Vector3 index " + index);
				}
			}
			set
			{
				switch (index)
				{
					case 0: x = value; break;
					case 1: y = value; break;
					case 2: z = value; break;
					default: throw new IndexOutOfRangeException("Invalid Vector3 index " + index);
				}
			}
		}

		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }

		public float sqrMagnitude { get { return x * x + y * y + z * z; } }

		public Vector3 normalized { get { return Normalize(this); } }

		public void Normalize()
		{
			this = Normalize(this);
		}

		public void Set(float newX, float newY, float newZ)
		{
			x = newX;
			y = newY;
			z = newZ;
		}

		public void Scale(Vector3 scale)
		{
			x *= scale.x;
			y *= scale.y;
			z *= scale.z;
		}

		#endregion

		#region Static functions

		// The unit vector along v, or zero when v is too short to have a direction.
		public static Vector3 Normalize(Vector3 value)
		{
			float mag = value.magnitude;
			if (mag > kEpsilon)
				return value / mag;
			return zero;
		}

		public static float Dot(Vector3 a, Vector3 b)
		{
			return a.x * b.x + a.y * b.y + a.z * b.z;
		}

		public static Vector3 Cross(Vector3 a, Vector3 b)
		{
			return new Vector3(
				a.y * b.z - a.z * b.y,
				a.z * b.x - a.x * b.z,
				a.x * b.y - a.y * b.x);
		}

		public static float Distance(Vector3 a, Vector3 b)
		{
			return (a - b).magnitude;
		}

		public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
		{
			return LerpUnclamped(a, b, Mathf.Clamp01(t));
		}

		public static Vector3 LerpUnclamped(Vector3 a, Vector3 b, float t)
		{
			return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
		}

		// Turns the direction of a towards b along the great circle and blends the lengths linearly.
		public static Vector3 Slerp(Vector3 a, Vector3 b, float t)
		{
			return SlerpUnclamped(a, b, Mathf.Clamp01(t));
		}

		public static Vector3 SlerpUnclamped(Vector3 a, Vector3 b, float t)
		{
			float magA = a.magnitude;
			float magB = b.magnitude;
			if (magA < kEpsilon || magB < kEpsilon)
				return LerpUnclamped(a, b, t);

			Vector3 dirA = a / magA;
			Vector3 dirB = b / magB;
			float cos = Mathf.Clamp(Dot(dirA, dirB), -1f, 1f);
			float length = magA + (magB - magA) * t;
			if (cos > 1f - 1e-6f)
				return Normalize(LerpUnclamped(dirA, dirB, t)) * length;

			Vector3 axis = Cross(dirA, dirB);
			if (axis.sqrMagnitude < 1e-12f)
				axis = AnyPerpendicular(dirA);
			float angle = (float)Math.Acos(cos) * t * Mathf.Rad2Deg;
			return (Quaternion.AngleAxis(angle, axis) * dirA) * length;
		}

		// Some unit vector at right angles to v (v non-zero).
		internal static Vector3 AnyPerpendicular(Vector3 v)
		{
			Vector3 other = Math.Abs(v.x) < 0.9f * v.magnitude ? right : up;
			return Normalize(Cross(v, other));
		}

		public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
		{
			Vector3 delta = target - current;
			float dist = delta.magnitude;
			if (dist <= maxDistanceDelta || dist == 0f)
				return target;
			return current + delta / dist * maxDistanceDelta;
		}

		// Unsigned angle between the two directions, in degrees (0 if either is zero).
		public static float Angle(Vector3 from, Vector3 to)
		{
			float denominator = (float)Math.Sqrt((double)from.sqrMagnitude * to.sqrMagnitude);
			if (denominator < 1e-15f)
				return 0f;
			float cos = Mathf.Clamp(Dot(from, to) / denominator, -1f, 1f);
			return (float)Math.Acos(cos) * Mathf.Rad2Deg;
		}

		// The part of vector that lies along onNormal.
		public static Vector3 Project(Vector3 vector, Vector3 onNormal)
		{
			float sqr = onNormal.sqrMagnitude;
			if (sqr < 1e-15f)
				return zero;
			return onNormal * (Dot(vector, onNormal) / sqr);
		}

		// The part of vector that lies in the plane with the given normal.
		public static Vector3 ProjectOnPlane(Vector3 vector, Vector3 planeNormal)
		{
			return vector - Project(vector, planeNormal);
		}

		public static Vector3 Scale(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		}

		public static Vector3 Min(Vector3 a, Vector3 b)
		{
			return new Vector3(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z));
		}

		public static Vector3 Max(Vector3 a, Vector3 b)
		{
			return new Vector3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z));
		}

		public static Vector3 ClampMagnitude(Vector3 vector, float maxLength)
		{
			float sqr = vector.sqrMagnitude;
			if (sqr > maxLength * maxLength)
				return vector * (maxLength / (float)Math.Sqrt(sqr));
			return vector;
		}

		// Mathf.SmoothDamp's critically damped spring, on the vector as a whole (the speed limit applies to its length).
		public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 currentVelocity, float smoothTime, float maxSpeed, float deltaTime)
		{
			// Only the full overload exists here, so every caller passes maxSpeed and deltaTime;
			// Unity also offers overloads in which maxSpeed defaults to infinity and deltaTime to
			// Time.deltaTime.
			smoothTime = Mathf.Max(0.0001f, smoothTime);
			float omega = 2f / smoothTime;
			float k = omega * deltaTime;
			float decay = 1f / (1f + k + 0.48f * k * k + 0.235f * k * k * k);

			Vector3 goal = target;
			Vector3 change = ClampMagnitude(current - target, maxSpeed * smoothTime);
			target = current - change;

			Vector3 temp = (currentVelocity + omega * change) * deltaTime;
			currentVelocity = (currentVelocity - omega * temp) * decay;
			Vector3 result = target + (change + temp) * decay;

			// Do not overshoot the goal.
			if (Dot(goal - current, result - goal) > 0f)
			{
				result = goal;
				currentVelocity = zero;
			}
			return result;
		}

		#endregion

		#region Operators

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator *(float d, Vector3 a) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }

		// Equal when closer than 1e-5.
		public static bool operator ==(Vector3 a, Vector3 b)
		{
			return (a - b).sqrMagnitude < kEpsilon * kEpsilon;
		}

		public static bool operator !=(Vector3 a, Vector3 b)
		{
			return !(a == b);
		}

		#endregion

		#region Equality and text

		public bool Equals(Vector3 other)
		{
			return x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z);
		}

		public override bool Equals(object other)
		{
			return other is Vector3 && Equals((Vector3)other);
		}

		public override int GetHashCode()
		{
			return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2);
		}

		public override string ToString()
		{
			return ToString("F1");
		}

		public string ToString(string format)
		{
			return "(" + x.ToString(format, CultureInfo.InvariantCulture) + ", "
				+ y.ToString(format, CultureInfo.InvariantCulture) + ", "
				+ z.ToString(format, CultureInfo.InvariantCulture) + ")";
		}

		#endregion
	}
}
