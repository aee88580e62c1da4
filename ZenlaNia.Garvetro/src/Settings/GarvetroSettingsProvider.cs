/*
 * Reads and writes settings values through two stores: a remote table-storage store built on
 * demand from account or project access tokens, and a local store (XML file, SQLite, SQL Server or
 * in-memory) chosen in the constructors from the engine or project type. Reads send properties not
 * marked desktop-only to the web store first, then use the local store for desktop-only
 * properties, or for everything when the web store gave nothing. Writes send non-desktop-only
 * values, plus values from earlier failed web writes, to the web store and then write everything
 * to the local store. Some successful web writes are announced through a web API post.
 * ReadSettings and ReadSettingsAsync gather properties from settings objects, fetch their values,
 * and apply them through SetPropertyValue, with broadcasting suspended until they finish.
 */
#region Using Directives

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZenlaNia.Azure;
using ZenlaNia.Garvetro.Licensing;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Drawing.Imaging;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using static ZenlaNia.ApplicationInsights.Telemetry;

#endregion

namespace ZenlaNia.Garvetro.Settings
{
	public class GarvetroSettingsProvider : IDisposable
	{
		#region Variables

		/// <summary>
		/// Set by InitializeUserSettingsProvider to the engine whose type and configuration chose
		/// the local store.
		/// </summary>
		private GarvetroEngine Engine { get; set; }

		/// <summary>
		/// Lazy makes ReadSettings return without reading anything. Only the synchronous
		/// ReadSettings checks this value.
		/// </summary>
		internal SettingsFetchType FetchType { get; set; }

		/// <summary>
		/// Serves as the fallback store and as the only store for desktop-only properties. It is
		/// null after Dispose, and also for DesktopCloud projects, whose initializer never assigns
		/// it.
		/// </summary>
		public GarvetroSettingsStore LocalStore { get; set; }

		/// <summary>
		/// True while web writes are waiting in the retry list to be sent again on the next write.
		/// </summary>
		public bool HasFailedWebStoreSettings => _failedWebStoreSettings.Any();

		/// <summary>
		/// GetWebStore builds a new store instance each time this is evaluated.
		/// </summary>
		public bool HasReadableStore
			=> (GetWebStore()?.IsAvailable ?? false) || (LocalStore?.IsAvailable ?? false);

		private bool _disposed;
		/// <summary>
		/// Set at the end of both initializers to whether the local store is in-memory. The
		/// store-only constructors leave it false.
		/// </summary>
		private bool _isVolalite;
		/// <summary>
		/// Holds values whose web write failed or was skipped while disconnected. The next web
		/// write unions them in, and the list is cleared on success or replaced with the whole
		/// attempted set on failure.
		/// </summary>
		private List<GarvetroSettingsPropertyValue> _failedWebStoreSettings = new List<GarvetroSettingsPropertyValue>();

		public Project Project { get; private set; }

		/// <summary>
		/// Passed as the third argument of the project-wide web store, where user settings pass
		/// "Settings" and project-user settings pass the contact key.
		/// </summary>
		public const string ProjectSettings = "ProjectSettings";

		/// <summary>
		/// Decides which web store GetWebStore builds and whether web writes are broadcast. The
		/// first constructor leaves it at the enum's default.
		/// </summary>
		protected GarvetroSettingsType SettingsType { get; set; }

		/// <summary>
		/// Use this delegate to set a custom WebStoreFactory during tests.
		/// </summary>
		internal Func<TableStorageSettingsStore> WebStoreFactory { get; set; }

		#endregion
		#region Constructors

		/// <summary>
		/// A null store is replaced by an in-memory one, so LocalStore is never null right after
		/// construction.
		/// </summary>
		public GarvetroSettingsProvider(GarvetroSettingsStore store, SettingsFetchType fetchType = SettingsFetchType.Eager)
		{
			if (store == null)
			{
				store = new InMemorySettingsStore(IdentityType.Windows);
			}

			LocalStore = store;
			FetchType = fetchType;
		}

		public GarvetroSettingsProvider(GarvetroSettingsStore store, GarvetroSettingsType settingsType) : this(store, SettingsFetchType.Eager, settingsType) { }

		public GarvetroSettingsProvider(GarvetroSettingsStore store, SettingsFetchType fetchType, GarvetroSettingsType settingsType)
		{
			if (store == null)
			{
				store = new InMemorySettingsStore(IdentityType.Windows);
			}

			LocalStore = store;
			FetchType = fetchType;
			SettingsType = settingsType;
		}

		/// <summary>
		/// Project setting types are rejected here, because GetWebStore needs a Project for them.
		/// The local store is chosen from the engine type.
		/// </summary>
		public GarvetroSettingsProvider(GarvetroEngine engine, GarvetroSettingsType settingsType)
		{
			if (settingsType == GarvetroSettingsType.Project || settingsType == GarvetroSettingsType.ProjectUser)
			{
				throw new System.NotSupportedException();
			}

			// Set SettingsType
			SettingsType = settingsType;

			// Init UserSettingsProvider
			InitializeUserSettingsProvider(engine, settingsType);
		}

		/// <summary>
		/// The project is kept so that GetWebStore can build the cloud store from its access
		/// tokens. Only project setting types are accepted.
		/// </summary>
		public GarvetroSettingsProvider(Project project, GarvetroSettingsType settingsType)
		{
			// SaveProjectSettings
			if (settingsType != GarvetroSettingsType.Project && settingsType != GarvetroSettingsType.ProjectUser)
			{
				throw new System.NotSupportedException();
			}

			// Set Project
			Project = project;

			// Set SettingsType
			SettingsType = settingsType;

			// Init SaveProjectSettings
			InitializeProjectSettingsProvider(project, settingsType);
		}

		#endregion

		#region Methods

		/// <summary>
		/// Only values whose property has CloudSync set are sent. They are grouped by SettingName,
		/// and one post is made per group, with the group key as Key and a JSON array of the value
		/// names as Value. For example, CloudSync values A and B of setting "UI" and C of "Engine"
		/// give two posts, one carrying ["A","B"].
		/// </summary>
		public async Task BroadcastSettingChangeAsync(IEnumerable<GarvetroSettingsPropertyValue> collection)
		{
			if (collection.Where(val => val.Property.CloudSync).GroupBy(group => group.Property.SettingName).ToList() is var actionableList && !actionableList.Any()) return;
			// The trace names every value in the collection, including those filtered out above.
			TrackTrace($"BroadcastSettingChangeAsync: {collection.Select(p => p.Name).ToString(";")}");
			foreach (var item in actionableList)
			{
				var data = new JObject
				{
					["ProjectKey"] = Project?.Key,
					["Key"] = item.Key,
					["Value"] = JsonConvert.SerializeObject(item.Select(a => a.Name)),
					["Type"] = (int)SettingsType,
					["ConnectionId"] = GarvetroEngine.AblyClient.ConnectionId
				};

				// A failed post is logged and does not stop the posts for the remaining groups.
				try
				{
					await GarvetroAccount.WebApiClient.PostToGarvetroApiAsJsonAsync("BroadcastSettingChange", data);
				}
				catch (Exception e)
				{
					TrackException(e);
				}
			}
		}

		/// <summary>
		/// Re-runs the user initializer with an explicit folder, so LocalStore becomes a new store
		/// at that location. Values in the previous store are not copied, and the folder only
		/// matters for desktop and portable engines.
		/// </summary>
		public void ChangeUserSettingsStoreFilePath(GarvetroEngine engine, string folder) => InitializeUserSettingsProvider(engine, SettingsType, System.IO.Path.Combine(folder, GarvetroDesktopEngineConfiguration.SettingsFolderName));

		public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }

		/// <summary>
		/// Only drops the project and store references; the stores themselves are not disposed. A
		/// second call does nothing.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (_disposed) return;

			if (disposing)
			{
				Project = null;
				LocalStore = null;
			}

			_disposed = true;
		}

		/// <summary>
		/// Uses the web store whenever one can be built, without checking IsAvailable. If the web
		/// store holds no value, it reads the local store instead. The result is never null, but
		/// its SerializedValue may be, and IsDirty is false so it is not treated as a pending
		/// change.
		/// </summary>
		internal GarvetroSettingsPropertyValue GetCustomPropertyValue(GarvetroSettingsProperty settingsProperty)
		{
			var store = GetWebStore() ?? LocalStore;
			var value = store.Read(settingsProperty, CancellationToken.None);

			if (value == null && store is TableStorageSettingsStore && LocalStore != null)
			{
				store = LocalStore;
				value = store.Read(settingsProperty, CancellationToken.None);
			}

			return new GarvetroSettingsPropertyValue(settingsProperty)
			{
				SerializedValue = value,
				IsDirty = false
			};
		}

		/// <summary>
		/// Asynchronous form of GetCustomPropertyValue with the same web-then-local fallback.
		/// </summary>
		internal async Task<GarvetroSettingsPropertyValue> GetCustomPropertyValueAsync(GarvetroSettingsProperty settingsProperty)
		{
			var store = GetWebStore() ?? LocalStore;
			var value = await store.ReadAsync(settingsProperty, CancellationToken.None);

			if (value == null && store is TableStorageSettingsStore && LocalStore != null)
			{
				store = LocalStore;
				value = await store.ReadAsync(settingsProperty, CancellationToken.None);
			}

			return new GarvetroSettingsPropertyValue(settingsProperty)
			{
				SerializedValue = value,
				IsDirty = false
			};
		}

		/// <summary>
		/// Returns null when neither store holds a value for the property.
		/// </summary>
		internal GarvetroSettingsPropertyValue GetPropertyValue(GarvetroSettingsProperty settingsProperty) => GetPropertyValues(new List<GarvetroSettingsProperty> { settingsProperty }).FirstOrDefault();

		internal GarvetroSettingsPropertyValueCollection GetPropertyValues(GarvetroSettingsPropertyCollection collection)
		{
			var list = GetPropertyValues(collection.Cast<GarvetroSettingsProperty>());
			var pvc = new GarvetroSettingsPropertyValueCollection();
			foreach (var item in list)
				pvc.Add(item);
			return pvc;
		}

		/// <summary>
		/// Desktop-only properties are read only from the local store. Any others go to the web
		/// store when it is available. A web failure yields null, because web reads do not throw,
		/// and the whole collection is then read locally. If the web store returned a list, even an
		/// empty one, and there are no desktop-only properties, the local store is never consulted.
		/// Example: A (synced) and B (desktop-only): the web store returns A, and the local read of
		/// B is appended.
		/// </summary>
		internal IEnumerable<GarvetroSettingsPropertyValue> GetPropertyValues(IEnumerable<GarvetroSettingsProperty> collection)
		{
			if (collection == null) return null;
			var propertyValues = default(IEnumerable<GarvetroSettingsPropertyValue>);
			// This is a deferred query, so it is re-evaluated each time it is used below.
			var desktopOnly = collection.Where(property => property.DesktopOnly);

			var webStore = GetWebStore();
			if (webStore != null && webStore.IsAvailable
				&& collection.Except(desktopOnly).Any())
			{
				propertyValues = GetPropertyValues(collection.Except(desktopOnly), webStore, false);
				if (propertyValues != null && !desktopOnly.Any())
					return propertyValues;
			}

			// Local reads pass throwOnError, so local store exceptions reach the caller.
			if (LocalStore != null && LocalStore.IsAvailable)
			{
				if (propertyValues != null && propertyValues.Any())
					propertyValues = propertyValues.Concat(GetPropertyValues(desktopOnly, LocalStore, true));
				else
					propertyValues = GetPropertyValues(collection, LocalStore, true);

				if (propertyValues != null)
					return propertyValues;
			}
			// Reached when no local store is readable. The method then returns the web result, or
			// an empty sequence.
			TrackTrace("GetPropertyValues return null", properties: new { Properties = collection.Select(item => item == null ? "" : item.Name).ToString(";") });

			return propertyValues ?? Enumerable.Empty<GarvetroSettingsPropertyValue>();
		}

		/// <summary>
		/// Returns null for an empty collection, which lets the public overload skip a store
		/// entirely. Properties whose Key is missing from the store's dictionary get no entry, so
		/// callers apply their defaults. Errors are logged and rethrown only when throwOnError is
		/// set; otherwise the method returns null.
		/// </summary>
		private IEnumerable<GarvetroSettingsPropertyValue> GetPropertyValues(IEnumerable<GarvetroSettingsProperty> collection, GarvetroSettingsStore store, bool throwOnError)
		{
			try
			{
				if (!collection.Any())
					return null;

				var values = store.Read(collection, CancellationToken.None);
				var propertyValues = new List<GarvetroSettingsPropertyValue>();

				foreach (var property in collection)
				{
					var propertyValue = new GarvetroSettingsPropertyValue(property);
					if (values.TryGetValue(property.Key, out var serializedValue))
					{
						propertyValue.SerializedValue = serializedValue;
						propertyValues.Add(propertyValue);
					}
				}
				return propertyValues;
			}
			catch (Exception e)
			{
				TrackException(e);
				if (throwOnError) throw;
			}

			return null;
		}

		/// <summary>
		/// A null result is treated as no stored values.
		/// </summary>
		internal async Task<GarvetroSettingsPropertyValueCollection> GetPropertyValuesAsync(GarvetroSettingsPropertyCollection collection)
		{
			var list = await GetPropertyValuesAsync(collection.Cast<GarvetroSettingsProperty>()) ?? Enumerable.Empty<GarvetroSettingsPropertyValue>();
			var pvc = new GarvetroSettingsPropertyValueCollection();
			foreach (var item in list)
				pvc.Add(item);
			return pvc;
		}

		internal async Task<GarvetroSettingsPropertyValue> GetPropertyValueAsync(GarvetroSettingsProperty settingsProperty) => (await GetPropertyValuesAsync(new List<GarvetroSettingsProperty> { settingsProperty }) ?? Enumerable.Empty<GarvetroSettingsPropertyValue>()).FirstOrDefault();

		/// <summary>
		/// Unlike the synchronous overload, this skips the web store on the first desktop login,
		/// and it starts from an empty list. It therefore returns that empty list when neither
		/// store is available, and null only when the web read failed and no local store can be
		/// read.
		/// </summary>
		internal async Task<IEnumerable<GarvetroSettingsPropertyValue>> GetPropertyValuesAsync(IEnumerable<GarvetroSettingsProperty> collection, CancellationToken cancellationToken = default)
		{
			var propertyValues = new List<GarvetroSettingsPropertyValue>();
			var desktopOnly = collection.Where(property => property.DesktopOnly);

			var webStore = GarvetroAccount.IsFirstDesktopLogin ? null : GetWebStore();
			if (webStore != null && webStore.IsAvailable)
			{
				propertyValues = await GetPropertyValuesAsync(collection.Except(desktopOnly), webStore, false, cancellationToken);
				// A web list with no desktop-only properties is final, even if it is empty.
				if (propertyValues != null && desktopOnly.Count() == 0)
					return propertyValues;
			}

			if (LocalStore != null && LocalStore.IsAvailable)
			{
				// If the web store gave values, only desktop-only ones are added from the local
				// store; otherwise the whole collection is read locally.
				if (propertyValues != null && propertyValues.Any())
					propertyValues = (propertyValues.Concat(await GetPropertyValuesAsync(desktopOnly, LocalStore, true, cancellationToken))).ToList();
				else
					propertyValues = await GetPropertyValuesAsync(collection, LocalStore, true, cancellationToken);

				if (propertyValues != null) return propertyValues;
			}

			TrackTrace("GetPropertyValues return null", properties: new { Properties = collection.Select(item => item.Name).ToString(";") });

			// May be null when neither store is available. Callers take that as no stored values.
			return propertyValues;
		}

		/// <summary>
		/// There is no empty-input check here, so an empty collection still calls ReadAsync on the
		/// store. Missing keys are skipped, as in the synchronous version.
		/// </summary>
		private async Task<List<GarvetroSettingsPropertyValue>> GetPropertyValuesAsync(IEnumerable<GarvetroSettingsProperty> collection, GarvetroSettingsStore store, bool throwOnError, CancellationToken cancellationToken)
		{
			try
			{
				var values = await store.ReadAsync(collection, cancellationToken);
				var propertyValues = new List<GarvetroSettingsPropertyValue>();

				foreach (var property in collection)
				{
					var propertyValue = new GarvetroSettingsPropertyValue(property);
					if (values.TryGetValue(property.Key, out var serializedValue))
					{
						propertyValue.SerializedValue = serializedValue;
						propertyValues.Add(propertyValue);
					}
				}
				return propertyValues;
			}
			catch (Exception e)
			{
				TrackException(e);

				if (throwOnError) throw;
			}
			return null;
		}

		/// <summary>
		/// A test factory takes precedence, and design time yields no store. Engine and UI settings
		/// need a non-in-memory local store and signed-in user info. Project settings need cloud
		/// project info with access tokens. Any other type, or any exception (logged as a warning),
		/// gives null.
		/// </summary>
		public TableStorageSettingsStore GetWebStore()
		{
			try
			{
				if (WebStoreFactory != null) return WebStoreFactory();
				if (Environment.DesignTime) return null;

				switch (SettingsType)
				{
					case GarvetroSettingsType.Engine:
					case GarvetroSettingsType.UI:
						// An in-memory local store (add-in, volatile or missing desktop
						// configuration) means user settings are never sent to the web store.
						if (LocalStore is InMemorySettingsStore) return null;
						if (GarvetroAccount.UserInfo == null) return null;

						return new TableStorageSettingsStore(
							GarvetroAccount.UserInfo.UserSettingsAccess.Uri,
							GarvetroAccount.UserInfo.UserSettingsAccess.SharedAccessSignature,
							"Settings");
					case GarvetroSettingsType.Project:
						if (Project?.DesktopProjectConfiguration?.CloudProjectInfo == null
							|| Project.DesktopProjectConfiguration.CloudProjectInfo.AccessTokens == null)
							return null;

						return new TableStorageSettingsStore(
							Project.DesktopProjectConfiguration.CloudProjectInfo.AccessTokens.ProjectSettings.Uri,
							Project.DesktopProjectConfiguration.CloudProjectInfo.AccessTokens.ProjectSettings.SharedAccessSignature,
							ProjectSettings,
							async c =>
							{
								await Project.DesktopProjectConfiguration.CloudProjectInfo.LoadAccessTokensAsync(c);
								return Project.DesktopProjectConfiguration.CloudProjectInfo.AccessTokens.ProjectSettings.SharedAccessSignature;
							});
					case GarvetroSettingsType.ProjectUser:
						if (Project?.DesktopProjectConfiguration?.CloudProjectInfo == null
							|| Project.DesktopProjectConfiguration.CloudProjectInfo.AccessTokens == null)
							return null;

						return new TableStorageSettingsStore(
							Project.DesktopProjectConfiguration.CloudProjectInfo.AccessTokens.ProjectUserSettings.Uri,
							Project.DesktopProjectConfiguration.CloudProjectInfo.AccessTokens.ProjectUserSettings.SharedAccessSignature,
							GarvetroAccount.ContactKey,
							async c =>
							{
								await Project.DesktopProjectConfiguration.CloudProjectInfo.LoadAccessTokensAsync(c);
								return Project.DesktopProjectConfiguration.CloudProjectInfo.AccessTokens.ProjectUserSettings.SharedAccessSignature;
							});
				}
			}
			catch (Exception e)
			{
				TrackException(e, severityLevel: ApplicationInsights.SeverityLevel.Warning);
			}
			return null;
		}

		/// <summary>
		/// For desktop and portable engines the file name comes from the type's enum name: UI gives
		/// "UISettings.cus" in the user settings folder, or in the given folder. A missing desktop
		/// configuration falls back to an in-memory store with a warning. Engine types not listed
		/// throw NotImplementedException.
		/// </summary>
		private void InitializeUserSettingsProvider(GarvetroEngine engine, GarvetroSettingsType settingsType, string folder = null)
		{
			// Set SettingsType
			SettingsType = settingsType;
			Engine = engine;

			switch (engine.EngineType)
			{
				case GarvetroEngineType.Desktop:
				case GarvetroEngineType.Portable:
					var filepath = settingsType + "Settings.cus";

					if (engine.DesktopEngineConfiguration == null)
					{
						TrackTrace("InitializeUserSettingsProvider: engine.DesktopEngineConfiguration == null", severityLevel: ApplicationInsights.SeverityLevel.Warning);
						LocalStore = new InMemorySettingsStore(IdentityType.Windows);
						break;
					}
					if (string.IsNullOrEmpty(folder))
						folder = engine.DesktopEngineConfiguration.GetFolderPath(GarvetroFolder.UserSettings);
					var path = System.IO.Path.Combine(folder, filepath);
					LocalStore = new XmlSettingsStore(path, IdentityType.Windows);

					TrackTrace("InitializeUserSettingsProvider (XmlSettingsStore)", properties: new { Type = SettingsType, path });
					break;

				case GarvetroEngineType.WordAddIn:
				case GarvetroEngineType.Volatile:
					LocalStore = new InMemorySettingsStore(IdentityType.Windows);
					break;

				default:
					throw new NotImplementedException($"{"InitializeUserSettingsProvider"} is not implemented for {nameof(GarvetroEngineType)}.{engine.EngineType}");
			}

			// This is evaluated after every branch, so it reflects whichever store the switch
			// produced.
			_isVolalite = LocalStore is InMemorySettingsStore;
		}

		/// <summary>
		/// SQLite projects use their file with a name built from the type, for example
		/// "ProjectUserSettings". SQL Server projects pass the original connection string to the
		/// store. DesktopCloud leaves LocalStore unassigned, so such projects read and write only
		/// through the web store.
		/// </summary>
		private void InitializeProjectSettingsProvider(Project project, GarvetroSettingsType settingsType)
		{
			switch (project.ProjectType)
			{
				case ProjectType.DesktopSQLite:
					if (project.DesktopProjectConfiguration == null || project.DesktopProjectConfiguration.SQLiteProjectInfo == null)
					{
						LocalStore = new InMemorySettingsStore(IdentityType.Windows);
						break;
					}
					var path = project.DesktopProjectConfiguration.SQLiteProjectInfo.FilePath;
					LocalStore = new SQLiteSettingsStore(path, settingsType + "Settings");
					TrackTrace("InitializeProjectSettingsProvider (SQLiteSettingsStore)", properties: new { Type = SettingsType, Path = path });
					break;

				case ProjectType.DesktopSqlServer:
					var s = project.DesktopProjectConfiguration.SqlServerProjectInfo.ConnectionString;
					var connectionString = s;
					try
					{
						// This reformatted string only feeds the trace below; the store receives
						// the unmodified connection string.
						connectionString = new SqlCSBuilder(connectionString).ToString(true, PasswordHandling.Hide);
					}
					catch { }

					TrackTrace("InitializeProjectSettingsProvider (SqlServerSettingsStore)", properties: new { Type = SettingsType, ConnectionString = connectionString });
					LocalStore = new SqlServerSettingsStore(s, settingsType + "Settings");
					break;

				case ProjectType.WordAddIn:
				case ProjectType.Volatile:
					LocalStore = new InMemorySettingsStore(IdentityType.Windows);
					break;

				case ProjectType.DesktopCloud:
					break;

				default:
					throw new NotImplementedException($"{"InitializeProjectSettingsProvider"} is not implemented for {nameof(ProjectType)}.{project.ProjectType}");
			}

			_isVolalite = LocalStore is InMemorySettingsStore;
		}

		/// <summary>
		/// Read settings if the SettingsStore has been initialized.
		/// </summary>
		/// <param name="settings">The settings to read values into.</param>
		public void ReadSettings(params GarvetroSettingsBase[] settings)
		{
			// Broadcasting is suspended on each non-null setting before any read, and the finally
			// block resumes it even when reading throws.
			if (FetchType == SettingsFetchType.Lazy) return;

			try
			{
				var propertiesToRead = new List<GarvetroSettingsProperty>();

				foreach (var setting in settings)
				{
					if (setting == null) continue;

					setting.SuspendBroadcasting();

					foreach (GarvetroSettingsProperty property in setting.Properties)
						propertiesToRead.Add(property);
				}

				// One combined read covers the properties of every setting passed in.
				var propertyValues = GetPropertyValues(propertiesToRead);

				foreach (GarvetroSettingsBase setting in settings)
				{
					if (setting == null) continue;
					foreach (GarvetroSettingsProperty property in setting.Properties)
					{
						// A property is applied when the store had a value for it, when the
						// setting has no value entry for it, or when that entry was never
						// deserialized. A property missing from the store whose entry is already
						// deserialized keeps its current value instead of being reset to default.
						if (propertyValues.Any(item => item.Property == property)
							|| !setting.PropertyValues.Any(p => p.Name == property.Name)
							|| !setting.PropertyValues[property.Name].Deserialized)
						{
							GarvetroSettingsPropertyValue settingsPropertyValue = propertyValues.FirstOrDefault(item => item.Property == property);

							SetPropertyValue(setting, settingsPropertyValue, property);
						}
					}

					// Clearing dirty flags after loading stops freshly read values from being
					// treated as unsaved changes.
					foreach (GarvetroSettingsPropertyValue currentPropertyValue in setting.PropertyValues)
						currentPropertyValue.IsDirty = false;
				}
			}
			finally
			{
				settings.ForEach(setting => { setting?.ResumeBroadcasting(); });
			}
		}

		/// <summary>
		/// Read value of a <see cref="GarvetroSettingsProperty"/> into the specified <see cref="GarvetroSettingsBase"/> if the SettingsStore has been initialized.
		/// </summary>
		/// <param name="settings">The settings to read values into.</param>
		public void ReadProperties(GarvetroSettingsBase setting, params GarvetroSettingsProperty[] collection)
		{
			var propertyValues = GetPropertyValues(collection);

			foreach (var property in collection)
			{
				var settingsPropertyValue = propertyValues.FirstOrDefault(item => item.Property == property);
				SetPropertyValue(setting, settingsPropertyValue, property);
			}

			foreach (var currentPropertyValue in setting.PropertyValues)
				currentPropertyValue.IsDirty = false;
		}

		/// <summary>
		/// Read settings if the SettingsStore has been initialized.
		/// </summary>
		/// <param name="settings">The settings to read values into.</param>
		public async Task ReadSettingsAsync(CancellationToken cancellationToken, params GarvetroSettingsBase[] settings)
		{
			try
			{
				var propertiesToRead = new List<GarvetroSettingsProperty>();

				foreach (var setting in settings)
				{
					if (setting == null) continue;

					setting.SuspendBroadcasting();

					foreach (GarvetroSettingsProperty property in setting.Properties)
						propertiesToRead.Add(property);
				}

				var propertyValues = await GetPropertyValuesAsync(propertiesToRead, cancellationToken) ?? Enumerable.Empty<GarvetroSettingsPropertyValue>();

				foreach (GarvetroSettingsBase setting in settings)
				{
					if (setting == null) continue;
					foreach (GarvetroSettingsProperty property in setting.Properties)
					{
						if (propertyValues.Any(item => item.Property == property)
							|| !setting.PropertyValues.Any(p => p.Name == property.Name)
							|| !setting.PropertyValues[property.Name].Deserialized)
						{
							GarvetroSettingsPropertyValue settingsPropertyValue = propertyValues.FirstOrDefault(item => item.Property == property);

							SetPropertyValue(setting, settingsPropertyValue, property);
						}
					}

					foreach (GarvetroSettingsPropertyValue currentPropertyValue in setting.PropertyValues)
						currentPropertyValue.IsDirty = false;
				}
			}
			finally
			{
				settings.ForEach(setting => { setting?.ResumeBroadcasting(); });
			}
		}

		/// <summary>
		/// Read value of a <see cref="GarvetroSettingsProperty"/> into the specified <see cref="GarvetroSettingsBase"/> if the SettingsStore has been initialized.
		/// </summary>
		/// <param name="settings">The settings to read values into.</param>
		public async Task ReadPropertiesAsync(CancellationToken cancellationToken, GarvetroSettingsBase setting, params GarvetroSettingsProperty[] collection)
		{
			var propertyValues = await GetPropertyValuesAsync(collection, cancellationToken) ?? Enumerable.Empty<GarvetroSettingsPropertyValue>();

			foreach (var property in collection)
			{
				var settingsPropertyValue = propertyValues.FirstOrDefault(item => item.Property == property);
				SetPropertyValue(setting, settingsPropertyValue, property);
			}

			foreach (var currentPropertyValue in setting.PropertyValues)
				currentPropertyValue.IsDirty = false;
		}


		/// <summary>
		/// Writable CLR properties are set through reflection. If that throws, the failure is
		/// logged and the default is assigned through the indexer. Other properties go through the
		/// indexer directly. When a stored value exists, its serialized text is also copied onto
		/// the setting's own value entry, if it has one.
		/// </summary>
		private void SetPropertyValue(GarvetroSettingsBase setting, GarvetroSettingsPropertyValue settingsPropertyValue, GarvetroSettingsProperty property)
		{
			// Ignore invalid settings to ensure backwards compability
			if (property == null) return;

			if (property.PropertyInfo != null && property.PropertyInfo.CanWrite)
			{
				try
				{
					if (settingsPropertyValue == null)
					{
						// Special case for the TelemetryScope. In-memory mode will never read related setting and always symbolize that no scope should be setup.
						if (_isVolalite && property.Name == nameof(GarvetroSettingsUI.TelemetryScope))
							return;

						// With no stored value, the property's default replaces whatever value it
						// held.
						property.PropertyInfo.SetValue(setting, property.DefaultValue);
					}
					else
					{
						property.PropertyInfo.SetValue(setting, settingsPropertyValue.PropertyValue);
						var currentSettingsPropertyValue = setting.PropertyValues[property.Name];
						if (currentSettingsPropertyValue != null)
							currentSettingsPropertyValue.SerializedValue = settingsPropertyValue.SerializedValue;
					}
				}
				catch (Exception e)
				{
					TrackException(e, properties: new { property = property.Name });
					setting[property.Name] = property.DefaultValue;
				}
			}
			else
			{
				if (settingsPropertyValue == null)
					setting[property.Name] = property.DefaultValue;
				else
				{
					setting[property.Name] = settingsPropertyValue.PropertyValue;
					var currentSettingsPropertyValue = setting.PropertyValues[property.Name];
					if (currentSettingsPropertyValue != null)
						currentSettingsPropertyValue.SerializedValue = settingsPropertyValue.SerializedValue;
				}
			}
		}

		/// <summary>
		/// Web writes are skipped while disconnected. A skipped or failed web write puts the whole
		/// attempted set into the retry list. Example: A and desktop-only B are written while
		/// offline, so the list becomes [A]. A later online write of C sends C and A, and clears
		/// the list on success. The local write always follows, and its exceptions reach the
		/// caller.
		/// </summary>
		internal void WritePropertyValues(IEnumerable<GarvetroSettingsPropertyValue> collection)
		{
			var desktopOnly = collection.Where(propertyValue => propertyValue.Property.DesktopOnly);
			var webStore = GetWebStore();
			if (webStore != null)
			{
				// The Union removes duplicates using the value objects' default equality.
				var webResourceCollection = collection.Except(desktopOnly).Union(_failedWebStoreSettings);

				if (AblyConnectivity.CurrentConnectivityState != CloudConnectivityState.Disconnected
					&& WritePropertyValues(webResourceCollection, webStore, false))
					_failedWebStoreSettings.Clear();
				else
					_failedWebStoreSettings = webResourceCollection.ToList();
			}

			WritePropertyValues(collection, LocalStore, true);
		}

		/// <summary>
		/// Asynchronous form of WritePropertyValues, with the same retry-list handling.
		/// </summary>
		internal async Task WritePropertyValuesAsync(IEnumerable<GarvetroSettingsPropertyValue> collection, CancellationToken cancellationToken)
		{
			var desktopOnly = collection.Where(propertyValue => propertyValue.Property.DesktopOnly);
			var webStore = GetWebStore();
			if (webStore != null)
			{
				var dirty = collection.Except(desktopOnly).Union(_failedWebStoreSettings);

				if (AblyConnectivity.CurrentConnectivityState != CloudConnectivityState.Disconnected
					&& await WritePropertyValuesAsync(dirty, webStore, false, cancellationToken))
					_failedWebStoreSettings.Clear();
				else
					_failedWebStoreSettings = dirty.ToList();
			}

			await WritePropertyValuesAsync(collection, LocalStore, true, cancellationToken);
		}

		/// <summary>
		/// A null store or an empty collection counts as success. Only web-store writes may be
		/// broadcast, and only for Engine, Project or ProjectUser settings. A project with an empty
		/// key, or one that is not DesktopCloud, is not broadcast. Cancellation is logged and
		/// returns false, even when throwOnError is set.
		/// </summary>
		internal async Task<bool> WritePropertyValuesAsync(IEnumerable<GarvetroSettingsPropertyValue> collection, GarvetroSettingsStore store, bool throwOnError, CancellationToken cancellationToken)
		{
			if (store == null || !collection.Any()) return true;

			try
			{
				await store.WriteAsync(collection);

				if (store is TableStorageSettingsStore)
				{
					// Only broadcast changes if they are relevant for the running desktop engine or project.
					if (SettingsType != GarvetroSettingsType.Engine
						&& SettingsType != GarvetroSettingsType.Project
						&& SettingsType != GarvetroSettingsType.ProjectUser)
						return true;

					// Only Broadcast Project wide changes and changes that affect all clients in the project.
					if (Project != null && string.IsNullOrEmpty(Project.Key))
						return true;

					// Only broadcast for DesktopCloud type projects.
					if (Project != null && Project.ProjectType != ProjectType.DesktopCloud)
						return true;

					await BroadcastSettingChangeAsync(collection);
				}

				return true;
			}
			catch (TaskCanceledException te)
			{
				TrackException(te, severityLevel: ApplicationInsights.SeverityLevel.Information);
				return false;
			}
			catch (Exception e)
			{
				TrackException(e, severityLevel: ApplicationInsights.SeverityLevel.Warning);
				if (throwOnError) throw;
				return false;
			}
		}

		/// <summary>
		/// Synchronous twin of the method above. Here the broadcast is started without being
		/// awaited, so its outcome never changes the return value.
		/// </summary>
		internal bool WritePropertyValues(IEnumerable<GarvetroSettingsPropertyValue> collection, GarvetroSettingsStore store, bool throwOnError)
		{
			if (store == null || !collection.Any()) return true;

			try
			{
				store.Write(collection);

				if (store is TableStorageSettingsStore)
				{
					// Only broadcast changes if they are relevant for the running desktop engine or project.
					if (SettingsType != GarvetroSettingsType.Engine
						&& SettingsType != GarvetroSettingsType.Project
						&& SettingsType != GarvetroSettingsType.ProjectUser)
						return true;

					// Only Broadcast Project wide changes and changes that affect all clients in the project.
					if (Project != null && string.IsNullOrEmpty(Project.Key))
						return true;

					// Only broadcast for DesktopCloud type projects.
					if (Project != null && Project.ProjectType != ProjectType.DesktopCloud)
						return true;

					BroadcastSettingChangeAsync(collection);
				}

				return true;
			}
			catch (TaskCanceledException te)
			{
				TrackException(te, severityLevel: ApplicationInsights.SeverityLevel.Information);
				return false;
			}
			catch (Exception e)
			{
				TrackException(e, severityLevel: ApplicationInsights.SeverityLevel.Warning);
				if (throwOnError) throw;
				return false;
			}
		}

		/// <summary>
		/// Stores the specified settings into the currently registered provider.
		/// </summary>
		/// <param name="settings"></param>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public async Task WriteSettingsAsync(GarvetroSettingsStore store, bool ignoreDirtyState, CancellationToken cancellationToken, params GarvetroSettingsBase[] settings)
		{
			var values = settings.Where(setting => setting != null).SelectMany(setting => setting.PropertyValues, (setting, propertyValue) => propertyValue);

			if (!ignoreDirtyState)
			{
				foreach (GarvetroSettingsPropertyValue propertyValue in values)
				{
					propertyValue.RefreshDirtyState(true);
				}

				values = values.Where(propertyValue => propertyValue.IsDirty);
			}

			if (store == null)
			{
				await WritePropertyValuesAsync(values, cancellationToken);
			}
			else
			{
				await WritePropertyValuesAsync(values, store, true, cancellationToken);
			}

			// The deferred filter is evaluated again here. Dirty flags are cleared even when the
			// write returned false, as on cancellation.
			foreach (GarvetroSettingsPropertyValue propertyValue in values)
			{
				propertyValue.IsDirty = false;
			}
		}
		#endregion
	}
}
