using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using Xunit;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Settings;

namespace Garvetro.Tests.Engine
{
	/// <summary>
	/// xUnit runs the tests of one collection one after another, never at the same time.
	/// </summary>
	[Collection(nameof(SQLiteAlone))]
	public class EngineTests
	{
		[Fact]
		public async Task EngineSettingsAreWrittenReadBackAndReset()
		{
			var folder = Path.Combine(Path.GetTempPath(), "settings-" + Guid.NewGuid().ToString("N"));
			var engine = GarvetroEngine.CreateVolatileEngine();
			// Each call builds new settings over the same file, so values are read back from disk
			// and not from memory.
			GarvetroEngineSettings Open() => new GarvetroEngineSettings(engine, null,
				new GarvetroSettingsProvider(new XmlSettingsStore(Path.Combine(folder, GarvetroEngineSettings.FileName), IdentityType.Windows), GarvetroSettingsType.Engine));
			try
			{
				var settings = Open();
				settings.General.Initials = "TM";
				settings.General.AllowCache = false;
				await settings.SaveAsync();

				var reread = Open();
				await reread.LoadAsync();
				Assert.Equal("TM", reread.General.Initials);
				Assert.False(reread.General.AllowCache);

				// Reset restores the defaults: no initials, and caching allowed.
				await reread.ResetAsync();
				var reset = Open();
				await reset.LoadAsync();
				Assert.True(string.IsNullOrEmpty(reset.General.Initials));
				Assert.True(reset.General.AllowCache);
			}
			finally
			{
				engine.Dispose();
				try { Directory.Delete(folder, true); } catch (IOException) { }
			}
		}

		[Fact]
		public async Task EngineSettingsAreReadAsTheirDefaultsWhenNoStoreCanBeRead()
		{
			// No settings file yet, and the cloud store is at a port of this machine that nothing listens on.
			var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
			// Port 0 lets the system choose a free port; stopping the listener leaves nothing
			// listening on it.
			listener.Start();
			var port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			var folder = Path.Combine(Path.GetTempPath(), "settings-" + Guid.NewGuid().ToString("N"));
			var provider = new GarvetroSettingsProvider(new XmlSettingsStore(Path.Combine(folder, GarvetroEngineSettings.FileName), IdentityType.Windows), GarvetroSettingsType.Engine)
			{
				// A store that cannot be reached must not fail the read; the settings keep their
				// defaults.
				WebStoreFactory = () => new TableStorageSettingsStore(new Uri($"http://127.0.0.1:{port}/devstoreaccount1/Settings"), "?sig=none", "user")
			};
			var general = new GeneralSettings(provider);
			try
			{
				await provider.ReadSettingsAsync(CancellationToken.None, general);
				Assert.True(general.AllowCache);
			}
			finally
			{
				try { Directory.Delete(folder, true); } catch (IOException) { }
			}
		}

		[Fact]
		public void TheMemberOfAKnownLocalProjectIsTheDesktopUser()
		{
			var engine = GarvetroEngine.CreateVolatileEngine();
			try
			{
				engine.Settings.General.UserName = "Thomas Mann";
				var contacts = new DesktopProjectContactCollection(new KnownProject(ProjectType.DesktopSQLite, "Thesis.ctv6"), engine);
				// The member's key is built from the engine's user name and the Desktop contact
				// type.
				Assert.Equal(ContactInfo.BuildKey("Thomas Mann", ContactInfoType.Desktop), contacts.GetMembers().Single().Key);
			}
			finally
			{
				engine.Dispose();
			}
		}

		[Fact]
		public void ExportedSettingsAreImportedByAnotherEngine()
		{
			var file = Path.GetTempFileName();
			try
			{
				var engine = GarvetroEngine.CreateVolatileEngine();
				engine.Settings.DataExchange.OpenUrl = new ZenlaNia.Garvetro.DataExchange.OpenUrl { Url = "https://resolver.example.org/openurl" };
				engine.Settings.DataExchange.EZProxyUrl = "https://proxy.example.org/login?url=";
				// Exporting with the OpenUrl option writes the EZProxy address as well, as the
				// import check below shows.
				Assert.True(engine.Settings.Export(new SettingsImportExportOptions { OpenUrl = true }, file));

				var other = GarvetroEngine.CreateVolatileEngine();
				var document = new System.Xml.XmlDocument();
				document.Load(file);
				Assert.True(other.Settings.Import(new SettingsImportExportOptions { OpenUrl = true }, document));
				Assert.Equal("https://resolver.example.org/openurl", other.Settings.DataExchange.OpenUrl.Url);
				Assert.Equal("https://proxy.example.org/login?url=", other.Settings.DataExchange.EZProxyUrl);
				// A volatile engine takes no DB server.
				Assert.Throws<InvalidOperationException>(() => other.SqlServerInfo = null);
			}
			finally
			{
				File.Delete(file);
			}
		}

		[Fact]
		public async Task CreatingADbServerProjectWithNoServerReportsTheConnectionError()
		{
			// No SQL Server runs here: the address is a port of this machine that nothing listens on.
			var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
			listener.Start();
			var port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();

			using (var temp = await EngineProject.StartAsync())
			{
				// Connect Timeout=2 ends the failed attempt after two seconds.
				var options = new ProjectCreationOptions { ProjectType = ProjectType.DesktopSqlServer, ProjectName = "Thesis", ConnectionString = $"Data Source=127.0.0.1,{port};Initial Catalog=Garvetro;User ID=sa;Password=secret;Connect Timeout=2;Schema=Thesis" };
				var error = await Assert.ThrowsAnyAsync<Exception>(() => temp.Engine.Projects.AddAsync(options));
				// SqlClient's network error 40: no connection could be opened to the server.
				Assert.IsType<System.Data.SqlClient.SqlException>(error);
				Assert.Contains("error: 40", error.Message);
			}
		}

		[Fact]
		public async Task ShellExaminesALocalProjectFileBeforeOpeningIt()
		{
			var path = Path.Combine(Path.GetTempPath(), "Garvetro " + Guid.NewGuid().ToString("N") + ".ctv6");
			var damaged = path + ".damaged.ctv6";
			try
			{
				await ZenlaNia.Garvetro.Persistence.SQLiteProjectCreator.CreateAsync(new ProjectCreationOptions { ConnectionString = path, ProjectName = "Test" }, CancellationToken.None);
				// 8192 "x" characters are not a SQLite file, so the examination must fail.
				File.WriteAllText(damaged, new string('x', 8192));
				var engine = GarvetroEngine.CreateVolatileEngine();

				var good = new DesktopProjectConfiguration(engine, path);
				Assert.Equal(ProjectType.DesktopSQLite, good.ProjectType);
				Assert.True(good.SQLiteProjectInfo.Success);
				Assert.Equal(ProjectDbPermission.Write, good.Permissions.DbPermission);
				// Ready to open only once the licence allows it (LicenseManager sets the licence permission).
				Assert.Equal(good.Permissions.PermissionResolved != ProjectPermissionResolved.None, good.IsReadyToOpen);

				var bad = new DesktopProjectConfiguration(engine, damaged);
				Assert.False(bad.IsReadyToOpen);
				Assert.False(string.IsNullOrEmpty(bad.ErrorMessage));
			}
			finally
			{
				// Pooled SQLite connections can keep the files open; the delete calls below need
				// them closed.
				System.Data.SQLite.SQLiteConnection.ClearAllPools();
				File.Delete(path);
				File.Delete(damaged);
			}
		}

		[Fact]
		public void OfflineModeClosesTheCloudChannelOnceAndReopensIt()
		{
			GarvetroEngine.ActivateOfflineMode();
			// A second activation changes nothing; the channel is closed only once.
			GarvetroEngine.ActivateOfflineMode();
			Assert.True(GarvetroEngine.IsOfflineModeActive);
			Assert.False(GarvetroEngine.AblyClient.IsOpen);

			GarvetroEngine.DeactivateOfflineMode();
			Assert.False(GarvetroEngine.IsOfflineModeActive);
			Assert.True(GarvetroEngine.AblyClient.IsOpen);
		}

		[Fact]
		public async Task DesktopEngineStartsFromTheStartupPathsItSaved()
		{
			var root = Path.Combine(Path.GetTempPath(), "engine-" + Guid.NewGuid().ToString("N"));
			var config = System.Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
			// The variable is process-wide. It sends StartupSettings6.xml under the temp root and
			// is restored in the finally block.
			System.Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(root, "config"));
			try
			{
				var userData = Path.Combine(root, "data", "Garvetro 6");
				var first = new GarvetroDesktopEngineConfiguration(GarvetroEngineType.Desktop, userData, null);
				Assert.True(first.IsFirstStart);
				Assert.Equal(UserDataFolderState.OK, first.UserDataFolderState);
				Assert.True(Directory.Exists(userData));
				// Saving lets the next configuration, built without a folder, find the same user
				// data folder.
				first.Save();
				Assert.True(File.Exists(Path.Combine(root, "config", "ZenlaNia Software", "StartupSettings6.xml")));

				var configuration = new GarvetroDesktopEngineConfiguration(GarvetroEngineType.Desktop);
				Assert.False(configuration.IsFirstStart);
				Assert.Equal(userData, configuration.UserDataFolder);
				Assert.Equal(Path.Combine(userData, "Projects"), configuration.GetFolderPath(GarvetroFolder.DefaultProjectFolder));

				var engine = await GarvetroEngine.CreateDesktopEngineAsync(configuration, CancellationToken.None);
				Assert.Equal(GarvetroEngineType.Desktop, engine.EngineType);
				Assert.Same(engine, configuration.Engine);
				Assert.NotNull(engine.CitationStyleManager);
				Assert.NotNull(engine.TransformerManager);
				// Once an engine runs on the configuration, its user data folder can no longer
				// change.
				Assert.Throws<InvalidOperationException>(() => configuration.UserDataFolder = root);

				// A new local project (no licence needed) is one of the engine's projects.
				var file = engine.Projects.CreateProjectFolders(new DirectoryInfo(configuration.GetFolderPath(GarvetroFolder.DefaultProjectFolder)), "Test");
				var project = await engine.Projects.AddAsync(new ProjectCreationOptions { ProjectType = ProjectType.DesktopSQLite, ConnectionString = file, ProjectName = "Test" });
				Assert.Same(engine, project.Engine);
				Assert.Contains(project, engine.Projects);
				string deleted = null;
				engine.CloudProjectDeleted += (s, key) => deleted = key;
				// The callback runs before this call returns, so the key can be checked on the
				// next line. The callbacks are static and are cleared in the finally block.
				GenericSignalRCallbackFactory.ExecuteCallbacks("ProjectDeleted", "project-1");
				Assert.Equal("project-1", deleted);
				// Disposing and clearing the pools releases the project file before its folder is
				// deleted.
				engine.Dispose();
				System.Data.SQLite.SQLiteConnection.ClearAllPools();

				Directory.Delete(userData, true);
				var lost = new GarvetroDesktopEngineConfiguration(GarvetroEngineType.Desktop);
				// With its folder gone, the saved startup path is reported as not found, and no
				// engine can start from it.
				Assert.Equal(UserDataFolderState.UserDataFolderForInstallationNotFound, lost.UserDataFolderState);
				await Assert.ThrowsAsync<InvalidOperationException>(() => GarvetroEngine.CreateDesktopEngineAsync(lost, CancellationToken.None));
				Assert.Throws<InvalidOperationException>(() => new GarvetroDesktopEngineConfiguration(GarvetroEngineType.WordAddIn, null, "wrong code"));
				Assert.Throws<InvalidOperationException>(() => new GarvetroDesktopEngineConfiguration(GarvetroEngineType.Volatile));
			}
			finally
			{
				System.Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
				GenericSignalRCallbackFactory.ClearCallbacks();
				try { Directory.Delete(root, true); } catch (IOException) { }
			}
		}
	}
}
