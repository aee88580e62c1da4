using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using ZenlaNia.Azure;
using ZenlaNia.Azure.Storage;
using ZenlaNia.Garvetro.Licensing;
using ZenlaNia.Resources;

namespace ZenlaNia.Garvetro
{
	/// <summary>
	/// The upper level information of a cloud project (DesktopProjectConfiguration.CloudProjectInfo): its key and
	/// name from the connection string, the web API client for the project's calls, the storage access tokens,
	/// and the state the server reports (minimum client version, save right, size). Every server call goes
	/// through <see cref="GarvetroWebApiClient"/> to the configured address; without a server it fails with the
	/// client's exception.
	/// </summary>
	public class CloudProjectInfo
	{
		HttpClient _webApiClient;
		Version _minClientVersion;

		public CloudProjectInfo(DesktopProjectConfiguration configuration, string connectionString)
		{
			DesktopProjectConfiguration = configuration;
			ConnectionString = connectionString;
			var builder = new CloudCSBuilder(connectionString);
			ProjectKey = builder.Key;
			ProjectName = builder.Name;
		}

		public DesktopProjectConfiguration DesktopProjectConfiguration { get; }

		public string ConnectionString { get; }

		/// <summary>A cloud project is identified by its key; the cache entries are stored under it too.</summary>
		public string ConnectionIdentifier => ProjectKey;

		public string ProjectKey { get; }

		public string ProjectName { get; }

		/// <summary>Why the project cannot be opened, from the last failed check; null when none failed.</summary>
		public string ErrorMessage { get; private set; }

		public AzureProjectAccess AccessTokens { get; set; }

		/// <summary>Set for a project just created on the server: it has no content to download yet.</summary>
		public bool IsEmptyProject { get; set; }

		/// <summary>The server forbids keeping a local copy of the project.</summary>
		public bool DontCache { get; private set; }

		/// <summary>Another user holds the save right of the project (ToggleProjectSaveEnabledDisabled).</summary>
		public bool IsSaveDisabledByAnotherUser { get; private set; }

		public string SaveDisabledByContactKey { get; private set; }

		public double? ProjectSizeInMb { get; private set; }

		/// <summary>The client for the project's calls; made on first use with the project key and the account's data center.</summary>
		public HttpClient WebApiClient
		{
			get
			{
				if (_webApiClient == null)
					_webApiClient = GarvetroWebApiClient.CreateProjectClient(ProjectKey, GarvetroAccount.DataCenterShortName);
				return _webApiClient;
			}
		}

		public event EventHandler<ChatMessage> ChatMessageReceived;

		public Task CreateWebClientAsync(string projectKey)
		{
			var previous = _webApiClient;
			_webApiClient = GarvetroWebApiClient.CreateProjectClient(projectKey ?? ProjectKey, GarvetroAccount.DataCenterShortName);
			previous?.Dispose();
			return Task.CompletedTask;
		}

		public async Task LoadAccessTokensAsync(CancellationToken cancellationToken)
		{
			var response = await WebApiClient.GetFromGarvetroApiAsync("ProjectAccessTokens", cancellationToken, true);
			response.EnsureSuccessStatusCode();
			AccessTokens = await response.Content.ReadAsAsync<AzureProjectAccess>(cancellationToken);
		}

		public async Task InitializeAsync(CancellationToken cancellationToken, bool loadSizeInMb = true)
		{
			await UpdateProjectInfoAsync(cancellationToken);
			if (loadSizeInMb)
				await GetProjectSizeInMbAsync(loadFromCloud: true);
		}

		public Task UpdateProjectInfoAsync() => UpdateProjectInfoAsync(CancellationToken.None);

		/// <summary>Reads the project's state from the server: minimum client version, whether it may be cached, who holds the save right.</summary>
		async Task UpdateProjectInfoAsync(CancellationToken cancellationToken)
		{
			var response = await WebApiClient.GetFromGarvetroApiAsync("ProjectInfo", cancellationToken, true);
			response.EnsureSuccessStatusCode();
			var info = await response.Content.ReadAsAsync<JObject>(cancellationToken);

			var minClientVersion = (string)info["MinClientVersion"];
			_minClientVersion = string.IsNullOrEmpty(minClientVersion) ? null : Version.Parse(minClientVersion);
			DontCache = (bool?)info["DontCache"] ?? false;
			SetSaveDisabledBy((string)info["SaveDisabledByContactKey"]);
		}

		void SetSaveDisabledBy(string contactKey)
		{
			SaveDisabledByContactKey = string.IsNullOrEmpty(contactKey) ? null : contactKey;
			IsSaveDisabledByAnotherUser = SaveDisabledByContactKey != null && SaveDisabledByContactKey != GarvetroAccount.ContactKey;
		}

		/// <summary>True when this client is at least the version the project requires; otherwise ErrorMessage says why.</summary>
		public async Task<bool> CheckProjectMinClientVersion()
		{
			await UpdateProjectInfoAsync(CancellationToken.None);
			if (_minClientVersion != null && Environment.InformationalVersion < _minClientVersion)
			{
				ErrorMessage = Strings.ProjectIsFromNewerVersion;
				return false;
			}
			ErrorMessage = null;
			return true;
		}

		/// <summary>Offline a cloud project opens only from its local copy.</summary>
		public bool CheckCacheAvailable() => LocalCacheInfo.Instance[ProjectKey] != LocalProjectCacheInfo.Empty;

		public bool CheckConnectedToCloud() => AblyConnectivity.CurrentConnectivityState == CloudConnectivityState.Connected;

		/// <summary>
		/// A local copy can be brought up to date when the server still holds the changes since its changeset
		/// (the same changeset diff the multi-user update reads); when the server no longer knows the changeset,
		/// the project is downloaded again.
		/// </summary>
		public async Task<bool> ValidateCache(long changesetNumber, string cacheVersion, DateTime cacheTime, CancellationToken cancellationToken)
		{
			var response = await WebApiClient.GetFromGarvetroApiAsync($"GarvetroEntities?operation=ChangesetDiffDesktopCloud&changeset={changesetNumber}", cancellationToken, true);
			if (response.StatusCode == HttpStatusCode.NotFound || response.StatusCode == HttpStatusCode.Gone)
				return false;
			response.EnsureSuccessStatusCode();
			return true;
		}

		/// <summary>The project's size on the server; asked again only with loadFromCloud or while unknown.</summary>
		public async Task<double?> GetProjectSizeInMbAsync(bool loadFromCloud = false)
		{
			if (loadFromCloud || ProjectSizeInMb == null)
			{
				var response = await WebApiClient.GetFromGarvetroApiAsync("ProjectSize", true);
				response.EnsureSuccessStatusCode();
				var sizeInBytes = await response.Content.ReadAsAsync<long?>();
				ProjectSizeInMb = sizeInBytes == null ? (double?)null : LongUtility.BytesToMegabytes(sizeInBytes.Value);
			}
			return ProjectSizeInMb;
		}

		/// <summary>A storage container for a one-off upload (ProcessRecycleBinItemsTask).</summary>
		public async Task<AzureBlobAccess> GetTemporaryContainerAsync()
		{
			var response = await WebApiClient.GetFromGarvetroApiAsync("getTemporaryContainer", true);
			response.EnsureSuccessStatusCode();
			return await response.Content.ReadAsAsync<AzureBlobAccess>();
		}

		/// <summary>Registers the signed-in user as a current user of the project.</summary>
		public async Task AddAsProjectUser()
		{
			var response = await WebApiClient.PostToGarvetroApiAsJsonAsync("AddProjectUser", new Dictionary<string, string> { { "ProjectKey", ProjectKey } }, true);
			response.EnsureSuccessStatusCode();
		}

		/// <summary>OnlineUsersChanged: the project's users changed, so the save right may have moved.</summary>
		public Task UpdateProjectUsersCallback(string projectKey) => UpdateProjectInfoAsync(CancellationToken.None);

		/// <summary>ToggleProjectSaveEnabledDisabled: the key is the contact who changed the save right, the value whether saving is enabled.</summary>
		public void ToggleSaveEnabledDisabledCallback(KeyValuePair<string, bool> contactAndIsSaveEnabled)
			=> SetSaveDisabledBy(contactAndIsSaveEnabled.Value ? null : contactAndIsSaveEnabled.Key);

		public void ReceivedChatMessageCallback(ChatMessage message) => ChatMessageReceived?.Invoke(this, message);
	}
}
