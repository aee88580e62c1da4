using System.Drawing;
using System.Resources;

namespace ZenlaNia.Garvetro.BackupWorker.Properties
{
    /// <summary>
    /// The worker's embedded resources (Resources.resx); App3 is a blank placeholder icon.
    /// </summary>
    internal static class Resources
    {
        private static ResourceManager _resourceManager;

        internal static ResourceManager ResourceManager => _resourceManager ??= new ResourceManager("ZenlaNia.Garvetro.BackupWorker.Properties.Resources", typeof(Resources).Assembly);

        internal static Icon App3 => (Icon)ResourceManager.GetObject("App3");
    }
}
