// Stand-in for Breeze.ContextProvider.EntityInfo and ContextProvider.CreateEntityInfo (Breeze server
// library, not served by NuGet here): an entity with its save state and the original values of its
// changed properties.
using System.Collections.Generic;

namespace Breeze.ContextProvider
{
	/// <summary>One entity of a save: the entity, its state and the original values of the properties that changed.</summary>
	public class EntityInfo
	{
		protected internal EntityInfo()
		{
		}

		public object Entity { get; internal set; }

		public EntityState EntityState { get; set; }

		/// <summary>Property name → value before the change; null while no property is recorded.</summary>
		public Dictionary<string, object> OriginalValuesMap { get; set; }
	}

	/// <summary>The side of Breeze that builds the save's entity infos.</summary>
	public abstract class ContextProvider
	{
		/// <summary>A new entity info for <paramref name="entity"/> in <paramref name="entityState"/>.</summary>
		public EntityInfo CreateEntityInfo(object entity, EntityState entityState = EntityState.Added)
		{
			return new EntityInfo { Entity = entity, EntityState = entityState };
		}
	}
}
