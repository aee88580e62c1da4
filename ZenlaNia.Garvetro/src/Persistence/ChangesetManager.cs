/*
 * Tracks the project's changeset counter against the database and records which entities a save
 * changed. CheckAndFixChangesetConstraintAsync reads the highest changeset number in the database
 * and stores it in DatabaseChangeset. It then compares that number with the local counter
 * (Project.PersistenceManager.Changeset) and throws ChangesetMismatchException when they disagree
 * in the checked ways. WriteChangesetConstraintAsync claims the next number by inserting it into
 * ChangesetConstraint and then advances both counters. ExecuteAsync logs one row per changed
 * entity. For SQLite it writes row by row under the next number and stores that number as the
 * local counter. For other database types it bulk-copies the rows under the current local number,
 * unchanged.
 */
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.Data.SqlClient;
using System.Threading;
using System.Threading.Tasks;
using Breeze.ContextProvider;
using ZenlaNia.Azure;
using ZenlaNia.Garvetro;
using System;
using System.Configuration;
using ZenlaNia.ApplicationInsights;
using System.Transactions;
using System.Linq;

namespace ZenlaNia.Garvetro.Persistence
{
  internal class ChangesetManager
	{
		#region Fields

		internal const long MaxChangesetDiff = 500;

		#endregion

		#region Constructors

		public ChangesetManager( Project project )
		{
			Project = project;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Database-side changeset number. CheckAndFixChangesetConstraintAsync sets it from a read,
		/// and WriteChangesetConstraintAsync sets it after a successful insert.
		/// </summary>
		public long DatabaseChangeset { get; private set; }

		public Project Project { get; }

		#endregion

		#region Methods

		/// <summary>
		/// Example: local 5 and database 7 throws at position 3. Local 8 and database 7 with
		/// DatabaseType.Unknown first inserts 8 with IsLarge = 1, then throws at position 4. Equal
		/// values, or a database value of 0, pass without a throw.
		/// </summary>
		internal async Task CheckAndFixChangesetConstraintAsync( CancellationToken cancellationToken )
		{
			var ignoreChangesetMismatch = false;

			var number = 0L;

			// RequiresNew gives the read its own transaction regardless of any ambient one.
			// ReadUncommitted, together with the nolock hint in the query, lets it see rows other
			// writers have not yet committed.
			using ( var transactionScope =
				SasTransaction.CreateTransactionScope( Project.PersistenceManager.DatabaseType,
					TransactionScopeOption.RequiresNew, System.Transactions.IsolationLevel.ReadUncommitted ) )
			{
				using ( var connection =
					await this.Project.PersistenceManager.CreateAndOpenConnectionAsync( cancellationToken ) )
				{
					var schema = Project.PersistenceManager.Schema;

					number = await GetDatabaseChangesetAsync( this.Project.PersistenceManager.DatabaseType, connection,
						schema, cancellationToken, this.Project.Key );
				}

				transactionScope.Complete();
			}

			// Set before any check, so DatabaseChangeset holds the database value even when an
			// exception follows.
			DatabaseChangeset = number;

			// The switch has only a default branch, so every database type runs the checks below.
			switch ( Project.PersistenceManager.DatabaseType )
			{
				default:
					// A database maximum above the local counter is a mismatch. Diagnostics record
					// both values before the throw.
					if (!ignoreChangesetMismatch
							&& Project.PersistenceManager.Changeset < number)
					{
						Telemetry.TrackDiagnostics(nameof(CheckAndFixChangesetConstraintAsync), ("Type", "ChangesetMismatch"), ("Position", "3"), ("Variables", $"Project.PersistenceManager.Changeset = {Project.PersistenceManager.Changeset}, number = {number}"));
						throw new ChangesetMismatchException();
					}

					// A local counter ahead of a non-empty database (0 means no rows, see
					// GetDatabaseChangesetAsync) is acted on only for DatabaseType.Unknown. The
					// local number is written with IsLarge set, then the same exception is thrown.
					if ( !ignoreChangesetMismatch
						&& number != 0
						&& Project.PersistenceManager.Changeset > number
						&& Project.PersistenceManager.DatabaseType == DatabaseType.Unknown)
					{
						// This insert uses a fresh connection opened after the earlier transaction
						// scope was disposed. The cast requires the connection to produce
						// SqlCommand instances.
						using ( var connection = await Project.PersistenceManager.CreateAndOpenConnectionAsync(cancellationToken))
						using (var command = (SqlCommand)connection.CreateCommand())
						{
							var schema = Project.PersistenceManager.Schema;

							command.CommandText = PersistenceManager.ReplaceSchema("INSERT INTO [Schema].ChangesetConstraint (Number, IsLarge) VALUES (@Number, @IsLarge);", schema);

							command.Parameters.Add("@Number", SqlDbType.BigInt)
									.Value = Project.PersistenceManager.Changeset;

							command.Parameters.Add("@IsLarge", SqlDbType.Bit)
									.Value = 1;

							await command.ExecuteNonQueryAsync(cancellationToken);
						}

						Telemetry.TrackDiagnostics(nameof(CheckAndFixChangesetConstraintAsync), ("Type", "ChangesetMismatch"), ("Position", "4"), ("Variables", $"Project.PersistenceManager.Changeset = {Project.PersistenceManager.Changeset}, number = {number}"));
						throw new ChangesetMismatchException();
					}
					
					break;
			}
		}

		/// <summary>
		///     Executes the changeset.
		/// </summary>
		public async Task ExecuteAsync( IDbProjectSaver projectSaver, CancellationToken cancellationToken )
		{
			// With an empty save map nothing is written and the local counter is not advanced.
			if ( !projectSaver.SaveMap.Any() ) return;
			switch ( this.Project.PersistenceManager.DatabaseType )
			{
				case DatabaseType.Sqlite:
					// Every row of this save shares the next number. For example, local 41 writes
					// all rows with 42, and the counter is set to 42 after the loop.
					var number = this.Project.PersistenceManager.Changeset + 1;

					using ( var cmd = (SQLiteCommand)projectSaver.Connection.CreateCommand() )
					{
						cmd.CommandText = this.Project.PersistenceManager.ReplaceSchema( "INSERT INTO [Schema].Changeset (Number, EntityName, ID, ChangeType, UpdatedFields) VALUES (@Number, @EntityName, @Id, @ChangeType, @UpdatedFields);" );
						// The parameters are created once and only their values change per entity,
						// so one command serves every row.
						cmd.Parameters.Clear();

						var numberParam = DatabaseTool.AddParameterWithValue( cmd, "@Number" );
						var entityNameParam = DatabaseTool.AddParameterWithValue( cmd, "@EntityName" );
						var idParam = DatabaseTool.AddParameterWithValue( cmd, "@Id" );
						var changeTypeParam = DatabaseTool.AddParameterWithValue( cmd, "@ChangeType" );
						var updatedFieldsParam = DatabaseTool.AddParameterWithValue( cmd, "@UpdatedFields" );

						// Only entries keyed by an IGarvetroEntity are logged.
						foreach ( var g in projectSaver.ChangesetMap.OfKeyType<IGarvetroEntity>() )
						{
							entityNameParam.Value = g.Entity.GetType().Name;
							idParam.Value = g.Entity.Id;
							numberParam.Value = number;

							switch ( g.EntityChange.EntityState )
							{
								case EntityState.Added:
								// The combined Detached|Added state is recorded as an insert as
								// well.
								case EntityState.Detached | EntityState.Added:
									changeTypeParam.Value = DbOperation.Insert;
									updatedFieldsParam.Value = DBNull.Value;
									break;

								case EntityState.Deleted:
									changeTypeParam.Value = DbOperation.Delete;
									updatedFieldsParam.Value = DBNull.Value;
									break;

								// A Modified entity without original values gets no row. Otherwise
								// UpdatedFields holds the sorted keys joined by '|'; keys Title
								// and Abstract become "Abstract|Title".
								case EntityState.Modified:
									if ( g.EntityChange.OriginalValuesMap == null ||
										 !g.EntityChange.OriginalValuesMap.Any() ) continue;
									changeTypeParam.Value = DbOperation.Update;
									updatedFieldsParam.Value =
										string.Join( "|", g.EntityChange.OriginalValuesMap.Keys.OrderBy( key => key ) );
									break;

								// Any other state writes no row for that entity.
								default:
									continue;
							}

							cmd.ExecuteNonQuery();
						}
					}

					// Reached only when every row was written; an exception in the loop leaves the
					// counter unchanged.
					this.Project.PersistenceManager.Changeset = number;
					break;

				default:
					// This branch writes under the current local number and does not increment it.
					var localChangeset = this.Project.PersistenceManager.Changeset;
					await InsertBulkAsync( projectSaver, localChangeset, cancellationToken );
					break;
			}
		}

		/// <summary>
		///     Gets the changeset at the database.
		/// </summary>
		public static async Task<long> GetDatabaseChangesetAsync( DatabaseType databaseType, DbConnection connection,
			string schema, CancellationToken cancellationToken, string projectKey = null )
		{
			// SQLite reads MAX(Number) from Changeset; other types read it from
			// ChangesetConstraint with nolock. An empty table gives DBNull, which is returned as
			// 0.
			using ( var cmd = connection.CreateCommand() )
			{
				cmd.CommandText = databaseType == DatabaseType.Sqlite
					? PersistenceManager.ReplaceSchema( "SELECT MAX(Number) FROM [Schema].Changeset;", schema )
					: PersistenceManager.ReplaceSchema( "SELECT MAX(Number) FROM [Schema].ChangesetConstraint (nolock);", schema );
				object output;
				try
				{
					// The timeout comes from the SqlCommandTimeout app setting. int.Parse throws
					// before the query runs if the setting is missing or not a number, and that
					// exception is not caught below.
					cmd.CommandTimeout = int.Parse( ConfigurationManager.AppSettings[ "SqlCommandTimeout" ] );
					output = await cmd.ExecuteScalarAsync( cancellationToken );
				}

				catch ( SqlException exception )
				{
					// SQL errors are logged with the data source, the query text and the project
					// key (or "Not provided"), then rethrown unchanged.
					Telemetry.TrackException( exception, SeverityLevel.Error, ExceptionFlow.Handled, ("DataSource", connection.DataSource),("CommandText", cmd.CommandText), ("projectKey",(string.IsNullOrEmpty(projectKey) ? "Not provided": projectKey)));
					throw;
				}
				return output == DBNull.Value
					? 0
					: Convert.ToInt64( output );
			}
		}

		/// <summary>
		/// Row-by-row SQL Server counterpart of InsertBulkAsync: one parameterized insert per
		/// logged entity, all under the given changeset number. Unlike the SQLite path, a Modified
		/// entity always gets a row. Its UpdatedFields are the distinct non-empty keys in map
		/// order.
		/// </summary>
		async Task InsertAsync( IDbProjectSaver projectSaver, long changesetNumber,
			CancellationToken cancellationToken )
		{
			using ( var cmd = (SqlCommand)projectSaver.Connection.CreateCommand() )
			{
				cmd.CommandText = Project.PersistenceManager.ReplaceSchema( "insert into [Schema].Changeset " ) +
								  "([Number], [EntityName], [ID], [ChangeType], [UpdatedFields]) values (@Number, @EntityName, @ID, @ChangeType, @UpdatedFields)";

				cmd.Parameters.Add( "@Number", SqlDbType.BigInt ).Value = changesetNumber;
				// The parameter sizes limit entity names to 100 characters and field lists to 2000
				// characters.
				var entityNameParam = cmd.Parameters.Add( "@EntityName", SqlDbType.VarChar, 100 );
				var idParam = cmd.Parameters.Add( "@ID", SqlDbType.UniqueIdentifier );
				var changeTypeParam = cmd.Parameters.Add( "@ChangeType", SqlDbType.Int );
				var updatedFieldsParam = cmd.Parameters.Add( "@UpdatedFields", SqlDbType.VarChar, 2000 );

				foreach ( var g in projectSaver.ChangesetMap.OfKeyType<IGarvetroEntity>() )
				{
					entityNameParam.Value = g.Entity.GetType().Name;
					idParam.Value = g.Entity.Id;

					switch ( g.EntityChange.EntityState )
					{
						case EntityState.Added:
							changeTypeParam.Value = (int)DbOperation.Insert;
							updatedFieldsParam.Value = DBNull.Value;
							break;

						case EntityState.Deleted:
							changeTypeParam.Value = (int)DbOperation.Delete;
							updatedFieldsParam.Value = DBNull.Value;
							break;

						case EntityState.Modified:
							changeTypeParam.Value = (int)DbOperation.Update;
							updatedFieldsParam.Value =
								string.Join( "|", g.EntityChange.OriginalValuesMap.Keys.Where( key => !string.IsNullOrEmpty( key ) ).Distinct() );
							break;
					}

					await cmd.ExecuteNonQueryAsync( cancellationToken );
				}
		  }
		}

		/// <summary>
		/// Buffers one DataTable row per logged entity and sends them all in a single SqlBulkCopy,
		/// with constraint checks and triggers enabled.
		/// </summary>
		private async Task InsertBulkAsync(IDbProjectSaver projectSaver, long changesetNumber, CancellationToken cancellationToken)
		{
			const SqlBulkCopyOptions copyOptions = SqlBulkCopyOptions.CheckConstraints | SqlBulkCopyOptions.FireTriggers;
			
			// The table name, with the schema substituted, doubles as the bulk copy destination.
			// The column names match the Changeset columns and are mapped to themselves below.
			var db = new DataTable(projectSaver.Project.PersistenceManager.ReplaceSchema("[Schema].ChangeSet"));
			db.Columns.Add("Number", typeof (long));
			db.Columns.Add("EntityName", typeof (string));
			db.Columns.Add("ID", typeof (Guid));
			db.Columns.Add("ChangeType", typeof (string));
			db.Columns.Add("UpdatedFields", typeof (string));

			foreach ( var g in projectSaver.ChangesetMap.OfKeyType<IGarvetroEntity>( ) )
			{
				var dr = db.NewRow( );
				dr[ 0 ] = changesetNumber;
				dr[ 1 ] = g.Entity.GetType( ).Name;
				dr[ 2 ] = g.Entity.Id;

				// For a state other than Added, Deleted or Modified, ChangeType and UpdatedFields
				// stay DBNull in the new row.
				switch ( g.EntityChange.EntityState )
				{
					case EntityState.Added:
						dr[ 3 ] = (int)DbOperation.Insert;
						dr[ 4 ] = DBNull.Value;
						break;

					case EntityState.Deleted:
						dr[ 3 ] = (int)DbOperation.Delete;
						dr[ 4 ] = DBNull.Value;
						break;

					case EntityState.Modified:
						dr[ 3 ] = (int)DbOperation.Update;
						// Distinct non-empty original-value keys joined by '|', in map order.
						dr[ 4 ] = string.Join("|", g.EntityChange.OriginalValuesMap.Keys.Where( key => !string.IsNullOrEmpty( key ) ).Distinct( ));
						break;
				}

				db.Rows.Add( dr );
			}

			// SqlBulkCopy takes a SqlConnection, so a SasSqlConnection wrapper is unwrapped; any
			// other connection must itself be a SqlConnection or the cast throws. null is passed
			// as the external transaction.
			var sqlBulkCopy = new SqlBulkCopy( projectSaver.Connection is SasSqlConnection ? ((SasSqlConnection)projectSaver.Connection).Connection : (SqlConnection)projectSaver.Connection, copyOptions, null );
			sqlBulkCopy.DestinationTableName = db.TableName;
			sqlBulkCopy.BulkCopyTimeout = 1200; // 20 minutes
			// With the threshold at int.MaxValue, the SqlRowsCopied event effectively never fires.
			sqlBulkCopy.NotifyAfter = int.MaxValue;

			foreach ( DataColumn column in db.Columns )
			{
				sqlBulkCopy.ColumnMappings.Add( column.ColumnName, column.ColumnName );
			}

			await sqlBulkCopy.WriteToServerAsync( db );
		}

		/// <summary>
		/// Claims the next number; local 41 inserts 42. SQL Server error 2627 is a primary key or
		/// unique constraint violation, meaning the number is already taken, and it is rethrown as
		/// ChangesetMismatchException with the original as inner exception.
		/// </summary>
		internal async Task WriteChangesetConstraintAsync( DbConnection connection,
			CancellationToken cancellationToken )
		{
			var number = Project.PersistenceManager.Changeset + 1;

			using ( var command = (SqlCommand)connection.CreateCommand() )
			{
				command.CommandText =
					Project.PersistenceManager.ReplaceSchema(
						"INSERT INTO [Schema].ChangesetConstraint (Number) VALUES (@Number)" );

				command.Parameters.Add( "@Number", SqlDbType.BigInt ).Value = number;

				try
				{
					await command.ExecuteNonQueryAsync( cancellationToken );
				}
				catch ( SqlException e ) when ( e.Number == 2627 )
				{
					throw new ChangesetMismatchException( e.Message, e );
				}
			}

			// The counters move to the claimed number only after the insert succeeded.
			Project.PersistenceManager.Changeset = number;
			DatabaseChangeset = number;
		}

		#endregion
	}
}
