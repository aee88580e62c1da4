/*
 * Names the top-level menus of the format-publication form's menu bar.
 */
namespace ZenlaNia.Garvetro.Shell
{
    public enum FormatPublicationFormCommandbarMenuId
    {
        File,
        Edit,
        View,
        Format,
        Citation,
        Window,
        Help
    }
}
