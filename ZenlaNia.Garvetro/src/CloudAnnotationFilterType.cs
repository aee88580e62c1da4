/*
 * Filter kinds for cloud annotations; the only one is location ID.
 */
namespace ZenlaNia.Garvetro
{
    public enum CloudAnnotationFilterType
    {
        LocationId
    }
}
