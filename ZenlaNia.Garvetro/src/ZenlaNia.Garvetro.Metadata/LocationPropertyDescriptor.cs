using System.Linq;

namespace ZenlaNia.Garvetro.Metadata
{
	public enum LocationPropertyId
	{
		CallNumber,
		Notes,
		LocationType,
		Address,
		Library,
		Reference,
		Annotations,
		EntityLinks,
		MirrorsReferenceOnlineAddress,
		Id,
		PreviewBehaviour
	}

	public sealed class LocationPropertyDescriptor : GarvetroPropertyDescriptor<Location, LocationPropertyId, LocationPropertyDescriptor>
	{
		public static readonly LocationPropertyDescriptor CallNumber = new LocationPropertyDescriptor(LocationPropertyId.CallNumber, e => e.CallNumber, (e, v) => e.CallNumber = (string)v);
		public static readonly LocationPropertyDescriptor Notes = new LocationPropertyDescriptor(LocationPropertyId.Notes, e => e.Notes, (e, v) => e.Notes = (string)v, true);
		/// <summary>
		/// The enum casts unbox: null or a boxed value of another type throws.
		/// </summary>
		public static readonly LocationPropertyDescriptor LocationType = new LocationPropertyDescriptor(LocationPropertyId.LocationType, e => e.LocationType, (e, v) => e.LocationType = (LocationType)v);
		/// <summary>
		/// A LinkedResource is taken as it is and a string is converted; any other type reaches the
		/// conversion as null.
		/// </summary>
		public static readonly LocationPropertyDescriptor Address = new LocationPropertyDescriptor(LocationPropertyId.Address, e => e.Address, (e, v) => e.Address = v as LinkedResource ?? (LinkedResource)(v as string));
		/// <summary>
		/// A null library is accepted; a value of another type throws InvalidCastException.
		/// </summary>
		public static readonly LocationPropertyDescriptor Library = new LocationPropertyDescriptor(LocationPropertyId.Library, e => e.Library, (e, v) => e.Library = (Library)v);
		public static readonly LocationPropertyDescriptor Reference = new LocationPropertyDescriptor(LocationPropertyId.Reference, e => e.Reference, null);
		/// <summary>
		/// ToList hands out a copy; annotations added later do not show in a value already read.
		/// </summary>
		public static readonly LocationPropertyDescriptor Annotations = new LocationPropertyDescriptor(LocationPropertyId.Annotations, e => e.Annotations.ToList(), null);
		public static readonly LocationPropertyDescriptor EntityLinks = new LocationPropertyDescriptor(LocationPropertyId.EntityLinks, e => EntityLinksOf(e), null);

		public static readonly LocationPropertyDescriptor PreviewBehaviour = new LocationPropertyDescriptor(LocationPropertyId.PreviewBehaviour, e => e.PreviewBehaviour, (e, v) => e.PreviewBehaviour = (ZenlaNia.Garvetro.PreviewBehaviour)v);

		public static readonly LocationPropertyDescriptor Id = new LocationPropertyDescriptor(LocationPropertyId.Id, e => e.Id, null);

		/// <summary>
		/// The constructor is private, so the static fields above are the only location
		/// descriptors.
		/// </summary>
		LocationPropertyDescriptor(LocationPropertyId id, System.Func<Location, object> getter, System.Action<Location, object> setter, bool multiLine = false) : base(id, getter, setter, multiLine) { }
	}
}
