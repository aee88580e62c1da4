using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Transactions;
using Microsoft.SqlServer.Server;
using ZenlaNia.ApplicationInsights;
using ZenlaNia.Garvetro.Metadata;
using System.Threading.Tasks;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Breeze.ContextProvider;
using IdentityModel;

namespace ZenlaNia.Garvetro.Persistence
{
	/// <summary>
	/// All members are static, and most are extension methods, so callers invoke them as instance
	/// methods on SqlCommand, DbCommand, IDbCommand, SqlBulkCopy, IEnumerable&lt;Guid&gt; and
	/// string.
	/// </summary>
	public static class DatabaseTool
	{
		#region AddTableParameter
		/// <summary>
		/// Sends the ids as a one-column table-valued parameter. records is the lazy sequence from
		/// ToSqlDataRecords, so ids is enumerated once by Any and again by ToArray; the caller's
		/// sequence must yield the same items both times. Duplicate ids are passed on unchanged,
		/// one row each.
		/// </summary>
		public static void AddIdTableParameter( this SqlCommand command, string parameterName, IEnumerable<Guid> ids )
		{
			// The column is named ID and typed uniqueidentifier; every record built below shares
			// this metadata, and SetGuid writes the id into its ordinal 0.
			var schema = new SqlMetaData( "ID", SqlDbType.UniqueIdentifier );
			// Nothing is built yet; the Select inside ToSqlDataRecords runs only when the sequence
			// is enumerated on the next line.
			var records = ids.ToSqlDataRecords( schema );
			// An empty id set is sent as null, because a structured parameter may not be given an
			// empty record list.
			var sp = command.Parameters.AddWithValue( parameterName, records.Any() ? records.ToArray() : null );
			// Setting Structured after AddWithValue replaces whatever type AddWithValue chose, so
			// the provider sends the value as a table-valued parameter.
			sp.SqlDbType = SqlDbType.Structured;
			// Structured parameters need the server-side table type name, here a single ID column
			// of uniqueidentifier.
			sp.TypeName = "Garvetro6.IDTable";

		}
		#endregion

		#region AddParameterWithValue
		public static DbParameter AddParameterWithValue( this DbCommand command, string parameterName )
		{
			// CreateParameter returns the provider's own parameter type, so the same helper serves
			// SQLite and SQL Server commands.
			DbParameter dbParameter = command.CreateParameter();
			dbParameter.ParameterName = parameterName;
			// The parameter is already attached when it is returned, so callers only need to set
			// its Value.
			command.Parameters.Add( dbParameter );

			return dbParameter;
		}

		/// <summary>
		/// Same as the name-only overload, but Value is assigned before the parameter is attached.
		/// The value is stored exactly as given; this method does not turn a C# null into DBNull.
		/// </summary>
		public static DbParameter AddParameterWithValue( this DbCommand command, string parameterName, Object value )
		{
			DbParameter dbParameter = command.CreateParameter();
			dbParameter.ParameterName = parameterName;
			dbParameter.Value = value;
			command.Parameters.Add( dbParameter );

			return dbParameter;
		}

		/// <summary>As for a <see cref="DbCommand"/>, for callers that hold the command as an <see cref="IDbCommand"/>.</summary>
		public static IDbDataParameter AddParameterWithValue( this IDbCommand command, string parameterName )
		{
			// IDbCommand.CreateParameter returns an IDbDataParameter, which carries the same
			// ParameterName and Value as the DbParameter overloads above.
			IDbDataParameter dbParameter = command.CreateParameter();
			dbParameter.ParameterName = parameterName;
			command.Parameters.Add( dbParameter );

			return dbParameter;
		}

		public static IDbDataParameter AddParameterWithValue( this IDbCommand command, string parameterName, Object value )
		{
			// The name-only overload has already attached the parameter to the command, so only
			// Value remains to be set.
			IDbDataParameter dbParameter = AddParameterWithValue( command, parameterName );
			dbParameter.Value = value;

			return dbParameter;
		}
		#endregion

		#region Async ext

		/// <summary>
		/// A null threshold means every execution is traced, however short it was.
		/// </summary>
		internal static async Task ExecuteNonQueryAndTrackAsync( this SqlCommand command, CancellationToken cancellationToken = default )
			=> await ExecuteNonQueryAndTrackAsync( command, null, cancellationToken );

		/// <param name="executionTimeLogThreshold">Only track and log execution times larger than <c>executionTimeLogThreshold</c>. If this parameters is <c>null</c> all commands are logged.</param>
		internal static async Task ExecuteNonQueryAndTrackAsync( this SqlCommand command, TimeSpan? executionTimeLogThreshold, CancellationToken cancellationToken = default )
		{
			// Timing starts before the command is sent, so the elapsed time covers the whole
			// awaited round trip to the server.
			var sw = Stopwatch.StartNew();
			// There is no catch: a failing command still runs the finally block below, is traced
			// there if the threshold allows, and its exception then reaches the caller unchanged.
			try { await command.ExecuteNonQueryAsync( cancellationToken ); }
			finally
			{
				// Stopped first, so the time spent building and sending the trace is not part of
				// the reported duration.
				sw.Stop();

				// With no threshold every call is traced. With a threshold, only calls at least
				// that long are traced. Tracing runs in finally, so failed calls are traced too.
				if ( !executionTimeLogThreshold.HasValue || executionTimeLogThreshold.Value <= sw.Elapsed )
				{
					// Every tracked execution is sent with Critical severity, whether it succeeded
					// or failed and however long it ran.
					var trackTrace = new SasTraceTelemetry
					{
						Message = "Tracked command execution",
						SeverityLevel = SeverityLevel.Critical
					};
					// The parameter listing is attached only when the command actually has
					// parameters.
					if ( command.Parameters.Count > 0 )
					{
						string paramInfo = string.Empty;
						// Each parameter becomes one line of the form name(type): value, for
						// example "@Count(Int): 5" followed by CR LF. The foreach casts every item
						// to SqlParameter, which holds for a SqlCommand's own collection.
						foreach ( SqlParameter param in command.Parameters )
							paramInfo += string.Format( "{0}({1}): {2}\r\n", param.ParameterName, param.SqlDbType, param.Value );

						// The property key is stored exactly as written, "Paramters", and the
						// scalar variant uses the same key, so telemetry queries must match that
						// spelling.
						trackTrace.Properties.Add( "Paramters", paramInfo );
					}
					// This variant names the duration key "Execution time" with a space, while the
					// scalar and bulk variants use "ExecutionTime"; queries across all three must
					// look for both keys.
					trackTrace.Properties.Add( "Execution time", sw.Elapsed.ToString() );
					// The full statement text is attached, so the trace shows which command was
					// slow or failed.
					trackTrace.Properties.Add( "CommandText", command.CommandText );
					// Sent from inside finally, so the trace goes out before any exception from
					// the command is passed on to the caller.
					Telemetry.TrackTrace( trackTrace );
				}
			}
		}

		/// <summary>
		/// A null threshold means every scalar call is traced; the scalar result is handed through
		/// unchanged.
		/// </summary>
		internal static async Task<object> ExecuteScalarAndTrackAsync( this SqlCommand command, CancellationToken cancellationToken = default )
			=> await ExecuteScalarAndTrackAsync( command, null, cancellationToken );

		/// <inheritdoc cref="ExecuteNonQueryAndTrackAsync(SqlCommand, TimeSpan?)"/>
		internal static async Task<object> ExecuteScalarAndTrackAsync( this SqlCommand command, TimeSpan? executionTimeLogThreshold, CancellationToken cancellationToken = default )
		{
			var sw = Stopwatch.StartNew();
			// The returned value is held while finally runs, so tracing happens after the scalar
			// has been read and before the caller receives it.
			try { return await command.ExecuteScalarAsync( cancellationToken ); }
			finally
			{
				sw.Stop();

				// Same threshold rule as the non-query variant: with a 2-second threshold, a call
				// taking 1.5 seconds is not traced, while one taking 2 seconds or longer is.
				if ( !executionTimeLogThreshold.HasValue || executionTimeLogThreshold.Value <= sw.Elapsed )
				{
					var trackTrace = new SasTraceTelemetry
					{
						Message = "Tracked command execution",
						SeverityLevel = SeverityLevel.Critical
					};
					if ( command.Parameters.Count > 0 )
					{
						string paramInfo = string.Empty;
						foreach ( SqlParameter param in command.Parameters )
							paramInfo += string.Format( "{0}({1}): {2}\r\n", param.ParameterName, param.SqlDbType, param.Value );

						trackTrace.Properties.Add( "Paramters", paramInfo );
					}
					// Here the duration key is "ExecutionTime" without a space, unlike the
					// non-query variant.
					trackTrace.Properties.Add( "ExecutionTime", sw.Elapsed.ToString() );
					trackTrace.Properties.Add( "CommandText", command.CommandText );
					Telemetry.TrackTrace( trackTrace );
				}
			}
		}

		/// <summary>
		/// A null threshold means every bulk insert is traced.
		/// </summary>
		internal static async Task WriteToServerAndTrackAsync( this SqlBulkCopy bulk, DataTable datatable, CancellationToken cancellationToken = default )
			=> await WriteToServerAndTrackAsync( bulk, datatable, null, cancellationToken );

		/// <inheritdoc cref="ExecuteNonQueryAndTrackAsync(SqlCommand, TimeSpan?)"/>
		internal static async Task WriteToServerAndTrackAsync( this SqlBulkCopy bulk, DataTable datatable, TimeSpan? executionTimeLogThreshold, CancellationToken cancellationToken = default )
		{
			var sw = Stopwatch.StartNew();
			// All rows of datatable go out in one WriteToServerAsync call; the caller must already
			// have set DestinationTableName on the bulk copy object, and the trace below reports
			// that name.
			try { await bulk.WriteToServerAsync( datatable, cancellationToken ); }
			finally
			{
				sw.Stop();
				if ( !executionTimeLogThreshold.HasValue || executionTimeLogThreshold.Value <= sw.Elapsed )
				{
					// No parameter listing here; the trace records the destination table, the
					// number of rows handed in (not a count confirmed by the server) and the
					// elapsed time.
					var trackTrace = new SasTraceTelemetry
					{
						Message = "Tracked bulk insert",
						Properties = { { "DestinationTableName", bulk.DestinationTableName }, { "RowCount", datatable.Rows.Count.ToString() }, { "ExecutionTime", sw.Elapsed.ToString() } },
						SeverityLevel = SeverityLevel.Critical
					};
					Telemetry.TrackTrace( trackTrace );
				}
			}
		}
		#endregion

		internal static List<ColumnInfo> GetTableColumns( System.Data.SQLite.SQLiteCommand command, string tableName )
		{
			var result = new List<ColumnInfo>();

			// Blank input returns before any database access.
			if ( string.IsNullOrWhiteSpace( tableName ) )
				return result;

			// TableExists runs its own query on this command and removes its own parameter
			// afterwards, so the command's other parameters are left in place.
			if ( !TableExists( command, tableName ) )
				return result;

			// The name is written into the statement text; the check just above has confirmed it
			// is an existing table name.
			command.CommandText = StringUtility.FormatString( "PRAGMA table_info({0})", tableName );
			using ( var dataReader = command.ExecuteReader() )
			{
				while ( dataReader.Read() )
				{
					var column = new ColumnInfo();
					// These are the standard table_info columns: cid is the column's position,
					// notnull is 1 or 0, and pk is the column's position within the primary key,
					// or 0 when it is not part of it.
					column.cid = Convert.ToInt32( dataReader["cid"] );
					column.name = StringUtility.ToStringSafe( dataReader["name"] );
					column.type = StringUtility.ToStringSafe( dataReader["type"] );
					column.notnull = Convert.ToInt32( dataReader["notnull"] );
					column.dflt_value = StringUtility.ToStringSafe( dataReader["dflt_value"] );
					column.pk = Convert.ToInt32( dataReader["pk"] );
					result.Add( column );
				}
			}

			return result;
		}

		#region InsertHelperReferenceAsync
		/// <summary>
		/// Inserts a Reference that is meant to act as placeholder for Garvetro DB fields that must be not null (e.g. ReferenceID fields)
		/// </summary>
		/// <param name="command">The SQLite command that is required to execute the insert. It will be cleared from any parameter defined on the command.</param>
		/// <returns>The Id of the new reference.</returns>
		static async Task<Guid> InsertHelperReferenceAsync( DbCommand command )
		{
			// The new reference's own ID; it is returned to the caller and used as the target by
			// every step that re-points rows to the placeholder.
			var referenceId = Guid.NewGuid();
			// A separate GUID for the StaticIDs list, so the placeholder gets a static ID that no
			// other row holds.
			var staticId = Guid.NewGuid();
			// Local time trimmed to whole seconds, used for both CreatedOn and ModifiedOn so the
			// two are equal.
			var timestamp = DateTimeUtility.TrimToSecond( DateTime.Now );
			command.CommandText = "INSERT INTO Reference (ID, CreatedBy, CreatedOn, ModifiedBy, ModifiedOn, ReferenceType, ShortTitle, Title, StaticIDs) " +
																			"VALUES (@ID, @CreatedBy, @CreatedOn, @ModifiedBy, @ModifiedOn, @ReferenceType, @ShortTitle, @Title, @StaticIDs)";
			// Cleared so parameters left from the previous step are not sent with this INSERT; the
			// command text has just been replaced as well.
			command.Parameters.Clear();
			command.AddParameterWithValue( "@ID", referenceId );
			command.AddParameterWithValue( "@CreatedBy", "Garvetro" );
			command.AddParameterWithValue( "@CreatedOn", timestamp );
			command.AddParameterWithValue( "@ModifiedBy", "Garvetro" );
			command.AddParameterWithValue( "@ModifiedOn", timestamp );
			// ReferenceType is stored as the enum name text, the same form the reference-type
			// check further down compares against.
			command.AddParameterWithValue( "@ReferenceType", ReferenceTypeId.Unknown.ToString() );
			command.AddParameterWithValue( "@ShortTitle", "!! Garvetro Project Repair" );
			command.AddParameterWithValue( "@Title", "!! Garvetro Project Repair" );
			// The value is a JSON array holding one quoted GUID, the form that
			// RepairStaticIdsAsync deserializes with JsonConvert.
			command.AddParameterWithValue( "@StaticIDs", StringUtility.FormatString( "[\"{0}\"]", staticId ) );
			// Runs on the caller's command, so the insert takes part in whatever transaction that
			// command's connection is in.
			await command.ExecuteNonQueryAsync();

			// Cleared again so the caller starts its next statement with an empty collection.
			command.Parameters.Clear();

			return referenceId;
		}
		#endregion

		/// <summary>
		/// Entry point for a SQLite project file: opens the file and runs the full repair,
		/// returning its log and found-issues flag. The scope is created before the connection, so
		/// the ambient transaction already exists when the connection opens.
		/// </summary>
		public static async Task<ProjectRepairResult> RepairDataInconsistencyAsync( string filePath, CancellationToken cancellationToken )
		{
			// All repair steps share one ambient transaction. Complete is only reached when no
			// step threw, so a failure anywhere rolls back every change.
			using ( var transactionScope = SasTransaction.CreateTransactionScope( DatabaseType.Sqlite, TransactionScopeOption.Required, System.Transactions.IsolationLevel.Unspecified ) )
			using ( var connection = await System.Data.SQLite.SasSQLiteConnection.CreateAndOpenAsync( filePath, cancellationToken ) )
			{
				var result = await RepairDataInconsistencyAsync( filePath, connection, cancellationToken );
				// Complete only marks the scope for commit; the commit itself happens when the
				// scope is disposed at the end of the using. If an exception skips this line,
				// disposing the scope rolls everything back.
				transactionScope.Complete();
				return result;
			}

		}

		/// <summary>
		/// Repairs a DB-server project (the Shell's call after its load found an inconsistency): the steps of
		/// <see cref="RepairDataInconsistencyAsync(DbCommand, CancellationToken)"/> on a connection to the project's
		/// database, run off the calling thread while it waits. The steps name their tables without the project's schema
		/// (the server resolves them in the login's default schema) and the two title steps take a SQLite command: where
		/// these don't fit the server, the step's exception goes to the caller.
		/// </summary>
		public static ProjectRepairResult RepairDataInconsistency( DesktopProjectConfiguration configuration )
		{
			// Task.Run moves the async work onto the thread pool and GetAwaiter().GetResult blocks
			// the caller until it ends; an exception is rethrown as itself, not wrapped in an
			// AggregateException. No transaction scope is created on this path, unlike the SQLite
			// entry point.
			return Task.Run( async () =>
			{
				// The connection and command are disposed when the lambda finishes, before the
				// result reaches the caller. No quick_check runs on this path; the repair steps
				// start directly.
				using ( var connection = await SasSqlConnection.CreateAndOpenAsync( configuration.ConnectionString ) )
				using ( var command = connection.CreateCommand() )
					return await RepairDataInconsistencyAsync( command, CancellationToken.None );
			} ).GetAwaiter().GetResult();
		}
		#region RepairDataInconsistency
		/// <summary>
		/// Runs inside the caller's connection. Every exception is sent to telemetry and then
		/// rethrown unchanged.
		/// </summary>
		internal static async Task<ProjectRepairResult> RepairDataInconsistencyAsync( string filePath, System.Data.SQLite.SasSQLiteConnection connection, CancellationToken cancellationToken )
		{
			// The try covers the integrity check and the whole repair, so every failure, including
			// the corruption exception thrown below, is tracked exactly once here.
			try
			{
				// One command serves the integrity check and every repair step; it is disposed
				// when the repair returns or throws.
				using ( var command = connection.CreateCommand() )
				{
					// This log is used only to build the corruption message; the repair keeps its
					// own log for the result.
					var log = new StringBuilder();
					string separatingLine = "--------------------------------------------------";
					// quick_check returns the single row "ok" when nothing is wrong. Any other
					// first row means corruption, and the repair is aborted with an exception
					// before anything is written.
					command.CommandText = "PRAGMA quick_check";
					// All rows are gathered before deciding, so a corrupt file's message lists
					// every reported problem.
					var problems = new List<string>();
					using ( var dataReader = await command.ExecuteReaderAsync( cancellationToken ) )
						while ( await dataReader.ReadAsync( cancellationToken ) )
							problems.Add( StringUtility.ToStringSafe( dataReader[ 0 ] ) );

					// A result with no rows also passes, because problems[0] is read only when the
					// list is non-empty. A first row of "ok" lets the repair proceed; any other
					// first row aborts it.
					if ( problems.Count > 0 && problems[ 0 ] != "ok" )
					{
						log.AppendLine( separatingLine );
						log.AppendFormat( "SQLite Command \"PRAGMA integrity_check\" revealed the following {0} issues:", problems.Count ).AppendLine();
						foreach ( var message in problems )
						{
							log.AppendLine( message ).AppendLine();
						}
						log.AppendLine( separatingLine );

						// The message is built from quick_check output even though the log text
						// names integrity_check.
						throw new System.Data.SQLite.SQLiteException( System.Data.SQLite.SQLiteErrorCode.Corrupt, $"Corruption encountered before RepairDataInconsistency:\n\r{log}" );
					}

					// The repair steps replace the command's text; nothing from the check above
					// carries over.
					var result = await RepairDataInconsistencyAsync( command, cancellationToken );
					return result;
				}
			}
			catch ( Exception ex )
			{
				Telemetry.TrackException( ex );
				// A bare throw keeps the exception's stack trace for the caller.
				throw;
			}
		}

		/// <summary>
		/// Runs every check in a fixed order on one command object. Each step overwrites
		/// CommandText and often clears Parameters, so a step must not rely on parameters left by
		/// an earlier one. Duplicate merges run before the orphan-link cleanups, so links rewritten
		/// to a winner are still checked afterwards.
		/// </summary>
		internal static async Task<ProjectRepairResult> RepairDataInconsistencyAsync( DbCommand command, CancellationToken cancellationToken )
		{
			//Give Project access to Project Loader data readers (to avoid static DataReaders on Project), but only for the duration of the loop
			using ( var tempProject = new Project() )
			{
				//Instantiate a Project Loader to peel up internal columns from SQL select results
				var projectLoader = new ProjectLoader( tempProject );
				// The start and end of the run are traced to telemetry, along with progress traces
				// before several CategoryCategory steps.
				Telemetry.TrackTrace( "Starting RepairDataInconsistency method" );
				var log = new StringBuilder();
				// Set to true by any step that finds something and returned as
				// InconsistenciesFound. Some steps change data without setting it: the date
				// repair, the ImportGroupReference deletes, the group, keyword, library, person,
				// publisher and series title merges, the title truncations, the nulling of blank
				// PeriodicalID and SeriesTitleID values, and the StaticIDs pass.
				bool foundIntegrityIssues = false;
				// The helper placeholder reference is created at most once per run and is then
				// shared by every step that needs a non-null ReferenceID target.
				Guid helperReferenceID = Guid.Empty;
				// Holds the COUNT result of the current check; each step overwrites it.
				int count;
				// Holds the rows changed by the latest DELETE or UPDATE; steps without a prior
				// COUNT use it to decide whether to log.
				int rowsAffected;
				// Used only by the circular-dependence step, which counts rows while reading them.
				int countSelectRowsAffected = 0;
				string separatingLine = "--------------------------------------------------";
				// Dates are normalized before any other step, because the entity loads further
				// down read these columns.
				await RepairDateTimeValuesAsync( command, cancellationToken );
				#region Fix integrity issues

				//
				// Annotation
				//

				#region Annotation

				#region Delete orphaned annotations (with non existing LocationID)

				command.CommandText = "SELECT COUNT (*) FROM Annotation WHERE NOT EXISTS (SELECT Location.ID FROM Location WHERE Location.ID = Annotation.LocationID)";
				// Most checks follow one pattern: COUNT the bad rows and, only when the count is
				// non-zero, write a header with the count, list each bad row, then delete or
				// update them with the same WHERE clause. Example: 3 annotations whose LocationID
				// matches no Location give a header showing 3, three listed rows, then one DELETE
				// removing those three.
				count = Convert.ToInt32( await command.ExecuteScalarAsync( cancellationToken ) );
				if ( count != 0 )
				{
					foundIntegrityIssues = true;
					log.AppendLine().AppendLine( separatingLine );
					// The resource string is formatted with the count, and the next line adds the
					// resource key in parentheses so the log shows which check wrote each section.
					log.AppendFormat( Resources.Strings.RepairIntegrity_OrphanedAnnotation_LocationNonExistent, count ).AppendLine();
					log.AppendFormat( "({0})", "RepairIntegrity_OrphanedAnnotation_LocationNonExistent" ).AppendLine();
					log.AppendLine( separatingLine );

					// Ordered by LocationID so annotations of the same missing location appear
					// together in the log.
					command.CommandText = "SELECT LocationID, ID FROM Annotation WHERE NOT EXISTS (SELECT Location.ID FROM Location WHERE Location.ID = Annotation.LocationID) ORDER BY LocationID";
					// Column widths of 38 hold a GUID's 36 characters plus padding; the listings
					// below use the same widths.
					log.AppendFormat( "{0,-38} {1,-38}", "Missing LocationID", "AnnotationID" ).AppendLine();
					// The reader is disposed at the end of this block, before the DELETE runs on
					// the same command.
					using ( var deleteDataReader = await command.ExecuteReaderAsync( cancellationToken ) )
					{
						while ( deleteDataReader.Read() )
						{
							log.AppendFormat( "{0,-38} {1,-38}", StringUtility.ToStringSafe( deleteDataReader[ 0 ] ), StringUtility.ToStringSafe( deleteDataReader[ 1 ] ) ).AppendLine();
						}
						log.AppendLine( separatingLine );
					}

					// Same predicate as the COUNT and the listing, so the rows deleted are the
					// ones just logged.
					command.CommandText = "DELETE FROM Annotation WHERE NOT EXISTS (SELECT Location.ID FROM Location WHERE Location.ID = Annotation.LocationID)";
					rowsAffected = await command.ExecuteNonQueryAsync( cancellationToken );
				}

				#endregion

				#endregion

				//
				// CategoryCategory
				//

				#region CategoryCategory

				#region Delete non existing ParentCategoryID in CategoryCategory table
				Telemetry.TrackTrace( "RepairDataInconsistency - CategoryCategory: Check & Delete non existing ParentCategoryID" );
				// Null ParentCategoryID means a root entry and is valid, so only non-null parents
				// that do not exist are removed.
				command.CommandText = "SELECT COUNT (*) FROM CategoryCategory WHERE NOT CategoryCategory.ParentCategoryID IS NULL AND NOT EXISTS (SELECT Category.ID FROM Category WHERE Category.ID = CategoryCategory.ParentCategoryID)";
				// A count of zero skips both the listing and the delete.
				count = Convert.ToInt32( await command.ExecuteScalarAsync( cancellationToken ) );
				if ( count != 0 )
				{
					foundIntegrityIssues = true;
					log.AppendLine().AppendLine( separatingLine );
					log.AppendFormat( Resources.Strings.RepairIntegrity_CategoryCategory_ParentOrphaned, count ).AppendLine();
					log.AppendFormat( "({0})", "RepairIntegrity_CategoryCategory_ParentOrphaned" ).AppendLine();
					log.AppendLine( separatingLine );

					// The LEFT JOIN brings in the subcategory's name for the log; it is null when
					// that category is missing too.
					command.CommandText = "SELECT CC.ParentCategoryID, CC.SubcategoryID, CY.Name FROM CategoryCategory CC " +
															"LEFT JOIN Category CY ON CC.SubcategoryID = CY.ID " +
															"WHERE NOT CC.ParentCategoryID IS NULL AND NOT EXISTS (SELECT Category.ID FROM Category WHERE Category.ID = CC.ParentCategoryID)";
					log.AppendFormat( "{0,-38} {1,-38} {2}", "Missing ParentCategoryID", "CategoryID", "Category" ).AppendLine();
					using ( var deleteDataReader = await command.ExecuteReaderAsync( cancellationToken ) )
					{
						while ( deleteDataReader.Read() )
						{
							log.AppendFormat( "{0,-38} {1,-38} {2}", StringUtility.ToStringSafe( deleteDataReader[ 0 ] ), StringUtility.ToStringSafe( deleteDataReader[ 1 ] ), StringUtility.ToStringSafe( deleteDataReader[ 2 ] ) );
						}
						log.AppendLine( separatingLine );
					}

					// Same predicate as the COUNT and the listing, including the exclusion of null
					// parents.
					command.CommandText = "DELETE FROM CategoryCategory WHERE NOT CategoryCategory.ParentCategoryID IS NULL AND NOT EXISTS (SELECT Category.ID FROM Category WHERE Category.ID = CategoryCategory.ParentCategoryID)";
					rowsAffected = await command.ExecuteNonQueryAsync( cancellationToken );
				}
				#endregion

				#region Delete non existing SubcategoryID in CategoryCategory table
				Telemetry.TrackTrace( "RepairDataInconsistency - CategoryCategory: Check & Delete non existing SubcategoryID" );
				// A null SubcategoryID never equals any Category.ID, so NOT EXISTS is true for it;
				// rows with a null subcategory are therefore counted and deleted by this step as
				// well.
				command.CommandText = "SELECT COUNT (*) FROM CategoryCategory WHERE NOT EXISTS (SELECT Category.ID FROM Category WHERE Category.ID = CategoryCategory.SubcategoryID)";
				count = Convert.ToInt32( await command.ExecuteScalarAsync( cancellationToken ) );
				if ( count != 0 )
				{
					foundIntegrityIssues = true;
					log.AppendLine().AppendLine( separatingLine );
					log.AppendFormat( Resources.Strings.RepairIntegrity_CategoryCategory_SubcategoryOrphaned, count ).AppendLine();
					log.AppendFormat( "({0})", "RepairIntegrity_CategoryCategory_SubcategoryOrphaned" ).AppendLine();
					log.AppendLine( separatingLine );

					command.CommandText = "SELECT CC.SubcategoryID, CC.ParentCategoryID, CY.Name FROM CategoryCategory CC " +
															"LEFT JOIN Category CY ON CC.ParentCategoryID = CY.ID " +
															"WHERE NOT EXISTS (SELECT Category.ID FROM Category WHERE Category.ID = CC.SubcategoryID)";
					log.AppendFormat( "{0,-38} {1,-38} {2}", "Missing CategoryID", "ParentCategoryID", "ParentCategory" ).AppendLine();
					using ( var deleteDataReader = await command.ExecuteReaderAsync( cancellationToken ) )
					{
						while ( deleteDataReader.Read() )
						{
							log.AppendFormat( "{0,-38} {1,-38} {2}", StringUtility.ToStringSafe( deleteDataReader[ 0 ] ), StringUtility.ToStringSafe( deleteDataReader[ 1 ] ), StringUtility.ToStringSafe( deleteDataReader[ 2 ] ) );
						}
						log.AppendLine( separatingLine );
					}

					command.CommandText = "DELETE FROM CategoryCategory WHERE NOT EXISTS (SELECT Category.ID FROM Category WHERE Category.ID = CategoryCategory.SubcategoryID)";
					rowsAffected = await command.ExecuteNonQueryAsync( cancellationToken );
				}
				#endregion

				#region Delete empty SubcategoryID in CategoryCategory table
				Telemetry.TrackTrace( "RepairDataInconsistency - CategoryCategory: Check & Delete empty SubcategoryID" );
				command.CommandText = "SELECT COUNT (*) FROM CategoryCategory WHERE CategoryCategory.SubcategoryID IS NULL";
				count = Convert.ToInt32( await command.ExecuteScalarAsync( cancellationToken ) );
				if ( count != 0 )
				{
					foundIntegrityIssues = true;
					log.AppendLine().AppendLine( separatingLine );
					log.AppendFormat( Resources.Strings.RepairIntegrity_CategoryCategory_SubCategoryNull, count ).AppendLine();
					log.AppendFormat( "({0})", "RepairIntegrity_CategoryCategory_SubCategoryNull" ).AppendLine();
					log.AppendLine( separatingLine );

					// [Index] is bracketed because INDEX is an SQL keyword.
					command.CommandText = "SELECT CC.SubcategoryID, CC.[Index], CC.ParentCategoryID, CY.Name FROM CategoryCategory CC " +
															"LEFT JOIN Category CY ON CC.ParentCategoryID = CY.ID " +
															"WHERE CC.SubcategoryID IS NULL";
					log.AppendFormat( "{0,-38} {1,6} {2,-38} {3}", "Missing CategoryID", "Index", "ParentCategory", "ParentCategory Name" ).AppendLine();
					using ( var deleteDataReader = await command.ExecuteReaderAsync( cancellationToken ) )
					{
						while ( deleteDataReader.Read() )
						{
							log.AppendFormat( "{0,-38} {1,6} {2,-38} {3}", StringUtility.ToStringSafe( deleteDataReader[ 0 ] ), StringUtility.ToStringSafe( deleteDataReader[ 1 ] ), StringUtility.ToStringSafe( deleteDataReader[ 2 ] ), StringUtility.ToStringSafe( deleteDataReader[ 3 ] ) );
						}
						log.AppendLine( separatingLine );
					}

					command.CommandText = "DELETE FROM CategoryCategory WHERE CategoryCategory.SubcategoryID IS NULL";
					rowsAffected = await command.ExecuteNonQueryAsync( cancellationToken );
				}
				#endregion

				#region Fix missing positions for category that lost their position for some reason
				// This runs after the three CategoryCategory deletes above, so a category whose
				// row was removed there, for example because its parent was missing, has no
				// hierarchy row now and is found here and placed at root.
				Telemetry.TrackTrace( "RepairDataInconsistency - CategoryCategory: Check for missing position information in category hierarchy." );
				// A category with no CategoryCategory row as a subcategory has no place in the
				// tree. Such categories are appended at root level (null parent) after the highest
				// existing root index.
				command.CommandText = "SELECT COUNT(*) FROM Category CY " +
															"LEFT JOIN CategoryCategory CC ON CY.ID = CC.SubcategoryID " +
															"WHERE CC.SubcategoryID is null";
				// Counts categories that have no CategoryCategory row as a subcategory, using a
				// LEFT JOIN whose joined side comes back null.
				count = Convert.ToInt32( await command.ExecuteScalarAsync( cancellationToken ) );
				if ( count != 0 )
				{
					foundIntegrityIssues = true;
					log.AppendLine().AppendLine( separatingLine );
					log.AppendFormat( Resources.Strings.RepairIntegrity_CategoryCategory_HierarchyLost, count ).AppendLine();
					log.AppendFormat( "({0})", "RepairIntegrity_CategoryCategory_HierarchyLost" ).AppendLine();
					log.AppendLine( separatingLine );

					// This listing only writes the log; the same query runs again below to collect
					// the IDs.
					command.CommandText = "SELECT CY.ID, CY.Name FROM Category CY " +
															"LEFT JOIN CategoryCategory CC ON CY.ID = CC.SubcategoryID " +
															"WHERE CC.SubcategoryID is null";
					log.AppendFormat( "{0,-38} {1}", "Category ID", "Category Name" ).AppendLine();
					using ( var deleteDataReader = await command.ExecuteReaderAsync( cancellationToken ) )
					{
						while ( deleteDataReader.Read() )
						{
							log.AppendFormat( "{0,-38} {1}", StringUtility.ToStringSafe( deleteDataReader[ 0 ] ), StringUtility.ToStringSafe( deleteDataReader[ 1 ] ) ).AppendLine();
						}
					}
					log.AppendLine( separatingLine );

					Telemetry.TrackTrace( "RepairDataInconsistency - CategoryCategory: Missing position information detected, getting max index number" );
					// Only root-level entries are considered, because the lost categories are
					// placed at root.
					command.CommandText = "SELECT MAX([Index]) FROM CategoryCategory WHERE ParentCategoryID IS NULL";
					var value = await command.ExecuteScalarAsync( cancellationToken );
					// An empty root level gives MAX() a DB null, so numbering starts at 0.
					// Otherwise it continues from the max, e.g. max 7 with two lost categories
					// gives indexes 7 and 8.
					int maxIndex = value == DBNull.Value ? 0 : Convert.ToInt32( value );

					// The IDs are gathered into memory first, because the command cannot run an
					// INSERT while its reader is still open.
					var lostHierarchyCategories = new List<Tuple<Guid, string>>();
					Telemetry.TrackTrace( "RepairDataInconsistency - CategoryCategory: Missing position information detected, building list of categories affected" );
					command.CommandText = "SELECT CY.ID, CY.[Name] FROM Category CY " +
																"LEFT JOIN CategoryCategory CC ON CY.ID = CC.SubcategoryID " +
																"WHERE CC.SubcategoryID IS NULL";
					using ( var dataReader = await command.ExecuteReaderAsync( cancellationToken ) )
					{
						while ( dataReader.Read() )
						{
							// Column 0 is read with GetGuid, so Category.ID must be readable as a
							// Guid by the provider.
							lostHierarchyCategories.Add( Tuple.Create( dataReader.GetGuid( 0 ), StringUtility.ToStringSafe( dataReader[ 1 ] ) ) );
						}
					}

					Telemetry.TrackTrace( "RepairDataInconsistency - CategoryCategory: Missing position information detected, adding affected categories on root level" );
					// One INSERT text with three parameters; only the subcategory and index values
					// change from row to row.
					command.CommandText = "INSERT INTO CategoryCategory (ParentCategoryID, SubcategoryID, [Index]) VALUES (@ParentCategoryID, @SubcategoryID, @Index)";
					command.Parameters.Clear();
					// The parent parameter never gets a value, so it binds as null, which places
					// the category at root.
					command.AddParameterWithValue( "@ParentCategoryID" );
					// Kept in variables so the loop can assign their values directly.
					var subCategoryIDParameter = command.AddParameterWithValue( "@SubcategoryID" );
					var indexParameter = command.AddParameterWithValue( "@Index" );

					// Categories are inserted in the order the query returned them; each takes the
					// current maxIndex and the counter then moves up by one.
					foreach ( var item in lostHierarchyCategories )
					{
						subCategoryIDParameter.Value = item.Item1;
						indexParameter.Value = maxIndex;
						await command.ExecuteNonQueryAsync( cancellationToken );
						maxIndex++;
					}
				}
				#endregion

				#region Fix circular dependence in category hierarchy
				// Only direct self-parent rows are found here. The fix detaches the category to
				// root rather than deleting the row, which keeps its position entry.
				command.CommandText = "SELECT C.Name, CC.SubcategoryID, CC.ParentCategoryID " +
															"FROM Category C INNER JOIN CategoryCategory CC ON C.ID = CC.SubcategoryID" +
															" WHERE CC.ParentCategoryID = CC.SubcategoryID";
				// Reset so the count reflects only this step's rows.
				countSelectRowsAffected = 0;
				// Each row read is one category that names itself as its own parent; the log gets
				// one section per row and the counter records how many there were.
				using ( var deleteDataReader = await command.ExecuteReaderAsync( cancellationToken ) )
				{
					while ( deleteDataReader.Read() )
					{
						log.AppendLine().AppendLine( separatingLine );
						// The message is formatted with the category's name and its ID.
						log.AppendFormat( Resources.Strings.RepairIntegrity_CategoryCategory_CircularDependence, deleteDataReader[ 0 ], deleteDataReader[ 1 ] ).AppendLine();
						log.AppendFormat( "({0})", "RepairIntegrity_CategoryCategory_CircularDependence" ).AppendLine();
						log.AppendLine( separatingLine );
						foundIntegrityIssues = true;
						countSelectRowsAffected++;
					}
				}
				if ( countSelectRowsAffected > 0 )
				{
					// One UPDATE moves every self-parented row to root at once; their Index values
					// stay as they were.
					command.CommandText = "UPDATE CategoryCategory SET ParentCategoryID = NULL WHERE ParentCategoryID = SubcategoryID";
					rowsAffected = await command.ExecuteNonQueryAsync( cancellationToken );
				}
				#endregion
				#endregion

				//
				// EntityLink
				//

				#region EntityLink

				#region Delete EntityLinks without SourceID or TargetID
				command.CommandText = "DELETE FROM EntityLink WHERE EntityLink.SourceType IS NULL";
				// These two steps delete first and use the DELETE's row count for the log, so the
				// affected links are not listed one by one.
				rowsAffected = await command.ExecuteNonQueryAsync( cancellationToken );
				if ( rowsAffected != 0 )
				{
					foundIntegrityIssues = true;
					log.AppendLine().AppendLine( separatingLine );
					log.AppendFormat( Resources.Strings.RepairIntegrity_EntityLink_SourceTypeNull, rowsAffected ).AppendLine();
					log.AppendFormat( "({0})", "RepairIntegrity_EntityLink_SourceTypeNull" ).AppendLine();
					log.AppendLine( separatingLine );
				}

				// Runs after the SourceType delete, so a link with both types null is counted only
				// by the first step.
				command.CommandText = "DELETE FROM EntityLink WHERE EntityLink.TargetType IS NULL;";
				rowsAffected = await command.ExecuteNonQueryAsync( cancellationToken );
				if ( rowsAffected != 0 )
				{
					foundIntegrityIssues = true;
					log.AppendLine().AppendLine( separatingLine );
					log.AppendFormat( Resources.Strings.RepairIntegrity_EntityLink_TargetTypeNull, rowsAffected ).AppendLine();
					log.AppendFormat( "({0})", "RepairIntegrity_EntityLink_TargetTypeNull" ).AppendLine();
					log.AppendLine( separatingLine );
				}

				#endregion

				#region Delete EntityLinks referencing orphaned records
				// Each enum value is used as a table name and as the type text stored in
				// EntityLink. A link is dropped if either of its ends names a row missing from
				// that table.
				foreach ( var item in Enum.GetValues( typeof( GarvetroEntityId ) ) )
				{
					// The {0} placeholder appears in both halves and is filled with the same enum
					// value, so each statement checks one table for both ends of every link of
					// that type.
					var sql = "DELETE FROM [EntityLink] WHERE ";
					sql += "([EntityLink].[SourceType] = '{0}' AND NOT EXISTS (SELECT [{0}].[ID] FROM [{0}] WHERE [{0}].[ID] = [EntityLink].[SourceID])) OR ";
					sql += "([EntityLink].[TargetType] = '{0}' AND NOT EXISTS (SELECT [{0}].[ID] FROM [{0}] WHERE [{0}].[ID] = [EntityLink].[TargetID]))";
					// For an enum value named X, links whose SourceType is 'X' and whose SourceID
					// is not in [X], or whose TargetType is 'X' and whose TargetID is not in [X],
					// are deleted. Every enum value must name an existing table with an ID column,
					// otherwise the statement throws and the whole run fails.
					command.CommandText = StringUtility.FormatString( sql, item );
					rowsAffected = await command.ExecuteNonQueryAsync( cancellationToken );
					if ( rowsAffected != 0 )
					{
						foundIntegrityIssues = true;
						log.AppendLine().AppendLine( separatingLine );
						// The source-orphan message is used for both ends; the count is the
						// combined number of links removed for this type.
						log.AppendFormat( Resources.Strings.RepairIntegrity_EntityLink_SourceReferenceOrphaned, rowsAffected ).AppendLine();
						log.AppendFormat( "({0})", "RepairIntegrity_EntityLink_SourceReferenceOrphaned" ).AppendLine();
						log.AppendLine( separatingLine );
					}
				}
				#endregion

				#endregion

				// Group
				//

				#region Group

				#region Remove duplicate Group entities

				var duplicateGroups = new List<Group>();
				// Keys are compared ignoring letter case, so two groups whose keys differ only in
				// case count as duplicates.
				var checkforDuplicateGroupDictionary = new Dictionary<string, Group>( StringComparer.OrdinalIgnoreCase );
				// The select text comes from DbCommandHelper for the full group subset, so the
				// loader below finds the columns it expects.
				command.CommandText = DbCommandHelper.GetSelectStatement( null, CloudProjectSubset.GroupFull, "", null, false, TargetIdType.EntityId );

				using ( var dataReader = await command.ExecuteReaderAsync( cancellationToken ) )
				{
					while ( dataReader.Read() )
					{
						// LoadEntity reads the current row through projectLoader.DataReader, so
						// the loader must point at this reader before each call.
						projectLoader.DataReader = dataReader;
						// Each row becomes a Group attached to tempProject; only the Key, Notes
						// and Id of these objects are used below.
						Group group = projectLoader.LoadEntity<Group>( ( project, id ) => new Group( project, id, false ), CloudProjectSubset.GroupFull );
						// Keys are compared case-insensitively. The first entity seen for a key is
						// also added to the duplicate list when its second match appears, so each
						// group holds every member in read order.
						if ( checkforDuplicateGroupDictionary.TryGetValue( group.Key, out var duplicateGroup ) )
						{
							// Example: keys "A", "a", "A" read in that order. The first goes into
							// the dictionary; at the second, the first and second are added to the
							// list; at the third, Contains finds the first already listed, so only
							// the third is added, giving [first, second, third].
							if ( !duplicateGroups.Contains( duplicateGroup ) )
							{
								duplicateGroups.Add( duplicateGroup );
							}
							duplicateGroups.Add( group );
						}
						else
						{
							// The first entity seen for each key stays in the dictionary as the
							// one later rows are matched against.
							checkforDuplicateGroupDictionary.Add( group.Key, group );
						}
					}
				}

				// Without duplicates no statement runs for this entity type.
				if ( duplicateGroups.Any() )
				{
					// GroupBy is deferred and is enumerated again by each loop below; because
					// duplicateGroups does not change in between, every pass sees the same groups
					// in the same order, each with its members in read order.
					var groups = duplicateGroups.GroupBy( item => item.Key, StringComparer.OrdinalIgnoreCase );

					foreach ( var group in groups )
					{
						var duplicateList = group.ToList();

						// Every group has at least two members, because an entity enters
						// duplicateGroups only together with a match.
						if ( duplicateList.Count >= 2 )
						{
							// For groups and keywords the first-read entity wins. Notes from the
							// losers are appended to its notes, separated by a blank line.
							var winner = duplicateList[ 0 ];
							// Records whether any loser contributed notes, so the winner's row is
							// written only when its notes changed.
							bool updatedNotes = false;
							foreach ( var duplicate in duplicateList.Skip( 1 ) )
							{
								if ( !string.IsNullOrEmpty( duplicate.Notes ) )
								{
									updatedNotes = true;
									if ( string.IsNullOrEmpty( winner.Notes ) )
										winner.Notes = duplicate.Notes;
									else
										winner.Notes += "\r\n\r\n" + duplicate.Notes;
								}
							}

							if ( updatedNotes )
							{
								// UpdateNotesAsync writes to the table named after the type, here
								// [Group], and replaces the command's parameters while doing so.
								await UpdateNotesAsync( winner.Notes, command, winner );
								// Cleared so the notes parameters are not carried into the next
								// statement.
								command.Parameters.Clear();
							}
						}
					}


					// OR IGNORE skips rows where the winner is already linked to the same item.
					// Those loser rows stay behind and are removed by the later orphan-link
					// deletes once the loser is gone.
					command.CommandText = "UPDATE OR IGNORE ReferenceGroup SET GroupID = @Winner WHERE GroupID = @Loser";
					// Cleared so no parameters from earlier steps stay attached next to @Winner
					// and @Loser.
					command.Parameters.Clear();
					// Both parameters are created once and reused for every link table and for the
					// delete; only their values change.
					var winnerParameter = command.AddParameterWithValue( "@Winner" );
					var loserParameter = command.AddParameterWithValue( "@Loser" );

					foreach ( var duplicateList in groups )
					{
						var list = duplicateList.ToList();
						var winner = list[ 0 ];
						// The winner's value is set once per group; the inner loop changes only
						// the loser.
						winnerParameter.Value = winner.Id;

						// Starts at 1 because index 0 is the winner.
						for ( int i = 1; i < list.Count; i++ )
						{
							var loser = list[ i ];
							loserParameter.Value = loser.Id;
							await command.ExecuteNonQueryAsync( cancellationToken );
						}
					}

					// The same two parameters stay attached; only the statement text changes.
					command.CommandText = "UPDATE OR IGNORE KnowledgeItemGroup SET GroupID = @Winner WHERE GroupID = @Loser";
					foreach ( var duplicateList in groups )
					{
						var list = duplicateList.ToList();
						var winner = list[ 0 ];
						winnerParameter.Value = winner.Id;

						for ( int i = 1; i < list.Count; i++ )
						{
							var loser = list[ i ];
							loserParameter.Value = loser.Id;
							await command.ExecuteNonQueryAsync( cancellationToken );
						}
					}
					#endregion
					#region Delete loser
					// Losers are deleted only after every link table has been moved to the winner.
					// Done earlier, the orphan-link cleanups would have dropped those links.
					command.CommandText = "DELETE FROM [Group] WHERE ID = @Loser";
					// The DELETE uses only @Loser, so the winner parameter is taken off the
					// command.
					command.Parameters.Remove( winnerParameter );

					// The same groups are enumerated once more, so the losers deleted are exactly
					// those whose links were moved above.
					foreach ( var duplicateList in groups )
					{
						var list = duplicateList.ToList();
						for ( int i = 1; i < list.Count; i++ )
						{
							var loser = list[ i ];
							loserParameter.Value = loser.Id;
							await command.ExecuteNonQueryAsync( cancellationToken );
						}
					}
				}

				#endregion

				#endregion

				//
				// Keywords
				//

				#region Keyword

				#region Remove duplicate Keyword entities

				var duplicateKeywords = new List<Keyword>();
				// Keyword duplicates are found and merged the same way as groups: case-insensitive
				// Key, first row read wins, notes appended, links moved with OR IGNORE, losers
				// deleted last.
				var checkforDuplicateKeywordDictionary = new Dictionary<string, Keyword>( StringComparer.OrdinalIgnoreCase );
				// Full keyword subset, so the loader below finds every column it maps.
				command.CommandText = DbCommandHelper.GetSelectStatement( null, CloudProjectSubset.KeywordFull, "", null, false, TargetIdType.EntityId );

				using ( var dataReader = await command.ExecuteReaderAsync( cancellationToken ) )
				{
					// Here the loader is pointed at the reader once before the loop; that stays
					// valid for every row until the reader is disposed.
					projectLoader.DataReader = dataReader;
					while ( dataReader.Read() )
					{
						Keyword keyword = projectLoader.LoadEntity<Keyword>( ( project, id ) => new Keyword( project, id, false ), CloudProjectSubset.KeywordFull );
						if ( checkforDuplicateKeywordDictionary.TryGetValue( keyword.Key, out var duplicateKeyword ) )
						{
							if ( !duplicateKeywords.Contains( duplicateKeyword ) )
							{
								duplicateKeywords.Add( duplicateKeyword );
							}
							duplicateKeywords.Add( keyword );
						}
						else
						{
							checkforDuplicateKeywordDictionary.Add( keyword.Key, keyword );
						}
					}
				}

				if ( duplicateKeywords.Any() )
				{
					// Deferred grouping, enumerated again by each loop below in the same order.
					var groups = duplicateKeywords.GroupBy( item => item.Key, StringComparer.OrdinalIgnoreCase );

					foreach ( var group in groups )
					{
						var duplicateList = group.ToList();

						if ( duplicateList.Count >= 2 )
						{
							var winner = duplicateList[ 0 ];
							bool updatedNotes = false;
							foreach ( var duplicate in duplicateList.Skip( 1 ) )
							{
								if ( !string.IsNullOrEmpty( duplicate.Notes ) )
								{
									updatedNotes = true;
									if ( string.IsNullOrEmpty( winner.Notes ) )
										winner.Notes = duplicate.Notes;
									else
										winner.Notes += "\r\n\r\n" + duplicate.Notes;
								}
							}

							if ( updatedNotes )
							{
								// Writes the merged notes to the Keyword table; the command's
								// parameters are replaced in the process.
								await UpdateNotesAsync( winner.Notes, command, winner );
								command.Parameters.Clear();
							}
						}
					}

					// Links from references are moved first, then links from knowledge items, and
					// the losers are deleted after both.
					command.CommandText = "UPDATE OR IGNORE ReferenceKeyword SET KeywordID = @Winner WHERE KeywordID = @Loser";
					command.Parameters.Clear();
					// The same two parameter objects serve both link tables and the delete below.
					var winnerParameter = command.AddParameterWithValue( "@Winner" );
					var loserParameter = command.AddParameterWithValue( "@Loser" );

					foreach ( var duplicateList in groups )
					{
						var list = duplicateList.ToList();
						var winner = list[ 0 ];
						winnerParameter.Value = winner.Id;

						for ( int i = 1; i < list.Count; i++ )
						{
							var loser = list[ i ];
							loserParameter.Value = loser.Id;
							await command.ExecuteNonQueryAsync( cancellationToken );
						}
					}

					command.CommandText = "UPDATE OR IGNORE KnowledgeItemKeyword SET KeywordID = @Winner WHERE KeywordID = @Loser";
					foreach ( var duplicateList in groups )
					{
						var list = duplicateList.ToList();
						var winner = list[ 0 ];
						winnerParameter.Value = winner.Id;

						for ( int i = 1; i < list.Count; i++ )
						{
							var loser = list[ i ];
							loserParameter.Value = loser.Id;
							await command.ExecuteNonQueryAsync( cancellationToken );
						}
					}

					// Losers are removed last; any link rows still naming them after skipped
					// updates are matched by the keyword orphan deletes further down.
					command.CommandText = "DELETE FROM Keyword WHERE ID = @Loser";
					// Only @Loser stays attached for the DELETE.
					command.Parameters.Remove( winnerParameter );

					foreach ( var duplicateList in groups )
					{
						var list = duplicateList.ToList();
						for ( int i = 1; i < list.Count; i++ )
						{
							var loser = list[ i ];
							loserParameter.Value = loser.Id;
							await command.ExecuteNonQueryAsync( cancellationToken );
						}
					}
				}

				#endregion

				#endregion

				//
				// ImportGroupReference
				//

				#region ImportGroupReference

				#region Delete entities with null ImportGroupID
				command.CommandText = "DELETE FROM ImportGroupReference WHERE ImportGroupReference.ImportGroupID IS NULL";
				// The four deletes in this section neither log nor set foundIntegrityIssues, and
				// their row counts are not read.
				await command.ExecuteNonQueryAsync( cancellationToken );
				#endregion

				#region Delete entities with null ReferenceID
				command.CommandText = "DELETE FROM ImportGroupReference WHERE ImportGroupReference.ReferenceID IS NULL";
				await command.ExecuteNonQueryAsync( cancellationToken );
				#endregion

				#region Delete entities with non existing ImportGroupID (Orphans)
				// This also matches null ImportGroupIDs, but the first delete above has already
				// removed those.
				command.CommandText = "DELETE FROM ImportGroupReference WHERE NOT EXISTS (SELECT [ImportGroup].ID FROM [ImportGroup] WHERE [ImportGroup].ID = ImportGroupReference.ImportGroupID)";
				await command.ExecuteNonQueryAsync( cancellationToken );
				#endregion

				#region Delete entities with non existing ReferenceID (Orphans)
				command.CommandText = "DELETE FROM ImportGroupReference WHERE NOT EXISTS (SELECT Reference.ID FROM Reference WHERE Reference.ID = ImportGroupReference.ReferenceID)";
				await command.ExecuteNonQueryAsync( cancellationToken );
				#endregion
				#endregion

				//
				// KnowledgeItem
				//

				#region KnowledgeItem

				#region Repair KnowledgeItems with non-existing ReferenceID
				command.CommandText = "SELECT Count(*) FROM KnowledgeItem WHERE NOT KnowledgeItem.ReferenceID IS NULL AND NOT EXISTS (SELECT Reference.ID FROM Reference WHERE Reference.ID = KnowledgeItem.ReferenceID)";
				// Only non-null ReferenceIDs that point nowhere are counted; knowledge items
				// without any reference are left alone.
				count = Convert.ToInt32( await command.ExecuteScalarAsync( cancellationToken ) );
				if ( count != 0 )
				{
					foundIntegrityIssues = true;
					// Orphaned knowledge items are re-pointed to the placeholder reference rather
					// than deleted, so their content survives.
					if ( helperReferenceID == Guid.Empty )
					{
						// InsertHelperReferenceAsync replaces the command text and leaves the
						// parameters cleared; the listing below sets its own text.
						helperReferenceID = await InsertHelperReferenceAsync( command );
					}

					log.AppendLine().AppendLine( separatingLine );
					log.AppendFormat( Resources.Strings.RepairIntegrity_KnowledgeItemReference_OrphanedReference, count ).AppendLine();
					log.AppendFormat( "({0})", "RepairIntegrity_KnowledgeItemReference_OrphanedReference" ).AppendLine();
					log.AppendLine( separatingLine );

					// Ordered by ReferenceID so items of the same missing reference appear
					// together.
					command.CommandText = "SELECT KI.ReferenceID, KI.CoreStatement,KI.ModifiedOn, KI.ModifiedBy FROM KnowledgeItem KI " +
															"WHERE NOT KI.ReferenceID IS NULL AND NOT EXISTS (SELECT Reference.ID FROM Reference WHERE Reference.ID = KI.ReferenceID) ORDER BY KI.ReferenceID";
					log.AppendFormat( "{0,-38} {1,-48} {2,-20} {3,-20}", "Missing ReferenceID", "KnowledgeItem CoreStatement", "ModifiedOn", "ModifiedBy" ).AppendLine();
					using ( var deleteDataReader = await command.ExecuteReaderAsync( cancellationToken ) )
					{
						while ( deleteDataReader.Read() )
						{
							// CoreStatement is cut to 48 characters to fit its column.
							log.AppendFormat( "{0,-38} {1,-48} {2,-20} {3,-20}", StringUtility.ToStringSafe( deleteDataReader[ 0 ] ), StringUtility.Truncate( StringUtility.ToStringSafe( deleteDataReader[ 1 ] ), 48, true ), StringUtility.ToStringSafe( deleteDataReader[ 2 ] ), StringUtility.ToStringSafe( deleteDataReader[ 3 ] ) ).AppendLine();
						}
						log.AppendLine( separatingLine );
					}

					// The placeholder now exists, so the NOT EXISTS does not match its ID; only
					// the listed orphans are re-pointed.
					command.CommandText = "UPDATE KnowledgeItem SET ReferenceID = @ReferenceID WHERE NOT KnowledgeItem.ReferenceID IS NULL AND NOT EXISTS (SELECT Reference.ID FROM Reference WHERE Reference.ID = KnowledgeItem.ReferenceID)";
					command.Parameters.Clear();
					command.AddParameterWithValue( "@ReferenceID", helperReferenceID );
					await command.ExecuteNonQueryAsync( cancellationToken );
					// Cleared so @ReferenceID does not stay attached.
					command.Parameters.Clear();
				}
				#endregion

				#region Delete null-valued KnowledgeItem parents entities in KnowledgeItemCategory
				// From here the link-table steps delete directly and use the DELETE's row count;
				// they log one formatted line and a separator, without the key name or row listing
				// that the COUNT-first steps write.
				command.CommandText = "DELETE FROM KnowledgeItemCategory WHERE KnowledgeItemCategory.CategoryID IS NULL";
				rowsAffected = await command.ExecuteNonQueryAsync( cancellationToken );
				if ( rowsAffected != 0 )
				{
					log.AppendFormat( Resources.Strings.RepairIntegrity_KnowledgeItemCategory_CategoryNull, rowsAffected );
					log.AppendLine();
					log.AppendLine( separatingLine );
					foundIntegrityIssues = true;
				}
				#endregion

				#region Delete null-valued KnowledgeItem children entities in KnowledgeItemCategory
				command.CommandText = "DELETE FROM KnowledgeItemCategory WHERE KnowledgeItemCategory.KnowledgeItemID IS NULL";
				rowsAffected = await command.ExecuteNonQueryAsync( cancellationToken );
				if ( rowsAffected != 0 )
				{
					log.AppendFormat( Resources.Strings.RepairIntegrity_KnowledgeItemCategory_KnowledgeItemNull, rowsAffected );
					log.AppendLine();
					log.AppendLine( separatingLine );
					foundIntegrityIssues = true;
				}
				#endregion

				#region Delete non existing KnowledgeItem parent entities (Orphans) in KnowledgeItemCategory
				// Null CategoryIDs were removed just above, so this removes only links to
				// categories that no longer exist.
				command.CommandText = "DELETE FROM KnowledgeItemCategory WHERE NOT EXISTS (SELECT Category.ID FROM Category WHERE Category.ID = KnowledgeItemCategory.CategoryID)";
				rowsAffected = await command.ExecuteNonQueryAsync( cancellationToken );
				if ( rowsAffected != 0 )
				{
					log.AppendFormat( Resources.Strings.RepairIntegrity_KnowledgeItemCategory_CategoryOrphaned, rowsAffected );
					log.AppendLine();
					log.AppendLine( separatingLine );
					foundIntegrityIssues = true;
				}
				#endregion

				#region Delete non existing KnowledgeItem children entities (Orphans) in KnowledgeItemCategory
				// Removes links whose knowledge item no longer exists.
				command.CommandText = "DELETE FROM KnowledgeItemCategory WHERE NOT EXISTS (SELECT KnowledgeItem.ID FROM KnowledgeItem WHERE KnowledgeItem.ID = KnowledgeItemCategory.KnowledgeItemID)";
				rowsAffected = await command.ExecuteNonQueryAsync( cancellationToken );
				if ( rowsAffected != 0 )
				{
					log.AppendFormat( Resources.Strings.RepairIntegrity_KnowledgeItemCategory_KnowledgeItemOrphaned, rowsAffected );
					log.AppendLine();
					log.AppendLine( separatingLine );
					foundIntegrityIssues = true;
				}
				#endregion

				#region Delete null-valued KnowledgeItem parents entities in KnowledgeItemGroup
				// Same four-step order for group links as for category links: null group, null
				// item, missing group, missing item.
				command.CommandText = "DELETE FROM KnowledgeItemGroup WHERE KnowledgeItemGroup.GroupID IS NULL";
				rowsAffected = await command.ExecuteNonQueryAsync( cancellationToken );
				if ( rowsAffected != 0 )
				{
					log.AppendFormat( Resources.Strings.RepairIntegrity_KnowledgeItemGroup_GroupNull, rowsAffected );
					log.AppendLine();
					log.AppendLine( separatingLine );
					foundIntegrityIssues = true;
				}
				#endregion

				#region Delete null-valued KnowledgeItem children entities in KnowledgeItemGroup
				command.CommandText = "DELETE FROM KnowledgeItemGroup WHERE KnowledgeItemGroup.KnowledgeItemID IS NULL";
				rowsAffected = await command.ExecuteNonQueryAsync( cancellationToken );
				if ( rowsAffected != 0 )
				{
					log.AppendFormat( Resources.Strings.RepairIntegrity_KnowledgeItemGroup_KnowledgeItemNull, rowsAffected );
					log.AppendLine();
					log.AppendLine( separatingLine );
					foundIntegrityIssues = true;
				}
				#endregion

				#region Delete non existing KnowledgeItem parent entities (Orphans) in KnowledgeItemGroup
				// Link rows still naming a group deleted by the merge above are removed here.
				command.CommandText = "DELETE FROM KnowledgeItemGroup WHERE NOT EXISTS (SELECT [Group].ID FROM [Group] WHERE [Group].ID = KnowledgeItemGroup.GroupID)";
				rowsAffected = await command.ExecuteNonQueryAsync( cancellationToken );
				if ( rowsAffected != 0 )
				{
					log.AppendFormat( Resources.Strings.RepairIntegrity_KnowledgeItemGroup_GroupOrphaned, rowsAffected );
					log.AppendLine();
					log.AppendLine( separatingLine );
					foundIntegrityIssues = true;
				}
				#endregion

				#region Delete non existing KnowledgeItem children entities (Orphans) in KnowledgeItemGroup
				command.CommandText = "DELETE FROM KnowledgeItemGroup WHERE NOT EXISTS (SELECT KnowledgeItem.ID FROM KnowledgeItem WHERE KnowledgeItem.ID = KnowledgeItemGroup.KnowledgeItemID)";
				rowsAffected = await command.ExecuteNonQueryAsync( cancellationToken );
				if ( rowsAffected != 0 )
				{
					log.AppendFormat( Resources.Strings.RepairIntegrity_KnowledgeItemGroup_KnowledgeItemOrphaned, rowsAffected );
					log.AppendLine();
					log.AppendLine( separatingLine );
					foundIntegrityIssues = true;
				}
				#endregion

				#region Delete null-valued KnowledgeItem parents entities in KnowledgeItemKeyword
				// Same four-step order for keyword links: null keyword, null item, missing
				// keyword, missing item.
				command.CommandText = "DELETE FROM KnowledgeItemKeyword WHERE KnowledgeItemKeyword.KeywordID IS NULL";
				rowsAffected = await command.ExecuteNonQueryAsync( cancellationToken );
				if ( rowsAffected != 0 )
				{
					log.AppendFormat( Resources.Strings.RepairIntegrity_KnowledgeItemKeyword_KeywordNull, rowsAffected );
					log.AppendLine();
					log.AppendLine( separatingLine );
					foundIntegrityIssues = true;
				}
				#endregion

				#region Delete null-valued KnowledgeItem children entities in KnowledgeItemKeyword
				command.CommandText = "DELETE FROM KnowledgeItemKeyword WHERE KnowledgeItemKeyword.KnowledgeItemID IS NULL";
				rowsAffected = await command.ExecuteNonQueryAsync( cancellationToken );
				if ( rowsAffected != 0 )
				{
					log.AppendFormat( Resources.Strings.RepairIntegrity_KnowledgeItemKeyword_KnowledgeItemNull, rowsAffected );
					log.AppendLine();
					log.AppendLine( separatingLine );
					foundIntegrityIssues = true;
				}
				#endregion

				#region Delete non existing KnowledgeItem parent entities (Orphans) in KnowledgeItemKeyword
				// Link rows still naming a keyword deleted by the merge above are removed here.
				command.CommandText = "DELETE FROM KnowledgeItemKeyword WHERE NOT EXISTS (SELECT Keyword.ID FROM Keyword WHERE Keyword.ID = KnowledgeItemKeyword.KeywordID)";
				rowsAffected = await command.ExecuteNonQueryAsync( cancellationToken );
				if ( rowsAffected != 0 )
				{
					log.AppendFormat( Resources.Strings.RepairIntegrity_KnowledgeItemKeyword_KeywordOrphaned, rowsAffected );
					log.AppendLine();
					log.AppendLine( separatingLine );
					foundIntegrityIssues = true;
				}
				#endregion

				#region Delete non existing KnowledgeItem children entities (Orphans) in KnowledgeItemKeyword
				command.CommandText = "DELETE FROM KnowledgeItemKeyword WHERE NOT EXISTS (SELECT KnowledgeItem.ID FROM KnowledgeItem WHERE KnowledgeItem.ID = KnowledgeItemKeyword.KnowledgeItemID)";
				rowsAffected = await command.ExecuteNonQueryAsync( cancellationToken );
				if ( rowsAffected != 0 )
				{
					log.AppendFormat( Resources.Strings.RepairIntegrity_KnowledgeItemKeyword_KnowledgeItemOrphaned, rowsAffected );
					log.AppendLine();
					log.AppendLine( separatingLine );
					foundIntegrityIssues = true;
				}
				#endregion

				#endregion

				//
				// Location
				//

				#region Library
				#region Remove duplicate checkforDuplicateLibraryDictionary entities

				var duplicateLibraries = new List<Library>();
				// Library duplicates are found by the same case-insensitive Key check, but the
				// winner is chosen by content and Location rows are re-pointed with a plain
				// UPDATE.
				var checkforDuplicateLibraryDictionary = new Dictionary<string, Library>( StringComparer.OrdinalIgnoreCase );
				// Full library subset, so the loader below finds every column it maps.
				command.CommandText = DbCommandHelper.GetSelectStatement( null, CloudProjectSubset.LibraryFull, "", null, false, TargetIdType.EntityId );

				using ( var dataReader = await command.ExecuteReaderAsync( cancellationToken ) )
				{
					projectLoader.DataReader = dataReader;
					while ( dataReader.Read() )
					{
						Library library = projectLoader.LoadEntity<Library>( ( project, id ) => new Library( project, id, false ), CloudProjectSubset.LibraryFull );
						if ( checkforDuplicateLibraryDictionary.TryGetValue( library.Key, out var duplicateLibrary ) )
						{
							if ( !duplicateLibraries.Contains( duplicateLibrary ) )
							{
								duplicateLibraries.Add( duplicateLibrary );
							}
							duplicateLibraries.Add( library );
						}
						else
						{
							checkforDuplicateLibraryDictionary.Add( library.Key, library );
						}
					}
				}

				// Without duplicates no statement runs for libraries.
				if ( duplicateLibraries.Any() )
				{
					var groups = duplicateLibraries.GroupBy( item => item.Key, StringComparer.OrdinalIgnoreCase );
					// Holds each group's list after the winner has been moved to index 0; the
					// delete pass must use these lists, because enumerating groups again would
					// give read order back.
					var winnerOrderedLists = new List<List<Library>>();

					//update Location with winner LibraryIDs
					command.CommandText = "UPDATE Location SET LibraryID = @Winner WHERE LibraryID = @Loser";
					// Cleared so only @Winner and @Loser are attached when the loop starts.
					command.Parameters.Clear();
					var winnerParameter = command.AddParameterWithValue( "@Winner" );
					var loserParameter = command.AddParameterWithValue( "@Loser" );

					foreach ( var duplicateList in groups )
					{
						// ToList makes a new list, so moving the winner reorders this copy and not
						// the groups themselves.
						var list = duplicateList.ToList();
						// A library with both abbreviation and name is preferred as winner and
						// moved to the front, since the later loops treat index 0 as the winner.
						var winner = list.Find( item => !string.IsNullOrEmpty( item.Abbreviation ) && !string.IsNullOrEmpty( item.Name ) );
						if ( winner == null )
							winner = list[ 0 ];
						else if ( list.IndexOf( winner ) != 0 )
						{
							list.Remove( winner );
							list.Insert( 0, winner );
						}
						winnerOrderedLists.Add( list );

						// Notes of every loser with non-empty notes are appended to the winner's,
						// e.g. empty winner notes and losers with "x" and "y" give "x", a blank
						// line, then "y".
						bool updatedNotes = false;
						foreach ( var duplicate in list.Skip( 1 ) )
						{
							if ( !string.IsNullOrEmpty( duplicate.Notes ) )
							{
								updatedNotes = true;
								if ( string.IsNullOrEmpty( winner.Notes ) )
									winner.Notes = duplicate.Notes;
								else
									winner.Notes += "\r\n\r\n" + duplicate.Notes;
							}
						}

						if ( updatedNotes )
						{
							// UpdateNotesAsync clears the command's parameters and changes its
							// text, so the Location UPDATE text and the two parameters are
							// restored after it.
							await UpdateNotesAsync( winner.Notes, command, winner );
							command.Parameters.Clear();
							command.CommandText = "UPDATE Location SET LibraryID = @Winner WHERE LibraryID = @Loser";
							command.Parameters.Add( winnerParameter );
							command.Parameters.Add( loserParameter );
						}

						// Set after any restore above, so the value lands on the parameter as it
						// is attached now.
						winnerParameter.Value = winner.Id;
						// Unlike groups and keywords, the link update runs inside the same loop as
						// the winner choice, one group at a time.
						for ( int i = 1; i < list.Count; i++ )
						{
							var loser = list[ i ];
							loserParameter.Value = loser.Id;
							await command.ExecuteNonQueryAsync( cancellationToken );
						}
					}

					// Runs only after every group's locations point at their winners.
					command.CommandText = "DELETE FROM Library WHERE ID = @Loser";
					// Only @Loser stays attached for the DELETE.
					command.Parameters.Remove( winnerParameter );

					foreach ( var duplicateList in winnerOrderedLists )
					{
						var list = duplicateList.ToList();
						for ( int i = 1; i < list.Count; i++ )
						{
							var loser = list[ i ];
							loserParameter.Value = loser.Id;
							await command.ExecuteNonQueryAsync( cancellationToken );
						}
					}
				}
				#endregion

				#region Repair LOs with missing ReferenceID
				// Counts locations that have no reference at all.
				command.CommandText = "SELECT Count(*) FROM Location WHERE ReferenceID IS NULL";
				count = Convert.ToInt32( await command.ExecuteScalarAsync( cancellationToken ) );
				// Null ReferenceIDs are handled first, so the orphan check below only sees
				// non-null IDs that point nowhere.
				if ( count != 0 )
				{
					if ( helperReferenceID == Guid.Empty )
					{
						helperReferenceID = await InsertHelperReferenceAsync( command );
					}

					// This step logs one formatted line and a separator, without a row listing.
					log.AppendFormat( Resources.Strings.RepairIntegrity_Location_ReferenceNull, count );
					log.AppendLine();
					log.AppendLine( separatingLine );

					// Every null ReferenceID is set to the placeholder's ID.
					command.CommandText = "UPDATE Location SET ReferenceID = @ReferenceID WHERE ReferenceID IS NULL";
					command.Parameters.Clear();
					command.AddParameterWithValue( "@ReferenceID", helperReferenceID );
					await command.ExecuteNonQueryAsync( cancellationToken );
					command.Parameters.Clear();
					foundIntegrityIssues = true;
				}
				#endregion

				#region Repair Locations with non-existing ReferenceIDs
				// This count has no NOT NULL filter, but the null case was already fixed just
				// above, so it counts the same rows the UPDATE below touches.
				command.CommandText = "SELECT Count(*) FROM Location WHERE NOT EXISTS (SELECT Reference.ID FROM Reference WHERE Reference.ID = Location.ReferenceID)";
				count = Convert.ToInt32( await command.ExecuteScalarAsync( cancellationToken ) );
				if ( count != 0 )
				{
					foundIntegrityIssues = true;
					// Reuses the placeholder if an earlier step already created it.
					if ( helperReferenceID == Guid.Empty )
					{
						helperReferenceID = await InsertHelperReferenceAsync( command );
					}

					log.AppendLine().AppendLine( separatingLine );
					log.AppendFormat( Resources.Strings.RepairIntegrity_Location_ReferenceOrphaned, count ).AppendLine();
					log.AppendFormat( "({0})", "RepairIntegrity_Location_ReferenceOrphaned" ).AppendLine();
					log.AppendLine( separatingLine );

					// Ordered by ReferenceID so locations of the same missing reference appear
					// together.
					command.CommandText = "SELECT LO.ReferenceID, LO.ID, LO.Address, LO.ModifiedOn, LO.ModifiedBy FROM Location LO " +
															"WHERE NOT LO.ReferenceID IS NULL AND NOT EXISTS (SELECT Reference.ID FROM Reference WHERE Reference.ID = LO.ReferenceID) ORDER BY LO.ReferenceID";
					log.AppendFormat( "{0,-38} {1,-38} {2,-72} {3,-20} {4,-20}", "Missing ReferenceID", "Orphaned LocationID", "Location Address", "ModifiedOn", "ModifiedBy" ).AppendLine();
					using ( var deleteDataReader = await command.ExecuteReaderAsync( cancellationToken ) )
					{
						while ( deleteDataReader.Read() )
						{
							// The address is cut to 72 characters to fit its column.
							log.AppendFormat( "{0,-38} {1,-38} {2,-72} {3,-20} {4,-20}", StringUtility.ToStringSafe( deleteDataReader[ 0 ] ), StringUtility.ToStringSafe( deleteDataReader[ 1 ] ), StringUtility.Truncate( StringUtility.ToStringSafe( deleteDataReader[ 2 ] ), 72, true ), StringUtility.ToStringSafe( deleteDataReader[ 3 ] ), StringUtility.ToStringSafe( deleteDataReader[ 4 ] ) ).AppendLine();
						}
						log.AppendLine( separatingLine );
					}

					command.CommandText = "UPDATE Location SET ReferenceID = @ReferenceID WHERE NOT Location.ReferenceID IS NULL AND NOT EXISTS (SELECT Reference.ID FROM Reference WHERE Reference.ID = Location.ReferenceID)";
					command.Parameters.Clear();
					command.AddParameterWithValue( "@ReferenceID", helperReferenceID );
					await command.ExecuteNonQueryAsync( cancellationToken );
					command.Parameters.Clear();
				}
				#endregion

				#region Repair LOs with non-existing LibraryIDs
				// Null LibraryIDs are allowed and are not counted.
				command.CommandText = "SELECT Count(*) FROM Location WHERE NOT Location.LibraryID IS NULL AND NOT EXISTS (SELECT Library.ID FROM Library WHERE Library.ID = Location.LibraryID)";
				count = Convert.ToInt32( await command.ExecuteScalarAsync( cancellationToken ) );
				if ( count != 0 )
				{
					log.AppendFormat( Resources.Strings.RepairIntegrity_Location_InvalidLibrary, count );
					log.AppendLine();
					log.AppendLine( separatingLine );
					// A dangling LibraryID is cleared rather than deleting the location, since a
					// location without a library is allowed.
					command.CommandText = "UPDATE Location SET LibraryID = NULL WHERE NOT Location.LibraryID IS NULL AND NOT EXISTS (SELECT Library.ID FROM Library WHERE Library.ID = Location.LibraryID)";
					// Cleared before and after, because this UPDATE takes no parameters and none
					// should stay attached.
					command.Parameters.Clear();
					await command.ExecuteNonQueryAsync( cancellationToken );
					command.Parameters.Clear();
					foundIntegrityIssues = true;
				}
				#endregion
				#endregion

				//
				// Periodical
				//

				#region Periodical
				#region Remove duplicate Periodical entities

				var duplicatePeriodicals = new List<Periodical>();
				// Periodical duplicates are found by the same case-insensitive Key check.
				var checkforDuplicatePeriodicalDictionary = new Dictionary<string, Periodical>( StringComparer.OrdinalIgnoreCase );
				// Full periodical subset, so the loader below finds every column it maps.
				command.CommandText = DbCommandHelper.GetSelectStatement( null, CloudProjectSubset.PeriodicalFull, "", null, false, TargetIdType.EntityId );

				using ( var dataReader = await command.ExecuteReaderAsync( cancellationToken ) )
				{
					projectLoader.DataReader = dataReader;
					while ( dataReader.Read() )
					{
						Periodical periodical = projectLoader.LoadEntity<Periodical>( ( project, id ) => new Periodical( project, id, false ), CloudProjectSubset.PeriodicalFull );
						if ( checkforDuplicatePeriodicalDictionary.TryGetValue( periodical.Key, out var duplicatePeriodical ) )
						{
							if ( !duplicatePeriodicals.Contains( duplicatePeriodical ) )
							{
								duplicatePeriodicals.Add( duplicatePeriodical );
							}
							duplicatePeriodicals.Add( periodical );
						}
						else
						{
							checkforDuplicatePeriodicalDictionary.Add( periodical.Key, periodical );
						}
					}
				}

				// Unlike the other entity merges, this one sets foundIntegrityIssues and writes a
				// log line.
				if ( duplicatePeriodicals.Any() )
				{
					foundIntegrityIssues = true;
					// The resource string is written as it is, with no count.
					log.AppendFormat( Resources.Strings.RepairIntegrity_Periodical_Duplicate );

					var groups = duplicatePeriodicals.GroupBy( item => item.Key, StringComparer.OrdinalIgnoreCase );
					// Holds the reordered lists for the delete pass, as with libraries.
					var winnerOrderedLists = new List<List<Periodical>>();

					//update Reference with winner PeriodicalIDs
					command.CommandText = "UPDATE Reference SET PeriodicalID = @Winner WHERE PeriodicalID = @Loser";
					// Reference.PeriodicalID is a single column, so the re-pointing is a plain
					// UPDATE rather than OR IGNORE.
					command.Parameters.Clear();
					var winnerParameter = command.AddParameterWithValue( "@Winner" );
					var loserParameter = command.AddParameterWithValue( "@Loser" );

					foreach ( var duplicateList in groups )
					{
						// A new list per group, so moving the winner does not change the groups.
						var list = duplicateList.ToList();
						// The winner is the first periodical having both standard abbreviation and
						// name. Otherwise it is the first one read.
						var winner = list.Find( item => !string.IsNullOrEmpty( item.StandardAbbreviation ) && !string.IsNullOrEmpty( item.Name ) );
						if ( winner == null )
							winner = list[ 0 ];
						else if ( list.IndexOf( winner ) != 0 )
						{
							list.Remove( winner );
							list.Insert( 0, winner );
						}
						winnerOrderedLists.Add( list );

						bool updatedNotes = false;
						foreach ( var duplicate in list.Skip( 1 ) )
						{
							if ( !string.IsNullOrEmpty( duplicate.Notes ) )
							{
								updatedNotes = true;
								if ( string.IsNullOrEmpty( winner.Notes ) )
									winner.Notes = duplicate.Notes;
								else
									winner.Notes += "\r\n\r\n" + duplicate.Notes;
							}
						}
						if ( updatedNotes )
						{
							// After the notes write, the UPDATE text and both parameters are
							// restored before references are re-pointed.
							await UpdateNotesAsync( winner.Notes, command, winner );
							command.Parameters.Clear();
							command.CommandText = "UPDATE Reference SET PeriodicalID = @Winner WHERE PeriodicalID = @Loser";
							command.Parameters.Add( winnerParameter );
							command.Parameters.Add( loserParameter );
						}

						// Set after any restore, so the value lands on the parameter that is
						// attached now.
						winnerParameter.Value = winner.Id;
						for ( int i = 1; i < list.Count; i++ )
						{
							var loser = list[ i ];
							loserParameter.Value = loser.Id;
							await command.ExecuteNonQueryAsync( cancellationToken );
						}
					}

					// Runs only after every group's references point at their winners.
					command.CommandText = "DELETE FROM Periodical WHERE ID = @Loser";
					command.Parameters.Remove( winnerParameter );

					// The reordered lists are used, so the chosen winner at index 0 is never
					// deleted.
					foreach ( var duplicateList in winnerOrderedLists )
					{
						var list = duplicateList.ToList();
						for ( int i = 1; i < list.Count; i++ )
						{
							var loser = list[ i ];
							loserParameter.Value = loser.Id;
							await command.ExecuteNonQueryAsync( cancellationToken );
						}
					}

					// The closing separator is written after all periodical merges.
					log.AppendLine();
					log.AppendLine( separatingLine );
				}
				#endregion
				#endregion

				//
				// Person
				//

				#region Person
				#region Remove duplicate Person entities

				var duplicatePersons = new List<Person>();
				// Person duplicates are found by the same case-insensitive Key check; the winner
				// is chosen by how many name parts are filled.
				var checkforDuplicatePersonDictionary = new Dictionary<string, Person>( StringComparer.OrdinalIgnoreCase );
				command.CommandText = DbCommandHelper.GetSelectStatement( null, CloudProjectSubset.PersonFull, "", null, false, TargetIdType.EntityId );

				using ( var dataReader = await command.ExecuteReaderAsync( cancellationToken ) )
				{
					projectLoader.DataReader = dataReader;
					while ( dataReader.Read() )
					{
						Person person = projectLoader.LoadEntity<Person>( ( project, id ) => new Person( project, id, false ), CloudProjectSubset.PersonFull );
						if ( checkforDuplicatePersonDictionary.TryGetValue( person.Key, out var duplicatePerson ) )
						{
							if ( !duplicatePersons.Contains( duplicatePerson ) )
							{
								duplicatePersons.Add( duplicatePerson );
							}
							duplicatePersons.Add( person );
						}
						else
						{
							checkforDuplicatePersonDictionary.Add( person.Key, person );
						}
					}
				}

				if ( duplicatePersons.Any() )
				{
					// Deferred grouping; the reordered copies below are what the later loops use.
					var groups = duplicatePersons.GroupBy( item => item.Key, StringComparer.OrdinalIgnoreCase );
					// Holds the reordered lists used by every role-table update and by the delete.
					var winnerOrderedLists = new List<List<Person>>();

					foreach ( var group in groups )
					{
						var duplicateList = group.ToList();

						// Every group has at least two members, because a person enters
						// duplicatePersons only together with a match.
						if ( duplicateList.Count >= 2 )
						{
							// The winner is the first person with the most name parts filled,
							// tried from all five parts down to first and last name only.
							// Otherwise it is the first one read.
							var winner = duplicateList.Find( item => !string.IsNullOrEmpty( item.FirstName ) && !string.IsNullOrEmpty( item.MiddleName ) && !string.IsNullOrEmpty( item.LastName ) && !string.IsNullOrEmpty( item.Prefix ) && !string.IsNullOrEmpty( item.Suffix ) );
							if ( winner == null )
								winner = duplicateList.Find( item => !string.IsNullOrEmpty( item.FirstName ) && !string.IsNullOrEmpty( item.MiddleName ) && !string.IsNullOrEmpty( item.LastName ) && !string.IsNullOrEmpty( item.Prefix ) );
							if ( winner == null )
								winner = duplicateList.Find( item => !string.IsNullOrEmpty( item.FirstName ) && !string.IsNullOrEmpty( item.MiddleName ) && !string.IsNullOrEmpty( item.LastName ) );
							if ( winner == null )
								winner = duplicateList.Find( item => !string.IsNullOrEmpty( item.FirstName ) && !string.IsNullOrEmpty( item.LastName ) );
							if ( winner == null )
								winner = duplicateList[ 0 ];
							else if ( duplicateList.IndexOf( winner ) != 0 )
							{
								duplicateList.Remove( winner );
								duplicateList.Insert( 0, winner );
							}
							// Each list is stored after reordering, so index 0 is the chosen
							// winner in every later loop.
							winnerOrderedLists.Add( duplicateList );

							bool updatedNotes = false;
							foreach ( var duplicate in duplicateList.Skip( 1 ) )
							{
								if ( !string.IsNullOrEmpty( duplicate.Notes ) )
								{
									updatedNotes = true;
									if ( string.IsNullOrEmpty( winner.Notes ) )
										winner.Notes = duplicate.Notes;
									else
										winner.Notes += "\r\n\r\n" + duplicate.Notes;
								}
							}

							// The winner's Person row is written only when a loser contributed
							// notes.
							if ( updatedNotes )
							{
								await UpdateNotesAsync( winner.Notes, command, winner );
								command.Parameters.Clear();
							}

						}
					}

					// Each role table is re-pointed in its own pass. OR IGNORE lets a reference
					// keep a single link when both the winner and a loser were attached to it.
					command.CommandText = "UPDATE OR IGNORE ReferenceAuthor SET PersonID = @Winner WHERE PersonID = @Loser";
					// Cleared so the notes parameters from UpdateNotesAsync are gone before the
					// role-table loops.
					command.Parameters.Clear();
					var winnerParameter = command.AddParameterWithValue( "@Winner" );
					var loserParameter = command.AddParameterWithValue( "@Loser" );

					// Uses the reordered lists rather than groups, so the chosen winner receives
					// the links.
					foreach ( var duplicateList in winnerOrderedLists )
					{
						var list = duplicateList.ToList();
						var winner = list[ 0 ];
						winnerParameter.Value = winner.Id;

						for ( int i = 1; i < list.Count; i++ )
						{
							var loser = list[ i ];
							loserParameter.Value = loser.Id;
							await command.ExecuteNonQueryAsync( cancellationToken );
						}
					}

					// The same two parameters stay attached for each role table; only the
					// statement text changes.
					command.CommandText = "UPDATE OR IGNORE ReferenceCollaborator SET PersonID = @Winner WHERE PersonID = @Loser";
					foreach ( var duplicateList in winnerOrderedLists )
					{
						var list = duplicateList.ToList();
						var winner = list[ 0 ];
						winnerParameter.Value = winner.Id;

						for ( int i = 1; i < list.Count; i++ )
						{
							var loser = list[ i ];
							loserParameter.Value = loser.Id;
							await command.ExecuteNonQueryAsync( cancellationToken );
						}
					}

					command.CommandText = "UPDATE OR IGNORE ReferenceEditor SET PersonID = @Winner WHERE PersonID = @Loser";
					foreach ( var duplicateList in winnerOrderedLists )
					{
						var list = duplicateList.ToList();
						var winner = list[ 0 ];
						winnerParameter.Value = winner.Id;

						for ( int i = 1; i < list.Count; i++ )
						{
							var loser = list[ i ];
							loserParameter.Value = loser.Id;
							await command.ExecuteNonQueryAsync( cancellationToken );
						}
					}

					command.CommandText = "UPDATE OR IGNORE ReferenceOrganization SET PersonID = @Winner WHERE PersonID = @Loser";
					foreach ( var duplicateList in winnerOrderedLists )
					{
						var list = duplicateList.ToList();
						var winner = list[ 0 ];
						winnerParameter.Value = winner.Id;

						for ( int i = 1; i < list.Count; i++ )
						{
							var loser = list[ i ];
							loserParameter.Value = loser.Id;
							await command.ExecuteNonQueryAsync( cancellationToken );
						}
					}

					command.CommandText = "UPDATE OR IGNORE ReferenceOthersInvolved SET PersonID = @Winner WHERE PersonID = @Loser";
					foreach ( var duplicateList in winnerOrderedLists )
					{
						var list = duplicateList.ToList();
						var winner = list[ 0 ];
						winnerParameter.Value = winner.Id;

						for ( int i = 1; i < list.Count; i++ )
						{
							var loser = list[ i ];
							loserParameter.Value = loser.Id;
							await command.ExecuteNonQueryAsync( cancellationToken );
						}
					}

					command.CommandText = "UPDATE OR IGNORE ReferenceTranslator SET PersonID = @Winner WHERE PersonID = @Loser";
					foreach ( var duplicateList in winnerOrderedLists )
					{
						var list = duplicateList.ToList();
						var winner = list[ 0 ];
						winnerParameter.Value = winner.Id;

						for ( int i = 1; i < list.Count; i++ )
						{
							var loser = list[ i ];
							loserParameter.Value = loser.Id;
							await command.ExecuteNonQueryAsync( cancellationToken );
						}
					}

					// SeriesTitleEditor is the last of seven role tables; all seven point at the
					// winner before any loser is deleted.
					command.CommandText = "UPDATE OR IGNORE SeriesTitleEditor SET PersonID = @Winner WHERE PersonID = @Loser";
					foreach ( var duplicateList in winnerOrderedLists )
					{
						var list = duplicateList.ToList();
						var winner = list[ 0 ];
						winnerParameter.Value = winner.Id;

						for ( int i = 1; i < list.Count; i++ )
						{
							var loser = list[ i ];
							loserParameter.Value = loser.Id;
							await command.ExecuteNonQueryAsync( cancellationToken );
						}
					}

					// Runs only after all seven role tables have been re-pointed.
					command.CommandText = "DELETE FROM Person WHERE ID = @Loser";
					command.Parameters.Remove( winnerParameter );

					// The reordered lists are used, so the chosen winner at index 0 is kept.
					foreach ( var duplicateList in winnerOrderedLists )
					{
						var list = duplicateList.ToList();
						for ( int i = 1; i < list.Count; i++ )
						{
							var loser = list[ i ];
							loserParameter.Value = loser.Id;
							await command.ExecuteNonQueryAsync( cancellationToken );
						}
					}
				}
				#endregion
				#endregion

				//
				// Publisher
				//

				#region Publisher
				#region Remove duplicate Publisher entities

				var duplicatePublishers = new List<Publisher>();
				// Publisher duplicates use the same detection; the first row read wins, and only
				// ReferencePublisher is re-pointed.
				var checkforDuplicatePublisherDictionary = new Dictionary<string, Publisher>( StringComparer.OrdinalIgnoreCase );
				command.CommandText = DbCommandHelper.GetSelectStatement( null, CloudProjectSubset.PublisherFull, "", null, false, TargetIdType.EntityId );

				using ( var dataReader = await command.ExecuteReaderAsync( cancellationToken ) )
				{
					projectLoader.DataReader = dataReader;
					while ( dataReader.Read() )
					{
						Publisher publisher = projectLoader.LoadEntity<Publisher>( ( project, id ) => new Publisher( project, id, false ), CloudProjectSubset.PublisherFull );
						if ( checkforDuplicatePublisherDictionary.TryGetValue( publisher.Key, out var duplicatePublisher ) )
						{
							if ( !duplicatePublishers.Contains( duplicatePublisher ) )
							{
								duplicatePublishers.Add( duplicatePublisher );
							}
							duplicatePublishers.Add( publisher );
						}
						else
						{
							checkforDuplicatePublisherDictionary.Add( publisher.Key, publisher );
						}
					}
				}

				if ( duplicatePublishers.Any() )
				{
					// Deferred grouping, enumerated again by each loop below in the same order.
					var groups = duplicatePublishers.GroupBy( item => item.Key, StringComparer.OrdinalIgnoreCase );

					foreach ( var group in groups )
					{
						var duplicateList = group.ToList();

						if ( duplicateList.Count >= 2 )
						{
							// No content-based choice for publishers: index 0 in read order wins.
							var winner = duplicateList[ 0 ];
							bool updatedNotes = false;
							foreach ( var duplicate in duplicateList.Skip( 1 ) )
							{
								if ( !string.IsNullOrEmpty( duplicate.Notes ) )
								{
									updatedNotes = true;
									if ( string.IsNullOrEmpty( winner.Notes ) )
										winner.Notes = duplicate.Notes;
									else
										winner.Notes += "\r\n\r\n" + duplicate.Notes;
								}
							}
							if ( updatedNotes )
							{
								await UpdateNotesAsync( winner.Notes, command, winner );
								command.Parameters.Clear();
							}

						}
					}

					// Cleared so the notes parameters are gone before the link update.
					command.CommandText = "UPDATE OR IGNORE ReferencePublisher SET PublisherID = @Winner WHERE PublisherID = @Loser";
					command.Parameters.Clear();
					var winnerParameter = command.AddParameterWithValue( "@Winner" );
					var loserParameter = command.AddParameterWithValue( "@Loser" );

					foreach ( var duplicateList in groups )
					{
						var list = duplicateList.ToList();
						var winner = list[ 0 ];
						winnerParameter.Value = winner.Id;

						for ( int i = 1; i < list.Count; i++ )
						{
							var loser = list[ i ];
							loserParameter.Value = loser.Id;
							await command.ExecuteNonQueryAsync( cancellationToken );
						}
					}

					// Runs only after ReferencePublisher points at the winners.
					command.CommandText = "DELETE FROM Publisher WHERE ID = @Loser";
					command.Parameters.Remove( winnerParameter );

					foreach ( var duplicateList in groups )
					{
						var list = duplicateList.ToList();
						for ( int i = 1; i < list.Count; i++ )
						{
							var loser = list[ i ];
							loserParameter.Value = loser.Id;
							await command.ExecuteNonQueryAsync( cancellationToken );
						}
					}
				}
				#endregion
				#endregion

				//
				// Reference
				//

				#region Reference
				#region Repair Reference shortTitles
				command.CommandText = "select ID, ShortTitle from Reference where length(ShortTitle) > 256";
				// Long titles are cut to the limits used here, 256 characters for ShortTitle and
				// 1000 for Title, e.g. a 300-character short title keeps its first 256 characters.
				var referenceStubs = new List<( Guid , string )>();
				// IDs and full titles are collected first, because the reader must be closed
				// before the UPDATEs run.
				using ( var dataReader = await command.ExecuteReaderAsync( cancellationToken ) )
				{
					while ( dataReader.Read() )
					{
						// GetString reads the full stored title.
						referenceStubs.Add( (dataReader.GetGuid( 0 ), dataReader.GetString( 1 ) ) );
					}
				}
				// No long titles means no update.
				if ( referenceStubs.Any() )
				{
					// The table name is written in lower case; SQLite matches table names without
					// regard to case.
					command.CommandText = "update reference set ShortTitle = @ShortTitle where ID = @ID";
					// Parameters are added on the SQLite command with explicit DbType, so the ID
					// binds as a Guid.
					var IDparameter = ( (System.Data.SQLite.SQLiteCommand)command ).Parameters.Add( "@ID", DbType.Guid );
					var shortTitleParameter = ( (System.Data.SQLite.SQLiteCommand)command ).Parameters.Add( "@ShortTitle", DbType.String );

					// Each reference gets its own UPDATE with its cut title.
					foreach ( var item in referenceStubs )
					{
						IDparameter.Value = item.Item1;
						// The SELECT returned only titles longer than 256 characters, and the C#
						// length is at least the SQLite character count, so Substring never runs
						// past the end.
						shortTitleParameter.Value = item.Item2.Substring( 0, 256 );
						// Executed synchronously, so this step does not observe the cancellation
						// token.
						command.ExecuteNonQuery();
					}
					// Cleared so @ID and @ShortTitle do not stay attached.
					command.Parameters.Clear();
				}
				#endregion

				#region Repair Reference title
				// Same approach for Title, with a limit of 1000 characters.
				command.CommandText = "select ID, Title from Reference where length(Title) > 1000";
				// The list is reused and emptied first.
				referenceStubs.Clear();
				using ( var dataReader = await command.ExecuteReaderAsync( cancellationToken ) )
				{
					while ( dataReader.Read() )
					{
						referenceStubs.Add( ( dataReader.GetGuid( 0 ), dataReader.GetString( 1 ) ) );
					}
				}
				if ( referenceStubs.Any() )
				{
					command.CommandText = "update reference set Title = @Title where ID = @ID";
					var IDparameter = ( (System.Data.SQLite.SQLiteCommand)command ).Parameters.Add( "@ID", DbType.Guid );
					var titleParameter = ( (System.Data.SQLite.SQLiteCommand)command ).Parameters.Add( "@Title", DbType.String );

					foreach ( var item in referenceStubs )
					{
						IDparameter.Value = item.Item1;
						// Keeps the first 1000 characters; every title here is longer than that.
						titleParameter.Value = item.Item2.Substring( 0, 1000 );
						command.ExecuteNonQuery();
					}
					command.Parameters.Clear();
				}
				#endregion

				#region Reference with missing or broken ReferenceType
				// The valid types come from ReferenceType.GetReferenceTypes and are inlined as
				// quoted literals, e.g. 'Book', 'Unknown'. Any value outside that list, or empty,
				// is reset to Unknown.
				var allReferenceTypes = String.Join( ", ", ReferenceType.GetReferenceTypes().Select( item => $"'{item.ReferenceTypeId.ToString()}'" ) );
				// Counts types that are null, empty or not in the list built above.
				command.CommandText = $"SELECT COUNT (*) FROM Reference WHERE ReferenceType IS NULL OR ReferenceType = '' OR ReferenceType NOT IN ({allReferenceTypes})";
				count = Convert.ToInt32( await command.ExecuteScalarAsync( cancellationToken ) );

				if ( count != 0 )
				{
					foundIntegrityIssues = true;
					log.AppendLine().AppendLine( separatingLine );
					log.AppendFormat( Resources.Strings.RepairIntegrity_Reference_InvalidReferenceType, count ).AppendLine();
					log.AppendFormat( "({0})", "RepairIntegrity_Reference_InvalidReferenceType" ).AppendLine();
					log.AppendLine( separatingLine );

					// Same filter as the count, listing each reference's ID, short title and
					// stored type.
					command.CommandText = $"SELECT ID, ShortTitle, ReferenceType FROM Reference WHERE ReferenceType IS NULL OR ReferenceType = '' OR ReferenceType NOT IN ({allReferenceTypes})";
					log.AppendFormat( "{0,-38} {1,-38} {2, -38}", "ReferenceID", "ShortTitle", "ReferenceType" ).AppendLine();
					using ( var dataReader = await command.ExecuteReaderAsync( cancellationToken ) )
					{
						while ( dataReader.Read() )
						{
							log.AppendFormat( "{0,-38} {1,-38} {2, -38}", StringUtility.ToStringSafe( dataReader[ 0 ] ), StringUtility.ToStringSafe( dataReader[ 1 ] ), StringUtility.ToStringSafe( dataReader[ 2 ] ) ).AppendLine();
						}
						log.AppendLine( separatingLine );
					}

					// 'Unknown' is the same text that ReferenceTypeId.Unknown.ToString() produces
					// elsewhere in this file.
					command.CommandText = $"UPDATE Reference SET ReferenceType = 'Unknown' WHERE ReferenceType IS NULL OR ReferenceType = '' OR ReferenceType NOT IN ({allReferenceTypes})";
					rowsAffected = await command.ExecuteNonQueryAsync( cancellationToken );
				}
				#endregion

				#region Repair Reference with non-existing PeriodicalIDs
				var emptyGuid = Guid.Empty.ToString();
				// Blank and all-zero periodical IDs are turned into null first, so they are not
				// counted or listed as missing periodicals.
				command.CommandText = $"UPDATE Reference SET PeriodicalID = NULL WHERE PeriodicalID = '' OR PeriodicalID = '{emptyGuid}'";
				await command.ExecuteNonQueryAsync( cancellationToken );

				// Counts references whose non-null PeriodicalID matches no periodical.
				command.CommandText = "SELECT Count(*) FROM Reference WHERE NOT Reference.PeriodicalID IS NULL AND NOT EXISTS (SELECT Periodical.ID FROM Periodical WHERE Periodical.ID = Reference.PeriodicalID)";
				count = Convert.ToInt32( await command.ExecuteScalarAsync( cancellationToken ) );
				if ( count != 0 )
				{
					foundIntegrityIssues = true;
					log.AppendLine().AppendLine( separatingLine );
					log.AppendFormat( Resources.Strings.RepairIntegrity_Reference_PeriodicalNonExistent, count ).AppendLine();
					log.AppendFormat( "({0})", "RepairIntegrity_Reference_PeriodicalNonExistent" ).AppendLine();
					log.AppendLine( separatingLine );

					// Ordered by periodical and title so references to the same missing periodical
					// appear together.
					command.CommandText = "SELECT PeriodicalID, ID, ShortTitle FROM Reference WHERE NOT PeriodicalID IS NULL AND NOT EXISTS (SELECT PeriodicalID FROM Periodical WHERE Periodical.ID = Reference .PeriodicalID) ORDER BY PeriodicalID, ShortTitle";
					log.AppendFormat( "{0,-38} {1,-38} {2}", "Missing PeriocidalID", "ReferenceID", "ShortTitle" ).AppendLine();
					using ( var deleteDataReader = await command.ExecuteReaderAsync( cancellationToken ) )
					{
						while ( deleteDataReader.Read() )
						{
							log.AppendFormat( "{0,-38} {1,-38} {2}", StringUtility.ToStringSafe( deleteDataReader[ 0 ] ), StringUtility.ToStringSafe( deleteDataReader[ 1 ] ), StringUtility.ToStringSafe( deleteDataReader[ 2 ] ) ).AppendLine();
						}
						log.AppendLine( separatingLine );
					}

					// The reference is kept; only its periodical link is cleared.
					command.CommandText = "UPDATE Reference SET PeriodicalID = NULL WHERE NOT Reference.PeriodicalID IS NULL AND NOT EXISTS (SELECT Periodical.ID FROM Periodical WHERE Periodical.ID = Reference.PeriodicalID)";
					rowsAffected = await command.ExecuteNonQueryAsync( cancellationToken );
				}
				#endregion

				#region Repair Reference with non-existing SeriesTitleID
				// Empty-string series IDs are nulled first for the same reason.
				command.CommandText = "UPDATE Reference SET SeriesTitleID = NULL WHERE SeriesTitleID = ''";
				await command.ExecuteNonQueryAsync( cancellationToken );

				// Counts references whose non-null SeriesTitleID matches no series title.
				command.CommandText = "SELECT Count(*) FROM Reference WHERE NOT Reference.SeriesTitleID IS NULL AND NOT EXISTS (SELECT SeriesTitle.ID FROM SeriesTitle WHERE SeriesTitle.ID = Reference.SeriesTitleID)";
				count = Convert.ToInt32( await command.ExecuteScalarAsync( cancellationToken ) );
				if ( count != 0 )
				{
					foundIntegrityIssues = true;
					log.AppendLine().AppendLine( separatingLine );
					log.AppendFormat( Resources.Strings.RepairIntegrity_Reference_SeriesTitleNonExistent, count ).AppendLine();
					log.AppendFormat( "({0})", "RepairIntegrity_Reference_SeriesTitleNonExistent" ).AppendLine();
					log.AppendLine( separatingLine );

					command.CommandText = "SELECT SeriesTitleID, ID, ShortTitle FROM Reference WHERE NOT SeriesTitleID IS NULL AND NOT EXISTS (SELECT SeriesTitle.ID FROM SeriesTitle WHERE SeriesTitle.ID = Reference.SeriesTitleID) ORDER BY SeriesTitleID, ShortTitle";
					log.AppendFormat( "{0,-38} {1,-38} {2}", "Missing SeriesTitleID", "ReferenceID", "ShortTitle" ).AppendLine();
					using ( var deleteDataReader = await command.ExecuteReaderAsync( cancellationToken ) )
					{
						while ( deleteDataReader.Read() )
						{
							log.AppendFormat( "{0,-38} {1,-38} {2}", StringUtility.ToStringSafe( deleteDataReader[ 0 ] ), StringUtility.ToStringSafe( deleteDataReader[ 1 ] ), StringUtility.ToStringSafe( deleteDataReader[ 2 ] ) ).AppendLine();
						}
						log.AppendLine( separatingLine );
					}

					// The reference is kept; only its series title link is cleared.
					command.CommandText = "UPDATE Reference SET SeriesTitleID = NULL WHERE NOT Reference.SeriesTitleID IS NULL AND NOT EXISTS (SELECT SeriesTitle.ID FROM SeriesTitle WHERE SeriesTitle.ID = Reference.SeriesTitleID)";
					rowsAffected = await command.ExecuteNonQueryAsync( cancellationToken );
				}
				#endregion

				#region Repair ReferenceAuthor

				#region Delete ReferenceAuthor entities with null-valued PersonID
				// Author links are checked in four steps: null person, null reference, missing
				// person, missing reference.
				command.CommandText = "DELETE FROM ReferenceAuthor WHERE ReferenceAuthor.PersonID IS NULL";
				rowsAffected = await command.ExecuteNonQueryAsync( cancellationToken );
				if ( rowsAffected != 0 )
				{
					log.AppendFormat( Resources.Strings.RepairIntegrity_ReferenceAuthor_PersonNull, rowsAffected );
					log.AppendLine();
					log.AppendLine( separatingLine );
					foundIntegrityIssues = true;
				}
				#endregion

				#region Delete ReferenceAuthor entities with null-valued ReferenceID
				command.CommandText = "DELETE FROM ReferenceAuthor WHERE ReferenceAuthor.ReferenceID IS NULL";
				rowsAffected = await command.ExecuteNonQueryAsync( cancellationToken );
				if ( rowsAffected != 0 )
				{
					log.AppendFormat( Resources.Strings.RepairIntegrity_ReferenceAuthor_ReferenceNull, rowsAffected );
					log.AppendLine();
					log.AppendLine( separatingLine );
					foundIntegrityIssues = true;
				}
				#endregion

				#region Delete ReferenceAuthor entities with PersonID that does not exist (anymore)
				// This comes after the person merge, so author rows still naming a deleted loser,
				// left by OR IGNORE, are among those counted here.
				command.CommandText = "SELECT COUNT (*) FROM ReferenceAuthor WHERE NOT EXISTS (SELECT Person.ID FROM Person WHERE Person.ID = ReferenceAuthor.PersonID)";
				count = Convert.ToInt32( await command.ExecuteScalarAsync( cancellationToken ) );
				if ( count != 0 )
				{
					foundIntegrityIssues = true;
					log.AppendLine().AppendLine( separatingLine );
					log.AppendFormat( Resources.Strings.RepairIntegrity_ReferenceAuthor_PersonOrphaned, count ).AppendLine();
					log.AppendFormat( "({0})", "RepairIntegrity_ReferenceAuthor_PersonOrphaned" ).AppendLine();
					log.AppendLine( separatingLine );

					// The LEFT JOIN adds the reference's short title; it is null when the
					// reference is missing too.
					command.CommandText = "SELECT RA.PersonID, RA.ReferenceID, RF.ShortTitle " +
															" FROM ReferenceAuthor RA " +
															"LEFT JOIN Reference RF ON RA.ReferenceID = RF.ID " +
															"WHERE NOT EXISTS (SELECT Person.ID FROM Person WHERE Person.ID = RA.PersonID) ORDER BY RA.PersonID";
					log.AppendFormat( "{0,-38} {1,-38} {2}", "Missing PersonID", "ReferenceID", "ShortTitle" ).AppendLine();
					using ( var deleteDataReader = await command.ExecuteReaderAsync( cancellationToken ) )
					{
						while ( deleteDataReader.Read() )
						{
							log.AppendFormat( "{0,-38} {1,-38} {2}", StringUtility.ToStringSafe( deleteDataReader[ 0 ] ), StringUtility.ToStringSafe( deleteDataReader[ 1 ] ), StringUtility.ToStringSafe( deleteDataReader[ 2 ] ) ).AppendLine();
						}
						log.AppendLine( separatingLine );
					}

					// Same predicate as the count and the listing.
					command.CommandText = "DELETE FROM ReferenceAuthor WHERE NOT EXISTS (SELECT Person.ID FROM Person WHERE Person.ID = ReferenceAuthor.PersonID)";
					rowsAffected = await command.ExecuteNonQueryAsync( cancellationToken );
				}
				#endregion

				#region Delete ReferenceAuthor entities with ReferenceID that does not exist (anymore)
				// Counts author links whose reference no longer exists.
				command.CommandText = "SELECT COUNT (*) FROM ReferenceAuthor WHERE NOT EXISTS (SELECT Reference.ID FROM Reference WHERE Reference.ID = ReferenceAuthor.ReferenceID)";
				count = Convert.ToInt32( await command.ExecuteScalarAsync( cancellationToken ) );
				if ( count != 0 )
				{
					foundIntegrityIssues = true;
					log.AppendLine().AppendLine( separatingLine );
					log.AppendFormat( Resources.Strings.RepairIntegrity_ReferenceAuthor_ReferenceOrphaned, count ).AppendLine();
					log.AppendFormat( "({0})", "RepairIntegrity_ReferenceAuthor_ReferenceOrphaned" ).AppendLine();
					log.AppendLine( separatingLine );

					// The LEFT JOIN adds the author's name parts; rows are ordered by reference,
					// then name.
					command.CommandText = "SELECT RA.ReferenceID, PE.LastName, PE.FirstName, PE.MiddleName FROM ReferenceAuthor RA " +
															"LEFT JOIN Person PE ON RA.PersonID = PE.ID " +
															"WHERE NOT EXISTS (SELECT Reference.ID FROM Reference WHERE Reference.ID = RA.ReferenceID) ORDER BY RA.ReferenceID, PE.LastName, PE.FirstName, PE.MiddleName";
					log.AppendFormat( "{0,-38} {1,-38} {2,-15} {3,-15}", "Missing ReferenceID", "Author LastName", "FirstName", "MiddleName" ).AppendLine();
					using ( var deleteDataReader = await command.ExecuteReaderAsync( cancellationToken ) )
					{
						while ( deleteDataReader.Read() )
						{
							log.AppendFormat( "{0,-38} {1,-38} {2,-15} {3,-15}", StringUtility.ToStringSafe( deleteDataReader[ 0 ] ), StringUtility.ToStringSafe( deleteDataReader[ 1 ] ), StringUtility.ToStringSafe( deleteDataReader[ 2 ] ), StringUtility.ToStringSafe( deleteDataReader[ 3 ] ) ).AppendLine();
						}
						log.AppendLine( separatingLine );
					}

					command.CommandText = "DELETE FROM ReferenceAuthor WHERE NOT EXISTS (SELECT Reference.ID FROM Reference WHERE Reference.ID = ReferenceAuthor.ReferenceID)";
					rowsAffected = await command.ExecuteNonQueryAsync( cancellationToken );
				}
				#endregion

				#endregion

				#region Fix ReferenceCategory

				#region Delete ReferenceCategory entities with null-valued CategoryID
				// Null category links are deleted before the orphan checks.
				command.CommandText = "DELETE FROM ReferenceCategory WHERE ReferenceCategory.CategoryID IS NULL";
				rowsAffected = await command.ExecuteNonQueryAsync( cancellationToken );
				if ( rowsAffected != 0 )
				{

					foundIntegrityIssues = true;
					log.AppendFormat( Resources.Strings.RepairIntegrity_ReferenceCategory_CategoryNull, rowsAffected );
					log.AppendLine();
					log.AppendLine( separatingLine );
				}
				#endregion

				#region Delete ReferenceCategory entities with null-valued ReferenceID
				command.CommandText = "DELETE FROM ReferenceCategory WHERE ReferenceCategory.ReferenceID IS NULL";
				rowsAffected = await command.ExecuteNonQueryAsync( cancellationToken );
				if ( rowsAffected != 0 )
				{
					log.AppendFormat( Resources.Strings.RepairIntegrity_ReferenceCategory_ReferenceNull, rowsAffected );
					log.AppendLine();
					log.AppendLine( separatingLine );
					foundIntegrityIssues = true;
				}
				#endregion

				#region Delete ReferenceCategory entities with CategoryID that does not exist (anymore)
				// Null CategoryIDs are already gone, so this counts only links to categories that
				// no longer exist.
				command.CommandText = "SELECT COUNT (*) FROM ReferenceCategory WHERE NOT EXISTS (SELECT Category.ID FROM Category WHERE Category.ID = ReferenceCategory.CategoryID)";
				count = Convert.ToInt32( await command.ExecuteScalarAsync( cancellationToken ) );
				if ( count != 0 )
				{
					foundIntegrityIssues = true;
					log.AppendLine().AppendLine( separatingLine );
					log.AppendFormat( Resources.Strings.RepairIntegrity_ReferenceCategory_CategoryOrphaned, count ).AppendLine();
					log.AppendFormat( "({0})", "RepairIntegrity_ReferenceCategory_CategoryOrphaned" ).AppendLine();
					log.AppendLine( separatingLine );

					command.CommandText = "SELECT  RC.CategoryID, RC.ReferenceID, RF.ShortTitle " +
															"FROM ReferenceCategory RC " +
															"LEFT JOIN Reference RF ON RC.ReferenceID = RF.ID " +
															"WHERE NOT EXISTS (SELECT Category.ID FROM Category WHERE Category.ID = RC.CategoryID) ORDER BY RC.CategoryID";
					log.AppendFormat( "{0,-38} {1,-38} {2}", "Missing CategoryID", "ReferenceID", "ShortTitle" ).AppendLine();
					using ( var deleteDataReader = await command.ExecuteReaderAsync( cancellationToken ) )
					{
						while ( deleteDataReader.Read() )
						{
							log.AppendFormat( "{0,-38} {1,-38} {2}", StringUtility.ToStringSafe( deleteDataReader[ 0 ] ), StringUtility.ToStringSafe( deleteDataReader[ 1 ] ), StringUtility.ToStringSafe( deleteDataReader[ 2 ] ) ).AppendLine();
						}
						log.AppendLine( separatingLine );
					}

					command.CommandText = "DELETE FROM ReferenceCategory WHERE NOT EXISTS (SELECT Category.ID FROM Category WHERE Category.ID = ReferenceCategory.CategoryID)";
					rowsAffected = await command.ExecuteNonQueryAsync( cancellationToken );
				}
				#endregion

				#region Delete ReferenceCategory entities with ReferenceID that does not exist (anymore)
				// The count, listing and delete differ in their null filters, but both columns'
				// nulls were deleted just above, so all three address the same rows.
				command.CommandText = "SELECT Count(*) FROM ReferenceCategory RC WHERE NOT RC.ReferenceID IS NULL AND NOT EXISTS (SELECT Reference.ID FROM Reference WHERE Reference.ID = RC.ReferenceID)";

				count = Convert.ToInt32( await command.ExecuteScalarAsync( cancellationToken ) );
				if ( count != 0 )
				{
					foundIntegrityIssues = true;
					log.AppendLine().AppendLine( separatingLine );
					log.AppendFormat( Resources.Strings.RepairIntegrity_ReferenceCategory_ReferenceOrphaned, count ).AppendLine();
					log.AppendFormat( "({0})", "RepairIntegrity_ReferenceCategory_ReferenceOrphaned" ).AppendLine();
					log.AppendLine( separatingLine );

					// The LEFT JOIN adds the category's name for the log.
					command.CommandText = "SELECT RC.ReferenceID, RC.CategoryID, CY.Name FROM ReferenceCategory RC " +
															"LEFT JOIN Category CY ON RC.CategoryID = CY.ID " +
															"WHERE NOT RC.ReferenceID IS NULL AND NOT RC.CategoryID IS NULL AND NOT EXISTS (SELECT Reference.ID FROM Reference WHERE Reference.ID = RC.ReferenceID) ORDER BY ReferenceID";
					log.AppendFormat( "{0,-38} {1,-38} {2,-50}", "Missing ReferenceID", "Orphaned CategoryID", "CategoryName" ).AppendLine();
					using ( var deleteDataReader = await command.ExecuteReaderAsync( cancellationToken ) )
					{
						while ( deleteDataReader.Read() )
						{
							// The category name is cut to 50 characters to fit its column.
							log.AppendFormat( "{0,-38} {1,-38} {2,-50}", StringUtility.ToStringSafe( deleteDataReader[ 0 ] ), StringUtility.ToStringSafe( deleteDataReader[ 1 ] ), StringUtility.Truncate( StringUtility.ToStringSafe( deleteDataReader[ 2 ] ), 50, true ) ).AppendLine();
						}
						log.AppendLine( separatingLine );
					}

					command.CommandText = "DELETE FROM ReferenceCategory WHERE NOT EXISTS (SELECT Reference.ID FROM Reference WHERE Reference.ID = ReferenceCategory.ReferenceID)";
					rowsAffected = await command.ExecuteNonQueryAsync( cancellationToken );
				}
				#endregion

				#endregion

				#region Repair ReferenceCollaborator
				#region Delete ReferenceCollaborator entities with null-valued PersonID
				// Collaborator links are deleted directly in four steps, using each DELETE's row
				// count for the log.
				command.CommandText = "DELETE FROM ReferenceCollaborator WHERE ReferenceCollaborator.PersonID IS NULL";
				rowsAffected = await command.ExecuteNonQueryAsync( cancellationToken );
				if ( rowsAffected != 0 )
				{
					log.AppendFormat( Resources.Strings.RepairIntegrity_ReferenceCollaborator_PersonNull, rowsAffected );
					log.AppendLine();
					log.AppendLine( separatingLine );
					foundIntegrityIssues = true;
				}
				#endregion

				#region Delete ReferenceCollaborator entities with null-valued ReferenceID
				command.CommandText = "DELETE FROM ReferenceCollaborator WHERE ReferenceCollaborator.ReferenceID IS NULL";
				rowsAffected = await command.ExecuteNonQueryAsync( cancellationToken );
				if ( rowsAffected != 0 )
				{
					log.AppendFormat( Resources.Strings.RepairIntegrity_ReferenceCollaborator_ReferenceNull, rowsAffected );
					log.AppendLine();
					log.AppendLine( separatingLine );
					foundIntegrityIssues = true;
				}
				#endregion

				#region Delete ReferenceCollaborator entities with PersonID that does not exist (anymore)
				// Runs after the person merge, so rows left naming a deleted loser are removed
				// here.
				command.CommandText = "DELETE FROM ReferenceCollaborator WHERE NOT EXISTS (SELECT Person.ID FROM Person WHERE Person.ID = ReferenceCollaborator.PersonID)";
				rowsAffected = await command.ExecuteNonQueryAsync( cancellationToken );
				if ( rowsAffected != 0 )
				{
					log.AppendFormat( Resources.Strings.RepairIntegrity_ReferenceCollaborator_PersonOrphaned, rowsAffected );
					log.AppendLine();
					log.AppendLine( separatingLine );
					foundIntegrityIssues = true;
				}
				#endregion

				#region Delete ReferenceCollaborator entities with ReferenceID that does not exist (anymore)
				command.CommandText = "DELETE FROM ReferenceCollaborator WHERE NOT EXISTS (SELECT Reference.ID FROM Reference WHERE Reference.ID = ReferenceCollaborator.ReferenceID)";
				rowsAffected = await command.ExecuteNonQueryAsync( cancellationToken );
				if ( rowsAffected != 0 )
				{
					log.AppendFormat( Resources.Strings.RepairIntegrity_ReferenceCollaborator_ReferenceOrphaned, rowsAffected );
					log.AppendLine();
					log.AppendLine( separatingLine );
					foundIntegrityIssues = true;
				}
				#endregion
				#endregion

				#region Fix ReferenceEditor

				#region Delete ReferenceEditor entities with null-valued PersonID
				// Editor links are checked in four steps: null person, null reference, missing
				// person, missing reference.
				command.CommandText = "DELETE FROM ReferenceEditor WHERE ReferenceEditor.PersonID IS NULL";
				rowsAffected = await command.ExecuteNonQueryAsync( cancellationToken );
				if ( rowsAffected != 0 )
				{
					log.AppendFormat( Resources.Strings.RepairIntegrity_ReferenceEditor_PersonNull, rowsAffected );
					log.AppendLine();
					log.AppendLine( separatingLine );
					foundIntegrityIssues = true;
				}
				#endregion

				#region Delete ReferenceEditor entities with null-valued ReferenceID
				command.CommandText = "DELETE FROM ReferenceEditor WHERE ReferenceEditor.ReferenceID IS NULL";
				rowsAffected = await command.ExecuteNonQueryAsync( cancellationToken );
				if ( rowsAffected != 0 )
				{
					log.AppendFormat( Resources.Strings.RepairIntegrity_ReferenceEditor_ReferenceNull, rowsAffected );
					log.AppendLine();
					log.AppendLine( separatingLine );
					foundIntegrityIssues = true;
				}
				#endregion

				#region Delete ReferenceEditor entities with PersonID that does not exist (anymore)
				// Runs after the person merge, so rows left naming a deleted loser are counted
				// here.
				command.CommandText = "SELECT COUNT (*) FROM ReferenceEditor WHERE NOT EXISTS (SELECT Person.ID FROM Person WHERE Person.ID = ReferenceEditor.PersonID)";
				count = Convert.ToInt32( await command.ExecuteScalarAsync( cancellationToken ) );
				if ( count != 0 )
				{
					foundIntegrityIssues = true;
					log.AppendLine().AppendLine( separatingLine );
					log.AppendFormat( Resources.Strings.RepairIntegrity_ReferenceEditor_PersonOrphaned, count ).AppendLine();
					log.AppendFormat( "({0})", "RepairIntegrity_ReferenceEditor_PersonOrphaned" ).AppendLine();
					log.AppendLine( separatingLine );

					command.CommandText = "SELECT RE.PersonID, RE.ReferenceID, RF.ShortTitle " +
															" FROM ReferenceEditor RE " +
															"LEFT JOIN Reference RF ON RE.ReferenceID = RF.ID " +
															"WHERE NOT EXISTS (SELECT Person.ID FROM Person WHERE Person.ID = RE.PersonID) ORDER BY RE.PersonID";
					log.AppendFormat( "{0,-38} {1,-38} {2}", "Missing PersonID", "ReferenceID", "ShortTitle" ).AppendLine();
					using ( var deleteDataReader = await command.ExecuteReaderAsync( cancellationToken ) )
					{
						while ( deleteDataReader.Read() )
						{
							log.AppendFormat( "{0,-38} {1,-38} {2}", StringUtility.ToStringSafe( deleteDataReader[ 0 ] ), StringUtility.ToStringSafe( deleteDataReader[ 1 ] ), StringUtility.ToStringSafe( deleteDataReader[ 2 ] ) ).AppendLine();
						}
						log.AppendLine( separatingLine );
					}

					command.CommandText = "DELETE FROM ReferenceEditor WHERE NOT EXISTS (SELECT Person.ID FROM Person WHERE Person.ID = ReferenceEditor.PersonID)";
					rowsAffected = await command.ExecuteNonQueryAsync( cancellationToken );
				}
				#endregion

				#region Delete ReferenceEditor entities with ReferenceID that does not exist (anymore)
				command.CommandText = "SELECT COUNT (*) FROM ReferenceEditor WHERE NOT EXISTS (SELECT Reference.ID FROM Reference WHERE Reference.ID = ReferenceEditor.ReferenceID)";
				count = Convert.ToInt32( await command.ExecuteScalarAsync( cancellationToken ) );
				if ( count != 0 )
				{
					foundIntegrityIssues = true;
					log.AppendLine().AppendLine( separatingLine );
					log.AppendFormat( Resources.Strings.RepairIntegrity_ReferenceEditor_ReferenceOrphaned, count ).AppendLine();
					log.AppendFormat( "({0})", "RepairIntegrity_ReferenceEditor_ReferenceOrphaned" ).AppendLine();
					log.AppendLine( separatingLine );

					// The LEFT JOIN adds the editor's name parts; rows are ordered by reference,
					// then name.
					command.CommandText = "SELECT RE.ReferenceID, PE.LastName, PE.FirstName, PE.MiddleName FROM ReferenceEditor RE " +
															"LEFT JOIN Person PE ON RE.PersonID = PE.ID " +
															"WHERE NOT EXISTS (SELECT Reference.ID FROM Reference WHERE Reference.ID = RE.ReferenceID) ORDER BY RE.ReferenceID, PE.LastName, PE.FirstName, PE.MiddleName";
					log.AppendFormat( "{0,-38} {1,-38} {2,-15} {3,-15}", "Missing ReferenceID", "Editor LastName", "FirstName", "MiddleName" ).AppendLine();
					using ( var deleteDataReader = await command.ExecuteReaderAsync( cancellationToken ) )
					{
						while ( deleteDataReader.Read() )
						{
							log.AppendFormat( "{0,-38} {1,-38} {2,-15} {3,-15}", StringUtility.ToStringSafe( deleteDataReader[ 0 ] ), StringUtility.ToStringSafe( deleteDataReader[ 1 ] ), StringUtility.ToStringSafe( deleteDataReader[ 2 ] ), StringUtility.ToStringSafe( deleteDataReader[ 3 ] ) ).AppendLine();
						}
						log.AppendLine( separatingLine );
					}

					command.CommandText = "DELETE FROM ReferenceEditor WHERE NOT EXISTS (SELECT Reference.ID FROM Reference WHERE Reference.ID = ReferenceEditor.ReferenceID)";
					rowsAffected = await command.ExecuteNonQueryAsync( cancellationToken );
				}
				#endregion

				#endregion

				#region Repair ReferenceGroup

				#region Delete ReferenceGroup entities with null-valued GroupID
				// Group links are deleted directly in four steps, using each DELETE's row count
				// for the log.
				command.CommandText = "DELETE FROM ReferenceGroup WHERE ReferenceGroup.GroupID IS NULL";
				rowsAffected = await command.ExecuteNonQueryAsync( cancellationToken );
				if ( rowsAffected != 0 )
				{
					log.AppendFormat( Resources.Strings.RepairIntegrity_ReferenceGroup_GroupNull, rowsAffected );
					log.AppendLine();
					log.AppendLine( separatingLine );
					foundIntegrityIssues = true;
				}
				#endregion

				#region Delete ReferenceGroup entities with null-valued ReferenceID
				command.CommandText = "DELETE FROM ReferenceGroup WHERE ReferenceGroup.ReferenceID IS NULL";
				rowsAffected = await command.ExecuteNonQueryAsync( cancellationToken );
				if ( rowsAffected != 0 )
				{
					log.AppendFormat( Resources.Strings.RepairIntegrity_ReferenceGroup_ReferenceNull, rowsAffected );
					log.AppendLine();
					log.AppendLine( separatingLine );
					foundIntegrityIssues = true;
				}
				#endregion

				#region Delete ReferenceGroup entities with GroupID that does not exist (anymore)
				// Runs after the group merge, so rows left naming a deleted loser are removed
				// here.
				command.CommandText = "DELETE FROM ReferenceGroup WHERE NOT EXISTS (SELECT [Group].ID FROM [Group] WHERE [Group].ID = ReferenceGroup.GroupID)";
				rowsAffected = await command.ExecuteNonQueryAsync( cancellationToken );
				if ( rowsAffected != 0 )
				{
					log.AppendFormat( Resources.Strings.RepairIntegrity_ReferenceGroup_GroupOrphaned, rowsAffected );
					log.AppendLine();
					log.AppendLine( separatingLine );
					foundIntegrityIssues = true;
				}
				#endregion

				#region Delete ReferenceGroup entities with ReferenceID that does not exist (anymore)
				command.CommandText = "DELETE FROM ReferenceGroup WHERE NOT EXISTS (SELECT Reference.ID FROM Reference WHERE Reference.ID = ReferenceGroup.ReferenceID)";
				rowsAffected = await command.ExecuteNonQueryAsync( cancellationToken );
				if ( rowsAffected != 0 )
				{
					log.AppendFormat( Resources.Strings.RepairIntegrity_ReferenceGroup_ReferenceOrphaned, rowsAffected );
					log.AppendLine();
					log.AppendLine( separatingLine );
					foundIntegrityIssues = true;
				}
				#endregion

				#endregion

				#region Repair ReferenceKeyword

				#region Delete ReferenceKeyword entities where KeywordID is null
				// Keyword links: null keyword, null reference and missing keyword are deleted
				// directly; the missing-reference case is counted and listed first.
				command.CommandText = "DELETE FROM ReferenceKeyword WHERE ReferenceKeyword.KeywordID IS NULL";
				rowsAffected = await command.ExecuteNonQueryAsync( cancellationToken );
				if ( rowsAffected != 0 )
				{
					log.AppendFormat( Resources.Strings.RepairIntegrity_ReferenceKeyword_KeywordNull, rowsAffected );
					log.AppendLine();
					log.AppendLine( separatingLine );
					foundIntegrityIssues = true;
				}
				#endregion

				#region Delete ReferenceKeyword entities where ReferenceID is null
				command.CommandText = "DELETE FROM ReferenceKeyword WHERE ReferenceKeyword.ReferenceID IS NULL";
				rowsAffected = await command.ExecuteNonQueryAsync( cancellationToken );
				if ( rowsAffected != 0 )
				{
					log.AppendFormat( Resources.Strings.RepairIntegrity_ReferenceKeyword_ReferenceNull, rowsAffected );
					log.AppendLine();
					log.AppendLine( separatingLine );
					foundIntegrityIssues = true;
				}
				#endregion

				#region Delete ReferenceKeyword entities where KeywordID is not in the Keyword table
				// Runs after the keyword merge, so rows left naming a deleted loser are removed
				// here.
				command.CommandText = "DELETE FROM ReferenceKeyword WHERE NOT EXISTS (SELECT Keyword.ID FROM Keyword WHERE Keyword.ID = ReferenceKeyword.KeywordID)";
				rowsAffected = await command.ExecuteNonQueryAsync( cancellationToken );
				if ( rowsAffected != 0 )
				{
					log.AppendFormat( Resources.Strings.RepairIntegrity_ReferenceKeyword_KeywordOrphaned, rowsAffected );
					log.AppendLine();
					log.AppendLine( separatingLine );
					foundIntegrityIssues = true;
				}
				#endregion

				#region Delete ReferenceKeyword entities where ReferenceID is not in the Reference table
				// Counts keyword links whose reference no longer exists.
				command.CommandText = "SELECT Count(*) FROM ReferenceKeyword WHERE NOT EXISTS (SELECT Reference.ID FROM Reference WHERE Reference.ID = ReferenceKeyword.ReferenceID)";
				count = Convert.ToInt32( await command.ExecuteScalarAsync( cancellationToken ) );
				if ( count != 0 )
				{
					foundIntegrityIssues = true;
					log.AppendLine().AppendLine( separatingLine );
					log.AppendFormat( Resources.Strings.RepairIntegrity_ReferenceKeyword_ReferenceOrphaned, count ).AppendLine();
					log.AppendFormat( "({0})", "Strings.RepairIntegrity_ReferenceKeyword_ReferenceOrphaned" ).AppendLine();
					log.AppendLine( separatingLine );

					// The LEFT JOIN adds the keyword's name; rows are ordered by reference, then
					// keyword name.
					command.CommandText = "SELECT ReferenceKeyword.ReferenceID, ReferenceKeyword.KeywordID, Keyword.Name FROM ReferenceKeyword " +
															"LEFT JOIN Keyword ON ReferenceKeyword.KeywordID = Keyword.ID " +
															"WHERE NOT EXISTS (SELECT Reference.ID FROM Reference WHERE Reference.ID = ReferenceKeyword.ReferenceID) ORDER BY ReferenceKeyword.ReferenceID, Keyword.Name";
					log.AppendFormat( "{0,-38} {1,-38} {2,-72}", "Missing ReferenceID", "Orphaned KeywordID", "Keyword" ).AppendLine();
					using ( var deleteDataReader = await command.ExecuteReaderAsync( cancellationToken ) )
					{
						while ( deleteDataReader.Read() )
						{
							log.AppendFormat( "{0,-38} {1,-38} {2,-72}", StringUtility.ToStringSafe( deleteDataReader[ 0 ] ), StringUtility.ToStringSafe( deleteDataReader[ 1 ] ), StringUtility.Truncate( StringUtility.ToStringSafe( deleteDataReader[ 2 ] ), 72, true ) ).AppendLine();
						}
						log.AppendLine( separatingLine );
					}

					command.CommandText = "DELETE FROM ReferenceKeyword WHERE NOT EXISTS (SELECT Reference.ID FROM Reference WHERE Reference.ID = ReferenceKeyword.ReferenceID)";
					rowsAffected = await command.ExecuteNonQueryAsync( cancellationToken );
				}
				#endregion

				#endregion

				#region Repair ReferenceOrganization
				#region Delete ReferenceOrganization entities with null-valued PersonID
				// Organization links are checked in four steps: null person, null reference,
				// missing person, missing reference.
				command.CommandText = "DELETE FROM ReferenceOrganization WHERE ReferenceOrganization.PersonID IS NULL";
				rowsAffected = await command.ExecuteNonQueryAsync( cancellationToken );
				if ( rowsAffected != 0 )
				{
					log.AppendFormat( Resources.Strings.RepairIntegrity_ReferenceOrganization_PersonNull, rowsAffected );
					log.AppendLine();
					log.AppendLine( separatingLine );
					foundIntegrityIssues = true;
				}
				#endregion

				#region Delete ReferenceOrganization entities with null-valued ReferenceID
				command.CommandText = "DELETE FROM ReferenceOrganization WHERE ReferenceOrganization.ReferenceID IS NULL";
				rowsAffected = await command.ExecuteNonQueryAsync( cancellationToken );
				if ( rowsAffected != 0 )
				{
					log.AppendFormat( Resources.Strings.RepairIntegrity_ReferenceOrganization_ReferenceNull, rowsAffected );
					log.AppendLine();
					log.AppendLine( separatingLine );
					foundIntegrityIssues = true;
				}
				#endregion

				#region Delete ReferenceOrganization entities with PersonID that does not exist (anymore)
				// Runs after the person merge, so rows left naming a deleted loser are counted
				// here.
				command.CommandText = "SELECT COUNT (*) FROM ReferenceOrganization WHERE NOT EXISTS (SELECT Person.ID FROM Person WHERE Person.ID = ReferenceOrganization.PersonID)";
				count = Convert.ToInt32( await command.ExecuteScalarAsync( cancellationToken ) );
				if ( count != 0 )
				{
					foundIntegrityIssues = true;
					log.AppendLine().AppendLine( separatingLine );
					log.AppendFormat( Resources.Strings.RepairIntegrity_ReferenceOrganization_PersonOrphaned, count ).AppendLine();
					log.AppendFormat( "({0})", "RepairIntegrity_ReferenceOrganization_PersonOrphaned" ).AppendLine();
					log.AppendLine( separatingLine );

					command.CommandText = "SELECT RO.PersonID, RO.ReferenceID, RF.ShortTitle " +
															" FROM ReferenceOrganization RO " +
															"LEFT JOIN Reference RF ON RO.ReferenceID = RF.ID " +
															"WHERE NOT EXISTS (SELECT Person.ID FROM Person WHERE Person.ID = RO.PersonID) ORDER BY RO.PersonID";
					log.AppendFormat( "{0,-38} {1,-38} {2}", "Missing PersonID", "ReferenceID", "ShortTitle" ).AppendLine();
					using ( var deleteDataReader = await command.ExecuteReaderAsync( cancellationToken ) )
					{
						while ( deleteDataReader.Read() )
						{
							log.AppendFormat( "{0,-38} {1,-38} {2}", StringUtility.ToStringSafe( deleteDataReader[ 0 ] ), StringUtility.ToStringSafe( deleteDataReader[ 1 ] ), StringUtility.ToStringSafe( deleteDataReader[ 2 ] ) ).AppendLine();
						}
						log.AppendLine( separatingLine );
					}

					command.CommandText = "DELETE FROM ReferenceOrganization WHERE NOT EXISTS (SELECT Person.ID FROM Person WHERE Person.ID = ReferenceOrganization.PersonID)";
					rowsAffected = await command.ExecuteNonQueryAsync( cancellationToken );
				}
				#endregion

				#region Delete ReferenceOrganization entities with ReferenceID that does not exist (anymore)
				command.CommandText = "SELECT COUNT (*) FROM ReferenceOrganization WHERE NOT EXISTS (SELECT Reference.ID FROM Reference WHERE Reference.ID = ReferenceOrganization.ReferenceID)";
				count = Convert.ToInt32( await command.ExecuteScalarAsync( cancellationToken ) );
				if ( count != 0 )
				{
					foundIntegrityIssues = true;
					log.AppendLine().AppendLine( separatingLine );
					log.AppendFormat( Resources.Strings.RepairIntegrity_ReferenceOrganization_ReferenceOrphaned, count ).AppendLine();
					log.AppendFormat( "({0})", "RepairIntegrity_ReferenceOrganization_ReferenceOrphaned" ).AppendLine();
					log.AppendLine( separatingLine );

					// Lists the organization's LastName and Abbreviation taken from its Person
					// row.
					command.CommandText = "SELECT RO.ReferenceID, PE.LastName, PE.Abbreviation FROM ReferenceOrganization RO " +
															"LEFT JOIN Person PE ON RO.PersonID = PE.ID " +
															"WHERE NOT EXISTS (SELECT Reference.ID FROM Reference WHERE Reference.ID = RO.ReferenceID) ORDER BY RO.ReferenceID, PE.LastName, PE.FirstName, PE.MiddleName";
					log.AppendFormat( "{0,-38} {1,-38} {2,-15}", "Missing ReferenceID", "Organization LastName", "Abbreviation" ).AppendLine();
					using ( var deleteDataReader = await command.ExecuteReaderAsync( cancellationToken ) )
					{
						while ( deleteDataReader.Read() )
						{
							log.AppendFormat( "{0,-38} {1,-38} {2,-15}", StringUtility.ToStringSafe( deleteDataReader[ 0 ] ), StringUtility.ToStringSafe( deleteDataReader[ 1 ] ), StringUtility.ToStringSafe( deleteDataReader[ 2 ] ) ).AppendLine();
						}
						log.AppendLine( separatingLine );
					}

					command.CommandText = "DELETE FROM ReferenceOrganization WHERE NOT EXISTS (SELECT Reference.ID FROM Reference WHERE Reference.ID = ReferenceOrganization.ReferenceID)";
					rowsAffected = await command.ExecuteNonQueryAsync( cancellationToken );
				}
				#endregion

				#endregion

				#region Repair ReferenceOtherInvolved

				#region Delete ReferenceOthersInvolved entities with null-valued PersonID
				// Links to others involved are deleted directly in four steps, using each DELETE's
				// row count for the log.
				command.CommandText = "DELETE FROM ReferenceOthersInvolved WHERE ReferenceOthersInvolved.PersonID IS NULL";
				rowsAffected = await command.ExecuteNonQueryAsync( cancellationToken );
				if ( rowsAffected != 0 )
				{
					log.AppendFormat( Resources.Strings.RepairIntegrity_ReferenceOthersInvolved_PersonNull, rowsAffected );
					log.AppendLine();
					log.AppendLine( separatingLine );
					foundIntegrityIssues = true;
				}
				#endregion

				#region Delete ReferenceOthersInvolved entities with null-valued ReferenceID
				command.CommandText = "DELETE FROM ReferenceOthersInvolved WHERE ReferenceOthersInvolved.ReferenceID IS NULL";
				rowsAffected = await command.ExecuteNonQueryAsync( cancellationToken );
				if ( rowsAffected != 0 )
				{
					log.AppendFormat( Resources.Strings.RepairIntegrity_ReferenceOthersInvolved_ReferenceNull, rowsAffected );
					log.AppendLine();
					log.AppendLine( separatingLine );
					foundIntegrityIssues = true;
				}
				#endregion

				#region Delete ReferenceOthersInvolved entities with PersonID that does not exist (anymore)
				// Runs after the person merge, so rows left naming a deleted loser are removed
				// here.
				command.CommandText = "DELETE FROM ReferenceOthersInvolved WHERE NOT EXISTS (SELECT Person.ID FROM Person WHERE Person.ID = ReferenceOthersInvolved.PersonID)";
				rowsAffected = await command.ExecuteNonQueryAsync( cancellationToken );
				if ( rowsAffected != 0 )
				{
					log.AppendFormat( Resources.Strings.RepairIntegrity_ReferenceOthersInvolved_PersonOrphaned, rowsAffected );
					log.AppendLine();
					log.AppendLine( separatingLine );
					foundIntegrityIssues = true;
				}
				#endregion

				#region Delete ReferenceOthersInvolved entities with ReferenceID that does not exist (anymore)
				command.CommandText = "DELETE FROM ReferenceOthersInvolved WHERE NOT EXISTS (SELECT Reference.ID FROM Reference WHERE Reference.ID = ReferenceOthersInvolved.ReferenceID)";
				rowsAffected = await command.ExecuteNonQueryAsync( cancellationToken );
				if ( rowsAffected != 0 )
				{
					log.AppendFormat( Resources.Strings.RepairIntegrity_ReferenceOthersInvolved_ReferenceOrphaned, rowsAffected );
					log.AppendLine();
					log.AppendLine( separatingLine );
					foundIntegrityIssues = true;
				}
				#endregion

				#endregion

				#region Repair ReferencePublisher

				#region Delete ReferencePublisher entities with null-valued PublisherID
				// Publisher links: null publisher and null reference are deleted directly, the
				// missing-publisher case is listed first.
				command.CommandText = "DELETE FROM ReferencePublisher WHERE ReferencePublisher.PublisherID IS NULL";
				rowsAffected = await command.ExecuteNonQueryAsync( cancellationToken );
				if ( rowsAffected != 0 )
				{
					log.AppendFormat( Resources.Strings.RepairIntegrity_ReferencePublisher_PublisherNull, rowsAffected );
					log.AppendLine();
					log.AppendLine( separatingLine );
					foundIntegrityIssues = true;
				}
				#endregion

				#region Delete ReferencePublisher entities with null-valued ReferenceID
				command.CommandText = "DELETE FROM ReferencePublisher WHERE ReferencePublisher.ReferenceID IS NULL";
				rowsAffected = await command.ExecuteNonQueryAsync( cancellationToken );
				if ( rowsAffected != 0 )
				{
					log.AppendFormat( Resources.Strings.RepairIntegrity_ReferencePublisher_ReferenceNull, rowsAffected );
					log.AppendLine();
					log.AppendLine( separatingLine );
					foundIntegrityIssues = true;
				}
				#endregion

				#region Delete ReferencePublisher entities with PublisherID that does not exist (anymore)
				// Runs after the publisher merge, so rows left naming a deleted loser are counted
				// here.
				command.CommandText = "SELECT COUNT (*) FROM ReferencePublisher WHERE NOT EXISTS (SELECT Publisher.ID FROM Publisher WHERE Publisher.ID = ReferencePublisher.PublisherID)";
				count = Convert.ToInt32( await command.ExecuteScalarAsync( cancellationToken ) );
				if ( count != 0 )
				{
					foundIntegrityIssues = true;
					log.AppendLine().AppendLine( separatingLine );
					log.AppendFormat( Resources.Strings.RepairIntegrity_ReferencePublisher_PublisherOrphaned, count ).AppendLine();
					log.AppendFormat( "({0})", "RepairIntegrity_ReferencePublisher_PublisherOrphaned" ).AppendLine();
					log.AppendLine( separatingLine );

					command.CommandText = "SELECT RP.PublisherID, RP.ReferenceID, RF.ShortTitle " +
															" FROM ReferencePublisher RP " +
															"LEFT JOIN Reference RF ON RP.ReferenceID = RF.ID " +
															"WHERE NOT EXISTS (SELECT Publisher.ID FROM Publisher WHERE Publisher.ID = RP.PublisherID) ORDER BY RP.PublisherID";
					log.AppendFormat( "{0,-38} {1,-38} {2}", "Missing PublisherID", "ReferenceID", "ShortTitle" ).AppendLine();
					using ( var deleteDataReader = await command.ExecuteReaderAsync( cancellationToken ) )
					{
						while ( deleteDataReader.Read() )
						{
							log.AppendFormat( "{0,-38} {1,-38} {2}", StringUtility.ToStringSafe( deleteDataReader[ 0 ] ), StringUtility.ToStringSafe( deleteDataReader[ 1 ] ), StringUtility.ToStringSafe( deleteDataReader[ 2 ] ) ).AppendLine();
						}
						log.AppendLine( separatingLine );
					}

					// Same predicate as the count and the listing.
					command.CommandText = "DELETE FROM ReferencePublisher WHERE NOT EXISTS(SELECT Publisher.ID FROM Publisher WHERE Publisher.ID = ReferencePublisher.PublisherID)";
					rowsAffected = await command.ExecuteNonQueryAsync( cancellationToken );
				}
				#endregion

				#region Delete ReferencePublisher entities with ReferenceID that does not exist (anymore)
				// Links whose reference no longer exists are deleted directly.
				command.CommandText = "DELETE FROM ReferencePublisher WHERE NOT EXISTS (SELECT Reference.ID FROM Reference WHERE Reference.ID = ReferencePublisher.ReferenceID)";
				rowsAffected = await command.ExecuteNonQueryAsync( cancellationToken );
				if ( rowsAffected != 0 )
				{
					log.AppendFormat( Resources.Strings.RepairIntegrity_ReferencePublisher_ReferenceOrphaned, rowsAffected );
					log.AppendLine();
					log.AppendLine( separatingLine );
					foundIntegrityIssues = true;
				}
				#endregion
				#endregion

				#region Repair ReferenceReference

				#region PreCheck ChildReferenceID
				// Links with a null end are deleted before the orphan and hierarchy checks.
				command.CommandText = "DELETE FROM ReferenceReference WHERE ReferenceReference.ChildReferenceID IS NULL";
				rowsAffected = await command.ExecuteNonQueryAsync( cancellationToken );
				if ( rowsAffected != 0 )
				{
					log.AppendFormat( Resources.Strings.RepairIntegrity_ReferenceReference_ChildReferenceNull, rowsAffected );
					log.AppendLine();
					log.AppendLine( separatingLine );
					foundIntegrityIssues = true;
				}
				#endregion

				#region PreCheck ParentReferenceID
				command.CommandText = "DELETE FROM ReferenceReference WHERE ReferenceReference.ParentReferenceID IS NULL";
				rowsAffected = await command.ExecuteNonQueryAsync( cancellationToken );
				if ( rowsAffected != 0 )
				{
					log.AppendFormat( Resources.Strings.RepairIntegrity_ReferenceReference_ParentReferenceNull, rowsAffected );
					log.AppendLine();
					log.AppendLine( separatingLine );
					foundIntegrityIssues = true;
				}
				#endregion

				#region Delete ReferenceReference entities with ChildReferenceID that does not exist (anymore)
				// Removes links whose child reference no longer exists.
				command.CommandText = "DELETE FROM ReferenceReference WHERE NOT EXISTS (SELECT Reference.ID FROM Reference WHERE Reference.ID = ReferenceReference.ChildReferenceID)";
				rowsAffected = await command.ExecuteNonQueryAsync( cancellationToken );
				if ( rowsAffected != 0 )
				{
					log.AppendFormat( Resources.Strings.RepairIntegrity_ReferenceReference_ChildReferenceOrphaned, rowsAffected );
					log.AppendLine();
					log.AppendLine( separatingLine );
					foundIntegrityIssues = true;
				}
				#endregion

				#region Delete ReferenceReference entities with ParentReferenceID that does not exist (anymore)
				// Removes links whose parent reference no longer exists.
				command.CommandText = "DELETE FROM ReferenceReference WHERE NOT EXISTS (SELECT Reference.ID FROM Reference WHERE Reference.ID = ReferenceReference.ParentReferenceID)";
				rowsAffected = await command.ExecuteNonQueryAsync( cancellationToken );
				if ( rowsAffected != 0 )
				{
					log.AppendFormat( Resources.Strings.RepairIntegrity_ReferenceReference_ParentReferenceOrphaned, rowsAffected );
					log.AppendLine();
					log.AppendLine( separatingLine );
					foundIntegrityIssues = true;
				}
				#endregion

				#region Remove relations between parents and children that are not allowed in the reference type hierarchy
				// Joins Reference twice, once as parent and once as child, so only links whose two
				// references both exist are checked; the deletes above have removed the others.
				command.CommandText = "SELECT ParentReferenceId, Reference.ReferenceType AS ParentReferenceType, Reference.ShortTitle AS ParentReferenceShortTitle, "
					+ "ChildReferenceId, Reference2.ReferenceType AS ChildReferenceType, Reference2.ShortTitle AS ChildReferenceShortTitle "
					+ "FROM ReferenceReference INNER JOIN Reference ON ReferenceReference.ParentReferenceID = Reference.ID "
					+ "INNER JOIN Reference Reference2 ON ReferenceReference.ChildReferenceID = Reference2.ID";
				// Holds each disallowed pair as parent ID, parent type, child ID, child type.
				var listParentChild = new List<Tuple<Guid, ReferenceType, Guid, ReferenceType>>();

				using ( var dataReader = await command.ExecuteReaderAsync( cancellationToken ) )
				{
					while ( dataReader.Read() )
					{
						// Maps the stored type text to its ReferenceType, whose AllowedChildren is
						// checked below.
						var parentReferenceType = ReferenceType.GetReferenceType( StringUtility.ToStringSafe( dataReader[ 1 ] ) );
						var childReferenceType = ReferenceType.GetReferenceType( StringUtility.ToStringSafe( dataReader[ 4 ] ) );
						// Each pair is checked against the parent type's AllowedChildren. A
						// forbidden pair gets the child's type set to Unknown and the parent-child
						// link removed.
						if ( !parentReferenceType.AllowedChildren.Contains( childReferenceType ) )
						{
							// The message is formatted with the parent's short title, the child's
							// short title, then both types.
							log.AppendFormat( Resources.Strings.RepairIntegrity_ReferenceReference_IllegalParentChildRelation, dataReader[ 2 ], dataReader[ 5 ], parentReferenceType, childReferenceType );
							log.AppendLine();
							log.AppendLine( separatingLine );
							foundIntegrityIssues = true;
							// Columns 0 and 3 are the parent and child IDs read as GUIDs.
							listParentChild.Add( Tuple.Create( dataReader.GetGuid( 0 ), parentReferenceType, dataReader.GetGuid( 3 ), childReferenceType ) );
						}
					}
				}
				// The reader is closed before these updates run, because the same command cannot
				// execute while its reader is open.
				foreach ( var item in listParentChild )
				{
					var parentRefrenceId = item.Item1;
					var childReferenceId = item.Item3;

					// Cleared before each statement so the previous pair's parameters are not
					// bound.
					command.Parameters.Clear();

					// The child's type is set to Unknown.
					command.CommandText = "UPDATE Reference SET ReferenceType = @ReferenceType WHERE ID = @ChildReferenceID";
					command.AddParameterWithValue( "@ChildReferenceID", childReferenceId );
					command.AddParameterWithValue( "@ReferenceType", ReferenceTypeId.Unknown.ToString() );
					// Executed synchronously, so these statements do not observe the cancellation
					// token.
					command.ExecuteNonQuery();

					command.Parameters.Clear();
					// Only this exact parent-child pair is removed; other links of either
					// reference stay.
					command.CommandText = "DELETE FROM ReferenceReference WHERE ParentReferenceID = @ParentReferenceID AND ChildReferenceID = @ChildReferenceID";
					command.AddParameterWithValue( "@ParentReferenceID", parentRefrenceId );
					command.AddParameterWithValue( "@ChildReferenceID", childReferenceId );
					command.ExecuteNonQuery();

					command.Parameters.Clear();
				}
				#endregion

				#endregion

				#region Repair ReferenceTranslator
				#region Delete ReferenceTranslator entities with null-valued PersonID
				// Translator links are checked in four steps: null person, null reference, missing
				// person, missing reference.
				command.CommandText = "DELETE FROM ReferenceTranslator WHERE ReferenceTranslator.PersonID IS NULL";
				rowsAffected = await command.ExecuteNonQueryAsync( cancellationToken );
				if ( rowsAffected != 0 )
				{
					log.AppendFormat( Resources.Strings.RepairIntegrity_ReferenceTranslator_PersonNull, rowsAffected );
					log.AppendLine();
					log.AppendLine( separatingLine );
					foundIntegrityIssues = true;
				}
				#endregion

				#region Delete ReferenceTranslator entities with null-valued ReferenceID
				command.CommandText = "DELETE FROM ReferenceTranslator WHERE ReferenceTranslator.ReferenceID IS NULL";
				rowsAffected = await command.ExecuteNonQueryAsync( cancellationToken );
				if ( rowsAffected != 0 )
				{
					log.AppendFormat( Resources.Strings.RepairIntegrity_ReferenceTranslator_ReferenceNull, rowsAffected );
					log.AppendLine();
					log.AppendLine( separatingLine );
					foundIntegrityIssues = true;
				}
				#endregion

				#region Delete ReferenceTranslator entities with PersonID that does not exist (anymore)
				// Runs after the person merge, so rows left naming a deleted loser are counted
				// here.
				command.CommandText = "SELECT COUNT (*) FROM ReferenceTranslator WHERE NOT EXISTS (SELECT Person.ID FROM Person WHERE Person.ID = ReferenceTranslator.PersonID)";
				count = Convert.ToInt32( await command.ExecuteScalarAsync( cancellationToken ) );
				if ( count != 0 )
				{
					foundIntegrityIssues = true;
					log.AppendLine().AppendLine( separatingLine );
					log.AppendFormat( Resources.Strings.RepairIntegrity_ReferenceTranslator_PersonNonExistent, count ).AppendLine();
					log.AppendFormat( "({0})", "RepairIntegrity_ReferenceTranslator_PersonNonExistent" ).AppendLine();
					log.AppendLine( separatingLine );

					command.CommandText = "SELECT RT.PersonID, RT.ReferenceID, RF.ShortTitle " +
															" FROM ReferenceTranslator RT " +
															"LEFT JOIN Reference RF ON RT.ReferenceID = RF.ID " +
															"WHERE NOT EXISTS (SELECT Person.ID FROM Person WHERE Person.ID = RT.PersonID) ORDER BY RT.PersonID";
					log.AppendFormat( "{0,-38} {1,-38} {2}", "Missing PersonID", "ReferenceID", "ShortTitle" ).AppendLine();
					using ( var deleteDataReader = await command.ExecuteReaderAsync( cancellationToken ) )
					{
						while ( deleteDataReader.Read() )
						{
							log.AppendFormat( "{0,-38} {1,-38} {2}", StringUtility.ToStringSafe( deleteDataReader[ 0 ] ), StringUtility.ToStringSafe( deleteDataReader[ 1 ] ), StringUtility.ToStringSafe( deleteDataReader[ 2 ] ) ).AppendLine();
						}
						log.AppendLine( separatingLine );
					}

					command.CommandText = "DELETE FROM ReferenceTranslator WHERE NOT EXISTS (SELECT Person.ID FROM Person WHERE Person.ID = ReferenceTranslator.PersonID)";
					rowsAffected = await command.ExecuteNonQueryAsync( cancellationToken );
				}
				#endregion

				#region Delete ReferenceTranslator entities with ReferenceID that does not exist (anymore)
				// Counts translator links whose reference no longer exists.
				command.CommandText = "SELECT COUNT (*) FROM ReferenceTranslator WHERE NOT EXISTS (SELECT Reference.ID FROM Reference WHERE Reference.ID = ReferenceTranslator.ReferenceID)";
				count = Convert.ToInt32( await command.ExecuteScalarAsync( cancellationToken ) );
				if ( count != 0 )
				{
					foundIntegrityIssues = true;
					log.AppendLine().AppendLine( separatingLine );
					log.AppendFormat( Resources.Strings.RepairIntegrity_ReferenceTranslator_ReferenceNonExistent, count ).AppendLine();
					log.AppendFormat( "({0})", "RepairIntegrity_ReferenceTranslator_ReferenceNonExistent" ).AppendLine();
					log.AppendLine( separatingLine );

					command.CommandText = "SELECT RT.ReferenceID, PE.LastName, PE.FirstName, PE.MiddleName FROM ReferenceTranslator RT " +
															"LEFT JOIN Person PE ON RT.PersonID = PE.ID " +
															"WHERE NOT EXISTS (SELECT Reference.ID FROM Reference WHERE Reference.ID = RT.ReferenceID) ORDER BY RT.ReferenceID, PE.LastName, PE.FirstName, PE.MiddleName";
					log.AppendFormat( "{0,-38} {1,-38} {2,-15} {3,-15}", "Missing ReferenceID", "Translator LastName", "FirstName", "MiddleName" ).AppendLine();
					using ( var deleteDataReader = await command.ExecuteReaderAsync( cancellationToken ) )
					{
						while ( deleteDataReader.Read() )
						{
							log.AppendFormat( "{0,-38} {1,-38} {2,-15} {3,-15}", StringUtility.ToStringSafe( deleteDataReader[ 0 ] ), StringUtility.ToStringSafe( deleteDataReader[ 1 ] ), StringUtility.ToStringSafe( deleteDataReader[ 2 ] ), StringUtility.ToStringSafe( deleteDataReader[ 3 ] ) ).AppendLine();
						}
						log.AppendLine( separatingLine );
					}

					command.CommandText = "DELETE FROM ReferenceTranslator WHERE NOT EXISTS (SELECT Reference.ID FROM Reference WHERE Reference.ID = ReferenceTranslator.ReferenceID)";
					rowsAffected = await command.ExecuteNonQueryAsync( cancellationToken );
				}
				#endregion
				#endregion

				#region Repair SeriesTilte
				#region Remove duplicate SeriesTitle entities

				// Series title duplicates are found by the same case-insensitive Key check.
				var duplicateSeriesTitles = new List<SeriesTitle>();
				var checkforDuplicateSeriesTitleDictionary = new Dictionary<string, SeriesTitle>( StringComparer.OrdinalIgnoreCase );
				// Full series title subset, so the loader below finds every column it maps.
				command.CommandText = DbCommandHelper.GetSelectStatement( null, CloudProjectSubset.SeriesTitleFull, "", null, false, TargetIdType.EntityId );

				using ( var dataReader = await command.ExecuteReaderAsync( cancellationToken ) )
				{
					projectLoader.DataReader = dataReader;
					while ( dataReader.Read() )
					{
						SeriesTitle seriesTitle = projectLoader.LoadEntity<SeriesTitle>( ( project, id ) => new SeriesTitle( project, id, false ), CloudProjectSubset.SeriesTitleFull );
						if ( checkforDuplicateSeriesTitleDictionary.TryGetValue( seriesTitle.Key, out var duplicateSeriesTitle ) )
						{
							if ( !duplicateSeriesTitles.Contains( duplicateSeriesTitle ) )
							{
								duplicateSeriesTitles.Add( duplicateSeriesTitle );
							}
							duplicateSeriesTitles.Add( seriesTitle );
						}
						else
						{
							checkforDuplicateSeriesTitleDictionary.Add( seriesTitle.Key, seriesTitle );
						}
					}
				}

				// Without duplicates no statement runs for series titles.
				if ( duplicateSeriesTitles.Any() )
				{
					var groups = duplicateSeriesTitles.GroupBy( item => item.Key, StringComparer.OrdinalIgnoreCase );
					// Holds the reordered lists for the delete pass, as with libraries and
					// periodicals.
					var winnerOrderedLists = new List<List<SeriesTitle>>();

					//update Reference with winner SeriesTitleIDs
					command.CommandText = "UPDATE Reference SET SeriesTitleID = @Winner WHERE SeriesTitleID = @Loser";
					// Cleared so only @Winner and @Loser are attached when the loop starts.
					command.Parameters.Clear();
					var winnerParameter = command.AddParameterWithValue( "@Winner" );
					var loserParameter = command.AddParameterWithValue( "@Loser" );

					// Groups with fewer than two members are skipped here. The delete pass below
					// starts at index 1, so a single-member group is untouched either way.
					foreach ( var duplicateList in groups )
					{
						var list = duplicateList.ToList();
						if ( list.Count >= 2 )
						{
							// The first series title with both a standard abbreviation and a name
							// wins; otherwise the first one read.
							var winner = list.Find( item => !string.IsNullOrEmpty( item.StandardAbbreviation ) && !string.IsNullOrEmpty( item.Name ) );
							if ( winner == null )
								winner = list[ 0 ];
							else if ( list.IndexOf( winner ) != 0 )
							{
								list.Remove( winner );
								list.Insert( 0, winner );
							}
							winnerOrderedLists.Add( list );

							bool updatedNotes = false;
							foreach ( var duplicate in list.Skip( 1 ) )
							{
								if ( !string.IsNullOrEmpty( duplicate.Notes ) )
								{
									updatedNotes = true;
									if ( string.IsNullOrEmpty( winner.Notes ) )
										winner.Notes = duplicate.Notes;
									else
										winner.Notes += "\r\n\r\n" + duplicate.Notes;
								}
							}
							// After the notes write, the UPDATE text and both parameters are
							// restored before references are re-pointed.
							if ( updatedNotes )
							{
								await UpdateNotesAsync( winner.Notes, command, winner );
								command.Parameters.Clear();
								command.CommandText = "UPDATE Reference SET SeriesTitleID = @Winner WHERE SeriesTitleID = @Loser";
								command.Parameters.Add( winnerParameter );
								command.Parameters.Add( loserParameter );
							}

							// Set after any restore, so the value lands on the parameter that is
							// attached now.
							winnerParameter.Value = winner.Id;
							for ( int i = 1; i < list.Count; i++ )
							{
								var loser = list[ i ];
								loserParameter.Value = loser.Id;
								await command.ExecuteNonQueryAsync( cancellationToken );
							}
						}
					}

					// Runs only after every group's references point at their winners.
					command.CommandText = "DELETE FROM SeriesTitle WHERE ID = @Loser";
					command.Parameters.Remove( winnerParameter );

					// The reordered lists are used, so the chosen winner at index 0 is kept.
					foreach ( var duplicateList in winnerOrderedLists )
					{
						var list = duplicateList.ToList();
						for ( int i = 1; i < list.Count; i++ )
						{
							var loser = list[ i ];
							loserParameter.Value = loser.Id;
							await command.ExecuteNonQueryAsync( cancellationToken );
						}
					}
				}
				#endregion
				#region Delete SeriesTitleEditor entities with null-valued PersonID
				// Series title editor links are checked in four steps: null person, null series
				// title, missing person, missing series title.
				command.CommandText = "DELETE FROM SeriesTitleEditor WHERE SeriesTitleEditor.PersonID IS NULL";
				rowsAffected = await command.ExecuteNonQueryAsync( cancellationToken );
				if ( rowsAffected != 0 )
				{
					log.AppendFormat( Resources.Strings.RepairIntegrity_SeriesTitleEditor_PersonNull, rowsAffected );
					log.AppendLine();
					log.AppendLine( separatingLine );
					foundIntegrityIssues = true;
				}
				#endregion

				#region Delete SeriesTitleEditor entities with null-valued SeriesTitleID
				command.CommandText = "DELETE FROM SeriesTitleEditor WHERE SeriesTitleEditor.SeriesTitleID IS NULL";
				rowsAffected = await command.ExecuteNonQueryAsync( cancellationToken );
				if ( rowsAffected != 0 )
				{
					log.AppendFormat( Resources.Strings.RepairIntegrity_SeriesTitleEditor_SeriesTitleNull, rowsAffected );
					log.AppendLine();
					log.AppendLine( separatingLine );
					foundIntegrityIssues = true;
				}
				#endregion

				#region Delete SeriesTitleEditor entities with PersonID that does not exist (anymore)
				// Runs after the person merge, so rows left naming a deleted loser person are
				// counted here.
				command.CommandText = "SELECT COUNT (*) FROM SeriesTitleEditor WHERE NOT EXISTS (SELECT Person.ID FROM Person WHERE Person.ID = SeriesTitleEditor.PersonID)";
				count = Convert.ToInt32( await command.ExecuteScalarAsync( cancellationToken ) );
				if ( count != 0 )
				{
					foundIntegrityIssues = true;
					log.AppendLine().AppendLine( separatingLine );
					log.AppendFormat( Resources.Strings.RepairIntegrity_SeriesTitleEditor_PersonOrphaned, count ).AppendLine();
					log.AppendFormat( "({0})", "RepairIntegrity_SeriesTitleEditor_PersonOrphaned" ).AppendLine();
					log.AppendLine( separatingLine );

					// The LEFT JOIN adds the series title's name; rows are ordered by the missing
					// person.
					command.CommandText = "SELECT SE.SeriesTitleID, SE.PersonID, ST.Name FROM SeriesTitleEditor SE " +
																"LEFT JOIN SeriesTitle ST ON SE.SeriesTitleID = ST.ID " +
																"WHERE NOT EXISTS (SELECT Person.ID FROM Person WHERE Person.ID = SE.PersonID) ORDER BY SE.PersonID";
					log.AppendFormat( "{0,-38} {1,-38} {2}", "Missing PersonID", "SeriesTitleID", "Series Title Name" ).AppendLine();
					using ( var deleteDataReader = await command.ExecuteReaderAsync( cancellationToken ) )
					{
						while ( deleteDataReader.Read() )
						{
							log.AppendFormat( "{0,-38} {1,-38} {2}", StringUtility.ToStringSafe( deleteDataReader[ 0 ] ), StringUtility.ToStringSafe( deleteDataReader[ 1 ] ), StringUtility.ToStringSafe( deleteDataReader[ 2 ] ) ).AppendLine();
						}
						log.AppendLine( separatingLine );
					}

					command.CommandText = "DELETE FROM SeriesTitleEditor WHERE NOT EXISTS (SELECT Person.ID FROM Person WHERE Person.ID = SeriesTitleEditor.PersonID)";
					rowsAffected = await command.ExecuteNonQueryAsync( cancellationToken );
				}
				#endregion

				#region Delete SeriesTitleEditor entities with SeriesTitleID that does not exist (anymore)
				// The series title merge above re-points only Reference rows, so editor rows that
				// named a deleted loser series title are removed by this delete.
				command.CommandText = "DELETE FROM SeriesTitleEditor WHERE NOT EXISTS (SELECT SeriesTitle.ID FROM SeriesTitle WHERE SeriesTitle.ID = SeriesTitleEditor.SeriesTitleID)";
				rowsAffected = await command.ExecuteNonQueryAsync( cancellationToken );
				if ( rowsAffected != 0 )
				{
					log.AppendFormat( Resources.Strings.RepairIntegrity_SeriesTitleEditor_SeriesTitleOrphaned, rowsAffected );
					log.AppendLine();
					log.AppendLine( separatingLine );
					foundIntegrityIssues = true;
				}
				#endregion
				#endregion

				#region Repair TaskItem with non-existing ReferenceID
				// Counts task items whose non-null ReferenceID matches no reference; task items
				// without a reference are left alone.
				command.CommandText = "SELECT Count(*) FROM TaskItem WHERE NOT TaskItem.ReferenceID IS NULL AND NOT EXISTS (SELECT Reference.ID FROM Reference WHERE Reference.ID = TaskItem.ReferenceID)";
				count = Convert.ToInt32( await command.ExecuteScalarAsync( cancellationToken ) );
				if ( count != 0 )
				{
					foundIntegrityIssues = true;
					// Reuses the placeholder if an earlier step already created it.
					if ( helperReferenceID == Guid.Empty )
					{
						helperReferenceID = await InsertHelperReferenceAsync( command );
					}

					log.AppendLine().AppendLine( separatingLine );
					log.AppendFormat( Resources.Strings.RepairIntegrity_TaskItemReference_OrphanedReference, count ).AppendLine();
					log.AppendFormat( "({0})", "RepairIntegrity_TaskItemReference_OrphanedReference" ).AppendLine();
					log.AppendLine( separatingLine );

					// Ordered by reference, due date and importance so tasks of the same missing
					// reference appear together.
					command.CommandText = "SELECT TI.ReferenceID, TI.Name, TI.DueDate, TI.CreatedOn, TI.CreatedBy, TI.ModifiedOn, TI.ModifiedBy FROM TaskItem TI " +
															"WHERE NOT TI.ReferenceID IS NULL AND NOT EXISTS (SELECT Reference.ID FROM Reference WHERE Reference.ID = TI.ReferenceID) ORDER BY TI.ReferenceID, TI.DueDate, TI.Importance";
					log.AppendFormat( "{0,-38} {1,-38} {2,-20} {3,-20} {4,-20} {5,-20} {6,-20}", "Missing ReferenceID", "Task Name", "DueDate", "CreatedOn", "CreatedBy", "ModifiedOn", "ModifiedBy" ).AppendLine();
					using ( var deleteDataReader = await command.ExecuteReaderAsync( cancellationToken ) )
					{
						while ( deleteDataReader.Read() )
						{
							log.AppendFormat( "{0,-38} {1,-38} {2,-20} {3,-20} {4,-20} {5,-20} {6,-20}", StringUtility.ToStringSafe( deleteDataReader[ 0 ] ), StringUtility.ToStringSafe( deleteDataReader[ 1 ] ), StringUtility.ToStringSafe( deleteDataReader[ 2 ] ), StringUtility.ToStringSafe( deleteDataReader[ 3 ] ), StringUtility.ToStringSafe( deleteDataReader[ 4 ] ), StringUtility.ToStringSafe( deleteDataReader[ 5 ] ), StringUtility.ToStringSafe( deleteDataReader[ 6 ] ) ).AppendLine();
						}
						log.AppendLine( separatingLine );
					}

					// Task items are re-pointed to the placeholder rather than deleted.
					command.CommandText = "UPDATE TaskItem SET ReferenceID = @ReferenceID WHERE NOT TaskItem.ReferenceID IS NULL AND NOT EXISTS (SELECT Reference.ID FROM Reference WHERE Reference.ID = TaskItem.ReferenceID)";
					command.Parameters.Clear();
					command.AddParameterWithValue( "@ReferenceID", helperReferenceID );
					await command.ExecuteNonQueryAsync( cancellationToken );
					command.Parameters.Clear();
				}
				#endregion

				#endregion
				#endregion
				#region FIX StaticIDs
				#region FIX StaticIDs for references
				// Runs after all deletes and merges, so only rows that still exist are
				// deduplicated; the type name is used as the table name.
				await RepairStaticIdsAsync<Reference>( command, cancellationToken );
				#endregion
				#region FIX StaticIDs for categories
				// Same static ID repair for the Category table.
				await RepairStaticIdsAsync<Category>( command, cancellationToken );
				#endregion
				#region FIX StaticIDs for knowledge items
				// Same static ID repair for the KnowledgeItem table.
				await RepairStaticIdsAsync<KnowledgeItem>( command, cancellationToken );
				#endregion
				#endregion


				// The full log is attached to telemetry only when something was found.
				if ( foundIntegrityIssues )
					Telemetry.TrackTrace( "Finishing RepairDataInconsistency method. Problems were found and fixed", SeverityLevel.Warning, ( "log", log ) );
				else
					Telemetry.TrackTrace( "Finishing RepairDataInconsistency method. No problems found", SeverityLevel.Verbose );

				// Log holds the whole text built during the run, empty when nothing was found.
				return new ProjectRepairResult
				{
					InconsistenciesFound = foundIntegrityIssues,
					Log = log.ToString()
				};
			}
		}


		#endregion


		#region RepairCorruptDatabaseFile
		/// <summary>
		/// Rebuilds a damaged SQLite file by dumping it with sqlite3.exe next to this assembly and
		/// restoring the dump into a new file. With no desired path, the result replaces the
		/// original and the original is kept as a .bak.
		/// </summary>
		public static ProjectRepairResult RepairCorruptDatabaseFile( string corruptFilePath, string repairedFilePathDesired )
		{
			// A null or empty path throws before the try, so this case is not tracked in
			// telemetry.
			if ( string.IsNullOrEmpty( corruptFilePath ) ) throw new ArgumentNullException( "corruptFilePath" );

			// Filled in as the steps succeed; on an exception the caller gets the exception
			// instead of this object.
			var result = new ProjectRepairResult();
			// All paths start empty; if an exception occurs before a temp path is assigned,
			// File.Delete in the finally block gets an empty string, throws, and that exception is
			// tracked and swallowed there.
			string repairedFilePath = string.Empty;
			string tempCorruptedDbPath = string.Empty;
			string dbDumpFilePath = string.Empty;
			string batFilePath = string.Empty;
			string dumpFilePath = string.Empty;
			string tempRestoredDbPath = string.Empty;

			try
			{
				// The corrupt file must exist; otherwise a FileNotFoundException goes through the
				// catch below to the caller.
				var fileInfo_corruptProject = new FileInfo( corruptFilePath );
				if ( !fileInfo_corruptProject.Exists )
				{
					throw new FileNotFoundException( "Corrupt project database file could not be found.", corruptFilePath );
				}

				result.CorruptFilePath = corruptFilePath;
				// Set before any repair attempt; a later failure throws, so a returned result
				// always has it true.
				result.CorruptionFound = true;

				// The corrupt file's folder serves as the fallback target and as the place for the
				// backup.
				var corruptFileDirectoryInfo = new DirectoryInfo( Path.GetDirectoryName( corruptFilePath ) );
				// This checks whether a file can be created next to the corrupt file. It decides
				// the fallback target and whether the original may be swapped later.
				bool writePermission = Path2.TryCreateFile( corruptFileDirectoryInfo );

				//If a specific file path was specified, try to check for write permissions. If that fails, use the folder of the corrupt file and create an appropriate file name.
				if ( string.IsNullOrEmpty( repairedFilePathDesired ) )
				{
					// Without a desired path, the repaired file is written next to the corrupt one
					// and later swapped in.
					if ( writePermission )
					{
						// Example: "Project.ctv6" becomes "Project repaired.ctv6", made unique
						// within that folder.
						repairedFilePath = String.Format( "{0} repaired{1}", Path.GetFileNameWithoutExtension( corruptFilePath ), Path.GetExtension( corruptFilePath ) );
						repairedFilePath = Path2.GetUniqueFilePath( corruptFileDirectoryInfo, repairedFilePath );
					}
					else
					{
						// Without a desired path and without write access there is nowhere to
						// write.
						throw new UnauthorizedAccessException( string.Format( "No write permission in target directory '{0}'", Path.GetDirectoryName( corruptFilePath ) ) );
					}
				}
				else
				{
					// A desired path in a writable folder is used, made unique there. Otherwise
					// the result falls back to the corrupt file's folder.
					var repairedFileDirectoryInfo = new DirectoryInfo( Path.GetDirectoryName( repairedFilePathDesired ) );
					// The desired path's folder is tried first.
					if ( Path2.TryCreateFile( repairedFileDirectoryInfo ) )
					{
						repairedFilePath = repairedFilePathDesired;
						repairedFilePath = Path2.GetUniqueFilePath( repairedFileDirectoryInfo, repairedFilePath );
					}
					else if ( writePermission )
					{
						// Fallback name of the same form as in the no-desired-path branch.
						repairedFilePath = String.Format( "{0} repaired{1}", Path.GetFileNameWithoutExtension( corruptFilePath ), Path.GetExtension( corruptFilePath ) );
						repairedFilePath = Path2.GetUniqueFilePath( corruptFileDirectoryInfo, repairedFilePath );
					}
					else
					{
						// Neither folder is writable.
						throw new UnauthorizedAccessException( string.Format( "No write permission in either directory '{0}' or '{1}'", Path.GetDirectoryName( repairedFilePathDesired ), Path.GetDirectoryName( corruptFilePath ) ) );
					}
				}

				// Each GetTempFileName call creates an empty file with a unique name in the temp
				// folder, so these paths all exist as zero-byte files.
				tempCorruptedDbPath = Path.GetTempFileName();
				dbDumpFilePath = Path.GetTempFileName();
				string tempFileName = Path.GetTempFileName();
				// GetTempFileName creates the file, so it is moved to get a .bat extension. cmd
				// only runs the script with that extension.
				batFilePath = Path.ChangeExtension( tempFileName, ".bat" );
				// File.Move throws if a file with the .bat name already exists.
				File.Move( tempFileName, batFilePath );
				// dumpFilePath holds the sqlite3 commands, while dbDumpFilePath receives the SQL
				// text those commands produce.
				dumpFilePath = Path.GetTempFileName();
				// Starts as an empty file; if sqlite3 writes nothing into it, the size check below
				// catches that.
				tempRestoredDbPath = Path.GetTempFileName();

				// sqlite3.exe must sit in the same folder as this assembly.
				string executingFolderPath = Path.GetDirectoryName( Assembly.GetExecutingAssembly().Location );
				// The batch file calls sqlite3.exe by this full path; the damaged file is first
				// copied to its temp path with overwrite allowed.
				string sqlite3Path = Path.Combine( executingFolderPath, "sqlite3.exe" );

				//copy damaged file to TEMP folder
				File.Copy( corruptFilePath, tempCorruptedDbPath, true );

				//Repair
				using ( StreamWriter streamWriter = new StreamWriter( dumpFilePath ) )
				{
					// sqlite3 script: redirect output to the dump file, then dump the whole
					// database as SQL.
					string dumpCommands = string.Format( ".out '{0}'\r\n.dump\r\n", dbDumpFilePath );
					streamWriter.Write( dumpCommands );
					streamWriter.Flush();
				}

				using ( StreamWriter streamWriter = new StreamWriter( batFilePath ) )
				{
					// Two lines: first dump the copy of the corrupt file, then pipe the SQL dump
					// into sqlite3 to build the restored database.
					string runCommands = String.Format( "\"{0}\" \"{1}\" < \"{2}\"\r\n\"{0}\" \"{3}\" < \"{4}\"",
						sqlite3Path,
						tempCorruptedDbPath,
						dumpFilePath,
						tempRestoredDbPath,
						dbDumpFilePath );
					// Example of the first line: the quoted sqlite3 path, the quoted temp copy,
					// then "<" and the quoted command file, which runs .out and .dump against the
					// copy.
					streamWriter.Write( runCommands );
					streamWriter.Flush();
				}

				//Run batch file
				using ( Process cmdProcess = new Process() )
				{
					// The batch file runs without a visible window.
					cmdProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
					cmdProcess.StartInfo.FileName = batFilePath;
					// Started by file name; the batch file runs both sqlite3 lines in turn.
					cmdProcess.Start();
					// Blocks until the batch ends; its exit code is not read, and success is
					// judged only by the restored file's size.
					cmdProcess.WaitForExit();
				}

				var fileInfo_db = new FileInfo( tempRestoredDbPath );
				// An empty restored file means the dump produced nothing usable.
				if ( fileInfo_db.Length == 0 )
				{
					throw new System.Data.SQLite.SQLiteException( System.Data.SQLite.SQLiteErrorCode.Corrupt, "Database irrepairably corrupt. Attempt to dump yields 0kb data file." );
				}

				//Move repaired file to destination folder
				try
				{
					// Moves the restored file out of the temp folder; File.Move throws an
					// IOException if repairedFilePath already exists.
					File.Move( tempRestoredDbPath, repairedFilePath );
				}
				catch ( IOException ex )
				{
					throw ex;
				}

				//if the original file was supposed to be overwritten with the repaired file, this needs to be taken care of now
				if ( string.IsNullOrEmpty( repairedFilePathDesired ) )
				{
					// Always true here, because the no-desired-path branch above threw when the
					// folder was not writable.
					if ( writePermission )
					{
						// Example: "Data.db" gives "Data.bak", made unique within the corrupt
						// file's folder.
						string backupFilePath = Path.ChangeExtension( corruptFilePath, ".bak" );
						backupFilePath = Path2.GetUniqueFilePath( corruptFileDirectoryInfo, backupFilePath );

						//rename the original
						try
						{
							// If this rename fails, the corrupt file stays untouched, the repaired
							// copy stays at its own path, and the result reports that path without
							// a backup.
							File.Move( corruptFilePath, backupFilePath );
						}
						catch ( IOException ex )
						{
							Telemetry.TrackException( ex );
							result.RepairedFilePath = repairedFilePath;
							return result;
						}
						// Set only after the corrupt file has been moved aside.
						result.BackupFilePath = backupFilePath;

						//rename the repaired file
						try
						{
							// If this move fails, the corrupt file is already at the backup path
							// and the repaired copy stays at its own path; the result reports
							// both.
							File.Move( repairedFilePath, corruptFilePath );
						}
						catch ( IOException ex )
						{
							Telemetry.TrackException( ex );
							result.RepairedFilePath = repairedFilePath;
							return result;
						}
						// After both moves the repaired data sits at the corrupt file's path,
						// which is then reported as the repaired path.
						repairedFilePath = corruptFilePath;
					}
				}

				// With a desired path, the result names the repaired file at that path or its
				// uniquified form, and the corrupt file stays where it was.
				result.RepairedFilePath = repairedFilePath;
				return result;
			}
			catch ( Exception ex )
			{
				// The corrupt path is attached as a property before the exception is rethrown.
				Telemetry.TrackException( ex, SeverityLevel.Error, ( "Error repairing", corruptFilePath ) );
				throw;
			}
			finally
			{
				//remove temporary files                
				try
				{
					// Each temp file is deleted in its own try, so one failure does not stop the
					// others; failures are only tracked.
					File.Delete( tempCorruptedDbPath );
				}
				catch ( Exception ex )
				{
					Telemetry.TrackException( ex );
				}

				try
				{
					File.Delete( dbDumpFilePath );
				}
				catch ( Exception ex )
				{
					Telemetry.TrackException( ex );
				}

				try
				{
					File.Delete( batFilePath );
				}
				catch ( Exception ex )
				{
					Telemetry.TrackException( ex );
				}

				try
				{
					File.Delete( dumpFilePath );
				}
				catch ( Exception ex )
				{
					Telemetry.TrackException( ex );
				}
			}
		}
		#endregion

		#region RepairDateTimeValuesAsync
		/// <summary>
		/// If the data represented by a DateTime value is not in a recognized SQLite pattern ('yyyy-MM-dd HH:mm:ss'), we want to convert these values to be represented by the 
		/// correct SQLite pattern. This procedure was introduced as a result of a corruption in 2017 March. The corruption introduced a different datetime notation depending on how the records where 
		/// saved in the database.
		/// </summary>
		private static async Task RepairDateTimeValuesAsync( DbCommand command, CancellationToken cancellationToken )
		{
			// The canonical pattern; values matching it exactly in the invariant culture are not
			// counted as issues.
			var dateTimePatternSQLite = "yyyy-MM-dd HH:mm:ss";
			// One timestamp is taken for the whole run, so every value that cannot be parsed gets
			// the same replacement.
			var defaultDateTimeValue = DateTime.UtcNow;
			// Reset for every row below; it marks whether that row needs rewriting.
			var foundDateFormatIssues = false;
			// Fifteen tables are checked, each described by a TableDescriptor that supplies its
			// table name and field descriptors.
			var entityTypesWithDateTimeFields = new List<TableDescriptor>() {
				TableDescriptor.Annotation,
				TableDescriptor.Category,
				TableDescriptor.EntityLink,
				TableDescriptor.Group,
				TableDescriptor.ImportGroup,
				TableDescriptor.Keyword,
				TableDescriptor.KnowledgeItem,
				TableDescriptor.Library,
				TableDescriptor.Location,
				TableDescriptor.Periodical,
				TableDescriptor.Person,
				TableDescriptor.Publisher,
				TableDescriptor.Reference,
				TableDescriptor.SeriesTitle,
				TableDescriptor.TaskItem
			};

			// Each table is read completely and then rewritten before the next one is started.
			foreach ( var table in entityTypesWithDateTimeFields )
			{
				// Only fields typed DateTime or DateTime? are checked. The nullable flag decides
				// whether an empty value may stay null or must be replaced by a parsed or default
				// date.
				var dateTimeFieldDescriptors = table.GetTableFieldDescriptors( true ).Where( item => item.DataType == typeof( DateTime ) || item.DataType == typeof( DateTime? ) );

				// Tables without any date field are skipped.
				if ( dateTimeFieldDescriptors.Any() )
				{
					// These names give both the SELECT's column list and the UPDATE's SET list, so
					// both use the same column order. GetTableFieldDescriptors must return fields
					// in the same order every time, because this deferred query is enumerated
					// several times.
					var dateTimeFieldNames = dateTimeFieldDescriptors.Select( item => item.FieldName.ToString() );
					if ( dateTimeFieldNames.Any() )
					{
						// Each entry pairs a row ID with new values for all of its date fields in
						// field order, including fields that were already valid.
						var rowsToCorrect = new List<Tuple<Guid, List<DateTime?>>>();

						command.CommandText = $"SELECT ID, {string.Join( ", ", dateTimeFieldNames )} FROM [{table.TableName}];";
						// Rows are collected first and the reader is closed before any UPDATE
						// runs.
						using ( var dataReader = await command.ExecuteReaderAsync( cancellationToken ) )
						{
							while ( dataReader.Read() )
							{
								// Column 0 is the row ID, read as a Guid.
								var id = dataReader.GetGuid( 0 );
								// The flag is reset for every row, so only rows with at least one
								// unparsable or non-canonical value are collected for rewrite.
								foundDateFormatIssues = false;
								// Holds one value per date field, in field order.
								var dttms = new List<DateTime?>();

								// Column 0 is the ID, so the date fields start at ordinal 1. The
								// descriptor at columnIndex - 1 belongs to that column.
								for ( int columnIndex = 1; columnIndex <= dateTimeFieldDescriptors.Count(); columnIndex++ )
								{
									// A field is nullable when its type is DateTime?, which has an
									// underlying type.
									var isNullable = Nullable.GetUnderlyingType( dateTimeFieldDescriptors.ElementAt( columnIndex - 1 ).DataType ) != null;

									// The column is read as text; a database null becomes a C#
									// null.
									var rawDateTimeString = dataReader.IsDBNull( columnIndex ) ? null : dataReader.GetString( columnIndex );

									DateTime dateTime = defaultDateTimeValue;
									// An empty or null value in a nullable column is kept as null.
									// The same value in a non-nullable column falls through to
									// parsing and ends up as the default timestamp.
									if ( string.IsNullOrEmpty( rawDateTimeString ) && isNullable )
									{
										dttms.Add( null );
									}
									else
									{
										// Values already in the exact invariant pattern are kept
										// as they are. Anything else is first parsed with the
										// current culture, and only if that also fails does it get
										// the run's UTC start time.
										if ( !DateTime.TryParseExact( rawDateTimeString, dateTimePatternSQLite, CultureInfo.InvariantCulture, DateTimeStyles.None, out dateTime ) )
										{
											// A value written exactly as year-month-day
											// hour:minute:second with dashes and colons passes the
											// exact parse; one with slashes, a different field
											// order or a fraction of a second flags the row.
											foundDateFormatIssues = true;
											// TryParse uses the current thread culture, so the way
											// ambiguous day and month values are read depends on
											// that culture.
											if ( !DateTime.TryParse( rawDateTimeString, out dateTime ) )
											{
												// A null or empty value in a non-nullable field also
												// ends here, since both parse calls fail on it.
												dateTime = defaultDateTimeValue;
											}
										}

										// The value is stored even for a field that matched, so
										// the UPDATE rewrites every date field of a flagged row.
										dttms.Add( dateTime );
									}
								}

								// Only flagged rows are rewritten; a row whose fields all match,
								// or are null in nullable fields, stays untouched.
								if ( foundDateFormatIssues )
									rowsToCorrect.Add( Tuple.Create( id, dttms ) );
							}
						}

						if ( rowsToCorrect.Any() )
						{
							// Cleared so only @ID and the field parameters are attached.
							command.Parameters.Clear();
							var idParameter = command.AddParameterWithValue( "@ID" );
							var dateTimeFieldParameters = new List<DbParameter>();
							foreach ( var item in dateTimeFieldNames )
							{
								// One parameter per field, named "@" plus the field name and added
								// in the same order as the field names.
								dateTimeFieldParameters.Add( command.AddParameterWithValue( "@" + item ) );
							}

							// Each SET clause binds a parameter named after its field, e.g.
							// [CreatedOn] = @CreatedOn. The parameters were added in the same
							// order as dateTimeFieldNames, so position i in the row's list feeds
							// field i.
							var setStatements = string.Join( ", ", dateTimeFieldNames.Select( dateTimeField => $"[{dateTimeField}] = @{dateTimeField}" ) );

							//update SQLite file
							command.CommandText = $"UPDATE [{table.TableName}] SET {setStatements} WHERE ID = @ID;";

							// Each flagged row gets one UPDATE with its collected values.
							foreach ( var item in rowsToCorrect )
							{
								idParameter.Value = item.Item1.GetDBValue();
								for ( int columnIndex = 0; columnIndex < dateTimeFieldNames.Count(); columnIndex++ )
								{
									// Position i in the row's value list feeds parameter i, which
									// belongs to field i.
									dateTimeFieldParameters.ElementAt( columnIndex ).Value = item.Item2.ElementAt( columnIndex ).GetDBValue();
								}

								await command.ExecuteNonQueryAsync( cancellationToken );
							}
							// Cleared so the next table, and the repair steps after this method,
							// start without these parameters.
							command.Parameters.Clear();
						}
					}
				}
			}
		}
		#endregion

		/// <summary>
		/// Returns false for a null command or a blank name instead of throwing. The name parameter
		/// is removed again so the command's other parameters are kept.
		/// </summary>
		public static bool TableExists( System.Data.SQLite.SQLiteCommand command, string tableName )
		{
			if ( command == null )
				return false;

			if ( string.IsNullOrWhiteSpace( tableName ) )
				return false;

			// The type filter limits the match to tables, so a view or index with the same name is
			// not counted.
			command.CommandText = "SELECT Count(*) FROM sqlite_master WHERE type='table' AND name = @tableName";
			// The name is bound as a parameter value, not written into the text.
			var tableNameParameter = command.AddParameterWithValue( "@tableName", tableName );
			// Executed synchronously on the caller's command.
			int count = Convert.ToInt32( command.ExecuteScalar() );
			// Only the parameter added here is removed; CommandText stays replaced, so callers
			// must set it again.
			command.Parameters.Remove( tableNameParameter );

			// sqlite_master names are unique per type, so 1 means present.
			bool tableExists = count == 1;

			return tableExists;
		}

		/// <summary>
		/// Creates one SqlDataRecord per id, lazily, writing the id into ordinal 0, so meta must
		/// describe a uniqueidentifier first column. Each enumeration builds new record objects.
		/// </summary>
		internal static IEnumerable<SqlDataRecord> ToSqlDataRecords( this IEnumerable<Guid> ids, SqlMetaData meta ) => ids.Select( id => { var rec = new SqlDataRecord( meta ); rec.SetGuid( 0, id ); return rec; } );

		/// <summary>
		/// Drops a trailing "Ids" or "Id" from property names, e.g. "KeywordIds" gives "Keyword"
		/// and "PeriodicalId" gives "Periodical". The listed names end that way but are kept whole.
		/// </summary>
		public static string TranslateMNPropertyNames( this string propertyName )
        {
			// The "Ids" check runs first, so a name ending in "Ids" loses three characters instead
			// of reaching the "Id" check below. EndsWith here is case-sensitive, so "KeywordIDs"
			// matches neither and is returned as it is. A null name throws.
			if ( propertyName.EndsWith( "Ids" ) )
			{
				if ( propertyName == "StaticIds" || propertyName == "MirrorsReferencePropertyId" )
				{
					return propertyName;
				}
				// Example: "KeywordIds" gives "Keyword".
				return propertyName.Substring( 0, propertyName.Length - 3 );
			}
			if ( propertyName.EndsWith( "Id" ) )
			{
				// These names end in "Id" but are returned whole.
				if ( propertyName == "ArxivId" || propertyName == "OriginalParentId" || propertyName == "PmcId" || propertyName == "PubMedId" )
				{
					return propertyName;
				}
				// Example: "LibraryId" gives "Library"; a name that is exactly "Id" becomes an
				// empty string.
				return propertyName.Substring( 0, propertyName.Length - 2 );
			}
			// Names with neither ending are returned unchanged.
			return propertyName;
		}

		/// <summary>
		/// The table name comes from typeof(T).Name, so only entity types whose class name equals
		/// their table name can be passed. The command's parameters are replaced, so callers must
		/// re-add their own parameters afterwards.
		/// </summary>
		private static Task UpdateNotesAsync<T>( string notes, DbCommand command, T entity ) where T : GarvetroKeyedEntity
		{
			// Clearing first means the caller's parameters are gone after this call, which is why
			// every caller clears or re-adds them afterwards.
			command.Parameters.Clear();
			command.AddParameterWithValue( "@ID", entity.Id );
			command.AddParameterWithValue( "@Notes", notes );
			// Brackets let a reserved word such as Group serve as the table name.
			command.CommandText = "UPDATE [" + typeof( T ).Name + "] SET Notes = @Notes where ID = @ID";
			// The task is returned without awaiting, and the caller awaits it; no cancellation
			// token is passed.
			return command.ExecuteNonQueryAsync();
		}

        /// <summary>
        /// Makes the StaticIDs JSON lists of table T unique across rows and non-null. The table
        /// name is the type name of T, so T must match a table that has ID and StaticIDs columns.
        /// </summary>
        private static async Task RepairStaticIdsAsync<T>(DbCommand command, CancellationToken cancellationToken)
        {
			// Maps each row ID to its list of static IDs as trimmed during reading, or to null
			// when the column holds JSON null.
			var idStaticIdsDictionary = new Dictionary<Guid, List<Guid>>();
			// Maps each static ID to the first row that claimed it.
			var staticIdIdDictionary = new Dictionary<Guid, Guid>();
			// Rows that lost at least one static ID, in read order, each listed once.
			var idsWithDuplicateStaticIDs = new List<Guid>();

			// No brackets around the table name here, unlike UpdateNotesAsync; the three types
			// passed in all have plain table names.
			command.CommandText = "SELECT [ID], [StaticIDs] FROM " + typeof( T ).Name;
			using ( var dataReader = await command.ExecuteReaderAsync( cancellationToken ) )
			{
				while ( dataReader.Read() )
				{
					// Column 0 is the row ID.
					var entityId = dataReader.GetGuid( 0 );
					// The column holds a JSON array of GUIDs. A JSON null leaves staticIds null;
					// that row is stored with a null list and gets one fresh ID in the pass below.
					var staticIds = JsonConvert.DeserializeObject<List<Guid>>( dataReader.GetString( 1 ) );
					// A copy is stored, so the removals below edit the copy while the foreach
					// keeps reading the deserialized list; editing the list being iterated would
					// throw. Dictionary.Add throws if a row ID appears twice.
					idStaticIdsDictionary.Add( entityId, staticIds != null ? staticIds.ToList() : null );
					if (staticIds != null)
                    {
						// Example: row A holds [x, y] and row B, read later, holds [y, z]; B loses
						// y, is queued, and is written back as [z]. A row holding x twice keeps
						// one x and is queued too.
						foreach (var staticId in staticIds)
						{
							// A static ID counts as a duplicate only if an earlier row already
							// claimed it, so the first row read keeps it and every later holder
							// loses it. A row is queued for rewrite only when it lost at least one
							// ID.
							if ( staticIdIdDictionary.ContainsKey( staticId ) )
							{
								// remove the staticId from the latest added entity
								idStaticIdsDictionary.Last().Value.Remove( staticId );
								// Queued at most once, however many of its static IDs were taken.
								if ( !idsWithDuplicateStaticIDs.Contains( entityId ) )
								{
									idsWithDuplicateStaticIDs.Add( entityId );
								}
							}
							else
							{
								// The first row holding this static ID keeps it.
								staticIdIdDictionary.Add( staticId, entityId );
							}
						}
                    }
				}
			}

			// These rows are rewritten with a single new GUID, e.g. a null column becomes one new
			// GUID serialized as a JSON array.
			foreach ( var nulledStaticIds in idStaticIdsDictionary.Where( item => item.Value == null ) )
			{
				// The new list holds exactly one fresh GUID.
				var freshStaticIds = new List<Guid>() { Guid.NewGuid() };

				command.Parameters.Clear();
				command.AddParameterWithValue( "@ID", nulledStaticIds.Key );
				// Serialized with JsonConvert into a JSON array of quoted GUIDs, the same form
				// read above.
				command.AddParameterWithValue( "@StaticIDs", JsonConvert.SerializeObject( freshStaticIds ) );
				command.CommandText = "UPDATE " + typeof( T ).Name + " SET StaticIDs = @StaticIDs WHERE ID = @ID";
				// No cancellation token is passed to these updates.
				await command.ExecuteNonQueryAsync();
			}

			// Queued rows are written back with their trimmed lists.
			foreach ( var duplicateId in idsWithDuplicateStaticIDs )
			{
				// This is the same list object that was trimmed while reading.
				var staticIds = idStaticIdsDictionary[ duplicateId ];
				// If every static ID of the row was taken by earlier rows, the list is now empty.
				// One new GUID is added so the row never ends up with an empty StaticIDs array.
				if ( !staticIds.Any() )
				{
					// all static IDs of this entity are in conflict with another entities, so generate a valid one now
					staticIds.Add( Guid.NewGuid() );
				}

				command.Parameters.Clear();
				command.AddParameterWithValue( "@ID", duplicateId );
				// The trimmed list is serialized in its remaining order.
				command.AddParameterWithValue( "@StaticIDs", JsonConvert.SerializeObject( staticIds ) );
				command.CommandText = "UPDATE " + typeof( T ).Name + " SET StaticIDs = @StaticIDs WHERE ID = @ID";
				await command.ExecuteNonQueryAsync();
			}

			// Cleared so the next caller of this command starts with no parameters.
			command.Parameters.Clear();
		}
	}
}
