using ZenlaNia.Pdf;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ZenlaNia.Garvetro.Settings
{
    /// <summary>
    /// Settings holding the entry points; the getter creates and returns an empty list when nothing
    /// is stored.
    /// </summary>
    public class LocationSettings : GarvetroSettingsBase
    {
        internal LocationSettings(GarvetroSettingsProvider provider) : base(provider)
        {
        }

        /// <summary>
        /// Gets or sets the entry points with its savepoints
        /// </summary>
        [DataMember]
        public List<EntryPoint> EntryPoints
        {
            get => GetValueOrCreateInstance<List<EntryPoint>>();
            set => SetValue(value);
        }
    }
}
