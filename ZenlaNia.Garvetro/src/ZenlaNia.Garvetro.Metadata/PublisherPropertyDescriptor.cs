namespace ZenlaNia.Garvetro.Metadata
{
	public enum PublisherPropertyId
	{
		Name,
		Notes,
		EntityLinks,
		Id
	}

	public sealed class PublisherPropertyDescriptor : GarvetroPropertyDescriptor<Publisher, PublisherPropertyId, PublisherPropertyDescriptor>
	{
		public static readonly PublisherPropertyDescriptor Name = new PublisherPropertyDescriptor(PublisherPropertyId.Name, e => e.Name, (e, v) => e.Name = (string)v);
		/// <summary>
		/// true is the multi-line flag, set only for Notes.
		/// </summary>
		public static readonly PublisherPropertyDescriptor Notes = new PublisherPropertyDescriptor(PublisherPropertyId.Notes, e => e.Notes, (e, v) => e.Notes = (string)v, true);

		/// <summary>
		/// No setter: EntityLinks and Id can be read but not set through these descriptors.
		/// </summary>
		public static readonly PublisherPropertyDescriptor EntityLinks = new PublisherPropertyDescriptor(PublisherPropertyId.EntityLinks, e => EntityLinksOf(e), null);

		public static readonly PublisherPropertyDescriptor Id = new PublisherPropertyDescriptor(PublisherPropertyId.Id, e => e.Id, null);

		/// <summary>
		/// Private; the static fields are the only instances.
		/// </summary>
		PublisherPropertyDescriptor(PublisherPropertyId id, System.Func<Publisher, object> getter, System.Action<Publisher, object> setter, bool multiLine = false) : base(id, getter, setter, multiLine) { }
	}
}
