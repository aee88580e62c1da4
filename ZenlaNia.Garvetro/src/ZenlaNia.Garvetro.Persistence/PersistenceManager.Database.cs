using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SQLite;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Transactions;
using ZenlaNia.ApplicationInsights;
using DatabaseType = System.Data.DatabaseType;

namespace ZenlaNia.Garvetro.Persistence
{
	/// <summary>
	/// The database side of the persistence manager: which database holds the project, its
	/// connections, loading the project from it and saving the tracked changes into it.
	/// </summary>
	public partial class PersistenceManager
	{
		#region Properties

		DatabaseType _databaseType;
		string _connectionString;
		string _schema;

		/// <summary>The engine of the project's database; Unknown for a project kept in memory only.</summary>
		public DatabaseType DatabaseType
		{
			get
			{
				EnsureDatabase();
				return _databaseType;
			}
		}

		/// <summary>The project file (SQLite) or the connection string with schema (SQL Server).</summary>
		public string ConnectionString
		{
			get
			{
				EnsureDatabase();
				return _connectionString;
			}
		}

		/// <summary>The project's schema on a SQL Server; null for SQLite.</summary>
		public string Schema
		{
			get
			{
				EnsureDatabase();
				return _schema;
			}
		}

		/// <summary>The number of the last change set that this project has loaded or saved.</summary>
		public long Changeset { get; internal set; }

		#endregion

		#region Methods

		/// <summary>
		/// Binds the project to its database. Called with the project's configuration when the
		/// project is opened or created.
		/// </summary>
		internal void SetDatabase(DatabaseType databaseType, string connectionString)
		{
			_databaseType = databaseType;
			_connectionString = connectionString;
			_schema = databaseType == DatabaseType.SqlServer ? new SqlCSBuilder(connectionString).Schema : null;
		}

		/// <summary>A project opened with a configuration takes its database from there (PersistenceManager.Configuration.cs).</summary>
		partial void GetConfiguredDatabase(ref DatabaseType databaseType, ref string connectionString);

		void EnsureDatabase()
		{
			if (_databaseType != DatabaseType.Unknown) return;

			var databaseType = DatabaseType.Unknown;
			string connectionString = null;
			GetConfiguredDatabase(ref databaseType, ref connectionString);
			if (databaseType != DatabaseType.Unknown) SetDatabase(databaseType, connectionString);
		}

		/// <summary>
		/// Puts the schema in place of the "[Schema]" placeholder. SQLite has no schemas: there
		/// "[Schema]." is dropped.
		/// </summary>
		public static string ReplaceSchema(string sql, string schema)
		{
			if (sql == null) return null;
			return string.IsNullOrEmpty(schema)
				? sql.Replace("[Schema].", string.Empty)
				: sql.Replace("[Schema]", schema.QuoteName());
		}

		public string ReplaceSchema(string sql) => ReplaceSchema(sql, Schema);

		public DbConnection CreateAndOpenConnection()
		{
			switch (DatabaseType)
			{
				case DatabaseType.Sqlite: return SasSQLiteConnection.CreateAndOpen(ConnectionString);
				case DatabaseType.SqlServer: return SasSqlConnection.CreateAndOpen(ConnectionString);
				default: throw new ProjectTypeNotImplementedException();
			}
		}

		public async Task<DbConnection> CreateAndOpenConnectionAsync(CancellationToken cancellationToken)
		{
			switch (DatabaseType)
			{
				case DatabaseType.Sqlite: return await SasSQLiteConnection.CreateAndOpenAsync(ConnectionString, cancellationToken);
				case DatabaseType.SqlServer: return await SasSqlConnection.CreateAndOpenAsync(ConnectionString, cancellationToken);
				default: throw new ProjectTypeNotImplementedException();
			}
		}

		/// <summary>
		/// Loads the project's entities and settings from its database through the
		/// <see cref="DesktopProjectLoader"/> (one transaction, with the change-set number that they
		/// belong to). A project kept in memory has nothing to load.
		/// </summary>
		public async Task LoadAsync(IProgress<PercentageAndTextProgressInfo> progress, CancellationToken cancellationToken)
		{
			if (DatabaseType == DatabaseType.Unknown) return;

			await new DesktopProjectLoader(Project).LoadAsync(progress, cancellationToken);
			AcceptChanges();
			Telemetry.TrackTrace("Project loaded", SeverityLevel.Verbose, ("Changeset", Changeset));
		}

		/// <summary>
		/// Writes the added, changed and deleted entities into the project's database in one
		/// transaction and records them as the next change set. Throws
		/// <see cref="ChangesetMismatchException"/> when another writer saved since this project
		/// was loaded or last saved; nothing is written then.
		/// </summary>
		public async Task SaveAsync(CancellationToken cancellationToken)
		{
			if (DatabaseType == DatabaseType.Unknown) return;

			List<KeyValuePair<GarvetroEntity, Breeze.ContextProvider.EntityState>> changes;
			Dictionary<GarvetroEntity, List<string>> modifiedProperties;
			lock (_entityStatesLock)
			{
				changes = ChangeMap.Select(pair => new KeyValuePair<GarvetroEntity, Breeze.ContextProvider.EntityState>((GarvetroEntity)pair.Key, pair.Value.EntityState)).ToList();
				modifiedProperties = ChangeMap.Where(pair => pair.Value.OriginalValuesMap.Count != 0).ToDictionary(pair => (GarvetroEntity)pair.Key, pair => pair.Value.OriginalValuesMap.Keys.ToList());
			}
			if (changes.Count == 0) return;

			using (var transactionScope = SasTransaction.CreateTransactionScope(DatabaseType, TransactionScopeOption.Required, IsolationLevel.Serializable))
			using (var connection = await CreateAndOpenConnectionAsync(cancellationToken))
			{
				var databaseChangeset = await ChangesetManager.GetDatabaseChangesetAsync(DatabaseType, connection, Schema, cancellationToken);
				if (databaseChangeset > Changeset)
				{
					Telemetry.TrackTrace("Changeset mismatch", SeverityLevel.Warning, ("Local", Changeset), ("Database", databaseChangeset));
					throw new ChangesetMismatchException();
				}

				var number = Changeset + 1;
				await new DesktopDatabaseSaver(Project, connection).SaveAsync(changes, modifiedProperties, number, cancellationToken);

				transactionScope.Complete();
				Changeset = number;
			}

			lock (_entityStatesLock)
			{
				foreach (var change in changes)
				{
					if (ChangeMap.TryGetValue(change.Key, out var entityChange) && entityChange.EntityState == change.Value)
						ChangeMap.Remove(change.Key);
				}
			}
		}

		#endregion
	}
}
