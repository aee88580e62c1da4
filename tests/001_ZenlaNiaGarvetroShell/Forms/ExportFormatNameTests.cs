using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using ZenlaNia.Garvetro.DataExchange;
using ZenlaNia.Garvetro.Shell;

namespace Garvetro.Tests.Shell
{
	// S9: a customised format is saved under a name of its own.
	[Collection("WinForms")]
	public class ExportFormatNameTests
	{
		[Fact]
		public void ACustomisedFormatIsNotSavedUnderTheBuiltInNameBibTeX()
		{
			PublicationExportTests.WithProject((folder, shell, references) =>
			{
				const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;
				string said = null;
				var page = -1;
				using (var timer = new Timer { Interval = 50 })
				{
					// The wizard is modal: once it shows, the timer steps through it.
					timer.Tick += (sender, e) =>
					{
						var wizard = Application.OpenForms.OfType<ExportWizardDialog>().SingleOrDefault(form => form.Visible);
						if (wizard == null) return;
						timer.Stop();
						T Field<T>(string name) => (T)typeof(ExportWizardDialog).GetField(name, Private).GetValue(wizard);
						try
						{
							var next = Field<Button>("nextButton");
							next.PerformClick(); // all references
							var list = (ListBox)Field<Control>("transformerListControl1").Controls[0];
							list.SelectedItem = list.Items.Cast<Transformer>().Single(transformer => transformer.Id == BibTeXExport.Id);
							next.PerformClick();
							// Customise the format..., its settings, then "Save the format as:" with the name it offers, BibTeX.
							typeof(Control).GetMethod("OnClick", Private).Invoke(Field<Label>("exportSettingsModifyBibTeXTransformerLabel"), new object[] { EventArgs.Empty });
							next.PerformClick();
							next.PerformClick();
							Field<RadioButton>("bibTeXExportTransformerSaveYesRadioButton").Checked = true;
							// The built-in name in another case: the same file name where names ignore case.
							Field<Control>("bibTeXExportTransformerNameTextEditor").Text = "bibtex";
							using (ShellTest.AnswerMessageBoxes(text => said = text)) next.PerformClick();
							page = Field<int>("_tabIndex");
						}
						finally { wizard.Close(); }
					};
					timer.Start();
					MainFormMenuTests.ClickMenu(shell.PrimaryMainForm, "References", "Export references...");
				}
				Assert.Equal("The built-in filter \"bibtex.GarvetroTX\" cannot be overwritten. Please save it under another name.", said);
				Assert.Equal(7, page);
				Assert.Single(Program.Engine.TransformerManager.AllTransformers, transformer => transformer.Name == "BibTeX");
			});
		}
	}
}
