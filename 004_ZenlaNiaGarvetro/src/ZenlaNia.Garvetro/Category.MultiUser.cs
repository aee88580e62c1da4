using System.Collections.Generic;
using System.Linq;
using ZenlaNia.Garvetro.Metadata;

// The category's part in a multi-user merge.
namespace ZenlaNia.Garvetro
{
	public sealed partial class Category
	{
		/// <summary>
		/// Takes over the values that another user saved; its list of knowledge items (ids, as the merge reconciled it with
		/// the user's own) becomes the knowledge items in this category.
		/// </summary>
		internal new void UpdateMultiUserChanges(IEnumerable<Persistence.PropertyValuePair<Category>> propertyValues)
		{
			var values = propertyValues.ToList();
			base.UpdateMultiUserChanges(values);
			foreach (var pair in values.Where(pair => pair.Property == CategoryPropertyDescriptor.KnowledgeItems))
				Keyword.SetKnowledgeItems(this, GuidUtility.ToGuids(pair.Value), knowledgeItem => knowledgeItem.Categories);
		}
	}
}
