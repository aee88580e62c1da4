using System;
using System.Collections.Generic;

namespace ZenlaNia.Garvetro.Persistence
{
	/// <summary>Where an entity's change was found: the change map of the next save, or the live map of changes still to send.</summary>
	public enum EntityChangeSource
	{
		/// <summary>Neither map held a change: a new one was made (and put into the change map).</summary>
		None,
		ChangeMap,
		LiveMap
	}

	/// <summary>Marks properties of an entity change as changed.</summary>
	public static class EntityChangeUtility
	{
		public static void SetDirty(EntityChange entityChange, Enum property, object originalValue = null)
		{
			entityChange.SetDirty(property, originalValue);
		}

		public static void SetDirty<TProperty>(EntityChange entityChange, IEnumerable<TProperty> properties) where TProperty : Enum
		{
			entityChange.SetDirty(properties);
		}
	}
}
