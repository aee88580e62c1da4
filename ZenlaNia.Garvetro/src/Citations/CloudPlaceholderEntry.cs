/*
 * Holds one entry of a cloud placeholder, plus a read-only collection type for such entries. An
 * entry names its reference by ReferenceId and resolves it through AssignReference, and its Index
 * is its position in the owning placeholder's sorted entries.
 * CloudPlaceholderEntryReadOnlyCollection exposes its wrapped list internally so the placeholder
 * can clear, refill and sort it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ZenlaNia.Garvetro.Metadata;

namespace ZenlaNia.Garvetro.Citations
{
    public class CloudPlaceholderEntry : PlaceholderEntry
    {
        #region Fields

        CloudPlaceholder _placeholder;

        #endregion
        #region Constructors
        public CloudPlaceholderEntry()
        {
        }
        #endregion
        #region Properties
        internal CloudPlaceholder CloudPlaceholder { get => _placeholder; set => _placeholder = value; }
        public string Id { get; set; }
        /// <summary>
        /// Needs the owning placeholder to be set, and changes whenever that placeholder re-sorts
        /// its entries.
        /// </summary>
        public override int Index
        {
            get
            {
                return this._placeholder.EntriesSorted.IndexOf( this );
            }
        }
        public override Placeholder Placeholder
        {
            get
            {
                return this._placeholder;
            }
        }
        public Guid ReferenceId { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// If the project has no item with ReferenceId, Reference keeps its previous value; a found
        /// item that is not a Reference makes the cast throw.
        /// </summary>
        internal void AssignReference(Project project)
        {
            var reference = project.FindId(this.ReferenceId);
            if (reference != null)
                Reference = (Reference) reference;
        }
        #endregion
    }

    public class CloudPlaceholderEntryReadOnlyCollection : ReadOnlyCollection<CloudPlaceholderEntry>
    {
        #region Constructors
        internal CloudPlaceholderEntryReadOnlyCollection() : base( new List<CloudPlaceholderEntry>() )
        { }

        internal CloudPlaceholderEntryReadOnlyCollection( List<CloudPlaceholderEntry> list ) : base( list )
        { }

        #endregion
        #region Properties
        /// <summary>
        /// Both constructors wrap a List, so this cast yields that list, and changes made through
        /// it show in the read-only view.
        /// </summary>
        internal List<CloudPlaceholderEntry> ItemsInternal
        {
            get
            {
                return this.Items as List<CloudPlaceholderEntry>;
            }
        }

        #endregion
    }
}
