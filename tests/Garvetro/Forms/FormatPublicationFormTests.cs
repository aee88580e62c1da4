using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Infragistics.Win.UltraWinStatusBar;
using Xunit;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Citations;
using ZenlaNia.Garvetro.Citations.Rtf;
using ZenlaNia.Garvetro.Shell;

namespace Garvetro.Tests.Shell
{
	[Collection("WinForms")]
	public class FormatPublicationFormTests
	{
		/// <summary>
		/// Private members of the form are reached by name, so renaming one of them breaks these
		/// tests.
		/// </summary>
		const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

		[Fact]
		public void ScansAnRtfManuscriptReportsItsUnmatchedPlaceholderAndFormatsItWithTheProjectsStyle()
		{
			using (var temp = EngineProject.Start())
			using (ShellTest.UseEngine(temp.Engine))
			{
				// The shell's settings are loaded from the temporary folder.
				Program.Settings = ShellSettings.Load(Path.Combine(temp.Root, "Shell.xml"));
				var project = temp.Project;
				var reference = new Reference(project, ReferenceType.Book) { Title = "Apples and Pears", Date = "2019" };
				reference.Authors.Add(new Person(project, "Miller"));
				// The placeholder {Miller 2019: 12} gives the short title's part before the en
				// dash, followed by the page.
				reference.ShortTitle = "Miller 2019 \u2013 Apples and Pears";
				project.References.Add(reference);
				var manuscript = Path.Combine(temp.Root, "paper.rtf");
				// In RTF, \{ and \} are literal braces, so the body reads "{Miller 2019: 12}" and
				// "{Nobody 1900}".
				File.WriteAllText(manuscript, @"{\rtf1\ansi\deff0{\fonttbl{\f0 Arial;}}\pard\f0 As shown \{Miller 2019: 12\} and \{Nobody 1900\}.\par}");

				// The form's workers report to this thread's messages, which the form pumps while it waits for them.
				ShellTest.OnUiThread(() =>
				{
					var shell = Program.CreateShell(project);
					try
					{
						// The project window's Citation menu opens the form; the file dialog that it opens once shown is cancelled.
						using (var form = MainFormMenuTests.OpenCancellingItsFileDialog<FormatPublicationForm>(shell.PrimaryMainForm, "Citation", "Publication assistant"))
						{
							// Adds the manuscript as the cancelled file dialog would have added
							// it.
							typeof(FormatPublicationForm).GetMethod("AddFiles", Private, null, new[] { typeof(string[]) }, null).Invoke(form, new object[] { new[] { manuscript } });

							var publication = (RawFileFormatPublication)typeof(FormatPublicationForm).GetField("_publication", Private).GetValue(form);
							var document = publication.RawFileFormatCitationDocuments.Single();
							Assert.Equal(2, document.RawFileFormatPlaceholders.Count);
							Assert.Same(reference, document.RawFileFormatPlaceholders[0].EntriesSorted.Single().Reference);
							// The placeholder that matches no reference is reported in the status bar: 2 entries, 1 problem.
							var statusBar = (UltraStatusBar)form.Controls.Find("mainStatusBar", true)[0];
							Assert.Equal("paper: 2 placeholders, one problem", statusBar.Panels["Info"].Text);

							// The form's format worker writes <name>-<style>.rtf next to the manuscript.
							Assert.Equal(Path.Combine(temp.Root, "paper-Author Year.rtf"), document.SaveAsPath);
							RunWorkerCompletedEventArgs result = null;
							// The form's private DoWork handler runs on a worker the test owns, so
							// its completion and error can be read here.
							using (var worker = new BackgroundWorker { WorkerReportsProgress = true })
							{
								worker.DoWork += (sender, e) => typeof(FormatPublicationForm).GetMethod("formatBackgroundWorker_DoWork", Private).Invoke(form, new object[] { sender, e });
								worker.RunWorkerCompleted += (sender, e) => result = e;
								worker.RunWorkerAsync();
								// The thread keeps pumping messages, so the worker's reports reach
								// the form.
								ShellTest.PumpUntil(() => result != null);
							}
							// An exception thrown in DoWork ends up in Error instead of being
							// thrown here.
							Assert.Null(result.Error);
							var output = new RtfDocument();
							output.ReadFile(document.SaveAsPath);
							Assert.StartsWith("As shown (Miller 2019, 12) and", output.BodyText);
							// The bibliography entry is written into the same body text as the
							// citation.
							Assert.Contains("Miller (2019): Apples and Pears.", output.BodyText);
							form.Close();
						}
					}
					finally
					{
						ShellClose.CloseAnyway(shell);
					}
				});
			}
		}

		/// <summary>
		/// Searches depth first, because the menu bar can sit inside a nested container; returns
		/// null if none is found.
		/// </summary>
		static MenuStrip MenuBar(Control parent) => parent.Controls.OfType<MenuStrip>().FirstOrDefault() ?? parent.Controls.Cast<Control>().Select(MenuBar).FirstOrDefault(bar => bar != null);

		[Fact]
		public void TheCitationStylesSubmenuOpensAgainAndItsStyleIsPicked()
		{
			using (var temp = EngineProject.Start())
			using (ShellTest.UseEngine(temp.Engine))
			{
				Program.Settings = ShellSettings.Load(Path.Combine(temp.Root, "Shell.xml"));
				var style = temp.Engine.CitationStyleManager.KnownCitationStyles.First();
				ShellTest.OnUiThread(() =>
				{
					var shell = Program.CreateShell(temp.Project);
					try
					{
						using (var form = MainFormMenuTests.OpenCancellingItsFileDialog<FormatPublicationForm>(shell.PrimaryMainForm, "Citation", "Publication assistant"))
						{
							// Citation > Citation styles is filled as it opens; the user opens it twice and picks the style each time.
							for (var time = 0; time < 2; time++)
							{
								var citation = MenuBar(form).Items.OfType<ToolStripMenuItem>().First(item => item.Text == "Citation");
								citation.ShowDropDown();
								var styles = citation.DropDownItems.OfType<ToolStripMenuItem>().First(item => item.Text == "Citation styles");
								styles.ShowDropDown();
								// Lets the submenu fill before its items are read.
								Application.DoEvents();
								Assert.False(styles.IsDisposed);
								var picked = styles.DropDownItems.OfType<ToolStripMenuItem>().First(item => item.Text == style.Name);
								// The dropdown is closed before the click, as it is when a user
								// clicks an item.
								citation.HideDropDown();
								picked.PerformClick();
								Application.DoEvents();
								Assert.Equal(style.Id, temp.Project.ProjectUserSettings.CitationStyleId);
							}
							form.Close();
						}
					}
					finally
					{
						ShellClose.CloseAnyway(shell);
					}
				});
			}
		}
	}
}
