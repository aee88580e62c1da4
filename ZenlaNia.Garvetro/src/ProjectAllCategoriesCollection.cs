using ZenlaNia.Collections;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenlaNia.Garvetro
{
    /// <summary>
    /// <para>Represents all <see cref="Category">Categories</see> in a project.</para>
    /// </summary>
    [Serializable]
    public sealed class ProjectAllCategoriesCollection : GarvetroEntityCollection<Category>
    {
        /// <summary>
        /// Built lazily on first lookup and never rebuilt by the insert or remove handlers shown
        /// here, so entries added or removed later are not reflected in either cache.
        /// </summary>
        internal Dictionary<string, Category> _classificationCacheDictionary = null;
        internal Dictionary<string, Category> _fullNameCacheDictionary = null;
        /// <summary>
        /// Mirrors the collection for fast membership tests; kept in step by the bulk, insert and
        /// remove handlers.
        /// </summary>
        private HashSet<Category> _entityHashSet = new HashSet<Category>();
        private Dictionary<Guid, Category> _idDictionary = new Dictionary<Guid, Category>();
        /// <summary>
        /// Each static id maps to exactly one category; the insert handler strips duplicates
        /// beforehand so Add here does not throw.
        /// </summary>
        private Dictionary<Guid, Category> _staticIdsDictionary = new Dictionary<Guid, Category>();
        #region Constructors

        /// <summary>
        /// The same base flags are passed by the task item collection.
        /// </summary>
        internal ProjectAllCategoriesCollection(Project parent) : base(true, false, true, false, parent)
        {

        }

        #endregion Constructors

        #region Events

        /// <summary>
        /// <para>Notifies the <see cref="Project"/> that the collection of all categories has changed.</para>
        /// </summary>
        /// <param name="e">
        /// <para>The <see cref="CollectionChangedEventArgs{Category}"/> describing the change.</para>
        /// </param>
        protected override void OnCollectionChanged(CollectionChangedEventArgs<Category> e)
        {
            // The project is notified before the base handlers run, so project listeners see the
            // change first.
            Project.OnCategoriesChanged(ProjectCategoriesEventArgs.AllCategoriesCollectionChanged(this, e));
            base.OnCollectionChanged(e);
        }

        #endregion Events

        #region Methods

        #region PublicMethods

        /// <summary>
        /// <para>Finds a <see cref="Category"/> with the specified <paramref name="classification"/>.</para>
        /// </summary>
        /// <param name="classification">
        /// <para>The classification of the <see cref="Category"/> to search for.</para>
        /// </param>
        /// <returns>
        /// <para>The found <see cref="Category"/>, or null otherwise.</para>
        /// </returns>
        public Category FindClassification(string classification)
        {
            if (_classificationCacheDictionary == null)
            {
                // ToDictionary throws on a repeated classification, unlike the full-name cache,
                // which keeps the first entry.
                _classificationCacheDictionary = this.ToDictionary(item => item.Classification, item => item);
            }

            // A null classification makes TryGetValue throw ArgumentNullException.
            _classificationCacheDictionary.TryGetValue(classification, out Category category);
            return category;
        }

        /// <summary>
        /// <para>Finds a <see cref="Category"/> with the specified <paramref name="id"/>.</para>
        /// </summary>
        /// <param name="id">
        /// <para>The identifier of the <see cref="Category"/> to search for.</para>
        /// </param>
        /// <returns>
        /// <para>The found <see cref="Category"/>, or null otherwise.</para>
        /// </returns>
        public Category FindIdOrStaticId(Guid id)
        {
            // The live id is checked first; a static id is only tried when no category has that
            // id.
            Category category = FindId(id);

            if (category != null) return category;

            return FindStaticId(id);
        }

        /// <summary>
        /// <para>Finds a <see cref="Category"/> with the specified <paramref name="fullName"/>.</para>
        /// </summary>
        /// <param name="fullName">
        /// <para>The full name of the <see cref="Category"/> to search for.</para>
        /// </param>
        /// <returns>
        /// <para>The found <see cref="Category"/>, or null otherwise.</para>
        /// </returns>
        public Category FindFullName(string fullName)
        {
            if(_fullNameCacheDictionary == null)
            {
                _fullNameCacheDictionary = new Dictionary<string, Category>();
                // On duplicate full names, the first category in collection order wins.
                foreach (var category in this)
                    if (!_fullNameCacheDictionary.ContainsKey(category.FullName))
                        _fullNameCacheDictionary.Add(category.FullName, category);
            }

            // A null full name makes TryGetValue throw ArgumentNullException.
            _fullNameCacheDictionary.TryGetValue(fullName, out var result);
            return result;
        }

        /// <summary>
        /// <para>Finds a <see cref="Category"/> with the specified <paramref name="staticId"/>.</para>
        /// </summary>
        /// <param name="staticId">
        /// <para>The static identifier of the <see cref="Category"/> to search for.</para>
        /// </param>
        /// <returns>
        /// <para>The found <see cref="Category"/>, or null otherwise.</para>
        /// </returns>
        public Category FindStaticId(Guid staticId)
        {
            _staticIdsDictionary.TryGetValue(staticId, out var result);
            return result;
        }

        /// <summary>
        /// <para>Handles the functionality after all internal <see cref="Project"/> objects are deserialized.</para>
        /// </summary>
        protected override void OnAfterInitializeBulk()
        {
            // Rebuilds the lookups in one pass after bulk loading, because the per-item insert
            // handlers do not fill them during that load.
            _entityHashSet = new HashSet<Category>(this);
            // Dictionary.Add throws if two loaded categories share an id.
            _idDictionary = new Dictionary<Guid, Category>(Count);
            foreach (var category in this)
            {
                _idDictionary.Add(category.Id, category);
                foreach (var staticId in category.StaticIds)
                {
                    // The static-id map is added to, not recreated, so a static id already present
                    // from an earlier insert makes Add throw.
                    _staticIdsDictionary.Add(staticId, category);
                }
            }
            base.OnAfterInitializeBulk();
        }

        /// <summary>
        /// <para>Event handler called after adding a new <see cref="Category"/>.</para>
        /// </summary>
        /// <param name="index">
        /// <para>The index at which <paramref name="item"/> is inserted.</para>
        /// </param>
        /// <param name="item">
        /// <para>The <see cref="Category"/> that was added.</para>
        /// </param>
        protected override void OnAfterInsertAfterChangeNotification(int index, Category item)
        {
            _entityHashSet.Add(item);
            // The indexer overwrites, so an existing entry with the same id is replaced rather
            // than throwing.
            _idDictionary[item.Id] = item;
            foreach (var staticId in item.StaticIds)
            {
                // Relies on the insert-before handler having dropped static ids already in use.
                _staticIdsDictionary.Add(staticId, item);
            }

            base.OnAfterInsertAfterChangeNotification(index, item);
        }

        /// <summary>
        /// <para>Event handler called after removing a <see cref="Category"/> from this <see cref="ProjectAllCategoriesCollection"/>.</para>
        /// </summary>
        /// <param name="item">
        /// <para>The <see cref="Category"/> that was removed.</para>
        /// </param>
        protected override void OnAfterRemove(Category item)
        {
            // Static ids are released first so a later insert may reuse them.
            foreach (var staticId in item.StaticIds)
            {
                _staticIdsDictionary.Remove(staticId);
            }

            // Search and remove categorizable entity links in which the category is a target or source.
            List<EntityLink> entityLinks = Project.EntityLinks.FindLinksForSource(item);

            // The Any guards skip RemoveRange when nothing matched.
            if (entityLinks.Any())
            {
                Project.EntityLinks.RemoveRange(entityLinks);
            }

            // Target links are looked up only after the source links are removed, so a link that
            // has the category as both source and target is removed only once.
            entityLinks = Project.EntityLinks.FindLinksForTarget(item);

            if (entityLinks.Any())
            {
                Project.EntityLinks.RemoveRange(entityLinks);
            }

            // ToList snapshots the knowledge items, because removing the category from each item
            // can change the list being enumerated.
            foreach (KnowledgeItem knowledgeItem in item.KnowledgeItems.ToList())
                knowledgeItem.Categories.Remove(item);

            // The private field is tested so that a cache that was never built is not created just
            // to be cleared.
            if (Project._categoryReferencesCache != null)
            {
                // The internal remove is used on each referencing entity's category list; the
                // reference list is copied first for the same enumeration reason.
                if (Project.CategoryReferencesCache.TryGetValue(item, out var references))
                    references.ToList().ForEach(i => i._categories.RemoveItemInternal(item));

                Project.CategoryReferencesCache.Remove(item);
            }

            // Event handlers are released before the reference list is dropped, so the removed
            // category stops receiving notifications.
            if (item._references != null)
            {
                item._references.ReleaseEvents();
                item._references = null;
            }

            // The base lookups are cleared last, so id lookups still find the category while the
            // cleanup above runs.
            this._entityHashSet.Remove(item);
            this._idDictionary.Remove(item.Id);

            base.OnAfterRemove(item);
        }

        /// <summary>
        /// <para>Event handler called before inserting a new <see cref="Category"/>.</para>
        /// </summary>
        /// <param name="index">
        /// <para>The index at which to insert <paramref name="item"/>.</para>
        /// </param>
        /// <param name="item">
        /// <para>The <see cref="Category"/> that is added.</para>
        /// </param>
        protected override void OnBeforeInsert(int index, Category item)
        {
            // Tracked as added before the static ids are adjusted.
            Project.PersistenceManager?.TrackAdded(item);

            // Remove duplicate static IDs:
            foreach (Guid guid in item.StaticIds.ToList())
            {
                if (FindStaticId(guid) != null)
                {
                    item._valueData.StaticIds.Remove(guid);
                }
            }

            // A category with no static id left gets a fresh one, so every inserted category has
            // at least one.
            if (!item.StaticIds.Any())
            {
                item._valueData.StaticIds.Add(Guid.NewGuid());
            }

            base.OnBeforeInsert(index, item);
        }

        /// <summary>
        /// <para>Event handler called before removing the specified <see cref="Category"/>.</para>
        /// </summary>
        /// <param name="item">
        /// <para>The <see cref="Category"/> that is removed.</para>
        /// </param>
        protected override void OnBeforeRemove(Category item)
        {
            Project.PersistenceManager?.TrackDeleted(item);

            base.OnBeforeRemove(item);
        }

        /// <summary>
        /// <para>Reproduces the change that occured on the passed <see cref="ProjectCategoriesEventArgs"/>.</para>
        /// </summary>
        /// <param name="e">
        /// <para>The <see cref="ProjectCategoriesEventArgs"/> whose change should be reproduced.</para>
        /// </param>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void ReproduceCollectionChange(ProjectCategoriesEventArgs e)
        {
            ProjectCategoriesChangeType changeType = e.ChangeType;

            switch (changeType)
            {
                case ProjectCategoriesChangeType.AllCategoriesCollectionChanged:
                    // None change types are skipped for this case; every other type is
                    // replayed.
                    if (e.CollectionChangedEventArgs.ChangeType == CollectionChangeType.None) break;
                    // The first record's trigger is passed to each content replacement; with no
                    // records it is null.
                    var trigger = (e.CollectionChangedEventArgs.Records.Any()) ? e.CollectionChangedEventArgs.Records.First().Trigger : null;
                    ReproduceCollectionChangeUtility.ReproduceCollectionChange(this, e.CollectionChangedEventArgs, ReproduceCollectionChangeOption.AdditionsEditsDeletionsMoves,
                        items => items.CloneCollection(Project, GarvetroEntityCloneOptions.RetainOriginalId),
                        (existingItem, editItem, replaceContentOption) => existingItem.ReplaceContentByEditItem(editItem, replaceContentOption, trigger));
                    break;

                case ProjectCategoriesChangeType.CategoryRepositioned:
                    // The incoming parent is mapped to this project's own instance by id, because
                    // the event carries objects from another project.
                    ICategoryHierarchyParent parentCategory = e.RepositionNewParent is Project ? Project : FindId(((Category)e.RepositionNewParent).Id);
                    // Index 0 means the category goes first under its parent, so there is no
                    // preceding sibling; otherwise the sibling is the category just before the
                    // target index in the new parent.
                    Category siblingCategory = e.RepositionedCategory.Index == 0 ? null : parentCategory.Categories[e.RepositionedCategory.Index - 1];

                    // Throws NullReferenceException if the category's id is not found here.
                    FindId(e.RepositionedCategory.Id).Reposition(parentCategory, siblingCategory);
                    break;

                case ProjectCategoriesChangeType.CollectionInHierarchyChanged:
                    // As in the case above, a None change is skipped here.
                    if (e.CollectionChangedEventArgs.ChangeType == CollectionChangeType.None) break;

                    ICategoryHierarchyParent existingParent = e.Parent is Project ? Project : FindId(((Category)e.Parent).Id);

                    switch (e.CollectionChangedEventArgs.ChangeType)
                    {
                        case CollectionChangeType.Addition:
                        case CollectionChangeType.Edit:
                        case CollectionChangeType.Deletion:
                            // Moves and other change types are not replayed for hierarchy
                            // collections.
                            ReproduceCollectionChangeUtility.ReproduceCollectionChange(existingParent.Categories, e.CollectionChangedEventArgs, ReproduceCollectionChangeOption.AdditionsEditsDeletionsMoves,
                            items => items.CloneCollection(existingParent, GarvetroEntityCloneOptions.RetainOriginalId),
                            (existingItem, editItem, replaceContentOption) => existingItem.ReplaceContentByEditItem(editItem, out bool change));
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// <para>Returns a <see cref="string"/> that represents the current <see cref="ProjectAllCategoriesCollection"/>.</para>
        /// </summary>
        /// <returns>
        /// <para>A <see cref="string"/> that represents the current <see cref="ProjectAllCategoriesCollection"/>.</para>
        /// </returns>
        public override string ToString() => this.ToString("\r\n");

        #endregion PublicMethods

        #endregion Methods

        #region Properties

        internal override HashSet<Category> EntityHashSet => _entityHashSet;


        internal override Dictionary<Guid, Category> IdDictionary => _idDictionary;

        /// <summary>
        /// Set and read outside the code shown.
        /// </summary>
        internal bool IsRepositioningCategory { get; set; }

        /// <summary>
        /// <para>Gets the collection of static <see cref="Guid">GUIDs</see> and corresponding <see cref="Category"/>.</para>
        /// </summary>
        internal Dictionary<Guid, Category> StaticIdsDictionary => _staticIdsDictionary;

        #endregion Properties
    }
}
