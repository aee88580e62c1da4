/*
 * Matches each maximal run of digits, so "a12b3" yields "12" and "3".
 */
using System.Text.RegularExpressions;

namespace ZenlaNia.RegularExpressions
{
	public class DigitPlusRegex : Regex
	{
		
		public DigitPlusRegex()
			: base("\\d+", RegexOptions.None) {
		}
	}
}
