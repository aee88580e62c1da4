/*
 * Detects text ending in . ? or !, optionally followed by up to three digits, whitespace and
 * closing punctuation or quotes.
 */
using System.Text.RegularExpressions;

namespace ZenlaNia.RegularExpressions
{
	public class SentenceEndRegex : Regex
	{
		public SentenceEndRegex()
			: base("[\\.\\?!]\\s*\\d{0,3}\\s*[\\p{Pe}\\p{Pf}\\\"]*$", RegexOptions.CultureInvariant)
		{
		}
	}
}
