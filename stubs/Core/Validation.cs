// Stand-in for the Welririx framework (its assemblies are not in the repository): identifier rules.
using System;

namespace Welririx.Core
{
	/// <summary>
	/// Checks that names can be used as database identifiers (letters A-Z, digits, underscores).
	/// </summary>
	public static class Validation
	{
		#region Methods
		/// <summary>
		/// Starts with an underscore or a letter; the rest are letters, digits and underscores.
		/// </summary>
		public static bool IsValidIdentifier(string value)
		{
			return IsIdentifier(value, true);
		}

		/// <summary>
		/// Starts with a letter (not an underscore); the rest are letters, digits and underscores.
		/// </summary>
		public static bool IsValidIdentifierWithoutUnderscore(string value)
		{
			return IsIdentifier(value, false);
		}

		private static bool IsIdentifier(string value, bool leadingUnderscore)
		{
			if (string.IsNullOrEmpty(value))
				return false;
			if (!IsLetter(value[0]) && !(leadingUnderscore && value[0] == '_'))
				return false;
			foreach (char c in value)
			{
				if (!IsLetter(c) && !(c >= '0' && c <= '9') && c != '_')
					return false;
			}
			return true;
		}

		private static bool IsLetter(char c)
		{
			return (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z');
		}
		#endregion
	}
}
