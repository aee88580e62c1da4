/*
 * Tests the citation formatting of word-processor files. RTF and ODT manuscripts whose braced
 * placeholders name references are scanned, matched against a project's references, and written
 * out with citations and a bibliography in an author-year style. Each test gets a fresh temporary
 * folder and a SQLite-backed project holding Miller 2019 (sequence number 1) and Smith 2020 (2),
 * and Dispose removes them again. Scan ties a document to a new publication and finds its
 * placeholders; after RefreshCitationManager, Format writes a copy named after the style, such as
 * paper-AuthorYear.rtf, which the tests read back. Other tests drive the ODT and RTF builders and
 * OpenDocument ranges directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Citations;
using ZenlaNia.Garvetro.Citations.Rtf;

namespace Garvetro.Tests.Citations
{
    /// <summary>
    /// xUnit runs the tests of one collection one after another, never alongside each other.
    /// </summary>
    [Collection(nameof(Engine.SQLiteAlone))]
    public class FormatPublicationTests : IDisposable
    {
        /// <summary>
        /// The GUID keeps each test's folder apart, because xUnit makes a new instance, and with it
        /// a new folder, for every test.
        /// </summary>
        readonly string _folder = Path.Combine(Path.GetTempPath(), "citations-" + Guid.NewGuid().ToString("N"));
        readonly Project _project;
        /// <summary>
        /// Holds the references in the order they were added. Tests index this list (0 is Miller, 1
        /// is Smith), and Scan matches placeholders only against it.
        /// </summary>
        readonly List<Reference> _references = new List<Reference>();

        public FormatPublicationTests()
        {
            Directory.CreateDirectory(_folder);
            // The project of an engine, as the program has it (a reference's YearResolved reads the engine's settings).
            var path = Path.Combine(_folder, "Test.ctv6");
            // The project file must exist before a Project opens it, so the asynchronous creation
            // is waited on here.
            ZenlaNia.Garvetro.Persistence.SQLiteProjectCreator.CreateAsync(new ProjectCreationOptions { ConnectionString = path, ProjectName = "Test" }, System.Threading.CancellationToken.None).GetAwaiter().GetResult();
            var engine = GarvetroEngine.CreateVolatileEngine();
            _project = new Project(engine, new DesktopProjectConfiguration(engine, path));
            AddReference("Miller", "Apples and Pears", "2019", 1);
            AddReference("Smith", "Bananas", "2020", 2);
        }

        /// <summary>
        /// Adds a one-author book and checks the sequence number the project gives it, since
        /// placeholders such as {#2} depend on that number.
        /// </summary>
        void AddReference(string author, string title, string year, int sequenceNumber)
        {
            var reference = new Reference(_project, ReferenceType.Book) { Title = title, Date = year };
            reference.Authors.Add(new Person(_project, author));
            reference.ShortTitle = author + " " + year + " \u2013 " + title;
            _project.References.Add(reference);
            // For example, Miller gets 1 and Smith gets 2; a reference that a test adds afterwards
            // gets 3.
            Assert.Equal(sequenceNumber, reference.SequenceNumber);
            _references.Add(reference);
        }

        public void Dispose()
        {
            _project.Dispose();
            // Pooled SQLite connections are released after the project is disposed and before the
            // folder holding the database file is deleted.
            System.Data.SQLite.SQLiteConnection.ClearAllPools();
            Directory.Delete(_folder, true);
        }

        const string Office = "urn:oasis:names:tc:opendocument:xmlns:office:1.0", Text = "urn:oasis:names:tc:opendocument:xmlns:text:1.0";

        /// <summary>
        /// Writes a minimal ODT package: a zip with the mimetype, a content.xml that wraps body in
        /// office:text, and an empty styles.xml.
        /// </summary>
        static void WriteOdt(string path, string body)
        {
            var content = "<office:document-content xmlns:office=\"" + Office + "\" xmlns:text=\"" + Text + "\"><office:body><office:text>" + body + "</office:text></office:body></office:document-content>";
            var styles = "<office:document-styles xmlns:office=\"" + Office + "\"><office:styles/></office:document-styles>";
            using (var zip = new ZipOutputStream(File.Create(path)))
            {
                // The mimetype entry goes first, as the OpenDocument package format asks.
                foreach (var part in new[] { Tuple.Create("mimetype", "application/vnd.oasis.opendocument.text"), Tuple.Create("content.xml", content), Tuple.Create("styles.xml", styles) })
                {
                    zip.PutNextEntry(new ZipEntry(part.Item1));
                    var bytes = System.Text.Encoding.UTF8.GetBytes(part.Item2);
                    zip.Write(bytes, 0, bytes.Length);
                }
            }
        }

        /// <summary>
        /// Builds a publication in the "Author Year" style from AuthorYear.ccs over one document in
        /// the test folder. It finds that document's placeholders against the test's references
        /// only, and Format later writes the result beside the source as name-AuthorYear with the
        /// same extension.
        /// </summary>
        RawFileFormatPublication Scan(string fileName, out RawFileFormatCitationDocument document)
        {
            var publication = new RawFileFormatPublication(null) { CitationStyle = new CitationStyle { Name = "Author Year", FileName = "AuthorYear.ccs" } };
            document = new RawFileFormatCitationDocument(publication, Path.Combine(_folder, fileName));
            publication.RawFileFormatCitationDocuments.Add(document);
            document.FindPlaceholders(_references);
            return publication;
        }

        [Fact]
        public void ScansAnRtfDocumentAndFormatsItWithCitationsAndBibliography()
        {
            // RTF escaped braces mark placeholders. The quoted "see " is a prefix and ": 12-14" a
            // page range, {#2} cites by sequence number, and the third placeholder sits in a
            // footnote with /yearonly. The generator and picture groups are there to check that
            // they come through untouched.
            File.WriteAllText(Path.Combine(_folder, "paper.rtf"), @"{\rtf1\ansi\ansicpg1252\deff0{\fonttbl{\f0 Arial;}}{\*\generator Writer 1.0;}\f0\pard" + "\r\n" + @"Caf\'e9 \u8364? shown \{""see ""Miller 2019: 12-14\} and\{#2\}.{\super\chftn}{\footnote\pard {\super\chftn} \{Smith 2020 /yearonly\}}{\pict\pngblip 89504e47}\par}");

            RawFileFormatCitationDocument document;
            var publication = Scan("paper.rtf", out document);

            var placeholders = document.RawFileFormatPlaceholders;
            // Two placeholders are in the body text, and the third, from the footnote, is reported
            // with the footnote story type.
            Assert.Equal(3, placeholders.Count);
            Assert.Equal(StoryRangeType.Footnote, placeholders[2].StoryRangeType);
            var entry = placeholders[0].EntriesSorted.Single();
            Assert.Equal("see ", entry.Prefix);
            Assert.Equal("12-14", entry.PageRange.ToString());
            Assert.Same(_references[0], entry.Reference);
            Assert.Same(_references[1], placeholders[1].EntriesSorted.Single().Reference);
            Assert.True(publication.HasCitations);
            var preview = placeholders[0].GetPreviewRtf(entry, 20);
            Assert.Contains(@"\highlight1 (see Miller 2019, 12\u8211?14)}", preview);
            Assert.Contains(@"\highlight2 (Smith 2020)}", preview);

            publication.RefreshCitationManager();
            // Three placeholders give two bibliography citations, one per cited reference, because
            // Smith is cited twice.
            Assert.Equal(2, publication.CitationManager.BibliographyCitations.Count);
            publication.Format();

            // What the reader does not take apart is written back as it was.
            var written = File.ReadAllText(Path.Combine(_folder, "paper-AuthorYear.rtf"));
            Assert.Contains(@"{\*\generator Writer 1.0;}", written);
            Assert.Contains(@"\pngblip 89504e47}", written);
            Assert.Contains("\\pard\r\nCaf", written);
            var output = new RtfDocument();
            output.ReadFile(Path.Combine(_folder, "paper-AuthorYear.rtf"));
            Assert.StartsWith("Caf\u00e9 \u20ac shown (see Miller 2019, 12\u201314) and(Smith 2020).", output.BodyText);
            Assert.Contains("Miller (2019): Apples and Pears.", output.BodyText);
            Assert.Contains("Smith (2020): Bananas.", output.BodyText);
            // The footnote's /yearonly leaves only the year.
            Assert.Equal("2020.", output.Footnotes[0].Text.Trim());
        }
    
        [Fact]
        public void AnEditedBookIsCitedByItsEditorsAndAChapterByItsBooksYear()
        {
            // The edited book has an editor and no author; the chapter has no date of its own and
            // takes its parent book's year, 1981.
            var book = new Reference(_project, ReferenceType.BookEdited) { Title = "The Mind's I", Date = "1981" };
            book.Editors.Add(new Person(_project, "Hofstadter"));
            var chapter = new Reference(_project, ReferenceType.Contribution) { Title = "Minds, brains, and programs", ParentReference = book };
            chapter.Authors.Add(new Person(_project, "Searle"));
            _project.References.Add(book);
            _project.References.Add(chapter);
            _references.AddRange(new[] { book, chapter });
            // The new references are #3 and #4 because the fixture's two come first.
            File.WriteAllText(Path.Combine(_folder, "essay.rtf"), @"{\rtf1\ansi\deff0{\fonttbl{\f0 Arial;}}\f0\pard See \{#3\} and \{#4\}.\par}");

            RawFileFormatCitationDocument document;
            var publication = Scan("essay.rtf", out document);
            publication.RefreshCitationManager();
            publication.Format();

            var output = new RtfDocument();
            output.ReadFile(Path.Combine(_folder, "essay-AuthorYear.rtf"));
            Assert.StartsWith("See (Hofstadter 1981) and (Searle 1981).", output.BodyText);
            Assert.Contains("Hofstadter (1981): The Mind's I.", output.BodyText);
            Assert.Contains("Searle (1981): Minds, brains, and programs.", output.BodyText);
        }

        [Fact]
        public void ScansAnOdtDocumentAndFormatsItWithCitationsAndBibliography()
        {
            // The first placeholder is split across a span boundary. The second sits in a footnote
            // body and gives page 7.
            WriteOdt(Path.Combine(_folder, "paper.odt"), "<text:p>As <text:span>shown {Miller</text:span> 2019} here.<text:note text:note-class=\"footnote\"><text:note-citation>1</text:note-citation><text:note-body><text:p>{#2: 7}</text:p></text:note-body></text:note></text:p>");

            RawFileFormatCitationDocument document;
            var publication = Scan("paper.odt", out document);
            // The placeholder's text is joined back together across the span.
            Assert.Equal(new[] { "{Miller 2019}", "{#2: 7}" }, document.RawFileFormatPlaceholders.Select(placeholder => placeholder.Text));
            // Each placeholder matched exactly one reference, so every one is ready.
            Assert.True(document.RawFileFormatPlaceholders.All(placeholder => placeholder.IsReady));

            publication.RefreshCitationManager();
            publication.Format();

            string result;
            using (var zip = new ZipFile(Path.Combine(_folder, "paper-AuthorYear.odt")))
            using (var reader = new StreamReader(zip.GetInputStream(zip.GetEntry("content.xml"))))
            {
                result = reader.ReadToEnd();
            }
            // No garvetro-range-id marker is left in the written content.
            Assert.DoesNotContain("garvetro-range-id", result);
            var xml = new System.Xml.XmlDocument();
            xml.LoadXml(result);
            var body = xml.DocumentElement.InnerText;
            Assert.StartsWith("As shown (Miller 2019) here.", body);
            // The footnote citation comes out in full form with its page, 7.
            Assert.Contains("Smith 2020: Bananas, 7.", body);
            // InnerText joins paragraphs without separators, so the two bibliography entries run
            // together.
            Assert.Contains("Miller (2019): Apples and Pears.Smith (2020): Bananas.", body);
        }
    
        [Fact]
        public void AnOdtPlaceholderBetweenSlashesIsInsideSlashes()
        {
            WriteOdt(Path.Combine(_folder, "slashes.odt"), "<text:p>See /{Miller 2019}/ here.</text:p>");
            RawFileFormatCitationDocument document;
            Scan("slashes.odt", out document);
            Assert.True(document.RawFileFormatPlaceholders.Single().IsInsideSlashes);
        }

        [Theory]
        [InlineData("<text:p>Intro text {Miller 2019} end.</text:p>")]
        [InlineData("<text:p>Intro text <text:span>{Miller</text:span> 2019} end.</text:p>")]
        public void AnOdtRangeFromTheMiddleOfTheTextFindsItsPlaceholderAndKeepsTheText(string body)
        {
            WriteOdt(Path.Combine(_folder, "middle.odt"), body);
            using (var document = new ZenlaNia.Garvetro.Citations.OpenDocument.OpenDocumentDoc())
            {
                document.ReadFile(Path.Combine(_folder, "middle.odt"));
                var text = document.BodyText;
                // "Intro " is 6 characters, so the range starts at the "t" of "text", before the
                // placeholder, and still finds the placeholder. The unchanged BodyText shows that
                // finding does not alter the document.
                Assert.Equal("{Miller 2019}", document.GetRange(6, text.Length).FindPlaceholders()[0].Text);
                Assert.Equal(text, document.BodyText);
            }
        }

        [Fact]
        public void TextStartingWithATabIsEmittedIntoANewOdtParagraph()
        {
            WriteOdt(Path.Combine(_folder, "tab.odt"), "<text:p>Text.</text:p>");
            using (var document = new ZenlaNia.Garvetro.Citations.OpenDocument.OpenDocumentDoc())
            {
                document.ReadFile(Path.Combine(_folder, "tab.odt"));
                // "Text." is 5 characters, so GetRange(5, 5) is the empty range at its end.
                var range = document.GetRange(5, 5);
                range.Emit("\tNote");
                // The leading tab becomes a tab element at the start of the span, and the
                // paragraph holds only "Note", so the tab began a new paragraph.
                Assert.Equal("tab", range.CurrentSpan.FirstChild.LocalName);
                Assert.Equal("Note", range.CurrentParagraph.InnerText);
            }
        }

        [Fact]
        public void AFootnoteCitationBeforePunctuationLeavesOutItsFullStop()
        {
            // The footnote holds two placeholders: the first stands before a comma, the second
            // before a full stop.
            File.WriteAllText(Path.Combine(_folder, "note.rtf"), @"{\rtf1\ansi\deff0{\fonttbl{\f0 Arial;}}\pard Text.{\super\chftn}{\footnote\pard {\super\chftn} See \{Miller 2019: 4\}, compare \{Smith 2020: 33\}.}\par}");
            RawFileFormatCitationDocument document;
            var publication = Scan("note.rtf", out document);
            publication.RefreshCitationManager();
            // The Publication assistant's preview of the second placeholder, past the footnote's leading blank.
            Assert.Contains("See Miller 2019: Apples and Pears, 4, compare Smith 2020: Bananas, 33.", document.RawFileFormatPlaceholders[1].GetPreviewRtf(null, 400).RtfToPlainText());
            publication.Format();

            var output = new RtfDocument();
            output.ReadFile(Path.Combine(_folder, "note-AuthorYear.rtf"));
            Assert.Equal("See Miller 2019: Apples and Pears, 4, compare Smith 2020: Bananas, 33.", output.Footnotes[0].Text.Trim());
        }

        [Fact]
        public void StyledTextKeepsItsStyleAfterAParagraphBreakInTheOdtBuilderAndTheHeadingsStyleStaysBehind()
        {
            var builder = new ZenlaNia.Garvetro.Citations.OpenDocument.RawOpenDocumentBuilder();
            builder.AppendBibliographyHeading("Bibliography");
            builder.Append("\r\n");
            builder.Append(new List<ITextUnit> { new LiteralTextUnit("Entry ", ZenlaNia.Drawing.FontStyle.Regular), new LiteralTextUnit("One\rTwo", ZenlaNia.Drawing.FontStyle.Bold), new LiteralTextUnit(" three", ZenlaNia.Drawing.FontStyle.Bold) });

            var spans = builder.XmlDocumentWithStyles.GetElementsByTagName("span", Text).Cast<System.Xml.XmlElement>().Where(span => span.InnerText.Length > 0);
            // Only spans with text are counted. The heading keeps its own style, "Entry " has an
            // empty style name, and "One" is bold. After the \r, "Two" opens a new paragraph, is
            // still bold and shares one span with " three", and the heading style is not carried
            // on.
            Assert.Equal(new[] { "Bibliography: Garvetro-OOo-10-BibliographyHeading", "Entry : ", "One: Garvetro-OOo-10-Bold", "Two three: Garvetro-OOo-10-Bold" }, spans.Select(span => span.InnerText + ": " + span.GetAttribute("style-name", Text)));
        }

        [Fact]
        public void ADirectionSwitchInTheRtfBuilderOutlastsTheStyleGroupItIsWrittenIn()
        {
            var builder = new RawRtfBuilder();
            builder.Append(new List<ITextUnit> { new BidiInfoTextUnit("a", ZenlaNia.Drawing.FontStyle.Bold, false), new BidiInfoTextUnit("b", ZenlaNia.Drawing.FontStyle.Italic, true), new BidiInfoTextUnit("c", ZenlaNia.Drawing.FontStyle.Regular, true) });
            // Here "a" is bold and left to right. "b" is italic and right to left, so \rtlch is
            // written inside {\i ...}. Closing that group ends the switch's scope, so for "c",
            // still right to left, \rtlch is written again outside any group.
            Assert.Equal(@"{\uc1{\b a}{\i \rtlch b}\rtlch c}", builder.RawString);
        }

        RawFileFormatPublication ScanRtf(string body, out RawFileFormatCitationDocument document)
        {
            // Braces are escaped so that they become the RTF escaped braces that mark
            // placeholders. Characters above 127 are written as \'xx hex escapes, so § (U+00A7)
            // becomes \'a7.
            File.WriteAllText(Path.Combine(_folder, "rules.rtf"), @"{\rtf1\ansi\deff0{\fonttbl{\f0 Arial;}}\pard " + string.Concat(body.Replace("{", @"\{").Replace("}", @"\}").Select(c => c > 127 ? string.Format(@"\'{0:x2}", (int)c) : c.ToString())) + @"\par}");
            return Scan("rules.rtf", out document);
        }

        [Fact]
        public void ParsesTheSwitchesOfAPlaceholderEntry()
        {
            RawFileFormatCitationDocument document;
            ScanRtf("{#1D: 12-14 /footcit /bibcit /persononly /nobib /pagecol /pageroman /opt2 \"ff.\"} and {Miller /textcit /yearonly /nopar /bibonly /page\u00a7 /pageromanuc}", out document);

            var first = document.RawFileFormatPlaceholders[0].EntriesSorted.Single();
            // "#1D" gives sequence number 1 and, with D, a direct quotation.
            Assert.Equal(1, first.SequenceNumber);
            Assert.Equal(QuotationType.DirectQuotation, first.QuotationType);
            // When both /footcit and /bibcit are given, the entry holds Bibcit.
            Assert.Equal(RuleSetOverride.Bibcit, first.RuleSetOverride);
            Assert.True(first.PersonOnly && first.NoBib && first.Option2 && !first.YearOnly && !first.BibOnly);
            Assert.Equal(NumberingType.Column, first.PageRange.NumberingType);
            Assert.Equal(NumeralSystem.RomanLC, first.PageRange.NumeralSystem);
            Assert.False(first.UseNumberingTypeOfParentDocument);
            // Quoted text after the switches becomes the suffix and replaces the standard one.
            Assert.Equal("ff.", first.Suffix);
            Assert.False(first.UseStandardSuffix);

            var second = document.RawFileFormatPlaceholders[1].EntriesSorted.Single();
            Assert.Equal(RuleSetOverride.Textcit, second.RuleSetOverride);
            Assert.True(second.YearOnly && second.NoPar && second.BibOnly);
            Assert.Equal(NumberingType.Paragraph, second.PageRange.NumberingType);
            Assert.Equal(NumeralSystem.RomanUC, second.PageRange.NumeralSystem);
            // A placeholder without a year gets Year -1, yet it still matches because only one
            // Miller reference exists here.
            Assert.Equal(-1, second.Year);
            Assert.Same(_references[0], second.Reference);
        }

        [Fact]
        public void MatchesByTitleAndYearOrSequenceNumberAndLeavesAmbiguousEntriesOpen()
        {
            // A second Miller reference makes {Miller} ambiguous, while {Miller 2021} still picks
            // this one.
            AddReference("Miller", "Cherries", "2021", 3);
            RawFileFormatCitationDocument document;
            var publication = ScanRtf("{Miller}, {Miller 2021}, {#2}, {Nobody 2019}", out document);

            var entries = document.RawFileFormatPlaceholders.Select(placeholder => placeholder.EntriesSorted.Single()).ToList();
            Assert.Null(entries[0].Reference);
            // With two candidates no reference is chosen, and the placeholder is not ready.
            Assert.Equal(2, entries[0].ReferenceMatches.Count);
            Assert.Same(_references[2], entries[1].Reference);
            Assert.Same(_references[1], entries[2].Reference);
            Assert.Null(entries[3].Reference);
            Assert.False(document.RawFileFormatPlaceholders[0].IsReady);

            publication.IgnoreSequenceNumbers = true;
            publication.RefreshReferenceMatches(_references);
            // When sequence numbers are ignored, {#2} is matched again and loses Smith.
            Assert.Null(entries[2].Reference);
        }

        [Fact]
        public void FormatsSeveralEntriesOfAPlaceholderAndLeavesNoBibAndBibOnlyReferencesWhereTheyBelong()
        {
            RawFileFormatCitationDocument document;
            // Two adjacent placeholders, then a /bibonly one for Miller.
            var publication = ScanRtf("Text {Miller 2019 /nopar}{Smith 2020 /nobib} and {Miller 2019 /bibonly}.", out document);
            publication.RefreshCitationManager();
            Assert.Equal(new[] { "Miller", "Smith" }, publication.CitationManager.BibliographyCitations.Select(citation => citation.Reference.Authors[0].LastName));
            // Smith is kept among the bibliography citations but flagged NoBib.
            Assert.True(publication.CitationManager.BibliographyCitations[1].NoBib);
            // Smith is cited only once, with /nobib, and no conflict is reported.
            Assert.Empty(publication.CitationManager.GetConflictingNoBibParameters());
            publication.Format();

            var output = new RtfDocument();
            output.ReadFile(Path.Combine(_folder, "rules-AuthorYear.rtf"));
            // The adjacent placeholders come out as "Miller 2019; Smith 2020" without parentheses,
            // and the /bibonly placeholder leaves no text ("and ."). Miller keeps its bibliography
            // entry, while /nobib keeps Smith's "Bananas" out.
            Assert.StartsWith("Text Miller 2019; Smith 2020 and .", output.BodyText);
            Assert.Contains("Miller (2019): Apples and Pears.", output.BodyText);
            Assert.DoesNotContain("Bananas", output.BodyText);
        }
    }
}
