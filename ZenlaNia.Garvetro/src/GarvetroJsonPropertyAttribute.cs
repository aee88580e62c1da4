/*
 * Marks a field or property with the serialization contexts it belongs to.
 * JsonSerializerContractResolver reads it to decide whether that member is written. At most one is
 * allowed per member, and it is not inherited.
 */
namespace ZenlaNia.Garvetro
{
    using System;

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
    sealed class GarvetroJsonPropertyAttribute : Attribute
    {
        public GarvetroJsonPropertyAttribute(GarvetroJsonSerializationContext context)
        {
            this.Context = context;
        }

        public GarvetroJsonSerializationContext Context { get; private set; }
    }
}
