/*
 * Filter kinds for cloud periodicals; the only one is Contains.
 */
namespace ZenlaNia.Garvetro
{
    public enum CloudPeriodicalFilterType
    {
        Contains
    }
}
