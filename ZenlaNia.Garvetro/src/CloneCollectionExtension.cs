/*
 * Extension methods that copy a collection of categories, annotations, project entities or
 * reference sub-entities under a new parent. Every overload without a clone option passes
 * GarvetroEntityCloneOption.CreateNewId to its matching overload. That overload builds a ClonePool
 * from the source collection, the new parent and the option, then asks the same pool for clones of
 * that same collection. The pool therefore both receives and serves the entities being copied.
 */
using System.Collections.Generic;

namespace ZenlaNia.Garvetro
{
	public static class CloneCollectionExtension
	{
		#region Methods

		public static List<Category> Clone(this IList<Category> collection, ICategoryHierarchyParent newParent)
		{
			// With an IList<Category> argument, this call binds to the internal IList overload
			// below rather than the IEnumerable<Category> one, because IList is the more specific
			// type.
			return Clone(collection, newParent, GarvetroEntityCloneOption.CreateNewId);
		}

		internal static List<Category> Clone(this IList<Category> collection, ICategoryHierarchyParent newParent, GarvetroEntityCloneOption cloneOption)
		{
			// Unlike the other overloads, this builds the pool through its constructor with an
			// extra true argument. The casts route both the constructor and GetClones to their
			// IEnumerable<Category> forms.
			var clonePool = new ClonePool((IEnumerable<Category>)collection, newParent, true, cloneOption);
			return clonePool.GetClones((IEnumerable<Category>)collection);
		}

		public static List<Annotation> Clone(this IList<Annotation> collection, Location newParent)
		{
			return Clone(collection, newParent, GarvetroEntityCloneOption.CreateNewId);
		}

		public static List<Annotation> Clone(this IList<Annotation> collection, Location newParent, GarvetroEntityCloneOption cloneOption)
		{
			var clonePool = ClonePool.Create((IEnumerable<Annotation>)collection, newParent, cloneOption);
			return clonePool.GetClones((IEnumerable<Annotation>)collection);
		}

		/// <summary>
		/// T must be a GarvetroEntity that also implements IProjectEntity&lt;T&gt;.
		/// </summary>
		public static List<T> Clone<T>(this IEnumerable<T> collection, Project newParent) where T : GarvetroEntity, IProjectEntity<T>
		{
			return Clone(collection, newParent, GarvetroEntityCloneOption.CreateNewId);
		}

		public static List<T> Clone<T>(this IEnumerable<T> collection, Project newParent, GarvetroEntityCloneOption cloneOption) where T : GarvetroEntity, IProjectEntity<T>
		{
			var clonePool = ClonePool.Create(collection, newParent, cloneOption);
			return clonePool.GetClones(collection);
		}

		public static List<Category> Clone(this IEnumerable<Category> collection, ICategoryHierarchyParent newParent, GarvetroEntityCloneOption cloneOption)
		{
			var clonePool = ClonePool.Create(collection, newParent, cloneOption);
			return clonePool.GetClones(collection);
		}

		/// <summary>
		/// Here T must implement IReferenceSubEntity&lt;T&gt;, so the clones are placed under a
		/// Reference.
		/// </summary>
		public static List<T> Clone<T>(this IList<T> collection, Reference newParent) where T : GarvetroEntity, IReferenceSubEntity<T>
		{
			return Clone(collection, newParent, GarvetroEntityCloneOption.CreateNewId);
		}

		public static List<T> Clone<T>(this IList<T> collection, Reference newParent, GarvetroEntityCloneOption cloneOption) where T : GarvetroEntity, IReferenceSubEntity<T>
		{
			var clonePool = ClonePool.Create(collection, newParent, cloneOption);
			return clonePool.GetClones(collection);
		}
		#endregion
	}
}
