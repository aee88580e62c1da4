using System;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Persistence;
using ZenlaNia.Garvetro.Shell;

namespace Garvetro.Tests.Shell
{
	[Collection("WinForms")]
	public class ProjectShellCloseTests
	{
		[Fact]
		public void ClosingTheProjectWindowSavesTheChangesClosesTheProjectsFormsAndBacksTheProjectUp()
		{
			var folder = Path.Combine(Path.GetTempPath(), "s001close-" + Guid.NewGuid().ToString("N"));
			var path = Path.Combine(folder, "Local.ctv6");
			Directory.CreateDirectory(Path.Combine(folder, "Backup"));
			Program.Settings = ShellSettings.Load(Path.Combine(folder, "Shell.xml"));
			Program.Settings.Backup.FolderPath = Path.Combine(folder, "Backup");
			ShellTest.OnUiThread(() =>
			{
				ShellTest.Pump(SQLiteProjectCreator.CreateAsync(new ProjectCreationOptions { ConnectionString = path, ProjectName = "Local" }, CancellationToken.None));
				var project = ShellTest.Pump(Garvetro.Tests.Persistence.LocalProject.OpenAsync(path));
				var shell = Program.CreateShell(project);
				try
				{
					var dialog = new QuitGarvetroDialog(shell.PrimaryMainForm);
					dialog.Show(shell.PrimaryMainForm);
					project.References.Add(new Reference(project, ReferenceType.Book) { Title = "Der Zauberberg" });

					Program.ShowStartFormAfterLastProjectShellQuit = true;
					shell.Close();
					ShellTest.PumpUntil(() => project.IsDisposed);

					Assert.True(dialog.IsDisposed);
					Assert.Empty(Program.ProjectShells);
					Assert.Single(Directory.GetFiles(Path.Combine(folder, "Backup", "Local"), "*.zip"));
					using (var reopened = ShellTest.Pump(Garvetro.Tests.Persistence.LocalProject.OpenAsync(path)))
						Assert.Equal("Der Zauberberg", reopened.References.Single().Title);
				}
				finally
				{
					foreach (var open in Program.ProjectShells.ToArray()) open.Close();
					Program.ShowStartFormAfterLastProjectShellQuit = false;
					Program.StartForm?.Close();
					System.Data.SQLite.SQLiteConnection.ClearAllPools();
				}
			});
		}
	}
}
