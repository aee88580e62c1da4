/*
 * Builds a T-SQL query that returns one row of four counts over the rows in the given schema's
 * Location table with LocationType 0. The counts are grouped by FullTextExtractionResult: None
 * counts null results, Success counts 'Manual' or 'Success', and NotExtractable counts
 * 'NoLocalFile' or 'FileFormatNotExtractable'. Error counts every other non-null value. The
 * buckets don't overlap, so together they count each such row once.
 */
#pragma warning disable 1591

namespace ZenlaNia.Garvetro.Persistence.SqlScripts.SQL_Server
{
    /// <summary>
    /// Class to generate the T4 template
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "14.0.0.0")]
    public class FetchProjectFullTextExtractions : FetchProjectFullTextExtractionsBase
    {
#line hidden
        /// <summary>
        /// Create the template output
        /// </summary>
        public virtual string TransformText()
        {
            this.Write("\r\nselect\r\n(\r\n\tselect count(ID) from [");
            this.Write(SchemaName);
            this.Write("].Location\r\n\twhere\r\n\t\tLocationType = 0 and \r\n\t\tFullTextExtractionResult is null\r\n) as None,\r\n(\r\n\tselect count(ID) from [");
            this.Write(SchemaName);
            this.Write("].Location\r\n\twhere \r\n\t\tLocationType = 0 and \r\n\t\t(FullTextExtractionResult = 'Manual' or FullTextExtractionResult = 'Success')\r\n) as Success,\r\n(\r\n\tselect count(ID) from [");
            this.Write(SchemaName);
            this.Write("].Location\r\n\twhere \r\n\t\tLocationType = 0 and \r\n\t\t(FullTextExtractionResult = 'NoLocalFile' or FullTextExtractionResult = 'FileFormatNotExtractable')\r\n) as NotExtractable,\r\n(\r\n\tselect count(ID) from [");
            this.Write(SchemaName);
            // The explicit "is not null" keeps null rows out of Error. A row with result 'Manual'
            // fails the first inequality, so it is counted only under Success.
            this.Write("].Location\r\n\twhere \r\n\t\tLocationType = 0 and \r\n\t\t(FullTextExtractionResult is not null and\r\n\t\tFullTextExtractionResult != 'Manual' and\r\n\t\tFullTextExtractionResult != 'Success' and\r\n\t\tFullTextExtractionResult != 'NoLocalFile' and\r\n\t\tFullTextExtractionResult != 'FileFormatNotExtractable')\r\n) as Error\r\n");
            return this.GenerationEnvironment.ToString();
        }

        /// <summary>
        /// SchemaName is bracketed in every subquery, so for schema dbo each subquery reads from
        /// [dbo].Location.
        /// </summary>
        public FetchProjectFullTextExtractions(string schemaName)
        {
            SchemaName = schemaName;
        }

        private string _schemaName;
        /// <summary>
        /// Gets or Sets the name of the schema
        /// </summary>
        public string SchemaName {
            get {
                return this._schemaName;
            }
            private set {
                this._schemaName = value;
            }
        }
    }
}
#pragma warning restore 1591
