using System.ComponentModel;
using System.Linq;
using ZenlaNia.Collections;
using ZenlaNia.Garvetro.Metadata;

namespace ZenlaNia.Garvetro
{
	/// <summary>The reference orders that the program uses by name.</summary>
	public sealed class ReferenceComparer : PropertyComparer<Reference>
	{
		/// <summary>Authors (else editors, else organizations), then year, then title.</summary>
		public static readonly ReferenceComparer AuthorYearTitle = new ReferenceComparer(
			ReferencePropertyDescriptor.AuthorsOrEditorsOrOrganizations, ReferencePropertyDescriptor.Year, ReferencePropertyDescriptor.Date, ReferencePropertyDescriptor.Title);

		/// <summary>By short title.</summary>
		public static readonly ReferenceComparer ShortTitleAscending = new ReferenceComparer(ReferencePropertyDescriptor.ShortTitle);

		ReferenceComparer(params ReferencePropertyDescriptor[] properties)
			: base(properties.Select(property => new PropertySortDescriptor<Reference>(property, ListSortDirection.Ascending)))
		{
		}
	}
}
