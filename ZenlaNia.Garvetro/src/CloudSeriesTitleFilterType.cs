/*
 * Filter kinds for cloud series titles; the only one is Contains.
 */
namespace ZenlaNia.Garvetro
{
    public enum CloudSeriesTitleFilterType
    {
        Contains
    }
}
