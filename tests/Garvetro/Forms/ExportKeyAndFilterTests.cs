using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.DataExchange;
using ZenlaNia.Garvetro.Shell;

namespace Garvetro.Tests.Shell
{
	// The export wizard's BibTeX keys and the reference table's filter.
	[Collection("WinForms")]
	public class ExportKeyAndFilterTests
	{
		/// <summary>
		/// Runs the wizard's export without showing the wizard, always in BibTeX, and returns the
		/// text of the written file.
		/// </summary>
		static string Export(string folder, ProjectShellForm owner, ReferenceSelection selection)
		{
			var file = Path.Combine(folder, "export.bib");
			using (var wizard = new ExportWizardDialog(owner))
				wizard.Export(new FileExportDataExchangeProperty { ReferenceSelection = selection, FileName = file, Transformer = Program.Engine.TransformerManager.AllTransformers.Single(transformer => transformer.Id == BibTeXExport.Id) });
			return File.ReadAllText(file);
		}

		[Fact]
		public void AReferenceWithoutABibTeXKeyIsExportedWithAKeyOfItsAuthorAndYear()
		{
			PublicationExportTests.WithProject((folder, shell, references) =>
			{
				// A second key-less reference of the same author and year gets a key of its own in the same export.
				references[0].BibTeXKey = references[1].BibTeXKey = string.Empty;
				// Both references now share their first author and year, so both generate Mann1924
				// and the second one gets the suffix "a".
				references[1].Authors.Insert(0, references[0].Authors[0]);
				references[1].Date = "1924";
				var bib = Export(folder, shell.PrimaryMainForm, ReferenceSelection.All);
				Assert.Contains("@book{Mann1924,", bib);
				Assert.Contains("@article{Mann1924a,", bib);
			});
		}

		[Fact]
		public void AChaptersGeneratedKeyTakesTheYearOfItsBook()
		{
			PublicationExportTests.WithProject((folder, shell, references) =>
			{
				// The chapter has no date of its own, so the 1924 in its key comes from its parent
				// book.
				var chapter = new Reference(shell.Project, ReferenceType.Contribution) { Title = "Ocean heat", ParentReference = references[0] };
				chapter.Authors.Add(new Person(shell.Project, "Smith"));
				shell.Project.References.Add(chapter);
				Assert.Contains("@incollection{Smith1924,", Export(folder, shell.PrimaryMainForm, ReferenceSelection.All));
			});
		}

		[Fact]
		public void TheReferenceTablesExportOfTheFilterWritesTheReferencesThatItsFilterShows()
		{
			PublicationExportTests.WithProject((folder, shell, references) =>
			{
				var table = ReferenceGridFormTests.OpenReferenceTable(shell, out var grid);
				grid.ClearSelection();
				// Only the second reference is selected, so the filter shows that reference alone.
				grid.Rows.Cast<DataGridViewRow>().Single(row => ((ReferenceTableDisplayItem)row.DataBoundItem).Reference == references[1]).Selected = true;
				ReferenceGridFormTests.Click(table, "References", "Filter", "Show selected references only");
				// The table is the owner, so the Filtered selection is read from this table's
				// filter.
				var bib = Export(folder, table, ReferenceSelection.Filtered);
				Assert.Contains("@article{fontane1895,", bib);
				// This is the other reference's own key, so it must not appear.
				Assert.DoesNotContain("mann1924", bib);
				table.Close();
			});
		}
	}
}
