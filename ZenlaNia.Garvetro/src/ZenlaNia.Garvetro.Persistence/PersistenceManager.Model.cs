using System;
using System.Collections.Generic;
using System.Linq;
using Breeze.ContextProvider;
using ZenlaNia.Collections;

namespace ZenlaNia.Garvetro.Persistence
{
	/// <summary>
	/// The project's side of persistence: which entities were added, changed or deleted since the last save.
	/// This part holds only what the object model calls; loading and saving live in the other parts.
	/// </summary>
	public partial class PersistenceManager
	{
		readonly object _entityStatesLock = new object();

		internal PersistenceManager(Project project)
		{
			Project = project;
		}

		public Project Project { get; }

		/// <summary>
		/// The unsaved changes: each added, modified or deleted entity with its state and the names of its changed
		/// properties. Changed under <see cref="ChangeMapSemaphore"/> by whoever copies it as a whole (the offline cache).
		/// </summary>
		public Dictionary<object, EntityChange> ChangeMap { get; } = new Dictionary<object, EntityChange>();

		public System.Threading.SemaphoreSlim ChangeMapSemaphore { get; } = new System.Threading.SemaphoreSlim(1, 1);

		/// <summary>The change map that entities being serialized for a save or the offline cache are looked up in.</summary>
		public Func<IDictionary<object, EntityChange>> SaveMapExtractor { get; set; }

		public System.Threading.SemaphoreSlim SaveMapExtractorSemaphore { get; } = new System.Threading.SemaphoreSlim(1, 1);

		/// <summary>True while any entity is added, modified or deleted and not yet saved.</summary>
		public bool HasChanges
		{
			get { lock (_entityStatesLock) return ChangeMap.Count != 0; }
		}

		/// <summary>The unsaved state of an entity; null when it has none (unchanged or unknown).</summary>
		public EntityState? GetEntityState(object entity)
		{
			if (!(entity is GarvetroEntity garvetroEntity)) return null;
			lock (_entityStatesLock)
			{
				return ChangeMap.TryGetValue(garvetroEntity, out var change) ? change.EntityState : (EntityState?)null;
			}
		}

		/// <summary>The properties changed on a modified entity since the last save.</summary>
		public IEnumerable<IPropertyDescriptor> GetModifiedProperties(GarvetroEntity entity)
		{
			lock (_entityStatesLock)
			{
				if (!ChangeMap.TryGetValue(entity, out var change)) return new List<IPropertyDescriptor>();
				return Metadata.GarvetroPropertyDescriptor.GetPropertyDescriptors(entity.GetType()).Where(descriptor => change.OriginalValuesMap.ContainsKey(descriptor.PropertyName)).ToList<IPropertyDescriptor>();
			}
		}

		public void TrackAdded(GarvetroEntity entity)
		{
			if (IsApplyingMultiUserChanges) return;
			SetState(entity, EntityState.Added);
		}

		/// <summary>A deleted entity that was added since the last save is simply forgotten. (Neither is tracked where another user's changes are applied: <see cref="IsMultiUserSync"/>.)</summary>
		public void TrackDeleted(GarvetroEntity entity)
		{
			if (IsApplyingMultiUserChanges) return;
			lock (_entityStatesLock)
			{
				if (ChangeMap.TryGetValue(entity, out var change) && change.EntityState == EntityState.Added) ChangeMap.Remove(entity);
				else SetState(entity, EntityState.Deleted);
			}
		}

		/// <summary>An added entity stays added; a deleted one stays deleted.</summary>
		public void TrackModified(GarvetroEntity entity, IPropertyDescriptor property)
		{
			if (IsApplyingMultiUserChanges) return;
			lock (_entityStatesLock)
			{
				if (!ChangeMap.TryGetValue(entity, out var change)) ChangeMap[entity] = change = new EntityChange(EntityState.Modified);
				else if (change.EntityState != EntityState.Modified) return;
				if (property != null && !change.OriginalValuesMap.ContainsKey(property.PropertyName)) change.OriginalValuesMap[property.PropertyName] = null;
			}
		}

		/// <summary>As above, for the property named by its id (an entity's own property descriptor, or none for
		/// <see cref="Metadata.GarvetroEntityPropertyId"/>'s common properties: the entity is then marked modified).</summary>
		public void TrackModified(GarvetroEntity entity, Enum propertyId)
		{
			TrackModified(entity, Metadata.GarvetroPropertyDescriptor.GetPropertyDescriptors(entity.GetType()).FirstOrDefault(descriptor => Equals(descriptor.PropertyEnum, propertyId)));
		}

		public void TrackAsUnchanged(GarvetroEntity entity)
		{
			lock (_entityStatesLock) ChangeMap.Remove(entity);
		}

		/// <summary>Forgets all changes (after they were saved).</summary>
		public void AcceptChanges()
		{
			lock (_entityStatesLock) ChangeMap.Clear();
		}

		void SetState(GarvetroEntity entity, EntityState state)
		{
			lock (_entityStatesLock) ChangeMap[entity] = new EntityChange(state);
		}
	}
}
