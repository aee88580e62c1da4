using System.ComponentModel;

namespace ZenlaNia.Collections
{
	/// <summary>One sort key: a property of <typeparamref name="T"/> and its direction.</summary>
	public class PropertySortDescriptor<T>
	{
		public PropertySortDescriptor(IPropertyDescriptor propertyDescriptor, ListSortDirection sortDirection = ListSortDirection.Ascending)
		{
			PropertyDescriptor = propertyDescriptor;
			SortDirection = sortDirection;
		}

		public IPropertyDescriptor PropertyDescriptor { get; }
		public ListSortDirection SortDirection { get; }
	}
}
