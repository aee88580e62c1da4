namespace ZenlaNia.Garvetro.Shell
{
	partial class KnowledgeItemTextForm
	{
		// The form's controls: the reference it belongs to, quotation type, page range, core statement, the text
		// (word processor), categories, groups and keywords; the toolbars Menu, Standard and SpecialChars with their tools.
		private System.ComponentModel.IContainer components = null;
		private ZenlaNia.Controls.ToolbarsManager toolbarsManager;
		private System.Windows.Forms.Panel fieldsPanel;
		private System.Windows.Forms.LinkLabel referenceLabel;
		private ZenlaNia.Garvetro.Shell.Controls.Editors.QuotationTypeEditor quotationTypeEditor;
		private System.Windows.Forms.Button quotationTypeButton;
		private ZenlaNia.Controls.TextEditor pageRangeEditor;
		private System.Windows.Forms.Label pageRangeLabel;
		private ZenlaNia.Controls.TextEditor coreStatementEditor;
		private ZenlaNia.Controls.WordProcessor.WordProcessorControl wordProcessor;
		private ZenlaNia.Controls.TextEditor categoriesEditor;
		private ZenlaNia.Controls.TextEditor groupsEditor;
		private ZenlaNia.Controls.TextEditor keywordsEditor;

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			toolbarsManager = new ZenlaNia.Controls.ToolbarsManager(components);
			fieldsPanel = new System.Windows.Forms.Panel { Dock = System.Windows.Forms.DockStyle.Top, Height = 112 };
			referenceLabel = new System.Windows.Forms.LinkLabel { Name = "referenceLabel", Location = new System.Drawing.Point(8, 6), Size = new System.Drawing.Size(560, 18) };
			quotationTypeButton = new System.Windows.Forms.Button { Name = "quotationTypeButton", Location = new System.Drawing.Point(8, 28), Size = new System.Drawing.Size(24, 22) };
			quotationTypeEditor = new ZenlaNia.Garvetro.Shell.Controls.Editors.QuotationTypeEditor { Name = "quotationTypeEditor", Location = new System.Drawing.Point(36, 28), Size = new System.Drawing.Size(200, 22), ReadOnly = true };
			pageRangeLabel = new System.Windows.Forms.Label { Name = "pageRangeLabel", Text = ZenlaNia.Resources.Strings.NumberingTypeSmartRepeaterRowCaption_Page, Location = new System.Drawing.Point(248, 30), Size = new System.Drawing.Size(80, 18) };
			pageRangeEditor = new ZenlaNia.Controls.TextEditor { Name = "pageRangeEditor", Location = new System.Drawing.Point(332, 28), Size = new System.Drawing.Size(236, 22), Multiline = false };
			coreStatementEditor = new ZenlaNia.Controls.TextEditor { Name = "coreStatementEditor", Location = new System.Drawing.Point(8, 56), Size = new System.Drawing.Size(560, 48), Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right };
			wordProcessor = new ZenlaNia.Controls.WordProcessor.WordProcessorControl { Name = "wordProcessor", Dock = System.Windows.Forms.DockStyle.Fill };
			categoriesEditor = new ZenlaNia.Controls.TextEditor { Name = "categoriesEditor", Dock = System.Windows.Forms.DockStyle.Bottom, Height = 22, ReadOnly = true };
			groupsEditor = new ZenlaNia.Controls.TextEditor { Name = "groupsEditor", Dock = System.Windows.Forms.DockStyle.Bottom, Height = 22, Multiline = false };
			keywordsEditor = new ZenlaNia.Controls.TextEditor { Name = "keywordsEditor", Dock = System.Windows.Forms.DockStyle.Bottom, Height = 22, Multiline = false };
			fieldsPanel.Controls.AddRange(new System.Windows.Forms.Control[] { referenceLabel, quotationTypeButton, quotationTypeEditor, pageRangeLabel, pageRangeEditor, coreStatementEditor });

			SuspendLayout();
			toolbarsManager.DockWithinContainer = this;
			toolbarsManager.Toolbars.AddRange(new[] { new Infragistics.Win.UltraWinToolbars.UltraToolbar("Menu") { IsMainMenuBar = true }, new Infragistics.Win.UltraWinToolbars.UltraToolbar("Standard") { DockedRow = 1 }, new Infragistics.Win.UltraWinToolbars.UltraToolbar("SpecialChars") { DockedRow = 2 } });
			// The tools (the form's commands, PerformCommand): saving and closing, editing, character formats, special characters;
			// the menus File, Edit, Format and SpecialChars, and the word processor's context menus.
			foreach (var (key, caption) in new[] { ("Save", "&Save"), ("Close", "&Close"), ("Undo", "&Undo"), ("Cut", "Cu&t"), ("Copy", "&Copy"), ("Paste", "&Paste"), ("SelectAll", "Select &all"), ("Bold", "&Bold"), ("Italic", "&Italic"), ("Underline", "&Underline") })
				toolbarsManager.Tools.Add(new Infragistics.Win.UltraWinToolbars.ButtonTool(key) { SharedPropsInternal = { Caption = caption } });
			foreach (var specialChar in SpecialChars)
				toolbarsManager.Tools.Add(new Infragistics.Win.UltraWinToolbars.ButtonTool(specialChar.Key) { SharedPropsInternal = { Caption = specialChar.Key == "SpecialCharsNonBreakingSpace" ? "Non-breaking space" : specialChar.Value } });
			Infragistics.Win.UltraWinToolbars.ToolBase[] Tools(params string[] keys) => System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(keys, key => (Infragistics.Win.UltraWinToolbars.ToolBase)(toolbarsManager.Tools[key] is Infragistics.Win.UltraWinToolbars.PopupMenuTool ? new Infragistics.Win.UltraWinToolbars.PopupMenuTool(key) : new Infragistics.Win.UltraWinToolbars.ButtonTool(key))));
			foreach (var (key, caption, tools) in new[] { ("File", "&File", new[] { "Save", "Close" }), ("Edit", "&Edit", new[] { "Undo", "Cut", "Copy", "Paste", "SelectAll" }), ("Format", "F&ormat", new[] { "Bold", "Italic", "Underline" }), ("SpecialChars", "Special c&haracters", System.Linq.Enumerable.ToArray(SpecialChars.Keys)), ("WordProcessorContextMenu", "", new[] { "Cut", "Copy", "Paste", "SelectAll" }), ("WordProcessorContextMenuReadOnly", "", new[] { "Copy", "SelectAll" }) })
			{
				var menu = new Infragistics.Win.UltraWinToolbars.PopupMenuTool(key) { SharedPropsInternal = { Caption = caption } };
				menu.Tools.AddRange(Tools(tools));
				toolbarsManager.Tools.Add(menu);
			}
			toolbarsManager.Toolbars["Menu"].NonInheritedTools.AddRange(Tools("File", "Edit", "Format", "SpecialChars"));
			toolbarsManager.Toolbars["Standard"].NonInheritedTools.AddRange(Tools("Save", "Cut", "Copy", "Paste", "Undo", "Bold", "Italic", "Underline"));
			toolbarsManager.Toolbars["SpecialChars"].NonInheritedTools.AddRange(Tools(System.Linq.Enumerable.ToArray(SpecialChars.Keys)));
			Controls.Add(wordProcessor);
			// The boxes at the bottom, each with its caption above it.
			foreach (var (editor, caption) in new[] { (categoriesEditor, ZenlaNia.Resources.Entities.Categories), (groupsEditor, ZenlaNia.Resources.Tools.ResourceManager.GetString("ShowGroupList", ZenlaNia.Resources.Tools.Culture)), (keywordsEditor, ZenlaNia.Resources.Entities.Keywords) })
			{
				editor.Label = new System.Windows.Forms.Label { Text = caption, Dock = System.Windows.Forms.DockStyle.Bottom, Height = 16 };
				Controls.Add(editor.Label);
				Controls.Add(editor);
			}
			Controls.Add(fieldsPanel);
			ClientSize = new System.Drawing.Size(576, 480);
			Name = "KnowledgeItemTextForm";
			ResumeLayout(false);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}
	}
}
