namespace ZenlaNia.Garvetro.Metadata
{
	/// <summary>
	/// The entity types of a project; each name is also the entity's table and the type that an
	/// entity link names for its ends.
	/// </summary>
	public enum GarvetroEntityId
	{
		Annotation,
		Category,
		Group,
		ImportGroup,
		Keyword,
		KnowledgeItem,
		Library,
		Location,
		Periodical,
		Person,
		Publisher,
		Reference,
		SeriesTitle,
		TaskItem
	}
}
