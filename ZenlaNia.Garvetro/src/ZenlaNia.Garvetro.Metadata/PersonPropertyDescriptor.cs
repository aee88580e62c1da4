namespace ZenlaNia.Garvetro.Metadata
{
	public enum PersonPropertyId
	{
		LastName,
		FirstName,
		MiddleName,
		Prefix,
		Suffix,
		Abbreviation,
		Notes,
		EntityLinks,
		Title,
		Id
	}

	/// <summary>
	/// Descriptors for Person's properties. A null setter marks a property that is only read
	/// through its descriptor: EntityLinks and Id here.
	/// </summary>
	public sealed class PersonPropertyDescriptor : GarvetroPropertyDescriptor<Person, PersonPropertyId, PersonPropertyDescriptor>
	{
		public static readonly PersonPropertyDescriptor LastName = new PersonPropertyDescriptor(PersonPropertyId.LastName, e => e.LastName, (e, v) => e.LastName = (string)v);
		public static readonly PersonPropertyDescriptor FirstName = new PersonPropertyDescriptor(PersonPropertyId.FirstName, e => e.FirstName, (e, v) => e.FirstName = (string)v);
		public static readonly PersonPropertyDescriptor MiddleName = new PersonPropertyDescriptor(PersonPropertyId.MiddleName, e => e.MiddleName, (e, v) => e.MiddleName = (string)v);
		public static readonly PersonPropertyDescriptor Prefix = new PersonPropertyDescriptor(PersonPropertyId.Prefix, e => e.Prefix, (e, v) => e.Prefix = (string)v);
		public static readonly PersonPropertyDescriptor Suffix = new PersonPropertyDescriptor(PersonPropertyId.Suffix, e => e.Suffix, (e, v) => e.Suffix = (string)v);
		public static readonly PersonPropertyDescriptor Abbreviation = new PersonPropertyDescriptor(PersonPropertyId.Abbreviation, e => e.Abbreviation, (e, v) => e.Abbreviation = (string)v);
		/// <summary>
		/// The trailing true is the multi-line flag; Notes is the only Person descriptor given it.
		/// </summary>
		public static readonly PersonPropertyDescriptor Notes = new PersonPropertyDescriptor(PersonPropertyId.Notes, e => e.Notes, (e, v) => e.Notes = (string)v, true);

		public static readonly PersonPropertyDescriptor EntityLinks = new PersonPropertyDescriptor(PersonPropertyId.EntityLinks, e => EntityLinksOf(e), null);

		public static readonly PersonPropertyDescriptor Id = new PersonPropertyDescriptor(PersonPropertyId.Id, e => e.Id, null);

		/// <summary>
		/// Private, so the static fields above are the only instances.
		/// </summary>
		PersonPropertyDescriptor(PersonPropertyId id, System.Func<Person, object> getter, System.Action<Person, object> setter, bool multiLine = false) : base(id, getter, setter, multiLine) { }
	}
}
