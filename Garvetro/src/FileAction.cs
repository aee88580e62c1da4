/*
 * Lists the file actions: rename, overwrite, or no action.
 */
namespace ZenlaNia.Garvetro.Shell
{

    public enum FileAction
    {
        Rename,
        Overwrite,
        None
    }
}
