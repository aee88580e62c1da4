/*
 * Filter kinds for cloud knowledge items: Contains, or category, keyword or reference ID.
 */
namespace ZenlaNia.Garvetro
{
    public enum CloudKnowledgeItemFilterType
    {
        CategoryId,
        Contains,
        KeywordId,
        ReferenceId
    }
}
