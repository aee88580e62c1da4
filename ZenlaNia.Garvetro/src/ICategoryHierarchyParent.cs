namespace ZenlaNia.Garvetro
{
	/// <summary>
	/// A node in a category tree: a project or category that owns child categories. Walking Parent
	/// upward leads toward the root.
	/// </summary>
	public interface ICategoryHierarchyParent
	{
		CategoryHierarchyCollection Categories { get; }
		string Classification { get; }
		/// <summary>
		/// Mirrors IGarvetroEntity.IsBound: false while the node is not yet part of a project.
		/// </summary>
		bool IsBound { get; }
		ICategoryHierarchyParent Parent { get; }
		Project Project { get; }
	}
}
