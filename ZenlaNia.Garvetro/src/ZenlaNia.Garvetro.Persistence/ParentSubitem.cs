using System;

namespace ZenlaNia.Garvetro.Persistence
{
	/// <summary>A row of a link table: the entity that owns the list and one entity in it.</summary>
	internal interface IParentSubitem
	{
		Guid ParentId { get; set; }
		Guid SubitemId { get; set; }
	}

	/// <summary>A row of a link table that keeps the list's order.</summary>
	internal interface IParentSubitemWithIndex : IParentSubitem
	{
		int Index { get; set; }
	}

	/// <summary>
	/// A link row of a save map (see ProjectSaver). The class is named after its table
	/// (TableDescriptorId); ParentId, SubitemId and Index fill the table's first, second and third
	/// column. Rows are compared by reference: a save map may hold several rows with equal values.
	/// </summary>
	internal abstract class ParentSubitem : IParentSubitem
	{
		public Guid ParentId { get; set; }
		public Guid SubitemId { get; set; }
	}

	internal abstract class ParentSubitemWithIndex : ParentSubitem, IParentSubitemWithIndex
	{
		public int Index { get; set; }
	}

	internal sealed class ImportGroupReference : ParentSubitem { }

	internal sealed class KnowledgeItemCategory : ParentSubitemWithIndex
	{
		public Guid CategoryId { get => ParentId; set => ParentId = value; }
	}

	internal sealed class KnowledgeItemGroup : ParentSubitem { }

	internal sealed class KnowledgeItemKeyword : ParentSubitemWithIndex
	{
		public Guid KeywordId { get => ParentId; set => ParentId = value; }
	}

	internal sealed class ReferenceAuthor : ParentSubitemWithIndex { }

	internal sealed class ReferenceCategory : ParentSubitem { }

	internal sealed class ReferenceCollaborator : ParentSubitemWithIndex { }

	internal sealed class ReferenceEditor : ParentSubitemWithIndex { }

	internal sealed class ReferenceGroup : ParentSubitem { }

	internal sealed class ReferenceKeyword : ParentSubitem { }

	internal sealed class ReferenceOrganization : ParentSubitemWithIndex { }

	internal sealed class ReferenceOthersInvolved : ParentSubitemWithIndex { }

	internal sealed class ReferencePublisher : ParentSubitemWithIndex { }

	internal sealed class ReferenceTranslator : ParentSubitemWithIndex { }

	internal sealed class ReferenceReference : ParentSubitem
	{
		public Guid ParentReferenceId { get => ParentId; set => ParentId = value; }
		public Guid ChildReferenceId { get => SubitemId; set => SubitemId = value; }
	}

	internal sealed class SeriesTitleEditor : ParentSubitemWithIndex { }
}
