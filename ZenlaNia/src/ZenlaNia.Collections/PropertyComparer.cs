using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ZenlaNia.Collections
{
	/// <summary>
	/// Orders items by a list of properties: the first that differs decides. A property orders the items through its
	/// descriptor's <see cref="IComparer{T}"/>; a descriptor that can't compare is skipped.
	/// </summary>
	public class PropertyComparer<T> : IComparer<T>
	{
		readonly List<PropertySortDescriptor<T>> _sortDescriptors;

		public PropertyComparer(IEnumerable<PropertySortDescriptor<T>> sortDescriptors)
		{
			_sortDescriptors = sortDescriptors.ToList();
		}

		public IEnumerable<PropertySortDescriptor<T>> GetSortDescriptors() => _sortDescriptors;

		public int Compare(T x, T y)
		{
			foreach (var sortDescriptor in _sortDescriptors)
			{
				if (!(sortDescriptor.PropertyDescriptor is IComparer<T> property)) continue;
				var result = property.Compare(x, y);
				if (result != 0) return sortDescriptor.SortDirection == ListSortDirection.Ascending ? result : -result;
			}
			return 0;
		}
	}
}
