using System.Linq;

namespace ZenlaNia.Garvetro.Metadata
{
	public enum CategoryPropertyId
	{
		Name,
		Notes,
		Parent,
		KnowledgeItems,
		EntityLinks,
		Index,
		Id
	}

	public sealed class CategoryPropertyDescriptor : GarvetroPropertyDescriptor<Category, CategoryPropertyId, CategoryPropertyDescriptor>
	{
		public static readonly CategoryPropertyDescriptor Name = new CategoryPropertyDescriptor(CategoryPropertyId.Name, e => e.Name, (e, v) => e.Name = (string)v);
		public static readonly CategoryPropertyDescriptor Notes = new CategoryPropertyDescriptor(CategoryPropertyId.Notes, e => e.Notes, (e, v) => e.Notes = (string)v, true);
		/// <summary>
		/// Parent, KnowledgeItems, EntityLinks and Id are given no setter.
		/// </summary>
		public static readonly CategoryPropertyDescriptor Parent = new CategoryPropertyDescriptor(CategoryPropertyId.Parent, e => e.Parent, null);
		/// <summary>
		/// ToList hands out a copy, so later changes to the category's knowledge items do not show
		/// in a value already read.
		/// </summary>
		public static readonly CategoryPropertyDescriptor KnowledgeItems = new CategoryPropertyDescriptor(CategoryPropertyId.KnowledgeItems, e => e.KnowledgeItems.ToList(), null);
		public static readonly CategoryPropertyDescriptor EntityLinks = new CategoryPropertyDescriptor(CategoryPropertyId.EntityLinks, e => EntityLinksOf(e), null);

		public static readonly CategoryPropertyDescriptor Id = new CategoryPropertyDescriptor(CategoryPropertyId.Id, e => e.Id, null);

		/// <summary>
		/// The constructor is private, so the static fields above are the only category
		/// descriptors.
		/// </summary>
		CategoryPropertyDescriptor(CategoryPropertyId id, System.Func<Category, object> getter, System.Action<Category, object> setter, bool multiLine = false) : base(id, getter, setter, multiLine) { }
	}
}
