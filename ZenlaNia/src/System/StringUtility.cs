using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using ZenlaNia.RegularExpressions;

namespace System
{
	/// <summary>String helpers of the product.</summary>
	public static class StringUtility
	{
		#region Clean

		// Windows' sets, also where the program runs on another system, so that names stay valid for Windows.
		internal static readonly char[] InvalidPathChars = "\"<>|".Concat(Enumerable.Range(0, 32).Select(i => (char)i)).ToArray();
		internal static readonly char[] InvalidFileNameChars = InvalidPathChars.Concat(":*?\\/").ToArray();

		/// <summary>Removes the fixed illegal characters and trims.</summary>
		public static string Clean(this string value) => Clean(value, IllegalCharacters.FixedChars, true);

		/// <summary>Removes the fixed illegal characters; trims only if <paramref name="trim"/> is true.</summary>
		public static string Clean(this string value, bool trim) => Clean(value, IllegalCharacters.FixedChars, trim);

		/// <summary>Removes the given groups of characters and trims.</summary>
		public static string Clean(this string value, IllegalCharacters illegalCharacters) => Clean(value, illegalCharacters, true);

		/// <summary>
		/// Removes the characters of the given groups and any <paramref name="additionalIllegalChars"/>;
		/// trims white space at both ends if <paramref name="trim"/> is true. Null stays null.
		/// </summary>
		public static string Clean(this string value, IllegalCharacters illegalCharacters, bool trim, params char[] additionalIllegalChars)
		{
			if (string.IsNullOrEmpty(value)) return value;

			var illegal = new HashSet<char>(additionalIllegalChars ?? new char[0]);
			if ((illegalCharacters & IllegalCharacters.R) != 0) illegal.Add('\r');
			if ((illegalCharacters & IllegalCharacters.LineBreaks) != 0) illegal.UnionWith(new[] { '\r', '\n', '\u2028', '\u2029' });
			if ((illegalCharacters & IllegalCharacters.Tabs) != 0) illegal.Add('\t');
			if ((illegalCharacters & (IllegalCharacters.FixedChars | IllegalCharacters.FilePath)) != 0)
			{
				for (char c = '\0'; c < ' '; c++)
					if (c != '\t' && c != '\r' && c != '\n') illegal.Add(c);
				illegal.Add('\uFFFE');
				illegal.Add('\uFFFF');
			}
			if ((illegalCharacters & (IllegalCharacters.Path | IllegalCharacters.FilePath)) != 0) illegal.UnionWith(InvalidPathChars);
			if ((illegalCharacters & IllegalCharacters.FilePath) != 0) illegal.UnionWith(new[] { '*', '?' });
			if ((illegalCharacters & IllegalCharacters.FileName) != 0) illegal.UnionWith(InvalidFileNameChars);

			StringBuilder builder = null;
			for (int i = 0; i < value.Length; i++)
			{
				if (illegal.Contains(value[i]))
				{
					if (builder == null) builder = new StringBuilder(value, 0, i, value.Length);
				}
				else if (builder != null) builder.Append(value[i]);
			}
			var result = builder == null ? value : builder.ToString();
			return trim ? result.Trim() : result;
		}

		#endregion

		#region Format

		/// <summary>string.Format in the current culture.</summary>
		public static string FormatString(this string format, params object[] args) => string.Format(CultureInfo.CurrentCulture, format, args);

		static readonly Regex SmartItemRegex = new Regex(@"\{(?<index>\d+):(?<forms>[^{}]*\|[^{}]*)\}", RegexOptions.CultureInvariant);

		/// <summary>
		/// Formats with number-dependent wording: an item <c>{n:one|many}</c> or <c>{n:none|one|many}</c> takes the form that
		/// fits the number in argument n, and a # in that form stands for the number. Other items are formatted as usual.
		/// </summary>
		public static string FormatSmart(this string format, params object[] args)
		{
			if (format == null) return null;
			args = args ?? new object[0];
			var text = SmartItemRegex.Replace(format, match =>
			{
				int index = int.Parse(match.Groups["index"].Value, CultureInfo.InvariantCulture);
				var forms = match.Groups["forms"].Value.Split('|');
				decimal number = 0;
				if (index < args.Length && args[index] != null)
					decimal.TryParse(Convert.ToString(args[index], CultureInfo.InvariantCulture), NumberStyles.Any, CultureInfo.InvariantCulture, out number);
				string form;
				if (forms.Length >= 3) form = number == 0 ? forms[0] : number == 1 ? forms[1] : forms[2];
				else form = number == 1 ? forms[0] : forms[1];
				var numberText = index < args.Length ? Convert.ToString(args[index], CultureInfo.CurrentCulture) : string.Empty;
				// The chosen form goes through string.Format below; its braces must stay literal.
				return form.Replace("{", "{{").Replace("}", "}}").Replace("#", numberText);
			});
			return string.Format(CultureInfo.CurrentCulture, text, args);
		}

		#endregion

		#region Conversions

		/// <summary>The text of a value; null and DBNull give an empty string.</summary>
		public static string ToStringSafe(this object value)
		{
			if (value == null || value is DBNull) return string.Empty;
			return value.ToString() ?? string.Empty;
		}

		/// <summary>Parses the name (or number) of an enum value, ignoring case.</summary>
		public static T ParseEnum<T>(string value) where T : struct
		{
			return (T)Enum.Parse(typeof(T), value.Trim(), true);
		}

		/// <summary>Shortens a text to at most <paramref name="maxLength"/> characters; with <paramref name="ellipsis"/> the last kept character is an ellipsis (…).</summary>
		public static string Truncate(string value, int maxLength, bool ellipsis)
		{
			if (value == null || value.Length <= maxLength) return value;
			if (maxLength <= 0) return string.Empty;
			return ellipsis ? value.Substring(0, maxLength - 1) + "\u2026" : value.Substring(0, maxLength);
		}

		/// <summary>The value by which texts are sorted: without leading white space, quotation marks and punctuation.</summary>
		public static string GetCompareValue(string value)
		{
			if (string.IsNullOrEmpty(value)) return string.Empty;
			int start = 0;
			while (start < value.Length && (char.IsWhiteSpace(value[start]) || char.IsPunctuation(value[start]) || char.IsSymbol(value[start]))) start++;
			return value.Substring(start);
		}

		/// <summary>True if the text has the form of an e-mail address.</summary>
		public static bool IsValidEmail(string value)
		{
			if (string.IsNullOrWhiteSpace(value)) return false;
			var match = new EMailValidationSimpleRegex().Match(value.Trim());
			return match.Success && match.Length == value.Trim().Length;
		}

		/// <summary>string.Contains with a comparison (net48 lacks it).</summary>
		public static bool Contains(this string value, string part, StringComparison comparisonType)
		{
			return value.IndexOf(part, comparisonType) >= 0;
		}

		/// <summary>The index of the first item equal to <paramref name="value"/>, or -1.</summary>
		public static int IndexOf<T>(this T[] array, T value) => Array.IndexOf(array, value);

		#endregion
	}
}
