using System;
using System.ComponentModel;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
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
		const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

		class FormContext : SynchronizationContext
		{
			readonly Control _control;
			public FormContext(Control control) { _control = control; }
			public override void Post(SendOrPostCallback d, object state) => _control.BeginInvoke(d, state);
			public override void Send(SendOrPostCallback d, object state) => _control.Invoke(d, state);
		}

		[Fact]
		public void ScansAnRtfManuscriptReportsItsUnmatchedPlaceholderAndFormatsItWithTheProjectsStyle()
		{
			var folder = Path.Combine(Path.GetTempPath(), "s001format-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			Program.Settings = ShellSettings.Load(Path.Combine(folder, "Shell.xml"));
			var engineProperty = typeof(Program).GetProperty(nameof(Program.Engine));
			var savedEngine = Program.Engine;
			var engine = GarvetroEngine.CreateVolatileEngine();
			engineProperty.SetValue(null, engine);
			var path = Path.Combine(folder, "Thesis.ctv6");
			ZenlaNia.Garvetro.Persistence.SQLiteProjectCreator.CreateAsync(new ProjectCreationOptions { ConnectionString = path, ProjectName = "Thesis" }, CancellationToken.None).GetAwaiter().GetResult();
			var project = new Project(engine, new DesktopProjectConfiguration(engine, path));
			var reference = new Reference(project, ReferenceType.Book) { Title = "Apples and Pears", Date = "2019" };
			reference.Authors.Add(new Person(project, "Miller"));
			reference.ShortTitle = "Miller 2019 \u2013 Apples and Pears";
			project.References.Add(reference);
			var manuscript = Path.Combine(folder, "paper.rtf");
			File.WriteAllText(manuscript, @"{\rtf1\ansi\deff0{\fonttbl{\f0 Arial;}}\pard\f0 As shown \{Miller 2019: 12\} and \{Nobody 1900\}.\par}");

			Exception failure = null;
			var thread = new Thread(() =>
			{
				try
				{
					var shell = Program.CreateShell(project);
					using (var form = new FormatPublicationForm(shell, null, false))
					{
						// The form's workers, started from OnLoad on, report back through this thread's own loop.
						WindowsFormsSynchronizationContext.AutoInstall = false;
						SynchronizationContext.SetSynchronizationContext(new FormContext(form));
						form.Show();
						Application.DoEvents();
						typeof(FormatPublicationForm).GetMethod("AddFiles", Private, null, new[] { typeof(string[]) }, null).Invoke(form, new object[] { new[] { manuscript } });

						var publication = (RawFileFormatPublication)typeof(FormatPublicationForm).GetField("_publication", Private).GetValue(form);
						var document = publication.RawFileFormatCitationDocuments.Single();
						Assert.Equal(2, document.RawFileFormatPlaceholders.Count);
						Assert.Same(reference, document.RawFileFormatPlaceholders[0].EntriesSorted.Single().Reference);
						// The placeholder that matches no reference is reported in the status bar: 2 entries, 1 problem.
						var statusBar = (UltraStatusBar)form.Controls.Find("mainStatusBar", true)[0];
						Assert.Equal("paper: 2 placeholders, one problem", statusBar.Panels["Info"].Text);

						// The form's format worker writes <name>-<style>.rtf next to the manuscript.
						Assert.Equal(Path.Combine(folder, "paper-Author Year.rtf"), document.SaveAsPath);
						RunWorkerCompletedEventArgs result = null;
						// The test's worker reports its end on a pool thread, not through the form's loop.
						SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
						using (var worker = new BackgroundWorker { WorkerReportsProgress = true })
						{
							worker.DoWork += (sender, e) => typeof(FormatPublicationForm).GetMethod("formatBackgroundWorker_DoWork", Private).Invoke(form, new object[] { sender, e });
							worker.RunWorkerCompleted += (sender, e) => result = e;
							worker.RunWorkerAsync();
							var timeout = DateTime.Now.AddSeconds(60);
							while (result == null && DateTime.Now < timeout) { Application.DoEvents(); Thread.Sleep(5); }
						}
						Assert.NotNull(result);
						Assert.Null(result.Error);
						var output = new RtfDocument();
						output.ReadFile(document.SaveAsPath);
						Assert.StartsWith("As shown (Miller 2019, 12) and", output.BodyText);
						Assert.Contains("Miller (2019): Apples and Pears.", output.BodyText);
						form.Close();
					}
				}
				catch (Exception e) { failure = e; }
				finally { foreach (var shell in Program.ProjectShells.Where(item => item.Project == project).ToList()) shell.Close(); }
			});
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			try
			{
				Assert.True(thread.Join(120000));
				if (failure != null) throw new Exception(failure.ToString(), failure);
			}
			finally
			{
				engineProperty.SetValue(null, savedEngine);
				project.Dispose();
				engine.Dispose();
				SQLiteConnection.ClearAllPools();
				Directory.Delete(folder, true);
			}
		}
	}
}
