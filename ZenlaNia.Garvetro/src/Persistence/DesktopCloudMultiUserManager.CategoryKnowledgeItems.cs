/*
 * Merges each category's remote list of knowledge item IDs, taken from
 * CategoryKnowledgeItemsPropertyValuesMap, with the category's local list and with the pending
 * changes held by the persistence manager. For each category entry it adjusts the knowledge items'
 * recorded original "Categories" values and decides, ID by ID, whether remote or local membership
 * wins. It then drops pending added KnowledgeItemCategory links for IDs still in the merged list
 * and applies that list to the category. A last pass removes the "Categories" original value from
 * modified knowledge items whose current categories already match it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Breeze.ContextProvider;
using ZenlaNia.ApplicationInsights;
// using ZenlaNia.Garvetro.ApplicationInsights; (a namespace that nothing defines; nothing of it is used here)
using ZenlaNia.Garvetro.Comparers;
using ZenlaNia.Garvetro.Metadata;

namespace ZenlaNia.Garvetro.Persistence;

internal partial class DesktopCloudMultiUserManager : DesktopMultiUserManager
{
    protected override void UpdateCategoryKnowledgeItemsWithConflictHandling()
    {
        // With no map there is nothing to merge, and no change state is touched.
        if (_categoryKnowledgeItemsPropertyValuesMap == null)
            return;

        // This snapshot is taken once, before any category is processed. Only the entity of each
        // pair is read later.
        var modifiedKnowledgeItemEntityChangePairs = Project.PersistenceManager
            .ChangeMap
            .OfKeyType<KnowledgeItem>(EntityState.Modified)
            .Where(m => m.EntityChange.OriginalValuesMap.ContainsKey("Categories"))
            .Select(m => (m.Entity, GuidUtility.ToGuids(m.EntityChange.OriginalValuesMap["Categories"])))
            .ToList();

        //1. Find which category's KnowledgeItem lists updated through local or remote collaboration
        foreach (var propertiesValuesMap in CategoryKnowledgeItemsPropertyValuesMap)
        {
            // First throws InvalidOperationException if the map holds no Id entry.
            var categoryId = propertiesValuesMap
                .Where(m => m.Property == CategoryPropertyDescriptor.Id)
                .Select(m => GuidUtility.ToGuid(m.Value))
                .First();

            var category = Project.AllCategories.FindId(categoryId);
            // A missing category is reported only when its entity state is not Deleted. Either way
            // it is skipped.
            if (category is null)
            {
                if (Project.PersistenceManager.GetEntityState(categoryId) != EntityState.Deleted)
                {
                    Telemetry.TrackTrace("Category in \"CategoryKnowledgeItemsPropertyValuesMap\" could not be found in Project and does not have EntityState.Deleted.", SeverityLevel.Warning);
                }
                continue;
            }

            // This list is changed by steps 1.3 and 1.4 and becomes the category's knowledge item
            // list in 1.6. First throws if the entry is missing.
            var remoteKnowledgeItemIds = propertiesValuesMap
                .Where(m => m.Property == Category.NPropertyKnowledgeItems)
                .Select(m => GuidUtility.ToGuids(m.Value))
                .First();

            //1.2 Eliminate addedLocal from knowledge item changes
            foreach (var knowledgeItem in modifiedKnowledgeItemEntityChangePairs
                         .Where(m => remoteKnowledgeItemIds.Contains(m.Entity.Id))
                         .Select(m => m.Entity))
            {
                // For each snapshot item that the remote list already holds, this category is
                // removed from its recorded original categories. For example, parsed IDs {A, B}
                // for category B leave {A}, which is written back.
                var change = Project.PersistenceManager.GetEntityChange(knowledgeItem);
                var rCatIds = GuidUtility.ToGuids(change.OriginalValuesMap["Categories"]);
                rCatIds.Remove(categoryId);
                change.OriginalValuesMap["Categories"] = rCatIds.ToString(";");
            }

            // The local IDs are materialized before both joins, so the joins compare against
            // membership as it was before this category is updated.
            var localKnowledgeItemIds = category.KnowledgeItems.Select(m => m.Id).ToList();

            //1.3 For each addedRemoved id, check to see if it's really a conflict and undo it if it is.
            foreach (var addedRemoved in remoteKnowledgeItemIds
                         .GroupJoin(localKnowledgeItemIds,
                             m => m,
                             m => m,
                             (outer, inner) => (outer, inner))
                         .SelectMany(m => m.inner.DefaultIfEmpty(), (c, i) => (localId: c.outer, remoteId: i))
                         .ToList()
                     )
            {
                // The GroupJoin/SelectMany pair is a left join of remote IDs against local ones.
                // localId holds the remote ID, and remoteId holds the matching local ID or
                // Guid.Empty when there is none. For example, remote {A, B} and local {B, C} give
                // (A, Empty) and (B, B).
                var knowledgeItem = Project.AllKnowledgeItems.FindId(addedRemoved.localId);
                if (knowledgeItem is null)
                {
                    // A missing item is warned about unless it is deleted, and its ID stays in the
                    // remote list.
                    if (Project.PersistenceManager.GetEntityState(addedRemoved.localId) != EntityState.Deleted)
                    {
                        Telemetry.TrackTrace("KnowledgeItem in \"addedRemote\" ID list could not be found in Project and does not have EntityState.Deleted.", SeverityLevel.Warning);
                    }
                    continue;
                }

                var change = Project.PersistenceManager.GetEntityChange(knowledgeItem);
                // Only modified items that still record an original "Categories" value are
                // reconsidered. Other items keep their remote membership.
                if (change != null && change.EntityState.HasFlag(EntityState.Modified) && change.OriginalValuesMap.TryGetValue("Categories", out var value))
                {
                    var rCatIds = GuidUtility.ToGuids(value);
                    // remoteId is Empty only when the local category lacks the item.
                    if (addedRemoved.remoteId == default(Guid) && rCatIds.Contains(category.Id))
                    {
                        // If the knowledge item can not be found in the local category and has the category in its RCategories it is really a conflict, so we undo it.
                        remoteKnowledgeItemIds.Remove(addedRemoved.localId);
                    }
                    else
                    {
                        // Otherwise it was a local change and we leave it local but need to update the change so it's not lost.
                        rCatIds.Add(category.Id);
                        change.OriginalValuesMap["Categories"] = rCatIds.ToString(";");
                    }
                }
            }

            //1.4 For each removedAdded id, check to see if it's really a conflict and undo it if it is.
            foreach (var addedLocal in localKnowledgeItemIds
                         .GroupJoin(remoteKnowledgeItemIds,
                             m => m,
                             m => m,
                             (outer, inner) => (outer, inner))
                         .SelectMany(m => m.inner.DefaultIfEmpty(), (c, i) => (localId: c.outer, remoteId: i))
                         .Where(m => m.remoteId == default(Guid))
                         .Select(m => m.localId)
                         .ToList())
            {
                // This join keeps only local IDs with no match in the remote list; in the example
                // above, that is C.
                var knowledgeItem = Project.AllKnowledgeItems.FindId(addedLocal);
                if (knowledgeItem is null)
                {
                    // Unlike step 1.3, no Deleted check is made before warning.
                    Telemetry.TrackTrace("KnowledgeItem in \"addedLocal\" ID list could not be found in Project.", SeverityLevel.Warning);
                    continue;
                }

                var change = Project.PersistenceManager.GetEntityChange(knowledgeItem);
                if (change != null && change.EntityState.HasFlag(EntityState.Modified) && change.OriginalValuesMap.TryGetValue("Categories", out var value))
                {
                    // If the original categories lacked this category, the membership is a local
                    // addition and is kept by adding it to the remote list. A null parse compares
                    // as null rather than false, so the ID is then not added.
                    if (GuidUtility.ToGuids(value)?.Contains(category.Id) == false)
                    {
                        remoteKnowledgeItemIds.Add(addedLocal);
                    }
                }
            }

            //1.5 Undo removeAddedIds and addedRemovedIds knowledge item category/category changes if the item is still in the remote collection.
            lock (Project.PersistenceManager.LiveMapLockingObj)
            {
                // The query is copied with ToList while LiveMapLockingObj is held, so entries can
                // be removed without altering the sequence being enumerated.
                var liveMap = Project.PersistenceManager.LiveMap;
                foreach (var change in liveMap
                             .OfKeyType<KnowledgeItemCategory>()
                             .Where(m => m.EntityChange.EntityState == EntityState.Added && m.EntityChange.OriginalValuesMap.TryGetValue("KnowledgeItemId", out var value) && remoteKnowledgeItemIds.Contains((Guid)value))
                             .Select(m => m.Entity)
                             .ToList())
                {
                    Project.PersistenceManager.LiveMap.Remove(change);
                }
            }

            // The same removal of added KnowledgeItemCategory links is done on ChangeMap, outside
            // that lock.
            var changeMap = Project.PersistenceManager.ChangeMap;
            foreach (var change in changeMap
                         .OfKeyType<KnowledgeItemCategory>()
                         .Where(m => m.EntityChange.EntityState == EntityState.Added && m.EntityChange.OriginalValuesMap.TryGetValue("KnowledgeItemId", out var value) && remoteKnowledgeItemIds.Contains((Guid)value))
                         .Select(m => m.Entity)
                         .ToList())
            {
                Project.PersistenceManager.ChangeMap.Remove(change);
            }

            //1.6 Update Category.KnowledgeItems
            propertiesValuesMap.First(m => m.Property == Category.NPropertyKnowledgeItems).Value = remoteKnowledgeItemIds;
            // The merged list replaces the entry's value first, so UpdateMultiUserChanges receives
            // the reconciled IDs rather than the raw remote ones.
            category.UpdateMultiUserChanges(propertiesValuesMap);
        }

        // 2. Eliminate knowledge items' categories that came from remote collaboration
        foreach (var v in Project.PersistenceManager
                     .ChangeMap
                     .OfKeyType<KnowledgeItem>(EntityState.Modified)
                     .Where(m => m.EntityChange.OriginalValuesMap.ContainsKey("Categories")))
        {
            // This pass runs after every category has been merged and the recorded originals have
            // been adjusted above.
            var remoteCategoryIds = GuidUtility.ToGuids(v.EntityChange.OriginalValuesMap["Categories"]);
            var localCategoryIds = v.Entity.Categories.Select(m => m.Id);
            if (SimpleCollectionComparer<Guid>.Default.Equals(remoteCategoryIds, localCategoryIds)) // Changes only through remote collaboration
            {
                // Dropping the key means the item no longer carries a pending original
                // "Categories" value.
                v.EntityChange.OriginalValuesMap.Remove("Categories");
            }
        }
    }
}
