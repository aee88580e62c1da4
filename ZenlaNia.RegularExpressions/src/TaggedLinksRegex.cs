/*
 * Matches <a> elements whose link attribute is helpref, href or fref, with an optional tag
 * attribute, capturing LinkType, Link, Tag and the inner Text.
 */
using System.Text.RegularExpressions;

namespace ZenlaNia.RegularExpressions
{
	public class TaggedLinksRegex : Regex
	{
		public TaggedLinksRegex()
			: base("<a\\s+(?<LinkType>helpref|href|fref)\\s*=\\s*\\\"(?<Link>[^\\\"]+?)\\\"(\\s+tag\\s*=\\s*\\\"(?<Tag>[^\\\"]+?)\\\")?\\s*>(?<Text>.+?)</a>", RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.CultureInvariant)
		{
		}
	}
}
