/*
 * Validates a SQL Server connection string and keeps a normalized copy. When asked, it proves the
 * string works and hands it to the engine's settings and license manager. Both constructors lead
 * into the string-based Initialize, which sets Success and ErrorMessage. The connection helpers
 * and IsDbServerAdmin then depend on ConnectionString having been stored.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Threading;
using System.Threading.Tasks;
using ZenlaNia.ApplicationInsights;
using ZenlaNia.Garvetro.Licensing;
using ZenlaNia.Garvetro.Settings;
using ZenlaNia.Garvetro.Persistence;

namespace ZenlaNia.Garvetro
{
    public partial class SqlServerInfo
    {
        internal SqlServerInfo(GarvetroEngineSettings settings, bool checkConnection = true) => Initialize(settings, checkConnection);

        public SqlServerInfo(string connectionString, bool checkConnection = true) => Initialize(connectionString, checkConnection);

        public string ConnectionIdentifier { get; private set; }

        public string ConnectionString { get; private set; }

        internal string ErrorMessage { get; private set; }

        public bool Initializing { get; private set; }

        public DbServerLicense License { get; private set; }

        public DbServerLicenseType LicenseType { get; private set; }

        public bool Success { get; private set; }

        /// <summary>
        /// Returns a new open connection that the caller must dispose. Throws
        /// InvalidOperationException when Initialize returned before storing ConnectionString, for
        /// example on an empty or incomplete string.
        /// </summary>
        internal SasSqlConnection CreateAndOpenConnection()
        {
            if (string.IsNullOrEmpty(ConnectionString))
            {
                throw new InvalidOperationException("ConnectionString must not be null or empty");
            }

            return SasSqlConnection.CreateAndOpen(ConnectionString);
        }


        internal async Task<SasSqlConnection> CreateAndOpenConnectionAsync(CancellationToken cancellationToken)
        {
            if (string.IsNullOrEmpty(ConnectionString))
            {
                throw new InvalidOperationException("ConnectionString must not be null or empty");
            }

            return await SasSqlConnection.CreateAndOpenAsync(ConnectionString, cancellationToken);
        }

        internal void Initialize(GarvetroEngineSettings settings, bool checkConnection = true)
        {
            // Reads the string from the general engine settings, so settings and settings.General
            // must not be null.
            Initialize(settings.General.DbServerConnectionString, checkConnection);
        }

        /// <summary>
        /// Checks run in order, and the first failure sets ErrorMessage and returns with Success
        /// false: empty string, unparsable string, missing data source, missing initial catalog,
        /// then missing user when integrated security is off. ConnectionIdentifier and
        /// ConnectionString are stored before the live check, so they stay set even when that check
        /// fails.
        /// </summary>
        void Initialize(string connectionString, bool checkConnection = true)
        {
            // Reset first so that a repeated call that fails does not leave an earlier Success in
            // place.
            Success = false;
            if (string.IsNullOrEmpty(connectionString))
            {
                ErrorMessage = Resources.Strings.SqlServerInfo_IllegalConnectionString;
                return;
            }

            SqlCSBuilder cs;
            try
            {
                cs = new SqlCSBuilder(connectionString);
            }
            catch (Exception ex)
            {
                Telemetry.TrackException(ex, severityLevel: SeverityLevel.Error);
                ErrorMessage = Resources.Strings.SqlServerInfo_IllegalConnectionString;
                return;
            }
            if (string.IsNullOrEmpty(cs.DataSource))
            {
                ErrorMessage = Resources.Strings.SqlServerInfo_DataSourceMissing;
                return;
            }
            if (string.IsNullOrEmpty(cs.InitialCatalog))
            {
                ErrorMessage = Resources.Strings.SqlServerInfo_InitialCatalogMissing;
                return;
            }
            if (!cs.IntegratedSecurity && string.IsNullOrEmpty(cs.UserID))
            {
                ErrorMessage = Resources.Strings.SqlServerInfo_UserMissing;
                return;
            }
            // Clearing Schema keeps it out of both the identifier and the stored string, so two
            // strings that differ only in schema give the same values.
            cs.Schema = null;
            ConnectionIdentifier = cs.Identifier;
            ConnectionString = cs.ToString();

            if (checkConnection)
            {
                try
                {
                    // Global state changes only after CheckConnection passes. The string goes to
                    // DbServerSettings and the license manager, existing DbServer licenses are
                    // dropped, and license collection restarts for this server.
                    CheckConnection(ConnectionString);
                    DbServerSettings.DbServerConnectionString = ConnectionString;
                    GarvetroEngine.LicenseManager.DbServerConnectionString = ConnectionString;
                    GarvetroEngine.LicenseManager.Licenses.RemoveAllLicensesOfType<DbServerLicense>();
                    GarvetroEngine.LicenseManager.StartCollectingLicenses(LicenseCollectionType.DbServer);
                }
                catch (Exception ex)
                {
                    // An exception from the check or from any license step lands here; its message
                    // is folded into the localized error and Success stays false.
                    ErrorMessage = Resources.Strings.SqlServerInfo_ConnectionFailed.FormatString(ex.Message);
                    return;
                }
            }
            // Reached either after a passing live check or, with checkConnection false, after only
            // the string's shape was checked.
            Success = true;
        }

        /// <summary>
        /// Returns true if the user is a member of the Garvetro Project Creator role or of db_owner,
        /// checked in that order.
        /// </summary>
        public async Task<bool> IsDbServerAdmin(CancellationToken cancellationToken = default)
        {
            using var connection = await CreateAndOpenConnectionAsync(cancellationToken);
            using var command = connection.CreateCommand();
            command.CommandText = "SELECT IS_MEMBER('Garvetro Project Creator')";
            using (var reader = await command.ExecuteReaderAsync(cancellationToken))
            {
                while (await reader.ReadAsync(cancellationToken))
                {
                    // IS_MEMBER returns 1, 0 or NULL. The as int? cast turns NULL into null, which
                    // never equals 1, so only an explicit 1 counts.
                    if (reader.GetValue(0) as int? == 1)
                    {
                        return true;
                    }
                }
            }
            // The first reader was disposed by its using block, so the reused command has no open
            // reader when it runs again.
            command.CommandText = "SELECT IS_MEMBER('db_owner')";
            using (var reader = await command.ExecuteReaderAsync(cancellationToken))
            {
                while (await reader.ReadAsync(cancellationToken))
                {
                    if (reader.GetValue(0) as int? == 1)
                    {
                        return true;
                    }
                }
            }
            // Reached when neither role check returned 1, including when IS_MEMBER gave NULL.
            return false;

        }
    }
}
