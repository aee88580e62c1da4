using System.Collections;
using System.Text.RegularExpressions;

namespace ZenlaNia.RegularExpressions {
	public class PlaceholderEntryDetailsRegex : Regex {
		// The (?<!\\) lookbehinds let a backslash-escaped quote sit inside the prefix or
		// suffix without ending it. The switches may repeat in any order. The page range
		// follows a colon.
		// ExplicitCapture makes only named groups capture.
		public PlaceholderEntryDetailsRegex()
			: base("\\{\\s*((?<!\\\\)\"(?<Prefix>.*?)(?<!\\\\)\"\\s*)?(?<ShortTitle>[^\\{]*?)((?<Year>[12][0456789]\\d{2})|\\#(?<SequenceNumber>\\d+)(?<QuotationType>D|I|S|C)?)?( *: *(?<PageRange>.*?))? *((?<BibCit>/bibcit *)|(?<TextCit>/textcit *)|(?<FootCit>/footcit *)|(?<PersonOnly>/persononly *)|(?<YearOnly>/yearonly *)|(?<NoPar>/nopar *)|(?<NoBib>/nobib *)|(?<BibOnly>/bibonly *)|(?<PagePar>/page§ *)|(?<PageCol>/pagecol *)|(?<PageMargin>/pagemargin *)|(?<PageOther>/pageother *)|(?<PageRoman>/pageroman *)|(?<PageRomanUC>/pageromanuc *)|(?<Option1>(/option1|/opt1) *)|(?<Option2>(/option2|/opt2) *)|(?<Option3>(/option3|/opt3) *))*\\s*((?<!\\\\)\"(?<Suffix>.*?)(?<!\\\\)\"\\s*)?\\}",
				RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.CultureInvariant) {
		}
	}
}
