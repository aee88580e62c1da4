namespace ZenlaNia.Garvetro.Metadata
{
	/// <summary>
	/// The entity types of a project; each name is also the entity's table and the type that an
	/// entity link names for its ends. In the order in which they are loaded and inserted (as the
	/// multi-user merge and the offline cache apply new entities): an entity comes after the
	/// entities it points at, entity links last.
	/// </summary>
	public enum GarvetroEntityId
	{
		Category,
		Group,
		Keyword,
		Library,
		Periodical,
		Person,
		Publisher,
		SeriesTitle,
		Reference,
		KnowledgeItem,
		Location,
		Annotation,
		TaskItem,
		ImportGroup,
		EntityLink
	}
}
