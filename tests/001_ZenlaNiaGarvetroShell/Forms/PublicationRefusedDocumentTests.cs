using System.ComponentModel;
using System.IO;
using System.Reflection;
using Xunit;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Citations;
using ZenlaNia.Garvetro.Shell;

namespace Garvetro.Tests.Shell
{
	[Collection("WinForms")]
	public class PublicationRefusedDocumentTests
	{
		const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

		[Fact]
		public void ADocumentRefusedAsNotRtfLeavesThePublicationAndTheOtherDocumentIsFormatted()
		{
			using (var temp = EngineProject.Start())
			using (ShellTest.UseEngine(temp.Engine))
			{
				Program.Settings = ShellSettings.Load(Path.Combine(temp.Root, "Shell.xml"));
				temp.Project.References.Add(new Reference(temp.Project, ReferenceType.Book) { Title = "Apples", ShortTitle = "Miller 2019" });
				var broken = Path.Combine(temp.Root, "broken.rtf");
				var paper = Path.Combine(temp.Root, "paper.rtf");
				File.WriteAllText(broken, "plain text");
				File.WriteAllText(paper, @"{\rtf1\ansi\deff0{\fonttbl{\f0 Arial;}}\pard\f0 See \{Miller 2019\}.\par}");
				ShellTest.OnUiThread(() =>
				{
					var shell = Program.CreateShell(temp.Project);
					try
					{
						RunWorkerCompletedEventArgs result = null;
						string written;
						using (var form = MainFormMenuTests.OpenCancellingItsFileDialog<FormatPublicationForm>(shell.PrimaryMainForm, "Citation", "Publication assistant"))
						{
							var addFiles = typeof(FormatPublicationForm).GetMethod("AddFiles", Private, null, new[] { typeof(string[]) }, null);
							var refused = Assert.Throws<TargetInvocationException>(() => addFiles.Invoke(form, new object[] { new[] { broken } }));
							Assert.Equal("The document is not in RTF format.", refused.InnerException.Message);
							addFiles.Invoke(form, new object[] { new[] { paper } });

							// Format now's worker formats the publication.
							var publication = (RawFileFormatPublication)typeof(FormatPublicationForm).GetField("_publication", Private).GetValue(form);
							written = publication.RawFileFormatCitationDocuments.FindFileName(paper).SaveAsPath;
							using (var worker = new BackgroundWorker { WorkerReportsProgress = true })
							{
								worker.DoWork += (sender, e) => typeof(FormatPublicationForm).GetMethod("formatBackgroundWorker_DoWork", Private).Invoke(form, new object[] { sender, e });
								worker.RunWorkerCompleted += (sender, e) => result = e;
								worker.RunWorkerAsync();
								ShellTest.PumpUntil(() => result != null);
							}
							form.Close();
						}
						// The refused document has left the publication, so the other one is written.
						Assert.Null(result.Error);
						Assert.True(File.Exists(written));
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
