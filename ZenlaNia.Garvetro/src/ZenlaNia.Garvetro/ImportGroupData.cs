using System;
using System.Collections.Generic;
using System.Linq;
using ZenlaNia.Garvetro.Metadata;

namespace ZenlaNia.Garvetro
{
	/// <summary>The stored values of a <see cref="ImportGroup"/>.</summary>
	[Serializable]
	internal sealed class ImportGroupData : EntityRowData<ImportGroup, ImportGroupData, ImportGroupPropertyDescriptor, ImportGroupPropertyId>
	{
		/// <summary>
		/// Has no setter in ImportGroupPropertyDescriptor, so it cannot be changed through the
		/// descriptor.
		/// </summary>
		public ImportGroupType ImportGroupType;
		public string Notes = string.Empty;
		public string Source = string.Empty;
		public string ReservedData = string.Empty;

		internal ImportGroupData(ImportGroup owner) : base(owner) { }
	}
}

namespace ZenlaNia.Garvetro.Metadata
{
	public enum ImportGroupPropertyId
	{
		CreatedOn,
		EntityLinks,
		ImportGroupType,
		Notes,
		References,
		Source
	}

	public sealed class ImportGroupPropertyDescriptor : GarvetroPropertyDescriptor<ImportGroup, ImportGroupPropertyId, ImportGroupPropertyDescriptor>
	{
		/// <summary>
		/// CreatedOn is read-only through the descriptor.
		/// </summary>
		public static readonly ImportGroupPropertyDescriptor CreatedOn = new ImportGroupPropertyDescriptor(ImportGroupPropertyId.CreatedOn, e => e.CreatedOn, null);
		/// <summary>
		/// The trailing true marks Notes as multi-line.
		/// </summary>
		public static readonly ImportGroupPropertyDescriptor Notes = new ImportGroupPropertyDescriptor(ImportGroupPropertyId.Notes, e => e.Notes, (e, v) => e.Notes = (string)v, true);
		public static readonly ImportGroupPropertyDescriptor Source = new ImportGroupPropertyDescriptor(ImportGroupPropertyId.Source, e => e.Source, (e, v) => e.Source = (string)v);
		/// <summary>
		/// ToList hands out a snapshot: later changes to the group's references do not show in it,
		/// and changing the list does not change the group.
		/// </summary>
		public static readonly ImportGroupPropertyDescriptor References = new ImportGroupPropertyDescriptor(ImportGroupPropertyId.References, e => e.References.ToList(), null);
		public static readonly ImportGroupPropertyDescriptor ImportGroupType = new ImportGroupPropertyDescriptor(ImportGroupPropertyId.ImportGroupType, e => e.ImportGroupType, null);
		/// <summary>
		/// A snapshot, as with References.
		/// </summary>
		public static readonly ImportGroupPropertyDescriptor EntityLinks = new ImportGroupPropertyDescriptor(ImportGroupPropertyId.EntityLinks, e => e.EntityLinks.ToList(), null);

		ImportGroupPropertyDescriptor(ImportGroupPropertyId id, Func<ImportGroup, object> getter, Action<ImportGroup, object> setter, bool multiLine = false) : base(id, getter, setter, multiLine) { }
	}
}
