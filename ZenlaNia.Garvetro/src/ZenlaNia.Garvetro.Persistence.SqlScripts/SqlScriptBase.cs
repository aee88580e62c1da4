using System.Text;

namespace ZenlaNia.Garvetro.Persistence.SqlScripts
{
	/// <summary>
	/// The base of the preprocessed text templates under SqlScripts: each template's TransformText
	/// writes its script into <see cref="GenerationEnvironment"/> and returns it.
	/// </summary>
	public abstract class SqlScriptBase
	{
		StringBuilder _generationEnvironment;

		protected StringBuilder GenerationEnvironment
		{
			// Created on first use, so Write works before any template assigns its own builder.
			get => _generationEnvironment ??= new StringBuilder();
			set => _generationEnvironment = value;
		}

		public void Write(string textToAppend)
		{
			// Null or empty text is skipped; Write(null) appends nothing and does not throw.
			if (string.IsNullOrEmpty(textToAppend)) return;
			GenerationEnvironment.Append(textToAppend);
		}
	}

	/// <summary>
	/// Empty bases, one per script; each adds nothing to SqlScriptBase.
	/// </summary>
	public class CreateSqlServerDesktopProjectBase : SqlScriptBase { }
	public class DropSqlServerDesktopProjectBase : SqlScriptBase { }
	public class CreateSqlServerDatabaseBase : SqlScriptBase { }
	public class SetupSqlServerDatabaseFullTextSearchBase : SqlScriptBase { }
	public class DropSqlServerDatabaseFullTextSearchBase : SqlScriptBase { }
	public class SetupSqlServerProjectFullTextSearchBase : SqlScriptBase { }
	public class DropSqlServerProjectFullTextSearchBase : SqlScriptBase { }
	public class FetchProjectFullTextExtractionsBase : SqlScriptBase { }
	public class RenameSchemaTriggersBase : SqlScriptBase { }
	public class ReferenceTable_ArxivIDBase : SqlScriptBase { }
	public class CreateSQLiteProjectBase : SqlScriptBase { }
}
