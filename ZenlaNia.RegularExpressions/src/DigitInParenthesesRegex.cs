/*
 * Matches digits inside literal parentheses; the digits are optional, so "()" also matches.
 */
using System.Text.RegularExpressions;

namespace ZenlaNia.RegularExpressions
{
	public class DigitInParenthesesRegex : Regex
	{
		
		public DigitInParenthesesRegex()
			: base("\\(\\d*\\)", RegexOptions.None) {
		}
	}
}
