using System.Linq;

namespace ZenlaNia.Garvetro.Metadata
{
	public enum SeriesTitlePropertyId
	{
		Name,
		Notes,
		Editors,
		EntityLinks,
		Id
	}

	public sealed class SeriesTitlePropertyDescriptor : GarvetroPropertyDescriptor<SeriesTitle, SeriesTitlePropertyId, SeriesTitlePropertyDescriptor>
	{
		public static readonly SeriesTitlePropertyDescriptor Name = new SeriesTitlePropertyDescriptor(SeriesTitlePropertyId.Name, e => e.Name, (e, v) => e.Name = (string)v);
		/// <summary>
		/// Only Notes is multi-line.
		/// </summary>
		public static readonly SeriesTitlePropertyDescriptor Notes = new SeriesTitlePropertyDescriptor(SeriesTitlePropertyId.Notes, e => e.Notes, (e, v) => e.Notes = (string)v, true);
		/// <summary>
		/// ToList hands out a snapshot, so later changes to the series title's editors do not show
		/// in a value already read. With no setter, the list is not assigned through the
		/// descriptor.
		/// </summary>
		public static readonly SeriesTitlePropertyDescriptor Editors = new SeriesTitlePropertyDescriptor(SeriesTitlePropertyId.Editors, e => e.Editors.ToList(), null);
		public static readonly SeriesTitlePropertyDescriptor EntityLinks = new SeriesTitlePropertyDescriptor(SeriesTitlePropertyId.EntityLinks, e => EntityLinksOf(e), null);

		public static readonly SeriesTitlePropertyDescriptor Id = new SeriesTitlePropertyDescriptor(SeriesTitlePropertyId.Id, e => e.Id, null);

		SeriesTitlePropertyDescriptor(SeriesTitlePropertyId id, System.Func<SeriesTitle, object> getter, System.Action<SeriesTitle, object> setter, bool multiLine = false) : base(id, getter, setter, multiLine) { }
	}
}
