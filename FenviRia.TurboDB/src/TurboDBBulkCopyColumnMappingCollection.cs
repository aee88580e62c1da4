/*
 * Typed list of bulk-copy column mappings built on CollectionBase, with Add, Remove by index and
 * an Item lookup method; foreach over it uses CollectionBase's enumerator.
 */
using System;
using System.Collections;

namespace FenviRia.TurboDB
{
    public class TurboDBBulkCopyColumnMappingCollection : System.Collections.CollectionBase
    {
        public TurboDBBulkCopyColumnMappingCollection()
        {

        }

        public void Add(TurboDBBulkCopyColumnMapping columnMapping)
        {
            this.List.Add(columnMapping);
        }

        public void Remove(int index)
        {
            this.List.RemoveAt(index);
        }

        /// <summary>
        /// Item is a method, not an indexer; an out-of-range index throws
        /// ArgumentOutOfRangeException from the underlying list.
        /// </summary>
        public TurboDBBulkCopyColumnMapping Item(int Index)
        {
            return (TurboDBBulkCopyColumnMapping)this.List[Index];
        }
    }
}
