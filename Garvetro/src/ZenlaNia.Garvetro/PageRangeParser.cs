namespace ZenlaNia.Garvetro
{
	/// <summary>
	/// Reads the pages of a placeholder entry as the page-numbers dialog edits them ("12-14", "xii", "XII-XV"): whether
	/// they are numbers, which, and in which numeral system, so that they can be written again in another
	/// (<see cref="Join"/>).
	/// </summary>
	public class PageRangeParser
	{
		/// <summary>True when the start page, and the end page if there is one, are numbers.</summary>
		public bool IsNumber { get; private set; }

		public int StartPage { get; private set; }

		/// <summary>The end page; null for a single page.</summary>
		public int? EndPage { get; private set; }

		/// <summary>The numeral system the pages are written in.</summary>
		public NumeralSystem NumeralSystem { get; private set; } = NumeralSystem.Arabic;

		public void Split(string text)
		{
			var pageRange = PageRange.Empty.Update(text);
			var hasEnd = pageRange.EndPage.OriginalString.Trim().Length > 0;

			IsNumber = pageRange.StartPage.Number.HasValue && (!hasEnd || pageRange.EndPage.Number.HasValue);
			StartPage = pageRange.StartPage.Number ?? 0;
			EndPage = hasEnd ? pageRange.EndPage.Number : null;
			NumeralSystem = IsNumber ? pageRange.NumeralSystem : NumeralSystem.Arabic;
		}

		/// <summary>The pages written in the numeral system, e.g. 12, 14 and RomanLowerCase give "xii-xiv".</summary>
		public static string Join(int startPage, int? endPage, NumeralSystem numeralSystem)
		{
			var start = NumeralSystemConverter.IntToString(startPage, numeralSystem);
			return endPage.HasValue ? start + "-" + NumeralSystemConverter.IntToString(endPage.Value, numeralSystem) : start;
		}
	}
}
