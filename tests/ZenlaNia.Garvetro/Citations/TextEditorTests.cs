using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Citations;

namespace Garvetro.Tests.Citations
{
	[Collection(nameof(Engine.SQLiteAlone))]
	public class TextEditorTests
	{
		[Fact]
		public void PlaceholdersAndKnowledgeItemsReachARunningTeXEditorAsLaTeXThroughTheClipboard()
		{
			var folder = Path.Combine(Path.GetTempPath(), "texeditor-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			// A running "WinShell": the editor is found by its process name (it has no window here, so nothing is pasted).
			var editorFile = Path.Combine(folder, "WinShell");
			File.Copy("/bin/sleep", editorFile);
			Process.Start("chmod", "+x \"" + editorFile + "\"").WaitForExit();
			// sleep 60 outlives the test, and Kill in the finally block ends it either way.
			var editor = Process.Start(new ProcessStartInfo(editorFile, "60") { UseShellExecute = false });
			Project project = null;
			try
			{
				var path = Path.Combine(folder, "Thesis.ctv6");
				ZenlaNia.Garvetro.Persistence.SQLiteProjectCreator.CreateAsync(new ProjectCreationOptions { ConnectionString = path, ProjectName = "Thesis" }, CancellationToken.None).GetAwaiter().GetResult();
				var engine = GarvetroEngine.CreateVolatileEngine();
				project = new Project(engine, new DesktopProjectConfiguration(engine, path));
				// Only active cite commands are used, and citep is the command in both expected
				// outputs.
				engine.Settings.BibTeXCitationKey.LaTeXCiteCommands.Add(new CiteCommand { Name = "citep", IsActive = true });
				var mann = new Reference(project, ReferenceType.Book) { Title = "Der Zauberberg", BibTeXKey = "Mann1924" };
				var untitled = new Reference(project, ReferenceType.Book) { Title = "No key" };
				var roe = new Reference(project, ReferenceType.Book) { Title = "Time", BibTeXKey = "Roe1999" };
				// The %, braces and & in the text exercise TeX escaping.
				var quotation = new KnowledgeItem(mann, QuotationType.DirectQuotation) { CoreStatement = "Time", Text = "50% of {time} & more" };

				string placeholder = null, knowledgeItem = null;
				// The clipboard calls run on the UI thread, which Windows Forms requires for the
				// clipboard.
				Garvetro.Tests.Shell.ShellTest.OnUiThread(() =>
				{
					// References without a key are left out; only the clipboard path wraps the footnote.
					AddressableTextEditor.WinShell.InsertPlaceholders(null, new[] { mann, untitled, roe }, null, true);
					placeholder = Clipboard.GetText();
					// The default composition: the text (TeX's characters escaped) with an in-text citation, no core statement.
					AddressableTextEditor.WinShell.InsertKnowledgeItems(null, new[] { quotation });
					knowledgeItem = Clipboard.GetText();
				});
				// The keyless reference drops out between the two keys.
				Assert.Equal(@"\footnote{\citep{Mann1924,Roe1999}}", placeholder);
				Assert.Equal(@"50\% of \{time\} \& more \citep{Mann1924}", knowledgeItem);
			}
			finally
			{
				editor.Kill();
				// project stays null if creation failed, so it is disposed only when it exists.
				project?.Dispose();
				System.Data.SQLite.SQLiteConnection.ClearAllPools();
				Directory.Delete(folder, true);
			}
		}
	}
}
