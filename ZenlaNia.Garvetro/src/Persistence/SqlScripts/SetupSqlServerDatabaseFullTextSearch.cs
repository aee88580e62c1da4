namespace ZenlaNia.Garvetro.Persistence.SqlScripts.SQL_Server
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "14.0.0.0")]
    public class SetupSqlServerDatabaseFullTextSearch : SetupSqlServerDatabaseFullTextSearchBase
    {
		public virtual string TransformText()
		{
			this.Write("\r\ncreate fulltext catalog GarvetroFullTextCatalog with accent_sensitivity = OFF auth" +
					"orization db_owner\r\n\r\ngo");
			return this.GenerationEnvironment.ToString();
		}
    }
}
