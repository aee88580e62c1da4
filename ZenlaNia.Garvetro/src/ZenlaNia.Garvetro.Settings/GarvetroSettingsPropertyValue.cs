using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;

namespace ZenlaNia.Garvetro.Settings
{
	/// <summary>
	/// The value of one <see cref="GarvetroSettingsProperty"/>, held both as object
	/// (<see cref="PropertyValue"/>) and as the stored text (<see cref="SerializedValue"/>). The
	/// text last read or written is kept, so that a value changed in place (a collection) is seen
	/// as dirty by <see cref="RefreshDirtyState"/>.
	/// </summary>
	public class GarvetroSettingsPropertyValue
	{
		object _value;
		object _serializedValue;
		bool _isDirty;

		public GarvetroSettingsPropertyValue(GarvetroSettingsProperty property)
		{
			Property = property ?? throw new ArgumentNullException(nameof(property));
		}

		public GarvetroSettingsProperty Property { get; }

		public string Name => Property.Name;

		/// <summary>Gets whether <see cref="PropertyValue"/> holds the object (rather than only the text).</summary>
		public bool Deserialized { get; private set; }

		public bool IsDirty
		{
			get => _isDirty;
			set
			{
				_isDirty = value;
				// A value that is no longer dirty is the stored one: its text is the new baseline.
				if (!value && Deserialized) _serializedValue = Serialize(_value);
			}
		}

		public object PropertyValue
		{
			get
			{
				if (!Deserialized)
				{
					_value = Deserialize(_serializedValue as string);
					Deserialized = true;
				}
				return _value;
			}
			set
			{
				_value = value;
				Deserialized = true;
				_isDirty = true;
			}
		}

		/// <summary>
		/// The stored text; null when nothing is stored. Setting it on a value that holds its
		/// object only replaces the baseline text.
		/// </summary>
		public object SerializedValue
		{
			get => Deserialized ? Serialize(_value) : _serializedValue;
			set => _serializedValue = value;
		}

		/// <summary>Marks the value dirty when its object no longer gives the stored text.</summary>
		public void RefreshDirtyState(bool compareSerializedValue)
		{
			if (!compareSerializedValue || !Deserialized || _isDirty) return;
			if (!Equals(Serialize(_value), _serializedValue as string)) _isDirty = true;
		}

		internal void SetValueWithoutDirtyState(object value)
		{
			_value = value;
			Deserialized = true;
		}

		string Serialize(object value)
		{
			if (value == null) return null;
			if (Property.SerializeAs == GarvetroSettingsSerializeAs.String && value is string s) return s;
			if (Property.SerializeAs == GarvetroSettingsSerializeAs.String)
			{
				var converter = TypeDescriptor.GetConverter(value.GetType());
				if (converter.CanConvertTo(typeof(string))) return converter.ConvertToInvariantString(value);
			}
			return Property.JsonConverterType != null
				? JsonConvert.SerializeObject(value, (JsonConverter)Activator.CreateInstance(Property.JsonConverterType))
				: JsonConvert.SerializeObject(value);
		}

		object Deserialize(string text)
		{
			var type = Property.PropertyType ?? typeof(string);
			if (text == null) return null;
			if (type == typeof(string) && Property.SerializeAs == GarvetroSettingsSerializeAs.String) return text;
			if (Property.SerializeAs == GarvetroSettingsSerializeAs.String)
			{
				var converter = TypeDescriptor.GetConverter(type);
				if (converter.CanConvertFrom(typeof(string))) return converter.ConvertFromInvariantString(text);
			}
			return Property.JsonConverterType != null
				? JsonConvert.DeserializeObject(text, type, (JsonConverter)Activator.CreateInstance(Property.JsonConverterType))
				: JsonConvert.DeserializeObject(text, type);
		}

		public override string ToString() => Property.Key;
	}

	/// <summary>Property values keyed by property name.</summary>
	public class GarvetroSettingsPropertyValueCollection : IEnumerable<GarvetroSettingsPropertyValue>
	{
		readonly Dictionary<string, GarvetroSettingsPropertyValue> _values = new Dictionary<string, GarvetroSettingsPropertyValue>(StringComparer.CurrentCultureIgnoreCase);
		readonly List<GarvetroSettingsPropertyValue> _order = new List<GarvetroSettingsPropertyValue>();

		/// <summary>The value of the named property; null when it has none.</summary>
		public GarvetroSettingsPropertyValue this[string name] => name != null && _values.TryGetValue(name, out var value) ? value : null;

		public int Count => _order.Count;

		public void Add(GarvetroSettingsPropertyValue propertyValue)
		{
			_values.Add(propertyValue.Name, propertyValue);
			_order.Add(propertyValue);
		}

		public IEnumerator<GarvetroSettingsPropertyValue> GetEnumerator() => _order.GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}
}
