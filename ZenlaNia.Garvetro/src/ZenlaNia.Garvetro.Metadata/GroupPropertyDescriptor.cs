namespace ZenlaNia.Garvetro.Metadata
{
	public enum GroupPropertyId
	{
		Name,
		Notes,
		DisplayType,
		EntityLinks,
		Id
	}

	public sealed class GroupPropertyDescriptor : GarvetroPropertyDescriptor<Group, GroupPropertyId, GroupPropertyDescriptor>
	{
		public static readonly GroupPropertyDescriptor Name = new GroupPropertyDescriptor(GroupPropertyId.Name, e => e.Name, (e, v) => e.Name = (string)v);
		public static readonly GroupPropertyDescriptor Notes = new GroupPropertyDescriptor(GroupPropertyId.Notes, e => e.Notes, (e, v) => e.Notes = (string)v, true);
		/// <summary>
		/// The value must be a boxed GroupDisplayType (or its underlying type); null throws.
		/// </summary>
		public static readonly GroupPropertyDescriptor DisplayType = new GroupPropertyDescriptor(GroupPropertyId.DisplayType, e => e.DisplayType, (e, v) => e.DisplayType = (GroupDisplayType)v);
		public static readonly GroupPropertyDescriptor EntityLinks = new GroupPropertyDescriptor(GroupPropertyId.EntityLinks, e => EntityLinksOf(e), null);

		public static readonly GroupPropertyDescriptor Id = new GroupPropertyDescriptor(GroupPropertyId.Id, e => e.Id, null);

		/// <summary>
		/// The constructor is private, so the static fields above are the only group descriptors.
		/// </summary>
		GroupPropertyDescriptor(GroupPropertyId id, System.Func<Group, object> getter, System.Action<Group, object> setter, bool multiLine = false) : base(id, getter, setter, multiLine) { }
	}
}
