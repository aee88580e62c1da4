using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Breeze.ContextProvider;
using ZenlaNia.Garvetro.Metadata;

namespace ZenlaNia.Garvetro.Persistence
{
	/// <summary>
	/// Applies the changes that other users saved to a multi-user project to the open project: their new entities go
	/// into the project's collections, their changed values into the entities, their deletions take the entities out.
	/// What the user changed locally and has not saved yet wins where the two meet: the local values stay and stay
	/// marked for the next save. The entities' changes made here are not tracked as the user's
	/// (<see cref="PersistenceManager.IsMultiUserSync"/>); where the merge itself leaves something to save, it puts that
	/// into the change map (<see cref="GetOrCreateEntityChange"/>).
	/// </summary>
	internal abstract class DesktopMultiUserManager : MultiUserManager
	{
		#region Constructors

		protected DesktopMultiUserManager(Project project)
			: base(project)
		{
		}

		#endregion

		#region Fields

		/// <summary>The entity links of the batch: put into the project last (<see cref="EndInitialize"/>), when both their ends are there.</summary>
		protected List<EntityLink> _newEntityLinks;

		protected List<Location> _newLocations;

		protected List<Reference> _newReferences;

		/// <summary>The references whose knowledge items the batch moved (QuotationIndex): their quotations are put in order at the end.</summary>
		protected readonly HashSet<Reference> _referencesWithQuotationIndexChange = new HashSet<Reference>();

		protected List<List<PropertyValuePair<Keyword>>> _keywordKnowledgeItemsPropertyValuesMap;

		protected List<List<PropertyValuePair<Category>>> _categoryKnowledgeItemsPropertyValuesMap;

		#endregion

		#region Properties

		/// <summary>The knowledge item lists of keywords (each an Id pair and a KnowledgeItems pair), applied after all knowledge items of the batch are in.</summary>
		protected List<List<PropertyValuePair<Keyword>>> KeywordKnowledgeItemsPropertyValuesMap => _keywordKnowledgeItemsPropertyValuesMap ?? (_keywordKnowledgeItemsPropertyValuesMap = new List<List<PropertyValuePair<Keyword>>>());

		/// <summary>As above, for categories.</summary>
		protected List<List<PropertyValuePair<Category>>> CategoryKnowledgeItemsPropertyValuesMap => _categoryKnowledgeItemsPropertyValuesMap ?? (_categoryKnowledgeItemsPropertyValuesMap = new List<List<PropertyValuePair<Category>>>());

		/// <summary>New references and their parent (a contribution and the book it is in), linked once all references of the batch are in.</summary>
		protected List<(Guid ReferenceId, Guid ParentReferenceId)> ParentReferenceTuples { get; } = new List<(Guid ReferenceId, Guid ParentReferenceId)>();

		#endregion

		#region Methods

		/// <summary>Fetches the changes that others saved since the project's changeset and applies them.</summary>
		public abstract Task ExecuteAsync(CancellationToken cancellationToken);

		#region Change maps

		/// <summary>The entity's change (change map, else live map); a new one in <paramref name="entityState"/> in the change map if it has none.</summary>
		protected EntityChange GetOrCreateEntityChange(GarvetroEntity entity, EntityState entityState)
		{
			return GetOrCreateEntityChangeWithSource(entity, entityState).EntityChange;
		}

		/// <summary>As <see cref="GetOrCreateEntityChange"/>, with the map that holds the change.</summary>
		protected (EntityChange EntityChange, EntityChangeSource Source) GetOrCreateEntityChangeWithSource(GarvetroEntity entity, EntityState entityState)
		{
			var persistenceManager = Project.PersistenceManager;
			if (persistenceManager.ChangeMap.TryGetValue(entity, out var change)) return (change, EntityChangeSource.ChangeMap);
			if (persistenceManager.LiveMap.TryGetValue(entity, out change)) return (change, EntityChangeSource.LiveMap);

			change = new EntityChange(entityState);
			persistenceManager.ChangeMap[entity] = change;
			return (change, EntityChangeSource.ChangeMap);
		}

		/// <summary>Forgets the entity's local change: it was added and never saved (drop it), or it is to be deleted now.</summary>
		void DropOrDelete(GarvetroEntity entity)
		{
			var (entityChange, source) = GetOrCreateEntityChangeWithSource(entity, EntityState.Deleted);
			switch (entityChange.EntityState)
			{
				case EntityState.Added:
					if (source == EntityChangeSource.ChangeMap) Project.PersistenceManager.ChangeMap.Remove(entity);
					else Project.PersistenceManager.LiveMap.TryRemove(entity, out _);
					break;

				case EntityState.Unchanged:
				case EntityState.Modified:
					entityChange.EntityState = EntityState.Deleted;
					entityChange.OriginalValuesMap.Clear();
					break;
			}
		}

		#endregion

		#region Insert

		/// <summary>Puts new entities into the project (their collection, or their owner's list), leaving out those it holds already.</summary>
		void Insert<T>(IEnumerable<T> entities) where T : GarvetroEntity
		{
			foreach (var entity in entities.Where(entity => Project.FindId(entity.Id) == null).ToList())
				EntityTable.ForEntity(entity).Attach(entity);
		}

		protected virtual void InsertAnnotations(List<Annotation> annotations) => Insert(annotations);

		protected virtual void InsertImportGroups(List<ImportGroup> importGroups) => Insert(importGroups);

		protected virtual void InsertKnowledgeItems(List<KnowledgeItem> knowledgeItems) => Insert(knowledgeItems);

		protected virtual void InsertLocations(List<Location> locations) => Insert(locations);

		protected virtual void InsertReferences(List<Reference> references) => Insert(references);

		protected virtual void InsertTaskItems(List<TaskItem> taskItems) => Insert(taskItems);

		protected virtual void InsertGroupsWithConflictHandling(IEnumerable<Group> groups) => InsertWithConflictHandling(Project.Groups, groups);

		protected virtual void InsertKeywordsWithConflictHandling(IEnumerable<Keyword> keywords) => InsertWithConflictHandling(Project.Keywords, keywords);

		protected virtual void InsertLibrariesWithConflictHandling(IEnumerable<Library> libraries) => InsertWithConflictHandling(Project.Libraries, libraries);

		protected virtual void InsertPeriodicalsWithConflictHandling(IEnumerable<Periodical> periodicals) => InsertWithConflictHandling(Project.Periodicals, periodicals);

		protected virtual void InsertPersonsWithConflictHandling(IEnumerable<Person> persons) => InsertWithConflictHandling(Project.Persons, persons);

		protected virtual void InsertPublishersWithConflictHandling(IEnumerable<Publisher> publishers) => InsertWithConflictHandling(Project.Publishers, publishers);

		protected virtual void InsertSeriesTitlesWithConflictHandling(IEnumerable<SeriesTitle> seriesTitles) => InsertWithConflictHandling(Project.SeriesTitles, seriesTitles);

		/// <summary>
		/// New keyed entities. One whose key a local entity has already (the user made it too, or renamed one to it) is
		/// the one kept: the local entity hands its uses over to it and goes (dropped if it was never saved, else deleted
		/// with the next save, which also saves the entities that now use the new one).
		/// </summary>
		void InsertWithConflictHandling<T>(KeyedProjectEntityCollection<T> collection, IEnumerable<T> newEntities) where T : GarvetroKeyedEntity
		{
			var entities = newEntities.Where(entity => collection.FindId(entity.Id) == null).ToList();
			var conflicts = entities.Select(entity => (NewEntity: entity, Existing: collection.FindKey(entity.Key))).Where(conflict => conflict.Existing != null).ToList();
			collection.AddItemRange(entities.Except(conflicts.Select(conflict => conflict.NewEntity)).ToList());

			foreach (var (newEntity, existing) in conflicts)
			{
				try
				{
					Project.PersistenceManager.AllowExistingKeys = true;
					collection.AddItem(newEntity);
				}
				finally
				{
					Project.PersistenceManager.AllowExistingKeys = false;
				}

				foreach (var (user, property) in ReplaceKeyedEntity(existing, newEntity).ToList())
				{
					var entityChange = GetOrCreateEntityChange(user, EntityState.Modified);
					if (entityChange.EntityState == EntityState.Modified) EntityChangeUtility.SetDirty(entityChange, property);
				}

				collection.RemoveItemInternal(existing);
				DropOrDelete(existing);
			}
		}

		/// <summary>Puts <paramref name="replacement"/> where the entities of the project use <paramref name="existing"/>; yields each user and its property.</summary>
		IEnumerable<(GarvetroEntity User, Enum Property)> ReplaceKeyedEntity(GarvetroKeyedEntity existing, GarvetroKeyedEntity replacement)
		{
			bool Replace<T>(GarvetroEntityCollection<T> list, T oldItem, T newItem) where T : GarvetroEntity
			{
				var index = list.IndexOf(oldItem);
				if (index < 0) return false;
				list.Remove(oldItem);
				if (!list.Contains(newItem)) list.Insert(Math.Min(index, list.Count), newItem);
				return true;
			}

			switch (existing)
			{
				case Person person:
					foreach (var reference in Project.References.ToList())
						foreach (PersonRole role in Enum.GetValues(typeof(PersonRole)))
							if (Replace(reference.GetPersonsInternal(role), person, (Person)replacement))
								yield return (reference, role == PersonRole.OthersInvolved ? ReferencePropertyId.OthersInvolved : (ReferencePropertyId)Enum.Parse(typeof(ReferencePropertyId), role + "s"));
					foreach (var seriesTitle in Project.SeriesTitles.ToList())
						if (Replace(seriesTitle._editors, person, (Person)replacement)) yield return (seriesTitle, SeriesTitlePropertyId.Editors);
					break;

				case Keyword keyword:
					foreach (var reference in Project.References.ToList())
						if (Replace(reference._keywords, keyword, (Keyword)replacement)) yield return (reference, ReferencePropertyId.Keywords);
					foreach (var item in Project.AllKnowledgeItems.ToList())
						if (Replace(item._keywords, keyword, (Keyword)replacement)) yield return (item, KnowledgeItemPropertyId.Keywords);
					break;

				case Group group:
					foreach (var reference in Project.References.ToList())
						if (Replace(reference._groups, group, (Group)replacement)) yield return (reference, ReferencePropertyId.Groups);
					foreach (var item in Project.AllKnowledgeItems.ToList())
						if (Replace(item._groups, group, (Group)replacement)) yield return (item, KnowledgeItemPropertyId.Groups);
					break;

				case Publisher publisher:
					foreach (var reference in Project.References.ToList())
						if (Replace(reference._publishers, publisher, (Publisher)replacement)) yield return (reference, ReferencePropertyId.Publishers);
					break;

				case Periodical periodical:
					foreach (var reference in Project.References.Where(reference => ReferenceEquals(reference.Periodical, periodical)).ToList())
					{
						reference.Periodical = (Periodical)replacement;
						yield return (reference, ReferencePropertyId.Periodical);
					}
					break;

				case SeriesTitle seriesTitle:
					foreach (var reference in Project.References.Where(reference => ReferenceEquals(reference.SeriesTitle, seriesTitle)).ToList())
					{
						reference.SeriesTitle = (SeriesTitle)replacement;
						yield return (reference, ReferencePropertyId.SeriesTitle);
					}
					break;

				case Library library:
					foreach (var location in Project.AllLocations.Where(location => ReferenceEquals(location.Library, library)).ToList())
					{
						location.Library = (Library)replacement;
						yield return (location, LocationPropertyId.Library);
					}
					break;
			}
		}

		#endregion

		#region Update

		/// <summary>
		/// Takes over other users' values (each list: the entity's Id pair and its changed values). An entity the user has
		/// not changed takes them all. One the user changed keeps the values the user changed (they stay marked for the
		/// next save, the other user's values of them in the change's MultiUserChanges) and takes the others; a local change that now equals the incoming value is no longer one. Entities
		/// that the user added or deleted, or that the project does not hold, are left as they are.
		/// </summary>
		void Update<T>(List<List<PropertyValuePair<T>>> propertyValuesMap, GarvetroPropertyDescriptor<T> idProperty, Func<Guid, T> findId,
			Func<T, List<PropertyValuePair<T>>, IEnumerable<(PropertyValuePair<T> Pair, bool Result)>> willUpdate,
			Action<T, List<PropertyValuePair<T>>> update) where T : GarvetroEntity
		{
			foreach (var propertyValues in propertyValuesMap)
			{
				var entity = findId(GuidUtility.ToGuid(propertyValues.GetValue(idProperty)));
				if (entity == null) continue;

				var entityChange = Project.PersistenceManager.GetEntityChange(entity);
				var values = propertyValues.Where(pair => pair.Property != idProperty).ToList();
				var equalToLocal = willUpdate(entity, values).Where(item => !item.Result).Select(item => item.Pair.Property).ToList();

				switch (entityChange?.EntityState ?? EntityState.Unchanged)
				{
					case EntityState.Unchanged:
						break;

					case EntityState.Modified:
						// The other user's values that the user's own change keeps out stay with the change.
						entityChange.MultiUserChanges.AddRange(values.Where(pair => entityChange.OriginalValuesMap.ContainsKey(pair.Property.PropertyName) && !equalToLocal.Contains(pair.Property)));
						values.RemoveAll(pair => entityChange.OriginalValuesMap.ContainsKey(pair.Property.PropertyName));
						foreach (var property in equalToLocal) entityChange.OriginalValuesMap.Remove(property.PropertyName);
						break;

					default:
						continue;
				}

				values.RemoveAll(pair => equalToLocal.Contains(pair.Property));
				if (values.Count != 0) update(entity, values);
			}
		}

		protected virtual void UpdateAnnotations(List<List<PropertyValuePair<Annotation>>> propertyValuesMap)
			=> Update(propertyValuesMap, AnnotationPropertyDescriptor.Id, Project.AllAnnotations.FindId, (e, v) => e.WillUpdateMultiUserChanges(v), (e, v) => e.UpdateMultiUserChanges(v));

		protected virtual void UpdateCategories(List<List<PropertyValuePair<Category>>> propertyValuesMap)
			=> Update(propertyValuesMap, CategoryPropertyDescriptor.Id, Project.AllCategories.FindId, (e, v) => e.WillUpdateMultiUserChanges(v), (e, v) => e.UpdateMultiUserChanges(v));

		protected virtual void UpdateEntityLinks(List<List<PropertyValuePair<EntityLink>>> propertyValuesMap)
			=> Update(propertyValuesMap, EntityLinkPropertyDescriptor.Id, Project.EntityLinks.FindId, (e, v) => e.WillUpdateMultiUserChanges(v), (e, v) => e.UpdateMultiUserChanges(v));

		protected virtual void UpdateGroupsWithConflictHandling(List<List<PropertyValuePair<Group>>> propertyValuesMap)
			=> Update(propertyValuesMap, GroupPropertyDescriptor.Id, Project.Groups.FindId, (e, v) => e.WillUpdateMultiUserChanges(v), (e, v) => e.UpdateMultiUserChanges(v));

		protected virtual void UpdateKeywordsWithConflictHandling(List<List<PropertyValuePair<Keyword>>> propertyValuesMap)
			=> Update(propertyValuesMap, KeywordPropertyDescriptor.Id, Project.Keywords.FindId, (e, v) => e.WillUpdateMultiUserChanges(v), (e, v) => e.UpdateMultiUserChanges(v));

		protected virtual void UpdateKnowledgeItems(List<List<PropertyValuePair<KnowledgeItem>>> propertyValuesMap)
			=> Update(propertyValuesMap, KnowledgeItemPropertyDescriptor.Id, Project.AllKnowledgeItems.FindId, (e, v) => e.WillUpdateMultiUserChanges(v), (e, v) => e.UpdateMultiUserChanges(v));

		protected virtual void UpdateLibrariesWithConflictHandling(List<List<PropertyValuePair<Library>>> propertyValuesMap)
			=> Update(propertyValuesMap, LibraryPropertyDescriptor.Id, Project.Libraries.FindId, (e, v) => e.WillUpdateMultiUserChanges(v), (e, v) => e.UpdateMultiUserChanges(v));

		protected virtual void UpdateLocations(List<List<PropertyValuePair<Location>>> propertyValuesMap)
			=> Update(propertyValuesMap, LocationPropertyDescriptor.Id, Project.AllLocations.FindId, (e, v) => e.WillUpdateMultiUserChanges(v), (e, v) => e.UpdateMultiUserChanges(v));

		protected virtual void UpdatePeriodicalsWithConflictHandling(List<List<PropertyValuePair<Periodical>>> propertyValuesMap)
			=> Update(propertyValuesMap, PeriodicalPropertyDescriptor.Id, Project.Periodicals.FindId, (e, v) => e.WillUpdateMultiUserChanges(v), (e, v) => e.UpdateMultiUserChanges(v));

		protected virtual void UpdatePersonsWithConflictHandling(List<List<PropertyValuePair<Person>>> propertyValuesMap)
			=> Update(propertyValuesMap, PersonPropertyDescriptor.Id, Project.Persons.FindId, (e, v) => e.WillUpdateMultiUserChanges(v), (e, v) => e.UpdateMultiUserChanges(v));

		protected virtual void UpdatePublishersWithConflictHandling(List<List<PropertyValuePair<Publisher>>> propertyValuesMap)
			=> Update(propertyValuesMap, PublisherPropertyDescriptor.Id, Project.Publishers.FindId, (e, v) => e.WillUpdateMultiUserChanges(v), (e, v) => e.UpdateMultiUserChanges(v));

		protected virtual void UpdateReferences(List<List<PropertyValuePair<Reference>>> propertyValuesMap)
			=> Update(propertyValuesMap, ReferencePropertyDescriptor.Id, Project.References.FindId, (e, v) => e.WillUpdateMultiUserChanges(v), (e, v) => e.UpdateMultiUserChanges(v));

		protected virtual void UpdateSeriesTitlesWithConflictHandling(List<List<PropertyValuePair<SeriesTitle>>> propertyValuesMap)
			=> Update(propertyValuesMap, SeriesTitlePropertyDescriptor.Id, Project.SeriesTitles.FindId, (e, v) => e.WillUpdateMultiUserChanges(v), (e, v) => e.UpdateMultiUserChanges(v));

		protected virtual void UpdateTaskItems(List<List<PropertyValuePair<TaskItem>>> propertyValuesMap)
			=> Update(propertyValuesMap, TaskItemPropertyDescriptor.Id, Project.AllTaskItems.FindId, (e, v) => e.WillUpdateMultiUserChanges(v), (e, v) => e.UpdateMultiUserChanges(v));

		/// <summary>The knowledge item lists of the batch's keywords (<see cref="KeywordKnowledgeItemsPropertyValuesMap"/>).</summary>
		protected abstract void UpdateKeywordKnowledgeItemsWithConflictHandling();

		/// <summary>The knowledge item lists of the batch's categories (<see cref="CategoryKnowledgeItemsPropertyValuesMap"/>).</summary>
		protected abstract void UpdateCategoryKnowledgeItemsWithConflictHandling();

		#endregion

		#region Delete

		/// <summary>The project's entities with the ids; ids it does not hold (deleted here too) are passed over.</summary>
		protected List<T> GetEntitiesById<T>(IEnumerable<Guid> ids) where T : GarvetroEntity
		{
			return ids.Select(id => typeof(T) == typeof(Category) ? Project.AllCategories.FindId(id) as T : Project.FindId(id) as T).Where(entity => entity != null).ToList();
		}

		/// <summary>
		/// Takes entities that others deleted out of the project (a sub-entity out of its owner's list), with what the user
		/// changed on them. <paramref name="addToRecycleBin"/> is the batch's flag (it sets the recycle bin's
		/// IgnoreCapacity); the entities' own files are the other user's to recycle, so nothing goes into the bin here.
		/// </summary>
		protected void Delete<T>(List<T> entities, bool addToRecycleBin) where T : GarvetroEntity
		{
			foreach (var entity in entities)
			{
				switch (entity)
				{
					case KnowledgeItem knowledgeItem when knowledgeItem.Reference != null:
						knowledgeItem.Reference.Quotations.Remove(knowledgeItem);
						break;
					case Location location when location.Reference != null:
						location.Reference.Locations.Remove(location);
						break;
					case Annotation annotation when annotation.Location != null:
						annotation.Location._annotations.Remove(annotation);
						break;
					case TaskItem taskItem when taskItem.Reference != null:
						taskItem.Reference.Tasks.Remove(taskItem);
						break;
					default:
						RemoveFromProject(entity);
						break;
				}

				Project.PersistenceManager.ChangeMap.Remove(entity);
				Project.PersistenceManager.LiveMap.TryRemove(entity, out _);
			}
		}

		void RemoveFromProject(GarvetroEntity entity)
		{
			switch (entity)
			{
				case Reference reference: Project.References.Remove(reference); break;
				case KnowledgeItem knowledgeItem: Project.AllKnowledgeItems.Remove(knowledgeItem); break;
				case Location location: Project.AllLocations.Remove(location); break;
				case Annotation annotation: Project.AllAnnotations.Remove(annotation); break;
				case TaskItem taskItem: Project.AllTaskItems.Remove(taskItem); break;
				case EntityLink entityLink: Project.EntityLinks.Remove(entityLink); break;
				case ImportGroup importGroup: Project.ImportGroups.Remove(importGroup); break;
				case Person person: Project.Persons.Remove(person); break;
				case Keyword keyword: Project.Keywords.Remove(keyword); break;
				case Publisher publisher: Project.Publishers.Remove(publisher); break;
				case Periodical periodical: Project.Periodicals.Remove(periodical); break;
				case SeriesTitle seriesTitle: Project.SeriesTitles.Remove(seriesTitle); break;
				case Library library: Project.Libraries.Remove(library); break;
				case Group group: Project.Groups.Remove(group); break;
			}
		}

		#endregion

		#region End of a batch

		/// <summary>Links the batch's new references to their parent references (<see cref="ParentReferenceTuples"/>).</summary>
		protected void SetParentReferences()
		{
			foreach (var (referenceId, parentReferenceId) in ParentReferenceTuples)
			{
				var reference = Project.References.FindId(referenceId);
				if (reference != null) reference.ParentReference = Project.References.FindId(parentReferenceId);
			}
			ParentReferenceTuples.Clear();
		}

		/// <summary>
		/// Ends the batch's record of the references whose knowledge items moved: the moves are made as the values come in
		/// (<see cref="KnowledgeItemPropertyDescriptor.QuotationIndex"/>), in the order of the references' quotations.
		/// </summary>
		protected void SortReferenceQuotations()
		{
			_referencesWithQuotationIndexChange.Clear();
		}

		/// <summary>Puts the libraries in order again (others may have renamed some).</summary>
		protected void SortLibraries()
		{
			Project.Libraries.Sort(Comparer<Library>.Default);
		}

		/// <summary>Puts the batch's entity links into the project, now that the entities they link are there, and ends the batch.</summary>
		protected void EndInitialize()
		{
			if (_newEntityLinks != null) Insert(_newEntityLinks);
			_newEntityLinks = null;
			_newLocations = null;
			_newReferences = null;
		}

		#endregion

		#endregion
	}
}
