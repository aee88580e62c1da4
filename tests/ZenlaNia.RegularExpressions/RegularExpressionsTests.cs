/*
 * Tests for the regex classes in ZenlaNia.RegularExpressions, each built by reflection through its
 * parameterless constructor. One theory reads a named or numbered group from the first match of
 * each class and compares its value. Another checks whether the email regex accepts text as a
 * whole address. A third checks each class with its own compiled runner against a plain Regex
 * built from the same pattern text and options. It compares a text description of every match and
 * group from both.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using ZenlaNia.RegularExpressions;

namespace Garvetro.Tests.RegularExpressions
{
	public class RegularExpressionsTests
	{
		// Each class, built through its own constructor, finds what its pattern describes.
		[Theory]
		// dates and numbers
		[InlineData(typeof(ContainsAmericanDateRegex), "on 12/24/1999 10:15:30 h", "Second", "30")]
		[InlineData(typeof(ContainsTechnicalDateRegex), "stamp 2004-07-13T08:05 ok", "Day", "13")]
		[InlineData(typeof(ContainsRISDateRegex), "PY  - 1999/05/12/Spring", "Month", "05")]
		[InlineData(typeof(FourDigitYearRegex), "(1987)", "Year", "1987")]
		// identifiers and links
		[InlineData(typeof(DoiRegex), "see doi: 10.1000/xyz.123 here", "DOI", "10.1000/xyz.123")]
		[InlineData(typeof(UrlRegex), "http://a.org/x;doi:10.1/b", "2", "http://a.org/x")]
		[InlineData(typeof(PdfFileLinkRegex), "<a href=\"/files/paper.pdf\">", "PDFFILELINK", "/files/paper.pdf")]
		[InlineData(typeof(PdfFileLinkRegex), "<a class=\"btn\" href=\"/content/42/fulltext\" title=\"PDF\">Full text PDF</a>", "PDFFILELINK", "/content/42/fulltext")]
		[InlineData(typeof(PdfFileLinkRegex), "<a href=\"http://www.pnas.org/cgi-bin/fulltext?pmid=12345&view=full\">Article</a>", "PDFFILELINK", "http://www.pnas.org/cgi-bin/fulltext?pmid=12345&view=full")]
		[InlineData(typeof(IsbnRegex), "ISBN 978-3-16-148410-0", "ISBN", "978-3-16-148410-0")]
		[InlineData(typeof(PubMedIDRegex), "PMID: 123456", "PMID", "123456")]
		// placeholders and tagged text
		[InlineData(typeof(PlaceholderEntryDetailsRegex), "{Miller 2001: 12-14 /nobib}", "PageRange", "12-14")]
		[InlineData(typeof(TaggedPlaceholderRegex), "{Miller #7}", "SEQUENCENUMBER", "7")]
		[InlineData(typeof(TaggedLinksRegex), "<a href=\"x.htm\">X</a>", "Link", "x.htm")]
		// user code detection and import cleanup
		[InlineData(typeof(CustomTemplateConditionRegex), "public class CustomTemplateCondition : ITemplateConditionMacro", "1", "public class CustomTemplateCondition")]
		[InlineData(typeof(ImportFieldEditorRegex), "Smith ed.", "1", "ed.")]
		public void ClassesMatchWhatTheirPatternsSay(Type type, string text, string group, string expected)
		{
			// CreateInstance calls the parameterless constructor, and the cast throws if the type
			// is not a Regex.
			var regex = (Regex)Activator.CreateInstance(type);
			Assert.Equal(expected, regex.Match(text).Groups[group].Value);
		}

		// An address passes only as the whole text, not as the end of other text.
		[Theory]
		[InlineData("first.last+tag@mail.example.com", true)]
		[InlineData("mary-jane_doe@uni-bonn.de", true)]
		[InlineData("junk here first.last@example.com", false)]
		[InlineData("<first.last@example.com", false)]
		public void EMailValidationTakesOnlyAWholeAddress(string text, bool valid)
		{
			// Each case builds a fresh instance, so no state passes between cases.
			Assert.Equal(valid, new EMailValidationSimpleRegex().IsMatch(text));
		}

		// The classes that bring their own compiled runner find the same matches and groups as the
		// engine's interpreter finds for the same pattern and options.
		[Theory]
		[InlineData(typeof(BibliographyDocumentYearRegex), "1899, 1905 and 2031; 2100")]
		[InlineData(typeof(ContainsDecimalNumberRegex), "x 12,5 and - 3.75 or 7. 40")]
		[InlineData(typeof(PlaceholderRegex), "a {Miller 2001}{Smith} \\{no} {Lee #3 {x}")]
		[InlineData(typeof(QuotationMarksRegex), "say \"one\" and \"\" or \"two words\" \"")]
		[InlineData(typeof(TemplateMacroRegex), "PUBLIC  class TemplateMacro : ITemplateMacro {}")]
		[InlineData(typeof(UrnRegex), "urn:isbn:0451450523 x urn:nbn:de:101-2009 urn:a:b")]
		public void CompiledRunnersMatchLikeTheirPatterns(Type type, string text)
		{
			var compiled = (Regex)Activator.CreateInstance(type);
			// ToString gives back the pattern text, and this constructor uses the engine's own
			// runner for it rather than the class's.
			var interpreted = new Regex(compiled.ToString(), compiled.Options);
			// Array equality checks length and each element in order, so a different match count,
			// order, group index or value fails the test.
			Assert.Equal(Describe(interpreted, text), Describe(compiled, text));
		}

		/// <summary>
		/// Gives one string per match, joining every group as name=index:value, so a whole match
		/// "1899" at index 0 yields "0=0:1899", followed by one such part for each other group.
		/// </summary>
		private static string[] Describe(Regex regex, string text)
		{
			// Cast<Match> turns the match collection into a typed sequence for LINQ, and group "0"
			// is always first among the names.
			return regex.Matches(text).Cast<Match>()
				.Select(m => string.Join("|", regex.GetGroupNames().Select(n => n + "=" + m.Groups[n].Index + ":" + m.Groups[n].Value)))
				.ToArray();
		}
	}
}
