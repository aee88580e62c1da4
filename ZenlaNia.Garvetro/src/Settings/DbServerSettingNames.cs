/*
 * Names of the rows DbServerSettings reads and writes; each constant is the nameof the matching
 * DbServerSettings property, so renaming that property changes the key and rows stored under the
 * old name are no longer found.
 */
namespace ZenlaNia.Garvetro.Settings
{
    public class DbServerSettingNames
    {
        #region Constants

        public const string MaxConcurrentUsersReachedSettingName = nameof(DbServerSettings.MaxConcurrentUsersReachedSettings);
        public const string RequestKeySettingName = nameof(DbServerSettings.RequestKey);
        public const string OrganizationSettingXmlSettingName = nameof(DbServerSettings.OrganizationSettingXml);
        public const string OrganizationSettingUpdatedOnSettingName = nameof(DbServerSettings.OrganizationSettingUpdatedOn);
        public const string OrganizationSettingKeySettingName = nameof(DbServerSettings.OrganizationSettingKey);
        public const string DefaultAttachmentPathSettingsName = nameof(DbServerSettings.DefaultAttachmentPathSettings);

        #endregion
    }
}
