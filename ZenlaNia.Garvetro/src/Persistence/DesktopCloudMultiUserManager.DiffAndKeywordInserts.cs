/*
 * Applies a server-computed changeset diff to the local desktop project during multi-user sync,
 * and resolves key collisions when keywords are inserted. The parameterless ExecuteAsync downloads
 * the diff for the project's current changeset and passes it to the JObject overload. That
 * overload first expands a blob-based diff if needed, then groups the deleted, inserted and
 * updated tokens and hands them to a further ExecuteAsync overload. GetPropertyValues turns one
 * JSON entity into ordered property/value pairs, and its optional handlers take over entity-link
 * endpoints and parent references, which are recorded in ParentReferenceTuples.
 * InsertKeywordsWithConflictHandling moves the data of an existing keyword onto a new keyword with
 * the same key, then retires the old one.
 */
using Breeze.ContextProvider;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZenlaNia.ApplicationInsights;
using ZenlaNia.Azure;
using ZenlaNia.Garvetro.Metadata;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ZenlaNia.Garvetro.Persistence
{
    internal partial class DesktopCloudMultiUserManager : DesktopMultiUserManager
    {
        #region Methods
        /// <summary>
        /// Accepts either a plain diff with changeset, deleted, inserted and updated sections, or a
        /// wrapper whose first property is DesktopCloudChangesetDiffInfo. In the wrapper case the
        /// referenced blobs are merged into the plain form before any grouping.
        /// </summary>
        public async Task ExecuteAsync(JObject diff, CancellationToken cancellationToken)
        {
            try
            {
                // Marks the persistence manager as applying a multi-user sync; the finally block
                // resets it even when applying throws.
                Project.PersistenceManager.IsMultiUserSync = true;

                long changeset = 0;

                // The wrapper is recognised only by the name of its first property; any other
                // shape is read as an already merged diff.
                if (diff.HasValues && diff.First.Type == JTokenType.Property && ((JProperty)diff.First).Name == "DesktopCloudChangesetDiffInfo")
                {
                    var diffResult = JsonConvert.DeserializeObject<DesktopCloudChangesetDiffResult>(diff.ToString());
                    diff = await MergeDiffBlobs(diffResult, cancellationToken);
                    // The changeset number is taken from the wrapper, not from the merged object
                    // returned by MergeDiffBlobs.
                    changeset = diffResult.Changeset;
                }
                else
                {
                    changeset = diff.SelectToken("changeset").Value<long>();
                }

                // Groups deleted ids by entity name; each token needs EntityName and an Id string
                // that parses as a Guid. The LINQ grouping is deferred, so parse errors appear
                // only when the groups are enumerated.
                var deleted = diff.SelectToken("deleted").GroupBy(token => token.SelectToken("EntityName").Value<string>(), token => new Guid(token.SelectToken("Id").Value<string>()));

                // Insert groups are applied in GarvetroEntityId order, parsed from each type's
                // simple name, not in the order the server sent them. Every "$type" must resolve
                // through Type.GetType.
                var insertedEntities = diff.SelectToken("inserted").GroupBy(token => Type.GetType(token.SelectToken("$type").Value<string>())).OrderBy(g => g.Key.Name.ParseEnum<GarvetroEntityId>());

                // Updates use the same GarvetroEntityId ordering as inserts, so both passes see
                // entity types in the same sequence.
                var updated = diff.SelectToken("updated").GroupBy(token => Type.GetType(token.SelectToken("$type").Value<string>())).OrderBy(g => g.Key.Name.ParseEnum<GarvetroEntityId>());

                // Stays false unless the diff carries a multiUserSpecialActions entry.
                bool reloadCategoryHierarchy = false;
                if (diff.SelectToken("multiUserSpecialActions") is JToken multiUserSpecialActions)
                {
                    // Requires an exact, case-sensitive RefreshCategoriesHierarchy item in the
                    // semicolon-separated list plus at least one insert or update. For example,
                    // "X;RefreshCategoriesHierarchy" with one updated token gives true, while the
                    // same list with only deletions gives false.
                    reloadCategoryHierarchy = (insertedEntities.Any() || updated.Any()) && multiUserSpecialActions.Value<string>().Split(';').Where(item => item.Equals("RefreshCategoriesHierarchy", StringComparison.Ordinal)).Any();
                }

                // Passes the deferred groups, the changeset and the refresh flag to the overload
                // that applies them; enumeration and ordering happen there.
                await ExecuteAsync(insertedEntities, updated, deleted, changeset, reloadCategoryHierarchy, false, cancellationToken);
            }
            finally
            {
                Project.PersistenceManager.IsMultiUserSync = false;
            }
        }
        /// <summary>
        /// Fetches the diff since the local changeset from the web API, loads it as one JSON object
        /// and applies it. Any exception from download, parsing or applying, including
        /// cancellation, is reported through TrackException and swallowed, so the returned task
        /// completes normally.
        /// </summary>
        public override async Task ExecuteAsync(CancellationToken cancellationToken)
        {
            try
            {
                Project.PersistenceManager.IsMultiUserSync = true;
                JObject differences = null;
                try
                {
                    // The local PersistenceManager.Changeset is sent as the changeset query
                    // parameter.
                    var clientResponse = await this.Project.DesktopProjectConfiguration.CloudProjectInfo.WebApiClient.GetFromGarvetroApiAsync($"GarvetroEntities?operation=ChangesetDiffDesktopCloud&changeset={ Project.PersistenceManager.Changeset}", true);
                    // Parses straight from the response stream; stream and reader are disposed
                    // once the object is loaded, before the diff is applied.
                    using (var responseStream = await clientResponse.Content.ReadAsStreamAsync())
                    using (var responseStreamReader = new StreamReader(responseStream))
                        differences = await JObject.LoadAsync(new JsonTextReader(responseStreamReader), cancellationToken);

                    await ExecuteAsync(differences, cancellationToken);
                }
                catch (Exception ex)
                {
                    // Reports the exception instead of rethrowing, so a failed sync leaves the
                    // project as it was when the failure occurred.
                    ex.TrackException();
                }
            }
            finally
            {
                Project.PersistenceManager.IsMultiUserSync = false;
            }
        }
        /// <summary>
        /// Builds pairs from each JSON property of token, sorted by the descriptor's
        /// RealDbColumnIndex; names without a descriptor sort last through int.MaxValue. Every
        /// child must be a JProperty, or Cast throws.
        /// </summary>
        private List<PropertyValuePair<T>> GetPropertyValues<T>(JToken token, Func<string, GarvetroPropertyDescriptor<T>> propertyDescriptorExtractor, Func<JToken, JProperty, List<PropertyValuePair<T>>, bool>? updateHandler = null)
       where T : GarvetroEntity
        {
            var propertyValues = new List<PropertyValuePair<T>>();
            foreach (var childProperty in token.Children().Cast<JProperty>().Select(property => new { JProperty = property, PropertyDescriptor = propertyDescriptorExtractor(property.Name) }).OrderBy(item => item.PropertyDescriptor?.RealDbColumnIndex ?? int.MaxValue))
            {
                // If updateHandler returns true, it has taken the property over and may have added
                // its own pairs. Otherwise the property is added only when a descriptor exists,
                // with its value in string form; for example, an unknown name with no handler is
                // skipped.
                if (!(updateHandler != null && updateHandler(token, childProperty.JProperty, propertyValues)) && childProperty.PropertyDescriptor != null)
                    propertyValues.Add(new PropertyValuePair<T>(childProperty.PropertyDescriptor, childProperty.JProperty.Value.ToString()));
            }

            return propertyValues;
        }
        /// <summary>
        /// Update handler for entity links: the Source and Target properties are each joined with
        /// their type-name sibling into one "TypeName:Id" value. Returning true stops
        /// GetPropertyValues from also adding the raw id, and any other property gets default
        /// handling.
        /// </summary>
        private bool HandleEntityLinkUpdates(JToken parentToken, JProperty childProperty, List<PropertyValuePair<EntityLink>> propertyValues)
        {
            bool handled = false;
            var propertyDescriptor = EntityLinkPropertyDescriptor.TryGetPropertyDescriptor(childProperty.Name);
            if (propertyDescriptor == null)
                return false;
            switch (propertyDescriptor.PropertyId)
            {
                case EntityLinkPropertyId.Source:

                    JToken sourceId = parentToken.SelectToken("Source");
                    JToken sourceTypeName = parentToken.SelectToken("SourceTypeName");
                    // Example: a SourceTypeName of Person and a Source of 5 produce the value
                    // "Person:5".
                    propertyValues.Add(new PropertyValuePair<EntityLink>(EntityLinkPropertyDescriptor.Source, sourceTypeName + ":" + sourceId));
                    handled = true;
                    break;
                case EntityLinkPropertyId.Target:
                    JToken targetId = parentToken.SelectToken("Target");
                    JToken targetTypeName = parentToken.SelectToken("TargetTypeName");
                    propertyValues.Add(new PropertyValuePair<EntityLink>(EntityLinkPropertyDescriptor.Target, targetTypeName + ":" + targetId));
                    handled = true;
                    break;
                default:
                    break;
            }

            return handled;
        }
        /// <summary>
        /// For an inserted reference token, records the pair (Id, ParentReference) in
        /// ParentReferenceTuples. Tokens without ParentReference are left untouched; SelectToken
        /// with false returns null rather than throwing.
        /// </summary>
        private void HandleReferenceInserts(JToken token)
        {
            var parentReferenceToken = token.SelectToken("ParentReference", false);
            if (parentReferenceToken == null)
                return;

            var referenceId = new Guid(token.SelectToken("Id").Value<string>());
            var parentReferenceId = new Guid(parentReferenceToken.Value<string>());
            // Removes the whole ParentReference property from the token, so later property
            // extraction from this token no longer sees it. Both ids are read before the removal.
            parentReferenceToken.Parent.Remove();
            ParentReferenceTuples.Add((referenceId, parentReferenceId));
        }
        /// <summary>
        /// Update handler for references: it diverts ParentReference into ParentReferenceTuples
        /// instead of producing a property value, and returns true only for that property.
        /// </summary>
        private bool HandleReferenceUpdates(JToken parentToken, JProperty childProperty, List<PropertyValuePair<Reference>> propertyValues)
        {
            bool handled = false;
            var propertyDescriptor = ReferencePropertyDescriptor.TryGetPropertyDescriptor(childProperty.Name);
            if (propertyDescriptor == null)
                return false;
            if (propertyDescriptor.PropertyId == ReferencePropertyId.ParentReference)
            {
                var referenceId = new Guid(parentToken.SelectToken("Id").ToString());
                string parentReferenceIDString = childProperty.Value.ToString();

                // An empty value is recorded as Guid.Empty, so a cleared parent is recorded as
                // well, not skipped.
                var parentReferenceId = string.IsNullOrEmpty(parentReferenceIDString) ? Guid.Empty : new Guid(parentReferenceIDString);
                ParentReferenceTuples.Add((referenceId, parentReferenceId));
                handled = true;
            }

            return handled;
        }

        /// <summary>
        /// Keywords whose key is not yet in Project.Keywords are added as one range. Each
        /// conflicting keyword takes over the references, knowledge items and property values of
        /// the keyword already holding its key, and that older keyword is then removed. newKeywords
        /// is enumerated several times.
        /// </summary>
        protected override void InsertKeywordsWithConflictHandling(IEnumerable<Keyword> newKeywords)
        {
            // An empty input returns before any key lookups.
            if (!newKeywords.Any())
                return;

            // Konflikt-Paare zusammenstellen
            var conflicts = newKeywords
                .Select(newKeyword => new { newKeyword, existingKeyword = this.Project.Keywords.FindKey(newKeyword.Key) })
                .Where(a => a.existingKeyword is not null)
                .Select(a => (a.newKeyword, a.existingKeyword))
                .ToList();

            // Wenns keine Konflikte gibt, einfach rein damit
            if (!conflicts.Any())
            {
                // No key is taken, so every new keyword is added in a single range.
                this.Project.Keywords.AddItemRange(newKeywords);
                return;
            }

            // Andernfalls die Liste derjenigen, die rein sollen, nur mit denen beschicken, die vermeintlich keine Konflikte haben
            this.Project.Keywords.AddItemRange(newKeywords.Except(conflicts.Select(item => item.newKeyword)));
            // Each conflict is processed on its own. The AllowExistingKeys window opens only
            // around the add of that one keyword.
            foreach (var conflict in conflicts)
            {
                // Set only after AddItem succeeds. The finally block removes the old keyword only
                // in that case, so a failed add leaves both maps as they were.
                var isInLiveMap = false;
                try
                {
                    // Damit das Hinzufügen des Schlagworts nicht zu Konflikten führt, müssen wir jetzt beidseitig Bescheid geben
                    this.Project.PersistenceManager.AllowExistingKeys = true;
                    this.Project.Keywords.AddItem(conflict.newKeyword);
                    isInLiveMap = true;

                    // Dirty setzen, um alle Referenzen neu zu speichern
                    foreach (var entityChange in conflict.newKeyword.MergeReferences(conflict.existingKeyword)
                                                                    .ToList()
                                                                    .Select(reference => new { reference, entityChange = GetOrCreateEntityChange(reference, EntityState.Modified) })
                                                                    .Select(a => a.entityChange)
                                                                    .Where(entityChange => entityChange.EntityState == EntityState.Modified))
                    {
                        // Only references whose change is Modified get Keywords marked dirty;
                        // changes in any other state, such as Added, are left alone. ToList
                        // materialises the merged references before the change lookups.
                        EntityChangeUtility.SetDirty(entityChange, ReferencePropertyId.Keywords, null);
                    }

                    // Über betroffene Knowledgeitems iterieren
                    foreach (var knowledgeItem in conflict.existingKeyword.KnowledgeItems)
                    {
                        // Eigentlich sollten wir hier nur die bereits zuvor ausserhalb der Schleife gesetzten Changes vorfinden.
                        // Um aber auch vor allfälligen Fehlern im Code geschützt zu sein, kümmern wir uns an dieser Stelle und nur hier und
                        // jetzt aber explizit noch nachträglich um diese Sachen.  Konkret stellen wir also hier sicher, dass das Knowledgeitem
                        // in der ChangeMap landet, sollte es über die ausserhalb der Schleife gesetzten Änderungen nicht bereits dort gelandet sein.
                        // Zudem stellen wir  sicher, dass die ursprünglich gespeicherten Zuordnungen vom Vorspeicherzustand aus aufrecht erhalten bleiben.
                        // Vom Datenbankzustand aus gesehen sind es nämlich die alten Daten, unsere Änderungen gehören hier noch weder zum Be- bzw. noch nicht zum Entzustand.
                        var entityChange = this.Project.PersistenceManager.GetEntityChange(knowledgeItem);
                        // With no change recorded yet, a new Modified change snapshots the current
                        // keyword ids as the Keywords original.
                        if(entityChange == null)
                        {
                            entityChange = new EntityChange(EntityState.Modified);
                            // This snapshot is taken before MergeKnowledgeItems runs, so it holds
                            // the keyword ids from before the merge.
                            entityChange.OriginalValuesMap["Keywords"] = knowledgeItem.Keywords.GetJoinedIds();
                            this.Project.PersistenceManager.ChangeMap[knowledgeItem] = entityChange;
                        }
                        else if(entityChange.EntityState == EntityState.Modified && ! entityChange.OriginalValuesMap.ContainsKey("Keywords"))
                        {
                            // An existing Keywords original is kept, since it is older than
                            // anything captured now.
                            entityChange.OriginalValuesMap["Keywords"] = knowledgeItem.Keywords.GetJoinedIds();
                        }
                    }

                    // Mergen, damit MergeKnowledgeItems gesetzt wird
                    try
                    {
                        // Während dem MergeKnowledgeItems-Aufruf müssen wir sicherstellen, dass keine Referenzen vom Multiusermerge aufgrund der Änderungen aktualisiert werden
                        this.Project.PersistenceManager.IsMultiUserSyncMerge = true;
                        conflict.newKeyword.MergeKnowledgeItems(conflict.existingKeyword).ToList();
                    }
                    finally
                    {
                        // Reset in finally so that later reference updates are tracked again, even
                        // if the merge throws.
                        this.Project.PersistenceManager.IsMultiUserSyncMerge = false;
                    }

                    // Setzen des Knowledgeitem-Propertyvalue (#18863). Wenn das Schlagwort neu angelegt wird und danach zu einem Konflikt führt, 
                    // müssen wir der ehemals neu angelegten Entity auf jeden Fall noch ihre Knowledgeitems hinzufügen. Das taten wir bis Garvetro 6.0
                    // später nicht mehr, was zu #18863 führte. Referenz ist keiner involviert, da bei der direkten Keywordzuweisung der Konflikt auftritt. 
                    if (this._keywordKnowledgeItemsPropertyValuesMap is not null)
                    {
                        // Finds the pending property-value list whose Id pair equals the new
                        // keyword's id. That lets the pending insert carry the existing keyword's
                        // knowledge items too.
                        var keywordPropertyValues = this.KeywordKnowledgeItemsPropertyValuesMap
                                                                    .SelectMany(pV => pV, (pV, pair) => new { pV, pair })
                                                                    .Where(a => a.pair.Property == KeywordPropertyDescriptor.Id && GuidUtility.ToGuid(a.pair.Value) == conflict.newKeyword.Id)
                                                                    .Select(a=>a.pV).FirstOrDefault();
                        if(keywordPropertyValues is not null)
                        {
                            var knowledgeItemPair = keywordPropertyValues
                                                        .Where(p => p.Property == KeywordPropertyDescriptor.KnowledgeItems)
                                                        .FirstOrDefault();
                            if (knowledgeItemPair is not null)
                            {
                                // Ids are appended only when the KnowledgeItems value is a
                                // List<Guid>; any other value type is left unchanged.
                                var guids = knowledgeItemPair.Value as List<Guid>;
                                guids?.AddRange(conflict.existingKeyword.KnowledgeItems.Select(k => k.Id));
                            }
                        }

                    }
                }
                finally
                {
                    // Closes the existing-key window even if the merge steps threw.
                    this.Project.PersistenceManager.AllowExistingKeys = false;
                    if (isInLiveMap)
                    {
                        this.Project.Keywords.RemoveItemInternal(conflict.existingKeyword);
                        // The old keyword's fate depends on its change state and on where that
                        // change was found. An Added change is simply dropped from ChangeMap or
                        // LiveMap, while Unchanged or Modified becomes Deleted with its originals
                        // cleared.
                        var (entityChange, source) = GetOrCreateEntityChangeWithSource(conflict.existingKeyword, EntityState.Deleted);
                        switch (entityChange.EntityState)
                        {
                            case EntityState.Added:
                                switch (source)
                                {
                                    case EntityChangeSource.ChangeMap:
                                        this.Project.PersistenceManager.ChangeMap.Remove(conflict.existingKeyword);
                                        break;

                                    case EntityChangeSource.LiveMap:
                                        this.Project.PersistenceManager.LiveMap.TryRemove(conflict.existingKeyword, out entityChange);
                                        break;
                                }
                                break;

                            case EntityState.Unchanged:
                            case EntityState.Modified:
                                entityChange.EntityState = EntityState.Deleted;
                                entityChange.OriginalValuesMap.Clear();
                                break;
                        }
                    }
                }

                // Reached only when the try block finished without throwing. MergePropertyValues
                // copies each settable non-key value from the old keyword and returns true when it
                // changed one; only those properties are collected.
                var propertyDescriptors = KeywordPropertyDescriptor.GetPropertyDescriptors()
                    .Where(propertyDescriptor => propertyDescriptor.CanSetValue && !propertyDescriptor.IsPartOfKey)
                    .Where(property => conflict.newKeyword.MergePropertyValues(conflict.existingKeyword, property))
                    .Select(property => property.PropertyEnum)
                    .ToList();

                if (propertyDescriptors.Any())
                {
                    var entityChange = new EntityChange(EntityState.Modified);
                    entityChange.SetDirty(propertyDescriptors);
                    // Overwrites any change already stored in ChangeMap for the new keyword with
                    // this Modified change.
                    this.Project.PersistenceManager.ChangeMap[conflict.newKeyword] = entityChange;
                }
            }
        }
        #endregion Methods
    }
}
