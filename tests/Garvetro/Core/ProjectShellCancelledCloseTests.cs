using System;
using System.IO;
using System.Threading;
using Xunit;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Persistence;
using ZenlaNia.Garvetro.Shell;

namespace Garvetro.Tests.Shell
{
	[Collection("WinForms")]
	public class ProjectShellCancelledCloseTests
	{
		[Fact]
		public void CloseCancelledAtTheBackupQuestionLeavesTheNextCloseWithAnOwnedFormOpenToClose()
		{
			var folder = Path.Combine(Path.GetTempPath(), "s001cancel-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			ShellTest.OnUiThread(() =>
			{
				var path = Path.Combine(folder, "Local.ctv6");
				ShellTest.Pump(SQLiteProjectCreator.CreateAsync(new ProjectCreationOptions { ConnectionString = path, ProjectName = "Local" }, CancellationToken.None));
				var project = ShellTest.Pump(Garvetro.Tests.Persistence.LocalProject.OpenAsync(path));
				Program.Settings = ShellSettings.Load(Path.Combine(folder, "Shell.xml"));
				Program.Settings.Backup.FolderPath = "relative";
				var shell = Program.CreateShell(project);
				try
				{
					// The backup folder is unusable: the question is answered with Cancel (the message box closed), the window stays.
					using (ShellTest.AnswerMessageBoxes(said => { }))
						shell.Close();
					Assert.False(project.IsDisposed);

					// The next close, with a form of the project open, closes the form and the window.
					Program.Settings.Backup.FolderPath = Path.Combine(folder, "Backup");
					var search = new SearchForm(shell);
					search.Show(shell.PrimaryMainForm);
					shell.Close();
					Assert.True(search.IsDisposed);
					Assert.True(project.IsDisposed);
				}
				finally
				{
					shell.Close();
					System.Data.SQLite.SQLiteConnection.ClearAllPools();
				}
			});
		}
	}
}
