using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ZenlaNia.Collections;
using ZenlaNia.Garvetro.Metadata;

namespace ZenlaNia.Garvetro
{
	/// <summary>Orders references by a list of properties (the first that differs decides).</summary>
	public sealed class ReferenceComparer : IComparer<Reference>
	{
		/// <summary>Authors (else editors, else organizations), then year, then title.</summary>
		public static readonly ReferenceComparer AuthorYearTitle = new ReferenceComparer(
			ReferencePropertyDescriptor.AuthorsOrEditorsOrOrganizations, ReferencePropertyDescriptor.Year, ReferencePropertyDescriptor.Date, ReferencePropertyDescriptor.Title);

		/// <summary>By short title.</summary>
		public static readonly ReferenceComparer ShortTitleAscending = new ReferenceComparer(ReferencePropertyDescriptor.ShortTitle);

		readonly List<PropertySortDescriptor<Reference>> _sortDescriptors;

		ReferenceComparer(params ReferencePropertyDescriptor[] properties)
		{
			_sortDescriptors = properties.Select(property => new PropertySortDescriptor<Reference>(property, ListSortDirection.Ascending)).ToList();
		}

		public IEnumerable<PropertySortDescriptor<Reference>> GetSortDescriptors() => _sortDescriptors;

		public int Compare(Reference x, Reference y)
		{
			foreach (var sortDescriptor in _sortDescriptors)
			{
				var result = ((ReferencePropertyDescriptor)sortDescriptor.PropertyDescriptor).Compare(x, y);
				if (result != 0) return sortDescriptor.SortDirection == ListSortDirection.Ascending ? result : -result;
			}
			return 0;
		}
	}
}
