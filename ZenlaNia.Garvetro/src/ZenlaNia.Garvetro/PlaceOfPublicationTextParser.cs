using System;
using System.Linq;

namespace ZenlaNia.Garvetro
{
	/// <summary>The places of publication of a reference: one text, the places separated by semicolons.</summary>
	public static class PlaceOfPublicationTextParser
	{
		/// <summary>Places separated by commas ("Berlin, New York") in the project's form ("Berlin; New York").</summary>
		public static string ConvertCommasToSemicolons(string text)
		{
			if (string.IsNullOrEmpty(text)) return text;
			return string.Join("; ", text.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries).Select(place => place.Trim()).Where(place => place.Length > 0));
		}
	}
}
