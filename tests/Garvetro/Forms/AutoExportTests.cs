using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.DataExchange;
using ZenlaNia.Garvetro.Shell;

namespace Garvetro.Tests.Shell
{
	// A TeX publication's automatic export that cannot be written.
	[Collection("WinForms")]
	public class AutoExportTests
	{
		[Fact]
		public void ASaveWhoseAutomaticExportFailsStillSavesAndSaysSo()
		{
			PublicationExportTests.WithProject((folder, shell, references) =>
			{
				var manuscript = Path.Combine(folder, "thesis.tex");
				File.WriteAllText(manuscript, "See \\cite{mann1924}.\n");
				// Registered as the TeX publication form registers it with its box checked; the .bib's folder is gone.
				var bib = Path.Combine(folder, "gone", "thesis.bib");
				// Created through the engine for the project, as the TeX publication form does.
				var export = (FileExportDataExchangeProperty)Program.Engine.DataExchangeProperties.CreateDataExchangeProperty(DataExchangeType.File, shell.Project);
				export.AutoExport = true;
				export.FileName = bib;
				export.TeXSourceFileName = manuscript;
				export.Transformer = Program.Engine.TransformerManager.AllTransformers.Single(transformer => transformer.Id == BibTeXExport.Id);
				// Only added properties are run by a save.
				Program.Engine.DataExchangeProperties.Add(export);

				// A change makes the project dirty, so the save has work to do.
				references[0].Title = "Buddenbrooks";
				string said = null;
				ProjectShellSaveResult result;
				// Captures the message box's text instead of waiting for a user.
				using (ShellTest.AnswerMessageBoxes(text => said = text))
				{
					result = shell.Save(shell.PrimaryMainForm, SaveType.Auto, false, false, false);
				}
				// A failed export does not fail the save: it still succeeds and clears IsDirty.
				Assert.True(result.Success);
				Assert.False(shell.Project.IsDirty);
				Assert.Equal("The references could not be exported to the BibTeX file \"" + bib + "\".", said);
			});
		}
	}
}
