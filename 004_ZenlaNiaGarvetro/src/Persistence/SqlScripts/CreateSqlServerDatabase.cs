using System.ComponentModel;
using System.Data.SqlClient;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace ZenlaNia.Garvetro.Persistence.SqlScripts
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "12.0.0.0")]
	public class CreateSqlServerDatabase : CreateSqlServerDatabaseBase
	{
		private SqlServerSyntaxVersion _SyntaxVersion;

		[SuppressMessage("Babel.NET", "B0019")]
		public CreateSqlServerDatabase(SqlServerSyntaxVersion syntaxVersion)
		{
			SyntaxVersion = syntaxVersion;
		}

		public SqlServerSyntaxVersion SyntaxVersion
		{
			get { return _SyntaxVersion; }
			private set { _SyntaxVersion = value; }
		}

		public virtual string TransformText()
		{
			Write("create schema [Garvetro] authorization dbo;\r\ngo\r\n\r\ncreate role [Garvetro Project Creator] authorization dbo;\r\ngo\r\n\r\ncreate role [Garvetro User Manager] authorization dbo;\r\ngo\r\n\r\n");
			switch (SyntaxVersion)
			{
				case SqlServerSyntaxVersion.V2008:
				case SqlServerSyntaxVersion.Azure:
				Write("\t\tEXEC sp_addrolemember [db_securityadmin], [Garvetro User Manager];\r\n\t\tEXEC sp_addrolemember [db_accessadmin], [Garvetro User Manager];\r\n");
				break;
				default:
				Write("\t\talter role [db_securityadmin] add MEMBER [Garvetro User Manager];\r\n\t\talter role [db_accessadmin] add MEMBER [Garvetro User Manager];\r\n");
				break;
			}

			Write("\r\ngrant create schema to [Garvetro Project Creator]\r\ngrant create table to [Garvetro Project Creator]\r\ngrant create role to [Garvetro Project Creator]\r\n\r\ncreate table [Garvetro].[License](\r\n\t[IntID] [int] identity(1,1) constraint PK_License primary key clustered,\r\n\t[ID] uniqueidentifier not null,\r\n\t[License] [nvarchar](max) not null);\r\n\t\r\ncreate unique index IX_License on Garvetro.License ( [Id] );\r\n\r\ncreate table Garvetro.GarvetroUser(\r\n\t[IntID] [int] identity(1,1) constraint PK_PerSeat primary key clustered,\r\n\t[PrincipalId] [int] not null,\r\n\t[PerSeat] bit not null constraint DF_GarvetroUser_PerSeat default 0);\r\n\r\ncreate unique index IX_PerSeat on Garvetro.GarvetroUser ( [PrincipalId] );\r\n\r\ncreate table Garvetro.ProjectUser(\r\n\t[IntID] [int] identity(1,1) constraint PK_ProjectUser primary key clustered,\r\n\t[UserId] [nvarchar](200) not null,\r\n\t[ProjectName] [nvarchar](200) not null,\r\n\t[Concurrent] bit not null,\r\n\t[LastAccess] [datetime2](7) not null);\r\n\r\ncreate unique index IX_ProjectUser on Garvetro.ProjectUser ( [UserId], [ProjectName] );\r\n\r\n\r\ngrant select on schema::[Garvetro] to [public];\r\ngrant insert on Garvetro.ProjectUser TO [public];\r\ngrant update on Garvetro.ProjectUser TO [public];\r\ngrant delete on Garvetro.ProjectUser TO [public];\r\n\r\ngrant insert on Garvetro.GarvetroUser TO [Garvetro Project Creator] with grant option;\r\ngrant update on Garvetro.GarvetroUser TO [Garvetro Project Creator] with grant option;\r\ngrant delete on Garvetro.GarvetroUser TO [Garvetro Project Creator] with grant option;\r\n\r\ngrant insert on Garvetro.GarvetroUser TO [Garvetro User Manager] with grant option;\r\ngrant update on Garvetro.GarvetroUser TO [Garvetro User Manager] with grant option;\r\ngrant delete on Garvetro.GarvetroUser TO [Garvetro User Manager] with grant option;");
			return this.GenerationEnvironment.ToString();
		}
	}
}
