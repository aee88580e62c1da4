namespace ZenlaNia.Garvetro.Persistence.SqlScripts
{
    using System;
    using System.Linq;
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "12.0.0.0")]
    public class RenameSchemaTriggers : RenameSchemaTriggersBase
    {
		
		private string _SchemaName;
		
		public RenameSchemaTriggers(string schemaName)
		{
            this.SchemaName = schemaName;
		}
		
		public string SchemaName
		{
			get
			{
				return this._SchemaName;
			}
			private set
			{
				this._SchemaName = value;
			}
		}
		
		private string QuotedSchemaName
		{
			get
			{
				return this.SchemaName?.Replace("]", "]]");
			}
		}
		
		private string LiteralSchemaName
		{
			get
			{
				return this.QuotedSchemaName?.Replace("'", "''");
			}
		}
		
		public virtual string TransformText()
		{
			this.Write("\r\nIF (OBJECT_ID(\'[");
			
			#line 36 "RenameSchemaTriggers.tt"
			this.Write(this.LiteralSchemaName);
			
			#line default
			#line hidden
			this.Write("].[Annotation_CascadeDelete]\', \'TR\') IS NOT NULL)\r\nDROP TRIGGER [");
			
			#line 37 "RenameSchemaTriggers.tt"
			this.Write(this.QuotedSchemaName);
			
			#line default
			#line hidden
			this.Write("].[Annotation_CascadeDelete];\r\n\r\nIF (OBJECT_ID(\'[");
			
			#line 39 "RenameSchemaTriggers.tt"
			this.Write(this.LiteralSchemaName);
			
			#line default
			#line hidden
			this.Write("].[Category_CascadeUpdate]\', \'TR\') IS NOT NULL)\r\nDROP TRIGGER [");
			
			#line 40 "RenameSchemaTriggers.tt"
			this.Write(this.QuotedSchemaName);
			
			#line default
			#line hidden
			this.Write("].[Category_CascadeUpdate];\r\n\r\nIF (OBJECT_ID(\'[");
			
			#line 42 "RenameSchemaTriggers.tt"
			this.Write(this.LiteralSchemaName);
			
			#line default
			#line hidden
			this.Write("].[Reference_CascadeUpdate]\', \'TR\') IS NOT NULL)\r\nDROP TRIGGER [");
			
			#line 43 "RenameSchemaTriggers.tt"
			this.Write(this.QuotedSchemaName);
			
			#line default
			#line hidden
			this.Write("].[Reference_CascadeUpdate];\r\n\r\nIF (OBJECT_ID(\'[");
			
			#line 45 "RenameSchemaTriggers.tt"
			this.Write(this.LiteralSchemaName);
			
			#line default
			#line hidden
			this.Write("].[Category_CascadeDelete]\', \'TR\') IS NOT NULL)\r\nDROP TRIGGER [");
			
			#line 46 "RenameSchemaTriggers.tt"
			this.Write(this.QuotedSchemaName);
			
			#line default
			#line hidden
			this.Write("].[Category_CascadeDelete];\r\n\r\nIF (OBJECT_ID(\'[");
			
			#line 48 "RenameSchemaTriggers.tt"
			this.Write(this.LiteralSchemaName);
			
			#line default
			#line hidden
			this.Write("].[Group_CascadeDelete]\', \'TR\') IS NOT NULL)\r\nDROP TRIGGER [");
			
			#line 49 "RenameSchemaTriggers.tt"
			this.Write(this.QuotedSchemaName);
			
			#line default
			#line hidden
			this.Write("].[Group_CascadeDelete];\r\n\r\nIF (OBJECT_ID(\'[");
			
			#line 51 "RenameSchemaTriggers.tt"
			this.Write(this.LiteralSchemaName);
			
			#line default
			#line hidden
			this.Write("].[ImportGroup_CascadeDelete]\', \'TR\') IS NOT NULL)\r\nDROP TRIGGER [");
			
			#line 52 "RenameSchemaTriggers.tt"
			this.Write(this.QuotedSchemaName);
			
			#line default
			#line hidden
			this.Write("].[ImportGroup_CascadeDelete];\r\n\r\nIF (OBJECT_ID(\'[");
			
			#line 54 "RenameSchemaTriggers.tt"
			this.Write(this.LiteralSchemaName);
			
			#line default
			#line hidden
			this.Write("].[Keyword_CascadeDelete]\', \'TR\') IS NOT NULL)\r\nDROP TRIGGER [");
			
			#line 55 "RenameSchemaTriggers.tt"
			this.Write(this.QuotedSchemaName);
			
			#line default
			#line hidden
			this.Write("].[Keyword_CascadeDelete];\r\n\r\nIF (OBJECT_ID(\'[");
			
			#line 57 "RenameSchemaTriggers.tt"
			this.Write(this.LiteralSchemaName);
			
			#line default
			#line hidden
			this.Write("].[KnowledgeItem_CascadeDelete]\', \'TR\') IS NOT NULL)\r\nDROP TRIGGER [");
			
			#line 58 "RenameSchemaTriggers.tt"
			this.Write(this.QuotedSchemaName);
			
			#line default
			#line hidden
			this.Write("].[KnowledgeItem_CascadeDelete];\r\n\r\nIF (OBJECT_ID(\'[");
			
			#line 60 "RenameSchemaTriggers.tt"
			this.Write(this.LiteralSchemaName);
			
			#line default
			#line hidden
			this.Write("].[Library_CascadeDelete]\', \'TR\') IS NOT NULL)\r\nDROP TRIGGER [");
			
			#line 61 "RenameSchemaTriggers.tt"
			this.Write(this.QuotedSchemaName);
			
			#line default
			#line hidden
			this.Write("].[Library_CascadeDelete];\r\n\r\nIF (OBJECT_ID(\'[");
			
			#line 63 "RenameSchemaTriggers.tt"
			this.Write(this.LiteralSchemaName);
			
			#line default
			#line hidden
			this.Write("].[Location_CascadeDelete]\', \'TR\') IS NOT NULL)\r\nDROP TRIGGER [");
			
			#line 64 "RenameSchemaTriggers.tt"
			this.Write(this.QuotedSchemaName);
			
			#line default
			#line hidden
			this.Write("].[Location_CascadeDelete];\r\n\r\nIF (OBJECT_ID(\'[");
			
			#line 66 "RenameSchemaTriggers.tt"
			this.Write(this.LiteralSchemaName);
			
			#line default
			#line hidden
			this.Write("].[Periodical_CascadeDelete]\', \'TR\') IS NOT NULL)\r\nDROP TRIGGER [");
			
			#line 67 "RenameSchemaTriggers.tt"
			this.Write(this.QuotedSchemaName);
			
			#line default
			#line hidden
			this.Write("].[Periodical_CascadeDelete];\r\n\r\nIF (OBJECT_ID(\'[");
			
			#line 69 "RenameSchemaTriggers.tt"
			this.Write(this.LiteralSchemaName);
			
			#line default
			#line hidden
			this.Write("].[Person_CascadeDelete]\', \'TR\') IS NOT NULL)\r\nDROP TRIGGER [");
			
			#line 70 "RenameSchemaTriggers.tt"
			this.Write(this.QuotedSchemaName);
			
			#line default
			#line hidden
			this.Write("].[Person_CascadeDelete];\r\n\r\nIF (OBJECT_ID(\'[");
			
			#line 72 "RenameSchemaTriggers.tt"
			this.Write(this.LiteralSchemaName);
			
			#line default
			#line hidden
			this.Write("].[Publisher_CascadeDelete]\', \'TR\') IS NOT NULL)\r\nDROP TRIGGER [");
			
			#line 73 "RenameSchemaTriggers.tt"
			this.Write(this.QuotedSchemaName);
			
			#line default
			#line hidden
			this.Write("].[Publisher_CascadeDelete];\r\n\r\nIF (OBJECT_ID(\'[");
			
			#line 75 "RenameSchemaTriggers.tt"
			this.Write(this.LiteralSchemaName);
			
			#line default
			#line hidden
			this.Write("].[Reference_CascadeDelete]\', \'TR\') IS NOT NULL)\r\nDROP TRIGGER [");
			
			#line 76 "RenameSchemaTriggers.tt"
			this.Write(this.QuotedSchemaName);
			
			#line default
			#line hidden
			this.Write("].[Reference_CascadeDelete];\r\n\r\nIF (OBJECT_ID(\'[");
			
			#line 78 "RenameSchemaTriggers.tt"
			this.Write(this.LiteralSchemaName);
			
			#line default
			#line hidden
			this.Write("].[SeriesTitle_CascadeDelete]\', \'TR\') IS NOT NULL)\r\nDROP TRIGGER [");
			
			#line 79 "RenameSchemaTriggers.tt"
			this.Write(this.QuotedSchemaName);
			
			#line default
			#line hidden
			this.Write("].[SeriesTitle_CascadeDelete];\r\n\r\nIF (OBJECT_ID(\'[");
			
			#line 81 "RenameSchemaTriggers.tt"
			this.Write(this.LiteralSchemaName);
			
			#line default
			#line hidden
			this.Write("].[TaskItem_CascadeDelete]\', \'TR\') IS NOT NULL)\r\nDROP TRIGGER [");
			
			#line 82 "RenameSchemaTriggers.tt"
			this.Write(this.QuotedSchemaName);
			
			#line default
			#line hidden
			this.Write("].[TaskItem_CascadeDelete];\r\n\r\ngo\r\n\r\ncreate trigger [");
			
			#line 87 "RenameSchemaTriggers.tt"
			this.Write(this.QuotedSchemaName);
			
			#line default
			#line hidden
			this.Write("].[Annotation_CascadeDelete]\r\n   on [");
			
			#line 88 "RenameSchemaTriggers.tt"
			this.Write(this.QuotedSchemaName);
			
			#line default
			#line hidden
			this.Write("].[Annotation]\r\n   after delete\r\nas \r\nbegin\r\n\tset nocount on;\r\n\r\n\tdelete from [");
			
			#line 102 "RenameSchemaTriggers.tt"
			this.Write(this.QuotedSchemaName);
			
			#line default
			#line hidden
			this.Write("].[EntityLink]\r\n\twhere\r\n\t\t[SourceID] IN (select [ID] from [DELETED]) OR\r\n\t\t[Ta" +
					"rgetID] IN (select [ID] from [DELETED]);\r\nend\r\ngo\r\n\r\ncreate trigger [");
			
			#line 109 "RenameSchemaTriggers.tt"
			this.Write(this.QuotedSchemaName);
			
			#line default
			#line hidden
			this.Write("].[Category_CascadeDelete]\r\n   on [");
			
			#line 110 "RenameSchemaTriggers.tt"
			this.Write(this.QuotedSchemaName);
			
			#line default
			#line hidden
			this.Write("].[Category]\r\n   instead of delete\r\nas \r\nbegin\r\n\tset nocount on;\r\n\tdelete from" +
					" [");
			
			#line 113 "RenameSchemaTriggers.tt"
			this.Write(this.QuotedSchemaName);
			
			#line default
			#line hidden
			this.Write("].[CategoryCategory] \r\n\twhere \r\n\t\t[ParentCategoryID] IN (select [ID] from [DELE" +
					"TED]) OR\r\n\t\t[SubcategoryID] IN (select [ID] from [DELETED]);\r\n\t\r\n\tdelete from" +
					" [");
			
			#line 117 "RenameSchemaTriggers.tt"
			this.Write(this.QuotedSchemaName);
			
			#line default
			#line hidden
			this.Write("].[EntityLink]\r\n\twhere\r\n\t\t[SourceID] IN (select [ID] from [DELETED]) OR\r\n\t\t[Ta" +
					"rgetID] IN (select [ID] from [DELETED]);\r\n\r\n\tdelete from [");
			
			#line 122 "RenameSchemaTriggers.tt"
			this.Write(this.QuotedSchemaName);
			
			#line default
			#line hidden
			this.Write("].[Category] \r\n\twhere \r\n\t\t[ID] IN (select [ID] from [DELETED]);\r\nend\r\ngo\r\n\r\ncreat" +
					"e trigger [");
			
			#line 130 "RenameSchemaTriggers.tt"
			this.Write(this.QuotedSchemaName);
			
			#line default
			#line hidden
			this.Write("].[Group_CascadeDelete]\r\n   on [");
			
			#line 131 "RenameSchemaTriggers.tt"
			this.Write(this.QuotedSchemaName);
			
			#line default
			#line hidden
			this.Write("].[Group]\r\n   after delete\r\nas \r\nbegin\r\n\tset nocount on;\r\n\r\n\tdelete from [");
			
			#line 135 "RenameSchemaTriggers.tt"
			this.Write(this.QuotedSchemaName);
			
			#line default
			#line hidden
			this.Write("].[EntityLink]\r\n\twhere\r\n\t\t[SourceID] IN (select [ID] from [DELETED]) OR\r\n\t\t[Ta" +
					"rgetID] IN (select [ID] from [DELETED]);\r\nend\r\ngo\r\n\r\ncreate trigger [");
			
			#line 141 "RenameSchemaTriggers.tt"
			this.Write(this.QuotedSchemaName);
			
			#line default
			#line hidden
			this.Write("].[ImportGroup_CascadeDelete]\r\n   on [");
			
			#line 142 "RenameSchemaTriggers.tt"
			this.Write(this.QuotedSchemaName);
			
			#line default
			#line hidden
			this.Write("].[ImportGroup]\r\n   after delete\r\nas \r\nbegin\r\n\tset nocount on;\r\n\r\n\tdelete fr" +
					"om [");
			
			#line 146 "RenameSchemaTriggers.tt"
			this.Write(this.QuotedSchemaName);
			
			#line default
			#line hidden
			this.Write("].[EntityLink]\r\n\twhere\r\n\t\t[SourceID] IN (select [ID] from [DELETED]) OR\r\n\t\t[Ta" +
					"rgetID] IN (select [ID] from [DELETED]);\r\nend\r\ngo\r\n\r\ncreate trigger [");
			
			#line 152 "RenameSchemaTriggers.tt"
			this.Write(this.QuotedSchemaName);
			
			#line default
			#line hidden
			this.Write("].[Keyword_CascadeDelete]\r\n   on [");
			
			#line 153 "RenameSchemaTriggers.tt"
			this.Write(this.QuotedSchemaName);
			
			#line default
			#line hidden
			this.Write("].[Keyword]\r\n   after delete\r\nas \r\nbegin\r\n\tset nocount on;\r\n\r\n\tdelete fro" +
					"m [");
			
			#line 157 "RenameSchemaTriggers.tt"
			this.Write(this.QuotedSchemaName);
			
			#line default
			#line hidden
			this.Write("].[EntityLink]\r\n\twhere\r\n\t\t[SourceID] IN (select [ID] from [DELETED]) OR\r\n\t\t[Ta" +
					"rgetID] IN (select [ID] from [DELETED]);\r\nend\r\ngo\r\n\r\ncreate trigger [");
			
			#line 163 "RenameSchemaTriggers.tt"
			this.Write(this.QuotedSchemaName);
			
			#line default
			#line hidden
			this.Write("].[KnowledgeItem_CascadeDelete]\r\n   on [");
			
			#line 164 "RenameSchemaTriggers.tt"
			this.Write(this.QuotedSchemaName);
			
			#line default
			#line hidden
			this.Write("].[KnowledgeItem]\r\n   after delete\r\nas \r\nbegin\r\n\tset nocount on;\r\n\r\n\tdelete fr" +
					"om [");
			
			#line 168 "RenameSchemaTriggers.tt"
			this.Write(this.QuotedSchemaName);
			
			#line default
			#line hidden
			this.Write("].[EntityLink]\r\n\twhere\r\n\t\t[SourceID] IN (select [ID] from [DELETED]) OR\r\n\t\t[Ta" +
					"rgetID] IN (select [ID] from [DELETED]);\r\nend\r\ngo\r\n\r\ncreate trigger [");
			
			#line 174 "RenameSchemaTriggers.tt"
			this.Write(this.QuotedSchemaName);
			
			#line default
			#line hidden
			this.Write("].[Library_CascadeDelete]\r\n   on [");
			
			#line 175 "RenameSchemaTriggers.tt"
			this.Write(this.QuotedSchemaName);
			
			#line default
			#line hidden
			this.Write("].[Library]\r\n   after delete\r\nas \r\nbegin\r\n\tset nocount on;\r\n\r\n\tdelete from" +
					" [");
			
			#line 179 "RenameSchemaTriggers.tt"
			this.Write(this.QuotedSchemaName);
			
			#line default
			#line hidden
			this.Write("].[EntityLink]\r\n\twhere\r\n\t\t[SourceID] IN (select [ID] from [DELETED]) OR\r\n\t\t[Ta" +
					"rgetID] IN (select [ID] from [DELETED]);\r\nend\r\ngo\r\n\r\ncreate trigger [");
			
			#line 185 "RenameSchemaTriggers.tt"
			this.Write(this.QuotedSchemaName);
			
			#line default
			#line hidden
			this.Write("].[Location_CascadeDelete]\r\n   on [");
			
			#line 186 "RenameSchemaTriggers.tt"
			this.Write(this.QuotedSchemaName);
			
			#line default
			#line hidden
			this.Write("].[Location]\r\n   after delete\r\nas \r\nbegin\r\n\tset nocount on;\r\n\r\n\tdelete fro" +
					"m [");
			
			#line 190 "RenameSchemaTriggers.tt"
			this.Write(this.QuotedSchemaName);
			
			#line default
			#line hidden
			this.Write("].[EntityLink]\r\n\twhere\r\n\t\t[SourceID] IN (select [ID] from [DELETED]) OR\r\n\t\t[Ta" +
					"rgetID] IN (select [ID] from [DELETED]);\r\nend\r\ngo\r\n\r\ncreate trigger [");
			
			#line 196 "RenameSchemaTriggers.tt"
			this.Write(this.QuotedSchemaName);
			
			#line default
			#line hidden
			this.Write("].[Periodical_CascadeDelete]\r\n   on [");
			
			#line 197 "RenameSchemaTriggers.tt"
			this.Write(this.QuotedSchemaName);
			
			#line default
			#line hidden
			this.Write("].[Periodical]\r\n   after delete\r\nas \r\nbegin\r\n\tset nocount on;\r\n\r\n\tdelete from" +
					" [");
			
			#line 201 "RenameSchemaTriggers.tt"
			this.Write(this.QuotedSchemaName);
			
			#line default
			#line hidden
			this.Write("].[EntityLink]\r\n\twhere\r\n\t\t[SourceID] IN (select [ID] from [DELETED]) OR\r\n\t\t[Ta" +
					"rgetID] IN (select [ID] from [DELETED]);\r\nend\r\ngo\r\n\r\ncreate trigger [");
			
			#line 210 "RenameSchemaTriggers.tt"
			this.Write(this.QuotedSchemaName);
			
			#line default
			#line hidden
			this.Write("].[Person_CascadeDelete]\r\n   on [");
			
			#line 211 "RenameSchemaTriggers.tt"
			this.Write(this.QuotedSchemaName);
			
			#line default
			#line hidden
			this.Write("].[Person]\r\n   after delete\r\nas \r\nbegin\r\n\tset nocount on;\r\n\r\n\tdelete from" +
					" [");
			
			#line 215 "RenameSchemaTriggers.tt"
			this.Write(this.QuotedSchemaName);
			
			#line default
			#line hidden
			this.Write("].[EntityLink]\r\n\twhere\r\n\t\t[SourceID] IN (select [ID] from [DELETED]) OR\r\n\t\t[Ta" +
					"rgetID] IN (select [ID] from [DELETED]);\r\nend\r\ngo\r\n\r\ncreate trigger [");
			
			#line 244 "RenameSchemaTriggers.tt"
			this.Write(this.QuotedSchemaName);
			
			#line default
			#line hidden
			this.Write("].[Publisher_CascadeDelete]\r\n   on [");
			
			#line 245 "RenameSchemaTriggers.tt"
			this.Write(this.QuotedSchemaName);
			
			#line default
			#line hidden
			this.Write("].[Publisher]\r\n   after delete\r\nas \r\nbegin\r\n\tset nocount on;\r\n\r\n\tdelete f" +
					"rom [");
			
			#line 249 "RenameSchemaTriggers.tt"
			this.Write(this.QuotedSchemaName);
			
			#line default
			#line hidden
			this.Write("].[EntityLink]\r\n\twhere\r\n\t\t[SourceID] IN (select [ID] from [DELETED]) OR\r\n\t\t[Ta" +
					"rgetID] IN (select [ID] from [DELETED]);\r\nend\r\ngo\r\n\r\ncreate trigger [");
			
			#line 255 "RenameSchemaTriggers.tt"
			this.Write(this.QuotedSchemaName);
			
			#line default
			#line hidden
			this.Write("].[Reference_CascadeDelete]\r\n   on [");
			
			#line 256 "RenameSchemaTriggers.tt"
			this.Write(this.QuotedSchemaName);
			
			#line default
			#line hidden
			this.Write("].[Reference]\r\n   instead of delete\r\nas \r\nbegin\r\n\tset nocount on;\r\n\tdelete fr" +
					"om [");
			
			#line 259 "RenameSchemaTriggers.tt"
			this.Write(this.QuotedSchemaName);
			
			#line default
			#line hidden
			this.Write("].[ReferenceReference] \r\n\twhere \r\n\t\t[ParentReferenceID] IN (select [ID] from" +
					" [DELETED]) OR\r\n\t\t[ChildReferenceID] IN (select [ID] from [DELETED]);\r\n\r\n\tdel" +
					"ete from [");
			
			#line 263 "RenameSchemaTriggers.tt"
			this.Write(this.QuotedSchemaName);
			
			#line default
			#line hidden
			this.Write("].[EntityLink]\r\n\twhere\r\n\t\t[SourceID] IN (select [ID] from [DELETED]) OR\r\n\t\t[Ta" +
					"rgetID] IN (select [ID] from [DELETED]);\r\n\r\n\tdelete from [");
			
			#line 268 "RenameSchemaTriggers.tt"
			this.Write(this.QuotedSchemaName);
			
			#line default
			#line hidden
			this.Write("].[Reference] \r\n\twhere \r\n\t\t[ID] IN (select [ID] from [DELETED]);\r\nend\r\ngo\r\n\r\ncreat" +
					"e trigger [");
			
			#line 276 "RenameSchemaTriggers.tt"
			this.Write(this.QuotedSchemaName);
			
			#line default
			#line hidden
			this.Write("].[SeriesTitle_CascadeDelete]\r\n   on [");
			
			#line 277 "RenameSchemaTriggers.tt"
			this.Write(this.QuotedSchemaName);
			
			#line default
			#line hidden
			this.Write("].[SeriesTitle]\r\n   after delete\r\nas \r\nbegin\r\n\tset nocount on;\r\n\r\n\tdelete f" +
					"rom [");
			
			#line 281 "RenameSchemaTriggers.tt"
			this.Write(this.QuotedSchemaName);
			
			#line default
			#line hidden
			this.Write("].[EntityLink]\r\n\twhere\r\n\t\t[SourceID] IN (select [ID] from [DELETED]) OR\r\n\t\t[Ta" +
					"rgetID] IN (select [ID] from [DELETED]);\r\nend\r\ngo\r\n\r\ncreate trigger [");
			
			#line 287 "RenameSchemaTriggers.tt"
			this.Write(this.QuotedSchemaName);
			
			#line default
			#line hidden
			this.Write("].[TaskItem_CascadeDelete]\r\n   on [");
			
			#line 288 "RenameSchemaTriggers.tt"
			this.Write(this.QuotedSchemaName);
			
			#line default
			#line hidden
			this.Write("].[TaskItem]\r\n   after delete\r\nas \r\nbegin\r\n\tset nocount on;\r\n\r\n\tdelete fr" +
					"om [");
			
			#line 292 "RenameSchemaTriggers.tt"
			this.Write(this.QuotedSchemaName);
			
			#line default
			#line hidden
			this.Write("].[EntityLink]\r\n\twhere\r\n\t\t[SourceID] IN (select [ID] from [DELETED]) OR\r\n\t\t[Ta" +
					"rgetID] IN (select [ID] from [DELETED]);\r\nend\r\ngo");
			return this.GenerationEnvironment.ToString();
		}
    }
}
