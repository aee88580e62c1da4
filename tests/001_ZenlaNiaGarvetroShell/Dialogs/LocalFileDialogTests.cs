using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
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
			if (failure != null) throw failure;
			return result;
		}

		[Fact]
		public void AttachFilePanelOffersTheUsersActionElsewhereAndOnlyLinkingInTheProjectsAttachmentsFolder()
		{
			var root = Path.Combine(Path.GetTempPath(), "s001files-" + Guid.NewGuid().ToString("N"));
			var variables = new[] { "XDG_CONFIG_HOME", "XDG_DATA_HOME" };
			var saved = variables.Select(System.Environment.GetEnvironmentVariable).ToArray();
			foreach (var variable in variables) System.Environment.SetEnvironmentVariable(variable, Path.Combine(root, variable));
			ProjectShell shell = null;
			try
			{
				new GarvetroDesktopEngineConfiguration(GarvetroEngineType.Desktop, Path.Combine(root, "Garvetro 6"), null).Save();
				Assert.Null(Program.StartEngine());
				Program.Settings = ShellSettings.Load(Path.Combine(root, "Shell.xml"));
				Program.Settings.ElectronicLocations.AttachmentAction = AttachmentAction.Move;
				var project = Task.Run(() => Program.Engine.Projects.AddAsync(new ProjectCreationOptions { ConnectionString = Path.Combine(root, "Thesis.ctv6"), ProjectName = "Thesis" })).Result;

				// The project window and the dialogs run on an STA thread of their own, with a message loop of its own.
				Exception failure = null;
				var thread = new Thread(() =>
				{
					try
					{
						shell = Program.CreateShell(project);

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
								window.Close();
							});
							Assert.Equal(DialogResult.Cancel, result);
						}
					}
					catch (Exception exception) { failure = exception; }
					finally { shell?.Close(); }
				});
				thread.SetApartmentState(ApartmentState.STA);
				thread.Start();
				Assert.True(thread.Join(120000));
				if (failure != null) throw new Exception(failure.Message, failure);
			}
			finally
			{
				Program.StopEngine();
				System.Data.SQLite.SQLiteConnection.ClearAllPools();
				for (var i = 0; i < variables.Length; i++) System.Environment.SetEnvironmentVariable(variables[i], saved[i]);
			}
		}
	}
}
