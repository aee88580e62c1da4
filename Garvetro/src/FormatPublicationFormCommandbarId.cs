/*
 * Tells the format-publication form's menu command bar from its toolbar.
 */
namespace ZenlaNia.Garvetro.Shell
{
    public enum FormatPublicationFormCommandbarId
    {
        Menu,
        Toolbar
    }
}
