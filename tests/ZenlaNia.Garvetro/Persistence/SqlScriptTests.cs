using Xunit;
using ZenlaNia.Garvetro.Persistence;
using ZenlaNia.Garvetro.Persistence.SqlScripts.SQL_Server;

namespace Garvetro.Tests.Persistence
{
	/// <summary>The T-SQL that the DB-server creators run (no SQL Server here: the text is checked).</summary>
	public class SqlScriptTests
	{
		[Fact]
		public void ProjectScriptRecordsTheEngineVersionAndEscapesTheSchema()
		{
			// The "]" in the schema name must be doubled inside brackets. Syntax V2008 adds
			// members with sp_addrolemember, not ALTER ROLE.
			var script = new CreateSqlServerDesktopProject("Lit]Review", "ann", "dbo", SqlServerSyntaxVersion.V2008, "Garvetro6", "6.0.3", "0", false).TransformText();

			Assert.Contains("values (0, '6.0.3', 0);", script);
			Assert.Contains("create table [Lit]]Review].Reference (", script);
			Assert.Contains("EXEC sp_addrolemember [Lit]]Review Manager]", script);
			Assert.DoesNotContain("alter role [Lit]]Review Manager] add MEMBER", script);
		}

		[Fact]
		public void DatabaseScriptPutsTheSharedTablesIntoTheGivenSchema()
		{
			// The Default syntax adds role members with ALTER ROLE, as checked below.
			var script = new CreateSqlServerDatabase(SqlServerSyntaxVersion.Default, "Garvetro6").TransformText();

			Assert.Contains("create schema [Garvetro6] authorization dbo;", script);
			Assert.Contains("create table Garvetro6.ProjectUser(", script);
			Assert.Contains("grant select on schema::[Garvetro6] to [public];", script);
			// The schema comes only from the argument, never a fixed name.
			Assert.DoesNotContain("[Garvetro].", script);
			Assert.Contains("alter role [db_securityadmin] add MEMBER [Garvetro User Manager];", script);
		}
	}
}
