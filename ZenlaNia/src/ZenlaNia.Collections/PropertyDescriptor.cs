using System;

namespace ZenlaNia.Collections
{
	/// <summary>Describes one property of items of type <typeparamref name="T"/>, typed on the item so that it can only name a property of that type.</summary>
	public abstract class PropertyDescriptor<T> : IPropertyDescriptor
	{
		public abstract Enum PropertyEnum { get; }
		public abstract string PropertyName { get; }
	}
}
