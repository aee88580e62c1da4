/*
 * Keeps named settings as text rows in the Garvetro6 Settings table and puts typed properties on
 * top of them. A read goes from Get or GetAsync to GetValue or GetValueAsync, which look the name
 * up in the shared cache under _cacheLock, otherwise query the row and cache any value found; Get
 * then deserializes the text as JSON or converts it with a type converter. A write goes through
 * Save or SaveAsync, which drop the cached entry, turn the value into text and update or insert
 * the row. DbServerConnectionString has to be set first, or reads and writes through these methods
 * throw InvalidOperationException.
 */
using Newtonsoft.Json;
using ZenlaNia.ApplicationInsights;
using ZenlaNia.Azure.Shared;
using ZenlaNia.Garvetro.Metadata;
using ZenlaNia.Security;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Threading;
using System.Threading.Tasks;

namespace ZenlaNia.Garvetro.Settings
{
    /// <summary>
    /// Reads and writes named settings rows in Garvetro6.Settings, caching read values per process by
    /// setting name.
    /// </summary>
    public static class DbServerSettings
    {
        #region Variables

        /// <summary>
        /// Maps a setting name to the raw text of its Value column; only names whose query returned
        /// a value are stored, so a missing row is queried again on every read, while Save,
        /// SaveAsync and ClearCache remove entries.
        /// </summary>
        static readonly Dictionary<string, string> _cache = new Dictionary<string, string>();

        /// <summary>
        /// Guards every access to _cache.
        /// </summary>
        static readonly object _cacheLock = new object();

        #endregion

        #region Properties

        /// <summary>
        /// The connection string to the db server database that contains the settings.
        /// </summary>
        public static string DbServerConnectionString { get; set; }

        public static DefaultAttachmentPathSettings DefaultAttachmentPathSettings
        {
            // Read as JSON on each access; with no row or an empty value a new
            // DefaultAttachmentPathSettings is returned, and changes to the returned object are
            // not written back by this getter.
            get => Get(DbServerSettingNames.DefaultAttachmentPathSettingsName, true, new DefaultAttachmentPathSettings());
        }

        /// <summary>
        /// The settings for what happens when the maximum amount of concurrent users has been reached on the db server
        /// </summary>
        public static ConcurrentUsersExceededSettings MaxConcurrentUsersReachedSettings
        {
            // Read as JSON; the returned object saves itself through BaseDbServerSettings.Save
            // under this same name, so a caller can change it and call Save to store the whole
            // object again.
            get => Get(DbServerSettingNames.MaxConcurrentUsersReachedSettingName, true, new ConcurrentUsersExceededSettings());
        }

        /// <summary>
        /// Read as text and converted with the Guid type converter; a missing row or text that is
        /// not a Guid yields Guid.Empty, because Get returns the default when conversion throws.
        /// </summary>
        public static Guid RequestKey => Get(DbServerSettingNames.RequestKeySettingName, false, Guid.Empty);

        public static string OrganizationSettingKey
        {
            // Stored as plain text, so a missing row yields null; the setter writes
            // value.ToString().
            get => Get(DbServerSettingNames.OrganizationSettingKeySettingName, false, default(string));
            set => Save(DbServerSettingNames.OrganizationSettingKeySettingName, value, false);
        }

        /// <summary>
        ///  The datetime of when the organization settings were last updated
        /// </summary>
        public static DateTime OrganizationSettingUpdatedOn
        {
            get
            {
                // Get already swallows conversion errors when isJson is false, so this catch
                // handles failures of GetValue itself, such as a missing connection string or a
                // database error, which are logged as warnings and reported as DateTime.MinValue,
                // the same value a missing row gives.
                try
                {
                    return Get(DbServerSettingNames.OrganizationSettingUpdatedOnSettingName, false, default(DateTime));
                }
                catch (Exception ex)
                {
                    Telemetry.TrackException(ex, SeverityLevel.Warning, ExceptionFlow.Eat);
                    return DateTime.MinValue;
                }
            }
            // Written with DateTime.ToString() and read back by the DateTime type converter, both
            // in the current culture, so the text round-trips only when writer and reader use a
            // matching culture.
            set => Save(DbServerSettingNames.OrganizationSettingUpdatedOnSettingName, value, false);
        }

        /// <summary>
        /// The organization settings in form of an XML string
        /// </summary>
        public static string OrganizationSettingXml
        {
            // Plain text; null when the row is missing.
            get => Get(DbServerSettingNames.OrganizationSettingXmlSettingName, false, default(string));
            set => Save(DbServerSettingNames.OrganizationSettingXmlSettingName, value, false);
        }
        #endregion

        #region Methods

        /// <summary>
        /// Empties the whole cache so the next read of every name queries the database.
        /// </summary>
        internal static void ClearCache() { lock (_cacheLock) _cache.Clear(); }

        /// <summary>
        /// Gets the value of the setting with the given name, or NULL when the setting does not exist in the db
        /// </summary>
        public static string GetValue(string name)
        {
            // Both checks run before the cache is consulted, so a missing connection string throws
            // even for a name that is already cached.
            if (string.IsNullOrWhiteSpace(DbServerConnectionString))
                throw new InvalidOperationException("No db server connection string");
            if (string.IsNullOrEmpty(name))
                throw new InvalidOperationException("Missing setting name");

            // The lock covers only the lookup and is released before the query, so other threads
            // are not held up by database I/O.
            lock (_cacheLock)
            {
                if (_cache.ContainsKey(name))
                    return _cache[name];
            }

            using (var connection = SasSqlConnection.CreateAndOpen(DbServerConnectionString))
            using (var command = (SqlCommand)connection.CreateCommand())
            {
                // The parameter size is the name's length, e.g. "RequestKey" is sent as
                // NVarChar(10).
                command.Parameters.Add("@Name", SqlDbType.NVarChar, name.Length).Value = name;

                command.CommandText = "SELECT [Value] FROM Garvetro6.[Settings] WHERE Name = @Name";

                // ExecuteScalar returns null when no row matches and DBNull when the row's Value
                // is NULL; DBNull.ToString() is an empty string, which is cached and which Get
                // treats as missing.
                var value = command.ExecuteScalar();
                if (value != null)
                {
                    // Another thread may have cached the same name in between; the entry is
                    // overwritten under the lock.
                    lock (_cacheLock) _cache[name] = value.ToString();
                    return value.ToString();
                }
            }

            // Reached only when no row exists; nothing is cached, so the next call queries again.
            return null;
        }

        /// <summary>
        /// Async form of GetValue with the same checks, caching and results, used by GetAsync; the
        /// token is passed to opening the connection and to the query.
        /// </summary>
        private static async Task<string> GetValueAsync(string name, CancellationToken cancellationToken)
        {
            if (string.IsNullOrWhiteSpace(DbServerConnectionString))
                throw new InvalidOperationException("No db server connection string");
            if (string.IsNullOrEmpty(name))
                throw new InvalidOperationException("Missing setting name");

            lock (_cacheLock)
            {
                if (_cache.ContainsKey(name))
                    return _cache[name];
            }

            using (var connection = await SasSqlConnection.CreateAndOpenAsync(DbServerConnectionString, cancellationToken))
            using (var command = (SqlCommand)connection.CreateCommand())
            {
                command.Parameters.Add("@Name", SqlDbType.NVarChar, name.Length).Value = name;

                command.CommandText = "SELECT [Value] FROM Garvetro6.Settings WHERE Name = @Name";

                var value = await command.ExecuteScalarAsync(cancellationToken);
                if (value != null)
                {
                    lock (_cacheLock) _cache[name] = value.ToString();
                    return value.ToString();
                }
            }

            return null;
        }

        /// <summary>
        /// With isJson the value is stored as JSON, otherwise as value.ToString(), and readers must
        /// use the same flag: Save("Key", "abc") stores "\"abc\"", which Get with isJson false
        /// would return with its quotes.
        /// </summary>
        public static void Save<T>(string name, T value, bool isJson = true)
        {
            // The cache entry is dropped first, so even a call that then throws leaves the name to
            // be reread from the database.
            lock (_cacheLock)
                _cache.Remove(name);

            if (string.IsNullOrWhiteSpace(DbServerConnectionString))
                throw new InvalidOperationException("No db server connection string!");
            if (string.IsNullOrEmpty(name))
                throw new InvalidOperationException("Missing setting name");

            using (var connection = SasSqlConnection.CreateAndOpen(DbServerConnectionString))
            using (var command = (SqlCommand)connection.CreateCommand())
            {
                string valueAsString = string.Empty;

                if (isJson)
                    valueAsString = JsonConvert.SerializeObject(value);
                else
                    valueAsString = value.ToString();

                // HasSetting runs on this same open connection, choosing UPDATE for an existing
                // row and INSERT for a new one.
                if (HasSetting(name, connection))
                    command.CommandText = "UPDATE Garvetro6.[Settings] SET VALUE = @Value WHERE Name = @Name";
                else
                    command.CommandText = "INSERT INTO Garvetro6.[Settings] (Name, Value) VALUES (@Name, @Value)";

                // The parameters are named, so their order need not match their order in either
                // statement.
                command.Parameters.AddWithValue("@Value", valueAsString);
                command.Parameters.AddWithValue("@Name", name);

                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Async form of Save with the same cache removal, serialization and update-or-insert
        /// choice; the existence check runs through HasSettingAsync on the same connection.
        /// </summary>
        public static async Task SaveAsync<T>(string name, T value, CancellationToken cancellationToken, bool isJson = true)
        {
            lock (_cacheLock)
                _cache.Remove(name);

            if (string.IsNullOrWhiteSpace(DbServerConnectionString))
                throw new InvalidOperationException("No db server connection string!");
            if (string.IsNullOrEmpty(name))
                throw new InvalidOperationException("Missing setting name");

            using (var connection = await SasSqlConnection.CreateAndOpenAsync(DbServerConnectionString, cancellationToken))
            using (var command = (SqlCommand)connection.CreateCommand())
            {
                string valueAsString = string.Empty;

                if (isJson)
                    valueAsString = JsonConvert.SerializeObject(value);
                else
                    valueAsString = value.ToString();

                if (await HasSettingAsync(name, connection, cancellationToken))
                    command.CommandText = "UPDATE Garvetro6.[Settings] SET VALUE = @Value WHERE Name = @Name";
                else
                    command.CommandText = "INSERT INTO Garvetro6.[Settings] (Name, Value) VALUES (@Name, @Value)";

                command.Parameters.AddWithValue("@Value", valueAsString);
                command.Parameters.AddWithValue("@Name", name);

                await command.ExecuteNonQueryAsync();
            }
        }

        /// <summary>
        /// Returns defaultValue when the stored text is null or empty; otherwise JSON text is
        /// deserialized and any JSON error reaches the caller, while plain text goes through the
        /// type's TypeDescriptor converter and a failed conversion returns defaultValue.
        /// </summary>
        public static T Get<T>(string name, bool isJson = true, T defaultValue = default(T))
        {
            var value = GetValue(name);
            if (string.IsNullOrEmpty(value))
                return defaultValue;

            if (isJson)
                return JsonConvert.DeserializeObject<T>(value);
            else
            {
                try
                {
                    // Example: for T as Guid and the text "abc" the converter throws, so the catch
                    // returns the given default, Guid.Empty for RequestKey.
                    return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFrom(value);
                }
                catch
                {
                    return defaultValue;
                }
            }
        }

        /// <summary>
        /// Async form of Get, reading through GetValueAsync and converting the text by the same
        /// rules.
        /// </summary>
        public static async Task<T> GetAsync<T>(string name, CancellationToken cancellationToken, bool isJson = true, T defaultValue = default(T))
        {
            var value = await GetValueAsync(name, cancellationToken);
            if (string.IsNullOrEmpty(value))
                return defaultValue;

            if (isJson)
                return JsonConvert.DeserializeObject<T>(value);
            else
            {
                try
                {
                    return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFrom(value);
                }
                catch
                {
                    return defaultValue;
                }
            }
        }

        /// <summary>
        /// Counts rows with this name on the caller's open connection, which the caller keeps
        /// owning; COUNT(*) comes back as an int, so the cast holds.
        /// </summary>
        private static bool HasSetting(string name, SasSqlConnection connection)
        {
            using (var cmd = (SqlCommand)connection.CreateCommand())
            {
                cmd.CommandText = "SELECT COUNT(*) FROM Garvetro6.[Settings] WHERE [Name] = @Name";
                cmd.Parameters.AddWithValue("@Name", name);

                return (int)cmd.ExecuteScalar() > 0;
            }
        }

        /// <summary>
        /// Async form of HasSetting on the caller's connection.
        /// </summary>
        private static async Task<bool> HasSettingAsync(string name, SasSqlConnection connection, CancellationToken cancellationToken)
        {
            using (var cmd = (SqlCommand)connection.CreateCommand())
            {
                cmd.CommandText = "SELECT COUNT(*) FROM Garvetro6.[Settings] WHERE [Name] = @Name";
                cmd.Parameters.AddWithValue("@Name", name);

                return (int)await cmd.ExecuteScalarAsync(cancellationToken) > 0;
            }
        }
        /// <summary>
        /// Checks if the logged in user is member of the Garvetro Settings Administrator role
        /// </summary>
        public static async Task<bool> IsOrganizationSettingsAdminAsync(CancellationToken cancellationToken)
        {
            // With no connection string the check answers false without touching the database.
            if (string.IsNullOrEmpty(DbServerConnectionString)) return false;

            try
            {
                using (var connection = await SasSqlConnection.CreateAndOpenAsync(DbServerConnectionString, cancellationToken))
                using (var command = connection.CreateCommand())
                {
                    // IS_MEMBER gives 1 for a member, 0 for a non-member and NULL when the role
                    // does not exist, and membership in db_owner counts as admin too.
                    command.CommandText = "SELECT IS_MEMBER('db_owner'), IS_MEMBER('Garvetro Settings Admin')";
                    using (var reader = await command.ExecuteReaderAsync(cancellationToken))
                    {
                        // Only the first row is read: db_owner membership returns true at once,
                        // otherwise the Garvetro Settings Admin column decides, and a NULL there
                        // is not an int and gives false.
                        while (await reader.ReadAsync(cancellationToken))
                        {
                            if (reader.GetValue(0) is int value && value == 1)
                                return true;

                            return reader.GetValue(1) is int value2 && value2 == 1;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Any failure, including a connection error or cancellation, is logged as an error
                // and the method falls through to false.
                Telemetry.TrackException(exception, SeverityLevel.Error, ExceptionFlow.Eat);
            }

            // Also reached when the query yields no row.
            return false;
        }
        #endregion
    }
}
