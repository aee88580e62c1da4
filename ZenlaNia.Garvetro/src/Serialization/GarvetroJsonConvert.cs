using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace ZenlaNia.Garvetro.Serialization
{
	/// <summary>
	/// Reads objects that hold entities from JSON written with <see cref="GarvetroJsonConfig"/>.
	/// </summary>
	public static class GarvetroJsonConvert
	{
		/// <summary>
		/// The object read from <paramref name="json"/>; its entities are read without a project, with their stored id or a new one
		/// (<paramref name="cloneOption"/>), for the caller to attach.
		/// </summary>
		public static T DeserializeObject<T>(string json, JsonSerializerSettings settings, GarvetroEntityCloneOption cloneOption, GarvetroSerializationContextType contextType)
		{
			GarvetroJsonConfig.Configure(settings, contextType, StreamingContextStates.All, cloneOption);
			return JsonConvert.DeserializeObject<T>(json, settings);
		}
	}
}
