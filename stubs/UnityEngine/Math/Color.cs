// Stand-in for the Unity engine: Color (maths only).
using System;
using System.Globalization;

namespace UnityEngine
{
	[Serializable]
	public struct Color : IEquatable<Color>, IFormattable
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public Color(float r, float g, float b)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			a = 1f;
		}

		public static Color red => new Color(1f, 0f, 0f, 1f);
		public static Color green => new Color(0f, 1f, 0f, 1f);
		public static Color blue => new Color(0f, 0f, 1f, 1f);
		public static Color white => new Color(1f, 1f, 1f, 1f);
		public static Color black => new Color(0f, 0f, 0f, 1f);
		public static Color yellow => new Color(1f, 0.92156863f, 0.015686275f, 1f);
		public static Color cyan => new Color(0f, 1f, 1f, 1f);
		public static Color magenta => new Color(1f, 0f, 1f, 1f);
		public static Color gray => new Color(0.5f, 0.5f, 0.5f, 1f);
		public static Color grey => new Color(0.5f, 0.5f, 0.5f, 1f);
		public static Color clear => new Color(0f, 0f, 0f, 0f);

		public float this[int index]
		{
			get
			{
				switch (index)
				{
					case 0: return r;
					case 1: return g;
					case 2: return b;
					case 3: return a;
					default: throw new IndexOutOfRangeException("Invalid Color index(" + index + ")!");
				}
			}
			set
			{
				switch (index)
				{
					case 0: r = value; break;
					case 1: g = value; break;
					case 2: b = value; break;
					case 3: a = value; break;
					default: throw new IndexOutOfRangeException("Invalid Color index(" + index + ")!");
				}
			}
		}

		public float grayscale => 0.299f * r + 0.587f * g + 0.114f * b;

		public Color linear => new Color(Mathf.GammaToLinearSpace(r), Mathf.GammaToLinearSpace(g), Mathf.GammaToLinearSpace(b), a);

		public Color gamma => new Color(Mathf.LinearToGammaSpace(r), Mathf.LinearToGammaSpace(g), Mathf.LinearToGammaSpace(b), a);

		public float maxColorComponent => Mathf.Max(Mathf.Max(r, g), b);

		public static Color Lerp(Color a, Color b, float t)
		{
			t = Mathf.Clamp01(t);
			return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
		}

		public static Color LerpUnclamped(Color a, Color b, float t)
		{
			return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
		}

		public static void RGBToHSV(Color rgbColor, out float H, out float S, out float V)
		{
			float max = Mathf.Max(rgbColor.r, rgbColor.g, rgbColor.b);
			float min = Mathf.Min(rgbColor.r, rgbColor.g, rgbColor.b);
			float delta = max - min;
			V = max;
			if (max <= 0f || delta <= 0f)
			{
				H = 0f;
				S = 0f;
				return;
			}
			S = delta / max;
			float h;
			if (rgbColor.r >= max)
			{
				h = (rgbColor.g - rgbColor.b) / delta;
			}
			else if (rgbColor.g >= max)
			{
				h = 2f + (rgbColor.b - rgbColor.r) / delta;
			}
			else
			{
				h = 4f + (rgbColor.r - rgbColor.g) / delta;
			}
			h /= 6f;
			if (h < 0f)
			{
				h += 1f;
			}
			H = h;
		}

		public static Color HSVToRGB(float H, float S, float V) => HSVToRGB(H, S, V, true);

		public static Color HSVToRGB(float H, float S, float V, bool hdr)
		{
			Color result = white;
			if (S == 0f)
			{
				result.r = V;
				result.g = V;
				result.b = V;
			}
			else if (V == 0f)
			{
				result.r = 0f;
				result.g = 0f;
				result.b = 0f;
			}
			else
			{
				float hue = H * 6f;
				int sector = (int)Math.Floor(hue);
				float f = hue - sector;
				float p = V * (1f - S);
				float q = V * (1f - S * f);
				float t = V * (1f - S * (1f - f));
				switch (sector)
				{
					case 0: result.r = V; result.g = t; result.b = p; break;
					case 1: result.r = q; result.g = V; result.b = p; break;
					case 2: result.r = p; result.g = V; result.b = t; break;
					case 3: result.r = p; result.g = q; result.b = V; break;
					case 4: result.r = t; result.g = p; result.b = V; break;
					case 5: result.r = V; result.g = p; result.b = q; break;
					case 6: result.r = V; result.g = t; result.b = p; break;
					case -1: result.r = V; result.g = p; result.b = q; break;
				}
				if (!hdr)
				{
					result.r = Mathf.Clamp01(result.r);
					result.g = Mathf.Clamp01(result.g);
					result.b = Mathf.Clamp01(result.b);
				}
			}
			return result;
		}

		public static Color operator +(Color a, Color b) => new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a);
		public static Color operator -(Color a, Color b) => new Color(a.r - b.r, a.g - b.g, a.b - b.b, a.a - b.a);
		public static Color operator *(Color a, Color b) => new Color(a.r * b.r, a.g * b.g, a.b * b.b, a.a * b.a);
		public static Color operator *(Color a, float b) => new Color(a.r * b, a.g * b, a.b * b, a.a * b);
		public static Color operator *(float b, Color a) => new Color(a.r * b, a.g * b, a.b * b, a.a * b);
		public static Color operator /(Color a, float b) => new Color(a.r / b, a.g / b, a.b / b, a.a / b);

		public static bool operator ==(Color lhs, Color rhs) => (Vector4)lhs == (Vector4)rhs;
		public static bool operator !=(Color lhs, Color rhs) => !(lhs == rhs);

		public static implicit operator Vector4(Color c) => new Vector4(c.r, c.g, c.b, c.a);
		public static implicit operator Color(Vector4 v) => new Color(v.x, v.y, v.z, v.w);

		public override bool Equals(object other)
		{
			if (!(other is Color))
			{
				return false;
			}
			return Equals((Color)other);
		}

		public bool Equals(Color other) => r.Equals(other.r) && g.Equals(other.g) && b.Equals(other.b) && a.Equals(other.a);

		public override int GetHashCode() => ((Vector4)this).GetHashCode();

		public override string ToString() => ToString(null, null);

		public string ToString(string format) => ToString(format, null);

		public string ToString(string format, IFormatProvider formatProvider)
		{
			if (string.IsNullOrEmpty(format))
			{
				format = "F3";
			}
			if (formatProvider == null)
			{
				formatProvider = CultureInfo.InvariantCulture.NumberFormat;
			}
			return string.Format("RGBA({0}, {1}, {2}, {3})", MathFormat.F(r, format, formatProvider), MathFormat.F(g, format, formatProvider), MathFormat.F(b, format, formatProvider), MathFormat.F(a, format, formatProvider));
		}
	}
}
