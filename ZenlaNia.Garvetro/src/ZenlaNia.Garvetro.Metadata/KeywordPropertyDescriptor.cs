using System.Linq;

namespace ZenlaNia.Garvetro.Metadata
{
	public enum KeywordPropertyId
	{
		Name,
		Notes,
		EntityLinks,
		KnowledgeItems,
		Id
	}

	public sealed class KeywordPropertyDescriptor : GarvetroPropertyDescriptor<Keyword, KeywordPropertyId, KeywordPropertyDescriptor>
	{
		/// <summary>
		/// Name is the only keyword descriptor flagged IsPartOfKey.
		/// </summary>
		public static readonly KeywordPropertyDescriptor Name = new KeywordPropertyDescriptor(KeywordPropertyId.Name, e => e.Name, (e, v) => e.Name = (string)v) { IsPartOfKey = true };
		public static readonly KeywordPropertyDescriptor Notes = new KeywordPropertyDescriptor(KeywordPropertyId.Notes, e => e.Notes, (e, v) => e.Notes = (string)v, true);

		/// <summary>
		/// ToList hands out a copy; later changes to the keyword's knowledge items do not show in
		/// it.
		/// </summary>
		public static readonly KeywordPropertyDescriptor KnowledgeItems = new KeywordPropertyDescriptor(KeywordPropertyId.KnowledgeItems, e => e.KnowledgeItems.ToList(), null);
		public static readonly KeywordPropertyDescriptor EntityLinks = new KeywordPropertyDescriptor(KeywordPropertyId.EntityLinks, e => EntityLinksOf(e), null);

		public static readonly KeywordPropertyDescriptor Id = new KeywordPropertyDescriptor(KeywordPropertyId.Id, e => e.Id, null);

		/// <summary>
		/// The constructor is private, so the static fields above are the only keyword descriptors.
		/// </summary>
		KeywordPropertyDescriptor(KeywordPropertyId id, System.Func<Keyword, object> getter, System.Action<Keyword, object> setter, bool multiLine = false) : base(id, getter, setter, multiLine) { }
	}
}
