/*
 * Generates a T-SQL teardown script for one project schema and returns it as a string. The
 * constructor fixes the schema name and syntax version. TransformText then appends fixed fragments
 * with the schema name between them, and each occurrence of the name goes through one of three
 * escape helpers, depending on whether it lands in a bracketed identifier, a string literal, or a
 * bracketed identifier inside a literal. The syntax version chooses only the role-membership
 * catalog and the member-removal statement. The output holds two batches split by GO and linked by
 * a session temp table, so it must run in one session through a client that understands GO.
 */
#pragma warning disable 1591

namespace ZenlaNia.Garvetro.Persistence.SqlScripts.SQL_Server
{
    /// <summary>
    /// This class builds one T-SQL script that removes a project schema. The script drops triggers,
    /// then foreign keys, then tables, then the schema, then the Reader, Author and Manager roles,
    /// and finally a user schema that the run may have created. The text varies only by schema name
    /// and by SQL Server syntax version.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "14.0.0.0")]
    public class DropSqlServerDesktopProject : DropSqlServerDesktopProjectBase
    {
        /// <summary>
        /// Backing store for SchemaName. The constructor writes it once through the private setter,
        /// and every Write call that inserts the name reads it, so the whole script is built from
        /// this one value. Nothing here checks it for null, length or characters. Any character is
        /// allowed because each use is escaped for its position in the SQL.
        /// </summary>
        private string _SchemaName;

  
        /// <summary>
        /// Both values are set only here, because the setters are private. They decide every name
        /// in the script and which statements are used for role membership.
        /// </summary>
        public DropSqlServerDesktopProject(string schemaName, SqlServerSyntaxVersion syntaxVersion)
        {
        
            // The name is stored as given, with no trimming or validation. Every escape helper
            // later receives exactly this string, so leading or trailing spaces end up inside the
            // bracketed identifiers and inside the role names as well.
            this.SchemaName = schemaName;

            // The enum value is stored without a range check. TransformText only compares it with
            // Azure and V2008, so any other value, including an undefined integer cast to the
            // enum, takes the non-Azure catalog branch and the default member-removal branch.
            this.SyntaxVersion = syntaxVersion;
        }

 

  

        #region Properties

        /// <summary>
        /// TransformText reads this value once for each place the name appears. For schema Lib, the
        /// script contains identifiers such as [Lib].[Annotation] and role names such as [Lib
        /// Manager].
        /// </summary>
        public string SchemaName
        {
            // This plain getter returns the same string the constructor stored, so repeated reads
            // during one TransformText call always agree.
            get { return this._SchemaName; }
            private set { this._SchemaName = value; }
        }


        /// <summary>
        /// Backing store for SyntaxVersion. It is compared with Azure to pick the membership
        /// catalog, and it is switched on to pick the statement that removes a member.
        /// </summary>
        private SqlServerSyntaxVersion _SyntaxVersion;

        /// <summary>
        /// The enum values give three distinct outputs. V2008 gets dbo.sysmembers with
        /// sp_droprolemember. Azure gets sys.database_role_members with sp_droprolemember. Every
        /// other value gets dbo.sysmembers with ALTER ROLE ... DROP MEMBER.
        /// </summary>
        public SqlServerSyntaxVersion SyntaxVersion
        {
            // Both version checks in TransformText read through this getter, once into a local and
            // once directly in the switch. Both reads return the constructor's value because the
            // setter is private.
            get { return this._SyntaxVersion; }
            private set { this._SyntaxVersion = value; }
        }



        #endregion

        /// <summary>
        /// This doubles closing brackets so the value can sit inside [ ... ]. For example, "a]b"
        /// becomes "a]]b". A null value is returned unchanged.
        /// </summary>
        private static string EscapeIdentifier(string value)
        {
            // The guard runs before Replace, which would throw a NullReferenceException on a null
            // instance.
            if (value == null) return null;
            // String.Replace with string arguments compares ordinally and replaces every
            // occurrence. An opening bracket needs no escape inside [ ], so only the closing
            // bracket is doubled. Each bracket is handled on its own, so "a]]b" becomes "a]]]]b".
            return value.Replace("]", "]]");
        }

        /// <summary>
        /// This doubles single quotes so the value can sit inside '...'. For example, "O'Brien"
        /// becomes "O''Brien". A null value is returned unchanged.
        /// </summary>
        private static string EscapeLiteral(string value)
        {
            // The same null guard is needed here, because Replace would throw on a null instance.
            if (value == null) return null;
            // Only the single quote can end a T-SQL string literal, so double quotes and brackets
            // are left unchanged. The doubling is the same for plain '...' literals and for the
            // N'...' literals used for role names.
            return value.Replace("'", "''");
        }

        /// <summary>
        /// This is for a bracketed identifier that is itself embedded in a string literal. The two
        /// escapes touch different characters, so "x]'y" becomes "x]]''y" whichever one is applied
        /// first.
        /// </summary>
        private static string EscapeIdentifierInLiteral(string value)
        {
            // The identifier escape is applied inside and the literal escape outside, which
            // mirrors how SQL Server reads the text back. The literal is parsed first, which
            // removes the doubled quotes. OBJECT_ID then parses the bracketed name, which removes
            // the doubled brackets. So OBJECT_ID('[x]]''y].[T]') resolves the schema x]'y.
            return EscapeLiteral(EscapeIdentifier(value));
        }

  
        /// <summary>
        /// Builds the entire script in one straight pass. Every step is a Write, except for one
        /// if/else and one switch on the syntax version. The returned string is everything written
        /// to the base class's buffer. No connection is opened here, and running the text is left
        /// to the caller.
        /// </summary>
        public virtual string TransformText()
        {
            // The script first records whether a schema named after the current user already
            // exists, because a user who gets access through a Windows group can have such a
            // schema created automatically while the script runs. The value goes into a local temp
            // table rather than a variable because the final cleanup runs after a GO, in a new
            // batch where variables are gone but session temp tables remain. The "is null" guard
            // stops the create from failing if the table is left over in the same session.
            // count(*) is stored as a bit, so no schema gives 0 and one schema gives 1.
            this.Write("\r\n-- prüfen da bei Benutzer aus WindowsGroup ein neues Schema==Benutzername a" +
                    "ngelegt wird\r\nif OBJECT_ID(\'tempdb..#TempTable\') is null\r\ncreate table #TempTabl" +
                    "e (UserSchemaExisted bit); \r\n\r\ninsert into #TempTable \r\nselect count(*) from s" +
                    "ys.schemas where name = user_name();\r\n\r\nIF (OBJECT_ID(\'[");
            // The schema name appears inside the quoted OBJECT_ID argument, so it needs bracket
            // escaping and then quote escaping. Every existence check in this script uses this
            // form. Every bare DDL name uses EscapeIdentifier only.
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            // Triggers are dropped first, before the tables they belong to, and each drop is
            // guarded by an existence check with type 'TR', so running the script twice does not
            // fail.
            this.Write("].[Annotation_CascadeDelete]\', \'TR\') IS NOT NULL)\r\nDROP TRIGGER [");
            // The drop statement takes the name as a bare identifier, so quote doubling here would
            // put extra quotes into the real schema name. For schema O'Neil, the check reads
            // OBJECT_ID('[O''Neil].[Annotation_CascadeDelete]', 'TR') and the drop reads DROP
            // TRIGGER [O'Neil].[Annotation_CascadeDelete].
            this.Write(EscapeIdentifier(SchemaName));
            // Each fixed fragment ends by opening the next statement, here with IF (OBJECT_ID('[,
            // so the next Write supplies the name for the following block. Removing or adding a
            // block means moving that opening text as well, or the SQL around it is left broken.
            this.Write("].[Annotation_CascadeDelete];\r\n\r\nIF (OBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            // With type 'TR', OBJECT_ID returns NULL when an object of that name exists but is not
            // a trigger. An object of another type that happens to share the name is therefore
            // never passed to DROP TRIGGER. Update triggers and delete triggers are handled in the
            // same way.
            this.Write("].[Category_CascadeUpdate]\', \'TR\') IS NOT NULL)\r\nDROP TRIGGER [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[Category_CascadeUpdate];\r\n\r\nIF (OBJECT_ID(\'[");
            // The schema qualifier is needed in the OBJECT_ID argument too. Without it, OBJECT_ID
            // would resolve the trigger name against the caller's default schema instead of the
            // project schema.
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[Reference_CascadeUpdate]\', \'TR\') IS NOT NULL)\r\nDROP TRIGGER [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[Reference_CascadeUpdate];\r\n\r\nIF (OBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[Category_CascadeDelete]\', \'TR\') IS NOT NULL)\r\nDROP TRIGGER [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[Category_CascadeDelete];\r\n\r\nIF (OBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[Group_CascadeDelete]\', \'TR\') IS NOT NULL)\r\nDROP TRIGGER [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[Group_CascadeDelete];\r\n\r\nIF (OBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[ImportGroup_CascadeDelete]\', \'TR\') IS NOT NULL)\r\nDROP TRIGGER [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[ImportGroup_CascadeDelete];\r\n\r\nIF (OBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[Keyword_CascadeDelete]\', \'TR\') IS NOT NULL)\r\nDROP TRIGGER [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[Keyword_CascadeDelete];\r\n\r\nIF (OBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[KnowledgeItem_CascadeDelete]\', \'TR\') IS NOT NULL)\r\nDROP TRIGGER [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[KnowledgeItem_CascadeDelete];\r\n\r\nIF (OBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[Library_CascadeDelete]\', \'TR\') IS NOT NULL)\r\nDROP TRIGGER [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[Library_CascadeDelete];\r\n\r\nIF (OBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[Location_CascadeDelete]\', \'TR\') IS NOT NULL)\r\nDROP TRIGGER [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[Location_CascadeDelete];\r\n\r\nIF (OBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[Periodical_CascadeDelete]\', \'TR\') IS NOT NULL)\r\nDROP TRIGGER [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[Periodical_CascadeDelete];\r\n\r\nIF (OBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[Person_CascadeDelete]\', \'TR\') IS NOT NULL)\r\nDROP TRIGGER [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[Person_CascadeDelete];\r\n\r\nIF (OBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[Publisher_CascadeDelete]\', \'TR\') IS NOT NULL)\r\nDROP TRIGGER [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[Publisher_CascadeDelete];\r\n\r\nIF (OBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[Reference_CascadeDelete]\', \'TR\') IS NOT NULL)\r\nDROP TRIGGER [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[Reference_CascadeDelete];\r\n\r\nIF (OBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[SeriesTitle_CascadeDelete]\', \'TR\') IS NOT NULL)\r\nDROP TRIGGER [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[SeriesTitle_CascadeDelete];\r\n\r\nIF (OBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[TaskItem_CascadeDelete]\', \'TR\') IS NOT NULL)\r\nDROP TRIGGER [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[TaskItem_CascadeDelete];\r\n\r\nIF (OBJECT_ID(\'[");
            // This name starts the first foreign-key check, not another trigger check. The
            // fragment before it already emitted IF (OBJECT_ID('[, and the fragment after it
            // switches the object type to 'U' for the Annotation table.
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            // Each foreign key is dropped only if both its table ('U') and the constraint ('F')
            // exist. This keeps the script rerunnable on a project that is only partly created or
            // partly removed.
            this.Write("].[Annotation]\', \'U\') IS NOT NULL AND\r\nOBJECT_ID(\'[");
            // The second OBJECT_ID in the same IF looks up the constraint. Constraints are
            // schema-scoped objects, so its name is qualified with the project schema like the
            // table's is.
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            // ALTER TABLE names the table with the identifier escape only. The constraint name
            // after DROP CONSTRAINT stays a fixed unqualified name, resolved against that table.
            this.Write("].[FK_Annotation_Location]\', \'F\') IS NOT NULL)\r\nALTER TABLE [");
            this.Write(EscapeIdentifier(SchemaName));
            // The drop order among the foreign keys does not matter, because dropping one
            // constraint never depends on another. Only the position of the whole foreign-key
            // section, ahead of the table drops, matters.
            this.Write("].[Annotation] DROP CONSTRAINT [FK_Annotation_Location];\r\n\r\nIF (OBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            // CategoryCategory has two foreign keys, and each gets its own IF block that repeats
            // the table check. Either constraint can then be missing without stopping the other
            // from being dropped.
            this.Write("].[CategoryCategory]\', \'U\') IS NOT NULL AND\r\nOBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[FK_CategoryCategory_ParentCategory]\', \'F\') IS NOT NULL)\r\nALTER TABLE [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[CategoryCategory] DROP CONSTRAINT [FK_CategoryCategory_ParentCategory];\r\n" +
                    "\r\nIF (OBJECT_ID(\'[");
            // This second block on CategoryCategory removes the Subcategory key. It runs whether
            // or not the ParentCategory block before it found anything to drop.
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[CategoryCategory]\', \'U\') IS NOT NULL AND\r\nOBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[FK_CategoryCategory_Subcategory]\', \'F\') IS NOT NULL)\r\nALTER TABLE [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[CategoryCategory] DROP CONSTRAINT [FK_CategoryCategory_Subcategory];\r\n\r\nI" +
                    "F (OBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[ImportGroupReference]\', \'U\') IS NOT NULL AND\r\nOBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[FK_ImportGroupReference_ImportGroup]\', \'F\') IS NOT NULL)\r\nALTER TABLE [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[ImportGroupReference] DROP CONSTRAINT [FK_ImportGroupReference_ImportGroup" +
                    "];\r\n\r\nIF (OBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[ImportGroupReference]\', \'U\') IS NOT NULL AND\r\nOBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[FK_ImportGroupReference_Reference]\', \'F\') IS NOT NULL)\r\nALTER TABLE [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[ImportGroupReference] DROP CONSTRAINT [FK_ImportGroupReference_Reference];" +
                    "\r\n\r\nIF (OBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            // Only one foreign key is dropped from KnowledgeItem here, the one pointing at
            // Reference. Its other links live in the KnowledgeItem link tables whose keys follow.
            this.Write("].[KnowledgeItem]\', \'U\') IS NOT NULL AND\r\nOBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[FK_KnowledgeItem_Reference]\', \'F\') IS NOT NULL)\r\nALTER TABLE [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[KnowledgeItem] DROP CONSTRAINT [FK_KnowledgeItem_Reference];\r\n\r\nIF (OBJEC" +
                    "T_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[KnowledgeItemCategory]\', \'U\') IS NOT NULL AND\r\nOBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[FK_KnowledgeItemCategory_Category]\', \'F\') IS NOT NULL)\r\nALTER TABLE [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[KnowledgeItemCategory] DROP CONSTRAINT [FK_KnowledgeItemCategory_Category]" +
                    ";\r\n\r\nIF (OBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[KnowledgeItemCategory]\', \'U\') IS NOT NULL AND\r\nOBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[FK_KnowledgeItemCategory_KnowledgeItem]\', \'F\') IS NOT NULL)\r\nALTER TABLE" +
                    " [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[KnowledgeItemCategory] DROP CONSTRAINT [FK_KnowledgeItemCategory_Knowledge" +
                    "Item];\r\n\r\nIF (OBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[KnowledgeItemGroup]\', \'U\') IS NOT NULL AND\r\nOBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[FK_KnowledgeItemGroup_Group]\', \'F\') IS NOT NULL)\r\nALTER TABLE [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[KnowledgeItemGroup] DROP CONSTRAINT [FK_KnowledgeItemGroup_Group];\r\n\r\nIF (O" +
                    "BJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[KnowledgeItemGroup]\', \'U\') IS NOT NULL AND\r\nOBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[FK_KnowledgeItemGroup_KnowledgeItem]\', \'F\') IS NOT NULL)\r\nALTER TABLE [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[KnowledgeItemGroup] DROP CONSTRAINT [FK_KnowledgeItemGroup_KnowledgeItem];" +
                    "\r\n\r\nIF (OBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[KnowledgeItemKeyword]\', \'U\') IS NOT NULL AND\r\nOBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[FK_KnowledgeItemKeyword_Keyword]\', \'F\') IS NOT NULL)\r\nALTER TABLE [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[KnowledgeItemKeyword] DROP CONSTRAINT [FK_KnowledgeItemKeyword_Keyword];\r\n" +
                    "\r\nIF (OBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[KnowledgeItemKeyword]\', \'U\') IS NOT NULL AND\r\nOBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[FK_KnowledgeItemKeyword_KnowledgeItem]\', \'F\') IS NOT NULL)\r\nALTER TABLE [" +
                    "");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[KnowledgeItemKeyword] DROP CONSTRAINT [FK_KnowledgeItemKeyword_KnowledgeIte" +
                    "m];\r\n\r\nIF (OBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            // Location has two outgoing keys, to Library and to Reference, and they are dropped in
            // separate blocks. The key from Annotation to Location was already removed at the
            // start of this section.
            this.Write("].[Location]\', \'U\') IS NOT NULL AND\r\nOBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[FK_Location_Library]\', \'F\') IS NOT NULL)\r\nALTER TABLE [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[Location] DROP CONSTRAINT [FK_Location_Library];\r\n\r\nIF (OBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[Location]\', \'U\') IS NOT NULL AND\r\nOBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[FK_Location_Reference]\', \'F\') IS NOT NULL)\r\nALTER TABLE [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[Location] DROP CONSTRAINT [FK_Location_Reference];\r\n\r\nIF (OBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            // Reference loses its keys to Periodical and SeriesTitle here. The keys that point at
            // Reference from link tables are dropped in their own blocks under those tables.
            this.Write("].[Reference]\', \'U\') IS NOT NULL AND\r\nOBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[FK_Reference_Periodical]\', \'F\') IS NOT NULL)\r\nALTER TABLE [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[Reference] DROP CONSTRAINT [FK_Reference_Periodical];\r\n\r\nIF (OBJECT_ID(\'[" +
                    "");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[Reference]\', \'U\') IS NOT NULL AND\r\nOBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[FK_Reference_SeriesTitle]\', \'F\') IS NOT NULL)\r\nALTER TABLE [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[Reference] DROP CONSTRAINT [FK_Reference_SeriesTitle];\r\n\r\nIF (OBJECT_ID(\'" +
                    "[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[ReferenceAuthor]\', \'U\') IS NOT NULL AND\r\nOBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[FK_ReferenceAuthor_Person]\', \'F\') IS NOT NULL)\r\nALTER TABLE [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[ReferenceAuthor] DROP CONSTRAINT [FK_ReferenceAuthor_Person];\r\n\r\nIF (OBJECT" +
                    "_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[ReferenceAuthor]\', \'U\') IS NOT NULL AND\r\nOBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[FK_ReferenceAuthor_Reference]\', \'F\') IS NOT NULL)\r\nALTER TABLE [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[ReferenceAuthor] DROP CONSTRAINT [FK_ReferenceAuthor_Reference];\r\n\r\nIF (OB" +
                    "JECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[ReferenceCategory]\', \'U\') IS NOT NULL AND\r\nOBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[FK_ReferenceCategory_Category]\', \'F\') IS NOT NULL)\r\nALTER TABLE [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[ReferenceCategory] DROP CONSTRAINT [FK_ReferenceCategory_Category];\r\n\r\nIF (" +
                    "OBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[ReferenceCategory]\', \'U\') IS NOT NULL AND\r\nOBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[FK_ReferenceCategory_Reference]\', \'F\') IS NOT NULL)\r\nALTER TABLE [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[ReferenceCategory] DROP CONSTRAINT [FK_ReferenceCategory_Reference];\r\n\r\nIF " +
                    "(OBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[ReferenceCollaborator]\', \'U\') IS NOT NULL AND\r\nOBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[FK_ReferenceCollaborator_Person]\', \'F\') IS NOT NULL)\r\nALTER TABLE [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[ReferenceCollaborator] DROP CONSTRAINT [FK_ReferenceCollaborator_Person];" +
                    "\r\n\r\nIF (OBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[ReferenceCollaborator]\', \'U\') IS NOT NULL AND\r\nOBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[FK_ReferenceCollaborator_Reference]\', \'F\') IS NOT NULL)\r\nALTER TABLE [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[ReferenceCollaborator] DROP CONSTRAINT [FK_ReferenceCollaborator_Reference" +
                    "];\r\n\r\nIF (OBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[ReferenceEditor]\', \'U\') IS NOT NULL AND\r\nOBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[FK_ReferenceEditor_Person]\', \'F\') IS NOT NULL)\r\nALTER TABLE [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[ReferenceEditor] DROP CONSTRAINT [FK_ReferenceEditor_Person];\r\n\r\nIF (OBJECT" +
                    "_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[ReferenceEditor]\', \'U\') IS NOT NULL AND\r\nOBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[FK_ReferenceEditor_Reference]\', \'F\') IS NOT NULL)\r\nALTER TABLE [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[ReferenceEditor] DROP CONSTRAINT [FK_ReferenceEditor_Reference];\r\n\r\nIF (OBJ" +
                    "ECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[ReferenceGroup]\', \'U\') IS NOT NULL AND\r\nOBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[FK_ReferenceGroup_Group]\', \'F\') IS NOT NULL)\r\nALTER TABLE [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[ReferenceGroup] DROP CONSTRAINT [FK_ReferenceGroup_Group];\r\n\r\nIF (OBJECT_ID" +
                    "(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[ReferenceGroup]\', \'U\') IS NOT NULL AND\r\nOBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[FK_ReferenceGroup_Reference]\', \'F\') IS NOT NULL)\r\nALTER TABLE [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[ReferenceGroup] DROP CONSTRAINT [FK_ReferenceGroup_Reference];\r\n\r\nIF (OBJECT" +
                    "_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[ReferenceKeyword]\', \'U\') IS NOT NULL AND\r\nOBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[FK_ReferenceKeyword_Keyword]\', \'F\') IS NOT NULL)\r\nALTER TABLE [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[ReferenceKeyword] DROP CONSTRAINT [FK_ReferenceKeyword_Keyword];\r\n\r\nIF (OBJ" +
                    "ECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[ReferenceKeyword]\', \'U\') IS NOT NULL AND\r\nOBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[FK_ReferenceKeyword_Reference]\', \'F\') IS NOT NULL)\r\nALTER TABLE [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[ReferenceKeyword] DROP CONSTRAINT [FK_ReferenceKeyword_Reference];\r\n\r\nIF (O" +
                    "BJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[ReferenceOrganization]\', \'U\') IS NOT NULL AND\r\nOBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[FK_ReferenceOrganization_Person]\', \'F\') IS NOT NULL)\r\nALTER TABLE [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[ReferenceOrganization] DROP CONSTRAINT [FK_ReferenceOrganization_Person];" +
                    "\r\n\r\nIF (OBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[ReferenceOrganization]\', \'U\') IS NOT NULL AND\r\nOBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[FK_ReferenceOrganization_Reference]\', \'F\') IS NOT NULL)\r\nALTER TABLE [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[ReferenceOrganization] DROP CONSTRAINT [FK_ReferenceOrganization_Referenc" +
                    "e];\r\n\r\nIF (OBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[ReferenceOthersInvolved]\', \'U\') IS NOT NULL AND\r\nOBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[FK_ReferenceOthersInvolved_Person]\', \'F\') IS NOT NULL)\r\nALTER TABLE [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[ReferenceOthersInvolved] DROP CONSTRAINT [FK_ReferenceOthersInvolved_Perso" +
                    "n];\r\n\r\nIF (OBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[ReferenceOthersInvolved]\', \'U\') IS NOT NULL AND\r\nOBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[FK_ReferenceOthersInvolved_Reference]\', \'F\') IS NOT NULL)\r\nALTER TABLE [" +
                    "");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[ReferenceOthersInvolved] DROP CONSTRAINT [FK_ReferenceOthersInvolved_Refere" +
                    "nce];\r\n\r\nIF (OBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[ReferencePublisher]\', \'U\') IS NOT NULL AND\r\nOBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[FK_ReferencePublisher_Publisher]\', \'F\') IS NOT NULL)\r\nALTER TABLE [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[ReferencePublisher] DROP CONSTRAINT [FK_ReferencePublisher_Publisher];\r\n\r\nI" +
                    "F (OBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[ReferencePublisher]\', \'U\') IS NOT NULL AND\r\nOBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[FK_ReferencePublisher_Reference]\', \'F\') IS NOT NULL)\r\nALTER TABLE [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[ReferencePublisher] DROP CONSTRAINT [FK_ReferencePublisher_Reference];\r\n\r\nI" +
                    "F (OBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[SeriesTitleEditor]\', \'U\') IS NOT NULL AND\r\nOBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[FK_SeriesTitleEditor_Person]\', \'F\') IS NOT NULL)\r\nALTER TABLE [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[SeriesTitleEditor] DROP CONSTRAINT [FK_SeriesTitleEditor_Person];\r\n\r\nIF (OB" +
                    "JECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[SeriesTitleEditor]\', \'U\') IS NOT NULL AND\r\nOBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[FK_SeriesTitleEditor_SeriesTitle]\', \'F\') IS NOT NULL)\r\nALTER TABLE [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[SeriesTitleEditor] DROP CONSTRAINT [FK_SeriesTitleEditor_SeriesTitle];\r\n\r\nI" +
                    "F (OBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[TaskItem]\', \'U\') IS NOT NULL AND\r\nOBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[FK_TaskItem_Reference]\', \'F\') IS NOT NULL)\r\nALTER TABLE [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[TaskItem] DROP CONSTRAINT [FK_TaskItem_Reference];\r\n\r\nIF (OBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            // Both self-links of ReferenceReference, child and parent, are dropped in separate
            // blocks, child first. Either order would work, because neither drop needs the other.
            this.Write("].[ReferenceReference]\', \'U\') IS NOT NULL AND\r\nOBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[FK_ReferenceReference_ChildReference]\', \'F\') IS NOT NULL)\r\nALTER TABLE [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[ReferenceReference] DROP CONSTRAINT [FK_ReferenceReference_ChildReference" +
                    "];\r\n\r\nIF (OBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[ReferenceReference]\', \'U\') IS NOT NULL AND\r\nOBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[FK_ReferenceReference_ParentReference]\', \'F\') IS NOT NULL)\r\nALTER TABLE " +
                    "[");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[ReferenceReference] DROP CONSTRAINT [FK_ReferenceReference_ParentReference" +
                    "];\r\n\r\n\r\nIF (OBJECT_ID(\'[");
            // Triggers and every foreign key are removed before this point. Because of that, the
            // tables below can be dropped in alphabetical order without running into referential
            // constraints. Each drop checks with OBJECT_ID type 'U' first, so a table that is
            // already missing is skipped.
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            // Every table drop repeats the 'U' existence check used above, so running the script
            // again after a partial or full teardown skips tables that are already gone and does
            // not raise an error.
            this.Write("].[Annotation]\', \'U\') IS NOT NULL)\r\nDROP TABLE [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[Annotation];\r\n\r\nIF (OBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[Category]\', \'U\') IS NOT NULL)\r\nDROP TABLE [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[Category];\r\n\r\nIF (OBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[CategoryCategory]\', \'U\') IS NOT NULL)\r\nDROP TABLE [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[CategoryCategory];\r\n\r\nIF (OBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            // Changeset, DBVersion, EntityLink, ProjectSettings and ProjectUserSettings appear in
            // no foreign-key block above. Their drops depend only on their own existence checks.
            this.Write("].[Changeset]\', \'U\') IS NOT NULL)\r\nDROP TABLE [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[Changeset];\r\n\r\nIF (OBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[DBVersion]\', \'U\') IS NOT NULL)\r\nDROP TABLE [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[DBVersion];\r\n\r\nIF (OBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[EntityLink]\', \'U\') IS NOT NULL)\r\nDROP TABLE [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[EntityLink];\r\n\r\nIF (OBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            // The bracketed form matters for this table because GROUP is a reserved word in T-SQL.
            // Without the brackets the statement would not parse.
            this.Write("].[Group]\', \'U\') IS NOT NULL)\r\nDROP TABLE [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[Group];\r\n\r\nIF (OBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[ImportGroup]\', \'U\') IS NOT NULL)\r\nDROP TABLE [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[ImportGroup];\r\n\r\nIF (OBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[ImportGroupReference]\', \'U\') IS NOT NULL)\r\nDROP TABLE [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[ImportGroupReference];\r\n\r\nIF (OBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[Keyword]\', \'U\') IS NOT NULL)\r\nDROP TABLE [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[Keyword];\r\n\r\nIF (OBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[KnowledgeItem]\', \'U\') IS NOT NULL)\r\nDROP TABLE [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[KnowledgeItem];\r\n\r\nIF (OBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[KnowledgeItemCategory]\', \'U\') IS NOT NULL)\r\nDROP TABLE [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[KnowledgeItemCategory];\r\n\r\nIF (OBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[KnowledgeItemGroup]\', \'U\') IS NOT NULL)\r\nDROP TABLE [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[KnowledgeItemGroup];\r\n\r\nIF (OBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[KnowledgeItemKeyword]\', \'U\') IS NOT NULL)\r\nDROP TABLE [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[KnowledgeItemKeyword];\r\n\r\nIF (OBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[Library]\', \'U\') IS NOT NULL)\r\nDROP TABLE [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[Library];\r\n\r\nIF (OBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[Location]\', \'U\') IS NOT NULL)\r\nDROP TABLE [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[Location];\r\n\r\nIF (OBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[Periodical]\', \'U\') IS NOT NULL)\r\nDROP TABLE [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[Periodical];\r\n\r\nIF (OBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[Person]\', \'U\') IS NOT NULL)\r\nDROP TABLE [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[Person];\r\n\r\nIF (OBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[ProjectSettings]\', \'U\') IS NOT NULL)\r\nDROP TABLE [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[ProjectSettings];\r\n\r\nIF (OBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[ProjectUserSettings]\', \'U\') IS NOT NULL)\r\nDROP TABLE [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[ProjectUserSettings];\r\n\r\nIF (OBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[Publisher]\', \'U\') IS NOT NULL)\r\nDROP TABLE [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[Publisher];\r\n\r\nIF (OBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            // Many link tables referred to Reference. It can be dropped in the middle of the list
            // only because their foreign keys are already gone. Moving this drop ahead of the
            // foreign-key section would make it fail whenever those keys exist.
            this.Write("].[Reference]\', \'U\') IS NOT NULL)\r\nDROP TABLE [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[Reference];\r\n\r\nIF (OBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[ReferenceAuthor]\', \'U\') IS NOT NULL)\r\nDROP TABLE [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[ReferenceAuthor];\r\n\r\nIF (OBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[ReferenceCategory]\', \'U\') IS NOT NULL)\r\nDROP TABLE [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[ReferenceCategory];\r\n\r\nIF (OBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[ReferenceCollaborator]\', \'U\') IS NOT NULL)\r\nDROP TABLE [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[ReferenceCollaborator];\r\n\r\nIF (OBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[ReferenceEditor]\', \'U\') IS NOT NULL)\r\nDROP TABLE [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[ReferenceEditor];\r\n\r\nIF (OBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[ReferenceOrganization]\', \'U\') IS NOT NULL)\r\nDROP TABLE [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[ReferenceOrganization];\r\n\r\nIF (OBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[ReferenceGroup]\', \'U\') IS NOT NULL)\r\nDROP TABLE [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[ReferenceGroup];\r\n\r\nIF (OBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[ReferenceKeyword]\', \'U\') IS NOT NULL)\r\nDROP TABLE [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[ReferenceKeyword];\r\n\r\nIF (OBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[ReferenceOthersInvolved]\', \'U\') IS NOT NULL)\r\nDROP TABLE [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[ReferenceOthersInvolved];\r\n\r\nIF (OBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[ReferencePublisher]\', \'U\') IS NOT NULL)\r\nDROP TABLE [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[ReferencePublisher];\r\n\r\nIF (OBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[ReferenceReference]\', \'U\') IS NOT NULL)\r\nDROP TABLE [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[ReferenceReference];\r\n\r\nIF (OBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[SeriesTitle]\', \'U\') IS NOT NULL)\r\nDROP TABLE [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[SeriesTitle];\r\n\r\nIF (OBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[SeriesTitleEditor]\', \'U\') IS NOT NULL)\r\nDROP TABLE [");
            this.Write(EscapeIdentifier(SchemaName));
            this.Write("].[SeriesTitleEditor];\r\n\r\nIF (OBJECT_ID(\'[");
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            this.Write("].[TaskItem]\', \'U\') IS NOT NULL)\r\nDROP TABLE [");
            // TaskItem is the last table. The fragment after its name closes the drop and opens
            // the schema check, so the schema step comes directly after the final table.
            this.Write(EscapeIdentifier(SchemaName));
            // The schema can be dropped only once it is empty. That is why this step comes after
            // every table drop. The schema name is compared here as a string literal, so only
            // quotes are escaped.
            this.Write("].[TaskItem];\r\n\r\nIF EXISTS (SELECT TOP 1 schema_id FROM sys.schemas WHERE name" +
                    " = \'");
            // The name is compared with = against sys.schemas.name, so the database collation
            // decides whether 'lib' matches 'Lib'. TOP 1 makes no difference to EXISTS. The check
            // only asks whether at least one row is found.
            this.Write(EscapeLiteral(SchemaName));
            this.Write("\')\r\nDROP SCHEMA [");
            // DROP SCHEMA takes the name as a bare identifier, so brackets are doubled and quotes
            // are not. The schema must not contain any object this script did not drop, or the
            // statement raises an error.
            this.Write(EscapeIdentifier(SchemaName));
            // The variables for the role section are declared in the same batch as the drops and
            // live until the GO at the end of this batch. @Counter is a tinyint and only has to
            // hold 0 to 3. @RoleName is a sysname, which is nvarchar(128). The first dynamic
            // statement builds the ALTER AUTHORIZATION text for the Manager role.
            this.Write("];\r\n\r\nDECLARE @Counter tinyint;\r\nDECLARE @RoleName sysname;\r\nDECLARE @Sql nva" +
                    "rchar(200);\r\n\r\nset @Sql = \'alter authorization on role::[");
            // Ownership of the Manager role is moved to the current user before any roles are
            // dropped. The name sits inside a bracketed identifier inside a string literal, so it
            // needs both escapes. For example, "P]'s" becomes "P]]''s".
            this.Write(EscapeIdentifierInLiteral(SchemaName));
            // @Counter runs 0, 1, 2, which selects the Reader, Author and Manager roles in that
            // order. Each role is handled only if it exists as a SQL role in sysusers (issqlrole =
            // 1).
            this.Write(" Manager] to \' + QUOTENAME(CURRENT_USER);\r\nexecute sp_executesql @Sql;\r\n\r\nSET @Cou" +
                    "nter = 0;\r\nWHILE (@Counter < 3)\r\nBEGIN\r\n\tIF @Counter = 0\r\n\tSET @RoleName = N\'");
            // The role name is written into an N'' literal, so only quotes are escaped here.
            // Brackets are handled later, when QUOTENAME wraps @RoleName in the dynamic SQL. For
            // example, schema "Lib" gives the role name "Lib Reader".
            this.Write(EscapeLiteral(SchemaName));
            // The fixed text closes the Reader literal and opens the Author branch. The three IFs
            // are separate statements, not an IF/ELSE chain, but each tests a different @Counter
            // value, so only one assignment takes effect on each pass.
            this.Write(" Reader\'\r\n\r\n\tIF @Counter = 1\r\n\tSET @RoleName = N\'");
            // The Author literal is built the same way. For schema Lib the three role names are
            // 'Lib Reader', 'Lib Author' and 'Lib Manager'. The last of these is the same role as
            // the bracketed [Lib Manager] used by the ALTER AUTHORIZATION text and by the final
            // drop.
            this.Write(EscapeLiteral(SchemaName));
            this.Write(" Author\'\r\n\r\n\tIF @Counter = 2\r\n\tSET @RoleName = N\'");
            // The Manager name is assigned on the third pass, when @Counter is 2. Its members are
            // removed inside the loop like those of the other roles.
            this.Write(EscapeLiteral(SchemaName));
            // After the role-existence test, the cursor query selects names from dbo.sysusers
            // whose uid is in the set of member ids for the role. Those member ids come from the
            // version-specific catalog written next. @RoleMemberName is declared inside the loop
            // body, and T-SQL scopes variables to the batch, so later passes do not redeclare it
            // as a new variable.
            this.Write(" Manager\'\r\n\r\n\tIF EXISTS (SELECT * FROM dbo.sysusers WHERE name = @RoleName AND i" +
                    "ssqlrole = 1)\r\n\tBEGIN\r\n \r\n\t\t\tDECLARE @RoleMemberName sysname;\r\n\t\t\t/* Cur" +
                    "sor to Loop in for Each Member have the Role Privilege and Drop RoleMember */\r\n\t" +
                    "\t\tDECLARE Member_Cursor CURSOR FOR\r\n\t\t\tselect [name]\r\n\t\t\tfrom dbo.sysusers\r\n\t\t" +
                    "\twhere uid in (\r\n\t\t\t");

            // The version is read once for this branch. The member-removal switch further down
            // reads the property again.
            SqlServerSyntaxVersion version = this.SyntaxVersion;

            // This picks the catalog view that lists role members. Every version except Azure
            // reads dbo.sysmembers (memberuid and groupuid). Azure reads sys.database_role_members
            // (member_principal_id and role_principal_id). Both forms are closed by the shared
            // subselect that follows.
            if (!(version == SqlServerSyntaxVersion.Azure))
            {

            // The non-Azure branch takes member ids from dbo.sysmembers, which pairs each
            // memberuid with the groupuid of the role it belongs to. Both columns use the same ids
            // as sysusers.uid, which the outer query and the subselect compare against.
            this.Write("\t\tselect memberuid\r\n\t\t\t\tfrom dbo.sysmembers\r\n\t\t\t\twhere groupuid in (\r\n");

            }
            else
            {

            // The Azure branch takes ids from sys.database_role_members, whose columns hold
            // database principal ids. The surrounding query compares member_principal_id with
            // sysusers.uid, and the subselect matches role_principal_id against the role's uid
            // from sysusers.
            this.Write("\t\tselect member_principal_id\r\n\t\t\t\tfrom sys.database_role_members\r\n\t\t\t\twhe" +
                    "re role_principal_id in (\r\n");

            }

            // This shared tail closes the parentheses that either branch left open and looks up
            // the role's uid by @RoleName. The cursor then returns the name of each member, one
            // per fetch.
            this.Write("\t\t\t\t\t\tselect uid\r\n\t\t\t\t\t\tFROM dbo.sysusers where [name] = @RoleName AND i" +
                    "ssqlrole = 1));\r\n \r\n\t\t\tOPEN Member_Cursor;\r\n \r\n\t\t\tFETCH NEXT FROM Member_Cursor" +
                    "\r\n\t\t\tINTO @RoleMemberName;\r\n \r\n\t\t\tWHILE @@FETCH_STATUS = 0\r\n\t\t\tBEGIN\r\n\t\t\t" +
                    "");
            
            // This chooses the statement that removes a member from a role. V2008 and Azure get
            // sp_droprolemember. Every other version gets ALTER ROLE ... DROP MEMBER. The choice
            // is made here, when the script is generated, not when it runs on the server.
            switch (this.SyntaxVersion)
            {
                // Stacked case labels share one body. C# allows this only when the first label has
                // no statements of its own, so nothing may be placed between these two labels.
                case SqlServerSyntaxVersion.V2008:
                case SqlServerSyntaxVersion.Azure:

            // Both names pass through QUOTENAME, so role or member names that contain brackets or
            // spaces still form valid dynamic SQL.
            this.Write("\t\tset @Sql = \'EXEC sp_droprolemember \' + QUOTENAME(@RoleName) + \', \' + QUOTENAME(@RoleMemberName)\r" +
                    "\n");

                    // C# requires each non-empty case section to end with a jump such as break, so
                    // falling through into the default branch is not possible.
                    break;

                // Any value other than V2008 and Azure lands here, including an integer cast to
                // the enum that matches no named member.
                default:

            // Each fetched member gets its own dynamic statement. For role Lib Reader and member
            // u1, @Sql becomes ALTER ROLE [Lib Reader] DROP MEMBER [u1]; and sp_executesql runs it
            // before the next FETCH.
            this.Write("\t\tset @Sql = \'ALTER ROLE \' + QUOTENAME(@RoleName) + \' DROP MEMBER \' + QUOTENAME(@RoleMemberName)" +
                    ";\r\n");

                    // This break ends the default section, as C# requires even for the last
                    // section of a switch.
                    break;

            }

            // The cursor is closed and deallocated on every pass, because the loop declares
            // Member_Cursor again on the next pass and the declaration fails if a cursor with that
            // name is still allocated. The Manager role (@Counter = 2) is emptied of members here
            // but not dropped. It is dropped only after the loop ends, by the statement that
            // follows.
            this.Write("\r\n\t\t\t\tEXECUTE sp_executesql @Sql;\r\n\r\n\t\t\t\tFETCH NEXT FROM Member_Cursor\r\n" +
                    "\t\t\t\tinto @RoleMemberName\r\n\t\t\tEND\r\n \r\n\t\t\tCLOSE Member_Cursor;\r\n\t\t\tDEALLO" +
                    "CATE Member_Cursor;\r\n\t\t\t/* End Of Cursor */\r\n\r\n\t\t\tif @Counter != 2\r\n\t\t\tbe" +
                    "gin\r\n\t\t\tSET @Sql = \'DROP ROLE \' + QUOTENAME(@RoleName);\r\n\t\t\tEXECUTE sp_executesql" +
                    " @Sql;\r\n\t\t\tend\r\n\tEND\r\n\r\n\tSET @Counter = @Counter + 1\r\nEND\r\n\r\ndrop role [");
            // This drops the Manager role after the loop. It is the role whose ownership was moved
            // to the current user at the start of this block.
            this.Write(EscapeIdentifier(SchemaName));
            // This batch runs after GO, so @Sql is declared again and the earlier value is read
            // back from #TempTable. The user's schema and user are removed only if they did not
            // exist at the start (0) and exist now (1), so a schema that was there before is never
            // touched. The schema is dropped before the user, and the temp table is dropped last
            // so a later run starts with a fresh flag.
            this.Write(" Manager];\r\n\r\nGO\r\n\r\n-- prüfen da bei Benutzer aus WindowsGroup ein neues Schema" +
                    "==Benutzername angelegt wird \r\ndeclare @UserSchemaExists bit = (select count(*) " +
                    "from sys.schemas where name = user_name());\r\ndeclare @UserSchemaExisted bit = (se" +
                    "lect UserSchemaExisted from #TempTable);\r\n\r\nif (@UserSchemaExisted = 0 and @User" +
                    "SchemaExists = 1)\r\nbegin\r\n declare @Sql nvarchar(max);\r\n set @Sql = \'drop schem" +
                    "a \' + QUOTENAME(user_name()) + \';\';\r\n execute sp_executesql @Sql;\r\n set @Sql = \'drop use" +
                    "r \' + QUOTENAME(user_name()) + \';\';\r\n execute sp_executesql @Sql;\r\nend\r\n\r\ndrop table #Temp" +
                    "Table");
            // This returns all the text written so far by the base class's generation environment.
            return this.GenerationEnvironment.ToString();
        }
    }
}

#pragma warning restore 1591
