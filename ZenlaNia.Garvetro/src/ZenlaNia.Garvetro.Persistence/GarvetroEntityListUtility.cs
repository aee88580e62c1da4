using System;
using System.Collections.Generic;

namespace ZenlaNia.Garvetro.Persistence
{
	internal static class GarvetroEntityListUtility
	{
		/// <summary>The entity of the list with the id, or null (as <see cref="GarvetroEntityCollection{T}.FindId"/> for a project's collection).</summary>
		public static T FindId<T>(this List<T> entities, Guid id) where T : GarvetroEntity => entities.Find(entity => entity.Id == id);
	}
}
