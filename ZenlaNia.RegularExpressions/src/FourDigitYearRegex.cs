/*
 * Finds exactly four digits not bordered by other digits, exposed as group Year; bordering
 * non-digits join the match.
 */
using System.Text.RegularExpressions;

namespace ZenlaNia.RegularExpressions
{
	public class FourDigitYearRegex : Regex
	{
		public FourDigitYearRegex()
			: base("(^|\\D)(?<Year>\\d{4})($|\\D)",
				RegexOptions.ExplicitCapture | RegexOptions.CultureInvariant)
		{
		}
	}
}
