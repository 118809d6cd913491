// Stand-in for the A* Pathfinding Project's Pathfinding.Int3: a position in integer millimetres (Int3.FloatPrecision per unit).
using System;
using UnityEngine;

namespace Pathfinding
{
	public struct Int3 : IEquatable<Int3>
	{
		public int x;
		public int y;
		public int z;

		public const float FloatPrecision = 1000f;
		public const float PrecisionFactor = 0.001f;

		public static Int3 zero { get { return new Int3(); } }

		public Int3(Vector3 position)
		{
			x = (int)Math.Round(position.x * FloatPrecision);
			y = (int)Math.Round(position.y * FloatPrecision);
			z = (int)Math.Round(position.z * FloatPrecision);
		}

		public Int3(int x, int y, int z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public int this[int i]
		{
			get { return i == 0 ? x : i == 1 ? y : z; }
			set { if (i == 0) x = value; else if (i == 1) y = value; else z = value; }
		}

		// Squared length in mm², saturated at int.MaxValue instead of wrapping.
		public int sqrMagnitude
		{
			get
			{
				long v = sqrMagnitudeLong;
				return v > int.MaxValue ? int.MaxValue : (int)v;
			}
		}

		public long sqrMagnitudeLong { get { return (long)x * x + (long)y * y + (long)z * z; } }

		// Length in mm.
		public float magnitude { get { return (float)Math.Sqrt(sqrMagnitudeLong); } }

		public static float Angle(Int3 lhs, Int3 rhs)
		{
			double cos = Dot(lhs, rhs) / ((double)lhs.magnitude * rhs.magnitude);
			return (float)Math.Acos(Math.Max(-1.0, Math.Min(1.0, cos)));
		}

		public static int Dot(Int3 lhs, Int3 rhs) { return lhs.x * rhs.x + lhs.y * rhs.y + lhs.z * rhs.z; }

		public static long DotLong(Int3 lhs, Int3 rhs) { return (long)lhs.x * rhs.x + (long)lhs.y * rhs.y + (long)lhs.z * rhs.z; }

		public static explicit operator Int3(Vector3 ob) { return new Int3(ob); }

		public static explicit operator Vector3(Int3 ob) { return new Vector3(ob.x * PrecisionFactor, ob.y * PrecisionFactor, ob.z * PrecisionFactor); }

		public static Int3 operator +(Int3 a, Int3 b) { return new Int3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Int3 operator -(Int3 a, Int3 b) { return new Int3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Int3 operator -(Int3 a) { return new Int3(-a.x, -a.y, -a.z); }
		public static Int3 operator *(Int3 a, int b) { return new Int3(a.x * b, a.y * b, a.z * b); }
		public static Int3 operator *(Int3 a, float b) { return new Int3((int)Math.Round(a.x * b), (int)Math.Round(a.y * b), (int)Math.Round(a.z * b)); }
		public static Int3 operator /(Int3 a, float b) { return new Int3((int)Math.Round(a.x / b), (int)Math.Round(a.y / b), (int)Math.Round(a.z / b)); }
		public static bool operator ==(Int3 a, Int3 b) { return a.x == b.x && a.y == b.y && a.z == b.z; }
		public static bool operator !=(Int3 a, Int3 b) { return !(a == b); }

		public bool Equals(Int3 other) { return this == other; }
		public override bool Equals(object o) { return o is Int3 && this == (Int3)o; }
		public override int GetHashCode() { return x * 73856093 ^ y * 19349663 ^ z * 83492791; }
		public override string ToString() { return "( " + x + ", " + y + ", " + z + ")"; }
	}
}
