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
		/// Step 3: the local state joins the sync tree. The tree keeps only what hangs in it (the categories with reserved
		/// data that step 2 took out leave the list too, as do the local categories with reserved data, which the sync
		/// leaves as they are). A category the user deleted here leaves the tree (a subcategory the project still has moves
		/// under its local parent, a place to save; one the other user added stays below it and goes to the top level when
		/// added). The local categories that the other user's hierarchy lacks join it under their local parent: those added
		/// here and not saved yet (the other user cannot know them) and those the other user deleted (only the top of such
		/// a subtree, which goes with all below it but the categories added here).
		/// </summary>
		private void ProcessSyncCategoriesStep3()
		{
			bool IsLeftOut(SyncCategory syncCategory)
			{
				for (var item = syncCategory; item.Parent != null; item = item.Parent)
					if (!item.Parent.Categories.Contains(item)) return true;
				return false;
			}
			SyncCategory Find(Category category) => _allSyncCategories.FirstOrDefault(syncCategory => ReferenceEquals(syncCategory.ExistingCategory, category));

			_allSyncCategories.RemoveAll(IsLeftOut);

			foreach (var deleted in _allSyncCategories.Where(IsDeletedHere).ToList())
			{
				_allSyncCategories.Remove(deleted);
				deleted.Parent?.Categories.Remove(deleted);
				foreach (var child in deleted.Categories.Where(child => child.ExistingCategory?.Parent != null).ToList())
				{
					deleted.Categories.Remove(child);
					var localParent = (child.ExistingCategory.ParentCategory == null ? null : Find(child.ExistingCategory.ParentCategory)) ?? _syncCategoryRoot;
					localParent.Categories.Insert(Math.Min(child.ExistingCategory.Index, localParent.Categories.Count), child);
					child.Parent = localParent;
					child.IsRepositioned = true;
				}
			}

			var leftAsTheyAre = new HashSet<Category>();
			foreach (var category in Project.AllCategoriesInHierarchy.Where(category => Find(category) == null).OrderBy(category => category.Level).ThenBy(category => category.Index).ToList())
			{
				if (!string.IsNullOrWhiteSpace(category._valueData.ReservedData) || (category.ParentCategory != null && leftAsTheyAre.Contains(category.ParentCategory)))
				{
					leftAsTheyAre.Add(category);
					continue;
				}

				var isAddedLocally = Project.PersistenceManager.ChangeMap.GetEntityState(category).HasFlag(EntityState.Added)
					|| Project.PersistenceManager.LiveMap.GetEntityState(category).HasFlag(EntityState.Added);
				var parent = _syncCategoryRoot;
				for (var ancestor = category.ParentCategory; ancestor != null; ancestor = ancestor.ParentCategory)
				{
					var entry = Find(ancestor);
					if (entry == null) continue;
					parent = entry;
					break;
				}
				var insideDeleted = false;
				for (var entry = parent; entry != null && !entry.IsRoot; entry = entry.Parent)
					insideDeleted |= entry.IsDeletedRemotely;
				if (insideDeleted && !isAddedLocally) continue;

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
				var underItsParent = parent.IsRoot ? category.ParentCategory == null : ReferenceEquals(parent.ExistingCategory, category.ParentCategory);
				parent.Categories.Insert(underItsParent ? Math.Min(Math.Max(category.Index, 0), parent.Categories.Count) : parent.Categories.Count, local);
				_allSyncCategories.Add(local);
			}
		}

		/// <summary>A category of the other user's hierarchy that the user deleted here.</summary>
		private bool IsDeletedHere(SyncCategory syncCategory)
			=> syncCategory != null && !syncCategory.IsRoot && syncCategory.ExistingCategory == null && Project.PersistenceManager.GetEntityState(syncCategory.Id) == EntityState.Deleted;

		/// <summary>Step 4: the categories the other user added are made here; one whose parent was deleted here goes to the top level, a place of its own to save.</summary>
		private void ProcessSyncCategoriesStep4()
		{
			_categorySynchronization.SynchronizeCategoriesAdd();
			foreach (var syncCategory in _allSyncCategories.Where(syncCategory => syncCategory.IsParentDeletedLocally)) syncCategory.IsRepositioned = true;
		}

		/// <summary>Step 5: the categories take the parents and places the other user gave them (before the deletions, so that what was added here under a deleted category is still found there).</summary>
		private void ProcessSyncCategoriesStep5()
		{
			_categorySynchronization.SynchronizeCategoryParents();
			_categorySynchronization.SynchronizeCategoryIndices();
		}

		/// <summary>Step 6: the categories the other user deleted go (what was added here under them moves to the top level).</summary>
		private void ProcessSyncCategoriesStep6() => _categorySynchronization.SynchronizeCategoriesDelete();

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
					category._valueData.StaticIds = syncCategory.StaticIds;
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

		/// <summary>The key <paramref name="keyword"/> will have when the incoming values are taken over (its name).</summary>
		private string GetKeyPreview(Keyword keyword, IEnumerable<PropertyValuePair<Keyword>> propertyValues)
		{
			var name = propertyValues.LastOrDefault(pair => pair.Property == Metadata.KeywordPropertyDescriptor.Name);
			return name == null ? keyword.Key : Metadata.KeywordPropertyDescriptor.Name.Clean(Convert.ToString(name.Value));
		}

		private sealed partial class CategorySynchronization
		{
			private readonly DesktopCloudMultiUserManager manager;
			private readonly SyncCategory root;
			private readonly List<SyncCategory> allSyncCategories;

			/// <param name="manager">The manager whose project takes the hierarchy over.</param>
			/// <param name="root">The sync tree's root, which stands for the project.</param>
			/// <param name="allSyncCategories">The tree's categories (the root left out); the steps before the synchronization's own add to it and take from it.</param>
			internal CategorySynchronization(DesktopCloudMultiUserManager manager, SyncCategory root, List<SyncCategory> allSyncCategories)
			{
				this.manager = manager;
				this.root = root;
				this.allSyncCategories = allSyncCategories;
			}
		}
	}
}
