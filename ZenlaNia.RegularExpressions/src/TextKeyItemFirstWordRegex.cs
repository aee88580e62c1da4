/*
 * Captures in group 1 the shortest non-space run between word boundaries, so "a-b" yields "a"
 * first.
 */
using System.Text.RegularExpressions;

namespace ZenlaNia.RegularExpressions
{
	public class TextKeyItemFirstWordRegex : Regex
	{
		
		public TextKeyItemFirstWordRegex()
			: base("\\b(\\S+?)\\b", RegexOptions.None) {
		}
	}
}
