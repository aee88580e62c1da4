/*
 * Filter kinds for cloud persons; the only one is Contains.
 */
namespace ZenlaNia.Garvetro
{
    public enum CloudPersonFilterType
    {
        Contains
    }
}
