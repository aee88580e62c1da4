/*
 * Talks to SQL Server directly, without an SqlServerInfo instance. Each database helper normalizes
 * the given connection string through SqlCSBuilder, opens its own SasSqlConnection and disposes it
 * when it returns or when enumeration ends. A small XML connection file can be written and read
 * back carrying one connection string. Project discovery looks for schemas shaped like projects
 * and probes the caller's read and write rights on each, and user listing returns recently active
 * users. Both come in sync and async forms that share the same queries.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using ZenlaNia.ApplicationInsights;
using ZenlaNia.Garvetro.Persistence;
using ZenlaNia.Drawing;

namespace ZenlaNia.Garvetro
{
    public partial class SqlServerInfo
    {
        /// <summary>
        /// Returns normally only when the server answered. Whatever opening the connection or
        /// running the query throws is reported to telemetry and rethrown. The count itself is
        /// discarded.
        /// </summary>
        public static void CheckConnection(string connectionString)
        {
            // Parsing happens outside the try, so a malformed string throws without being tracked.
            // Round-tripping through the builder hands the connection a normalized form of the
            // string.
            var cs = new SqlCSBuilder(connectionString);
            connectionString = cs.ToString();
            try
            {
                using var connection = SasSqlConnection.CreateAndOpen(connectionString);
                using var command = connection.CreateCommand();
                command.CommandText = "SELECT COUNT(*) FROM sys.Tables";
                // sys.Tables exists in every SQL Server database, so success shows that
                // connection, login and database access work, not that any project schema exists.
                command.ExecuteScalar();
            }
            catch (Exception ex)
            {
                Telemetry.TrackException(ex);
                // The bare throw keeps the original stack trace for the caller.
                throw;
            }
        }

        /// <summary>
        /// Writes a GarvetroDbServerConnectionFile root tagged with the running version. It holds
        /// one Connection of type SqlServer whose ConnectionString element carries the string, as
        /// given and unparsed, in its value attribute. GetConnectionStringFromFile reads the same
        /// shape back.
        /// </summary>
        public static void CreateConnectionFile(Stream output, string connectionString)
        {
            var xwSettings = new XmlWriterSettings { Indent = true };
            using var xw = XmlWriterSafe.Create(output, xwSettings);

            xw.WriteStartElement("GarvetroDbServerConnectionFile");
            xw.WriteAttributeString("version", Environment.InformationalVersion.ToString());

            xw.WriteStartElement("Connection");
            xw.WriteAttributeString("type", "SqlServer");

            xw.WriteStartElement("ConnectionString");
            xw.WriteAttributeString("value", connectionString);
            // The three WriteEndElement calls close ConnectionString, Connection and the root,
            // innermost first. Disposing the writer at the end of the method flushes what was
            // written.
            xw.WriteEndElement();

            xw.WriteEndElement();

            xw.WriteEndElement();
        }

        /// <summary>
        /// Scans for elements named ConnectionString wherever they sit and returns the value
        /// attribute of the first one that has it; neither the root name nor the version is
        /// checked. Returns an empty string, not null, when nothing matches, so callers must test
        /// for emptiness.
        /// </summary>
        public static string GetConnectionStringFromFile(Stream input)
        {
            using var xr = XmlReader.Create(input);
            while (xr.ReadToElement())
            {
                if (xr.Name == "ConnectionString")
                {
                    // If this element has no value attribute, the outer loop moves on to the next
                    // element.
                    while (xr.MoveToNextAttribute())
                    {
                        if (xr.Name == "value")
                        {
                            return xr.ReadContentAsString();
                        }
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// A deferred iterator: nothing runs until enumeration starts, and the connection stays
        /// open until enumeration finishes or the enumerator is disposed. A schema counts as a
        /// project when it contains both a DBVersion and a TaskItem table. Schemas whose read probe
        /// fails are left out. The rest come back with Read or Write permission and any description
        /// and color scheme from ProjectSettings.
        /// </summary>
        public static IEnumerable<DbServerProjectProxy> GetProjectProxies(string connectionString)
        {
            // Multiple active result sets must be enabled.
            var cs = new SqlCSBuilder(connectionString) { MultipleActiveResultSets = true };
            // MARS lets the probe and settings commands run on the same connection while
            // dataReader still holds the schema list open.
            connectionString = cs.ToString();

            using var connection = SasSqlConnection.CreateAndOpen(connectionString);
            using var command = connection.CreateCommand();
            command.CommandText = @"select s.name from sys.schemas s where exists (select t.object_id from sys.tables t where t.schema_id = s.schema_id AND t.name = N'DBVersion') and exists (select t.object_id from sys.tables t where t.schema_id = s.schema_id AND t.name = N'TaskItem')";
            using var dataReader = command.ExecuteReader();
            while (dataReader.Read())
            {
                var proxy = new DbServerProjectProxy { Schema = dataReader.GetString(0) };
                using (var permissionCommand = connection.CreateCommand())
                {
                    try
                    {
                        // Read probe. A schema name is an identifier and cannot be passed as a
                        // parameter, so it is quoted into the text with QuoteName. Success grants
                        // at least Read.
                        permissionCommand.CommandText = $"select WriteTest from {proxy.Schema.QuoteName()}.DBVersion";
                        permissionCommand.ExecuteScalar();
                        proxy.Permission = ProjectDbPermission.Read;
                    }
                    catch (SqlException ex)
                    {
                        Telemetry.TrackException(ex);
                        // Any SqlException here, not only a permission error, skips the schema
                        // without yielding it, and the loop goes on with the next row.
                        continue;
                    }
                    try
                    {
                        // Write probe: a real update that sets WriteTest to 1 in every DBVersion
                        // row of the schema. If it fails, Permission stays Read and the settings
                        // are still loaded.
                        permissionCommand.CommandText = $"update {proxy.Schema.QuoteName()}.DBVersion set WriteTest = 1";
                        permissionCommand.ExecuteNonQuery();
                        proxy.Permission = ProjectDbPermission.Write;
                    }
                    catch (SqlException ex)
                    {
                        Telemetry.TrackException(ex);
                    }

                    // This query is outside any try, so a SqlException here, for example from a
                    // schema without a ProjectSettings table, propagates and ends the enumeration.
                    // The parameters are added only now because the two probes used none.
                    permissionCommand.CommandText = $"select [Key], [Value] from {proxy.Schema.QuoteName()}.ProjectSettings where [Key] = @ColorSchemeIdentifier or [Key] = @Description";
                    var colorSchemeIdentifierParameter = permissionCommand.AddParameterWithValue("@ColorSchemeIdentifier", "ProjectSettings_ColorSchemeIdentifier_1");
                    var descriptionParameter = permissionCommand.AddParameterWithValue("@Description", "ProjectSettings_Description_1");
                    using var projectSettingReader = permissionCommand.ExecuteReader();
                    while (projectSettingReader.Read())
                    {
                        var key = projectSettingReader.GetString(0);
                        // Keys are matched ordinally against the parameter values, so a key that
                        // the server matched but that differs in case falls through both branches.
                        if (key.Equals(colorSchemeIdentifierParameter.Value.ToString(), StringComparison.Ordinal))
                        {
                            var value = projectSettingReader[1].ToString();
                            // An empty value falls back to MonochromeBlue, the same default the
                            // constructor sets; any other value goes through ParseEnum.
                            proxy.ColorSchemeIdentifier = string.IsNullOrEmpty(value) ? ColorSchemeIdentifier.MonochromeBlue : value.ParseEnum<ColorSchemeIdentifier>();
                        }
                        else if (key.Equals(descriptionParameter.Value.ToString(), StringComparison.Ordinal))
                        {
                            proxy.Description = projectSettingReader[1].ToString();
                        }
                    }
                }
                // Execution suspends here with the reader and connection still open until the
                // caller asks for the next item.
                yield return proxy;
            }
        }

        /// <summary>
        /// Reads every project into a list before returning, so the connection is closed by the
        /// time the caller sees any result. It uses the same discovery, probes and skip rule as
        /// GetProjectProxies. cancellationToken reaches opening, the probes and the settings reads.
        /// </summary>
        public static async Task<List<DbServerProjectProxy>> GetProjectProxiesAsync(string connectionString, CancellationToken cancellationToken = default)
        {
            var result = new List<DbServerProjectProxy>();

            // Multiple active result sets must be enabled.
            var cs = new SqlCSBuilder(connectionString) { MultipleActiveResultSets = true };
            connectionString = cs.ToString();

            using var connection = await SasSqlConnection.CreateAndOpenAsync(connectionString, cancellationToken);
            using var command = connection.CreateCommand();
            command.CommandText = @"select s.name from sys.schemas s where exists (select t.object_id from sys.tables t where t.schema_id = s.schema_id AND t.name = N'DBVersion') and exists (select t.object_id from sys.tables t where t.schema_id = s.schema_id AND t.name = N'TaskItem')";
            using var dataReader = await command.ExecuteReaderAsync();
            while (await dataReader.ReadAsync())
            {
                var proxy = new DbServerProjectProxy { Schema = dataReader.GetString(0) };
                using (var permissionCommand = connection.CreateCommand())
                {
                    try
                    {
                        permissionCommand.CommandText = $"select WriteTest from {proxy.Schema.QuoteName()}.DBVersion";
                        await permissionCommand.ExecuteScalarAsync(cancellationToken);
                        proxy.Permission = ProjectDbPermission.Read;
                    }
                    catch (SqlException ex)
                    {
                        Telemetry.TrackException(ex);
                        // Unreadable schemas are left out of the list, just as the iterator skips
                        // them.
                        continue;
                    }
                    try
                    {
                        permissionCommand.CommandText = $"update {proxy.Schema.QuoteName()}.DBVersion set WriteTest = 1";
                        await permissionCommand.ExecuteNonQueryAsync(cancellationToken);
                        proxy.Permission = ProjectDbPermission.Write;
                    }
                    catch (SqlException ex)
                    {
                        Telemetry.TrackException(ex);
                    }

                    permissionCommand.CommandText = $"select [Key], [Value] from {proxy.Schema.QuoteName()}.ProjectSettings where [Key] = @ColorSchemeIdentifier or [Key] = @Description";
                    var colorSchemeIdentifierParameter = permissionCommand.AddParameterWithValue("@ColorSchemeIdentifier", "ProjectSettings_ColorSchemeIdentifier_1");
                    var descriptionParameter = permissionCommand.AddParameterWithValue("@Description", "ProjectSettings_Description_1");
                    using var dataReader2 = await permissionCommand.ExecuteReaderAsync(cancellationToken);
                    while (await dataReader2.ReadAsync(cancellationToken))
                    {
                        var key = dataReader2.GetString(0);
                        if (key.Equals(colorSchemeIdentifierParameter.Value.ToString(), StringComparison.Ordinal))
                        {
                            var rawKeyValue = dataReader2.GetValue(1)?.ToString();
                            // Unlike the iterator, an empty value leaves ColorSchemeIdentifier as
                            // it stands: MonochromeBlue from the constructor, unless an earlier
                            // row already set it.
                            if (!string.IsNullOrEmpty(rawKeyValue))
                            {
                                proxy.ColorSchemeIdentifier = rawKeyValue.ParseEnum<ColorSchemeIdentifier>();
                            }
                        }
                        else if (key.Equals(descriptionParameter.Value.ToString(), StringComparison.Ordinal))
                        {
                            proxy.Description = dataReader2.GetValue(1)?.ToString();
                        }
                    }
                }
                result.Add(proxy);
            }

            return result;
        }

        /// <summary>
        /// A deferred iterator over Garvetro6.ProjectUser rows inside the LastAccess window below.
        /// The connection stays open until enumeration ends or the enumerator is disposed.
        /// </summary>
        public static IEnumerable<DbServerProjectUser> GetProjectUsers(string connectionString)
        {
            var cs = new SqlCSBuilder(connectionString);
            connectionString = cs.ToString();

            using var connection = SasSqlConnection.CreateAndOpen(connectionString);
            using var command = connection.CreateCommand();

            // DATEDIFF counts minute boundaries crossed, not elapsed time. LastAccess 10:00:59
            // against 10:02:00 gives 2, so that row is dropped after 61 seconds; 10:00:00 against
            // 10:01:59 gives 1, so that row is kept after 119 seconds. The comparison uses the
            // server's local clock.
            command.CommandText = "select UserId, ProjectName, Concurrent from Garvetro6.[ProjectUser] where DATEDIFF (Minute, LastAccess, SYSDATETIME()) < 2;";

            using var dataReader = command.ExecuteReader();
            while (dataReader.Read())
            {
                // A NULL Concurrent reads as false, while GetString throws when UserId or
                // ProjectName is NULL.
                yield return new DbServerProjectUser
                {
                    UserId = dataReader.GetString(0),
                    ProjectName = dataReader.GetString(1),
                    Concurrent = !dataReader.IsDBNull(2) && dataReader.GetBoolean(2)
                };
            }
        }

        /// <summary>
        /// Uses the same query and mapping as GetProjectUsers but fills a list, so the connection
        /// is closed before returning. The token reaches opening, executing and each read.
        /// </summary>
        public static async Task<List<DbServerProjectUser>> GetProjectUsersAsync(string connectionString, CancellationToken cancellationToken)
        {
            var result = new List<DbServerProjectUser>();

            var cs = new SqlCSBuilder(connectionString);
            connectionString = cs.ToString();

            using var connection = await SasSqlConnection.CreateAndOpenAsync(connectionString, cancellationToken);
            using var command = connection.CreateCommand();

            command.CommandText = "select UserId, ProjectName, Concurrent from Garvetro6.[ProjectUser] where DATEDIFF (Minute, LastAccess, SYSDATETIME()) < 2;";

            using var dataReader = await command.ExecuteReaderAsync(cancellationToken);
            while (await dataReader.ReadAsync(cancellationToken))
            {
                var user = new DbServerProjectUser
                {
                    UserId = dataReader.GetString(0),
                    ProjectName = dataReader.GetString(1),
                    Concurrent = !dataReader.IsDBNull(2) && dataReader.GetBoolean(2)
                };
                result.Add(user);
            }

            return result;
        }

        /// <summary>
        /// Treats the presence of the Garvetro6.License table as the sign of the latest major server
        /// version.
        /// </summary>
        public static async ValueTask<bool> IsLatestGarvetroDBServerMajorVersionAsync(string connectionString, CancellationToken cancellationToken)
        {
            var cs = new SqlCSBuilder(connectionString);
            connectionString = cs.ToString();

            using var connection = SasSqlConnection.CreateAndOpen(connectionString);
            // The cast gives access to the typed Parameters.Add overload and throws
            // InvalidCastException if the connection creates any other command type.
            using var command = (SqlCommand)connection.CreateCommand();
            // Each NVarChar parameter is declared exactly as long as its value, for example 9 for
            // "Garvetro6".
            command.Parameters.Add("@SchemaName", SqlDbType.NVarChar, "Garvetro6".Length).Value = "Garvetro6";
            command.Parameters.Add("@TableName", SqlDbType.NVarChar, "License".Length).Value = "License";
            command.CommandText = @"select 1 from INFORMATION_SCHEMA.TABLES where table_schema = @SchemaName and table_name = @TableName";

            using var dataReader = await command.ExecuteReaderAsync();
            // HasRows is true when at least one row came back, that is, when the table exists; the
            // row itself is never read.
            return dataReader.HasRows;
        }
    }
}
