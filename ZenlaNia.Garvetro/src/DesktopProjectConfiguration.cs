using ZenlaNia.ApplicationInsights;
using ZenlaNia.Azure;
using ZenlaNia.Net;
using System;
using System.ComponentModel;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;

namespace ZenlaNia.Garvetro
{
    /// <summary>
    /// Class that provides access information for the desktop applicatoin to different kind of project database types.
    /// </summary>
    public partial class DesktopProjectConfiguration
    {
        GarvetroEngine _engine;
        bool _isLoaded;
        int _multiUserInstance;
        Project _project;
        internal StaticIdFix _staticIdFix;

        DesktopProjectConfiguration()
        {
        }

        /// <summary>
        /// The Shell's synchronous form of <see cref="OpenAsync(GarvetroEngine, string)"/>: the local project file is
        /// examined before the constructor returns.
        /// </summary>
        public DesktopProjectConfiguration(GarvetroEngine engine, string filePath) : this(engine, ProjectType.DesktopSQLite, filePath)
        {
        }

        /// <summary>
        /// The Shell's synchronous form of <see cref="OpenAsync(GarvetroEngine, ProjectType, string)"/>.
        /// </summary>
        public DesktopProjectConfiguration(GarvetroEngine engine, ProjectType projectType, string connectionString)
        {
            // Run off the caller's synchronization context, so a UI thread waiting here cannot block the examination.
            Task.Run(() => InitializeAsync(this, engine, projectType, connectionString, false, CancellationToken.None)).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Provides upper level information of a cloud project. Set if <see cref="DesktopProjectConfiguration.ProjectType"/> is ProjectType.DesktopCloud.
        /// </summary>
        public CloudProjectInfo CloudProjectInfo
        {
            get;
            internal set;
        }

        /// <summary>
        /// Provides the unique connection identifier of the project type.
        /// </summary>
        public string ConnectionIdentifier
        {
            get
            {
                switch (ProjectType)
                {
                    case ProjectType.DesktopCloud:
                        return CloudProjectInfo.ConnectionIdentifier;
                    case ProjectType.DesktopSQLite:
                        return SQLiteProjectInfo.FilePath;
                    case ProjectType.DesktopSqlServer:
                        return SqlServerProjectInfo.ConnectionIdentifier;
                    default:
                        throw new ProjectTypeNotImplementedException();
                }
            }
        }

        /// <summary>
        /// Provides the connection string of the project type.
        /// </summary>
        public string ConnectionString
        {
            get
            {
                switch (ProjectType)
                {
                    case ProjectType.DesktopSQLite:
                        return SQLiteProjectInfo.FilePath;
                    case ProjectType.DesktopSqlServer:
                        return SqlServerProjectInfo.ConnectionString;
                    case ProjectType.DesktopCloud:
                        return CloudProjectInfo.ConnectionString;
                    default:
                        throw new ProjectTypeNotImplementedException();
                }
            }
        }

        /// <summary>
        /// Provides the engine of the current project if present.
        /// </summary>
        public GarvetroEngine Engine => Project != null ? Project.Engine : _engine;

        /// <summary>
        /// Returns a error message if present, otherwise an empty string.
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                switch (ProjectType)
                {
                    case ProjectType.DesktopSQLite:
                        // The order sets priority. An invalid Mac path is reported before a newer
                        // version, which is reported before any SQLite error code.
                        if (SQLiteProjectInfo.HasInvalidMacFilePath)
                            return Resources.Strings.InvalidProjectPath;
                        else if (SQLiteProjectInfo.IsNewerThanSupportedVersion == true)
                            return Resources.Strings.ProjectIsFromNewerVersion;
                        else
                            switch (SQLiteProjectInfo.SQLiteErrorCode)
                            {
                                case SQLiteErrorCode.Ok: 
                                    // With error code Ok and Success true, only a resolved
                                    // permission of None produces a message. Every other case
                                    // breaks out to the generic no-error text.
                                    if (SQLiteProjectInfo.Success)
                                    {
                                        if(Permissions.PermissionResolved == ProjectPermissionResolved.None)
                                            return Permissions.RestrictionMessage;                                        
                                    }
                                    else
                                        return SQLiteProjectInfo.ErrorMessage;                                    
                                    break;
                                case SQLiteErrorCode.NotADb:
                                    return Resources.Strings.CannotOpenGarvetroProjectFile;
                                default:
                                    return SQLiteExceptionUtility.GetExtendedMessage(SQLiteProjectInfo.SQLiteErrorCode);
                            }
                        break;
                    case ProjectType.DesktopSqlServer:
                        if (!String.IsNullOrEmpty(SqlServerProjectInfo.ErrorMessage))
                            return SqlServerProjectInfo.ErrorMessage;
                        break;
                    case ProjectType.DesktopCloud:
                        // A cloud project never falls through to the no-error text. An empty error
                        // message still yields the unknown cloud exception text.
                        if (String.IsNullOrEmpty(CloudProjectInfo.ErrorMessage))
                            return Resources.Strings.GarvetroCloudException_Unknown;
                        else
                            return CloudProjectInfo.ErrorMessage;
                    default:
                        throw new ZenlaNia.Garvetro.ProjectTypeNotImplementedException();
                }
                return Resources.Strings.ProjectInfo_NoErrorMessage;
            }
        }

        /// <summary>
        /// Provides a boolean value wether a project is loaded or not.
        /// </summary>
        public bool IsLoaded
        {
            get
            {
                // A disposed project reports not loaded even if _isLoaded is still true, so
                // callers need not reset the flag on disposal.
                if (Project != null && Project.IsDisposed) return false;
                return _isLoaded;
            }
            internal set => _isLoaded = value;
        }

        /// <summary>
        /// Get or sets wether a project configuration is temporary or not.
        /// Mostly used to delete cached files on <see cref="RemoveTemporaryFiles"/>.
        /// </summary>
        public bool IsTemporary
        {
            get;
            internal set;
        }
        public DateTime LastMultiUserCheck
        {
            get;
            internal set;
        }

        /// <summary>
        /// Get the type of project licensing.
        /// </summary>
        public ProjectLicensingType LicensingType
        {
            get;
            internal set;
        }


        /// <summary>
        /// Gets or sets an instance of multi user, 0 no multi user.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int MultiUserInstance
        {
            get => _multiUserInstance;
            set => _multiUserInstance = value;
        }


        /// <summary>
        /// Provides access information about the database.
        /// </summary>
        public ProjectPermissionInfo Permissions
        {
            get;
            internal set;
        }

        /// <summary>
        /// Provides a project configured by the project configuration.
        /// </summary>
        public Project Project
        {
            get => _project;
            internal set
            {
                // Once the configuration was created with an engine, a project from another engine
                // is rejected. Null is always accepted, so a project can be detached.
                if (value != null && _engine != null && value.Engine != _engine)
                    throw new InvalidOperationException("The DesktopProjectConfiguration's engine is different from the project's engine.");
                _project = value;
            }
        }

        /// <summary>
        /// Gets the project type. The type is depended on the PathToProject.
        /// A connection string is a file path to a SQLite file.
        /// Otherwise it should be a valid SQL Server connection string.
        /// </summary>
        /// <remarks>
        /// In case the project was deserialized by Breeze, the project type is not set.
        /// In this case the project type will try to get the project type based on the connectionstring.
        /// if the project configuration is null it will still throw an exception.
        /// </remarks>
        /// <exception cref="ProjectTypeNotImplementedException">If the type is not supported.</exception>
        public ProjectType ProjectType
        {
            get
            {
                // Breeze does not serializes the project type.
                // In this case the project type will try to get the project type based on the available project info.
                if (Project is null)
                {
                    if (SQLiteProjectInfo != null)
                        return ProjectType.DesktopSQLite;
                    else if (SqlServerProjectInfo != null)
                        return ProjectType.DesktopSqlServer;
                    else if (CloudProjectInfo != null)
                        return ProjectType.DesktopCloud;
                    else
                        throw new ProjectTypeNotImplementedException();
                }

                // With a project attached, the project's own type wins over whichever info objects
                // are present.
                return Project.ProjectType;
            }
        }

        /// <summary>
        /// Determines whether the current project is read-only or read-write.
        /// </summary>
        public ProjectRoleType ProjectRoleType
        {
            get;
            internal set;
        }

        /// <summary>
        /// Provides the upper level of a SQLite project. Set if <see cref="DesktopProjectConfiguration.ProjectType"/> is ProjectType.SQLite.
        /// </summary>
        public SQLiteProjectInfo SQLiteProjectInfo
        {
            get;
            internal set;
        }

        /// <summary>
        /// Provides the full text information of a SQLite project.
        /// </summary>
        public SQLiteFullTextInfo SQLiteFullTextInfo
        {
            get;
            internal set;
        }

        /// <summary>
        /// Provides the upper level of a SQL Server project. Set if <see cref="DesktopProjectConfiguration.ProjectType "/>is ProjectType.SqlServer.
        /// </summary>
        public SqlServerProjectInfo SqlServerProjectInfo
        {
            get;
            internal set;
        }

        /// <summary>
        /// Fixes issues with static ids in a project derived from template.
        /// </summary>
        internal StaticIdFix StaticIdFix => LazyInitializer.EnsureInitialized(ref _staticIdFix, () => new StaticIdFix(this));

        internal bool WasUtcWhenLoaded
        {
            get;
            set;
        }

        /// <summary>
        /// Single factory behind every OpenAsync overload, so the engine is the only state set
        /// before the project info. Exactly one of SQLiteProjectInfo, SqlServerProjectInfo or
        /// CloudProjectInfo gets assigned, and ProjectType later infers the type from whichever one
        /// is non-null.
        /// </summary>
        static Task<DesktopProjectConfiguration> InitializeAsync(GarvetroEngine engine, ProjectType projectType, string connectionString, bool ignoreLicense, CancellationToken cancellationToken)
            => InitializeAsync(new DesktopProjectConfiguration(), engine, projectType, connectionString, ignoreLicense, cancellationToken);

        static async Task<DesktopProjectConfiguration> InitializeAsync(DesktopProjectConfiguration configuration, GarvetroEngine engine, ProjectType projectType, string connectionString, bool ignoreLicense, CancellationToken cancellationToken)
        {
            if (engine == null)
                throw new ArgumentNullException(nameof(engine));

            // An empty string is rejected with the same ArgumentNullException as null. Callers
            // therefore cannot tell the two cases apart from the exception type.
            if (String.IsNullOrEmpty(connectionString))
                throw new ArgumentNullException(nameof(connectionString));


            configuration._engine = engine;
            // Permissions must exist before the project info is initialized. Its telemetry reads
            // ConnectionIdentifier, which in turn needs the matching info object to be set.
            configuration.Permissions = new ProjectPermissionInfo(configuration);
            // Set before initialization, so any licence evaluation run while the info loads
            // already sees the flag.
            configuration.Permissions.IgnoreLicense = ignoreLicense;
            
            switch (projectType)
            {
                case ProjectType.DesktopSQLite:
                    configuration.SQLiteProjectInfo = new SQLiteProjectInfo(configuration);
                    await configuration.SQLiteProjectInfo.InitializeAsync(connectionString, cancellationToken);                     
                    break;
                case ProjectType.DesktopSqlServer:
                    configuration.SqlServerProjectInfo = new SqlServerProjectInfo(configuration);
                    await configuration.SqlServerProjectInfo.InitializeAsync(connectionString, cancellationToken);
                    break;
                case ProjectType.DesktopCloud:
                    // Cloud projects are not initialized asynchronously here. Reachability is
                    // checked later in IsReadyToOpenAsync, so the cancellation token has no effect
                    // for this type.
                    configuration.CloudProjectInfo = new CloudProjectInfo(configuration, connectionString);
                    break;
                default:
                    throw new ProjectTypeNotImplementedException();
            }

            return configuration;
        }

        /// <summary>
        /// Provides an asynchronous method to evaluate whether a project connection is open and available.
        /// </summary>
        /// <returns>True if the connection is available. Otherwise False.</returns>
        /// <summary>The Shell's synchronous form of <see cref="IsReadyToOpenAsync"/>.</summary>
        public bool IsReadyToOpen => Task.Run(IsReadyToOpenAsync).GetAwaiter().GetResult();

        public async Task<bool> IsReadyToOpenAsync()
        {
            // Evaluate whether the project already set project property are reachable and not disposed.            
            if (Project != null && Project.IsDisposed)
                return false;

            switch (ProjectType)
            {
                case ProjectType.DesktopSQLite:                    
                    // A SQLite project is ready only when loading succeeded, some permission was
                    // granted, and no conversion step is pending. Each version check compares with
                    // false, so a null result also blocks opening.
                    return SQLiteProjectInfo.Success &&
                           !SQLiteProjectInfo.HasInvalidMacFilePath &&
                           Permissions.PermissionResolved != ProjectPermissionResolved.None &&
                           SQLiteProjectInfo.IsNewerThanSupportedVersion == false &&
                           SQLiteProjectInfo.NeedsConversionToLastC3Version == false &&
                           SQLiteProjectInfo.NeedsConversionFromC3ToC5 == false &&
                           SQLiteProjectInfo.NeedsConversionFromC4ToC5 == false &&
                           SQLiteProjectInfo.NeedsConversionFromC5ToC6 == false &&
                           SQLiteProjectInfo.NeedsConversionToCurrentC6Version == false;
                case ProjectType.DesktopSqlServer:
                    return SqlServerProjectInfo.Success;
                case ProjectType.DesktopCloud:
                    try
                    {
                        // Online, readiness depends on the project's minimum client version.
                        // Offline, only a local cache lets the project open.
                        if (NetworkInformation.IsNetworkAvailable)
                        {
                            return await CloudProjectInfo.CheckProjectMinClientVersion();                            
                        }
                        else
                            return CloudProjectInfo.CheckCacheAvailable();
                    }
                    catch (NotConnectedToCloudException)
                    {                      
                        return CloudProjectInfo.CheckCacheAvailable();                        
                    }
                    catch (Exception ex)
                    {
                        // Any other failure is logged and reported as not ready instead of being
                        // thrown to the caller.
                        Telemetry.TrackException(ex, SeverityLevel.Error);
                        return false;
                    }
                default:
                    throw new ProjectTypeNotImplementedException();
            }
        }
    
        /// <summary>
        /// Opens a SQLite project and returns the project as <see cref="DesktopProjectConfiguration"/> through a asynchronous method.
        /// </summary>
        /// <param name="engine">Engine component of the application.</param>
        /// <param name="filePath">File path to the project file.</param>
        /// <exception cref="ArgumentNullException"/>
        public static Task<DesktopProjectConfiguration> OpenAsync(GarvetroEngine engine, string filePath) => InitializeAsync(engine, ProjectType.DesktopSQLite, filePath, false, CancellationToken.None);

        /// <summary>
        /// Opens a SQLite project and returns the project as <see cref="DesktopProjectConfiguration"/> through a asynchronous method.
        /// </summary>
        /// <param name="engine">Engine component of the application.</param>
        /// <param name="filePath">File path to the project file.</param>
        /// <param name="cancellationToken">Token to cancel the opening process.</param>
        /// <exception cref="ArgumentNullException"/>
        /// <exception cref="OperationCanceledException"/>
        /// <exception cref="TaskCanceledException"/>
        public static Task<DesktopProjectConfiguration> OpenAsync(GarvetroEngine engine, string filePath, CancellationToken cancellationToken) => InitializeAsync(engine, ProjectType.DesktopSQLite, filePath, false, cancellationToken);

        /// <summary>
        /// Opens a project and returns the project as <see cref="DesktopProjectConfiguration"/> through a asynchronous method.
        /// </summary>
        /// <param name="engine">Engine component of the application.</param>
        /// <param name="projectType">Project type of the project.</param>
        /// <param name="connectionString">Valid connection string depending on the project type.</param>
        /// <exception cref="ArgumentNullException"/>
        public static Task<DesktopProjectConfiguration> OpenAsync(GarvetroEngine engine, ProjectType projectType, string connectionString) => InitializeAsync(engine, projectType, connectionString, false, CancellationToken.None);

        /// <summary>
        /// Opens a SQL project and returns the project as <see cref="DesktopProjectConfiguration"/> through a asynchronous method.
        /// </summary>
        /// <param name="engine">Engine component of the application.</param>
        /// <param name="projectType">Project type of the project.</param>
        /// <param name="connectionString">Valid connection string depending on the project type.</param>
        /// <param name="cancellationToken">Token to cancel the opening process.</param>
        /// <exception cref="ArgumentNullException"/>
        /// <exception cref="OperationCanceledException"/>
        /// <exception cref="TaskCanceledException"/>
        public static Task<DesktopProjectConfiguration> OpenAsync(GarvetroEngine engine, ProjectType projectType, string connectionString, CancellationToken cancellationToken) => InitializeAsync(engine, projectType, connectionString, false, cancellationToken);
     
        /// <summary>
        /// Opens a project and returns the project as <see cref="DesktopProjectConfiguration"/> through a asynchronous method.
        /// </summary>
        /// <param name="engine">Engine component of the application.</param>
        /// <param name="projectType">Project type of the project.</param>
        /// <param name="connectionString">Valid connection string depending on the project type.</param>
        /// <param name="ignoreLicense">Determines whether the licensing policy should be ignored or not.</param>
        /// <param name="cancellationToken">Token to cancel the opening process.</param>
        /// <exception cref="ArgumentNullException"/>
        /// <exception cref="OperationCanceledException"/>
        /// <exception cref="TaskCanceledException"/>
        public static Task<DesktopProjectConfiguration> OpenAsync(GarvetroEngine engine, ProjectType projectType, string connectionString, bool ignoreLicense, CancellationToken cancellationToken) => InitializeAsync(engine, projectType, connectionString, ignoreLicense, cancellationToken);

        /// <summary>
        /// Removes folders with temporary files for a project configuration.
        /// This method will remove all files from the temp folder.
        /// </summary>
        public void RemoveTemporaryFiles()
        {
            // Only temporary SQLite projects whose file still exists are cleaned up. Every other
            // case returns without touching the disk.
            if (IsTemporary == false)
                return;

            if (SQLiteProjectInfo == null)
                return;

            if (SQLiteProjectInfo.FileExists == false)
                return;

            // The whole folder containing the project file gets deleted, not just the file. A
            // temporary project therefore has to live in its own folder.
            var directoryInfo = new FileInfo(SQLiteProjectInfo.FilePath).Directory;
            if (directoryInfo == null)
                return;

            try
            {
                foreach (var fileInfo in directoryInfo.GetFiles())
                    fileInfo.Delete();

                foreach (var subDirectoryInfo in directoryInfo.GetDirectories())
                    subDirectoryInfo.Delete(true);

                // Contents go first, because DirectoryInfo.Delete without recursion fails on a
                // non-empty folder.
                directoryInfo.Delete();
            }
            catch (Exception ex)
            {
                Telemetry.TrackException(ex, SeverityLevel.Warning);
            }
        }

        public override string ToString() => $@"
                ConnectionString: {ConnectionString}\r\n
                ProjectType: {ProjectType}";
    }
}
