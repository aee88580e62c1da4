/*
 * Produces a SQL Server script that sets up one project inside a database: three roles named after
 * the schema, the schema itself, permission grants, the project's tables and indexes, delete
 * triggers and foreign keys. TransformText does all the work. It appends fixed script text and
 * escaped names through Write, in the order the script must run, then returns everything written
 * as one string. The constructors only store the names, the syntax version and the version data,
 * and the escape helpers are applied to those values once per place of use. SyntaxVersion picks
 * one of two role-membership statements; every other part of the output is the same for all
 * versions. The script is split into go batches and keeps a temp table across them, so a user
 * schema that appears during the run can be dropped at the end.
 */
namespace ZenlaNia.Garvetro.Persistence.SqlScripts.SQL_Server
{
	using System;
	
	/// <summary>
	/// Class to produce the template output
	/// </summary>
	
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "12.0.0.0")]
	public class CreateSqlServerDesktopProject : CreateSqlServerDesktopProjectBase
	{
/// <summary>
/// Create the template output
/// </summary>
public virtual string TransformText()
{
// Each name gets escaped for the place where it lands. Inside square brackets a "]" is doubled, so
// a schema named a]b is written as [a]]b]. Text that ends up inside a T-SQL string literal also
// has each "'" doubled. Null passes through both helpers unchanged.
string schema = EscapeIdentifier(this.SchemaName);
// The Manager role statement is built as a string and run through sp_executesql. Its schema name
// therefore needs both escapes: bracket-escaped first, then quote-escaped. For example, O'Br]x
// becomes O''Br]]x.
string schemaInLiteral = EscapeLiteral(schema);
// The owner name is used only inside that same dynamic string, so it gets the same two-step
// escaping as the schema name.
string ownerInLiteral = EscapeLiteral(EscapeIdentifier(this.OwnerName));
// The user name gets the same two-step escaping. The brackets around it are added later, inside the
// generated SQL, when @CurrentUser is concatenated into the role-membership statement.
string userInLiteral = EscapeLiteral(EscapeIdentifier(this.UserName));
// The generated script opens with session options, then records in a temp table whether a schema
// named after the current database user already exists. A temp table is used because a local
// variable would not outlive the "go" batch separators, while #TempTable lives for the whole
// session. The OBJECT_ID guard lets the create be skipped if the session already has the table.
// The final block compares this saved flag with the state at the end of the script.
this.Write("\r\nset nocount on;\r\ngo\r\n\r\nset ansi_nulls on;\r\ngo\r\n\r\nset quoted_identifier on;\r\ngo\r\n\r\nset ansi_padding on;\r\ngo\r\n\r\n-- prüfen da bei Benutzer aus WindowsGroup ein neues Schema==Benutzername angelegt wird\r\nif OBJECT_ID(\'tempdb..#TempTable\') is null\r\ncreate table #TempTable (UserSchemaExisted bit); \r\n\r\nif exists (select * from sys.schemas where name = user_name())\r\ninsert into #TempTable values (1);\r\nelse\r\ninsert into #TempTable values (0);\r\n\r\n\r\ndeclare @CurrentUser nvarchar(100);\r\nselect @CurrentUser = \'");
            // The user name lands between the quotes that set @CurrentUser. A user named Al]ex is
            // written as 'Al]]ex', so @CurrentUser holds the bracket-escaped form at run time,
            // which is exactly what the later [' + @CurrentUser + '] concatenation needs.
            this.Write(userInLiteral);
            // @Sql holds one dynamic statement at a time. It is reassigned inside the membership
            // block below, so each execute runs only the statement set just before it.
            this.Write("\';\r\n\r\ndeclare @Sql nvarchar(max);\r\n\r\nset @Sql = \'create role [");
            // Here the schema name sits inside the quoted @Sql text and inside the role's brackets
            // at once, which is why the doubly escaped form is used. With schema Proj and owner
            // dbo, @Sql becomes create role [Proj Manager] authorization [dbo].
            this.Write(schemaInLiteral);
            this.Write(" Manager] authorization [");
            // The owner named here must already exist as a database principal when the script
            // runs, otherwise the dynamic create role statement fails and the Manager role is
            // missing for every later step.
            this.Write(ownerInLiteral);
            // The role-membership step runs only when @CurrentUser is not 'dbo'. For any other
            // user, the creating user becomes a member of the new Manager role.
            this.Write("]\';\r\nexecute sp_executesql @Sql;\r\n\r\nif @CurrentUser != \'dbo\'\r\nbegin\r\n");
 // The two membership syntaxes differ. V2008 and Azure get sp_addrolemember. Every other version
 // gets "alter role ... add member". Both are run through sp_executesql with @CurrentUser put in
 // brackets.
 switch(SyntaxVersion) {
// V2008 and Azure share one branch, so both get the same sp_addrolemember form with the role and
// the member passed as bracketed names.
case SqlServerSyntaxVersion.V2008:
case SqlServerSyntaxVersion.Azure:
		
            // With schema Proj the emitted line is set @Sql = 'EXEC sp_addrolemember [Proj
            // Manager], [' + @CurrentUser + ']'; for the user Alice it runs as EXEC
            // sp_addrolemember [Proj Manager], [Alice].
            this.Write("\t\tset @Sql = \'EXEC sp_addrolemember [");
            this.Write(schemaInLiteral);
            this.Write(" Manager], [\' + @CurrentUser + \']\';\r\n");
 break;
// Any SyntaxVersion value other than the two above takes this branch, including a value that has
// no named member in the enumeration.
default:
		
            // With schema Proj and user Alice, the executed text is alter role [Proj Manager] add
            // MEMBER [Alice].
            this.Write("\t\tset @Sql = \'alter role [");
            this.Write(schemaInLiteral);
            this.Write(" Manager] add MEMBER [\' + @CurrentUser + \']\';\r\n");
 // Both branches leave exactly one assignment to @Sql inside the begin block, so the execute
 // written next runs whichever membership statement was chosen.
 break; } 
            // Author and Reader are owned by Manager, so they must be created after the Manager
            // role exists. The "go" that follows ends the batch, because "create schema" has to be
            // the first statement in its batch.
            this.Write("\r\nexecute sp_executesql @Sql;\r\nend\r\n\r\ncreate role [");
            // These two roles are created by plain statements rather than dynamic SQL, so only
            // bracket escaping applies. A schema named O'Br gives [O'Br Author]; the quote-escaped
            // form would put a doubled quote into the role name itself.
            this.Write(schema);
            this.Write(" Author] authorization [");
            this.Write(schema);
            // Reader gets the same owner as Author. This script never makes either role a member
            // of the other, so their permissions stay separate.
            this.Write(" Manager];\r\ncreate role [");
            this.Write(schema);
            this.Write(" Reader] authorization [");
            // With schema Proj, this pair of statements creates [Proj Author] and [Proj Reader],
            // both owned by [Proj Manager].
            this.Write(schema);
            // The new schema is owned by the Manager role. Every table, index and trigger created
            // below lives in this schema.
            this.Write(" Manager];\r\ngo\r\n\r\ncreate schema [");
            // Because the Manager role owns the schema, its members, including the creating user
            // added above when that user is not dbo, hold owner rights over every object the
            // script creates in it.
            this.Write(schema);
            this.Write("] authorization [");
            // With schema Proj, the statement reads create schema [Proj] authorization [Proj
            // Manager].
            this.Write(schema);
            // When the caller is a member of 'Garvetro Project Creator', the grants on
            // Garvetro.GarvetroUser are issued "as" that role, so the role's own grant rights are
            // used. Otherwise they are granted directly under the caller's own rights.
            this.Write(" Manager];\r\ngo\r\n\r\nif (is_member(\'Garvetro Project Creator\') = 0)\r\n\tbegin\r\n\t\tgrant insert on Garvetro.GarvetroUser to [");
            // is_member returns 1 for a member, 0 for a non-member and null when the role does not
            // exist. A null makes the comparison with 0 unknown, so in that case the else branch
            // with the AS clause runs.
            this.Write(schema);
            // Only insert, update and delete are granted on Garvetro.GarvetroUser; this script
            // grants no select on that table.
            this.Write(" Manager];\r\n\t\tgrant update on Garvetro.GarvetroUser to [");
            this.Write(schema);
            this.Write(" Manager];\r\n\t\tgrant delete on Garvetro.GarvetroUser to [");
            this.Write(schema);
            // The else branch repeats the same three grants. The only difference is the AS clause
            // naming the role whose grant rights are used.
            this.Write(" Manager];\r\n\tend\r\nelse\r\n\tbegin\r\n\t\tgrant insert on Garvetro.GarvetroUser to [");
            this.Write(schema);
            this.Write(" Manager] as [Garvetro Project Creator];\r\n\t\tgrant update on Garvetro.GarvetroUser to [");
            this.Write(schema);
            this.Write(" Manager] as [Garvetro Project Creator];\r\n\t\tgrant delete on Garvetro.GarvetroUser to [");
            this.Write(schema);
            // Author gets select, insert, update and delete on the whole schema. Reader gets
            // select only. Because these are schema-level grants, they also cover every table
            // created below.
            this.Write(" Manager] as [Garvetro Project Creator];\r\n\tend\r\n\r\ngrant select on schema::[");
            // With schema Proj the first of these statements reads grant select on schema::[Proj]
            // to [Proj Author].
            this.Write(schema);
            this.Write("] to [");
            this.Write(schema);
            this.Write(" Author];\r\ngrant insert on schema::[");
            this.Write(schema);
            this.Write("] to [");
            this.Write(schema);
            this.Write(" Author];\r\ngrant update on schema::[");
            this.Write(schema);
            this.Write("] to [");
            this.Write(schema);
            // Author receives exactly these four rights. This script grants it nothing else on the
            // schema, so it can change rows but not table definitions.
            this.Write(" Author];\r\ngrant delete on schema::[");
            this.Write(schema);
            this.Write("] to [");
            this.Write(schema);
            // Reader's schema-level grant is select alone.
            this.Write(" Author];\r\n\r\ngrant select on schema::[");
            this.Write(schema);
            this.Write("] to [");
            this.Write(schema);
            // This ownership change comes after all grants the creating principal issues above.
            // From here on the Manager role owns itself rather than the supplied owner name.
            this.Write(" Reader];\r\n\r\nalter authorization on role::[");
            // With schema Proj the statement reads alter authorization on role::[Proj Manager] to
            // [Proj Manager].
            this.Write(schema);
            this.Write(" Manager] to [");
            this.Write(schema);
            // Every entity table follows the same key pattern. An IntID identity column is the
            // clustered primary key, and the GUID ID is kept unique by a separate index named
            // IX_<table>. Foreign keys and triggers match on ID, not IntID.
            this.Write(" Manager];\r\n\r\n----------------------------------------\r\n-- Tables\r\n----------------------------------------\r\n\r\ncreate table [");
            // Annotation rows point to a Location through LocationID. The foreign key that
            // enforces this is added only after every table exists, near the end of the script.
            this.Write(schema);
            // An insert that omits Visible gets 1. ID and LocationID are NOT NULL without
            // defaults, so every insert must supply both.
            this.Write("].Annotation (\r\n\tID uniqueidentifier NOT NULL,\r\n\t[IntID] int identity(1,1) constraint " +
                    "PK_Annotation primary key clustered,\r\n\tCreatedBy nvarchar(max),\r\n\tCreatedByUse" +
                    "rId nvarchar(max),\r\n\tCreatedOn datetime2,\r\n\tModifiedBy nvarchar(max),\r\n\tModifi" +
                    "edByUserId nvarchar(max),\r\n\tModifiedOn datetime2,\r\n\tLocationID uniqueidentifier" +
                    " NOT NULL,\r\n\tOriginalColor nvarchar(max),\r\n\tQuads nvarchar(max),\r\n\tVisible bit" +
                    " NOT NULL constraint DF_Annotation_Visible default 1,\r\n\tReservedData nvarchar(ma" +
                    "x));\r\n\r\ncreate unique index IX_Annotation on [");
            // The unique index is nonclustered by default, so the clustered order stays on IntID
            // and new rows append at the end whatever their GUID.
            this.Write(schema);
            this.Write("].[Annotation] ( [ID] );\r\n\r\ncreate table [");
            this.Write(schema);
            // Category has no parent column of its own; its hierarchy is stored in
            // CategoryCategory.
            this.Write("].Category (\r\n\tID uniqueidentifier NOT NULL,\r\n\t[IntID] int identity(1,1) constr" +
                    "aint PK_Category primary key clustered,\r\n\tCreatedBy nvarchar(max),\r\n\tCreatedByUs" +
                    "erId nvarchar(max),\r\n\tCreatedOn datetime2,\r\n\tModifiedBy nvarchar(max),\r\n\tModifie" +
                    "dByUserId nvarchar(max),\r\n\tModifiedOn datetime2,\r\n\t[Name] nvarchar(max),\r\n\tReserv" +
                    "edData nvarchar(max));\r\n\r\ncreate unique index IX_Category on [");
            this.Write(schema);
            this.Write("].[Category] ( [ID] );\r\n\r\ncreate table [");
            // CategoryCategory has no GUID ID and no created or modified columns. [Index] is
            // SMALLINT, so it holds -32768 to 32767.
            this.Write(schema);
            // The unique constraint on SubcategoryID allows each category at most one row here, so
            // a category has at most one parent. [Index] defaults to 0.
            this.Write("].CategoryCategory (\r\n\t[IntID] int identity(1,1) constraint PK_CategoryCategory" +
                    " primary key clustered,\r\n\tParentCategoryID uniqueidentifier,\r\n\tSubcategoryID uni" +
                    "queidentifier NOT NULL constraint UQ_CategoryCategory unique,\r\n\t[Index] SMALLINT d" +
                    "efault 0);\r\n\r\ncreate table [");
            // Changeset stores the ID and EntityName of a changed entity instead of a foreign key.
            // No trigger in this script removes changeset rows, so they remain after the entity is
            // deleted.
            this.Write(schema);
            // ChangeType is TINYINT and holds 0 to 255. EntityName takes up to 100 characters and
            // UpdatedFields up to 2000; longer values do not fit.
            this.Write("].Changeset (\r\n\t[IntID] int identity(1,1) constraint PK_Changeset primary key " +
                    "clustered,\r\n\tNumber bigint NOT NULL,\r\n\tEntityName nvarchar(100) NOT NULL,\r\n\tID un" +
                    "iqueidentifier NOT NULL,\r\n\tChangeType TINYINT NOT NULL,\r\n\tUpdatedFields nvarchar(2" +
                    "000));\r\n\r\ncreate unique index IX_Changeset on [");
            this.Write(schema);
            // The unique index over Number, EntityName and ID allows at most one changeset row per
            // entity per number.
            this.Write("].[Changeset] ( [Number], [EntityName], [ID] );\r\n\r\ncreate table [");
            // DBVersion keeps IntID as its clustered key. DummyPK is the column the unique index
            // works on.
            this.Write(schema);
            // Version holds up to 20 characters. ServiceRelease and WriteTest are TINYINT, so each
            // holds 0 to 255.
            this.Write("].DBVersion (\r\n\t[IntID] int identity(1,1) constraint PK_DBVersion primary key " +
                    "clustered,\r\n\tDummyPK int,\r\n\tVersion nvarchar(20),\r\n\tServiceRelease TINYINT,\r\n\tWri" +
                    "teTest TINYINT);\r\n\r\ncreate unique index IX_DBVersion on [");
            // DummyPK carries a unique index, and the seed row uses DummyPK 0. Together these
            // allow only one row with DummyPK 0.
            this.Write(schema);
            this.Write("].[DBVersion] ( [DummyPK] );\r\n\r\ninsert INTO [");
            // The seed insert runs in the same batch, right after the unique index on DummyPK
            // exists.
            this.Write(schema);
            // This seeds the schema version row that is written at creation time. WriteTest is
            // left null.
            this.Write("].DBVersion (DummyPK, Version, ServiceRelease) \r\nvalues (0, \'");
            // Version sits between single quotes, so it is quote-escaped. When Version is null, as
            // after the four-argument constructor, the fixed fallback string is written instead.
            this.Write(EscapeLiteral(this.Version ?? "5.3.3"));
            this.Write("\', ");
            // ServiceRelease is written as a bare number. After the four-argument constructor it
            // is null and 0 is written. After the eight-argument one it holds an int's invariant
            // text, for example 3, and a value above 255 makes the TINYINT insert fail.
            this.Write(this.ServiceRelease ?? "0");
            // The values list closes and the script goes straight on with the next table.
            this.Write(");\r\n\r\ncreat" +
                    "e table [");
            this.Write(schema);
            // Apart from the GUID ID, every EntityLink column is nullable and has no default.
            // SourceID and TargetID carry GUIDs; the other Source and Target columns are text.
            this.Write("].EntityLink (\r\n\tID uniqueidentifier NOT NULL,\r\n\t[IntID] int identity(1,1) constr" +
                    "aint PK_EntityLink primary key clustered,\r\n\tCreatedBy nvarchar(max),\r\n\tCreatedByUs" +
                    "erId nvarchar(max),\r\n\tCreatedOn datetime2,\r\n\tModifiedBy nvarchar(max),\r\n\tModifie" +
                    "dByUserId nvarchar(max),\r\n\tModifiedOn datetime2,\r\n\tIndication nvarchar(max),\r\n\tN" +
                    "otes nvarchar(max),\r\n\tSource nvarchar(max),\r\n\tSourceType nvarchar(max),\r\n\tSourceI" +
                    "D uniqueidentifier,\r\n\tSourceData nvarchar(max),\r\n\tTarget nvarchar(max),\r\n\tTargetT" +
                    "ype nvarchar(max),\r\n\tTargetID uniqueidentifier,\r\n\tTargetData nvarchar(max),\r\n\tRelat" +
                    "ionType SMALLINT,\r\n\tReservedData nvarchar(max));\r\n\r\ncreate unique index IX_Entity" +
                    "Link on [");
            this.Write(schema);
            // Group is bracketed everywhere it is named because GROUP is a reserved word in T-SQL.
            this.Write("].[EntityLink] ( [ID] );\r\n\r\ncreate table [");
            this.Write(schema);
            // DisplayType is NOT NULL with default 0, so inserts that omit it still succeed.
            this.Write("].[Group] (\r\n\tID uniqueidentifier NOT NULL,\r\n\t[IntID] int identity(1,1) constraint" +
                    " PK_Group primary key clustered,\r\n\tCreatedBy nvarchar(max),\r\n\tCreatedByUserId n" +
                    "varchar(max),\r\n\tCreatedOn datetime2,\r\n\tModifiedBy nvarchar(max),\r\n\tModifiedByUse" +
                    "rId nvarchar(max),\r\n\tModifiedOn datetime2,\r\n\tDisplayType int not null constraint " +
                    "DF_Group_DisplayType default 0,\r\n\t[Name] nvarchar(max),\r\n\tNotes nvarchar(max),\r\n\tRe" +
                    "servedData nvarchar(max));\r\n\r\ncreate unique index IX_Group on [");
            this.Write(schema);
            this.Write("].[Group] ( [ID] );\r\n\r\ncreate table [");
            this.Write(schema);
            // ImportGroupType follows the same NOT NULL with default 0 pattern.
            this.Write("].[ImportGroup] (\r\n\tID uniqueidentifier NOT NULL,\r\n\t[IntID] int identity(1,1) constr" +
                    "aint PK_ImportGroup primary key clustered,\r\n\tCreatedBy nvarchar(max),\r\n\tCreatedByUs" +
                    "erId nvarchar(max),\r\n\tCreatedOn datetime2,\r\n\tModifiedBy nvarchar(max),\r\n\tModifiedB" +
                    "yUserId nvarchar(max),\r\n\tModifiedOn datetime2,\r\n\tImportGroupType int NOT NULL const" +
                    "raint DF_ImportGroup_ImportGroupType default 0,\r\n\tNotes nvarchar(max),\r\n\tSource nva" +
                    "rchar(max),\r\n\tReservedData nvarchar(max));\r\n\r\ncreate unique index IX_ImportGroup o" +
                    "n [");
            this.Write(schema);
            this.Write("].[ImportGroup] ( [ID] );\r\n\r\ncreate table [");
            // ImportGroupReference links import groups to references, and both of its columns get
            // cascading foreign keys further down.
            this.Write(schema);
            // The link tables that follow have nullable GUID columns. Their composite unique
            // indexes block duplicate pairs, or duplicate triples where [Index] is part of the
            // key.
            this.Write("].[ImportGroupReference] (\r\n\t[IntID] int identity(1,1) constraint PK_ImportGroup" +
                    "Reference primary key clustered,\r\n\tImportGroupID uniqueidentifier,\r\n\tReferenceID u" +
                    "niqueidentifier);\r\n\r\ncreate unique index IX_ImportGroupReference on [");
            // Both key columns are nullable, and a SQL Server unique index treats nulls as equal.
            // Only one row may have a given ImportGroupID with a null ReferenceID, and only one
            // row may have both null.
            this.Write(schema);
            this.Write("].[ImportGroupReference] ( [ImportGroupID], [ReferenceID] );\r\n\r\ncreate table [");
            this.Write(schema);
            // [Protected] defaults to 0. Keyword, Periodical, Person, Publisher and SeriesTitle
            // all carry this same flag.
            this.Write("].Keyword (\r\n\tID uniqueidentifier NOT NULL,\r\n\t[IntID] int identity(1,1) constrain" +
                    "t PK_Keyword primary key clustered,\r\n\tCreatedBy nvarchar(max),\r\n\tCreatedByUserId" +
                    " nvarchar(max),\r\n\tCreatedOn datetime2,\r\n\tModifiedBy nvarchar(max),\r\n\tModifiedByUs" +
                    "erId nvarchar(max),\r\n\tModifiedOn datetime2,\r\n\t[Name] nvarchar(max),\r\n\tNotes nvarc" +
                    "har(max),\r\n\t[Protected] bit NOT NULL constraint DF_Keyword_Protected default 0,\r\n\tR" +
                    "eservedData nvarchar(max));\r\n\r\ncreate unique index IX_Keyword on [");
            this.Write(schema);
            this.Write("].[Keyword] ( [ID] );\r\n\r\ncreate table [");
            this.Write(schema);
            // CoreStatementUpdateType, KnowledgeItemType, QuotationType and Relevance are NOT NULL
            // with default 0. TextIsComplex and TextSourceTextFormat also default to 0 but stay
            // nullable.
            this.Write("].KnowledgeItem (\r\n\tID uniqueidentifier NOT NULL,\r\n\t[IntID] int identity(1,1) const" +
                    "raint PK_KnowledgeItem primary key clustered,\r\n\tCreatedBy nvarchar(max),\r\n\tCreatedBy" +
                    "UserId nvarchar(max),\r\n\tCreatedOn datetime2,\r\n\tModifiedBy nvarchar(max),\r\n\tModifi" +
                    "edByUserId nvarchar(max),\r\n\tModifiedOn datetime2,\r\n\tAddress nvarchar(max),\r\n\tAddre" +
                    "ssInfo int,\r\n\tCoreStatement nvarchar(max),\r\n\tCoreStatementUpdateType int NOT NULL" +
                    " constraint DF_KnowledgeItem_CoreStatementUpdateType default 0,\r\n\tImageDescription" +
                    " nvarchar(max),\r\n\tKnowledgeItemType int NOT NULL constraint DF_KnowledgeItem_Knowl" +
                    "edgeItemType default 0,\r\n\tPageRange nvarchar(max),\r\n\tQuotationIndex int,\r\n\tQuotatio" +
                    "nType int NOT NULL constraint DF_KnowledgeItem_QuotationType default 0,\r\n\tReferenceID" +
                    " uniqueidentifier,\r\n\tRelevance int NOT NULL constraint DF_KnowledgeItem_Relevance de" +
                    "fault 0,\r\n\t[Text] nvarchar(max),\r\n\tTextFormatted nvarchar(max),\r\n\tTextIsComplex b" +
                    "it constraint DF_KnowledgeItem_TextIsComplex default 0,\r\n\tTextSourceTextFormat int c" +
                    "onstraint DF_KnowledgeItem_TextSourceTextFormat default 0,\r\n\tReservedData nvarchar(" +
                    "max));\r\n\r\ncreate unique index IX_KnowledgeItem on [");
            this.Write(schema);
            this.Write("].[KnowledgeItem] ( [ID] );\r\n\r\ncreate table [");
            this.Write(schema);
            // KnowledgeItemIndex is not part of the unique index, so a knowledge item appears at
            // most once per category whatever its index value.
            this.Write("].KnowledgeItemCategory (\r\n\t[IntID] int identity(1,1) constraint PK_KnowledgeItem" +
                    "Category primary key clustered,\r\n\tKnowledgeItemID uniqueidentifier,\r\n\tCategoryID uni" +
                    "queidentifier,\r\n\tKnowledgeItemIndex int);\r\n\r\ncreate unique index IX_KnowledgeItemC" +
                    "ategory on [");
            this.Write(schema);
            this.Write("].[KnowledgeItemCategory] ( [KnowledgeItemID], [CategoryID] );\r\n\r\ncreate table [");
            this.Write(schema);
            // KnowledgeItemGroup has no ordering column, unlike the category and keyword link
            // tables.
            this.Write("].KnowledgeItemGroup (\r\n\t[IntID] int identity(1,1) constraint PK_KnowledgeItemG" +
                    "roup primary key clustered,\r\n\tKnowledgeItemID uniqueidentifier,\r\n\tGroupID uniquei" +
                    "dentifier);\r\n\r\ncreate unique index IX_KnowledgeItemGroup on [");
            this.Write(schema);
            this.Write("].[KnowledgeItemGroup] ( [KnowledgeItemID], [GroupID] );\r\n\r\ncreate table [");
            this.Write(schema);
            // The keyword link has the same shape as the category link: two GUIDs plus a
            // KnowledgeItemIndex that is not part of the key.
            this.Write("].KnowledgeItemKeyword (\r\n\t[IntID] int identity(1,1) constraint PK_KnowledgeItem" +
                    "Keyword primary key clustered,\r\n\tKnowledgeItemID uniqueidentifier,\r\n\tKeywordID unique" +
                    "identifier,\r\n\tKnowledgeItemIndex int);\r\n\r\ncreate unique index IX_KnowledgeItemKeywo" +
                    "rd on [");
            this.Write(schema);
            this.Write("].[KnowledgeItemKeyword] ( [KnowledgeItemID], [KeywordID] );\r\n\r\ncreate table [");
            this.Write(schema);
            // Unlike the other entity tables, Library has no IntID. Its GUID ID is the primary key
            // itself, and IX_Library repeats that key.
            this.Write("].Library (\r\n\tID uniqueidentifier constraint PK_Library primary key,\r\n\tCreatedBy n" +
                    "varchar(max),\r\n\tCreatedByUserId nvarchar(max),\r\n\tCreatedOn datetime2,\r\n\tModifiedBy" +
                    " nvarchar(max),\r\n\tModifiedByUserId nvarchar(max),\r\n\tModifiedOn datetime2,\r\n\tAbbrevi" +
                    "ation nvarchar(max),\r\n\t[Name] nvarchar(max),\r\n\tNotes nvarchar(max),\r\n\tPriority int" +
                    ",\r\n\tReservedData nvarchar(max));\r\n\r\ncreate unique index IX_Library on [");
            // The Library primary key is not marked clustered, but with no other clustered index
            // on the table it becomes the clustered one, so Library rows are ordered by GUID.
            this.Write(schema);
            this.Write("].[Library] ( [ID] );\r\n\r\ncreate table [");
            this.Write(schema);
            // LocationType is NOT NULL with default 0. AddressInfo and PreviewBehaviour are
            // nullable ints without defaults.
            this.Write("].Location (\r\n\tID uniqueidentifier NOT NULL,\r\n\t[IntID] int identity(1,1) constra" +
                    "int PK_Location primary key clustered,\r\n\tCreatedBy nvarchar(max),\r\n\tCreatedByUserI" +
                    "d nvarchar(max),\r\n\tCreatedOn datetime2,\r\n\tModifiedBy nvarchar(max),\r\n\tModifiedByUs" +
                    "erId nvarchar(max),\r\n\tModifiedOn datetime2,\r\n\tAddress nvarchar(max),\r\n\tAddressInfo" +
                    " int,\r\n\tCallNumber nvarchar(max),\r\n\tLibraryID uniqueidentifier,\r\n\tLocationType in" +
                    "t NOT NULL constraint DF_Location_LocationType default 0,\r\n\tMirrorsReferencePropert" +
                    "yId nvarchar(max),\r\n\tNotes nvarchar(max),\r\n\tPreviewBehaviour int,\r\n\tReferenceID un" +
                    "iqueidentifier,\r\n\tReservedData nvarchar(max));\r\n\r\ncreate unique index IX_Location" +
                    " on [");
            this.Write(schema);
            this.Write("].[Location] ( [ID] );\r\n\r\ncreate table [");
            this.Write(schema);
            // The Periodical column list carries on in the next Write call; together the two
            // fragments form one create table statement.
            this.Write("].Periodical (\r\n\tID uniqueidentifier NOT NULL,\r\n\t[IntID] int identity(1,1) constr" +
                    "aint PK_Periodical primary key clustered,\r\n\tCreatedBy nvarchar(max),\r\n\tCreatedByU" +
                    "serId nvarchar(max),\r\n\tCreatedOn datetime2,\r\n\tModifiedBy nvarchar(max),\r\n\tModifi" +
                    "edByUserId nvarchar(max),\r\n\tModifiedOn datetime2,\r\n\tISSN nvarchar(max),\r\n\t[Name] ");
            this.Write("nvarchar(max),\r\n\tNotes nvarchar(max),\r\n\t[Protected] bit NOT NULL constraint DF" +
                    "_Periodical_Protected default 0,\r\n\tStandardAbbreviation nvarchar(max),\r\n\tUserAbb" +
                    "reviation1 nvarchar(max),\r\n\tUserAbbreviation2 nvarchar(max),\r\n\tReservedData nvarc" +
                    "har(max));\r\n\r\ncreate unique index IX_Periodical on [");
            this.Write(schema);
            this.Write("].[Periodical] ( [ID] );\r\n\r\ncreate table [");
            this.Write(schema);
            // Sex is NOT NULL with default 0, next to the usual [Protected] flag.
            this.Write("].Person (\r\n\tID uniqueidentifier NOT NULL,\r\n\t[IntID] int identity(1,1) constrain" +
                    "t PK_Person primary key clustered,\r\n\tCreatedBy nvarchar(max),\r\n\tCreatedByUserId" +
                    " nvarchar(max),\r\n\tCreatedOn datetime2,\r\n\tModifiedBy nvarchar(max),\r\n\tModifiedByUs" +
                    "erId nvarchar(max),\r\n\tModifiedOn datetime2,\r\n\tAbbreviation nvarchar(max),\r\n\tFirstN" +
                    "ame nvarchar(max),\r\n\tLastName nvarchar(max),\r\n\tLastNameForSorting nvarchar(max),\r\n\t" +
                    "MiddleName nvarchar(max),\r\n\tNotes nvarchar(max),\r\n\tPrefix nvarchar(max),\r\n\t[Protec" +
                    "ted] bit NOT NULL constraint DF_Person_Protected default 0,\r\n\tSex int NOT NULL const" +
                    "raint DF_Person_Sex default 0,\r\n\tSuffix nvarchar(max),\r\n\tTitle nvarchar(max),\r\n\tRes" +
                    "ervedData nvarchar(max));\r\n\r\ncreate unique index IX_Person on [");
            this.Write(schema);
            this.Write("].[Person] ( [ID] );\r\n\r\ncreate table [");
            this.Write(schema);
            // ProjectSettings and ProjectUserSettings are key-value tables keyed by a string of up
            // to 200 characters. They have no GUID ID, no IntID and no trigger.
            this.Write("].ProjectSettings (\r\n\t[Key] nvarchar(200) constraint PK_ProjectSettings primary " +
                    "key clustered,\r\n\t[Value] nvarchar(max));\r\n\r\ncreate table [");
            this.Write(schema);
            // ProjectUserSettings has the same shape as ProjectSettings. They differ only in their
            // grants: near the end of the script Reader may write here but not there.
            this.Write("].ProjectUserSettings (\r\n\t[Key] nvarchar(200) constraint PK_ProjectUserSettings" +
                    " primary key clustered,\r\n\t[Value] nvarchar(max));\r\n\r\ncreate table [");
            this.Write(schema);
            // Publisher follows the common entity pattern with the [Protected] flag.
            this.Write("].Publisher (\r\n\tID uniqueidentifier NOT NULL,\r\n\t[IntID] int identity(1,1) constra" +
                    "int PK_Publisher primary key clustered,\r\n\tCreatedBy nvarchar(max),\r\n\tCreatedByUser" +
                    "Id nvarchar(max),\r\n\tCreatedOn datetime2,\r\n\tModifiedBy nvarchar(max),\r\n\tModifiedByU" +
                    "serId nvarchar(max),\r\n\tModifiedOn datetime2,\r\n\t[Name] nvarchar(max),\r\n\tNotes nvarc" +
                    "har(max),\r\n\t[Protected] bit NOT NULL constraint DF_Publisher_Protected default 0,\r\n" +
                    "\tReservedData nvarchar(max));\r\n\r\ncreate unique index IX_Publisher on [");
            this.Write(schema);
            this.Write("].[Publisher] ( [ID] );\r\n\r\ncreate table [");
            this.Write(schema);
            // Reference is the widest table, and its definition spans this call and the next two.
            // PeriodicalID and SeriesTitleID are the columns later tied to Periodical and
            // SeriesTitle.
            this.Write("].Reference (\r\n\tID uniqueidentifier NOT NULL,\r\n\t[IntID] int identity(1,1) co" +
                    "nstraint PK_Reference primary key clustered,\r\n\tCreatedBy nvarchar(max),\r\n\tCreatedB" +
                    "yUserId nvarchar(max),\r\n\tCreatedOn datetime2,\r\n\tModifiedBy nvarchar(max),\r\n\tModifi" +
                    "edByUserId nvarchar(max),\r\n\tModifiedOn datetime2,\r\n\tAbstract nvarchar(max),\r\n\tAbst" +
                    "ractFormatted nvarchar(max),\r\n\tAbstractIsComplex bit NOT NULL constraint DF_Referenc" +
                    "e_AbstractIsComplex default 0,\r\n\tAbstractSourceTextFormat int NOT NULL constraint D" +
                    "F_Reference_AbstractSourceTextFormat default 0,\r\n\tAccessDate nvarchar(max),\r\n\tAdditi" +
                    "ons nvarchar(max),\r\n\tBibTeXKey nvarchar(max),\r\n\tCitationKey nvarchar(max),\r\n\tCitatio" +
                    "nKeyUpdateType int NOT NULL constraint DF_Reference_CitationKeyUpdateType default 0,\r" +
                    "\n\tCoverPath nvarchar(max),\r\n\tCustomField1 nvarchar(max),\r\n\tCustomField2 nvarchar(max),\r" +
                    "\n\tCustomField3 nvarchar(max),\r\n\tCustomField4 nvarchar(max),\r\n\tCustomField5 nvarchar(" +
                    "max),\r\n\tCustomField6 nvarchar(max),\r\n\tCustomField7 nvarchar(max),\r\n\tCustomField8 n" +
                    "varchar(max),\r\n\tCustomField9 nvarchar(max),\r\n\t[Date] nvarchar(max),\r\n\tDate2 nvarch" +
                    "ar(max),\r\n\tDOI nvarchar(max),\r\n\tEdition nvarchar(max),\r\n\tEvaluation nvarchar(max" +
                    "),\r\n\tEvaluationFormatted nvarchar(max),\r\n\tEvaluationIsComplex bit NOT NULL constr" +
                    "aint DF_Reference_EvaluationIsComplex default 0,\r\n\tEvaluationSourceTextFormat int N" +
                    "OT NULL constraint DF_Reference_EvaluationSourceTextFormat default 0,\r\n\tHasLabel1 bi");
            // Rating defaults to 0, and a check constraint limits it to the range 0 through 5. An
            // insert or update outside that range fails.
            this.Write("t NOT NULL constraint DF_Reference_HasLabel1 default 0,\r\n\tHasLabel2 bit NOT NU" +
                    "LL constraint DF_Reference_HasLabel2 default 0,\r\n\tISBN nvarchar(max),\r\n\t[Language]" +
                    " nvarchar(max),\r\n\t[LanguageCode] nvarchar(max),\r\n\tNotes nvarchar(max),\r\n\t[Number] n" +
                    "varchar(max),\r\n\tNumberOfVolumes nvarchar(max),\r\n\tOnlineAddress nvarchar(max),\r\n\tOrigi" +
                    "nalCheckedBy nvarchar(max),\r\n\tOriginalPublication nvarchar(max),\r\n\tPageCount nvarch" +
                    "ar(max),\r\n\tPageRange nvarchar(max),\r\n\tParallelTitle  nvarchar(max),\r\n\tPeriodicalID u" +
                    "niqueidentifier,\r\n\tPlaceOfPublication nvarchar(max),\r\n\tPrice nvarchar(max),\r\n\tPubMe" +
                    "dID nvarchar(max),\r\n\tRating int NOT NULL constraint DF_Reference_Rating default 0 con" +
                    "straint CK_Reference_Rating CHECK (Rating >= 0 AND Rating <=5),\r\n\tReferenceType nvar" +
                    "char(max),\r\n\tSequenceNumber int,\r\n\tSeriesTitleID uniqueidentifier,\r\n\tShortTitle nva" +
                    "rchar(max),\r\n\tShortTitleUpdateType int NOT NULL constraint DF_Reference_ShortTitle" +
                    "UpdateType default 0,\r\n\tSourceOfBibliographicInformation nvarchar(max),\r\n\tSpecificF" +
                    "ield1 nvarchar(max),\r\n\tSpecificField2 nvarchar(max),\r\n\tSpecificField3 nvarchar(max),");
            // This fragment finishes the Reference column list; the closing parenthesis and
            // semicolon end the create table statement.
            this.Write("\r\n\tSpecificField4 nvarchar(max),\r\n\tSpecificField5 nvarchar(max),\r\n\tSpecificFie" +
                    "ld6 nvarchar(max),\r\n\tSpecificField7 nvarchar(max),\r\n\tStorageMedium nvarchar(max),\r" +
                    "\n\tSubtitle nvarchar(max),\r\n\tSubtitleTagged nvarchar(max),\r\n\tTableOfContents nvarchar(" +
                    "max),\r\n\tTableOfContentsFormatted nvarchar(max),\r\n\tTableOfContentsIsComplex bit NOT N" +
                    "ULL constraint DF_Reference_TableOfContentsIsComplex default 0,\r\n\tTableOfContentsSo" +
                    "urceTextFormat int NOT NULL constraint DF_Reference_TableOfContentsSourceTextFormat d" +
                    "efault 0,\r\n\tTextLinks nvarchar(max),\r\n\tTitle nvarchar(max),\r\n\tTitleTagged nvarchar(m" +
                    "ax),\r\n\tTitleInOtherLanguages nvarchar(max),\r\n\tTitleSupplement nvarchar(max),\r\n\tTitle" +
                    "SupplementTagged nvarchar(max),\r\n\tTranslatedTitle nvarchar(max),\r\n\tUniformTitle nva" +
                    "rchar(max),\r\n\t[Volume] nvarchar(max),\r\n\t[Year] nvarchar(max),\r\n\tReservedData nvarch" +
                    "ar(max));");
            this.Write("\r\n\r\ncreate unique index IX_Reference on [");
            this.Write(schema);
            this.Write("].[Reference] ( [ID] );\r\n\r\ncreate table [");
            this.Write(schema);
            // The person link tables for authors, collaborators, editors, organizations and others
            // involved share one shape: ReferenceID, PersonID and an int [Index].
            this.Write("].ReferenceAuthor (\r\n\t[IntID] int identity(1,1) constraint PK_ReferenceAuthor pr" +
                    "imary key clustered,\r\n\tReferenceID uniqueidentifier,\r\n\tPersonID uniqueidentifier,\r\n" +
                    "\t[Index] int);\r\n\r\ncreate unique index IX_ReferenceAuthor on [");
            // Because [Index] is part of the key, rows (R1, P1, 0) and (R1, P1, 1) can both exist.
            // Only an exact repeat of all three values is refused.
            this.Write(schema);
            this.Write("].[ReferenceAuthor] ( [ReferenceID], [PersonID], [Index] );\r\n\r\ncreate table [");
            this.Write(schema);
            this.Write("].ReferenceCategory (\r\n\t[IntID] int identity(1,1) constraint PK_ReferenceCategor" +
                    "y primary key clustered,\r\n\tReferenceID uniqueidentifier,\r\n\tCategoryID uniqueidenti" +
                    "fier);\r\n\r\ncreate unique index IX_ReferenceCategory on [");
            // ReferenceCategory has no ordering column, so its key is just the reference and
            // category pair.
            this.Write(schema);
            this.Write("].[ReferenceCategory] ( [ReferenceID], [CategoryID] );\r\n\r\ncreate table [");
            this.Write(schema);
            this.Write("].ReferenceCollaborator (\r\n\t[IntID] int identity(1,1) constraint PK_ReferenceCo" +
                    "llaborator primary key clustered,\r\n\tReferenceID uniqueidentifier,\r\n\tPersonID uniq" +
                    "ueidentifier,\r\n\t[Index] int);\r\n\r\ncreate unique index IX_ReferenceCollaborator on [");
            this.Write(schema);
            // The collaborator key has the same three-column form as the author key.
            this.Write("].[ReferenceCollaborator] ( [ReferenceID], [PersonID], [Index] );\r\n\r\ncreate table" +
                    " [");
            this.Write(schema);
            this.Write("].ReferenceEditor (\r\n\t[IntID] int identity(1,1) constraint PK_ReferenceEditor pr" +
                    "imary key clustered,\r\n\tReferenceID uniqueidentifier,\r\n\tPersonID uniqueidentifier,\r\n" +
                    "\t[Index] int);\r\n\r\ncreate unique index IX_ReferenceEditor on [");
            this.Write(schema);
            // Editors follow the same three-column key.
            this.Write("].[ReferenceEditor] ( [ReferenceID], [PersonID], [Index] );\r\n\r\ncreate table [");
            this.Write(schema);
            this.Write("].ReferenceGroup (\r\n\t[IntID] int identity(1,1) constraint PK_ReferenceGroup prim" +
                    "ary key clustered,\r\n\tReferenceID uniqueidentifier,\r\n\tGroupID uniqueidentifier);\r\n\r\ncr" +
                    "eate unique index IX_ReferenceGroup on [");
            this.Write(schema);
            // ReferenceGroup, like ReferenceCategory, allows each reference and group pair once.
            this.Write("].[ReferenceGroup] ( [ReferenceID], [GroupID] );\r\n\r\ncreate table [");
            this.Write(schema);
            this.Write("].ReferenceKeyword (\r\n\t[IntID] int identity(1,1) constraint PK_ReferenceKeyword " +
                    "primary key clustered,\r\n\tReferenceID uniqueidentifier,\r\n\tKeywordID uniqueidentifier" +
                    ");\r\n\r\ncreate unique index IX_ReferenceKeyword on [");
            this.Write(schema);
            // ReferenceKeyword allows each reference and keyword pair once.
            this.Write("].[ReferenceKeyword] ( [ReferenceID], [KeywordID] );\r\n\r\ncreate table [");
            this.Write(schema);
            // Organizations link through PersonID, so they are stored as Person rows.
            this.Write("].ReferenceOrganization (\r\n\t[IntID] int identity(1,1) constraint PK_ReferenceOrg" +
                    "anization primary key clustered,\r\n\tReferenceID uniqueidentifier,\r\n\tPersonID uniquei" +
                    "dentifier,\r\n\t[Index] int);\r\n\r\ncreate unique index IX_ReferenceOrganization on [");
            this.Write(schema);
            this.Write("].[ReferenceOrganization] ( [ReferenceID], [PersonID], [Index] );\r\n\r\ncreate table " +
                    "[");
            this.Write(schema);
            this.Write("].ReferenceOthersInvolved (\r\n\t[IntID] int identity(1,1) constraint PK_Reference" +
                    "OthersInvolved primary key clustered,\r\n\tReferenceID uniqueidentifier,\r\n\tPersonID un" +
                    "iqueidentifier,\r\n\t[Index] int);\r\n\r\ncreate unique index IX_ReferenceOthersInvolved on" +
                    " [");
            this.Write(schema);
            // Others involved use the same three-column key as authors.
            this.Write("].[ReferenceOthersInvolved] ( [ReferenceID], [PersonID], [Index] );\r\n\r\ncreate tabl" +
                    "e [");
            this.Write(schema);
            // Publishers link through PublisherID instead of PersonID but keep the three-column
            // key with [Index].
            this.Write("].ReferencePublisher (\r\n\t[IntID] int identity(1,1) constraint PK_ReferencePublis" +
                    "her primary key clustered,\r\n\tReferenceID uniqueidentifier,\r\n\tPublisherID uniqueide" +
                    "ntifier,\r\n\t[Index] int);\r\n\r\ncreate unique index IX_ReferencePublisher on [");
            this.Write(schema);
            this.Write("].[ReferencePublisher] ( [ReferenceID], [PublisherID], [Index] );\r\n\r\ncreate table" +
                    " [");
            this.Write(schema);
            this.Write("].ReferenceReference (\r\n\t[IntID] int identity(1,1) constraint PK_ReferenceRefere" +
                    "nce primary key clustered,\r\n\tParentReferenceID uniqueidentifier,\r\n\tChildReferenceID " +
                    "uniqueidentifier);\r\n\r\ncreate unique index IX_ReferenceReference on [");
            this.Write(schema);
            // The pair key blocks a repeat of the same parent and child. The reverse pair, with
            // the child as parent, is a different key and is allowed.
            this.Write("].[ReferenceReference] ( [ParentReferenceID], [ChildReferenceID] );\r\n\r\ncreate t" +
                    "able [");
            this.Write(schema);
            this.Write("].SeriesTitle (\r\n\tID uniqueidentifier NOT NULL,\r\n\t[IntID] int identity(1,1) constr" +
                    "aint PK_SeriesTitle primary key clustered,\r\n\tCreatedBy nvarchar(max),\r\n\tCreate");
            // The SeriesTitle definition continues here; it matches the Periodical layout column
            // for column.
            this.Write("dByUserId nvarchar(max),\r\n\tCreatedOn datetime2,\r\n\tModifiedBy nvarchar(max),\r\n\tModi" +
                    "fiedByUserId nvarchar(max),\r\n\tModifiedOn datetime2,\r\n\t[Name] nvarchar(max),\r\n\tNotes" +
                    " nvarchar(max),\r\n\t[Protected] bit NOT NULL constraint DF_SeriesTitle_Protected defau" +
                    "lt 0,\r\n\tStandardAbbreviation nvarchar(max),\r\n\tUserAbbreviation1 nvarchar(max),\r\n\tUserAb" +
                    "breviation2 nvarchar(max),\r\n\tReservedData nvarchar(max));\r\n\r\ncreate unique index IX_" +
                    "SeriesTitle on [");
            this.Write(schema);
            this.Write("].[SeriesTitle] ( [ID] );\r\n\r\ncreate table [");
            this.Write(schema);
            this.Write("].SeriesTitleEditor (\r\n\t[IntID] int identity(1,1) constraint PK_SeriesTitleEdito" +
                    "r primary key clustered,\r\n\tSeriesTitleID uniqueidentifier,\r\n\tPersonID uniqueidentif" +
                    "ier,\r\n\t[Index] int);\r\n\r\ncreate unique index IX_SeriesTitleEditor on [");
            this.Write(schema);
            // SeriesTitleEditor links series titles to Person rows with the same three-column key
            // as the reference person links.
            this.Write("].[SeriesTitleEditor] ( [SeriesTitleID], [PersonID], [Index] );\r\n\r\ncreate table [" +
                    "");
            this.Write(schema);
            // TaskItem's primary key on IntID is not marked clustered, but it becomes clustered
            // anyway because the table has no other clustered index. Importance and [State] are
            // NOT NULL with default 0.
            this.Write("].TaskItem (\r\n\tID uniqueidentifier NOT NULL,\r\n\t[IntID] int identity(1,1) constrai" +
                    "nt PK_TaskItem primary key,\r\n\tCreatedBy nvarchar(max),\r\n\tCreatedByUserId nvarchar(ma" +
                    "x),\r\n\tCreatedOn datetime2,\r\n\tModifiedBy nvarchar(max),\r\n\tModifiedByUserId nvarchar(m" +
                    "ax),\r\n\tModifiedOn datetime2,\r\n\tDueDate datetime2,\r\n\tFileLink nvarchar(max),\r\n\tImpo" +
                    "rtance int NOT NULL constraint DF_TaskItem_Importance default 0,\r\n\tName nvarchar(max" +
                    "),\r\n\tNotes nvarchar(max),\r\n\tReferenceID uniqueidentifier,\r\n\t[State] int NOT NULL cons" +
                    "traint DF_TaskItem_State default 0,\r\n\tReservedData nvarchar(max));\r\n\r\ncreate unique" +
                    " index IX_TaskItem on [");
            this.Write(schema);
            // The "go" ends the table batch because each "create trigger" must be the first
            // statement in its batch. Every trigger below is therefore followed by its own "go".
            this.Write("].[TaskItem] ( [ID] );\r\n\r\ngo\r\n\r\n\r\n--------------------------------------------------------------------------------------\r\n--TRIGGERS AND foreign key CONSTRAINTS\r\n--------------------------------------------------------------------------------------\r\n\r\ncreate trigger [");
            // Each trigger reads the DELETED pseudo-table, which holds every row the statement
            // removed, so one trigger call handles a multi-row delete.
            this.Write(schema);
            // EntityLink refers to other rows through SourceID and TargetID without a foreign key,
            // because these columns can point at rows in any entity table. Each after-delete
            // trigger removes links that name a deleted ID on either side. Rows removed by a
            // cascading foreign key also fire these triggers.
            this.Write("].[Annotation_CascadeDelete]\r\n   on [");
            this.Write(schema);
            this.Write("].[Annotation]\r\n   after delete\r\nas \r\nbegin\r\n\tset nocount on;\r\n\r\n\tdelete from" +
                    " [");
            // set nocount on keeps the trigger's own delete from adding a row-count message to the
            // result of the caller's statement.
            this.Write(schema);
            this.Write("].[EntityLink]\r\n\twhere\r\n\t\t[SourceID] IN (select [ID] from [DELETED]) OR\r\n\t\t[Targe" +
                    "tID] IN (select [ID] from [DELETED]);\r\nend\r\ngo\r\n\r\ncreate trigger [");
            this.Write(schema);
            // This is an instead-of trigger, not an after trigger. The two CategoryCategory
            // foreign keys have no cascade, so parent and child rows must be deleted before the
            // category itself, or the delete would be refused. The trigger then deletes the
            // categories on its own. That inner delete does not fire this trigger again.
            this.Write("].[Category_CascadeDelete]\r\n   on [");
            // An instead of delete trigger replaces the delete. DELETED lists the targeted rows,
            // and none of them is removed until the trigger's last statement.
            this.Write(schema);
            this.Write("].[Category]\r\n   instead of delete\r\nas \r\nbegin\r\n\tset nocount on;\r\n\tdelete from [" +
                    "");
            // Deleting category C removes the row linking C to its parent and every row where C is
            // the parent. The subcategories themselves stay in Category, without a
            // CategoryCategory row.
            this.Write(schema);
            this.Write("].[CategoryCategory] \r\n\twhere \r\n\t\t[ParentCategoryID] IN (select [ID] from [DELETED" +
                    "]) OR\r\n\t\t[SubcategoryID] IN (select [ID] from [DELETED]);\r\n\t\r\n\tdelete from [");
            this.Write(schema);
            this.Write("].[EntityLink]\r\n\twhere\r\n\t\t[SourceID] IN (select [ID] from [DELETED]) OR\r\n\t\t[Targe" +
                    "tID] IN (select [ID] from [DELETED]);\r\n\r\n\tdelete from [");
            // This last delete removes the categories themselves. The cascading keys from
            // ReferenceCategory and KnowledgeItemCategory then remove those link rows.
            this.Write(schema);
            this.Write("].[Category] \r\n\twhere \r\n\t\t[ID] IN (select [ID] from [DELETED]);\r\nend\r\ngo\r\n\r\ncre" +
                    "ate trigger [");
            this.Write(schema);
            // When a group is deleted, the cascading keys remove its ReferenceGroup and
            // KnowledgeItemGroup rows within the same delete, and this trigger clears the group's
            // EntityLink rows.
            this.Write("].[Group_CascadeDelete]\r\n   on [");
            this.Write(schema);
            this.Write("].[Group]\r\n   after delete\r\nas \r\nbegin\r\n\tset nocount on;\r\n\r\n\tdelete from [");
            this.Write(schema);
            this.Write("].[EntityLink]\r\n\twhere\r\n\t\t[SourceID] IN (select [ID] from [DELETED]) OR\r\n\t\t[Targe" +
                    "tID] IN (select [ID] from [DELETED]);\r\nend\r\ngo\r\n\r\ncreate trigger [");
            this.Write(schema);
            // ImportGroup follows the plain after-delete pattern; its ImportGroupReference rows go
            // through the cascading key.
            this.Write("].[ImportGroup_CascadeDelete]\r\n   on [");
            this.Write(schema);
            this.Write("].[ImportGroup]\r\n   after delete\r\nas \r\nbegin\r\n\tset nocount on;\r\n\r\n\tdelete from " +
                    "[");
            this.Write(schema);
            this.Write("].[EntityLink]\r\n\twhere\r\n\t\t[SourceID] IN (select [ID] from [DELETED]) OR\r\n\t\t[Target" +
                    "ID] IN (select [ID] from [DELETED]);\r\nend\r\ngo\r\n\r\ncreate trigger [");
            this.Write(schema);
            // Keyword deletions cascade to both keyword link tables, and this trigger clears
            // EntityLink.
            this.Write("].[Keyword_CascadeDelete]\r\n   on [");
            this.Write(schema);
            this.Write("].[Keyword]\r\n   after delete\r\nas \r\nbegin\r\n\tset nocount on;\r\n\r\n\tdelete from [");
            this.Write(schema);
            this.Write("].[EntityLink]\r\n\twhere\r\n\t\t[SourceID] IN (select [ID] from [DELETED]) OR\r\n\t\t[Targe" +
                    "tID] IN (select [ID] from [DELETED]);\r\nend\r\ngo\r\n\r\ncreate trigger [");
            this.Write(schema);
            // A knowledge item can be deleted directly or through the cascade from Reference; in
            // both cases this trigger clears its links.
            this.Write("].[KnowledgeItem_CascadeDelete]\r\n   on [");
            this.Write(schema);
            this.Write("].[KnowledgeItem]\r\n   after delete\r\nas \r\nbegin\r\n\tset nocount on;\r\n\r\n\tdelete from" +
                    " [");
            this.Write(schema);
            this.Write("].[EntityLink]\r\n\twhere\r\n\t\t[SourceID] IN (select [ID] from [DELETED]) OR\r\n\t\t[Targe" +
                    "tID] IN (select [ID] from [DELETED]);\r\nend\r\ngo\r\n\r\ncreate trigger [");
            this.Write(schema);
            this.Write("].[Library_CascadeDelete]\r\n   on [");
            this.Write(schema);
            this.Write("].[Library]\r\n   after delete\r\nas \r\nbegin\r\n\tset nocount on;\r\n\r\n\tdelete from [");
            this.Write(schema);
            this.Write("].[EntityLink]\r\n\twhere\r\n\t\t[SourceID] IN (select [ID] from [DELETED]) OR\r\n\t\t[Targe" +
                    "tID] IN (select [ID] from [DELETED]);\r\nend\r\ngo\r\n\r\ncreate trigger [");
            this.Write(schema);
            // Deleting a Location cascades to its annotations. Annotation_CascadeDelete clears
            // their links and this trigger clears the location's own.
            this.Write("].[Location_CascadeDelete]\r\n   on [");
            this.Write(schema);
            this.Write("].[Location]\r\n   after delete\r\nas \r\nbegin\r\n\tset nocount on;\r\n\r\n\tdelete from [");
            this.Write(schema);
            this.Write("].[EntityLink]\r\n\twhere\r\n\t\t[SourceID] IN (select [ID] from [DELETED]) OR\r\n\t\t[Targe" +
                    "tID] IN (select [ID] from [DELETED]);\r\nend\r\ngo\r\n\r\ncreate trigger [");
            this.Write(schema);
            this.Write("].[Periodical_CascadeDelete]\r\n   on [");
            this.Write(schema);
            this.Write("].[Periodical]\r\n   after delete\r\nas \r\nbegin\r\n\tset nocount on;\r\n\r\n\tdelete from [");
            this.Write(schema);
            this.Write("].[EntityLink]\r\n\twhere\r\n\t\t[SourceID] IN (select [ID] from [DELETED]) OR\r\n\t\t[Targe" +
                    "tID] IN (select [ID] from [DELETED]);\r\nend\r\ngo\r\n\r\ncreate trigger [");
            this.Write(schema);
            // A deleted person cascades to the five reference person link tables and to
            // SeriesTitleEditor.
            this.Write("].[Person_CascadeDelete]\r\n   on [");
            this.Write(schema);
            this.Write("].[Person]\r\n   after delete\r\nas \r\nbegin\r\n\tset nocount on;\r\n\r\n\tdelete from [");
            this.Write(schema);
            this.Write("].[EntityLink]\r\n\twhere\r\n\t\t[SourceID] IN (select [ID] from [DELETED]) OR\r\n\t\t[Targe" +
                    "tID] IN (select [ID] from [DELETED]);\r\nend\r\ngo\r\n\r\ncreate trigger [");
            this.Write(schema);
            this.Write("].[Publisher_CascadeDelete]\r\n   on [");
            this.Write(schema);
            this.Write("].[Publisher]\r\n   after delete\r\nas \r\nbegin\r\n\tset nocount on;\r\n\r\n\tdelete from [");
            this.Write(schema);
            this.Write("].[EntityLink]\r\n\twhere\r\n\t\t[SourceID] IN (select [ID] from [DELETED]) OR\r\n\t\t[Targe" +
                    "tID] IN (select [ID] from [DELETED]);\r\nend\r\ngo\r\n\r\ncreate trigger [");
            // Reference uses the same instead-of pattern as Category. ReferenceReference rows in
            // either direction are removed first, because both of its foreign keys are
            // non-cascading. Deleting the reference row afterwards cascades on to Location,
            // Annotation, KnowledgeItem, TaskItem and the link tables.
            this.Write(schema);
            this.Write("].[Reference_CascadeDelete]\r\n   on [");
            this.Write(schema);
            this.Write("].[Reference]\r\n   instead of delete\r\nas \r\nbegin\r\n\tset nocount on;\r\n\tdelete from " +
                    "[");
            this.Write(schema);
            // With reference R having child C, deleting R removes the R to C row, but C itself
            // stays as an ordinary reference.
            this.Write("].[ReferenceReference] \r\n\twhere \r\n\t\t[ParentReferenceID] IN (select [ID] from [DEL" +
                    "ETED]) OR\r\n\t\t[ChildReferenceID] IN (select [ID] from [DELETED]);\r\n\r\n\tdelete from " +
                    "[");
            this.Write(schema);
            this.Write("].[EntityLink]\r\n\twhere\r\n\t\t[SourceID] IN (select [ID] from [DELETED]) OR\r\n\t\t[Target" +
                    "ID] IN (select [ID] from [DELETED]);\r\n\r\n\tdelete from [");
            // The cascades from Reference then delete KnowledgeItem, Location and TaskItem rows,
            // and their own after triggers clear their EntityLink rows in turn.
            this.Write(schema);
            this.Write("].[Reference] \r\n\twhere \r\n\t\t[ID] IN (select [ID] from [DELETED]);\r\nend\r\ngo\r\n\r\ncre" +
                    "ate trigger [");
            this.Write(schema);
            this.Write("].[SeriesTitle_CascadeDelete]\r\n   on [");
            this.Write(schema);
            // SeriesTitle deletions set SeriesTitleID to null in references and cascade to
            // SeriesTitleEditor, and this trigger clears EntityLink.
            this.Write("].[SeriesTitle]\r\n   after delete\r\nas \r\nbegin\r\n\tset nocount on;\r\n\r\n\tdelete from [" +
                    "");
            this.Write(schema);
            this.Write("].[EntityLink]\r\n\twhere\r\n\t\t[SourceID] IN (select [ID] from [DELETED]) OR\r\n\t\t[Targe" +
                    "tID] IN (select [ID] from [DELETED]);\r\nend\r\ngo\r\n\r\ncreate trigger [");
            this.Write(schema);
            this.Write("].[TaskItem_CascadeDelete]\r\n   on [");
            this.Write(schema);
            this.Write("].[TaskItem]\r\n   after delete\r\nas \r\nbegin\r\n\tset nocount on;\r\n\r\n\tdelete from [");
            this.Write(schema);
            // Foreign keys are added only after every table exists, so the order in which the
            // tables were created does not matter for them.
            this.Write("].[EntityLink]\r\n\twhere\r\n\t\t[SourceID] IN (select [ID] from [DELETED]) OR\r\n\t\t[Targe" +
                    "tID] IN (select [ID] from [DELETED]);\r\nend\r\ngo\r\n\r\n-- Foreign Keys\r\n\r\nalter table" +
                    " [");
            // Deleting a Location deletes its annotations. Because LocationID is NOT NULL, an
            // annotation cannot exist without a location.
            this.Write(schema);
            this.Write("].[Annotation] add constraint [FK_Annotation_Location] foreign key([LocationID])" +
                    "\r\n\treferences [");
            this.Write(schema);
            this.Write("].[Location] ([ID])\r\n\ton delete cascade;\r\n\r\n\r\nalter table [");
            this.Write(schema);
            this.Write("].[CategoryCategory]  add constraint [FK_CategoryCategory_ParentCategory] foreign " +
                    "key([ParentCategoryID])\r\n\treferences [");
            this.Write(schema);
            this.Write("].[Category] ([ID]);\r\nalter table [");
            this.Write(schema);
            this.Write("].[CategoryCategory]  add constraint [FK_CategoryCategory_Subcategory] foreign ke" +
                    "y([SubcategoryID])\r\n\treferences [");
            this.Write(schema);
            this.Write("].[Category] ([ID]);\r\n-- No cascading. Table CategoryCategory contains two colum" +
                    "ns which reference table Category. Double cascading is not supported\r\n-- by SQL Ser" +
                    "ver. Instead, we work with the [Category_CascadeDelete] trigger.\r\n\r\nalter table [");
            this.Write(schema);
            this.Write("].[ImportGroupReference] add constraint [FK_ImportGroupReference_ImportGroup] fo" +
                    "reign key([ImportGroupID])\r\n\treferences [");
            this.Write(schema);
            // An ImportGroupReference row goes away when either its import group or its reference
            // is deleted.
            this.Write("].[ImportGroup] ([ID])\r\n\ton delete cascade;\r\nalter table [");
            this.Write(schema);
            this.Write("].[ImportGroupReference] add constraint [FK_ImportGroupReference_Reference] fore" +
                    "ign key([ReferenceID])\r\n\treferences [");
            this.Write(schema);
            // ReferenceID in KnowledgeItem is nullable, so knowledge items without a reference are
            // allowed; the cascade touches only items that name the deleted reference.
            this.Write("].[Reference] ([ID])\r\n\ton delete cascade;\r\n\r\nalter table [");
            this.Write(schema);
            this.Write("].[KnowledgeItem] add constraint [FK_KnowledgeItem_Reference] foreign key([Refere" +
                    "nceID])\r\n\treferences [");
            this.Write(schema);
            this.Write("].[Reference] ([ID])\r\n\ton delete cascade;\r\n\r\nalter table [");
            this.Write(schema);
            this.Write("].[KnowledgeItemCategory] add constraint [FK_KnowledgeItemCategory_Category] for" +
                    "eign key([CategoryID])\r\n\treferences [");
            this.Write(schema);
            // Each knowledge item link table has cascading keys on both sides, so deleting either
            // side removes the link row.
            this.Write("].[Category] ([ID])\r\n\ton delete cascade;\r\nalter table [");
            this.Write(schema);
            this.Write("].[KnowledgeItemCategory] add constraint [FK_KnowledgeItemCategory_KnowledgeItem" +
                    "] foreign key([KnowledgeItemID])\r\n\treferences [");
            this.Write(schema);
            this.Write("].[KnowledgeItem] ([ID])\r\n\ton delete cascade;\r\n\r\nalter table [");
            this.Write(schema);
            this.Write("].[KnowledgeItemGroup] add constraint [FK_KnowledgeItemGroup_Group] foreign key(" +
                    "[GroupID])\r\n\treferences [");
            this.Write(schema);
            this.Write("].[Group] ([ID])\r\n\ton delete cascade;\r\nalter table [");
            this.Write(schema);
            this.Write("].[KnowledgeItemGroup] add constraint [FK_KnowledgeItemGroup_KnowledgeItem] fore" +
                    "ign key([KnowledgeItemID])\r\n\treferences [");
            this.Write(schema);
            this.Write("].[KnowledgeItem] ([ID])\r\n\ton delete cascade;\r\n\r\nalter table [");
            this.Write(schema);
            this.Write("].[KnowledgeItemKeyword] add constraint [FK_KnowledgeItemKeyword_Keyword] foreign" +
                    " key([KeywordID])\r\n\treferences [");
            this.Write(schema);
            this.Write("].[Keyword] ([ID])\r\n\ton delete cascade;\r\nalter table [");
            this.Write(schema);
            this.Write("].[KnowledgeItemKeyword] add constraint [FK_KnowledgeItemKeyword_KnowledgeItem] " +
                    "foreign key([KnowledgeItemID])\r\n\treferences [");
            this.Write(schema);
            this.Write("].[KnowledgeItem] ([ID])\r\n\ton delete cascade;\r\n\r\n\r\nalter table [");
            this.Write(schema);
            // A deleted Library sets LibraryID to null in its locations, so the locations are
            // kept. Periodical and SeriesTitle below work the same way for references.
            this.Write("].[Location] add constraint [FK_Location_Library] foreign key([LibraryID])\r\n\treferen" +
                    "ces [");
            this.Write(schema);
            this.Write("].[Library] ([ID])\r\n\ton delete SET NULL;\r\nalter table [");
            this.Write(schema);
            // Deleting a reference deletes its locations, which in turn cascades to their
            // annotations.
            this.Write("].[Location] add constraint [FK_Location_Reference] foreign key([ReferenceID])\r\n\t" +
                    "references [");
            this.Write(schema);
            this.Write("].[Reference] ([ID])\r\n\ton delete cascade;\r\n\r\n\r\nalter table [");
            this.Write(schema);
            this.Write("].[Reference] add constraint [FK_Reference_Periodical] foreign key([PeriodicalID" +
                    "])\r\n\treferences [");
            this.Write(schema);
            this.Write("].[Periodical] ([ID])\r\n\ton delete SET NULL;\r\nalter table [");
            this.Write(schema);
            this.Write("].[Reference] add constraint [FK_Reference_SeriesTitle] foreign key([SeriesTitle" +
                    "ID])\r\n\treferences [");
            this.Write(schema);
            this.Write("].[SeriesTitle] ([ID])\r\n\ton delete SET NULL;\r\n\r\n\r\nalter table [");
            this.Write(schema);
            // Each person link table has cascading keys to both Person and Reference, so deleting
            // either side removes the link row.
            this.Write("].[ReferenceAuthor] add constraint [FK_ReferenceAuthor_Person] foreign key([Perso" +
                    "nID])\r\n\treferences [");
            this.Write(schema);
            this.Write("].[Person] ([ID])\r\n\ton delete cascade;\r\nalter table [");
            this.Write(schema);
            this.Write("].[ReferenceAuthor] add constraint [FK_ReferenceAuthor_Reference] foreign key([Re" +
                    "ferenceID])\r\n\treferences [");
            this.Write(schema);
            this.Write("].[Reference] ([ID])\r\n\ton delete cascade;\r\n\r\nalter table [");
            this.Write(schema);
            this.Write("].[ReferenceCategory] add constraint [FK_ReferenceCategory_Category] foreign key" +
                    "([CategoryID])\r\n\treferences [");
            this.Write(schema);
            this.Write("].[Category] ([ID])\r\n\ton delete cascade;\r\nalter table [");
            this.Write(schema);
            this.Write("].[ReferenceCategory] add constraint [FK_ReferenceCategory_Reference] foreign key" +
                    "([ReferenceID])\r\n\treferences [");
            this.Write(schema);
            this.Write("].[Reference] ([ID])\r\n\ton delete cascade;\r\n\r\nalter table [");
            this.Write(schema);
            this.Write("].[ReferenceCollaborator] add constraint [FK_ReferenceCollaborator_Person] foreig" +
                    "n key([PersonID])\r\n\treferences [");
            this.Write(schema);
            this.Write("].[Person] ([ID])\r\n\ton delete cascade;\r\nalter table [");
            this.Write(schema);
            this.Write("].[ReferenceCollaborator] add constraint [FK_ReferenceCollaborator_Reference] for" +
                    "eign key([ReferenceID])\r\n\treferences [");
            this.Write(schema);
            this.Write("].[Reference] ([ID])\r\n\ton delete cascade;\r\n\r\nalter table [");
            this.Write(schema);
            this.Write("].[ReferenceEditor] add constraint [FK_ReferenceEditor_Person] foreign key([Perso" +
                    "nID])\r\n\treferences [");
            this.Write(schema);
            this.Write("].[Person] ([ID])\r\n\ton delete cascade;\r\nalter table [");
            this.Write(schema);
            this.Write("].[ReferenceEditor] add constraint [FK_ReferenceEditor_Reference] foreign key([Re" +
                    "ferenceID])\r\n\treferences [");
            this.Write(schema);
            this.Write("].[Reference] ([ID])\r\n\ton delete cascade;\r\n\r\nalter table [");
            this.Write(schema);
            this.Write("].[ReferenceGroup] add constraint [FK_ReferenceGroup_Group] foreign key([GroupID" +
                    "])\r\n\treferences [");
            this.Write(schema);
            this.Write("].[Group] ([ID])\r\n\ton delete cascade;\r\nalter table [");
            this.Write(schema);
            this.Write("].[ReferenceGroup] add constraint [FK_ReferenceGroup_Reference] foreign key([Refe" +
                    "renceID])\r\n\treferences [");
            this.Write(schema);
            this.Write("].[Reference] ([ID])\r\n\ton delete cascade;\r\n\r\nalter table [");
            this.Write(schema);
            this.Write("].[ReferenceKeyword] add constraint [FK_ReferenceKeyword_Keyword] foreign key([Ke" +
                    "ywordID])\r\n\treferences [");
            this.Write(schema);
            this.Write("].[Keyword] ([ID])\r\n\ton delete cascade;\r\nalter table [");
            this.Write(schema);
            this.Write("].[ReferenceKeyword] add constraint [FK_ReferenceKeyword_Reference] foreign key([" +
                    "ReferenceID])\r\n\treferences [");
            this.Write(schema);
            this.Write("].[Reference] ([ID])\r\n\ton delete cascade;\r\n\r\nalter table [");
            this.Write(schema);
            this.Write("].[ReferenceOrganization] add constraint [FK_ReferenceOrganization_Person] forei" +
                    "gn key([PersonID])\r\n\treferences [");
            this.Write(schema);
            this.Write("].[Person] ([ID])\r\n\ton delete cascade;\r\nalter table [");
            this.Write(schema);
            this.Write("].[ReferenceOrganization] add constraint [FK_ReferenceOrganization_Reference] fo" +
                    "reign key([ReferenceID])\r\n\treferences [");
            this.Write(schema);
            this.Write("].[Reference] ([ID])\r\n\ton delete cascade;\r\n\r\nalter table [");
            this.Write(schema);
            this.Write("].[ReferenceOthersInvolved] add constraint [FK_ReferenceOthersInvolved_Person] f" +
                    "oreign key([PersonID])\r\n\treferences [");
            this.Write(schema);
            this.Write("].[Person] ([ID])\r\n\ton delete cascade;\r\nalter table [");
            this.Write(schema);
            this.Write("].[ReferenceOthersInvolved] add constraint [FK_ReferenceOthersInvolved_Reference" +
                    "] foreign key([ReferenceID])\r\n\treferences [");
            this.Write(schema);
            this.Write("].[Reference] ([ID])\r\n\ton delete cascade;\r\n\r\nalter table [");
            this.Write(schema);
            this.Write("].[ReferencePublisher] add constraint [FK_ReferencePublisher_Publisher] foreign k" +
                    "ey([PublisherID])\r\n\treferences [");
            this.Write(schema);
            this.Write("].[Publisher] ([ID])\r\n\ton delete cascade;\r\nalter table [");
            this.Write(schema);
            this.Write("].[ReferencePublisher] add constraint [FK_ReferencePublisher_Reference] foreign " +
                    "key([ReferenceID])\r\n\treferences [");
            this.Write(schema);
            this.Write("].[Reference] ([ID])\r\n\ton delete cascade;\r\n\r\nalter table [");
            this.Write(schema);
            this.Write("].[SeriesTitleEditor] add constraint [FK_SeriesTitleEditor_Person] foreign key([" +
                    "PersonID])\r\n\treferences [");
            this.Write(schema);
            this.Write("].[Person] ([ID])\r\n\ton delete cascade;\r\nalter table [");
            this.Write(schema);
            this.Write("].[SeriesTitleEditor] add constraint [FK_SeriesTitleEditor_SeriesTitle] foreign k" +
                    "ey([SeriesTitleID])\r\n\treferences [");
            this.Write(schema);
            this.Write("].[SeriesTitle] ([ID])\r\n\ton delete cascade;\r\n\r\nalter table [");
            this.Write(schema);
            // Task items cascade away with their reference, and TaskItem_CascadeDelete then clears
            // their links.
            this.Write("].[TaskItem] add constraint [FK_TaskItem_Reference] foreign key([ReferenceID])\r\n" +
                    "\treferences [");
            this.Write(schema);
            this.Write("].[Reference] ([ID])\r\n\ton delete cascade;\r\n\r\nalter table [");
            // Both ReferenceReference keys are created without "on delete". The
            // Reference_CascadeDelete trigger has to clear these rows before a Reference row can
            // go.
            this.Write(schema);
            this.Write("].[ReferenceReference] add  constraint [FK_ReferenceReference_ChildReference] for" +
                    "eign key([ChildReferenceID])\r\n\treferences [");
            this.Write(schema);
            this.Write("].[Reference] ([ID]);\r\nalter table [");
            this.Write(schema);
            this.Write("].[ReferenceReference] add constraint [FK_ReferenceReference_ParentReference] fo" +
                    "reign key([ParentReferenceID])\r\n\treferences [");
            this.Write(schema);
            // The go ends the foreign-key batch, so the remaining grants and the cleanup run in a
            // fresh batch.
            this.Write("].[Reference] ([ID])\r\n-- No cascading. Table ReferenceReference contains two col" +
                    "umns which reference table Reference. Double cascading is not supported\r\n-- by SQL " +
                    "Server. Instead, we work with the [Reference_CascadeDelete] trigger.\r\n\r\ngo\r\n\r\n\r\n\r\ng" +
                    "rant insert on [");
            // Beyond the read access granted on the schema, Reader gets write rights only on
            // ProjectUserSettings, so readers can store their own settings there.
            this.Write(schema);
            // With schema Proj this reads grant insert on [Proj].[ProjectUserSettings] to [Proj
            // Reader].
            this.Write("].[ProjectUserSettings] to [");
            this.Write(schema);
            this.Write(" Reader];\r\ngrant update on [");
            this.Write(schema);
            this.Write("].[ProjectUserSettings] to [");
            this.Write(schema);
            // No grant reaches ProjectSettings here, so Reader can only read that table.
            this.Write(" Reader];\r\ngrant delete on [");
            this.Write(schema);
            this.Write("].[ProjectUserSettings] to [");
            // The final block declares @Sql again. That is allowed only because the first
            // declaration belongs to an earlier batch, and variables do not outlive a go.
            this.Write(schema);
            // If the script's execution created a schema named after the current user, that schema
            // is dropped here, using the flag saved at the start. This can happen for users who
            // come from a Windows group. A schema that already existed beforehand is left alone.
            // The drop runs as dynamic SQL because the schema name is known only at run time.
            // Afterwards the temp table is removed so the session is left without it.
            this.Write(" Reader];\r\n\r\n\r\n-- prüfen da bei Benutzer aus WindowsGroup ein neues Schema==Benut" +
                    "zername angelegt wird \r\ndeclare @UserSchemaExists bit;\r\n\r\nif exists (select * from " +
                    "sys.schemas where name = user_name())\r\nset @UserSchemaExists = 1;\r\nelse\r\nset @UserS" +
                    "chemaExists = 0;\r\n\r\ndeclare @UserSchemaExisted bit;\r\nselect @UserSchemaExisted = UserS" +
                    "chemaExisted from #TempTable;\r\n\r\nif (@UserSchemaExisted = 0 and @UserSchemaExists = " +
                    "1)\r\nbegin\r\n declare @Sql nvarchar(max);\r\n set @Sql = \'drop schema [\' + user_name()" +
                    " + \'];\';\r\n execute sp_executesql @Sql;\r\nend\r\n\r\ndrop table #TempTable");
            // The returned script contains every fragment written above, in order, including its
            // "go" batch separators.
            return this.GenerationEnvironment.ToString();
        }
        
        /// <summary>
        /// The values are stored unescaped. Escaping happens only inside TransformText, once per
        /// use site.
        /// </summary>
        public CreateSqlServerDesktopProject(string schemaName, string userName, string ownerName, SqlServerSyntaxVersion syntaxVersion)
        {
            // Each value is stored as given, null included; nothing is checked until TransformText
            // writes it into the script.
            this.OwnerName = ownerName;
            this.SchemaName = schemaName;
            this.SyntaxVersion = syntaxVersion;
            this.UserName = userName;
        }

        /// <summary>
        /// Also records the engine's database version and service release in the DBVersion row.
        /// The shared schema and the file-table choice are kept for the caller; the script
        /// creates no file table.
        /// </summary>
        public CreateSqlServerDesktopProject(string schemaName, string userName, string ownerName, SqlServerSyntaxVersion syntaxVersion, string sharedSchemaName, string version, string serviceRelease, bool useFileTable)
            : this(schemaName, userName, ownerName, syntaxVersion)
        {
            this.SharedSchemaName = sharedSchemaName;
            // Version is stored unescaped. TransformText quote-escapes it and writes the fallback
            // string when it is null.
            this.Version = version;
            // int.Parse throws on null, on text that is not an integer, and on values outside the
            // int range. Otherwise the value is rewritten in invariant form: " 07" becomes 7,
            // which is then written into the script without quotes.
            this.ServiceRelease = int.Parse(serviceRelease).ToString(System.Globalization.CultureInfo.InvariantCulture);
            this.UseFileTable = useFileTable;
        }

        public string SharedSchemaName { get; private set; }
        public string Version { get; private set; }
        /// <summary>
        /// ServiceRelease is null after the four-argument constructor. After the eight-argument one
        /// it holds the digits of an int, possibly with a leading minus sign.
        /// </summary>
        public string ServiceRelease { get; private set; }
        public bool UseFileTable { get; private set; }

        /// <summary>
        /// Doubles "]" so the value can sit inside [ ] as one identifier, for example a]b becomes
        /// a]]b. Null is returned as null.
        /// </summary>
        private static string EscapeIdentifier(string value)
        {
            // Only ] needs doubling. A [ inside a bracketed name is read literally, so it is left
            // alone; for example, [x] becomes [x]].
            return value == null ? value : value.Replace("]", "]]");
        }

        /// <summary>
        /// Doubles "'" so the value can sit inside a T-SQL string literal, for example O'Br becomes
        /// O''Br. Null is returned as null.
        /// </summary>
        private static string EscapeLiteral(string value)
        {
            // Only the single quote is doubled. Because the two helpers touch different
            // characters, applying both gives the same result in either order: O'B]r becomes
            // O''B]]r.
            return value == null ? value : value.Replace("'", "''");
        }

        private string schemaNameField;

        /// <summary>
        /// SchemaName is set only by the constructor, so it stays fixed for every later
        /// TransformText call.
        /// </summary>
        public string SchemaName
        {
            get
            {
                return this.schemaNameField;
            }
            private set
            {
                this.schemaNameField = value;
            }
        }
        private SqlServerSyntaxVersion syntaxVersionField;

        /// <summary>
        /// SyntaxVersion is read only by the switch in TransformText, where it chooses between the
        /// two role-membership statements.
        /// </summary>
        public SqlServerSyntaxVersion SyntaxVersion
        {
            get
            {
                return this.syntaxVersionField;
            }
            private set
            {
                this.syntaxVersionField = value;
            }
        }
        private string userNameField;

        public string UserName
        {
            get
            {
                return this.userNameField;
            }
            private set
            {
                this.userNameField = value;
            }
        }
        private string ownerNameField;

        /// <summary>
        /// OwnerName appears only inside the dynamic create role statement, as the first owner of
        /// the Manager role.
        /// </summary>
        public string OwnerName
        {
            get
            {
                return this.ownerNameField;
            }
            private set
            {
                this.ownerNameField = value;
            }
        }
    }
}
