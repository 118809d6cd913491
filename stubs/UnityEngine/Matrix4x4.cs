// Stand-in for UnityEngine.Matrix4x4: a 4x4 float matrix (mRowColumn fields, column vectors), with TRS, inverse and projections.
using System;
using System.Globalization;

namespace UnityEngine
{
	[Serializable]
	public struct Matrix4x4 : IEquatable<Matrix4x4>
	{
		public float m00, m10, m20, m30;
		public float m01, m11, m21, m31;
		public float m02, m12, m22, m32;
		public float m03, m13, m23, m33;

		public Matrix4x4(Vector4 column0, Vector4 column1, Vector4 column2, Vector4 column3)
		{
			m00 = column0.x; m10 = column0.y; m20 = column0.z; m30 = column0.w;
			m01 = column1.x; m11 = column1.y; m21 = column1.z; m31 = column1.w;
			m02 = column2.x; m12 = column2.y; m22 = column2.z; m32 = column2.w;
			m03 = column3.x; m13 = column3.y; m23 = column3.z; m33 = column3.w;
		}

		public static Matrix4x4 zero { get { return new Matrix4x4(); } }

		public static Matrix4x4 identity
		{
			get
			{
				Matrix4x4 m = new Matrix4x4();
				m.m00 = 1f;
				m.m11 = 1f;
				m.m22 = 1f;
				m.m33 = 1f;
				return m;
			}
		}

		#region Element access

		public float this[int row, int column]
		{
			get { return this[row + column * 4]; }
			set { this[row + column * 4] = value; }
		}

		// Elements in column order: index = row + column * 4.
		public float this[int index]
		{
			get
			{
				switch (index)
				{
					case 0: return m00;
					case 1: return m10;
					case 2: return m20;
					case 3: return m30;
					case 4: return m01;
					case 5: return m11;
					case 6: return m21;
					case 7: return m31;
					case 8: return m02;
					case 9: return m12;
					case 10: return m22;
					case 11: return m32;
					case 12: return m03;
					case 13: return m13;
					case 14: return m23;
					case 15: return m33;
					default: throw new IndexOutOfRangeException("Invalid matrix index " + index);
				}
			}
			set
			{
				switch (index)
				{
					case 0: m00 = value; break;
					case 1: m10 = value; break;
					case 2: m20 = value; break;
					case 3: m30 = value; break;
					case 4: m01 = value; break;
					case 5: m11 = value; break;
					case 6: m21 = value; break;
					case 7: m31 = value; break;
					case 8: m02 = value; break;
					case 9: m12 = value; break;
					case 10: m22 = value; break;
					case 11: m32 = value; break;
					case 12: m03 = value; break;
					case 13: m13 = value; break;
					case 14: m23 = value; break;
					case 15: m33 = value; break;
					default: throw new IndexOutOfRangeException("Invalid matrix index " + index);
				}
			}
		}

		public Vector4 GetColumn(int index)
		{
			return new Vector4(this[0, index], this[1, index], this[2, index], this[3, index]);
		}

		#endregion

		#region Properties

		public Matrix4x4 transpose
		{
			get
			{
				Matrix4x4 t = new Matrix4x4();
				for (int r = 0; r < 4; r++)
					for (int c = 0; c < 4; c++)
						t[r, c] = this[c, r];
				return t;
			}
		}

		// The inverse by Gauss-Jordan elimination with partial pivoting; the zero matrix when singular.
		public Matrix4x4 inverse
		{
			get
			{
				double[,] a = new double[4, 8];
				for (int r = 0; r < 4; r++)
				{
					for (int c = 0; c < 4; c++)
						a[r, c] = this[r, c];
					a[r, 4 + r] = 1.0;
				}
				for (int col = 0; col < 4; col++)
				{
					int pivot = col;
					for (int r = col + 1; r < 4; r++)
						if (Math.Abs(a[r, col]) > Math.Abs(a[pivot, col]))
							pivot = r;
					if (Math.Abs(a[pivot, col]) < 1e-30)
						return zero;
					if (pivot != col)
					{
						for (int c = 0; c < 8; c++)
						{
							double tmp = a[col, c];
							a[col, c] = a[pivot, c];
							a[pivot, c] = tmp;
						}
					}
					double div = a[col, col];
					for (int c = 0; c < 8; c++)
						a[col, c] /= div;
					for (int r = 0; r < 4; r++)
					{
						if (r == col || a[r, col] == 0.0)
							continue;
						double f = a[r, col];
						for (int c = 0; c < 8; c++)
							a[r, c] -= f * a[col, c];
					}
				}
				Matrix4x4 inv = new Matrix4x4();
				for (int r = 0; r < 4; r++)
					for (int c = 0; c < 4; c++)
						inv[r, c] = (float)a[r, 4 + c];
				return inv;
			}
		}

		// The rotation part, assuming no shear.
		public Quaternion rotation
		{
			get
			{
				Vector3 xAxis = new Vector3(m00, m10, m20).normalized;
				Vector3 yAxis = new Vector3(m01, m11, m21).normalized;
				Vector3 zAxis = new Vector3(m02, m12, m22).normalized;
				if (xAxis.sqrMagnitude == 0f || yAxis.sqrMagnitude == 0f || zAxis.sqrMagnitude == 0f)
					return Quaternion.identity;
				if (Vector3.Dot(Vector3.Cross(xAxis, yAxis), zAxis) < 0f)
					xAxis = -xAxis;
				return Quaternion.FromBasis(xAxis, yAxis, zAxis);
			}
		}

		// The lengths of the first three columns (the scale, assuming no shear).
		public Vector3 lossyScale
		{
			get
			{
				return new Vector3(
					new Vector3(m00, m10, m20).magnitude,
					new Vector3(m01, m11, m21).magnitude,
					new Vector3(m02, m12, m22).magnitude);
			}
		}

		#endregion

		#region Transforming

		// Point through an affine matrix (the bottom row is ignored).
		public Vector3 MultiplyPoint3x4(Vector3 point)
		{
			return new Vector3(
				m00 * point.x + m01 * point.y + m02 * point.z + m03,
				m10 * point.x + m11 * point.y + m12 * point.z + m13,
				m20 * point.x + m21 * point.y + m22 * point.z + m23);
		}

		// Direction (no translation).
		public Vector3 MultiplyVector(Vector3 vector)
		{
			return new Vector3(
				m00 * vector.x + m01 * vector.y + m02 * vector.z,
				m10 * vector.x + m11 * vector.y + m12 * vector.z,
				m20 * vector.x + m21 * vector.y + m22 * vector.z);
		}

		#endregion

		#region Construction

		public static Matrix4x4 Translate(Vector3 vector)
		{
			Matrix4x4 m = identity;
			m.m03 = vector.x;
			m.m13 = vector.y;
			m.m23 = vector.z;
			return m;
		}

		public static Matrix4x4 Scale(Vector3 vector)
		{
			Matrix4x4 m = new Matrix4x4();
			m.m00 = vector.x;
			m.m11 = vector.y;
			m.m22 = vector.z;
			m.m33 = 1f;
			return m;
		}

		public static Matrix4x4 Rotate(Quaternion q)
		{
			return TRS(Vector3.zero, q, Vector3.one);
		}

		// Translation * Rotation * Scale: scales, then rotates, then moves.
		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			float xx = q.x * q.x, yy = q.y * q.y, zz = q.z * q.z;
			float xy = q.x * q.y, xz = q.x * q.z, yz = q.y * q.z;
			float wx = q.w * q.x, wy = q.w * q.y, wz = q.w * q.z;

			Matrix4x4 m = new Matrix4x4();
			m.m00 = (1f - 2f * (yy + zz)) * s.x;
			m.m10 = 2f * (xy + wz) * s.x;
			m.m20 = 2f * (xz - wy) * s.x;

			m.m01 = 2f * (xy - wz) * s.y;
			m.m11 = (1f - 2f * (xx + zz)) * s.y;
			m.m21 = 2f * (yz + wx) * s.y;

			m.m02 = 2f * (xz + wy) * s.z;
			m.m12 = 2f * (yz - wx) * s.z;
			m.m22 = (1f - 2f * (xx + yy)) * s.z;

			m.m03 = pos.x;
			m.m13 = pos.y;
			m.m23 = pos.z;
			m.m33 = 1f;
			return m;
		}

		// OpenGL-style perspective projection (camera looking down -z, clip z in -1..1); fov is vertical, in degrees.
		public static Matrix4x4 Perspective(float fov, float aspect, float zNear, float zFar)
		{
			float f = 1f / (float)Math.Tan(fov * Mathf.Deg2Rad * 0.5f);
			float depth = zNear - zFar;
			Matrix4x4 m = new Matrix4x4();
			m.m00 = f / aspect;
			m.m11 = f;
			m.m22 = (zFar + zNear) / depth;
			m.m23 = 2f * zFar * zNear / depth;
			m.m32 = -1f;
			return m;
		}

		// OpenGL-style orthographic projection.
		public static Matrix4x4 Ortho(float left, float right, float bottom, float top, float zNear, float zFar)
		{
			Matrix4x4 m = identity;
			m.m00 = 2f / (right - left);
			m.m11 = 2f / (top - bottom);
			m.m22 = -2f / (zFar - zNear);
			m.m03 = -(right + left) / (right - left);
			m.m13 = -(top + bottom) / (top - bottom);
			m.m23 = -(zFar + zNear) / (zFar - zNear);
			return m;
		}

		#endregion

		#region Operators

		public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
		{
			Matrix4x4 m = new Matrix4x4();
			for (int r = 0; r < 4; r++)
				for (int c = 0; c < 4; c++)
					m[r, c] = a[r, 0] * b[0, c] + a[r, 1] * b[1, c] + a[r, 2] * b[2, c] + a[r, 3] * b[3, c];
			return m;
		}

		public static Vector4 operator *(Matrix4x4 m, Vector4 v)
		{
			return new Vector4(
				m.m00 * v.x + m.m01 * v.y + m.m02 * v.z + m.m03 * v.w,
				m.m10 * v.x + m.m11 * v.y + m.m12 * v.z + m.m13 * v.w,
				m.m20 * v.x + m.m21 * v.y + m.m22 * v.z + m.m23 * v.w,
				m.m30 * v.x + m.m31 * v.y + m.m32 * v.z + m.m33 * v.w);
		}

		/// <summary>
		/// This compares all sixteen floats exactly. Unity compares column by column with Vector4's
		/// ==, which treats nearly equal columns as equal, so matrices that differ only by rounding
		/// are unequal here but equal in Unity.
		/// </summary>
		public static bool operator ==(Matrix4x4 a, Matrix4x4 b)
		{
			for (int i = 0; i < 16; i++)
				if (a[i] != b[i])
					return false;
			return true;
		}

		public static bool operator !=(Matrix4x4 a, Matrix4x4 b)
		{
			return !(a == b);
		}

		#endregion

		#region Equality and text

		public bool Equals(Matrix4x4 other)
		{
			for (int i = 0; i < 16; i++)
				if (!this[i].Equals(other[i]))
					return false;
			return true;
		}

		public override bool Equals(object other)
		{
			return other is Matrix4x4 && Equals((Matrix4x4)other);
		}

		public override int GetHashCode()
		{
			return GetColumn(0).GetHashCode() ^ (GetColumn(1).GetHashCode() << 2) ^ (GetColumn(2).GetHashCode() >> 2) ^ (GetColumn(3).GetHashCode() >> 1);
		}

		public override string ToString()
		{
			return ToString("F5");
		}

		public string ToString(string format)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			for (int r = 0; r < 4; r++)
			{
				for (int c = 0; c < 4; c++)
				{
					if (c > 0)
						sb.Append('\t');
					sb.Append(this[r, c].ToString(format, CultureInfo.InvariantCulture));
				}
				sb.Append('\n');
			}
			return sb.ToString();
		}

		#endregion
	}
}
