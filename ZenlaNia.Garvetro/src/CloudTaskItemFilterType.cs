/*
 * Filter kinds for cloud task items: Contains, or reference ID.
 */
namespace ZenlaNia.Garvetro
{
    public enum CloudTaskItemFilterType
    {
        Contains,
        ReferenceId
    }
}
