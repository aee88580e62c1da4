using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Persistence;
using ZenlaNia.Garvetro.Shell;

namespace Garvetro.Tests.Shell
{
	/// <summary>The start form and the dialogs it opens, as a user works them.</summary>
	[Collection("WinForms")]
	public class StartFormTests
	{
		static T Find<T>(Control form, string name) where T : Control => (T)form.Controls.Find(name, true)[0];

		/// <summary>
		/// Single throws when none or more than one top-level control has that text, mnemonic
		/// ampersand included.
		/// </summary>
		static IButtonControl StartFormButton(string text) => (IButtonControl)Program.StartForm.Controls.Cast<Control>().Single(control => control.Text == text);

		// The program started with its start form; each modal dialog that comes up is handed to answer (as the user), which closes it.
		static void WithStartForm(Action<string, Func<Form, bool>, Action<Func<Form, bool>>> test)
		{
			var root = Path.Combine(Path.GetTempPath(), "s001start-" + Guid.NewGuid().ToString("N"));
			ShellTest.OnUiThread(() =>
			{
				using (ShellTest.StartProgram(root))
				using (var timer = new System.Windows.Forms.Timer { Interval = 50 })
				{
					// Answers nothing until a test hands over a handler, which also starts the
					// timer.
					Func<Form, bool> answer = form => false;
					timer.Tick += (sender, e) =>
					{
						// Copied with ToArray because an answer may close a form and change
						// OpenForms while it is enumerated.
						foreach (var form in Application.OpenForms.Cast<Form>().Where(form => form.Modal && form.Visible).ToArray())
							if (answer(form)) timer.Stop();
					};
					// Brings the start form back after the last project shell closes; one test
					// turns this off.
					Program.ShowStartFormAfterLastProjectShellQuit = true;
					// ShowStartForm is private and static, so it is invoked through reflection.
					typeof(Program).GetMethod("ShowStartForm", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
					test(root, answer, handler => { answer = handler; timer.Start(); });
				}
			});
		}

		[Fact]
		public void NewProjectIsCreatedFromTheStartFormOnceItsNameIsTyped()
		{
			WithStartForm((root, _, answerWith) =>
			{
				bool? okBefore = null;
				answerWith(form =>
				{
					if (!(form is CreateProjectDialog dialog)) return false;
					var ok = Find<Button>(dialog, "okButton");
					// Only the first tick sets this, before a name is typed: OK must start
					// disabled.
					okBefore ??= ok.Enabled;
					Find<Control>(dialog, "projectNameEditor").Text = "Thesis";
					// False keeps the timer asking, so the next tick tries again once the dialog's
					// state has followed the name.
					if (!ok.Enabled) return false;
					ok.PerformClick();
					return true;
				});
				StartFormButton("&New project...").PerformClick();
				ShellTest.PumpUntil(() => Program.ProjectShells.Count == 1);
				Assert.False(okBefore);
				Assert.Equal("Thesis", Program.ProjectShells[0].Project.Name);
				Assert.True(File.Exists(Program.ProjectShells[0].Project.DesktopProjectConfiguration.ConnectionIdentifier));
			});
		}

		[Fact]
		public void RecentProjectsListTheProjectThatWasClosedAndAClickOpensIt()
		{
			WithStartForm((root, _, answerWith) =>
			{
				var path = Path.Combine(root, "Thesis.ctv6");
				// Pump runs the creation's continuations on this thread's message loop.
				ShellTest.Pump(SQLiteProjectCreator.CreateAsync(new ProjectCreationOptions { ConnectionString = path, ProjectName = "Thesis" }, CancellationToken.None));
				Program.StartForm.OpenProject(path);
				ShellTest.PumpUntil(() => Program.ProjectShells.Count == 1);
				ShellClose.CloseAnyway(Program.ProjectShells[0]);
				// StartForm may be null while no start form exists.
				ShellTest.PumpUntil(() => Program.StartForm?.Visible == true);
				// The program ends and starts again: the list comes from the engine's settings as the end left them.
				Program.StartForm.Hide();
				Program.StopEngine();
				Assert.Null(Program.StartEngine());
				Program.StartForm.Show();

				var list = Program.StartForm.Controls.OfType<ListBox>().Single();
				Assert.Equal(path, list.Items[0]);
				list.SelectedIndex = 0;
				var item = list.GetItemRectangle(0);
				// OnMouseClick is protected; the click falls 5 pixels inside the selected first
				// item.
				typeof(Control).GetMethod("OnMouseClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(list, new object[] { new MouseEventArgs(MouseButtons.Left, 1, item.X + 5, item.Y + 5, 0) });
				ShellTest.PumpUntil(() => Program.ProjectShells.Count == 1);
				Assert.Equal(path, Program.ProjectShells[0].Project.DesktopProjectConfiguration.ConnectionIdentifier);
			});
		}

		[Fact]
		public void CloseProjectInOneOfTwoWindowsLeavesTheOthersCloseBoxEndingTheProgram()
		{
			WithStartForm((root, _, answerWith) =>
			{
				// With false, closing the last shell ends the program, so StartForm is null at the
				// end.
				Program.ShowStartFormAfterLastProjectShellQuit = false;
				// Keeps the backup folder inside the test's own folder.
				Program.Settings.Backup.FolderPath = Path.Combine(root, "Backup");
				foreach (var name in new[] { "Thesis", "Notes" })
				{
					var path = Path.Combine(root, name + ".ctv6");
					ShellTest.Pump(SQLiteProjectCreator.CreateAsync(new ProjectCreationOptions { ConnectionString = path, ProjectName = name }, CancellationToken.None));
					Program.StartForm.OpenProject(path);
					// Each project is open before the next starts, so both shells exist when one
					// is closed.
					ShellTest.PumpUntil(() => Program.ProjectShells.Any(shell => shell.Project.Name == name));
				}
				MainFormMenuTests.ClickMenu(Program.ProjectShells[0].PrimaryMainForm, "File", "Close project");
				ShellTest.PumpUntil(() => Program.ProjectShells.Count == 1);
				Program.ProjectShells[0].Close();
				Assert.Null(Program.StartForm);
			});
		}

		[Fact]
		public void AFileThatIsNoProjectAMissingFileAndALockedFileAreReportedWithTheirReason()
		{
			WithStartForm((root, _, answerWith) =>
			{
				var messages = new List<string>();
				// Mono's message box keeps its text in a field of its own.
				answerWith(form =>
				{
					// Matched by type name; returning false keeps every later message box answered
					// too.
					if (!form.GetType().Name.Contains("MessageBox")) return false;
					// Every private string field is joined, since the text's field is not named
					// here.
					messages.Add(string.Join("|", form.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(field => field.FieldType == typeof(string)).Select(field => field.GetValue(form))));
					form.Close();
					return false;
				});
				var text = Path.Combine(root, "Notes.ctv6");
				File.WriteAllText(text, "not a project");
				var locked = Path.Combine(root, "Locked.ctv6");
				ShellTest.Pump(SQLiteProjectCreator.CreateAsync(new ProjectCreationOptions { ConnectionString = locked, ProjectName = "Locked" }, CancellationToken.None));
				using (var connection = new SQLiteConnection(new SQLiteConnectionStringBuilder { DataSource = locked }.ToString()))
				{
					connection.Open();
					using (var command = connection.CreateCommand())
					{
						// The exclusive lock holds while this connection stays open, so the paths
						// are opened inside the using.
						command.CommandText = "BEGIN EXCLUSIVE";
						command.ExecuteNonQuery();
					}
					foreach (var path in new[] { text, Path.Combine(root, "Missing.ctv6"), locked })
					{
						// One new message per path keeps messages in the same order as the paths.
						var count = messages.Count;
						Program.StartForm.OpenProject(path);
						ShellTest.PumpUntil(() => messages.Count > count);
					}
				}
				Assert.Empty(Program.ProjectShells);
				Assert.StartsWith("The project file cannot be opened.", messages[0]);
				Assert.StartsWith($"The file \"{Path.Combine(root, "Missing.ctv6")}\" could not be found.", messages[1]);
				Assert.StartsWith("database is locked", messages[2]);
			});
		}

		[Fact]
		public void DbServerDialogEnablesTheConnectionTestAsAStringIsTypedAndItsLinkOpensTheConnectionDialog()
		{
			WithStartForm((root, _, answerWith) =>
			{
				bool typed = false, tested = false, connectionDialogOpened = false;
				answerWith(form =>
				{
					if (!(form is DbServerConnectionDialog dialog)) return false;
					var test = Find<Button>(dialog, "testConnectionButton");
					var ok = Find<Button>(dialog, "okButton");
					if (!typed)
					{
						Assert.False(test.Enabled);
						// Any non-empty string enables Test connection; this test never connects.
						Find<Control>(dialog, "connectionStringEditor").Text = "Data Source=127.0.0.1,1;Initial Catalog=GarvetroDB;Integrated Security=True";
						typed = true;
					}
					// Once the dialog's state has followed the typing: Test connection enabled, OK not (the string is untested).
					if (!test.Enabled || ok.Enabled) return false;

					// A click on the info text's link performs the dialog's own OpenDataConnectionDialog command.
					var info = Find<RichTextBox>(dialog, "connectionStringInfoEditor");
					// Two characters into the link text, so the click falls inside it rather than
					// on its edge.
					var position = info.GetPositionFromCharIndex(info.Text.IndexOf("connection dialog") + 2);
					using (var closer = new System.Windows.Forms.Timer { Interval = 50 })
					{
						// (A timer's tick does not come again while it runs: the connection dialog is closed by a timer of its own.)
						closer.Tick += (sender, e) =>
						{
							foreach (var connectionDialog in Application.OpenForms.OfType<Microsoft.Data.ConnectionUI.DataConnectionDialog>().ToArray())
							{
								connectionDialogOpened = true;
								// Setting DialogResult on a modal form closes it.
								connectionDialog.DialogResult = DialogResult.Cancel;
							}
						};
						closer.Start();
						// The connection dialog runs modally inside this call, which returns only
						// after the closer cancels it.
						typeof(Control).GetMethod("OnMouseClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(info, new object[] { new MouseEventArgs(MouseButtons.Left, 1, position.X + 1, position.Y + 2, 0) });
					}
					tested = true;
					dialog.DialogResult = DialogResult.Cancel;
					return true;
				});
				StartFormButton("&DB server...").PerformClick();
				ShellTest.PumpUntil(() => tested);
				Assert.True(connectionDialogOpened);
			});
		}
	}
}
