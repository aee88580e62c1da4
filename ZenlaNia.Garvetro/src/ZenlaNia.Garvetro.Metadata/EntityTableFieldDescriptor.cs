using System;
using System.Globalization;
using System.Linq;

namespace ZenlaNia.Garvetro.Metadata
{
	/// <summary>
	/// A column of an entity table tied to the entity's stored value. Another user's change arrives in the stored form:
	/// SetValueFromDb writes it as it is, past the property's setter (which would convert it again and raise its own
	/// event), and WillUpdate compares it with the stored value.
	/// </summary>
	public abstract class EntityTableFieldDescriptor<TEntity> : ITableFieldDescriptor
		where TEntity : class
	{
		readonly ITableFieldDescriptor _field;
		readonly Func<TEntity, object> _getStored;
		readonly Action<TEntity, object> _setStored;

		protected EntityTableFieldDescriptor(TableDescriptor table, string fieldName, Func<TEntity, object> getStored, Action<TEntity, object> setStored)
		{
			_field = table.GetTableFieldDescriptors(true).Single(field => field.FieldName == fieldName);
			_getStored = getStored;
			_setStored = setStored;
		}

		public string FieldName => _field.FieldName;
		public Type DataType => _field.DataType;
		public TableDescriptor Table => _field.Table;
		public object DefaultValue => _field.DefaultValue;

		public void SetValueFromDb(TEntity entity, object value) => _setStored(entity, ToFieldValue(value));

		/// <summary>True if writing <paramref name="value"/> would change the stored value.</summary>
		public bool WillUpdate(TEntity entity, object value) => !Equals(_getStored(entity), ToFieldValue(value));

		/// <summary>The value in the column's type (null and DBNull become null, or the default of a value type).</summary>
		object ToFieldValue(object value)
		{
			var type = Nullable.GetUnderlyingType(DataType) ?? DataType;
			if (value == null || value is DBNull)
				return type.IsValueType && type == DataType ? Activator.CreateInstance(type) : null;
			if (type.IsInstanceOfType(value)) return value;
			if (type == typeof(Guid)) return new Guid(value.ToString());
			if (type == typeof(DateTime) && value is string text) return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
			return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		}

		public override string ToString() => _field.ToString();
	}

	public abstract partial class GarvetroPropertyDescriptor<TEntity, TId>
	{
		/// <summary>The table column that holds this property's stored value, if its stored form differs from the property's value.</summary>
		public EntityTableFieldDescriptor<TEntity> CorrespondingTableFieldDescriptor { get; internal set; }
	}
}
