using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using ZenlaNia.Garvetro.DataExchange;
using ZenlaNia.Garvetro.Shell;

namespace Garvetro.Tests.Shell
{
	// The export wizard opened from the project window exports the references selected in its list.
	[Collection("WinForms")]
	public class ExportSelectionTests
	{
		[Fact]
		public void TheProjectWindowsExportWritesAllTheReferencesSelectedInItsList()
		{
			PublicationExportTests.WithProject((folder, shell, references) =>
			{
				// The Selected export reads this list's selection, so every item is selected and
				// both references must appear.
				foreach (ListViewItem item in ((ListView)shell.PrimaryMainForm.Controls.Find("referenceListView", true)[0]).Items) item.Selected = true;
				var file = Path.Combine(folder, "selected.bib");
				// The wizard is never shown; Export runs with the given properties.
				using (var wizard = new ExportWizardDialog(shell.PrimaryMainForm))
					wizard.Export(new FileExportDataExchangeProperty { ReferenceSelection = ReferenceSelection.Selected, FileName = file, Transformer = Program.Engine.TransformerManager.AllTransformers.Single(transformer => transformer.Id == BibTeXExport.Id) });
				var bib = File.ReadAllText(file);
				Assert.Contains("@book{mann1924,", bib);
				Assert.Contains("@article{fontane1895,", bib);
			});
		}
	}
}
