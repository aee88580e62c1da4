/*
 * Holds one source-to-destination column pairing for TurboDBBulkCopy, where each side may be given
 * by name, by zero-based ordinal, or by both. An empty name or an ordinal at or below -1 means
 * that half is not given. The bulk copy fills in the missing half from the matching column and
 * rejects mappings whose sides stay incomplete.
 */
namespace FenviRia.TurboDB
{
    public class TurboDBBulkCopyColumnMapping
    {
        /// <summary>
        /// Marker for an unset ordinal; the checks treat any value at or below it as unset, so -5
        /// counts as unset too.
        /// </summary>
        private const int NullOrdinal = -1;

        // Default constructor
        public TurboDBBulkCopyColumnMapping()
        {

        }

        // Constructors
        public TurboDBBulkCopyColumnMapping(int sourceOrdinal, int destinationOrdinal)
        {
            this.sourceOrdinal = sourceOrdinal;
            this.destinationOrdinal = destinationOrdinal;
        }

        public TurboDBBulkCopyColumnMapping(int sourceOrdinal, string destinationColumn)
        {
            this.sourceOrdinal = sourceOrdinal;
            this.destinationColumn = destinationColumn;
        }

        public TurboDBBulkCopyColumnMapping(string sourceColumn, int destinationOrdinal)
        {
            this.sourceColumn = sourceColumn;
            this.destinationOrdinal = destinationOrdinal;
        }

        public TurboDBBulkCopyColumnMapping(string sourceColumn, string destinationColumn)
        {
            this.sourceColumn = sourceColumn;
            this.destinationColumn = destinationColumn;
        }

        // SourceColumn 
        private string sourceColumn = "";
        public string SourceColumn
        {
            get
            {
                return sourceColumn;
            }
            set
            {
                sourceColumn = value;
            }
        }

        // SourceOrdinal
        private int sourceOrdinal = NullOrdinal;
        public int SourceOrdinal
        {
            get
            {
                return sourceOrdinal;
            }
            set
            {
                sourceOrdinal = value;
            }
        }

        // DestinationColumn
        string destinationColumn = "";
        public string DestinationColumn
        {
            get
            {
                return destinationColumn;
            }
            set
            {
                destinationColumn = value;
            }
        }

        // DestinationOrdinal
        int destinationOrdinal = NullOrdinal;
        public int DestinationOrdinal
        {
            get
            {
                return destinationOrdinal;
            }
            set
            {
                destinationOrdinal = value;
            }
        }

        // Function Undefined 
        public bool IsUndefined()
        {
            // A mapping is undefined when either side has neither a name nor an ordinal.
            return IsUndefinedSource() || IsUndefinedDestination();
        }

        public bool IsUndefinedDestinationColumn()
        {
            return DestinationColumn.Length == 0;
        }

        public bool IsUndefinedDestinationOrdinal()
        {
            return DestinationOrdinal <= NullOrdinal;
        }

        public bool IsUndefinedSourceColumn()
        {
            return SourceColumn.Length == 0;
        }

        public bool IsUndefinedSourceOrdinal()
        {
            return SourceOrdinal <= NullOrdinal;
        }

        public bool IsUndefinedDestination()
        {
            // True only when both the name and the ordinal are unset, unlike the single-half
            // checks above, which the bulk copy uses to decide what to fill in.
            return DestinationColumn.Length == 0 && DestinationOrdinal <= NullOrdinal;
        }

        public bool IsUndefinedSource()
        {
            return SourceColumn.Length == 0 && SourceOrdinal <= NullOrdinal;
        }
    }
}
