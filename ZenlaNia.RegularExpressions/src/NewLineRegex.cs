/*
 * Matches one tab, carriage return or line feed at a time, so "\r\n" gives two matches.
 */
namespace ZenlaNia.RegularExpressions
{
	public class NewLineRegex
	: System.Text.RegularExpressions.Regex
	{
		public
		NewLineRegex
		(
		)
		: base(
			"\\t|\\r|\\n",
			System.Text.RegularExpressions.RegexOptions.None)
		{
		}
	}
}
