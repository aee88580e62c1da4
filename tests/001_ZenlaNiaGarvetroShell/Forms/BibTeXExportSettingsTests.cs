using System.IO;
using System.Linq;
using Xunit;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.DataExchange;
using ZenlaNia.Garvetro.Shell;

namespace Garvetro.Tests.Shell
{
	// S9: the export wizard writes BibTeX as the customised format's settings say.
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
				transformer.FieldEditing.GetPersonTextParserSettings(PersonRole.Author).Splitter = " ; ";
				var settings = transformer.BibTeXExportSettings;
				settings.PlaceCapitalLettersInBraces = false;
				settings.MergeTitleFieldsParentReference = settings.UseBibLaTeXPackage = settings.UseCrossRefPackage = true;
				var file = Path.Combine(folder, "export.bib");
				using (var wizard = new ExportWizardDialog(shell.PrimaryMainForm))
				{
					wizard.Export(new FileExportDataExchangeProperty { ReferenceSelection = ReferenceSelection.All, FileName = file, Transformer = transformer });
					var bib = File.ReadAllText(file);
					Assert.Contains(" author = {Mann ; Fischer},\r\n title = {Der Zauberberg},\r\n subtitle = {Roman},", bib);
					Assert.Contains(" booktitle = {Der Zauberberg},\r\n booksubtitle = {Roman},\r\n crossref = {mann1924},", bib);
					Assert.DoesNotContain("keywords", bib);
					Assert.True(bib.IndexOf("{vorsatz,") < bib.IndexOf("{mann1924,"));

					settings.MergeTitleFieldsTitleSupplement = true;
					settings.MergeTitleFieldsTitleSupplementSeperator = ". ";
					wizard.Export(new FileExportDataExchangeProperty { ReferenceSelection = ReferenceSelection.All, FileName = file, Transformer = transformer });
					bib = File.ReadAllText(file);
					Assert.Contains(" title = {Der Zauberberg. Roman},", bib);
					Assert.Contains(" booktitle = {Der Zauberberg. Roman},\r\n crossref = {mann1924},", bib);
				}
			});
		}
	}
}
