using System;
using System.Collections.Generic;
using System.Linq;
using ZenlaNia.Collections;

namespace ZenlaNia.Garvetro
{
	public enum ProjectCategoriesChangeType
	{
		/// <summary>Categories were added to, removed from or edited in the project.</summary>
		AllCategoriesCollectionChanged,
		/// <summary>A category moved to another place of the hierarchy.</summary>
		CategoryRepositioned,
		/// <summary>The subcategories of one parent changed.</summary>
		CollectionInHierarchyChanged
	}

	/// <summary>A change of a project's categories, as reported to the project (and replayed in other copies of it).</summary>
	public sealed class ProjectCategoriesEventArgs : EventArgs
	{
		ProjectCategoriesEventArgs(ProjectCategoriesChangeType changeType) => ChangeType = changeType;

		public ProjectCategoriesChangeType ChangeType { get; }

		public CollectionChangedEventArgs<Category> CollectionChangedEventArgs { get; private set; }

		/// <summary>The parent whose subcategories changed (<see cref="ProjectCategoriesChangeType.CollectionInHierarchyChanged"/>).</summary>
		public ICategoryHierarchyParent Parent { get; private set; }

		public Category RepositionedCategory { get; private set; }

		public ICategoryHierarchyParent RepositionNewParent { get; private set; }

		public static ProjectCategoriesEventArgs AllCategoriesCollectionChanged(ProjectAllCategoriesCollection collection, CollectionChangedEventArgs<Category> e)
		{
			return new ProjectCategoriesEventArgs(ProjectCategoriesChangeType.AllCategoriesCollectionChanged) { CollectionChangedEventArgs = e, Parent = collection.Project };
		}

		public static ProjectCategoriesEventArgs CollectionInHierarchyChanged(ICategoryHierarchyParent parent, CollectionChangedEventArgs<Category> e)
		{
			return new ProjectCategoriesEventArgs(ProjectCategoriesChangeType.CollectionInHierarchyChanged) { CollectionChangedEventArgs = e, Parent = parent };
		}

		public static ProjectCategoriesEventArgs CategoryRepositioned(Category category, ICategoryHierarchyParent newParent)
		{
			return new ProjectCategoriesEventArgs(ProjectCategoriesChangeType.CategoryRepositioned) { RepositionedCategory = category, RepositionNewParent = newParent };
		}
	}

	public enum ReproduceCollectionChangeOption
	{
		/// <summary>Replay additions, edits, deletions and moves.</summary>
		AdditionsEditsDeletionsMoves
	}

	/// <summary>How much of an edited copy an entity takes over.</summary>
	public enum ReplaceContentByEditItemOption
	{
		Standard,
		/// <summary>Only the bibliographic values; links and sub-entities stay.</summary>
		SyncBibliographicInformation
	}

	/// <summary>Replays a change of a collection (of another copy of the project) on the matching collection of this one.</summary>
	public static class ReproduceCollectionChangeUtility
	{
		/// <param name="clone">Makes this project's copies of added items.</param>
		/// <param name="replaceContent">Takes the values of an edited item over into the matching existing one.</param>
		public static void ReproduceCollectionChange<T>(NotificationCollection<T> target, CollectionChangedEventArgs<T> e, ReproduceCollectionChangeOption option,
			Func<IEnumerable<T>, List<T>> clone, Action<T, T, ReplaceContentByEditItemOption> replaceContent) where T : GarvetroEntity
		{
			if (e == null || !e.HasRecords) return;
			switch (e.ChangeType)
			{
				case CollectionChangeType.Add:
					var missing = e.Records.Where(record => FindById(target, record.Item.Id) == null).ToList();
					var clones = clone(missing.Select(record => record.Item));
					for (var i = 0; i < clones.Count; i++)
						target.Insert(Math.Max(0, Math.Min(target.Count, missing[i].NewIndex)), clones[i]);
					break;
				case CollectionChangeType.Remove:
				case CollectionChangeType.CollectionCleared:
					target.RemoveRange(e.Records.Select(record => FindById(target, record.Item.Id)).Where(item => item != null).ToList());
					break;
				case CollectionChangeType.Edit:
					foreach (var record in e.Records)
					{
						var existing = FindById(target, record.Item.Id);
						if (existing != null) replaceContent(existing, record.Item, ReplaceContentByEditItemOption.Standard);
					}
					break;
				case CollectionChangeType.Move:
					foreach (var record in e.Records)
					{
						var existing = FindById(target, record.Item.Id);
						if (existing != null) target.Move(target.IndexOf(existing), Math.Max(0, Math.Min(target.Count - 1, record.NewIndex)));
					}
					break;
			}
		}

		static T FindById<T>(IEnumerable<T> items, Guid id) where T : GarvetroEntity => items.FirstOrDefault(item => item.Id == id);
	}

	/// <summary>Replaces a sub-entity of an entity by this project's counterpart of the edited item's one.</summary>
	internal static class ReplaceContentByEditItemUtility
	{
		public static void ReplaceContentByEditItem<T, TSub>(T item, T editItem, Func<T, TSub> getSubItem, Action<T, TSub> setSubItem, ReplaceContentByEditItemOption option)
			where T : GarvetroEntity
			where TSub : class, IGarvetroEntity
		{
			var editSubItem = getSubItem(editItem);
			if (editSubItem == null)
			{
				setSubItem(item, null);
				return;
			}
			var own = item.Project.FindId(editSubItem.Id) as TSub;
			setSubItem(item, own);
		}
	}

	/// <summary>Compares entities by id (null equals null).</summary>
	internal sealed class IdEqualityComparer : IEqualityComparer<IGarvetroEntity>
	{
		public static readonly IdEqualityComparer Default = new IdEqualityComparer();

		public bool Equals(IGarvetroEntity x, IGarvetroEntity y) => x == null ? y == null : y != null && x.Id == y.Id;

		public int GetHashCode(IGarvetroEntity obj) => obj?.Id.GetHashCode() ?? 0;
	}

	public static class CategoryCloneExtension
	{
		/// <summary>This project's copies of categories (e.g. of another copy of the project), for <paramref name="parent"/>.</summary>
		public static List<Category> CloneCollection(this IEnumerable<Category> categories, ICategoryHierarchyParent parent, GarvetroEntityCloneOptions options)
		{
			return categories.Select(category => (Category)ClonePool.Instance.Clone(category, parent.Project, options, false)).ToList();
		}
	}
}
