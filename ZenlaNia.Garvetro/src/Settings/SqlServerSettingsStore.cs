/*
 * Keeps settings as key/value rows in one SQL Server table, addressed by the schema and table name
 * taken at construction. Every operation works on the inherited Connection. When Connection is
 * already set, the operation borrows it and leaves it open. Otherwise it opens its own connection
 * from the stored connection string, then disposes and clears it in finally, so a caller can share
 * one connection across several calls by setting Connection first. Reads run one parameterized
 * SELECT per property, and writes split values into deletes (null serialized value) and MERGE
 * upserts inside one transaction scope.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Transactions;
using ZenlaNia.ApplicationInsights;
using ZenlaNia.Garvetro.Persistence;
using SasSqlConnection = System.Data.SqlClient.SasSqlConnection;
using SasTransaction = System.Transactions.SasTransaction;

#endregion

namespace ZenlaNia.Garvetro.Settings;

public class SqlServerSettingsStore : GarvetroDbSettingsStore
{
    #region Variables

    private string _connectionString;
    private string _schema;
    private string _tableName;

    #endregion

    #region Properties

    public override IdentityType IdentityType
    {
        get { return IdentityType.Windows; }
    }

    #endregion

    #region Constructors

    public SqlServerSettingsStore(string connectionStringWithSchema, string tableName)
    {
        // The builder separates the incoming string into a plain connection string and a schema.
        // The schema is kept apart and passed through QuoteName into every statement, together
        // with the table name.
        var csb = new SqlCSBuilder(connectionStringWithSchema);
        _connectionString = csb.ConnectionString;
        _schema = csb.Schema;
        _tableName = tableName;
    }

    #endregion

    #region Methods

    #region IsAvailable

    /// <summary>
    /// Probes the store by counting rows in the DBVersion table of the configured schema; the count
    /// is discarded, and only whether the query runs matters. A SqlException, such as a missing
    /// schema or login, is sent to telemetry and yields false, while any other exception type
    /// propagates to the caller.
    /// </summary>
    public override bool IsAvailable
    {
        get
        {
            bool created = false;

            try
            {
                // The existing Connection is borrowed if present; created records whether this
                // getter opened the connection, so finally disposes only a connection it owns.
                if (Connection == null)
                {
                    Connection = SasSqlConnection.CreateAndOpen(_connectionString);
                    created = true;
                }

                using (var command = Connection.CreateCommand())
                {
                    command.CommandText = @"SELECT COUNT(*) FROM " + _schema.QuoteName() + ".DBVersion";

                    command.ExecuteScalar();

                    return true;
                }
            }
            catch (SqlException ex)
            {
                // the database "user" or schema is not available
                SqlCSBuilder csb = new SqlCSBuilder(_connectionString, _schema);
                Telemetry.TrackException(ex, SeverityLevel.Error, ExceptionFlow.Ignore, new("Description", "SqlServerSettingsStore is not available"), new("ConnectionString", csb.ToString()));
                return false;
            }
            finally
            {
                // Only a connection opened here is disposed and reset to null; a connection
                // supplied by the caller stays open for later calls.
                if (created)
                {
                    if (Connection != null)
                    {
                        Connection.Dispose();
                        Connection = null;
                    }
                }
            }
        }
    }

    #endregion

    internal override SettingsStoreType StoreType
    {
        get { return SettingsStoreType.SqlServer; }
    }

    /// <summary>
    /// Rebuilt on every get from the data source, initial catalog and schema, so the identifier
    /// carries none of the other connection string parts such as credentials.
    /// </summary>
    public override Uri Uri
    {
        get
        {
            var csb = new SqlConnectionStringBuilder(_connectionString);
            return new Uri(string.Format("https://sqlserver.settings.example/{0}/{1}/{2}",
                                         csb.DataSource, csb.InitialCatalog, _schema));
        }
    }

    #region Read

    /// <summary>
    /// Returns one entry per property, keyed by the plain property key even when the row key
    /// carries the user prefix. A missing row makes ExecuteScalar return null and a NULL column
    /// returns DBNull, and both become a null value. When two properties share a key, the later
    /// value overwrites the earlier entry.
    /// </summary>
    internal override Dictionary<string, string> Read(IEnumerable<GarvetroSettingsProperty> collection, CancellationToken cancellationToken)
    {
        var dic = new Dictionary<string, string>();

        bool created = false;
        try
        {
            if (Connection == null)
            {
                Connection = SasSqlConnection.CreateAndOpen(_connectionString);
                created = true;
            }

            using (var command = Connection.CreateCommand())
            {
                command.CommandText = @"SELECT Value" +
                                      @" FROM " + _schema.QuoteName() + "." + _tableName.QuoteName() +
                                      @" WHERE [Key] = @Key";

                // One command and one parameter serve the whole loop; only the parameter value
                // changes between executions.
                var keyParameter = command.AddParameterWithValue("@Key");

                foreach (var property in collection)
                {
                    // A desktop-user-specific property is looked up under GetUserId() followed by
                    // '_' and the key, e.g. a user id string 'u1' with key 'Theme' looks up
                    // 'u1_Theme'; other properties use the key as is.
                    keyParameter.Value = property.DesktopUserSpecific ? GetUserId() + '_' + property.Key : property.Key;

                    object value = command.ExecuteScalar();
                    dic[property.Key] = value == null || value == DBNull.Value ? null : value.ToString();

                }

                return dic;
            }
        }
        finally
        {
            if (created)
            {
                if (Connection != null)
                {
                    Connection.Dispose();
                    Connection = null;
                }
            }
        }
    }

    #endregion

    #region ReadAsync(IEnumerable<GarvetroSettingsProperty> collection, CancellationToken cancellationToken)

    /// <summary>
    /// Same lookup as Read, but the connection open and each query are awaited and receive the
    /// cancellation token.
    /// </summary>
    internal override async Task<Dictionary<string, string>> ReadAsync(IEnumerable<GarvetroSettingsProperty> collection, CancellationToken cancellationToken)
    {
        var dic = new Dictionary<string, string>();

        bool created = false;
        try
        {
            if (Connection == null)
            {
                Connection = await SasSqlConnection.CreateAndOpenAsync(_connectionString, cancellationToken);
                created = true;
            }

            using (var command = Connection.CreateCommand())
            {
                command.CommandText = @"SELECT Value" +
                                      @" FROM " + _schema.QuoteName() + "." + _tableName.QuoteName() +
                                      @" WHERE [Key] = @Key";

                var keyParameter = command.AddParameterWithValue("@Key");

                foreach (var property in collection)
                {
                    keyParameter.Value = property.DesktopUserSpecific ? GetUserId() + '_' + property.Key : property.Key;

                    object value = await command.ExecuteScalarAsync(cancellationToken);
                    dic[property.Key] = value == null || value == DBNull.Value ? null : value.ToString();

                }
                return dic;
            }
        }
        finally
        {
            if (created)
            {
                if (Connection != null)
                {
                    Connection.Dispose();
                    Connection = null;
                }
            }
        }
    }

    #endregion

    #region Write

    /// <summary>
    /// Returns the number of values passed in, counting deletions and upserts alike, not the number
    /// of rows the statements touched. The TransactionScope uses Required, so it joins an ambient
    /// transaction if one exists. scope.Complete is reached only when every statement succeeded,
    /// and leaving the using block without it rolls the changes back.
    /// </summary>
    internal override int Write(IEnumerable<GarvetroSettingsPropertyValue> collection, CancellationToken cancellationToken)
    {
        // Materialized once so that both the grouping query and the returned Count enumerate the
        // input a single time.
        var settingsValues = collection.ToList();

        using (var scope = SasTransaction.CreateTransactionScope(DatabaseType.SqlServer, TransactionScopeOption.Required, System.Transactions.IsolationLevel.Unspecified))
        {
            var created = false;
            try
            {
                if (Connection == null)
                {
                    Connection = SasSqlConnection.CreateAndOpen(_connectionString);
                    created = true;
                }

                var userId = GetUserId();

                // Each value becomes a row key (user-prefixed when desktop-user-specific) plus its
                // serialized value, and values are then grouped by whether that serialized value
                // is null: the true group is deleted and the false group is upserted. E.g. A='1',
                // B=null, C='2' give a false group {A, C} and a true group {B}, processed in the
                // order each group's first member appears.
                var valuesGroupedByOperationType = settingsValues
                    .Select(value => new { value.Property, SerializedValue = value.SerializedValue })
                    .Select(a => new { property = a.Property, serializedValue = a.SerializedValue, key = a.Property.DesktopUserSpecific ? userId + '_' + a.Property.Key : a.Property.Key })
                    .Select(a => new { a.property, a.serializedValue, a.key, toBeDeleted = a.serializedValue is null })
                    .Select(a => new { a.key, a.serializedValue, a.toBeDeleted })
                    .GroupBy(a => a.toBeDeleted, a => new { a.key, a.serializedValue });

                using (var command = Connection.CreateCommand())
                {
                    foreach (var operationCollection in valuesGroupedByOperationType)
                    {
                        DbParameter keyParameter;

                        if (operationCollection.Key)
                        {
                            // The command is reused across both groups, so parameters left by the
                            // previous group must be cleared before this statement's parameters
                            // are added; otherwise a stale @SerializedValue or a second @Key would
                            // remain.
                            command.Parameters.Clear();
                            command.CommandText =
                                @"DELETE FROM " + _schema.QuoteName() + "." + _tableName.QuoteName() + " WHERE [Key] = @Key";

                            keyParameter = command.AddParameterWithValue("@Key");

                            foreach (var setting in operationCollection)
                            {
                                keyParameter.Value = setting.key;
                                command.ExecuteNonQuery();
                            }
                        }
                        else
                        {
                            command.Parameters.Clear();
                            // MERGE updates the Value of an existing key or inserts a new row.
                            // HOLDLOCK keeps the key range locked for the statement, so two
                            // concurrent writers of the same new key do not both take the insert
                            // branch.
                            command.CommandText = @"MERGE " + _schema.QuoteName() + "." + _tableName.QuoteName() + @" WITH (HOLDLOCK) USING ( VALUES (@Key, @SerializedValue)) AS [temp] ([Key], [Value])
                                    ON " + _schema.QuoteName() + "." + _tableName.QuoteName() + @".[Key] = [temp].[Key] 
                                    WHEN MATCHED THEN 
                                    UPDATE SET [Value] = temp.[Value] 
                                    WHEN NOT MATCHED THEN 
                                    INSERT ([Key], [Value]) 
                                    VALUES ([Key], [Value]);";

                            keyParameter = command.AddParameterWithValue("@Key");

                            var serializedValueParameter = command.AddParameterWithValue("@SerializedValue");

                            foreach (var setting in operationCollection)
                            {
                                keyParameter.Value = setting.key;
                                serializedValueParameter.Value = setting.serializedValue;
                                command.ExecuteNonQuery();
                            }
                        }
                    }
                }

                scope.Complete();
            }
            finally
            {
                if (created)
                {
                    if (Connection != null)
                    {
                        Connection.Dispose();
                        Connection = null;
                    }
                }
            }
        }

        return settingsValues.Count;
    }

    #endregion

    #region WriteAsync(IEnumerable<GarvetroSettingsPropertyValue> collection, CancellationToken cancellationToken)

    /// <summary>
    /// Async counterpart of Write with the same grouping, statements, transaction scope and return
    /// value; the connection open and each statement are awaited with the cancellation token.
    /// </summary>
    internal override async Task<int> WriteAsync(IEnumerable<GarvetroSettingsPropertyValue> collection, CancellationToken cancellationToken)
    {
        var settingsValues = collection.ToList();

        using (var scope = SasTransaction.CreateTransactionScope(DatabaseType.SqlServer, TransactionScopeOption.Required, System.Transactions.IsolationLevel.Unspecified))
        {
            var created = false;
            try
            {
                if (Connection == null)
                {
                    Connection = await SasSqlConnection.CreateAndOpenAsync(_connectionString, cancellationToken);
                    created = true;
                }

                var userId = GetUserId();

                var valuesGroupedByOperationType = settingsValues
                    .Select(value => new { value.Property, SerializedValue = value.SerializedValue })
                    .Select(a => new { property = a.Property, serializedValue = a.SerializedValue, key = a.Property.DesktopUserSpecific ? userId + '_' + a.Property.Key : a.Property.Key })
                    .Select(a => new { a.property, a.serializedValue, a.key, toBeDeleted = a.serializedValue is null })
                    .Select(a => new { a.key, a.serializedValue, a.toBeDeleted })
                    .GroupBy(a => a.toBeDeleted, a => new { a.key, a.serializedValue });


                using (var command = Connection.CreateCommand())
                {
                    foreach (var operationCollection in valuesGroupedByOperationType)
                    {
                        DbParameter keyParameter;
                        if (operationCollection.Key)
                        {
                            command.Parameters.Clear();
                            command.CommandText =
                                @"DELETE FROM " + _schema.QuoteName() + "." + _tableName.QuoteName() + " WHERE [Key] = @Key";

                            keyParameter = command.AddParameterWithValue("@Key");

                            foreach (var setting in operationCollection)
                            {
                                keyParameter.Value = setting.key;
                                await command.ExecuteNonQueryAsync(cancellationToken);
                            }
                        }
                        else
                        {
                            command.Parameters.Clear();
                            command.CommandText = @"MERGE " + _schema.QuoteName() + "." + _tableName.QuoteName() + @" WITH (HOLDLOCK) USING ( VALUES (@Key, @SerializedValue)) AS [temp] ([Key], [Value])
                                    ON " + _schema.QuoteName() + "." + _tableName.QuoteName() + @".[Key] = [temp].[Key] 
                                    WHEN MATCHED THEN 
                                    UPDATE SET [Value] = temp.[Value] 
                                    WHEN NOT MATCHED THEN 
                                    INSERT ([Key], [Value]) 
                                    VALUES ([Key], [Value]);";

                            keyParameter = command.AddParameterWithValue("@Key");

                            var serializedValueParameter = command.AddParameterWithValue("@SerializedValue");

                            foreach (var setting in operationCollection)
                            {
                                keyParameter.Value = setting.key;
                                serializedValueParameter.Value = setting.serializedValue;
                                await command.ExecuteNonQueryAsync(cancellationToken);
                            }
                        }
                    }
                }

                scope.Complete();
            }
            finally
            {
                if (created)
                {
                    if (Connection != null)
                    {
                        Connection.Dispose();
                        Connection = null;
                    }
                }
            }
        }

        return settingsValues.Count;
    }

    #endregion

    #endregion
}
