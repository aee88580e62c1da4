/*
 * Wraps the pattern .*, which matches any run of non-newline characters, including an empty one.
 */
using System.Text.RegularExpressions;

namespace ZenlaNia.RegularExpressions
{
	public class AllRegex : Regex
	{
		
		public AllRegex()
			: base(".*", RegexOptions.None) {
		}
	}
}
