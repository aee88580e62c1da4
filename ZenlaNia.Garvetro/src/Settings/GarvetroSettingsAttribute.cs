/*
 * Marks a settings class with two flags, DesktopUserSpecific and CloudSync; the constructors set
 * them by position, any flag left out stays false, and both can also be given as named arguments.
 */
using System;

namespace ZenlaNia.Garvetro.Settings
{
    [AttributeUsage(AttributeTargets.Class)]
    public class GarvetroSettingsAttribute : Attribute
    {
        public GarvetroSettingsAttribute()
        {

        }

        public GarvetroSettingsAttribute(bool desktopUserSpecific)
        {
            DesktopUserSpecific = desktopUserSpecific;
        }

        public GarvetroSettingsAttribute(bool desktopUserSpecific, bool cloudSync)
        {
            DesktopUserSpecific = desktopUserSpecific;
            CloudSync = cloudSync;
        }

        public bool CloudSync { get; set; }

        public bool DesktopUserSpecific { get; set; }
    }
}
