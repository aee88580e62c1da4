using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ZenlaNia.Garvetro.Settings
{
	/// <summary>
	/// How searches compare text: case, whole words, and pairs of characters that count as equal.
	/// </summary>
	[GarvetroSettings(CloudSync = true)]
	public class QueryEngineSettings : GarvetroSettingsBase
	{
		internal QueryEngineSettings(GarvetroSettingsProvider provider) : base(provider) { }

		/// <summary>Source → destination: a search for the one also finds the other.</summary>
		[DataMember]
		public Dictionary<string, string> EquivalentCharacterPairs => GetValueOrCreateInstance<Dictionary<string, string>>();

		[DataMember]
		public bool MatchCase { get { return GetValueOrGetDefault(false); } set { SetValue(value); } }

		[DataMember]
		public bool MatchEquivalentCharacters { get { return GetValueOrGetDefault(false); } set { SetValue(value); } }

		[DataMember]
		public bool MatchWholeWord { get { return GetValueOrGetDefault(false); } set { SetValue(value); } }
	}
}
