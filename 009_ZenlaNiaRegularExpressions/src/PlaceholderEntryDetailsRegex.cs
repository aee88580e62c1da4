using System.Collections;
using System.Text.RegularExpressions;

namespace ZenlaNia.RegularExpressions {
	/// <summary>
	/// Each match gets its own runner from this factory.
	/// </summary>
	internal class PlaceholderEntryDetailsRegexFactory85 : RegexRunnerFactory {
		protected override RegexRunner CreateInstance() {
			return new PlaceholderEntryDetailsRegexRunner85();
		}
	}

	public class PlaceholderEntryDetailsRegex : Regex {
		public PlaceholderEntryDetailsRegex() {
			// The (?<!\\) lookbehinds let a backslash-escaped quote sit inside the prefix or
			// suffix without ending it. The switches may repeat in any order. The page range
			// follows a colon.
			pattern = "\\{\\s*((?<!\\\\)\"(?<Prefix>.*?)(?<!\\\\)\"\\s*)?(?<ShortTitle>[^\\{]*?)((?<Year>[12][0456789]\\d{2})|\\#(?<SequenceNumber>\\d+)(?<QuotationType>D|I|S|C)?)?( *: *(?<PageRange>.*?))? *((?<BibCit>/bibcit *)|(?<TextCit>/textcit *)|(?<FootCit>/footcit *)|(?<PersonOnly>/persononly *)|(?<YearOnly>/yearonly *)|(?<NoPar>/nopar *)|(?<NoBib>/nobib *)|(?<BibOnly>/bibonly *)|(?<PagePar>/page§ *)|(?<PageCol>/pagecol *)|(?<PageMargin>/pagemargin *)|(?<PageOther>/pageother *)|(?<PageRoman>/pageroman *)|(?<PageRomanUC>/pageromanuc *)|(?<Option1>(/option1|/opt1) *)|(?<Option2>(/option2|/opt2) *)|(?<Option3>(/option3|/opt3) *))*\\s*((?<!\\\\)\"(?<Suffix>.*?)(?<!\\\\)\"\\s*)?\\}";
			// ExplicitCapture makes only named groups capture, so the group slots are just group 0
			// plus the 24 names.
			roptions = RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.CultureInvariant;
			factory = new PlaceholderEntryDetailsRegexFactory85();
			capnames = new Hashtable();
			// Each number must equal the name's index in capslist and the index the runner passes
			// to Capture. Reordering either breaks group lookup by name.
			capnames.Add("PagePar", 15);
			capnames.Add("PersonOnly", 10);
			capnames.Add("BibOnly", 14);
			capnames.Add("0", 0);
			capnames.Add("Option2", 22);
			capnames.Add("PageOther", 18);
			capnames.Add("TextCit", 8);
			capnames.Add("Prefix", 1);
			capnames.Add("Option1", 21);
			capnames.Add("Suffix", 24);
			capnames.Add("YearOnly", 11);
			capnames.Add("PageRange", 6);
			capnames.Add("NoPar", 12);
			capnames.Add("Year", 3);
			capnames.Add("FootCit", 9);
			capnames.Add("NoBib", 13);
			capnames.Add("PageRoman", 19);
			capnames.Add("ShortTitle", 2);
			capnames.Add("Option3", 23);
			capnames.Add("PageRomanUC", 20);
			capnames.Add("BibCit", 7);
			capnames.Add("QuotationType", 5);
			capnames.Add("SequenceNumber", 4);
			capnames.Add("PageCol", 16);
			capnames.Add("PageMargin", 17);
			capslist = new string[]{
			 "0",
			 "Prefix",
			 "ShortTitle",
			 "Year",
			 "SequenceNumber",
			 "QuotationType",
			 "PageRange",
			 "BibCit",
			 "TextCit",
			 "FootCit",
			 "PersonOnly",
			 "YearOnly",
			 "NoPar",
			 "NoBib",
			 "BibOnly",
			 "PagePar",
			 "PageCol",
			 "PageMargin",
			 "PageOther",
			 "PageRoman",
			 "PageRomanUC",
			 "Option1",
			 "Option2",
			 "Option3",
			 "Suffix"};
			// 25 slots: group 0 plus 24 named groups.
			capsize = 25;
			InitializeReferences();
		}
	}
}
