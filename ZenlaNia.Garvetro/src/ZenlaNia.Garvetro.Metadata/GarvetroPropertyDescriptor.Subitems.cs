using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ZenlaNia.Garvetro.Metadata
{
	/// <summary>A property descriptor as the persistence code keeps it (the updated properties of a change-set row).</summary>
	public interface IGarvetroPropertyDescriptorInternal : IGarvetroPropertyDescriptor
	{
	}

	public abstract partial class GarvetroPropertyDescriptor<TEntity, TId> : IGarvetroPropertyDescriptorInternal
	{
		/// <summary>The ids of the entities in a list property, in list order.</summary>
		public IEnumerable<Guid> GetSubitemIds(TEntity entity)
		{
			return ((IEnumerable)GetValue(entity) ?? Enumerable.Empty<GarvetroEntity>()).Cast<GarvetroEntity>().Select(item => item.Id).ToList();
		}

		/// <summary>The id of the entity that a single-entity property points at; null if it points at none.</summary>
		public Guid? GetObjectId(TEntity entity)
		{
			return (GetValue(entity) as GarvetroEntity)?.Id;
		}
	}
}
