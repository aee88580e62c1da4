using System;
using System.Data.SQLite;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using ZenlaNia.Garvetro;

namespace Garvetro.Tests
{
	/// <summary>
	/// A desktop engine started as the program starts it, with a new local project open, all in a temp folder of the test's:
	/// the user's settings and local application data (the engine's settings cache and transformers) are there too.
	/// </summary>
	sealed class EngineProject : IDisposable
	{
		static readonly string[] Variables = { "XDG_CONFIG_HOME", "XDG_DATA_HOME" };
		readonly string[] _saved = Array.ConvertAll(Variables, System.Environment.GetEnvironmentVariable);

		public string Root { get; } = Path.Combine(Path.GetTempPath(), "engine-" + Guid.NewGuid().ToString("N"));
		public string UserDataFolder => Path.Combine(Root, "Garvetro 6");
		public GarvetroEngine Engine { get; private set; }
		public Project Project { get; private set; }
		public string MappingsFolder => Engine.DesktopEngineConfiguration.GetFolderPath(GarvetroFolder.Mappings);

		/// <summary>Starts the engine; <paramref name="beforeStart"/> is given the folder that the engine reads its transformers from.</summary>
		public static async Task<EngineProject> StartAsync(Action<string> beforeStart = null)
		{
			var result = new EngineProject();
			System.Environment.SetEnvironmentVariable(Variables[0], Path.Combine(result.Root, "config"));
			System.Environment.SetEnvironmentVariable(Variables[1], Path.Combine(result.Root, "local"));
			var configuration = new GarvetroDesktopEngineConfiguration(GarvetroEngineType.Desktop, result.UserDataFolder, null);
			beforeStart?.Invoke(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "ZenlaNia Software", "Garvetro 6", GarvetroDesktopEngineConfiguration.SettingsFolderName, "Mappings"));
			result.Engine = await GarvetroEngine.CreateDesktopEngineAsync(configuration, CancellationToken.None);
			var file = result.Engine.Projects.CreateProjectFolders(new DirectoryInfo(configuration.GetFolderPath(GarvetroFolder.DefaultProjectFolder)), "Test");
			result.Project = await result.Engine.Projects.AddAsync(new ProjectCreationOptions { ProjectType = ProjectType.DesktopSQLite, ConnectionString = file, ProjectName = "Test" });
			return result;
		}

		/// <summary>For a test that is no async method: started on the thread pool (no test thread's context to come back to).</summary>
		public static EngineProject Start() => Task.Run(() => StartAsync()).GetAwaiter().GetResult();

		/// <summary>Writes a file outside the project's folders.</summary>
		public string WriteFile(string name, string text)
		{
			var path = Path.Combine(Root, "outside", name);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, text);
			return path;
		}

		public void Dispose()
		{
			Engine?.Dispose();
			SQLiteConnection.ClearAllPools();
			for (var i = 0; i < Variables.Length; i++) System.Environment.SetEnvironmentVariable(Variables[i], _saved[i]);
			try { Directory.Delete(Root, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
		}
	}
}
