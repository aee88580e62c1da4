/*
 * Creates a SQL Server database and runs the generated setup scripts on it. For non-Azure targets
 * it first connects without a catalog and creates the database unless IsDatabaseCreated is set. It
 * then turns auto_close off and snapshot isolation on; Azure targets skip this whole step. Next it
 * connects to the named database and runs the core creation script, split into batches by
 * SqlServerProjectCreator.GORegex. Last, it installs full-text search when the server supports it
 * and the catalog does not exist yet.
 */
using System;
using System.ComponentModel;
using System.Data.Common;
using System.Data.SqlClient;
using System.Threading;
using System.Threading.Tasks;
using ZenlaNia.ApplicationInsights;
using ZenlaNia.Garvetro.Persistence.SqlScripts.SQL_Server;

namespace ZenlaNia.Garvetro.Persistence
{
	[EditorBrowsable( EditorBrowsableState.Never )]
	public class SqlServerDatabaseCreator
	{
		#region Constructors

		public SqlServerDatabaseCreator( string connectionString, string databaseName )
		{
			ConnectionString = connectionString;
			DatabaseName = databaseName;
		}

		#endregion

		#region Properties

		public string ConnectionString { get; private set; }

		public string DatabaseName { get; private set; }

		public SqlServerSyntaxVersion SyntaxVersion { get; set; }

		public bool IsDatabaseCreated { get; set; }
		#endregion

		#region Methods

		public Task CreateAsync()
		{
			return CreateAsync( CancellationToken.None );
		}

		public async Task CreateAsync( CancellationToken cancellationToken )
		{
			// One builder serves both connections: the catalog is cleared for the server-level
			// commands, then set to DatabaseName for the script run.
			var builder = new SqlCSBuilder( ConnectionString );

			if ( SyntaxVersion != SqlServerSyntaxVersion.Azure )
			{
				builder.InitialCatalog = string.Empty;

				using ( var connection = await SasSqlConnection.CreateAndOpenAsync( builder.ToString( passwordHandling: PasswordHandling.Plaintext ), cancellationToken ) )
				{
					using ( var command = connection.CreateCommand() )
					{
						if ( !IsDatabaseCreated )
						{
							command.CommandText = $"create database {DatabaseName.QuoteName()}";
							await command.ExecuteNonQueryAsync( cancellationToken );
						}

						// These two settings are applied even when IsDatabaseCreated is true.
						command.CommandText = $"alter database {DatabaseName.QuoteName()} set auto_close off";
						await command.ExecuteNonQueryAsync( cancellationToken );
						command.CommandText = $"alter database {DatabaseName.QuoteName()} set allow_snapshot_isolation on";
						await command.ExecuteNonQueryAsync( cancellationToken );
					}
				}
			}
			
			builder.InitialCatalog = DatabaseName;

			Telemetry.TrackTrace("SqlServerDatabaseCreator.CreateAsync()", SeverityLevel.Verbose, ("SyntaxVersion", SyntaxVersion));
			var coreStatement = new CreateSqlServerDatabase(SyntaxVersion, "Garvetro6").TransformText();

			using (var connection = await SasSqlConnection.CreateAndOpenAsync(builder.ToString(passwordHandling: PasswordHandling.Plaintext),cancellationToken))
			{
				using (var command = connection.CreateCommand())
				{
					// Blank pieces between separators are skipped; each remaining batch runs as
					// its own command on the same connection.
					foreach (var statement in SqlServerProjectCreator.GORegex.Split(coreStatement))
					{
						if (!string.IsNullOrWhiteSpace(statement))
						{
							command.CommandText = statement;
							await command.ExecuteNonQueryAsync(cancellationToken);
						}
					}
				}

				await SetupFullTextSearchAsync(connection, cancellationToken);
			}
		}

		/// <summary>
		/// Synchronous version of SetupFullTextSearchAsync with the same steps. It returns early
		/// when serverproperty('IsFullTextInstalled') is not 1 or when GarvetroFullTextCatalog
		/// already exists; otherwise it runs the setup script batch by batch.
		/// </summary>
		public static void SetupFullTextSearch( DbConnection connection )
		{
			using (var command = connection.CreateCommand())
			{
				command.CommandText = "select serverproperty('IsFullTextInstalled')";

				if (Convert.ToInt32(command.ExecuteScalar()) != 1)
				{
					return;
				}

				command.CommandText = "select count(*) from sys.fulltext_catalogs where name = 'GarvetroFullTextCatalog'";

				if (Convert.ToInt32(command.ExecuteScalar()) != 0)
				{
					return;
				}

				var fullTextStatement = new SetupSqlServerDatabaseFullTextSearch().TransformText();

				foreach (var statement in SqlServerProjectCreator.GORegex.Split(fullTextStatement))
				{
					if (!string.IsNullOrWhiteSpace(statement))
					{
						command.CommandText = statement;
						command.ExecuteNonQuery();
					}
				}
			}
		}

		/// <summary>
		/// Because an existing catalog ends the method early, calling it again on a database
		/// already set up runs no statements.
		/// </summary>
		public static async Task SetupFullTextSearchAsync( DbConnection connection, CancellationToken cancellationToken )
		{
			using (var command = connection.CreateCommand())
			{
				command.CommandText = "select serverproperty('IsFullTextInstalled')";

				if (Convert.ToInt32(await command.ExecuteScalarAsync(cancellationToken)) != 1)
				{
					return;
				}

				command.CommandText = "select count(*) from sys.fulltext_catalogs where name = 'GarvetroFullTextCatalog'";

				if (Convert.ToInt32(await command.ExecuteScalarAsync(cancellationToken)) != 0)
				{
					return;
				}

				var fullTextStatement = new SetupSqlServerDatabaseFullTextSearch().TransformText();

				foreach (var statement in SqlServerProjectCreator.GORegex.Split(fullTextStatement))
				{
					if (!string.IsNullOrWhiteSpace(statement))
					{
						command.CommandText = statement;
						await command.ExecuteNonQueryAsync(cancellationToken);
					}
				}
			}
		}

		#endregion
	}
}
