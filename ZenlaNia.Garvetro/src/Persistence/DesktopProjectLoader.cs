/*
 * Loads a desktop SQLite or SQL Server project from its database into the in-memory Project.
 * LoadAsync picks an isolation level and database type from the project configuration and opens
 * one connection held in Connection. Inside one transaction it reads the database changeset, runs
 * LoadCoreAsync, and then adopts that changeset as the project's local counter. LoadCoreAsync
 * loads the project settings over the same connection. It then sends one batch with a SELECT per
 * subset from GetDesktopDbSubsets and hands the multi-result reader to ProjectLoader. The
 * connection is closed in a finally block whether loading succeeds or fails.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Breeze.ContextProvider;
using ZenlaNia.Azure;
using ZenlaNia.Garvetro.Persistence;
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Transactions;
using ZenlaNia.ApplicationInsights;
using ZenlaNia.Garvetro.Settings;
// using ZenlaNia.Extensions; (none of its members is named here)
using IsolationLevel = System.Transactions.IsolationLevel;

namespace ZenlaNia.Garvetro.Persistence
{
  internal class DesktopProjectLoader {
		public DesktopProjectLoader( Project project )
		{
			Project = project;
		}

		#region Properties

		public BackgroundWorker BackgroundWorker { get; set; }

		protected DbConnection Connection { get; private set; }

		public Project Project { get; private set; }

    internal long DbChangeset { get; set; }

    #endregion

    #region Methods

		/// <summary>
		/// Does nothing when no connection was opened. Connection is closed and disposed but not
		/// cleared.
		/// </summary>
		protected void CloseDbConnection()
		{
			if ( Connection != null )
			{
				Connection.Close();
				Connection.Dispose();
			}
		}

		public IDbConnection GetDbConnection()
		{
			return Connection;
		}

		/// <summary>
		/// Opens a connection only when none is held yet; otherwise the existing Connection is
		/// reused.
		/// </summary>
		protected async System.Threading.Tasks.Task OpenDbConnectionAsync( System.Threading.CancellationToken cancellationToken )
		{
			if ( GetDbConnection() != null )
			{
				return;
			}

			this.Connection = await this.Project.PersistenceManager.CreateAndOpenConnectionAsync( cancellationToken );
		}

		/// <summary>
		///     Loads the data.
		/// </summary>
		internal async System.Threading.Tasks.Task LoadAsync( IProgress<System.Threading.Tasks.PercentageAndTextProgressInfo> progress, System.Threading.CancellationToken cancellationToken )
		{
			IsolationLevel isolationLevel;
			DatabaseType databaseType;

			// SQLite with write permission uses Serializable and read-only SQLite uses
			// ReadCommitted. SQL Server always uses Serializable, and any other configured type
			// throws.
			switch ( Project.DesktopProjectConfiguration.ProjectType )
			{
				case ProjectType.DesktopSQLite:
					isolationLevel = Project.DesktopProjectConfiguration.Permissions.DbPermission == ProjectDbPermission.Write
						? IsolationLevel.Serializable
						: IsolationLevel.ReadCommitted;

					databaseType = DatabaseType.Sqlite;
					break;

				case ProjectType.DesktopSqlServer:
					isolationLevel = IsolationLevel.Serializable;
					databaseType = DatabaseType.SqlServer;
					break;

				default:
					throw new ProjectTypeNotImplementedException();
			}

			// This second switch reads Project.ProjectType rather than the configuration's type;
			// only the two desktop types proceed.
			switch ( Project.ProjectType )
			{
				case ProjectType.DesktopSQLite:
				case ProjectType.DesktopSqlServer:

					// Required joins an ambient transaction or starts one. The changeset read, the
					// data load and the static id fix all run inside it on the single connection.
					using ( var transactionScope = SasTransaction.CreateTransactionScope( databaseType, TransactionScopeOption.Required, isolationLevel ) )
					{
						try
						{
							await OpenDbConnectionAsync(cancellationToken);
							// Read before the data load, so the stored counter reflects the
							// database as seen at the start of this transaction.
							DbChangeset = await ChangesetManager.GetDatabaseChangesetAsync( Project.PersistenceManager.DatabaseType, Connection, Project.PersistenceManager.Schema, cancellationToken );
							await LoadCoreAsync( progress, cancellationToken );
							// Set only after LoadCoreAsync has finished without an exception.
							Project.PersistenceManager.Changeset = DbChangeset;
							Project.DesktopProjectConfiguration.LastMultiUserCheck = DateTime.Now;

							// The backing field _staticIdFix is tested rather than the property.
							// When set, the fix runs on the open connection before the scope is
							// completed.
							if ( Project.DesktopProjectConfiguration._staticIdFix != null )
							{
								await Project.DesktopProjectConfiguration.StaticIdFix.ExecuteForDatabase(Connection, cancellationToken);
							}

							transactionScope.Complete();
						}

						finally
						{
							// Runs on success and failure alike; without Complete, disposing the
							// scope does not commit.
							CloseDbConnection();
						}
					}
					break;

				default:
					throw new ProjectTypeNotImplementedException();
			}
		}

		/// <summary>
		///     Loads the data.
		/// </summary>
		async System.Threading.Tasks.Task LoadCoreAsync( IProgress<System.Threading.Tasks.PercentageAndTextProgressInfo> progress, System.Threading.CancellationToken cancellationToken )
		{
			Telemetry.TrackTrace("Loading project from database (no cache)", SeverityLevel.Verbose, ("Project", Project.DesktopProjectConfiguration.ConnectionIdentifier));
			Telemetry.TrackTrace( "Start loading" );

			Telemetry.TrackTrace( "Loading ProjectSettings" );
			// Only a GarvetroDbSettingsStore is handed the loader's connection, for the duration
			// of the settings load; any other store loads without it.
			var dbStore = this.Project.ProjectSettings.Provider?.LocalStore as GarvetroDbSettingsStore;

			try
			{
				if (dbStore != null)
				{
					dbStore.Connection = this.Connection;
				}

				await Project.ProjectSettings.LoadAsync(cancellationToken);
			}
			finally
			{
				//removing reference to connection and command to ensure smaller memory footprint
				if (dbStore != null)
				{
					dbStore.Connection = null;
				}
			}

			var sbSql = new StringBuilder();

		  var subsets = GetDesktopDbSubsets();
		  // The subsets are materialized once, so the same ordered list builds the SQL and is
		  // passed to ProjectLoader with the reader.
		  var cloudProjectSubsets = subsets as CloudProjectSubset[] ?? subsets.ToArray( );
		  foreach ( var subset in cloudProjectSubsets )
			{
				// Each subset adds one ';'-terminated SELECT, so the batch returns one result set
				// per subset, in this order.
				sbSql.AppendLine( DbCommandHelper.GetSelectStatement( Project.PersistenceManager.Schema, subset ) + ";" );
			}

			using ( var cmd = Connection.CreateCommand() )
			{
				cmd.CommandText = sbSql.ToString();

				using ( var reader = await cmd.ExecuteReaderAsync() )
				{
				  await new ProjectLoader(Project)
				  {
				    DataReader = reader
				  }.LoadAsync( cancellationToken, progress, cloudProjectSubsets );
				}
			}
		}

	  /// <summary>
	  /// The 31 subsets loaded for desktop databases. Their order sets the order of the SELECT
	  /// statements and therefore of the result sets the reader delivers.
	  /// </summary>
	  internal static IEnumerable<CloudProjectSubset> GetDesktopDbSubsets( )
	  {
	    yield return CloudProjectSubset.Category;
	    yield return CloudProjectSubset.GroupFull;
	    yield return CloudProjectSubset.ImportGroupFull;
	    yield return CloudProjectSubset.KeywordFull;
	    yield return CloudProjectSubset.LibraryFull;
	    yield return CloudProjectSubset.PeriodicalFull;
	    yield return CloudProjectSubset.PersonFull;
	    yield return CloudProjectSubset.PublisherFull;
	    yield return CloudProjectSubset.SeriesTitleFull;
	    yield return CloudProjectSubset.ReferenceFullSQLite;
	    yield return CloudProjectSubset.ReferenceReference;
	    yield return CloudProjectSubset.LocationFullSQLite;
	    yield return CloudProjectSubset.AnnotationFull;
	    yield return CloudProjectSubset.KnowledgeItemFullSQLite;
	    yield return CloudProjectSubset.KnowledgeItemCategory;
	    yield return CloudProjectSubset.KnowledgeItemGroup;
	    yield return CloudProjectSubset.KnowledgeItemKeyword;
	    yield return CloudProjectSubset.TaskItemFull;
	    yield return CloudProjectSubset.ReferenceAuthor;
	    yield return CloudProjectSubset.ReferenceCategory;
	    yield return CloudProjectSubset.ReferenceCollaborator;
	    yield return CloudProjectSubset.ReferenceEditor;
	    yield return CloudProjectSubset.ReferenceOrganization;
	    yield return CloudProjectSubset.ReferenceGroup;
	    yield return CloudProjectSubset.ReferenceKeyword;
	    yield return CloudProjectSubset.ReferenceOthersInvolved;
	    yield return CloudProjectSubset.ReferencePublisher;
	    yield return CloudProjectSubset.ReferenceTranslator;
	    yield return CloudProjectSubset.SeriesTitleEditor;
	    yield return CloudProjectSubset.ImportGroupReference;
	    yield return CloudProjectSubset.EntityLinkFullSQLite;
	  }
		#endregion
	}
}
