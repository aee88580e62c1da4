/*
 * Removes a project's database objects by running a rendered drop script split on GO lines. First
 * it compares the stored project version and service release with the engine's. It refuses
 * projects that are newer and converts older ones before dropping. With a caller's command,
 * everything runs in that command's context. With a connection string, it opens a connection and
 * takes the schema from it. The check, any conversion and the drop then run in one local
 * transaction, which is committed only if all of them succeed.
 */
using System;
using System.Data.Common;
using System.Data.SqlClient;
using System.Threading;
using System.Threading.Tasks;
using System.Transactions;

namespace ZenlaNia.Garvetro.Persistence
{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class SqlServerProjectDropper
    {
        /// <summary>
        /// Runs the drop through this command's connection and transaction without opening or
        /// committing anything itself.
        /// </summary>
        public SqlServerProjectDropper(SqlCommand command, string schema)
        {
            Command = command;
            Schema = schema;
        }
        /// <summary>
        /// Schema is taken from this connection string when DropAsync runs.
        /// </summary>
        public SqlServerProjectDropper(string connectionString) => ConnectionString = connectionString;

        public DbCommand Command { get; private set; }
        public string ConnectionString { get; private set; }
        public string Schema { get; private set; }
        public SqlServerSyntaxVersion SyntaxVersion { get; set; }

        public async Task DropAsync(CancellationToken cancellationToken, IProgress<int> progressHandler)
        {
            if (Command != null)
                await RunCommandAsync(cancellationToken, progressHandler);
            else
            {
                var builder = new SqlCSBuilder(ConnectionString);
                Schema = builder.Schema;
                using var connection = await SasSqlConnection.CreateAndOpenAsync(builder.ToString(usePersistedSecurityInfo: false, passwordHandling: PasswordHandling.IncludePasswordIfPersisted), cancellationToken);
                // Any exception, including cancellation, rolls back the version check, the
                // conversion and the drop together before being rethrown.
                using var transaction = connection.BeginTransaction();
                try
                {
                    using (Command = connection.CreateCommand())
                    {
                        // SqlClient requires commands on a connection with a pending local
                        // transaction to carry it. The version reader and converter also use this
                        // Command, so their work joins the same transaction.
                        Command.Transaction = transaction;
                        await RunCommandAsync(cancellationToken, progressHandler);
                    }
                    transaction.Commit();
                }
                catch
                {
                    transaction.Rollback();
                    throw;
                }
            }
        }
        /// <summary>
        /// Passes no cancellation and a null progress handler.
        /// </summary>
        public Task DropAsync() => DropAsync(CancellationToken.None, null);
        private async Task RunCommandAsync(CancellationToken cancellationToken, IProgress<int> progressHandler)
        {
            var persistenObject = new SqlServerProjectVersion(Command, Schema);
            // Either value being newer is enough to throw. For example, stored version 5 with
            // service release 3, against an engine at 6 and 2, throws because 3 > 2.
            if (persistenObject.Version > GarvetroEngine.DBVersion || persistenObject.ServiceRelease > GarvetroEngine.SqlServerServiceRelease)
                throw new InvalidOperationException(ZenlaNia.Resources.Strings.SqlServerProjectIsNewerThanEngine);
            // Either value being older triggers conversion, so the drop script always runs against
            // a project at the engine's version.
            if (persistenObject.Version < GarvetroEngine.DBVersion || persistenObject.ServiceRelease < GarvetroEngine.SqlServerServiceRelease)
            {
                var projectConverter = new SqlServerProjectConverter(Command, Schema);
                // The converter gets the same progress handler, so the caller may see one progress
                // run for the conversion and then another for the drop.
                await projectConverter.ConvertAsync(cancellationToken, progressHandler);
            }
            var dropSqlServerDesktopProject = new SqlScripts.SQL_Server.DropSqlServerDesktopProject(Schema, SyntaxVersion);
            var stringSQL = dropSqlServerDesktopProject.TransformText();
            var statements = SqlServerProjectCreator.GORegex.Split(stringSQL);
            var runs = 0;
            foreach (var statement in statements)
            {
                cancellationToken.ThrowIfCancellationRequested();
                if (string.IsNullOrWhiteSpace(statement)) continue;
                Command.CommandText = statement;
                await Command.ExecuteNonQueryAsync(cancellationToken);
                runs++;
                // Same percentage as the creator: executed pieces over all split pieces, blank
                // ones counted, using integer division.
                progressHandler.ReportSafe(runs * 100 / statements.Length);
            }
        }
    }
}
