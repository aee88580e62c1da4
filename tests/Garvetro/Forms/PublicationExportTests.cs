using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Infragistics.Win.UltraWinStatusBar;
using Xunit;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Citations;
using ZenlaNia.Garvetro.DataExchange;
using ZenlaNia.Garvetro.Shell;

namespace Garvetro.Tests.Shell
{
	// A TeX manuscript's references go to a .bib file; the export wizard writes references with a transformer.
	[Collection("WinForms")]
	public class PublicationExportTests
	{
		const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

		// A desktop engine (its transformers) and a project of it with two references that have BibTeX keys; the test runs
		// on a UI thread of its own with the project's shell.
		internal static void WithProject(Action<string, ProjectShell, Reference[]> test)
		{
			using (var temp = EngineProject.Start())
			using (ShellTest.UseEngine(temp.Engine))
			{
				Program.Settings = ShellSettings.Load(Path.Combine(temp.Root, "Shell.xml"));
				var project = temp.Project;
				var mann = new Reference(project, ReferenceType.Book) { Title = "Der Zauberberg", Date = "1924", BibTeXKey = "mann1924" };
				mann.Authors.Add(new Person(project, "Mann"));
				mann.Publishers.Add(new Publisher(project) { Name = "S. Fischer" });
				var fontane = new Reference(project, ReferenceType.JournalArticle) { Title = "Effi Briest", Date = "1895", BibTeXKey = "fontane1895" };
				fontane.Authors.Add(new Person(project, "Fontane"));
				project.References.Add(mann);
				project.References.Add(fontane);

				ShellTest.OnUiThread(() =>
				{
					var shell = Program.CreateShell(project);
					try { test(temp.Root, shell, new[] { mann, fontane }); }
					finally { ShellClose.CloseAnyway(shell); }
				});
			}
		}

		[Fact]
		public void TeXManuscriptsKeysExportTheirReferencesToABibFileAndAnUnknownKeyIsReported()
		{
			WithProject((folder, shell, references) =>
			{
				var manuscript = Path.Combine(folder, "thesis.tex");
				File.WriteAllText(manuscript, "See \\cite{mann1924} and \\citep{fontane1895,nobody2000}.\n\\bibliography{literature}\n");
				// The project window's Citation menu opens the form; the file dialog that it opens once shown is cancelled.
				using (var form = MainFormMenuTests.OpenCancellingItsFileDialog<TeXPublicationForm>(shell.PrimaryMainForm, "Citation", "TeX publication"))
				{
					typeof(TeXPublicationForm).GetMethod("LoadTeXFile", Private).Invoke(form, new object[] { manuscript });

					// 3 keys: nobody2000 matches no reference (a problem), the article lacks its journal (a warning).
					Assert.Equal(1, (int)typeof(TeXPublicationForm).GetField("_problemsCount", Private).GetValue(form));
					Assert.Equal(1, (int)typeof(TeXPublicationForm).GetField("_warningsCount", Private).GetValue(form));
					Assert.Contains("3", ((UltraStatusBar)form.Controls.Find("mainStatusBar", true)[0]).Panels["Info"].Text);
					// The tree shows a tick on the found key and a cross on the unknown one: two images, neither blank.
					var tree = (TreeView)form.Controls.Find("mainTree", true)[0];
					Func<string, string> shown = key =>
					{
						var image = (Bitmap)tree.ImageList.Images[tree.Nodes[0].Nodes.Cast<TreeNode>().Single(node => node.Text == key).ImageIndex];
						return string.Concat(Enumerable.Range(0, image.Width * image.Height).Select(i => image.GetPixel(i % image.Width, i / image.Width).A > 0 ? "x" : "."));
					};
					Assert.Contains("x", shown("mann1924"));
					Assert.Contains("x", shown("nobody2000"));
					Assert.NotEqual(shown("mann1924"), shown("nobody2000"));

					// What the format button writes once the .bib file's name is chosen, with the form's BibTeX transformer.
					var transformer = (Transformer)typeof(TeXPublicationForm).GetField("_transformer", Private).GetValue(form);
					Assert.Equal(BibTeXExport.Id, transformer.Id);
					Assert.True(BibTeXDocument.Create(form.TeXDocument, transformer, shell.Project.References));
					var bib = File.ReadAllText(Path.Combine(folder, "literature.bib"));
					Assert.StartsWith("@book{mann1924,\r\n author = {Mann},\r\n title = {{D}er {Z}auberberg},\r\n publisher = {S. Fischer},\r\n year = {1924}\r\n}", bib);
					Assert.Contains("@article{fontane1895,", bib);
					Assert.Contains(" journal = {},", bib);
					Assert.DoesNotContain("nobody2000", bib);

					// Both keys found: the article's missing journal is told as incomplete, not as a reference not found.
					File.WriteAllText(manuscript, "See \\cite{mann1924} and \\citep{fontane1895}.\n");
					typeof(TeXPublicationForm).GetMethod("LoadTeXFile", Private).Invoke(form, new object[] { manuscript });
					Assert.Equal(0, (int)typeof(TeXPublicationForm).GetField("_problemsCount", Private).GetValue(form));
					Assert.Equal("thesis: 2 citation keys, 1 reference not found or incomplete", ((UltraStatusBar)form.Controls.Find("mainStatusBar", true)[0]).Panels["Info"].Text);

					// Automatic export: Create now writes thesis.bib, and each save of the project writes it again.
					var thesisBib = Path.Combine(folder, "thesis.bib");
					string said = null;
					((CheckBox)form.Controls.Find("autoExportCheckBox", true)[0]).Checked = true;
					using (var timer = new Timer { Interval = 50 })
					{
						// The save dialog gets the file's name; the message box is read and closed.
						timer.Tick += (sender, e) =>
						{
							foreach (var dialog in Application.OpenForms.Cast<Form>().Where(open => open.Visible && open.Modal).ToList())
							{
								if (dialog.GetType().FullName.Contains("MessageBox"))
								{
									said = (string)dialog.GetType().GetField("msgbox_text", Private).GetValue(dialog);
									dialog.Close();
								}
								else if (dialog.GetType().Assembly == typeof(Form).Assembly)
								{
									var controls = dialog.Controls.Cast<Control>();
									controls.OfType<ComboBox>().First(box => box.DropDownStyle != ComboBoxStyle.DropDownList).Text = thesisBib;
									controls.OfType<Button>().First(button => button.Text.Contains("Save")).PerformClick();
								}
							}
						};
						timer.Start();
						typeof(TeXPublicationForm).GetMethod("formatButton_Click", Private).Invoke(form, new object[] { form, EventArgs.Empty });
					}
					Assert.Equal("The references were exported to the BibTeX file \"" + thesisBib + "\". It is updated automatically when the project changes.", said);
					references[0].Title = "Buddenbrooks";
					Assert.True(shell.Save(shell.PrimaryMainForm, SaveType.Auto, false, false, false).Success);
					Assert.Contains("title = {{B}uddenbrooks}", File.ReadAllText(thesisBib));
				}
			});
		}

		[Fact]
		public void AReferenceDeletedFromTheProjectIsReportedAsNotFoundInTheLoadedManuscript()
		{
			WithProject((folder, shell, references) =>
			{
				var manuscript = Path.Combine(folder, "thesis.tex");
				File.WriteAllText(manuscript, "See \\cite{mann1924} and \\citep{fontane1895}.\n");
				using (var form = MainFormMenuTests.OpenCancellingItsFileDialog<TeXPublicationForm>(shell.PrimaryMainForm, "Citation", "TeX publication"))
				{
					try
					{
						typeof(TeXPublicationForm).GetMethod("LoadTeXFile", Private).Invoke(form, new object[] { manuscript });
						Assert.Equal(0, (int)typeof(TeXPublicationForm).GetField("_problemsCount", Private).GetValue(form));

						// The user deletes the book that the manuscript cites: its key matches no reference any more.
						shell.Project.References.Remove(references[0]);
						Assert.Equal(1, (int)typeof(TeXPublicationForm).GetField("_problemsCount", Private).GetValue(form));
					}
					finally
					{
						// Closed, it leaves the project's forms, which the project's close closes one by one.
						form.Close();
					}
				}
			});
		}

		[Fact]
		public void ExportWizardWritesTheProjectsReferencesWithTheChosenTransformerToAFileOnceItsNameIsGiven()
		{
			WithProject((folder, shell, references) =>
			{
				var file = Path.Combine(folder, "export.bib");
				var pages = new System.Collections.Generic.List<int>();
				var result = DialogResult.None;
				string said = null;
				using (var timer = new Timer { Interval = 50 })
				{
					// The wizard is modal: once it shows, the timer steps through it (what it saw is asserted after it closed).
					timer.Tick += (sender, e) =>
					{
						var wizard = Application.OpenForms.OfType<ExportWizardDialog>().SingleOrDefault(form => form.Visible);
						if (wizard == null) return;
						timer.Stop();
						try
						{
							var next = (Button)typeof(ExportWizardDialog).GetField("nextButton", Private).GetValue(wizard);
							next.PerformClick(); // all references

							// No format chosen: the wizard stays on the format page.
							var list = (ListBox)((Control)typeof(ExportWizardDialog).GetField("transformerListControl1", Private).GetValue(wizard)).Controls[0];
							list.SelectedIndex = -1;
							next.PerformClick();
							pages.Add((int)typeof(ExportWizardDialog).GetField("_tabIndex", Private).GetValue(wizard));

							list.SelectedItem = list.Items.Cast<Transformer>().Single(transformer => transformer.Id == BibTeXExport.Id);
							next.PerformClick();
							pages.Add((int)typeof(ExportWizardDialog).GetField("_tabIndex", Private).GetValue(wizard));

							// "Export to a file" without a file name: the wizard says that one is needed and stays on the page.
							using (ShellTest.AnswerMessageBoxes(text => said = text))
							{
								next.PerformClick();
							}
							pages.Add((int)typeof(ExportWizardDialog).GetField("_tabIndex", Private).GetValue(wizard));
							wizard.Controls.Find("exportFileNameTextEditor", true)[0].Text = file;
							next.PerformClick(); // the file
							next.PerformClick(); // not saved as a profile: the export runs
						}
						finally
						{
							result = wizard.DialogResult;
							if (wizard.Visible) wizard.Close();
						}
					};
					timer.Start();
					// The project window's References menu opens the wizard.
					MainFormMenuTests.ClickMenu(shell.PrimaryMainForm, "References", "Export references...");
				}
				Assert.Equal(new[] { 1, 2, 2 }, pages);
				Assert.StartsWith("A file name is needed", said);
				Assert.Equal(DialogResult.OK, result);
				var bib = File.ReadAllText(file);
				Assert.Contains("@book{mann1924,", bib);
				Assert.Contains("@article{fontane1895,", bib);
			});
		}

		[Fact]
		public void TheReferenceTablesExportWritesTheReferencesSelectedInTheTable()
		{
			WithProject((folder, shell, references) =>
			{
				var table = ReferenceGridFormTests.OpenReferenceTable(shell, out var grid);
				grid.ClearSelection();
				grid.Rows.Cast<DataGridViewRow>().Single(row => ((ReferenceTableDisplayItem)row.DataBoundItem).Reference == references[1]).Selected = true;
				var file = Path.Combine(folder, "selected.bib");
				using (var wizard = new ExportWizardDialog(table))
					wizard.Export(new FileExportDataExchangeProperty { ReferenceSelection = ReferenceSelection.Selected, FileName = file, Transformer = Program.Engine.TransformerManager.AllTransformers.Single(transformer => transformer.Id == BibTeXExport.Id) });
				var bib = File.ReadAllText(file);
				Assert.Contains("@article{fontane1895,", bib);
				Assert.DoesNotContain("mann1924", bib);
				table.Close();
			});
		}
	}
}
