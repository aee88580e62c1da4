using System;

namespace ZenlaNia.Collections
{
	/// <summary>Describes a property of an item (an entity or settings property).</summary>
	public interface IPropertyDescriptor
	{
		/// <summary>The enum member that identifies the property.</summary>
		Enum PropertyEnum { get; }
		string PropertyName { get; }
	}

	/// <summary>The untyped view of a property change.</summary>
	public interface IPropertyChangedEventArgs
	{
		IPropertyDescriptor Property { get; }
		object OldValue { get; }
		bool IsReset { get; }
		ICollectionChangedEventArgs CollectionChangedTrigger { get; }
		IPropertyChangedEventArgs PropertyChangedTrigger { get; }
	}

	public class PropertyChangedEventArgs<T> : EventArgs, IPropertyChangedEventArgs
	{
		/// <summary>A reset: all properties may have changed.</summary>
		public PropertyChangedEventArgs() { }

		public PropertyChangedEventArgs(IPropertyDescriptor property, object oldValue)
			: this(property, oldValue, null, null) { }

		public PropertyChangedEventArgs(IPropertyDescriptor property, object oldValue, ICollectionChangedEventArgs collectionChangedTrigger, IPropertyChangedEventArgs propertyChangedTrigger)
		{
			Property = property;
			OldValue = oldValue;
			CollectionChangedTrigger = collectionChangedTrigger;
			PropertyChangedTrigger = propertyChangedTrigger;
		}

		public IPropertyDescriptor Property { get; }
		public object OldValue { get; }
		public string PropertyName => Property?.PropertyName;
		/// <summary>True when no single property is named, i.e. the whole item changed.</summary>
		public bool IsReset => Property == null;
		public ICollectionChangedEventArgs CollectionChangedTrigger { get; }
		public IPropertyChangedEventArgs PropertyChangedTrigger { get; }
	}

	public delegate void PropertyChangedEventHandler<T>(T sender, PropertyChangedEventArgs<T> e);

	public interface INotifyPropertyChanged<T>
	{
		event PropertyChangedEventHandler<T> PropertyChanged;
	}

	/// <summary>Lets an item of a sorted collection say that a change must not move it.</summary>
	public interface IResortAfterItemChange<T>
	{
		bool SuppressResort(PropertyChangedEventArgs<T> e);
	}
}
