using System.ComponentModel;
using System.Data.SqlClient;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace ZenlaNia.Garvetro.Persistence.SqlScripts.SQL_Server
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "12.0.0.0")]
	public class CreateSqlServerDatabase : CreateSqlServerDatabaseBase
	{
		private SqlServerSyntaxVersion _SyntaxVersion;

		[SuppressMessage("Babel.NET", "B0019")]
		public CreateSqlServerDatabase(SqlServerSyntaxVersion syntaxVersion, string schemaName)
		{
			SyntaxVersion = syntaxVersion;
			SchemaName = schemaName;
		}

		/// <summary>
		/// The schema that holds the database-wide tables (License, GarvetroUser, ProjectUser).
		/// </summary>
		public string SchemaName { get; private set; }

		public SqlServerSyntaxVersion SyntaxVersion
		{
			get { return _SyntaxVersion; }
			private set { _SyntaxVersion = value; }
		}

		public virtual string TransformText()
		{
			Write("create schema [");
			Write(SchemaName);
			Write("] authorization dbo;\r\ngo\r\n\r\ncreate role [Garvetro Project Creator] authorization dbo;\r\ngo\r\n\r\ncreate role [Garvetro User Manager] authorization dbo;\r\ngo\r\n\r\n");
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

			Write("\r\ngrant create schema to [Garvetro Project Creator]\r\ngrant create table to [Garvetro Project Creator]\r\ngrant create role to [Garvetro Project Creator]\r\n\r\ncreate table [");
			Write(SchemaName);
			Write("].[License](\r\n\t[IntID] [int] identity(1,1) constraint PK_License primary key clustered,\r\n\t[ID] uniqueidentifier not null,\r\n\t[License] [nvarchar](max) not null);\r\n\t\r\ncreate unique index IX_License on ");
			Write(SchemaName);
			Write(".License ( [Id] );\r\n\r\ncreate table ");
			Write(SchemaName);
			Write(".GarvetroUser(\r\n\t[IntID] [int] identity(1,1) constraint PK_PerSeat primary key clustered,\r\n\t[PrincipalId] [int] not null,\r\n\t[PerSeat] bit not null constraint DF_GarvetroUser_PerSeat default 0);\r\n\r\ncreate unique index IX_PerSeat on ");
			Write(SchemaName);
			Write(".GarvetroUser ( [PrincipalId] );\r\n\r\ncreate table ");
			Write(SchemaName);
			Write(".ProjectUser(\r\n\t[IntID] [int] identity(1,1) constraint PK_ProjectUser primary key clustered,\r\n\t[UserId] [nvarchar](200) not null,\r\n\t[ProjectName] [nvarchar](200) not null,\r\n\t[Concurrent] bit not null,\r\n\t[LastAccess] [datetime2](7) not null);\r\n\r\ncreate unique index IX_ProjectUser on ");
			Write(SchemaName);
			Write(".ProjectUser ( [UserId], [ProjectName] );\r\n\r\n\r\ngrant select on schema::[");
			Write(SchemaName);
			Write("] to [public];\r\ngrant insert on ");
			Write(SchemaName);
			Write(".ProjectUser TO [public];\r\ngrant update on ");
			Write(SchemaName);
			Write(".ProjectUser TO [public];\r\ngrant delete on ");
			Write(SchemaName);
			Write(".ProjectUser TO [public];\r\n\r\ngrant insert on ");
			Write(SchemaName);
			Write(".GarvetroUser TO [Garvetro Project Creator] with grant option;\r\ngrant update on ");
			Write(SchemaName);
			Write(".GarvetroUser TO [Garvetro Project Creator] with grant option;\r\ngrant delete on ");
			Write(SchemaName);
			Write(".GarvetroUser TO [Garvetro Project Creator] with grant option;\r\n\r\ngrant insert on ");
			Write(SchemaName);
			Write(".GarvetroUser TO [Garvetro User Manager] with grant option;\r\ngrant update on ");
			Write(SchemaName);
			Write(".GarvetroUser TO [Garvetro User Manager] with grant option;\r\ngrant delete on ");
			Write(SchemaName);
			Write(".GarvetroUser TO [Garvetro User Manager] with grant option;");
			return this.GenerationEnvironment.ToString();
		}
	}
}
