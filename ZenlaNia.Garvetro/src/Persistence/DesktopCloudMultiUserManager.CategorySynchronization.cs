/*
 * Merges a remote category tree, held as SyncCategory nodes in allSyncCategories under root, into
 * the local project's category hierarchy. It adds categories that exist only remotely, moves and
 * reorders categories, deletes categories removed remotely, takes remote renames, and gives
 * duplicate names unique replacements. Most queries pair a local category with its sync node
 * through ExistingCategory and sort by Level, then IndexDynamic(false), so parents are handled
 * before their children. SynchronizeCategoriesAdd must run before SynchronizeCategoryParents,
 * because it sets ExistingCategory and the IsAddedRemotely and IsParentDeletedLocally flags that
 * the later query reads. Several steps edit the persistence manager's ChangeMap and LiveMap so
 * that values set by the sync itself are not tracked as local edits.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Breeze.ContextProvider;

namespace ZenlaNia.Garvetro.Persistence;

internal partial class DesktopCloudMultiUserManager : DesktopMultiUserManager
{
    #region SyncCategories

    private sealed partial class CategorySynchronization
    {
        /// <summary>
        /// Left-joins the non-root sync nodes against local categories and keeps the nodes with no
        /// local match, which are the remote-only ones. Each becomes a new Category with the sync
        /// Id, audit fields, reserved data and static ids. The level ordering ensures a parent is
        /// created before its children look it up by Id.
        /// </summary>
        internal void SynchronizeCategoriesAdd()
        {
            //use order by level of hierarchy to be sure parent categories are added first
            var addedRemotelySyncCategories = from sc in allSyncCategories
                                              where !sc.IsRoot
                                              join existing in manager.Project.AllCategories on sc.ExistingCategory equals existing into joined
                                              from match in joined.DefaultIfEmpty()
                                              where match == null
                                              orderby sc.Level, sc.IndexDynamic(false)
                                              select sc;

            foreach (var sc in addedRemotelySyncCategories.ToList())
            {
                // Read by SynchronizeCategoryParents to skip categories that this method
                // re-parented under the root.
                sc.IsAddedRemotely = true;
                ICategoryHierarchyParent parent = sc.Parent.IsRoot ? (ICategoryHierarchyParent)manager.Project : manager.Project.AllCategories.FindId(sc.Parent.Id);

                // The remote parent's Id is not among the local categories, so it is flagged as
                // locally deleted. The category is attached to the project, and the sync tree is
                // rewired to match so later index calculations see it under root.
                if (parent == null)
                {
                    sc.IsParentDeletedLocally = true;
                    parent = manager.Project;
                    sc.Parent.Categories.Remove(sc);
                    //If this category's parent is locally deleted, we move this category to the root category of the local database
                    root.Categories.Add(sc);
                    sc.Parent = root;
                }

                var category = new Category(parent, sc.Id, sc.Name);
                category.CreatedBy = sc.CreatedBy;
                category.CreatedOn = sc.CreatedOn;
                category.ModifiedBy = sc.ModifiedBy;
                category.ModifiedOn = sc.ModifiedOn;
                category._valueData.ReservedData = sc.ReservedData;
                category._valueData.StaticIds = sc.StaticIds;
                // Clamps the insert position to the current count. For example, IndexDynamic(true)
                // = 5 with only 3 siblings inserts at 3, which appends.
                parent.Categories.Insert(Math.Min(sc.IndexDynamic(true), parent.Categories.Count), category);
                // Links the node to the new category so the later joins and
                // Parent.ExistingCategory lookups find it.
                sc.ExistingCategory = category;
            }
        }

        /// <summary>
        /// Selects linked categories whose local parent Id differs from the sync parent Id. A
        /// top-level local category counts as Guid.Empty. Categories that SynchronizeCategoriesAdd
        /// placed under root because their parent was deleted are excluded, so they stay where that
        /// method put them.
        /// </summary>
        internal void SynchronizeCategoryParents()
        {
            //use order by level of hierarchy to be sure parent categories are updated first
            var repositionedRemoteCategories = from existing in manager.Project.AllCategories
                                               join sc in allSyncCategories on existing equals sc.ExistingCategory
                                               where !(sc.IsAddedRemotely && sc.IsParentDeletedLocally) &&
                                                     (existing.ParentCategory?.Id ?? Guid.Empty) != sc.Parent?.Id
                                               orderby sc.Level, sc.IndexDynamic(false)
                                               select (Category: existing, SyncCategory: sc);

            foreach (var child in repositionedRemoteCategories.ToList())
            {
                // fix up change tracking for roundtrip with remote server
                var entityChange = ChangeMapUtility.GetEntityChange(manager.Project.PersistenceManager.ChangeMap, child.Category);
                entityChange?.OriginalValuesMap?.Remove(nameof(Category.ParentCategory));
                entityChange?.OriginalValuesMap?.Remove(nameof(Category.Index));

                var entityChangeLive = ChangeMapUtility.GetEntityChange(manager.Project.PersistenceManager.LiveMap, child.Category);
                entityChangeLive?.OriginalValuesMap?.Remove(nameof(Category.ParentCategory));
                entityChangeLive?.OriginalValuesMap?.Remove(nameof(Category.Index));

                //get ICategoryHierarchyParent when top category
                var parent = child.SyncCategory.Parent.IsRoot ? (ICategoryHierarchyParent)manager.Project : child.SyncCategory.Parent.ExistingCategory;
                var index = child.SyncCategory.IndexDynamic(true);
                // A category at index 0 gets no predecessor. At index 2 the predecessor is
                // parent.Categories[1].
                var predecessor = index == 0 ? null : parent.Categories[index - 1];
                child.Category.Reposition(parent, predecessor);
            }
        }

        /// <summary>
        /// Runs on categories already under their right parent and fixes only their order among
        /// siblings. Only the Index entry is cleared from change tracking, because the parent is
        /// unchanged. Level and sibling order mean earlier siblings are placed before the later
        /// ones that use them as predecessors.
        /// </summary>
        internal void SynchronizeCategoryIndices()
        {
            var repositionCategories = from existing in manager.Project.AllCategories
                                       join sc in allSyncCategories on existing equals sc.ExistingCategory
                                       where !sc.IsDeletedRemotely && existing.Index != sc.IndexDynamic(true)
                                       orderby sc.Level, sc.IndexDynamic(false)
                                       select (Category: existing, SyncCategory: sc);

            foreach (var c in repositionCategories.ToList())
            {
                // fix up change tracking for roundtrip with remote server
                ChangeMapUtility.GetEntityChange(manager.Project.PersistenceManager.ChangeMap, c.Category)?.OriginalValuesMap?.Remove(nameof(Category.Index));
                ChangeMapUtility.GetEntityChange(manager.Project.PersistenceManager.LiveMap, c.Category)?.OriginalValuesMap?.Remove(nameof(Category.Index));

                //get ICategoryHierarchyParent when top category
                var parent = c.SyncCategory.Parent.IsRoot ? (ICategoryHierarchyParent)manager.Project : c.SyncCategory.Parent.ExistingCategory;
                var index = c.SyncCategory.IndexDynamic(true);
                var predecessor = index == 0 ? null : parent.Categories[index - 1];
                parent.Categories.Move(c.Category, predecessor);
            }
        }

        internal void SynchronizeCategoriesDelete()
        {
            // Sorted by level so an ancestor is visited before its descendants. The recursive call
            // also visits descendants, so a node can be reached more than once.
            var deletedRemotelySyncCategories = allSyncCategories.Where(sc => sc.IsDeletedRemotely).OrderBy(sc => sc.Level).ThenBy(sc => sc.IndexDynamic(false));
            foreach (var sc in deletedRemotelySyncCategories.ToList())
            {
                DeleteRemotelySyncCategory(sc);
            }
        }

        /// <summary>
        /// Locally added categories inside a remotely deleted subtree are kept. If the node's
        /// parent is also locally added, the node stays with that parent. Otherwise it is moved
        /// after the last top-level project category.
        /// </summary>
        internal void DeleteRemotelySyncCategory(SyncCategory syncCategory)
        {
            //this means: if is subcat of locally added "tree" (remote side doesn't know it at all).
            if (syncCategory.IsAddedLocally)
            {
                if (syncCategory.Parent.IsAddedLocally) return;
                syncCategory.ExistingCategory.Reposition(manager.Project, manager.Project.Categories.Last());
            }

            // Children are handled before this node is removed, so locally added descendants are
            // moved out first.
            if (syncCategory.HasCategories)
                foreach (var child in syncCategory.Categories)
                    DeleteRemotelySyncCategory(child);

            if (!syncCategory.IsAddedLocally)
            {
                // Only categories the remote side knew are removed, both from the hierarchy and
                // from ChangeMap and LiveMap.
                syncCategory.ExistingCategory.Parent.Categories.Remove(syncCategory.ExistingCategory);
                manager.Project.PersistenceManager.ChangeMap.Remove(syncCategory.ExistingCategory);
                ConcurrentCollectionUtility.Remove(manager.Project.PersistenceManager.LiveMap, (object)syncCategory.ExistingCategory);
            }
        }

        internal void SynchronizeCategoriesRename()
        {
            // Takes remote names for categories known on both sides. The comparison is ordinal, so
            // a change in case alone counts as a rename. A local rename recorded in ChangeMap
            // wins, and that category is skipped.
            var renamedRemotelySyncCategories = from existing in manager.Project.AllCategories
                                                join sc in allSyncCategories on existing equals sc.ExistingCategory
                                                where !sc.IsDeletedRemotely && !sc.IsAddedLocally && !existing.Name.Equals(sc.Name, StringComparison.Ordinal)
                                                let change = ChangeMapUtility.GetEntityChange(manager.Project.PersistenceManager.ChangeMap, existing)
                                                let live = ChangeMapUtility.GetEntityChange(manager.Project.PersistenceManager.LiveMap, existing)
                                                // only automatically merge renamed categories if they don't have an own change in same property
                                                where change == null || !change.OriginalValuesMap.ContainsKey(nameof(Category.Name))
                                                select (Category: existing, SyncCategory: sc);

            foreach (var category in renamedRemotelySyncCategories.ToList())
            {
                category.Category.Name = category.SyncCategory.Name;
            }
        }

        /// <summary>
        /// Compares names case-insensitively within one sibling collection. With "Tools", "tools"
        /// and "TOOLS", the first keeps its name and the other two get names from GetUniqueName on
        /// their parent's categories.
        /// </summary>
        internal void DeleteDuplicates(IEnumerable<Category> categories)
        {
            // delete duplicates replacing them with a unique name
            foreach (var duplicates in categories
                .GroupBy(c => c.Name.ToLowerInvariant())
                .Where(g => g.Count() > 1).Select(g => g.ToList()).ToList())
            {
                foreach (var c in duplicates.Skip(1)) // first is the original
                {
                    c.Name = c.Parent.Categories.GetUniqueName(c.Name, null);

                    // fix up change tracking
                    var live = ChangeMapUtility.GetEntityChange(manager.Project.PersistenceManager.LiveMap, c);
                    // A Name entry from LiveMap is dropped for Modified entries. If no other
                    // original values remain, the whole LiveMap entry is removed.
                    if (live is { EntityState: EntityState.Modified })
                    {
                        live.OriginalValuesMap.Remove(nameof(Category.Name));
                        if (!live.OriginalValuesMap.Any())
                        {
                            ConcurrentCollectionUtility.Remove(manager.Project.PersistenceManager.LiveMap, (object)c);
                        }
                    }

                    // Records the new name in ChangeMap as a Modified Name change. A new entry is
                    // created if none exists; otherwise a Name entry is added only when the state
                    // is Modified or Deleted|Modified.
                    var change = ChangeMapUtility.GetEntityChange(manager.Project.PersistenceManager.ChangeMap, c);
                    if (change == null)
                    {
                        change = new EntityChange(EntityState.Modified);
                        change.OriginalValuesMap[nameof(Category.Name)] = null;
                        manager.Project.PersistenceManager.ChangeMap.Add(c, change);
                    }
                    else
                    {
                        var state = change.EntityState;
                        if (state == EntityState.Modified || state == (EntityState.Deleted | EntityState.Modified))
                        {
                            change.OriginalValuesMap[nameof(Category.Name)] = null;
                        }
                    }
                }
            }

            // P[325] - Look for name colliding categories in the same parent
            foreach (var c in categories)
            {
                // Recurses into each child collection, so names are compared only among siblings.
                if (c.HasChildren)
                {
                    DeleteDuplicates(c.Categories);
                }
            }
        }

        /// <summary>
        /// Overwrites any existing ChangeMap entry for each repositioned category with a fresh
        /// Modified change listing ParentCategory and Index.
        /// </summary>
        internal void MarkRepositionedCategories()
        {
            foreach (var sc in allSyncCategories.Where(sc => sc.IsRepositioned))
            {
                var change = new EntityChange(EntityState.Modified);
                change.OriginalValuesMap[nameof(Category.ParentCategory)] = null;
                change.OriginalValuesMap[nameof(Category.Index)] = null;
                manager.Project.PersistenceManager.ChangeMap[sc.ExistingCategory] = change;
            }
        }
    }

    #endregion SyncCategories
}
