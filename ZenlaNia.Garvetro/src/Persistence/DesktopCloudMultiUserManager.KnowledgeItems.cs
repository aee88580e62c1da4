/*
 * Merges incoming multi-user sync values for keywords and knowledge items with the pending local
 * changes held by the persistence manager. The keyword pass compares each remote keyword's
 * knowledge-item ID list with the local keyword's list and with the "Keywords" entries recorded in
 * the OriginalValuesMap of modified knowledge items. It then edits both sides, removes that
 * keyword's KnowledgeItemKeyword entities from LiveMap and ChangeMap, and applies the merged
 * values to the keyword. The knowledge-item pass filters remote values for existing items by their
 * local entity state before applying them, and collects the references of items that receive a
 * QuotationIndex value.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Breeze.ContextProvider;
using ZenlaNia.ApplicationInsights;
using ZenlaNia.Collections;
using ZenlaNia.Garvetro.Comparers;
using ZenlaNia.Garvetro.Metadata;

namespace ZenlaNia.Garvetro.Persistence
{
	/// <summary>
	/// Handles multi-user synchronizations for Garvetro Desktop.
	/// </summary>
	internal partial class DesktopCloudMultiUserManager : DesktopMultiUserManager
	{
		/// <summary>
		/// Changes the incoming property lists, the cached keyword lists and OriginalValuesMap
		/// entries in place, so each keyword sees the edits made while handling earlier keywords.
		/// </summary>
		protected override void UpdateKeywordKnowledgeItemsWithConflictHandling()
		{
			// Return if `_keywordKnowledgeItemsPropertyValuesMap` is null
			if (_keywordKnowledgeItemsPropertyValuesMap == null)
			{
				return;
			}

			// Cache the local keyword IDs of modified knowledge items as tuple list.
			var insertedKnowledgeItemKeywords = ChangeMapUtility.OfKeyType<KnowledgeItem>(Project.PersistenceManager.ChangeMap, EntityState.Modified)
				.Where(pair => pair.EntityChange.OriginalValuesMap?.ContainsKey("Keywords") == true)
				.Select(pair => new { pair, keywordIds = GuidUtility.ToGuids(pair.EntityChange.OriginalValuesMap["Keywords"]) })
				.Select(item => (item.pair.Entity, item.keywordIds))
				.ToList();

			foreach (var propertyValuesMap in KeywordKnowledgeItemsPropertyValuesMap)
			{
				// The keyword ID is read from the first Id pair; First throws if the list has
				// none.
				var tuple = (
					keywordId:   propertyValuesMap.Where(pair => pair.Property == KeywordPropertyDescriptor.Id).Select(pair => GuidUtility.ToGuid(pair.Value)).First(),
					keyword:     default(Keyword),
					remoteKnowledgeItemIds: default(List<Guid>));
				tuple.keyword = Project.Keywords.FindId(tuple.keywordId);

				// A keyword missing locally is skipped. If it is also not marked Deleted, an error
				// trace is logged.
				if (tuple.keyword == null)
				{
					if (Project.PersistenceManager.GetEntityState(tuple.keywordId) != EntityState.Deleted)
					{
						Telemetry.TrackTrace("Keyword in \"KeywordKnowledgeItemsPropertyValuesMap\" could not be found in Project and does not have EntityState.Deleted.", SeverityLevel.Error);
					}

					continue;
				}

				tuple.remoteKnowledgeItemIds = propertyValuesMap.Where(pair => pair.Property == KeywordPropertyDescriptor.KnowledgeItems).Select(pair => GuidUtility.ToGuids(pair.Value)).First();

				// For deleted KnowledgeItems or changes of the local `Keyword.KnowledgeItems`
				{
					// Remove also changes the cached ID list as it tests it, so only items whose
					// recorded keywords held this keyword are selected, and they are selected at
					// most once; ToList forces this to run now.
					var strippedKnowledgeItems = insertedKnowledgeItemKeywords.Where(item => item.Item2?.Remove(tuple.keyword.Id) ?? false).Select(item => item.Entity).ToList();
					foreach (var knowledgeItem in strippedKnowledgeItems)
					{
						var knowledgeItemEntityChange = Project.PersistenceManager.GetEntityChange(knowledgeItem);

						// The same keyword ID is also taken out of the stored semicolon-joined
						// "Keywords" string, so the entity change agrees with the cached list.
						var keywordIds = GuidUtility.ToGuids(knowledgeItemEntityChange.OriginalValuesMap["Keywords"]);
						keywordIds.Remove(tuple.keywordId);
						knowledgeItemEntityChange.OriginalValuesMap["Keywords"] = CollectionUtility.ToString(keywordIds, ";");
					}

					// The loop below left-joins remote IDs to local IDs. For remote [A,B] and
					// local [B,C] it yields (A, empty Guid) and (B, B). The ToList there takes a
					// snapshot, so removing from the remote list inside the loop does not disturb
					// it.
					var localKnowledgeItemIds = tuple.keyword.KnowledgeItems.Select(knowledgeItem => knowledgeItem.Id).ToList();

					// Reconcile the remote `KnowledgeItem`s with the local keyword changes
					foreach (var (remoteId, matchingLocalId) in tuple.remoteKnowledgeItemIds
						.GroupJoin(localKnowledgeItemIds, id => id, id => id, (id, localIds) => new { id, localIds })
						.SelectMany(joined => joined.localIds.DefaultIfEmpty(), (joined, localId) => (joined.id, localId))
						.ToList())
					{
						var knowledgeItem = Project.AllKnowledgeItems.FindId(remoteId);

						if (knowledgeItem == null)
						{
							if (Project.PersistenceManager.GetEntityState(remoteId) != EntityState.Deleted)
							{
								Telemetry.TrackTrace("KnowledgeItem in \"addedRemote\" ID list could not be found in Project and does not have EntityState.Deleted.", SeverityLevel.Error);
							}

							continue;
						}

						var knowledgeItemEntityChange = Project.PersistenceManager.GetEntityChange(knowledgeItem);

						// Only locally modified items that recorded their keywords take part in
						// the merge; others keep the remote link unchanged.
						if (knowledgeItemEntityChange != null && knowledgeItemEntityChange.EntityState.HasFlag(EntityState.Modified) && knowledgeItemEntityChange.OriginalValuesMap.TryGetValue("Keywords", out var localKeywordIdsValue))
						{
							var localKeywordIds = GuidUtility.ToGuids(localKeywordIdsValue);

							// When the item is not linked locally but its recorded keywords held
							// this keyword, or it was stripped above, the link was removed locally
							// and is dropped from the remote list. Otherwise the keyword is added
							// back to the item's recorded keywords.
							if (matchingLocalId == default(Guid) && (localKeywordIds.Contains(tuple.keyword.Id) || strippedKnowledgeItems.Any(item => item.Id == remoteId)))
							{
								tuple.remoteKnowledgeItemIds.Remove(remoteId);
							}
							else
							{
								localKeywordIds.Add(tuple.keyword.Id);
								knowledgeItemEntityChange.OriginalValuesMap["Keywords"] = CollectionUtility.ToString(localKeywordIds, ";");
							}
						}
					}

					// Record the `KnowledgeItem`s that have been added locally
					foreach (var addedLocal in localKnowledgeItemIds
						.GroupJoin(tuple.remoteKnowledgeItemIds, id => id, id => id, (id, remoteIds) => new { id, remoteIds })
						.SelectMany(joined => joined.remoteIds.DefaultIfEmpty(), (joined, remoteId) => new { joined, remoteId })
						.Where(item => item.remoteId == default(Guid))
						.Select(item => item.joined.id))
					{
						// These are local links that have no matching remote ID. They are kept in
						// the merged list only when the item's recorded keywords did not already
						// contain this keyword.
						var knowledgeItem = Project.AllKnowledgeItems.FindId(addedLocal);

						if (knowledgeItem == null)
						{
							Telemetry.TrackTrace("KnowledgeItem in \"addedLocal\" ID list could not be found in Project.", SeverityLevel.Error);
							continue;
						}

						var knowledgeItemEntityChange = Project.PersistenceManager.GetEntityChange(knowledgeItem);

						if (knowledgeItemEntityChange != null && knowledgeItemEntityChange.EntityState.HasFlag(EntityState.Modified) && knowledgeItemEntityChange.OriginalValuesMap.TryGetValue("Keywords", out var localKeywordIdsValue))
						{
							var localKeywordIds = GuidUtility.ToGuids(localKeywordIdsValue);

							// A null result from ToGuids makes the comparison false, so the ID is
							// not added.
							if (localKeywordIds?.Contains(tuple.keyword.Id) == false)
							{
								tuple.remoteKnowledgeItemIds.Add(addedLocal);
							}
						}
					}

					// Remove matching keyword entity changes

					Monitor.Enter(Project.PersistenceManager.LiveMapLockingObj);
					// LiveMap is read and changed only while holding LiveMapLockingObj. The
					// matching entities are copied to a list first, so the map is not changed
					// while it is being enumerated.
					try
					{
						var liveMap = Project.PersistenceManager.LiveMap;
						foreach (var item in ChangeMapUtility.OfKeyType<KnowledgeItemKeyword>(liveMap, null).Where(pair => pair.Entity.KeywordId == tuple.keyword.Id).Select(pair => pair.Entity).ToList())
						{
							ConcurrentCollectionUtility.Remove(Project.PersistenceManager.LiveMap, item);
						}
					}
					finally
					{
						Monitor.Exit(Project.PersistenceManager.LiveMapLockingObj);
					}

					{
						// ChangeMap is cleaned the same way, without taking the lock.
						var changeMap = Project.PersistenceManager.ChangeMap;
						foreach (var item in ChangeMapUtility.OfKeyType<KnowledgeItemKeyword>(changeMap, null).Where(pair => pair.Entity.KeywordId == tuple.keyword.Id).Select(pair => pair.Entity).ToList())
						{
							Project.PersistenceManager.ChangeMap.Remove(item);
						}
					}

					// Update OriginalValuesMap
					propertyValuesMap.First(pair => pair.Property == KeywordPropertyDescriptor.KnowledgeItems).Value = tuple.remoteKnowledgeItemIds;
				}
				// Update Keyword with non-conflicting `OriginalValuesMap` values
				tuple.keyword.UpdateMultiUserChanges(propertyValuesMap);
			}

			// Remove unchanged Keyword values
			foreach (var pair in ChangeMapUtility.OfKeyType<KnowledgeItem>(Project.PersistenceManager.ChangeMap, EntityState.Modified).Where(pair => !(pair.EntityChange.OriginalValuesMap?.ContainsKey("Keywords") != true)))
			{
				// The double negation keeps only entries that have a "Keywords" value. If that
				// value equals the item's current keyword IDs under SimpleCollectionComparer, the
				// entry no longer shows a change and is removed.
				var localKeywordIds = GuidUtility.ToGuids(pair.EntityChange.OriginalValuesMap["Keywords"]);
				var keywordIds      = pair.Entity.Keywords.Select(keyword => keyword.Id);

				if (SimpleCollectionComparer<Guid>.Default.Equals(localKeywordIds, keywordIds))
				{
					pair.EntityChange.OriginalValuesMap.Remove("Keywords");
				}
			}
		}

		/// <summary>
		/// Each inner list is one remote knowledge item. IDs with no local item are ignored.
		/// </summary>
		protected override void UpdateKnowledgeItems(List<List<PropertyValuePair<KnowledgeItem>>> propertyValuesMap)
		{
			foreach (var kiPropertyValuesMap in propertyValuesMap)
			{
				EntityChange existingKnowledgeItemEntityChange;

				var syncId = kiPropertyValuesMap.Where(pair => pair.Property == KnowledgeItemPropertyDescriptor.Id).Select(pair => GuidUtility.ToGuid(pair.Value)).First();
				var knowledgeItemExists = Project.AllKnowledgeItems.FindId(syncId);
				if (knowledgeItemExists != null)
				{
					// Get existing EntityChange to check local changes
					existingKnowledgeItemEntityChange = Project.PersistenceManager.GetEntityChange(knowledgeItemExists);
					// An item without an entity change counts as Unchanged. Other states skip the
					// switch but still reach the reference check.
					switch (existingKnowledgeItemEntityChange?.EntityState ?? EntityState.Unchanged)
					{
						// Pairs that would not change the local value are removed. The update runs
						// only if more than one pair remains, so a list with a single pair is not
						// applied.
						case EntityState.Unchanged:
							// Drop sync values that will not update the local values
							var syncEqualsLocalValue = knowledgeItemExists.WillUpdateMultiUserChanges(kiPropertyValuesMap).Where(item => !item.Result).Select(item => item.Pair.Property).ToList();
							kiPropertyValuesMap.RemoveAll(pv => syncEqualsLocalValue.Contains(pv.Property));

							if (kiPropertyValuesMap.Count > 1)
							{
								knowledgeItemExists.UpdateMultiUserChanges(kiPropertyValuesMap);
							}
							break;

						// The conflict keys are collected before the next step filters the remote
						// list. The removal from the remote list uses the local map before those
						// keys are deleted from it. Example: the local map holds Title and the
						// remote list holds Title and Notes. Remote Title is dropped, and if
						// Title's remote value would not change the item, Title also leaves the
						// local map.
						case EntityState.Modified:
							// Mark values as conflict if `willUpdate == false` (local and sync values conflict)
							var allPairsMarkedAsConflict = knowledgeItemExists.WillUpdateMultiUserChanges(kiPropertyValuesMap).Where(item => !item.Result).Select(item => item.Pair.Property.ToString()).ToList();

							// Remove changed property from sync `OriginalValuesMap` because they are already applied locally. The `UpdateMultiUserChanges()` method will apply remote changes again if we do not remove them.
							kiPropertyValuesMap.RemoveAll(pair => existingKnowledgeItemEntityChange.OriginalValuesMap.ContainsKey(pair.Property.ToString()));

							// Restore local EntityChange again
							foreach (var item in allPairsMarkedAsConflict)
							{
								existingKnowledgeItemEntityChange.OriginalValuesMap.Remove(item);
							}

							// If only Id or TextComplexity keys remain, nothing else is recorded
							// as changed, so the whole map is cleared.
							if (!existingKnowledgeItemEntityChange.OriginalValuesMap.Where(pair => pair.Key.Equals("Id") == false && pair.Key.Equals("TextComplexity") == false).Any())
							{
								existingKnowledgeItemEntityChange.OriginalValuesMap.Clear();
							}

							if (kiPropertyValuesMap.Count > 1)
							{
								knowledgeItemExists.UpdateMultiUserChanges(kiPropertyValuesMap);
							}
							break;
					}

					// Mark KI inherited reference object as conflict
					if (knowledgeItemExists.Reference != null)
					{
						// This check runs after the filtering above, so only references whose item
						// still carries a remote QuotationIndex pair are collected.
						if (kiPropertyValuesMap.Any(pair => pair.Property == KnowledgeItemPropertyDescriptor.QuotationIndex))
						{
							_referencesWithQuotationIndexChange.Add(knowledgeItemExists.Reference);
						}
					}
				}
			}
		}
	}
}
