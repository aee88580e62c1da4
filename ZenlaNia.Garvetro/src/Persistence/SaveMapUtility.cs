/*
 * Extension methods over a Breeze save map, a dictionary from an entity's runtime type to the
 * EntityInfo entries tracked for it. Add, GetEntityInfo and GetOrCreate find entries by reference
 * equality on the entity object, and Add keeps at most one entry per entity. The query helpers
 * return lazy sequences and treat a null or empty map as having nothing tracked.
 */
using Breeze.ContextProvider;
using ZenlaNia.Garvetro.Metadata;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenlaNia.Garvetro.Persistence
{
	internal static class SaveMapUtility
	{
		public static void Add(this Dictionary<Type, List<EntityInfo>> saveMap, EntityInfo entityInfo)
		{
			List<EntityInfo> entities;
			// Entries are keyed by the exact runtime type, so a subclass instance lands in its own
			// list, not its base type's list.
			Type entityType = entityInfo.Entity.GetType();
			if (!saveMap.TryGetValue(entityType, out entities))
			{
				entities = new List<EntityInfo>();
				saveMap[entityType] = entities;
			}
			else
			{
				// Duplicates are found by reference identity, so an equal but distinct object is
				// still accepted.
				var exists = entities.Where(item => item.Entity == entityInfo.Entity).FirstOrDefault();
				if (exists != null) throw new InvalidOperationException("An EntityInfo for this entity already exists");
			}
			entities.Add(entityInfo);
		}

		public static void AddRange(this Dictionary<Type, List<EntityInfo>> saveMap, IEnumerable<EntityInfo> entityInfos)
		{
			// If an entity is already tracked, Add throws, and the entries added before it stay in
			// the map.
			entityInfos.ForEach(entityInfo => saveMap.Add(entityInfo));
		}

		public static EntityInfo GetEntityInfo(this Dictionary<Type, List<EntityInfo>> saveMap, object entity)
		{
			List<EntityInfo> entityInfos;
			Type type = entity.GetType();
			if (!saveMap.TryGetValue(type, out entityInfos)) return null;
			var entityInfo = entityInfos.Where(item => item.Entity == entity).FirstOrDefault();
			return entityInfo;
		}

		/// <summary>
		/// An existing entry is returned whatever its state; initialState applies only when a new
		/// entry is created.
		/// </summary>
		public static EntityInfo GetOrCreate(this Dictionary<Type, List<EntityInfo>> saveMap, GarvetroEntity entity, ContextProvider contextProvider, EntityState initialState = EntityState.Added)
		{
			var entityInfo = saveMap.GetEntityInfo(entity);
			if (entityInfo != null) return entityInfo;
			entityInfo = contextProvider.CreateEntityInfo(entity, initialState);
			saveMap.Add(entityInfo);
			return entityInfo;
		}

		public static IEnumerable<Reference> GetReferencesWithQuotationIndexChange(this Dictionary<Type, List<EntityInfo>> saveMap)
		{
			if (saveMap == null || !saveMap.Any()) return Enumerable.Empty<Reference>();
			List<EntityInfo> knowledgeItemEntityInfos;
			if (!saveMap.TryGetValue(typeof(KnowledgeItem), out knowledgeItemEntityInfos))
				return Enumerable.Empty<Reference>();
			// The query is lazy, so it reads the map only when enumerated. It keeps the Reference
			// of each KnowledgeItem that was added, deleted, or modified with a dirty
			// QuotationIndex, and yields each Reference once.
			var refs = knowledgeItemEntityInfos.
									   Select(entityInfo => new { entityInfo = entityInfo, knowledgeItem = entityInfo.Entity as KnowledgeItem }).
									   Where(item => item.knowledgeItem.Reference != null && ((item.entityInfo.EntityState == EntityState.Added || item.entityInfo.EntityState == EntityState.Deleted) || ((item.entityInfo.EntityState == EntityState.Modified) && item.entityInfo.IsDirty(KnowledgeItemPropertyId.QuotationIndex)))).
									   Select(item => item.knowledgeItem.Reference).
									   Distinct();

			List<EntityInfo> referenceEntityInfos;
			if (!saveMap.TryGetValue(typeof(Reference), out referenceEntityInfos))
			{
				return refs;
			}
			// Removes references that are tracked themselves in any state other than Modified,
			// such as Added or Deleted.
			var referenceEndtityInfos = referenceEntityInfos.Where(item => item.EntityState != EntityState.Modified).Select(item => (Reference)item.Entity);
			refs = refs.Except(referenceEndtityInfos);
			return refs;
		}

		public static IEnumerable<T> GetTrackedAs<T>(this Dictionary<Type, List<EntityInfo>> saveMap, EntityState entityState)
		{
			if (saveMap == null || !saveMap.Any()) return Enumerable.Empty<T>();
			List<EntityInfo> entityInfos;
			if (!saveMap.TryGetValue(typeof(T), out entityInfos)) return Enumerable.Empty<T>();
			// Looks up only typeof(T), so entities stored under a subclass type are not returned.
			return entityInfos.Where(entityInfo => entityInfo.EntityState == entityState).Select(entityInfo => (T)entityInfo.Entity);
		}

		public static bool IsCategoryHierarchyDirty(this Dictionary<Type, List<EntityInfo>> saveMap)
		{
			if (saveMap == null || !saveMap.Any()) return false;
			List<EntityInfo> entityInfos;
			if (!saveMap.TryGetValue(typeof(Category), out entityInfos)) return false;
			// True when any Category is added or deleted, or is modified with Parent or Index in
			// its original values.
			return entityInfos.Where(entityInfo =>
				entityInfo.EntityState == EntityState.Added || entityInfo.EntityState == EntityState.Deleted ||
				(entityInfo.EntityState == EntityState.Modified && (entityInfo.OriginalValuesMap.ContainsKey(CategoryPropertyId.Parent.ToString()) || entityInfo.OriginalValuesMap.ContainsKey(CategoryPropertyId.Index.ToString())))
			).Any();
		}

		public static void Remove(this Dictionary<Type, List<EntityInfo>> saveMap, IEnumerable<GarvetroEntity> entities)
		{
			if (saveMap == null || !saveMap.Any()) return;
			if (entities == null || !entities.Any()) return;
			// Only the list for the first entity's runtime type is searched, so entities of other
			// types in the same call are left in place.
			Type type = entities.First().GetType();
			List<EntityInfo> entityInfos;
			if (!saveMap.TryGetValue(type, out entityInfos)) return;

			entityInfos.RemoveAll(item => entities.Contains(item.Entity));
		}

		public static void RemoveFromTracked(this Dictionary<Type, List<EntityInfo>> saveMap, GarvetroEntity entity)
		{
			Remove(saveMap, new GarvetroEntity[] { entity });
		}
	}
}
