namespace ZenlaNia.Garvetro.Shell
{
	partial class KnowledgeItemTextForm
	{
		// The form's controls: the reference it belongs to, quotation type, page range, core statement, the text
		// (word processor), categories, groups and keywords; the toolbars Menu, Standard and SpecialChars.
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
			pageRangeLabel = new System.Windows.Forms.Label { Name = "pageRangeLabel", Location = new System.Drawing.Point(248, 30), Size = new System.Drawing.Size(80, 18) };
			pageRangeEditor = new ZenlaNia.Controls.TextEditor { Name = "pageRangeEditor", Location = new System.Drawing.Point(332, 28), Size = new System.Drawing.Size(236, 22), Multiline = false };
			coreStatementEditor = new ZenlaNia.Controls.TextEditor { Name = "coreStatementEditor", Location = new System.Drawing.Point(8, 56), Size = new System.Drawing.Size(560, 48), Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right };
			wordProcessor = new ZenlaNia.Controls.WordProcessor.WordProcessorControl { Name = "wordProcessor", Dock = System.Windows.Forms.DockStyle.Fill };
			categoriesEditor = new ZenlaNia.Controls.TextEditor { Name = "categoriesEditor", Dock = System.Windows.Forms.DockStyle.Bottom, Height = 22, ReadOnly = true };
			groupsEditor = new ZenlaNia.Controls.TextEditor { Name = "groupsEditor", Dock = System.Windows.Forms.DockStyle.Bottom, Height = 22, Multiline = false };
			keywordsEditor = new ZenlaNia.Controls.TextEditor { Name = "keywordsEditor", Dock = System.Windows.Forms.DockStyle.Bottom, Height = 22, Multiline = false };
			fieldsPanel.Controls.AddRange(new System.Windows.Forms.Control[] { referenceLabel, quotationTypeButton, quotationTypeEditor, pageRangeLabel, pageRangeEditor, coreStatementEditor });

			SuspendLayout();
			toolbarsManager.DockWithinContainer = this;
			toolbarsManager.Toolbars.AddRange(new[] { new Infragistics.Win.UltraWinToolbars.UltraToolbar("Menu"), new Infragistics.Win.UltraWinToolbars.UltraToolbar("Standard"), new Infragistics.Win.UltraWinToolbars.UltraToolbar("SpecialChars") });
			Controls.Add(wordProcessor);
			Controls.Add(categoriesEditor);
			Controls.Add(groupsEditor);
			Controls.Add(keywordsEditor);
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
