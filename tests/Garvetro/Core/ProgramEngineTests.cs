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
	public class ProgramEngineTests
	{
		[Fact]
		public void ProgramStartsTheDesktopEngineOpensALocalProjectIntoItsWindowAndStopsTheEngine()
		{
			// A new folder under the temp path for each run, so the engine's user data folder
			// below it holds only this run's files.
			var root = Path.Combine(Path.GetTempPath(), "s001engine-" + Guid.NewGuid().ToString("N"));
			ShellTest.OnUiThread(() =>
			{
				using (ShellTest.StartProgram(root))
				{
					var engine = Program.Engine;
					Assert.Equal(GarvetroEngineType.Desktop, engine.EngineType);
					Assert.Equal(Path.Combine(root, "Garvetro 6"), engine.DesktopEngineConfiguration.UserDataFolder);
					Assert.NotNull(engine.Settings.General);

					var path = Path.Combine(root, "Thesis.ctv6");
					ShellTest.Pump(SQLiteProjectCreator.CreateAsync(new ProjectCreationOptions { ConnectionString = path, ProjectName = "Thesis" }, CancellationToken.None));
					Program.OpenProject(null, path);
					// The project opens asynchronously, so the message loop is pumped until its
					// shell is registered.
					ShellTest.PumpUntil(() => Program.ProjectShells.Count > 0);
					var shell = Assert.Single(Program.ProjectShells);
					Assert.Contains(shell.Project, engine.Projects);
					Assert.StartsWith("Thesis", shell.PrimaryMainForm.Text);

					// Closing its window closes the project in the engine (and backs it up, as a local project).
					Program.Settings.Backup.FolderPath = Path.Combine(root, "Backup");
					// With this set, closing the last shell shows the start form instead of ending
					// the program, so it is closed by hand just after.
					Program.ShowStartFormAfterLastProjectShellQuit = true;
					shell.Close();
					Assert.Empty(engine.Projects);
					Program.StartForm?.Close();

					// Stopping clears Program.Engine and disposes the engine the test still holds.
					Program.StopEngine();
					Assert.Null(Program.Engine);
					Assert.True(engine.IsDisposed);
				}
			});
		}
	}
}
