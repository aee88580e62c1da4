using Breeze.ContextProvider;
using ZenlaNia.Collections;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenlaNia.Garvetro
{
    /// <summary>
    /// <para>Represents all <see cref="TaskItem">TaskItems</see> in a project.</para>
    /// </summary>
    public class ProjectAllTaskItemsCollection : GarvetroEntityCollection<TaskItem>
    {
        private HashSet<TaskItem> _entityHashSet = new HashSet<TaskItem>();
        private Dictionary<Guid, TaskItem> _idDictionary = new Dictionary<Guid, TaskItem>();
        #region Constructors

        internal ProjectAllTaskItemsCollection(Project project) : base(true, false, true, false, project)
        {
        }

        #endregion Constructors

        #region Events

        #endregion Events

        #region Properties

        internal override HashSet<TaskItem> EntityHashSet => _entityHashSet;


        internal override Dictionary<Guid, TaskItem> IdDictionary => _idDictionary;

        #endregion Properties

        #region Methods

        #region Eventhandler

        /// <summary>
        /// <para>Handles the functionality after all <see cref="GarvetroEntity"/> objects are deserialized.</para>
        /// </summary>
        protected override void OnAfterInitializeBulk()
        {
            // Rebuilds the lookups after bulk loading; a duplicate task id makes Add throw.
            this._entityHashSet = new HashSet<TaskItem>(this);
            this._idDictionary = new Dictionary<Guid, TaskItem>(Count);
            foreach (var taskItem in this)
                this._idDictionary.Add(taskItem.Id, taskItem);

            base.OnAfterInitializeBulk();
        }

        /// <summary>
        /// <para>Event handler called before inserting a new <see cref="TaskItem"/>: it is tracked as added, as the categories collection tracks its items.</para>
        /// </summary>
        protected override void OnBeforeInsert(int index, TaskItem item)
        {
            Project.PersistenceManager?.TrackAdded(item);
            base.OnBeforeInsert(index, item);
        }

        /// <summary>
        /// <para>Event handler called after inserting a new <see cref="TaskItem"/>.</para>
        /// </summary>
        /// <param name="index">
        /// <para>The index at which <paramref name="item"/> is inserted.</para>
        /// </param>
        /// <param name="item">
        /// <para>The <see cref="TaskItem"/> that was inserted.</para>
        /// </param>
        protected override void OnAfterInsertAfterChangeNotification(int index, TaskItem item)
        {
            this._entityHashSet.Add(item);
            // The indexer replaces any entry with the same id.
            this._idDictionary[item.Id] = item;

            // Handle intra entity link clones:
            if (ClonePool.HasInstance)
            {
                // Links cloned together with this task item are added only after it is in the
                // collection, so their endpoints resolve.
                if (ClonePool.Instance.ContainedIntraEntityLinkClones.TryGetValue(item, out var clones))
                {
                    Project.EntityLinks.AddItemRange(clones);
                }
            }

            base.OnAfterInsertAfterChangeNotification(index, item);
        }

        /// <summary>
        /// <para>Event handler called after removing a <see cref="TaskItem"/> from this <see cref="ProjectAllTaskItemsCollection"/>.</para>
        /// </summary>
        /// <param name="item">
        /// <para>The <see cref="TaskItem"/> that was removed.</para>
        /// </param>
        protected override void OnAfterRemove(TaskItem item)
        {
            // The lookups are cleared first, unlike the category collection, which clears them at
            // the end.
            _entityHashSet.Remove(item);
            this._idDictionary.Remove(item.Id);

            // Remove related annotations as well:
            if (item.Reference != null)
            {
                // Only links with the exact ordinal indication "PdfTaskItem" count as annotation
                // links.
                var entityLinks = Project.EntityLinks
                  .FindLinksForSource(item)
                  .Where(entityLink => entityLink.Indication.Equals("PdfTaskItem", StringComparison.Ordinal));

                var annotations =
                  from entityLink in entityLinks
                  let annotation = entityLink.Target as Annotation
                  where annotation != null
                  select annotation;

                // ToList is needed because removing an annotation can change the links being
                // queried.
                foreach (var annotation in annotations.ToList())
                {
                    // Annotations are removed before the links below, because the links are still
                    // needed to find them.
                    annotation.Location.Annotations.Remove(annotation);
                }
            }

            // Search and remove categorizable entity links in which the taskItem is a target or source.
            var entityLinksForSource = Project.EntityLinks.FindLinksForSource(item);

            if (entityLinksForSource.Any())
            {
                Project.EntityLinks.RemoveRange(entityLinksForSource);
            }

            var entityLinksForTarget = Project.EntityLinks.FindLinksForTarget(item);

            if (entityLinksForTarget.Any())
            {
                Project.EntityLinks.RemoveRange(entityLinksForTarget);
            }

            base.OnAfterRemove(item);
        }

        /// <summary>
        /// <para>Event handler called before removing the specified <paramref name="item"/>.</para>
        /// </summary>
        /// <param name="item">
        /// <para>The <see cref="TaskItem"/> that is removed.</para>
        /// </param>
        protected override void OnBeforeRemove(TaskItem item)
        {
            // A task item that is unbound, or has no persistence manager, is never tracked as
            // deleted.
            if (item.IsBound && Project.PersistenceManager != null)
            {
                // If the task item is removed together with its deleted reference, mark as unchanged:
                if (item.Reference != null && Project.PersistenceManager.GetEntityState(item.Reference)?.HasFlag(EntityState.Deleted) == true)
                {
                    // When the reference is itself deleted, the task item is tracked as unchanged
                    // rather than deleted.
                    Project.PersistenceManager.TrackAsUnchanged(item);
                }
                else
                {
                    Project.PersistenceManager.TrackDeleted(item);
                }
            }
            else
            {
                Project?.PersistenceManager?.TrackAsUnchanged(item);
            }

            base.OnBeforeRemove(item);
        }

        #endregion Eventhandler

        #endregion Methods
    }
}
