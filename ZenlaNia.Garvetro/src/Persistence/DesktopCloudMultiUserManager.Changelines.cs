/*
 * Partial class that rebuilds a cloud-linked project from JSON files on disk and exchanges
 * changelines with a shared folder. Restore loads categories, references, locations and persons
 * into a fresh project and then replays changesets. InitializeChangeMapSync packs pending local
 * changes into a chunk and sends it through SyncChangelines, which reads the chunks already in the
 * shared folder before writing its own. If those chunks hold a creation and a changeline,
 * MergeAndApplyRemoteChanges merges them with local changes and replays the result.
 * UpdateSynchronizeCategoryStructure mirrors the category tree into SyncCategory entries, matching
 * on Id and entity state, through a fixed series of passes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using _Breeze = Breeze.ContextProvider;

namespace ZenlaNia.Garvetro.Persistence
{
	internal partial class DesktopCloudMultiUserManager : DesktopMultiUserManager
	{
		#region Methods

		/// <summary>
		/// Rebuilds the project from disk in a fixed order: reset the restore state, then enums, an
		/// empty project, the category tree, then references, locations and persons, and only then
		/// replay changesets.
		/// </summary>
		public override void Restore()
		{
			//Reset current state of file
			RestoreManager.Reset();

			RestoreEnums();
			//Create empty Root project
			Project = CreateProject();
			// The category added here in Loading state is kept in IntegrateOrphanedCategories, and
			// its Index is set only after the restored tree is in place.
			IntegrateOrphanedCategories = Project.Categories.Add(ObjectState.Loading);
			// Every file in the categories folder whose name starts with "category" is read and
			// deserialized as one list; the same pattern loads locations, references and persons
			// below.
			var allCategoriesByIds = JsonSerializer.DeserializeCategoryList(Directory.GetFiles(GarvetroDataSourcePathHandler.GetCategoriesPath(), "category*").Select(File.ReadAllText));

			RestoreCategories(allCategoriesByIds, Project.Categories, Project.RootCategoryStructureId);
			// Places this category after every top-level category: indexes 0, 1 and 2 give 3, and
			// an empty collection gives 0.
			IntegrateOrphanedCategories.Index = Project.Categories.Any() ? Project.Categories.Max(c => c.Index) + 1 : 0;

			var allLocationsByIds = JsonSerializer.DeserializeLocationList(Directory.GetFiles(GarvetroDataSourcePathHandler.GetLocationsPath(), "location*").Select(File.ReadAllText));
			var allReferences = JsonSerializer.DeserializeManagedFileNoteList(
				Directory.GetFiles(GarvetroDataSourcePathHandler.GetReferencesPath(), "reference*").Select(File.ReadAllText)
			);
			var allPersonsByIds = JsonSerializer.DeserializePersonList(Directory.GetFiles(GarvetroDataSourcePathHandler.GetPersonsPath(), "persons*").Select(File.ReadAllText));
			RestoreReferences(allReferences);
			RestoreLocations(allLocationsByIds);
			RestorePersons(allPersonsByIds);

			// Changelines are reduced on the fully loaded project, before the final
			// RestoreChangeset call replays an empty, non-remote chunk.
			var reduced = new RestoreDependencyReducer();
			reduced.ReduceChanglines(Project);

			RestoreManager.RestoreChangeset(Project, ChangelineChunk.Empty(), changeSetsAreFromRemote: false);
		}


		/// <summary>
		/// Returns early when there is no persistence or restore manager, a change-map restore is
		/// running, or nothing has changed; otherwise it logs the pending changes and sends them.
		/// </summary>
		public override void InitializeChangeMapSync()
		{
			if (Project.PersistenceManager == null || Project.PersistenceManager.RestoreManager == null || Project.PersistenceManager.RestoreManager.IsRestoreChangeMapSync)
				return;

			var current = Project.PersistenceManager.GetChanges();

			if (current == null || current.Count == 0)
				return;

			UploadLogReporter.ReportSync(Project, "InitializeChangeMapSync", $"{current.Count()} entries");
			UploadLogReporter.ReportSync(Project, "InitializeChangeMapSync.Entries", string.Join(Environment.NewLine, current.Select(UploadLogReporter.FormatEntry)));

			// Clears the remote-changes flag before this sync round; SyncChangelines clears it
			// again after exporting.
			CalledRemoteChanges = false;

			var newestChunk = ChangelineChunk.CreateCurrentChunk(WorkGroup.Id);
			// Local changes are written into a new chunk for the current work group, and the chunk
			// is sent only when this call returns true.
			var chunkShouldBeSend = Project.PersistenceManager.CreateChangelines(newestChunk, true);
			if (chunkShouldBeSend == true)
			{
				var chunks = SyncChangelines(newestChunk, true);
				// Merging runs only for a non-empty result that contains both a creation and a
				// changeline.
				if (chunks != null && chunks.Count > 0 && ChangelineChunkConverter.ContainsCreationAndChangeline(chunks))
				{
					// Mark changes as synced so they're cleared during merge
					Project.PersistenceManager.MarkChangesAsSynced();
					MergeAndApplyRemoteChanges(Project, null, chunks);
				}
			}
		}

		/// <summary>
		/// Gets a list of all entities that where changed.
		/// </summary>
		protected override List<GarvetroEntity> GetModifiedEntities() => Project.PersistenceManager.GetChanges().ReturnIfNull(new List<GarvetroEntity>());

		/// <summary>
		/// Mirrors the category tree into SyncCategory entries under a root entry through ordered
		/// passes. Each pass runs only when no change-map restore is in progress, and later passes
		/// depend on entries that earlier passes added to allSyncCategories.
		/// </summary>
		protected override void UpdateSynchronizeCategoryStructure()
		{
			// Only categories whose Id is not the default value get a sync entry here; other
			// categories are picked up by the outer-join queries below.
			var allCategoriesWithId = Project.AllCategories.Where(x => x.Id != default).ToList();

			var allSyncCategories = (from c in allCategoriesWithId
									 select new SyncCategory
									 {
										 Id = c.Id,
										 Name = c.Name,
										 ExistingCategory = c
									 }).ToList();

			// The root entry carries only the root structure Id and no ExistingCategory, so it
			// anchors top-level categories.
			var root = new SyncCategory { Id = Project.RootCategoryStructureId };
			allSyncCategories.Add(root);

			//Restore Remotely Deleted Categories
			{
				if (Project.PersistenceManager.RestoreManager.IsRestoreChangeMapSync == false)
				{
					// Left outer join on ExistingCategory: DefaultIfEmpty yields null for
					// categories that lack a sync entry, and only those are kept. Ordering by
					// Level then Index handles parents before children, so a child's parent lookup
					// can find an entry added earlier in this loop.
					var categoryState =
						(from c in Project.AllCategories
						 join sc in allSyncCategories on c equals sc.ExistingCategory into j
						 let sc = j.DefaultIfEmpty()
						 from JOIN in sc
						 let UNIQUE = JOIN
						 where UNIQUE == null
						 orderby c.Level ascending, c.Index ascending
						 select c)
						.ToList();

					foreach (var category in categoryState)
					{
						var state = Project.PersistenceManager.GetEntityState(category);
						// Categories added locally are skipped here and handled by the next pass;
						// all others, including those with no entity state, get a placeholder
						// flagged as deleted remotely.
						if (state != null && state.Value.HasFlag(_Breeze.EntityState.Added))
							continue;

						var dupe = new SyncCategory
						{
							ExistingCategory = category,
							Id = category.Id,
							IsDeletedRemotely = true,
							Name = "DeletedRemotely",

						};

						// First throws when no sync entry has the parent's Id.
						var dupeParent = category.IsRootCategory ? root : allSyncCategories.Where(sc2 => sc2.Id == category.ParentCategory.Id).First();
						dupe.Parent = dupeParent;
						// Clamps the insert position: Index 5 under a parent with 2 child entries
						// inserts at 2.
						var index = Math.Min(category.Index, dupeParent.Categories.Count);
						dupeParent.Categories.Insert(index, dupe);
						allSyncCategories.Add(dupe);
					}
				}
			}

			//Restore Locally Added Categories
			{
				// After the pass above, the only categories still without an entry are those whose
				// state has the Added flag; they get entries flagged as added locally.
				if (Project.PersistenceManager.RestoreManager.IsRestoreChangeMapSync == false)
				{
					var categoryState =
						(from c in Project.AllCategories
						 join sc in allSyncCategories on c equals sc.ExistingCategory into j
						 let sc = j.DefaultIfEmpty()
						 from JOIN in sc
						 let UNIQUE = JOIN
						 where UNIQUE == null
						 orderby c.Level ascending, c.Index ascending
						 select c)
						.ToList();

					foreach (var category in categoryState)
					{
						var state = Project.PersistenceManager.GetEntityState(category);
						if (state == null)
							continue;
						if (state.Value.HasFlag(_Breeze.EntityState.Added) == false)
							continue;

						var dupeParent = category.IsRootCategory ? root : allSyncCategories.Where(sc2 => sc2.Id == category.ParentCategory.Id).First();
						var dupe = new SyncCategory
						{
							ExistingCategory = category,
							Id = category.Id,
							IsAddedLocally = true,
							Name = category.Name,
							Parent = dupeParent
						};

						var index = Math.Min(category.Index, dupeParent.Categories.Count);
						dupeParent.Categories.Insert(index, dupe);
						allSyncCategories.Add(dupe);
					}
				}
			}

			//Delete Locally Deleted Categories
			{
				if (Project.PersistenceManager.RestoreManager.IsRestoreChangeMapSync == false)
				{
					// Selects non-root entries whose category is no longer in the project and
					// whose Id has the Deleted state, ordered by Level and then by
					// IndexDynamic(false).
					var localDeletedCategories =
						(from sc in allSyncCategories.Where(x => !x.IsRoot)
						 join c in Project.AllCategories on sc.ExistingCategory equals c into j
						 from JOIN in j.DefaultIfEmpty()
						 where JOIN == null && Project.PersistenceManager.GetEntityState(sc.Id) is _Breeze.EntityState state && state.HasFlag(_Breeze.EntityState.Deleted)
						 orderby sc.Level ascending, sc.IndexDynamic(false) ascending
						 select sc)
						.ToList();

					foreach (var deleted in localDeletedCategories)
					{
						// Detaches each deleted entry from its parent and from the list, but
						// leaves its own child entries attached so they can be collected below.
						deleted.Parent.Categories.Remove(deleted);
						deleted.Parent = null;
						allSyncCategories.Remove(deleted);
					}

					// Gathers the children of removed entries; children without an existing
					// category sort first because their key is -1.
					var orphanedChildren =
						(from sc in localDeletedCategories
						 where sc.HasCategories
						 from child in sc.Categories
						 let index = child.ExistingCategory == null ? -1 : child.ExistingCategory.Index
						 orderby index ascending
						 select child)
						.ToList();

					foreach (var child in orphanedChildren)
					{
						// Only children whose Level is -1 are reattached: under root when they
						// have no category, otherwise under the entry for their category's parent
						// at the clamped index.
						if (child.Level == -1)
						{
							if (child.ExistingCategory == null)
							{
								root.Categories.Add(child);
								child.Parent = root;
							}
							else
							{
								// A category whose Parent is the project object itself belongs
								// under the root entry.
								var nextParent = ReferenceEquals(child.ExistingCategory.Parent, Project) ? root : allSyncCategories.Where(sc => sc.Id == child.ExistingCategory.ParentCategory.Id).First();
								nextParent.Categories.Insert(Math.Min(child.ExistingCategory.Index, nextParent.Categories.Count), child);
								child.Parent = nextParent;
							}
							child.IsRepositioned = true;
						}
					}
				}
			}

			//Remove Remotely Removed Categories
			{
				// Disposes categories that still have no sync entry and have an entity state
				// without the Deleted flag; a category with no state is kept.
				if (Project.PersistenceManager.RestoreManager.IsRestoreChangeMapSync == false)
				{
					var removedCategories =
						(from c in Project.AllCategories
						 join sc in allSyncCategories on c equals sc.ExistingCategory into j
						 let sc = j.DefaultIfEmpty()
						 from JOIN in sc
						 let UNIQUE = JOIN
						 where UNIQUE == null && Project.PersistenceManager.GetEntityState(c.Id) is _Breeze.EntityState state && !state.HasFlag(_Breeze.EntityState.Deleted)
						 orderby c.Level ascending, c.Index ascending
						 select c)
						.ToList();

					foreach (var c in removedCategories)
						c.Dispose();
				}
			}

			//Remove all Locally Added Categories
			{
				// Disposes categories that still have no sync entry and whose state has the Added
				// flag.
				if (Project.PersistenceManager.RestoreManager.IsRestoreChangeMapSync == false)
				{
					var removedCategories =
						(from c in Project.AllCategories
						 join sc in allSyncCategories on c equals sc.ExistingCategory into j
						 let sc = j.DefaultIfEmpty()
						 from JOIN in sc
						 let UNIQUE = JOIN
						 where UNIQUE == null && Project.PersistenceManager.GetEntityState(c) is _Breeze.EntityState state && state.HasFlag(_Breeze.EntityState.Added)
						 orderby c.Level ascending, c.Index ascending
						 select c)
						.ToList();

					foreach (var c in removedCategories)
						c.Dispose();
				}
			}

			//Synchronize
			{
				// The root has no ExistingCategory, and the join below reads
				// sc.ExistingCategory.Id, so the root is taken out of the list first.
				allSyncCategories.Remove(root);

				if (Project.PersistenceManager.RestoreManager.IsRestoreChangeMapSync == false)
				{
					// Joins entries to the categories captured at the start by Id; when there is
					// no match, UNIQUE falls back to the entry's own category. Only entries whose
					// parent Id differs from UNIQUE's parent Id are moved.
					var movedCategories =
						(from sc in allSyncCategories
						 join c in allCategoriesWithId on sc.ExistingCategory.Id equals c.Id into j
						 let c = j.DefaultIfEmpty()
						 from JOIN in c
						 let UNIQUE = JOIN ?? sc.ExistingCategory
						 where sc.ExistingCategory.ParentCategory.Id != UNIQUE.ParentCategory.Id
						 orderby UNIQUE.Level ascending, UNIQUE.Index ascending
						 select new { sc, c = JOIN, UNIQUE })
						.ToList();

					foreach (var mc in movedCategories)
					{
						var remoteParent = mc.UNIQUE.IsRootCategory ? root : allSyncCategories.Single(sc => sc.Id == mc.UNIQUE.ParentCategory.Id);
						// Single needs exactly one sync entry per parent id, and the index is
						// clamped to the parent's child count.
						remoteParent.Categories.Insert(Math.Min(mc.UNIQUE.Index, remoteParent.Categories.Count), mc.sc);
						mc.sc.Parent = remoteParent;
						mc.sc.IsRepositioned = true;
					}
				}

				if (Project.PersistenceManager.RestoreManager.IsRestoreChangeMapSync == false)
				{
					// Finds categories without a sync entry that share an Id with a captured
					// category under a different parent.
					var matchingAddedCategories =
						(from r in Project.AllCategories
						 join lr in allSyncCategories on r equals lr.ExistingCategory into j
						 let lrj = j.DefaultIfEmpty()
						 from x in lrj
						 let sc = x
						 where sc == null
						 from ap in allCategoriesWithId
						 where ap.Id == r.Id && r.ParentCategory.Id != ap.Parent.Id
						 orderby r.Level, r.Index
						 select new { r, ap })
						.ToList();

					foreach (var mac in matchingAddedCategories)
					{
						// The category is disposed before a new entry is built for it under the
						// captured category's parent.
						mac.r.Dispose();

						var newSC = new SyncCategory
						{
							ExistingCategory = mac.r,
							Id = mac.r.Id,
							Name = mac.r.Name
						};

						var next = mac.ap.IsRootCategory ? root : allSyncCategories.Where(sc2 => sc2.Id == mac.ap.ParentCategory.Id).First();
						next.Categories.Insert(Math.Min(mac.ap.Index, next.Categories.Count), newSC);
						newSC.Parent = next;
						allSyncCategories.Add(newSC);
					}
				}

				if (Project.PersistenceManager.RestoreManager.IsRestoreChangeMapSync == false)
				{
					// Final pass: categories still without an entry are added again when their
					// state has the Added flag, in the same way as the earlier pass.
					var onlyLocalyAddedCategories =
						(from c in Project.AllCategories
						 join sc in allSyncCategories on c equals sc.ExistingCategory into j
						 let sc = j.DefaultIfEmpty()
						 from JOIN in sc
						 let UNIQUE = JOIN
						 where UNIQUE == null
						 orderby c.Level ascending, c.Index ascending
						 select c)
						.ToList();

					foreach (var c in onlyLocalyAddedCategories)
					{
						var state = Project.PersistenceManager.GetEntityState(c);
						if (state == null)
							continue;
						if (state.Value.HasFlag(_Breeze.EntityState.Added) == false)
							continue;

						var nextParent = c.IsRootCategory ? root : allSyncCategories.Where(sc => sc.Id == c.ParentCategory.Id).First();

						var newSC = new SyncCategory
						{
							ExistingCategory = c,
							Id = c.Id,
							IsAddedLocally = true,
							Name = c.Name,
							Parent = nextParent
						};

						var index = Math.Min(c.Index, nextParent.Categories.Count);
						nextParent.Categories.Insert(index, newSC);
						allSyncCategories.Add(newSC);
					}
				}
			}
		}
		/// <summary>
		/// Intentionally empty; this manager does no local category synchronization.
		/// </summary>
		public override void SynchronizeCategoryStructureLocal()
		{
		}

		/// <summary>
		/// Aborts the project, drops its cloud link and then resets the main tile view to show
		/// results; the view is refreshed after the status update.
		/// </summary>
		protected override void Unlink()
		{
			Project.Abort(false);

			Project.PersistenceManager.UnlinkCloudProject();

			DesktopMainForm.Instance.UpdateStatus();

			var mainTileView = DesktopMainForm.Instance.MainTileView;
			mainTileView.ResetView();
			mainTileView.SetPrimaryTileViewDisplayType(TileViewDisplayType.Result);
			mainTileView.UpdateView();
		}

		/// <summary>
		/// Retrieve remote changes
		/// </summary>
		protected override List<ChangelineChunk> RetrieveRemoteChanges(OnlineFileSource OnlineFileSource)
		{
			// Remote chunks are read from the local path of the given online source.
			var changelineManager = new ChangelineManager(OnlineFileSource.LocalPath);
			return changelineManager.ImportChanges();
		}

		/// <summary>
		/// Applies changes to file
		/// </summary>
		/// <param name="currentProject">The current project.</param>
		/// <param name="remoteProject">The remote project.</param>
		/// <param name="onlineFileSource">The online file source.</param>
		protected override void MergeAndApplyRemoteChanges(Project currentProject, Project remoteProject, OnlineFileSource onlineFileSource) => MergeAndApplyRemoteChanges(currentProject, remoteProject, RetrieveRemoteChanges(onlineFileSource));

		/// <summary>
		/// Applies changes to file
		/// </summary>
		/// <param name="currentProject">The current project.</param>
		/// <param name="remoteProject">Remote project (not used anymore)</param>
		/// <param name="impliedChangeSets">All changes, not only the changes of the last synchronization</param>
		protected override void MergeAndApplyRemoteChanges(Project currentProject, Project remoteProject, List<ChangelineChunk> impliedChangeSets)
		{
			// Null or empty input returns without touching the project.
			if (impliedChangeSets == null || impliedChangeSets.Count < 1)
				return;

			//use local project and apply external project

			//get modified entities

			var list = ProjectMerger.Merge(currentProject.PersistenceManager.GetChanges(), impliedChangeSets, out bool wasLocalChangelinesIgnored);

			//if no unsynced changelines were found, the last applied changeset is rather old (after manual or automatic file recovery),
			//therefore the last applied changeset state creates wrong patches, therefore return
			if (wasLocalChangelinesIgnored)
				return;

			//reset entity states on all sync and merge related entities
			currentProject.PersistenceManager.ResetEntityStatesBetweenSyncAndMerge();

			//if something from the last manual or automatic file recovery was also synchronized
			if (list == null || list.Count == 0)
				return;

			// Changeline postprocessing stays off while changesets are replayed and is turned back
			// on after the sort timestamps are cleaned up.
			Changeline.WithPostprocessing = false;

			GarvetroEntityTypeContainer.ResetSortTimestamps();

			//We don't know which chunk belongs to this file because the order could be destroyed when merging chunks
			currentProject.PersistenceManager.MarkChangesAsSynced();

			// Records whether continuous synchronization was running so it is resumed only in that
			// case.
			var wasContinuingSynchronization = currentProject.PersistenceManager.Enabled;

			//stop project persistence
			if (wasContinuingSynchronization)
				currentProject.PersistenceManager.StopContinuingSynchronization();

			// Replays the merged list as remote changesets while continuous synchronization is
			// stopped.
			currentProject.PersistenceManager.RestoreManager.RestoreChangeset(currentProject, list, changeSetsAreFromRemote: true);

			//if successfully continue project persistence
			if (wasContinuingSynchronization)
				currentProject.PersistenceManager.ContinueContinuingSynchronization();

			GarvetroEntityTypeContainer.RemoveInvalidSortTimestamps();

			Changeline.WithPostprocessing = true;

			// Display strings of the modified entities are rebuilt as remote changes once
			// postprocessing is on again.
			foreach (var entity in currentProject.GetModifiedEntities())
				entity.Changeline.UpdateDisplayStrings(isFromRemote: true);
		}



		/// <summary>
		///Sends local changes
		/// </summary>
		protected override List<ChangelineChunk> SyncChangelines(ChangelineChunk currentChunk, bool deleteOldChunks)
		{
			// Returns null when the local changelines folder has no changes; this check runs
			// before the argument and setting checks, so a null chunk does not throw in that case.
			var changelineManager = new ChangelineManager(WorkGroup.LocalStorage.GetChangelinesDirectoryPath());
			if (changelineManager.HasChanges() == false)
				return null;

			if (currentChunk == null)
				throw new ArgumentNullException(nameof(currentChunk));
			if (OnlineFileSource == null)
				throw new InvalidOperationException("Synchronization did not started because the setting OnlineFileSource was not set.");
			if (Credential == null)
				throw new InvalidOperationException("Synchronization did not started because the setting Credential was not set.");

			//only send if not empty
			if (currentChunk.HasChangelines == false)
				return null;

			var localPath = OnlineFileSource.LocalPath;

			// Existing chunks are imported before the current chunk is exported, so the returned
			// list holds only what the shared folder already contained.
			var changelineManagerSync = new ChangelineManager(localPath);
			var chunks = changelineManagerSync.ImportChanges();
			changelineManagerSync.ExportChanges(currentChunk, false);
			CalledRemoteChanges = false;

			return chunks;
		}


		#endregion
	}

}
