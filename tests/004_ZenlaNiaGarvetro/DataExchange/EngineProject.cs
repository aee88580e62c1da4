using System;
using System.Data.SQLite;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using ZenlaNia.Garvetro;

namespace Garvetro.Tests.DataExchange
{
	/// <summary>
	/// A desktop engine in a folder of its own, as the program starts it, with one local project open. The user's
	/// local application data (where the engine keeps its settings cache and transformers) is a folder of the test's.
	/// </summary>
	sealed class EngineProject : IDisposable
	{
		readonly string _root = Path.Combine(Path.GetTempPath(), "dx-" + Guid.NewGuid().ToString("N"));
		readonly string _dataHome = System.Environment.GetEnvironmentVariable("XDG_DATA_HOME");

		public GarvetroEngine Engine { get; private set; }
		public Project Project { get; private set; }
		public string MappingsFolder => Engine.DesktopEngineConfiguration.GetFolderPath(GarvetroFolder.Mappings);

		public static async Task<EngineProject> StartAsync(Action<string> beforeStart = null)
		{
			var result = new EngineProject();
			System.Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(result._root, "local"));
			var configuration = new GarvetroDesktopEngineConfiguration(GarvetroEngineType.Desktop, Path.Combine(result._root, "Garvetro 6"), null);
			beforeStart?.Invoke(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "ZenlaNia Software", "Garvetro 6", GarvetroDesktopEngineConfiguration.SettingsFolderName, "Mappings"));
			result.Engine = await GarvetroEngine.CreateDesktopEngineAsync(configuration, CancellationToken.None);
			var file = result.Engine.Projects.CreateProjectFolders(new DirectoryInfo(configuration.GetFolderPath(GarvetroFolder.DefaultProjectFolder)), "Test");
			result.Project = await result.Engine.Projects.AddAsync(new ProjectCreationOptions { ProjectType = ProjectType.DesktopSQLite, ConnectionString = file, ProjectName = "Test" });
			return result;
		}

		public void Dispose()
		{
			Engine?.Dispose();
			SQLiteConnection.ClearAllPools();
			System.Environment.SetEnvironmentVariable("XDG_DATA_HOME", _dataHome);
			try { Directory.Delete(_root, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
		}
	}
}
