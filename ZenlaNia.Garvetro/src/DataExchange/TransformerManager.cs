/*
 * Keeps the program's list of transformers in memory and fills it on a background task from the
 * user's Mappings folder, after copying in any shipped .GarvetroTX files the user lacks, plus a
 * few built-in transformers. A transformer not in the list is downloaded from the service by id,
 * written to the Mappings folder and then added. The list is shared by the loader, the lookups and
 * the updater, and each of them locks on the list object itself. Each getter and lookup first
 * calls Initialize if the list is still null. A one-time update check, started by the loader,
 * replaces built-in transformers with newer versions from the service.
 */
using ZenlaNia.Garvetro.BackOffice;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.IO;
using System.Net.Http;
using Gibraltar.Agent;

namespace ZenlaNia.Garvetro.DataExchange
{
	public class TransformerManager : ITransformerManager
	{
		#region Variables

		/// <summary>
		/// Created empty before the loading task starts, so readers can lock it at once and may see
		/// a partly filled list while loading runs.
		/// </summary>
		private List<Transformer> _transformers;

		#endregion

		#region Properties

		private ServiceManager _serviceManager;
		/// <summary>
		/// Static, so every manager shares the one instance made by CopyOrMoveToProjectTransformer.
		/// </summary>
		private static Transformer _copyOrMoveToProjectTransformer;
		private DataExchangeSettingsInfo _settings;
		/// <summary>
		/// The running loader; Initialize waits on it before it checks the list again.
		/// </summary>
		private Task _initalizeTask;
		private GarvetroEngine Engine { get; set; }

		public IEnumerable<Transformer> AllTransformers
		{
			get
			{
				if (_transformers == null)
					Initialize();

				// A copy, taken under the lock that the loading worker adds under.
				lock (this._transformers)
					return _transformers.ToList();
			}
		}

		/// <summary>
		/// Entries that are null or have no RecordLayout are skipped, and only the five tabular,
		/// database and spreadsheet formats are kept.
		/// </summary>
		public ReadOnlyCollection<Transformer> CustomTabularTransformers
		{
			get
			{
				if (_transformers == null)
					Initialize();

				lock (this._transformers)
					return _transformers.FindAll(transformer => transformer != null && transformer.RecordLayout != null &&
												(transformer.RecordLayout.Format == ImportRecordFormat.TextTabular ||
												 transformer.RecordLayout.Format == ImportRecordFormat.Access ||
												 transformer.RecordLayout.Format == ImportRecordFormat.Calc ||
												 transformer.RecordLayout.Format == ImportRecordFormat.Excel ||
												 transformer.RecordLayout.Format == ImportRecordFormat.SQLite)).AsReadOnly();
			}
		}

		/// <summary>
		/// Built on first access and reused after that; it carries a fixed Id, the copy-or-move
		/// help context and the Application record format, and it is never read from a file.
		/// </summary>
		public static Transformer CopyOrMoveToProjectTransformer
		{
			get
			{
				if (_copyOrMoveToProjectTransformer == null)
				{
					_copyOrMoveToProjectTransformer = new Transformer();
					_copyOrMoveToProjectTransformer.Id = new Guid("EEEFD3A0-BE77-4683-8BC2-ED302660D75F");
					_copyOrMoveToProjectTransformer.FileExportSettings = new TransformerFileExportSettings();
					_copyOrMoveToProjectTransformer.FileExportSettings.HelpContext = new TransformerHelpContext();
					_copyOrMoveToProjectTransformer.FileExportSettings.HelpContext.HelpContextEx = HelpContext.ExportWizardCopyOrMoveToProject;
					_copyOrMoveToProjectTransformer.RecordLayout = new RecordLayout();
					_copyOrMoveToProjectTransformer.RecordLayout.Format = ImportRecordFormat.Application;
				}

				return _copyOrMoveToProjectTransformer;
			}
		}

		/// <summary>
		/// If nothing has been loaded, the settings start with WorldCat as the only ISBN fallback.
		/// </summary>
		public DataExchangeSettingsInfo Settings
		{
			get
			{
				if (_settings == null)
				{
					this._settings = new DataExchangeSettingsInfo()
					{
						IsbnFallback = new[] { Transformer.WorldCatTransformerId }
					};
				}

				// Settings from the service with a null or empty IsbnFallback get the same
				// one-item WorldCat default, so callers always see at least one fallback.
				if (this._settings.IsbnFallback == null || !this._settings.IsbnFallback.Any())
				{
					this._settings.IsbnFallback = new[] { Transformer.WorldCatTransformerId };
				}

				return this._settings;
			}
			private set
			{
				this._settings = value;
			}

		}
		#endregion

		#region Methods

		/// <summary>
		/// Static, so the update check runs at most once per process, whichever manager starts it
		/// first.
		/// </summary>
		private static bool _checkForUpdates = true;

		internal TransformerManager(GarvetroEngine engine)
		{
			this.Engine = engine;
			this._serviceManager = new ServiceManager(ControllerType.Transformer);
			this.Initialize();
		}

		/// <summary>
		/// Replaces, rather than duplicates, any entry with the same Id; an updated transformer
		/// with Id X removes the old X before it is appended.
		/// </summary>
		public void Add(Transformer transformer)
		{
			lock (this._transformers)
			{
				if (this._transformers.Any(item => item.Id == transformer.Id))
					this._transformers.RemoveAll(item => item.Id == transformer.Id);

				this._transformers.Add(transformer);
			}
		}

		/// <summary>
		/// new Guid throws on a string that is not a GUID.
		/// </summary>
		public Transformer GetById(string id)
		{
			return this.GetById(new Guid(id));
		}

		/// <summary>
		/// Checks in this order: the fixed CrossRef id, then the in-memory list, then a blocking
		/// download. A download is appended straight to the list, without Add's removal of same-Id
		/// entries.
		/// </summary>
		public Transformer GetById(Guid id)
		{
			if (this._transformers == null)
				this.Initialize();

			// Hard-coded transformer legacy support
			if (id == Transformer.CrossRefTransformerId)
				return CrossRefFetcher.CrossRefTransformer;

			// Reuse transformer that already exists in memory
			Transformer transformer;
			lock (this._transformers)
				transformer = this._transformers.Find(item => item.Id == id);

			if (transformer != null)
			{
				return transformer;
			}
			else
			{
				// Transformer support for DataExchange
				var response = this._serviceManager.GetResponseById(id.ToString());

				if (response == null)
					return null;

				// .Result blocks the caller until the response body is available.
				var inputStream = response.Content.ReadAsStreamAsync().Result;
				var fileName = response.Content.Headers.ContentDisposition.FileName;
				// The header file name may come quoted; trimming the quotes and keeping only the
				// last path segment keeps the file inside the Mappings folder.
				fileName = Path.GetFileName(fileName.Trim('"'));
				var filePath = System.IO.Path.Combine(this.Engine.DesktopEngineConfiguration.GetFolderPath(GarvetroFolder.Mappings), fileName);

				transformer = Save(inputStream, filePath);

				if (transformer == null)
					return null;

				lock (this._transformers)
					this._transformers.Add(transformer);

				return transformer;
			}
		}

		public Task<Transformer> GetByIdAsync(string id)
		{
			return GetByIdAsync(new Guid(id));
		}

		/// <summary>
		/// Takes the same steps as GetById, but awaits the download instead of blocking.
		/// </summary>
		public async Task<Transformer> GetByIdAsync(Guid id)
		{
			if (this._transformers == null)
				this.Initialize();

			// Hard-coded transformer legacy support
			if (id == Transformer.CrossRefTransformerId)
				return CrossRefFetcher.CrossRefTransformer;

			// Reuse transformer that already exists in memory
			Transformer transformer;
			lock (this._transformers)
				transformer = this._transformers.Find(item => item.Id == id);

			if (transformer != null)
			{
				return transformer;
			}
			else
			{
				// Transformer support for DataExchange
				var response = await this._serviceManager.GetResponseByIdAsync(id.ToString(), System.Threading.CancellationToken.None);

				if (response == null)
					return null;

				transformer = await SaveAsync(response);

				if (transformer == null)
					return null;

				lock (this._transformers)
					this._transformers.Add(transformer);

				return transformer;
			}

		}

		private void Initialize()
		{
			try
			{
				// A load still in progress must finish first, because the null check below would
				// otherwise miss the list it is filling.
				if (_initalizeTask != null && !_initalizeTask.IsCompleted)
					_initalizeTask.Wait();

				if (this._transformers != null)
					return;

				// Set before the task starts so that the lock inside the task and the locks in
				// other members have an object to use.
				this._transformers = new List<Transformer>();

				if (!Directory.Exists(this.Engine.DesktopEngineConfiguration.GetFolderPath(GarvetroFolder.Mappings)))
				{
					Directory.CreateDirectory(this.Engine.DesktopEngineConfiguration.GetFolderPath(GarvetroFolder.Mappings));
				}

				_initalizeTask = Task.Run(() =>
				{
					// The transformers that ship with the program (its Mappings folder) are installed here, once each.
					var shippedFolder = Path.Combine(this.Engine.DesktopEngineConfiguration.ExecutingAssemblyFolder, "Mappings");
					foreach (var shipped in Directory.Exists(shippedFolder) ? Directory.GetFiles(shippedFolder, "*.GarvetroTX") : new string[0])
					{
						var installed = Path.Combine(this.Engine.DesktopEngineConfiguration.GetFolderPath(GarvetroFolder.Mappings), Path.GetFileName(shipped));
						// As with the files read below, one that fails is logged and the others still come.
						try { if (!File.Exists(installed)) File.Copy(shipped, installed); }
						catch (Exception ex) { Log.Error(ex, null, ex.Message, null); }
					}

					// Reads both the user's files and the shipped copies just made.
					var filePaths = Directory.GetFiles(this.Engine.DesktopEngineConfiguration.GetFolderPath(GarvetroFolder.Mappings), "*.GarvetroTX");

					foreach (var filePath in filePaths)
					{
						var transformer = new Transformer();

						try
						{
							using (var fileStream = File.OpenRead(filePath))
							{
								transformer.Load(fileStream, Path.GetFileName(filePath));
							}

							// A file that loads but is not valid is skipped without a log entry.
							if (transformer.IsValid)
							{
								lock (this._transformers)
									this._transformers.Add(transformer);
							}
						}
						catch (Exception ex)
						{
							Log.Error(ex, null, ex.Message, null);
						}
					}

					// Built-ins go in after the file transformers; a file with the same Id as a
					// built-in leaves two entries.
					lock (this._transformers)
					{
						this._transformers.Add(BibliographixImport.Transformer);
						this._transformers.Add(EndNoteImport.Transformer);
						this._transformers.Add(EndNoteExport.Transformer);
						this._transformers.Add(BibTeXExport.Transformer);
						this._transformers.Add(LiteRatImport.Transformer);
						this._transformers.Add(CopyOrMoveToProjectTransformer);
					}

					// Update Transformers
					StartUpdateAsync();

					try
					{
						// Settings are fetched from the service only if none are set yet; on
						// failure they stay null and the Settings getter supplies its default.
						if (_settings == null)
						{
							var serviceManager = new ServiceManager(ControllerType.DataExchange);
							this._settings = serviceManager.Get<DataExchangeSettingsInfo>("GetDataExchangeSettings");
						}
					}
					catch (Exception ex)
					{
						Log.Error(ex, null, ex.Message, null);
					}
				});
			}
			catch (Exception ex)
			{
				Log.Error(ex, String.Empty, ex.Message, null);
			}
		}

		/// <summary>
		/// Removes only the first entry that equals the given object; other entries with the same
		/// Id stay.
		/// </summary>
		public void Remove(Transformer transformer)
		{
			lock (this._transformers)
				this._transformers.Remove(transformer);
		}

		private async Task<Transformer> SaveAsync(HttpResponseMessage response)
		{
			var fileName = response.Content.Headers.ContentDisposition.FileName;
			fileName = Path.GetFileName(fileName.Trim('"'));
			var filePath = System.IO.Path.Combine(this.Engine.DesktopEngineConfiguration.GetFolderPath(GarvetroFolder.Mappings), fileName);

			return Save(await response.Content.ReadAsStreamAsync(), filePath);
		}

		/// <summary>
		/// Loads the downloaded stream into a transformer and writes it back out, replacing any
		/// file of that name; any exception is logged and gives null.
		/// </summary>
		private Transformer Save(Stream inputStream, string filePath)
		{
			try
			{
				using (var fileStream = File.Create(filePath))
				{
					// Safe and resave the file because could contain UTF-8 encoded scripts.
					var transformer = new Transformer();
					transformer.Load(inputStream, Path.GetFileName(filePath));
					transformer.Save(fileStream);

					return transformer;
				}
			}
			catch (Exception ex)
			{
				Log.Error(ex, null, ex.Message, null);
				return null;
			}
		}

		private async void StartUpdateAsync()
		{
			try
			{
				if (!_checkForUpdates)
					return;

				// Cleared before the first await, so a second call that arrives during the check
				// returns at once.
				_checkForUpdates = false;

				// Transformer that are hard-coded into the software do not get touched
				var hardcodedTransformers = new List<Guid>();
				hardcodedTransformers.Add(BibliographixImport.Transformer.Id);
				hardcodedTransformers.Add(EndNoteImport.Transformer.Id);
				hardcodedTransformers.Add(EndNoteExport.Transformer.Id);
				hardcodedTransformers.Add(LiteRatImport.Transformer.Id);
				hardcodedTransformers.Add(TransformerManager.CopyOrMoveToProjectTransformer.Id);

				// Create TransformerInfo-Objects from all built-in Transformers, so the response info only contains the GUID and Version.
				var updateArguments = this.AllTransformers.Where(transformer => !hardcodedTransformers.Contains(transformer.Id) && transformer.BuiltIn).Select(transformer => new TransformerInfo { Id = transformer.Id.ToString(), Version = transformer.Version, Status = transformer.Status });

				var transformers = await _serviceManager.GetUpdatesAsync<TransformerInfo>(updateArguments, System.Threading.CancellationToken.None);

				if (transformers != null)
				{
					foreach (var transformer in transformers)
					{
						var response = await _serviceManager.GetResponseByIdAsync(transformer.Id, System.Threading.CancellationToken.None, "&isFileUpdate=true");

						// A null response ends the whole loop, so the remaining updates are not
						// fetched.
						if (response == null)
							return;

						var updatedTransformer = await SaveAsync(response);

						// A download that fails to save skips only this transformer.
						if (updatedTransformer == null)
							continue;

						if (Environment.VerboseLogging)
							Log.Verbose(String.Empty, "Update transformer", "Name: {0} / Version: {1}", updatedTransformer.Name, updatedTransformer.Version);

						// remove
						if (updatedTransformer.Status == BackOfficeEntityStatus.Deleted)
						{
							this.Engine.Settings.DataExchange.RemoveTransformerFavorite(updatedTransformer.Id);
						}
						else
						{
							this.Add(updatedTransformer);
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Update failures are logged as warnings; since the method is async void, nothing
				// is passed back to the loader.
				Log.Warning(ex, String.Empty, ex.Message, null);
			}
		}
		#endregion
	}
}
