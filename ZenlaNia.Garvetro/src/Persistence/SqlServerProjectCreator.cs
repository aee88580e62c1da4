/*
 * Builds a project's tables and objects in a SQL Server database. It renders a script template,
 * splits it on lines that start with GO, and runs each non-blank piece through one command. With a
 * caller's command, it runs the script as is. With a connection string, Create/CreateAsync take
 * the schema from it and open a connection inside a transaction scope. They read the current
 * database user when none was given, run the script, and complete the scope. Afterwards they open
 * a second connection to add full-text search objects when the server supports them. The Command
 * property is the shared state that the script runners write through.
 */
using System;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Transactions;

namespace ZenlaNia.Garvetro.Persistence
{
    /// <summary>
    /// Kept out of editor member lists, but still public and usable.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class SqlServerProjectCreator
    {
        /// <summary>
        /// Create uses this command's connection and transaction unchanged and opens no connection
        /// of its own. The full-text search step is not run on this path.
        /// </summary>
        public SqlServerProjectCreator(SqlCommand command, string schema, string userName, string ownerName, SqlServerSyntaxVersion syntaxVersion)
        {
            Command = command;
            Schema = schema;
            UserName = userName;
            OwnerName = ownerName;
            SyntaxVersion = syntaxVersion;
        }
        /// <summary>
        /// UserName and OwnerName stay null, so Create reads the database user and stores it in
        /// both.
        /// </summary>
        public SqlServerProjectCreator(string connectionString) => ConnectionString = connectionString;
        /// <summary>
        /// With a non-empty userName, Create skips the user lookup and uses both names as given.
        /// </summary>
        public SqlServerProjectCreator(string connectionString, string userName, string ownerName)
        {
            this.ConnectionString = connectionString;
            this.UserName = userName;
            this.OwnerName = ownerName;
        }

        /// <summary>
        /// In the connection-string path, Create assigns the command it creates here and disposes
        /// it once the script has run.
        /// </summary>
        public DbCommand Command { get; private set; }
        public string ConnectionString { get; private set; }
        /// <summary>
        /// Overwritten from the connection string in the connection-string path, so any earlier
        /// value is lost there.
        /// </summary>
        public string Schema { get; private set; }
        public SqlServerSyntaxVersion SyntaxVersion { get; set; }
        public string OwnerName { get; private set; }
        /// <summary>
        /// Passed into the creation template only; nothing else here reads it.
        /// </summary>
        public bool UseFileTable { get; set; }
        public string UserName { get; private set; }



        public void Create()
        {
            if (Command != null)
                RunCommand();
            else
            {
                var builder = new SqlCSBuilder(ConnectionString);
                // A connection string without a database name fails here, before any connection is
                // opened.
                if (string.IsNullOrEmpty(builder.InitialCatalog)) throw new ArgumentException("Initial Catalog is missing");
                Schema = builder.Schema;
                // The scope is completed only after every statement has run. An exception from the
                // lookup or the script leaves it uncompleted when disposed.
                using (var scope = SasTransaction.CreateTransactionScope(System.Data.DatabaseType.SqlServer, TransactionScopeOption.Required, IsolationLevel.ReadUncommitted))
                using (var connection = SasSqlConnection.CreateAndOpen(builder.ToString(usePersistedSecurityInfo: false, passwordHandling: PasswordHandling.IncludePasswordIfPersisted)))
                {
                    // The user is looked up here on its own command, so RunCommand finds UserName
                    // already set.
                    if (string.IsNullOrEmpty(UserName))
                        using (var userCommand = connection.CreateCommand())
                            OwnerName = UserName = ReadUserName(userCommand);
                    using (Command = connection.CreateCommand())
                        RunCommand();
                    scope.Complete();
                }
                // Runs after the scope is disposed, on a fresh connection, so the full-text setup
                // is not part of that transaction.
                using (var connection = SasSqlConnection.CreateAndOpen(builder.ToString(usePersistedSecurityInfo: false, passwordHandling: PasswordHandling.IncludePasswordIfPersisted)))
                    SetupFullTextSearch(connection, Schema);
            }
        }
        /// <summary>
        /// Passes a null progress handler and no cancellation.
        /// </summary>
        public Task CreateAsync() => CreateAsync(null, CancellationToken.None);
        public async Task CreateAsync(IProgress<int> progressHandler, CancellationToken cancellationToken)
        {
            if (Command != null)
                await RunCommandAsync(cancellationToken, progressHandler);
            else
            {
                var builder = new SqlCSBuilder(ConnectionString);
                Schema = builder.Schema;
                using (var scope = SasTransaction.CreateTransactionScope(System.Data.DatabaseType.SqlServer, TransactionScopeOption.Required, IsolationLevel.ReadUncommitted))
                {
                    using (var connection = await SasSqlConnection.CreateAndOpenAsync(builder.ToString(usePersistedSecurityInfo: false, passwordHandling: PasswordHandling.IncludePasswordIfPersisted), cancellationToken))
                    {
                        if (string.IsNullOrEmpty(UserName))
                            OwnerName = UserName = await GetUserNameAsync((SqlConnection)connection);
                        using (Command = connection.CreateCommand())
                            await RunCommandAsync(cancellationToken, progressHandler);

                        scope.Complete();
                    }
                }
                using (var connection = await SasSqlConnection.CreateAndOpenAsync(builder.ToString(usePersistedSecurityInfo: false, passwordHandling: PasswordHandling.IncludePasswordIfPersisted), cancellationToken))
                    await SetupFullTextSearchAsync(connection, Schema, cancellationToken);
            }
        }

        /// <summary>
        /// Opens its own connection from the given string, so the query runs outside any shared
        /// command or transaction. It returns the first row's value, or null when no row comes
        /// back.
        /// </summary>
        private string GetUserName(string connectionString)
        {
            using (var connection = new SqlConnection(connectionString))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "SELECT USER_NAME()";
                    using (var reader = command.ExecuteReader())
                        while (reader.Read())
                            return reader.GetString(0);
                }
            }
            return null;
        }
        /// <summary>
        /// Reads the database user through the given command, so its open connection and transaction are used.
        /// </summary>
        private static string ReadUserName(DbCommand command)
        {
            command.CommandText = "SELECT USER_NAME()";
            using (var reader = command.ExecuteReader())
                while (reader.Read())
                    return reader.GetString(0);
            return null;
        }
        /// <summary>
        /// Creates a new command on the given connection, which must already be open; it returns
        /// null when no row comes back.
        /// </summary>
        private async Task<string> GetUserNameAsync(SqlConnection connection)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = "SELECT USER_NAME()";
                using (var reader = await command.ExecuteReaderAsync())
                    while (await reader.ReadAsync())
                        return reader.GetString(0);
            }
            return null;
        }
        /// <summary>
        /// Executes the creation script synchronously through Command, which must already be
        /// attached to an open connection.
        /// </summary>
        private void RunCommand()
        {
            // Reached with an empty UserName only when the instance was built around a caller's
            // command; the lookup then reuses that command.
            if (string.IsNullOrEmpty(UserName))
                OwnerName = UserName = ReadUserName(Command);
            // The template receives the schema, both names, the syntax version, a fixed project
            // type name, the engine's database version and service release, and the file-table
            // flag.
            var createSqlServerDesktopProject = new SqlScripts.SQL_Server.CreateSqlServerDesktopProject(Schema, UserName, OwnerName, SyntaxVersion, "Garvetro6", GarvetroEngine.DBVersion.ToString(), GarvetroEngine.SqlServerServiceRelease.ToString(), UseFileTable);
            var stringSQL = createSqlServerDesktopProject.TransformText();
            // Splitting removes each line-leading GO. For example, "A\nGO\nB\nGO\n" yields "A\n",
            // "\nB\n" and "\n". The server never receives GO itself, which is a batch separator
            // and not SQL.
            var statements = GORegex.Split(stringSQL);
            foreach (var statement in statements)
            {
                // Blank pieces, such as the text after a final GO, are skipped rather than sent to
                // the server.
                if (string.IsNullOrWhiteSpace(statement)) continue;
                Command.CommandText = statement;
                Command.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Async form of RunCommand that also supports cancellation and percentage progress.
        /// </summary>
        private async Task RunCommandAsync(CancellationToken cancellationToken, IProgress<int> progressHandler)
        {
            if (string.IsNullOrEmpty(UserName))
                OwnerName = UserName = await GetUserNameAsync((SqlConnection)Command.Connection);
            var createSqlServerDesktopProject = new SqlScripts.SQL_Server.CreateSqlServerDesktopProject(Schema, UserName, OwnerName, SyntaxVersion, "Garvetro6", GarvetroEngine.DBVersion.ToString(), GarvetroEngine.SqlServerServiceRelease.ToString(), UseFileTable);
            var stringSQL = createSqlServerDesktopProject.TransformText();
            var statements = GORegex.Split(stringSQL);
            var runs = 0;
            foreach (var statement in statements)
            {
                // Cancellation is checked before each piece. Statements already run stay in
                // whatever transaction the connection has.
                cancellationToken.ThrowIfCancellationRequested();
                if (string.IsNullOrWhiteSpace(statement)) continue;
                Command.CommandText = statement;
                await Command.ExecuteNonQueryAsync(cancellationToken);
                runs++;
                // Integer percentage of executed pieces over all split pieces, blank ones
                // included. With 5 pieces where the last is blank, the reports are 20, 40, 60 and
                // 80.
                progressHandler.ReportSafe(runs * 100 / statements.Length);
            }
        }
        /// <summary>
        /// Multiline makes ^ match at the start of every line. IgnoreCase also matches "go" and
        /// "Go". The dropper reuses this instance.
        /// </summary>
        public static readonly Regex GORegex = new Regex("^GO", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.CultureInvariant);

        /// <summary>
        /// Returns without changes unless the server reports full-text as installed and exactly one
        /// catalog with the expected name exists. Only then does it run the full-text script piece
        /// by piece through one command.
        /// </summary>
        internal static void SetupFullTextSearch(DbConnection connection, string schema)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = "select serverproperty('IsFullTextInstalled')";
                if (Convert.ToInt32(command.ExecuteScalar()) != 1) return;
                command.CommandText = "select count(*) from sys.fulltext_catalogs where name = 'GarvetroFullTextCatalog'";
                if (Convert.ToInt32(command.ExecuteScalar()) != 1) return;
                var setupSqlServerProjectFullTextSearch = new SqlScripts.SQL_Server.SetupSqlServerProjectFullTextSearch(schema);
                var stringSQL = setupSqlServerProjectFullTextSearch.TransformText();
                var statements = GORegex.Split(stringSQL);
                foreach (var statement in statements)
                {
                    if (string.IsNullOrWhiteSpace(statement)) continue;
                    command.CommandText = statement;
                    command.ExecuteNonQuery();
                }
            }
        }
        /// <summary>
        /// Async form of SetupFullTextSearch with the same two checks before the script runs;
        /// cancellation is passed to each call.
        /// </summary>
        internal static async Task SetupFullTextSearchAsync(DbConnection connection, string schema, CancellationToken cancellationToken)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = "select serverproperty('IsFullTextInstalled')";
                if (Convert.ToInt32(await command.ExecuteScalarAsync(cancellationToken)) != 1) return;
                command.CommandText = "select count(*) from sys.fulltext_catalogs where name = 'GarvetroFullTextCatalog'";
                if (Convert.ToInt32(await command.ExecuteScalarAsync(cancellationToken)) != 1) return;
                var setupSqlServerProjectFullTextSearch = new SqlScripts.SQL_Server.SetupSqlServerProjectFullTextSearch(schema);
                var stringSQL = setupSqlServerProjectFullTextSearch.TransformText();
                var statements = GORegex.Split(stringSQL);
                foreach (var statement in statements)
                {
                    if (string.IsNullOrWhiteSpace(statement)) continue;
                    command.CommandText = statement;
                    await command.ExecuteNonQueryAsync(cancellationToken);
                }
            }
        }
    }
}
