using System;

namespace ZenlaNia.Garvetro
{
	/// <summary>The kind of entity that a <see cref="RecycleBinItem"/> holds.</summary>
	public enum RecycleBinEntityType
	{
		Reference,
		KnowledgeItem,
		TaskItem,
		Location,
		Annotation,
		Category,
		Keyword,
		Person,
		Periodical,
		Publisher,
		SeriesTitle,
		Library,
		Group
	}

	/// <summary>
	/// A deleted entity kept in the project's recycle bin (<see cref="IRecycleBinStorage"/>), whose serialized data
	/// the storage holds under <see cref="Id"/>; <see cref="ProcessRecycleBinItemsTask"/> hands a list of them to the
	/// cloud as JSON.
	/// </summary>
	public class RecycleBinItem
	{
		public Guid Id { get; set; }

		public RecycleBinEntityType EntityType { get; set; }
	}
}
