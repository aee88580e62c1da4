namespace ZenlaNia.Garvetro.Metadata
{
	public enum AnnotationPropertyId
	{
		Notes,
		Visible,
		Location,
		EntityLinks,
		Id
	}

	public sealed class AnnotationPropertyDescriptor : GarvetroPropertyDescriptor<Annotation, AnnotationPropertyId, AnnotationPropertyDescriptor>
	{
		/// <summary>
		/// A null note is accepted; a value that is not a string throws InvalidCastException.
		/// </summary>
		public static readonly AnnotationPropertyDescriptor Notes = new AnnotationPropertyDescriptor(AnnotationPropertyId.Notes, e => e.Notes, (e, v) => e.Notes = (string)v, true);
		/// <summary>
		/// Unboxing needs a boxed bool: null or another type throws.
		/// </summary>
		public static readonly AnnotationPropertyDescriptor Visible = new AnnotationPropertyDescriptor(AnnotationPropertyId.Visible, e => e.Visible, (e, v) => e.Visible = (bool)v);
		public static readonly AnnotationPropertyDescriptor Location = new AnnotationPropertyDescriptor(AnnotationPropertyId.Location, e => e.Location, null);
		public static readonly AnnotationPropertyDescriptor EntityLinks = new AnnotationPropertyDescriptor(AnnotationPropertyId.EntityLinks, e => EntityLinksOf(e), null);

		public static readonly AnnotationPropertyDescriptor Id = new AnnotationPropertyDescriptor(AnnotationPropertyId.Id, e => e.Id, null);

		/// <summary>
		/// The constructor is private, so the static fields above are the only descriptors of an
		/// annotation.
		/// </summary>
		AnnotationPropertyDescriptor(AnnotationPropertyId id, System.Func<Annotation, object> getter, System.Action<Annotation, object> setter, bool multiLine = false) : base(id, getter, setter, multiLine) { }
	}
}
