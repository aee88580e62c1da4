/*
 * Defines a Regex for the pattern (19|20)\d\d and hands matching to
 * BibliographyDocumentYearRegexRunner through the factory.
 */
using System.Text.RegularExpressions;

namespace ZenlaNia.RegularExpressions {
	internal class BibliographyDocumentYearRegexFactory : RegexRunnerFactory {
		protected override RegexRunner CreateInstance() {
			return new BibliographyDocumentYearRegexRunner();
		}
	}

	public class BibliographyDocumentYearRegex : Regex {
		public BibliographyDocumentYearRegex() {
			pattern = "(19|20)\\d\\d";
			roptions = RegexOptions.None;
			factory = new BibliographyDocumentYearRegexFactory();
			// Two capture slots: group 0 for the whole match and group 1 for the century prefix.
			capsize = 2;
			InitializeReferences();
		}
	}
}
