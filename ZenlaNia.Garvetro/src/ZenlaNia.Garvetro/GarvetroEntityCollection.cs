using System;
using System.Collections.Generic;
using System.Linq;
using ZenlaNia.Collections;

namespace ZenlaNia.Garvetro
{
	/// <summary>
	/// A collection of entities of one <see cref="Project"/>, with lookup by id.
	/// </summary>
	[Serializable]
	public class GarvetroEntityCollection<T> : NotificationCollection<T> where T : GarvetroEntity
	{
		readonly Dictionary<Guid, T> _ids = new Dictionary<Guid, T>();
		[NonSerialized]
		readonly Project _project;

		internal GarvetroEntityCollection(bool sorted, bool allowDuplicates, bool observeItems, bool allowNull, Project project)
			: base(sorted, allowDuplicates, observeItems, allowNull)
		{
			_project = project;
		}

		public Project Project => _project;

		/// <summary>Membership set; subclasses that keep one of their own return it.</summary>
		internal virtual HashSet<T> EntityHashSet => null;

		/// <summary>Id lookup; subclasses that keep one of their own return it.</summary>
		internal virtual Dictionary<Guid, T> IdDictionary => _ids;

		public override bool Contains(T item)
		{
			if (item == null) return false;
			var hashSet = EntityHashSet;
			if (hashSet != null && hashSet.Count == Count) return hashSet.Contains(item);
			return IdDictionary.TryGetValue(item.Id, out var found) ? ReferenceEquals(found, item) : base.Contains(item);
		}

		public T FindId(Guid id)
		{
			IdDictionary.TryGetValue(id, out var item);
			return item;
		}

		/// <summary>Adds the item and returns the instance that is in the collection afterwards.</summary>
		public new virtual T Add(T item)
		{
			base.Add(item);
			return item;
		}

		/// <summary>Adds several items with one change notification.</summary>
		internal void AddItemRange(IEnumerable<T> items) => InsertItemRange(Count, items, true);

		/// <summary>Removes an item without the checks and side effects of a user removal.</summary>
		internal void RemoveItemInternal(T item)
		{
			var index = IndexOf(item);
			if (index < 0) return;
			base.RemoveItem(index);
		}

		/// <summary>The ids of the items, joined by ';' (the form the databases store lists in).</summary>
		internal string GetJoinedIds() => string.Join(";", this.Select(item => item.Id.ToString()));

		/// <summary>Fills the collection from joined ids, resolving each through <paramref name="find"/>; unknown ids are skipped.</summary>
		internal void InitializeBulkFromJoinedIds(string joinedIds, Func<Guid, T> find)
		{
			var items = new List<T>();
			if (!string.IsNullOrEmpty(joinedIds))
			{
				foreach (var part in joinedIds.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
				{
					if (!Guid.TryParse(part.Trim(), out var id)) continue;
					var item = find(id);
					if (item != null) items.Add(item);
				}
			}
			InitializeBulk(items);
		}

		/// <summary>Detaches the collection's listeners from its items.</summary>
		internal void ReleaseEvents()
		{
			SuspendNotification();
			InitializeBulk(Enumerable.Empty<T>());
			ResumeNotification(false, false);
		}

		/// <summary>The items' names, joined by "; ".</summary>
		public override string ToString() => ToString("; ");

		protected override void OnAfterInsert(int index, T item)
		{
			_ids[item.Id] = item;
			base.OnAfterInsert(index, item);
		}

		protected override void OnAfterRemove(T item)
		{
			if (_ids.TryGetValue(item.Id, out var found) && ReferenceEquals(found, item)) _ids.Remove(item.Id);
			base.OnAfterRemove(item);
		}

		protected override void OnAfterInitializeBulk()
		{
			_ids.Clear();
			foreach (var item in this) _ids[item.Id] = item;
			base.OnAfterInitializeBulk();
		}
	}

	/// <summary>
	/// A top-level collection of a project (Project.References, Project.Persons...): it tracks additions and
	/// removals for saving, and a removed entity loses its links and listeners.
	/// </summary>
	[Serializable]
	public class ProjectEntityCollection<T> : GarvetroEntityCollection<T> where T : GarvetroEntity
	{
		internal ProjectEntityCollection(Project project) : base(true, false, true, false, project) { }

		protected override void OnBeforeInsert(int index, T item)
		{
			if (!ReferenceEquals(item.Project, Project)) throw new ArgumentException("The entity belongs to another project.", nameof(item));
			Project.PersistenceManager?.TrackAdded(item);
			base.OnBeforeInsert(index, item);
		}

		protected override void OnAfterInsertAfterChangeNotification(int index, T item)
		{
			base.OnAfterInsertAfterChangeNotification(index, item);
			Project.OnEntityAdded(item);
		}

		protected override void OnBeforeRemove(T item)
		{
			Project.PersistenceManager?.TrackDeleted(item);
			base.OnBeforeRemove(item);
		}

		protected override void OnAfterRemove(T item)
		{
			base.OnAfterRemove(item);
			Project.OnEntityRemoved(item);
		}
	}

	/// <summary>A project collection of keyed entities: at most one entity per key (ignoring case).</summary>
	[Serializable]
	public class KeyedProjectEntityCollection<T> : ProjectEntityCollection<T> where T : GarvetroKeyedEntity
	{
		internal KeyedProjectEntityCollection(Project project) : base(project) { }

		public T FindKey(string key)
		{
			if (key == null) return null;
			return this.FirstOrDefault(item => string.Equals(item.Key, key, StringComparison.OrdinalIgnoreCase));
		}

		public bool ContainsKey(string key) => FindKey(key) != null;

		/// <summary>The entity with the key; null if there is none.</summary>
		public T this[string key] => FindKey(key);

		/// <summary>Adds the entity, unless one with the same key is there already: then that one is returned.</summary>
		public override T Add(T item)
		{
			base.Add(item);
			return Contains(item) ? item : FindKey(item.Key);
		}

		/// <summary>Adds the entity; while the multi-user sync allows it (<see cref="Persistence.PersistenceManager.AllowExistingKeys"/>), also one whose key another entity has.</summary>
		internal void AddItem(T item) => Add(item);

		/// <summary>An entity whose key another entity of the collection has is not added (unless the multi-user sync allows it for the moment).</summary>
		protected override void InsertItem(int index, T item, bool performChecks)
		{
			if (performChecks && !Contains(item) && !(Project.PersistenceManager?.AllowExistingKeys ?? false) && FindKey(item.Key) != null) return;
			base.InsertItem(index, item, performChecks);
		}

		protected override void InsertItemRange(int index, IEnumerable<T> collection, bool performChecks)
		{
			if (performChecks)
			{
				var keys = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
				collection = collection.Where(item => Contains(item) || (FindKey(item.Key) == null && keys.Add(item.Key))).ToList();
			}
			base.InsertItemRange(index, collection, performChecks);
		}
	}

	/// <summary>
	/// The entities that one parent entity holds (a reference's authors, keywords, categories...). The list keeps
	/// the user's order; a change is reported as a property change of the parent, and keyed entities are
	/// added to the project when they are added here.
	/// </summary>
	[Serializable]
	public class ParentedGarvetroEntityCollection<T, TParent> : GarvetroEntityCollection<T>
		where T : GarvetroEntity
		where TParent : GarvetroEntity
	{
		readonly Action<CollectionChangedEventArgs<T>> _parentNotification;

		internal ParentedGarvetroEntityCollection(TParent parent, Action<CollectionChangedEventArgs<T>> parentNotification)
			: base(false, false, false, false, parent.Project)
		{
			Parent = parent;
			_parentNotification = parentNotification;
		}

		public TParent Parent { get; }

		protected override void OnBeforeInsert(int index, T item)
		{
			if (!ReferenceEquals(item.Project, Project)) throw new ArgumentException("The entity belongs to another project.", nameof(item));
			if (item is GarvetroKeyedEntity keyed && !item.IsBound) Project.AddKeyedEntity(keyed);
			base.OnBeforeInsert(index, item);
		}

		protected override void OnCollectionChanged(CollectionChangedEventArgs<T> e)
		{
			base.OnCollectionChanged(e);
			_parentNotification?.Invoke(e);
		}
	}

	/// <summary>The keyed entities of a parent (a reference's persons, publishers, keywords).</summary>
	[Serializable]
	public class ParentedKeyedGarvetroEntityCollection<T, TParent> : ParentedGarvetroEntityCollection<T, TParent>
		where T : GarvetroKeyedEntity
		where TParent : GarvetroEntity
	{
		internal ParentedKeyedGarvetroEntityCollection(TParent parent, Action<CollectionChangedEventArgs<T>> parentNotification)
			: base(parent, parentNotification) { }

		public T FindKey(string key) => this.FirstOrDefault(item => string.Equals(item.Key, key, StringComparison.OrdinalIgnoreCase));

		public bool ContainsKey(string key) => FindKey(key) != null;

		/// <summary>Adds the entity and returns the one in the list: a new entity whose key the project knows is replaced by the project's one.</summary>
		public override T Add(T item)
		{
			item = Resolve(item);
			base.Add(item);
			return item;
		}

		protected override void InsertItem(int index, T item, bool performChecks)
		{
			base.InsertItem(index, performChecks ? Resolve(item) : item, performChecks);
		}

		protected override void InsertItemRange(int index, IEnumerable<T> collection, bool performChecks)
		{
			if (performChecks)
			{
				// New entities with the same key within the batch become one.
				var batch = new Dictionary<string, T>(StringComparer.OrdinalIgnoreCase);
				collection = collection.Select(item =>
				{
					item = Resolve(item);
					if (item.IsBound) return item;
					if (batch.TryGetValue(item.Key, out var first)) return first;
					batch[item.Key] = item;
					return item;
				}).ToList();
			}
			base.InsertItemRange(index, collection, performChecks);
		}

		/// <summary>The project's entity with the key of a new entity, or the entity itself.</summary>
		T Resolve(T item) => item == null || item.IsBound ? item : (T)Project.FindKeyedEntity(item) ?? item;
	}
}

namespace ZenlaNia.Garvetro
{
	/// <summary>
	/// The sub-entities of a reference (knowledge items, locations, tasks): adding one here adds it to the
	/// project's collection of all of them; removing it here removes it from the project.
	/// </summary>
	[Serializable]
	public class ReferenceSubEntityCollection<T> : ParentedGarvetroEntityCollection<T, Reference> where T : GarvetroEntity
	{
		readonly Func<Project, GarvetroEntityCollection<T>> _projectCollection;
		readonly Action<T, Reference> _setReference;

		internal ReferenceSubEntityCollection(Reference reference, Func<Project, GarvetroEntityCollection<T>> projectCollection, Action<T, Reference> setReference, Action<CollectionChangedEventArgs<T>> parentNotification)
			: base(reference, parentNotification)
		{
			_projectCollection = projectCollection;
			_setReference = setReference;
		}

		protected override void OnBeforeInsert(int index, T item)
		{
			base.OnBeforeInsert(index, item);
			_setReference(item, Parent);
		}

		protected override void OnAfterInsertAfterChangeNotification(int index, T item)
		{
			base.OnAfterInsertAfterChangeNotification(index, item);
			var all = _projectCollection(Project);
			if (Parent.IsBound && !all.Contains(item)) all.Add(item);
		}

		protected override void OnAfterRemove(T item)
		{
			base.OnAfterRemove(item);
			_projectCollection(Project).Remove(item);
		}
	}
}

namespace ZenlaNia.Garvetro
{
	/// <summary>The annotations of a location: adding one adds it to the project's annotations, removing it removes it there.</summary>
	[Serializable]
	public sealed class LocationAnnotationCollection : ParentedGarvetroEntityCollection<Annotation, Location>
	{
		internal LocationAnnotationCollection(Location location)
			: base(location, e => location.OnPropertyChanged(Metadata.LocationPropertyDescriptor.Annotations, null, e)) { }

		protected override void OnBeforeInsert(int index, Annotation item)
		{
			base.OnBeforeInsert(index, item);
			item._location = Parent;
		}

		protected override void OnAfterInsertAfterChangeNotification(int index, Annotation item)
		{
			base.OnAfterInsertAfterChangeNotification(index, item);
			if (Parent.IsBound && !Project.AllAnnotations.Contains(item)) Project.AllAnnotations.Add(item);
		}

		protected override void OnAfterRemove(Annotation item)
		{
			base.OnAfterRemove(item);
			Project.AllAnnotations.Remove(item);
		}
	}
}
