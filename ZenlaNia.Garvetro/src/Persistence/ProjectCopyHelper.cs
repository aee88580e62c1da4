/*
 * Copies a project database between SQLite files and SQL Server schemas in the four directions
 * RunAsync handles, then optionally assigns new IDs in the destination and copies the attachments
 * folder. RunAsync either uses the commands given to the first constructor or opens both
 * connections itself, wraps each side in a transaction and calls RunAsyncPrivate. RunAsyncPrivate
 * inserts the tables in a fixed order, then rewrites IDs, then copies attachments. Every step
 * reuses the shared SourceCommand and DestinationCommand, resetting their CommandText and
 * Parameters, so one instance should run one copy at a time. Progress from each step is scaled by
 * a step weight into one overall percentage.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Metadata;
using ZenlaNia.Garvetro.Persistence;

namespace ZenlaNia.Garvetro.Persistence
{
	/// <summary>
	/// Holds the commands, schemas, paths and progress state shared by all copy steps;
	/// EditorBrowsable(Never) keeps the type out of IntelliSense listings.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class ProjectCopyHelper
	{        
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="ProjectCopyHelper"/> class.
        /// </summary>
        /// <param name="sourceCommand">The source command.</param>
        /// <param name="destinationCommand">The destination command.</param>
        /// <param name="sourceAttachmentsFolderPath">The source attachments folder path.</param>
        /// <param name="destinationAttachmentsFolderPath">The destination attachments folder path.</param>
        /// <param name="direction">The direction.</param>
        public ProjectCopyHelper(DbCommand sourceCommand, DbCommand destinationCommand, string sourceAttachmentsFolderPath, string destinationAttachmentsFolderPath, ProjectCopyDirection direction)
        {
            // With caller-supplied commands, RunAsync sees SourceCommand set and skips opening
            // connections and transactions, so the caller owns both connections and any
            // transaction and must commit them. SourceSchema and DestinationSchema are never
            // assigned on this path.
            this.SourceCommand = sourceCommand;
            this.DestinationCommand = destinationCommand;
            this.SourceAttachmentsFolderPath = sourceAttachmentsFolderPath;
            this.DestinationAttachmentsFolderPath = destinationAttachmentsFolderPath;
            this.CopyDirection = direction;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProjectCopyHelper"/> class.
        /// </summary>
        /// <param name="sourceConnectionString">The source connection string.</param>
        /// <param name="destinationConnectionString">The destination connection string.</param>
        /// <param name="sourceAttachmentsFolderPath">The source attachments folder path.</param>
        /// <param name="destinationAttachmentsFolderPath">The destination attachments folder path.</param>
        /// <param name="direction">The direction.</param>
        public ProjectCopyHelper(string sourceConnectionString, string destinationConnectionString,
            string sourceAttachmentsFolderPath, string destinationAttachmentsFolderPath,
            ProjectCopyDirection direction)
        {
            // With connection strings, RunAsync opens both connections itself according to
            // CopyDirection and parses the SQL Server schema names from these strings.
            this.SourceConnectionString = sourceConnectionString;
            this.DestinationConnectionString = destinationConnectionString;
            this.SourceAttachmentsFolderPath = sourceAttachmentsFolderPath;
            this.DestinationAttachmentsFolderPath = destinationAttachmentsFolderPath;
            this.CopyDirection = direction;
        } 
        #endregion

		#region Properties
		
        #region CreateNewIds
        /// <summary>
        /// Gets or sets a value indicating whether [create new ids].
        /// </summary>
        /// <value><c>true</c> if [create new ids]; otherwise, <c>false</c>.</value>
        public bool CreateNewIds { get; set; }
        #endregion

        /// <summary>
        /// Gets the copy direction.
        /// </summary>
        /// <value>The copy direction.</value>
        ProjectCopyDirection CopyDirection { get; set; }

        /// <summary>
        /// Gets the command timeout.
        /// </summary>
        /// <value>The command timeout.</value>
        int CommandTimeout
        {
            // Since we can have large projects, we need to make sure that the command never times out.
            get { return 0; }
        }

        #region DestinationAttachmentsFolderPath
        /// <summary>
        /// Gets the destination attachments folder path.
        /// </summary>
        /// <value>The destination attachments folder path.</value>
        string DestinationAttachmentsFolderPath { get; set; }
        #endregion

        #region DestinationConnection
        /// <summary>
        /// Gets the destination connection.
        /// </summary>
        /// <value>The destination connection.</value>
        DbConnection DestinationConnection { get; set; }
        #endregion

        #region DestinationConnectionString
        /// <summary>
        /// Gets the destination connection string.
        /// </summary>
        /// <value>The destination connection string.</value>
        string DestinationConnectionString { get; set; }
        #endregion

        #region DestinationCommand
        /// <summary>
        /// Gets the destination command.
        /// </summary>
        /// <value>The destination command.</value>
        DbCommand DestinationCommand { get; set; }
        #endregion

        #region DestinationSchema
        /// <summary>
        /// Gets the destination schema.
        /// </summary>
        /// <value>The destination schema.</value>
        string DestinationSchema { get; set; }
        #endregion

        #region SourceAttachmentsFolderPath
        /// <summary>
        /// Gets or sets the source attachments folder path.
        /// </summary>
        /// <value>The source attachments folder path.</value>
        string SourceAttachmentsFolderPath { get; set; }
        #endregion

        #region SourceConnection
        /// <summary>
        /// Gets the source connection.
        /// </summary>
        /// <value>The source connection.</value>
        DbConnection SourceConnection { get; set; }
        #endregion

        #region SourceConnectionString
        /// <summary>
        /// Gets or sets the source connection string.
        /// </summary>
        /// <value>The source connection string.</value>
        string SourceConnectionString { get; set; }
        #endregion

        #region SourceCommand
        /// <summary>
        /// Gets the source command.
        /// </summary>
        /// <value>The source command.</value>
        DbCommand SourceCommand { get; set; }
        #endregion

        #region SourceSchema
        /// <summary>
        /// Gets the source schema.
        /// </summary>
        /// <value>The source schema.</value>
        string SourceSchema { get; set; }
        #endregion

        #region SyntaxVersion
        /// <summary>
        /// Gets or sets the sync syntax version.
        /// </summary>
        /// <value>The syntax version.</value>
        public SqlServerSyntaxVersion SyntaxVersion { get; set; } 
        #endregion

        #region UserName
        /// <summary>
        /// Passed together with OwnerName and SyntaxVersion to SqlServerProjectCreator when a SQL
        /// Server destination schema is created; nothing else in this class reads it.
        /// </summary>
        public string UserName
        {
            get;
            set;
        }
        #endregion

        /// <summary>
        /// Gets or sets the name of the owner.
        /// </summary>
        /// <value>The name of the owner.</value>
        public string OwnerName { get; set; }
        #endregion

        #region Async Methods

        #region CopyAttachements
        /// <param name="cancellationToken"><see cref="CancellationToken"/></param>
        /// <returns>Task.</returns>
        async Task CopyAttachementsAsync(CancellationToken cancellationToken)
        {
            // Attachments are optional: with either path empty, or a source folder that does not
            // exist, the method returns before touching the destination folder or the
            // ProjectSettings table.
            if (string.IsNullOrEmpty(SourceAttachmentsFolderPath) || string.IsNullOrEmpty(DestinationAttachmentsFolderPath))
                return;

            var sourceDirectory = new DirectoryInfo(SourceAttachmentsFolderPath);
            if (!sourceDirectory.Exists)
                return;

            #region Copy Attachments
            // The destination folder is created when missing so that the copy has a target and the
            // path written below exists.
            var destinationDirectory = new DirectoryInfo(DestinationAttachmentsFolderPath);
            if (!destinationDirectory.Exists)
                destinationDirectory.Create();

            //Copy all attachments
            Path2.CopyTo(sourceDirectory, destinationDirectory, _progressHandler, cancellationToken);
            #endregion

            #region Change Attachments Folder Path in ProjectSettings
            
            // Remove old value
            DestinationCommand.CommandText = PersistenceManager.ReplaceSchema("DELETE FROM [Schema].[ProjectSettings] WHERE [Key]='ProjectSettings_AttachmentsFolderPath_1'", DestinationSchema);
            // The stored path row is deleted first so the insert below leaves exactly one row for
            // this key; by now InsertProjectSettingsAsync has already copied the source project's
            // value, which this replaces.
            await DestinationCommand.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);

            // Builds e.g. "INSERT INTO [dbo].[ProjectSettings] ([Key], [Value]) VALUES (@Key,
            // @Value);" when DestinationSchema is dbo.
            var stringBuilder = new StringBuilder();
            stringBuilder.AppendFormat(PersistenceManager.ReplaceSchema("INSERT INTO [Schema].[ProjectSettings] ", DestinationSchema));
            stringBuilder.Append("([Key], [Value]) VALUES (@Key, @Value);");
            DestinationCommand.CommandText = stringBuilder.ToString();

            // Parameters must be cleared because the command still carries the parameters of the
            // previous step; the two below are then bound by name.
            DestinationCommand.Parameters.Clear();

            var parameter = DestinationCommand.CreateParameter();
            parameter.ParameterName = "@Key";
            parameter.Value = "ProjectSettings_AttachmentsFolderPath_1";
            DestinationCommand.Parameters.Add(parameter);

            parameter = DestinationCommand.CreateParameter();
            parameter.ParameterName = "@Value";
            // FullName stores the absolute destination path even if
            // DestinationAttachmentsFolderPath was given relative.
            parameter.Value = destinationDirectory.FullName;
            DestinationCommand.Parameters.Add(parameter);

            await DestinationCommand.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
            #endregion
        }

        #endregion

        /// <param name="cancellationToken"><see cref="CancellationToken"/></param>
        /// <returns>Task.</returns>
        async Task CreateNewIdsAsync(CancellationToken cancellationToken)
        {
            // Outside the first step, a step moves the overall base forward by the weight of the
            // step that just ran and takes its own weight as the current span.
            if (_progressHandler != null)
            {
                _progressText =  ZenlaNia.Resources.Strings.LocalToDbServerCopyHelper_CreatingNewIds;
                _previousStepsWeigh += _currentStepWeigh;
                _currentStepWeigh = _createNewIdsWeigh;
            }

            // Removes parameters left by InsertTablesAsync so the ID scripts run without stale
            // bindings.
            DestinationCommand.Parameters.Clear();
            // A SQL Server destination gets its new IDs from a resource script; every other
            // destination connection takes the SQLite path below.
            if (DestinationCommand.Connection is SqlConnection)
            {
                // The script is split on GO separators because GO is a batch marker for tools, not
                // a T-SQL statement, so each batch must be sent separately; every occurrence of
                // the text "Schema" is replaced with the destination schema name first.
                var array = SqlServerProjectCreator.GORegex.Split(Properties.Resources.SqlServerDatabaseCreateNewIds.Replace("Schema", DestinationSchema));
                var count = 0;
                foreach (string query in array)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    if (string.IsNullOrWhiteSpace(query))
                        continue;
                    DestinationCommand.CommandText = query;
                    await DestinationCommand.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
                    count++;
                    // Blank pieces are skipped without a report but still count in the divisor;
                    // with four non-blank pieces the reports are 25, 50, 75 and 100.
                    ReportProgress(count * 100 / array.Length);
                }
                // The SQL Server path ends here, so the trigger steps and the EntityLink rewrite
                // below run only for SQLite destinations.
                return;
            }

            // One step to create triggers, fifteen table updates and one step to drop triggers
            // make 17; reports use integer division, e.g. 100/17 = 5, 800/17 = 47 and 1700/17 =
            // 100.
            var stepsCount = 17;

            #region Core
            #region Core : Create Triggers
                // The update triggers from the resources exist only while the fifteen ID rewrites
                // below run and are dropped right after them.
                DestinationCommand.CommandText = Properties.Resources.SqliteDatabaseCreateUpdateTriggers;
                await DestinationCommand.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
                ReportProgress(100 / stepsCount);
            #endregion
            #region Core : Update IDs
                // Each call replaces every ID of one table with a fresh Guid, one row at a time.
                await UpdateSqliteIdsAsync("Annotation", cancellationToken);
                ReportProgress(200 / stepsCount);
                await UpdateSqliteIdsAsync("Category", cancellationToken);
                ReportProgress(300 / stepsCount);
                await UpdateSqliteIdsAsync("EntityLink", cancellationToken);
                ReportProgress(400 / stepsCount);
                await UpdateSqliteIdsAsync("Group", cancellationToken);
                ReportProgress(500 / stepsCount);
                await UpdateSqliteIdsAsync("ImportGroup", cancellationToken);
                ReportProgress(600 / stepsCount);
                await UpdateSqliteIdsAsync("Keyword", cancellationToken);
                ReportProgress(700 / stepsCount);
                await UpdateSqliteIdsAsync("KnowledgeItem", cancellationToken);
                ReportProgress(800 / stepsCount);
                await UpdateSqliteIdsAsync("Library", cancellationToken);
                ReportProgress(900 / stepsCount);
                await UpdateSqliteIdsAsync("Location", cancellationToken);
                ReportProgress(1000 / stepsCount);
                await UpdateSqliteIdsAsync("Periodical", cancellationToken);
                ReportProgress(1100 / stepsCount);
                await UpdateSqliteIdsAsync("Person", cancellationToken);
                ReportProgress(1200 / stepsCount);
                await UpdateSqliteIdsAsync("Publisher", cancellationToken);
                ReportProgress(1300 / stepsCount);
                await UpdateSqliteIdsAsync("Reference", cancellationToken);
                ReportProgress(1400 / stepsCount);
                await UpdateSqliteIdsAsync("SeriesTitle", cancellationToken);
                ReportProgress(1500 / stepsCount);
                await UpdateSqliteIdsAsync("TaskItem", cancellationToken);
                ReportProgress(1600 / stepsCount);
                #endregion
            #region Core : Drop Triggers
                // Dropped before the EntityLink rewrite, so the updates to EntityLink below run
                // without them.
                DestinationCommand.CommandText = Properties.Resources.SqliteDatabaseDropUpdateTriggers;
                await DestinationCommand.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
                ReportProgress(1700 / stepsCount);
            #endregion
            #endregion
            #region Correct EntityLink Sources and Targets
            // Items are ID, SourceID, SourceType, TargetID and TargetType in that order; rows are
            // read into memory first because the same command is reused for the updates and its
            // reader must be closed before that.
            var entityLinks = new List<Tuple<Guid, Guid, string, Guid, string>>();
            DestinationCommand.CommandText = "select ID, SourceID, SourceType, TargetID, TargetType from EntityLink";
            using (var dataReader = await DestinationCommand.ExecuteReaderAsync())
            {
                while (dataReader.Read())
                    entityLinks.Add(Tuple.Create(dataReader.GetGuid(0), dataReader.GetGuid(1), dataReader.GetString(2),
                        dataReader.GetGuid(3), dataReader.GetString(4)));
            }

            if (entityLinks.Any())
            {
                // The composite Source and Target columns are rebuilt from the ID and type columns
                // as read after the ID rewrite.
                DestinationCommand.CommandText = "update EntityLink SET Source = @Source, Target = @Target where ID = @ID";
                var sourceParameter = DestinationCommand.AddParameterWithValue("@Source");
                var targetParameter = DestinationCommand.AddParameterWithValue("@Target");
                var idParameter = DestinationCommand.AddParameterWithValue("@ID");
                foreach (var entityLink in entityLinks)
                {
                    // Produces "<SourceID>:<SourceType>", e.g. a Guid in its default hyphenated
                    // form followed by ":Reference".
                    sourceParameter.Value = string.Format("{0}:{1}", entityLink.Item2, entityLink.Item3);
                    targetParameter.Value = string.Format("{0}:{1}", entityLink.Item4, entityLink.Item5);
                    idParameter.Value = entityLink.Item1;
                    await DestinationCommand.ExecuteNonQueryAsync();
                }
            }
            #endregion
        }

        #region CreateSchemaAsync
        /// <param name="cancellationToken"><see cref="CancellationToken"/></param>
        /// <returns>Task.</returns>
        async Task CreateSchemaAsync(CancellationToken cancellationToken)
        {
            // Both stay null when RunAsync got no progress handler, so CreateAsync then receives a
            // null handler.
            Action<int> action = null;
            // The as-cast gives a SqlCommand because this method is only called from the branches
            // whose destination is SQL Server.
            var sqlServerProjectCreator = new SqlServerProjectCreator(DestinationCommand as System.Data.SqlClient.SqlCommand, DestinationSchema, UserName, OwnerName, SyntaxVersion);
            Progress<int> progressHandler = null;

            // Schema creation is the first weighted step, so unlike later steps it leaves
            // _previousStepsWeigh at zero and only sets its own span.
            if (_progressHandler != null)
            {
                _progressText =  ZenlaNia.Resources.Strings.ProjectCloudUpload_CreateProjectStart.FormatString(DestinationSchema);
                _currentStepWeigh = _createSchemaWeigh;
                action = ReportProgress;
                // Progress<int> calls ReportProgress through the synchronization context captured
                // here, so its percentages go through the same weighting as every other step.
                progressHandler = new Progress<int>(action);
            }

            // The creator is given the destination command, which already carries the destination
            // transaction set by RunAsync.
            await sqlServerProjectCreator.CreateAsync(progressHandler, cancellationToken).ConfigureAwait(false);
        }

        #endregion

        /// <param name="tableName">Name of the table.</param>
        /// <param name="cancellationToken"><see cref="CancellationToken"/></param>
        /// <param name="progressHandler">The progress handler.</param>
        /// <returns>Task.</returns>
        async Task InsertProjectSettingsAsync(string tableName, CancellationToken cancellationToken, IProgress<int> progressHandler)
        {
            // The row total is only needed for percentages, so it is counted only when a handler
            // exists; otherwise 1 stands in and is only read inside the loop.
            var rowCount = 1;

            if (progressHandler != null)
            {
                // The count uses the same table as the select below so that counter * 100 /
                // rowCount reaches 100 after the last row.
                SourceCommand.CommandText = PersistenceManager.ReplaceSchema(StringUtility.FormatString("select count(*) from [Schema].[{0}]", tableName), SourceSchema);
                rowCount = Convert.ToInt32(SourceCommand.ExecuteScalar());
            }

            // Reads the whole key/value table; the loop below takes column 0 as the key and column
            // 1 as the value.
            SourceCommand.CommandText = StringUtility.FormatString(PersistenceManager.ReplaceSchema("select * from [Schema].[{0}]", SourceSchema), tableName);

            var stringBuilder = new StringBuilder();

            stringBuilder.AppendFormat(PersistenceManager.ReplaceSchema("INSERT INTO [Schema].[{0}] ", DestinationSchema), tableName);
            stringBuilder.Append("([Key], [Value]) VALUES (@Key, @Value);");
            DestinationCommand.CommandText = stringBuilder.ToString();

            // Parameters are created once with no values and reused for every row; the loop binds
            // them by index, 0 for @Key and 1 for @Value, matching the order added here.
            DestinationCommand.Parameters.Clear();
            var parameter = DestinationCommand.CreateParameter();
            parameter.ParameterName = "@Key";
            DestinationCommand.Parameters.Add(parameter);

            parameter = DestinationCommand.CreateParameter();
            parameter.ParameterName = "@Value";
            DestinationCommand.Parameters.Add(parameter);

            // The source reader runs synchronously on the source command while inserts go through
            // the separate destination command, so the reader can stay open during the inserts.
            cancellationToken.ThrowIfCancellationRequested();
            using (var dataReader = SourceCommand.ExecuteReader())
            {
                var progressBarCounter = 0;
                var counter = 0;
                while (dataReader.Read())
                {
                    var key = dataReader[0];
                    var value = dataReader[1];

                    // Project Cache Variable is not needed and in case of SQLite NULL is not allowed for that value.
                    if (key.ToString().Equals("ProjectSettings_CacheId_1", StringComparison.OrdinalIgnoreCase))
                    {
                        // For the two SQL Server destinations the cache row is dropped, and
                        // rowCount is lowered so percentages are taken over the rows actually
                        // inserted; every other direction falls through and gets a new Guid string
                        // as the value.
                        switch (CopyDirection)
                        {
                            case ProjectCopyDirection.SqlToSql:
                            case ProjectCopyDirection.SqliteToSql:
                                if (progressHandler != null)
                                    rowCount--;
                                continue;
                        }
                        value = Guid.NewGuid().ToString();
                    }

                    DestinationCommand.Parameters[0].Value = key;
                    DestinationCommand.Parameters[1].Value = value;
                    await DestinationCommand.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);

                    counter++;
                    progressBarCounter++;
                    // Cancellation is checked and progress reported once every 100 rows; e.g. with
                    // 250 rows reports of 40 and 80 are made and the last 50 rows are not
                    // reported.
                    if (progressBarCounter == 100)
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                        progressBarCounter = 0;
                        // ReSharper disable once PossibleLossOfFraction
                        progressHandler.ReportSafe(counter * 100 / rowCount);
                    }
                }
            }
        }

		#region InsertTableAsync
		/// <param name="subset">The subset table descriptors.</param>
		/// <param name="cancellationToken"><see cref="CancellationToken"/></param>
		/// <param name="progressHandler">The progress handler.</param>
		/// <returns>Task.</returns>
		async Task InsertTableAsync(CloudProjectSubset subset, CancellationToken cancellationToken, IProgress<int> progressHandler)
		{
			// As in InsertProjectSettingsAsync, the real count is only needed for percentages, so
			// 1 stays when no handler exists.
			var rowCount = 1;

			if (progressHandler != null)
			{
				// The count uses the table name of CurrentInsertTableDescriptor, so
				// InsertTablesAsync must set that property before each call.
				SourceCommand.CommandText = PersistenceManager.ReplaceSchema("select count(*) from [Schema].[{0}]".FormatString(CurrentInsertTableDescriptor.TableName), SourceSchema);
                
				rowCount = Convert.ToInt32(SourceCommand.ExecuteScalar());
			}

			// The select lists the subset's columns in the same order that
			// GetSubsetTableFieldDescriptors returns them; the loop below binds reader columns to
			// parameters by position and depends on that match.
			SourceCommand.CommandText = DbCommandHelper.GetSelectStatementFromFieldDescriptors(subset, SourceSchema);

			// Prepare destination command.
			var fieldDescriptors = TableDescriptor.GetSubsetTableFieldDescriptors(subset).ToList();
			// For a subset with fields ID and Name this yields "INSERT INTO [schema].[Category]
			// ([ID], [Name]) VALUES (@ID, @Name);", with [Schema] replaced by DestinationSchema.
			var stringBuilder = new StringBuilder();
			stringBuilder.AppendFormat(PersistenceManager.ReplaceSchema("INSERT INTO [Schema].[{0}] (", DestinationSchema), CurrentInsertTableDescriptor.TableName);
			stringBuilder.Append(string.Join(", ", fieldDescriptors.Select(fieldDescriptor => "[" + fieldDescriptor.FieldName + "]")));
			stringBuilder.Append(") VALUES (");
            stringBuilder.Append(string.Join(", ", fieldDescriptors.Select(fieldDescriptor => "@" + fieldDescriptor.FieldName)));
			stringBuilder.Append(");");
			DestinationCommand.CommandText = stringBuilder.ToString();
			// Parameters from the previous table are cleared and one empty parameter per field is
			// added in field order, to be reused for every row.
			DestinationCommand.Parameters.Clear();

            foreach (var fieldDescriptor in fieldDescriptors)
            {
                var dbParameter = DestinationCommand.CreateParameter();
                dbParameter.ParameterName = "@" + fieldDescriptor.FieldName;
                DestinationCommand.Parameters.Add(dbParameter);
            }

            #region Copy data Sqlite to DB Server or vice versa
            // Checked once before the possibly long select starts; inside the loop it is checked
            // only every 100 rows besides the token passed to each insert.
            cancellationToken.ThrowIfCancellationRequested();
			using (var dataReader = SourceCommand.ExecuteReader())
			{
				var progressBarTimer = 0;
				var counter = 0;
				while (dataReader.Read())
				{
					// Column i of the reader goes into parameter i, so a DBNull read from the
					// source is written as NULL.
					for (int i = 0; i < fieldDescriptors.Count; i++)
						DestinationCommand.Parameters[i].Value = dataReader[i];
					
					await DestinationCommand.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);

					counter++;
					progressBarTimer++;
					// Same cadence as in InsertProjectSettingsAsync: one report per 100 rows, so
					// tables under 100 rows report nothing.
					if (progressBarTimer == 100)
					{
						cancellationToken.ThrowIfCancellationRequested();
						progressBarTimer = 0;
						// ReSharper disable once PossibleLossOfFraction
						progressHandler.ReportSafe(counter * 100 / rowCount);
					}
				}
			}
            #endregion

        }

        /// <summary>
        /// Inserts the tables asynchronous.
        /// </summary>
        /// <param name="cancellationToken"><see cref="CancellationToken"/></param>
        /// <returns>Task.</returns>
		async Task InsertTablesAsync(CancellationToken cancellationToken)
        {
            // Tables report through ReportInsertProgress rather than ReportProgress so that each
            // table's own 0–100 is scaled by its ProgressWeigh and offset by the tables already
            // done.
            Action<int> progressAction = null;
			Progress<int> progressHandler = null;

			if (_progressHandler != null)
			{
				// Adds the schema step's weight to the base (zero when no schema was created)
				// before the insert step takes its own span.
				_previousStepsWeigh += _currentStepWeigh;
				_currentStepWeigh = _insertDataWeigh;
				progressAction = ReportInsertProgress;
				progressHandler = new Progress<int>(progressAction);
			}
			cancellationToken.ThrowIfCancellationRequested();
			// Each assignment also adds the previous table's weight to _overallInsertProgress and
			// sets the progress text, so it must come before the matching InsertTableAsync call;
			// the first assignment adds nothing because no table was set before.
			CurrentInsertTableDescriptor = TableDescriptor.Category;
            await InsertTableAsync(CloudProjectSubset.Category, cancellationToken, progressHandler).ConfigureAwait(false);

			cancellationToken.ThrowIfCancellationRequested();
			CurrentInsertTableDescriptor = CurrentInsertTableDescriptor = TableDescriptor.CategoryCategory;
            await InsertTableAsync(CloudProjectSubset.CategoryCategory, cancellationToken, progressHandler).ConfigureAwait(false);

            cancellationToken.ThrowIfCancellationRequested();
            CurrentInsertTableDescriptor = TableDescriptor.Keyword;
            // Keyword is copied with the KeywordSQLite subset in every direction, as are the other
            // SQLite-suffixed subsets below.
            await InsertTableAsync(CloudProjectSubset.KeywordSQLite, cancellationToken, progressHandler).ConfigureAwait(false);

            cancellationToken.ThrowIfCancellationRequested();
            CurrentInsertTableDescriptor = TableDescriptor.Library;
            await InsertTableAsync(CloudProjectSubset.LibraryFullSQLite, cancellationToken, progressHandler).ConfigureAwait(false);

            cancellationToken.ThrowIfCancellationRequested();
            CurrentInsertTableDescriptor = TableDescriptor.Periodical;
            await InsertTableAsync(CloudProjectSubset.PeriodicalFullSQLite, cancellationToken, progressHandler).ConfigureAwait(false);

            cancellationToken.ThrowIfCancellationRequested();
            CurrentInsertTableDescriptor = TableDescriptor.Person;
            await InsertTableAsync(CloudProjectSubset.PersonFullSQLite, cancellationToken, progressHandler).ConfigureAwait(false);

            cancellationToken.ThrowIfCancellationRequested();
            CurrentInsertTableDescriptor = TableDescriptor.Publisher;
            await InsertTableAsync(CloudProjectSubset.PublisherFullSQLite, cancellationToken, progressHandler).ConfigureAwait(false);

            cancellationToken.ThrowIfCancellationRequested();
            CurrentInsertTableDescriptor = TableDescriptor.SeriesTitle;
            await InsertTableAsync(CloudProjectSubset.SeriesTitleFullSQLite, cancellationToken, progressHandler).ConfigureAwait(false);

            cancellationToken.ThrowIfCancellationRequested();
            CurrentInsertTableDescriptor = TableDescriptor.SeriesTitleEditor;
            await InsertTableAsync(CloudProjectSubset.SeriesTitleEditor, cancellationToken, progressHandler).ConfigureAwait(false);

            cancellationToken.ThrowIfCancellationRequested();
            CurrentInsertTableDescriptor = TableDescriptor.Reference;
            await InsertTableAsync(CloudProjectSubset.ReferenceFullSQLite, cancellationToken, progressHandler).ConfigureAwait(false);

            cancellationToken.ThrowIfCancellationRequested();
            CurrentInsertTableDescriptor = TableDescriptor.ReferenceAuthor;
            await InsertTableAsync(CloudProjectSubset.ReferenceAuthor, cancellationToken, progressHandler).ConfigureAwait(false);

            cancellationToken.ThrowIfCancellationRequested();
            CurrentInsertTableDescriptor = TableDescriptor.ReferenceCategory;
            await InsertTableAsync(CloudProjectSubset.ReferenceCategory, cancellationToken, progressHandler).ConfigureAwait(false);

            cancellationToken.ThrowIfCancellationRequested();
            CurrentInsertTableDescriptor = TableDescriptor.ReferenceCollaborator;
            await InsertTableAsync(CloudProjectSubset.ReferenceCollaborator, cancellationToken, progressHandler).ConfigureAwait(false);

            cancellationToken.ThrowIfCancellationRequested();
            CurrentInsertTableDescriptor = TableDescriptor.ReferenceEditor;
            await InsertTableAsync(CloudProjectSubset.ReferenceEditor, cancellationToken, progressHandler).ConfigureAwait(false);

            cancellationToken.ThrowIfCancellationRequested();
            CurrentInsertTableDescriptor = TableDescriptor.ReferenceKeyword;
            await InsertTableAsync(CloudProjectSubset.ReferenceKeyword, cancellationToken, progressHandler).ConfigureAwait(false);

            cancellationToken.ThrowIfCancellationRequested();
            CurrentInsertTableDescriptor = TableDescriptor.ReferenceOrganization;
            await InsertTableAsync(CloudProjectSubset.ReferenceOrganization, cancellationToken, progressHandler).ConfigureAwait(false);

            cancellationToken.ThrowIfCancellationRequested();
            CurrentInsertTableDescriptor = TableDescriptor.ReferenceOthersInvolved;
            await InsertTableAsync(CloudProjectSubset.ReferenceOthersInvolved, cancellationToken, progressHandler).ConfigureAwait(false);

            cancellationToken.ThrowIfCancellationRequested();
            CurrentInsertTableDescriptor = TableDescriptor.ReferencePublisher;
            await InsertTableAsync(CloudProjectSubset.ReferencePublisher, cancellationToken, progressHandler).ConfigureAwait(false);

            cancellationToken.ThrowIfCancellationRequested();
            CurrentInsertTableDescriptor = TableDescriptor.ReferenceReference;
            await InsertTableAsync(CloudProjectSubset.ReferenceReference, cancellationToken, progressHandler).ConfigureAwait(false);

            cancellationToken.ThrowIfCancellationRequested();
            CurrentInsertTableDescriptor = TableDescriptor.KnowledgeItem;
            await InsertTableAsync(CloudProjectSubset.KnowledgeItemFullSQLite, cancellationToken, progressHandler).ConfigureAwait(false);

            cancellationToken.ThrowIfCancellationRequested();
            CurrentInsertTableDescriptor = TableDescriptor.KnowledgeItemCategory;
            await InsertTableAsync(CloudProjectSubset.KnowledgeItemCategory, cancellationToken, progressHandler).ConfigureAwait(false);

            cancellationToken.ThrowIfCancellationRequested();
            CurrentInsertTableDescriptor = TableDescriptor.KnowledgeItemKeyword;
            await InsertTableAsync(CloudProjectSubset.KnowledgeItemKeyword, cancellationToken, progressHandler).ConfigureAwait(false);

            // Locations
            cancellationToken.ThrowIfCancellationRequested();
            // Locations are inserted after references and knowledge items in this fixed sequence.
            CurrentInsertTableDescriptor = TableDescriptor.Location;
            await InsertTableAsync(CloudProjectSubset.LocationFullSQLite, cancellationToken, progressHandler).ConfigureAwait(false);

            #region TaskItem
            cancellationToken.ThrowIfCancellationRequested();
            CurrentInsertTableDescriptor = TableDescriptor.TaskItem;
            await InsertTableAsync(CloudProjectSubset.TaskItemFull, cancellationToken, progressHandler).ConfigureAwait(false);
            #endregion

            #region EntityLink
            cancellationToken.ThrowIfCancellationRequested();
            CurrentInsertTableDescriptor = TableDescriptor.EntityLink;
            await InsertTableAsync(CloudProjectSubset.EntityLinkFullSQLite, cancellationToken, progressHandler).ConfigureAwait(false);
            #endregion

            #region Annotation
            cancellationToken.ThrowIfCancellationRequested();
            CurrentInsertTableDescriptor = TableDescriptor.Annotation;
            await InsertTableAsync(CloudProjectSubset.AnnotationFull, cancellationToken, progressHandler).ConfigureAwait(false);
            #endregion
                        
            cancellationToken.ThrowIfCancellationRequested();
            // No new descriptor is set for the two settings tables, so their percentages are
            // scaled by the Annotation weight and the progress text still names annotations.
            await InsertProjectSettingsAsync("ProjectSettings", cancellationToken, progressHandler).ConfigureAwait(false);

            cancellationToken.ThrowIfCancellationRequested();
            await InsertProjectSettingsAsync("ProjectUserSettings", cancellationToken, progressHandler).ConfigureAwait(false);

			// A final check lets a cancellation requested during the last table stop the run
			// before IDs or attachments are processed.
			cancellationToken.ThrowIfCancellationRequested();
		}

		#endregion

		#region RunAsync
		/// <param name="progressHandler">The progress handler.</param>
		/// <param name="cancellationToken"><see cref="CancellationToken"/></param>
		/// <returns>Task.</returns>
		public async Task RunAsync(IProgress<PercentageAndTextProgressInfo> progressHandler, CancellationToken cancellationToken)
		{
			// Stored in the field so that ReportProgress, ReportInsertProgress and
			// CopyAttachementsAsync can reach it from every step.
			_progressHandler = progressHandler;

			if (SourceCommand != null)
			{
				// Commands from the first constructor are used as they are: no connection is
				// opened, no transaction is begun or committed here, and no full-text setup runs.
				await RunAsyncPrivate(cancellationToken, progressHandler);
				return;
			}

            // A direction not handled by one of the four cases falls through the switch and
            // nothing is copied.
            switch (CopyDirection)
            {
                case ProjectCopyDirection.SqliteToSql:
                    {
                        var destinationBuilder = new SqlCSBuilder(DestinationConnectionString);
                        // The schema name is taken from the connection string and later
                        // substituted for [Schema] in the destination SQL.
                        DestinationSchema = destinationBuilder.Schema;

                        // The destination is opened first, with the password attached to the
                        // connection string, because the schema must be created before any data is
                        // read.
                        using (DestinationConnection = await SasSqlConnection.CreateAndOpenAsync(destinationBuilder.ToString(false, PasswordHandling.AttachPassword), cancellationToken).ConfigureAwait(false))
                        {
                            // The destination transaction wraps schema creation and all inserts;
                            // the catch below rolls it back and rethrows on any failure.
                            using (var destinationTransaction = DestinationConnection.BeginTransaction())
                            {
                                try
                                {
                                    using (DestinationCommand = DestinationConnection.CreateCommand())
                                    {
                                        DestinationCommand.Transaction = destinationTransaction;
                                        DestinationCommand.CommandTimeout = CommandTimeout;

                                        // Creates the destination schema inside the destination
                                        // transaction before the SQLite source is opened.
                                        await CreateSchemaAsync(cancellationToken).ConfigureAwait(false);

                                        using (var sqliteConnection = SasSQLiteConnection.CreateAndOpen(SourceConnectionString))
                                        {
                                            SourceConnection = sqliteConnection.Connection;
                                            // The source transaction is Serializable and is
                                            // committed only after RunAsyncPrivate returns; an
                                            // exception rolls it back and rethrows so the outer
                                            // catch also rolls back the destination.
                                            using (var sqliteTransaction = SourceConnection.BeginTransaction(IsolationLevel.Serializable))
                                            {
                                                using (SourceCommand = SourceConnection.CreateCommand())
                                                {
                                                    SourceCommand.CommandTimeout = CommandTimeout;
                                                    SourceCommand.Transaction = sqliteTransaction;
                                                    try
                                                    {
                                                        await RunAsyncPrivate(cancellationToken, progressHandler);
                                                        sqliteTransaction.Commit();
                                                    }
                                                    catch
                                                    {
                                                        sqliteTransaction.Rollback();
                                                        throw;
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    // The destination is committed only after the source
                                    // transaction committed; full-text search is then set up on
                                    // the same connection, outside any transaction, and is skipped
                                    // when an exception propagated.
                                    destinationTransaction.Commit();
                                }
                                catch
                                {
                                    destinationTransaction.Rollback();
                                    throw;
                                }
                            }

                            // Setup free text search
                            await SqlServerProjectCreator.SetupFullTextSearchAsync(DestinationConnection, DestinationSchema, cancellationToken);
                        }
                    }
                    break;

                case ProjectCopyDirection.SqlToSqlite:
                    {
                        var creationParameters = new ProjectCreationParameters();
                        creationParameters.ConnectionString = DestinationConnectionString;
                        // Creates the destination SQLite database before it is opened, so the
                        // connection below finds the empty project structure; this runs before and
                        // outside the destination transaction.
                        SQLiteProjectCreator.Create(creationParameters);

                        using (var sqliteConnection = SasSQLiteConnection.CreateAndOpen(DestinationConnectionString))
                        {
                            DestinationConnection = sqliteConnection.Connection;
                            // For SQLite destinations no schema step runs, so _currentStepWeigh is
                            // still zero when InsertTablesAsync adds it to the base.
                            using (var destinationTransaction = DestinationConnection.BeginTransaction(IsolationLevel.Serializable))
                            {
                                using (DestinationCommand = DestinationConnection.CreateCommand())
                                {
                                    DestinationCommand.CommandTimeout = CommandTimeout;
                                    DestinationCommand.Transaction = destinationTransaction;
                                    try
                                    {
                                        // The source is SQL Server here, so only SourceSchema is
                                        // parsed; DestinationSchema stays unset for the SQLite
                                        // destination.
                                        var sourceBuilder = new SqlCSBuilder(SourceConnectionString);
                                        SourceSchema = sourceBuilder.Schema;

                                        using (SourceConnection = await SasSqlConnection.CreateAndOpenAsync(sourceBuilder.ToString(false, PasswordHandling.AttachPassword), cancellationToken).ConfigureAwait(false))
                                        {
                                            using (var sourceTransaction = SourceConnection.BeginTransaction())
                                            {
                                                try
                                                {
                                                    using (SourceCommand = SourceConnection.CreateCommand())
                                                    {
                                                        SourceCommand.CommandTimeout = CommandTimeout;
                                                        SourceCommand.Transaction = sourceTransaction;
                                                        await RunAsyncPrivate(cancellationToken, progressHandler);
                                                    }
                                                    // The source transaction commits after its command
                                                    // is disposed and before the destination commits; a
                                                    // failure rolls back the source, rethrows, and the
                                                    // outer catch rolls back the destination.
                                                    sourceTransaction.Commit();
                                                }
                                                catch
                                                {
                                                    sourceTransaction.Rollback();
                                                    throw;
                                                }
                                            }
                                        }

                                        // Committed only when the whole source scope finished
                                        // without an exception.
                                        destinationTransaction.Commit();
                                    }
                                    catch
                                    {
                                        destinationTransaction.Rollback();
                                        throw;
                                    }
                                }
                            }
                        }
                    }
                    break;

                case ProjectCopyDirection.SqlToSql:
                    {
                        var destinationBuilder = new SqlCSBuilder(DestinationConnectionString);
                        DestinationSchema = destinationBuilder.Schema;

                        // Both sides are SQL Server: the destination connection, transaction and
                        // schema are set up first, then the source connection is opened inside
                        // that scope.
                        using (DestinationConnection = await SasSqlConnection.CreateAndOpenAsync(destinationBuilder.ToString(false, PasswordHandling.AttachPassword), cancellationToken).ConfigureAwait(false))
                        {
                            using (var destinationTransaction = DestinationConnection.BeginTransaction())
                            {
                                try
                                {
                                    using (DestinationCommand = DestinationConnection.CreateCommand())
                                    {
                                        DestinationCommand.CommandTimeout = CommandTimeout;
                                        DestinationCommand.Transaction = destinationTransaction;

                                        // Schema creation runs on the destination command and so
                                        // inside the destination transaction.
                                        await CreateSchemaAsync(cancellationToken).ConfigureAwait(false);

                                        var sourceBuilder = new SqlCSBuilder(SourceConnectionString);
                                        SourceSchema = sourceBuilder.Schema;

                                        using (SourceConnection = await SasSqlConnection.CreateAndOpenAsync(sourceBuilder.ToString(false, PasswordHandling.AttachPassword), cancellationToken).ConfigureAwait(false))
                                        {
                                            // The source read runs in a Serializable transaction
                                            // so the copied tables are read under one consistent
                                            // isolation level.
                                            using (var sourceTransaction = SourceConnection.BeginTransaction(IsolationLevel.Serializable))
                                            {
                                                using (SourceCommand = SourceConnection.CreateCommand())
                                                {
                                                    SourceCommand.CommandTimeout = CommandTimeout;
                                                    SourceCommand.Transaction = sourceTransaction;
                                                    try
                                                    {
                                                        await RunAsyncPrivate(cancellationToken, progressHandler);
                                                        sourceTransaction.Commit();
                                                    }
                                                    catch
                                                    {
                                                        sourceTransaction.Rollback();
                                                        throw;
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    // After this commit full-text search is set up on the
                                    // destination connection, as in the SqliteToSql case.
                                    destinationTransaction.Commit();
                                }
                                catch
                                {
                                    destinationTransaction.Rollback();
                                    throw;
                                }
                            }

                            // Setup free text search
                            await SqlServerProjectCreator.SetupFullTextSearchAsync(DestinationConnection, DestinationSchema, cancellationToken);
                        }
                    }
                    break;

                case ProjectCopyDirection.SqliteToSqlite:
                    {
                        var creationParameters = new ProjectCreationParameters();
                        creationParameters.ConnectionString = DestinationConnectionString;
                        // The destination SQLite database is created first, outside any
                        // transaction, as in the SqlToSqlite case.
                        SQLiteProjectCreator.Create(creationParameters);

                        using (var destinationSQLiteConnection = SasSQLiteConnection.CreateAndOpen(DestinationConnectionString))
                        {
                            DestinationConnection = destinationSQLiteConnection.Connection;
                            // Here the destination transaction uses the default isolation level
                            // while the source below uses Serializable.
                            using (var destinationTransaction = DestinationConnection.BeginTransaction())
                            {
                                try
                                {
                                    using (DestinationCommand = DestinationConnection.CreateCommand())
                                    {
                                        DestinationCommand.CommandTimeout = CommandTimeout;
                                        DestinationCommand.Transaction = destinationTransaction;

                                        using (var sourceSQLiteConnection = SasSQLiteConnection.CreateAndOpen(SourceConnectionString))
                                        {
                                            SourceConnection = sourceSQLiteConnection.Connection;
                                            using (var sourceTransaction = SourceConnection.BeginTransaction(IsolationLevel.Serializable))
                                            {
                                                using (SourceCommand = SourceConnection.CreateCommand())
                                                {
                                                    SourceCommand.CommandTimeout = CommandTimeout;
                                                    SourceCommand.Transaction = sourceTransaction;
                                                    try
                                                    {
                                                        await RunAsyncPrivate(cancellationToken, progressHandler);
                                                        sourceTransaction.Commit();
                                                    }
                                                    catch
                                                    {
                                                        sourceTransaction.Rollback();
                                                        throw;
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    // Commit order matches the other cases: source first, then
                                    // destination; no full-text setup follows for a SQLite
                                    // destination.
                                    destinationTransaction.Commit();
                                }
                                catch
                                {
                                    destinationTransaction.Rollback();
                                    throw;
                                }
                            }
                        }
                    }
                    break;
            }
        }

        #endregion

        #region RunAsyncPrivate
        /// <param name="cancellationToken"><see cref="CancellationToken"/></param>
        /// <param name="progressHandler">The progress handler.</param>
        /// <returns>Task.</returns>
        async Task RunAsyncPrivate(CancellationToken cancellationToken, IProgress<PercentageAndTextProgressInfo> progressHandler)
        {
			// Tables are inserted first because the ID rewrite and the attachments-path update
			// both work on rows already in the destination.
			await InsertTablesAsync(cancellationToken).ConfigureAwait(false);

			// With CreateNewIds off, the destination keeps the source's IDs.
			if (CreateNewIds)
                await CreateNewIdsAsync(cancellationToken).ConfigureAwait(false);

			// Runs last so its update of the ProjectSettings attachments row replaces the value
			// copied from the source.
			await CopyAttachementsAsync(cancellationToken);
		}
		#endregion
        #endregion

        #region Private Methods

        #region UpdateSqliteIdsAsync
        /// <param name="tableName">Name of the table.</param>
        /// <param name="cancellationToken"><see cref="CancellationToken"/></param>
        /// <returns>Task.</returns>
        async Task UpdateSqliteIdsAsync(string tableName, CancellationToken cancellationToken)
		{
			// Works on the destination only, within whatever transaction DestinationCommand
			// carries.
			var ids = new List<Guid>();
			DestinationCommand.Parameters.Clear();
			// Brackets quote the table name, so names such as Group, a SQL keyword, can be used.
			DestinationCommand.CommandText = "SELECT ID FROM [{0}]".FormatString(tableName);

			using (DbDataReader dataReader = DestinationCommand.ExecuteReader())
			{
                // GetIds is lazy, so ToList must run while the reader is open; it also closes the
                // reader before the command is reused for the updates.
                ids = GetIds(dataReader).ToList();
			}

			// Updating one row at a time keyed on the old ID; an empty table yields no IDs and so
			// no updates.
			DestinationCommand.CommandText = "UPDATE [{0}] SET ID = @NewId WHERE ID = @OldId".FormatString(tableName);

            // Parameters are added as @OldId then @NewId, matching the index binding below: 0
            // receives the old ID and 1 the new one.
            var oldIdParameter = DestinationCommand.CreateParameter();
            oldIdParameter.ParameterName = "@OldId";
			DestinationCommand.Parameters.Add(oldIdParameter);

            var newIdParameter = DestinationCommand.CreateParameter();
            newIdParameter.ParameterName = "@NewId";
			DestinationCommand.Parameters.Add(newIdParameter);

			foreach (var id in ids)
			{
				DestinationCommand.Parameters[0].Value = id;
				// A fresh Guid per row, so no two rows share a new ID.
				DestinationCommand.Parameters[1].Value = Guid.NewGuid();
				await DestinationCommand.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
            }
		}
		#endregion
		
        /// <summary>
        /// Yields column 0 of each row as a Guid; nothing is read until the sequence is enumerated.
        /// </summary>
        IEnumerable<Guid> GetIds(DbDataReader dataReader)
		{
			while (dataReader.Read())
				yield return dataReader.GetGuid(0);
		}
        #endregion

        #region Progress

        /// <summary>
        /// Maps a table's own percentage into the insert step: e.g. with 30 already finished, a
        /// table weight of 20 and 50 percent done, it reports 30 + 50 * 20 / 100 = 40.
        /// </summary>
        void ReportInsertProgress(int percentage)
        {
            if (_progressHandler == null)
                return;

            ReportProgress(_overallInsertProgress + percentage * _currentInsertTableDescriptor.ProgressWeigh / 100);
        }

        /// <summary>
        /// Converts a step-local percentage into an overall one using _previousStepsWeigh as the
        /// base and _currentStepWeigh as the step's share.
        /// </summary>
        void ReportProgress(int progress)
        {
            if (_progressHandler == null)
                return;
            // Weights are normalised once, on the first report, after CreateNewIds and the
            // attachments path are known.
            if (!_isProgressCalculated)
            {
                _isProgressCalculated = true;
                if (CreateNewIds)
                    _createNewIdsWeigh = 10;
                if (!string.IsNullOrEmpty(DestinationAttachmentsFolderPath))
                    _copyAttachmentsWeigh = 40;
                // With the defaults 10, 40, 10 and 40 the sum is 100, so each weight below stays
                // unchanged by the * 100 / sum scaling.
                var sumProgressWeigh = _createNewIdsWeigh + _insertDataWeigh + _createNewIdsWeigh + _copyAttachmentsWeigh;
                _createSchemaWeigh = _createSchemaWeigh * 100 / sumProgressWeigh;
                _insertDataWeigh = _insertDataWeigh * 100 / sumProgressWeigh;
                _createNewIdsWeigh = _createNewIdsWeigh * 100 / sumProgressWeigh;
                _copyAttachmentsWeigh = _copyAttachmentsWeigh * 100 / sumProgressWeigh;
            }
            // Integer division: a step weighing 40 gives 100 / 40 = 2, so every 2 local percent
            // adds one overall percent.
            var onePercentProgressWeigh = 100 / _currentStepWeigh;
            // E.g. base 10, step weight 40 and local progress 50 give 10 + 50 / 2 = 35.
            var newProgress = _previousStepsWeigh + (progress / onePercentProgressWeigh);
            _progressHandler.ReportSafe(_progressText, newProgress);
        }

		/// <summary>
		/// False until the first ReportProgress call normalises the step weights.
		/// </summary>
		bool _isProgressCalculated;
        IProgress<PercentageAndTextProgressInfo> _progressHandler;
		/// <summary>
		/// Sum of the weights of finished steps; the base onto which the current step's progress is
		/// added.
		/// </summary>
		int _previousStepsWeigh = 0;
		/// <summary>
		/// Overall share of the step now running; each step sets it and the next step adds it to
		/// _previousStepsWeigh.
		/// </summary>
		int _currentStepWeigh = 0;
		string _progressText;
        int _createSchemaWeigh = 10;
        int _insertDataWeigh = 40;
        int _createNewIdsWeigh = 10;
        int _copyAttachmentsWeigh = 40;
        /// <summary>
        /// Sum of the ProgressWeigh values of tables already inserted, advanced by the
        /// CurrentInsertTableDescriptor setter.
        /// </summary>
        int _overallInsertProgress = 0;
        TableDescriptor _currentInsertTableDescriptor;

        /// <summary>
        /// Gets or sets the current table descriptor.
        /// </summary>
        /// <value>The current table descriptor.</value>
        TableDescriptor CurrentInsertTableDescriptor
        {
            // Read by InsertTableAsync for the table name and by ReportInsertProgress for the
            // current table's weight.
            get { return _currentInsertTableDescriptor; }
            set
            {
                // when we set a new table descriptor, the progress of the old one will be added to the overalInsert progress for future calculation
                if (_currentInsertTableDescriptor != null) 
                    _overallInsertProgress += _currentInsertTableDescriptor.ProgressWeigh;
                
                // The new descriptor is stored before the switch reads value.TableName to choose
                // the text.
                _currentInsertTableDescriptor = value;
                var tablename = string.Empty;

                // Maps the table to the display name shown while it is copied; link tables share
                // the name of their main entity, e.g. ReferenceAuthor shows as references.
                switch (value.TableName)
                {
                    case TableDescriptorId.Annotation:
                        tablename = Resources.Entities.Annotations;
                        break;
                    case TableDescriptorId.Category:
                    case TableDescriptorId.CategoryCategory:
                        tablename = Resources.Entities.Categories;
                        break;
                    case TableDescriptorId.EntityLink:
                        tablename = Resources.Entities.EntityLinks;
                        break;
                    case TableDescriptorId.Keyword:
                        tablename = Resources.Entities.Keywords;
                        break;
                    case TableDescriptorId.KnowledgeItem:
                    case TableDescriptorId.KnowledgeItemCategory:
                    case TableDescriptorId.KnowledgeItemKeyword:
                        tablename = Resources.Entities.KnowledgeItems;
                        break;
                    case TableDescriptorId.Library:
                        tablename = Resources.Entities.Libraries;
                        break;
                    case TableDescriptorId.Location:
                        tablename = Resources.Entities.Locations;
                        break;
                    case TableDescriptorId.Periodical:
                        tablename = Resources.Entities.Periodicals;
                        break;
                    case TableDescriptorId.Person:
                        tablename = Resources.Entities.Persons;
                        break;
                    case TableDescriptorId.Publisher:
                        tablename = Resources.Entities.Publishers;
                        break;
                    case TableDescriptorId.Reference:
                    case TableDescriptorId.ReferenceAuthor:
                    case TableDescriptorId.ReferenceCategory:
                    case TableDescriptorId.ReferenceCollaborator:
                    case TableDescriptorId.ReferenceEditor:
                    case TableDescriptorId.ReferenceKeyword:
                    case TableDescriptorId.ReferenceOrganization:
                    case TableDescriptorId.ReferenceOthersInvolved:
                    case TableDescriptorId.ReferencePublisher:
                    case TableDescriptorId.ReferenceReference:
                        tablename = Resources.Entities.References;
                        break;
                    case TableDescriptorId.SeriesTitle:
                    case TableDescriptorId.SeriesTitleEditor:
                        tablename = Resources.Entities.SeriesTitles;
                        break;
                    case TableDescriptorId.TaskItem:
                        tablename = Resources.Entities.TaskItems;
                        break;
                    default:
                        // A table without a case here cannot be assigned, so every table added to
                        // InsertTablesAsync needs its own case.
                        throw new NotImplementedException();
                }

                // Sets the text that ReportProgress sends with every percentage until the next
                // table or step changes it.
                _progressText = Resources.Strings.LocalToDbServerCopyHelper_InsertingTableData.FormatString(tablename);
            }
        } 
        #endregion

    }
}
