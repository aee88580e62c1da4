/*
 * Applies a batch of remote multi-user changes to the in-memory project in three passes: inserts
 * per entity type, then updates, then deletions. Each group is dispatched by the simple type name
 * in its key, and names without a case are skipped. Insert tokens that point at a parent are first
 * checked against the project. Rows whose parent is absent are dropped, and reported as an
 * inconsistency unless the persistence manager marks that parent as deleted. Surviving tokens go
 * through CleanupAndConvertInsertionTokens or GetPropertyValues with the type's
 * property-descriptor lookup before the type-specific insert or update method runs. Shared
 * follow-up steps then store the changeset and purge empty Modified entries from the change map.
 */
using Breeze.ContextProvider;
using Newtonsoft.Json.Linq;
using ZenlaNia.ApplicationInsights;
// using ZenlaNia.Garvetro.Extensions; (a class, not a namespace; its extension methods are in scope here)
using ZenlaNia.Garvetro.Metadata;
using ZenlaNia.Collections;
// using ZenlaNia.Sync.Multiuser; (a namespace that nothing defines; nothing of it is used here)
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ZenlaNia.Garvetro.Persistence
{
	internal partial class DesktopCloudMultiUserManager
	{
		/// <summary>
		/// Runs synchronously on the caller's thread. insertGroups and updateGroups are processed
		/// in the order the caller sorted them. isCategoryHierarchyUpdatedRequired decides whether
		/// Category inserts or Category deletions feed UpdateCategoryHierarchy. addToRecycleBin
		/// sets IgnoreCapacity on the recycle bin for the duration of the call.
		/// </summary>
		public Task ExecuteAsync(IOrderedEnumerable<IGrouping<Type, JToken>> insertGroups,
			IOrderedEnumerable<IGrouping<Type, JToken>> updateGroups,
			IEnumerable<IGrouping<string, Guid>> deletionGroups,
			long dbChangeset,
			bool isCategoryHierarchyUpdatedRequired = false,
			bool addToRecycleBin = false,
			CancellationToken cancellationToken = default)
		{
			try
			{
				// Holds for the whole call; the finally block resets it to false even if a step
				// throws.
				Project.RecycleBinManager.IgnoreCapacity = addToRecycleBin;

				// Inserts come first, one group at a time in the caller's order, so later groups
				// run their parent lookups after earlier groups of this call have been handled.
				foreach (var insertGroup in insertGroups)
				{
					// Only Type.Name is matched, so the key type's namespace plays no part and a
					// name without a case is ignored silently.
					var typeName = insertGroup.Key.Name;

					switch (typeName)
					{
						case "Annotation":
						{
							// Each token is paired with its Id, its LocationId as a Guid and the
							// project's Location for that id, which is null when absent. A missing
							// or malformed Id or LocationId throws here and ends the whole call.
							var insertsWithLocations = insertGroup.Select(insert =>
								new
								{
									insert,
									locationIdToken = insert.SelectToken("LocationId"),
								})
							.Select(a =>
								new
								{
									a,
									locationId = new Guid(a.locationIdToken.Value<string>()),
								})
							.Select(a =>
								new
								{
									a,
									location = Project.AllLocations.FindId(a.locationId),
								})
							.Select(a =>
								new
								{
									id = new Guid(a.a.a.insert.SelectToken("Id").Value<string>()),
									insert = a.a.a.insert,
									locationId = a.a.locationId,
									location = a.location,
								})
							.ToList();

							// Iterates a copy so rows can be removed from insertsWithLocations.
							// For example, if the location's state is Deleted, the annotation is
							// dropped silently; if the location is merely unknown, the annotation
							// is dropped and an inconsistency is tracked.
							foreach (var item in insertsWithLocations.Where(insert => insert.location == null).ToList())
							{
								insertsWithLocations.Remove(item);

								var entityState = Project.PersistenceManager.GetEntityState(item.locationId);

								if (entityState != EntityState.Deleted)
								{
									Telemetry.TrackException(new ProjectDatabaseInconsistencyException(string.Format("Inconsistency found when deserializing a {0}. {1} with ID {2} was not found in project.", "Annotation", "Location", item.locationId)));
								}
							}

							// Only annotations with a resolved location reach conversion. The id
							// lookup uses Project.AllAnnotations, and the last delegate hands each
							// entity and its property values to WillUpdateMultiUserChanges.
							InsertAnnotations(CleanupAndConvertInsertionTokens(insertsWithLocations.Select(i => (i.id, i.insert)), id => Project.AllAnnotations.FindId(id), AnnotationPropertyDescriptor.TryGetPropertyDescriptor, (annotation, propertyValues) => annotation.WillUpdateMultiUserChanges(propertyValues)));
						} break;

						case "Category":
						{
							// Category inserts are handled only when the caller asks for a
							// hierarchy update; otherwise the whole group is ignored. Deletions
							// follow the opposite rule further down.
							if (!isCategoryHierarchyUpdatedRequired)
							{
								break;
							}

							var inserts = insertGroup.Select(insert =>
								new
								{
									id = new Guid(insert.SelectToken("Id").Value<string>()),
									insert,
								}).ToList();

							// Because we're modifying the Project's categories map
							// while building the hierarchy below we need to lock:
							lock (Project.PersistenceManager.LiveMapLockingObj)
							{
								// Unlike the other types, category tokens are only cleaned, not
								// converted into entities. The hierarchy is then rebuilt from the
								// raw tokens after the lock is released.
								CleanupInsertTokens(inserts.Select(i => (i.id, i.insert)), CategoryPropertyDescriptor.TryGetPropertyDescriptor, (category, propertyValues) => category.WillUpdateMultiUserChanges(propertyValues));
							}

							UpdateCategoryHierarchy(inserts.Select(item => item.insert));
						}
						break;

						case "EntityLink":
						{
							// Source, Target and both type names are read with null-conditional
							// access, so missing fields become null instead of throwing. Only a
							// missing or malformed Id throws.
							var insertsWithReferences = insertGroup.Select(insert =>
								new
								{
									insert,
									sourceTypeName = insert.SelectToken("SourceTypeName")?.Value<string>(),
								})
							.Select(a =>
								new
								{
									a,
									sourceIdToken = a.insert.SelectToken("Source")?.Value<string>(),
								})
							.Select(a =>
								new
								{
									a,
									targetTypeName = a.a.insert.SelectToken("TargetTypeName")?.Value<string>(),
								})
							.Select(a =>
								new
								{
									a,
									targetIdToken = a.a.a.insert.SelectToken("Target")?.Value<string>(),
								})
							.Select(a =>
								new
								{
									id = new Guid(a.a.a.a.insert.SelectToken("Id").Value<string>()),
									sourceTypeName = a.a.a.a.sourceTypeName,
									sourceIdToken = a.a.a.sourceIdToken,
									targetTypeName = a.a.targetTypeName,
									targetIdToken = a.targetIdToken,
									insert = a.a.a.a.insert,
								})
							.ToList();

							// Loops over a copy while removing from the list. The source and
							// target checks are independent: a link missing both is removed once,
							// because the second Remove finds nothing, but it can log two
							// inconsistencies.
							foreach (var item in insertsWithReferences.ToList())
							{
								// Guid.TryParse returns false for null, so a link without a Source
								// value is traced and dropped here rather than reported as an
								// inconsistency.
								if (!Guid.TryParse(item.sourceIdToken, out Guid sourceId))
								{
									Telemetry.TrackTrace($"EntityLink \"{item.id}\" has a SourceIdToken that could not be parsed as a Guid: {item.sourceIdToken}. The inserted EntityLink is removed.");
									insertsWithReferences.Remove(item);
									continue;
								}

								if (!Guid.TryParse(item.targetIdToken, out Guid targetId))
								{
									Telemetry.TrackTrace($"EntityLink \"{item.id}\" has a TargetIdToken that could not be parsed as a Guid: {item.targetIdToken}. The inserted EntityLink is removed.");
									insertsWithReferences.Remove(item);
									continue;
								}

								// A source that is absent because it was deleted locally drops the
								// link quietly; any other absence is also reported through
								// telemetry.
								if (Project.FindId(sourceId) == null)
								{
									insertsWithReferences.Remove(item);

									var entityState = Project.PersistenceManager.GetEntityState(sourceId);

									if (entityState != EntityState.Deleted)
									{
										Telemetry.TrackException(new ProjectDatabaseInconsistencyException($"Inconsistency found when deserializing a EntityLink. {item.sourceTypeName} with ID {item.sourceIdToken} was not found in project."));
									}
								}

								if (Project.FindId(targetId) == null)
								{
									insertsWithReferences.Remove(item);

									var entityState = Project.PersistenceManager.GetEntityState(targetId);

									if (entityState != EntityState.Deleted)
									{
										Telemetry.TrackException(new ProjectDatabaseInconsistencyException($"Inconsistency found when deserializing a EntityLink. {item.targetTypeName} with ID {item.targetIdToken} was not found in project."));
									}
								}
							}

							// The converted links are only stored in _newEntityLinks; no insert
							// call follows in this case.
							_newEntityLinks = CleanupAndConvertInsertionTokens(insertsWithReferences.Select(i => (i.id, i.insert)), id => Project.EntityLinks.FindId(id), EntityLinkPropertyDescriptor.TryGetPropertyDescriptor, (entityLink, propertyValues) => entityLink.WillUpdateMultiUserChanges(propertyValues));
						}
						break;

						case "Group":
						{
							var inserts = insertGroup.Select(insert =>
								new
								{
									id = new Guid(insert.SelectToken("Id").Value<string>()),
									insert,
								}).ToList();

							// Groups, libraries, periodicals, persons, publishers, series titles
							// and keywords use a WithConflictHandling insert. Annotations, import
							// groups, knowledge items, locations, references and task items use
							// plain insert methods.
							InsertGroupsWithConflictHandling(CleanupAndConvertInsertionTokens(inserts.Select(i => (i.id, i.insert)), id => Project.Groups.FindId(id), GroupPropertyDescriptor.TryGetPropertyDescriptor, (group, propertyValues) => group.WillUpdateMultiUserChanges(propertyValues)));
						}
						break;

						case "ImportGroup":
						{
							var inserts = insertGroup.Select(insert =>
								new
								{
									id = new Guid(insert.SelectToken("Id").Value<string>()),
									insert,
								}).ToList();

							// ImportGroup uses the two-argument overload, with no
							// property-descriptor lookup and no WillUpdateMultiUserChanges
							// callback.
							InsertImportGroups(CleanupAndConvertInsertionTokens(inserts.Select(i => (i.id, i.insert)), id => Project.ImportGroups.FindId(id)));
						}
						break;

						case "Keyword":
						{
							var inserts = insertGroup.Select(insert =>
								new
								{
									id = new Guid(insert.SelectToken("Id").Value<string>()),
									insert,
								}).ToList();

							var newKeywords = CleanupAndConvertInsertionTokens(inserts.Select(i => (i.id, i.insert)), id => Project.Keywords.FindId(id), KeywordPropertyDescriptor.TryGetPropertyDescriptor, (keyword, propertyValues) => keyword.WillUpdateMultiUserChanges(propertyValues));

							foreach (var keyword in newKeywords)
							{
								// A new keyword with serialized knowledge-item ids queues an Id
								// plus KnowledgeItems pair in
								// KeywordKnowledgeItemsPropertyValuesMap instead of linking now.
								// UpdateKeywordKnowledgeItemsWithConflictHandling runs only after
								// all three passes.
								if (!string.IsNullOrEmpty(keyword._dataContractKnowledgeItemsIds))
								{
									var keywordKnowledgeItemsPropertyValues = new List<PropertyValuePair<Keyword>>();
									keywordKnowledgeItemsPropertyValues.Add(new PropertyValuePair<Keyword>(KeywordPropertyDescriptor.Id, keyword.Id));
									keywordKnowledgeItemsPropertyValues.Add(new PropertyValuePair<Keyword>(KeywordPropertyDescriptor.KnowledgeItems, keyword._dataContractKnowledgeItemsIds.ToGuids()));

									KeywordKnowledgeItemsPropertyValuesMap.Add(keywordKnowledgeItemsPropertyValues);
								}
							}

							if (newKeywords == null)
							{
								break;
							}

							InsertKeywordsWithConflictHandling(newKeywords);
						}
						break;

						case "KnowledgeItem":
						{
							// Reference is optional for knowledge items: a missing token maps to
							// Guid.Empty, which skips the lookup and leaves reference null.
							var insertsWithReferences = insertGroup.Select(insert =>
								new
								{
									insert,
									referenceIdToken = insert.SelectToken("Reference"),
								})
							.Select(a =>
								new
								{
									a,
									referenceId = a.referenceIdToken == null ? Guid.Empty : new Guid(a.referenceIdToken.Value<string>()),
								})
							.Select(a =>
								new
								{
									a,
									reference = a.referenceId == Guid.Empty ? null : Project.References.FindId(a.referenceId),
								})
							.Select(a =>
								new
								{
									id = new Guid(a.a.a.insert.SelectToken("Id").Value<string>()),
									insert = a.a.a.insert,
									referenceId = a.a.referenceId,
									reference = a.reference,
								})
							.ToList();

							// Only rows that name a reference the project lacks are removed. For
							// example, no Reference token gives Guid.Empty and the row is kept. A
							// Reference X absent from the project, with X's state Deleted, drops
							// the row without telemetry.
							foreach (var item in insertsWithReferences.Where(insert => insert.referenceId != Guid.Empty && insert.reference == null).ToList())
							{
								insertsWithReferences.Remove(item);

								var entityState = Project.PersistenceManager.GetEntityState(item.referenceId);

								if (entityState != EntityState.Deleted)
								{
									Telemetry.TrackException(new ProjectDatabaseInconsistencyException(string.Format("Inconsistency found when deserializing a {0}. {1} with ID {2} was not found in project.", "KnowledgeItem", "Reference", item.referenceId)));
								}
							}

							InsertKnowledgeItems(CleanupAndConvertInsertionTokens(insertsWithReferences.Select(i => (i.id, i.insert)), id => Project.AllKnowledgeItems.FindId(id), KnowledgeItemPropertyDescriptor.TryGetPropertyDescriptor, (knowledgeItem, propertyValues) => knowledgeItem.WillUpdateMultiUserChanges(propertyValues)));
						}
						break;

						case "Library":
						{
							var inserts = insertGroup.Select(insert =>
								new
								{
									id = new Guid(insert.SelectToken("Id").Value<string>()),
									insert,
								}).ToList();

							InsertLibrariesWithConflictHandling(CleanupAndConvertInsertionTokens(inserts.Select(i => (i.id, i.insert)), id => Project.Libraries.FindId(id), LibraryPropertyDescriptor.TryGetPropertyDescriptor, (library, propertyValues) => library.WillUpdateMultiUserChanges(propertyValues)));
						}
						break;

						case "Location":
						{
							// Unlike knowledge items and task items, a location must name a
							// Reference; a missing or malformed token throws here.
							var insertsWithReferences = insertGroup.Select(insert =>
								new
								{
									insert,
									referenceIdToken = insert.SelectToken("Reference"),
								})
							.Select(a =>
								new
								{
									a,
									referenceId = new Guid(a.referenceIdToken.Value<string>()),
								})
							.Select(a =>
								new
								{
									a,
									reference = Project.References.FindId(a.referenceId),
								})
							.Select(a =>
								new
								{
									id = Guid.Parse(a.a.a.insert.SelectToken("Id").Value<string>()),
									insert = a.a.a.insert,
									referenceId = a.a.referenceId,
									reference = a.reference,
								})
							.ToList();

							// Every location whose reference is absent is dropped; telemetry fires
							// unless that reference is marked deleted.
							foreach (var item in insertsWithReferences.Where(insert => insert.reference == null).ToList())
							{
								insertsWithReferences.Remove(item);

								var entityState = Project.PersistenceManager.GetEntityState(item.referenceId);

								if (entityState != EntityState.Deleted)
								{
									Telemetry.TrackException(new ProjectDatabaseInconsistencyException(string.Format("Inconsistency found when deserializing a {0}. {1} with ID {2} was not found in project.", "Location", "Reference", item.referenceId)));
								}
							}

							// The converted list is kept in _newLocations as well as passed to
							// InsertLocations on the next line.
							_newLocations = CleanupAndConvertInsertionTokens(insertsWithReferences.Select(i => (i.id, i.insert)), id => Project.AllLocations.FindId(id), LocationPropertyDescriptor.TryGetPropertyDescriptor, (library, propertyValues) => library.WillUpdateMultiUserChanges(propertyValues));
							InsertLocations(_newLocations);
						}
						break;

						case "Periodical":
						{
							var inserts = insertGroup.Select(insert =>
								new
								{
									id = new Guid(insert.SelectToken("Id").Value<string>()),
									insert,
								}).ToList();

							InsertPeriodicalsWithConflictHandling(CleanupAndConvertInsertionTokens(inserts.Select(i => (i.id, i.insert)), id => Project.Periodicals.FindId(id), PeriodicalPropertyDescriptor.TryGetPropertyDescriptor, (periodical, propertyValues) => periodical.WillUpdateMultiUserChanges(propertyValues)));
						}
						break;

						case "Person":
						{
							var inserts = insertGroup.Select(insert =>
								new
								{
									id = new Guid(insert.SelectToken("Id").Value<string>()),
									insert,
								}).ToList();

							InsertPersonsWithConflictHandling(CleanupAndConvertInsertionTokens(inserts.Select(i => (i.id, i.insert)), id => Project.Persons.FindId(id), PersonPropertyDescriptor.TryGetPropertyDescriptor, (person, propertyValues) => person.WillUpdateMultiUserChanges(propertyValues)));
						}
						break;

						case "Publisher":
						{
							var inserts = insertGroup.Select(insert =>
								new
								{
									id = new Guid(insert.SelectToken("Id").Value<string>()),
									insert,
								}).ToList();

							InsertPublishersWithConflictHandling(CleanupAndConvertInsertionTokens(inserts.Select(i => (i.id, i.insert)), id => Project.Publishers.FindId(id), PublisherPropertyDescriptor.TryGetPropertyDescriptor, (publisher, propertyValues) => publisher.WillUpdateMultiUserChanges(propertyValues)));
						}
						break;

						case "Reference":
						{
							var inserts = insertGroup.Select(insert =>
								new
								{
									id = new Guid(insert.SelectToken("Id").Value<string>()),
									insert,
								}).ToList();

							// Reference conversion takes the extra HandleReferenceInserts step,
							// and the result is kept in _newReferences as well as inserted.
							_newReferences = CleanupAndConvertInsertionTokens(inserts.Select(i => (i.id, i.insert)), id => Project.References.FindId(id), ReferencePropertyDescriptor.TryGetPropertyDescriptor, (reference, propertyValues) => reference.WillUpdateMultiUserChanges(propertyValues), HandleReferenceInserts);
							InsertReferences(_newReferences);
						}
						break;

						case "SeriesTitle":
						{
							var inserts = insertGroup.Select(insert =>
								new
								{
									id = new Guid(insert.SelectToken("Id").Value<string>()),
									insert,
								}).ToList();

							InsertSeriesTitlesWithConflictHandling(CleanupAndConvertInsertionTokens(inserts.Select(i => (i.id, i.insert)), id => Project.SeriesTitles.FindId(id), SeriesTitlePropertyDescriptor.TryGetPropertyDescriptor, (seriesTitle, propertyValues) => seriesTitle.WillUpdateMultiUserChanges(propertyValues)));
						}
						break;

						case "TaskItem":
						{
							// Uses the same optional-reference handling as knowledge items: a task
							// item without a Reference is kept, and the lookup is skipped.
							var insertsWithReferences = insertGroup.Select(insert =>
								new
								{
									insert,
									referenceIdToken = insert.SelectToken("Reference"),
								})
							.Select(a =>
								new
								{
									a,
									referenceId = a.referenceIdToken == null ? Guid.Empty : new Guid(a.referenceIdToken.Value<string>()),
								})
							.Select(a =>
								new
								{
									a,
									reference = a.referenceId == Guid.Empty ? null : Project.References.FindId(a.referenceId),
								})
							.Select(a =>
								new
								{
									id = Guid.Parse(a.a.a.insert.SelectToken("Id").Value<string>()),
									insert = a.a.a.insert,
									referenceId = a.a.referenceId,
									reference = a.reference,
								})
							.ToList();

							// Drops only task items that name a reference absent from the project,
							// with the same deleted-state rule for telemetry.
							foreach (var item in insertsWithReferences.Where(insert => insert.referenceId != Guid.Empty && insert.reference == null).ToList())
							{
								insertsWithReferences.Remove(item);

								var entityState = Project.PersistenceManager.GetEntityState(item.referenceId);

								if (entityState != EntityState.Deleted)
								{
									Telemetry.TrackException(new ProjectDatabaseInconsistencyException(string.Format("Inconsistency found when deserializing a {0}. {1} with ID {2} was not found in project.", "TaskItem", "Reference", item.referenceId)));
								}
							}

							InsertTaskItems(CleanupAndConvertInsertionTokens(insertsWithReferences.Select(i => (i.id, i.insert)), id => Project.AllTaskItems.FindId(id), TaskItemPropertyDescriptor.TryGetPropertyDescriptor, (taskItem, propertyValues) => taskItem.WillUpdateMultiUserChanges(propertyValues)));
						}
						break;
					}
				}

				// Updates run after every insert group, so an update can target an entity inserted
				// earlier in the same call. Each group is materialized with ToList before the
				// type's update method receives it.
				foreach (var updateGroup in updateGroups)
				{
					var typeName = updateGroup.Key.Name;

					// There is no ImportGroup case here, so update groups for that type are
					// skipped.
					switch (typeName)
					{
						case "Annotation":
							UpdateAnnotations(updateGroup.Select(update => GetPropertyValues<Annotation>(update, AnnotationPropertyDescriptor.TryGetPropertyDescriptor)).ToList());
							break;

						case "Category":
							UpdateCategories(updateGroup.Select(update => GetPropertyValues<Category>(update, CategoryPropertyDescriptor.TryGetPropertyDescriptor)).ToList());
							break;

						case "EntityLink":
							// EntityLink and Reference updates pass an extra handler into
							// GetPropertyValues; the other types use only the descriptor lookup.
							UpdateEntityLinks(updateGroup.Select(update => GetPropertyValues<EntityLink>(update, EntityLinkPropertyDescriptor.TryGetPropertyDescriptor, HandleEntityLinkUpdates)).ToList());
							break;

						case "Group":
							UpdateGroupsWithConflictHandling(updateGroup.Select(update => GetPropertyValues<Group>(update, GroupPropertyDescriptor.TryGetPropertyDescriptor)).ToList());
							break;

						case "Keyword":
							UpdateKeywordsWithConflictHandling(updateGroup.Select(update => GetPropertyValues<Keyword>(update, KeywordPropertyDescriptor.TryGetPropertyDescriptor)).ToList());
							break;

						case "KnowledgeItem":
							UpdateKnowledgeItems(updateGroup.Select(update => GetPropertyValues<KnowledgeItem>(update, KnowledgeItemPropertyDescriptor.TryGetPropertyDescriptor)).ToList());
							break;

						case "Library":
							UpdateLibrariesWithConflictHandling(updateGroup.Select(update => GetPropertyValues<Library>(update, LibraryPropertyDescriptor.TryGetPropertyDescriptor)).ToList());
							break;

						case "Location":
							UpdateLocations(updateGroup.Select(update => GetPropertyValues<Location>(update, LocationPropertyDescriptor.TryGetPropertyDescriptor)).ToList());
							break;

						case "Periodical":
							UpdatePeriodicalsWithConflictHandling(updateGroup.Select(update => GetPropertyValues<Periodical>(update, PeriodicalPropertyDescriptor.TryGetPropertyDescriptor)).ToList());
							break;

						case "Person":
							UpdatePersonsWithConflictHandling(updateGroup.Select(update => GetPropertyValues<Person>(update, PersonPropertyDescriptor.TryGetPropertyDescriptor)).ToList());
							break;

						case "Publisher":
							UpdatePublishersWithConflictHandling(updateGroup.Select(update => GetPropertyValues<Publisher>(update, PublisherPropertyDescriptor.TryGetPropertyDescriptor)).ToList());
							break;

						case "Reference":
							UpdateReferences(updateGroup.Select(update => GetPropertyValues<Reference>(update, ReferencePropertyDescriptor.TryGetPropertyDescriptor, HandleReferenceUpdates)).ToList());
							break;

						case "SeriesTitle":
							UpdateSeriesTitlesWithConflictHandling(updateGroup.Select(update => GetPropertyValues<SeriesTitle>(update, SeriesTitlePropertyDescriptor.TryGetPropertyDescriptor)).ToList());
							break;

						case "TaskItem":
							UpdateTaskItems(updateGroup.Select(update => GetPropertyValues<TaskItem>(update, TaskItemPropertyDescriptor.TryGetPropertyDescriptor)).ToList());
							break;
					}
				}

				// First deletion pass, over every id in all groups. A change-map entry whose
				// pending state is Deleted is removed before any entity is deleted; entries in
				// other states stay.
				foreach (var item in deletionGroups.SelectMany(deletionGroup => deletionGroup, (deletionGroup, item) => item))
				{
					var entityChange = Project.PersistenceManager.ChangeMap.GetEntityChange(item);

					if (entityChange != null && entityChange.EntityChange?.EntityState == EntityState.Deleted)
					{
						Project.PersistenceManager.ChangeMap.Remove(entityChange.Entity);
					}
				}

				// deletionGroups is enumerated a second time here, so it must yield the same
				// groups again on repeated enumeration.
				foreach (var deletionGroup in deletionGroups)
				{
					var typeName = deletionGroup.Key;

					switch (typeName)
					{
						case "Annotation":
							Delete(GetEntitiesById<Annotation>(deletionGroup), false);
							break;

						case "Category":
							// Deleted categories feed UpdateCategoryHierarchy only when no
							// hierarchy update was requested. With the flag set they are skipped,
							// the reverse of the insert pass.
							if (isCategoryHierarchyUpdatedRequired)
							{
								break;
							}
							var deletedCategories = GetEntitiesById<Category>(deletionGroup);
							UpdateCategoryHierarchy(deletedCategories);
							break;

						case "EntityLink":
							Delete(GetEntitiesById<EntityLink>(deletionGroup), false);
							break;

						case "Group":
							Delete(GetEntitiesById<Group>(deletionGroup), false);
							break;

						case "ImportGroup":
							Delete(GetEntitiesById<ImportGroup>(deletionGroup), false);
							break;

						case "Keyword":
							Delete(GetEntitiesById<Keyword>(deletionGroup), false);
							break;

						case "KnowledgeItem":
							Delete(GetEntitiesById<KnowledgeItem>(deletionGroup), false);
							break;

						case "Library":
							Delete(GetEntitiesById<Library>(deletionGroup), false);
							break;

						case "Location":
							Delete(GetEntitiesById<Location>(deletionGroup), false);
							break;

						case "Periodical":
							Delete(GetEntitiesById<Periodical>(deletionGroup), false);
							break;

						case "Person":
							Delete(GetEntitiesById<Person>(deletionGroup), false);
							break;

						case "Publisher":
							Delete(GetEntitiesById<Publisher>(deletionGroup), false);
							break;

						case "Reference":
							Delete(GetEntitiesById<Reference>(deletionGroup), false);
							break;

						case "SeriesTitle":
							Delete(GetEntitiesById<SeriesTitle>(deletionGroup), false);
							break;

						case "TaskItem":
							Delete(GetEntitiesById<TaskItem>(deletionGroup), false);
							break;
					}
				}

				// These steps run once, after all three passes, so they see every insert, update
				// and deletion of the batch. EndInitialize comes last among them.
				SetParentReferences();
				UpdateKeywordKnowledgeItemsWithConflictHandling();
				UpdateCategoryKnowledgeItemsWithConflictHandling();
				SortReferenceQuotations();
				SortLibraries();
				EndInitialize();

				// Reached only when no earlier step threw; on an exception the changeset keeps its
				// old value while the finally block still runs.
				Project.PersistenceManager.Changeset = dbChangeset;
				// Now we need to get rid of the unneccessary leftover temporary EntityChange objects (1-in-1, 1-out-0):
				Project.PersistenceManager.ChangeMap.RemoveAll(pair => pair.Value.EntityState == EntityState.Modified && pair.Value.OriginalValuesMap.Any() == false);
			}
			finally
			{
				// IsMultiUserSync is never set in this method, but it is cleared on every exit,
				// normal or exceptional.
				Project.PersistenceManager.IsMultiUserSync = false;
				Project.RecycleBinManager.IgnoreCapacity = false;
			}

			// All work above has already finished synchronously, so the returned task is complete.
			return Task.CompletedTask;
		}
	}
}
