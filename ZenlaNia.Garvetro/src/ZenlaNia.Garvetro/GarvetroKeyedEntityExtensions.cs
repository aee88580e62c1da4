using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenlaNia.Garvetro
{
	public static class GarvetroKeyedEntityExtensions
	{
		/// <summary>The first entity of the list with the given key (ignoring case); null if none.</summary>
		public static T FindKey<T>(this IEnumerable<T> entities, string key) where T : GarvetroKeyedEntity
		{
			if (key == null) return null;
			return entities.FirstOrDefault(entity => entity != null && string.Equals(entity.Key, key, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>The ids of the entities, in their order.</summary>
		public static IEnumerable<Guid> GetIds<T>(this IEnumerable<T> entities) where T : GarvetroEntity
		{
			return entities.Select(entity => entity.Id);
		}
	}
}
