using System;
using System.Data.SQLite;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using ZenlaNia.Garvetro;

namespace Garvetro.Tests.DataExchange
{
	/// <summary>A desktop engine in a folder of its own, as the program starts it, with one local project open.</summary>
	sealed class EngineProject : IDisposable
	{
		readonly string _root = Path.Combine(Path.GetTempPath(), "dx-" + Guid.NewGuid().ToString("N"));

		public GarvetroEngine Engine { get; private set; }
		public Project Project { get; private set; }
		public string MappingsFolder => Engine.DesktopEngineConfiguration.GetFolderPath(GarvetroFolder.Mappings);

		public static async Task<EngineProject> StartAsync(Action<string> beforeStart = null)
		{
			var result = new EngineProject();
			var configuration = new GarvetroDesktopEngineConfiguration(GarvetroEngineType.Desktop, Path.Combine(result._root, "Garvetro 6"), null);
			beforeStart?.Invoke(configuration.GetFolderPath(GarvetroFolder.Mappings));
			result.Engine = await GarvetroEngine.CreateDesktopEngineAsync(configuration, CancellationToken.None);
			var file = result.Engine.Projects.CreateProjectFolders(new DirectoryInfo(configuration.GetFolderPath(GarvetroFolder.DefaultProjectFolder)), "Test");
			result.Project = await result.Engine.Projects.AddAsync(new ProjectCreationOptions { ProjectType = ProjectType.DesktopSQLite, ConnectionString = file, ProjectName = "Test" });
			return result;
		}

		public void Dispose()
		{
			Engine?.Dispose();
			SQLiteConnection.ClearAllPools();
			try { Directory.Delete(_root, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
		}
	}
}
