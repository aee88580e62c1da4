namespace ZenlaNia.Garvetro.Persistence
{
	/// <summary>
	/// A part of a project that one SELECT reads: the rows of an entity table (…Full, with the
	/// columns of the SQLite file where it says SQLite) or of a link table.
	/// </summary>
	public enum CloudProjectSubset
	{
		Category,
		GroupFull,
		ImportGroupFull,
		KeywordFull,
		LibraryFull,
		PeriodicalFull,
		PersonFull,
		PublisherFull,
		SeriesTitleFull,
		ReferenceFullSQLite,
		ReferenceReference,
		LocationFullSQLite,
		AnnotationFull,
		KnowledgeItemFullSQLite,
		KnowledgeItemCategory,
		KnowledgeItemGroup,
		KnowledgeItemKeyword,
		TaskItemFull,
		ReferenceAuthor,
		ReferenceCategory,
		ReferenceCollaborator,
		ReferenceEditor,
		ReferenceOrganization,
		ReferenceGroup,
		ReferenceKeyword,
		ReferenceOthersInvolved,
		ReferencePublisher,
		ReferenceTranslator,
		SeriesTitleEditor,
		ImportGroupReference,
		EntityLinkFullSQLite,
		CategoryCategory,
		KeywordSQLite,
		LibraryFullSQLite,
		PeriodicalFullSQLite,
		PersonFullSQLite,
		PublisherFullSQLite,
		SeriesTitleFullSQLite
	}
}
