using System;
using System.Collections.Generic;
using System.Linq;
using Breeze.ContextProvider;

namespace ZenlaNia.Garvetro.Persistence
{
	/// <summary>
	/// The steps of taking over another user's category hierarchy (UpdateCategoryHierarchy): steps 1 and 2 build the
	/// sync tree from the diff, these bring the local hierarchy to it through <see cref="CategorySynchronization"/>.
	/// </summary>
	internal partial class DesktopCloudMultiUserManager
	{
		/// <summary>The synchronization of the hierarchy being taken over (set when its sync tree is built).</summary>
		private CategorySynchronization _categorySynchronization;

		private SyncCategory _syncCategoryRoot;

		private List<SyncCategory> _allSyncCategories;

		/// <summary>Puts each level of the sync tree in the order the other user saved (its Index).</summary>
		private static void SortCategories(List<SyncCategory> categories)
		{
			categories.Sort((x, y) => x.Index.CompareTo(y.Index));
			foreach (var category in categories) SortCategories(category.Categories);
		}

		/// <summary>
		/// A category that the other user added under a name that a local category beside it has already (one the other
		/// user does not know) makes the local one take a unique name, so that the two can stand side by side.
		/// </summary>
		private void RenameExistingCategoriesWithTheSameName(SyncCategory syncCategory)
		{
			if (syncCategory.ExistingCategory == null)
			{
				var localSiblings = syncCategory.Parent.IsRoot ? Project.Categories : syncCategory.Parent.ExistingCategory?.Categories;
				var sameName = localSiblings?.FirstOrDefault(category => string.Equals(category.Name, syncCategory.Name, StringComparison.OrdinalIgnoreCase)
					&& !_allSyncCategories.Any(other => ReferenceEquals(other.ExistingCategory, category)));
				if (sameName != null)
				{
					sameName.Name = localSiblings.GetUniqueName(sameName.Name, null);
					GetOrCreateEntityChange(sameName, EntityState.Modified).OriginalValuesMap[nameof(Category.Name)] = null;
				}
			}

			foreach (var child in syncCategory.Categories.ToList()) RenameExistingCategoriesWithTheSameName(child);
		}

		/// <summary>
		/// Step 3: the local categories that the other user's hierarchy lacks join the sync tree under their local parent:
		/// those added here and not saved yet (the other user cannot know them) and those the other user deleted.
		/// </summary>
		private void ProcessSyncCategoriesStep3()
		{
			foreach (var category in Project.AllCategoriesInHierarchy.ToList())
			{
				if (_allSyncCategories.Any(syncCategory => ReferenceEquals(syncCategory.ExistingCategory, category))) continue;

				var isAddedLocally = Project.PersistenceManager.ChangeMap.GetEntityState(category).HasFlag(EntityState.Added)
					|| Project.PersistenceManager.LiveMap.GetEntityState(category).HasFlag(EntityState.Added);
				var parent = category.ParentCategory == null ? _syncCategoryRoot : _allSyncCategories.FirstOrDefault(syncCategory => ReferenceEquals(syncCategory.ExistingCategory, category.ParentCategory)) ?? _syncCategoryRoot;
				var local = new SyncCategory
				{
					Id = category.Id,
					Name = category.Name,
					Index = category.Index,
					ExistingCategory = category,
					IsAddedLocally = isAddedLocally,
					IsDeletedRemotely = !isAddedLocally,
					Parent = parent
				};
				parent.Categories.Insert(Math.Min(Math.Max(category.Index, 0), parent.Categories.Count), local);
				_allSyncCategories.Add(local);
			}
		}

		/// <summary>Step 4: the categories the other user deleted go (what was added here under them moves to the top level).</summary>
		private void ProcessSyncCategoriesStep4() => _categorySynchronization.SynchronizeCategoriesDelete();

		/// <summary>Step 5: the categories the other user added are made here; one whose parent was deleted here goes to the top level, a place of its own to save.</summary>
		private void ProcessSyncCategoriesStep5()
		{
			_categorySynchronization.SynchronizeCategoriesAdd();
			foreach (var syncCategory in _allSyncCategories.Where(syncCategory => syncCategory.IsParentDeletedLocally)) syncCategory.IsRepositioned = true;
		}

		/// <summary>Step 6: the categories take the parents and places the other user gave them.</summary>
		private void ProcessSyncCategoriesStep6()
		{
			_categorySynchronization.SynchronizeCategoryParents();
			_categorySynchronization.SynchronizeCategoryIndices();
		}

		/// <summary>Step 7: the other user's names, then unique names where two siblings now share one.</summary>
		private void ProcessSyncCategoriesStep7()
		{
			_categorySynchronization.SynchronizeCategoriesRename();
			_categorySynchronization.DeleteDuplicates(Project.Categories);
		}

		/// <summary>Step 8: the places that differ from the other user's are saved as local changes.</summary>
		private void ProcessSyncCategoriesStep8() => _categorySynchronization.MarkRepositionedCategories();

		/// <summary>The categories that the other user changed take over its creation and modification data, reserved data and static ids.</summary>
		private void UpdateCategories(IEnumerable<Category> categories)
		{
			foreach (var category in categories)
			{
				var syncCategory = _allSyncCategories.FirstOrDefault(item => ReferenceEquals(item.ExistingCategory, category));
				if (syncCategory != null && !syncCategory.IsAddedLocally && !syncCategory.IsDeletedRemotely && !syncCategory.IsAddedRemotely)
				{
					category.ModifiedBy = syncCategory.ModifiedBy;
					category.ModifiedOn = syncCategory.ModifiedOn;
					category._valueData.ReservedData = syncCategory.ReservedData;
					category._valueData._staticIds = syncCategory.StaticIds;
				}
				UpdateCategories(category.Categories);
			}
		}

		/// <summary>Ends the hierarchy's synchronization: the sync tree is let go.</summary>
		private void AddUpdateCategories()
		{
			_categorySynchronization = null;
			_syncCategoryRoot = null;
			_allSyncCategories = null;
		}
	}
}
