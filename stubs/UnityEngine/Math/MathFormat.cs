// Stand-in for the Unity engine: number formatting shared by the maths types (maths only).
using System;
using System.Globalization;

namespace UnityEngine
{
	internal static class MathFormat
	{
		// Formats like Unity's Mono runtime: a value that rounds to zero never prints as "-0.0".
		internal static string F(float value, string format, IFormatProvider formatProvider)
		{
			string s = value.ToString(format, formatProvider);
			if (s.Length > 1 && s[0] == '-')
			{
				string decimalSeparator = NumberFormatInfo.GetInstance(formatProvider).NumberDecimalSeparator;
				string digits = s.Substring(1).Replace(decimalSeparator, "");
				if (digits.Trim('0').Length == 0)
				{
					return s.Substring(1);
				}
			}
			return s;
		}
	}
}
