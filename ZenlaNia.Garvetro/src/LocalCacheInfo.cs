/*
 * Stores local project-cache records in one JSON file in the project cache folder. The record list
 * is loaded lazily from that file, and can be read or replaced by key or by Project. SaveAsJson
 * writes it back. A shared Instance is rebuilt after any save or cache removal, because each of
 * these marks it dirty, so the next access rereads the file. LocalProjectCacheInfo is the record
 * type, and equality is by Key alone.
 */
using Newtonsoft.Json;
using ZenlaNia.ApplicationInsights;
using ZenlaNia.Azure;
using ZenlaNia.Drawing;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.ComponentModel;

namespace ZenlaNia.Garvetro
{
    public class LocalCacheInfo
    {
        #region Variables

        private const string CloudCacheInfoFileName = "cache.info";
        private string _fileName;
        private bool _isDirty;
        private static LocalCacheInfo _instance;
        #endregion

        #region Properties

        /// <summary>
        /// Builds a new object when none exists or the current one is dirty, so callers always see
        /// the last saved state on disk.
        /// </summary>
        public static LocalCacheInfo Instance
        {
            get
            {
                lock (lockObj)
                {
                    if (_instance == null || _instance._isDirty)
                    {
                        _instance = new LocalCacheInfo();
                    }
                    return _instance;
                }
            }
        }

        /// <summary>
        /// Lookup by key; if no record matches, SingleOrDefault returns a default struct with a
        /// null Key, which compares equal to Empty. Two records with the same key would make
        /// SingleOrDefault throw.
        /// </summary>
        public LocalProjectCacheInfo this [ string key ]
        {
            get { return LocalProjectCacheInfos.SingleOrDefault(i => i.Key == key); }
            internal set
            {
                // Removes the old record for the key before adding, keeping one record per key.
                // The change stays in memory until SaveAsJson.
                lock (_cacheLock)
                {
                    var current = this[key];
                    if (current != LocalProjectCacheInfo.Empty) {
                        LocalProjectCacheInfos.Remove(current);
                    }
                    LocalProjectCacheInfos.Add(value);
                }
            }
        }

        /// <summary>
        /// Cloud projects are keyed by project Key and others by ConnectionIdentifier, the same
        /// rule the implicit conversion uses, so lookups match stored records.
        /// </summary>
        public LocalProjectCacheInfo this [ Project project ]
        {
            get { return this[project.ProjectType == ProjectType.DesktopCloud ? project.Key : project.DesktopProjectConfiguration.ConnectionIdentifier]; }
            internal set
            {
                lock (_cacheLock)
                {
                    var current = this[project.ProjectType == ProjectType.DesktopCloud ? project.Key : project.DesktopProjectConfiguration.ConnectionIdentifier];
                    if (current != LocalProjectCacheInfo.Empty) {
                        LocalProjectCacheInfos.Remove(current);
                    }
                    LocalProjectCacheInfos.Add(value);
                }
            }
        }

        private object _cacheLock = new object();

        private List<LocalProjectCacheInfo> _localProjectCacheInfos;
        public List<LocalProjectCacheInfo> LocalProjectCacheInfos
        {
            get
            {
                // The list is loaded once per object. A missing file, empty text, null JSON or any
                // read or parse error gives an empty list instead of throwing.
                return LazyInitializer.EnsureInitialized(ref _localProjectCacheInfos, () =>
                {
                    try
                    {
                        if (!File.Exists(_fileName))
                        {
                            return new List<LocalProjectCacheInfo>();
                        }

                        var json = File.ReadAllText(_fileName);

                        if (string.IsNullOrEmpty(json))
                        {
                            return new List<LocalProjectCacheInfo>();
                        }

                        return JsonConvert.DeserializeObject<List<LocalProjectCacheInfo>>(json) ?? new List<LocalProjectCacheInfo>();

                    }
                    catch
                    {
                        return new List<LocalProjectCacheInfo>();
                    }
                });
            }
        }
        #endregion

        #region Constructors
        public LocalCacheInfo()
        {
            _fileName = Path.Combine(GarvetroDesktopEngineConfiguration.ProjectCacheFolder, CloudCacheInfoFileName);
        }
        #endregion

        #region Methods

        /// <summary>
        /// The project converts implicitly to a record, and List.Remove matches by Equals, so the
        /// record with the same key is removed.
        /// </summary>
        internal void Remove(Project project)
        {
            LocalProjectCacheInfos.Remove(project);
        }

        internal void Remove(string key)
        {
            var info = this[key];
            if (info == LocalProjectCacheInfo.Empty)
                return;
            LocalProjectCacheInfos.Remove(info);
        }

        public void RemoveUserCache()
        {
            try
            {
                // Takes the folder path again from configuration before deleting the file and the
                // whole cache folder. Failures are only tracked, and the object is marked dirty in
                // any case.
                _fileName = Path.Combine(GarvetroDesktopEngineConfiguration.ProjectCacheFolder, CloudCacheInfoFileName);

                if (File.Exists(_fileName))
                {
                    File.Delete(_fileName);
                }

                if (Directory.Exists(GarvetroDesktopEngineConfiguration.ProjectCacheFolder))
                {
                    Directory.Delete(GarvetroDesktopEngineConfiguration.ProjectCacheFolder, recursive: true);
                }

            }
            catch (Exception e)
            {
                e.TrackException(SeverityLevel.Verbose);
            }
            finally
            {
                _isDirty = true;
            }
        }

        internal void SaveAsJson()
        {
            // The old file is deleted first, so an empty list leaves no file at all, and the next
            // load reads that as empty.
            if (File.Exists(_fileName))
            {
                File.Delete(_fileName);
            }

            if (!LocalProjectCacheInfos.Any())
                return;

            var projectFolder = Path.GetDirectoryName(_fileName);

            if (!Directory.Exists(projectFolder))
            {
                Directory.CreateDirectory(projectFolder);
            }

            // CreateNew works because the file was just deleted. The content is the list
            // serialized as UTF-8 JSON.
            using (var stream = new FileStream(_fileName, FileMode.CreateNew))
            {
                var content = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(LocalProjectCacheInfos));
                stream.Write(content, 0, content.Length);
            }

            // Marking the object dirty makes the next Instance read build a new object from the
            // file just written.
            _isDirty = true;
        }

        /// <summary>
        /// Does the same as SaveAsJson, but writes the bytes asynchronously.
        /// </summary>
        internal async Task SaveAsJsonAsync()
        {
            if (File.Exists(_fileName))
            {
                File.Delete(_fileName);
            }

            if (!LocalProjectCacheInfos.Any())
                return;

            var projectFolder = Path.GetDirectoryName(_fileName);

            if (!Directory.Exists(projectFolder))
            {
                Directory.CreateDirectory(projectFolder);
            }

            using (var stream = new FileStream(_fileName, FileMode.CreateNew))
            {
                var content = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(LocalProjectCacheInfos));
                await stream.WriteAsync(content, 0, content.Length);
            }

            _isDirty = true;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void UpdateProjectName(string projectKey, string projectName)
        {
            var info = this[projectKey];
            if (info == LocalProjectCacheInfo.Empty) return;
            // The record is a struct, so this changes only the local copy; it must be written back
            // through the indexer and then saved.
            info.Name = projectName;
            this[projectKey] = info;
            SaveAsJson();
        }
#endregion

#region Static methods

        /// <summary>
        /// Serializes the creation of the shared Instance.
        /// </summary>
        private static object lockObj = new object();

#endregion
    }

/// <summary>
/// Provides information for a (locally cached) project
/// </summary>
    public struct LocalProjectCacheInfo
    {
#region Variables

        public static LocalProjectCacheInfo Empty => _emptyCacheInfo;
        private static readonly LocalProjectCacheInfo _emptyCacheInfo;
#endregion

        /// <summary>
        /// A (user given) name
        /// </summary>
        [JsonProperty]
        public string Name { get; internal set; }

        /// <summary>
        /// Key of the project (could be DataCenterPath or an identifier)
        /// </summary>
        [JsonProperty]
        public string Key { get; internal set; }

        /// <summary>
        /// Database changeset number
        /// </summary>
        [JsonProperty]
        public long ChangesetNumber { get; internal set; }

        /// <summary>
        /// Cache time
        /// </summary>
        [JsonProperty]
        public DateTime CacheTime { get; internal set; }

        /// <summary>
        /// Permissions of the user
        /// </summary>
        [JsonProperty]
        public ProjectDbPermission DbPermission { get; internal set; }

        /// <summary>
        /// Project type
        /// </summary>
        [JsonProperty]
        public ProjectType ProjectType { get; internal set; }

        /// <summary>
        /// This key is used to encrypt the locally cached project (lower security, but makes sure that a project can't be opened without Garvetro (e.g. using SQLite manager)
        /// If a DatacenterPath is available this one will always be used as key and this value will never be overwritten
        /// </summary>
        [JsonProperty]
        public Guid CacheKey { get; internal set; }

        /// <summary>
        /// Can be 3.0 (toUTC) or 1.0 (toLocalTime) 
        /// </summary>
        [JsonProperty]
        public string CacheVersion { get; internal set; }

#region Methods

        /// <summary>
        /// A null project gives Empty. The key rule matches the Project indexer, CacheTime is the
        /// local current time, and only non-cloud projects get a new random CacheKey here.
        /// </summary>
        public static implicit operator LocalProjectCacheInfo(Project project)
        {
            if (project == null) return Empty;

            var cacheInfo = new LocalProjectCacheInfo
            {
                Key = project.ProjectType == ProjectType.DesktopCloud ? project.Key : project.DesktopProjectConfiguration.ConnectionIdentifier,
                ChangesetNumber = project.PersistenceManager.Changeset,
                CacheTime = DateTime.Now,
                Name = project.Name,
                DbPermission = project.DesktopProjectConfiguration.Permissions.DbPermission,
                ProjectType = project.ProjectType,
                CacheVersion = project.DesktopProjectConfiguration.WasUtcWhenLoaded ? "3.0" : "1.0"
            };

            if (project.ProjectType != ProjectType.DesktopCloud) {
                cacheInfo.CacheKey = Guid.NewGuid();
            }

            return cacheInfo;
        }

        /// <summary>
        /// Only Key is compared, so two records for one project with different changesets or times
        /// are equal.
        /// </summary>
        public static bool operator ==(LocalProjectCacheInfo x, LocalProjectCacheInfo y)
        {
            return x.Key == y.Key;
        }

        public static bool operator !=(LocalProjectCacheInfo x, LocalProjectCacheInfo y)
        {
            return x.Key != y.Key;
        }

        public override bool Equals(Object obj)
        {
            return ((LocalProjectCacheInfo)obj).Key == Key;
        }

        public override int GetHashCode()
        {
            return Key.GetHashCode();
        }
#endregion
    }
}
