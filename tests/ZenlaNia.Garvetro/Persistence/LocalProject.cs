using System;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Persistence;

namespace Garvetro.Tests.Persistence
{
	static class LocalProject
	{
		/// <summary>
		/// A local project opened as ProjectCollection opens it: with its configuration, loaded by
		/// PersistenceManager.LoadAsync (DesktopProjectLoader). A connection string, if given, takes the file's place.
		/// </summary>
		public static async Task<Project> OpenAsync(string path, string connectionString = null)
		{
			var engine = GarvetroEngine.CreateVolatileEngine();
			var project = new Project(engine, new DesktopProjectConfiguration(engine, path));
			if (connectionString != null) project.PersistenceManager.SetDatabase(DatabaseType.Sqlite, connectionString);
			await project.PersistenceManager.LoadAsync(null, CancellationToken.None);
			return project;
		}
	}

	/// <summary>The tests of a local project file of their own: created by the program's creator, deleted after each test.</summary>
	public abstract class LocalProjectFile : IDisposable
	{
		protected readonly string _path = Path.Combine(Path.GetTempPath(), "Garvetro " + Guid.NewGuid().ToString("N") + ".ctv6");

		public void Dispose()
		{
			SQLiteConnection.ClearAllPools();
			if (File.Exists(_path)) File.Delete(_path);
		}

		protected Task CreateAsync() => SQLiteProjectCreator.CreateAsync(new ProjectCreationOptions { ConnectionString = _path, ProjectName = "Test" }, CancellationToken.None);

		protected Task<Project> OpenAsync(string connectionString = null) => LocalProject.OpenAsync(_path, connectionString);

		/// <summary>Runs the SQL on the file, as text.</summary>
		protected string Sql(string sql)
		{
			using (var connection = SasSQLiteConnection.CreateAndOpen(_path))
			using (var command = connection.CreateCommand())
			{
				command.CommandText = sql;
				return Convert.ToString(command.ExecuteScalar());
			}
		}
	}
}
