/*
 * Creates a new SQLite database file and runs a generated schema script on it inside a transaction
 * scope. A blocking wrapper sits over the async path. Any failure is reported to telemetry as a
 * warning and then rethrown.
 */
using System.Data.Common;
using System.Threading;
using System.Threading.Tasks;

using ZenlaNia.ApplicationInsights;
using ZenlaNia.Garvetro.Persistence.SqlScripts.SQLite;

using CancellationToken = System.Threading.CancellationToken;
using System.Data.SQLite;
using System.Transactions;
using System.Data;
using System;
using SysIO = System.IO;

namespace ZenlaNia.Garvetro.Persistence
{
  internal static class SQLiteProjectCreator
  {
    /// <summary>Creates the project file and its schema, for callers that do not await.</summary>
    public static void Create(ProjectCreationParameters parameters)
    {
      // Blocks on the async version; only the connection string is carried over from the
      // parameters.
      CreateAsync(new ProjectCreationOptions { ConnectionString = parameters.ConnectionString }, CancellationToken.None).GetAwaiter().GetResult();
    }

    public static async Task CreateAsync(ProjectCreationOptions options, CancellationToken cancellationToken)
    {
      // The file is created before the transaction scope opens, so it stays on disk if the script
      // later fails.
      SQLiteConnection.CreateFile(options.ConnectionString);

      using (var transactionScope = SasTransaction.CreateTransactionScope(DatabaseType.SQLite, TransactionScopeOption.Required, System.Transactions.IsolationLevel.Unspecified))
      {
        using var connectionInfo = await SasSQLiteConnection.CreateAndOpenAsync(options.ConnectionString, cancellationToken);

        try
        {
          using (DbCommand command = connectionInfo.CreateCommand())
          {
            command.CommandText = new CreateSQLiteProject().TransformText();
            await command.ExecuteNonQueryAsync(cancellationToken);
          }
          // Without Complete, disposing the scope rolls back the schema script.
          transactionScope.Complete();
        }
        catch (Exception e)
        {
          Telemetry.TrackException(e, SeverityLevel.Warning, ExceptionFlow.Rethrow);
          throw;
        }
      }
    }
  }
}
