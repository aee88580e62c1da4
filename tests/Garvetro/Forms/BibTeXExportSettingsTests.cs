using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.DataExchange;
using ZenlaNia.Garvetro.Shell;

namespace Garvetro.Tests.Shell
{
	// The export wizard writes BibTeX as the customised format's settings say.
	[Collection("WinForms")]
	public class BibTeXExportSettingsTests
	{
		[Fact]
		public void TheCustomisedFormatsNamesTitlesCrossrefAndKeywordSettingsShapeTheEntries()
		{
			PublicationExportTests.WithProject((folder, shell, references) =>
			{
				var book = references[0];
				book.Subtitle = "Roman";
				book.Authors.Add(new Person(shell.Project, "Fischer"));
				book.Keywords.Add(new Keyword(shell.Project, "Novel"));
				shell.Project.References.Add(new Reference(shell.Project, ReferenceType.Contribution) { Title = "Vorsatz", BibTeXKey = "vorsatz", ParentReference = book });
				// As the wizard leaves a format customised for this export only: a clone of the built-in transformer.
				var transformer = Program.Engine.TransformerManager.AllTransformers.Single(t => t.Id == BibTeXExport.Id).Clone();
				// Joins the authors with its splitter: "Mann ; Fischer".
				transformer.FieldEditing.GetPersonTextParserSettings(PersonRole.Author).Splitter = " ; ";
				var settings = transformer.BibTeXExportSettings;
				// Off, so capitals stay bare, as in {Der Zauberberg} below.
				settings.PlaceCapitalLettersInBraces = false;
				// With crossref, the chapter names its book and takes the book's titles as
				// booktitle and booksubtitle.
				settings.MergeTitleFieldsParentReference = settings.UseBibLaTeXPackage = settings.UseCrossRefPackage = true;
				var file = Path.Combine(folder, "export.bib");
				using (var wizard = new ExportWizardDialog(shell.PrimaryMainForm))
				{
					wizard.Export(new FileExportDataExchangeProperty { ReferenceSelection = ReferenceSelection.All, FileName = file, Transformer = transformer });
					var bib = File.ReadAllText(file);
					Assert.Contains(" author = {Mann ; Fischer},\r\n title = {Der Zauberberg},\r\n subtitle = {Roman},", bib);
					Assert.Contains(" booktitle = {Der Zauberberg},\r\n booksubtitle = {Roman},\r\n crossref = {mann1924},", bib);
					Assert.DoesNotContain("keywords", bib);
					// BibTeX needs an entry that is cross-referenced to come after the entries
					// that refer to it.
					Assert.True(bib.IndexOf("{vorsatz,") < bib.IndexOf("{mann1924,"));

					settings.MergeTitleFieldsTitleSupplement = true;
					// Title and subtitle merge with this separator: "Der Zauberberg" + ". " +
					// "Roman" gives "Der Zauberberg. Roman".
					settings.MergeTitleFieldsTitleSupplementSeperator = ". ";
					wizard.Export(new FileExportDataExchangeProperty { ReferenceSelection = ReferenceSelection.All, FileName = file, Transformer = transformer });
					bib = File.ReadAllText(file);
					Assert.Contains(" title = {Der Zauberberg. Roman},", bib);
					Assert.Contains(" booktitle = {Der Zauberberg. Roman},\r\n crossref = {mann1924},", bib);

					// The chapter alone, as a TeX file that cites it alone takes it: no crossref to a book the file lacks.
					File.WriteAllText(Path.Combine(folder, "chapter.tex"), "\\cite{vorsatz}\n");
					wizard.Export(new FileExportDataExchangeProperty { ReferenceSelection = ReferenceSelection.All, FileName = file, Transformer = transformer, TeXSourceFileName = Path.Combine(folder, "chapter.tex") });
					Assert.DoesNotContain("crossref", File.ReadAllText(file));

					// The TeX publication's .bib file: the book cited first still follows its chapter.
					File.WriteAllText(Path.Combine(folder, "both.tex"), "\\cite{mann1924} \\cite{vorsatz}\n");
					// Writes both.bib beside both.tex.
					ZenlaNia.Garvetro.Citations.BibTeXDocument.Create(new ZenlaNia.Garvetro.Citations.LaTeXDocument(Path.Combine(folder, "both.tex")), transformer, shell.Project.References);
					bib = File.ReadAllText(Path.Combine(folder, "both.bib"));
					Assert.True(bib.IndexOf("{vorsatz,") < bib.IndexOf("{mann1924,"));
				}
			});
		}

		[Fact]
		public void AKeylessChaptersCrossrefNamesTheKeyItsKeylessBookHasInTheFile()
		{
			PublicationExportTests.WithProject((folder, shell, references) =>
			{
				// Two key-less chapters by Dennett in two key-less books that he edited in 1978: all four make the same key.
				var books = new[] { "Brainstorms", "Elbow Room" };
				var chapters = new[] { "Intentional systems", "Free will" };
				for (var index = 0; index < 2; index++)
				{
					var book = new Reference(shell.Project, ReferenceType.BookEdited) { Title = books[index], Date = "1978" };
					book.Editors.Add(new Person(shell.Project, "Dennett"));
					var chapter = new Reference(shell.Project, ReferenceType.Contribution) { Title = chapters[index], ParentReference = book };
					chapter.Authors.Add(new Person(shell.Project, "Dennett"));
					shell.Project.References.Add(book);
					shell.Project.References.Add(chapter);
				}
				var transformer = Program.Engine.TransformerManager.AllTransformers.Single(t => t.Id == BibTeXExport.Id).Clone();
				transformer.BibTeXExportSettings.PlaceCapitalLettersInBraces = false;
				transformer.BibTeXExportSettings.UseCrossRefPackage = true;
				var file = Path.Combine(folder, "export.bib");
				using (var wizard = new ExportWizardDialog(shell.PrimaryMainForm))
					wizard.Export(new FileExportDataExchangeProperty { ReferenceSelection = ReferenceSelection.All, FileName = file, Transformer = transformer });
				// Split at '@' and skip the text before the first entry. ToDictionary throws on a
				// repeated title, which the four distinct titles avoid.
				var entries = File.ReadAllText(file).Split('@').Skip(1).ToDictionary(entry => Regex.Match(entry, @" title = \{(.*)\},").Groups[1].Value);
				for (var index = 0; index < 2; index++)
					Assert.Equal(Regex.Match(entries[books[index]], @"^book\{(\w+),").Groups[1].Value, Regex.Match(entries[chapters[index]], @" crossref = \{(\w+)\}").Groups[1].Value);
			});
		}
	}
}
