using System.Text.RegularExpressions;

namespace ZenlaNia.Garvetro
{
	/// <summary>Builds a reference's "year resolved": the year that citations show.</summary>
	internal static class YearResolvedHelper
	{
		/// <summary>
		/// The year field; else the year in the date; else the parent reference's year (a contribution in a book). With
		/// <paramref name="includeOriginalPublication"/> a year in the original publication field follows in brackets: "1960 [1924]".
		/// </summary>
		/// <param name="yearFilter">Finds the year in a date or an original publication text.</param>
		public static string BuildYearResolved(Reference reference, bool includeOriginalPublication, Regex yearFilter)
		{
			var year = reference._valueData.Year;
			if (string.IsNullOrEmpty(year)) year = FindYear(reference._valueData.Date, yearFilter);
			if (string.IsNullOrEmpty(year) && reference._parentReference != null && !ReferenceEquals(reference._parentReference, reference))
				year = BuildYearResolved(reference._parentReference, false, yearFilter);

			if (includeOriginalPublication)
			{
				var original = FindYear(reference._valueData.OriginalPublication, yearFilter);
				if (!string.IsNullOrEmpty(original) && original != year) year = string.IsNullOrEmpty(year) ? "[" + original + "]" : year + " [" + original + "]";
			}
			return year ?? string.Empty;
		}

		static string FindYear(string text, Regex yearFilter)
		{
			if (string.IsNullOrEmpty(text)) return string.Empty;
			var match = yearFilter.Match(text);
			return match.Success ? match.Value : string.Empty;
		}
	}
}
