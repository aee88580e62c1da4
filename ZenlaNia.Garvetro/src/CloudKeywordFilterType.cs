/*
 * Filter kinds for cloud keywords; the only one is Contains.
 */
namespace ZenlaNia.Garvetro
{
    public enum CloudKeywordFilterType
    {
        Contains
    }
}
