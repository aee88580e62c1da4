#pragma warning disable 1591

namespace ZenlaNia.Garvetro.Persistence.SqlScripts.SQL_Server
{
    /// <summary>
    /// Class to generate the T4 template
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "14.0.0.0")]
    public class SetupSqlServerProjectFullTextSearch : SetupSqlServerProjectFullTextSearchBase
    {
        /// <summary>
        /// Create the template output
        /// </summary>
        public virtual string TransformText()
        {
            // The go separators run the column additions in a batch before the index batch,
            // because the new FullText column must exist before the index can name it.
            this.Write("\r\nset nocount on;\r\ngo\r\n\r\nalter table [");
            this.Write(SchemaName);
            // Unlike the drop script, there is no existence check here, so running it a second
            // time fails when the columns already exist.
            this.Write("].[Location]\r\nadd [FullText] nvarchar(max), [FullTextExtractionResult] nvarchar(50)," +
                    " [FullTextExtractionInfo] nvarchar(max);\r\n\r\ncreate fulltext index on [");
            this.Write(SchemaName);
            // Language 1033 sets the word breaker for the FullText column; the key index
            // IX_Location and the catalog GarvetroFullTextCatalog must already exist, or index
            // creation fails.
            this.Write("].Location ( \r\n\tFullText \r\n\tlanguage 1033) \r\n    key index IX_Location on Cita" +
                    "viFullTextCatalog\r\n\r\ngo");
            return this.GenerationEnvironment.ToString();
        }

        public SetupSqlServerProjectFullTextSearch(string schemaName)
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
