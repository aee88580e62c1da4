/*
 * Filter kinds for cloud publishers; the only one is Contains.
 */
namespace ZenlaNia.Garvetro
{
    public enum CloudPublisherFilterType
    {
        Contains
    }
}
