using System.Text.RegularExpressions;

namespace ZenlaNia.RegularExpressions
{
	/// <summary>
	/// Finds a header line in the BibliographyDocument that names the bibliography section (e.g. "Literaturverzeichnis" or "References")
	/// </summary>
	public class BibliographyDocumentDefaultRegex : Regex
	{
		public BibliographyDocumentDefaultRegex()
			: base("^\\W*(?<HEADER>Literatur|Literaturliste|Literaturangaben*|Literaturverzeichnis|References|Bibliography)\\s*$", RegexOptions.IgnoreCase | RegexOptions.Multiline)
		{
		}
	}

	public class BibliographyDocumentTitleRegex : Regex
	{
		public BibliographyDocumentTitleRegex()
			: base("[\\w' -]+", RegexOptions.None)
		{
		}
	}
}
