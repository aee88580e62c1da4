using System;
using System.Data.Common;
using System.Threading;
using System.Threading.Tasks;

namespace ZenlaNia.Garvetro.Persistence
{
	/// <summary>The database version and service release that a SQL Server project's schema was created or last converted with (its DBVersion row).</summary>
	internal class SqlServerProjectVersion
	{
		public SqlServerProjectVersion(DbCommand command, string schema)
		{
			command.CommandText = PersistenceManager.ReplaceSchema("SELECT [Version], [ServiceRelease] FROM [Schema].[DBVersion] WHERE [DummyPK] = 0", schema);
			using (var reader = command.ExecuteReader())
			{
				if (!reader.Read()) throw new InvalidOperationException($"The project {schema} has no version row.");
				Version = new Version(Convert.ToString(reader.GetValue(0)));
				ServiceRelease = reader.IsDBNull(1) ? 0 : Convert.ToInt32(reader.GetValue(1));
			}
		}

		public Version Version { get; }

		public int ServiceRelease { get; }
	}

	/// <summary>
	/// Brings a SQL Server project of an older version up to the engine's. No SQL Server conversion
	/// script is part of this version (its SQL Server service release is 0), so an older project is
	/// refused with a message that names both versions.
	/// </summary>
	internal class SqlServerProjectConverter
	{
		readonly DbCommand _command;
		readonly string _schema;

		public SqlServerProjectConverter(DbCommand command, string schema)
		{
			_command = command;
			_schema = schema;
		}

		public Task ConvertAsync(CancellationToken cancellationToken, IProgress<int> progressHandler)
		{
			var version = new SqlServerProjectVersion(_command, _schema);
			throw new NotSupportedException($"The project {_schema} has database version {version.Version} (service release {version.ServiceRelease}); no SQL Server conversion script to {GarvetroEngine.DBVersion} (service release {GarvetroEngine.SqlServerServiceRelease}) is available.");
		}
	}
}
