namespace ZenlaNia.Garvetro.Metadata
{
	// The columns that a save marks dirty by themselves, where a column is not a property of its
	// entity (a foreign key in place of a navigation property, a formatted text beside its plain
	// text, derived sort and uniqueness names). Each name is the column's name.

	public enum GroupTableFieldId
	{
		Name,
		SortFullName,
		UniqueFullName
	}

	public enum KeywordTableFieldId
	{
		Name,
		SortFullName,
		UniqueFullName
	}

	public enum KnowledgeItemKeywordTableFieldId
	{
		KeywordID
	}

	public enum KnowledgeItemTableFieldId
	{
		ReferenceID,
		SortFullName,
		TextFormatted
	}

	public enum LibraryTableFieldId
	{
		SortFullName,
		UniqueFullName
	}

	public enum LocationTableFieldId
	{
		LibraryID,
		MirrorsReferencePropertyId
	}

	public enum PeriodicalTableFieldId
	{
		SortFullName,
		UniqueFullName
	}

	public enum PersonTableFieldId
	{
		SortFullName,
		UniqueFullName
	}

	public enum ReferenceTableFieldId
	{
		AbstractFormatted,
		DateForSorting,
		EvaluationFormatted,
		PeriodicalID,
		SeriesTitleID,
		TableOfContentsFormatted
	}

	public enum SeriesTitleTableFieldId
	{
		Name,
		SortFullName,
		StandardAbbreviation,
		UniqueFullName
	}

	public enum TaskItemTableFieldId
	{
		ReferenceID
	}
}
