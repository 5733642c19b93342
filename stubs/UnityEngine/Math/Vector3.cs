// Stand-in for the Unity engine: Vector3 (maths only).
using System;
using System.Globalization;

namespace UnityEngine
{
	[Serializable]
	public struct Vector3 : IEquatable<Vector3>, IFormattable
	{
		public const float kEpsilon = 0.00001f;
		public const float kEpsilonNormalSqrt = 1e-15f;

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
			z = 0f;
		}

		public float this[int index]
		{
			get
			{
				switch (index)
				{
					case 0: return x;
					case 1: return y;
					case 2: return z;
					default: throw new IndexOutOfRangeException("Invalid Vector3 index!");
				}
			}
			set
			{
				switch (index)
				{
					case 0: x = value; break;
					case 1: y = value; break;
					case 2: z = value; break;
					default: throw new IndexOutOfRangeException("Invalid Vector3 index!");
				}
			}
		}

		public void Set(float newX, float newY, float newZ)
		{
			x = newX;
			y = newY;
			z = newZ;
		}

		public static Vector3 zero => new Vector3(0f, 0f, 0f);
		public static Vector3 one => new Vector3(1f, 1f, 1f);
		public static Vector3 forward => new Vector3(0f, 0f, 1f);
		public static Vector3 back => new Vector3(0f, 0f, -1f);
		public static Vector3 up => new Vector3(0f, 1f, 0f);
		public static Vector3 down => new Vector3(0f, -1f, 0f);
		public static Vector3 left => new Vector3(-1f, 0f, 0f);
		public static Vector3 right => new Vector3(1f, 0f, 0f);
		public static Vector3 positiveInfinity => new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
		public static Vector3 negativeInfinity => new Vector3(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity);

		public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
		public float sqrMagnitude => x * x + y * y + z * z;
		public Vector3 normalized => Normalize(this);

		public void Normalize()
		{
			this = Normalize(this);
		}

		public void Scale(Vector3 scale)
		{
			x *= scale.x;
			y *= scale.y;
			z *= scale.z;
		}

		public static Vector3 Normalize(Vector3 value)
		{
			float mag = Magnitude(value);
			if (mag > kEpsilon)
			{
				return value / mag;
			}
			return zero;
		}

		public static float Magnitude(Vector3 vector) => (float)Math.Sqrt(vector.x * vector.x + vector.y * vector.y + vector.z * vector.z);

		public static float SqrMagnitude(Vector3 vector) => vector.x * vector.x + vector.y * vector.y + vector.z * vector.z;

		public static float Dot(Vector3 lhs, Vector3 rhs) => lhs.x * rhs.x + lhs.y * rhs.y + lhs.z * rhs.z;

		public static Vector3 Cross(Vector3 lhs, Vector3 rhs)
		{
			return new Vector3(
				lhs.y * rhs.z - lhs.z * rhs.y,
				lhs.z * rhs.x - lhs.x * rhs.z,
				lhs.x * rhs.y - lhs.y * rhs.x);
		}

		public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

		public static float Distance(Vector3 a, Vector3 b)
		{
			float diffX = a.x - b.x;
			float diffY = a.y - b.y;
			float diffZ = a.z - b.z;
			return (float)Math.Sqrt(diffX * diffX + diffY * diffY + diffZ * diffZ);
		}

		public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
		{
			t = Mathf.Clamp01(t);
			return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
		}

		public static Vector3 LerpUnclamped(Vector3 a, Vector3 b, float t)
		{
			return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
		}

		public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
		{
			float toX = target.x - current.x;
			float toY = target.y - current.y;
			float toZ = target.z - current.z;
			float sqDist = toX * toX + toY * toY + toZ * toZ;
			if (sqDist == 0f || (maxDistanceDelta >= 0f && sqDist <= maxDistanceDelta * maxDistanceDelta))
			{
				return target;
			}
			float dist = (float)Math.Sqrt(sqDist);
			return new Vector3(
				current.x + toX / dist * maxDistanceDelta,
				current.y + toY / dist * maxDistanceDelta,
				current.z + toZ / dist * maxDistanceDelta);
		}

		public static Vector3 ClampMagnitude(Vector3 vector, float maxLength)
		{
			float sqrMag = vector.sqrMagnitude;
			if (sqrMag > maxLength * maxLength)
			{
				float mag = (float)Math.Sqrt(sqrMag);
				return new Vector3(vector.x / mag * maxLength, vector.y / mag * maxLength, vector.z / mag * maxLength);
			}
			return vector;
		}

		public static Vector3 Reflect(Vector3 inDirection, Vector3 inNormal)
		{
			float factor = -2f * Dot(inNormal, inDirection);
			return new Vector3(factor * inNormal.x + inDirection.x, factor * inNormal.y + inDirection.y, factor * inNormal.z + inDirection.z);
		}

		public static Vector3 Project(Vector3 vector, Vector3 onNormal)
		{
			float sqrMag = Dot(onNormal, onNormal);
			if (sqrMag < Mathf.Epsilon)
			{
				return zero;
			}
			float dot = Dot(vector, onNormal);
			return new Vector3(onNormal.x * dot / sqrMag, onNormal.y * dot / sqrMag, onNormal.z * dot / sqrMag);
		}

		public static Vector3 ProjectOnPlane(Vector3 vector, Vector3 planeNormal)
		{
			float sqrMag = Dot(planeNormal, planeNormal);
			if (sqrMag < Mathf.Epsilon)
			{
				return vector;
			}
			float dot = Dot(vector, planeNormal);
			return new Vector3(
				vector.x - planeNormal.x * dot / sqrMag,
				vector.y - planeNormal.y * dot / sqrMag,
				vector.z - planeNormal.z * dot / sqrMag);
		}

		public static float Angle(Vector3 from, Vector3 to)
		{
			float denominator = (float)Math.Sqrt(from.sqrMagnitude * to.sqrMagnitude);
			if (denominator < kEpsilonNormalSqrt)
			{
				return 0f;
			}
			float dot = Mathf.Clamp(Dot(from, to) / denominator, -1f, 1f);
			return (float)Math.Acos(dot) * Mathf.Rad2Deg;
		}

		public static float SignedAngle(Vector3 from, Vector3 to, Vector3 axis)
		{
			float unsignedAngle = Angle(from, to);
			float crossX = from.y * to.z - from.z * to.y;
			float crossY = from.z * to.x - from.x * to.z;
			float crossZ = from.x * to.y - from.y * to.x;
			float sign = Mathf.Sign(axis.x * crossX + axis.y * crossY + axis.z * crossZ);
			return unsignedAngle * sign;
		}

		public static Vector3 Min(Vector3 lhs, Vector3 rhs)
		{
			return new Vector3(Mathf.Min(lhs.x, rhs.x), Mathf.Min(lhs.y, rhs.y), Mathf.Min(lhs.z, rhs.z));
		}

		public static Vector3 Max(Vector3 lhs, Vector3 rhs)
		{
			return new Vector3(Mathf.Max(lhs.x, rhs.x), Mathf.Max(lhs.y, rhs.y), Mathf.Max(lhs.z, rhs.z));
		}

		// Spherical interpolation: the direction turns along the great arc, the length is interpolated linearly.
		public static Vector3 Slerp(Vector3 a, Vector3 b, float t)
		{
			return SlerpUnclamped(a, b, Mathf.Clamp01(t));
		}

		public static Vector3 SlerpUnclamped(Vector3 a, Vector3 b, float t)
		{
			float lenA = a.magnitude;
			float lenB = b.magnitude;
			if (lenA < kEpsilon || lenB < kEpsilon)
			{
				return LerpUnclamped(a, b, t);
			}
			Vector3 dirA = a / lenA;
			Vector3 dirB = b / lenB;
			float dot = Mathf.Clamp(Dot(dirA, dirB), -1f, 1f);
			float length = Mathf.LerpUnclamped(lenA, lenB, t);
			if (dot > 1f - kEpsilon)
			{
				return LerpUnclamped(dirA, dirB, t).normalized * length;
			}
			Vector3 axis;
			if (dot < -1f + kEpsilon)
			{
				axis = AnyPerpendicular(dirA);
			}
			else
			{
				axis = Cross(dirA, dirB).normalized;
			}
			float angle = (float)Math.Acos(dot) * t;
			return RotateAround(dirA, axis, angle) * length;
		}

		public static Vector3 RotateTowards(Vector3 current, Vector3 target, float maxRadiansDelta, float maxMagnitudeDelta)
		{
			float lenCurrent = current.magnitude;
			float lenTarget = target.magnitude;
			if (lenCurrent > kEpsilon && lenTarget > kEpsilon)
			{
				Vector3 dirCurrent = current / lenCurrent;
				Vector3 dirTarget = target / lenTarget;
				float dot = Mathf.Clamp(Dot(dirCurrent, dirTarget), -1f, 1f);
				float angle = (float)Math.Acos(dot);
				Vector3 axis;
				if (dot > 1f - kEpsilon)
				{
					return MoveTowards(current, target, maxMagnitudeDelta);
				}
				else if (dot < -1f + kEpsilon)
				{
					axis = AnyPerpendicular(dirCurrent);
				}
				else
				{
					axis = Cross(dirCurrent, dirTarget).normalized;
				}
				float step = Mathf.Min(maxRadiansDelta, angle);
				if (step < -((float)Math.PI - angle))
				{
					step = -((float)Math.PI - angle);
				}
				Vector3 dir = RotateAround(dirCurrent, axis, step);
				float length = Mathf.MoveTowards(lenCurrent, lenTarget, maxMagnitudeDelta);
				return dir * length;
			}
			return MoveTowards(current, target, maxMagnitudeDelta);
		}

		public static void OrthoNormalize(ref Vector3 normal, ref Vector3 tangent)
		{
			normal = Normalize(normal);
			if (normal == zero)
			{
				normal = right;
			}
			tangent = tangent - normal * Dot(normal, tangent);
			tangent = Normalize(tangent);
			if (tangent == zero)
			{
				tangent = AnyPerpendicular(normal);
			}
		}

		public static void OrthoNormalize(ref Vector3 normal, ref Vector3 tangent, ref Vector3 binormal)
		{
			OrthoNormalize(ref normal, ref tangent);
			binormal = binormal - normal * Dot(normal, binormal) - tangent * Dot(tangent, binormal);
			binormal = Normalize(binormal);
			if (binormal == zero)
			{
				binormal = Cross(normal, tangent);
			}
		}

		public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 currentVelocity, float smoothTime)
		{
			return SmoothDamp(current, target, ref currentVelocity, smoothTime, Mathf.Infinity, Time.deltaTime);
		}

		public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 currentVelocity, float smoothTime, float maxSpeed)
		{
			return SmoothDamp(current, target, ref currentVelocity, smoothTime, maxSpeed, Time.deltaTime);
		}

		public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 currentVelocity, float smoothTime, float maxSpeed, float deltaTime)
		{
			smoothTime = Mathf.Max(0.0001f, smoothTime);
			float omega = 2f / smoothTime;
			float x = omega * deltaTime;
			float exp = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);

			float changeX = current.x - target.x;
			float changeY = current.y - target.y;
			float changeZ = current.z - target.z;
			Vector3 originalTo = target;

			float maxChange = maxSpeed * smoothTime;
			float maxChangeSq = maxChange * maxChange;
			float sqDist = changeX * changeX + changeY * changeY + changeZ * changeZ;
			if (sqDist > maxChangeSq)
			{
				float mag = (float)Math.Sqrt(sqDist);
				changeX = changeX / mag * maxChange;
				changeY = changeY / mag * maxChange;
				changeZ = changeZ / mag * maxChange;
			}

			target.x = current.x - changeX;
			target.y = current.y - changeY;
			target.z = current.z - changeZ;

			float tempX = (currentVelocity.x + omega * changeX) * deltaTime;
			float tempY = (currentVelocity.y + omega * changeY) * deltaTime;
			float tempZ = (currentVelocity.z + omega * changeZ) * deltaTime;

			currentVelocity.x = (currentVelocity.x - omega * tempX) * exp;
			currentVelocity.y = (currentVelocity.y - omega * tempY) * exp;
			currentVelocity.z = (currentVelocity.z - omega * tempZ) * exp;

			float outputX = target.x + (changeX + tempX) * exp;
			float outputY = target.y + (changeY + tempY) * exp;
			float outputZ = target.z + (changeZ + tempZ) * exp;

			float origMinusCurrentX = originalTo.x - current.x;
			float origMinusCurrentY = originalTo.y - current.y;
			float origMinusCurrentZ = originalTo.z - current.z;
			float outMinusOrigX = outputX - originalTo.x;
			float outMinusOrigY = outputY - originalTo.y;
			float outMinusOrigZ = outputZ - originalTo.z;

			if (origMinusCurrentX * outMinusOrigX + origMinusCurrentY * outMinusOrigY + origMinusCurrentZ * outMinusOrigZ > 0f)
			{
				outputX = originalTo.x;
				outputY = originalTo.y;
				outputZ = originalTo.z;
				currentVelocity.x = (outputX - originalTo.x) / deltaTime;
				currentVelocity.y = (outputY - originalTo.y) / deltaTime;
				currentVelocity.z = (outputZ - originalTo.z) / deltaTime;
			}
			return new Vector3(outputX, outputY, outputZ);
		}

		// Rodrigues' rotation of v around a unit axis by an angle in radians.
		private static Vector3 RotateAround(Vector3 v, Vector3 axis, float angle)
		{
			float cos = (float)Math.Cos(angle);
			float sin = (float)Math.Sin(angle);
			return v * cos + Cross(axis, v) * sin + axis * (Dot(axis, v) * (1f - cos));
		}

		internal static Vector3 AnyPerpendicular(Vector3 v)
		{
			Vector3 axis = Cross(v, up);
			if (axis.sqrMagnitude < kEpsilon)
			{
				axis = Cross(v, right);
			}
			return axis.normalized;
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
		public static Vector3 operator *(float d, Vector3 a) => new Vector3(a.x * d, a.y * d, a.z * d);
		public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);

		public static bool operator ==(Vector3 lhs, Vector3 rhs)
		{
			float diffX = lhs.x - rhs.x;
			float diffY = lhs.y - rhs.y;
			float diffZ = lhs.z - rhs.z;
			float sqrMag = diffX * diffX + diffY * diffY + diffZ * diffZ;
			return sqrMag < kEpsilon * kEpsilon;
		}

		public static bool operator !=(Vector3 lhs, Vector3 rhs) => !(lhs == rhs);

		public override bool Equals(object other)
		{
			if (!(other is Vector3))
			{
				return false;
			}
			return Equals((Vector3)other);
		}

		public bool Equals(Vector3 other) => x == other.x && y == other.y && z == other.z;

		public override int GetHashCode() => x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2);

		public override string ToString() => ToString(null, null);

		public string ToString(string format) => ToString(format, null);

		public string ToString(string format, IFormatProvider formatProvider)
		{
			if (string.IsNullOrEmpty(format))
			{
				format = "F1";
			}
			if (formatProvider == null)
			{
				formatProvider = CultureInfo.InvariantCulture.NumberFormat;
			}
			return string.Format("({0}, {1}, {2})", MathFormat.F(x, format, formatProvider), MathFormat.F(y, format, formatProvider), MathFormat.F(z, format, formatProvider));
		}
	}
}
