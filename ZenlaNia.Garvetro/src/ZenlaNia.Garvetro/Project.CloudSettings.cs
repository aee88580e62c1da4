using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using ZenlaNia.ApplicationInsights;
using ZenlaNia.Garvetro.Settings;

namespace ZenlaNia.Garvetro
{
	public sealed partial class Project
	{
		/// <summary>
		/// BroadcastSettingChange for this project: another client changed settings of the project's groups
		/// (GarvetroSettingsProvider.BroadcastSettingChangeAsync sends the group's name as "Key" and the names
		/// of the changed settings as a JSON list in "Value"; a key "Group_Name_..." names one setting inline,
		/// as GarvetroEngine.OnCloudSettingsChanged reads it). The group re-reads those settings.
		/// </summary>
		internal void OnCloudSettingsChanged(IDictionary<string, string> properties)
		{
			try
			{
				var key = properties["Key"];
				List<string> changes;
				if (key.Contains("_"))
				{
					var name = key.Substring(key.IndexOf("_") + 1);
					changes = new List<string> { name.Substring(0, name.IndexOf("_")) };
					key = key.Substring(0, key.IndexOf("_"));
				}
				else
				{
					changes = JsonConvert.DeserializeObject<List<string>>(properties["Value"]);
				}

				// The project's groups are named by their class (GarvetroSettingsProperty.SettingName); another name is dropped.
				var settings = new GarvetroSettingsBase[] { ProjectSettings, ProjectUserSettings }.FirstOrDefault(group => group?.GetType().Name == key);
				settings?.ApplyBroadcastChanges(changes);
			}
			catch (Exception e)
			{
				Telemetry.TrackException(e, SeverityLevel.Warning, ExceptionFlow.Eat, ("Description", properties.ToString("\r\n")));
			}
		}
	}
}
