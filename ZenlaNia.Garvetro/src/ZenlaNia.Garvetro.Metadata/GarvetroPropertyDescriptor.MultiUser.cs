using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenlaNia.Garvetro.Metadata
{
	/// <summary>What the multi-user sync asks of the descriptors: lookup by the name a diff gives, all of a type, the key's parts.</summary>
	public abstract partial class GarvetroPropertyDescriptor<TEntity, TId>
	{
		/// <summary>The descriptor of the property with the name; null if the entity type has none.</summary>
		public static GarvetroPropertyDescriptor<TEntity, TId> TryGetPropertyDescriptor(string propertyName)
		{
			GarvetroPropertyDescriptor.GetPropertyDescriptors(typeof(TEntity));
			return Find(propertyName);
		}

		/// <summary>The descriptors of all properties of the entity type.</summary>
		public static IEnumerable<GarvetroPropertyDescriptor<TEntity, TId>> GetPropertyDescriptors()
		{
			GarvetroPropertyDescriptor.GetPropertyDescriptors(typeof(TEntity));
			return AllDescriptors;
		}

		/// <summary>True for the properties that make up a keyed entity's key (two entities with equal keys are one).</summary>
		public bool IsPartOfKey { get; internal set; }
	}

	public abstract partial class GarvetroPropertyDescriptor<TEntity>
	{
		int? _realDbColumnIndex;
		bool _realDbColumnIndexKnown;

		/// <summary>
		/// The position of the property's column (named as the property, or its name with "ID" for an entity it points at) in the
		/// entity's table; null for a property without a column of its own (lists, derived values).
		/// </summary>
		public int? RealDbColumnIndex
		{
			get
			{
				if (_realDbColumnIndexKnown) return _realDbColumnIndex;
				if (Enum.TryParse(typeof(TEntity).Name, out TableDescriptorId tableId))
				{
					var fieldNames = TableDescriptor.GetTableDescriptors().Single(table => table.TableName == tableId).GetTableFieldDescriptors(true).Select(field => field.FieldName).ToList();
					var index = fieldNames.FindIndex(name => string.Equals(name, PropertyName, StringComparison.OrdinalIgnoreCase));
					if (index < 0) index = fieldNames.FindIndex(name => string.Equals(name, PropertyName + "ID", StringComparison.OrdinalIgnoreCase));
					_realDbColumnIndex = index < 0 ? (int?)null : index;
				}
				_realDbColumnIndexKnown = true;
				return _realDbColumnIndex;
			}
		}
	}
}
