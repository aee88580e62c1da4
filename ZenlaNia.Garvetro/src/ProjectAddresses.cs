/*
 * Works out and maintains a project's attachments folder, with its Covers and RecycleBin
 * subfolders, and converts attachment addresses between absolute and relative URIs. The folder is
 * computed lazily from the project settings and cached in two fields. If the configured folder
 * cannot be expanded, reached or written, the cache holds a default folder and
 * IsAttachmentsFolderInFallbackMode is set. ChangeAttachmentsFolderPath and
 * RefreshAttachmentsFolderPath overwrite the cache directly and then move existing attachments.
 * AttachmentsUri is derived from the cached folder, so it is cleared whenever the folder changes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using ZenlaNia.ApplicationInsights;
using ZenlaNia.Security;
using PasswordGenerator = ZenlaNia.Security.PasswordGenerator;
using ZenlaNia.Garvetro.DataExchange;

namespace ZenlaNia.Garvetro
{
    /// <summary>
    /// Holds per-project state: the cached folder path and URI plus two flags that record how the
    /// folder was chosen. Every path decision branches on Project.ProjectType.
    /// </summary>
    public class ProjectAddresses
    {
        /// <summary>
        /// Cache for AttachmentsFolderPath; null means it is computed again on the next read.
        /// ChangeAttachmentsFolderPath and RefreshAttachmentsFolderPath assign it directly, and
        /// ResetAttachmentsFolderPath clears it.
        /// </summary>
        internal string _attachmentsFolderPath;
        /// <summary>
        /// Cache for AttachmentsUri. Every place that replaces the folder path also nulls this
        /// field, so the URI is rebuilt from the new folder.
        /// </summary>
        private Uri _attachmentsUri;

        public ProjectAddresses(Project project)
        {
            Project = project;
        }

        public string AttachmentsFolderPath
        {
            get
            {
                // EnsureInitialized runs the factory only while the field is null. If the factory
                // throws, nothing is stored and the next read tries again. Concurrent first reads
                // may each run the factory, but only one result is kept.
                return LazyInitializer.EnsureInitialized(ref _attachmentsFolderPath, () =>
                {
                    // Word add-in projects take the configured path as it stands, or the default
                    // when it is empty, with no expansion, folder checks or fallback flag.
                    if (Project.ProjectType == ProjectType.WordAddIn)
                    {
                        if (string.IsNullOrEmpty(Project.ProjectSettings.AttachmentsFolderPath))
                            return DefaultAttachmentsFolderPath;
                        else
                            return Project.ProjectSettings.AttachmentsFolderPath;
                    }

                    #region Prepare

                    string path = null;
                    // An empty, default-equal or ignored shared path goes straight to the fallback
                    // block below.
                    bool folderFallback = Project.IgnoreSharedAttachmentPath || IsDefaultAttachmentsFolderPath(Project.ProjectSettings.AttachmentsFolderPath);

                    if (!folderFallback)
                    {
                        // Environment here is the project's own helper, which returns both the
                        // expanded text and whether every variable could be expanded.
                        var result = Environment.ExpandEnvironmentVariablesWithCheck(Project.ProjectSettings.AttachmentsFolderPath);
                        if (!result.success)
                        {
                            Telemetry.TrackTrace($"ProjectSettings.AttachmentsFolderPath is \"{Project.ProjectSettings.AttachmentsFolderPath}\". " +
                                                 $"The environment variables in this path were expanded to \"{result.expandedPath}\". However, the check returns no success, not all environment variables could be expanded successfully. " +
                                                 "The AttachmentsFolderPath will be set to the fallback folder.");
                            IsAttachmentsFolderInFallbackMode = true;
                            folderFallback = true;
                        }
                        else
                        {

                            path = result.expandedPath;

                            var info = new DirectoryInfo(path);
                            // With read-only project permission nothing may be created unless the
                            // folder itself is writable. Any missing or unreadable folder is
                            // turned into an exception so the catch below switches to the fallback
                            // folder.
                            if (Project.DesktopProjectConfiguration.Permissions.PermissionResolved == ProjectPermissionResolved.Read)
                            {
                                //Ggf. ist der Ordner noch nicht vorhanden oder wir haben keine Berechtigung um ihn anzuzeigen, bzw. den Covers Ordner auf den Defaultpfad umzuleiten
                                try
                                {
                                    if (!info.Exists)
                                        throw new DirectoryNotFoundException("AttachmentsFolder does not exist");

                                    if (!info.CheckAccess(WindowsIdentity.GetCurrent(), FileSystemRights.Read))
                                        throw new UnauthorizedAccessException("Windows Identity " + WindowsIdentity.GetCurrent().Name + " has no \"Read\" file system rights for AttachmentsFolder " + info.FullName);

                                    var coversInfo = new DirectoryInfo(Path.Combine(path, "Covers"));
                                    if (!coversInfo.Exists)
                                    {
                                        // A missing Covers folder is created only when the
                                        // attachments folder grants Write; otherwise the throw
                                        // below forces the fallback.
                                        if (info.CheckAccess(WindowsIdentity.GetCurrent(), FileSystemRights.Write))
                                        {
                                            coversInfo.Create();
                                        }
                                        else
                                        {
                                            throw new DirectoryNotFoundException("CoversFolder does not exist.");
                                        }
                                    }

                                    if (!coversInfo.CheckAccess(WindowsIdentity.GetCurrent(), FileSystemRights.Read))
                                        throw new UnauthorizedAccessException("Windows Identity " + WindowsIdentity.GetCurrent().Name + " has no \"Read\" file system rights for CoversFolder " + coversInfo.FullName);

                                    //Recyclebin Ordner
                                    var recyclebinInfo = new DirectoryInfo(Path.Combine(path, "RecycleBin"));
                                    if (!recyclebinInfo.Exists)
                                    {

                                        if (info.CheckAccess(WindowsIdentity.GetCurrent(), FileSystemRights.Write))
                                        {
                                            recyclebinInfo.Create();
                                        }
                                        else
                                        {
                                            throw new DirectoryNotFoundException("RecycleBinFolder does not exist.");
                                        }
                                    }

                                    if (!recyclebinInfo.CheckAccess(WindowsIdentity.GetCurrent(), FileSystemRights.Read))
                                        throw new UnauthorizedAccessException("Windows Identity " + WindowsIdentity.GetCurrent().Name + " has no \"Read\" file system rights for RecycleBinFolder " + recyclebinInfo.FullName);
                                }
                                catch (Exception ex)
                                {
                                    // Every failure in the read-only checks ends here and is
                                    // logged as handled, so the getter never fails because of the
                                    // configured folder itself.
                                    Telemetry.TrackException(ex, SeverityLevel.Warning, ExceptionFlow.Handled, ("Description", $"ProjectSettings.AttachmentsFolderPath is \"{Project.ProjectSettings.AttachmentsFolderPath}\". This folder or one of the subfolders does not exist, or the current user has no read access to it. The AttachmentsFolderPath will be set to the fallback folder."));

                                    folderFallback = true;
                                    IsAttachmentsFolderInFallbackMode = true;
                                }
                            }
                            else
                            {
                                //Ordner erstellen für Write Rights
                                try
                                {
                                    //AttachmentsFolderPath
                                    if (!info.Exists)
                                        info.Create();

                                    // Only a failed write probe on the root folder marks the
                                    // mismatch. A failure in info.Create above skips this inner
                                    // try and goes straight to the outer catch.
                                    try
                                    {
                                        info.TryCreateFile();
                                    }
                                    catch
                                    {
                                        HasProjectWriteAndAttachmentsFolderReadPermissionsMismatch = true;
                                        // The rethrow lets the outer catch select the fallback
                                        // folder after the flag is set.
                                        throw;
                                    }

                                    //Covers Ordner
                                    var coversInfo = info.CreateSubdirectory("Covers");
                                    if (!coversInfo.Exists)
                                        coversInfo.Create();
                                    coversInfo.TryCreateFile();

                                    //Recyclebin Ordner
                                    var recyclebinInfo = info.CreateSubdirectory("RecycleBin");
                                    if (!recyclebinInfo.Exists)
                                        coversInfo.Create();
                                    recyclebinInfo.TryCreateFile();
                                }
                                catch (Exception ex)
                                {
                                    Telemetry.TrackException(ex, SeverityLevel.Warning, ExceptionFlow.Handled, ("Description", $"ProjectSettings.AttachmentsFolderPath is \"{Project.ProjectSettings.AttachmentsFolderPath}\". This folder or one of the subfolders could not be created, or they are read-only. The AttachmentsFolderPath will be set to the fallback folder."));

                                    folderFallback = true;
                                    IsAttachmentsFolderInFallbackMode = true;
                                }
                            }
                        }
                    }

                    // The fallback folder is created without access checks. If that fails, the
                    // exception leaves the getter, nothing is cached and the next read repeats the
                    // whole evaluation.
                    if (folderFallback)
                    {
                        path = DefaultAttachmentsFolderPath;

                        //AttachmentsFolderPath
                        var info = new DirectoryInfo(path);
                        if (!info.Exists)
                            info.Create();

                        //Covers Ordner
                        var coversInfo = info.CreateSubdirectory("Covers");
                        if (!coversInfo.Exists)
                            coversInfo.Create();

                        //Recyclebin Ordner
                        var recyclebinInfo = info.CreateSubdirectory("RecycleBin");
                        if (!recyclebinInfo.Exists)
                            coversInfo.Create();
                    }

                    Telemetry.TrackTrace($"AttachmentsFolderPath is set to \"{path}\".");

                    return path;

                    #endregion
                });
            }
        }

        /// <summary>
        /// Builds a base URI for resolving and producing relative attachment addresses.
        /// </summary>
        public Uri AttachmentsUri
        {
            get
            {
                return LazyInitializer.EnsureInitialized(ref _attachmentsUri, () =>
                {
                    try
                    {
                        // A relative reference replaces the last segment of its base URI.
                        // Appending a file name therefore makes the folder itself the base:
                        // "sub\a.pdf" resolves to <folder>\sub\a.pdf.
                        return new Uri(Path.Combine(AttachmentsFolderPath, "dummy.tmp"));
                    }
                    catch (Exception ex)
                    {
                        // The error is logged with the folder path and rethrown, so callers still
                        // see the failure.
                        Telemetry.TrackException(ex, SeverityLevel.Error, ExceptionFlow.Handled, ("AttachmentsFolderPath", AttachmentsFolderPath));
                        throw;
                    }
                });
            }
        }

        /// <summary>
        /// Not cached, so each read recomputes the path from the current project state.
        /// </summary>
        public string DefaultAttachmentsFolderPath
        {
            get
            {
                switch (Project.ProjectType)
                {
                    case ProjectType.DesktopSQLite:
                        // The default folder for SQLite projects sits beside the file named by
                        // ConnectionIdentifier.
                        return Path.Combine(Path.GetDirectoryName(Project.DesktopProjectConfiguration.ConnectionIdentifier), "Garvetro Attachments");

                    case ProjectType.DesktopSqlServer:
                        var version = Environment.InformationalVersion;
                        // A 9 minor with a build above 0 is counted as the next major version.
                        // 5.9.1 gives "Garvetro 6 Garvetro Attachments", while 5.9.0 and 5.8.3 give
                        // "Garvetro 5 Garvetro Attachments".
                        if (version.Minor == 9 && version.Build > 0)
                            version = new Version(version.Major + 1, 0);
                        var baseFolderPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), StringUtility.FormatString("Garvetro {0} {1}", new object[] { version.Major, "Garvetro Attachments" }));
                        // The project name is stripped of characters that are invalid in file
                        // names. If nothing remains, a random name from Path.GetRandomFileName is
                        // used instead.
                        var subfolder = Project.Name.Clean(IllegalCharacters.None, false, Path.GetInvalidFileNameChars());
                        if (string.IsNullOrEmpty(subfolder))
                            subfolder = Path.GetRandomFileName();
                        return Path.Combine(baseFolderPath, subfolder);

                    case ProjectType.DesktopCloud:
                        // Cloud projects keep attachments under their project cache folder.
                        return Path.Combine(Project.Engine.DesktopEngineConfiguration.GetFolderPath(GarvetroFolder.ProjectCache, Project), "Garvetro Attachments");

                    case ProjectType.WordAddIn:
                    case ProjectType.Volatile:
                        // A missing Key is generated and stored on the project, so later reads
                        // return the same temp folder.
                        if (string.IsNullOrEmpty(Project.Key))
                            Project.Key = PasswordGenerator.WebKey.Generate();
                        return Path.Combine(Path.GetTempPath(), Project.Key, "Garvetro Attachments");

                    default:
                        throw new ProjectTypeNotImplementedException();
                }
            }
        }

        /// <summary>
        /// Set only when the root write probe fails while the project itself is writable; nothing
        /// in this class sets it back to false.
        /// </summary>
        public bool HasProjectWriteAndAttachmentsFolderReadPermissionsMismatch { get; private set; }

        /// <summary>
        /// Set by the AttachmentsFolderPath getter when it falls back. It is cleared in
        /// ChangeAttachmentsFolderPath and after a successful RefreshAttachmentsFolderPath, but
        /// ResetAttachmentsFolderPath leaves it unchanged.
        /// </summary>
        public bool IsAttachmentsFolderInFallbackMode { get; private set; }

        public Project Project { get; private set; }

        /// <summary>
        /// Switches an SQLite project to a new attachments folder and moves attachments when the
        /// new folder is a different physical location. The returned task waits for the attach
        /// tasks of the moved resources.
        /// </summary>
        public Task ChangeAttachmentsFolderPath(string path)
        {
            if (Project.ProjectType != ProjectType.DesktopSQLite) throw new InvalidOperationException($"{nameof(ChangeAttachmentsFolderPath)} is not allowed for {nameof(Project.ProjectType)}.{Project.ProjectType}.");
            path = path.TrimPath();

            // Damit das gleich funktioniert, müssen wir richtige Ordner erstellen
            string currentFolderPath;
            // Choosing the default stores null in the settings, so the project keeps following the
            // default folder.
            if (IsDefaultAttachmentsFolderPath(path))
            {
                path = null;
                currentFolderPath = DefaultAttachmentsFolderPath;

                //AttachmentsFolderPath
                var info = new DirectoryInfo(currentFolderPath);
                if (!info.Exists)
                    info.Create();

                //Covers Ordner
                var coversInfo = info.CreateSubdirectory("Covers");
                if (!coversInfo.Exists)
                    coversInfo.Create();

                //Recyclebin Ordner
                var recyclebinInfo = info.CreateSubdirectory("RecycleBin");
                if (!recyclebinInfo.Exists)
                    coversInfo.Create();
            }
            else
            {
                // Unlike the getter, a bad path here throws, and folder creation or write-probe
                // errors also propagate to the caller.
                var result = Environment.ExpandEnvironmentVariablesWithCheck(path);
                if (!result.success)
                {
                    throw new FormatException($"Parameter \"{nameof(path)}\" is \"{path}\". " +
                                              $"The environment variables in this path were expanded to \"{result.expandedPath}\". However, the check returns no success, not all environment variables could be expanded successfully.");
                }

                var info = new DirectoryInfo(result.expandedPath);
                if (!info.Exists)
                    info.Create();
                info.TryCreateFile();

                //Covers Ordner
                var coversInfo = info.CreateSubdirectory("Covers");
                if (!coversInfo.Exists)
                    coversInfo.Create();
                coversInfo.TryCreateFile();

                //Recyclebin Ordner
                var recyclebinInfo = info.CreateSubdirectory("RecycleBin");
                if (!recyclebinInfo.Exists)
                    coversInfo.Create();
                recyclebinInfo.TryCreateFile();

                currentFolderPath = result.expandedPath;
            }

            // The fallback flag must be cleared before MoveLeftBehindAttachments runs at the end,
            // because that method returns early while the flag is set.
            var wasLeftBehind = IsAttachmentsFolderInFallbackMode;
            IsAttachmentsFolderInFallbackMode = false;

            // Both old locations are captured before the settings and cache change; afterwards
            // AttachmentsFolderPath would return the new folder.
            var oldAttachmentsFolderUri = new Uri(AttachmentsFolderPath);
            var oldCoversFolderUri = new Uri(Project.Addresses.GetFolderPath(GarvetroFolder.Covers));
            // The stored value keeps the user's unexpanded form, while the cache below holds the
            // expanded path.
            Project.ProjectSettings.AttachmentsFolderPath = path; // Hier wird der Nutzerpfad zurückgegeben, auch falls Environment Variablen darin sind
            var fileName = Guid.NewGuid().ToString();
            var canCreateNewFile = false;
            try
            {
                // A probe file created in the old folder and found under the new path shows that
                // both paths name the same directory. An example is one folder reached through two
                // spellings.
                File.Create(Path.Combine(oldAttachmentsFolderUri.GetLocalPathSafe(), fileName)).Dispose();
                // If the probe fails, canCreateNewFile stays false and the attachments are moved.
                canCreateNewFile = File.Exists(Path.Combine(currentFolderPath, fileName));
            }
            catch (Exception e)
            {
                Telemetry.TrackException(e);
            }
            finally
            {
                try
                {
                    // The probe file is deleted even when the check threw; errors here are only
                    // logged.
                    File.Delete(Path.Combine(oldAttachmentsFolderUri.GetLocalPathSafe(), fileName));
                }
                catch (Exception e)
                {
                    Telemetry.TrackException(e);
                }
            }

            // Setting the cache directly skips the getter's checks, which the creation steps above
            // have already done.
            _attachmentsFolderPath = currentFolderPath;
            _attachmentsUri = null;

            var tasks = new List<BackgroundTask>();
            // Attachments flagged AttachmentFolderWasInFallbackMode are excluded here; when the
            // old folder was a fallback, MoveLeftBehindAttachments handles them.
            if (!canCreateNewFile)
            {
                #region Locations & KnowledgeItems

                foreach (LinkedResource linkedResource in Project.GetLinkedResources(typeof(Location), typeof(KnowledgeItem)).Where(lr => lr.LinkedResourceType == LinkedResourceType.AttachmentFile && !lr.AttachmentFolderWasInFallbackMode))
                {
                    // The move call is not awaited; completion is tracked through the attaching
                    // task collected next.
                    linkedResource.MoveToNewAttachmentsFolderAsync(oldAttachmentsFolderUri);
                    tasks.Add(linkedResource.GetAttachingTask());
                }

                #endregion

                #region Covers

                // Reference attachments are moved relative to the old Covers folder rather than
                // the attachments root.
                foreach (LinkedResource linkedResource in Project.GetLinkedResources(typeof(Reference)).Where(lr => lr.LinkedResourceType == LinkedResourceType.AttachmentFile && !lr.AttachmentFolderWasInFallbackMode))
                {
                    linkedResource.MoveToNewAttachmentsFolderAsync(oldCoversFolderUri);
                    tasks.Add(linkedResource.GetAttachingTask());
                }

                #endregion
            }

            if (wasLeftBehind)
                MoveLeftBehindAttachments();

            // The result completes when every collected background task has finished; with no
            // moves the list is empty.
            return tasks.WaitBackgroundTasks();
        }

        /// <summary>
        /// Copies every attached file of locations, knowledge items and references into a new
        /// random temp folder, with covers in its Covers subfolder. Each copied resource's
        /// TemporaryUriString is pointed at its copy. IO failures are returned per resource; any
        /// other fault propagates from the awaits.
        /// </summary>
        public async Task<List<(LinkedResource linkedResource, IOException ioException)>> CopyFileAttachmentsToTemporaryFolder(CancellationToken cancellationToken, IProgress<PercentageAndTextProgressInfo> progress)
        {
            var locationsAndKnowledgeItems = Project.GetLinkedResources(typeof(Location), typeof(KnowledgeItem))
                                      .Where(lr => lr.LinkedResourceType == LinkedResourceType.AttachmentFile && lr.LinkedResourceStatus == LinkedResourceStatus.Attached).ToList();
            var covers = Project.GetLinkedResources(typeof(Reference))
                      .Where(lr => lr.LinkedResourceType == LinkedResourceType.AttachmentFile && lr.LinkedResourceStatus == LinkedResourceStatus.Attached).ToList();

            var attachmentsCount = locationsAndKnowledgeItems.Count + covers.Count;

            var ioExceptions = new List<(LinkedResource linkedResource, IOException ioException)>();
            // With nothing to copy, no temp folder is created. This also keeps the divisor in the
            // progress calculation from being zero.
            if (attachmentsCount == 0) return ioExceptions;
            var i = 0;

            #region Copy all Files to a temporary folder

            // Each call gets its own random subfolder under <temp>\Northwind Labs.
            var tempFolder = new DirectoryInfo(Path.Combine(Path.GetTempPath(), "Northwind Labs", Path.GetRandomFileName()));
            tempFolder.Create();

            // The Select is lazy, so copies start only when Task.WhenAll enumerates the sequence,
            // and all copies in a group then run at once.
            IEnumerable<Task> copyTasksForLinkedResources(IEnumerable<LinkedResource> linkedResources) => linkedResources.Select(lr => copyFileAttachmentToTemporaryFolder(lr, tempFolder).ContinueWith(t =>
             {
                 if (t.Status == TaskStatus.Faulted && t.Exception != null)
                 {
                     // Faults that are not an IOException are rethrown from the continuation. This
                     // faults the awaited WhenAll and aborts the whole copy.
                     if (!t.Exception.InnerExceptions.Any()) throw t.Exception;
                     if (!(t.Exception.InnerExceptions.First() is IOException ioException)) throw t.Exception;
                     // Continuations run concurrently, so adding to the shared list needs the
                     // lock.
                     lock (ioExceptions) ioExceptions.Add((lr, ioException));
                 }

                 var done = Interlocked.Increment(ref i);
                 // Integer percentage, for example 3 of 8 done gives 300 / 8 = 37.
                 progress.ReportSafe(done * 100 / attachmentsCount);
             }));

            var locationAndKnowledgeItemTasks = copyTasksForLinkedResources(locationsAndKnowledgeItems);

            await Task.WhenAll(locationAndKnowledgeItemTasks);

            #region Covers

            // The lambda captures the tempFolder variable. Reassigning it after the first group
            // has started sends only the covers into Covers; moving this line earlier would
            // misplace the locations too.
            tempFolder = new DirectoryInfo(Path.Combine(tempFolder.FullName, "Covers"));
            tempFolder.Create();

            var coversTasks = copyTasksForLinkedResources(covers);
            await Task.WhenAll(coversTasks);

            #endregion

            #region Wrapper / Helper Functions

            async Task copyFileAttachmentToTemporaryFolder(LinkedResource linkedResource, DirectoryInfo folder)
            {
                // Cancellation is checked only when each copy starts; a copy already running is
                // not interrupted by this check.
                cancellationToken.ThrowIfCancellationRequested();

                // A resource that is not attached, or whose file is missing, is skipped without
                // setting TemporaryUriString.
                if (linkedResource.LinkedResourceStatus != LinkedResourceStatus.Attached) return;
                FileInfo fileInfo;
                try
                {
                    // A path that cannot be resolved marks the resource NotAnUri instead of
                    // failing the batch.
                    fileInfo = new FileInfo(linkedResource.Resolve().GetLocalPathSafe());
                    if (!fileInfo.Exists) return;
                }
                catch
                {
                    // Irgendwas stimmt mit dem Pfad nicht
                    linkedResource.LinkedResourceType = LinkedResourceType.NotAnUri;
                    return;
                }

                var destinationPath = Path.Combine(folder.FullName, Path.GetFileName(linkedResource.UriString));
                try
                {
                    await fileInfo.CopyToAsync(destinationPath);
                }
                catch (PathTooLongException)
                {
                    // PathTooLong wenn: Länge des Quellpfad + || + check Filesystem || + Länge des Dateinamens ZUZÜGLICH der Länge des Zielpfades
                    var fileName = Path.ChangeExtension("Attachment", Path.GetExtension(linkedResource.UriString));
                    // The long original name is replaced by a generic one such as Attachment.pdf
                    // for report.pdf, made unique within the folder by Path2.GetUniqueFilePath.
                    destinationPath = Path2.GetUniqueFilePath(folder, fileName);

                    try
                    {
                        await fileInfo.CopyToAsync(destinationPath, cancellationToken);
                    }
                    catch (PathTooLongException)
                    {
                        // If the generic name is still too long, a one-letter name such as A.pdf
                        // is tried; a third failure propagates.
                        fileName = Path.ChangeExtension("A", Path.GetExtension(linkedResource.UriString));
                        destinationPath = Path2.GetUniqueFilePath(folder, fileName);
                        await fileInfo.CopyToAsync(destinationPath);
                    }
                }
                finally
                {
                    // Um die UriString eines Attachments im Backup zu überschreiben
                    linkedResource.TemporaryUriString = destinationPath;
                }
            }

            #endregion

            #endregion

            // Holds one entry per resource whose copy failed with an IOException.
            return ioExceptions;
        }

        /// <summary>
        /// Moves attachments that were stored while the project was in fallback mode into the
        /// current configured folder. The default folder URI is passed in the same role the old
        /// folder URI has in ChangeAttachmentsFolderPath.
        /// </summary>
        internal void MoveLeftBehindAttachments()
        {
            switch (Project.ProjectType)
            {
                case ProjectType.DesktopSQLite:
                case ProjectType.DesktopSqlServer:
                    // Allowed
                    break;

                default:
                    throw new InvalidOperationException($"{nameof(MoveLeftBehindAttachments)} is not allowed for {nameof(Project.ProjectType)}.{Project.ProjectType}.");
            }
            // Reading AttachmentsFolderPath may compute the folder first. When it is the default,
            // or still a fallback, the attachments are already where they belong.
            if (IsDefaultAttachmentsFolderPath(AttachmentsFolderPath)) return;
            if (IsAttachmentsFolderInFallbackMode) return;
            var attachments = Project.GetLinkedResources(typeof(Location), typeof(KnowledgeItem), typeof(Reference)).Where(lr => lr.AttachmentFolderWasInFallbackMode).ToList();
            if (!attachments.Any()) return;

            var defaultAttachmentsStorageUri = new Uri(DefaultAttachmentsFolderPath);
            foreach (LinkedResource attachment in attachments)
            {
                attachment.MoveToNewAttachmentsFolderAsync(defaultAttachmentsStorageUri);
            }
        }

        /// <summary>The attachments folder is worked out again when next asked for (<see cref="Project.IgnoreSharedAttachmentPath"/> changed).</summary>
        internal void ResetAttachmentsFolderPath()
        {
            _attachmentsFolderPath = null;
            _attachmentsUri = null;
        }

        /// <summary>
        /// Creates the requested folder and probes it with a test file, but only when it does not
        /// exist yet; existing folders are not checked.
        /// </summary>
        public void EnsureFolderExists(GarvetroFolder garvetroFolder)
        {
            var folder = GetFolderPath(garvetroFolder);

            // folder can be null, if e.g. GetFolderPath is called with GarvetroFolder.ProjectCache for Volatile Projects.
            // Our code will handle this, so we just need to return here and the null-path folder will not
            // be created.
            if (string.IsNullOrEmpty(folder)) return;

            try
            {
                if (!Directory.Exists(folder))
                {
                    var info = new DirectoryInfo(folder);
                    info.Create();
                    info.TryCreateFile();
                }
            }
            catch (Exception ex)
            {
                // The failure is logged and then rethrown to the caller.
                Telemetry.TrackException(ex);
                throw;
            }
        }

        /// <summary>
        /// Desktop project types delegate to the engine configuration. Word add-in and volatile
        /// projects derive the three supported folders from AttachmentsFolderPath, so reading one
        /// may compute the attachments folder.
        /// </summary>
        public string GetFolderPath(GarvetroFolder identifier)
        {
            switch (Project.ProjectType)
            {
                case ProjectType.DesktopSQLite:
                case ProjectType.DesktopSqlServer:
                case ProjectType.DesktopCloud:
                    return Project.Engine.DesktopEngineConfiguration.GetFolderPath(identifier, Project);

                case ProjectType.WordAddIn:
                case ProjectType.Volatile:
                    switch (identifier)
                    {
                        case GarvetroFolder.Attachments:
                            return AttachmentsFolderPath;

                        case GarvetroFolder.Covers:
                            return Path.Combine(AttachmentsFolderPath, "Covers");

                        case GarvetroFolder.RecycleBin:
                            return Path.Combine(AttachmentsFolderPath, "RecycleBin");

                        default:
                            throw new NotSupportedException(StringUtility.FormatString("GetFolderPath() for identifier {0} is not supported for Volatile or WordAddIn Projects", new object[] { identifier }));
                    }

                default:
                    throw new NotImplementedException(StringUtility.FormatString("GetFolderPath() for identifier {0} is not implemented for ProjectType {1}", new object[] { identifier, Project.ProjectType }));
            }
        }

        /// <summary>
        /// Treats null or empty as the default. Otherwise it compares case-insensitively, first the
        /// trimmed text and then its expanded form, so a variable-based spelling of the default
        /// also matches.
        /// </summary>
        public bool IsDefaultAttachmentsFolderPath(string path)
        {
            if (String.IsNullOrEmpty(path))
                return true;
            path = path.TrimPath();
            // Each comparison reads DefaultAttachmentsFolderPath again, which for Word add-in and
            // volatile projects may generate the project key.
            if (path.Equals(DefaultAttachmentsFolderPath, StringComparison.OrdinalIgnoreCase))
                return true;
            path = Environment.ExpandEnvironmentVariables(path);
            return path.Equals(DefaultAttachmentsFolderPath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A relative address of the project made absolute: a bare file name is an attachment in the attachments
        /// folder; any other relative path is taken from the attachments folder (NotAnUri when it has none).
        /// </summary>
        public Uri GetAbsoluteUri(Uri relativeUri, out ElectronicAddressInfo addressInfo)
        {
            var path = Uri.UnescapeDataString(relativeUri.OriginalString);
            // Separators are searched in the unescaped text, so a bare name like "scan.pdf"
            // resolves to <attachments>\scan.pdf.
            if (path.IndexOf('/') < 0 && path.IndexOf('\\') < 0)
            {
                addressInfo = ElectronicAddressInfo.Attachment;
                return new Uri(Path.Combine(GetFolderPath(GarvetroFolder.Attachments), path));
            }
            if (AttachmentsUri == null)
            {
                addressInfo = ElectronicAddressInfo.NotAnUri;
                return null;
            }
            addressInfo = ElectronicAddressInfo.RelativeFileUri;
            // Other relative forms resolve against the folder, for example "..\Other\a.pdf" gives
            // <parent of attachments>\Other\a.pdf.
            return new Uri(AttachmentsUri, relativeUri);
        }

        public Uri MakeRelativeUri(string uriString)
        {
            return MakeRelativeUri(new Uri(uriString));
        }

        public Uri MakeRelativeUri(Uri uri)
        {
            // Because the base ends in a file name, a file directly inside the folder becomes just
            // its name. For example, <attachments>\a.pdf gives "a.pdf", which GetAbsoluteUri maps
            // back to the same file.
            return AttachmentsUri.MakeRelativeUri(uri).Unescape(UriKind.Relative);
        }

        /// <summary>
        /// Retries the configured folder after a fallback. It does nothing when the setting is the
        /// default or no fallback is active.
        /// </summary>
        public void RefreshAttachmentsFolderPath()
        {
            if (IsDefaultAttachmentsFolderPath(Project.ProjectSettings.AttachmentsFolderPath) ||
                !IsAttachmentsFolderInFallbackMode)
            {
                return;
            }

            var result = Environment.ExpandEnvironmentVariablesWithCheck(Project.ProjectSettings.AttachmentsFolderPath);
            if (!result.success)
            {
                // An expansion failure throws before the try, so only folder errors below are
                // swallowed.
                throw new FormatException($"{nameof(Project.ProjectSettings)}.{nameof(Project.ProjectSettings.AttachmentsFolderPath)} is \"{Project.ProjectSettings.AttachmentsFolderPath}\". " +
                                          $"The environment variables in this path were expanded to \"{result.expandedPath}\". However, the check returns no success, not all environment variables could be expanded successfully.");
            }

            try
            {
                var info = new DirectoryInfo(result.expandedPath);
                if (!info.Exists)
                    info.Create();
                info.TryCreateFile();

                var coversInfo = info.CreateSubdirectory("Covers");
                if (!coversInfo.Exists)
                    coversInfo.Create();
                coversInfo.TryCreateFile();

                var recyclebinInfo = info.CreateSubdirectory("RecycleBin");
                if (!recyclebinInfo.Exists)
                    coversInfo.Create();
                recyclebinInfo.TryCreateFile();

                // The cache, URI and flag are changed only after every folder was created and
                // probed; on any error the fallback state stays as it was.
                _attachmentsFolderPath = result.expandedPath;
                _attachmentsUri = null;
                IsAttachmentsFolderInFallbackMode = false;

                // Runs after the flag is cleared, since MoveLeftBehindAttachments returns early
                // while in fallback mode.
                MoveLeftBehindAttachments();
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown; the project keeps using the fallback folder.
                Telemetry.TrackException(ex);
            }
        }
    }
}
