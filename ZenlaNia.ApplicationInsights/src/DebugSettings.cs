/*
 * Holds debug settings; each string property reads and writes its enum twin, so text values map
 * onto SeverityLevel and DebugOutput.
 */
using System;

namespace ZenlaNia.ApplicationInsights
{
    public class DebugSettings
    {
        /// <summary>
        /// Nullable, so an unset value stays distinct from false.
        /// </summary>
        public bool? IsDeveloperModeActive { get; set; }
        public string DebugLevel
        {
            get => DebugLevelEnum.ToString();
            // Enum.Parse here is case-sensitive and throws on null or unknown names.
            set => DebugLevelEnum = (SeverityLevel)Enum.Parse(typeof(SeverityLevel), value);
        }
        public string Output
        {
            get => OutputEnum.ToString();
            set => OutputEnum = (DebugOutput)Enum.Parse(typeof(DebugOutput), value);
        }
        public SeverityLevel DebugLevelEnum { get; set; }
        public DebugOutput OutputEnum { get; set; }
    }
}
