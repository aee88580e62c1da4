/*
 * Produces a T-SQL script that removes full-text search from one schema's Location table. It first
 * drops the full-text index when the FullText column is full-text indexed. If FullText still
 * exists, it then drops the FullText, FullTextExtractionResult and FullTextExtractionInfo columns.
 * The index must go first, since SQL Server won't drop a column that a full-text index uses.
 */
#pragma warning disable 1591

namespace ZenlaNia.Garvetro.Persistence.SqlScripts.SQL_Server
{
    /// <summary>
    /// Class to generate the T4 template
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "14.0.0.0")]
    public class DropSqlServerProjectFullTextSearch : DropSqlServerProjectFullTextSearchBase
    {
        /// <summary>
        /// Create the template output
        /// </summary>
        public virtual string TransformText()
        {
            this.Write("\r\nset nocount on;\r\n\r\nif (select columnproperty(object_id(\'");
            // SchemaName goes inside the quoted object_id argument here. For schema dbo the check
            // reads object_id('dbo.Location').
            this.Write(SchemaName);
            this.Write(".Location\'), \'FullText\', \'IsFulltextIndexed\')) = 1\r\ndrop fulltext index on [");
            this.Write(SchemaName);
            // Only FullText's presence is tested; the other two columns are dropped in the same
            // begin/end block.
            this.Write("].Location;\r\n\r\nif (select count(*) from information_schema.columns\r\n    where table_s" +
                    "chema = \'");
            this.Write(SchemaName);
            this.Write("\' and table_name = \'Location\' and column_name = \'FullText\') = 1\r\nbegin\r\n    alter ta" +
                    "ble [");
            this.Write(SchemaName);
            this.Write("].Location drop column [FullText];\r\n    alter table [");
            this.Write(SchemaName);
            this.Write("].Location drop column [FullTextExtractionResult];\r\n    alter table [");
            this.Write(SchemaName);
            this.Write("].Location drop column [FullTextExtractionInfo];\r\nend");
            return this.GenerationEnvironment.ToString();
        }

        /// <summary>
        /// The setter is private, so this constructor is the only way to supply the schema.
        /// </summary>
        public DropSqlServerProjectFullTextSearch(string schemaName)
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
