#pragma warning disable 1591

namespace ZenlaNia.Garvetro.Persistence.SqlScripts.SQL_Server
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "14.0.0.0")]
    public class RenameSchemaTriggers : RenameSchemaTriggersBase
    {
        public virtual string TransformText()
        {
            this.Write("\r\nIF (OBJECT_ID('[");
            this.Write(SchemaName);
            this.Write("].[Annotation_CascadeDelete]', 'TR') IS NOT NULL)\r\nDROP TRIGGER [");
            this.Write(SchemaName);
            this.Write("].[Annotation_CascadeDelete];\r\n\r\nIF (OBJECT_ID('[");
            this.Write(SchemaName);
            this.Write("].[Category_CascadeUpdate]', 'TR') IS NOT NULL)\r\nDROP TRIGGER [");
            this.Write(SchemaName);
            this.Write("].[Category_CascadeUpdate];\r\n\r\nIF (OBJECT_ID('[");
            this.Write(SchemaName);
            this.Write("].[Reference_CascadeUpdate]', 'TR') IS NOT NULL)\r\nDROP TRIGGER [");
            this.Write(SchemaName);
            this.Write("].[Reference_CascadeUpdate];\r\n\r\nIF (OBJECT_ID('[");
            this.Write(SchemaName);
            this.Write("].[Category_CascadeDelete]', 'TR') IS NOT NULL)\r\nDROP TRIGGER [");
            this.Write(SchemaName);
            this.Write("].[Category_CascadeDelete];\r\n\r\nIF (OBJECT_ID('[");
            this.Write(SchemaName);
            this.Write("].[Group_CascadeDelete]', 'TR') IS NOT NULL)\r\nDROP TRIGGER [");
            this.Write(SchemaName);
            this.Write("].[Group_CascadeDelete];\r\n\r\nIF (OBJECT_ID('[");
            this.Write(SchemaName);
            this.Write("].[ImportGroup_CascadeDelete]', 'TR') IS NOT NULL)\r\nDROP TRIGGER [");
            this.Write(SchemaName);
            this.Write("].[ImportGroup_CascadeDelete];\r\n\r\nIF (OBJECT_ID('[");
            this.Write(SchemaName);
            this.Write("].[Keyword_CascadeDelete]', 'TR') IS NOT NULL)\r\nDROP TRIGGER [");
            this.Write(SchemaName);
            this.Write("].[Keyword_CascadeDelete];\r\n\r\nIF (OBJECT_ID('[");
            this.Write(SchemaName);
            this.Write("].[KnowledgeItem_CascadeDelete]', 'TR') IS NOT NULL)\r\nDROP TRIGGER [");
            this.Write(SchemaName);
            this.Write("].[KnowledgeItem_CascadeDelete];\r\n\r\nIF (OBJECT_ID('[");
            this.Write(SchemaName);
            this.Write("].[Library_CascadeDelete]', 'TR') IS NOT NULL)\r\nDROP TRIGGER [");
            this.Write(SchemaName);
            this.Write("].[Library_CascadeDelete];\r\n\r\nIF (OBJECT_ID('[");
            this.Write(SchemaName);
            this.Write("].[Location_CascadeDelete]', 'TR') IS NOT NULL)\r\nDROP TRIGGER [");
            this.Write(SchemaName);
            this.Write("].[Location_CascadeDelete];\r\n\r\nIF (OBJECT_ID('[");
            this.Write(SchemaName);
            this.Write("].[Periodical_CascadeDelete]', 'TR') IS NOT NULL)\r\nDROP TRIGGER [");
            this.Write(SchemaName);
            this.Write("].[Periodical_CascadeDelete];\r\n\r\nIF (OBJECT_ID('[");
            this.Write(SchemaName);
            this.Write("].[Person_CascadeDelete]', 'TR') IS NOT NULL)\r\nDROP TRIGGER [");
            this.Write(SchemaName);
            this.Write("].[Person_CascadeDelete];\r\n\r\nIF (OBJECT_ID('[");
            this.Write(SchemaName);
            this.Write("].[Publisher_CascadeDelete]', 'TR') IS NOT NULL)\r\nDROP TRIGGER [");
            this.Write(SchemaName);
            this.Write("].[Publisher_CascadeDelete];\r\n\r\nIF (OBJECT_ID('[");
            this.Write(SchemaName);
            this.Write("].[Reference_CascadeDelete]', 'TR') IS NOT NULL)\r\nDROP TRIGGER [");
            this.Write(SchemaName);
            this.Write("].[Reference_CascadeDelete];\r\n\r\nIF (OBJECT_ID('[");
            this.Write(SchemaName);
            this.Write("].[SeriesTitle_CascadeDelete]', 'TR') IS NOT NULL)\r\nDROP TRIGGER [");
            this.Write(SchemaName);
            this.Write("].[SeriesTitle_CascadeDelete];\r\n\r\nIF (OBJECT_ID('[");
            this.Write(SchemaName);
            this.Write("].[TaskItem_CascadeDelete]', 'TR') IS NOT NULL)\r\nDROP TRIGGER [");
            this.Write(SchemaName);
            this.Write("].[TaskItem_CascadeDelete];\r\n\r\ngo\r\n\r\ncreate t" +
                    "rigger [");
            this.Write(SchemaName);
            this.Write("].[Annotation_CascadeDelete]\r\n   on [");
            this.Write(SchemaName);
            this.Write("].[Annotation]\r\n   after delete\r\nas \r\nbegin\r\n\tset nocount on;\r\n\r\n\tdelete f" +
                    "rom [");
            this.Write(SchemaName);
            this.Write("].[EntityLink]\r\n\twhere\r\n\t\t[SourceID] IN (select [ID] from [DELETED]) OR\r\n\t" +
                    "\t[TargetID] IN (select [ID] from [DELETED]);\r\nend\r\ngo\r\n\r\n" +
                    "create trigger [");
            this.Write(SchemaName);
            this.Write("].[Category_CascadeDelete]\r\n   on [");
            this.Write(SchemaName);
            this.Write("].[Category]\r\n   instead of delete\r\nas \r\nbegin\r\n\tset nocount on;\r\n\tdelete from" +
                    " [");
            this.Write(SchemaName);
            this.Write("].[CategoryCategory] \r\n\twhere \r\n\t\t[ParentCategoryID] IN (select [ID] from [DEL" +
                    "ETED]) OR\r\n\t\t[SubcategoryID] IN (select [ID] from [DELETED]);\r\n\t\r\n\tdelete from" +
                    " [");
            this.Write(SchemaName);
            this.Write("].[EntityLink]\r\n\twhere\r\n\t\t[SourceID] IN (select [ID] from [DELETED]) OR\r\n\t" +
                    "\t[TargetID] IN (select [ID] from [DELETED]);\r\n\r\n\tdelete from [");
            this.Write(SchemaName);
            this.Write("].[Category] \r\n\twhere \r\n\t\t[ID] IN (select [ID] from [DELETED]);\r\nend\r\ngo\r\n\r\n" +
                    "create trigger [");
            this.Write(SchemaName);
            this.Write("].[Group_CascadeDelete]\r\n   on [");
            this.Write(SchemaName);
            this.Write("].[Group]\r\n   after delete\r\nas \r\nbegin\r\n\tset nocount on;\r\n\r\n\tdelete from " +
                    "[");
            this.Write(SchemaName);
            this.Write("].[EntityLink]\r\n\twhere\r\n\t\t[SourceID] IN (select [ID] from [DELETED]) OR\r\n\t" +
                    "\t[TargetID] IN (select [ID] from [DELETED]);\r\nend\r\ngo\r\n\r\n" +
                    "create trigger [");
            this.Write(SchemaName);
            this.Write("].[ImportGroup_CascadeDelete]\r\n   on [");
            this.Write(SchemaName);
            this.Write("].[ImportGroup]\r\n   after delete\r\nas \r\nbegin\r\n\tset nocount on;\r\n\r\n\tdelete from" +
                    " [");
            this.Write(SchemaName);
            this.Write("].[EntityLink]\r\n\twhere\r\n\t\t[SourceID] IN (select [ID] from [DELETED]) OR\r\n\t" +
                    "\t[TargetID] IN (select [ID] from [DELETED]);\r\nend\r\ngo\r\n\r\n" +
                    "create trigger [");
            this.Write(SchemaName);
            this.Write("].[Keyword_CascadeDelete]\r\n   on [");
            this.Write(SchemaName);
            this.Write("].[Keyword]\r\n   after delete\r\nas \r\nbegin\r\n\tset nocount on;\r\n\r\n\tdelete from " +
                    "[");
            this.Write(SchemaName);
            this.Write("].[EntityLink]\r\n\twhere\r\n\t\t[SourceID] IN (select [ID] from [DELETED]) OR\r\n\t" +
                    "\t[TargetID] IN (select [ID] from [DELETED]);\r\nend\r\ngo\r\n\r\n" +
                    "create trigger [");
            this.Write(SchemaName);
            this.Write("].[KnowledgeItem_CascadeDelete]\r\n   on [");
            this.Write(SchemaName);
            this.Write("].[KnowledgeItem]\r\n   after delete\r\nas \r\nbegin\r\n\tset nocount on;\r\n\r\n\tdelete " +
                    "from [");
            this.Write(SchemaName);
            this.Write("].[EntityLink]\r\n\twhere\r\n\t\t[SourceID] IN (select [ID] from [DELETED]) OR\r\n\t" +
                    "\t[TargetID] IN (select [ID] from [DELETED]);\r\nend\r\ngo\r\n\r\n" +
                    "create trigger [");
            this.Write(SchemaName);
            this.Write("].[Library_CascadeDelete]\r\n   on [");
            this.Write(SchemaName);
            this.Write("].[Library]\r\n   after delete\r\nas \r\nbegin\r\n\tset nocount on;\r\n\r\n\tdelete from" +
                    " [");
            this.Write(SchemaName);
            this.Write("].[EntityLink]\r\n\twhere\r\n\t\t[SourceID] IN (select [ID] from [DELETED]) OR\r\n\t" +
                    "\t[TargetID] IN (select [ID] from [DELETED]);\r\nend\r\ngo\r\n\r\n" +
                    "create trigger [");
            this.Write(SchemaName);
            this.Write("].[Location_CascadeDelete]\r\n   on [");
            this.Write(SchemaName);
            this.Write("].[Location]\r\n   after delete\r\nas \r\nbegin\r\n\tset nocount on;\r\n\r\n\tdelete fro" +
                    "m [");
            this.Write(SchemaName);
            this.Write("].[EntityLink]\r\n\twhere\r\n\t\t[SourceID] IN (select [ID] from [DELETED]) OR\r\n\t" +
                    "\t[TargetID] IN (select [ID] from [DELETED]);\r\nend\r\ngo\r\n\r\n" +
                    "create trigger [");
            this.Write(SchemaName);
            this.Write("].[Periodical_CascadeDelete]\r\n   on [");
            this.Write(SchemaName);
            this.Write("].[Periodical]\r\n   after delete\r\nas \r\nbegin\r\n\tset nocount on;\r\n\r\n\tdelete fro" +
                    "m [");
            this.Write(SchemaName);
            this.Write("].[EntityLink]\r\n\twhere\r\n\t\t[SourceID] IN (select [ID] from [DELETED]) OR\r\n\t" +
                    "\t[TargetID] IN (select [ID] from [DELETED]);\r\nend\r\ngo\r\n\r\n" +
                    "create trigger [");
            this.Write(SchemaName);
            this.Write("].[Person_CascadeDelete]\r\n   on [");
            this.Write(SchemaName);
            this.Write("].[Person]\r\n   after delete\r\nas \r\nbegin\r\n\tset nocount on;\r\n\r\n\tdelete from" +
                    " [");
            this.Write(SchemaName);
            this.Write("].[EntityLink]\r\n\twhere\r\n\t\t[SourceID] IN (select [ID] from [DELETED]) OR\r\n\t" +
                    "\t[TargetID] IN (select [ID] from [DELETED]);\r\nend\r\ngo\r\n\r\n" +
                    "create trigger [");
            this.Write(SchemaName);
            this.Write("].[Publisher_CascadeDelete]\r\n   on [");
            this.Write(SchemaName);
            this.Write("].[Publisher]\r\n   after delete\r\nas \r\nbegin\r\n\tset nocount on;\r\n\r\n\tdelete fro" +
                    "m [");
            this.Write(SchemaName);
            this.Write("].[EntityLink]\r\n\twhere\r\n\t\t[SourceID] IN (select [ID] from [DELETED]) OR\r\n\t" +
                    "\t[TargetID] IN (select [ID] from [DELETED]);\r\nend\r\ngo\r\n\r\n" +
                    "create trigger [");
            this.Write(SchemaName);
            this.Write("].[Reference_CascadeDelete]\r\n   on [");
            this.Write(SchemaName);
            this.Write("].[Reference]\r\n   instead of delete\r\nas \r\nbegin\r\n\tset nocount on;\r\n\tdelete fr" +
                    "om [");
            this.Write(SchemaName);
            this.Write("].[ReferenceReference] \r\n\twhere \r\n\t\t[ParentReferenceID] IN (select [ID] from [D" +
                    "ELETED]) OR\r\n\t\t[ChildReferenceID] IN (select [ID] from [DELETED]);\r\n\r\n\tdelete fro" +
                    "m [");
            this.Write(SchemaName);
            this.Write("].[EntityLink]\r\n\twhere\r\n\t\t[SourceID] IN (select [ID] from [DELETED]) OR\r\n\t" +
                    "\t[TargetID] IN (select [ID] from [DELETED]);\r\n\r\n\tdelete from [");
            this.Write(SchemaName);
            this.Write("].[Reference] \r\n\twhere \r\n\t\t[ID] IN (select [ID] from [DELETED]);\r\nend\r\ngo\r\n\r\n" +
                    "create trigger [");
            this.Write(SchemaName);
            this.Write("].[SeriesTitle_CascadeDelete]\r\n   on [");
            this.Write(SchemaName);
            this.Write("].[SeriesTitle]\r\n   after delete\r\nas \r\nbegin\r\n\tset nocount on;\r\n\r\n\tdelete f" +
                    "rom [");
            this.Write(SchemaName);
            this.Write("].[EntityLink]\r\n\twhere\r\n\t\t[SourceID] IN (select [ID] from [DELETED]) OR\r\n\t" +
                    "\t[TargetID] IN (select [ID] from [DELETED]);\r\nend\r\ngo\r\n\r\n" +
                    "create trigger [");
            this.Write(SchemaName);
            this.Write("].[TaskItem_CascadeDelete]\r\n   on [");
            this.Write(SchemaName);
            this.Write("].[TaskItem]\r\n   after delete\r\nas \r\nbegin\r\n\tset nocount on;\r\n\r\n\tdelete from" +
                    " [");
            this.Write(SchemaName);
            this.Write("].[EntityLink]\r\n\twhere\r\n\t\t[SourceID] IN (select [ID] from [DELETED]) OR\r\n\t" +
                    "\t[TargetID] IN (select [ID] from [DELETED]);\r\nend\r\ngo");
            return this.GenerationEnvironment.ToString();
        }

        public RenameSchemaTriggers(string schemaName)
        {
            SchemaName = schemaName;
        }

        public string SchemaName { get; private set; }
    }
}
#pragma warning restore 1591
