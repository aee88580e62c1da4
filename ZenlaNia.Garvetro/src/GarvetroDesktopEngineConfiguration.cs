/*
 * Works out and records where the engine keeps its per-user data, settings and caches. Each
 * constructor ends in Initialize, which finds the startup settings XML and reads its list of
 * application-folder and user-data-folder pairs. It then picks the pair whose application folder
 * matches the folder of the executing assembly, or builds a first-start pair, and checks or
 * creates that user data folder, leaving the outcome in UserDataFolderState. GetFolderPath derives
 * named folders from the active pair, fixed system folders or a given project, and Save writes the
 * whole pair list back to the same file. UserDataFolder can only be reassigned before Engine is
 * set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Xml;

using ZenlaNia.ApplicationInsights;
using ZenlaNia.Garvetro.DataExchange;
using ZenlaNia.Garvetro.Settings;

namespace ZenlaNia.Garvetro
{
    /// <summary>
    /// Every constructor ends in Initialize, so the folder state is in place once construction
    /// returns; an exception while locating the startup settings folder propagates out of the
    /// constructor.
    /// </summary>
    public class GarvetroDesktopEngineConfiguration
    {
        #region Fields

        /// <summary>
        /// Leaf name shared by the settings cache paths (CitationStyles, Mappings) and the roaming
        /// UserSettings path.
        /// </summary>
        public static readonly string SettingsFolderName = "Settings";
        /// <summary>
        /// Cached on the first read of ProjectCacheFolder; being static, every instance shares the
        /// same value.
        /// </summary>
        private static string _projectCacheFolder;
        /// <summary>
        /// File name only; FindStartupSettings joins it to the chosen folder to form
        /// StartupSettingsFile.
        /// </summary>
        private static readonly string StartupSettingsFileName = "StartupSettings6.xml";
        /// <summary>
        /// Pair for the folder the executing assembly runs from; UserDataFolder reads and writes
        /// through it, so Initialize must set it before that property is used.
        /// </summary>
        internal StartupPathSet _activePathSet;
        /// <summary>
        /// Every pair read from the startup settings file plus any added at runtime; Save writes
        /// all of them back in list order.
        /// </summary>
        private List<StartupPathSet> _startupPathSets;
        /// <summary>
        /// User data folder supplied by a caller, by the initial settings file or by the
        /// UserDataFolder setter; when non-empty it takes precedence over the folder stored for the
        /// active pair.
        /// </summary>
        private string _overridingUserDataFolderPath;

        #endregion Fields

        internal static string ProjectCacheFolder
        {
            get
            {
                // Built lazily on first access from LocalApplicationData plus three fixed segments
                // ending in ProjectCache, then reused for the rest of the process.
                if (string.IsNullOrEmpty(_projectCacheFolder))
                {
                    _projectCacheFolder = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ZenlaNia Software", "Garvetro 6", "ProjectCache");
                }
                return _projectCacheFolder;
            }
        }

        #region Constructors

        /// <summary>
        /// Passes no override and no configuration code, so only GarvetroEngineType.Desktop gets
        /// through the checks of the constructor it chains to.
        /// </summary>
        public GarvetroDesktopEngineConfiguration(GarvetroEngineType engineType)
            : this(engineType, null, null)
        {
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public GarvetroDesktopEngineConfiguration(GarvetroEngineType engineType, string userDataFolderPath, string specialEngineConfigurationCode)
        {
            // Desktop passes straight through; WordAddIn is accepted only when the code matches
            // the expected string exactly (ordinal, case-sensitive); any other engine type throws
            // InvalidOperationException before any state is set.
            if (engineType != GarvetroEngineType.Desktop)
            {
                if (engineType == GarvetroEngineType.WordAddIn)
                {
                    if (!specialEngineConfigurationCode.Equals("GarvetroSpecialConfigurationWordAddIn", StringComparison.Ordinal))
                    {
                        throw new InvalidOperationException("GarvetroEngineType.WordAddIn is reserved for Garvetro internal calls.");
                    }
                }
                else
                {
                    throw new InvalidOperationException("GarvetroDesktopEngineConfiguration cannot be constructed with GarvetroEngineType.{0}".FormatString(engineType.ToString()));
                }
            }
            // Stored before Initialize, which uses it to choose a temporary parent folder for
            // WordAddIn and to decide the first-start check.
            EngineType = engineType;
            // Assigned before Initialize so the override wins over any folder stored in the
            // startup settings file.
            _overridingUserDataFolderPath = userDataFolderPath;
            Initialize();
        }

        /// <summary>
        /// This constructor can be used from external macros and applications.
        /// </summary>
        /// <param name="initialSettingsPath">The path to the file with the initial settings.</param>
        /// <param name="userDataFolderPath">The custom user data folder.</param>
        public GarvetroDesktopEngineConfiguration(string initialSettingsPath, string userDataFolderPath)
        {
            // No configuration code is checked on this path; the engine type is fixed to Desktop.
            EngineType = GarvetroEngineType.Desktop;
            // A missing or null initial settings path is ignored: InitialSettingsPath stays null
            // and Initialize skips reading it.
            if (File.Exists(initialSettingsPath))
            {
                InitialSettingsPath = initialSettingsPath;
            }
            _overridingUserDataFolderPath = userDataFolderPath;
            Initialize();
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Once this is non-null the UserDataFolder setter refuses changes, and
        /// SettingsCacheFolderPath may fall back to the engine's settings.
        /// </summary>
        public GarvetroEngine Engine { get; internal set; }

        internal GarvetroEngineType EngineType { get; private set; }

        /// <summary>
        /// Holds the message of the latest caught exception from initialization, folder creation or
        /// settings loading; it is not cleared on success.
        /// </summary>
        public string ErrorMessage { get; private set; }

        public string ExecutingAssemblyFolder { get; private set; }

        internal string InitialSettingsPath { get; private set; }

        /// <summary>
        /// Set by LoadStartupSettings when parsing throws; Initialize then rebuilds the active pair
        /// as on a first start.
        /// </summary>
        public bool IsDamagedStartupSettingsFile { get; private set; }

        /// <summary>
        /// True when no startup settings file exists, or when a non-WordAddIn engine finds only
        /// pairs whose application folder lies under the add-in path.
        /// </summary>
        public bool IsFirstStart { get; private set; }

        /// <summary>
        /// Not applied to the running instance; Save writes it as the user data folder of the
        /// active pair so it takes effect at the next start.
        /// </summary>
        public string NewUserDataFolderForNextDefaultInitialization { get; set; }

        public string SettingsCacheFolderPath
        {
            get
            {
                // The admin setting wins when it is present and parses as a SettingsCacheFolder
                // value; otherwise the engine's general settings decide, which requires Engine to
                // be set by then.
                if (string.IsNullOrEmpty(AdminSettings.SettingsCacheFolder) || !AdminSettings.SettingsCacheFolder.TryParseEnum(out SettingsCacheFolder folder))
                {
                    folder = Engine.Settings.General.SettingsCacheFolder;
                }

                // GarvetroUserData yields the user data folder itself; any other value yields a
                // fixed folder under LocalApplicationData, the same parent that holds ProjectCache
                // and MacroCache.
                return folder == SettingsCacheFolder.GarvetroUserData
                           ? UserDataFolder
                           : System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ZenlaNia Software", "Garvetro 6");
            }
        }

        /// <summary>
        /// Full path of the startup settings XML; both loading and Save use it, so
        /// FindStartupSettings must set it first.
        /// </summary>
        public string StartupSettingsFile { get; private set; }

        public string StartupSettingsFolder { get; private set; }

        public string UserDataFolder
        {
            // Null when Initialize found neither a stored pair nor an override for this
            // installation, in which case UserDataFolderState is UnknownInstallation.
            get => _activePathSet.UserDataFolderFullPath;
            set
            {
                // An empty string is rejected the same way as null, with ArgumentNullException.
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException(nameof(value));
                }

                // Once the engine exists the folder is fixed for this run; a change must go
                // through NewUserDataFolderForNextDefaultInitialization and Save.
                if (Engine != null)
                {
                    throw new InvalidOperationException("Cannot change the UserDataFolder after the Engine has been set. Use the \"NewUserDataFolderForNextDefaultInitialization\" property instead.");
                }

                if (!value.Equals(_overridingUserDataFolderPath, StringComparison.OrdinalIgnoreCase))
                {
                    _overridingUserDataFolderPath = value;
                }

                // Marking the pair as overriding lets CreateOrEvaluateUserDataFolder create a
                // missing folder instead of reporting UserDataFolderForInstallationNotFound, and
                // UserDataFolderState is recomputed for the new path.
                _activePathSet.UserDataFolderFullPath = value;
                _activePathSet.IsFirstStartDefaultFolder = false;
                _activePathSet.IsOverridingFolder = true;
                CreateOrEvaluateUserDataFolder();
            }
        }

        /// <summary>
        /// Result of the latest CreateOrEvaluateUserDataFolder call, or UnknownInstallation when
        /// Initialize knows no folder for this installation.
        /// </summary>
        public UserDataFolderState UserDataFolderState { get; private set; }

        internal bool UseInitialSettings { get; private set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Matches on application folder ignoring case; pairs with a null application folder never
        /// match. An existing pair only gets its user data folder replaced, a new pair is appended,
        /// and nothing reaches disk until Save.
        /// </summary>
        internal void AddOrUpdatePathSet(string applicationFolderPath, string userDataFolderPath)
        {
            var pathSet = _startupPathSets.Find(item => item.ApplicationFolderFullPath != null && item.ApplicationFolderFullPath.Equals(applicationFolderPath, StringComparison.OrdinalIgnoreCase));
            if (pathSet == null)
            {
                pathSet = new StartupPathSet { ApplicationFolderFullPath = applicationFolderPath, UserDataFolderFullPath = userDataFolderPath };
                _startupPathSets.Add(pathSet);
                return;
            }

            pathSet.UserDataFolderFullPath = userDataFolderPath;
        }

        /// <summary>
        /// Builds the active pair when no stored pair is usable and appends it to the list. An
        /// override is used as is; otherwise the parent is, in order: the drive root on a removable
        /// drive, the parent of Personal when that path starts with \\., a random temp folder for
        /// WordAddIn, else Personal.
        /// </summary>
        private void CreateFirstStartConfiguration()
        {
            Telemetry.TrackTrace("Entering CreatePathSetForNewConfiguration()", SeverityLevel.Verbose);

            string parentFolderPath;
            if (!string.IsNullOrEmpty(_overridingUserDataFolderPath))
            {
                // we already know the user data folder, so there is no need to create a new one!
                _activePathSet = new StartupPathSet
                {
                    ApplicationFolderFullPath = ExecutingAssemblyFolder,
                    UserDataFolderFullPath = _overridingUserDataFolderPath,
                    IsOverridingFolder = true
                };
            }
            else
            {
                var caseSensitiveExecutingAssemblyLocation = Assembly.GetExecutingAssembly().Location;
                // Example: an assembly at E:\Apps\x.dll on a drive that GetDriveType reports as
                // Removable gives parent E:\ and the default folder name directly beneath it.
                if (caseSensitiveExecutingAssemblyLocation.GetDriveType() == DriveType.Removable)
                {
                    Telemetry.TrackTrace("DriveType is removable.", SeverityLevel.Verbose);

                    // Get the root directory of the removable drive
                    parentFolderPath = System.IO.Path.GetPathRoot(caseSensitiveExecutingAssemblyLocation);
                    Telemetry.TrackTrace("Setting userDataParentFolder to driveInfo.RootDirectory.FullName", SeverityLevel.Verbose, ("userDataParentFolder", parentFolderPath));
                }
                else if (Environment.GetFolderPath(Environment.SpecialFolder.Personal).StartsWith(@"\\."))
                {
                    // we know it is the Parallels virtual folder from the Mac
                    Telemetry.TrackTrace("UserDataFolderInfo, Invalid Parallels network drive path", SeverityLevel.Verbose, (" System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments", Environment.GetFolderPath(Environment.SpecialFolder.Personal)));
                    parentFolderPath = Directory.GetParent(Environment.GetFolderPath(Environment.SpecialFolder.Personal)).FullName;
                    Telemetry.TrackTrace("Setting userDataParentFolder to the parent folder of MyDocuments which is", SeverityLevel.Verbose, ("userDataParentFolder", parentFolderPath));
                }
                else if (EngineType == GarvetroEngineType.WordAddIn)
                {
                    // Use temporary folder for Word AddIn to prevent shared folder between multiple users
                    // Due to same user share across multiple instances e.g. on Terminal Services server
                    parentFolderPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetRandomFileName());
                    // GetRandomFileName yields a new name on each call, so every first start of a
                    // WordAddIn engine gets its own folder.
                    Telemetry.TrackTrace("Setting userDataParentFolder to temporary folder (Word AddIn)", SeverityLevel.Verbose, ("userDataParentFolder", parentFolderPath));
                }
                else
                {
                    parentFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    Telemetry.TrackTrace("Setting userDataParentFolder to MyDocuments", SeverityLevel.Verbose, ("userDataParentFolder", parentFolderPath));
                }

                // The default folder is "Garvetro 6" under the chosen parent. It is marked so that a
                // missing folder gets created.
                _activePathSet = new StartupPathSet { ApplicationFolderFullPath = ExecutingAssemblyFolder, UserDataFolderFullPath = System.IO.Path.Combine(parentFolderPath, "Garvetro 6"), IsFirstStartDefaultFolder = true };
            }

            // Appended in both branches, so Save persists the new pair.
            _startupPathSets.Add(_activePathSet);
        }

        /// <summary>
        /// Sets UserDataFolderState for the active pair. A missing folder is created only for the
        /// first-start default or an override, and is otherwise reported as not found. An existing
        /// folder is rejected when its path starts with \\. or a test file cannot be created in it,
        /// and is OK otherwise.
        /// </summary>
        private void CreateOrEvaluateUserDataFolder()
        {
            if (!Directory.Exists(UserDataFolder))
            {
                if (_activePathSet.IsFirstStartDefaultFolder || _activePathSet.IsOverridingFolder)
                {
                    try
                    {
                        Directory.CreateDirectory(UserDataFolder);
                        // A newly created folder is reported OK without the write test that
                        // existing folders go through.
                        UserDataFolderState = UserDataFolderState.OK;
                    }
                    catch (Exception ex)
                    {
                        Telemetry.TrackException(ex, SeverityLevel.Error, ExceptionFlow.FundamentalGarvetroApplicationFeature);
                        UserDataFolderState = UserDataFolderState.CannotCreateDefaultFolder;
                        // Creation failure is recorded, not thrown; callers see it through
                        // UserDataFolderState and ErrorMessage.
                        ErrorMessage = ex.Message;
                    }
                }
                else
                {
                    UserDataFolderState = UserDataFolderState.UserDataFolderForInstallationNotFound;
                    return;
                }
            }
            else
            {
                if (UserDataFolder.StartsWith(@"\\."))
                {
                    UserDataFolderState = UserDataFolderState.IllegalUncPath;
                    return;
                }

                if (!new DirectoryInfo(UserDataFolder).TryCreateFile())
                {
                    UserDataFolderState = UserDataFolderState.ExistsButCannotWrite;
                    return;
                }

                UserDataFolderState = UserDataFolderState.OK;
            }
        }

        /// <summary>
        /// The path comes from GetFolderPath outside the try block, so a missing project for a
        /// project-bound folder still throws ArgumentNullException; an empty path, such as UserData
        /// while no folder is known, makes this a no-op.
        /// </summary>
        public void EnsureFolderExists(GarvetroFolder garvetroFolder, Project project = null)
        {
            var path = GetFolderPath(garvetroFolder, project);

            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            try
            {
                // Only a newly created folder goes through TryCreateFile with the folder attribute
                // flag; existing folders are left as they are.
                if (!Directory.Exists(path))
                {
                    var folder = new DirectoryInfo(path);
                    folder.Create();

                    folder.TryCreateFile(setGarvetroFolderAttribute: true);
                }
            }
            catch (Exception ex)
            {
                // Failures are logged as warnings and swallowed, so this method gives no sign of
                // whether the folder now exists.
                Telemetry.TrackException(ex, SeverityLevel.Warning, ExceptionFlow.None, (nameof(garvetroFolder), garvetroFolder), ("folderPath", path));
            }
        }

        /// <summary>
        /// On a removable drive the startup settings file sits next to the assembly, so it moves
        /// with the drive; otherwise it goes in a subfolder of roaming ApplicationData, which is
        /// created if needed.
        /// </summary>
        private void FindStartupSettings()
        {
            Telemetry.TrackTrace("Entering FindStartupSettingsFile()", SeverityLevel.Verbose);

            if (System.Reflection.Assembly.GetExecutingAssembly().Location.GetDriveType() == DriveType.Removable)
            {
                Telemetry.TrackTrace("DriveType is Removable.", SeverityLevel.Verbose);
                StartupSettingsFolder = ExecutingAssemblyFolder;
                Telemetry.TrackTrace("StartupSettingsFolder", SeverityLevel.Verbose, ("StartupSettingsFolder", StartupSettingsFolder));
            }
            else
            {
                Telemetry.TrackTrace("DriveType is default.", SeverityLevel.Verbose);
                var applicationData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                Telemetry.TrackTrace("applicationData is", SeverityLevel.Verbose, ("applicationData", applicationData));
                StartupSettingsFolder = System.IO.Path.Combine(applicationData, "ZenlaNia Software");

                Telemetry.TrackTrace("StartupSettingsFolder", SeverityLevel.Verbose, ("StartupSettingsFolder", StartupSettingsFolder));

                if (!Directory.Exists(StartupSettingsFolder))
                {
                    Telemetry.TrackTrace("Directory.Exists(StartupSettingsFolder) is false. Trying Directory.CreateDirectory(StartupSettingsFolder)", SeverityLevel.Verbose);
                    // A failure here propagates to Initialize, which records and rethrows it, so
                    // construction fails.
                    Directory.CreateDirectory(StartupSettingsFolder);
                    Telemetry.TrackTrace("Directory.CreateDirectory(StartupSettingsFolder) was successful", SeverityLevel.Verbose);
                }
            }

            StartupSettingsFile = System.IO.Path.Combine(StartupSettingsFolder, StartupSettingsFileName);
            Telemetry.TrackTrace("StartupSettingsFilePath is", SeverityLevel.Verbose, ("StartupSettingsFile", StartupSettingsFile));
        }

        /// <summary>
        /// Maps each GarvetroFolder value to a path without touching the disk. Attachments, Covers,
        /// ProjectCache, ProjectCacheRemoteAttachments, RestoreBackup and RecycleBin need a project
        /// and throw ArgumentNullException without one; an unknown value throws ArgumentException.
        /// </summary>
        public string GetFolderPath(GarvetroFolder garvetroFolder, Project project = null)
        {
            string path;
            switch (garvetroFolder)
            {
                case GarvetroFolder.Attachments:
                    if (project is null)
                    {
                        throw new ArgumentNullException(nameof(project), $"You must specify a project when requesting the {GarvetroFolder.Attachments} folder path");
                    }

                    // The project supplies its own attachments path; Covers and RecycleBin are
                    // built on top of it.
                    path = project.Addresses.AttachmentsFolderPath;
                    break;

                case GarvetroFolder.Archive:
                    // Example: with user data folder D:\Data this yields D:\Data\Archive; Backup,
                    // CustomCitationStyles, CustomHelp and Projects follow the same pattern.
                    path = System.IO.Path.Combine(UserDataFolder, "Archive");
                    break;

                case GarvetroFolder.Backup:
                    path = System.IO.Path.Combine(UserDataFolder, "Backup");
                    break;

                case GarvetroFolder.CitationStyles:
                    // Built on SettingsCacheFolderPath, so the result moves with the admin or
                    // engine setting, e.g. <cache folder>\Settings\CitationStyles.
                    path = System.IO.Path.Combine(SettingsCacheFolderPath, SettingsFolderName, "CitationStyles");
                    break;

                case GarvetroFolder.GarvetroUpdate:
                    // Under machine-wide CommonApplicationData, unlike the per-user folders around
                    // it.
                    path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ZenlaNia Software", "Garvetro 6", "Update");
                    break;

                case GarvetroFolder.Covers:
                    if (project is null)
                    {
                        throw new ArgumentNullException(nameof(project), $"You must specify a project when requesting the {GarvetroFolder.Covers} folder path");
                    }

                    path = System.IO.Path.Combine(GetFolderPath(GarvetroFolder.Attachments, project), "Covers");
                    break;

                case GarvetroFolder.CustomCitationStyles:
                    path = System.IO.Path.Combine(UserDataFolder, "Custom Citation Styles");
                    break;

                case GarvetroFolder.CustomHelp:
                    path = System.IO.Path.Combine(UserDataFolder, "Custom Help");
                    break;

                case GarvetroFolder.MacroCache:
                    path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ZenlaNia Software", "Garvetro 6", "MacroCache");
                    break;

                case GarvetroFolder.Mappings:
                    path = System.IO.Path.Combine(SettingsCacheFolderPath, SettingsFolderName, "Mappings");
                    break;

                case GarvetroFolder.ProjectCache:
                    if (project is null)
                    {
                        throw new ArgumentNullException(nameof(project), $"You must specify a project when requesting the {GarvetroFolder.ProjectCache} folder path");
                    }

                    // Example: a project whose CacheKey is k1 maps to <ProjectCacheFolder>\k1, and
                    // its remote attachments to <ProjectCacheFolder>\k1\Remote Attachments.
                    path = System.IO.Path.Combine(ProjectCacheFolder, project.CacheKey);
                    break;

                case GarvetroFolder.ProjectCacheRemoteAttachments:
                    {
                        if (project is null)
                        {
                            throw new ArgumentNullException(nameof(project), $"You must specify a project when requesting the {GarvetroFolder.ProjectCacheRemoteAttachments} folder path");
                        }

                        path = System.IO.Path.Combine(GetFolderPath(GarvetroFolder.ProjectCache, project), "Remote Attachments");
                        break;
                    }

                case GarvetroFolder.Projects:
                    path = System.IO.Path.Combine(UserDataFolder, "Projects");
                    break;

                case GarvetroFolder.Restore:
                    path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ZenlaNia Software", "Garvetro 6", "Temp");
                    break;

                case GarvetroFolder.RestoreBackup:
                    if (project is null)
                    {
                        throw new ArgumentNullException(nameof(project), $"You must specify a project when requesting the {GarvetroFolder.RestoreBackup} folder path");
                    }

                    // Uses the project's Key rather than its CacheKey, giving <user
                    // data>\Backup\Changemap\<Key>.
                    path = System.IO.Path.Combine(GetFolderPath(GarvetroFolder.Backup, null), "Changemap", project.Key);
                    break;

                case GarvetroFolder.Restore_Old:
                    path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ZenlaNia Software");
                    break;

                case GarvetroFolder.RecycleBin:
                    if (project is null)
                    {
                        throw new ArgumentNullException(nameof(project), $"You must specify a project when requesting the {GarvetroFolder.RecycleBin} folder path");
                    }

                    path = System.IO.Path.Combine(GetFolderPath(GarvetroFolder.Attachments, project), "RecycleBin");
                    break;

                case GarvetroFolder.UserData:
                    path = UserDataFolder;
                    break;

                case GarvetroFolder.UserCustomProofingTools:
                    // Resolved through nested calls, UserSettings, then ProofingTools, then
                    // Custom, so it ends in roaming ApplicationData
                    // ...\Settings\ProofingTools\Custom.
                    path = System.IO.Path.Combine(GetFolderPath(GarvetroFolder.UserProofingTools, null), "Custom");
                    break;

                case GarvetroFolder.UserProofingTools:
                    path = System.IO.Path.Combine(GetFolderPath(GarvetroFolder.UserSettings, null), "ProofingTools");
                    break;

                case GarvetroFolder.UserSettings:
                    path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ZenlaNia Software", "Garvetro 6", SettingsFolderName);
                    break;

                case GarvetroFolder.PreviewCache:
                    // Directly under the temp path, so it depends on no user data or settings
                    // folder.
                    path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "Cache", "Preview");
                    break;

                default:
                    throw new ArgumentException(@"Illegal enum value", "identifier");
            }

            return path;
        }

        /// <summary>
        /// Runs once per constructor call and fixes the active pair. The assembly folder is needed
        /// to match and create pairs, FindStartupSettings must set StartupSettingsFile before
        /// LoadStartupSettings reads it, and the user data folder is evaluated only after any
        /// override or initial settings value is applied.
        /// </summary>
        private void Initialize()
        {
            // LoadStartupSettings and CreateFirstStartConfiguration both append to this list.
            _startupPathSets = new List<StartupPathSet>();

            // Get the directory, where the Garvetro application executes - not always the PF folder
            var executingAssemblyLocation = Assembly.GetExecutingAssembly().Location;
            Telemetry.TrackTrace("ExecutingAssemblyLocation is", SeverityLevel.Verbose, (nameof(executingAssemblyLocation), executingAssemblyLocation));
            // The folder of the executing assembly is the key used to find this installation's
            // pair.
            ExecutingAssemblyFolder = System.IO.Path.GetDirectoryName(executingAssemblyLocation);
            Telemetry.TrackTrace("ExecutingAssemblyFolder is", SeverityLevel.Verbose, (nameof(ExecutingAssemblyFolder), ExecutingAssemblyFolder));

            Telemetry.TrackTrace("Entering InitializeDefaultConfiguration()", SeverityLevel.Verbose);
            try
            {
                FindStartupSettings();

                Telemetry.TrackTrace("FindStartupSettingsFile() executed successfully", SeverityLevel.Verbose);
                if (File.Exists(StartupSettingsFile))
                {
                    Telemetry.TrackTrace("StartupSettingsFile exists", SeverityLevel.Verbose);
                    Telemetry.TrackTrace("Calling new FileInfo(StartupSettingsFilePath).TryRead(true)", SeverityLevel.Verbose);
                    new FileInfo(StartupSettingsFile).TryRead(true);

                    LoadStartupSettings();

                    Telemetry.TrackTrace("LoadStartupSettings() executed successfully", SeverityLevel.Verbose);

                    // The Any check matters because All is true on an empty list. A non-WordAddIn
                    // engine whose file lists only add-in folders treats the run as a first start;
                    // example: one pair under the add-in path sets IsFirstStart, while a second
                    // pair elsewhere prevents it.
                    if (EngineType != GarvetroEngineType.WordAddIn && _startupPathSets.Any())
                    {
                        // We check if there is only one Entry in the StartupSettings that points to the Path of the Word AddIn
                        if (_startupPathSets.All(item => item != null && item.ApplicationFolderFullPath != null && item.ApplicationFolderFullPath.Contains(@"ADDINS\Garvetro Word AddIn", StringComparison.OrdinalIgnoreCase)))
                        {
                            IsFirstStart = true;
                        }
                    }
                }
                else
                {
                    Telemetry.TrackTrace("StartupSettingsFile could not be found. Setting IsFirstStart = true.", SeverityLevel.Verbose);
                    IsFirstStart = true;
                }
            }
            catch (Exception exception)
            {
                Telemetry.TrackException(exception, SeverityLevel.Error, ExceptionFlow.FundamentalGarvetroApplicationFeature);
                ErrorMessage = exception.Message;
                // Logged and rethrown, so a startup settings location that cannot be set up aborts
                // construction.
                throw;
            }

            // Case-insensitive match on the application folder; null when the file has no pair for
            // this folder.
            _activePathSet = _startupPathSets.Find(item => item.ApplicationFolderFullPath != null && item.ApplicationFolderFullPath.Equals(ExecutingAssemblyFolder, StringComparison.OrdinalIgnoreCase));

            // A first start or a damaged file discards any match and builds a new pair instead.
            if (IsFirstStart || IsDamagedStartupSettingsFile)
            {
                Telemetry.TrackTrace("No PathSet for ExecutingAssemblyFolder found. Creating PathSet for new startup path.", SeverityLevel.Verbose, ("ExecutingAssemblyFolder", ExecutingAssemblyFolder));
                CreateFirstStartConfiguration();
            }
            else if (_activePathSet == null)
            {
                // The settings file exists but does not know this installation, so a pair with
                // only the application folder is added; without an override its user data folder
                // stays empty, the state is UnknownInstallation and the folder check below is
                // skipped.
                _activePathSet = new StartupPathSet { ApplicationFolderFullPath = ExecutingAssemblyFolder };
                _startupPathSets.Add(_activePathSet);
                if (string.IsNullOrEmpty(_overridingUserDataFolderPath))
                {
                    UserDataFolderState = UserDataFolderState.UnknownInstallation;
                }
                else
                {
                    _activePathSet.UserDataFolderFullPath = _overridingUserDataFolderPath;
                    _activePathSet.IsOverridingFolder = true;
                }
            }
            else if (!string.IsNullOrEmpty(_overridingUserDataFolderPath))
            {
                // A stored pair exists, but the caller's override replaces its user data folder
                // for this run, and the overriding flag lets a missing folder be created.
                _activePathSet.UserDataFolderFullPath = _overridingUserDataFolderPath;
                _activePathSet.IsOverridingFolder = true;
            }

            Telemetry.TrackTrace("ActivePathSet.ApplicationFolderWithVariables", SeverityLevel.Verbose, ("ApplicationFolderWithVariables", _activePathSet.ApplicationFolderWithVariables));
            Telemetry.TrackTrace("ActivePathSet.ApplicationFolderFullPath", SeverityLevel.Verbose, ("ApplicationFolderFullPath", _activePathSet.ApplicationFolderFullPath));
            Telemetry.TrackTrace("ActivePathSet.UserDataFolderWithVariables", SeverityLevel.Verbose, ("UserDataFolderWithVariables", _activePathSet.UserDataFolderWithVariables));
            Telemetry.TrackTrace("ActivePathSet.UserDataFolderFullPath", SeverityLevel.Verbose, ("UserDataFolderFullPath", _activePathSet.UserDataFolderFullPath));

            // Skipped when no user data folder is known, which keeps UnknownInstallation as the
            // state.
            if (!string.IsNullOrEmpty(UserDataFolder))
            {
                // Initial settings apply only when there is no override, a file was given at
                // construction, and the engine settings file does not yet exist in the
                // UserSettings folder.
                if (string.IsNullOrEmpty(_overridingUserDataFolderPath)
                    && !string.IsNullOrEmpty(InitialSettingsPath)
                    && !File.Exists(System.IO.Path.Combine(GetFolderPath(GarvetroFolder.UserSettings), GarvetroEngineSettings.FileName)))
                {
                    try
                    {
                        using (var reader = XmlReader.Create(InitialSettingsPath))
                        {
                            // Only the first UserDataPath element is read; a missing or empty
                            // element leaves the current folder in place, but UseInitialSettings
                            // is still set.
                            if (reader.ReadToFollowing("UserDataPath"))
                            {
                                var userDataFolder = reader.ReadElementContentAsString();
                                if (!string.IsNullOrEmpty(userDataFolder))
                                {
                                    _overridingUserDataFolderPath = userDataFolder;
                                    _activePathSet.UserDataFolderWithVariables = userDataFolder;
                                    // The override flag lets CreateOrEvaluateUserDataFolder create
                                    // this folder if it is missing.
                                    _activePathSet.IsOverridingFolder = true;
                                }
                            }
                            UseInitialSettings = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        // A bad initial settings file is logged and does not stop initialization;
                        // UseInitialSettings stays false if reading failed before it was set.
                        Telemetry.TrackException(ex, SeverityLevel.Error, ExceptionFlow.FundamentalGarvetroApplicationFeature);
                        ErrorMessage = ex.Message;
                    }
                }

                // Sets UserDataFolderState for whatever folder the active pair now holds.
                CreateOrEvaluateUserDataFolder();
            }
        }

        /// <summary>
        /// Reads the startup settings XML into pairs. The root's version attribute, 0.0 when
        /// absent, decides whether paths are converted; each StartupPathSet element is read as
        /// ApplicationFolder followed by UserDataFolder. Any exception marks the file damaged
        /// instead of propagating, and pairs read before the error stay in the list.
        /// </summary>
        private void LoadStartupSettings()
        {
            Telemetry.TrackTrace("Entering LoadStartupSettings()", SeverityLevel.Verbose);
            try
            {
                Telemetry.TrackTrace("Creating SettingsReader", SeverityLevel.Verbose);
                using (var reader = XmlReader.Create(StartupSettingsFile))
                {
                    reader.MoveToContent();
                    // A malformed version string throws like an XML error and lands in the catch
                    // below, marking the file damaged.
                    var version = reader.MoveToAttribute("version") ? new Version(reader.ReadContentAsString()) : new Version(0, 0);
                    reader.MoveToElement();
                    while (reader.ReadToFollowing("StartupPathSet"))
                    {
                        Telemetry.TrackTrace("Entering StartupPathSet node", SeverityLevel.Verbose);
                        reader.ReadToFollowing("ApplicationFolder");
                        var applicationFolder = reader.ReadElementContentAsString();
                        Telemetry.TrackTrace("ApplicationFolder is", SeverityLevel.Verbose, ("applicationFolder", applicationFolder));

                        reader.ReadToFollowing("UserDataFolder");
                        var userDataFolder = reader.ReadElementContentAsString();
                        Telemetry.TrackTrace("UserDataFolder is", SeverityLevel.Verbose, ("userDataFolder", userDataFolder));

#pragma warning disable CS0618 // Type or member is obsolete
                        if (version < new Version(4, 1, 58, 1))
                        {
                            if (!applicationFolder.StartsWith("%"))
                            {
                                applicationFolder = Environment.CollapseEnvironmentVariables(applicationFolder);
                            }

                            if (!userDataFolder.StartsWith("%"))
                            {
                                userDataFolder = Environment.CollapseEnvironmentVariables(userDataFolder);
                            }
                        }
#pragma warning restore CS0618 // Type or member is obsolete

                        // Only the WithVariables form is set here; the full-path properties used
                        // elsewhere are read back from StartupPathSet.
                        _startupPathSets.Add(new StartupPathSet { ApplicationFolderWithVariables = applicationFolder, UserDataFolderWithVariables = userDataFolder });
                    }
                }
            }
            catch (Exception ex)
            {
                Telemetry.TrackException(ex, SeverityLevel.Error, ExceptionFlow.FundamentalGarvetroApplicationFeature, ("Description", "Error while loading StartupSettings. Setting IsDamagedStartupSettingsFile = true"));
                ErrorMessage = ex.Message;
                IsDamagedStartupSettingsFile = true;
            }
        }

        /// <summary>
        /// Sets WebProxy object to default. Proxy settings are loaded from the local (Windows-) credentials store.
        /// </summary>
        public void SetDefaultWebProxy()
        {
            // Any failure is logged and swallowed, so the current default proxy stays as it was.
            try
            {
                var engineSettingsPath = System.IO.Path.Combine(GetFolderPath(GarvetroFolder.UserSettings), "EngineSettings.cus");
                // Without a settings file there is nothing to apply, and nothing is changed.
                if (!File.Exists(engineSettingsPath))
                { 
                    return;
                }

                var store = new XmlSettingsStore(engineSettingsPath, IdentityType.Windows);
                var provider = new GarvetroSettingsProvider(store, SettingsFetchType.Eager);

                // Describes the single WebProxy value in the DataExchangeSettings group, stored as
                // JSON and typed as GarvetroWebProxy, so the provider can read just that value.
                var propertyInfo = new GarvetroSettingsProperty("WebProxy", "DataExchangeSettings", 1) { PropertyType = typeof(GarvetroWebProxy), SerializeAs = GarvetroSettingsSerializeAs.Json };
                var propertyValue = provider.GetPropertyValue(propertyInfo);

                // A missing value, or one of another type, is ignored.
                if (!(propertyValue?.PropertyValue is GarvetroWebProxy webProxy))
                {
                    return;
                }

                Telemetry.TrackTrace($"Set WebProxy: {webProxy.ProxyType}", SeverityLevel.Verbose);

                webProxy.SetAsDefault();
            }
            catch (Exception ex)
            {
                Telemetry.TrackException(ex, SeverityLevel.Error, ExceptionFlow.FundamentalGarvetroApplicationFeature);
            }
        }

        public void Save()
        {
            var filename = StartupSettingsFile;
            var settings = new XmlWriterSettings { Indent = true };
            using (var writer = XmlWriterSafe.Create(filename, settings))
            {
                writer.WriteStartDocument(true);
                writer.WriteStartElement("StartupSettings");
                writer.WriteAttributeString("version", Environment.InformationalVersion.ToString());

                foreach (var item in _startupPathSets)
                {
                    writer.WriteStartElement("StartupPathSet");
                    writer.WriteElementString("ApplicationFolder", item.ApplicationFolderWithVariables);
                    // Reference comparison, so only the active pair's entry is redirected; a
                    // temporary StartupPathSet converts the pending full path into its
                    // WithVariables form, while the active pair in memory keeps its current
                    // folder.
                    if (item == _activePathSet && !string.IsNullOrEmpty(NewUserDataFolderForNextDefaultInitialization))
                    {
                        var newPathSet = new StartupPathSet { UserDataFolderFullPath = NewUserDataFolderForNextDefaultInitialization };
                        writer.WriteElementString("UserDataFolder", newPathSet.UserDataFolderWithVariables);
                    }
                    else
                    {
                        writer.WriteElementString("UserDataFolder", item.UserDataFolderWithVariables);
                    }

                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
                writer.Flush();
            }
        }

        #endregion Methods
    }
}
