using ZenlaNia.Garvetro.Metadata;

namespace ZenlaNia.Garvetro.Persistence
{
	/// <summary>One property of an entity of type <typeparamref name="T"/> with a value for it (as a multi-user change brings it in).</summary>
	public class PropertyValuePair<T>
	{
		public PropertyValuePair(GarvetroPropertyDescriptor<T> property, object value)
		{
			Property = property;
			Value = value;
		}

		public GarvetroPropertyDescriptor<T> Property { get; }

		/// <summary>The value; the multi-user merge replaces a list value by the reconciled one.</summary>
		public object Value { get; set; }
	}
}
