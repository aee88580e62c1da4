using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.DataExchange;
using ZenlaNia.Garvetro.Shell;

namespace Garvetro.Tests.Shell
{
	// A customised format is saved under a name of its own and keeps its splitters after a restart; the quick BibTeX choices are remembered.
	[Collection("WinForms")]
	public class ExportFormatNameTests
	{
		const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

		/// <summary>Opens the wizard from the project window's menu; once it shows, steps through it up to the file page with BibTeX, then does the rest (given the wizard's fields and Next) and closes it.</summary>
		static void WithWizardOnTheFilePage(ProjectShell shell, Action<Func<string, object>, Button> steps)
		{
			using (var timer = new Timer { Interval = 50 })
			{
				// The wizard is modal: once it shows, the timer steps through it.
				timer.Tick += (sender, e) =>
				{
					var wizard = Application.OpenForms.OfType<ExportWizardDialog>().SingleOrDefault(form => form.Visible);
					if (wizard == null) return;
					timer.Stop();
					object Field(string name) => typeof(ExportWizardDialog).GetField(name, Private).GetValue(wizard);
					try
					{
						var next = (Button)Field("nextButton");
						next.PerformClick(); // all references
						var list = (ListBox)((Control)Field("transformerListControl1")).Controls[0];
						list.SelectedItem = list.Items.Cast<Transformer>().Single(transformer => transformer.Id == BibTeXExport.Id);
						next.PerformClick();
						steps(Field, next);
					}
					finally { wizard.Close(); }
				};
				timer.Start();
				MainFormMenuTests.ClickMenu(shell.PrimaryMainForm, "References", "Export references...");
			}
		}

		[Fact]
		public void ACustomisedFormatIsNotSavedUnderTheBuiltInNameBibTeX()
		{
			PublicationExportTests.WithProject((folder, shell, references) =>
			{
				string said = null, saidEmpty = null;
				var page = -1;
				WithWizardOnTheFilePage(shell, (field, next) =>
				{
					// Customise the format..., its settings, then "Save the format as:" with the name it offers, BibTeX.
					typeof(Control).GetMethod("OnClick", Private).Invoke(field("exportSettingsModifyBibTeXTransformerLabel"), new object[] { EventArgs.Empty });
					next.PerformClick();
					next.PerformClick();
					((RadioButton)field("bibTeXExportTransformerSaveYesRadioButton")).Checked = true;
					// The built-in name in another case: the same file name where names ignore case.
					((Control)field("bibTeXExportTransformerNameTextEditor")).Text = "bibtex";
					using (ShellTest.AnswerMessageBoxes(text => said = text)) next.PerformClick();
					page = (int)field("_tabIndex");
					// A cleared name is refused as on page 3 (a format "" is not written).
					((Control)field("bibTeXExportTransformerNameTextEditor")).Text = "";
					using (ShellTest.AnswerMessageBoxes(text => saidEmpty = text)) next.PerformClick();
				});
				Assert.Equal("The built-in filter \"bibtex.GarvetroTX\" cannot be overwritten. Please save it under another name.", said);
				Assert.Equal(7, page);
				Assert.StartsWith("A name is needed", saidEmpty);
				Assert.DoesNotContain(Program.Engine.TransformerManager.AllTransformers, transformer => transformer.Name == "");
				Assert.Single(Program.Engine.TransformerManager.AllTransformers, transformer => transformer.Name == "BibTeX");
			});
		}

		[Fact]
		public void CustomisingTheBuiltInFormatPassedToTheWizardLeavesTheBuiltInFormatAsItWas()
		{
			PublicationExportTests.WithProject((folder, shell, references) =>
			{
				// As the TeX publication's Customise... opens it: the wizard on the format's settings page, with the built-in BibTeX format.
				var builtIn = Program.Engine.TransformerManager.AllTransformers.Single(transformer => transformer.Id == BibTeXExport.Id);
				var splitter = builtIn.FieldEditing.GetPersonTextParserSettings(PersonRole.Author).Splitter;
				using (var wizard = new ExportWizardDialog(shell.PrimaryMainForm, builtIn))
				using (var timer = new Timer { Interval = 50 })
				{
					timer.Tick += (sender, e) =>
					{
						if (!wizard.Visible) return;
						timer.Stop();
						object Field(string name) => typeof(ExportWizardDialog).GetField(name, Private).GetValue(wizard);
						var next = (Button)Field("nextButton");
						try
						{
							// " ; " between names, for this export only.
							next.PerformClick();
							((Control)Field("bibTeXExportTransformerPersonSplitterTextEditor")).Text = " ; ";
							next.PerformClick();
							((RadioButton)Field("bibTeXExportTransformerSaveNoRadioButton")).Checked = true;
							next.PerformClick();
						}
						finally { if (wizard.Visible) wizard.Close(); }
					};
					timer.Start();
					Assert.Equal(DialogResult.OK, wizard.ShowDialog(shell.PrimaryMainForm));
					Assert.Equal(" ; ", wizard.Transformer.FieldEditing.GetPersonTextParserSettings(PersonRole.Author).Splitter);
				}
				Assert.Equal(splitter, builtIn.FieldEditing.GetPersonTextParserSettings(PersonRole.Author).Splitter);
			});
		}

		[Fact]
		public void TheQuickBibTeXChoicesAreOfferedAgainInTheNextExport()
		{
			PublicationExportTests.WithProject((folder, shell, references) =>
			{
				// "Special characters as LaTeX commands" ticked and Next (to the clipboard); the next wizard shows it ticked.
				WithWizardOnTheFilePage(shell, (field, next) =>
				{
					((CheckBox)field("exportSettingsBibTeXUseLaTeXCheckBox")).Checked = true;
					((RadioButton)field("exportToClipboardRadioButton")).Checked = true;
					next.PerformClick();
				});
				var ticked = false;
				WithWizardOnTheFilePage(shell, (field, next) => ticked = ((CheckBox)field("exportSettingsBibTeXUseLaTeXCheckBox")).Checked);
				Assert.True(ticked);
			});
		}

		[Fact]
		public void AFormatSavedWithItsSplittersExportsWithThemAfterARestart()
		{
			PublicationExportTests.WithProject((folder, shell, references) =>
			{
				references[0].Authors[0].FirstName = "Thomas";
				references[0].Authors.Add(new Person(shell.Project, "Fischer", "Samuel"));
				references[0].Keywords.Add(new Keyword(shell.Project, "Novel"));
				references[0].Keywords.Add(new Keyword(shell.Project, "Davos"));
				var file = Path.Combine(folder, "export.bib");
				// Customise the format...: " ; " between names, " / " between keywords, keywords written, in quotes; saved as "BibTeX mine", then the export to the file.
				WithWizardOnTheFilePage(shell, (field, next) =>
				{
					typeof(Control).GetMethod("OnClick", Private).Invoke(field("exportSettingsModifyBibTeXTransformerLabel"), new object[] { EventArgs.Empty });
					next.PerformClick();
					((Control)field("bibTeXExportTransformerPersonSplitterTextEditor")).Text = " ; ";
					((Control)field("bibTeXExportTransformerKeywordSplitterTextEditor")).Text = " / ";
					((CheckBox)field("bibTeXExportTransformerExportTaggedFieldsCheckBox")).Checked = true;
					((ZenlaNia.Controls.TextEditor)field("bibTeXExportTransformerFieldDelimiterTextEditor")).SelectedItem = BibTeXFieldDelimiter.Quotes;
					next.PerformClick();
					((RadioButton)field("bibTeXExportTransformerSaveYesRadioButton")).Checked = true;
					((Control)field("bibTeXExportTransformerNameTextEditor")).Text = "BibTeX mine";
					next.PerformClick();
					((Control)field("exportFileNameTextEditor")).Text = file;
					next.PerformClick();
					next.PerformClick();
				});
				const string names = " author = \"Mann, Thomas ; Fischer, Samuel\",", keywords = " keywords = \"Novel / Davos\"";
				Assert.Contains(names, File.ReadAllText(file));
				Assert.Contains(keywords, File.ReadAllText(file));

				// A new start: the transformer manager reads the user's Mappings folder, and the saved format exports as before.
				var restarted = new DesktopTransformerManager(Program.Engine);
				((Task)typeof(TransformerManager).GetField("_initalizeTask", Private).GetValue(restarted)).Wait();
				using (var wizard = new ExportWizardDialog(shell.PrimaryMainForm))
					wizard.Export(new FileExportDataExchangeProperty { ReferenceSelection = ReferenceSelection.All, FileName = file, Transformer = restarted.AllTransformers.Single(transformer => transformer.Name == "BibTeX mine") });
				Assert.Contains(names, File.ReadAllText(file));
				Assert.Contains(keywords, File.ReadAllText(file));
			});
		}
	}
}
