using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.UltraWinTree;
using Xunit;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Citations;
using ZenlaNia.Garvetro.Shell;

namespace Garvetro.Tests.Shell
{
	[Collection("WinForms")]
	public class PublicationAssistantTests
	{
		/// <summary>
		/// Binding flags for the form's non-public instance members, which are reached by
		/// reflection.
		/// </summary>
		const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

		/// <summary>Opens the Publication assistant from the project window's Citation menu, with the documents added as File > Add document... adds them.</summary>
		static void InAssistant(Action<FormatPublicationForm, Action<string[]>> test, Action<Project> references, params string[] documents)
		{
			using (var temp = EngineProject.Start())
			using (ShellTest.UseEngine(temp.Engine))
			{
				Program.Settings = ShellSettings.Load(Path.Combine(temp.Root, "Shell.xml"));
				references(temp.Project);
				ShellTest.OnUiThread(() =>
				{
					var shell = Program.CreateShell(temp.Project);
					try
					{
						using (var form = MainFormMenuTests.OpenCancellingItsFileDialog<FormatPublicationForm>(shell.PrimaryMainForm, "Citation", "Publication assistant"))
						{
							try { test(form, files => typeof(FormatPublicationForm).GetMethod("AddFiles", Private, null, new[] { typeof(string[]) }, null).Invoke(form, new object[] { files })); }
							finally { form.Close(); }
						}
					}
					finally
					{
						ShellClose.CloseAnyway(shell);
					}
				});
			}
		}

		static string Document(string name, string text)
		{
			// Each document gets its own new folder, so tests that use the same file names never
			// collide.
			var path = Path.Combine(Path.GetTempPath(), "publication-" + Guid.NewGuid().ToString("N"), name);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, text);
			return path;
		}

		static RawFileFormatPublication Publication(FormatPublicationForm form) => (RawFileFormatPublication)typeof(FormatPublicationForm).GetField("_publication", Private).GetValue(form);

		[Fact]
		public void ADocumentRefusedAsNotRtfLeavesThePublicationAndTheOtherDocumentIsFormatted()
		{
			var broken = Document("broken.rtf", "plain text");
			// In RTF, \{ and \} are literal braces, so the text holds the placeholder {Miller
			// 2019}. This matches the reference's ShortTitle.
			var paper = Document("paper.rtf", @"{\rtf1\ansi\deff0{\fonttbl{\f0 Arial;}}\pard\f0 See \{Miller 2019\}.\par}");
			InAssistant((form, addFiles) =>
			{
				var refused = Assert.Throws<TargetInvocationException>(() => addFiles(new[] { broken }));
				Assert.Equal("The document is not in RTF format.", refused.InnerException.Message);
				addFiles(new[] { paper });

				// Format now's worker formats the publication: the refused document has left it, so the other one is written.
				var written = Publication(form).RawFileFormatCitationDocuments.FindFileName(paper).SaveAsPath;
				RunWorkerCompletedEventArgs result = null;
				// WorkerReportsProgress is set so that ReportProgress calls from the form's
				// handler do not throw InvalidOperationException.
				using (var worker = new BackgroundWorker { WorkerReportsProgress = true })
				{
					worker.DoWork += (sender, e) => typeof(FormatPublicationForm).GetMethod("formatBackgroundWorker_DoWork", Private).Invoke(form, new object[] { sender, e });
					worker.RunWorkerCompleted += (sender, e) => result = e;
					worker.RunWorkerAsync();
					// The completion event can arrive through the message loop, so the test pumps
					// messages rather than blocking on the worker.
					ShellTest.PumpUntil(() => result != null);
				}
				// BackgroundWorker puts any exception from DoWork in Error, so null means
				// formatting did not throw.
				Assert.Null(result.Error);
				Assert.True(File.Exists(written));
			}, project => project.References.Add(new Reference(project, ReferenceType.Book) { Title = "Apples", ShortTitle = "Miller 2019" }));
		}

		[Fact]
		public void IgnoreSequenceNumbersUnmatchesTheSequenceNumbersOfEveryDocument()
		{
			// Each document cites one placeholder by sequence number. Before the command runs,
			// both placeholders are matched, which gives 2.
			var files = new[] { "chapter1.rtf", "chapter2.rtf" }.Select(name => Document(name, @"{\rtf1\ansi\deff0{\fonttbl{\f0 Arial;}}\pard\f0 See \{#1\}.\par}")).ToArray();
			InAssistant((form, addFiles) =>
			{
				addFiles(files);
				Func<Reference[]> matched = () => Publication(form).RawFileFormatCitationDocuments.SelectMany(document => document.RawFileFormatPlaceholders).SelectMany(placeholder => placeholder.EntriesSorted).Select(entry => entry.Reference).ToArray();
				Assert.Equal(2, matched().Count(reference => reference != null));
				MainFormMenuTests.ClickMenu(form, "Format", "Ignore sequence numbers");
				Assert.Equal(new Reference[] { null, null }, matched());
				// The node the tree shows selected is the one Move up/down and the status bar act on.
				var tree = (UltraTree)form.Controls.Find("mainTree", true)[0];
				Assert.Same(tree.SelectedNodes.Single(), tree.SelectedNode?.Tag);
			}, project => project.References.Add(new Reference(project, ReferenceType.Book) { Title = "Apples", ShortTitle = "Miller 2019" }));
		}

		[Fact]
		public void ASecondDocumentMovedUpToTheTopCanMoveDownButNotUp()
		{
			var files = new[] { "essay.rtf", "paper.rtf" }.Select(name => Document(name, @"{\rtf1\ansi\deff0{\fonttbl{\f0 Arial;}}\pard\f0 Text.\par}")).ToArray();
			InAssistant((form, addFiles) =>
			{
				addFiles(files);
				((UltraTree)form.Controls.Find("mainTree", true)[0]).Nodes[1].Selected = true;
				MainFormMenuTests.ClickMenu(form, "Edit", "Move up");

				// At the top the document cannot move up again, only down.
				var tools = ((UltraToolbarsManager)typeof(FormatPublicationForm).GetField("toolbarsManager", Private).GetValue(form)).Tools;
				// The second document is now first, so only Move down remains enabled.
				Assert.False(tools["EditMoveUp"].SharedProps.Enabled);
				Assert.True(tools["EditMoveDown"].SharedProps.Enabled);
				Assert.Equal(files.Reverse(), Publication(form).RawFileFormatCitationDocuments.Select(document => document.FileName));
			}, project => { });
		}

		[Fact]
		public void TheTopDocumentMovedDownStaysSelectedSoTheStatusBarAndTheNextMoveDownAreAboutIt()
		{
			var files = new[] { "essay.rtf", "chapter.rtf", "nomatch.rtf" }.Select(name => Document(name, @"{\rtf1\ansi\deff0{\fonttbl{\f0 Arial;}}\pard\f0 See \{Miller 2019\}.\par}")).ToArray();
			InAssistant((form, addFiles) =>
			{
				addFiles(files);
				var tree = (UltraTree)form.Controls.Find("mainTree", true)[0];
				tree.ActiveNode = tree.Nodes[0]; // as a click selects it
				MainFormMenuTests.ClickMenu(form, "Edit", "Move down");
				var status = ((Infragistics.Win.UltraWinStatusBar.UltraStatusBar)typeof(FormatPublicationForm).GetField("mainStatusBar", Private).GetValue(form)).Panels["Info"].Text;
				Assert.StartsWith("essay", status);
				Assert.True(tree.Nodes[1].Expanded); // its placeholders still shown

				MainFormMenuTests.ClickMenu(form, "Edit", "Move down");
				// The second Move down acts on essay again, because it stayed selected. It moves
				// essay from index 1 to the end.
				Assert.Equal(new[] { files[1], files[2], files[0] }, Publication(form).RawFileFormatCitationDocuments.Select(document => document.FileName));
			}, project => { });
		}
	}
}
