/*
 * Captures as group LINK the http: text after onClick and select(, up to the next single quote,
 * case-insensitively and across lines.
 */
using System.Text.RegularExpressions;

namespace ZenlaNia.RegularExpressions
{
	public class ElsevierLinkinghubLinksRegex : Regex
	{
		
		public ElsevierLinkinghubLinksRegex()
			: base("onClick.+?select\\(.+?(?<LINK>http:.+?)'", RegexOptions.IgnoreCase | RegexOptions.Singleline) {
		}
	}
}
