/*
 * Filter kinds for cloud references: Contains, linked entity IDs, reference type, year, rating,
 * label and Additional.
 */
namespace ZenlaNia.Garvetro
{
    public enum CloudReferenceFilterType
    {
        CategoryId,
        Contains,
        KeywordId,
        TaskNameId,
        ParentReferenceId,
        PersonId,
        ReferenceType,
        PeriodicalId,
        SeriesTitleId,
        Year,
        Rating,
        Label,
        Additional
    }
}
