/*
 * Holds a default attachment path and a flag saying whether users may override it.
 */
using ZenlaNia.Garvetro;

namespace ZenlaNia.Garvetro.Settings
{
    public class DefaultAttachmentPathSettings : BaseDbServerSettings
    {
        public override string Name { get => "DefaultAttachmentPathSettings"; }

        public DefaultAttachmentPathSettings() : base() { }

        public bool AllowUserOverride { get; set; } = false;
        /// <summary>
        /// Null until assigned; user override starts disabled.
        /// </summary>
        public string DefaultAttachmentPath { get; set; } = null;
    }
}
