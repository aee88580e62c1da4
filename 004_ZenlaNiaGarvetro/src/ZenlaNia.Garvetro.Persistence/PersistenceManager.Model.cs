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
		readonly Dictionary<GarvetroEntity, EntityState> _entityStates = new Dictionary<GarvetroEntity, EntityState>();
		readonly Dictionary<GarvetroEntity, HashSet<IPropertyDescriptor>> _modifiedProperties = new Dictionary<GarvetroEntity, HashSet<IPropertyDescriptor>>();
		readonly object _entityStatesLock = new object();

		internal PersistenceManager(Project project)
		{
			Project = project;
		}

		public Project Project { get; }

		/// <summary>True while any entity is added, modified or deleted and not yet saved.</summary>
		public bool HasChanges
		{
			get { lock (_entityStatesLock) return _entityStates.Count != 0; }
		}

		/// <summary>The unsaved state of an entity; null when it has none (unchanged or unknown).</summary>
		public EntityState? GetEntityState(object entity)
		{
			if (!(entity is GarvetroEntity garvetroEntity)) return null;
			lock (_entityStatesLock)
			{
				return _entityStates.TryGetValue(garvetroEntity, out var state) ? state : (EntityState?)null;
			}
		}

		/// <summary>The properties changed on a modified entity since the last save.</summary>
		public IEnumerable<IPropertyDescriptor> GetModifiedProperties(GarvetroEntity entity)
		{
			lock (_entityStatesLock)
			{
				return _modifiedProperties.TryGetValue(entity, out var properties) ? properties.ToList() : new List<IPropertyDescriptor>();
			}
		}

		public void TrackAdded(GarvetroEntity entity)
		{
			SetState(entity, EntityState.Added);
		}

		/// <summary>A deleted entity that was added since the last save is simply forgotten.</summary>
		public void TrackDeleted(GarvetroEntity entity)
		{
			lock (_entityStatesLock)
			{
				if (_entityStates.TryGetValue(entity, out var state) && state == EntityState.Added)
				{
					_entityStates.Remove(entity);
					_modifiedProperties.Remove(entity);
				}
				else
				{
					_entityStates[entity] = EntityState.Deleted;
				}
			}
		}

		/// <summary>An added entity stays added; a deleted one stays deleted.</summary>
		public void TrackModified(GarvetroEntity entity, IPropertyDescriptor property)
		{
			lock (_entityStatesLock)
			{
				if (!_entityStates.TryGetValue(entity, out var state)) _entityStates[entity] = EntityState.Modified;
				else if (state != EntityState.Modified) return;
				if (property == null) return;
				if (!_modifiedProperties.TryGetValue(entity, out var properties)) _modifiedProperties[entity] = properties = new HashSet<IPropertyDescriptor>();
				properties.Add(property);
			}
		}

		public void TrackAsUnchanged(GarvetroEntity entity)
		{
			lock (_entityStatesLock)
			{
				_entityStates.Remove(entity);
				_modifiedProperties.Remove(entity);
			}
		}

		/// <summary>Forgets all changes (after they were saved).</summary>
		public void AcceptChanges()
		{
			lock (_entityStatesLock)
			{
				_entityStates.Clear();
				_modifiedProperties.Clear();
			}
		}

		void SetState(GarvetroEntity entity, EntityState state)
		{
			lock (_entityStatesLock)
			{
				_entityStates[entity] = state;
				_modifiedProperties.Remove(entity);
			}
		}
	}
}
