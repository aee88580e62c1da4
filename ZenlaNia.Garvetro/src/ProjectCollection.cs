/*
 * Keeps the in-memory list of open projects for one engine and is the entry point for creating,
 * opening, leaving and deleting them. AddAsync checks the options for each project type, creates
 * the backing store (a cloud project through a web job, a SQLite file or a SQL Server database),
 * and then opens it through OpenAsync. OpenAsync either returns an already loaded instance or
 * builds a new Project. Cloud projects take a longer route: access tokens, project info, loading
 * from the local cache or downloading project.xml from a temporary blob container, then settings,
 * a known-project entry, the project channel and per-project SignalR callbacks. Every project this
 * class puts into the list has its Disposed event observed, so disposing a project takes it out of
 * the list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Threading;
using Azure.Storage.Blobs.Specialized;
using Newtonsoft.Json;
using ZenlaNia.Azure;
using ZenlaNia.Collections;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Licensing;
using ZenlaNia.Garvetro.Persistence;
using ZenlaNia.Garvetro.Settings;
using ZenlaNia.Net;
using ZenlaNia.Resources;
using System.Net.Http;

namespace ZenlaNia.Garvetro
{
	/// <summary>
	/// Enumeration returns the enumerator of _innerList itself. Under List&lt;T&gt; rules, adding
	/// or removing a project while a caller is iterating, including a removal through
	/// Project_Disposed, invalidates that enumerator.
	/// </summary>
	public sealed class ProjectCollection : IList<Project>
	{
        /// <summary>
        /// Creates the project on the backend and reports the result by changing options, not by a
        /// return value. ProjectName becomes a unique cloud name, DataCenter gets a default, and
        /// ConnectionString is built from the returned ProjectKey. AddAsync reads
        /// options.ConnectionString afterwards, and nothing is added to the list here.
        /// </summary>
        private async Task AddCloudProjectAsync(ProjectCreationOptions options, IProgress<PercentageAndTextProgressInfo> progress, CancellationToken cancellationToken)
        {
            //Kommunikation mit dem Web herstellen 
            var cloudJob = new GarvetroWebJob(GarvetroAccount.WebApiClient, "createProject");

            // Vorbereitung: Neuen, eindeutigen Namen generieren
            options.ProjectName = await GarvetroAccount.GetUniqueCloudProjectName(options.ProjectName);
        
            // DataCenter is read through .Value below. A null value therefore has to be replaced
            // first, and it falls back to the data center of the signed-in account.
            if (options.DataCenter == null)
            {
                options.DataCenter = GarvetroAccount.UserInfo.DataCenter;
            }

            // The array lists names and values in turn: DataCenter, ProjectName and IsDemoProject,
            // which takes InitializeWithDemoData.
            IDictionary<string, string> properties =
                CollectionUtility.ToDictionary(
                                               new object[] { "DataCenter", options.DataCenter.Value,
                                                              "ProjectName", options.ProjectName,
                                                              "IsDemoProject", options.InitializeWithDemoData });

            //Ruft die Methode createProject im Backend auf
            IDictionary<string, string> resultProperties = await cloudJob.RunAsync(properties, cancellationToken, progress, 1000*60);

            // Runs only after the createProject job has returned results, and before the new key
            // is read.
            await GarvetroEngine.AblyClient.RefreshAccessTokenAsync();
         
            // The IDictionary indexer throws KeyNotFoundException if the backend result has no
            // ProjectKey entry.
            var projectKey = resultProperties["ProjectKey"];

            var csBuilder = new CloudCSBuilder
            {
                Key = projectKey,
                Name = options.ProjectName,
            };
             
            // This assignment is the only output of the method. AddAsync passes this string to
            // DesktopProjectConfiguration.OpenAsync.
            options.ConnectionString = csBuilder.ConnectionString;
        }
           
        /// <summary>
        /// Deletes the cloud project for projectKey, then forgets it locally.
        /// EnsureSuccessStatusCode throws HttpRequestException on a non-success status, which
        /// leaves the known-projects list and the local cache untouched. An open Project for this
        /// key is not removed from _innerList here.
        /// </summary>
        public async Task DeleteCloudProjectAsync(string projectKey, IProgress<PercentageAndTextProgressInfo> progress)
        {
            using (var client = GarvetroWebApiClient.CreateProjectClient(projectKey, GarvetroAccount.DataCenterShortName))
            {
                var response = await client.GetAsync("deleteProject");
                response.EnsureSuccessStatusCode();
                // Reached only after a success status, so the known-project entry goes only when
                // the backend has accepted the deletion.
                Engine.Settings.General.KnownProjects.Remove(projectKey);
            }

            // The local cache is removed only when a cache entry exists. This check runs after the
            // web client has been disposed.
            if (LocalCacheInfo.Instance[projectKey] != LocalProjectCacheInfo.Empty)
            {
                LocalProjectCache.Remove(projectKey);
            }
        }
        /// <summary>
        /// Starts a server-side export and delivers the result asynchronously. The handler is
        /// registered before the POST, and the request body carries the returned Guid and the Ably
        /// connection id. The handler therefore receives the result later through the SignalR
        /// callback, not through this task.
        /// </summary>
        public async Task ExportCommonAsync(string projectKey, Action<string> callbackHandler)
        {
            using(var client = GarvetroWebApiClient.CreateProjectClient(projectKey, GarvetroAccount.DataCenterShortName))
            {
                // The filter casts the callback key to string and compares it with projectKey.
                // Callbacks of this name for other projects do not reach callbackHandler.
                Guid signalRCallbackGuid = GenericSignalRCallbackFactory.Register<string>("ExportCommon", callbackHandler, (o) => (string)o == projectKey);
                var content = new StringContent(JsonConvert.SerializeObject(new
                {
                    ProjectKey = projectKey,
                    AblyConnectionId = GarvetroEngine.AblyClient.ConnectionId,
                    SignalRCallbackGuid = signalRCallbackGuid.ToString()
                }), System.Text.Encoding.UTF8, "application/json");
               // A non-success status throws HttpRequestException after the callback has already
               // been registered.
               var reponse =  await client.PostAsync("ExportCommon", content);
               reponse.EnsureSuccessStatusCode();
            }
        }
        /// <summary>
        /// Same flow as DeleteCloudProjectAsync, but it calls RemoveUserFromProject for the current
        /// account's ContactKey instead of deleting the project. On success the known-project entry
        /// is dropped, and the local cache is dropped if it exists.
        /// </summary>
        public async Task LeaveCloudProjectAsync(string projectKey, IProgress<PercentageAndTextProgressInfo> progress)
        {
            using (var client = GarvetroWebApiClient.CreateProjectClient(projectKey, GarvetroAccount.DataCenterShortName))
            {
                // The project key and contact key are passed as query string values on a GET
                // request.
                var response = await client.GetAsync("RemoveUserFromProject?projectKey=" + projectKey + "&contactKey=" + GarvetroAccount.ContactKey);

                response.EnsureSuccessStatusCode();
                Engine.Settings.General.KnownProjects.Remove(projectKey);
            }

            if (LocalCacheInfo.Instance[projectKey] != LocalProjectCacheInfo.Empty)
            {
                LocalProjectCache.Remove(projectKey);
            }

        }
        /// <summary>
        /// Runs on the thread pool and fills project either from the local cache or from a cloud
        /// download. Everything before the download sits in one try block: any exception there,
        /// including from the cache open or the save, sets loadFromCache to false and falls through
        /// to the download. Exceptions thrown during the download itself propagate to the caller.
        /// </summary>
        private Task LoadProjectAsync(Project project, CancellationToken cancellationToken, IProgress<PercentageAndTextProgressInfo> progress)
		{
			return Task.Run(async () => 
			{
                // Starts as false, so a missing cache entry, a rejected cache or any failure leads
                // to the cloud download.
                bool loadFromCache = false;
                try
                {
                    // Moves a restore change map stored under the old file name to the new name.
                    // If a map under the new name already exists, the old file is just deleted and
                    // the new one is kept.
                    if (project.PersistenceManager.RestoreManager.RestoreChangeMapExists_Old)
                    {
                        try
                        {
                            if (!project.PersistenceManager.RestoreManager.RestoreChangeMapExists)
                            {
                                File.Copy(project.PersistenceManager.RestoreManager.RestoreChangeMapFullFileName_Old, project.PersistenceManager.RestoreManager.RestoreChangeMapFullFileName);
                            }
                            
                            File.Delete(project.PersistenceManager.RestoreManager.RestoreChangeMapFullFileName_Old);
                        }
                        catch (Exception ex)
                        {
                            // Migration failures are only logged, and loading continues with
                            // whichever map files are present.
                            ApplicationInsights.Telemetry.TrackException(ex);
                        }
                    }

                    var cacheInfo = LocalCacheInfo.Instance[project];
                   
                    // With no cache entry, both branches below are skipped and the project is
                    // downloaded.
                    if (cacheInfo != LocalProjectCacheInfo.Empty )
                    {
                        // If a restore change map exists, the cached zip is deleted and
                        // loadFromCache stays false, so the project comes from the cloud.
                        if (!project.RestoreChangeMapExists)
                        {
                            //Cache aktualisierung nur wenn verbunden, sonst funktioniert open als Offline
                            if (project.DesktopProjectConfiguration.CloudProjectInfo.CheckConnectedToCloud())
                            {
                                // The cache is validated against the cloud using its changeset
                                // number, version and time. A false result makes this a download.
                                loadFromCache = await project.DesktopProjectConfiguration.CloudProjectInfo.ValidateCache(cacheInfo.ChangesetNumber, cacheInfo.CacheVersion, cacheInfo.CacheTime, cancellationToken);
                            }
                            else
                            {
                                loadFromCache = true;
                            }
                        }
                        else
                        {
                            LocalProjectCache.RemoveZip(project);
                        }
                    }
                  
                    // Cache path: open the cached data, restore its changeset, merge its change
                    // map into LiveMap, and push changes when Ably is connected.
                    if (loadFromCache)
                    {
                        progress.ReportSafe(Strings.LoadingProjectFromCache, 20);
                        await LocalProjectCache.OpenAsync(project, cancellationToken);
                        // Taken from the cache entry, so the next sync compares against the
                        // changeset the cached data belongs to.
                        project.PersistenceManager.Changeset = cacheInfo.ChangesetNumber;
                        progress.ReportSafe(Strings.SynchronizingText, 50);
                        project.PersistenceManager.LiveMap.AddRange(LocalProjectCache.GetChangeMap(project));
                        // Saving with ForceMultiUserUpdate happens only when the Ably connection
                        // is currently Connected. Otherwise the project stays as loaded from the
                        // cache.
                        if (AblyConnectivity.CurrentConnectivityState == CloudConnectivityState.Connected)
                        {
                            // Records whether a restore map existed before the save. The finally
                            // block then deletes only a map that the save itself created, and
                            // keeps one that existed beforehand, even if the save throws. A
                            // throwing save is caught below and turns loadFromCache false, so the
                            // download then runs after the cache was already opened.
                            var hasRestoreMap = project.PersistenceManager.RestoreManager.RestoreChangeMapExists;
                            try
                            {
                                await project.SaveAsync(new DesktopDatabaseSaveOptions { ForceMultiUserUpdate = true }, cancellationToken);
                            }
                            finally
                            {
                                if(!hasRestoreMap && project.PersistenceManager.RestoreManager.RestoreChangeMapExists)
                                {
                                    project.PersistenceManager.RestoreManager.DeleteRestoreChangeMap();
                                }
                            }
                        }

                        progress.ReportSafe(StringUtility.FormatString(Strings.OpeningProject, cacheInfo.Name), 100);
                    }
                    else
                    {
                        // Cache present but not used: its change map is written out as the restore
                        // change map before downloading, unless a restore map already exists.
                        if (cacheInfo != LocalProjectCacheInfo.Empty)
                        {
                            var maps = LocalProjectCache.GetChangeMapJson(project);
                            if (maps != null && !project.RestoreChangeMapExists)
                            {
                              
                                // FileMode.CreateNew throws IOException if the file already
                                // exists. That exception is swallowed by the catch below and leads
                                // to the download.
                                using (var localMapFile = new FileStream(project.PersistenceManager.RestoreManager.RestoreChangeMapFullFileName, FileMode.CreateNew, FileAccess.ReadWrite))
                                {
                                    using (var writer = new StreamWriter(localMapFile))
                                    {
                                        await writer.WriteAsync(maps.ToString());
                                    }
                                }
                            }

                        }
                    }
                }
                catch
                {
                    // Catches everything from the migration step through the cache save, including
                    // cancellation, and turns it into a cloud download.
                    loadFromCache = false;
                }

                if (!loadFromCache)//Aus der Cloud laden
                {
                    // Runs the download job with no input properties and a 60000 timeout. The
                    // returned properties must contain TemporaryContainerAccess as JSON and may
                    // contain Changeset.
                    var job = new GarvetroWebJob(project.DesktopProjectConfiguration.CloudProjectInfo.WebApiClient, "download");
                    var properties = await job.RunAsync(null, cancellationToken, progress, 1000 * 60);
                    progress.ReportSafe(Strings.DownloadingProject, 0);
                    // The container URL is formed by joining the access Uri text and the
                    // SharedAccessSignature as plain strings.
                    var temporaryContainerAccess = JsonConvert.DeserializeObject<ZenlaNia.Azure.Storage.AzureBlobAccess>(properties["TemporaryContainerAccess"]);
                    var temporaryContainerClient = new global::Azure.Storage.Blobs.BlobContainerClient(
                        new System.Uri(temporaryContainerAccess.Uri?.ToString() + temporaryContainerAccess.SharedAccessSignature));
                    var projectXmlBlob = temporaryContainerClient.GetBlockBlobClient("project.xml");

                    // If project.xml does not exist, nothing is loaded and Changeset is not set,
                    // yet the task still completes normally.
                    if (await projectXmlBlob.ExistsAsync())
                    {
                        // A synchronous properties call. It supplies ContentLength for the
                        // progress wrapper below.
                        var blobProperties = projectXmlBlob.GetProperties().Value;
                        progress.ReportSafe(ZenlaNia.Resources.Strings.OpenProjectFromCloud_LoadingProject);
                        var projectLoaderFromXml = new XmlToProject(project);
                        using (var receivedBlobStream = new MemoryStream())
                        {
                            // The download is written into a MemoryStream through ProgressStream,
                            // whose Progress<int> callback turns percentages into
                            // DownloadingProject reports.
                            using (var progressStream = new System.IO.ProgressStream(receivedBlobStream,  new Progress<int>(percentage =>
                                                        {
                                                            progress.ReportSafe(ZenlaNia.Resources.Strings.DownloadingProject, percentage);
                                                        })))
                            {
                                progressStream.SetLength(blobProperties.ContentLength);
                                await projectXmlBlob.DownloadToAsync(progressStream);
                                // The download leaves the MemoryStream at its end. XmlToProject
                                // reads the parent stream directly, so the stream is rewound to 0
                                // first.
                                progressStream.ParentStream.Position = 0;
                                projectLoaderFromXml.Load(progressStream.ParentStream, null);
                            }
                           
                        }

                        // The StaticIdFix step runs only when the _staticIdFix backing field is
                        // set.
                        if (project.DesktopProjectConfiguration._staticIdFix != null)
                        {
                            await project.DesktopProjectConfiguration.StaticIdFix.ExecuteForCloud(cancellationToken);
                        }


                        // Changeset is optional. Convert.ToInt64 throws FormatException for
                        // non-numeric text, and this code is outside the try block, so the
                        // exception reaches the caller.
                        if (properties.TryGetValue("Changeset", out var changeset))
                        {
                            project.PersistenceManager.Changeset = Convert.ToInt64(changeset);
                        }
                    }
                }
            });

		}

        /// <summary>
        /// Fetches the project access tokens and stores them in CloudProjectInfo.AccessTokens.
        /// Every failure is only logged, with NotConnectedToCloudException at Verbose severity, and
        /// AccessTokens keeps its previous value.
        /// </summary>
        private async Task LoadAccessTokenAsync(Project project, CancellationToken cancellationToken)
        {
            try
            {
                var response = await GarvetroWebApiClient.GetFromGarvetroApiAsync(project.DesktopProjectConfiguration.CloudProjectInfo.WebApiClient, "ProjectAccessTokens", cancellationToken, true);
                response.EnsureSuccessStatusCode();
                var cai = project.DesktopProjectConfiguration.CloudProjectInfo;
                cai.AccessTokens = await response.Content.ReadAsAsync<ZenlaNia.Azure.Storage.AzureProjectAccess>(cancellationToken);
            }
            catch (NotConnectedToCloudException notConnectedEx)
            {
                ApplicationInsights.Telemetry.TrackException(notConnectedEx, ApplicationInsights.SeverityLevel.Verbose);
            }
            catch (Exception ex)
            {
                ApplicationInsights.Telemetry.TrackException(ex);
            }
        }

        /// <summary>
        /// Loads project settings and user settings at the same time, but only when a network is
        /// available. Any failure from either task is ignored, so opening continues with whatever
        /// settings are already present.
        /// </summary>
        private async Task LoadProjectSettingsAsync(Project project, CancellationToken cancellationToken)
        {
            if (!NetworkInformation.IsNetworkAvailable)
            {
                return;
            }
            try
            {
                var loadRemoteSettingsTask = project.ProjectSettings.LoadAsync(cancellationToken);
                var loadRemoteUserSettingsTask = project.ProjectUserSettings.LoadAsync(cancellationToken);
                await Task.WhenAll(loadRemoteSettingsTask, loadRemoteUserSettingsTask);
            }
            catch
            {
              // ignored
            }
        }

        /// <summary>
        /// Opens one cloud project in a fixed order: settle a Pending Ably state, create the
        /// Project and its web client, load tokens and project info, then either load the data or,
        /// for an empty project, just mark it loaded. After that it adds the project to the list,
        /// records it as known, enters its Ably channel, registers key-filtered SignalR callbacks
        /// and finally adds the user to the project.
        /// </summary>
        private async Task<Project> OpenCloudProjectAsync(DesktopProjectConfiguration desktopConfiguration, OpenProjectOptions options, IProgress<PercentageAndTextProgressInfo> progress, CancellationToken cancellationToken)
        {
            // get connection state
            if (NetworkInformation.IsNetworkAvailable)
            {
                // Only a Pending state triggers a connection check, and only when a network is
                // available. Other states are used as they are.
                if (AblyConnectivity.CurrentConnectivityState == CloudConnectivityState.Pending)
                {
                    await AblyConnectivity.CheckAblyConnectionAsync();
                }
            }

            var project = new Project(this.Engine, desktopConfiguration);
            // Parsed from the configuration's connection string. Its ToString() becomes the
            // known-project entry below.
            var csBuilder = new CloudCSBuilder(desktopConfiguration.ConnectionString);

            //Client erstellen
            await project.DesktopProjectConfiguration.CloudProjectInfo.CreateWebClientAsync(project.Key);

            progress.ReportSafe(Strings.LoadingSettings);
            if (NetworkInformation.IsNetworkAvailable)
            {
                //Load Token.
                await LoadAccessTokenAsync(project, cancellationToken);
            }

            //Lade Projektinfos
            await project.DesktopProjectConfiguration.CloudProjectInfo.InitializeAsync(cancellationToken, loadSizeInMb: false);

            // AddAsync marks newly created cloud projects as empty, so they skip the load and the
            // settings load.
            if (project.DesktopProjectConfiguration.CloudProjectInfo.IsEmptyProject)
            {
                project.DesktopProjectConfiguration.IsLoaded = true; // make sure it's set to true
                progress.ReportSafe(Strings.OpeningProjectText, 95);
            }
            else
            {
                await LoadProjectAsync(project, cancellationToken, progress);
              
                await LoadProjectSettingsAsync( project, cancellationToken);
            }
            

            // The project enters the list before the known-project entry, channel and callbacks
            // are set up. An exception in those later steps leaves it in the list.
            ObserveProject(project, true);
            _innerList.Add(project);

            // A null options value counts as AddToKnownProjects, so callers that pass no options
            // record the project.
            if (options == null || options.AddToKnownProjects)
            {
                // Inserted at index 0, so the most recently opened project comes first. The
                // general settings are saved right after.
                var item = new KnownProject(ProjectType.DesktopCloud, project.ProjectSettings.ColorSchemeIdentifier, csBuilder.ToString(), project.Name);
                Engine.Settings.General.KnownProjects.Insert(0, item);
                await Engine.Settings.General.SaveAsync();
            }

            //join project channel
            await GarvetroEngine.AblyClient.EnterProjectChannelAsync(project);

            //subscribe to signalR Callbacks

            GenericSignalRCallbackFactory.Register<long>(
                "UpdateLocalRepository",
                project.PersistenceManager.UpdateLocalRepositoryCallback,
                (o) => (string) o == project.Key);

            // Each registration filters on project.Key. With several cloud projects open, each
            // callback reaches only the project it was registered for. The type argument is the
            // payload type passed to the handler.
            GenericSignalRCallbackFactory.Register<string>(
                "OnlineUsersChanged",
                async (key) =>
                {
                    await project.DesktopProjectConfiguration.CloudProjectInfo.UpdateProjectUsersCallback(key);
                },
                (o) => (string)o == project.Key);

            GenericSignalRCallbackFactory.Register<KeyValuePair<string, bool>>(
                "ToggleProjectSaveEnabledDisabled",
                project.DesktopProjectConfiguration.CloudProjectInfo.ToggleSaveEnabledDisabledCallback,
                (o) => (string)o == project.Key);

            GenericSignalRCallbackFactory.Register<ChatMessage>(
                "ReceivedChatMessage",
                project.DesktopProjectConfiguration.CloudProjectInfo.ReceivedChatMessageCallback,
                (o) => (string)o == project.Key);

            GenericSignalRCallbackFactory.Register<string>(
                "ProjectMemberRemoved",
                project.Contacts.RemoveMember,
                (o) => (string)o == project.Key);

            GenericSignalRCallbackFactory.Register<string>(
                "ProjectMemberInvited",
                async (r) => await project.Contacts.AddMemberAsync(r),
                (o) => (string)o == project.Key);

            GenericSignalRCallbackFactory.Register<string>(
                "ProjectMemberAdded",
                async (r) => await project.Contacts.AddMemberAsync(r),
                (o) => (string)o == project.Key);

            GenericSignalRCallbackFactory.Register<IDictionary<string, string>>(
                "ProjectRoleChanged",
               async (r) => await project.Contacts.OnCloudProjectRoleChanged(r),
                (o) => (string)o == project.Key);

            GenericSignalRCallbackFactory.Register<IDictionary<string, string>>(
               "BroadcastSettingChange",
               r => project.OnCloudSettingsChanged(r),
               (o) => (string)o == project.Key);

            // The last step. It runs only after the channel entry and all callback registrations
            // have completed.
            await project.DesktopProjectConfiguration.CloudProjectInfo.AddAsProjectUser();
            return project;
        }
        /// <summary>
        /// Starts with an empty list. All projects are added later through Add, AddAsync or
        /// OpenAsync.
        /// </summary>
        internal ProjectCollection(GarvetroEngine engine)
		{
			Engine = engine;
			_innerList = new List<Project>();
		}

		/// <summary>
		/// The only store of open projects. Count, the indexers, Contains, IndexOf and enumeration
		/// all read it.
		/// </summary>
		private List<Project> _innerList;

		public int Count => _innerList.Count;

		internal GarvetroEngine Engine { get; private set; }

        public Project this[int index]
        {
            get => _innerList[index];
            set => throw new NotImplementedException();
        }
        /// <summary>
        /// Looks up the project through the configuration's ConnectionIdentifier. A null
        /// configuration throws ArgumentNullException.
        /// </summary>
        public Project this[DesktopProjectConfiguration desktopConfiguration]
		{
			get
			{
				if (desktopConfiguration == null) throw new ArgumentNullException("desktopConfiguration");
				return this[desktopConfiguration.ConnectionIdentifier];
			}
		}
		/// <summary>
		/// Matches case-insensitively and skips projects without an identifier. SingleOrDefault
		/// throws InvalidOperationException when two loaded projects share the identifier, which
		/// OpenAsync allows for MultiUserInstance values other than 0.
		/// </summary>
		public Project this[string connectionIdentifier]
		{
			get
			{
				if (string.IsNullOrEmpty(connectionIdentifier)) throw new ArgumentNullException(nameof(connectionIdentifier));

				var project =
					(from item in _innerList
					 where
							!string.IsNullOrEmpty(item.DesktopProjectConfiguration.ConnectionIdentifier) &&
							item.DesktopProjectConfiguration.ConnectionIdentifier.Equals(connectionIdentifier, StringComparison.OrdinalIgnoreCase)
					 select item).SingleOrDefault();

				// No match throws KeyNotFoundException rather than returning null.
				if (project == null) throw new KeyNotFoundException();
				return project;
			}
		}

		/// <summary>
		/// Adds an already built project without loading it. The compatibility check runs first, so
		/// a wrong type throws before the project is observed or listed.
		/// </summary>
		internal void Add(Project project)
		{
			CheckEngineAndProjectTypeCompatibility(Engine.EngineType, project.ProjectType);
			ObserveProject(project, true);
			_innerList.Add(project);

			// Relies on the ProjectType order: every type up to and including DesktopCloud starts
			// the concurrent user info timer.
			if (project.ProjectType <= ProjectType.DesktopCloud)
			{
				project.StartConcurrentUserInfoTimer();
			}

		}

		/// <summary>
		/// Equal to the three-argument overload with no progress and CancellationToken.None.
		/// </summary>
		public Task<Project> AddAsync(string connectionString)
		{
			return AddAsync(connectionString, null, CancellationToken.None);
		}

		/// <summary>
		/// Builds options holding only the connection string. ProjectType keeps its default value
		/// from ProjectCreationOptions.
		/// </summary>
		public Task<Project> AddAsync(string connectionString, IProgress<PercentageAndTextProgressInfo> progress, CancellationToken cancellationToken)
		{
			var options = new ProjectCreationOptions { ConnectionString = connectionString };

			return AddAsync(options, progress, cancellationToken);
		}

		/// <summary>
		/// Adds a Project to the <see cref="GarvetroEngine"/>.
		/// <seealso cref="ProjectCreationOptions"/>
		/// </summary>
		/// <param name="options">An instance of the <see cref="ProjectCreationOptions"/> class.</param>
		/// <returns>An instance of the <see cref="Project"/> class.</returns>

		public Task<Project> AddAsync(ProjectCreationOptions options)
		{
			// No progress and CancellationToken.None are passed on.
			return AddAsync(options, null, CancellationToken.None);
		}

		/// <summary>
		/// Adds a Project to the <see cref="GarvetroEngine"/>.
		/// <seealso cref="ProjectCreationOptions"/>
		/// </summary>
		/// <param name="options">An instance of the <see cref="ProjectCreationOptions"/> class.</param>
		/// <param name="progress">
		/// An <see cref="IProgress{T}"/> instance to report operation progress.
		/// The underlying type is <see cref="PercentageAndTextProgressInfo"/>.
		/// This parameter can be <see langword="null"/>.
		/// </param>
		/// <param name="cancellationToken">
		/// A <see cref="CancellationToken"/> which can cancel the async operation.
		/// This parameter can be <see cref="CancellationToken.None"/>.
		/// </param>
		/// <returns>An instance of the <see cref="Project"/> class.</returns>

		public async Task<Project> AddAsync(ProjectCreationOptions options, IProgress<PercentageAndTextProgressInfo> progress, CancellationToken cancellationToken)
        {
            // Traced before the null check, so a call with null options is still logged.
            ApplicationInsights.Telemetry.TrackTrace("ProjectCollection.AddAsync:");
            if (options == null) throw new ArgumentNullException("options");

            // All validation happens before any store is created, so invalid options throw without
            // side effects. Types not listed here are not checked and get no creation step below.
            switch (options.ProjectType)
			{
				case ProjectType.DesktopCloud:
					if (string.IsNullOrEmpty(options.ProjectName)) throw new ArgumentNullException("ProjectName");
					break;
				case ProjectType.DesktopSQLite:
					// The admin setting blocks only new SQLite projects. Opening existing ones is
					// not checked here.
					if (AdminSettings.DisableNewLocalProjects) throw new System.ApplicationException("Your administrator has disabled the creation of local projects");
					if (string.IsNullOrEmpty(options.ConnectionString)) throw new ArgumentNullException("ConnectionString");
					break;
				case ProjectType.DesktopSqlServer:
					if (string.IsNullOrEmpty(options.ConnectionString)) throw new ArgumentNullException("ConnectionString");
					if (string.IsNullOrEmpty(options.ProjectName)) throw new ArgumentNullException("ProjectName");
					break;
			}

			switch (options.ProjectType)
            {

                case ProjectType.DesktopCloud:
                    await AddCloudProjectAsync(options, progress, cancellationToken);
                    break;
                case ProjectType.DesktopSQLite:
					// The connection string is a file path. It is resolved to a full path and
					// given the default extension, so "C:\data\lib.db" becomes "C:\data\lib" with
					// GarvetroDefaultExtension. IsLoaded and the creator then both see the
					// normalized path.
					var databaseFileInfo = new FileInfo(options.ConnectionString);
					options.ConnectionString = Path.ChangeExtension(databaseFileInfo.FullName, FileDialogFilters.GarvetroDefaultExtension);
					
					// Refuses to create over a project that is open in this collection, in any
					// MultiUserInstance.
					if (IsLoaded(options.ConnectionString))
						throw new InvalidOperationException(string.Format(Strings.CannotOverwriteLoadedProject, options.ConnectionString));
					await SQLiteProjectCreator.CreateAsync(options, cancellationToken);
					break;
				case ProjectType.DesktopSqlServer:
					if (IsLoaded(options.ConnectionString))
						throw new InvalidOperationException(string.Format(Strings.CannotOverwriteLoadedProject, options.ConnectionString));

					// The creator takes the connection string, and CreateAsync is called with null
					// options.
					var sqlServerProjectCreator = new SqlServerProjectCreator(options.ConnectionString);
					await sqlServerProjectCreator.CreateAsync(null, cancellationToken);
					break;
			}

			// Create and open project
			var desktopConfiguration = await DesktopProjectConfiguration.OpenAsync(Engine, options.ProjectType, options.ConnectionString, cancellationToken);
            // A new cloud project has no data yet. Setting this flag makes OpenCloudProjectAsync
            // skip the download.
            if (options.ProjectType == ProjectType.DesktopCloud)
            {
                desktopConfiguration.CloudProjectInfo.IsEmptyProject = true;
            }

            // Only AddToKnownProjects is carried over from the creation options.
            var openProjectOptions = new OpenProjectOptions
            {
                AddToKnownProjects = options.AddToKnownProjects
            };
            var project =  await OpenAsync(desktopConfiguration, openProjectOptions, progress, cancellationToken);
            // IsUtc is set on the opened project after OpenAsync returns. It is not saved here.
            project.ProjectSettings.IsUtc = true;

            // Desktop IsUtc bei Neuerstellung = true setzen
            desktopConfiguration.WasUtcWhenLoaded = true;

            return project;
        }

        /// <summary>
        /// Estimates, in megabytes, how much of the open cloud projects is not yet cached locally:
        /// the cloud size of each project minus the cached files of its attachments, covers and
        /// file knowledge items. For example, projects of 500 and 300 MB with 120 MB cached give
        /// 680.
        /// </summary>
        public Task<Double> CalculateRemainingCloudAttachmentSizeInMegabytesAsync(CancellationToken cancellationToken)
		{
			return Task.Run(async () =>
			{
				var cloudProjects = from i in this
									 where
										  i.ProjectType == ProjectType.DesktopCloud
									 select i;

				// With no cloud projects open, the method returns 0 without any cloud calls.
				if (cloudProjects == null || !cloudProjects.Any())
				{
					return 0;
				}
				double cacheSize = 0;
				double fullSize = 0;

				foreach (var p in cloudProjects)
				{
					// avoid cloud calls if offline
					if (AblyConnectivity.CurrentConnectivityState != CloudConnectivityState.Connected)
					{
						// Connectivity is checked for each project. Losing the connection partway
						// through returns 0 and discards the partial sums.
						return 0;
					}

					// Reloads the size from the cloud. A project whose ProjectSizeInMb stays null
					// is skipped completely, and its cached files are not subtracted.
					await p.DesktopProjectConfiguration.CloudProjectInfo.GetProjectSizeInMbAsync(loadFromCloud: true);
					if (p.DesktopProjectConfiguration.CloudProjectInfo.ProjectSizeInMb != null)
					{
						fullSize += (double)p.DesktopProjectConfiguration.CloudProjectInfo.ProjectSizeInMb;
						cancellationToken.ThrowIfCancellationRequested();

						// Attachments
						var remoteAttachments = from i in p.AllLocations
												where i.Address?.LinkedResourceType == LinkedResourceType.AttachmentRemote && i.Address.LinkedResourceStatus == LinkedResourceStatus.Attached
												select i;

						foreach (var ra in remoteAttachments)
						{
							cancellationToken.ThrowIfCancellationRequested();

							// The caching status is refreshed before it is read. Only files whose
							// status is Available are counted, using their actual length on disk.
							ra.Address.RefreshCachingStatus();
							if (ra.Address.CachingStatus == CachingStatus.Available)
							{
								var cachedFile = new FileInfo(ra.Address.CacheFilePath);

								cacheSize += LongUtility.BytesToMegabytes(cachedFile.Length);
							}
						}

						// Covers
						var remoteCovers = from i in p.References
										   where !LinkedResource.IsNullOrEmpty(i.CoverPath) && i.CoverPath.LinkedResourceStatus == LinkedResourceStatus.Attached
										   select i;
						// Same counting for the cover files of references that have a CoverPath.
						foreach (var ranaa in remoteCovers)
						{
							cancellationToken.ThrowIfCancellationRequested();
							ranaa.CoverPath.RefreshCachingStatus();
							if (ranaa.CoverPath.CachingStatus == CachingStatus.Available)
							{
								var cachedFile = new FileInfo(ranaa.CoverPath.CacheFilePath);

								cacheSize += LongUtility.BytesToMegabytes(cachedFile.Length);
							}
						}

						// KnowledgeItems
						var remoteKnowledgeItems = from i in p.AllKnowledgeItems
												   where i.KnowledgeItemType == KnowledgeItemType.File && !LinkedResource.IsNullOrEmpty(i.Address)
												   && i.Address.LinkedResourceStatus == LinkedResourceStatus.Attached
												   select i;
						// Same counting for file knowledge items whose Address is set and
						// attached.
						foreach (var krae in remoteKnowledgeItems)
						{
							cancellationToken.ThrowIfCancellationRequested();
							krae.Address.RefreshCachingStatus();
							if (krae.Address.CachingStatus == CachingStatus.Available)
							{
								var cachedFile = new FileInfo(krae.Address.CacheFilePath);

								cacheSize += LongUtility.BytesToMegabytes(cachedFile.Length);
							}
						}
					}
				}
				// Can be negative if more bytes are cached than the cloud size reports.
				return fullSize - cacheSize;

			});
		}

		/// <summary>
		/// Engine types not listed pass every project type. For Desktop, the check relies on the
		/// ProjectType order and rejects anything after DesktopCloud.
		/// </summary>
		private static void CheckEngineAndProjectTypeCompatibility(GarvetroEngineType engineType, ProjectType projectType)
		{
			switch (engineType)
			{
				default:
					break;
				case GarvetroEngineType.Volatile:
					if (projectType != ProjectType.Volatile) throw new InvalidOperationException(StringUtility.FormatString("Cannot add a Project of type {0} to a GarvetroEngine of type {1}", projectType, engineType));
					break;
				case GarvetroEngineType.Desktop:
					if (projectType > ProjectType.DesktopCloud) throw new InvalidOperationException(StringUtility.FormatString("Cannot add a Project of type {0} to a GarvetroEngine of type {1}", projectType, engineType));
					break;
				case GarvetroEngineType.WordAddIn:
					if (projectType != ProjectType.WordAddIn) throw new InvalidOperationException(StringUtility.FormatString("Cannot add a Project of type {0} to a GarvetroEngine of type {1}", projectType, engineType));
					break;
			}
		}

		public bool Contains(Project item) => _innerList.Contains(item);
		public void CopyTo(Project[] array, int arrayIndex) => _innerList.CopyTo(array, arrayIndex);

		/// <summary>
		/// Creates a new project which is stored within its own sub folder (same name as the project itself)
		/// </summary>
		/// <param name="parentDirectory">Where the project folder will be created</param>
		/// <param name="projectName">How the project and its own folder will be named. If a project with same name already exists, it will be renamed to prevent overwriting.</param>
		/// <param name="forceNewFolder">If set true, a new folder will always be created.</param>
		/// <returns></returns>
		public string CreateProjectFolders(DirectoryInfo parentDirectory, string projectName, bool forceNewFolder = false)
		{
			// Both arguments are required. The returned path ends with the project file name, but
			// that file is not created here.
			if (parentDirectory == null) throw new ArgumentNullException(nameof(parentDirectory));
			if (string.IsNullOrEmpty(projectName)) throw new ArgumentNullException(nameof(projectName));

			// check if projectName contains the project extension, if so remove it
			if (Path.GetExtension(projectName)
				.Equals(FileDialogFilters.GarvetroDefaultExtension, StringComparison.OrdinalIgnoreCase))
				projectName = Path.GetFileNameWithoutExtension(projectName);

			//if folder already has the same name, avoid double nesting. ignore if forceNewFolder
			if (parentDirectory.Name.Equals(projectName, StringComparison.OrdinalIgnoreCase))
			{
				// The parent is already named after the project. A forced new folder gets a unique
				// path from Path2.GetUniqueFilePath under the grandparent, and the file is named
				// after that folder, inside it.
				if (forceNewFolder)
				{
					projectName = Path2.GetUniqueFilePath(parentDirectory.Parent, projectName);
					parentDirectory = new DirectoryInfo(projectName);
					projectName = Path.ChangeExtension(parentDirectory.Name, FileDialogFilters.GarvetroDefaultExtension);
					projectName = Path.Combine(parentDirectory.FullName, projectName);
				}
				else
				{
					// The extension is added before the uniqueness check, so the check runs
					// against the project file name inside the existing folder, e.g. "Thesis" with
					// GarvetroDefaultExtension in "C:\Docs\Thesis".
					projectName = Path.ChangeExtension(projectName, FileDialogFilters.GarvetroDefaultExtension);
					projectName = Path2.GetUniqueFilePath(parentDirectory, projectName);
				}
			}
			else
			{
				// Usual case: a unique folder path is chosen under parentDirectory, and the
				// project file gets the folder's name and the default extension inside it.
				projectName = Path2.GetUniqueFilePath(parentDirectory, projectName);
				parentDirectory = new DirectoryInfo(projectName);
				projectName = Path.ChangeExtension(parentDirectory.Name, FileDialogFilters.GarvetroDefaultExtension);
				projectName = Path.Combine(parentDirectory.FullName, projectName);
			}

			var fileInfo = new FileInfo(projectName);

            // Creates the project folder only when it is missing. Existing folders are reused.
            if (!parentDirectory.Exists)
            {
				parentDirectory.Create();
			}

			var attachmentsDir = Path.Combine(parentDirectory.FullName, "Garvetro Attachments");
			if (!Directory.Exists(attachmentsDir))
			{
				// Logs the path and its length before the folder is created.
				ApplicationInsights.Telemetry.TrackTrace("Create Attachments folder", 
					("Attachments folder path - Length", attachmentsDir.Length.ToString()),
					("characters", attachmentsDir));

				Directory.CreateDirectory(attachmentsDir);
			}

			// Covers is nested inside the attachments folder and is created only if it is missing.
			attachmentsDir = Path.Combine(attachmentsDir, "Covers");
			if (!Directory.Exists(attachmentsDir))
			{
				ApplicationInsights.Telemetry.TrackTrace("Create Covers folder",
					("Covers folder path - Length", attachmentsDir.Length.ToString()),
					("characters", attachmentsDir));
				Directory.CreateDirectory(attachmentsDir);
			}
			return projectName;
		}
		public int IndexOf(Project item) => _innerList.IndexOf(item);
		/// <summary>
		/// This overload also compares MultiUserInstance, so the same database opened under another
		/// instance is not reported as loaded.
		/// </summary>
		public bool IsLoaded(DesktopProjectConfiguration desktopConfiguration) =>
			IsLoaded(desktopConfiguration.ConnectionIdentifier, desktopConfiguration.MultiUserInstance);

		/// <summary>
		/// Ignores MultiUserInstance: any loaded project with this identifier, compared
		/// case-insensitively, counts.
		/// </summary>
		public bool IsLoaded(string connectionIdentifier)
		{
			var project =
				from item in _innerList
				where (item.DesktopProjectConfiguration.ConnectionIdentifier != null &&
				  item.DesktopProjectConfiguration.ConnectionIdentifier.Equals(connectionIdentifier, StringComparison.OrdinalIgnoreCase))
				select item;

			return project.Any();
		}

		private bool IsLoaded(string connectionIdentifier, int multiUserInstance)
		{
			var project =
				from item in _innerList
				where (item.DesktopProjectConfiguration.ConnectionIdentifier != null &&
				  item.DesktopProjectConfiguration.ConnectionIdentifier.Equals(connectionIdentifier, StringComparison.OrdinalIgnoreCase) &&
					 item.DesktopProjectConfiguration.MultiUserInstance == multiUserInstance)
				select item;

			return project.Any();
		}

		/// <summary>
		/// Subscribes or unsubscribes Project_Disposed. Every path that adds to _innerList
		/// subscribes first.
		/// </summary>
		private void ObserveProject(Project project, bool start)
		{
			if (start)
				project.Disposed += Project_Disposed;
			else
				project.Disposed -= Project_Disposed;
		}
		/// <summary>
		/// No options, no progress and CancellationToken.None are passed on.
		/// </summary>
		public Task<Project> OpenAsync(DesktopProjectConfiguration configuration) => OpenAsync(configuration, null, null, CancellationToken.None);

		/// <summary>
		/// Passes null options, which the full overload treats as adding the project to the known
		/// projects.
		/// </summary>
		public Task<Project> OpenAsync(DesktopProjectConfiguration configuration, IProgress<PercentageAndTextProgressInfo> progress, CancellationToken cancellationToken) => OpenAsync(configuration, null, progress, cancellationToken);

		/// <summary>
		/// Opens a project from its configuration and returns the instance held in this collection.
		/// </summary>
		public async Task<Project> OpenAsync(DesktopProjectConfiguration configuration, OpenProjectOptions options, IProgress<PercentageAndTextProgressInfo> progress, CancellationToken cancellationToken)
		{
            if (configuration == null) throw new ArgumentNullException("configuration");
			// Only instance 0 reuses an already open project. Other MultiUserInstance values
			// always build a new Project.
			if (configuration.MultiUserInstance == 0 && IsLoaded(configuration))
			{
				// Uses the same match as IsLoaded(configuration), so First always finds the
				// project found there.
				return _innerList.First(item =>
					item.DesktopProjectConfiguration.ConnectionIdentifier != null &&
					item.DesktopProjectConfiguration.ConnectionIdentifier.Equals(configuration.ConnectionIdentifier, StringComparison.OrdinalIgnoreCase) &&
					item.DesktopProjectConfiguration.MultiUserInstance == configuration.MultiUserInstance);
			}

			// Readiness is checked before any engine state, such as SqlServerInfo, is changed.
			if (!await configuration.IsReadyToOpenAsync())
			{
				throw new ArgumentException("Cannot open this project. Check the DesktopProjectConfiguration first.");
			}

			// Take over the server info of the project
			if (configuration.ProjectType == ProjectType.DesktopSqlServer)
			{
				try
				{
					// Setting the engine's SqlServerInfo can fail. The catches below turn each
					// failure into an exception with the matching message and keep the original as
					// the inner exception.
					this.Engine.SqlServerInfo = configuration.SqlServerProjectInfo.SqlServerInfo;
				}
				catch (NotAllProjectsClosedException ex)
				{
					// other projects are open by other instances
					throw new InvalidOperationException(Strings.YouNeedToCloseAllProjectsToOpenThisProject, ex);
				}
				catch (InvalidOperationException ex)
				{
					// other projects are loaded within this instance
					throw new InvalidOperationException(Strings.SqlServerInfo_AlreadyConnectedToAnotherDbServer_CannotOpenProject, ex);
				}
				catch (DbServerLicenseException ex)
				{
					// Rethrown with the code LicensedFromAnotherDbServer.
					throw new DbServerLicenseException(Strings.SqlServerInfo_LicensedFromAnotherDbServer_CannotOpenProject, ex, DbServerLicenseExceptionCode.LicensedFromAnotherDbServer);
				}
			}

			// Make sure that the right Project will be created
			CheckEngineAndProjectTypeCompatibility(Engine.EngineType, configuration.ProjectType);

			Project project;
			switch (configuration.ProjectType)
			{
				case ProjectType.DesktopCloud:
					// OpenCloudProjectAsync already adds and observes the project. Only the timer
					// starts here.
					project = await OpenCloudProjectAsync(configuration, options, progress, cancellationToken);
					project.StartConcurrentUserInfoTimer();
					break;
				case ProjectType.DesktopSQLite:
				case ProjectType.DesktopSqlServer:
				case ProjectType.WordAddIn:
				case ProjectType.Volatile:
					project = new Project(Engine, configuration);

					// Loads the project through its PersistenceManager before it is observed or
					// listed. A failed load leaves nothing in the list.
					await project.PersistenceManager.LoadAsync(progress, cancellationToken);
					
					// Cannot be done inside the PersistenceManager, because projects with min version 5.4.14 do not have a FileAttachmentProtocol
					project.Addresses.MoveLeftBehindAttachments();

					ObserveProject(project, true);
					_innerList.Add(project);

					// DesktopCloud is excluded by the strict comparison because the cloud branch
					// starts its own timer.
					if (project.ProjectType < ProjectType.DesktopCloud)
					{
						project.StartConcurrentUserInfoTimer();
					}

					if (options == null || options.AddToKnownProjects)
					{
						// Unlike the cloud path, the Project itself is inserted at the front, and
						// the settings are not saved here.
						Engine.Settings.General.KnownProjects.Insert(0, project);
					}
					break;
				default:
					throw new ProjectTypeNotImplementedException();
			}
			// Runs for both branches after the project is listed. An exception here leaves the
			// project open in the list.
			await project.Contacts.InitializeAsync();
			
			await project.ProjectSettings.CheckForBibliographyGroupingSetUpdatesAsync();
			
			return project;
		}

		/// <summary>
		/// Removes the project without unsubscribing Disposed. A later dispose calls List.Remove
		/// again, which then finds nothing and returns false.
		/// </summary>
		internal void Remove(Project project)
		{
			_innerList.Remove(project);
		}

		/// <summary>
		/// Unsubscribes first, then drops the disposed project from the list.
		/// </summary>
		private void Project_Disposed(object sender, EventArgs e)
		{
			var project = (Project)sender;
			ObserveProject(project, false);
			_innerList.Remove(project);
		}

		#region IList<Project>, ICollection<Project>, IEnumerable<Project>

		void IList<Project>.Insert(int index, Project item) => throw new NotImplementedException();
		void IList<Project>.RemoveAt(int index) => throw new NotImplementedException();
		void ICollection<Project>.Add(Project item) => throw new NotImplementedException();
		void ICollection<Project>.Clear() => throw new NotImplementedException();
		/// <summary>
		/// Reported as read-only because the interface mutators here throw.
		/// </summary>
		bool ICollection<Project>.IsReadOnly => true;
		bool ICollection<Project>.Remove(Project item) => throw new NotImplementedException();
		/// <summary>
		/// Both enumerators iterate _innerList directly, in the order the projects were added.
		/// </summary>
		IEnumerator<Project> IEnumerable<Project>.GetEnumerator() => _innerList.GetEnumerator();
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => _innerList.GetEnumerator();
		#endregion
	}
}
