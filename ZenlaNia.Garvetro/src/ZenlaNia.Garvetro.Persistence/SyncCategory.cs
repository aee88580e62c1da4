using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenlaNia.Garvetro.Persistence
{
	/// <summary>
	/// One category of the category hierarchy as another user saved it (a cloud multi-user sync), in a tree under a
	/// root that stands for the project, beside the local <see cref="ExistingCategory"/> of the same id, if any.
	/// </summary>
	internal sealed class SyncCategory
	{
		public Guid Id { get; set; }

		public string Name { get; set; }

		public string CreatedBy { get; set; }

		public DateTime CreatedOn { get; set; }

		public string ModifiedBy { get; set; }

		public DateTime ModifiedOn { get; set; }

		/// <summary>The position among its siblings as the other user saved it.</summary>
		public int Index { get; set; }

		/// <summary>The ids of the category's knowledge items, as the other user saved them (separated by ';').</summary>
		public string KnowledgeItemIds { get; set; }

		public string ReservedData { get; set; }

		public List<Guid> StaticIds { get; set; } = new List<Guid>();

		/// <summary>The local category of the same id; null while there is none.</summary>
		public Category ExistingCategory { get; set; }

		/// <summary>The tree's root, which stands for the project (its children are the top-level categories).</summary>
		public bool IsRoot { get; set; }

		public SyncCategory Parent { get; set; }

		public List<SyncCategory> Categories { get; } = new List<SyncCategory>();

		public bool HasCategories => Categories.Count != 0;

		/// <summary>0 for a top-level category; -1 for the root and for a category that hangs in no tree under the root.</summary>
		public int Level
		{
			get
			{
				if (IsRoot || Parent == null) return -1;
				if (Parent.IsRoot) return 0;
				var parentLevel = Parent.Level;
				return parentLevel == -1 ? -1 : parentLevel + 1;
			}
		}

		/// <summary>
		/// The position among the parent's categories in the tree as it is now (-1 for none). With
		/// <paramref name="existingOnly"/>, only the siblings before it that stand in the local hierarchy count,
		/// which is its position in the local parent's categories.
		/// </summary>
		public int IndexDynamic(bool existingOnly)
		{
			if (Parent == null) return -1;
			var index = Parent.Categories.IndexOf(this);
			if (!existingOnly || index <= 0) return index;
			return Parent.Categories.Take(index).Count(sibling => sibling.ExistingCategory != null && sibling.ExistingCategory.Parent != null);
		}

		/// <summary>Created locally by the sync.</summary>
		public bool IsAddedRemotely { get; set; }

		/// <summary>Added by the other user under a category that was deleted here; it goes to the top level.</summary>
		public bool IsParentDeletedLocally { get; set; }

		/// <summary>A local category that the other user deleted.</summary>
		public bool IsDeletedRemotely { get; set; }

		/// <summary>A local category that is not saved yet, so the other user cannot know it.</summary>
		public bool IsAddedLocally { get; set; }

		/// <summary>Moved by the sync to another parent than the other user gave it, so its place is saved as a local change.</summary>
		public bool IsRepositioned { get; set; }

		public override string ToString() => IsRoot ? "(root)" : Name;
	}
}
