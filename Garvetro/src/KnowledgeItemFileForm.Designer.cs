namespace ZenlaNia.Garvetro.Shell
{
	partial class KnowledgeItemFileForm
	{
		// The form's controls: the reference it belongs to and the page range, the core statement, the file's address and
		// its description, the preview of the file, categories, groups and keywords; the toolbars Menu and Standard.
		private System.ComponentModel.IContainer components = null;
		private ZenlaNia.Controls.ToolbarsManager toolbarsManager;
		private System.Windows.Forms.Panel fieldsPanel;
		private System.Windows.Forms.LinkLabel referenceLabel;
		private ZenlaNia.Controls.TextEditor pageRangeEditor;
		private System.Windows.Forms.Label pageRangeLabel;
		private ZenlaNia.Controls.TextEditor coreStatementEditor;
		private ZenlaNia.Controls.TextEditor addressEditor;
		private ZenlaNia.Controls.TextEditor imageDescriptionEditor;
		private ZenlaNia.Garvetro.Shell.Controls.Preview.PreviewControl previewControl;
		private ZenlaNia.Controls.TextEditor categoriesEditor;
		private ZenlaNia.Controls.TextEditor groupsEditor;
		private ZenlaNia.Controls.TextEditor keywordsEditor;

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			toolbarsManager = new ZenlaNia.Controls.ToolbarsManager(components);
			fieldsPanel = new System.Windows.Forms.Panel { Dock = System.Windows.Forms.DockStyle.Top, Height = 164 };
			referenceLabel = new System.Windows.Forms.LinkLabel { Name = "referenceLabel", Location = new System.Drawing.Point(8, 6), Size = new System.Drawing.Size(560, 18) };
			pageRangeLabel = new System.Windows.Forms.Label { Name = "pageRangeLabel", Location = new System.Drawing.Point(8, 30), Size = new System.Drawing.Size(80, 18) };
			pageRangeEditor = new ZenlaNia.Controls.TextEditor { Name = "pageRangeEditor", Location = new System.Drawing.Point(92, 28), Size = new System.Drawing.Size(236, 22), Multiline = false };
			coreStatementEditor = new ZenlaNia.Controls.TextEditor { Name = "coreStatementEditor", Location = new System.Drawing.Point(8, 56), Size = new System.Drawing.Size(560, 44), Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right };
			addressEditor = new ZenlaNia.Controls.TextEditor { Name = "addressEditor", Location = new System.Drawing.Point(8, 106), Size = new System.Drawing.Size(560, 22), Multiline = false, Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right };
			imageDescriptionEditor = new ZenlaNia.Controls.TextEditor { Name = "imageDescriptionEditor", Location = new System.Drawing.Point(8, 134), Size = new System.Drawing.Size(560, 22), Multiline = false, Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right };
			previewControl = new ZenlaNia.Garvetro.Shell.Controls.Preview.PreviewControl { Name = "previewControl", Dock = System.Windows.Forms.DockStyle.Fill, Style = ZenlaNia.Garvetro.Shell.Controls.Preview.PreviewControlStyle.KnowledgeItemFileForm };
			categoriesEditor = new ZenlaNia.Controls.TextEditor { Name = "categoriesEditor", Dock = System.Windows.Forms.DockStyle.Bottom, Height = 22, ReadOnly = true };
			groupsEditor = new ZenlaNia.Controls.TextEditor { Name = "groupsEditor", Dock = System.Windows.Forms.DockStyle.Bottom, Height = 22, Multiline = false };
			keywordsEditor = new ZenlaNia.Controls.TextEditor { Name = "keywordsEditor", Dock = System.Windows.Forms.DockStyle.Bottom, Height = 22, Multiline = false };
			fieldsPanel.Controls.AddRange(new System.Windows.Forms.Control[] { referenceLabel, pageRangeLabel, pageRangeEditor, coreStatementEditor, addressEditor, imageDescriptionEditor });

			SuspendLayout();
			referenceLabel.LinkClicked += referenceLabel_LinkClicked;
			coreStatementEditor.Validating += coreStatementEditor_Validating;
			imageDescriptionEditor.Validating += imageDescriptionEditor_Validating;
			groupsEditor.Validating += groupsEditor_Validating;
			keywordsEditor.Validating += keywordsEditor_Validating;
			pageRangeEditor.Validating += pageRangeEditor_Validating;
			addressEditor.Validated += addressEditor_Validated;
			toolbarsManager.DockWithinContainer = this;
			toolbarsManager.Toolbars.AddRange(new[] { new Infragistics.Win.UltraWinToolbars.UltraToolbar("Menu") { IsMainMenuBar = true }, new Infragistics.Win.UltraWinToolbars.UltraToolbar("Standard") { DockedRow = 1 } });
			// The tools (the form's commands, PerformCommand): saving and closing, in the File menu and on the standard toolbar.
			toolbarsManager.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] { new Infragistics.Win.UltraWinToolbars.ButtonTool("Save") { SharedPropsInternal = { Caption = "&Save" } }, new Infragistics.Win.UltraWinToolbars.ButtonTool("Close") { SharedPropsInternal = { Caption = "&Close" } } });
			var fileMenu = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("File") { SharedPropsInternal = { Caption = "&File" } };
			fileMenu.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] { new Infragistics.Win.UltraWinToolbars.ButtonTool("Save"), new Infragistics.Win.UltraWinToolbars.ButtonTool("Close") });
			toolbarsManager.Tools.Add(fileMenu);
			toolbarsManager.Toolbars["Menu"].NonInheritedTools.Add(new Infragistics.Win.UltraWinToolbars.PopupMenuTool("File"));
			toolbarsManager.Toolbars["Standard"].NonInheritedTools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] { new Infragistics.Win.UltraWinToolbars.ButtonTool("Save"), new Infragistics.Win.UltraWinToolbars.ButtonTool("Close") });
			Controls.Add(previewControl);
			Controls.Add(categoriesEditor);
			Controls.Add(groupsEditor);
			Controls.Add(keywordsEditor);
			Controls.Add(fieldsPanel);
			ClientSize = new System.Drawing.Size(576, 640);
			Name = "KnowledgeItemFileForm";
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
