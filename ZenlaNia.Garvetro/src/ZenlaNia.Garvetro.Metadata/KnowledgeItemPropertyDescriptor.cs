using System.Linq;

namespace ZenlaNia.Garvetro.Metadata
{
	public enum KnowledgeItemPropertyId
	{
		CoreStatement,
		Text,
		ImageDescription,
		Notes,
		KnowledgeItemType,
		QuotationType,
		CoreStatementUpdateType,
		Reference,
		Keywords,
		Categories,
		Groups,
		Address,
		PageRange,
		EntityLinks,
		QuotationIndex,
		TextComplexity,
		TextHtml,
		TextRtf,
		TextSourceTextFormat,
		Id,
		// The column of the preview's knowledge item list that shows the item's reference (a click there goes to it).
		ReferenceIndex,
		Relevance
	}

	public sealed class KnowledgeItemPropertyDescriptor : GarvetroPropertyDescriptor<KnowledgeItem, KnowledgeItemPropertyId, KnowledgeItemPropertyDescriptor>
	{
		public static readonly KnowledgeItemPropertyDescriptor CoreStatement = new KnowledgeItemPropertyDescriptor(KnowledgeItemPropertyId.CoreStatement, e => e.CoreStatement, (e, v) => e.CoreStatement = (string)v);
		public static readonly KnowledgeItemPropertyDescriptor Text = new KnowledgeItemPropertyDescriptor(KnowledgeItemPropertyId.Text, e => e.Text, (e, v) => e.Text = (string)v, true);
		public static readonly KnowledgeItemPropertyDescriptor ImageDescription = new KnowledgeItemPropertyDescriptor(KnowledgeItemPropertyId.ImageDescription, e => e.ImageDescription, (e, v) => e.ImageDescription = (string)v, true);
		public static readonly KnowledgeItemPropertyDescriptor Notes = new KnowledgeItemPropertyDescriptor(KnowledgeItemPropertyId.Notes, e => e.Notes, (e, v) => e.Notes = (string)v, true);
		/// <summary>
		/// The enum setters unbox: null or a boxed value of another type throws.
		/// </summary>
		public static readonly KnowledgeItemPropertyDescriptor KnowledgeItemType = new KnowledgeItemPropertyDescriptor(KnowledgeItemPropertyId.KnowledgeItemType, e => e.KnowledgeItemType, (e, v) => e.KnowledgeItemType = (KnowledgeItemType)v);
		public static readonly KnowledgeItemPropertyDescriptor QuotationType = new KnowledgeItemPropertyDescriptor(KnowledgeItemPropertyId.QuotationType, e => e.QuotationType, (e, v) => e.QuotationType = (QuotationType)v);
		public static readonly KnowledgeItemPropertyDescriptor CoreStatementUpdateType = new KnowledgeItemPropertyDescriptor(KnowledgeItemPropertyId.CoreStatementUpdateType, e => e.CoreStatementUpdateType, (e, v) => e.CoreStatementUpdateType = (UpdateType)v);
		/// <summary>
		/// Inside this class the bare name PageRange is the descriptor field, hence
		/// Garvetro.PageRange to reach the type. A PageRange is taken as it is; any other value
		/// updates the empty range from its text, so "12-15" becomes
		/// PageRange.Empty.Update("12-15").
		/// </summary>
		public static readonly KnowledgeItemPropertyDescriptor PageRange = new KnowledgeItemPropertyDescriptor(KnowledgeItemPropertyId.PageRange, e => e.PageRange, (e, v) => e.PageRange = v as PageRange ?? Garvetro.PageRange.Empty.Update(v?.ToString()));
		/// <summary>
		/// A LinkedResource is taken as it is and a string is converted; any other type reaches the
		/// conversion as null.
		/// </summary>
		public static readonly KnowledgeItemPropertyDescriptor Address = new KnowledgeItemPropertyDescriptor(KnowledgeItemPropertyId.Address, e => e.Address, (e, v) => e.Address = v as LinkedResource ?? (LinkedResource)(v as string));
		public static readonly KnowledgeItemPropertyDescriptor Reference = new KnowledgeItemPropertyDescriptor(KnowledgeItemPropertyId.Reference, e => e.Reference, null);
		/// <summary>
		/// Keywords, Categories and Groups are read as ToList copies, not live collections.
		/// </summary>
		public static readonly KnowledgeItemPropertyDescriptor Keywords = new KnowledgeItemPropertyDescriptor(KnowledgeItemPropertyId.Keywords, e => e.Keywords.ToList(), null);
		public static readonly KnowledgeItemPropertyDescriptor Categories = new KnowledgeItemPropertyDescriptor(KnowledgeItemPropertyId.Categories, e => e.Categories.ToList(), null);
		public static readonly KnowledgeItemPropertyDescriptor Groups = new KnowledgeItemPropertyDescriptor(KnowledgeItemPropertyId.Groups, e => e.Groups.ToList(), null);
		public static readonly KnowledgeItemPropertyDescriptor EntityLinks = new KnowledgeItemPropertyDescriptor(KnowledgeItemPropertyId.EntityLinks, e => EntityLinksOf(e), null);

		/// <summary>The knowledge item's position among its reference's quotations (null without one, or for a copy that is not among them); setting it moves the item there.</summary>
		public static readonly KnowledgeItemPropertyDescriptor QuotationIndex = new KnowledgeItemPropertyDescriptor(KnowledgeItemPropertyId.QuotationIndex, e => e.Reference?.Quotations.IndexOf(e) is int index && index >= 0 ? index : (int?)null, (e, v) =>
		{
			// The target is clamped to the list: with 5 quotations, "9" moves the item to 4 and
			// "-2" to 0. Nothing moves when the reference is null, the value does not parse (null
			// becomes an empty string and fails), or the item is not among the quotations.
			if (e.Reference != null && int.TryParse(System.Convert.ToString(v), out var index) && e.Reference.Quotations.IndexOf(e) is var oldIndex && oldIndex >= 0)
				e.Reference.Quotations.Move(oldIndex, System.Math.Max(0, System.Math.Min(index, e.Reference.Quotations.Count - 1)));
		});
		/// <summary>
		/// Convert.ToInt16 turns null into 0, parses "3" from text, and throws OverflowException
		/// outside the Int16 range, e.g. for 40000.
		/// </summary>
		public static readonly KnowledgeItemPropertyDescriptor Relevance = new KnowledgeItemPropertyDescriptor(KnowledgeItemPropertyId.Relevance, e => e.Relevance, (e, v) => e.Relevance = System.Convert.ToInt16(v));

		public static readonly KnowledgeItemPropertyDescriptor Id = new KnowledgeItemPropertyDescriptor(KnowledgeItemPropertyId.Id, e => e.Id, null);

		/// <summary>
		/// The constructor is private, so the static fields above are the only knowledge item
		/// descriptors.
		/// </summary>
		KnowledgeItemPropertyDescriptor(KnowledgeItemPropertyId id, System.Func<KnowledgeItem, object> getter, System.Action<KnowledgeItem, object> setter, bool multiLine = false) : base(id, getter, setter, multiLine) { }
	}
}
