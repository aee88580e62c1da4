namespace ZenlaNia.Garvetro.Metadata
{
	public enum PeriodicalPropertyId
	{
		Name,
		Issn,
		StandardAbbreviation,
		UserAbbreviation1,
		UserAbbreviation2,
		Notes,
		EntityLinks,
		Id
	}

	public sealed class PeriodicalPropertyDescriptor : GarvetroPropertyDescriptor<Periodical, PeriodicalPropertyId, PeriodicalPropertyDescriptor>
	{
		public static readonly PeriodicalPropertyDescriptor Name = new PeriodicalPropertyDescriptor(PeriodicalPropertyId.Name, e => e.Name, (e, v) => e.Name = (string)v);
		/// <summary>
		/// The ISSN is stored as given; this setter neither checks nor normalizes it.
		/// </summary>
		public static readonly PeriodicalPropertyDescriptor Issn = new PeriodicalPropertyDescriptor(PeriodicalPropertyId.Issn, e => e.Issn, (e, v) => e.Issn = (string)v);
		public static readonly PeriodicalPropertyDescriptor StandardAbbreviation = new PeriodicalPropertyDescriptor(PeriodicalPropertyId.StandardAbbreviation, e => e.StandardAbbreviation, (e, v) => e.StandardAbbreviation = (string)v);
		public static readonly PeriodicalPropertyDescriptor UserAbbreviation1 = new PeriodicalPropertyDescriptor(PeriodicalPropertyId.UserAbbreviation1, e => e.UserAbbreviation1, (e, v) => e.UserAbbreviation1 = (string)v);
		public static readonly PeriodicalPropertyDescriptor UserAbbreviation2 = new PeriodicalPropertyDescriptor(PeriodicalPropertyId.UserAbbreviation2, e => e.UserAbbreviation2, (e, v) => e.UserAbbreviation2 = (string)v);
		public static readonly PeriodicalPropertyDescriptor Notes = new PeriodicalPropertyDescriptor(PeriodicalPropertyId.Notes, e => e.Notes, (e, v) => e.Notes = (string)v, true);

		/// <summary>
		/// EntityLinks and Id are given no setter.
		/// </summary>
		public static readonly PeriodicalPropertyDescriptor EntityLinks = new PeriodicalPropertyDescriptor(PeriodicalPropertyId.EntityLinks, e => EntityLinksOf(e), null);

		public static readonly PeriodicalPropertyDescriptor Id = new PeriodicalPropertyDescriptor(PeriodicalPropertyId.Id, e => e.Id, null);

		/// <summary>
		/// The constructor is private, so the static fields above are the only periodical
		/// descriptors.
		/// </summary>
		PeriodicalPropertyDescriptor(PeriodicalPropertyId id, System.Func<Periodical, object> getter, System.Action<Periodical, object> setter, bool multiLine = false) : base(id, getter, setter, multiLine) { }
	}
}
