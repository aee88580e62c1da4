/*
 * Customises Json.NET contract creation in two ways. String fields and properties get a
 * GarvetroStringValueProvider, so empty strings serialize like null. Each property's
 * ShouldSerialize is bound to the resolver's context and the member's
 * GarvetroJsonPropertyAttribute, if it has one.
 */
namespace ZenlaNia.Garvetro
{
    using System.Reflection;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Serialization;

    public class JsonSerializerContractResolver : DefaultContractResolver
    {
        /// <summary>
        /// Fixed at construction; every ShouldSerialize predicate built by this resolver compares
        /// against it.
        /// </summary>
        private GarvetroJsonSerializationContext _context;

        public JsonSerializerContractResolver() : this(GarvetroJsonSerializationContext.Default) { }

        public JsonSerializerContractResolver(GarvetroJsonSerializationContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Only members whose declared type is exactly string are wrapped. Other types and other
        /// member kinds keep the default provider.
        /// </summary>
        protected override IValueProvider CreateMemberValueProvider(MemberInfo member)
        {
            IValueProvider provider = base.CreateMemberValueProvider(member);
            bool stringProperty = false;

            switch (member.MemberType)
            {
                case MemberTypes.Field:
                    FieldInfo fieldInfo = member as FieldInfo;
                    stringProperty = fieldInfo.FieldType == typeof(string);
                    break;
                case MemberTypes.Property:
                    PropertyInfo propertyInfo = member as PropertyInfo;
                    stringProperty = propertyInfo.PropertyType == typeof(string);
                    break;
            }

            return stringProperty ? new GarvetroStringValueProvider(provider) : provider;
        }

        /// <summary>
        /// A member without GarvetroJsonPropertyAttribute is always serialized. One with the
        /// attribute is serialized only if its Context flags include every flag of the resolver's
        /// context.
        /// </summary>
        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            // Serialize the member only if its attribute permits the current context
            var property = base.CreateProperty(member, memberSerialization);
            var garvetroJsonPropertyAttribute = member.GetCustomAttribute(typeof(GarvetroJsonPropertyAttribute)) as GarvetroJsonPropertyAttribute;

            // Example with flags X and Y: an attribute of X|Y under a resolver context of X gives
            // (X|Y)&X = X, so the member is written. Under X|Y the member is written only if the
            // attribute also holds both flags. The result does not depend on the instance being
            // serialized.
            property.ShouldSerialize = instance => (garvetroJsonPropertyAttribute == null || (garvetroJsonPropertyAttribute.Context &  _context) == _context );

            return property;
        }
    }
}
