using System;
using System.Collections.Generic;
using System.Linq;
using ZenlaNia.Collections;
using ZenlaNia.Garvetro.Metadata;

// The members of the object model that need the entity-link types (EntityLink, TaskItem, ImportGroup and the
// IGarvetroEntity interfaces).
namespace ZenlaNia.Garvetro.Metadata
{
	public sealed partial class ReferencePropertyDescriptor
	{
		public static readonly ReferencePropertyDescriptor Tasks = new ReferencePropertyDescriptor(ReferencePropertyId.Tasks, e => e.Tasks.ToList(), null);
	}
}

namespace ZenlaNia.Garvetro
{
	public abstract partial class GarvetroEntity
	{
		/// <summary>The links in which this entity is the source or the target.</summary>
		public IEnumerable<EntityLink> EntityLinks
		{
			get
			{
				var entity = this as IGarvetroEntity;
				if (Project == null || entity == null || this is EntityLink) return Enumerable.Empty<EntityLink>();
				return Project.EntityLinks.FindLinksForSource(entity).Concat(Project.EntityLinks.FindLinksForTarget(entity)).Distinct();
			}
		}

		/// <summary>The entity's own links plus those of its sub-entities.</summary>
		public virtual IEnumerable<EntityLink> GetEntityLinksDeep() => EntityLinks;

		/// <summary>The value by which entities of different types are ordered among each other.</summary>
		public static string GetEntityCompareValue(IGarvetroEntity entity)
		{
			if (entity == null) return string.Empty;
			return entity.GetType().Name + ":" + entity.FullName;
		}

		/// <summary>Orders this entity against one of another type.</summary>
		internal int CompareToOtherEntity(object obj) => GetEntityCompareValue(this as IGarvetroEntity).CompareTo(GetEntityCompareValue(obj as IGarvetroEntity));

		internal static object GetEntityLinksValue(GarvetroEntity entity) => entity.EntityLinks.ToList();
	}

	public sealed partial class ClonePool
	{
		/// <summary>The links between entities copied together, by the task item they start from; added once the task item is in its project.</summary>
		public Dictionary<TaskItem, List<EntityLink>> ContainedIntraEntityLinkClones { get; } = new Dictionary<TaskItem, List<EntityLink>>();

		private static partial GarvetroEntity CreateOtherClone(GarvetroEntity original, Project project, GarvetroEntityCloneOptions options)
		{
			switch (original)
			{
				case TaskItem taskItem: return new TaskItem(project, taskItem, options);
				case EntityLink entityLink: return new EntityLink(project, entityLink, options);
				case ImportGroup importGroup: return new ImportGroup(project, importGroup, options);
				default: throw new NotSupportedException("Entities of type " + original.GetType().Name + " cannot be copied.");
			}
		}
	}

	public sealed partial class Project
	{
		EntityLinkCollection _entityLinks;
		ProjectAllTaskItemsCollection _allTaskItems;
		ProjectEntityCollection<ImportGroup> _importGroups;
		ProjectAllCategoriesCollection _allCategories;
		internal Dictionary<Category, HashSet<Reference>> _categoryReferencesCache;

		public EntityLinkCollection EntityLinks => _entityLinks ?? (_entityLinks = new EntityLinkCollection(this));

		/// <summary>The tasks of all references.</summary>
		public ProjectAllTaskItemsCollection AllTaskItems => _allTaskItems ?? (_allTaskItems = new ProjectAllTaskItemsCollection(this));

		public GarvetroEntityCollection<TaskItem> Tasks => AllTaskItems;

		public ProjectEntityCollection<ImportGroup> ImportGroups => _importGroups ?? (_importGroups = new ProjectEntityCollection<ImportGroup>(this));

		/// <summary>All categories of the hierarchy, with lookups by id, static id, classification and full name.</summary>
		public ProjectAllCategoriesCollection AllCategories => _allCategories ?? (_allCategories = new ProjectAllCategoriesCollection(this));

		/// <summary>The references of each category (built when first asked for).</summary>
		internal Dictionary<Category, HashSet<Reference>> CategoryReferencesCache
		{
			get
			{
				if (_categoryReferencesCache == null)
				{
					_categoryReferencesCache = new Dictionary<Category, HashSet<Reference>>();
					foreach (var reference in References)
						foreach (var category in reference.Categories)
						{
							if (!_categoryReferencesCache.TryGetValue(category, out var references)) _categoryReferencesCache[category] = references = new HashSet<Reference>();
							references.Add(reference);
						}
				}
				return _categoryReferencesCache;
			}
		}

		/// <summary>Raised after the project's categories changed.</summary>
		public event EventHandler<ProjectCategoriesEventArgs> CategoriesChanged;

		internal void OnCategoriesChanged(ProjectCategoriesEventArgs e) => CategoriesChanged?.Invoke(this, e);

		/// <summary>The entity of this project with the given id, whatever its type; null if there is none.</summary>
		public IGarvetroEntity FindId(Guid id)
		{
			return (IGarvetroEntity)References.FindId(id)
				?? (IGarvetroEntity)AllKnowledgeItems.FindId(id)
				?? (IGarvetroEntity)AllLocations.FindId(id)
				?? (IGarvetroEntity)AllAnnotations.FindId(id)
				?? (IGarvetroEntity)AllTaskItems.FindId(id)
				?? (IGarvetroEntity)EntityLinks.FindId(id)
				?? (IGarvetroEntity)ImportGroups.FindId(id)
				?? (IGarvetroEntity)Persons.FindId(id)
				?? (IGarvetroEntity)Keywords.FindId(id)
				?? (IGarvetroEntity)Publishers.FindId(id)
				?? (IGarvetroEntity)Periodicals.FindId(id)
				?? (IGarvetroEntity)SeriesTitles.FindId(id)
				?? (IGarvetroEntity)Libraries.FindId(id)
				?? (IGarvetroEntity)Groups.FindId(id)
				?? AllCategories.FindId(id);
		}

		partial void RemoveEntityLinksOf(GarvetroEntity entity)
		{
			if (!(entity is IGarvetroEntity linked) || entity is EntityLink) return;
			var links = EntityLinks.FindLinksForSource(linked).Concat(EntityLinks.FindLinksForTarget(linked)).Distinct().ToList();
			if (links.Any()) EntityLinks.RemoveRange(links);
		}

		/// <summary>A category (with its subcategories) joined the hierarchy: it joins <see cref="AllCategories"/>.</summary>
		internal void OnCategoryAdded(Category category)
		{
			AllCategories.AddItemRange(new[] { category }.Concat(Descendants(category.Categories)).ToList());
		}

		/// <summary>A category (with its subcategories) left the hierarchy: it leaves <see cref="AllCategories"/>, which takes it from all entities.</summary>
		internal void OnCategoryRemoved(Category category)
		{
			foreach (var removed in new[] { category }.Concat(Descendants(category.Categories)).ToList())
			{
				foreach (var reference in References.Where(reference => reference._categories.Contains(removed)).ToList()) reference._categories.Remove(removed);
				AllCategories.Remove(removed);
				removed.ReleaseEvents();
			}
		}
	}

	public abstract partial class ReferenceText : IGarvetroEntity
	{
		/// <summary>Changes of the text are reported by its reference.</summary>
		event EventHandler IGarvetroEntity.PropertyChanged
		{
			add { ((IGarvetroEntity)Reference).PropertyChanged += value; }
			remove { ((IGarvetroEntity)Reference).PropertyChanged -= value; }
		}

		void IGarvetroEntity.EntityLinkChanged(EntityLink entityLink, CollectionChangedEventArgs<EntityLink> trigger)
		{
			((IGarvetroEntity)Reference).EntityLinkChanged(entityLink, trigger);
		}

		int IComparable.CompareTo(object obj) => CompareToOtherEntity(obj);
	}

	public sealed partial class Category
	{
		/// <summary>The references in this category, while someone observes them.</summary>
		internal GarvetroEntityCollection<Reference> _references;

		/// <summary>Takes over the values of an edited copy (another copy of the project), reporting each change.</summary>
		public void ReplaceContentByEditItem(Category editItem, ReplaceContentByEditItemOption option, object trigger)
		{
			ReplaceContentByEditItem(editItem, out _);
		}
	}

	public sealed partial class Reference : IGarvetroEntity, ICategorizable, IGroupable, IDetachable
	{
		internal ReferenceSubEntityCollection<TaskItem> _tasks;

		/// <summary>The tasks of the reference.</summary>
		public ReferenceSubEntityCollection<TaskItem> Tasks => _tasks ?? (_tasks = new ReferenceSubEntityCollection<TaskItem>(this, project => project.AllTaskItems,
			(task, reference) => task._reference = reference, e => OnCollectionPropertyChanged(ReferencePropertyDescriptor.Tasks, e)));

		event EventHandler IGarvetroEntity.PropertyChanged
		{
			add { _entityPropertyChanged += value; }
			remove { _entityPropertyChanged -= value; }
		}

		void IGarvetroEntity.EntityLinkChanged(EntityLink entityLink, CollectionChangedEventArgs<EntityLink> trigger)
		{
			OnPropertyChanged(ReferencePropertyDescriptor.EntityLinks, null, trigger, false, false);
		}

		GarvetroEntityCollection<Reference> IProjectEntity<Reference>.ProjectCollection => Project.References;

		int IComparable.CompareTo(object obj)
		{
			if (obj is Reference other) return string.Compare(ShortTitle, other.ShortTitle, StringComparison.CurrentCultureIgnoreCase);
			return CompareToOtherEntity(obj);
		}

		[field: NonSerialized]
		public event EventHandler CategoriesChanged;

		IGarvetroPropertyDescriptor ICategorizable.Property => ReferencePropertyDescriptor.Categories;

		NotificationCollection<Group> IGroupable.Groups => _groups;

		IGarvetroPropertyDescriptor IGroupable.Property => ReferencePropertyDescriptor.Groups;

		/// <summary>Takes over the values that another user saved (multi-user projects).</summary>
		internal void UpdateMultiUserChanges(IEnumerable<Persistence.PropertyValuePair<Reference>> propertyValues) => ReferencePropertyDescriptor.UpdateMultiUserChanges(this, propertyValues);

		/// <summary>Tells for each value of another user whether taking it over would change this reference.</summary>
		internal IEnumerable<(Persistence.PropertyValuePair<Reference> Pair, bool Result)> WillUpdateMultiUserChanges(IEnumerable<Persistence.PropertyValuePair<Reference>> propertyValues) => ReferencePropertyDescriptor.WillUpdateMultiUserChanges(this, propertyValues);

		/// <summary>A reference is detached when it was removed from its project while something still holds it.</summary>
		bool IDetachable.IsDetached() => Project != null && !IsBound;
	}
}
