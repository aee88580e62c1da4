/*
 * Prepares a project save by rewriting the change entries in SaveMap before they are persisted.
 * ConsolidateAsync walks SaveMap one entity type at a time. For added entities, and for modified
 * ones whose collection properties are dirty, it adds the link rows those collections need. It
 * also swaps property-level dirty flags for the table columns that actually store them, and marks
 * sort and unique name columns whenever a name part changes. For rich text it keeps the matching
 * ChangesetMap entry's flags in step. ConsolidateCreatedAndModified separately fills in creator,
 * modifier and timestamp values on added and modified entities.
 */
using Breeze.ContextProvider;
using ZenlaNia.Garvetro.Metadata;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ZenlaNia.Garvetro.Persistence
{
    /// <summary>
    /// Holds the project being saved and the two change maps the consolidation steps read and
    /// rewrite. The constructor does not create either map. Derived code must assign SaveMap, and
    /// ChangesetMap for the steps that read it, before any consolidation method runs.
    /// </summary>
    internal abstract class ProjectSaver
    {
        #region Constructors

        /// <summary>
        /// Only stores the project. SaveMap and ChangesetMap stay null until derived code sets
        /// them.
        /// </summary>
        public ProjectSaver(Project project)
        {
            Project = project;
        }

        #endregion

        #region Properties
        /// <summary>
        /// A second set of change entries, keyed by the same entity objects as SaveMap. The
        /// text-format and title steps adjust an entity's flags here in parallel with its SaveMap
        /// entry. Most steps look entities up with TryGetValue, so an entity may be missing. The
        /// Reference step instead reads it with the indexer.
        /// </summary>
        public Dictionary<Object, EntityChange> ChangesetMap { get; protected set; }

        public Project Project { get; }

        /// <summary>
        /// The entries to persist: entity object to change. Consolidation both edits existing
        /// entries and adds new keys such as link rows (for example KnowledgeItemCategory,
        /// ReferenceAuthor, ReferenceReference) with Added or Deleted changes.
        /// </summary>
        public Dictionary<Object, EntityChange> SaveMap { get; protected set; }
        #endregion

        /// <summary>
        /// Runs one pass over SaveMap in a fixed order: categories, keywords, groups, import
        /// groups, libraries, locations, knowledge items, periodicals, persons, publishers,
        /// references, series titles, task items. Category and keyword links are built before the
        /// knowledge-item step, whose base hooks only clear those flags. The unknown-format cases
        /// throw NotImplementedException and abort the rest of the pass. The token is not read.
        /// </summary>
        protected virtual Task ConsolidateAsync(CancellationToken cancellationToken)
        {
            if (true)
            {
                // ToList takes a snapshot because the loop body adds link entries to SaveMap.
                // Without it the loop would enumerate SaveMap while it changes.
                foreach (var categoryPair in SaveMap.OfKeyType<Category>().ToList())
                {
                    IEnumerable<Guid> subitemIds = null;

                    // Ids are gathered only when links will be rebuilt. Knowledge items whose
                    // persistence state has the Deleted flag are left out. A null state counts as
                    // not deleted, so untracked items are kept.
                    if (categoryPair.EntityChange.EntityState == EntityState.Added || (categoryPair.EntityChange.EntityState == EntityState.Modified && categoryPair.EntityChange.IsDirty(CategoryPropertyId.KnowledgeItems)))
                        subitemIds = categoryPair.Entity._knowledgeItems.Where(ki => !(Project.PersistenceManager.GetEntityState(ki)?.HasFlag(EntityState.Deleted) ?? false)).GetIds().ToList();

                    // A new category has no stored links, so the helper adds rows only and writes
                    // no deletion entry.
                    if (categoryPair.EntityChange.EntityState == EntityState.Added)
                        ConsolidateParentSubitemsWithIndex<KnowledgeItemCategory>(categoryPair.Entity.Id, subitemIds, categoryPair.EntityChange.EntityState);
                    else if (categoryPair.EntityChange.EntityState == EntityState.Modified && categoryPair.EntityChange.IsDirty(CategoryPropertyId.KnowledgeItems))
                    {
                        // For a modified category the existing links are removed first. This entry
                        // carries only the category id, and its OriginalValuesMap names the
                        // CategoryID column. The helper then adds the fresh ordered rows.
                        SaveMap.Add(new KnowledgeItemCategory() { CategoryId = categoryPair.Entity.Id }, new EntityChange(EntityState.Deleted) { OriginalValuesMap = { { "CategoryID", null } } });
                        ConsolidateParentSubitemsWithIndex<KnowledgeItemCategory>(categoryPair.Entity.Id, subitemIds, categoryPair.EntityChange.EntityState);
                    }
                    // Cleared for every state. The collection itself is never a column; the links
                    // written above stand in for it.
                    categoryPair.EntityChange.ResetDirty(CategoryPropertyId.KnowledgeItems);
                }

                // Snapshot for the same reason as the category loop: link entries are added inside
                // it.
                foreach (var keywordPair in SaveMap.OfKeyType<Keyword>().ToList())
                {
                    IEnumerable<Guid> subitemIds = null;

                    // Uses the same filter as for categories: knowledge items marked Deleted are
                    // not linked again.
                    if (keywordPair.EntityChange.EntityState == EntityState.Added || (keywordPair.EntityChange.EntityState == EntityState.Modified && keywordPair.EntityChange.IsDirty(KeywordPropertyId.KnowledgeItems)))
                    {
                        subitemIds = keywordPair.Entity._knowledgeItems.Where(ki => !(Project.PersistenceManager.GetEntityState(ki)?.HasFlag(EntityState.Deleted) ?? false)).GetIds().ToList();
                    }

                    switch (keywordPair.EntityChange.EntityState)
                    {
                        // A new keyword only gets its links, numbered from 0, and no deletion
                        // entry.
                        case EntityState.Added:
                            ConsolidateParentSubitemsWithIndex<KnowledgeItemKeyword>(keywordPair.Entity.Id, subitemIds, keywordPair.EntityChange.EntityState);
                            break;
                        case EntityState.Modified:
                            // The sort and unique name columns depend on the name, so both are
                            // marked for writing when it changes.
                            if (keywordPair.EntityChange.IsDirty(KeywordTableFieldId.Name))
                            {
                                keywordPair.EntityChange.SetDirty(KeywordTableFieldId.SortFullName);
                                keywordPair.EntityChange.SetDirty(KeywordTableFieldId.UniqueFullName);
                            }
                            // The deletion entry is a KnowledgeItemKeyword with only the keyword
                            // id set, and its KeywordID field is flagged dirty. The helper then
                            // adds its own deletion entry with the same parent id, followed by the
                            // indexed rows.
                            if (keywordPair.EntityChange.IsDirty(KeywordPropertyId.KnowledgeItems))
                            {
                                var deleteChange = new EntityChange(EntityState.Deleted);
                                deleteChange.SetDirty(KnowledgeItemKeywordTableFieldId.KeywordID);
                                SaveMap.Add(new KnowledgeItemKeyword() { KeywordId = keywordPair.Entity.Id }, deleteChange);
                                ConsolidateParentSubitemsWithIndex<KnowledgeItemKeyword>(keywordPair.Entity.Id, subitemIds, keywordPair.EntityChange.EntityState);
                            }
                            // Reached for every modified keyword, whether or not links were
                            // rebuilt. Keywords in other states keep the flag.
                            keywordPair.EntityChange.ResetDirty(KeywordPropertyId.KnowledgeItems);
                            break;
                    }
                }

                // No entries are added here, so this loop and the other flag-only loops below
                // enumerate without a snapshot.
                foreach (var groupPair in SaveMap.OfKeyType<Group>().ToList())
                {
                    if (groupPair.EntityChange.EntityState == EntityState.Modified && groupPair.EntityChange.IsDirty(GroupTableFieldId.Name))
                    {
                        groupPair.EntityChange.SetDirty(GroupTableFieldId.SortFullName);
                        groupPair.EntityChange.SetDirty(GroupTableFieldId.UniqueFullName);
                    }
                }

                // Only added import groups get their reference rows. Modified import groups are
                // not re-linked in this step. Rows are unindexed, and no deletion is written
                // because the state is Added.
                foreach (var importGroupPair in SaveMap.OfKeyType<ImportGroup>().Where(item => item.EntityChange.EntityState == EntityState.Added).ToList())
                {
                    ConsolidateParentSubitems<ImportGroupReference>(importGroupPair.Entity.Id, ImportGroupPropertyDescriptor.References.GetSubitemIds(importGroupPair.Entity), importGroupPair.EntityChange.EntityState);
                }

                // Abbreviation is part of the derived names, so a change to either it or the name
                // marks both derived columns.
                foreach (var libraryPair in SaveMap.OfKeyType<Library>().Where(item => item.EntityChange.EntityState == EntityState.Modified))
                {
                    if (libraryPair.EntityChange.IsDirty(LibraryPropertyId.Name) || libraryPair.EntityChange.IsDirty(LibraryPropertyId.Abbreviation))
                    {
                        libraryPair.EntityChange.SetDirty(LibraryTableFieldId.SortFullName);
                        libraryPair.EntityChange.SetDirty(LibraryTableFieldId.UniqueFullName);
                    }
                }

                // The property flag is swapped for the foreign-key column. The library reference
                // is stored as LibraryID, so only the column flag should stay dirty.
                foreach (var locationPair in SaveMap.OfKeyType<Location>().Where(item => item.EntityChange.EntityState == EntityState.Modified))
                {
                    if (locationPair.EntityChange.IsDirty(LocationPropertyId.Library))
                    {
                        locationPair.EntityChange.ResetDirty(LocationPropertyId.Library);
                        locationPair.EntityChange.SetDirty(LocationTableFieldId.LibraryID);
                    }
                    // The online-address property is stored through the MirrorsReferencePropertyId
                    // column, so its flag is moved there.
                    if (locationPair.EntityChange.IsDirty(LocationPropertyId.MirrorsReferenceOnlineAddress))
                    {
                        locationPair.EntityChange.SetDirty(LocationTableFieldId.MirrorsReferencePropertyId);
                        locationPair.EntityChange.ResetDirty(LocationPropertyId.MirrorsReferenceOnlineAddress);
                    }
                }

                // Snapshot needed: the groups hook adds KnowledgeItemGroup entries to SaveMap.
                foreach (var knowledgeItemPair in SaveMap.OfKeyType<KnowledgeItem>().ToList())
                {
                    // updateEntityChange stays null when the item has no ChangesetMap entry. Every
                    // call on it below uses ?. so that case skips only the mirror updates.
                    ChangesetMap.TryGetValue(knowledgeItemPair.Entity, out EntityChange updateEntityChange);

                    // The Reference property is saved through the ReferenceID column, so the flag
                    // moves to that column.
                    if (knowledgeItemPair.EntityChange.EntityState == EntityState.Modified && knowledgeItemPair.EntityChange.IsDirty(KnowledgeItemPropertyId.Reference))
                    {
                        knowledgeItemPair.EntityChange.ResetDirty(KnowledgeItemPropertyId.Reference);
                        knowledgeItemPair.EntityChange.SetDirty(KnowledgeItemTableFieldId.ReferenceID);
                    }

                    // The three hooks run for every state. In the base class only the groups hook
                    // writes links. The category and keyword hooks just clear flags, because those
                    // links come from the Category and Keyword loops above.
                    ConsolidateKnowlegeItemCategories(knowledgeItemPair);
                    ConsolidateKnowlegeItemGroups(knowledgeItemPair);
                    ConsolidateKnowlegeItemKeywords(knowledgeItemPair);

                    if (knowledgeItemPair.EntityChange.EntityState == EntityState.Modified)
                    {
                        // The sort name is derived from the core statement and its update type, so
                        // a change to either marks it.
                        if (knowledgeItemPair.EntityChange.IsDirty(KnowledgeItemPropertyId.CoreStatement) ||
                            knowledgeItemPair.EntityChange.IsDirty(KnowledgeItemPropertyId.CoreStatementUpdateType))
                        {
                            knowledgeItemPair.EntityChange.SetDirty(KnowledgeItemTableFieldId.SortFullName);
                        }

                    }

                    if (knowledgeItemPair.EntityChange.EntityState == EntityState.Modified)
                    {
                        // && binds tighter than ||, so the test is (Text and TextSourceTextFormat)
                        // or TextRtf or TextHtml. For example, Text alone does not match; Text
                        // with the format flag matches; TextHtml alone matches.
                        if (knowledgeItemPair.EntityChange.IsDirty(KnowledgeItemPropertyId.Text) && knowledgeItemPair.EntityChange.IsDirty(KnowledgeItemPropertyId.TextSourceTextFormat)
                            || knowledgeItemPair.EntityChange.IsDirty(KnowledgeItemPropertyId.TextRtf)
                            || knowledgeItemPair.EntityChange.IsDirty(KnowledgeItemPropertyId.TextHtml))
                        {
                            // After a match the plain text, formatted column, complexity and
                            // source format are all written together. The Rtf and Html property
                            // flags are cleared because those values are stored through these
                            // fields.
                            knowledgeItemPair.EntityChange.SetDirty(KnowledgeItemPropertyId.Text);
                            knowledgeItemPair.EntityChange.SetDirty(KnowledgeItemTableFieldId.TextFormatted);
                            knowledgeItemPair.EntityChange.SetDirty(KnowledgeItemPropertyId.TextComplexity);
                            knowledgeItemPair.EntityChange.SetDirty(KnowledgeItemPropertyId.TextSourceTextFormat);
                            knowledgeItemPair.EntityChange.ResetDirty(KnowledgeItemPropertyId.TextRtf);
                            knowledgeItemPair.EntityChange.ResetDirty(KnowledgeItemPropertyId.TextHtml);

                            // The ChangesetMap entry is flagged by the source format in force.
                            // Html keeps TextHtml and drops TextRtf, Rtf does the reverse, and
                            // plain text drops both. In every case Text stays marked.
                            switch (knowledgeItemPair.Entity.TextSourceTextFormat)
                            {
                                case TextFormat.Html:
                                    updateEntityChange?.SetDirty(KnowledgeItemPropertyId.Text);
                                    updateEntityChange?.SetDirty(KnowledgeItemPropertyId.TextHtml);
                                    updateEntityChange?.ResetDirty(KnowledgeItemPropertyId.TextRtf);
                                    break;
                                case TextFormat.Rtf:
                                    updateEntityChange?.SetDirty(KnowledgeItemPropertyId.Text);
                                    updateEntityChange?.SetDirty(KnowledgeItemPropertyId.TextRtf);
                                    updateEntityChange?.ResetDirty(KnowledgeItemPropertyId.TextHtml);
                                    break;
                                case TextFormat.Text:
                                    updateEntityChange?.SetDirty(KnowledgeItemPropertyId.Text);
                                    updateEntityChange?.ResetDirty(KnowledgeItemPropertyId.TextHtml);
                                    updateEntityChange?.ResetDirty(KnowledgeItemPropertyId.TextRtf);
                                    break;
                                default:
                                    // Any other format value throws and stops the whole
                                    // consolidation pass, including the entity types that come
                                    // after this one.
                                    throw new NotImplementedException();
                            }

                            // Complexity and source format are marked on the mirror entry for
                            // every handled format.
                            updateEntityChange?.SetDirty(KnowledgeItemPropertyId.TextComplexity);
                            updateEntityChange?.SetDirty(KnowledgeItemPropertyId.TextSourceTextFormat);
                        }
                    }
                }

                // Name, standard abbreviation and ISSN feed the derived names, so a change to any
                // of them marks both columns.
                foreach (var periodicalPair in SaveMap.OfKeyType<Periodical>().Where(item => item.EntityChange.EntityState == EntityState.Modified))
                {
                    if (periodicalPair.EntityChange.IsDirty(PeriodicalPropertyId.Name) || periodicalPair.EntityChange.IsDirty(PeriodicalPropertyId.StandardAbbreviation) || periodicalPair.EntityChange.IsDirty(PeriodicalPropertyId.Issn))
                    {
                        periodicalPair.EntityChange.SetDirty(PeriodicalTableFieldId.SortFullName);
                        periodicalPair.EntityChange.SetDirty(PeriodicalTableFieldId.UniqueFullName);
                    }
                }

                // Any of the seven name parts (first, last, middle, prefix, suffix, abbreviation,
                // title) marks the sort and unique full names.
                foreach (var personPair in SaveMap.OfKeyType<Person>().Where(item => item.EntityChange.EntityState == EntityState.Modified))
                {
                    if (personPair.EntityChange.IsDirty(PersonPropertyId.FirstName) || personPair.EntityChange.IsDirty(PersonPropertyId.LastName) || personPair.EntityChange.IsDirty(PersonPropertyId.MiddleName)
                        || personPair.EntityChange.IsDirty(PersonPropertyId.Prefix) || personPair.EntityChange.IsDirty(PersonPropertyId.Suffix) || personPair.EntityChange.IsDirty(PersonPropertyId.Abbreviation) || personPair.EntityChange.IsDirty(PersonPropertyId.Title))
                    {
                        personPair.EntityChange.SetDirty(PersonTableFieldId.SortFullName);
                        personPair.EntityChange.SetDirty(PersonTableFieldId.UniqueFullName);
                    }
                }

                // A publisher name change marks the two derived-name fields. The field ids used
                // here come from PeriodicalTableFieldId.
                foreach (var publisherPair in SaveMap.OfKeyType<Publisher>().Where(item => item.EntityChange.EntityState == EntityState.Modified))
                {
                    if (publisherPair.EntityChange.IsDirty(PublisherPropertyId.Name))
                    {
                        publisherPair.EntityChange.SetDirty(PeriodicalTableFieldId.SortFullName);
                        publisherPair.EntityChange.SetDirty(PeriodicalTableFieldId.UniqueFullName);
                    }
                }

                // Snapshot needed: author, category, parent and other link entries are added
                // inside the loop.
                foreach (var referencePair in SaveMap.OfKeyType<Reference>().ToList())
                {
                    // Uses the indexer, so every Reference in SaveMap must have a ChangesetMap
                    // entry. A missing one raises KeyNotFoundException. DateForSorting is
                    // un-flagged on that mirror entry for every state.
                    ChangesetMap[referencePair.Entity].ResetDirty(ReferenceTableFieldId.DateForSorting);

                    ChangesetMap.TryGetValue(referencePair.Entity, out EntityChange updateEntityChange);
                    if (referencePair.EntityChange.EntityState == EntityState.Modified)
                    {
                        // Same rich-text pattern as KnowledgeItem.Text, applied to the abstract.
                        // The precedence is (Abstract and AbstractSourceTextFormat) or AbstractRtf
                        // or AbstractHtml.
                        if (referencePair.EntityChange.IsDirty(ReferencePropertyId.Abstract) && referencePair.EntityChange.IsDirty(ReferencePropertyId.AbstractSourceTextFormat)
                            || referencePair.EntityChange.IsDirty(ReferencePropertyId.AbstractRtf)
                            || referencePair.EntityChange.IsDirty(ReferencePropertyId.AbstractHtml))
                        {
                            referencePair.EntityChange.SetDirty(ReferencePropertyId.Abstract);
                            referencePair.EntityChange.SetDirty(ReferenceTableFieldId.AbstractFormatted);
                            referencePair.EntityChange.SetDirty(ReferencePropertyId.AbstractComplexity);
                            referencePair.EntityChange.SetDirty(ReferencePropertyId.AbstractSourceTextFormat);
                            referencePair.EntityChange.ResetDirty(ReferencePropertyId.AbstractRtf);
                            referencePair.EntityChange.ResetDirty(ReferencePropertyId.AbstractHtml);

                            // The format is read from the abstract's own text holder, not from a
                            // property on the reference.
                            switch (referencePair.Entity._abstract.TextSourceTextFormat)
                            {
                                case TextFormat.Html:
                                    updateEntityChange?.SetDirty(ReferencePropertyId.Abstract);
                                    updateEntityChange?.SetDirty(ReferencePropertyId.AbstractHtml);
                                    updateEntityChange?.ResetDirty(ReferencePropertyId.AbstractRtf);
                                    break;
                                case TextFormat.Rtf:
                                    updateEntityChange?.SetDirty(ReferencePropertyId.Abstract);
                                    updateEntityChange?.SetDirty(ReferencePropertyId.AbstractRtf);
                                    updateEntityChange?.ResetDirty(ReferencePropertyId.AbstractHtml);
                                    break;
                                case TextFormat.Text:
                                    updateEntityChange?.SetDirty(ReferencePropertyId.Abstract);
                                    updateEntityChange?.ResetDirty(ReferencePropertyId.AbstractHtml);
                                    updateEntityChange?.ResetDirty(ReferencePropertyId.AbstractRtf);
                                    break;
                                default:
                                    throw new NotImplementedException();
                            }

                            updateEntityChange?.SetDirty(ReferencePropertyId.AbstractComplexity);
                            updateEntityChange?.SetDirty(ReferencePropertyId.AbstractSourceTextFormat);
                        }
                    }

                    // Authors are written as indexed rows, so their order in the collection is
                    // kept. Index 0 is the first author. Added references get rows only. Modified
                    // ones get a deletion entry first and then have the flag cleared.
                    if (referencePair.EntityChange.EntityState == EntityState.Added
                        || (referencePair.EntityChange.EntityState == EntityState.Modified && referencePair.EntityChange.IsDirty(ReferencePropertyId.Authors)))
                    {
                        ConsolidateParentSubitemsWithIndex<ReferenceAuthor>(referencePair.Entity.Id, ReferencePropertyDescriptor.Authors.GetSubitemIds(referencePair.Entity), referencePair.EntityChange.EntityState);
                        if (referencePair.EntityChange.EntityState == EntityState.Modified)
                            referencePair.EntityChange.ResetDirty(ReferencePropertyId.Authors);
                    }

                    // Categories are written without an index, so order is not stored.
                    if (referencePair.EntityChange.EntityState == EntityState.Added
                        || (referencePair.EntityChange.EntityState == EntityState.Modified && referencePair.EntityChange.IsDirty(ReferencePropertyId.Categories)))
                    {
                        ConsolidateParentSubitems<ReferenceCategory>(referencePair.Entity.Id, ReferencePropertyDescriptor.Categories.GetSubitemIds(referencePair.Entity), referencePair.EntityChange.EntityState);
                        if (referencePair.EntityChange.EntityState == EntityState.Modified)
                            referencePair.EntityChange.ResetDirty(ReferencePropertyId.Categories);
                    }

                    // Collaborators are rebuilt with indexes, following the same Added/Modified
                    // rules as authors.
                    if (referencePair.EntityChange.EntityState == EntityState.Added
                        || (referencePair.EntityChange.EntityState == EntityState.Modified && referencePair.EntityChange.IsDirty(ReferencePropertyId.Collaborators)))
                    {
                        ConsolidateParentSubitemsWithIndex<ReferenceCollaborator>(referencePair.Entity.Id, ReferencePropertyDescriptor.Collaborators.GetSubitemIds(referencePair.Entity), referencePair.EntityChange.EntityState);
                        if (referencePair.EntityChange.EntityState == EntityState.Modified)
                            referencePair.EntityChange.ResetDirty(ReferencePropertyId.Collaborators);
                    }

                    // Editors keep their order through indexed rows.
                    if (referencePair.EntityChange.EntityState == EntityState.Added
                        || (referencePair.EntityChange.EntityState == EntityState.Modified && referencePair.EntityChange.IsDirty(ReferencePropertyId.Editors)))
                    {
                        ConsolidateParentSubitemsWithIndex<ReferenceEditor>(referencePair.Entity.Id, ReferencePropertyDescriptor.Editors.GetSubitemIds(referencePair.Entity), referencePair.EntityChange.EntityState);
                        if (referencePair.EntityChange.EntityState == EntityState.Modified)
                            referencePair.EntityChange.ResetDirty(ReferencePropertyId.Editors);
                    }

                    // Evaluation uses the same rich-text flag pattern, with the format read from
                    // the reference's evaluation text holder.
                    if (referencePair.EntityChange.EntityState == EntityState.Modified)
                    {
                        if (referencePair.EntityChange.IsDirty(ReferencePropertyId.Evaluation) && referencePair.EntityChange.IsDirty(ReferencePropertyId.EvaluationSourceTextFormat)
                            || referencePair.EntityChange.IsDirty(ReferencePropertyId.EvaluationRtf)
                            || referencePair.EntityChange.IsDirty(ReferencePropertyId.EvaluationHtml))
                        {
                            referencePair.EntityChange.SetDirty(ReferencePropertyId.Evaluation);
                            referencePair.EntityChange.SetDirty(ReferenceTableFieldId.EvaluationFormatted);
                            referencePair.EntityChange.SetDirty(ReferencePropertyId.EvaluationComplexity);
                            referencePair.EntityChange.SetDirty(ReferencePropertyId.EvaluationSourceTextFormat);
                            referencePair.EntityChange.ResetDirty(ReferencePropertyId.EvaluationRtf);
                            referencePair.EntityChange.ResetDirty(ReferencePropertyId.EvaluationHtml);

                            switch (referencePair.Entity._evaluation.TextSourceTextFormat)
                            {
                                case TextFormat.Html:
                                    updateEntityChange?.SetDirty(ReferencePropertyId.Evaluation);
                                    updateEntityChange?.SetDirty(ReferencePropertyId.EvaluationHtml);
                                    updateEntityChange?.ResetDirty(ReferencePropertyId.EvaluationRtf);
                                    break;
                                case TextFormat.Rtf:
                                    updateEntityChange?.SetDirty(ReferencePropertyId.Evaluation);
                                    updateEntityChange?.SetDirty(ReferencePropertyId.EvaluationRtf);
                                    updateEntityChange?.ResetDirty(ReferencePropertyId.EvaluationHtml);
                                    break;
                                case TextFormat.Text:
                                    updateEntityChange?.SetDirty(ReferencePropertyId.Evaluation);
                                    updateEntityChange?.ResetDirty(ReferencePropertyId.EvaluationHtml);
                                    updateEntityChange?.ResetDirty(ReferencePropertyId.EvaluationRtf);
                                    break;
                                default:
                                    throw new NotImplementedException();
                            }

                            updateEntityChange?.SetDirty(ReferencePropertyId.EvaluationComplexity);
                            updateEntityChange?.SetDirty(ReferencePropertyId.EvaluationSourceTextFormat);
                        }
                    }

                    // Groups are written without an index.
                    if (referencePair.EntityChange.EntityState == EntityState.Added
                        || (referencePair.EntityChange.EntityState == EntityState.Modified && referencePair.EntityChange.IsDirty(ReferencePropertyId.Groups)))
                    {
                        ConsolidateParentSubitems<ReferenceGroup>(referencePair.Entity.Id, ReferencePropertyDescriptor.Groups.GetSubitemIds(referencePair.Entity), referencePair.EntityChange.EntityState);
                        if (referencePair.EntityChange.EntityState == EntityState.Modified)
                            referencePair.EntityChange.ResetDirty(ReferencePropertyId.Groups);
                    }

                    // Keywords are written without an index.
                    if (referencePair.EntityChange.EntityState == EntityState.Added
                        || (referencePair.EntityChange.EntityState == EntityState.Modified && referencePair.EntityChange.IsDirty(ReferencePropertyId.Keywords)))
                    {
                        ConsolidateParentSubitems<ReferenceKeyword>(referencePair.Entity.Id, ReferencePropertyDescriptor.Keywords.GetSubitemIds(referencePair.Entity), referencePair.EntityChange.EntityState);
                        if (referencePair.EntityChange.EntityState == EntityState.Modified)
                            referencePair.EntityChange.ResetDirty(ReferencePropertyId.Keywords);
                    }

                    // Organizations are rebuilt as indexed rows.
                    if (referencePair.EntityChange.EntityState == EntityState.Added
                        || (referencePair.EntityChange.EntityState == EntityState.Modified && referencePair.EntityChange.IsDirty(ReferencePropertyId.Organizations)))
                    {
                        ConsolidateParentSubitemsWithIndex<ReferenceOrganization>(referencePair.Entity.Id, ReferencePropertyDescriptor.Organizations.GetSubitemIds(referencePair.Entity), referencePair.EntityChange.EntityState);
                        if (referencePair.EntityChange.EntityState == EntityState.Modified)
                            referencePair.EntityChange.ResetDirty(ReferencePropertyId.Organizations);
                    }

                    // Others-involved entries are rebuilt as indexed rows.
                    if (referencePair.EntityChange.EntityState == EntityState.Added
                        || (referencePair.EntityChange.EntityState == EntityState.Modified && referencePair.EntityChange.IsDirty(ReferencePropertyId.OthersInvolved)))
                    {
                        ConsolidateParentSubitemsWithIndex<ReferenceOthersInvolved>(referencePair.Entity.Id, ReferencePropertyDescriptor.OthersInvolved.GetSubitemIds(referencePair.Entity),
                            referencePair.EntityChange.EntityState);
                        if (referencePair.EntityChange.EntityState == EntityState.Modified)
                            referencePair.EntityChange.ResetDirty(ReferencePropertyId.OthersInvolved);
                    }

                    // A new reference gets a ReferenceReference row only when GetObjectId yields a
                    // Guid. A null result writes no parent link.
                    if (referencePair.EntityChange.EntityState == EntityState.Added)
                    {
                        var newParent = ReferencePropertyDescriptor.ParentReference.GetObjectId(referencePair.Entity);

                        if (newParent is Guid newParentId)
                        {
                            ReferenceReference entity = new ReferenceReference() { ChildReferenceId = referencePair.Entity.Id, ParentReferenceId = newParentId };
                            SaveMap.Add(entity, new EntityChange(EntityState.Added));
                        }
                    }
                    else if (referencePair.EntityChange.IsDirty(ReferencePropertyId.ParentReference))
                    {
                        // Reached for any non-Added state whose ParentReference flag is set. The
                        // existing parent link is always deleted. The deletion entry carries only
                        // the child id, with ChildReferenceID named in OriginalValuesMap.
                        var newParent = ReferencePropertyDescriptor.ParentReference.GetObjectId(referencePair.Entity);

                        var refRef = new ReferenceReference { ChildReferenceId = referencePair.Entity.Id };
                        var change = new EntityChange(EntityState.Deleted);
                        change.OriginalValuesMap.Add("ChildReferenceID", null);
                        SaveMap.Add(refRef, change);

                        // A new link is added only for a non-null, non-empty parent id. Clearing
                        // the parent therefore leaves just the deletion. Example: parent changed
                        // from P1 to P2 gives Deleted{child} then Added{child, P2}.
                        if (newParent != null && newParent != Guid.Empty)
                        {
                            refRef = new ReferenceReference { ChildReferenceId = referencePair.Entity.Id, ParentReferenceId = (Guid)newParent };
                            SaveMap.Add(refRef, new EntityChange(EntityState.Added));
                        }
                        // The parent is stored in ReferenceReference rows, not on the reference
                        // row, so the flag is cleared.
                        referencePair.EntityChange.ResetDirty(ReferencePropertyId.ParentReference);
                    }

                    // The periodical is stored in the PeriodicalID column, so the flag is moved
                    // there.
                    if (referencePair.EntityChange.EntityState == EntityState.Modified && referencePair.EntityChange.IsDirty(ReferencePropertyId.Periodical))
                    {
                        referencePair.EntityChange.ResetDirty(ReferencePropertyId.Periodical);
                        referencePair.EntityChange.SetDirty(ReferenceTableFieldId.PeriodicalID);
                    }

                    // Publishers are rebuilt as indexed rows.
                    if (referencePair.EntityChange.EntityState == EntityState.Added
                        || (referencePair.EntityChange.EntityState == EntityState.Modified && referencePair.EntityChange.IsDirty(ReferencePropertyId.Publishers)))
                    {
                        ConsolidateParentSubitemsWithIndex<ReferencePublisher>(referencePair.Entity.Id, ReferencePropertyDescriptor.Publishers.GetSubitemIds(referencePair.Entity), referencePair.EntityChange.EntityState);
                        if (referencePair.EntityChange.EntityState == EntityState.Modified)
                            referencePair.EntityChange.ResetDirty(ReferencePropertyId.Publishers);
                    }

                    // The series title is stored in the SeriesTitleID column, so the flag is moved
                    // there.
                    if (referencePair.EntityChange.EntityState == EntityState.Modified && referencePair.EntityChange.IsDirty(ReferencePropertyId.SeriesTitle))
                    {
                        referencePair.EntityChange.ResetDirty(ReferencePropertyId.SeriesTitle);
                        referencePair.EntityChange.SetDirty(ReferenceTableFieldId.SeriesTitleID);
                    }

                    // The plain and tagged forms are written together, and both are marked on the
                    // SaveMap entry and, when present, the ChangesetMap entry.
                    if (referencePair.EntityChange.EntityState == EntityState.Modified && referencePair.EntityChange.IsDirty(ReferencePropertyId.Subtitle))
                    {
                        referencePair.EntityChange.SetDirty(ReferencePropertyId.Subtitle);
                        referencePair.EntityChange.SetDirty(ReferencePropertyId.SubtitleTagged);

                        updateEntityChange?.SetDirty(ReferencePropertyId.Subtitle);
                        updateEntityChange?.SetDirty(ReferencePropertyId.SubtitleTagged);
                    }

                    // Table of contents uses the same rich-text flag pattern, with the format read
                    // from its own text holder.
                    if (referencePair.EntityChange.EntityState == EntityState.Modified)
                    {
                        if (referencePair.EntityChange.IsDirty(ReferencePropertyId.TableOfContents) && referencePair.EntityChange.IsDirty(ReferencePropertyId.TableOfContentsSourceTextFormat)
                            || referencePair.EntityChange.IsDirty(ReferencePropertyId.TableOfContentsRtf)
                            || referencePair.EntityChange.IsDirty(ReferencePropertyId.TableOfContentsHtml))
                        {
                            referencePair.EntityChange.SetDirty(ReferencePropertyId.TableOfContents);
                            referencePair.EntityChange.SetDirty(ReferenceTableFieldId.TableOfContentsFormatted);
                            referencePair.EntityChange.SetDirty(ReferencePropertyId.TableOfContentsComplexity);
                            referencePair.EntityChange.SetDirty(ReferencePropertyId.TableOfContentsSourceTextFormat);
                            referencePair.EntityChange.ResetDirty(ReferencePropertyId.TableOfContentsRtf);
                            referencePair.EntityChange.ResetDirty(ReferencePropertyId.TableOfContentsHtml);

                            switch (referencePair.Entity._tableOfContents.TextSourceTextFormat)
                            {
                                case TextFormat.Html:
                                    updateEntityChange?.SetDirty(ReferencePropertyId.TableOfContents);
                                    updateEntityChange?.SetDirty(ReferencePropertyId.TableOfContentsHtml);
                                    updateEntityChange?.ResetDirty(ReferencePropertyId.TableOfContentsRtf);
                                    break;
                                case TextFormat.Rtf:
                                    updateEntityChange?.SetDirty(ReferencePropertyId.TableOfContents);
                                    updateEntityChange?.SetDirty(ReferencePropertyId.TableOfContentsRtf);
                                    updateEntityChange?.ResetDirty(ReferencePropertyId.TableOfContentsHtml);
                                    break;
                                case TextFormat.Text:
                                    updateEntityChange?.SetDirty(ReferencePropertyId.TableOfContents);
                                    updateEntityChange?.ResetDirty(ReferencePropertyId.TableOfContentsHtml);
                                    updateEntityChange?.ResetDirty(ReferencePropertyId.TableOfContentsRtf);
                                    break;
                                default:
                                    throw new NotImplementedException();
                            }

                            updateEntityChange?.SetDirty(ReferencePropertyId.TableOfContentsComplexity);
                            updateEntityChange?.SetDirty(ReferencePropertyId.TableOfContentsSourceTextFormat);
                        }
                    }

                    // Title and TitleTagged are marked together on both entries.
                    if (referencePair.EntityChange.EntityState == EntityState.Modified && referencePair.EntityChange.IsDirty(ReferencePropertyId.Title))
                    {
                        referencePair.EntityChange.SetDirty(ReferencePropertyId.Title);
                        referencePair.EntityChange.SetDirty(ReferencePropertyId.TitleTagged);

                        updateEntityChange?.SetDirty(ReferencePropertyId.Title);
                        updateEntityChange?.SetDirty(ReferencePropertyId.TitleTagged);
                    }

                    // Title supplement and its tagged form are marked together on both entries.
                    if (referencePair.EntityChange.EntityState == EntityState.Modified && referencePair.EntityChange.IsDirty(ReferencePropertyId.TitleSupplement))
                    {
                        referencePair.EntityChange.SetDirty(ReferencePropertyId.TitleSupplement);
                        referencePair.EntityChange.SetDirty(ReferencePropertyId.TitleSupplementTagged);

                        updateEntityChange?.SetDirty(ReferencePropertyId.TitleSupplement);
                        updateEntityChange?.SetDirty(ReferencePropertyId.TitleSupplementTagged);
                    }

                    // Translators are rebuilt as indexed rows, the last collection handled for a
                    // reference.
                    if (referencePair.EntityChange.EntityState == EntityState.Added
                        || (referencePair.EntityChange.EntityState == EntityState.Modified && referencePair.EntityChange.IsDirty(ReferencePropertyId.Translators)))
                    {
                        ConsolidateParentSubitemsWithIndex<ReferenceTranslator>(referencePair.Entity.Id, ReferencePropertyDescriptor.Translators.GetSubitemIds(referencePair.Entity),
                            referencePair.EntityChange.EntityState);
                        if (referencePair.EntityChange.EntityState == EntityState.Modified)
                            referencePair.EntityChange.ResetDirty(ReferencePropertyId.Translators);
                    }
                }

                // Snapshot needed: editor link entries are added inside the loop.
                foreach (var seriesTitlePair in SaveMap.OfKeyType<SeriesTitle>().ToList())
                {
                    switch (seriesTitlePair.EntityChange.EntityState)
                    {
                        case EntityState.Added:
                            // A new series title gets its ordered editor rows, and no deletion
                            // entry.
                            ConsolidateParentSubitemsWithIndex<SeriesTitleEditor>(seriesTitlePair.Entity.Id, SeriesTitlePropertyDescriptor.Editors.GetSubitemIds(seriesTitlePair.Entity),
                                seriesTitlePair.EntityChange.EntityState);
                            break;
                        case EntityState.Modified:
                            // Name or standard abbreviation changes mark the derived sort and
                            // unique names.
                            if (seriesTitlePair.EntityChange.IsDirty(SeriesTitleTableFieldId.Name) || seriesTitlePair.EntityChange.IsDirty(SeriesTitleTableFieldId.StandardAbbreviation))
                            {
                                seriesTitlePair.EntityChange.SetDirty(SeriesTitleTableFieldId.SortFullName);
                                seriesTitlePair.EntityChange.SetDirty(SeriesTitleTableFieldId.UniqueFullName);
                            }
                            // Dirty editors are replaced: a deletion entry, new indexed rows, then
                            // the flag is cleared.
                            if (seriesTitlePair.EntityChange.IsDirty(SeriesTitlePropertyId.Editors))
                            {
                                ConsolidateParentSubitemsWithIndex<SeriesTitleEditor>(seriesTitlePair.Entity.Id, SeriesTitlePropertyDescriptor.Editors.GetSubitemIds(seriesTitlePair.Entity),
                                    seriesTitlePair.EntityChange.EntityState);
                                seriesTitlePair.EntityChange.ResetDirty(SeriesTitlePropertyId.Editors);
                            }
                            break;
                    }
                }

                // Only modified task items with a dirty Reference flag are visited. Their flag
                // moves to the ReferenceID column.
                foreach (var taskItemPair in SaveMap.OfKeyType<TaskItem>().Where(item => item.EntityChange.EntityState == EntityState.Modified && item.EntityChange.IsDirty(TaskItemPropertyId.Reference)))
                {
                    taskItemPair.EntityChange.ResetDirty(TaskItemPropertyId.Reference);
                    taskItemPair.EntityChange.SetDirty(TaskItemTableFieldId.ReferenceID);
                }
            }

            // All work above is synchronous, so an already completed task is returned.
            return Task.CompletedTask;
        }

        /// <summary>
        /// Fills audit fields on every added or modified GarvetroEntity key in SaveMap, and drops
        /// created-by and created-on flags whose values were cleared. It adds no entries, so it
        /// enumerates without a snapshot. ConsolidateAsync does not call it.
        /// </summary>
        protected void ConsolidateCreatedAndModified()
        {
            foreach (var entityPair in SaveMap.OfKeyType<GarvetroEntity>().Where(e => e.EntityChange.EntityState == EntityState.Modified || e.EntityChange.EntityState == EntityState.Added))
            {
                // The mirror entry may be missing. The ?. calls below then skip it.
                ChangesetMap.TryGetValue(entityPair.Entity, out EntityChange updateEntityChange);

                // New entities get defaults only where a value is missing. Values already set are
                // kept.
                if (entityPair.EntityChange.EntityState == EntityState.Added)
                {
                    if (string.IsNullOrEmpty(entityPair.Entity.CreatedBy))
                        entityPair.Entity.CreatedBy = entityPair.Entity.Project.CurrentUserContactKey;

                    if (string.IsNullOrEmpty(entityPair.Entity.ModifiedBy))
                        entityPair.Entity.ModifiedBy = entityPair.Entity.Project.CurrentUserContactKey;

                    // DateTime.MinValue and Environment.NullDate both count as unset. The default
                    // is local time from DateTime.Now.
                    if (entityPair.Entity.CreatedOn == DateTime.MinValue || entityPair.Entity.CreatedOn == Environment.NullDate)
                        entityPair.Entity.CreatedOn = DateTime.Now;

                    // CreatedOn is settled first, so an empty ModifiedOn takes the same instant.
                    if (entityPair.Entity.ModifiedOn == DateTime.MinValue || entityPair.Entity.ModifiedOn == Environment.NullDate)
                        entityPair.Entity.ModifiedOn = entityPair.Entity.CreatedOn;
                }
                else
                {
                    // A modified entity whose CreatedBy was cleared does not write the empty
                    // value. The flag is dropped on both entries, so the stored creator is kept.
                    if (entityPair.EntityChange.IsDirty(GarvetroEntityPropertyId.CreatedBy) && string.IsNullOrEmpty(entityPair.Entity.CreatedBy))
                    {
                        entityPair.EntityChange.ResetDirty(GarvetroEntityPropertyId.CreatedBy);
                        updateEntityChange?.ResetDirty(GarvetroEntityPropertyId.CreatedBy);
                    }

                    // An unset CreatedOn on a modified entity is likewise kept out of the write,
                    // on both entries.
                    if (entityPair.EntityChange.IsDirty(GarvetroEntityPropertyId.CreatedOn) && (entityPair.Entity.CreatedOn == DateTime.MinValue || entityPair.Entity.CreatedOn == Environment.NullDate))
                    {
                        entityPair.EntityChange.ResetDirty(GarvetroEntityPropertyId.CreatedOn);
                        updateEntityChange?.ResetDirty(GarvetroEntityPropertyId.CreatedOn);
                    }

                    // An empty ModifiedBy is replaced by the current user. The flag stays set, so
                    // the new value is written.
                    if (entityPair.EntityChange.IsDirty(GarvetroEntityPropertyId.ModifiedBy) && string.IsNullOrEmpty(entityPair.Entity.ModifiedBy))
                    {
                        entityPair.Entity.ModifiedBy = entityPair.Entity.Project.CurrentUserContactKey;
                    }

                    // Only a dirty, unset ModifiedOn is filled with the current local time. A set
                    // value, or a clean flag, is left as it is.
                    if (entityPair.EntityChange.IsDirty(GarvetroEntityPropertyId.ModifiedOn))
                    {
                        if (entityPair.Entity.ModifiedOn == DateTime.MinValue || entityPair.Entity.ModifiedOn == Environment.NullDate)
                            entityPair.Entity.ModifiedOn = DateTime.Now;
                    }
                }
            }
        }

        /// <summary>
        /// In the base class this only clears the flag on modified items. Category links come from
        /// the Category loop. Subclasses may override it to write links from this side.
        /// </summary>
        protected virtual void ConsolidateKnowlegeItemCategories(EntityChangePair<KnowledgeItem> item)
        {
            if (item.EntityChange.EntityState == EntityState.Modified)
                item.EntityChange.ResetDirty(KnowledgeItemPropertyId.Categories);
        }

        /// <summary>
        /// Writes unindexed KnowledgeItemGroup rows for new items, and for modified items with
        /// dirty groups. It clears the flag on every modified item, whether or not rows were
        /// written.
        /// </summary>
        protected virtual void ConsolidateKnowlegeItemGroups(EntityChangePair<KnowledgeItem> item)
        {
            if (item.EntityChange.EntityState == EntityState.Added || (item.EntityChange.EntityState == EntityState.Modified && item.EntityChange.IsDirty(KnowledgeItemPropertyId.Groups)))
            {
                ConsolidateParentSubitems<KnowledgeItemGroup>(item.Entity.Id, KnowledgeItemPropertyDescriptor.Groups.GetSubitemIds(item.Entity), item.EntityChange.EntityState);
            }
            if (item.EntityChange.EntityState == EntityState.Modified)
                item.EntityChange.ResetDirty(KnowledgeItemPropertyId.Groups);
        }

        /// <summary>
        /// In the base class this only clears the flag. Keyword links come from the Keyword loop.
        /// </summary>
        protected virtual void ConsolidateKnowlegeItemKeywords(EntityChangePair<KnowledgeItem> item)
        {
            if (item.EntityChange.EntityState == EntityState.Modified)
                item.EntityChange.ResetDirty(KnowledgeItemPropertyId.Keywords);
        }

        /// <summary>
        /// Replaces a parent's unordered link set in SaveMap. Example: parent P, Modified, ids [A,
        /// B] gives Deleted{P}, Added{P,A}, Added{P,B}. With Added the deletion is skipped. With
        /// null ids only the deletion is written. With an empty list on a modified parent, the
        /// deletion is written and nothing else, which clears every link.
        /// </summary>
        private void ConsolidateParentSubitems<T>(Guid parentId, IEnumerable<Guid> subitemIds, EntityState entityState) where T : IParentSubitem, new()
        {
            // The deletion entry sets only ParentId. Its SubitemId is left at the new T's default.
            if (entityState != EntityState.Added)
            {
                var item = new T() { ParentId = parentId };
                var change = new EntityChange(EntityState.Deleted);
                SaveMap.Add(item, change);
            }

            // Null means there are no subitems to add. Any deletion has already been queued.
            if (subitemIds == null)
                return;

            // One Added entry per id, in enumeration order. Repeated ids produce repeated entries.
            foreach (var subitemId in subitemIds)
            {
                var item = new T() { ParentId = parentId, SubitemId = subitemId };
                SaveMap.Add(item, new EntityChange(EntityState.Added));
            }
        }

        /// <summary>
        /// Like ConsolidateParentSubitems, but each row also stores its position. addDeletion
        /// defaults to true, and every call in this class relies on that default.
        /// </summary>
        private void ConsolidateParentSubitemsWithIndex<T>(Guid parentId, IEnumerable<Guid> subitemIds, EntityState entityState, bool addDeletion = true) where T : IParentSubitemWithIndex, new()
        {
            // No deletion for Added parents, or when the caller passes addDeletion as false.
            if (addDeletion && entityState != EntityState.Added)
            {
                T item = new T { ParentId = parentId };
                EntityChange change = new EntityChange(EntityState.Deleted);
                SaveMap.Add(item, change);
            }

            if (subitemIds == null)
                return;

            // Indexes start at 0 and follow enumeration order. For example [A, B, C] gives A=0,
            // B=1, C=2, so the stored order matches the collection's order.
            var index = 0;
            foreach (Guid subItemId in subitemIds)
            {
                T item = new T { ParentId = parentId, SubitemId = subItemId, Index = index };
                SaveMap.Add(item, new EntityChange(EntityState.Added));
                index++;
            }
        }
    }
}
