/*
 * Matches each run of non-whitespace characters, so successive matches yield the words.
 */
using System.Text.RegularExpressions;

namespace ZenlaNia.RegularExpressions
{
	public class SplitWordsRegex : Regex
	{
		public SplitWordsRegex()
			: base("\\S+", RegexOptions.CultureInvariant)
		{
		}
	}
}
