using System;
using System.IO;
using System.Linq;
using Xunit;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Shell;

namespace Garvetro.Tests.Shell
{
	[Collection("WinForms")]
	public class ProgramEngineTests
	{
		[Fact]
		public void ProgramStartsTheDesktopEngineInTheUsersFoldersAndStopsIt()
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

				Program.StopEngine();
				Assert.Null(Program.Engine);
				Assert.True(engine.IsDisposed);
			}
			finally
			{
				Program.StopEngine();
				for (var i = 0; i < variables.Length; i++) System.Environment.SetEnvironmentVariable(variables[i], saved[i]);
			}
		}
	}
}
