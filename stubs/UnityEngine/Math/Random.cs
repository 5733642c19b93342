// Stand-in for the Unity engine: Random (maths only).
using System;

namespace UnityEngine
{
	// Xorshift128 generator seeded like Unity's InitState.
	public static class Random
	{
		[Serializable]
		public struct State
		{
			internal int s0;
			internal int s1;
			internal int s2;
			internal int s3;
		}

		/// <summary>
		/// This lock lets any thread draw numbers, whereas Unity's Random may only be called from
		/// the main thread.
		/// </summary>
		private static readonly object s_Lock = new object();
		private static uint s_X;
		private static uint s_Y;
		private static uint s_Z;
		private static uint s_W;
		private static int s_Seed;

		static Random()
		{
			InitState(Environment.TickCount ^ Guid.NewGuid().GetHashCode());
		}

		public static void InitState(int seed)
		{
			lock (s_Lock)
			{
				s_Seed = seed;
				s_X = (uint)seed;
				s_Y = s_X * 1812433253u + 1u;
				s_Z = s_Y * 1812433253u + 1u;
				s_W = s_Z * 1812433253u + 1u;
			}
		}

		[Obsolete("Deprecated. Use InitState() function or Random.state property instead.")]
		public static int seed
		{
			get => s_Seed;
			set => InitState(value);
		}

		public static State state
		{
			get
			{
				lock (s_Lock)
				{
					State st;
					st.s0 = (int)s_X;
					st.s1 = (int)s_Y;
					st.s2 = (int)s_Z;
					st.s3 = (int)s_W;
					return st;
				}
			}
			set
			{
				lock (s_Lock)
				{
					s_X = (uint)value.s0;
					s_Y = (uint)value.s1;
					s_Z = (uint)value.s2;
					s_W = (uint)value.s3;
				}
			}
		}

		private static uint NextUInt()
		{
			lock (s_Lock)
			{
				uint t = s_X ^ (s_X << 11);
				s_X = s_Y;
				s_Y = s_Z;
				s_Z = s_W;
				s_W = s_W ^ (s_W >> 19) ^ t ^ (t >> 8);
				return s_W;
			}
		}

		// Uniform in [0, 1], both ends inclusive.
		public static float value => (NextUInt() & 0x7FFFFFu) / 8388607f;

		public static float Range(float minInclusive, float maxInclusive)
		{
			float t = value;
			return (1f - t) * minInclusive + t * maxInclusive;
		}

		// min inclusive, max exclusive; if max < min the result lies in (max, min].
		public static int Range(int minInclusive, int maxExclusive)
		{
			if (minInclusive < maxExclusive)
			{
				uint span = (uint)(maxExclusive - minInclusive);
				return (int)(minInclusive + NextUInt() % span);
			}
			if (minInclusive > maxExclusive)
			{
				uint span = (uint)(minInclusive - maxExclusive);
				return (int)(minInclusive - NextUInt() % span);
			}
			return minInclusive;
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				float angle = Range(0f, Mathf.PI * 2f);
				float radius = Mathf.Sqrt(value);
				return new Vector2(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius);
			}
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				float z = Range(-1f, 1f);
				float angle = Range(0f, Mathf.PI * 2f);
				float r = Mathf.Sqrt(1f - z * z);
				return new Vector3(Mathf.Cos(angle) * r, Mathf.Sin(angle) * r, z);
			}
		}

		public static Vector3 insideUnitSphere
		{
			get
			{
				float radius = (float)Math.Pow(value, 1.0 / 3.0);
				return onUnitSphere * radius;
			}
		}

		// Uniformly distributed rotation (Shoemake's method).
		public static Quaternion rotationUniform
		{
			get
			{
				float u1 = value;
				float u2 = Range(0f, Mathf.PI * 2f);
				float u3 = Range(0f, Mathf.PI * 2f);
				float a = Mathf.Sqrt(1f - u1);
				float b = Mathf.Sqrt(u1);
				return new Quaternion(a * Mathf.Sin(u2), a * Mathf.Cos(u2), b * Mathf.Sin(u3), b * Mathf.Cos(u3));
			}
		}

		public static Quaternion rotation => rotationUniform;

		public static Color ColorHSV() => ColorHSV(0f, 1f, 0f, 1f, 0f, 1f, 1f, 1f);

		public static Color ColorHSV(float hueMin, float hueMax) => ColorHSV(hueMin, hueMax, 0f, 1f, 0f, 1f, 1f, 1f);

		public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax)
		{
			return ColorHSV(hueMin, hueMax, saturationMin, saturationMax, 0f, 1f, 1f, 1f);
		}

		public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin, float valueMax)
		{
			return ColorHSV(hueMin, hueMax, saturationMin, saturationMax, valueMin, valueMax, 1f, 1f);
		}

		public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin, float valueMax, float alphaMin, float alphaMax)
		{
			float h = Mathf.Lerp(hueMin, hueMax, value);
			float s = Mathf.Lerp(saturationMin, saturationMax, value);
			float v = Mathf.Lerp(valueMin, valueMax, value);
			Color result = Color.HSVToRGB(h, s, v, true);
			result.a = Mathf.Lerp(alphaMin, alphaMax, value);
			return result;
		}
	}
}
