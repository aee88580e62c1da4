using System;
using System.Linq;
using ZenlaNia.Collections;

namespace ZenlaNia.Garvetro
{
	/// <summary>
	/// The categories directly below a parent (the project or a category), in the user's order. A category added
	/// here becomes part of the project; one removed here leaves it with all its subcategories.
	/// </summary>
	[Serializable]
	public sealed class CategoryHierarchyCollection : GarvetroEntityCollection<Category>
	{
		bool _moving;

		internal CategoryHierarchyCollection(ICategoryHierarchyParent parent) : base(false, false, false, false, parent.Project)
		{
			Parent = parent;
		}

		public ICategoryHierarchyParent Parent { get; }

		/// <summary>Adds a new category of the name and returns it.</summary>
		public Category Add(string name) => Add(new Category(Project, name));

		/// <summary>
		/// <paramref name="name"/> if no category here (other than <paramref name="except"/>) has it, ignoring case; else
		/// the name with the first free number: "Name (2)", "Name (3)"...
		/// </summary>
		public string GetUniqueName(string name, Category except)
		{
			bool IsTaken(string candidate) => this.Any(category => !ReferenceEquals(category, except) && string.Equals(category.Name, candidate, StringComparison.OrdinalIgnoreCase));
			if (!IsTaken(name)) return name;
			for (var number = 2; ; number++)
			{
				var candidate = name + " (" + number + ")";
				if (!IsTaken(candidate)) return candidate;
			}
		}

		/// <summary>Inserts a category that moves here from another parent (no addition to the project).</summary>
		internal void InsertWithoutAdding(int index, Category category)
		{
			_moving = true;
			try { Insert(Math.Min(index, Count), category); }
			finally { _moving = false; }
		}

		/// <summary>Removes a category that moves to another parent (no deletion from the project).</summary>
		internal void RemoveWithoutDeleting(Category category)
		{
			_moving = true;
			try { Remove(category); }
			finally { _moving = false; }
		}

		protected override void OnBeforeInsert(int index, Category item)
		{
			if (!ReferenceEquals(item.Project, Project)) throw new ArgumentException("The category belongs to another project.", nameof(item));
			if (item._parent != null && !_moving) throw new InvalidOperationException("The category is already in the hierarchy; use Reposition to move it.");
			base.OnBeforeInsert(index, item);
		}

		protected override void OnAfterInsert(int index, Category item)
		{
			item._parent = Parent;
			base.OnAfterInsert(index, item);
			if (!_moving && item.IsBound) Project.OnCategoryAdded(item);
		}

		protected override void OnAfterRemove(Category item)
		{
			var wasBound = item.IsBound;
			base.OnAfterRemove(item);
			item._parent = null;
			if (!_moving && wasBound) Project.OnCategoryRemoved(item);
		}
	}
}
