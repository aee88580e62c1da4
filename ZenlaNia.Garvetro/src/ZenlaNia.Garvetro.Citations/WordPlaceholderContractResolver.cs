using System;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace ZenlaNia.Garvetro.Citations
{
	/// <summary>
	/// The JSON form of a Word placeholder in its field code: the placeholder's stored members and, for each entry, its
	/// options, the id of its reference and, if <see cref="IncludeReferenceData"/>, a copy of the reference (so another
	/// project can match it). A page range is kept as its text, numbering type and numeral system.
	/// </summary>
	public class WordPlaceholderContractResolver : DefaultContractResolver
	{
		public bool IncludeReferenceData { get; set; }

		protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
		{
			var property = base.CreateProperty(member, memberSerialization);
			if (property.PropertyName == nameof(PlaceholderEntry.Reference) && typeof(PlaceholderEntry).IsAssignableFrom(member.DeclaringType))
				property.ShouldSerialize = entry => IncludeReferenceData;
			if (property.PropertyType == typeof(PageRange))
				property.Converter = new PageRangeConverter();
			return property;
		}

		sealed class PageRangeConverter : JsonConverter
		{
			public override bool CanConvert(Type objectType) => objectType == typeof(PageRange);

			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
			{
				var pageRange = (PageRange)value ?? PageRange.Empty;
				writer.WriteStartObject();
				writer.WritePropertyName(nameof(PageRange.OriginalString));
				writer.WriteValue(pageRange.OriginalString);
				writer.WritePropertyName(nameof(PageRange.NumberingType));
				writer.WriteValue((int)pageRange.NumberingType);
				writer.WritePropertyName(nameof(PageRange.NumeralSystem));
				writer.WriteValue((int)pageRange.NumeralSystem);
				writer.WriteEndObject();
			}

			public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				if (reader.TokenType == JsonToken.Null) return PageRange.Empty;
				var json = Newtonsoft.Json.Linq.JObject.Load(reader);
				return PageRange.Empty
					.Update((NumberingType)(int)json[nameof(PageRange.NumberingType)])
					.Update((NumeralSystem)(int)json[nameof(PageRange.NumeralSystem)])
					.Update((string)json[nameof(PageRange.OriginalString)]);
			}
		}
	}

	/// <summary>
	/// Error handling while a Word placeholder is read from its field code: a member whose value can't be read is
	/// reported and skipped, so the rest of the placeholder is kept; an error of the document as a whole stays an error.
	/// </summary>
	public static class WordPlaceholderContractExceptionHandler
	{
		public static void Validate(object sender, ErrorEventArgs e)
		{
			if (e.ErrorContext.Member == null || e.ErrorContext.Handled) return;
			ZenlaNia.ApplicationInsights.Telemetry.TrackTrace("Placeholder member not read: " + e.ErrorContext.Path + ": " + e.ErrorContext.Error.Message);
			e.ErrorContext.Handled = true;
		}
	}
}
