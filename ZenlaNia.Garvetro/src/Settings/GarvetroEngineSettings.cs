/*
 * Holds the engine's settings groups, each created on first use over one shared
 * GarvetroSettingsProvider, and coordinates loading, migrating, reloading, resetting, saving,
 * import and export. LoadAsync reads the UI group first. It then either reads every group from the
 * provider's store or migrates a converted legacy file. After that it wires change observers, sets
 * up SQL server info, waits for licenses, checks organization updates and pushes culture, font and
 * support key into process-wide statics. Import and Export map the subsets chosen by
 * SettingsImportExportOptions to and from an XML document rooted at XmlRootName. ReloadAsync
 * rereads the existing groups and raises SettingsReloaded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using Newtonsoft.Json;
using ZenlaNia.ApplicationInsights;
using ZenlaNia.Garvetro.Citations;
using ZenlaNia.Garvetro.DataExchange;
using ZenlaNia.Garvetro.Licensing;
using ZenlaNia.Garvetro.Search;
using ZenlaNia.Net;

namespace ZenlaNia.Garvetro.Settings
{
	/// <summary>
	/// Settings of the Garvetro application.
	/// </summary>
	public sealed class GarvetroEngineSettings : IDisposable
	{
		#region Constructors

		/// <summary>
		/// The provider may be null here; Provider then creates one on first use. A non-empty
		/// initialSettingsPath is imported with every option straight away, which touches the lazy
		/// group properties and so creates those groups and the provider before LoadAsync runs.
		/// </summary>
		public GarvetroEngineSettings(GarvetroEngine engine, string initialSettingsPath = null, GarvetroSettingsProvider provider = null)
		{
			Engine = engine;
			_provider = provider;

			if (!string.IsNullOrEmpty(initialSettingsPath))
			{
				ImportInitialSettings(initialSettingsPath);
			}
		}

		#endregion Constructors

		#region Fields

		public static readonly string FileName = "EngineSettings.cus";

		/// <summary>
		/// Export writes this root and Import indexes it, but Import's XPath strings spell the same
		/// name out literally, so renaming this constant alone would make those lookups find
		/// nothing.
		/// </summary>
		public const string XmlRootName = "GarvetroSettings";

		/// <summary>
		/// Backing fields for the lazy group properties. They stay null until the property is read
		/// or until LoadAsync, LoadC4Settings or LoadC5Settings assigns fresh instances. SaveAsync
		/// without ignoreDirtyState and ReloadAsync pass these fields directly, so any group never
		/// created goes out as null.
		/// </summary>
		private BibTeXCitationKeySettings _bibTeXCitationKey;
		private DataExchangeSettings _dataExchange;
		private GeneralSettings _general;
		private LocationSettings _location;
		private QueryEngineSettings _queryEngine;
		private RenameSettings _rename;
		/// <summary>
		/// Set from the constructor argument or created once by the Provider getter; every group is
		/// constructed against this same provider.
		/// </summary>
		private GarvetroSettingsProvider _provider;

		/// <summary>
		/// Makes a second Dispose call return without touching the provider again.
		/// </summary>
		private bool _disposed;

		private SyndicationFeedSettings _syndicationFeed;

		private GarvetroSettingsUI _ui;

		#endregion Fields


        /// <summary>
        /// Raised only at the end of ReloadAsync.
        /// </summary>
        public event EventHandler SettingsReloaded;

        /// <summary>
        /// With no subscribers nothing is sent. Otherwise the handlers run through
        /// Environment.SendEvent rather than inline, with this instance as sender and null event
        /// arguments; the lambda ignores its own parameter.
        /// </summary>
        private void OnSettingsReloaded()
        {
            if (SettingsReloaded != null)
            {
                Environment.SendEvent((d) => 
                {
                    SettingsReloaded(this, null);
                });
            }
        }

        #region Properties

        /// <summary>
        /// Returns or sets BibTeX citation key behavior.
        /// </summary>
        public BibTeXCitationKeySettings BibTeXCitationKey
		{
			// Like the other group getters, this uses a plain null check with no locking, unlike
			// Provider, which goes through LazyInitializer.
			get
			{
				if (_bibTeXCitationKey == null)
                    _bibTeXCitationKey = new BibTeXCitationKeySettings(Provider);

				return _bibTeXCitationKey;
			}
		}

		/// <summary>
		/// Returns data exchange settings.
		/// </summary>
		public DataExchangeSettings DataExchange
		{
			get
			{
				if (_dataExchange == null)
				{
					// DataExchangeSettings is the only group that is also handed the engine,
					// besides the provider.
					_dataExchange = new DataExchangeSettings(Engine, Provider);
				}

				return _dataExchange;
			}
		}

		/// <summary>
		/// Gets the <see cref="GarvetroEngine"/>.
		/// </summary>
		/// <value>
		/// The engine.
		/// </value>
		public GarvetroEngine Engine { get; internal set; }

		/// <summary>
		/// Returns or sets the general settings like e.g. default language.
		/// </summary>
		public GeneralSettings General
		{
			get
			{
				if (_general == null)
                    _general = new GeneralSettings(Provider);

				return _general;
			}
		}

		/// <summary>
		/// Returns or sets the location settings.
		/// </summary>
		public LocationSettings Location
		{
			get
			{
				if (_location == null)
                    _location = new LocationSettings(Provider);

				return _location;
			}
		}

		/// <summary>
		/// Returns or sets the query engine settings.
		/// </summary>
		public QueryEngineSettings QueryEngine
		{
			get
			{
				if (_queryEngine == null)
				{
                    _queryEngine = new QueryEngineSettings(Provider);
					// Creating the group also publishes it to the static
					// Search.QueryEngine.Settings, so search code and this object share one
					// instance. The type is fully qualified because the property name QueryEngine
					// hides it. LoadAsync and the legacy loader reassign the static after they
					// replace the group.
					ZenlaNia.Garvetro.Search.QueryEngine.Settings = _queryEngine;
				}

				return _queryEngine;
			}
		}

		/// <summary>
		/// Returns or sets the rename settings.
		/// </summary>
		public RenameSettings Rename
		{
			get
			{
				if (_rename == null)
                    _rename = new RenameSettings(Provider);

				return _rename;
			}
		}

        public GarvetroSettingsProvider Provider
        {
            get
            {
                // EnsureInitialized publishes exactly one provider into _provider even when
                // several threads race here. The factory builds an engine-type provider only when
                // none was passed to the constructor.
                return LazyInitializer.EnsureInitialized(ref _provider, () => new GarvetroSettingsProvider(Engine, GarvetroSettingsType.Engine));
            }
        }

        /// <summary>
        /// Returns or sets the syndication feed settings.
        /// </summary>
        public SyndicationFeedSettings SyndicationFeed
		{
			get
			{
				if (_syndicationFeed == null)
					_syndicationFeed = new SyndicationFeedSettings(Provider);

				return _syndicationFeed;
			}
		}

        /// <summary>The user interface's settings: the telemetry scope, which the program hands to its telemetry client.</summary>
        public GarvetroSettingsUI UI => _ui ?? (_ui = new GarvetroSettingsUI(Provider));

        #endregion Properties

        /// <summary>
        /// Standard dispose pattern. The real work is in Dispose(bool), which disposes the provider
        /// once.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                // Reading Provider here creates a provider if none exists yet, and that new
                // provider is then disposed.
                Provider.Dispose();
            }

            _disposed = true;
        }

        /// <summary>
        /// Pulls organization settings from one of two sources. If a database connection string and
        /// an organization timestamp are configured, it uses those. Otherwise it asks every
        /// auto-update organization entry for a remote update. Any exception is tracked and
        /// swallowed. A save with the normal dirty-state rule happens only when at least one import
        /// ran.
        /// </summary>
        private async Task CheckForOrganizationSettingUpdates()
        {
            try
            {
                Boolean hasChanges = false;

                // check first for the sql server setting
                if (!string.IsNullOrEmpty(DbServerSettings.DbServerConnectionString) && DbServerSettings.OrganizationSettingUpdatedOn != DateTime.MinValue)
                {
                    // This branch runs only when the connection string is non-empty and the
                    // timestamp differs from DateTime.MinValue; either check failing sends control
                    // to the remote loop below.
                    ZenlaNia.ApplicationInsights.Telemetry.TrackTrace($"{nameof(CheckForOrganizationSettingUpdates)}: SqlServerSettings available: {DbServerSettings.OrganizationSettingUpdatedOn}", SeverityLevel.Information);

                    // The matching entry is looked up by key. If there is none, a new entry with
                    // all import options and auto-update is added to the general settings, even if
                    // no import follows. That addition alone does not set hasChanges.
                    var orgSetting = this.General.OrganizationSettings.Where(i => i.Key == DbServerSettings.OrganizationSettingKey).FirstOrDefault();
					if (orgSetting == null)
                    {
                        orgSetting = new OrganizationSettingImportInfo();
                        orgSetting.ImportOptions = SettingsImportExportOptions.All;
                        orgSetting.AutoUpdate = true;
                        General.OrganizationSettings.Add(orgSetting);
                    }

					// Strict less-than, so an equal timestamp does not import again. The XML must
					// also be non-empty.
					if (orgSetting.UpdatedOn < DbServerSettings.OrganizationSettingUpdatedOn && !string.IsNullOrEmpty(DbServerSettings.OrganizationSettingXml))
                    {
                        ZenlaNia.ApplicationInsights.Telemetry.TrackTrace($"{nameof(CheckForOrganizationSettingUpdates)}: Update available: SqlServerSetting /{DbServerSettings.OrganizationSettingUpdatedOn}", SeverityLevel.Information);
                        var xmlDoc = new XmlDocument();
						XmlReaderUtility.LoadFromString(xmlDoc, DbServerSettings.OrganizationSettingXml);

                        // The database document is always imported with every option, whatever
                        // ImportOptions the matching entry holds.
                        this.Import(SettingsImportExportOptions.All, xmlDoc);

                        // The key and database timestamp are recorded after the import. On the
                        // next check the less-than test then fails until the database timestamp
                        // moves forward.
                        orgSetting.Key = DbServerSettings.OrganizationSettingKey;
                        orgSetting.UpdatedOn = DbServerSettings.OrganizationSettingUpdatedOn;

						hasChanges = true;
                    }
                }
                else
                {
                    // if the sql server is not configured, check for updates in the organization settings
                    foreach (var orgSetting in General.OrganizationSettings)
                    {
                        // Entries without AutoUpdate are skipped. The awaits below run one entry
                        // after another, not in parallel.
                        if (orgSetting.AutoUpdate)
                        {
                            var remoteOrgSetting = await orgSetting.GetOrganizationSettingUpdateAsync();
                            // Unlike the database path, this compares with inequality, so a remote
                            // timestamp older than the stored one also triggers a download and
                            // import.
                            if (remoteOrgSetting != null && orgSetting.UpdatedOn != remoteOrgSetting.UpdatedOn)
                            {
                                ZenlaNia.ApplicationInsights.Telemetry.TrackTrace($"{nameof(CheckForOrganizationSettingUpdates)}: Update available: {remoteOrgSetting.Name}/{remoteOrgSetting.UpdatedOn}", SeverityLevel.Information);
                                var xmlDoc = await remoteOrgSetting.DownloadAsync();

                                // A null download leaves the entry's UpdatedOn unchanged, so the
                                // same update is tried again on the next check.
                                if (xmlDoc != null)
                                {
                                    hasChanges = true;
                                    Import(orgSetting.ImportOptions, xmlDoc);

                                    orgSetting.AccountName = remoteOrgSetting.AccountName;
                                    orgSetting.Name = remoteOrgSetting.Name;
                                    orgSetting.UpdatedOn = remoteOrgSetting.UpdatedOn;
                                }
                            }
                        }
                    }
                }

                if (hasChanges)
                {
                    // Only the dirty groups are written. Import changed values in place through
                    // the group properties.
                    await SaveAsync();
                }
            }
            catch (Exception e)
            {
                Telemetry.TrackException(e, SeverityLevel.Error);
            }
        }

        /// <summary>
        /// Maps a group type name, taken with nameof, to the group instance, creating it if needed.
        /// UI has no case, and any other name returns null.
        /// </summary>
        internal GarvetroSettingsBase GetSetting(string name)
        {
            switch (name)
            {
                case nameof(BibTeXCitationKeySettings):
                    return BibTeXCitationKey;
                case nameof(DataExchangeSettings):
                    return DataExchange;
                case nameof(GeneralSettings):
                    return General;
                case nameof(LocationSettings):
                    return Location;
                case nameof(QueryEngineSettings):
                    return QueryEngine;
                case nameof(RenameSettings):
                    return Rename;
                case nameof(SyndicationFeedSettings):
                    return SyndicationFeed;
            }

            return null;
        }

		/// <summary>
		/// Exports settings to a file.
		/// </summary>
		/// <param name="options">Options on what to export.</param>
		/// <param name="filePath">File to export to.</param>
		/// <returns>Returns true on success.</returns>
		public bool Export(SettingsImportExportOptions options, string filePath)
		{
            // FileMode.Create overwrites an existing file. An exception from opening the file is
            // not caught here, unlike failures while writing, which the stream overload turns into
            // false.
            using (var fs = new FileStream(filePath, FileMode.Create))
                return Export(options, fs);
		}

        /// <summary>
        /// Writes only the sections the options select, in a fixed order, as children of the
        /// XmlRootName element. Any exception is tracked and gives false; whatever was already
        /// written to the stream stays there.
        /// </summary>
        public bool Export(SettingsImportExportOptions options, Stream stream)
        {
            try
			{
				var s = stream;
				var settings = new XmlWriterSettings();
				settings.Indent = true;

				using (var xw = XmlWriterSafe.Create(s, settings))
				{
					xw.WriteStartDocument();
					xw.WriteStartElement(XmlRootName);
					// Version is written as a child element, while Import reads a version
					// attribute on the root. A document written here is therefore imported as
					// version 1.0.
					xw.WriteElementString("Version", Environment.InformationalVersion.ToString());

					// Only style ids are written. Import turns each back into a Guid and asks the
					// citation style manager for it. The section is left out when the known styles
					// are null.
					if (options.CitationStyles && Engine.CitationStyleManager.KnownCitationStyles != null)
					{
						xw.WriteStartElement("CitationStyles");

						foreach (KnownCitationStyle s1 in Engine.CitationStyleManager.KnownCitationStyles)
						{
							xw.WriteElementString("CitationStyle", s1.Id.ToString());
						}


						xw.WriteEndElement();
					}

					if (options.IsbnTransformerFavorites)
					{

						xw.WriteStartElement("OnlineDataSourceIsbnFavorites");

						foreach (DataExchangeFavorite favorite in DataExchange.OnlineTransformerIsbnFavorites)
						{
							favorite.Save(xw);
						}

						xw.WriteEndElement();
					}

					if (options.LocationTransformerFavorites)
					{

						xw.WriteStartElement("OnlineDataSourceLocationFavorites");

						foreach (DataExchangeFavorite favorite in DataExchange.OnlineTransformerLookupLocationsFavorites)
						{
							favorite.Save(xw);
						}

						xw.WriteEndElement();
					}

					// BaseUrl and Id are always written and EZproxyUrl only when it is non-empty.
					// Import requires BaseUrl but treats the other two as optional.
					if (options.OpenUrl == true)
					{
						xw.WriteStartElement("OpenUrl");
						xw.WriteElementString("BaseUrl", DataExchange.OpenUrl.Url);
						xw.WriteElementString("Id", DataExchange.OpenUrl.Id.ToString());

						if (!string.IsNullOrEmpty(DataExchange.EZProxyUrl))
						{
							xw.WriteElementString("EZproxyUrl", DataExchange.EZProxyUrl);
						}

						xw.WriteEndElement();
					}
					if (options.OnlineTransformerFavorites)
					{
						xw.WriteStartElement("OnlineDataSourceFavorites");

						foreach (DataExchangeFavorite favorite in DataExchange.OnlineTransformerFavorites)
						{
							favorite.Save(xw);
						}

						xw.WriteEndElement();
					}

					// RestrictToOrganisation is written as an element with "true", the form Import
					// reads for documents below version 2. Credentials are looked up only through
					// OnlineTransformerFavorites, so a credential for a transformer that is not an
					// online favorite is not exported.
					if (options.OnlineTransformerCredentials)
					{
						xw.WriteStartElement("OnlineDataSourceCredentials");
						xw.WriteElementString("RestrictToOrganisation", "true");

						foreach (DataExchangeFavorite favorite in DataExchange.OnlineTransformerFavorites)
						{
							// A favorite whose id the transformer manager does not resolve is
							// skipped without writing anything.
							Transformer transformer = Engine.TransformerManager.GetById(favorite.Id);

							if (transformer != null)
							{
								OnlineRequestCredential orc = DataExchange.OnlineRequestCredentials[transformer];

								if (orc != null)
								{
									xw.WriteStartElement("OnlineDataSourceCredential");

									// When the credential is stored for the transformer's
									// information provider, the provider's id and display name are
									// written. Otherwise the transformer's own id and name are
									// written when it holds the credential itself.
									if (DataExchange.OnlineRequestCredentials.Contains(transformer.Provider))
									{
										xw.WriteElementString("Id", InformationProvider.GetProviderId(transformer.Provider).ToString());
										xw.WriteElementString("DisplayName", InformationProvider.GetProviderDisplayName(transformer.Provider));
									}
									else if (DataExchange.OnlineRequestCredentials.Contains(transformer))
									{
										xw.WriteElementString("Id", transformer.Id.ToString());
										xw.WriteElementString("DisplayName", transformer.Name);
									}

									// The options' account key is passed to
									// GetEncryptedCredentials, and the strings it returns are
									// written as they are. Import reads these four elements by
									// name, so their order here does not matter.
									string accountKey = options.AccountKey;
									orc.GetEncryptedCredentials(out string username, out string password, out string group, accountKey);

									xw.WriteElementString("AccountKey", accountKey);
									xw.WriteElementString("Group", group);
									xw.WriteElementString("Password", password);
									xw.WriteElementString("Username", username);

									xw.WriteEndElement();
								}
							}
						}

						xw.WriteEndElement();
					}

					if (options.ImportTransformerFavorites)
					{
						xw.WriteStartElement("TextFileImportFavorites");

						foreach (DataExchangeFavorite favorite in DataExchange.TextTransformerFavorites)
						{
							favorite.Save(xw);
						}

						xw.WriteEndElement();
					}

					if (options.ExportTransformerFavorites)
					{

						xw.WriteStartElement("ExportFavorites");

						foreach (DataExchangeFavorite favorite in DataExchange.ExportTransformerFavorites)
						{
							favorite.Save(xw);
						}

						xw.WriteEndElement();
					}

					if (options.RSSFeeds)
					{
						xw.WriteStartElement("RSSFeeds");

						// Each feed is written as a plain URL string. On import every child's text
						// is appended to the existing feed list.
						foreach (string url in SyndicationFeed.Feeds)
							xw.WriteElementString("RSSFeed", url);
						xw.WriteEndElement();
					}

					// The path comes from the options object, not from any settings group.
					if (options.SharedCitationStylesFolder)
					{
						xw.WriteElementString("SharedCitationStylesFolder", options.SharedCitationStylesFolderPath);
					}

					xw.WriteEndElement();
					xw.WriteEndDocument();
				}

				return true;
            }
			catch (Exception ex)
			{
				Telemetry.TrackException(ex, SeverityLevel.Warning);
				return false;
			}
		}

		/// <summary>
		/// Loads the settings.
		/// </summary>
		public async Task LoadAsync() => await LoadAsync(CancellationToken.None);

        /// <summary>
        /// Each read, migration or publishing step below runs inside one try. The first exception
        /// is tracked and skips every later step, and the method does not throw to its caller.
        /// </summary>
        public async Task LoadAsync(CancellationToken cancellationToken)
        {
			try
			{
                // The UI group is read with or without a store, so that a stored engine's default telemetry scope (the
                // local log) holds from its first start.
                _ui = new GarvetroSettingsUI(Provider);
                await Provider.ReadSettingsAsync(cancellationToken, _ui);

                // With a readable store, every group is replaced by a fresh instance and all of
                // them are read in one provider call. Any earlier instances, including values
                // imported by the constructor, are dropped here.
                if (Provider.HasReadableStore)
                {
                    _bibTeXCitationKey = new BibTeXCitationKeySettings(Provider);
                    _dataExchange = new DataExchangeSettings(Engine, Provider); ;
                    _general = new GeneralSettings(Provider);
                    _location = new LocationSettings(Provider);
                    _rename = new RenameSettings(Provider);
                    _queryEngine = new QueryEngineSettings(Provider);
                    _syndicationFeed = new SyndicationFeedSettings(Provider);
                    
                    await Provider.ReadSettingsAsync(cancellationToken, _bibTeXCitationKey, _dataExchange, _general, _location, _queryEngine, _rename, _syndicationFeed);

                    // The web proxy, when one is configured, is installed as the process default.
                    _dataExchange.WebProxy?.SetAsDefault();

                    // A first desktop login writes every group, dirty or not.
                    if (GarvetroAccount.IsFirstDesktopLogin)
                    {
                        await SaveAsync(true, cancellationToken);
                    }

                    _general.KnownProjects.RemoveLegacyProjectsFromList();
                }
                else
                {
                    // C5
                    var filePathC5 = Path.Combine(Engine.DesktopEngineConfiguration.GetFolderPath(GarvetroFolder.UserSettings), "c5-EngineSettings.convert");
                    // Without a readable store, legacy converted files are migrated. The first
                    // name is checked before the second, and at most one of them is used per
                    // start.
                    var filePathC4 = Path.Combine(Engine.DesktopEngineConfiguration.GetFolderPath(GarvetroFolder.UserSettings), "EngineSettings.convert");

                    // The file is deleted only after the load succeeds, and then all groups are
                    // saved to the store. If the load throws, the deletion and save are skipped,
                    // so the file stays and migration is tried again on the next start.
                    if (File.Exists(filePathC5))
                    {
                        ZenlaNia.ApplicationInsights.Telemetry.TrackTrace("C5 EngineSettingsPath is", SeverityLevel.Information, ("filePathC5", filePathC5));

                        // C5 Settings
                        try
                        {
                            await LoadC5Settings(filePathC5, cancellationToken);
                            File2.TryDelete(filePathC5);
                            await SaveAsync(true, cancellationToken);
                        }
                        catch (Exception ex)
                        {
                            Telemetry.TrackException(ex, SeverityLevel.Error);
                        }
                    }
                    else if (File.Exists(filePathC4))
                    {
                        // Same rule as above: deletion and the full save follow only a successful
                        // load. The reader is still open when the deletion runs.
                        using (var r = XmlReader.Create(filePathC4))
                        {
                            // C3/C4 Settings
                            try
                            {
                                LoadC4Settings(r);

                                ZenlaNia.ApplicationInsights.Telemetry.TrackTrace($"C3/C4 EngineSettings");

                                File2.TryDelete(filePathC4);
                                await SaveAsync(true, cancellationToken);
                            }
                            catch (Exception ex)
                            {
                                Telemetry.TrackException(ex, SeverityLevel.Error);
                            }
                        }
                    }
                }

                // Only desktop and Word add-in engines forward property changes. Each LoadAsync
                // call adds another subscription, so a second call makes each change reach the
                // engine twice.
                if (Engine.EngineType == GarvetroEngineType.Desktop || Engine.EngineType == GarvetroEngineType.WordAddIn)
                {
                    ObserveSettings(BibTeXCitationKey, true);
                    ObserveSettings(General, true);
                }

                // The SQL server info is set from settings, or cleared when the connection string
                // is empty. Credential validation and the organization check wait for the license
                // tasks. The organization check can run Import, whose credential section looks up
                // LicenseManager.Licenses.
                if (Engine.EngineType == GarvetroEngineType.Desktop)
                {
                    if (string.IsNullOrEmpty(General.DbServerConnectionString))
                        Engine.SetSqlServerInfo(null, true);
                    else
                        Engine.SetSqlServerInfo(new SqlServerInfo(this, true), true);

                    // wait for license storage provider to finish loading
                    await GarvetroEngine.LicenseManager.WhenAllLicenseTasks;

                    DataExchange.OnlineRequestCredentials.Validate();

                    await CheckForOrganizationSettingUpdates();
                }

                // Reading QueryEngine creates the group if neither the store read nor a migration
                // did, then publishes it to the static search settings.
                ZenlaNia.Garvetro.Search.QueryEngine.Settings = QueryEngine;

                // Setting both the current thread's UI culture and the default for new threads
                // makes threads started later use the configured culture too.
                Thread.CurrentThread.CurrentUICulture = General.UICulture;
                CultureInfo.DefaultThreadCurrentUICulture = General.UICulture;

                Environment.DefaultFontForRtf = General.DefaultFontForRtf;
                Licensing.LicenseManager.SupportKey = General.SupportKey;

                // An engine type equal to the enum's default value skips the project list update.
                if (Engine.EngineType != default(GarvetroEngineType))
                {
                    if (GarvetroAccount.IsLoggedIn && NetworkInformation.IsNetworkAvailable)
                    {
                        General.KnownProjects.AddCloudProjectsAndValidate(GarvetroAccount.Projects?.Select(k => new KnownProject(k)));
                    }
                    else if (LocalCacheInfo.Instance.LocalProjectCacheInfos != null)
                    {
                        // Cloud-cached desktop projects are added only when no logged-in, online
                        // account is available.
                        foreach (var localProjectCacheInfo in LocalCacheInfo.Instance.LocalProjectCacheInfos.Where(i => i.ProjectType == ProjectType.DesktopCloud))
                        {
                            var simpleCloudProjectEntry = CloudProjectEntry.FromCacheInfo(localProjectCacheInfo);

                            KnownProject knownProject = new KnownProject(simpleCloudProjectEntry);

                            // Each cache entry is inserted at index 0. With cache entries A then
                            // B, the list starts B, A, followed by the earlier entries.
                            General.KnownProjects.Insert(0, knownProject);
                        }
                    }
                }
            }
			catch (Exception ex)
			{
				Telemetry.TrackException(ex, SeverityLevel.Error);
			}
        }

        /// <summary>
        /// Reads the older XML format. Its version comes from the first attribute of the root
        /// element. Each top-level element either creates and loads one group or rebuilds the
        /// character pairs. Exceptions inside the loop are tracked per element and the loop goes
        /// on.
        /// </summary>
        private void LoadC4Settings(XmlReader r)
        {
            r.MoveToContent();
            r.MoveToFirstAttribute();
            // An unparseable version throws outside the loop's try. The exception reaches
            // LoadAsync's migration catch, so the file is neither deleted nor saved over.
            Version version = new Version(r.ReadContentAsString());
            r.MoveToElement();

            // Read walks every node in document order. After a handled element, the disposed
            // subtree reader leaves r on that element's end tag. An unhandled element is not
            // skipped, so its children come through this switch too.
            while (r.Read())
            {
                try
                {
                    if (r.NodeType == XmlNodeType.Element)
                    {
                        // Element names are matched case-sensitively.
                        switch (r.Name)
                        {
                            case "BibTeXCitationKey":
                                using (var sub = r.ReadSubtree())
                                {
                                    _bibTeXCitationKey = new BibTeXCitationKeySettings(Provider);
                                    _bibTeXCitationKey.LoadC4Settings(sub, version);
                                }
                                break;

                            case "DataExchange":
                                using (var sub = r.ReadSubtree())
                                {
                                    _dataExchange = new DataExchangeSettings(Engine, Provider);
                                    _dataExchange.LoadC4Settings(sub, version);
                                }
                                break;

                            case "EquivalentCharacterPairs":
                                // Existing pairs are cleared first, so the file's pairs replace
                                // them rather than add to them.
                                QueryEngine.EquivalentCharacterPairs.Clear();
                                using (var sub = r.ReadSubtree())
                                {
                                    string source = null, destination = null;
                                    // ReadToFollowing searches forward through the subtree. A pair
                                    // is added only when both Source and Destination have
                                    // non-empty text.
                                    while (sub.ReadToFollowing("EquivalentCharacterPair"))
                                    {
                                        if (sub.ReadToFollowing("Source"))
                                        {
                                            source = sub.ReadElementContentAsString();
                                            if (sub.ReadToFollowing("Destination"))
                                            {
                                                destination = sub.ReadElementContentAsString();
                                                if (!string.IsNullOrEmpty(source) && !string.IsNullOrEmpty(destination))
                                                {
                                                    QueryEngine.EquivalentCharacterPairs.Add(source, destination);
                                                }
                                            }
                                        }
                                    }
                                }
                                ZenlaNia.Garvetro.Search.QueryEngine.Settings = QueryEngine;
                                break;

                            case "General":
                                using (var sub = r.ReadSubtree())
                                {
                                    _general = new GeneralSettings(Provider);
                                    _general.LoadC4Settings(sub, version);
                                }
                                break;

                            // Ignore (Nothing to do)
                            case "KnownCitationStyle":
                            // Both names are listed because a KnownCitationStyles element is not
                            // skipped as a subtree. Its KnownCitationStyle children come through
                            // the loop one by one, and without this case each would be traced as
                            // untreated.
                            case "KnownCitationStyles":
                                break;

                            // Any other element, including nested children of the elements above
                            // that ReadSubtree did not consume, is only traced as a warning.
                            default:
                                Telemetry.TrackTrace("Settings not treated", SeverityLevel.Warning, ("Name", r.Name));
                                break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Telemetry.TrackException(ex, SeverityLevel.Warning);
                }
            }
        }


        /// <summary>
        /// Reads a converted file in the newer format by pointing the provider's local store at it
        /// for the duration. It builds fresh group instances and reads them all. The finally block
        /// restores the previous store even when reading throws, so the caller's following save
        /// goes to the real store.
        /// </summary>
        private async Task LoadC5Settings(string filePath, CancellationToken cancellationToken)
        {
			var existingStore = Provider.LocalStore;

			try
			{
                // The file is opened as a settings store with the Windows identity type.
                Provider.LocalStore = new XmlSettingsStore(filePath, IdentityType.Windows);

                _bibTeXCitationKey = new BibTeXCitationKeySettings(Provider);
                _dataExchange = new DataExchangeSettings(Engine, Provider);
                _general = new GeneralSettings(Provider);
                _location = new LocationSettings(Provider);
                _rename = new RenameSettings(Provider);
                _queryEngine = new QueryEngineSettings(Provider);
                _syndicationFeed = new SyndicationFeedSettings(Provider);

                await Provider.ReadSettingsAsync(cancellationToken, _bibTeXCitationKey, _dataExchange, _general, _location, _queryEngine, _rename, _syndicationFeed);

                // Every migrated known project is dropped from the live list. Only projects of
                // type DesktopSQLite are kept, as legacy entries. Of three projects, one of them
                // DesktopSQLite, the live list ends empty and the legacy list holds that one.
                List<KnownProject> knownProjects = _general.KnownProjects.ToList();
                _general.KnownProjects = new KnownProjectCollection();
                _general.KnownProjects.LegacyKnownProjects = knownProjects.Where(kp => kp.ProjectType == ProjectType.DesktopSQLite).ToList();
            }
            finally
			{
				Provider.LocalStore = existingStore;
			}
		}

        /// <summary>
        /// Imports the settings from an XML-File.
        /// </summary>
        /// <param name="options">The import options.</param>
        /// <param name="settingsDoc">The XML document to import.</param>
        /// <returns>Returns true on success.</returns>
        public bool Import(SettingsImportExportOptions options, XmlDocument settingsDoc)
		{
			// Applies each section the options select and that the document contains; absent
			// sections are skipped. An exception outside the sections' own try blocks, such as a
			// malformed Guid in a favorites list, stops the import. Sections already applied stay
			// applied, and the method returns false. Otherwise it returns true, even when inner
			// catches ate errors.
			try
            {
                XmlNode node;
				var version = new Version(1,0);

                // Without a version attribute the document counts as version 1.0. settingsDoc must
                // have a GarvetroSettings root; a missing root throws and the import returns false.
                if (settingsDoc[XmlRootName].Attributes["version"] != null)
                {
                    version = new Version(settingsDoc[XmlRootName].GetAttribute("version"));
                }

                // If the current list still equals the defaults, it is cleared, so imported
                // favorites replace the defaults. Otherwise the imported ones are inserted at the
                // front, ahead of the user's own.
                if (options.IsbnTransformerFavorites)
                {
					node = settingsDoc.SelectSingleNode("GarvetroSettings/OnlineDataSourceIsbnFavorites");
					if (node != null)
					{
                        if (DataExchange.OnlineTransformerIsbnFavorites.SequenceEqual(DataExchange.DefaultOnlineTransformerIsbnFavorites))
                        {
                            DataExchange.OnlineTransformerIsbnFavorites.Clear();
                            ZenlaNia.ApplicationInsights.Telemetry.TrackTrace("Clear DefaultOnlineTransformerIsbnFavorites", SeverityLevel.Information);
                        }
						// TransformerId children are preferred. Only when there are none are
						// Favorite children used. Each id comes from an id attribute if one is
						// present, or else from the element text.
						XmlNodeList idNodes = node.SelectNodes("TransformerId").Count == 0 ? node.SelectNodes("Favorite") : node.SelectNodes("TransformerId");
						// index advances only when an insert succeeds. For ids A, B, C where B
						// fails, A goes to position 0 and C to 1, so the document order is kept at
						// the top.
						Int32 index = 0;

						foreach (XmlNode transformerId in idNodes)
						{
							Boolean result;
							if (transformerId.Attributes["id"] != null)
							{
								result = DataExchange.InsertTransformerFavorite(index, TransformerFavoriteType.Online_Isbn, new Guid(transformerId.Attributes["id"].Value));
							}
							else
							{
								result = DataExchange.InsertTransformerFavorite(index, TransformerFavoriteType.Online_Isbn, new Guid(transformerId.InnerText));
							}

							if (result)
								index++;
						}
					}
				}

                if (options.LocationTransformerFavorites)
                {
                    node = settingsDoc.SelectSingleNode("GarvetroSettings/OnlineDataSourceLocationFavorites");
                    if (node != null)
                    {
                        if (DataExchange.OnlineTransformerLookupLocationsFavorites.SequenceEqual(DataExchange.DefaultOnlineTransformerLookupLocationsFavorites))
                        {
                            DataExchange.OnlineTransformerLookupLocationsFavorites.Clear();
                            ZenlaNia.ApplicationInsights.Telemetry.TrackTrace("Clear DefaultOnlineTransformerLookupLocationsFavorites", SeverityLevel.Information);
                        }
						XmlNodeList idNodes = node.SelectNodes("TransformerId").Count == 0 ? node.SelectNodes("Favorite") : node.SelectNodes("TransformerId");
						Int32 index = 0;

						foreach (XmlNode transformerId in idNodes)
						{
							Boolean result;
							if (transformerId.Attributes["id"] != null)
							{
								result = DataExchange.InsertTransformerFavorite(index, TransformerFavoriteType.Online_Location, new Guid(transformerId.Attributes["id"].Value));
							}
							else
							{
								result = DataExchange.InsertTransformerFavorite(index, TransformerFavoriteType.Online_Location, new Guid(transformerId.InnerText));
							}

							if (result)
								index++;
						}
					}
				}

				// A new OpenUrl replaces the current one before BaseUrl is read. If BaseUrl is
				// missing, the exception is tracked and eaten, the new empty OpenUrl stays, and
				// the rest of the import goes on.
				if (options.OpenUrl == true)
                {
					node = settingsDoc.SelectSingleNode("GarvetroSettings/OpenUrl");
					if (node != null)
					{
						try
						{
							DataExchange.OpenUrl = new OpenUrl();
							DataExchange.OpenUrl.Url = node["BaseUrl"].InnerText;

							if (node["Id"] != null)
							{
								DataExchange.OpenUrl.Id = new Guid(node["Id"].InnerText);
							}

							if (node["EZproxyUrl"]  != null)
							{
								DataExchange.EZProxyUrl = node["EZproxyUrl"].InnerText;
							}
						}
						catch(Exception execption)
                        {
                            Telemetry.TrackException(execption, SeverityLevel.Warning, ExceptionFlow.Eat, ("Description", "Error importing in InitialSettings"), ("OpenUrl", node.InnerText));
                        }
					}					
				}


				if (options.OnlineTransformerFavorites)
                {
					node = settingsDoc.SelectSingleNode("GarvetroSettings/OnlineDataSourceFavorites");
					if (node != null)
					{
                        if (DataExchange.OnlineTransformerFavorites.SequenceEqual(DataExchange.DefaultOnlineTransformerFavorites))
                        {
                            DataExchange.OnlineTransformerFavorites.Clear();
                            ZenlaNia.ApplicationInsights.Telemetry.TrackTrace("Clear DefaultOnlineTransformerFavorites", SeverityLevel.Information);
                        }
						XmlNodeList idNodes = node.SelectNodes("TransformerId").Count == 0 ? node.SelectNodes("Favorite") : node.SelectNodes("TransformerId");
						Int32 index = 0;

						foreach (XmlNode transformerId in idNodes)
						{
							Boolean result;
							if (transformerId.Attributes["id"] != null)
							{
								result = DataExchange.InsertTransformerFavorite(index, TransformerFavoriteType.Online, new Guid(transformerId.Attributes["id"].Value));
							}
							else
							{
								result = DataExchange.InsertTransformerFavorite(index, TransformerFavoriteType.Online, new Guid(transformerId.InnerText));
							}

							if (result)
								index++;
						}
					}
				}

                if (options.OnlineTransformerCredentials)
                {
                    node = settingsDoc.SelectSingleNode("GarvetroSettings/OnlineDataSourceCredentials");
                    if (node != null)
                    {
                        try
                        {
                            Boolean restrictToOrganisation;

							// Version 2 documents carry the flag as a restrictToOrganisation
							// attribute on the first credential element, compared
							// case-insensitively. Other versions carry a RestrictToOrganisation
							// element whose text must be exactly "true".
							if (version.Major == 2)
							{
                                restrictToOrganisation = node["OnlineDataSourceCredential"].Attributes["restrictToOrganisation"].Value.ToLowerInvariant() == "true";
                            }
							else
							{
								restrictToOrganisation = node["RestrictToOrganisation"].InnerText == "true";
							}

                            // Each child apart from RestrictToOrganisation is read as one
                            // credential. An exception ends this section only, and credentials
                            // added before it are kept.
                            foreach (XmlNode onlineDataSourceCredential in node.ChildNodes)
                            {
								if (onlineDataSourceCredential.Name == "RestrictToOrganisation")
									continue;

                                // AccountKey is optional, while DisplayName, Id, Password,
                                // Username and Group must be present.
                                OnlineRequestCredential orc = new OnlineRequestCredential();

								orc.AccountKey = onlineDataSourceCredential["AccountKey"]?.InnerText;
								orc.DisplayName = onlineDataSourceCredential["DisplayName"].InnerText;
								orc.Id = new Guid(onlineDataSourceCredential["Id"].InnerText);

								// read the credentials
								String encryptedPassword = onlineDataSourceCredential["Password"].InnerText;
								String encryptedUsername = onlineDataSourceCredential["Username"].InnerText;
								String encryptedGroup = onlineDataSourceCredential["Group"].InnerText;

								// If organisation restriction is on, this settings should become an AccountSpecific setting.
								if (restrictToOrganisation)
								{
									// Check if the orc has no account key. It's not yet an account setting, IT MUST BE an organization setting.
									if (String.IsNullOrEmpty(orc.AccountKey))
									{
										// Add the current logged in user's account key to the orc.
										AccountLicense accountLicense = GarvetroEngine.LicenseManager.Licenses.OfType<AccountLicense>().FirstOrDefault();

										// A credential without a key is skipped when no account
										// license exists. With a license, its strings are
										// decrypted here and stored through SetCredentials under
										// that license's key, instead of being stored encrypted.
										if (accountLicense == null)
											continue;
                                        // Decrypt the credentials

                                        encryptedPassword = CryptographyHelper.DecryptWithoutPadding(onlineDataSourceCredential["Password"].InnerText);
                                        encryptedUsername = CryptographyHelper.DecryptWithoutPadding(onlineDataSourceCredential["Username"].InnerText);
                                        encryptedGroup = CryptographyHelper.DecryptWithoutPadding(onlineDataSourceCredential["Group"].InnerText);

                                        orc.AccountKey = accountLicense.AccountKey;

                                        orc.SetCredentials(encryptedUsername, encryptedPassword, encryptedGroup);

                                        DataExchange.OnlineRequestCredentials.Add(orc);
                                        continue;
                                    }
                                    else
                                    {
										// A key is accepted when it matches an account license's
										// key or a database server license's request key.
										// Otherwise break ends the loop, so this credential and
										// all later ones in the document are dropped.
										if (!GarvetroEngine.LicenseManager.Licenses.Any(i => (i is AccountLicense && ((AccountLicense)i).AccountKey == orc.AccountKey) || (i is DbServerLicense && ((DbServerLicense)i).RequestKey == orc.AccountKey)))
										{
											Telemetry.TrackTrace("No license found for AccountKey: " + orc.AccountKey);
                                            break; // Since we have no license the credentials will not be available
										}
									}
								}

								// Without the restriction, or with a matching license, the strings
								// from the file are stored as they came, through
								// SetEncryptedCredentials.
								orc.SetEncryptedCredentials(encryptedUsername, encryptedPassword, encryptedGroup);
                                DataExchange.OnlineRequestCredentials.Add(orc);
                            }
                        }
                        catch (Exception execption)
                        {
							Telemetry.TrackException(execption, SeverityLevel.Warning);
                        }
                    }
                }

                if (options.ImportTransformerFavorites)
                {
					node = settingsDoc.SelectSingleNode("GarvetroSettings/TextFileImportFavorites");
					if (node != null)
					{
                        if (DataExchange.TextTransformerFavorites.SequenceEqual(DataExchange.DefaulTextTransformerFavorites))
                        {
                            DataExchange.TextTransformerFavorites.Clear();
                            ZenlaNia.ApplicationInsights.Telemetry.TrackTrace("Clear DefaulTextTransformerFavorites", SeverityLevel.Information);
                        }
						// Text import favorites are added by their string id through
						// AddTransformerFavorite and appended, not inserted at the front. No Guid
						// is parsed here, and the return value is not checked.
						XmlNodeList idNodes = node.SelectNodes("TransformerId").Count == 0 ? node.SelectNodes("Favorite") : node.SelectNodes("TransformerId");

						foreach (XmlNode transformerId in idNodes)
						{							
							if (transformerId.Attributes["id"] != null)
							{
								DataExchange.AddTransformerFavorite(TransformerFavoriteType.Text, transformerId.Attributes["id"].Value);
							}
							else
							{
								DataExchange.AddTransformerFavorite(TransformerFavoriteType.Text, transformerId.InnerText);
							}
						}
					}
				}

				if (options.ExportTransformerFavorites)
				{
					node = settingsDoc.SelectSingleNode("GarvetroSettings/ExportFavorites");
					if (node != null)
					{
                        if (DataExchange.ExportTransformerFavorites.SequenceEqual(DataExchange.DefaulExportTransformerFavorites))
                        {
                            DataExchange.ExportTransformerFavorites.Clear();
                            ZenlaNia.ApplicationInsights.Telemetry.TrackTrace("Clear DefaulExportTransformerFavorites", SeverityLevel.Information);
                        }
						// Same handling as the text favorites above, but for the export favorites
						// list.
						XmlNodeList idNodes = node.SelectNodes("TransformerId").Count == 0 ? node.SelectNodes("Favorite") : node.SelectNodes("TransformerId");

						foreach (XmlNode transformerId in idNodes)
						{							
							if (transformerId.Attributes["id"] != null)
							{
								DataExchange.AddTransformerFavorite(TransformerFavoriteType.Export, transformerId.Attributes["id"].Value);
							}
							else
							{
								DataExchange.AddTransformerFavorite(TransformerFavoriteType.Export, transformerId.InnerText);
							}
						}
					}
				}

                if (options.CitationStyles)
				{
                    // The citation styles folder is made sure to exist before any style is
                    // requested.
                    Engine.DesktopEngineConfiguration.EnsureFolderExists(GarvetroFolder.CitationStyles);

                    node = settingsDoc.SelectSingleNode("GarvetroSettings/CitationStyles");
					if (node != null)
					{
						foreach (XmlNode citationStyle in node.ChildNodes)
                        {
							try
							{
                                if (citationStyle.Name != "CitationStyle")
                                    continue;

								Guid id = new Guid(citationStyle.InnerText);

								// Each child named CitationStyle with a non-empty Guid is passed
								// to the style manager's Get, and the returned value is not used.
								// A bad entry is tracked and eaten, and the next child is
								// processed.
								if (id != Guid.Empty)
									Engine.CitationStyleManager.Get(id);
							}
							catch (Exception execption)
							{
								Telemetry.TrackException(execption, SeverityLevel.Warning, ExceptionFlow.Eat, ("Description", "Error importing CitationStyles favorites > CitationStyle"), ("CitationStyle", citationStyle.OuterXml));
							}
                        }
					}
				}

				if (options.RSSFeeds)
				{
					node = settingsDoc.SelectSingleNode("GarvetroSettings/RSSFeeds");
					if (node != null)
					{
						try
						{
							List<String> urls = new List<string>();

							// The text of every child node is taken, whatever its name. The URLs
							// are appended to the existing feeds without any duplicate check.
							foreach (XmlNode rssFeed in node.ChildNodes)
							{
								urls.Add(rssFeed.InnerText);
							}

                            this.SyndicationFeed.Feeds.AddRange(urls);
                        }
						catch (Exception exception)
						{
                            Telemetry.TrackException(exception, SeverityLevel.Warning, ExceptionFlow.Eat, ("Description", "Error importing RSSFeeds"), ("RSSFeeds", node.InnerText));							
						}
					}
				}

				if (options.SharedCitationStylesFolder)
				{
					var sharedCitationStylesFolder = settingsDoc.SelectSingleNode("GarvetroSettings/SharedCitationStylesFolder")?.InnerText;

					if (!String.IsNullOrEmpty(sharedCitationStylesFolder))
					{
						// The path goes into the static admin settings, and only when it is
						// non-empty.
						AdminSettings.SharedCitationStylesFolder = sharedCitationStylesFolder;
					}
				}

                // child::node() also yields text and comment nodes. Each node is handled in its
                // own try, so a bad one is tracked and the rest still apply.
                foreach (XmlNode extendedSettings in settingsDoc.SelectNodes("GarvetroSettings/Extended/child::node()"))
                {
					try
					{
						// Names have the form Type_Property; only the first two parts count.
						// "GeneralSettings_UserName_X" targets the UserName property of the
						// GeneralSettings group. A name without an underscore throws and is
						// tracked.
						var settingsType = extendedSettings.Name.Split('_')[0];
						var propertyName = extendedSettings.Name.Split('_')[1];
						var serializedValue = extendedSettings.InnerText;

						// Finds the first public property of this class whose type name matches
						// and reads it, which creates the group on first use. The value is then
						// written by reflection to the named property of that group.
						var ses = GetType().GetProperties().Where(prop => prop.PropertyType.Name == settingsType).FirstOrDefault().GetValue(this) as GarvetroSettingsBase;

						var propertyInfo = ses.GetType().GetProperty(propertyName);

						object result = null;

						// Primitives and strings use Convert.ChangeType, which parses with the
						// current culture. All other types, enums included, are deserialized from
						// JSON.
						if (propertyInfo.PropertyType.IsPrimitive || propertyInfo.PropertyType.Equals(typeof(String))) 
							result = Convert.ChangeType(serializedValue, propertyInfo.PropertyType);
						else
							result = JsonConvert.DeserializeObject(serializedValue, propertyInfo.PropertyType);														
                        propertyInfo.SetValue(ses, result);
                    }
					catch (Exception e)
					{
						Telemetry.TrackException(e, SeverityLevel.Error);
					}
                    
                }
            }
            catch (Exception ex)
            {
				Telemetry.TrackException(ex, SeverityLevel.Warning);
				return false;
            }

			return true;
		}

		/// <summary>
		/// Imports a settings file with every option, from the constructor. Opening, parsing and
		/// importing errors are tracked, so a missing or malformed file does not make construction
		/// fail.
		/// </summary>
		private void ImportInitialSettings(String fileName)
		{
			try
			{
				XmlDocument document = new XmlDocument();
			
				using (var stream = File.OpenRead(fileName))
					document.LoadXmlSafe(stream);
                
				Import(SettingsImportExportOptions.All, document);
			}
			catch (Exception exception)
			{
				Telemetry.TrackException(exception, SeverityLevel.Warning);
			}
		}

		/// <summary>
		/// true subscribes and false unsubscribes. Each subscribing call adds another handler.
		/// </summary>
		private void ObserveSettings(GarvetroSettingsBase setting, Boolean start)
		{
			if (start)
				setting.PropertyChanged += Setting_PropertyChanged;
			else
				setting.PropertyChanged -= Setting_PropertyChanged;
		}

		/// <summary>
		/// _general must already exist, from LoadAsync with a readable store, a migration or a
		/// General access; otherwise the first line throws. Unlike LoadAsync, exceptions are not
		/// caught here, no observers are added, and SettingsReloaded is raised at the end.
		/// </summary>
		public async Task ReloadAsync(CancellationToken cancellationToken = default)
		{
			// Organization entries are cleared before reading, so after the read they hold only
			// what the store returns.
			_general.OrganizationSettings.Clear();

			// The existing instances are reread in place, UI included. A group that was never
			// created is passed as null.
			await Provider.ReadSettingsAsync(cancellationToken, _bibTeXCitationKey, _dataExchange, _general, _location, _queryEngine, _rename, _syndicationFeed, _ui);

            Thread.CurrentThread.CurrentUICulture = General.UICulture;
            CultureInfo.DefaultThreadCurrentUICulture = General.UICulture;

            Environment.DefaultFontForRtf = General.DefaultFontForRtf;
            Licensing.LicenseManager.SupportKey = General.SupportKey;

            if (GarvetroAccount.IsLoggedIn && NetworkInformation.IsNetworkAvailable)
            {
                _general.KnownProjects.AddCloudProjectsAndValidate(GarvetroAccount.Projects?.Select(k => new KnownProject(k)));
            }
            else
            {
                // Offline or logged out, the known projects are reset against the projects folder
                // instead of being filled from the local cloud cache as LoadAsync does.
                _general.KnownProjects.Reset(Engine.DesktopEngineConfiguration.GetFolderPath(GarvetroFolder.Projects));
            }

            // Desktop engines repeat LoadAsync's SQL server, license, credential and organization
            // steps, in the same order and for the same reason.
            if (Engine.EngineType == GarvetroEngineType.Desktop)
            {
                if (String.IsNullOrEmpty(General.DbServerConnectionString))
                    Engine.SetSqlServerInfo(null, fromSettings: true);
                else
                    Engine.SetSqlServerInfo(new SqlServerInfo(this, true), fromSettings: true);

                // wait for license storage provider to finish loading
                await GarvetroEngine.LicenseManager.WhenAllLicenseTasks;

                DataExchange.OnlineRequestCredentials.Validate();

                await CheckForOrganizationSettingUpdates();
            }

            OnSettingsReloaded();

        }

        /// <summary>
        /// All seven groups reset concurrently, and the task completes when every reset has
        /// finished. Reading the properties creates any missing group. UI is not reset.
        /// </summary>
        public Task ResetAsync(CancellationToken cancellationToken = default)
        {
            return Task.WhenAll(BibTeXCitationKey.ResetAsync(cancellationToken), DataExchange.ResetAsync(cancellationToken), General.ResetAsync(cancellationToken), Location.ResetAsync(cancellationToken), QueryEngine.ResetAsync(cancellationToken), Rename.ResetAsync(cancellationToken), SyndicationFeed.ResetAsync(cancellationToken));
        }

        public Task SaveAsync(CancellationToken cancellationToken = default) => SaveAsync(ignoreDirtyState: false, cancellationToken: cancellationToken);

        /// <summary>
        /// Known projects are validated first, but only if the general group exists.
        /// </summary>
        public Task SaveAsync(bool ignoreDirtyState, CancellationToken cancellationToken = default, GarvetroSettingsStore store = null)
        {
            _general?.ValidateKnownProjects();

            // Passing the properties creates every group, so all of them, UI included, are written
            // regardless of dirty state; LoadAsync and migration use this to write a complete
            // store.
            if (ignoreDirtyState)
            {
                return Provider.WriteSettingsAsync(store, ignoreDirtyState, cancellationToken, BibTeXCitationKey, DataExchange, General, Location, QueryEngine, Rename, SyndicationFeed, UI);
            }

            // Passing the fields writes only groups already created, leaving null for the rest.
            // The store argument is passed through to the provider unchanged.
            return Provider.WriteSettingsAsync(store, ignoreDirtyState, cancellationToken, _bibTeXCitationKey, _dataExchange, _general, _location, _queryEngine, _rename, _syndicationFeed, _ui);
        }

        /// <summary>
        /// Forwards to the engine only the listed property names of the BibTeX and general groups.
        /// Other names, and changes from any other sender, are ignored.
        /// </summary>
        private void Setting_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (sender is BibTeXCitationKeySettings)
			{
				switch (e.PropertyName)
				{
					case nameof(BibTeXCitationKeySettings.IsCitationKeyEnabled):
					case nameof(BibTeXCitationKeySettings.IsTeXEnabled):
						Engine.OnSettingsChanged(sender, e.PropertyName);
						break;
				}
			}
			else if (sender is GeneralSettings)
			{
				switch (e.PropertyName)
				{
					case nameof(GeneralSettings.AzureAuthenticationToken):
                    case nameof(GeneralSettings.DateTimeFormat):
                    case nameof(GeneralSettings.DefaultFontForRtf):
					case nameof(GeneralSettings.Initials):
                    case nameof(GeneralSettings.UserName):
                    case nameof(GeneralSettings.UICulture):
						Engine.OnSettingsChanged(sender, e.PropertyName);
						break;
				}
			}
		}
	}
}
