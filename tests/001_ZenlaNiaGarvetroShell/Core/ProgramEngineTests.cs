using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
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
			var root = Path.Combine(Path.GetTempPath(), "s001engine-" + Guid.NewGuid().ToString("N"));
			var variables = new[] { "XDG_CONFIG_HOME", "XDG_DATA_HOME" };
			var saved = variables.Select(System.Environment.GetEnvironmentVariable).ToArray();
			foreach (var variable in variables) System.Environment.SetEnvironmentVariable(variable, Path.Combine(root, variable));
			try
			{
				// The user's data folder as an earlier start left it (the start-up settings name it).
				new GarvetroDesktopEngineConfiguration(GarvetroEngineType.Desktop, Path.Combine(root, "Garvetro 6"), null).Save();

				Assert.Null(Program.StartEngine());
				var engine = Program.Engine;
				Assert.Equal(GarvetroEngineType.Desktop, engine.EngineType);
				Assert.Equal(Path.Combine(root, "Garvetro 6"), engine.DesktopEngineConfiguration.UserDataFolder);
				Assert.NotNull(engine.Settings.General);

				Program.Settings = ShellSettings.Load(Path.Combine(root, "Shell.xml"));
				var path = Path.Combine(root, "Thesis.ctv6");
				Task.Run(() => SQLiteProjectCreator.CreateAsync(new ProjectCreationOptions { ConnectionString = path, ProjectName = "Thesis" }, CancellationToken.None)).Wait();
				Program.OpenProject(null, path);
				var timeout = DateTime.Now.AddSeconds(60);
				while (Program.ProjectShells.Count == 0 && DateTime.Now < timeout)
				{
					Application.DoEvents();
					Thread.Sleep(5);
				}
				var shell = Assert.Single(Program.ProjectShells);
				Assert.Contains(shell.Project, engine.Projects);
				Assert.StartsWith("Thesis", shell.PrimaryMainForm.Text);

				// Closing its window closes the project in the engine.
				Program.ShowStartFormAfterLastProjectShellQuit = true;
				shell.Close();
				Assert.Empty(engine.Projects);
				Program.StartForm?.Close();

				Program.StopEngine();
				Assert.Null(Program.Engine);
				Assert.True(engine.IsDisposed);
			}
			finally
			{
				foreach (var shell in Program.ProjectShells.ToArray()) shell.Close();
				Program.StopEngine();
				System.Data.SQLite.SQLiteConnection.ClearAllPools();
				for (var i = 0; i < variables.Length; i++) System.Environment.SetEnvironmentVariable(variables[i], saved[i]);
			}
		}
	}
}
