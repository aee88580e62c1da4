using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using ZenlaNia.Garvetro.Metadata;

namespace ZenlaNia.Garvetro
{
	/// <summary>A category of the category hierarchy of a project; references and knowledge items are put in categories.</summary>
	[DataContract]
	public sealed partial class Category : GarvetroEntity<Category, CategoryPropertyDescriptor, CategoryPropertyId>, ICategoryHierarchyParent
	{
		internal CategoryData _valueData = new CategoryData();

		#region Constructors

		public Category(Project project) : this(project, Guid.Empty, true) { }

		internal Category(Project project, Guid id, bool createNewId) : base(project, id, createNewId)
		{
			_categories = new CategoryHierarchyCollection(this);
		}

		internal Category(Project project, Category template, GarvetroEntityCloneOptions options) : this(project, template.Id, options.CreateNewId)
		{
			_valueData = template._valueData.Clone();
			if (!options.UpdateCreationAndModificationInfo) CloneCreationAndModificationInfo(template);
		}
		#endregion

		#region Properties

		public string Name
		{
			get => _valueData.Name;
			set => Set(ref _valueData.Name, value, CategoryPropertyDescriptor.Name);
		}

		public string Notes
		{
			get => _valueData.Notes;
			set => Set(ref _valueData.Notes, value, CategoryPropertyDescriptor.Notes);
		}

		public override string FullName => string.IsNullOrEmpty(Classification) ? Name : Classification + " " + Name;

		public override string ToString() => FullName;

		/// <summary>True while the category is in the project's hierarchy.</summary>
		public override bool IsBound
		{
			get
			{
				ICategoryHierarchyParent parent = _parent;
				while (parent is Category category) parent = category._parent;
				return parent != null && ReferenceEquals(parent, Project);
			}
		}
		#endregion

		internal CategoryHierarchyCollection _categories;
		internal ICategoryHierarchyParent _parent;

		public Category(Project project, string name) : this(project)
		{
			_valueData.Name = CategoryPropertyDescriptor.Name.Clean(name);
		}

		/// <summary>A new category named <paramref name="name"/> with the given id, for <paramref name="parent"/> (not yet added to it).</summary>
		public Category(ICategoryHierarchyParent parent, Guid id, string name) : this(parent.Project, id, false)
		{
			_valueData.Name = CategoryPropertyDescriptor.Name.Clean(name);
		}

		/// <summary>The subcategories.</summary>
		public CategoryHierarchyCollection Categories => _categories;

		/// <summary>The project (top level) or the category that holds this one; null while it is in none.</summary>
		public ICategoryHierarchyParent Parent => _parent;

		public Category ParentCategory => _parent as Category;

		/// <summary>The position among the parent's categories; -1 while it has no parent.</summary>
		public int Index => _parent == null ? -1 : _parent.Categories.IndexOf(this);

		/// <summary>0 for a top-level category.</summary>
		public int Level => ParentCategory == null ? 0 : ParentCategory.Level + 1;

		public bool HasChildren => _categories.Count != 0;

		/// <summary>The hierarchical number, e.g. "2.1" for the first subcategory of the second top-level category.</summary>
		public string Classification
		{
			get
			{
				if (_parent == null) return string.Empty;
				var own = (Index + 1).ToString(System.Globalization.CultureInfo.InvariantCulture);
				return string.IsNullOrEmpty(_parent.Classification) ? own : _parent.Classification + "." + own;
			}
		}

		/// <summary>Ids under which the category is known in every copy of the project.</summary>
		public List<Guid> StaticIds => _valueData.StaticIds;

		ICategoryHierarchyParent ICategoryHierarchyParent.Parent => _parent;

		/// <summary>The knowledge items in this category.</summary>
		public IEnumerable<KnowledgeItem> KnowledgeItems => Project == null ? Enumerable.Empty<KnowledgeItem>() : Project.AllKnowledgeItems.Where(item => item.Categories.Contains(this));

		/// <summary>The knowledge items in this category in their order there, as the save stores them.</summary>
		internal IEnumerable<KnowledgeItem> _knowledgeItems => KnowledgeItems;

		/// <summary>The names from the top-level category down to this one, joined by " > " (with classifications if asked).</summary>
		public string GetPath(bool includeClassification)
		{
			var names = new List<string>();
			for (var category = this; category != null; category = category.ParentCategory)
				names.Insert(0, includeClassification ? category.FullName : category.Name);
			return string.Join(" > ", names);
		}

		/// <summary>Moves the category under <paramref name="newParent"/>, right after <paramref name="sibling"/> (first if null).</summary>
		public void Reposition(ICategoryHierarchyParent newParent, Category sibling)
		{
			if (newParent == null) throw new ArgumentNullException(nameof(newParent));
			for (var ancestor = newParent as Category; ancestor != null; ancestor = ancestor.ParentCategory)
				if (ReferenceEquals(ancestor, this)) throw new ArgumentException("A category cannot be moved below itself.", nameof(newParent));
			_parent?.Categories.RemoveWithoutDeleting(this);
			var index = sibling == null ? 0 : newParent.Categories.IndexOf(sibling) + 1;
			newParent.Categories.InsertWithoutAdding(index, this);
			OnPropertyChanged(CategoryPropertyDescriptor.Parent, null);
		}

		/// <summary>The categories' list of knowledge items, as it is stored (a navigation property).</summary>
		public static IGarvetroPropertyDescriptor NPropertyKnowledgeItems => CategoryPropertyDescriptor.KnowledgeItems;

		#region Methods

		public override int CompareTo(Category other)
		{
			if (other == null) return -1;
			var result = Index.CompareTo(other.Index);
			return result != 0 ? result : Id.CompareTo(other.Id);
		}
		#endregion
	}

	/// <summary>The stored values of a <see cref="Category"/>.</summary>
	[Serializable]
	internal sealed class CategoryData
	{
		public string Name = string.Empty;
		public string Notes = string.Empty;
		public List<Guid> StaticIds = new List<Guid>();
		public string ReservedData = string.Empty;

		public CategoryData Clone()
		{
			var clone = (CategoryData)MemberwiseClone();
			clone.StaticIds = new List<Guid>(StaticIds);
			return clone;
		}
	}
}
