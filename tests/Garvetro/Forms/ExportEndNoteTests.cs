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
	// The export wizard's EndNote format writes EndNote's tagged records.
	[Collection("WinForms")]
	public class ExportEndNoteTests
	{
		/// <summary>
		/// The chapter's record takes its book's title as %B, the book's date as %D and the book's
		/// editor as %E; a blank line ends each record.
		/// </summary>
		[Fact]
		public void EndNoteExportWritesTheRecordsOfABookAndAChapter()
		{
			PublicationExportTests.WithProject((folder, shell, references) =>
			{
				var project = shell.Project;
				var book = new Reference(project, ReferenceType.BookEdited) { Title = "Erzählungen", Date = "1950" };
				book.Editors.Add(new Person(project, "Kafka", "Franz"));
				var chapter = new Reference(project, ReferenceType.Contribution) { Title = "Das Urteil", ParentReference = book };
				chapter.Authors.Add(new Person(project, "Kafka", "Franz"));
				project.References.Add(book);
				project.References.Add(chapter);
				var file = Path.Combine(folder, "export.enw");
				string said = null;
				// The timer starts before the menu click because the modal wizard keeps the click
				// from returning until it closes.
				using (var timer = new Timer { Interval = 50 })
				{
					// The wizard is modal: once it shows, the timer steps through it as a user does.
					timer.Tick += (sender, e) =>
					{
						// Ticks before the wizard shows find nothing and return, so the timer
						// keeps ticking until it does.
						var wizard = Application.OpenForms.OfType<ExportWizardDialog>().SingleOrDefault(form => form.Visible);
						if (wizard == null) return;
						// Stopped before the steps, so a tick that arrives while a click pumps
						// messages cannot start them again.
						timer.Stop();
						// The wizard's controls are private fields read by name, so renaming one
						// of them breaks this test.
						T Field<T>(string name) => (T)typeof(ExportWizardDialog).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(wizard);
						var next = Field<Button>("nextButton");
						next.PerformClick(); // all references
						var list = (ListBox)Field<Control>("transformerListControl1").Controls[0];
						list.SelectedItem = list.Items.Cast<Transformer>().Single(transformer => transformer.Id == EndNoteExport.Id);
						next.PerformClick();
						Field<Control>("exportFileNameTextEditor").Text = file;
						next.PerformClick();
						// Any message box is answered and its text kept, so one shown during the
						// export fails the test instead of blocking it.
						using (ShellTest.AnswerMessageBoxes(text => said = text)) next.PerformClick(); // don't save the settings: export
						// If the wizard is still open after exporting, closing it lets the menu
						// click return.
						if (wizard.Visible) wizard.Close();
					};
					timer.Start();
					MainFormMenuTests.ClickMenu(shell.PrimaryMainForm, "References", "Export references...");
				}
				Assert.Null(said);
				var text = File.ReadAllText(file);
				Assert.Contains("%0 Book\r\n%A Mann\r\n%T Der Zauberberg\r\n%D 1924\r\n%I S. Fischer\r\n", text);
				Assert.Contains("\r\n\r\n%0 Book Section\r\n%A Kafka, Franz\r\n%E Kafka, Franz\r\n%T Das Urteil\r\n%B Erzählungen\r\n%D 1950\r\n\r\n", text);
			});
		}
	}
}
