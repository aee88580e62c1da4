using System;
using System.Text;

namespace ZenlaNia.Helpers
{
	/// <summary>
	/// Text carried as Base64 of its UTF-8 bytes (e.g. a JSON document inside a Word field code).
	/// </summary>
	public static class Base64StringExtensions
	{
		public static string EncodeToBase64(this string text)
		{
			return text == null ? null : Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
		}

		/// <summary>The text whose Base64 form <paramref name="base64"/> is; empty for empty input. Throws FormatException for text that is no Base64.</summary>
		public static string DecodeFrom64(this string base64)
		{
			return string.IsNullOrEmpty(base64) ? base64 : Encoding.UTF8.GetString(Convert.FromBase64String(base64));
		}
	}
}
