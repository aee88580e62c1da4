using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Persistence;
using ZenlaNia.Garvetro.Shell;
using ZenlaNia.Garvetro.Shell.Backup;

namespace Garvetro.Tests.Shell
{
	[Collection("WinForms")]
	public class ShellCoreTests
	{
		/// <summary>
		/// Each call gives a new, empty folder, so settings files and backups of one test never
		/// meet those of another.
		/// </summary>
		static string NewFolder()
		{
			var folder = Path.Combine(Path.GetTempPath(), "s001-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			return folder;
		}

		[Fact]
		public void ProjectOpensIntoItsWindowAndClosingTheLastWindowReturnsToTheStartFormOrEndsTheProgram()
		{
			Program.Settings = ShellSettings.Load(Path.Combine(NewFolder(), "Shell.xml"));
			var project = new Project { Name = "Thesis" };

			var shell = Program.CreateShell(project);
			try
			{
				Assert.Same(shell, ProjectShell.GetShell(project));
				Assert.Contains(shell, Program.ProjectShells);
				Assert.Same(shell, shell.PrimaryMainForm.ProjectShell);
				Assert.StartsWith("Thesis", shell.PrimaryMainForm.Text);

				// A form opened from the project window belongs to the project and closes with it.
				var dialog = new QuitGarvetroDialog(shell.PrimaryMainForm);
				Assert.Same(shell, dialog.ProjectShell);
				dialog.Show(shell.PrimaryMainForm);

				// The main window's Window list holds the project's open windows.
				var windowList = (Infragistics.Win.UltraWinToolbars.ListTool)shell.PrimaryMainForm.Controls.OfType<Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea>().First().ToolbarsManager.Tools["WindowList"];
				Assert.Equal(new object[] { shell.PrimaryMainForm, dialog }, windowList.ListToolItems.Select(item => item.Tag).ToArray());

				// Program's statics are shared by every test in the WinForms collection, so the
				// finally block sets this back to false.
				Program.ShowStartFormAfterLastProjectShellQuit = true;
				shell.Close();

				Assert.True(dialog.IsDisposed);
				Assert.True(project.IsDisposed);
				Assert.Empty(Program.ProjectShells);
				Assert.True(Program.StartForm.Visible);

				// Quitting the last window without asking for the start form ends the program: the start form closes too.
				var second = Program.CreateShell(new Project { Name = "Notes" });
				// Opening a shell hides the start form; closing that shell with the flag now false
				// ends the program and closes the start form.
				Assert.False(Program.StartForm.Visible);
				second.Close();
				Assert.Null(Program.StartForm);
			}
			finally
			{
				// Reset even when an assertion fails, so the next test starts without a start
				// form.
				Program.ShowStartFormAfterLastProjectShellQuit = false;
				Program.StartForm?.Close();
			}
		}

		[Fact]
		public void LocalProjectOpensIntoItsWindowAndIsSavedByItsShell()
		{
			var folder = NewFolder();
			var path = Path.Combine(folder, "Local.ctv6");
			Program.Settings = ShellSettings.Load(Path.Combine(folder, "Shell.xml"));
			ShellTest.OnUiThread(() =>
			{
				ShellTest.Pump(SQLiteProjectCreator.CreateAsync(new ProjectCreationOptions { ConnectionString = path, ProjectName = "Local" }, CancellationToken.None));
				var project = ShellTest.Pump(Garvetro.Tests.Persistence.LocalProject.OpenAsync(path));
				var shell = Program.CreateShell(project);
				try
				{
					project.References.Add(new Reference(project, ReferenceType.Book) { Title = "Der Zauberberg" });
					Assert.True(project.IsDirty);
					Assert.Equal(ProjectSaveFeedback.Saved, ShellTest.Pump(shell.SaveAsync(shell.PrimaryMainForm, SaveType.Auto)).Feedback);
					Assert.False(project.IsDirty);
					Assert.Equal(ProjectSaveFeedback.NothingToSave, ShellTest.Pump(shell.SaveAsync(shell.PrimaryMainForm, SaveType.Auto)).Feedback);

					// A save that fails (the project file is damaged) is reported as faulted; the changes stay unsaved.
					project.References[0].Title = "The Magic Mountain";
					// Pooled connections keep the database file open; they are released so the
					// file can be overwritten.
					System.Data.SQLite.SQLiteConnection.ClearAllPools();
					// 8 KB of 'x' bytes carry no SQLite header, so the next save cannot open the
					// file.
					File.WriteAllBytes(path, Enumerable.Repeat((byte)'x', 8192).ToArray());
					var failed = ShellTest.Pump(shell.SaveAsync(shell.PrimaryMainForm, SaveType.Auto));
					Assert.Equal(ProjectSaveFeedback.Faulted, failed.Feedback);
					Assert.True(failed.Task.IsFaulted);
					Assert.True(project.IsDirty);

					// Closing the window then asks whether to keep it open and see the failure, or to close anyway (preselected,
					// the second choice): the project closes unsaved (and is backed up as it is).
					Program.Settings.Backup.FolderPath = Path.Combine(folder, "Backup");
					Assert.Equal(new[] { 1 }, ShellClose.CloseAnyway(shell));
				}
				finally
				{
					shell.Close();
					// Released again so no pooled connection keeps the temporary file open after
					// the test.
					System.Data.SQLite.SQLiteConnection.ClearAllPools();
				}
			});
		}

		[Fact]
		public void BackupByTheWorkerZipsTheProjectFileKeepsTheNewestGenerationsAndItsErrorsAreTheShells()
		{
			var folder = NewFolder();
			var projectFile = Path.Combine(folder, "Thesis.ctv6");
			File.WriteAllText(projectFile, "project data");
			var backupFolder = Path.Combine(folder, "Backup");
			var projectBackups = Directory.CreateDirectory(Path.Combine(backupFolder, "Thesis")).FullName;
			// Two older generations, left empty because only their names are looked at.
			File.WriteAllText(Path.Combine(projectBackups, "Thesis 2020-01-01 10-00-00.zip"), "");
			File.WriteAllText(Path.Combine(projectBackups, "Thesis 2021-01-01 10-00-00.zip"), "");

			// The worker beside the program writes the zip and keeps the newest two.
			var backup = new GarvetroBackup(projectFile);
			// With 2 generations kept, the new zip plus the two older files make 3, so the oldest
			// one (2020) is deleted.
			Assert.Equal(BackupWorkerErrorCodes.None, backup.Create(backupFolder, 2));
			// The date-stamped names sort in time order, so left[0] is the 2021 zip and left[1] is
			// the zip just written.
			var left = Directory.GetFiles(projectBackups).OrderBy(name => name).ToArray();
			Assert.Equal(2, left.Length);
			Assert.EndsWith("Thesis 2021-01-01 10-00-00.zip", left[0]);
			using (var zip = new ICSharpCode.SharpZipLib.Zip.ZipFile(left[1]))
			using (var reader = new StreamReader(zip.GetInputStream(zip.GetEntry("Thesis.ctv6"))))
				Assert.Equal("project data", reader.ReadToEnd());

			// The worker's exit code for a missing project file, and the Shell's own check of the folder.
			Assert.Equal(BackupWorkerErrorCodes.ProjectFileNotFound, new GarvetroBackup(Path.Combine(folder, "gone.ctv6")).Create(backupFolder, 2));
			// A relative backup folder is rejected with InvalidPath.
			Assert.Equal(BackupWorkerErrorCodes.InvalidPath, backup.Create("relative" + Path.DirectorySeparatorChar + "folder", 2));
		}

		[Fact]
		public void UnusableBackupFolderAsksTheUserBeforeTheWindowCloses()
		{
			Program.Settings = ShellSettings.Load(Path.Combine(NewFolder(), "Shell.xml"));
			var ask = Program.AskBackupFolder;
			try
			{
				Program.Settings.Backup.FolderPath = NewFolder();
				// A usable folder must not lead to a question: this delegate throws if it is
				// called.
				Program.AskBackupFolder = (form, message) => throw new InvalidOperationException("asked for a usable folder");
				Assert.Equal(DialogResult.OK, Program.ValidateBackupOptions(null));

				// An empty folder path leads to the question. Answering No gives Abort, and Cancel
				// gives Cancel.
				Program.Settings.Backup.FolderPath = "";
				Program.AskBackupFolder = (form, message) => DialogResult.No;
				Assert.Equal(DialogResult.Abort, Program.ValidateBackupOptions(null));
				Program.AskBackupFolder = (form, message) => DialogResult.Cancel;
				Assert.Equal(DialogResult.Cancel, Program.ValidateBackupOptions(null));
			}
			finally
			{
				// AskBackupFolder is static, so the real prompt is put back for the other tests.
				Program.AskBackupFolder = ask;
			}
		}

		[Fact]
		public void ShellSettingsSurviveARestartAndADamagedFileGivesTheDefaults()
		{
			// The Settings subfolder does not exist yet; the reload below shows that Save writes
			// the file there anyway.
			var file = Path.Combine(NewFolder(), "Settings", "Shell.xml");
			var settings = ShellSettings.Load(file);
			settings.Backup.NumberOfGenerations = 9;
			settings.MainForm.KnowledgeOrganizerActiveRightPaneTab = RightPaneTab.QuickHelp;
			settings.Save();

			var loaded = ShellSettings.Load(file);
			Assert.Equal(9, loaded.Backup.NumberOfGenerations);
			Assert.Equal(RightPaneTab.QuickHelp, loaded.MainForm.KnowledgeOrganizerActiveRightPaneTab);

			// Cut-off XML cannot be read, so Load falls back to the defaults, which keep 5
			// generations.
			File.WriteAllText(file, "<ShellSettings><Backup>");
			Assert.Equal(5, ShellSettings.Load(file).Backup.NumberOfGenerations);
		}
	}
}
