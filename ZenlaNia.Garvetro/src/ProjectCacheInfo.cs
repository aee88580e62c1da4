/*
 * Keeps a local copy of a project as a password-protected zip in the ProjectCache folder. A shared
 * XML mapping file in that folder links each project connection identifier to its cache file name,
 * cache id, project changeset and last-used time. Find fills Name, ProjectChangeset and CacheId
 * from the newest matching entry whose file still exists. SavePrivate rewrites the cache file only
 * when no entry exists or its changeset differs from the project's, then stores a single entry for
 * that identifier. Reset, UpdateLastUsed and Cleanup each load the whole mapping, change it in
 * memory and write it back in full.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using Gibraltar;
using Gibraltar.Agent;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using ZenlaNia.Resources;
using ZenlaNia.Resources.Properties;

namespace ZenlaNia.Garvetro
{
	/// <summary>
	/// Each instance serves one DesktopProjectConfiguration; Name, ProjectChangeset and CacheId
	/// describe the cache file last found or written for its ConnectionIdentifier, and a null or
	/// empty Name means there is none.
	/// </summary>
	public class ProjectCacheInfo
	{
		#region Constructors (1) 

		internal ProjectCacheInfo(DesktopProjectConfiguration desktopProjectConfiguration)
		{
			DesktopProjectConfiguration = desktopProjectConfiguration;
		}

		#endregion Constructors 

		#region Fields (4) 

		/// <summary>
		/// Mapping file shared by every project cached in the same ProjectCache folder; each method
		/// here reads it whole and rewrites it whole.
		/// </summary>
		private const string CacheMappingFileName = "CacheMapping5.ccm";

		/// <summary>
		/// The caller's progress sink, held only while SavePrivate runs with a progress object so
		/// the two stage handlers can forward to it; a finally block clears it again.
		/// </summary>
		private IProgress<PercentageAndTextProgressInfo> _saveProgress;

		#endregion Fields 

		#region Properties (10) 

		public bool AmbiguousCacheFilesForProjectConnectionIdentifierDetected { get; set; }

		public bool AutoSaveOnProjectDisposal
		{
			get { return _autoSaveOnProjectDisposal; }
			set { _autoSaveOnProjectDisposal = value; }
		}
		private bool _autoSaveOnProjectDisposal = true;

		public Guid CacheId
		{
			get { return _cacheId; }
			internal set { _cacheId = value; }
		}
		private Guid _cacheId = Guid.Empty;

		/// <summary>
		/// Saving is refused for SQL Server projects, offline projects, terminal-server sessions,
		/// caching disabled by admin or general settings, and projects not on a network drive
		/// unless CacheTest is set; after that, both the running assembly and the cache folder must
		/// be on a fixed or removable drive.
		/// </summary>
		public bool CanSave
		{
			get
			{
				if (DesktopProjectConfiguration.Project.ProjectType == ProjectType.DesktopSqlServer
					|| DesktopProjectConfiguration.Project.DesktopProjectConfiguration.IsOffline
					|| SystemInformation.TerminalServerSession
					|| DesktopProjectConfiguration.Project.Engine.Settings.Admin.DisableCache
					|| !DesktopProjectConfiguration.Project.Engine.Settings.General.AllowCache
					|| (Path2.GetDriveType(DesktopProjectConfiguration.Project.DesktopProjectConfiguration.ConnectionIdentifier) != DriveType.Network && !DesktopProjectConfiguration.CacheTest))
					return false;

				// Any other drive type for the running program, such as network or CD-ROM, returns
				// false.
				switch (Path2.GetDriveType(Assembly.GetExecutingAssembly().Location))
				{
					case DriveType.Fixed:
					case DriveType.Removable:
						break;
					default:
						return false;
				}
				
				switch (Path2.GetDriveType(DesktopProjectConfiguration.Project.Addresses.GetFolderPath(GarvetroFolder.ProjectCache)))
				{
					case DriveType.Fixed:
					case DriveType.Removable:
						return true;
				}
				
				return false;
			}
		}

		public bool DuplicateCacheIdDetected { get; set; }

		public long ProjectChangeset
		{
			get { return _projectChangeset; }
			private set { _projectChangeset = value; }
		}
		/// <summary>
		/// -1 means no cache entry is loaded; Find and Reset put it back to -1.
		/// </summary>
		private long _projectChangeset = -1;

		/// <summary>
		/// Joins the ProjectCache folder, Name and the cache extension, so a GUID Name becomes that
		/// GUID plus the extension inside the folder; null while Name is unset.
		/// </summary>
		public string FilePath
		{
			get { if (string.IsNullOrEmpty(Name)) return null; else return Path.Combine(DesktopProjectConfiguration.Engine.DesktopEngineConfiguration.GetFolderPath(GarvetroFolder.ProjectCache), Path.ChangeExtension(Name, FileDialogFilters.GarvetroCacheExtension)); }
		}

		/// <summary>
		/// Only tests that a name is known from the mapping or a save; it does not check the disk.
		/// </summary>
		public bool Exists
		{
			get { return !string.IsNullOrEmpty(Name); }
		}

		public string Name { get; private set; }

		public DesktopProjectConfiguration DesktopProjectConfiguration { get; private set; }

		#endregion Properties 

		#region Methods (14) 

		// Private Methods (6) 

		private static List<CacheSet> LoadCacheSets(string cacheMappingFilePath)
		{
			// Returns null when there is no mapping file, but an empty list when the file holds no
			// CacheSet elements; some callers treat both alike with ??, others check for each.
			if (!File.Exists(cacheMappingFilePath)) return null;

			var cacheSets = new List<CacheSet>();

			try
			{
				using (var r = XmlReader.Create(cacheMappingFilePath))
				{
					// Each CacheSet element is read through its own subtree reader, so the
					// CacheSet constructor cannot read past that element's end and the outer loop
					// resumes at the next one.
					while (r.ReadToFollowing("CacheSet"))
					{
						using (XmlReader r2 = r.ReadSubtree())
						{
							var cacheSet = new CacheSet(r2);
							cacheSets.Add(cacheSet);
						}
					}
				}

				return cacheSets;
			}
			catch (Exception ex)
			{
				// Any parse or IO failure, such as a CacheId string the Guid constructor rejects,
				// surfaces as a CacheException that keeps the original as its inner exception.
				throw new CacheException(string.Format("Error loading CacheSets. The file \"{0}\" may be corrupt.\n\r\n\rException message is: \n\r{1}", cacheMappingFilePath, ex.Message), ex);
			}
		}

		private static void SaveCacheSets(string cacheMappingFilePath, List<CacheSet> cacheSets)
		{
			// FileMode.Create truncates an existing mapping, so the list passed in must hold every
			// entry to keep; FileShare.None keeps other openers out while it is written.
			using (var fs = new FileStream(cacheMappingFilePath, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
			using (var w = XmlWriterSafe.Create(fs, new XmlWriterSettings() { Indent = true }))
			{
				w.WriteStartDocument(true);
				w.WriteStartElement("CacheMapping");
				// Stamps the mapping with the running version; LoadCacheSets does not read this
				// attribute.
				w.WriteAttributeString("version", Environment.InformationalVersion.ToString());
				
				foreach (CacheSet cacheSet in cacheSets)
					cacheSet.Save(w, "CacheSet");

				w.WriteEndElement();
			}
		}

		private void HandleSaveAsXmlProgress(PercentageAndTextProgressInfo progressInfo)
		{
			// The XML export fills the first two thirds of the overall bar: 50 percent becomes 50
			// / 3 * 2 = 33.3, rounded to 33, and 100 percent becomes 66.7, rounded to 67.
			int value = Convert.ToInt32((Convert.ToSingle(progressInfo.Percentage) / 3) * 2);

			var info = new PercentageAndTextProgressInfo()
			{
				Percentage = value,
				Text = string.Empty
			};

			if(_saveProgress != null)
				_saveProgress.Report(info);
		}

		private void HandleZipProgress(object sender, ProgressEventArgs e)
		{
			// The zip copy fills the last third, starting at 66: 0 percent reports 66, 50 percent
			// reports 66 + 17 = 83, and 100 percent reports 66 + 33 = 99.
			int value = 66 + Convert.ToInt32(e.PercentComplete / 3);

			var info = new PercentageAndTextProgressInfo()
			{
				Percentage = value,
				Text = string.Empty
			};

			_saveProgress.Report(info);
		}
		/// <summary>
		/// When the mapping already has an entry with the project's current changeset, the file is
		/// left alone and only that entry's LastUsed is refreshed before the mapping is rewritten.
		/// </summary>
		private void SavePrivate(IProgress<PercentageAndTextProgressInfo> progress, string projectFilePath)
		{
			if (!DesktopProjectConfiguration.Engine.Settings.General.AllowCache) return;

			var cacheMappingFilePath = Path.Combine(DesktopProjectConfiguration.Engine.DesktopEngineConfiguration.GetFolderPath(GarvetroFolder.ProjectCache), CacheMappingFileName);

			var cacheSets = LoadCacheSets(cacheMappingFilePath) ?? new List<CacheSet>();
			// The identifier match ignores case, as do the later removal, Find and Reset, so paths
			// that differ only in letter case share one entry.
			var currentCacheSet = cacheSets.Where(cacheSet => cacheSet.ProjectConnectionIdentifier.Equals(DesktopProjectConfiguration.ConnectionIdentifier, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();

			if (currentCacheSet != null)
				Name = currentCacheSet.CacheFileName;

			if (currentCacheSet == null || currentCacheSet.ProjectChangeset != DesktopProjectConfiguration.Project.PersistenceManager.Changeset)
			{
				DesktopProjectConfiguration.Engine.DesktopEngineConfiguration.EnsureFolderExists(GarvetroFolder.ProjectCache);

				// projectFilePath is assigned only inside this branch, but the branch always runs
				// when currentCacheSet is null, which is the only case that reads it when building
				// a new entry below.
				projectFilePath = projectFilePath ?? DesktopProjectConfiguration.ConnectionIdentifier;

				if (string.IsNullOrEmpty(Name))
					Name = Guid.NewGuid().ToString();
				else
				{
					// The old file is deleted before rewriting; if the delete fails, a fresh GUID
					// name sends the new cache to another file, and the old one stays until
					// Cleanup finds no entry naming it.
					try
					{
						if (File.Exists(FilePath))
							File.Delete(FilePath);
					}
					catch (Exception ex)
					{
						Log.Error(ex, string.Empty, ex.Message, null);
						Name = Guid.NewGuid().ToString();
					}
				}

				if (Environment.VerboseLogging)
					Log.Verbose(string.Empty, "Saving cache file", "Project: \"{0}\"\r\nCacheFile: {1}", DesktopProjectConfiguration.ConnectionIdentifier, FilePath);

				#region Save

				IProgress<PercentageAndTextProgressInfo> saveAsXmlProgress = null;
				
				try
				{
					if (progress != null)
					{
						// The XML stage reports through HandleSaveAsXmlProgress and the zip stage
						// through HandleZipProgress; both rescale into one range and forward to
						// _saveProgress.
						_saveProgress = progress;
						saveAsXmlProgress = new Progress<PercentageAndTextProgressInfo>(this.HandleSaveAsXmlProgress);
					}
					
					var settings = new WriteProjectDataToXmlSettings();

					// DeleteOnClose removes the temp file when this using block ends, so the plain
					// XML exists only while it is being zipped.
					using (FileStream tempFs = File.Create(Path.GetTempFileName(), 4096, FileOptions.DeleteOnClose)) // Write xml into an unencrypted temp file
					{
						DesktopProjectConfiguration.Project.SaveAsXml(tempFs, CancellationToken.None, saveAsXmlProgress, settings, ProjectXmlExportCompatibility.Garvetro5);
						// Rewinds so the copy below reads the export from its start; otherwise the
						// stream sits at its end and nothing is copied.
						tempFs.Position = 0;
	
						#region Encrypt the temp file to the final cache file

						using (FileStream fs = File.Create(FilePath)) // Create final file to be encrypted into
						using (var zos = new ZipOutputStream(fs))
						{
							// Leaves closing the file to the outer using, so disposing the zip
							// stream only finishes the archive.
							zos.IsStreamOwner = false;
							// Selects compression level 3 on SharpZipLib's 0 to 9 scale.
							zos.SetLevel(3);
							// The archive password is the current Windows user's SID string, the
							// one that the cache's loader opens it with. A SID is not secret, so
							// the password keeps no other user from reading the file.
							zos.Password = WindowsIdentity.GetCurrent().User.Value;

							// The archive's single entry is named after the project's file name
							// without extension, taken from ConnectionIdentifier.
							var zipEntry = new ZipEntry(Path.GetFileNameWithoutExtension(DesktopProjectConfiguration.ConnectionIdentifier));
							zipEntry.DateTime = DateTime.Now;
							zos.PutNextEntry(zipEntry);

							if (progress == null)
							{
								StreamUtils.Copy(tempFs, zos, new byte[4096]);
							}
							else
							{
								var handler = new ProgressHandler(this.HandleZipProgress);
								// This overload calls HandleZipProgress about every 100
								// milliseconds while copying, passing "Cache" as the name of the
								// item being copied.
								StreamUtils.Copy(tempFs, zos, new byte[4096], handler, new TimeSpan(0, 0, 0, 0, 100), null, "Cache");
							}

							zos.CloseEntry();
						}

						#endregion

					}
				}
				finally { _saveProgress = null; }

				#endregion

			}

			// A new entry takes its cache id from the project settings, while an existing entry
			// keeps its stored CacheId.
			if (currentCacheSet == null)
			{
				currentCacheSet = new CacheSet(projectFilePath, DesktopProjectConfiguration.Project.ProjectSettings.CacheId, Name, DesktopProjectConfiguration.Project.PersistenceManager.Changeset);
			}
			else
			{
				currentCacheSet.LastUsed = DateTime.Now;
				currentCacheSet.CacheFileName = Name;
				currentCacheSet.ProjectChangeset = DesktopProjectConfiguration.Project.PersistenceManager.Changeset;
			}

			//remove all CacheSets with this ProjectConnectionIdentifier
			foreach (CacheSet cacheSet in cacheSets.Where(cacheSet => cacheSet.ProjectConnectionIdentifier.Equals(currentCacheSet.ProjectConnectionIdentifier, StringComparison.OrdinalIgnoreCase)).ToList())
			{
				cacheSets.Remove(cacheSet);
			}

			// Because every entry for this identifier was removed just above, re-adding only the
			// current one leaves exactly one entry per identifier after each save, even if the
			// mapping held several.
			cacheSets.Add(currentCacheSet);

			SaveCacheSets(cacheMappingFilePath, cacheSets);
		}

		/// <summary>
		/// Prunes the mapping in folderPath, then deletes cache files that no remaining entry
		/// names. Every error is logged rather than thrown, and a failed delete skips only that
		/// file.
		/// </summary>
		internal static void Cleanup(string folderPath)
		{
			try
			{
				if (!Directory.Exists(folderPath)) return;

				var cacheMappingFilePath = Path.Combine(folderPath, CacheMappingFileName);

				if (Environment.VerboseLogging)
					Log.Verbose(string.Empty, "Cleaning up ProjectCache", "Cleaning up ProjectCache under \"{0}\"", cacheMappingFilePath);
				
				var cacheSets = LoadCacheSets(cacheMappingFilePath) ?? new List<CacheSet>();

				var removeCacheSets = new List<CacheSet>();
				// An entry is dropped if its LastUsed plus three months falls before today, or,
				// when still current, if its cache file no longer exists.
				foreach (CacheSet cacheSet in cacheSets)
				{
					var filePath = Path.Combine(folderPath, string.Format("{0}.{1}", cacheSet.CacheFileName, FileDialogFilters.GarvetroCacheExtension));

					//remove cacheSets that are expired
					if (cacheSet.LastUsed.AddMonths(3) < DateTime.Today)
					{
						removeCacheSets.Add(cacheSet);
					}
					else
					{
						if (!File.Exists(filePath))
							removeCacheSets.Add(cacheSet);
					}
				}

				// The mapping is written back only when at least one entry was removed.
				if (removeCacheSets.Any())
				{
					cacheSets.RemoveAll(item => removeCacheSets.Contains(item));
					SaveCacheSets(cacheMappingFilePath, cacheSets);
				}

				var directoryInfo = new DirectoryInfo(folderPath);

				var info = directoryInfo.GetFilesSafe(string.Format("*.{0}", FileDialogFilters.GarvetroCacheExtension), SearchOption.TopDirectoryOnly);
				for (int i = 0; i < info.Length; i++)
				{
					string name = Path.GetFileNameWithoutExtension(info[i].Name);

					// File names are matched to entries by ordinal, case-sensitive comparison, so
					// a file is kept only when some entry's CacheFileName equals its name exactly.
					var cacheSet = cacheSets.Any(item => item.CacheFileName.Equals(name, StringComparison.Ordinal));

					if (!cacheSet)
					{
						try
						{
							info[i].Delete();
						}
						catch (Exception ex)
						{
							Log.Warning(ex, string.Empty, ex.Message, null);
						}
					}
				}
			}
			catch (Exception ex)
			{
				Log.Error(ex, string.Empty, ex.Message, null);
			}
		}

		/// <summary>
		/// Loads the newest entry for ConnectionIdentifier whose cache file exists into Name,
		/// ProjectChangeset and CacheId. Otherwise these are cleared to null, -1 and Guid.Empty,
		/// except when the mapping file is absent, which returns without touching them.
		/// </summary>
		internal void Find()
		{
			if (string.IsNullOrEmpty(DesktopProjectConfiguration.ConnectionIdentifier))
			{
				Name = null;
				ProjectChangeset = -1;
				CacheId = Guid.Empty;
				DuplicateCacheIdDetected = false;
				AmbiguousCacheFilesForProjectConnectionIdentifierDetected = false;
			}
			else
			{
				if (!DesktopProjectConfiguration.CacheTest)
				{
					// Outside CacheTest, a cache is looked up only when settings allow caching and
					// the project is on a network drive, which is the same drive rule CanSave
					// uses.
					if (!DesktopProjectConfiguration.Engine.Settings.General.AllowCache || Path2.GetDriveType(DesktopProjectConfiguration.ConnectionIdentifier) != DriveType.Network)
					{
						Name = null;
						ProjectChangeset = -1;
						CacheId = Guid.Empty;
						DuplicateCacheIdDetected = false;
						AmbiguousCacheFilesForProjectConnectionIdentifierDetected = false;
						return;
					}
				}
								
				DesktopProjectConfiguration.Engine.DesktopEngineConfiguration.EnsureFolderExists(GarvetroFolder.ProjectCache);

				string cacheFolderPath = DesktopProjectConfiguration.Engine.DesktopEngineConfiguration.GetFolderPath(GarvetroFolder.ProjectCache);
				var cacheMappingFilePath = Path.Combine(cacheFolderPath, CacheMappingFileName);

				if (!File.Exists(cacheMappingFilePath)) return;

				var cacheSets = LoadCacheSets(cacheMappingFilePath);

				if (cacheSets == null || !cacheSets.Any())
				{
					Name = null;
					ProjectChangeset = -1;
					CacheId = Guid.Empty;
				}
				else
				{
					CacheSet cacheSet = null;
					var selectedCacheSets = cacheSets.Where(cs => cs.ProjectConnectionIdentifier.Equals(DesktopProjectConfiguration.ConnectionIdentifier, StringComparison.OrdinalIgnoreCase));
					if (selectedCacheSets.Any())
					{
						// With several entries for one identifier, the most recently used wins: of
						// entries last used a week ago and a day ago, the day-old one is chosen.
						cacheSet = selectedCacheSets.OrderByDescending(item => item.LastUsed).FirstOrDefault();
						if (cacheSet != null)
						{
							string filePath = Path.Combine(cacheFolderPath, Path.ChangeExtension(cacheSet.CacheFileName, FileDialogFilters.GarvetroCacheExtension));
							if (File.Exists(filePath))
							{
								// On a match the two flags are only set, never cleared, so a true
								// value from an earlier call stays true.
								if (selectedCacheSets.Count() > 1)
								{
									AmbiguousCacheFilesForProjectConnectionIdentifierDetected = true;
								}
								
								if (cacheSet.DuplicateCacheIdDetected)
									DuplicateCacheIdDetected = true;

								Name = cacheSet.CacheFileName;
								ProjectChangeset = cacheSet.ProjectChangeset;
								CacheId = cacheSet.CacheId;
								return;
							}
						}
					}

					Name = null;
					ProjectChangeset = -1;
					CacheId = Guid.Empty;
					DuplicateCacheIdDetected = false;
					AmbiguousCacheFilesForProjectConnectionIdentifierDetected = false;
				}
			}
		}

		/// <summary>
		/// Follows the same steps as Find(), but an entry must also carry the given cache id, so
		/// the ambiguity flag is raised only for several entries sharing both identifier and id.
		/// </summary>
		internal void Find(Guid cacheId)
		{
			if (string.IsNullOrEmpty(DesktopProjectConfiguration.ConnectionIdentifier))
			{
				Name = null;
				ProjectChangeset = -1;
				CacheId = Guid.Empty;
				DuplicateCacheIdDetected = false;
				AmbiguousCacheFilesForProjectConnectionIdentifierDetected = false;
			}
			else
			{
				if (!DesktopProjectConfiguration.CacheTest)
				{
					if (!DesktopProjectConfiguration.Engine.Settings.General.AllowCache || Path2.GetDriveType(DesktopProjectConfiguration.ConnectionIdentifier) != DriveType.Network)
					{
						Name = null;
						ProjectChangeset = -1;
						CacheId = Guid.Empty;
						DuplicateCacheIdDetected = false;
						AmbiguousCacheFilesForProjectConnectionIdentifierDetected = false;
						return;
					}
				}

				DesktopProjectConfiguration.Engine.DesktopEngineConfiguration.EnsureFolderExists(GarvetroFolder.ProjectCache);

				string cacheFolderPath = DesktopProjectConfiguration.Engine.DesktopEngineConfiguration.GetFolderPath(GarvetroFolder.ProjectCache);
				var cacheMappingFilePath = Path.Combine(cacheFolderPath, CacheMappingFileName);

				if (!File.Exists(cacheMappingFilePath)) return;

				var cacheSets = LoadCacheSets(cacheMappingFilePath);

				if (cacheSets == null || !cacheSets.Any())
				{
					Name = null;
					ProjectChangeset = -1;
					CacheId = Guid.Empty;
				}
				else
				{
					CacheSet cacheSet = null;
					var selectedCacheSets = cacheSets.Where(cacheSet1 => cacheSet1.ProjectConnectionIdentifier.Equals(DesktopProjectConfiguration.ConnectionIdentifier, StringComparison.OrdinalIgnoreCase) && cacheSet1.CacheId == cacheId);
					if (selectedCacheSets.Any())
					{
						cacheSet = selectedCacheSets.OrderByDescending(item => item.LastUsed).FirstOrDefault();
						if (cacheSet != null)
						{
							string filePath = Path.Combine(cacheFolderPath, Path.ChangeExtension(cacheSet.CacheFileName, FileDialogFilters.GarvetroCacheExtension));
							if (File.Exists(filePath))
							{
								if (selectedCacheSets.Count() > 1)
								{
									AmbiguousCacheFilesForProjectConnectionIdentifierDetected = true;
								}

								if (cacheSet.DuplicateCacheIdDetected)
									DuplicateCacheIdDetected = true;

								Name = cacheSet.CacheFileName;
								ProjectChangeset = cacheSet.ProjectChangeset;
								CacheId = cacheSet.CacheId;
								return;
							}
						}
					}

					Name = null;
					ProjectChangeset = -1;
					CacheId = Guid.Empty;
					DuplicateCacheIdDetected = false;
					AmbiguousCacheFilesForProjectConnectionIdentifierDetected = false;
				}
			}
		}

		/// <summary>
		/// Deletes the cache file and every mapping entry for this connection identifier. A failed
		/// file delete is only logged, and the finally block clears Name and the changeset even
		/// when loading or saving the mapping throws.
		/// </summary>
		public void Reset()
		{
			if (string.IsNullOrEmpty(Name)) return;

			try
			{
				File.Delete(FilePath);
			}
			catch (Exception exception)
			{
				Log.Warning(exception, string.Empty, exception.Message, null);
			}

			try
			{
				var cacheMappingFilePath = Path.Combine(DesktopProjectConfiguration.Engine.DesktopEngineConfiguration.GetFolderPath(GarvetroFolder.ProjectCache), CacheMappingFileName);

				var cacheSets = LoadCacheSets(cacheMappingFilePath);

				if (cacheSets == null || !cacheSets.Any()) return;

				cacheSets.RemoveAll(item => item.ProjectConnectionIdentifier.Equals(DesktopProjectConfiguration.ConnectionIdentifier, StringComparison.OrdinalIgnoreCase));

				SaveCacheSets(cacheMappingFilePath, cacheSets);
			}
			finally
			{
				Name = null;
				_projectChangeset = -1;
			}
		}

		/// <summary>
		/// Runs the CanSave check and the save on a thread-pool thread; when CanSave is false the
		/// task completes with nothing done, and exceptions from the save fault the returned task.
		/// </summary>
		public Task SaveAsync(IProgress<PercentageAndTextProgressInfo> progress)
        {
            return Task.Run(() =>
            {
                if (!CanSave) return;

                this.SavePrivate(progress, null);
            });
        }

		internal void SaveInternal(string projectFilePath = null)
		{
			// Saves on the calling thread with no progress reporting and without the CanSave
			// check.
			this.SavePrivate(null, null);
		}

		/// <summary>
		/// Marks the configuration offline and lowers database and license permissions to read;
		/// once IsOffline is set, CanSave returns false.
		/// </summary>
		internal void SetOfflinePermission()
		{
			DesktopProjectConfiguration.IsOffline = true;
			DesktopProjectConfiguration.SQLiteProjectInfo.SetOfflinePermission();

			DesktopProjectConfiguration.Permissions.DbPermission = ProjectDbPermission.Read;
			DesktopProjectConfiguration.Permissions.LicensePermission = LicensePermission.Read;
		}

		internal void UpdateLastUsed()
		{
			var cacheMappingFilePath = Path.Combine(DesktopProjectConfiguration.Engine.DesktopEngineConfiguration.GetFolderPath(GarvetroFolder.ProjectCache), CacheMappingFileName);

			var cacheSets = LoadCacheSets(cacheMappingFilePath) ?? new List<CacheSet>();

			// Looks up the entry by cache file name, ignoring case, rather than by connection
			// identifier; with no match it adds a new entry carrying the project's current
			// changeset, and either way it rewrites the whole mapping.
			var item = cacheSets.Find(cacheSet => cacheSet.CacheFileName.Equals(Name, StringComparison.OrdinalIgnoreCase));
			if (item == null)
			{
				item = new CacheSet(DesktopProjectConfiguration.ConnectionIdentifier, CacheId, Name, DesktopProjectConfiguration.Project.PersistenceManager.Changeset);
				cacheSets.Add(item);
			}
			else
			{
				item.LastUsed = DateTime.Now;
			}
			SaveCacheSets(cacheMappingFilePath, cacheSets);
		}

		#endregion Methods

		/// <summary>
		/// One mapping entry, read from and written to a CacheSet element with five child elements.
		/// </summary>
		private class CacheSet
		{
			#region Constructors (3) 

			public CacheSet()
			{
			}

			/// <summary>
			/// The third argument is stored as CacheFileName, and callers pass Name, a bare file
			/// name without folder or extension; LastUsed starts at the current time.
			/// </summary>
			public CacheSet(string projectFilePath, Guid cacheId, string cacheFilePath, long changeset)
			{
				ProjectConnectionIdentifier = projectFilePath;
				CacheId = cacheId;
				CacheFileName = cacheFilePath;
				ProjectChangeset = changeset;
				LastUsed = DateTime.Now;
			}

			/// <summary>
			/// Child elements may come in any order; each ReadElementContentAs call moves the
			/// reader past its element, so the loop continues straight to the next one, and
			/// ProjectChangeset stays -1 if its element is missing.
			/// </summary>
			public CacheSet(XmlReader r)
			{
				while (r.ReadToElement())
				{
					switch (r.Name)
					{
						case "CacheFileName":
							CacheFileName = r.ReadElementContentAsString();
							continue;

						case "CacheId":
							CacheId = new Guid(r.ReadElementContentAsString());
							continue;

						case "LastUsed":
							LastUsed = r.ReadElementContentAsDateTime();
							continue;

						case "ProjectConnectionIdentifier":
							ProjectConnectionIdentifier = r.ReadElementContentAsString();
							continue;

						case "ProjectChangeset":
							ProjectChangeset = r.ReadElementContentAsLong();
							continue;
					}
				}
			}

			#endregion Constructors 

			#region Properties (7) 

			public bool AmbiguousCacheFilesForProjectConnectionIdentifierDetected { get; set; }

			public Guid CacheId { get; set; }

			public string CacheFileName { get; set; }

			public bool DuplicateCacheIdDetected { get; set; }

			public DateTime LastUsed { get; set; }

			public long ProjectChangeset
			{
				get { return _projectChangeset; }
				set { _projectChangeset = value; }
			}
			private long _projectChangeset = -1;

			public string ProjectConnectionIdentifier { get; set; }

			#endregion Properties

			#region Methods (1) 

			// Public Methods (1) 

			public void Save(XmlWriterSafe w, string localName)
			{
				// Writes the same five element names that the XmlReader constructor reads, so a
				// saved entry can be loaded back by that constructor.
				w.WriteStartElement(localName);
				w.WriteElementString("CacheFileName", CacheFileName);
				w.WriteElementString("CacheId", CacheId.ToString());
				w.WriteElementValue("LastUsed", LastUsed);
				w.WriteElementString("ProjectConnectionIdentifier", ProjectConnectionIdentifier);
				w.WriteElementValue("ProjectChangeset", ProjectChangeset);
				w.WriteEndElement();
			}

			#endregion Methods
		}
	}
}
