/*
 * Builds a T-SQL script that drops the full-text catalog GarvetroFullTextCatalog. A count over
 * sys.fulltext_catalogs guards the drop, so the script runs without error when the catalog is
 * absent.
 */
#pragma warning disable 1591

namespace ZenlaNia.Garvetro.Persistence.SqlScripts.SQL_Server
{
    /// <summary>
    /// Class to generate the T4 template
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "14.0.0.0")]
    public class DropSqlServerDatabaseFullTextSearch : DropSqlServerDatabaseFullTextSearchBase
    {
#line hidden
        /// <summary>
        /// Create the template output
        /// </summary>
        public virtual string TransformText()
        {
            // The guard compares the count to exactly 1, so the drop statement runs only when a
            // catalog with that name exists.
            this.Write("\r\nset nocount on;\r\n\r\nif (select count(*) from sys.fulltext_catalogs where name = \'GarvetroFu" +
                    "llTextCatalog\') = 1\r\ndrop fulltext catalog GarvetroFullTextCatalog;");
            return this.GenerationEnvironment.ToString();
        }
    }
}
#pragma warning restore 1591
