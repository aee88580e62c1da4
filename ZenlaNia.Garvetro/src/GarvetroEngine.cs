/*
 * Central engine object that owns a user's settings, open projects, citation style and transformer
 * managers, and the database server connection, plus process-wide state such as background tasks,
 * the licence manager, offline mode and the Ably client. Desktop and Word add-in engines come from
 * CreateDesktopEngineAsync, which assigns a GUID id, registers the engine for serialization and
 * then runs InitializeAsync; volatile engines come from CreateVolatileEngine and never load
 * settings from disk. Initialization loads settings before building the managers and, for Desktop,
 * hooks cloud callbacks for deleted projects and broadcast setting changes. Several members are
 * created lazily on first read, and the static fields are shared by every engine in the process.
 * Dispose unregisters the engine and, when called directly, disposes projects, the citation style
 * manager and settings.
 */
using Newtonsoft.Json;
using ZenlaNia.ApplicationInsights;
using ZenlaNia.Azure.Shared;
using ZenlaNia.Garvetro.Citations;
using ZenlaNia.Garvetro.DataExchange;
using ZenlaNia.Garvetro.Licensing;
using ZenlaNia.Garvetro.Settings;
using ZenlaNia.Garvetro.Shared.Connect;
using ZenlaNia.Garvetro.Shared.Connect.SignalR;
using ZenlaNia.Resources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Principal;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;

namespace ZenlaNia.Garvetro
{
    public sealed class GarvetroEngine : IDisposable, ISerializable
    {
        static PDFNetLoader loader = PDFNetLoader.Instance();
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static readonly System.Version DBVersion = new System.Version(6, 0, 3);
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static readonly int SQLiteServiceRelease = 2;
        public static readonly int SqlServerServiceRelease = 0;

        /// <summary>
        /// Guards the one-time third-party licence setup in D214981FAE84AF489AA7BF3DC17F500.
        /// </summary>
        static object lockObj = new object();
        /// <summary>
        /// Shared by every engine; created on first read of BackgroundTasks.
        /// </summary>
        static BackgroundTaskCollection _backgroundTasks = null;
        ZenlaNia.Garvetro.Citations.DesktopCitationStyleManager _citationStyleManager = null;
        string _id = null;
        /// <summary>
        /// Static cache filled by FindInstalledCultures; the Word add-in path reset sets it back to
        /// null so the next read scans again.
        /// </summary>
        static List<System.Globalization.CultureInfo> _installedUICultures = null;
        /// <summary>
        /// One client for the whole process, closed and reopened by the offline-mode switches.
        /// </summary>
        static AblyClient _ablyClient = new AblyClient();
        internal static bool AllowMultipleSaveProjectBackgroundTask { get; set; } = false;
        static ZenlaNia.Garvetro.Licensing.LicenseManager _licenseManager = null;
        ProjectCollection _projects = null;
        ZenlaNia.Garvetro.Settings.GarvetroEngineSettings _settings = null;
        /// <summary>
        /// Null until set through SetSqlServerInfo, which may replace the given value with one
        /// built from the admin connection string.
        /// </summary>
        internal SqlServerInfo _sqlServerInfo = null;
        ZenlaNia.Garvetro.DataExchange.DesktopTransformerManager _transformerManager = null;
        public IPrincipal User;
        static bool _thirdPartyLicensesSet = false;
        public event SettingsEventHandler SettingsChanged = null;
        /// <summary>
        /// Returns before logging when nobody has subscribed; otherwise the event is raised inside
        /// the delegate handed to Environment.SendEvent rather than directly from here.
        /// </summary>
        internal void OnSettingsChanged(object sender, string name)
        {
            if (SettingsChanged == null)
                return;

            Telemetry.TrackTrace("GarvetroEngine OnSettingsChanged", SeverityLevel.Verbose, ("sender", sender), ("name", name));

            Environment.SendEvent((d) => { SettingsChanged(sender, new SettingsEventArgs(name)); return; });
        }

        public event EventHandler<string> CloudProjectDeleted;
        /// <summary>
        /// Subscribers are told first and still find the key in KnownProjects; it is removed only
        /// after they return.
        /// </summary>
        void OnCloudProjectDeleted(string projectKey)
        {
            CloudProjectDeleted?.Invoke(this, projectKey);

            this.Settings.General.KnownProjects.Remove(projectKey);
        }

        /// <summary>
        /// A Key containing underscores has the form name_guid_rest: the text between the first two
        /// underscores is the GUID and the part before the first is the setting name, so
        /// "Abc_123_x" gives setting "Abc" and applies only GUID "123". Otherwise Value is a JSON
        /// list of strings applied to the setting named by Key. A setting name that GetSetting does
        /// not know is skipped through the null-conditional call.
        /// </summary>
        void OnCloudSettingsChanged(IDictionary<string, string> properties)
        {
            // A missing "Key" or "Value" entry, a key with only one underscore (the second IndexOf
            // returns -1 and Substring throws) or bad JSON all end here and are logged as
            // warnings, then swallowed.
            try
            {
                var key = properties["Key"];
                if (key.Contains("_"))
                {
                    var guid = key.Substring(key.IndexOf("_") + 1);
                    guid = guid.Substring(0, guid.IndexOf("_"));
                    key = key.Substring(0, key.IndexOf("_"));
                    var setting = Settings.GetSetting(key);

                    setting?.ApplyBroadcastChanges(new List<string>() { guid });
                    return;
                }

                var changes = JsonConvert.DeserializeObject<List<string>>(properties["Value"]);
                var settings = Settings.GetSetting(key);

                settings?.ApplyBroadcastChanges(changes);
            }
            catch (Exception e)
            {
                Telemetry.TrackException(e, SeverityLevel.Warning, ExceptionFlow.Eat, ("Description", properties.ToString("\r\n")));
            }
        }

        /// <summary>
        /// Private: the factory methods are the only callers, and they assign the id and register
        /// the engine.
        /// </summary>
        private GarvetroEngine()
        {
        }

        /// <summary>
        /// Finalizer path: unregisters the engine but leaves projects, managers and settings alone.
        /// </summary>
        ~GarvetroEngine()
        {
            Dispose(false);
        }

        public static AblyClient AblyClient => _ablyClient;

        /// <summary>
        /// True when the admin setting allows it; otherwise read from the user's registry key, with
        /// a missing key or value meaning false.
        /// </summary>
        public static bool AllowCloudProjectFileLinks
        {
            get
            {
                if (AdminSettings.AllowCloudProjectFileLinks)
                {
                    return true;
                }

                using (var key = Registry.CurrentUser.OpenSubKey(@"Software\ZenlaNia Software\Garvetro 6"))
                {
                    if (key is null)
                    {
                        return false;
                    }

                    var value = key.GetValue("AllowCloudProjectFileLinks");

                    // SetValue stores a bool as its string form, which Convert.ToBoolean parses
                    // back.
                    return value != null && Convert.ToBoolean(value);
                }
            }
            // Writes only the user registry value; while AdminSettings.AllowCloudProjectFileLinks
            // is true the getter returns true whatever is stored here.
            set
            {
                using (var key = Registry.CurrentUser.CreateSubKey(@"Software\ZenlaNia Software\Garvetro 6"))
                {
                    key.SetValue("AllowCloudProjectFileLinks", value);
                }
            }
        }

        public static BackgroundTaskCollection BackgroundTasks => LazyInitializer.EnsureInitialized(ref _backgroundTasks, () => new BackgroundTaskCollection());

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static bool AdditionalHotKeys { get; set; }

        /// <summary>
        /// Created on first read when InitializeAsync has not built one, for example on volatile
        /// engines, which never run InitializeAsync.
        /// </summary>
        public ZenlaNia.Garvetro.Citations.DesktopCitationStyleManager CitationStyleManager
        {
            get
            {
                if (_citationStyleManager == null)
                    _citationStyleManager = new ZenlaNia.Garvetro.Citations.DesktopCitationStyleManager(this);
                return _citationStyleManager;
            }
        }

        public GarvetroDesktopEngineConfiguration DesktopEngineConfiguration { get; private set; }
        /// <summary>The name under which the Shell asks for <see cref="DesktopEngineConfiguration"/>.</summary>
        public GarvetroDesktopEngineConfiguration EngineInfo => DesktopEngineConfiguration;
        public GarvetroEngineType EngineType { get; internal set; }

        /// <summary>
        /// Reads the field directly, so unlike the SqlServerInfo getter it does not wait while the
        /// info is still initializing.
        /// </summary>
        public bool HasDbServerConfiguration
        {
            get
            {
                return _sqlServerInfo != null;
            }
        }

        public string Id
        {
            get { return _id; }
        }
        /// <summary>
        /// Scans the program folder once and caches the result for all engines; the collection
        /// always starts with English.
        /// </summary>
        public static ReadOnlyCollection<CultureInfo> InstalledUICultures
        {
            get
            {
                if (_installedUICultures == null)
                    FindInstalledCultures();
                return _installedUICultures.AsReadOnly();
            }
        }

        public bool IsDisposed { get; private set; }

        public static bool IsOfflineModeActive { get; internal set; }

        public static ZenlaNia.Garvetro.Licensing.LicenseManager LicenseManager => LazyInitializer.EnsureInitialized(ref _licenseManager, () => new ZenlaNia.Garvetro.Licensing.LicenseManager());

        public ProjectCollection Projects
        {
            get
            {
                if (_projects == null)
                    _projects = new ProjectCollection(this);
                return _projects;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static bool SasInternal { get; set; }

        public ZenlaNia.Garvetro.Settings.GarvetroEngineSettings Settings
        {
            get
            {
                return LazyInitializer.EnsureInitialized(ref _settings, () => new Settings.GarvetroEngineSettings(this));
            }
            // Replacing settings is allowed only for Volatile and Word add-in engines; any other
            // type, Desktop included, gets InvalidOperationException.
            set
            {
                switch (EngineType)
                {
                    case GarvetroEngineType.Volatile:
                    case GarvetroEngineType.WordAddIn:
                        _settings = value;
                        break;

                    default:
                        throw new InvalidOperationException($"Cannot set settings for {nameof(EngineType)}.{EngineType}");
                }
            }
        }

        /// <summary>
        /// Blocks the calling thread, polling every 50 ms, until the current info stops
        /// initializing; a null info is returned at once.
        /// </summary>
        public SqlServerInfo SqlServerInfo
        {
            get
            {
                if (_sqlServerInfo != null)
                {
                    while (_sqlServerInfo.Initializing)
                    {
                        Thread.Sleep(50);
                    }

                }
                return _sqlServerInfo;
            }
            set
            {
                SetSqlServerInfo(value, false);
            }
        }

        /// <summary>
        /// When fromSettings is true the value is not written back to Settings, the open-project
        /// check is skipped, and a non-empty admin connection string can override the value.
        /// </summary>
        internal void SetSqlServerInfo(SqlServerInfo value, bool fromSettings)
        {
            if (EngineType != GarvetroEngineType.Desktop) throw new InvalidOperationException("SqlServerInfo can only be set for Desktop Engines");

            // A connection string equal to the current one, ignoring case, changes nothing.
            if (_sqlServerInfo != null && value != null && value.ConnectionString != null && value.ConnectionString.Equals(_sqlServerInfo.ConnectionString, StringComparison.OrdinalIgnoreCase)) return;

            // Switching away from a connection that succeeded is refused while any project is
            // open.
            if (_sqlServerInfo != null && _sqlServerInfo.Success && value != null && !fromSettings && Projects.Any())
                throw new NotAllProjectsClosedException(Strings.YouNeedToCloseAllProjectsToChangeConnectionString);

            // Stored before the admin override check, so this value stays in place when the
            // override names the same server or cannot be parsed.
            _sqlServerInfo = value;

            SqlCSBuilder overriddenConnection = null;

            // An admin connection string that fails to parse is logged and ignored, which leads to
            // the plain path below.
            if (fromSettings && !string.IsNullOrEmpty(AdminSettings.DbServerConnectionString))
            {
                try
                {
                    overriddenConnection = new SqlCSBuilder(AdminSettings.DbServerConnectionString);
                    // Schema is cleared on both builders so the identifiers are compared without
                    // it.
                    overriddenConnection.Schema = null;
                }
                catch (Exception e)
                {
                    Telemetry.TrackException(e, SeverityLevel.Warning, ExceptionFlow.Eat);
                }
            }

            if (overriddenConnection != null)
            {
                if (value != null)
                {
                    var newConnection = new SqlCSBuilder(value.ConnectionString);

                    newConnection.Schema = null;

                    // The admin string wins only when it names a different identifier; the same
                    // identifier with another schema keeps value.
                    if (!overriddenConnection.Identifier.Equals(newConnection.Identifier, StringComparison.OrdinalIgnoreCase))
                    {
                        Telemetry.TrackTrace("Set DBServerConnection from AdminSettings");

                        Settings.General.DbServerConnectionString = AdminSettings.DbServerConnectionString;
                        _sqlServerInfo = new SqlServerInfo(AdminSettings.DbServerConnectionString, true);
                    }
                }
                else
                {
                    Telemetry.TrackTrace("Set DBServerConnection from AdminSettings");

                    Settings.General.DbServerConnectionString = AdminSettings.DbServerConnectionString;
                    _sqlServerInfo = new SqlServerInfo(AdminSettings.DbServerConnectionString, true);
                }

                // The override branch never writes value itself to Settings; only the admin string
                // is written, and only when it replaced value.
                return;
            }
            else
            {
                // Without an override only a caller-supplied value (fromSettings false) is
                // persisted, a null value clearing the stored string.
                if (value == null)
                {
                    if (!fromSettings)
                    {
                        Settings.General.DbServerConnectionString = null;
                    }
                }
                else
                {
                    if (!fromSettings)
                    {
                        Settings.General.DbServerConnectionString = value.ConnectionString;
                    }
                }
            }
        }

        /// <summary>The back office's lists (the OpenURL link resolvers).</summary>
        public BackOffice.WebServiceManager WebServiceManager { get; } = new BackOffice.WebServiceManager();

        /// <summary>The saved data exchanges (e.g. automatic .bib exports of TeX publications).</summary>
        public ZenlaNia.Garvetro.DataExchange.DataExchangePropertyCollection DataExchangeProperties { get; } = new ZenlaNia.Garvetro.DataExchange.DataExchangePropertyCollection();

        /// <summary>The program's installation (change, repair, removable drive).</summary>
        public GarvetroSetup GarvetroSetup { get; } = new GarvetroSetup();

        /// <summary>The back office's bookstores, from which the user picks favourites.</summary>
        public ZenlaNia.Garvetro.DataExchange.BookstoreManager BookstoreManager { get; } = new ZenlaNia.Garvetro.DataExchange.BookstoreManager();

        /// <summary>
        /// Built by InitializeAsync for Desktop engines only, otherwise null until set internally;
        /// the Word add-in path reset clears it.
        /// </summary>
        public ZenlaNia.Garvetro.DataExchange.DesktopTransformerManager TransformerManager
        {
            get
            {
                return _transformerManager;
            }
            internal set
            {
                _transformerManager = value;
            }
        }

        /// <summary>
        /// Idempotent; entering offline mode closes the shared Ably client for every engine in the
        /// process.
        /// </summary>
        public static void ActivateOfflineMode()
        {
            if (IsOfflineModeActive)
                return;

            IsOfflineModeActive = true;
            AblyClient.Close();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void AddOrUpdatePathSet(string applicationFolderPath, string userDataFolderPath)
        {
            DesktopEngineConfiguration.AddOrUpdatePathSet(applicationFolderPath, userDataFolderPath);
        }

        /// <summary>
        /// The engine is registered with the serialization helper before InitializeAsync and is
        /// returned only after settings have loaded and the managers exist.
        /// </summary>
        public static async Task<GarvetroEngine> CreateDesktopEngineAsync(GarvetroDesktopEngineConfiguration desktopEngineConfiguration, CancellationToken cancellationToken)
        {
            var engine = new GarvetroEngine();
            engine._id = Guid.NewGuid().ToString();
            GarvetroEngineSerializationHelper.Register(engine);
            await engine.InitializeAsync(desktopEngineConfiguration, cancellationToken);
            return engine;
        }

        /// <summary>
        /// Creates a nonpersistent, volatile GarvetroEngine.
        /// </summary>
        /// <returns>A volatile GarvetroEngine</returns>
        public static GarvetroEngine CreateVolatileEngine()
        {
            return Create(GarvetroEngineType.Volatile);
        }

        /// <summary>
        /// Only Volatile is supported here; any other type throws NotImplementedException.
        /// </summary>
        static GarvetroEngine Create(GarvetroEngineType engineType, IPrincipal pricipal = null)
        {
            var engine = new GarvetroEngine();
            engine._id = Guid.NewGuid().ToString();
            engine.User = pricipal;
            GarvetroEngineSerializationHelper.Register(engine);
            switch (engineType)
            {
                case GarvetroEngineType.Volatile:
                    engine.EngineType = engineType;
                    break;

                default:
                    throw new NotImplementedException(String.Format("Cannot create a GarvetroEngine of type {0}.", engineType));
            }
            return engine;
        }

        /// <summary>
        /// Reconnects the shared client only when offline mode was active.
        /// </summary>
        public static void DeactivateOfflineMode()
        {
            if (!IsOfflineModeActive)
                return;

            IsOfflineModeActive = false;
            AblyClient.Connect();
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// IsDisposed is set first, so a second Dispose, or the finalizer running after Dispose,
        /// returns at once.
        /// </summary>
        void Dispose(bool disposing)
        {
            if (IsDisposed)
                return;
            IsDisposed = true;
            GarvetroEngineSerializationHelper.Unregister(this);

            if (disposing)
            {
                // Disposes a ToList snapshot rather than iterating Projects itself.
                foreach (var project in Projects.ToList())
                {
                    project.Dispose();
                }

                if (_citationStyleManager != null)
                {
                    _citationStyleManager.Dispose();
                }

                if (this.Settings != null)
                {
                    this.Settings.Dispose();
                }
            }
        }

        /// <summary>
        /// Registers English unconditionally, then adds each subfolder next to the engine assembly
        /// whose name looks like a culture and that contains ZenlaNia.Resources.resources.dll;
        /// names that CultureInfo rejects are logged and skipped.
        /// </summary>
        static void FindInstalledCultures()
        {
            _installedUICultures = new List<System.Globalization.CultureInfo>();
            _installedUICultures.Add(CultureInfo.GetCultureInfo("en"));
            var currentDir = new FileInfo(Assembly.GetExecutingAssembly().Location).Directory;
            var dirs = currentDir.GetDirectories();
            // Two lowercase letters, optionally after a prefix such as "Ab-" and before a region
            // of two or three capitals: "de" and "de-CH" match, "bin" does not.
            var re = new Regex(@"^([A-Z][a-z]-)?[a-z]{2}(-[A-Z]{2,3})?$", RegexOptions.CultureInvariant);
            foreach (var dir in dirs)
            {
                if (re.IsMatch(dir.Name))
                {
                    if (Path2.GetFilesSafe(dir, "ZenlaNia.Resources.resources.dll", SearchOption.TopDirectoryOnly).Length > 0)
                    {
                        try
                        {
                            var culture = CultureInfo.GetCultureInfo(dir.Name);
                            _installedUICultures.Add(culture);
                        }
                        catch (Exception ex)
                        {
                            Telemetry.TrackException(ex, SeverityLevel.Error, ExceptionFlow.Eat);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The configuration and the engine are linked both ways before anything else. Settings are
        /// loaded first for Desktop and Word add-in engines, using the initial settings path only
        /// when UseInitialSettings is set, and the managers are created afterwards.
        /// </summary>
        async Task InitializeAsync(GarvetroDesktopEngineConfiguration desktopEngineConfiguration, CancellationToken cancellationToken)
        {
            // ReSharper disable once NotAccessedVariable
            Task signalRConnectTask = null;

            if (desktopEngineConfiguration == null)
            {
                throw new ArgumentNullException("desktopEngineInfo");
            }

            if (desktopEngineConfiguration.UserDataFolderState != UserDataFolderState.OK)
            {
                throw new InvalidOperationException("desktopEngineInfo.UserDataFolderState is not OK. Check desktopEngineInfo.UserDataFolderState first.");
            }

            desktopEngineConfiguration.Engine = this;
            DesktopEngineConfiguration = desktopEngineConfiguration;
            EngineType = desktopEngineConfiguration.EngineType;

            switch (EngineType)
            {
                case GarvetroEngineType.Desktop:
                case GarvetroEngineType.WordAddIn:
                    _settings = new Settings.GarvetroEngineSettings(this, desktopEngineConfiguration.UseInitialSettings ? desktopEngineConfiguration.InitialSettingsPath : null, null);
                    await _settings.LoadAsync(cancellationToken);
                    break;
            }

            switch (EngineType)
            {
                case GarvetroEngineType.Desktop:
                    _citationStyleManager = new Citations.DesktopCitationStyleManager(this);
                    _transformerManager = new DataExchange.DesktopTransformerManager(this);

                    // A static field, so PersonTextParser uses the Desktop engine that was
                    // initialized last.
                    PersonTextParser.GarvetroEngine = this;

                    LicenseManager.StartCollectingLicenses(LicenseCollectionType.Batch);

                    // A deleted cloud project is dropped from KnownProjects, and a broadcast
                    // setting change is applied by OnCloudSettingsChanged.
                    GenericSignalRCallbackFactory.Register<string>("ProjectDeleted", OnCloudProjectDeleted);
                    GenericSignalRCallbackFactory.Register<IDictionary<string, string>>("BroadcastSettingChange", OnCloudSettingsChanged, (o) => { return o == null; });
                    break;

                // The Word add-in gets only a citation style manager; its transformer manager
                // stays null.
                case GarvetroEngineType.WordAddIn:
                    _citationStyleManager = new DesktopCitationStyleManager(this);
                    break;
            }

            if (signalRConnectTask != null)
            {
                await signalRConnectTask;
            }
        }

        /// <summary>
        /// Allowed only for Word add-in engines. Points the active path set at the new folder, then
        /// replaces and reloads settings through the Settings setter, rebuilds the citation style
        /// manager, and clears the static culture cache and the transformer manager.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public async Task ResetUserDataFolderPathForWordAddInAsync(string path, CancellationToken cancellationToken)
        {
            if (EngineType != GarvetroEngineType.WordAddIn)
                throw new InvalidOperationException("The UserDataFolderPath can only be reset in the context of the Word Add-in");
            DesktopEngineConfiguration._activePathSet.UserDataFolderFullPath = path;

            Settings = new Settings.GarvetroEngineSettings(this);

            await Settings.LoadAsync(cancellationToken);

            if (_citationStyleManager != null)
                _citationStyleManager.Dispose();
            _citationStyleManager = new Citations.DesktopCitationStyleManager(this);

            _installedUICultures = null;
            _transformerManager = null;
        }

        /// <summary>
        /// Runs its body at most once per process under lockObj: applies the Aspose.Words licence
        /// from an embedded resource, then calls ZenlaNia.Pdf.LicenseUtility. The flag is set
        /// before either call, so a later call returns even if this one threw.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void D214981FAE84AF489AA7BF3DC17F500()
        {
            lock (lockObj)
            {
                if (_thirdPartyLicensesSet)
                    return;
                _thirdPartyLicensesSet = true;
                var license = new Aspose.Words.License();
                license.SetLicense(Assembly.GetAssembly(typeof(GarvetroEngine)).GetManifestResourceStream("ZenlaNia.Garvetro.Resources.Aspose.Words.lic"));
                ZenlaNia.Pdf.LicenseUtility.D214981Fae84Af489Aa7Bf3Dc17F500();
            }
        }

        /// <summary>
        /// Writes only the id and sets the serialized type to GarvetroEngineSerializationHelper, so
        /// deserializing produces that helper type rather than a GarvetroEngine.
        /// </summary>
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            //context is currently ignored
            info.SetType(typeof(GarvetroEngineSerializationHelper));
            info.AddValue("_id", _id);
        }
    }
}
