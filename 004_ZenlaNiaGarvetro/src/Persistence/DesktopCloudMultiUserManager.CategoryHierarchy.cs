using System;
using System.Collections.Generic;
using System.Linq;
using Breeze.ContextProvider;
using ZenlaNia.Garvetro.Metadata;

namespace ZenlaNia.Garvetro.Persistence
{
	/// <summary>
	/// The steps of the category hierarchy's sync that UpdateCategoryHierarchy runs on the tree of
	/// <see cref="SyncCategory"/> that another user saved (the steps' work is in <see cref="CategorySynchronization"/>), and the
	/// key a keyword will have once the incoming values are taken over.
	/// </summary>
	internal partial class DesktopCloudMultiUserManager
	{
		/// <summary>The category hierarchy sync of the batch, over the tree whose root UpdateCategoryHierarchy built.</summary>
		private CategorySynchronization _categorySynchronization;

		/// <summary>The key <paramref name="keyword"/> will have when the incoming values are taken over (its name).</summary>
		private string GetKeyPreview(Keyword keyword, IEnumerable<PropertyValuePair<Keyword>> propertyValues)
		{
			var name = propertyValues.LastOrDefault(pair => pair.Property == KeywordPropertyDescriptor.Name);
			return name == null ? keyword.Key : KeywordPropertyDescriptor.Name.Clean(Convert.ToString(name.Value));
		}

		/// <summary>Puts each level of the tree in the order the other user saved (their Index).</summary>
		private void SortCategories(List<SyncCategory> categories)
		{
			var sorted = categories.OrderBy(category => category.Index).ToList();
			categories.Clear();
			categories.AddRange(sorted);
			foreach (var category in categories)
				SortCategories(category.Categories);
		}

		/// <summary>
		/// A category that the other user added takes its name along: a category of this project under the same parent that
		/// the other user does not know and that has the name (ignoring case) is renamed to a free one, "Name (2)"..., and
		/// the new name is saved with the next save. Runs for the category and its subcategories.
		/// </summary>
		private void RenameExistingCategoriesWithTheSameName(SyncCategory syncCategory)
		{
			var root = syncCategory;
			while (root.Parent != null) root = root.Parent;
			var knownIds = new HashSet<Guid>(CategorySynchronization.Descendants(root).Select(category => category.Id));

			void Rename(SyncCategory category)
			{
				var parent = category.Parent.IsRoot ? Project : (ICategoryHierarchyParent)category.Parent.ExistingCategory;
				if (category.ExistingCategory == null && parent != null)
				{
					foreach (var existing in parent.Categories.Where(existing => !knownIds.Contains(existing.Id) && string.Equals(existing.Name, category.Name, StringComparison.OrdinalIgnoreCase)).ToList())
					{
						existing.Name = parent.Categories.GetUniqueName(existing.Name, null);
						var entityChange = GetOrCreateEntityChange(existing, EntityState.Modified);
						if (entityChange.EntityState == EntityState.Modified) EntityChangeUtility.SetDirty(entityChange, CategoryPropertyId.Name);
					}
				}
				foreach (var child in category.Categories)
					Rename(child);
			}

			Rename(syncCategory);
		}

		/// <summary>Step 3: the local state joins the tree (categories deleted here leave it, those the other user does not know come in).</summary>
		private void ProcessSyncCategoriesStep3() => _categorySynchronization?.AddLocalState();

		/// <summary>Step 4: the categories that the other user added are created here.</summary>
		private void ProcessSyncCategoriesStep4() => _categorySynchronization?.SynchronizeCategoriesAdd();

		/// <summary>Step 5: the categories go to the parent and position the other user gave them.</summary>
		private void ProcessSyncCategoriesStep5()
		{
			_categorySynchronization?.SynchronizeCategoryParents();
			_categorySynchronization?.SynchronizeCategoryIndices();
		}

		/// <summary>Step 6: the categories that the other user deleted go (those added here below them stay, at the top level).</summary>
		private void ProcessSyncCategoriesStep6() => _categorySynchronization?.SynchronizeCategoriesDelete();

		/// <summary>Step 7: the other user's names, then no two categories of one parent with the same name.</summary>
		private void ProcessSyncCategoriesStep7()
		{
			_categorySynchronization?.SynchronizeCategoriesRename();
			_categorySynchronization?.DeleteDuplicates(Project.Categories);
		}

		/// <summary>Step 8: the categories the sync had to put elsewhere than the other user did are saved with their place.</summary>
		private void ProcessSyncCategoriesStep8() => _categorySynchronization?.MarkRepositionedCategories();

		/// <summary>The categories (and their subcategories) take over the other user's modification info and reserved data.</summary>
		private void UpdateCategories(IEnumerable<Category> categories)
		{
			foreach (var category in categories.ToList())
			{
				var syncCategory = _categorySynchronization?.Find(category);
				if (syncCategory != null && !syncCategory.IsAddedLocally && !syncCategory.IsDeletedRemotely)
				{
					category.ModifiedBy = syncCategory.ModifiedBy;
					category.ModifiedOn = syncCategory.ModifiedOn;
					category._valueData.ReservedData = syncCategory.ReservedData ?? string.Empty;
				}
				UpdateCategories(category.Categories);
			}
		}

		/// <summary>
		/// A category that stands under another parent or at another position than the other user saved (local categories
		/// came in between) is saved with its parent and position, so that the next save makes the server's hierarchy this
		/// one. The end of the hierarchy's sync.
		/// </summary>
		private void AddUpdateCategories()
		{
			if (_categorySynchronization == null) return;
			foreach (var syncCategory in _categorySynchronization.Categories.Where(sc => !sc.IsAddedLocally && !sc.IsDeletedRemotely && sc.ExistingCategory?.Parent != null))
			{
				var category = syncCategory.ExistingCategory;
				var parentChanged = (category.ParentCategory?.Id ?? Guid.Empty) != (syncCategory.Parent?.Id ?? Guid.Empty);
				var indexChanged = category.Index != syncCategory.Index;
				if (!parentChanged && !indexChanged) continue;

				var entityChange = GetOrCreateEntityChange(category, EntityState.Modified);
				if (entityChange.EntityState != EntityState.Modified) continue;
				if (parentChanged) entityChange.OriginalValuesMap[nameof(Category.ParentCategory)] = null;
				if (indexChanged) entityChange.OriginalValuesMap[nameof(Category.Index)] = null;
			}
			_categorySynchronization = null;
		}

		private sealed partial class CategorySynchronization
		{
			private readonly DesktopCloudMultiUserManager qup;
			private readonly SyncCategory root;
			private readonly List<SyncCategory> allSyncCategories;

			/// <param name="manager">The manager whose project is synced.</param>
			/// <param name="root">The tree's root (it stands for the project).</param>
			internal CategorySynchronization(DesktopCloudMultiUserManager manager, SyncCategory root)
			{
				qup = manager;
				this.root = root;
				allSyncCategories = Descendants(root).ToList();
			}

			/// <summary>The tree's categories (the root left out), including those that step 3 added.</summary>
			internal IEnumerable<SyncCategory> Categories => allSyncCategories;

			internal SyncCategory Find(Category category) => allSyncCategories.FirstOrDefault(sc => ReferenceEquals(sc.ExistingCategory, category));

			internal static IEnumerable<SyncCategory> Descendants(SyncCategory category)
			{
				foreach (var child in category.Categories)
				{
					yield return child;
					foreach (var descendant in Descendants(child)) yield return descendant;
				}
			}

			/// <summary>
			/// Joins the local state to the tree. A category the user deleted here leaves it (a subcategory the project still
			/// has moves under its local parent and is saved there; one the other user added stays below it and goes to the
			/// top level when added). A category the project has and the tree lacks comes in at its local place: as added
			/// locally if it is not saved yet, else as deleted remotely (only the top of such a subtree; below it only the
			/// categories added locally, which are kept). Categories with reserved data, which the sync leaves out, stay as
			/// they are.
			/// </summary>
			internal void AddLocalState()
			{
				var persistenceManager = qup.Project.PersistenceManager;
				foreach (var deleted in allSyncCategories.Where(sc => sc.ExistingCategory == null && persistenceManager.GetEntityState(sc.Id) == EntityState.Deleted).ToList())
				{
					allSyncCategories.Remove(deleted);
					deleted.Parent?.Categories.Remove(deleted);
					foreach (var child in deleted.Categories.Where(child => child.ExistingCategory?.Parent != null).ToList())
					{
						deleted.Categories.Remove(child);
						var localParent = child.ExistingCategory.ParentCategory == null ? root : Find(child.ExistingCategory.ParentCategory) ?? root;
						localParent.Categories.Insert(Math.Min(child.ExistingCategory.Index, localParent.Categories.Count), child);
						child.Parent = localParent;
						child.IsRepositioned = true;
					}
				}

				var skipped = new HashSet<Category>();
				var localOnly = qup.Project.AllCategories
					.Where(category => category.Parent != null && Find(category) == null)
					.OrderBy(category => category.Level).ThenBy(category => category.Index)
					.ToList();
				foreach (var category in localOnly)
				{
					if (!string.IsNullOrWhiteSpace(category._valueData.ReservedData) || (category.ParentCategory != null && skipped.Contains(category.ParentCategory)))
					{
						skipped.Add(category);
						continue;
					}

					var isAddedLocally = persistenceManager.GetEntityChange(category)?.EntityState == EntityState.Added;
					var parentCategory = category.ParentCategory;
					var parent = root;
					var insideDeleted = false;
					for (var ancestor = parentCategory; ancestor != null; ancestor = ancestor.ParentCategory)
					{
						var entry = Find(ancestor);
						if (entry == null) continue;
						parent = entry;
						break;
					}
					for (var entry = parent; entry != null && !entry.IsRoot; entry = entry.Parent)
						if (entry.IsDeletedRemotely) insideDeleted = true;

					if (insideDeleted && !isAddedLocally)
					{
						// Goes with the deleted category above it.
						continue;
					}

					var syncCategory = new SyncCategory
					{
						Id = category.Id,
						Name = category.Name,
						ExistingCategory = category,
						IsAddedLocally = isAddedLocally,
						IsDeletedRemotely = !isAddedLocally,
						Parent = parent,
					};
					var index = ReferenceEquals(parent.ExistingCategory, parentCategory) || (parent.IsRoot && parentCategory == null)
						? Math.Min(category.Index, parent.Categories.Count)
						: parent.Categories.Count;
					parent.Categories.Insert(index, syncCategory);
					allSyncCategories.Add(syncCategory);
				}
			}
		}
	}
}
