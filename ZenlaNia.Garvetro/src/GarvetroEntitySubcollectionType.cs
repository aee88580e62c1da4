namespace ZenlaNia.Garvetro
{
    public enum GarvetroEntitySubcollectionType
    {
        /// <summary>
        /// CategoryReferences is the zero value, so an unset field reads as it.
        /// </summary>
        CategoryReferences,
        KeywordReferences,
        CollectionKnowledgeItems,
        CollectionReferences,
        LibraryLocations,
        PeriodicalReferences,
        PersonReferences,
        PublisherReferences,
        SeriesTitleReferences
    }
}
