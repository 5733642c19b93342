// Stand-in for the Unity engine: ColorUtility (maths only).
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	public class ColorUtility
	{
		private static readonly Dictionary<string, Color32> s_NamedColors = new Dictionary<string, Color32>(StringComparer.OrdinalIgnoreCase)
		{
			{ "red", new Color32(255, 0, 0, 255) },
			{ "cyan", new Color32(0, 255, 255, 255) },
			{ "blue", new Color32(0, 0, 255, 255) },
			{ "darkblue", new Color32(0, 0, 160, 255) },
			{ "lightblue", new Color32(173, 216, 230, 255) },
			{ "purple", new Color32(128, 0, 128, 255) },
			{ "yellow", new Color32(255, 255, 0, 255) },
			{ "lime", new Color32(0, 255, 0, 255) },
			{ "fuchsia", new Color32(255, 0, 255, 255) },
			{ "white", new Color32(255, 255, 255, 255) },
			{ "silver", new Color32(192, 192, 192, 255) },
			{ "grey", new Color32(128, 128, 128, 255) },
			{ "gray", new Color32(128, 128, 128, 255) },
			{ "black", new Color32(0, 0, 0, 255) },
			{ "orange", new Color32(255, 165, 0, 255) },
			{ "brown", new Color32(165, 42, 42, 255) },
			{ "maroon", new Color32(128, 0, 0, 255) },
			{ "green", new Color32(0, 128, 0, 255) },
			{ "olive", new Color32(128, 128, 0, 255) },
			{ "navy", new Color32(0, 0, 128, 255) },
			{ "teal", new Color32(0, 128, 128, 255) },
			{ "aqua", new Color32(0, 255, 255, 255) },
			{ "magenta", new Color32(255, 0, 255, 255) },
		};

		// Accepts "#RGB", "#RGBA", "#RRGGBB", "#RRGGBBAA" and the colour names listed above.
		internal static bool DoTryParseHtmlColor(string htmlString, out Color32 color)
		{
			color = new Color32(0, 0, 0, 255);
			if (string.IsNullOrEmpty(htmlString))
			{
				return false;
			}
			if (htmlString[0] != '#')
			{
				if (s_NamedColors.TryGetValue(htmlString, out Color32 named))
				{
					color = named;
					return true;
				}
				return false;
			}
			string hex = htmlString.Substring(1);
			if (hex.Length != 3 && hex.Length != 4 && hex.Length != 6 && hex.Length != 8)
			{
				return false;
			}
			if (!uint.TryParse(hex, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out uint value))
			{
				return false;
			}
			switch (hex.Length)
			{
				case 3:
					color = new Color32(Nibble(value >> 8), Nibble(value >> 4), Nibble(value), 255);
					break;
				case 4:
					color = new Color32(Nibble(value >> 12), Nibble(value >> 8), Nibble(value >> 4), Nibble(value));
					break;
				case 6:
					color = new Color32((byte)(value >> 16), (byte)(value >> 8), (byte)value, 255);
					break;
				default:
					color = new Color32((byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value);
					break;
			}
			return true;
		}

		private static byte Nibble(uint value)
		{
			uint n = value & 0xF;
			return (byte)(n * 17);
		}

		public static bool TryParseHtmlString(string htmlString, out Color color)
		{
			bool ok = DoTryParseHtmlColor(htmlString, out Color32 c);
			color = c;
			return ok;
		}

		public static string ToHtmlStringRGB(Color color)
		{
			Color32 c = color;
			return string.Format(CultureInfo.InvariantCulture, "{0:X2}{1:X2}{2:X2}", c.r, c.g, c.b);
		}

		public static string ToHtmlStringRGBA(Color color)
		{
			Color32 c = color;
			return string.Format(CultureInfo.InvariantCulture, "{0:X2}{1:X2}{2:X2}{3:X2}", c.r, c.g, c.b, c.a);
		}
	}
}
