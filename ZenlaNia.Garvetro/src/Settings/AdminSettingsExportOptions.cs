using System.IO.Compression;
// using ZenlaNia.Garvetro.ProjectFiles; (a namespace that nothing defines; nothing of it is used here)
using System.Runtime.CompilerServices;

namespace ZenlaNia.Garvetro.Settings
{
    /// <summary>
    /// Defines which .ctas options will be exported
    /// </summary>
    public class AdminSettingsExportOptions
    {
        #region Properties

        /// <summary>
        /// All flags default to false and the folder to null until they are set.
        /// </summary>
        public bool DisableAutoCheckForLiveUpdate { get; set; }
        public bool DisableBackup { get; set; }
        public bool DisableCache { get; set; }
        public bool DisableDbServerKnownProjectsPassword { get; set; }
        public bool DisableEMail { get; set; }
        public bool DisableProxyConfiguration { get; set; }
        public bool IncludeProxyConfiguration { get; set; }
        public string SharedCitationStylesFolder { get; set; }

        #endregion
    }
}
