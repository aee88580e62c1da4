/*
 * Matches one word character at a time, such as a letter, digit or underscore.
 */
using System.Text.RegularExpressions;

namespace ZenlaNia.RegularExpressions
{
	public class AlphanumericRegex : Regex
	{
		
		public AlphanumericRegex()
			: base("\\w", RegexOptions.None) {
		}
	}
}
