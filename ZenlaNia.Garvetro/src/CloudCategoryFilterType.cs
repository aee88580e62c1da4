/*
 * Filter kinds for cloud categories; the only one is Contains.
 */
namespace ZenlaNia.Garvetro
{
    public enum CloudCategoryFilterType
    {
        Contains
    }
}
