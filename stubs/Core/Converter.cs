// Stand-in for the Welririx framework (its assemblies are not in the repository): value conversions.
using System;
using System.Globalization;

namespace Welririx.Core
{
	/// <summary>
	/// Converts loosely typed values (control values, database values, enums) to plain types.
	/// Null and DBNull become 0 or "".
	/// </summary>
	public static class Converter
	{
		#region Methods
		/// <summary>
		/// An int from a number, an enum, a bool or a numeric string.
		/// </summary>
		public static int CastToInt(object value)
		{
			if (IsEmpty(value))
				return 0;
			if (value is Enum)
				return Convert.ToInt32(value, CultureInfo.InvariantCulture);
			string text = value as string;
			if (text != null)
				return (int)double.Parse(text.Trim(), NumberStyles.Any, CultureInfo.InvariantCulture);
			return Convert.ToInt32(value, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// A double from a number or a numeric string.
		/// </summary>
		public static double CastToDouble(object value)
		{
			if (IsEmpty(value))
				return 0;
			string text = value as string;
			if (text != null)
				return double.Parse(text.Trim(), NumberStyles.Any, CultureInfo.InvariantCulture);
			return Convert.ToDouble(value, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// The text of a value; an enum gives its name.
		/// </summary>
		public static string CastToString(object value)
		{
			if (IsEmpty(value))
				return "";
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// A short from a number or a numeric string.
		/// </summary>
		public static short ConvertToInt16(object value)
		{
			return checked((short)CastToInt(value));
		}

		private static bool IsEmpty(object value)
		{
			return value == null || value is DBNull || (value is string && ((string)value).Trim().Length == 0);
		}
		#endregion
	}
}
