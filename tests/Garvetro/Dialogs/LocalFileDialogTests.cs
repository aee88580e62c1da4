/*
 * Tests the attach-file panel of the local file dialog. With the program started in a temporary
 * root, a file outside the project gets the user's default attachment action with every choice
 * enabled, while a file in the project's attachments folder can only be linked. ShowAndAct drives
 * the modal dialog from a WinForms timer, because ShowDialog blocks this thread until the window
 * closes. A check that fails inside the timer is stored, the window is closed, and the failure is
 * rethrown once ShowDialog returns.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Shell;
using ZenlaNia.Garvetro.Shell.Controls.FileDialogs;

namespace Garvetro.Tests.Shell
{
	[Collection("WinForms")]
	public class LocalFileDialogTests
	{
		// Shows the file dialog and, once its window is up, lets the test look at the panel and act in the window (a failed check
		// closes the window and is thrown after it).
		static DialogResult ShowAndAct(LocalFileDialog dialog, Form owner, Action<Form> act)
		{
			Exception failure = null;
			var timer = new System.Windows.Forms.Timer { Interval = 50 };
			// Ticks run on this UI thread inside ShowDialog's modal loop. The handler waits until
			// the dialog's form exists and is visible, then stops the timer before acting, so act
			// runs only once.
			timer.Tick += (s, e) =>
			{
				var window = dialog.FindForm();
				if (window == null || !window.Visible) return;
				timer.Stop();
				try { act(window); }
				catch (Exception exception) { failure = exception; window.Close(); }
			};
			timer.Start();
			var result = dialog.ShowDialog(owner);
			// An exception thrown in a Tick handler would not reach the test through ShowDialog,
			// so the stored failure is thrown here instead.
			if (failure != null) throw failure;
			return result;
		}

		[Fact]
		public void AttachFilePanelOffersTheUsersActionElsewhereAndOnlyLinkingInTheProjectsAttachmentsFolder()
		{
			var root = Path.Combine(Path.GetTempPath(), "s001files-" + Guid.NewGuid().ToString("N"));
			ShellTest.OnUiThread(() =>
			{
				using (ShellTest.StartProgram(root))
				{
					// Move differs from the forced Link, so the first check can tell the user's
					// setting apart from the attachments-folder rule.
					Program.Settings.ElectronicLocations.AttachmentAction = AttachmentAction.Move;
					var project = ShellTest.Pump(Program.Engine.Projects.AddAsync(new ProjectCreationOptions { ConnectionString = Path.Combine(root, "Thesis.ctv6"), ProjectName = "Thesis" }));
					var shell = Program.CreateShell(project);

					var documents = Directory.CreateDirectory(Path.Combine(root, "Documents")).FullName;
					var paper = Path.Combine(documents, "paper.pdf");
					File.WriteAllText(paper, "%PDF-1.4");
					using (var dialog = new LocalFileDialog(shell.PrimaryMainForm) { InitialDirectory = documents, FileName = paper, Filter = "PDF|*.pdf" })
					{
						var result = ShowAndAct(dialog, shell.PrimaryMainForm, window =>
						{
							// A file from elsewhere: the user's default action (move), all choices open.
							Assert.Equal(AttachmentAction.Move, dialog.AttachmentAction);
							Assert.True(window.Controls.Find("copyRadioButton", true).Single().Enabled);
							// Clicking Open accepts the preselected file, which makes ShowDialog
							// return OK with FileName unchanged.
							window.Controls[0].Controls.OfType<Button>().Single(button => button.Text == "Open").PerformClick();
						});
						Assert.Equal(DialogResult.OK, result);
						Assert.Equal(paper, dialog.FileName);
					}

					var attachments = Directory.CreateDirectory(project.GetFolderPath(GarvetroFolder.AttachmentsFolder)).FullName;
					using (var dialog = new LocalFileDialog(shell.PrimaryMainForm) { InitialDirectory = attachments })
					{
						var result = ShowAndAct(dialog, shell.PrimaryMainForm, window =>
						{
							// A file already in the project's attachments folder can only be linked.
							Assert.Equal(AttachmentAction.Link, dialog.AttachmentAction);
							Assert.False(window.Controls.Find("copyRadioButton", true).Single().Enabled);
							Assert.False(window.Controls.Find("moveRadioButton", true).Single().Enabled);
							// Closing without Open makes ShowDialog return Cancel, which is
							// asserted below.
							window.Close();
						});
						Assert.Equal(DialogResult.Cancel, result);
					}
				}
			});
		}
	}
}
