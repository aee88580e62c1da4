using System.Data;
using System.Threading;
using System.Threading.Tasks;
using ZenlaNia.Garvetro;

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
}
