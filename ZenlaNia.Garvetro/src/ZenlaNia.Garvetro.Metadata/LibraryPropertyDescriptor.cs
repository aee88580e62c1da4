namespace ZenlaNia.Garvetro.Metadata
{
	public enum LibraryPropertyId
	{
		Name,
		Abbreviation,
		Notes,
		EntityLinks,
		Id
	}

	public sealed class LibraryPropertyDescriptor : GarvetroPropertyDescriptor<Library, LibraryPropertyId, LibraryPropertyDescriptor>
	{
		public static readonly LibraryPropertyDescriptor Name = new LibraryPropertyDescriptor(LibraryPropertyId.Name, e => e.Name, (e, v) => e.Name = (string)v);
		/// <summary>
		/// Name, Abbreviation and Notes take strings; null is accepted, another type throws
		/// InvalidCastException.
		/// </summary>
		public static readonly LibraryPropertyDescriptor Abbreviation = new LibraryPropertyDescriptor(LibraryPropertyId.Abbreviation, e => e.Abbreviation, (e, v) => e.Abbreviation = (string)v);
		public static readonly LibraryPropertyDescriptor Notes = new LibraryPropertyDescriptor(LibraryPropertyId.Notes, e => e.Notes, (e, v) => e.Notes = (string)v, true);

		/// <summary>
		/// EntityLinks and Id are given no setter.
		/// </summary>
		public static readonly LibraryPropertyDescriptor EntityLinks = new LibraryPropertyDescriptor(LibraryPropertyId.EntityLinks, e => EntityLinksOf(e), null);

		public static readonly LibraryPropertyDescriptor Id = new LibraryPropertyDescriptor(LibraryPropertyId.Id, e => e.Id, null);

		/// <summary>
		/// The constructor is private, so the static fields above are the only library descriptors.
		/// </summary>
		LibraryPropertyDescriptor(LibraryPropertyId id, System.Func<Library, object> getter, System.Action<Library, object> setter, bool multiLine = false) : base(id, getter, setter, multiLine) { }
	}
}
