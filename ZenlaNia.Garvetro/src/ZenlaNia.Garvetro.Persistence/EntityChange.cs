using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Breeze.ContextProvider;

namespace ZenlaNia.Garvetro.Persistence
{
	/// <summary>
	/// One entity's part of a save: its state and the properties (or table fields) that changed,
	/// with their original values.
	/// </summary>
	public class EntityChange
	{
		public EntityChange(EntityState entityState)
		{
			EntityState = entityState;
		}

		public EntityState EntityState { get; set; }

		/// <summary>Property or field name → value before the change.</summary>
		public Dictionary<string, object> OriginalValuesMap { get; } = new Dictionary<string, object>();

		public bool IsDirty(Enum property) => OriginalValuesMap.ContainsKey(property.ToString());

		public void SetDirty(Enum property, object originalValue = null) => OriginalValuesMap[property.ToString()] = originalValue;

		public void ResetDirty(Enum property) => OriginalValuesMap.Remove(property.ToString());

		/// <summary>Marks the properties changed (original value unknown).</summary>
		public void SetDirty<TProperty>(IEnumerable<TProperty> properties) where TProperty : Enum
		{
			foreach (var property in properties) SetDirty(property);
		}

		/// <summary>
		/// The values that another user's change brought in for this entity and that were not taken over, because the
		/// user's own unsaved change of the property wins (<see cref="PropertyValuePair{T}"/> of the entity's type).
		/// </summary>
		public List<object> MultiUserChanges { get; } = new List<object>();

		public EntityChange Clone()
		{
			var clone = new EntityChange(EntityState);
			foreach (var pair in OriginalValuesMap) clone.OriginalValuesMap[pair.Key] = pair.Value;
			return clone;
		}
	}

	/// <summary>An entry of a change map, typed by its entity.</summary>
	public class EntityChangePair<T>
	{
		public EntityChangePair(T entity, EntityChange entityChange)
		{
			Entity = entity;
			EntityChange = entityChange;
		}

		public T Entity { get; }

		public EntityChange EntityChange { get; }
	}

	/// <summary>Queries over change maps (entity → change).</summary>
	public static class ChangeMapUtility
	{
		/// <summary>A copy of the map whose changes can be changed without touching the map's own.</summary>
		public static Dictionary<object, EntityChange> Clone(IDictionary<object, EntityChange> map)
		{
			return map.ToDictionary(pair => pair.Key, pair => pair.Value.Clone());
		}

		/// <summary>
		/// Adds the live map's changes to a change map: an entity of the live map only is taken over; one in both
		/// keeps the change map's state and original values, gets the live map's further changed properties, and a
		/// deletion in the live map deletes it (an entity that was added and then deleted drops out).
		/// </summary>
		public static void MergeLiveMapToChangeMap(IDictionary<object, EntityChange> changeMap, IDictionary<object, EntityChange> liveMap)
		{
			foreach (var pair in liveMap)
			{
				if (!changeMap.TryGetValue(pair.Key, out var change))
				{
					changeMap[pair.Key] = pair.Value.Clone();
					continue;
				}
				if (pair.Value.EntityState == EntityState.Deleted)
				{
					if (change.EntityState == EntityState.Added) changeMap.Remove(pair.Key);
					else changeMap[pair.Key] = new EntityChange(EntityState.Deleted);
					continue;
				}
				foreach (var original in pair.Value.OriginalValuesMap)
					if (!change.OriginalValuesMap.ContainsKey(original.Key)) change.OriginalValuesMap[original.Key] = original.Value;
			}
		}

		/// <summary>The entries whose entity is a <typeparamref name="T"/>, in map order.</summary>
		public static IEnumerable<EntityChangePair<T>> OfKeyType<T>(this IDictionary<object, EntityChange> map)
		{
			return map.Where(pair => pair.Key is T).Select(pair => new EntityChangePair<T>((T)pair.Key, pair.Value));
		}

		/// <summary>As above, only the entries in <paramref name="entityState"/> (all of them for null).</summary>
		public static IEnumerable<EntityChangePair<T>> OfKeyType<T>(this IDictionary<object, EntityChange> map, EntityState? entityState)
		{
			return map.OfKeyType<T>().Where(pair => entityState == null || pair.EntityChange.EntityState == entityState.Value);
		}

		/// <summary>The entity's change in the map; null if it has none (or the entity is null).</summary>
		public static EntityChange GetEntityChange(this IDictionary<object, EntityChange> map, object entity)
		{
			return entity != null && map.TryGetValue(entity, out var change) ? change : null;
		}

		/// <summary>The entry of the entity with the id; null if the map holds none.</summary>
		public static EntityChangePair<object> GetEntityChange(this IDictionary<object, EntityChange> map, Guid id)
		{
			return map.Where(pair => pair.Key is GarvetroEntity entity && entity.Id == id).Select(pair => new EntityChangePair<object>(pair.Key, pair.Value)).FirstOrDefault();
		}

		/// <summary>The entity's state in the map; <see cref="EntityState.Detached"/> if the map holds no change of it.</summary>
		public static EntityState GetEntityState(this IDictionary<object, EntityChange> map, object entity)
		{
			return map.GetEntityChange(entity)?.EntityState ?? EntityState.Detached;
		}

		/// <summary>Removes the entries that match; returns how many.</summary>
		public static int RemoveAll(this IDictionary<object, EntityChange> map, Func<KeyValuePair<object, EntityChange>, bool> match)
		{
			var toRemove = map.Where(match).Select(pair => pair.Key).ToList();
			foreach (var key in toRemove) map.Remove(key);
			return toRemove.Count;
		}
	}

	/// <summary>A save into a project database on an open connection: what is written, and what the change set records.</summary>
	internal interface IDbProjectSaver
	{
		Dictionary<object, EntityChange> SaveMap { get; }

		Dictionary<object, EntityChange> ChangesetMap { get; }

		DbConnection Connection { get; }

		Project Project { get; }
	}
}
