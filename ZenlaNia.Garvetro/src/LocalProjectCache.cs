/*
 * Keeps a per-project offline cache on disk: a project.cache zip archive holding the project
 * exported as XML and, when there are pending changes, a JSON change map of the entities to send.
 * SaveAsync snapshots the persistence manager's change map and live map, writes the JSON and XML
 * into the project cache folder, zips them, deletes the loose files and then records the project
 * in LocalCacheInfo. OpenAsync reverses this by extracting the XML and loading it.
 * GetChangeMapJson extracts and parses the JSON so the extension methods can split its entities
 * into added, modified and deleted groups. The save, lookup and removal methods report exceptions
 * to Telemetry and swallow them, while OpenAsync rethrows after clearing the cache.
 */
using Breeze.ContextProvider;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZenlaNia.ApplicationInsights;
using ZenlaNia.Garvetro.Licensing;
using ZenlaNia.Garvetro.Metadata;
using ZenlaNia.Garvetro.Persistence;
using ZenlaNia.Garvetro.Serialization;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;

namespace ZenlaNia.Garvetro
{
    public static class LocalProjectCache
    {
        #region Properties

        /// <summary>
        /// Used both as the loose file name in the project cache folder and as the entry name
        /// inside the archive, so SaveAsync, CreateZip and OpenAsync depend on the same value.
        /// </summary>
        private const string XmlFileName = "project.xml";

        /// <summary>
        /// The archive kept between sessions; GetChangeMapJson and OpenAsync read it, and
        /// HasOfflineChanges finds it by its .cache extension.
        /// </summary>
        private const string CacheFileName = "project.cache";

        /// <summary>
        /// The presence of an entry with this name in an archive is what HasOfflineChanges treats
        /// as pending offline changes.
        /// </summary>
        private const string OfflineChangeMapFileName = "changemap.json";

        #endregion Properties

        /// <summary>
        /// Snapshots pending changes while holding ChangeMapSemaphore, so the clone and merge see a
        /// stable change map; the live map is merged under its own lock because it is guarded
        /// separately. The semaphore is released before any file work. An empty result writes no
        /// file, so the file may not exist after this returns.
        /// </summary>
        public static async Task CreateChangemapFileAsync(Project project, string filename, bool includeAllLinkedResources = false)
        {
            await project.PersistenceManager.ChangeMapSemaphore.WaitAsync();

            Dictionary<object, EntityChange> mapClone;

            try
            {
                mapClone = ChangeMapUtility.Clone(project.PersistenceManager.ChangeMap);

                lock (project.PersistenceManager.LiveMapLockingObj)
                {
                    ChangeMapUtility.MergeLiveMapToChangeMap(mapClone, project.PersistenceManager.LiveMap);
                }
            }
            finally
            {
                project.PersistenceManager.ChangeMapSemaphore.Release();
            }

            if (!mapClone.Any())
                return;

            await CreateChangemapFileAsync(mapClone, project, filename, includeAllLinkedResources);
        }

        /// <summary>
        /// Writes only the keys of the given map, as a JSON object with one entities array, using
        /// the ServerSync serializer settings; the EntityChange values are not serialized.
        /// FileMode.CreateNew makes this throw if the file already exists, which is why SaveAsync
        /// deletes the old file first.
        /// </summary>
        public static async Task CreateChangemapFileAsync(IDictionary<object, EntityChange> changemap, Project project, string filename, bool includeAllLinkedResources = false)
        {
            if (!changemap.Any())
                return;

            var serializerSettings = new JsonSerializerSettings();

            GarvetroJsonConfig.Configure(serializerSettings, GarvetroSerializationContextType.ServerSync, StreamingContextStates.All, GarvetroEntityCloneOption.RetainOriginalId, project);

            await project.PersistenceManager.SaveMapExtractorSemaphore.WaitAsync();
            try
            {
                // Assigned while SaveMapExtractorSemaphore is held, so two writers cannot replace
                // each other's extractor while their JSON is being serialized.
                project.PersistenceManager.SaveMapExtractor = () => changemap;

                using (var offlineMapFileStream = new FileStream(filename, FileMode.CreateNew))
                using (var streamWriter = new StreamWriter(offlineMapFileStream))
                {
                    Dictionary<object, EntityChange> entitiesToSend = new Dictionary<object, EntityChange>();
                    foreach (var pair in changemap)
                    {
                        // Entities without a linked resource are always written. A linked-resource
                        // entity is written only when includeAllLinkedResources is set, when it is
                        // a Reference, or when its Address is null or empty; with the default
                        // false, a non-Reference item whose Address is set is left out.
                        if (!(pair.Key is IHasLinkedResource linkedResource))
                        {
                            entitiesToSend.Add(pair.Key, pair.Value);
                            continue;
                        }

                        if (includeAllLinkedResources || pair.Key is Reference || linkedResource.Address.IsNullOrEmpty())
                        {
                            entitiesToSend.Add(pair.Key, pair.Value);
                            continue;
                        }
                    }
                    // The anonymous object gives the JSON root a single entities property, the
                    // shape that the ToMultiUserChanges methods read back.
                    var entities = entitiesToSend.Select(pair => pair.Key);
                    await streamWriter.WriteAsync(JsonConvert.SerializeObject(new { entities }, serializerSettings));
                    streamWriter.Flush();
                }
            }
            finally
            {
                project.PersistenceManager.SaveMapExtractorSemaphore.Release();
            }
        }

        /// <summary>
        /// Archives the XML and, when present, the change map, then deletes both loose files so
        /// only the archive remains. CreateEntryFromFile throws if the XML file is missing, and
        /// CreateNew throws if the archive already exists.
        /// </summary>
        private static void CreateZip(string cacheFileName, string xmlFile, string changeMapFile)
        {
            // Create cache-file
            using (var zip = new FileStream(cacheFileName, FileMode.CreateNew))
            using (var zipArchive = new ZipArchive(zip, ZipArchiveMode.Create))
            {
                zipArchive.CreateEntryFromFile(xmlFile, XmlFileName, CompressionLevel.Optimal);
                // The change map is optional because CreateChangemapFileAsync writes nothing for
                // an empty map; without it the archive holds only project.xml, and
                // HasOfflineChanges does not count it.
                if (!(string.IsNullOrEmpty(changeMapFile)) && File.Exists(changeMapFile))
                    zipArchive.CreateEntryFromFile(changeMapFile, OfflineChangeMapFileName, CompressionLevel.Optimal);
            }

            // Remove xml file
            if (File.Exists(xmlFile))
                File.Delete(xmlFile);

            // Remove map file
            if (File.Exists(changeMapFile))
                File.Delete(changeMapFile);
        }

        /// <summary>
        /// Falls back to an empty dictionary when there is no cache, no change map entry, or when
        /// reading or parsing throws; failures are only tracked.
        /// </summary>
        public static Dictionary<object, EntityChange> GetChangeMap(Project project)
        {
            var offlineChangeMap = new Dictionary<object, EntityChange>();

            try
            {
                var offlineMapJson = GetChangeMapJson(project);

                if (offlineMapJson != null)
                    offlineChangeMap = offlineMapJson.ParseChangeMap(project);
            }
            catch (Exception ex)
            {
                Telemetry.TrackException(ex);
            }

            return offlineChangeMap;
        }

        /// <summary>
        /// Returns null when project.cache is missing, when it has no changemap.json entry, or when
        /// extraction or parsing throws. The entry is extracted to a temporary changemap.json in
        /// the cache folder, and the finally deletes it, including after the early return inside
        /// the using block.
        /// </summary>
        public static JObject GetChangeMapJson(Project project)
        {
            JObject offlineMapJson = null;
            ConcurrentDictionary<object, EntityChange> offlineChangeMap = new ConcurrentDictionary<object, EntityChange>();
            var projectCacheFolder = Path.Combine(project.Engine.DesktopEngineConfiguration.GetFolderPath(GarvetroFolder.ProjectCache, project));
            // Extract ChangeMap.json to project cache folder
            var changeMapTargetFile = Path.Combine(projectCacheFolder, OfflineChangeMapFileName);
            var changeMapSourceFile = Path.Combine(projectCacheFolder, CacheFileName);

            if (!File.Exists(changeMapSourceFile))
                return offlineMapJson;

            try
            {
                using (var fileStream = new FileStream(changeMapSourceFile, FileMode.Open))
                using (var zipArchive = new ZipArchive(fileStream, ZipArchiveMode.Read))
                {
                    var entry = zipArchive.GetEntry(OfflineChangeMapFileName);
                    if (entry == null)
                        return offlineMapJson;

                    // ExtractToFile without overwrite throws if a changemap.json is already in the
                    // folder; the catch then tracks the exception and the finally removes the
                    // leftover file, so this call returns null.
                    entry.ExtractToFile(changeMapTargetFile);
                }

                var deserializerSettings = new JsonSerializerSettings();

                GarvetroJsonConfig.Configure(deserializerSettings, GarvetroSerializationContextType.ServerSync, StreamingContextStates.All, GarvetroEntityCloneOption.RetainOriginalId, project);

                var serializer = JsonSerializer.Create(deserializerSettings);

                // Only parsed as a JObject here; conversion to entities happens later in
                // ParseChangeMap or in the grouping methods.
                offlineMapJson = JObject.Parse(File.ReadAllText(changeMapTargetFile));
            }
            catch (Exception ex)
            {
                Telemetry.TrackException(ex);
            }
            finally
            {
                if (File.Exists(changeMapTargetFile))
                    File.Delete(changeMapTargetFile);
            }
            return offlineMapJson;
        }

        /// <summary>
        /// Selects the Added entities from the change map JSON, keeps only the first token for each
        /// Id so an entity listed twice is inserted once, and groups them by entity type. A missing
        /// entities or entityAspect property, or a missing or unparsable Id, throws here.
        /// </summary>
        public static IOrderedEnumerable<IGrouping<Type, JToken>> ToMultiUserChangesInsertGroups(this JObject jObject, Project project, bool removeModifiedIfNotFoundInProject = true)
        {
            var entitiesList = jObject["entities"];

            List<JToken> entities = new List<JToken>();
            HashSet<Guid> idsAlreadyAdded = new HashSet<Guid>();
            foreach (var token in entitiesList.Select(entityToken => new { entityToken, entityState = entityToken["entityAspect"]["entityState"].Value<string>().ParseEnum<EntityState>() }).Where(a => a.entityState == EntityState.Added).Select(a => a.entityToken))
            {
                Guid guid = Guid.Parse(token["Id"].ToString());
                var type = GarvetroPropertyDescriptor.GetTypeFromJsonEntityTypeName(token["entityAspect"]["entityTypeName"].Value<string>());

                // idsAlreadyAdded holds every Id seen so far; two Added tokens with the same Id
                // produce one entry, the earlier one in file order.
                if (!idsAlreadyAdded.Contains(guid))
                {
                    idsAlreadyAdded.Add(guid);
                    entities.Add(token);
                }
            }

            // Groups are sorted by the position of the type name in GarvetroEntityId. An entity
            // type that is not a GarvetroEntityId member is ordered after the known ones.
            return entities
                .GroupBy(i => GarvetroPropertyDescriptor.GetTypeFromJsonEntityTypeName(i["entityAspect"]["entityTypeName"].Value<string>()))
                .OrderBy(i => i.Key.Name.TryParseEnum<GarvetroEntityId>(out GarvetroEntityId entityId) ? (int)entityId : 1000);
        }

        /// <summary>
        /// Applies the same filter for Modified entities, without removing duplicates, and groups
        /// them by type. Types named in GarvetroEntityId come first, ordered by their enum value,
        /// and all other types share the order value 1000.
        /// </summary>
        public static IOrderedEnumerable<IGrouping<Type, JToken>> ToMultiUserChangesUpdateGroups(this JObject jObject, Project project)
        {
            var entitiesList = jObject["entities"];

            List<JToken> entities = new List<JToken>();
            HashSet<Guid> idsAlreadyAdded = new HashSet<Guid>();
            foreach (var token in entitiesList.Select(entityToken => new { entityToken, entityState = entityToken["entityAspect"]["entityState"].Value<string>().ParseEnum<EntityState>() }).Where(a => a.entityState == EntityState.Modified).Select(a => a.entityToken))
            {
                entities.Add(token);
            }

            // Captured by the lambdas below and overwritten by TryParseEnum for each group; the
            // initial value is needed only because the variable must be definitely assigned before
            // the lambdas read it.
            GarvetroEntityId garvetroEntityId = GarvetroEntityId.Category;

            // This ordering works because OrderBy pulls each group through both Select steps
            // before it takes the next group, so orderValue reads the value TryParseEnum has just
            // written for that same group. When parsing fails, isGarvetroEntity is false and 1000
            // is used. The last OrderBy has a constant key, so the stable sort keeps the order and
            // only produces the IOrderedEnumerable the signature requires.
            return entities
                .Select(entityToken => new { entityToken, type = GarvetroPropertyDescriptor.GetTypeFromJsonEntityTypeName(entityToken["entityAspect"]["entityTypeName"].Value<string>()) })
                .GroupBy(a => a.type, a => a.entityToken)
                .Select(group => new { group, isGarvetroEntity = group.Key.Name.TryParseEnum<GarvetroEntityId>(out garvetroEntityId) }) // Load known Entities first, so that references and others will eventually be found by lazy loading
                .Select(a => new { a, orderValue = a.isGarvetroEntity ? (int)garvetroEntityId : 1000 })
                .OrderBy(a => a.orderValue)
                .Select(a => a.a.group)
                .OrderBy(item => 1);
        }

        /// <summary>
        /// Collects Deleted entities as Id Guids, grouped by the entity type's Name in the order
        /// each type first appears. There is no priority sort and no duplicate removal, so an Id
        /// listed twice appears twice in its group.
        /// </summary>
        public static IEnumerable<IGrouping<string, Guid>> ToMultiUserChangesDeletionGroups(this JObject jObject, Project project)
        {
            var entitiesList = jObject["entities"];

            List<JToken> entities = new List<JToken>();

            foreach (var token in entitiesList.Select(entityToken => new { entityToken, entityState = entityToken["entityAspect"]["entityState"].Value<string>().ParseEnum<EntityState>() }).Where(a => a.entityState == EntityState.Deleted).Select(a => a.entityToken))
            {
                entities.Add(token);
            }

            return entities.GroupBy(token => GarvetroPropertyDescriptor.GetTypeFromJsonEntityTypeName(token["entityAspect"]["entityTypeName"].Value<string>()).Name, token => new Guid(token.SelectToken("Id").Value<string>()));
        }

        /// <summary>
        /// Scans every .cache file under the shared cache folder, including subfolders, and returns
        /// true at the first archive with a changemap.json entry. Archives that cannot be opened
        /// are skipped silently; other errors are tracked and give false. ZipArchiveEntry.Name
        /// excludes the entry's path, so a changemap.json inside a subfolder of an archive also
        /// matches.
        /// </summary>
        public static bool HasOfflineChanges()
        {
            try
            {
                if (Directory.Exists(GarvetroDesktopEngineConfiguration.ProjectCacheFolder))
                {
                    var localCaches = Directory.GetFiles(GarvetroDesktopEngineConfiguration.ProjectCacheFolder, "*.cache", SearchOption.AllDirectories);
                    foreach (var cacheFile in localCaches)
                    {
                        try
                        {
                            using (var zipArchive = ZipFile.OpenRead(cacheFile))
                            {
                                if (zipArchive.Entries.Any(i => i.Name == OfflineChangeMapFileName))
                                    return true;
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Telemetry.TrackException(ex);
            }
            return false;
        }

        /// <summary>
        /// Any exception is tracked and swallowed, so callers cannot tell whether the cache was
        /// written. A project marked DontCache is left untouched. Without a cached account token,
        /// RemoveUserCache is called instead. A project that is not DesktopCloud only has
        /// LocalCacheInfo saved.
        /// </summary>
        public static async Task SaveAsync(Project project)
        {
            try
            {
                var projectCacheFolder = Path.Combine(project.Engine.DesktopEngineConfiguration.GetFolderPath(GarvetroFolder.ProjectCache, project));

                if (project.DesktopProjectConfiguration?.CloudProjectInfo?.DontCache is true)
                    return;
                // Don't write the cache if there is no cached token
                if (!GarvetroAccount.HasCachedToken())
                {
                    LocalCacheInfo.Instance.RemoveUserCache();
                    return;
                }


                if (project.ProjectType != ProjectType.DesktopCloud)
                {
                    LocalCacheInfo.Instance.SaveAsJson();
                    return;
                }

                if (!Directory.Exists(projectCacheFolder))
                    Directory.CreateDirectory(projectCacheFolder);

                // Add us to the offline mode collection or update us
                LocalCacheInfo.Instance[project] = (LocalProjectCacheInfo)project;

                var xmlFile = Path.Combine(projectCacheFolder, XmlFileName);
                var cacheFile = Path.Combine(projectCacheFolder, CacheFileName);
                var changeMapFile = Path.Combine(projectCacheFolder, OfflineChangeMapFileName);

                // All three targets are deleted first because CreateChangemapFileAsync and
                // CreateZip both open their output with FileMode.CreateNew and would throw on a
                // leftover file.
                if (File.Exists(xmlFile))
                    File.Delete(xmlFile);

                if (File.Exists(cacheFile))
                    File.Delete(cacheFile);

                if (File.Exists(changeMapFile))
                    File.Delete(changeMapFile);

                // The change map is written before the XML export; with no pending changes no file
                // appears, and CreateZip archives the XML alone.
                await CreateChangemapFileAsync(project, changeMapFile);

                project.SaveAsXml(xmlFile, ProjectXmlExportCompatibility.Garvetro6);

                // CreateZip deletes project.xml and changemap.json after archiving them, leaving
                // only project.cache in the folder.
                CreateZip(cacheFile, xmlFile, changeMapFile);

                // LocalCacheInfo is saved and the restore change map deleted only after the
                // archive exists; an exception in any earlier step jumps to the catch and skips
                // both.
                LocalCacheInfo.Instance.SaveAsJson();

                // Delete restore map, when we save each time using DesktopCloud project type.
                project.PersistenceManager.RestoreManager.DeleteRestoreChangeMap();
            }
            catch (Exception ex)
            {
                Telemetry.TrackException(ex);
            }
        }

        /// <summary>
        /// This extracts the XML from the archive and loads it into the project. If the folder or
        /// cache file is missing, the archive is unreadable, or loading fails, the project's cache
        /// entry and folder are removed and the exception is passed on, so the caller loads the
        /// project from the cloud instead.
        /// </summary>
        public static async Task OpenAsync(Project project, CancellationToken cancellationToken)
        {
            // Unzip project.cache and load the xml
            var projectCacheFolder = project.Engine.DesktopEngineConfiguration.GetFolderPath(GarvetroFolder.ProjectCache, project);

            var xmlFile = Path.Combine(projectCacheFolder, XmlFileName);
            var cacheFile = Path.Combine(projectCacheFolder, CacheFileName);

            try
            {
                // A missing folder or a missing archive throws only to reach the catch, which
                // clears the cache entry before rethrowing.
                if (!Directory.Exists(projectCacheFolder))
                    throw new InvalidOperationException();

                if (!File.Exists(cacheFile))
                    throw new InvalidOperationException();

                // A stale project.xml is removed because ExtractToFile without overwrite throws on
                // an existing file.
                if (File.Exists(xmlFile))
                    File.Delete(xmlFile);

                // Unzip cache into project folder
                using (var fileStream = new FileStream(cacheFile, FileMode.Open))
                using (var zipArchive = new ZipArchive(fileStream, ZipArchiveMode.Read))
                {
                    // When the archive has no project.xml entry, GetEntry returns null and this
                    // line throws, which also leads to the cleanup in the catch.
                    zipArchive.GetEntry(XmlFileName).ExtractToFile(xmlFile);
                }

                // Open project
                project.Name = LocalCacheInfo.Instance[project].Name;
                var load = new XmlToProject(project);
                // Load is wrapped in Task.Run so the loading work runs off the calling thread.
                await Task.Run(() => load.Load(xmlFile));
            }
            catch (Exception ex)
            {
                // An error occured while unzipping or reading the cache
                Telemetry.TrackException(ex);

                // Remove cache key from local cache settings file
                LocalCacheInfo.Instance.Remove(project.Key);
                // The settings are saved before the folder is deleted, so the entry is gone even
                // if the folder removal throws.
                await LocalCacheInfo.Instance.SaveAsJsonAsync();
                // The folder is deleted with its contents when it exists.
                if (Directory.Exists(projectCacheFolder))
                    Directory.Delete(projectCacheFolder, true);
                // Rethrowing with throw keeps the original stack trace; the finally still runs,
                // but the xml file is already gone if the folder was deleted.
                throw;
            }
            finally
            {
                // Remove xml file
                if (File.Exists(xmlFile))
                    File.Delete(xmlFile);
            }
        }

        /// <summary>
        /// Removes and saves the LocalCacheInfo entry before deleting the folder, so the entry is
        /// gone even when the folder delete fails; a missing folder is not an error.
        /// </summary>
        public static void Remove(Project project)
        {
            try
            {
                LocalCacheInfo.Instance.Remove(project);
                LocalCacheInfo.Instance.SaveAsJson();

                var projectCacheFolder = project.Engine.DesktopEngineConfiguration.GetFolderPath(GarvetroFolder.ProjectCache, project);

                if (!Directory.Exists(projectCacheFolder))
                    return;

                Directory.Delete(projectCacheFolder, true);
            }
            catch (Exception ex)
            {
                Telemetry.TrackException(ex);
            }
        }

        /// <summary>
        /// Works without a Project: the folder path is the shared cache folder combined with
        /// cacheKey, so a folder is removed only when the key is that folder's name.
        /// </summary>
        public static void Remove(string cacheKey)
        {
            try
            {
                LocalCacheInfo.Instance.Remove(cacheKey);
                LocalCacheInfo.Instance.SaveAsJson();

                var projectCacheFolder = Path.Combine(GarvetroDesktopEngineConfiguration.ProjectCacheFolder, cacheKey);

                if (!Directory.Exists(projectCacheFolder))
                    return;

                Directory.Delete(projectCacheFolder, true);
            }
            catch (Exception ex)
            {
                Telemetry.TrackException(ex);
            }
        }

        /// <summary>
        /// Deletes only project.cache; the LocalCacheInfo entry and the folder remain, so a later
        /// OpenAsync finds no archive, throws, and clears the entry and folder itself.
        /// </summary>
        public static void RemoveZip(Project project)
        {
            try
            {
                var cacheFileName = Path.Combine(project.Engine.DesktopEngineConfiguration.GetFolderPath(GarvetroFolder.ProjectCache, project), CacheFileName);

                if (!File.Exists(cacheFileName))
                    return;

                File.Delete(cacheFileName);
            }
            catch (Exception ex)
            {
                Telemetry.TrackException(ex);
            }
        }

        /// <summary>
        /// Unlike Remove, the settings are saved only when the folder exists; if the folder is
        /// missing, the entry is removed from LocalCacheInfo.Instance but SaveAsJsonAsync is not
        /// called.
        /// </summary>
        public static async Task RemoveAsync(Project project)
        {
            try
            {
                LocalCacheInfo.Instance.Remove(project);

                var projectCacheFolder = project.Engine.DesktopEngineConfiguration.GetFolderPath(GarvetroFolder.ProjectCache, project);

                if (!Directory.Exists(projectCacheFolder))
                    return;

                await LocalCacheInfo.Instance.SaveAsJsonAsync();

                Directory.Delete(projectCacheFolder, true);
            }
            catch (Exception ex)
            {
                Telemetry.TrackException(ex);
            }
        }
    }
}
