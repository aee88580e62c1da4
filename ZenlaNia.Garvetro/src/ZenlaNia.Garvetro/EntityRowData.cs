using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using ZenlaNia.Garvetro.Metadata;

namespace ZenlaNia.Garvetro
{
	/// <summary>
	/// The stored values of an entity (<see cref="EntityLinkData"/>, <see cref="TaskItemData"/>, <see cref="ImportGroupData"/>): its
	/// public fields, copied together for a new owner and compared where the property of the same name can be set.
	/// </summary>
	[Serializable]
	internal abstract class EntityRowData<TOwner, TData, TDescriptor, TId>
		where TOwner : class
		where TData : EntityRowData<TOwner, TData, TDescriptor, TId>
		where TDescriptor : GarvetroPropertyDescriptor<TOwner, TId>
		where TId : struct, Enum
	{
		/// <summary>The fields that <see cref="GetChanges"/> compares, in the order they are declared, with their properties.</summary>
		static readonly (FieldInfo Field, TDescriptor Property)[] ComparedFields = GetComparedFields();

		protected EntityRowData(TOwner owner)
		{
			Owner = owner;
		}

		[field: NonSerialized]
		internal TOwner Owner { get; private set; }

		/// <summary>A copy of the values for <paramref name="owner"/>.</summary>
		internal TData Clone(TOwner owner)
		{
			var clone = (EntityRowData<TOwner, TData, TDescriptor, TId>)MemberwiseClone();
			clone.Owner = owner;
			return (TData)clone;
		}

		/// <summary>The properties whose values differ in <paramref name="other"/>.</summary>
		internal IEnumerable<TDescriptor> GetChanges(TData other)
		{
			return ComparedFields.Where(compared => !Equals(compared.Field.GetValue(this), compared.Field.GetValue(other))).Select(compared => compared.Property);
		}

		static (FieldInfo Field, TDescriptor Property)[] GetComparedFields()
		{
			RuntimeHelpers.RunClassConstructor(typeof(TDescriptor).TypeHandle);
			return typeof(TData).GetFields(BindingFlags.Public | BindingFlags.Instance).OrderBy(field => field.MetadataToken)
				.Select(field => (Field: field, Property: (TDescriptor)GarvetroPropertyDescriptor<TOwner, TId>.Get(field.Name)))
				.Where(compared => compared.Property != null && compared.Property.CanSetValue).ToArray();
		}
	}
}
