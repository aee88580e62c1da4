/*
 * Opens a project stored as a schema on SQL Server and records what the current user may do with
 * it. InitializeAsync is the entry point. It checks the connection string, builds SqlServerInfo
 * and takes the schema and identifier from SqlCSBuilder. It then waits for license tasks and runs
 * EvaluateDbVersionAndPermissionAsync and EvaluateFullTextSearch in that order. The version step
 * reads the schema's DBVersion row, demands an exact match with GarvetroEngine.DBVersion, and
 * writes role, read/write permission and license permission into the shared
 * DesktopProjectConfiguration. Expected failures put a text in ErrorMessage and throw a bare
 * ApplicationException, which InitializeAsync swallows, so callers check Success and ErrorMessage
 * instead of catching.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Threading;
using System.Threading.Tasks;
using ZenlaNia.ApplicationInsights;
using ZenlaNia.Azure;
using ZenlaNia.Garvetro.Persistence;
using Strings=ZenlaNia.Resources.Strings;

namespace ZenlaNia.Garvetro
{
    public class SqlServerProjectInfo
    {
        /// <summary>
        /// The evaluation steps later write their role and permission results into this
        /// configuration object.
        /// </summary>
        internal SqlServerProjectInfo(DesktopProjectConfiguration configuration)
        {
            DesktopProjectConfiguration = configuration;
        }

        #region Properties

        /// <summary>
        /// Taken from SqlCSBuilder.Identifier during InitializeAsync; it stays null if
        /// initialization stops before the connection string is parsed.
        /// </summary>
        public string ConnectionIdentifier { get; private set; }

        /// <summary>
        /// Cache for ConnectionString, filled on the first read once both SqlServerInfo and Schema
        /// are available.
        /// </summary>
        private string _connectionString;

        public string ConnectionString
        {
            get
            {
                // While SqlServerInfo or Schema is missing, the getter returns null without
                // caching, so a read after InitializeAsync still builds the string. The result
                // combines the server connection with the schema and is requested with
                // PasswordHandling.NoPassword.
                if (string.IsNullOrEmpty(_connectionString))
                {
                    if (SqlServerInfo == null || string.IsNullOrEmpty(Schema)) return null;
                    var builder = new SqlCSBuilder(SqlServerInfo.ConnectionString, Schema);
                    _connectionString = builder.ToString(true, PasswordHandling.NoPassword);
                }
                return _connectionString;
            }            
        }

        public DesktopProjectConfiguration DesktopProjectConfiguration { get; internal set; }

        /// <summary>
        /// Set on the failure paths of InitializeAsync and its helpers. Nothing here clears it, so
        /// it only describes the outcome when Success is false.
        /// </summary>
        internal string ErrorMessage { get; set; }

        /// <summary>
        /// Gets a value indicating if the project exists on the SQL server.
        /// </summary>
        public bool Exists { get; private set; }

        /// <summary>
        /// Set by EvaluateFullTextSearch, which requires both server full-text support and a
        /// FullText column on the schema's Location table.
        /// </summary>
        public bool IsFullTextSearchEnabled { get; private set; }

        /// <summary>
        /// Gets the Service Pack of the database. When there is no Service Pack this method returns 0.
        /// </summary>
        public int ServiceRelease { get; private set; }

        public string Schema { get; private set; }

        public bool ShowSUserSNameWarning { get; set; }

        public SqlServerInfo SqlServerInfo { get; private set; }

        /// <summary>
        /// Gets a value indicating if all properties of this structure have been successfully retrieved.
        /// </summary>
        public bool Success { get; private set; }

        /// <summary>
        /// Version of the database (<code>SELECT Version FROM table</code>).
        /// </summary>
        public Version Version { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Runs the project checks in a fixed order on one open connection: version read, version
        /// comparison, role detection, write probe, then license permission. Expected problems set
        /// ErrorMessage and throw ApplicationException, which passes the outer SqlException handler
        /// untouched. SQL errors that are not handled inside reach that handler, which records a
        /// connection-failed message and rethrows.
        /// </summary>
        private async Task EvaluateDbVersionAndPermissionAsync(CancellationToken cancellationToken)
        {
            try
            {
                using (var connection = await SqlServerInfo.CreateAndOpenConnectionAsync(cancellationToken))
                {
                    using (var command = connection.CreateCommand())
                    {
                        #region If the project exists, check the database version

                        try
                        {
                            // The schema name goes through QuoteName because it is concatenated
                            // into the SQL text rather than passed as a parameter.
                            command.CommandText = "SELECT Version, ServiceRelease FROM " + Schema.QuoteName() + ".DBVersion";
                            using (var dataReader = await command.ExecuteReaderAsync(cancellationToken))
                            {
                                await dataReader.ReadAsync(cancellationToken);
                                Version = new Version(dataReader.GetString(0));
                                // A NULL ServiceRelease counts as 0. A non-null value is read with
                                // GetByte, so the column must be a tinyint.
                                ServiceRelease = dataReader.IsDBNull(1) ? 0 : dataReader.GetByte(1);
                            }
                            // Exists becomes true only after the version row was read and parsed.
                            Exists = true;
                        }
                        catch (SqlException ex)
                        {
                            ApplicationInsights.Telemetry.TrackException(ex);
                            // Error 208 (object not found) and 229 (permission denied) get
                            // specific messages naming the schema. Any other SqlException is
                            // rethrown to the outer handler.
                            switch (ex.Number)
                            {
                                case 208:
                                    ErrorMessage = Strings.SqlServerInfo_ProjectCouldNotBeFound.FormatString(Schema);
                                    throw new ApplicationException();
                                case 229:
                                    ErrorMessage = Strings.SqlServerInfo_NoPermissionToOpenProject.FormatString(Schema);
                                    throw new ApplicationException();
                                default:
                                    throw;
                            }
                        }

                        #endregion

                        #region Check DB version

                        // The database version must equal the engine's exactly. Example: with an
                        // engine at 4.2, a database at 4.3 fails as higher and one at 4.1 fails as
                        // lower; only 4.2 continues to role detection.
                        if (Version > GarvetroEngine.DBVersion)
                        {
                            ErrorMessage = Strings.SqlServerInfo_DbVersionIsHigher;
                            throw new ApplicationException();
                        }

                        if (Version < GarvetroEngine.DBVersion)
                        {
                            ErrorMessage = Strings.SqlServerInfo_DbVersionIsLower;
                            throw new ApplicationException();
                        }

                        #endregion

                        #region Database role

                        try
                        {
                            // Roles are tried from most to least privileged, and the first match
                            // wins. If none matches, ProjectRoleType keeps whatever value the
                            // configuration already had.
                            if (await IsInRoleAsync(command, ProjectRoleType.Administrator))
                                DesktopProjectConfiguration.ProjectRoleType = ProjectRoleType.Administrator;
                            else if (await IsInRoleAsync(command, ProjectRoleType.Coordinator))
                                DesktopProjectConfiguration.ProjectRoleType = ProjectRoleType.Coordinator;
                            else if (await IsInRoleAsync(command, ProjectRoleType.Collaborator))
                                DesktopProjectConfiguration.ProjectRoleType = ProjectRoleType.Collaborator;
                            else if (await IsInRoleAsync(command, ProjectRoleType.Everyone))
                                DesktopProjectConfiguration.ProjectRoleType = ProjectRoleType.Everyone;
                        }
                        catch (SqlException ex)
                        {
                            if (ex.ErrorCode == -2146232060) // The EXECUTE permission was denied on the object '...', database '...', schema '...'
                            {
                                // This error code makes the user fall back to the Everyone role
                                // instead of failing. Any other SQL error stops the open with its
                                // message.
                                DesktopProjectConfiguration.ProjectRoleType = ProjectRoleType.Everyone;
                            }
                            else
                            {
                                ErrorMessage = ex.Message;
                                throw;
                            }
                        }

                        #endregion

                        #region Database permission

                        try
                        {
                            // Write access is probed with a real UPDATE on DBVersion. If it
                            // succeeds, the user may write. A denied-permission error (number 229)
                            // means read-only.
                            command.CommandText = "UPDATE " + Schema.QuoteName() + ".DBVersion SET WriteTest = @WriteTest";
                            // Every DBVersion row gets WriteTest = 1 when the probe succeeds, so
                            // opening with write rights changes the database.
                            DatabaseTool.AddParameterWithValue(command, "@WriteTest", 1);
                            await command.ExecuteNonQueryAsync(cancellationToken);
                            DesktopProjectConfiguration.Permissions.DbPermission = ProjectDbPermission.Write;
                        }
                        catch (SqlException ex)
                        {
                            if (ex.Number == 229)
                            {
                                DesktopProjectConfiguration.Permissions.DbPermission = ProjectDbPermission.Read;
                            }
                            else
                            {
                                ErrorMessage = ex.Message;
                                throw;
                            }
                        }

                        #endregion

                        // A pending license collection task is awaited so the license permission
                        // below is set only after it completes; when no task exists, the wait is
                        // skipped.
                        if (GarvetroEngine.LicenseManager.DbServerLicenseCollectionTask != null)
                        {
                            await GarvetroEngine.LicenseManager.DbServerLicenseCollectionTask;
                        }

                        /* A. Check DbServer-License.   */
                        await GarvetroEngine.LicenseManager.SetLicensePermissionAsync(DesktopProjectConfiguration, cancellationToken, connection);

                        // Reaching this point means every check passed, and InitializeAsync goes
                        // on to the full-text check.
                        return;
                    }                    
                }
            }
            catch (SqlException ex)
            {
                // Both a failure to open the connection and the SqlExceptions rethrown by the
                // inner steps land here. ErrorMessage is replaced with the connection-failed text,
                // which embeds the original message, and the exception continues to
                // InitializeAsync.
                ApplicationInsights.Telemetry.TrackException(ex);
                ErrorMessage = Strings.SqlServerInfo_ConnectionFailed.FormatString(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Works synchronously on its own connection. It first asks the server whether full-text
        /// search is installed, and only then counts a FullText column on the schema's Location
        /// table.
        /// </summary>
        private void EvaluateFullTextSearch()
        {
            // The flag is reset first so it is false when either query returns zero. This runs
            // after InitializeAsync's try block, so an exception thrown here reaches the caller
            // with Success still false.
            IsFullTextSearchEnabled = false;

            using (var connection = SqlServerInfo.CreateAndOpenConnection())
            using (var command = connection.CreateCommand())
            {
                command.CommandText = "select serverproperty('IsFullTextInstalled')";
                if (Convert.ToInt32(command.ExecuteScalar()) > 0)
                {
                    // Here the schema is passed as a parameter, unlike the quoted concatenation in
                    // the DBVersion queries; a count above zero means the column exists.
                    command.CommandText = @"select count(*) from information_schema.columns
                                                where table_schema = @Schema and table_name = 'Location' and column_name = 'FullText'";
                    DatabaseTool.AddParameterWithValue(command, "@Schema", Schema);
                    if (Convert.ToInt32(command.ExecuteScalar()) > 0)
                    {
                        IsFullTextSearchEnabled = true;
                    }
                }
            }
        }

        /// <summary>
        /// The checks before the try each set ErrorMessage and return with Success false, and
        /// Success becomes true only after all steps pass. Example: a string that SqlServerInfo
        /// accepts but whose parsed Schema is empty stops with the schema-missing message before
        /// any query runs.
        /// </summary>
        internal async Task InitializeAsync(string connectionStringWithSchema, CancellationToken cancellationToken)
        {
            Success = false;

            if (string.IsNullOrEmpty(connectionStringWithSchema))
            {
                ErrorMessage = Strings.SqlServerInfo_IllegalConnectionString;
                return;
            }

            SqlServerInfo = new SqlServerInfo(connectionStringWithSchema, true);
            if (!SqlServerInfo.Success)
            {
                ErrorMessage = SqlServerInfo.ErrorMessage;
                return;
            }

            SqlCSBuilder builder;
            try
            {
                // The connection string is parsed a second time to get the schema and connection
                // identifier. A parse exception is logged and reported as an illegal connection
                // string.
                builder = new SqlCSBuilder(connectionStringWithSchema);
            }
            catch (Exception ex)
            {
                ApplicationInsights.Telemetry.TrackException(ex);
                ErrorMessage = Strings.SqlServerInfo_IllegalConnectionString;
                return;
            }

            if (string.IsNullOrEmpty(builder.Schema))
            {
                ErrorMessage = Strings.SqlServerInfo_SchemaMissing;
                return;
            }            

            ConnectionIdentifier = builder.Identifier;
            Schema = builder.Schema;
            try
            {
                // License tasks must finish before the permission checks, which end by setting the
                // license permission.
                await GarvetroEngine.LicenseManager.WhenAllLicenseTasks;
                await EvaluateDbVersionAndPermissionAsync(cancellationToken);
            }
            catch
            {
                // Any exception from the license wait or the evaluation is swallowed here.
                // Expected failures have already put their text in ErrorMessage.
                return;
            }
            EvaluateFullTextSearch();
            Success = true;
        }        
        
        /// <summary>
        /// Administrator is decided by a query on the current database principal. Every other role
        /// is decided by executing the schema's Is&lt;role&gt; procedure, where completing without
        /// error counts as membership. Any exception yields false, so the caller moves on to the
        /// next role. The passed command is reused, so each call overwrites its CommandText.
        /// </summary>
        private async Task<bool> IsInRoleAsync(DbCommand command, ProjectRoleType role)
        {
            try
            {
                if(role == ProjectRoleType.Administrator)
                {
                    // IsOwner is 1 when the login is in the sysadmin server role or the user is in
                    // db_owner. The user name and type columns are selected, but only column 2 is
                    // read.
                    command.CommandText =
                        @"select 
                                                  case when dp.type_desc = 'SQL_USER' then dp.name else suser_sname(dp.sid) end as UserName,
                                                  dp.type_desc as UserType, 
                                                  case when is_srvrolemember('sysadmin') = 1 or  is_rolemember('db_owner') = 1 then 1 else 0 end as IsOwner                            
                                                  from sys.database_principals dp                                                           
                                                  where                                                                                     
                                                  dp.name = current_user;";

                    command.CommandType = CommandType.Text;

                    command.Parameters.Add(new SqlParameter("@ProjectName", Schema));
                    using (var reader = await command.ExecuteReaderAsync())
                    {
                        // If there is no principal row for current_user, the user is not an
                        // administrator.
                        if (reader.HasRows)
                        {
                            reader.Read();
                            return Convert.ToBoolean(reader.GetInt32(2));
                        }
                    }
                    return false;
                }
                
                // For role Coordinator this builds exec, then the quoted schema, then
                // .IsCoordinator, using the enum member's name.
                command.CommandText = "exec {0}.Is{1}".FormatString(Schema.QuoteName(), role);
                await command.ExecuteNonQueryAsync();
                // Reaching this line means the procedure ran without raising an error, which is
                // treated as membership.
                return true;
            }
            catch
            {
                return false;
            }
        }

        #endregion
    }
}
