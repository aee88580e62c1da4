using System;
using System.Collections.Generic;
using System.Linq;
using ZenlaNia.Garvetro.Metadata;

namespace ZenlaNia.Garvetro
{
	/// <summary>The stored values of a <see cref="EntityLink"/>.</summary>
	[Serializable]
	internal sealed class EntityLinkData : EntityRowData<EntityLink, EntityLinkData, EntityLinkPropertyDescriptor, EntityLinkPropertyId>
	{
		/// <summary>
		/// Every string field starts as the empty string, never null, so reading a new link gives
		/// "" until a value is set.
		/// </summary>
		public string Indication = string.Empty;
		public string Notes = string.Empty;
		/// <summary>
		/// Held as the enum here; the table keeps it as a short through
		/// EntityLinkTableFieldDescriptor.RelationType below.
		/// </summary>
		public EntityLinkRelationType RelationType;
		public string SourceData = string.Empty;
		public string TargetData = string.Empty;
		public string ReservedData = string.Empty;

		internal EntityLinkData(EntityLink owner) : base(owner) { }
	}
}

namespace ZenlaNia.Garvetro.Metadata
{
	public enum EntityLinkPropertyId
	{
		EntityLinks,
		Id,
		Indication,
		Notes,
		PassiveEntity,
		RelationType,
		Source,
		SourceData,
		Target,
		TargetData
	}

	public sealed class EntityLinkPropertyDescriptor : GarvetroPropertyDescriptor<EntityLink, EntityLinkPropertyId, EntityLinkPropertyDescriptor>
	{
		/// <summary>
		/// A null setter makes the id read-only through this descriptor.
		/// </summary>
		public static readonly EntityLinkPropertyDescriptor Id = new EntityLinkPropertyDescriptor(EntityLinkPropertyId.Id, e => e.Id, null);
		public static readonly EntityLinkPropertyDescriptor Indication = new EntityLinkPropertyDescriptor(EntityLinkPropertyId.Indication, e => e.Indication, (e, v) => e.Indication = (string)v);
		public static readonly EntityLinkPropertyDescriptor Notes = new EntityLinkPropertyDescriptor(EntityLinkPropertyId.Notes, e => e.Notes, (e, v) => e.Notes = (string)v, true);
		public static readonly EntityLinkPropertyDescriptor RelationType = new EntityLinkPropertyDescriptor(EntityLinkPropertyId.RelationType, e => e.RelationType, (e, v) => e.RelationType = (EntityLinkRelationType)v);
		public static readonly EntityLinkPropertyDescriptor Source = new EntityLinkPropertyDescriptor(EntityLinkPropertyId.Source, e => e.Source, (e, v) => e.Source = (IGarvetroEntity)v);
		public static readonly EntityLinkPropertyDescriptor SourceData = new EntityLinkPropertyDescriptor(EntityLinkPropertyId.SourceData, e => e.SourceData, (e, v) => e.SourceData = (string)v);
		public static readonly EntityLinkPropertyDescriptor Target = new EntityLinkPropertyDescriptor(EntityLinkPropertyId.Target, e => e.Target, (e, v) => e.Target = (IGarvetroEntity)v);
		public static readonly EntityLinkPropertyDescriptor TargetData = new EntityLinkPropertyDescriptor(EntityLinkPropertyId.TargetData, e => e.TargetData, (e, v) => e.TargetData = (string)v);
		/// <summary>
		/// PassiveEntity reads the same value as Target and cannot be set through it.
		/// </summary>
		public static readonly EntityLinkPropertyDescriptor PassiveEntity = new EntityLinkPropertyDescriptor(EntityLinkPropertyId.PassiveEntity, e => e.Target, null);
		/// <summary>
		/// EntityLinks always reads null and has no setter.
		/// </summary>
		public static readonly EntityLinkPropertyDescriptor EntityLinks = new EntityLinkPropertyDescriptor(EntityLinkPropertyId.EntityLinks, e => null, null);

		// The relation type is stored as its number: it goes past the setter, which refuses undefined values.
		static EntityLinkPropertyDescriptor()
		{
			// Static field initializers run before this body, so RelationType is already assigned
			// when it is linked to its table field.
			RelationType.CorrespondingTableFieldDescriptor = EntityLinkTableFieldDescriptor.RelationType;
		}

		EntityLinkPropertyDescriptor(EntityLinkPropertyId id, Func<EntityLink, object> getter, Action<EntityLink, object> setter, bool multiLine = false) : base(id, getter, setter, multiLine) { }
	}

	/// <summary>The columns of the EntityLink table whose stored form differs from the property's value.</summary>
	public sealed class EntityLinkTableFieldDescriptor : EntityTableFieldDescriptor<EntityLink>
	{
		/// <summary>
		/// Written as a boxed short and read back from a short; a null in the column becomes
		/// relation type 0.
		/// </summary>
		public static readonly EntityLinkTableFieldDescriptor RelationType = new EntityLinkTableFieldDescriptor("RelationType", e => (short?)(short)e._valueData.RelationType, (e, v) => e._valueData.RelationType = (EntityLinkRelationType)(v == null ? (short)0 : (short)v));

		EntityLinkTableFieldDescriptor(string fieldName, Func<EntityLink, object> getStored, Action<EntityLink, object> setStored) : base(TableDescriptor.EntityLink, fieldName, getStored, setStored) { }
	}
}
