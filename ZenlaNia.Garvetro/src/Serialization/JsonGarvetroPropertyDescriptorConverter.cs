using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using ZenlaNia.Garvetro.Metadata;
using ZenlaNia.Collections;
using System;
using System.Linq;

namespace ZenlaNia.Garvetro.Serialization
{
	/// <summary>
	/// Reads property descriptors for Garvetro entities back as the shared instances returned by
	/// GetPropertyDescriptor, instead of building new objects.
	/// </summary>
	public class JsonGarvetroPropertyDescriptorConverter : CustomCreationConverter<IGarvetroPropertyDescriptor>
	{
		private static Type _propertyDescriptorType = typeof(IPropertyDescriptor);
		private static Type _garvetroEntityType = typeof(GarvetroEntity);
		#region Constructors
		public JsonGarvetroPropertyDescriptorConverter()
		{

		}
		#endregion
		#region Methods

		public override bool CanConvert(Type objectType)
		{
			var canConvert = _propertyDescriptorType.IsAssignableFrom(objectType);
			if(canConvert)
			{
				// Only generic descriptor types with at least one type argument that derives from
				// GarvetroEntity are handled by this converter.
				return objectType.GetGenericArguments().Any(item => item.IsSubclassOf(_garvetroEntityType));
			}
			return false;
		}
		/// <summary>
		/// Never reached, because ReadJson is overridden and does not call Create.
		/// </summary>
		public override IGarvetroPropertyDescriptor Create(Type objectType)
		{
			throw new NotSupportedException();
		}
		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			var jObject = JObject.Load(reader);
			// Expects the fields _componentType and _propertyId; the component type name must
			// parse to a GarvetroEntityId value.
			var componentType = jObject["_componentType"].Value<string>();
			var propertyId = jObject["_propertyId"].Value<string>();
			return GarvetroPropertyDescriptor.GetPropertyDescriptor(componentType.ParseEnum<GarvetroEntityId>(), propertyId);
		}
		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			base.WriteJson(writer, value, serializer);
		}
		#endregion
	}
}
