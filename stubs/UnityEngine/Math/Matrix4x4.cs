// Stand-in for the Unity engine: Matrix4x4 (maths only).
using System;
using System.Globalization;

namespace UnityEngine
{
	// Column-major like Unity: mRC is row R, column C; index = row + column * 4.
	[Serializable]
	public struct Matrix4x4 : IEquatable<Matrix4x4>, IFormattable
	{
		public float m00;
		public float m10;
		public float m20;
		public float m30;

		public float m01;
		public float m11;
		public float m21;
		public float m31;

		public float m02;
		public float m12;
		public float m22;
		public float m32;

		public float m03;
		public float m13;
		public float m23;
		public float m33;

		public Matrix4x4(Vector4 column0, Vector4 column1, Vector4 column2, Vector4 column3)
		{
			m00 = column0.x; m01 = column1.x; m02 = column2.x; m03 = column3.x;
			m10 = column0.y; m11 = column1.y; m12 = column2.y; m13 = column3.y;
			m20 = column0.z; m21 = column1.z; m22 = column2.z; m23 = column3.z;
			m30 = column0.w; m31 = column1.w; m32 = column2.w; m33 = column3.w;
		}

		public float this[int row, int column]
		{
			get => this[row + column * 4];
			set => this[row + column * 4] = value;
		}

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
					default: throw new IndexOutOfRangeException("Invalid matrix index!");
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
					default: throw new IndexOutOfRangeException("Invalid matrix index!");
				}
			}
		}

		public static Matrix4x4 zero => new Matrix4x4(Vector4.zero, Vector4.zero, Vector4.zero, Vector4.zero);

		public static Matrix4x4 identity => new Matrix4x4(
			new Vector4(1f, 0f, 0f, 0f),
			new Vector4(0f, 1f, 0f, 0f),
			new Vector4(0f, 0f, 1f, 0f),
			new Vector4(0f, 0f, 0f, 1f));

		public bool isIdentity => this == identity;

		public Vector4 GetColumn(int index)
		{
			switch (index)
			{
				case 0: return new Vector4(m00, m10, m20, m30);
				case 1: return new Vector4(m01, m11, m21, m31);
				case 2: return new Vector4(m02, m12, m22, m32);
				case 3: return new Vector4(m03, m13, m23, m33);
				default: throw new IndexOutOfRangeException("Invalid column index!");
			}
		}

		public Vector4 GetRow(int index)
		{
			switch (index)
			{
				case 0: return new Vector4(m00, m01, m02, m03);
				case 1: return new Vector4(m10, m11, m12, m13);
				case 2: return new Vector4(m20, m21, m22, m23);
				case 3: return new Vector4(m30, m31, m32, m33);
				default: throw new IndexOutOfRangeException("Invalid row index!");
			}
		}

		public void SetColumn(int index, Vector4 column)
		{
			this[0, index] = column.x;
			this[1, index] = column.y;
			this[2, index] = column.z;
			this[3, index] = column.w;
		}

		public void SetRow(int index, Vector4 row)
		{
			this[index, 0] = row.x;
			this[index, 1] = row.y;
			this[index, 2] = row.z;
			this[index, 3] = row.w;
		}

		public Vector3 GetPosition() => new Vector3(m03, m13, m23);

		public Vector3 MultiplyPoint(Vector3 point)
		{
			Vector3 res;
			res.x = m00 * point.x + m01 * point.y + m02 * point.z + m03;
			res.y = m10 * point.x + m11 * point.y + m12 * point.z + m13;
			res.z = m20 * point.x + m21 * point.y + m22 * point.z + m23;
			float w = m30 * point.x + m31 * point.y + m32 * point.z + m33;
			w = 1f / w;
			res.x *= w;
			res.y *= w;
			res.z *= w;
			return res;
		}

		public Vector3 MultiplyPoint3x4(Vector3 point)
		{
			Vector3 res;
			res.x = m00 * point.x + m01 * point.y + m02 * point.z + m03;
			res.y = m10 * point.x + m11 * point.y + m12 * point.z + m13;
			res.z = m20 * point.x + m21 * point.y + m22 * point.z + m23;
			return res;
		}

		public Vector3 MultiplyVector(Vector3 vector)
		{
			Vector3 res;
			res.x = m00 * vector.x + m01 * vector.y + m02 * vector.z;
			res.y = m10 * vector.x + m11 * vector.y + m12 * vector.z;
			res.z = m20 * vector.x + m21 * vector.y + m22 * vector.z;
			return res;
		}

		public Plane TransformPlane(Plane plane)
		{
			Matrix4x4 ittrans = inverse;
			float x = plane.normal.x;
			float y = plane.normal.y;
			float z = plane.normal.z;
			float w = plane.distance;
			float xr = ittrans.m00 * x + ittrans.m10 * y + ittrans.m20 * z + ittrans.m30 * w;
			float yr = ittrans.m01 * x + ittrans.m11 * y + ittrans.m21 * z + ittrans.m31 * w;
			float zr = ittrans.m02 * x + ittrans.m12 * y + ittrans.m22 * z + ittrans.m32 * w;
			float wr = ittrans.m03 * x + ittrans.m13 * y + ittrans.m23 * z + ittrans.m33 * w;
			Vector3 n = new Vector3(xr, yr, zr);
			float mag = n.magnitude;
			return new Plane(n, wr / mag);
		}

		public static Matrix4x4 Scale(Vector3 vector)
		{
			Matrix4x4 m = identity;
			m.m00 = vector.x;
			m.m11 = vector.y;
			m.m22 = vector.z;
			return m;
		}

		public static Matrix4x4 Translate(Vector3 vector)
		{
			Matrix4x4 m = identity;
			m.m03 = vector.x;
			m.m13 = vector.y;
			m.m23 = vector.z;
			return m;
		}

		public static Matrix4x4 Rotate(Quaternion q)
		{
			float x = q.x * 2f;
			float y = q.y * 2f;
			float z = q.z * 2f;
			float xx = q.x * x;
			float yy = q.y * y;
			float zz = q.z * z;
			float xy = q.x * y;
			float xz = q.x * z;
			float yz = q.y * z;
			float wx = q.w * x;
			float wy = q.w * y;
			float wz = q.w * z;

			Matrix4x4 m;
			m.m00 = 1f - (yy + zz); m.m10 = xy + wz; m.m20 = xz - wy; m.m30 = 0f;
			m.m01 = xy - wz; m.m11 = 1f - (xx + zz); m.m21 = yz + wx; m.m31 = 0f;
			m.m02 = xz + wy; m.m12 = yz - wx; m.m22 = 1f - (xx + yy); m.m32 = 0f;
			m.m03 = 0f; m.m13 = 0f; m.m23 = 0f; m.m33 = 1f;
			return m;
		}

		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			Matrix4x4 m = Rotate(q);
			m.m00 *= s.x; m.m10 *= s.x; m.m20 *= s.x;
			m.m01 *= s.y; m.m11 *= s.y; m.m21 *= s.y;
			m.m02 *= s.z; m.m12 *= s.z; m.m22 *= s.z;
			m.m03 = pos.x;
			m.m13 = pos.y;
			m.m23 = pos.z;
			return m;
		}

		public void SetTRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			this = TRS(pos, q, s);
		}

		public static bool ValidTRS(Matrix4x4 m)
		{
			return m.m30 == 0f && m.m31 == 0f && m.m32 == 0f && m.m33 == 1f && Math.Abs(m.determinant) > Mathf.Epsilon;
		}

		public Quaternion rotation
		{
			get
			{
				Vector3 c0 = new Vector3(m00, m10, m20).normalized;
				Vector3 c1 = new Vector3(m01, m11, m21).normalized;
				Vector3 c2 = new Vector3(m02, m12, m22).normalized;
				if (determinant < 0f)
				{
					c0 = -c0;
				}
				return Quaternion.FromBasis(c0, c1, c2);
			}
		}

		public Vector3 lossyScale
		{
			get
			{
				Vector3 s = new Vector3(
					new Vector3(m00, m10, m20).magnitude,
					new Vector3(m01, m11, m21).magnitude,
					new Vector3(m02, m12, m22).magnitude);
				if (determinant < 0f)
				{
					s.x = -s.x;
				}
				return s;
			}
		}

		public float determinant => Determinant(this);

		public static float Determinant(Matrix4x4 m)
		{
			float s0 = m.m00 * m.m11 - m.m10 * m.m01;
			float s1 = m.m00 * m.m12 - m.m10 * m.m02;
			float s2 = m.m00 * m.m13 - m.m10 * m.m03;
			float s3 = m.m01 * m.m12 - m.m11 * m.m02;
			float s4 = m.m01 * m.m13 - m.m11 * m.m03;
			float s5 = m.m02 * m.m13 - m.m12 * m.m03;
			float c5 = m.m22 * m.m33 - m.m32 * m.m23;
			float c4 = m.m21 * m.m33 - m.m31 * m.m23;
			float c3 = m.m21 * m.m32 - m.m31 * m.m22;
			float c2 = m.m20 * m.m33 - m.m30 * m.m23;
			float c1 = m.m20 * m.m32 - m.m30 * m.m22;
			float c0 = m.m20 * m.m31 - m.m30 * m.m21;
			return s0 * c5 - s1 * c4 + s2 * c3 + s3 * c2 - s4 * c1 + s5 * c0;
		}

		public Matrix4x4 inverse => Inverse(this);

		// General inverse through 2x2 sub-determinants; a singular matrix gives the zero matrix.
		public static Matrix4x4 Inverse(Matrix4x4 m)
		{
			float s0 = m.m00 * m.m11 - m.m10 * m.m01;
			float s1 = m.m00 * m.m12 - m.m10 * m.m02;
			float s2 = m.m00 * m.m13 - m.m10 * m.m03;
			float s3 = m.m01 * m.m12 - m.m11 * m.m02;
			float s4 = m.m01 * m.m13 - m.m11 * m.m03;
			float s5 = m.m02 * m.m13 - m.m12 * m.m03;
			float c5 = m.m22 * m.m33 - m.m32 * m.m23;
			float c4 = m.m21 * m.m33 - m.m31 * m.m23;
			float c3 = m.m21 * m.m32 - m.m31 * m.m22;
			float c2 = m.m20 * m.m33 - m.m30 * m.m23;
			float c1 = m.m20 * m.m32 - m.m30 * m.m22;
			float c0 = m.m20 * m.m31 - m.m30 * m.m21;

			float det = s0 * c5 - s1 * c4 + s2 * c3 + s3 * c2 - s4 * c1 + s5 * c0;
			if (det == 0f || float.IsNaN(det) || float.IsInfinity(det))
			{
				return zero;
			}
			float invDet = 1f / det;

			Matrix4x4 r;
			r.m00 = (m.m11 * c5 - m.m12 * c4 + m.m13 * c3) * invDet;
			r.m01 = (-m.m01 * c5 + m.m02 * c4 - m.m03 * c3) * invDet;
			r.m02 = (m.m31 * s5 - m.m32 * s4 + m.m33 * s3) * invDet;
			r.m03 = (-m.m21 * s5 + m.m22 * s4 - m.m23 * s3) * invDet;

			r.m10 = (-m.m10 * c5 + m.m12 * c2 - m.m13 * c1) * invDet;
			r.m11 = (m.m00 * c5 - m.m02 * c2 + m.m03 * c1) * invDet;
			r.m12 = (-m.m30 * s5 + m.m32 * s2 - m.m33 * s1) * invDet;
			r.m13 = (m.m20 * s5 - m.m22 * s2 + m.m23 * s1) * invDet;

			r.m20 = (m.m10 * c4 - m.m11 * c2 + m.m13 * c0) * invDet;
			r.m21 = (-m.m00 * c4 + m.m01 * c2 - m.m03 * c0) * invDet;
			r.m22 = (m.m30 * s4 - m.m31 * s2 + m.m33 * s0) * invDet;
			r.m23 = (-m.m20 * s4 + m.m21 * s2 - m.m23 * s0) * invDet;

			r.m30 = (-m.m10 * c3 + m.m11 * c1 - m.m12 * c0) * invDet;
			r.m31 = (m.m00 * c3 - m.m01 * c1 + m.m02 * c0) * invDet;
			r.m32 = (-m.m30 * s3 + m.m31 * s1 - m.m32 * s0) * invDet;
			r.m33 = (m.m20 * s3 - m.m21 * s1 + m.m22 * s0) * invDet;
			return r;
		}

		public Matrix4x4 transpose => Transpose(this);

		public static Matrix4x4 Transpose(Matrix4x4 m)
		{
			return new Matrix4x4(m.GetRow(0), m.GetRow(1), m.GetRow(2), m.GetRow(3));
		}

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

		public static Matrix4x4 Perspective(float fov, float aspect, float zNear, float zFar)
		{
			float cotangent = 1f / (float)Math.Tan(fov * Mathf.Deg2Rad * 0.5f);
			float deltaZ = zNear - zFar;
			Matrix4x4 m = zero;
			m.m00 = cotangent / aspect;
			m.m11 = cotangent;
			m.m22 = (zFar + zNear) / deltaZ;
			m.m23 = 2f * zNear * zFar / deltaZ;
			m.m32 = -1f;
			return m;
		}

		public static Matrix4x4 Frustum(float left, float right, float bottom, float top, float zNear, float zFar)
		{
			Matrix4x4 m = zero;
			m.m00 = 2f * zNear / (right - left);
			m.m02 = (right + left) / (right - left);
			m.m11 = 2f * zNear / (top - bottom);
			m.m12 = (top + bottom) / (top - bottom);
			m.m22 = -(zFar + zNear) / (zFar - zNear);
			m.m23 = -2f * zFar * zNear / (zFar - zNear);
			m.m32 = -1f;
			return m;
		}

		// Object-to-world matrix placed at "from" whose +Z axis looks at "to".
		public static Matrix4x4 LookAt(Vector3 from, Vector3 to, Vector3 up)
		{
			Vector3 z = (to - from).normalized;
			if (z == Vector3.zero)
			{
				z = Vector3.forward;
			}
			Vector3 x = Vector3.Cross(up, z).normalized;
			if (x == Vector3.zero)
			{
				x = Vector3.AnyPerpendicular(z);
			}
			Vector3 y = Vector3.Cross(z, x);
			return new Matrix4x4(
				new Vector4(x.x, x.y, x.z, 0f),
				new Vector4(y.x, y.y, y.z, 0f),
				new Vector4(z.x, z.y, z.z, 0f),
				new Vector4(from.x, from.y, from.z, 1f));
		}

		public static Matrix4x4 operator *(Matrix4x4 lhs, Matrix4x4 rhs)
		{
			Matrix4x4 res;
			res.m00 = lhs.m00 * rhs.m00 + lhs.m01 * rhs.m10 + lhs.m02 * rhs.m20 + lhs.m03 * rhs.m30;
			res.m01 = lhs.m00 * rhs.m01 + lhs.m01 * rhs.m11 + lhs.m02 * rhs.m21 + lhs.m03 * rhs.m31;
			res.m02 = lhs.m00 * rhs.m02 + lhs.m01 * rhs.m12 + lhs.m02 * rhs.m22 + lhs.m03 * rhs.m32;
			res.m03 = lhs.m00 * rhs.m03 + lhs.m01 * rhs.m13 + lhs.m02 * rhs.m23 + lhs.m03 * rhs.m33;

			res.m10 = lhs.m10 * rhs.m00 + lhs.m11 * rhs.m10 + lhs.m12 * rhs.m20 + lhs.m13 * rhs.m30;
			res.m11 = lhs.m10 * rhs.m01 + lhs.m11 * rhs.m11 + lhs.m12 * rhs.m21 + lhs.m13 * rhs.m31;
			res.m12 = lhs.m10 * rhs.m02 + lhs.m11 * rhs.m12 + lhs.m12 * rhs.m22 + lhs.m13 * rhs.m32;
			res.m13 = lhs.m10 * rhs.m03 + lhs.m11 * rhs.m13 + lhs.m12 * rhs.m23 + lhs.m13 * rhs.m33;

			res.m20 = lhs.m20 * rhs.m00 + lhs.m21 * rhs.m10 + lhs.m22 * rhs.m20 + lhs.m23 * rhs.m30;
			res.m21 = lhs.m20 * rhs.m01 + lhs.m21 * rhs.m11 + lhs.m22 * rhs.m21 + lhs.m23 * rhs.m31;
			res.m22 = lhs.m20 * rhs.m02 + lhs.m21 * rhs.m12 + lhs.m22 * rhs.m22 + lhs.m23 * rhs.m32;
			res.m23 = lhs.m20 * rhs.m03 + lhs.m21 * rhs.m13 + lhs.m22 * rhs.m23 + lhs.m23 * rhs.m33;

			res.m30 = lhs.m30 * rhs.m00 + lhs.m31 * rhs.m10 + lhs.m32 * rhs.m20 + lhs.m33 * rhs.m30;
			res.m31 = lhs.m30 * rhs.m01 + lhs.m31 * rhs.m11 + lhs.m32 * rhs.m21 + lhs.m33 * rhs.m31;
			res.m32 = lhs.m30 * rhs.m02 + lhs.m31 * rhs.m12 + lhs.m32 * rhs.m22 + lhs.m33 * rhs.m32;
			res.m33 = lhs.m30 * rhs.m03 + lhs.m31 * rhs.m13 + lhs.m32 * rhs.m23 + lhs.m33 * rhs.m33;
			return res;
		}

		public static Vector4 operator *(Matrix4x4 lhs, Vector4 vector)
		{
			Vector4 res;
			res.x = lhs.m00 * vector.x + lhs.m01 * vector.y + lhs.m02 * vector.z + lhs.m03 * vector.w;
			res.y = lhs.m10 * vector.x + lhs.m11 * vector.y + lhs.m12 * vector.z + lhs.m13 * vector.w;
			res.z = lhs.m20 * vector.x + lhs.m21 * vector.y + lhs.m22 * vector.z + lhs.m23 * vector.w;
			res.w = lhs.m30 * vector.x + lhs.m31 * vector.y + lhs.m32 * vector.z + lhs.m33 * vector.w;
			return res;
		}

		public static bool operator ==(Matrix4x4 lhs, Matrix4x4 rhs)
		{
			return lhs.GetColumn(0) == rhs.GetColumn(0)
				&& lhs.GetColumn(1) == rhs.GetColumn(1)
				&& lhs.GetColumn(2) == rhs.GetColumn(2)
				&& lhs.GetColumn(3) == rhs.GetColumn(3);
		}

		public static bool operator !=(Matrix4x4 lhs, Matrix4x4 rhs) => !(lhs == rhs);

		public override bool Equals(object other)
		{
			if (!(other is Matrix4x4))
			{
				return false;
			}
			return Equals((Matrix4x4)other);
		}

		public bool Equals(Matrix4x4 other)
		{
			return GetColumn(0).Equals(other.GetColumn(0))
				&& GetColumn(1).Equals(other.GetColumn(1))
				&& GetColumn(2).Equals(other.GetColumn(2))
				&& GetColumn(3).Equals(other.GetColumn(3));
		}

		public override int GetHashCode()
		{
			return GetColumn(0).GetHashCode() ^ (GetColumn(1).GetHashCode() << 2) ^ (GetColumn(2).GetHashCode() >> 2) ^ (GetColumn(3).GetHashCode() >> 1);
		}

		public override string ToString() => ToString(null, null);

		public string ToString(string format) => ToString(format, null);

		public string ToString(string format, IFormatProvider formatProvider)
		{
			if (string.IsNullOrEmpty(format))
			{
				format = "F5";
			}
			if (formatProvider == null)
			{
				formatProvider = CultureInfo.InvariantCulture.NumberFormat;
			}
			return string.Format("{0}\t{1}\t{2}\t{3}\n{4}\t{5}\t{6}\t{7}\n{8}\t{9}\t{10}\t{11}\n{12}\t{13}\t{14}\t{15}\n",
				MathFormat.F(m00, format, formatProvider), MathFormat.F(m01, format, formatProvider), MathFormat.F(m02, format, formatProvider), MathFormat.F(m03, format, formatProvider),
				MathFormat.F(m10, format, formatProvider), MathFormat.F(m11, format, formatProvider), MathFormat.F(m12, format, formatProvider), MathFormat.F(m13, format, formatProvider),
				MathFormat.F(m20, format, formatProvider), MathFormat.F(m21, format, formatProvider), MathFormat.F(m22, format, formatProvider), MathFormat.F(m23, format, formatProvider),
				MathFormat.F(m30, format, formatProvider), MathFormat.F(m31, format, formatProvider), MathFormat.F(m32, format, formatProvider), MathFormat.F(m33, format, formatProvider));
		}
	}
}
