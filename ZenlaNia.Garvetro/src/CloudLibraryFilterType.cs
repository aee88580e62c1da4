/*
 * Filter kinds for cloud libraries; the only one is Contains.
 */
namespace ZenlaNia.Garvetro
{
    public enum CloudLibraryFilterType
    {
        Contains
    }
}
