/*
 * Applies incoming multi-user keyword changes to the project's keywords, matching each change to
 * an existing keyword by its Id and skipping changes with no local match. When the incoming values
 * would not give the keyword a key already held by another keyword, the values are filtered
 * against local state and applied. Knowledge-item links are set aside in
 * KeywordKnowledgeItemsPropertyValuesMap. When another keyword already holds that key, the two
 * keywords are merged into the existing one. The other keyword is then removed and marked for
 * deletion. Every merged object gets a Modified entity change with the affected properties flagged
 * dirty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Breeze.ContextProvider;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Collections;
using ZenlaNia.Garvetro.Metadata;
using ZenlaNia.Garvetro.Persistence;
using ZenlaNia.Collections;

namespace ZenlaNia.Garvetro.Persistence
{
    internal partial class DesktopCloudMultiUserManager : DesktopMultiUserManager
    {
        /// <summary>
        /// Updates incoming keywords and handles potential conflicts between an existing keywords and an incoming one.
        /// </summary>
        /// <param name="propertyValuesMap">Incoming keywords with updated property values.</param>
        protected override void UpdateKeywordsWithConflictHandling(List<List<PropertyValuePair<Keyword>>> propertyValuesMap)
        {
            foreach (var updatedPropertyValues in propertyValuesMap)
            {
                var id = GuidUtility.ToGuid(updatedPropertyValues.GetValue(KeywordPropertyDescriptor.Id));
                // A null result means the keyword is unknown locally, and its incoming values are
                // dropped without further handling.
                var existingKeyword = Project.Keywords.FindId(id);
                if (existingKeyword is not null)
                {
                    // GetKeyPreview gives the key the existing keyword would have after the
                    // incoming values are applied, so a clash can be found before anything is
                    // changed.
                    var conflictingKeyword = Project.Keywords.FindKey(GetKeyPreview(existingKeyword, updatedPropertyValues));
                    // Finding the keyword itself means its key stays its own, so this is treated
                    // the same as having no conflict.
                    if (conflictingKeyword is null || conflictingKeyword == existingKeyword)
                    {
                        var knowledgeItemsPropertyValuePair = updatedPropertyValues.Where(pair => pair.Property == KeywordPropertyDescriptor.KnowledgeItems)
                          .FirstOrDefault();
                        // The knowledge-item link is moved, paired with the keyword's Id, into
                        // KeywordKnowledgeItemsPropertyValuesMap. It is removed from the incoming
                        // list, so only the remaining values are applied here.
                        if (knowledgeItemsPropertyValuePair is not null)
                        {
                            KeywordKnowledgeItemsPropertyValuesMap.Add(new List<PropertyValuePair<Keyword>> { updatedPropertyValues.Where(p => p.Property == KeywordPropertyDescriptor.Id).First(), knowledgeItemsPropertyValuePair });
                            updatedPropertyValues.Remove(knowledgeItemsPropertyValuePair);
                        }

                        var keywordEntityChange = Project.PersistenceManager.GetEntityChange(existingKeyword);
                        // A keyword with no recorded entity change is handled as Unchanged.
                        // Keywords in any state other than Unchanged or Modified get no direct
                        // update in this branch.
                        var entityState = keywordEntityChange?.EntityState ?? EntityState.Unchanged;
                        switch (entityState)
                        {
                            case EntityState.Unchanged:
                                // WillUpdateMultiUserChanges pairs each incoming value with a
                                // flag. A false flag marks a value that would not change the
                                // keyword, and those properties are dropped.
                                var syncEqualsLocalValue = (from item in existingKeyword.WillUpdateMultiUserChanges(updatedPropertyValues) where !item.Item2 select item.Item1.Property)
                                  .ToList();
                                updatedPropertyValues.RemoveAll(pv => syncEqualsLocalValue.Contains(pv.Property));
                                // The update runs only if more than one pair is left. For example,
                                // if three pairs arrive and one equals the local value, two remain
                                // and are applied; if one remains, nothing is applied.
                                if (updatedPropertyValues.Count > 1)
                                {
                                    existingKeyword.UpdateMultiUserChanges(updatedPropertyValues.Except(updatedPropertyValues.Where(pair => pair.Property == KeywordPropertyDescriptor.KnowledgeItems)));
                                }

                                break;
                            case EntityState.Modified:
                                //Locally changed values take precedence over the incoming ones.
                                //Values that equal the incoming ones are no longer treated as locally changed.
                                var propertyNamesEqualToSync = (from item in existingKeyword.WillUpdateMultiUserChanges(updatedPropertyValues) where !item.Item2 select item.Item1.Property.ToString()).ToList();

                                // A property found in OriginalValuesMap was changed locally, so
                                // its incoming value is discarded.
                                updatedPropertyValues.RemoveAll(pair => keywordEntityChange.OriginalValuesMap.ContainsKey(pair.Property.ToString()));

                                // Dropping these names from OriginalValuesMap means a local edit
                                // that now matches the incoming value is no longer sent as a
                                // change.
                                foreach (var propertyName in propertyNamesEqualToSync)
                                {
                                    keywordEntityChange.OriginalValuesMap.Remove(propertyName);
                                }

                                if (updatedPropertyValues.Count > 1)
                                {
                                    existingKeyword.UpdateMultiUserChanges(updatedPropertyValues);
                                }

                                break;
                        }
                    }
                    else
                    {
                        // This entity change for the existing keyword is created on first need by
                        // the ??= steps below, so it is fetched at most once.
                        EntityChange knowledgeItemsEntityChange = null;
                        // References moved over from the conflicting keyword get a Modified entity
                        // change, and their Keywords property is flagged dirty.
                        var referencesEntityChanges = existingKeyword.MergeReferences(conflictingKeyword).ToList().Select(reference => new { reference, entityChange = GetOrCreateEntityChange(reference, EntityState.Modified) }).Select(a => a.entityChange).ToList();
                        referencesEntityChanges.Where(entityChange => entityChange.EntityState == EntityState.Modified).ToList().ForEach(grp => EntityChangeUtility.SetDirty(grp, ReferencePropertyId.Keywords));
                        IEnumerable<KnowledgeItem> knowledgeItemsMergeResult;
                        try
                        {
                            // ToList runs the merge while the sync-merge flag is set. The finally
                            // block clears the flag even if the merge throws.
                            Project.PersistenceManager.IsMultiUserSyncMerge = true;
                            knowledgeItemsMergeResult = existingKeyword.MergeKnowledgeItems(conflictingKeyword).ToList();
                        }
                        finally
                        {
                            Project.PersistenceManager.IsMultiUserSyncMerge = false;
                        }

                        // If the keyword's incoming knowledge-item list was set aside earlier, the
                        // conflicting keyword's knowledge-item Ids are appended to it. This
                        // happens only when the value is a List<Guid>.
                        if (_keywordKnowledgeItemsPropertyValuesMap is not null)
                        {
                            var updatedKnowledgeItems = KeywordKnowledgeItemsPropertyValuesMap.SelectMany(pV => pV, (pV, pair) => new { pV, pair }).Where(a => a.pair.Property == KeywordPropertyDescriptor.Id && GuidUtility.ToGuid(a.pair.Value) == existingKeyword.Id).Select(a => a.pV).FirstOrDefault();
                            if (updatedKnowledgeItems is not null)
                            {
                                var incomingKnowledgeItemValuePair = updatedKnowledgeItems.Where(p => p.Property == KeywordPropertyDescriptor.KnowledgeItems).FirstOrDefault();
                                if (incomingKnowledgeItemValuePair is not null)
                                {
                                    var incomingIDs = incomingKnowledgeItemValuePair.Value as List<Guid>;
                                    incomingIDs?.AddRange(conflictingKeyword.KnowledgeItems.Select(k => k.Id));
                                }
                            }
                        }

                        // Each knowledge item touched by the merge gets a Modified entity change
                        // with its Keywords property flagged dirty.
                        knowledgeItemsMergeResult.Select(knowledgeItem => new { knowledgeItem, entityChange = GetOrCreateEntityChange(knowledgeItem, EntityState.Modified) }).Select(a => a.entityChange).ToList().Where(entityChange => entityChange.EntityState == EntityState.Modified).ToList().ForEach(get => EntityChangeUtility.SetDirty(get, KnowledgeItemPropertyId.Keywords));

                        // The existing keyword's KnowledgeItems property is flagged dirty only if
                        // the merge returned at least one item and its entity change is Modified.
                        if (knowledgeItemsMergeResult.Any())
                        {
                            knowledgeItemsEntityChange ??= GetOrCreateEntityChange(existingKeyword, EntityState.Modified);
                            if (knowledgeItemsEntityChange.EntityState == EntityState.Modified)
                            {
                                EntityChangeUtility.SetDirty(knowledgeItemsEntityChange, KeywordPropertyId.KnowledgeItems);
                            }
                        }

                        Project.Keywords.Remove(conflictingKeyword);

                        (var conflictingKeywordEntityChange, var source) = GetOrCreateEntityChangeWithSource(conflictingKeyword, EntityState.Deleted);

                        // The conflicting keyword's change is resolved according to the state it
                        // already had.
                        switch (conflictingKeywordEntityChange.EntityState)
                        {
                            // A keyword still pending addition is removed from the ChangeMap or
                            // LiveMap that holds it, so no deletion is sent for it.
                            case EntityState.Added:
                                {
                                    switch (source)
                                    {
                                        case EntityChangeSource.ChangeMap:
                                            Project.PersistenceManager.ChangeMap.Remove(conflictingKeyword);
                                            break;

                                        case EntityChangeSource.LiveMap:
                                            Project.PersistenceManager.LiveMap.TryRemove(conflictingKeyword, out var _);
                                            break;
                                    }

                                    break;
                                }
                            // A keyword already stored is turned into a deletion, and its original
                            // values are cleared because they no longer apply.
                            case EntityState.Unchanged:
                            case EntityState.Modified:
                                conflictingKeywordEntityChange.EntityState = EntityState.Deleted;
                                conflictingKeywordEntityChange.OriginalValuesMap.Clear();
                                break;
                        }

                        // The key values copied from the conflicting keyword are flagged dirty on
                        // the existing keyword.
                        var copiedKeyPropertyIDs = existingKeyword.CopyKeyPropertyValuesFrom(conflictingKeyword).ToList();
                        if (copiedKeyPropertyIDs.Any())
                        {
                            knowledgeItemsEntityChange ??= GetOrCreateEntityChange(existingKeyword, EntityState.Modified);
                            if (knowledgeItemsEntityChange.EntityState == EntityState.Modified)
                            {
                                EntityChangeUtility.SetDirty(knowledgeItemsEntityChange, copiedKeyPropertyIDs);
                            }
                        }

                        // Only settable non-key properties are merged, and just those that
                        // MergePropertyValues reports as changed are flagged dirty.
                        var updatedPropertyIDs = (from propertyDescriptor in KeywordPropertyDescriptor.GetPropertyDescriptors()
                                                                .Where(propertyDescriptor => propertyDescriptor.CanSetValue && !propertyDescriptor.IsPartOfKey)
                                                                .ToList()
                                                  where existingKeyword.MergePropertyValues(conflictingKeyword, propertyDescriptor)
                                                  select propertyDescriptor.PropertyEnum).ToList();
                        if (updatedPropertyIDs.Any())
                        {
                            knowledgeItemsEntityChange ??= GetOrCreateEntityChange(existingKeyword, EntityState.Modified);
                            if (knowledgeItemsEntityChange.EntityState == EntityState.Modified)
                            {
                                EntityChangeUtility.SetDirty(knowledgeItemsEntityChange, updatedPropertyIDs);
                            }
                        }

                        // Unlike the non-conflict branch, the incoming values here are applied
                        // unfiltered, including any knowledge-item pair, since it was never set
                        // aside in this branch.
                        existingKeyword.UpdateMultiUserChanges(updatedPropertyValues);
                    }
                }
            }
        }
    }
}
