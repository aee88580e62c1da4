using System.ComponentModel;
using System.Runtime.Serialization;
using ZenlaNia.ApplicationInsights;

namespace ZenlaNia.Garvetro.Settings
{
	/// <summary>
	/// Settings of the user interface. The provider names its TelemetryScope: a volatile (in-memory)
	/// provider leaves it unset, so that no telemetry scope is set up; a stored one gives its default,
	/// the local log, where nothing is stored.
	/// </summary>
	public class GarvetroSettingsUI : GarvetroSettingsBase
	{
		internal GarvetroSettingsUI(GarvetroSettingsProvider provider) : base(provider) { }

		[DataMember]
		[DefaultValue(TelemetryScope.Local)]
		public TelemetryScope TelemetryScope { get { return GetValueOrGetDefault(TelemetryScope.None); } set { SetValue(value); } }
	}
}
