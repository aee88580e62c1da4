using System;
using ZenlaNia.Collections;
using ZenlaNia.Garvetro.Metadata;

namespace ZenlaNia.Garvetro
{
	/// <summary>
	/// Implemented by entities that can carry categories. CategoriesChanged reports changes to the
	/// category list, while PropertyChanged from IGarvetroEntity reports other property changes.
	/// </summary>
	public interface ICategorizable : IGarvetroEntity
	{
		event EventHandler CategoriesChanged;
		NotificationCollection<Category> Categories { get; }

		/// <summary>
		/// Describes the property that holds the categories, so generic code can handle category
		/// edits without knowing the concrete entity type.
		/// </summary>
		IGarvetroPropertyDescriptor Property { get; }
	}
}
