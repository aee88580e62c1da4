namespace ZenlaNia.RegularExpressions
{
	public class AsposeWordsHyperlinkRegex
	: System.Text.RegularExpressions.Regex
	{
		/// <summary>
		/// Lazy Link stops at the first whitespace before garvetroTarget=; the target takes the rest.
		/// </summary>
		public
		AsposeWordsHyperlinkRegex
		(
		)
		: base(
			@"""(?<Link>.+?)(\s+garvetroTarget=(?<GarvetroTarget>.+))?""",
			System.Text.RegularExpressions.RegexOptions.None)
		{
		}
	}
}
