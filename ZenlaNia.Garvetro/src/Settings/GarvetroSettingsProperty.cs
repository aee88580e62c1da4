/*
 * Describes one setting: its name, its settings group, version, type, default value, provider and
 * serialization mode, plus flags for cloud syncing and scope. These combine into Key, the string
 * that identifies the stored value. Key is the group name, then the property name with spaces
 * turned into underscores, then the version number unless the property is custom or KeyFormat is
 * WithoutVersion. The constructors differ in which of these fields they fill.
 */
using System;
using System.Configuration;
using System.Reflection;
using System.Runtime.Serialization;
using ZenlaNia.Garvetro.Settings;

namespace ZenlaNia.Garvetro.Settings
{
    public class GarvetroSettingsProperty
    {
        /// <summary>
        /// Leaves SettingVersion at 0, so a versioned Key ends in _0 unless the version is set
        /// later.
        /// </summary>
        internal GarvetroSettingsProperty(string name, string settingsName)
        {
            Name = name;
            SettingName = settingsName;
            Attributes = new SettingsAttributeDictionary();
        }

        /// <summary>
        /// Sets IsCustom to false explicitly, so Key includes the version unless KeyFormat is
        /// WithoutVersion.
        /// </summary>
        public GarvetroSettingsProperty(string name, string settingsName, int settingVersion)
        {
            Name = name;
            SettingName = settingsName;
            Attributes = new SettingsAttributeDictionary();
            SettingVersion = settingVersion;
            IsCustom = false;
        }

        /// <summary>
        /// Keeps the reflected property the setting came from; the version stays 0 until it is
        /// assigned.
        /// </summary>
        internal GarvetroSettingsProperty(string name, string settingsName, PropertyInfo propertyInfo)
        {
            Name = name;
            SettingName = settingsName;
            Attributes = new SettingsAttributeDictionary();
            PropertyInfo = propertyInfo;
        }

        /// <summary>
        /// Carries over the name, read-only flag, default value, serialization mode, provider and
        /// type. The attribute dictionary is a new one seeded from the source's entries, so adding
        /// attributes to the copy leaves the source untouched.
        /// </summary>
        internal GarvetroSettingsProperty(GarvetroSettingsProperty propertyToCopy)
        {
            Name = propertyToCopy.Name;
            IsReadOnly = propertyToCopy.IsReadOnly;
            DefaultValue = propertyToCopy.DefaultValue;
            SerializeAs = propertyToCopy.SerializeAs;
            Provider = propertyToCopy.Provider;
            PropertyType = propertyToCopy.PropertyType;
            Attributes = new SettingsAttributeDictionary(propertyToCopy.Attributes);
        }

        internal SettingsAttributeDictionary Attributes { get; private set; }
        internal object DefaultValue { get; set; }
        public bool DesktopOnly { get; set; }
        internal string Name { get; private set; }
        internal bool IsCustom { get; set; }

        /// <summary>
        /// Indicates if the value of this property should be synced via the server.
        /// </summary>
        public bool CloudSync { get; set; } = true;

        internal bool IsReadOnly { get; set; }
        internal bool IsZenlaNiaType { get; set; }
        internal Type JsonConverterType { get; set; }

        internal string Key
        {
            get
            {
                // Example: SettingName "Main", Name "Last Folder" and version 3 give
                // "Main_Last_Folder_3"; a custom property or the WithoutVersion format gives
                // "Main_Last_Folder".
                if (IsCustom || KeyFormat == PropertyKeyFormat.WithoutVersion) return string.Format("{0}_{1}", SettingName, Name.Replace(" ", "_"));
                return string.Format("{0}_{1}_{2}", SettingName, Name.Replace(" ", "_"), SettingVersion);
            }
        }

        internal PropertyKeyFormat KeyFormat { get; set; }

        [DataMember]
        private DateTime LastChanged { get; set; }

        internal PropertyInfo PropertyInfo { get; private set; }
        internal Type PropertyType { get; set; }
        internal GarvetroSettingsProvider Provider { get; set; }
        internal GarvetroSettingsSerializeAs SerializeAs { get; set; }
        internal string SettingName { get; private set; }
        internal int SettingVersion { get; set; }
        public bool DesktopUserSpecific { get; set; }

        /// <summary>
        /// Returns Key, so debugger displays and string conversions show the storage key.
        /// </summary>
        public override string ToString()
        {
            return Key;
        }
    }
}
