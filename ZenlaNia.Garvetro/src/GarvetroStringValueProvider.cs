/*
 * Wraps a Json.NET value provider so that an empty string is read out as null. Values being set
 * are passed through unchanged.
 */
namespace ZenlaNia.Garvetro
{
    using Newtonsoft.Json.Serialization;
    class GarvetroStringValueProvider : IValueProvider
    {
        private readonly IValueProvider _baseValueProvider;

        public GarvetroStringValueProvider(IValueProvider baseValueProvider)
        {
            _baseValueProvider = baseValueProvider;
        }

        public object GetValue(object target)
        {
            // The cast assumes a string member, which is the only kind
            // JsonSerializerContractResolver wraps.
            string value = (string)_baseValueProvider.GetValue(target);

            return string.IsNullOrEmpty(value) ? null : value;
        }

        public void SetValue(object target, object value)
        {
            _baseValueProvider.SetValue(target, value);
        }
    }
}
