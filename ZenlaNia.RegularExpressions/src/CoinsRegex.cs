/*
 * Matches `&rft.` or `&rfr_` key=value pairs, capturing TYPE, KEY and VALUE until the next pair,
 * `<` or line end.
 */
using System.Text.RegularExpressions;

namespace ZenlaNia.RegularExpressions
{
	public class CoinsRegex : Regex
	{
		public CoinsRegex()
			: base("(?<TYPE>&rft\\.|&rfr_)(?<KEY>.+?)=(?<VALUE>.*?)(&rft|&rfr|<|$)", RegexOptions.IgnoreCase | RegexOptions.Multiline)
		{
		}
	}
}
