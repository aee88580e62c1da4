using DatabaseType = System.Data.DatabaseType;

namespace ZenlaNia.Garvetro.Persistence
{
	public partial class PersistenceManager
	{
		/// <summary>The database of a project opened with a <see cref="DesktopProjectConfiguration"/>.</summary>
		partial void GetConfiguredDatabase(ref DatabaseType databaseType, ref string connectionString)
		{
			// Without a desktop configuration, and for any project type not listed below, both ref
			// values stay as the caller set them.
			var configuration = Project?.DesktopProjectConfiguration;
			if (configuration == null) return;

			switch (configuration.ProjectType)
			{
				case ProjectType.DesktopSQLite:
					databaseType = DatabaseType.Sqlite;
					// For SQLite the file path is the connection string. It is null when no SQLite
					// info is set.
					connectionString = configuration.SQLiteProjectInfo?.FilePath;
					break;

				case ProjectType.DesktopSqlServer:
					databaseType = DatabaseType.SqlServer;
					connectionString = configuration.SqlServerProjectInfo?.ConnectionString;
					break;
			}
		}
	}
}
