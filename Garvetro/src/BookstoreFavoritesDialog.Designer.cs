namespace ZenlaNia.Garvetro.Shell
{
	partial class BookstoreFavoritesDialog
	{
		private ZenlaNia.Controls.Tree availableTree;
		private ZenlaNia.Controls.Tree selectedTree;
		private ZenlaNia.Controls.Button okButton;
		private ZenlaNia.Controls.Button cancelledButton;
		private System.Windows.Forms.Panel buttonPanel;
		private ZenlaNia.Controls.Label selectedLabel;
		private ZenlaNia.Controls.Label availableLabel;
		private System.Windows.Forms.Panel redrawPanel;
		private ZenlaNia.Controls.Button moveDownButton;
		private ZenlaNia.Controls.Button sortAlphabeticallyButton;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private ZenlaNia.Controls.ImageButton addButton;
		private ZenlaNia.Controls.ImageButton removeButton;
		private ZenlaNia.Controls.Button moveUpButton;

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			Infragistics.Win.UltraWinTree.Override availableTreeOverride = new Infragistics.Win.UltraWinTree.Override();
			Infragistics.Win.UltraWinTree.Override selectedTreeOverride = new Infragistics.Win.UltraWinTree.Override();
			Infragistics.Win.Appearance removeButtonAppearance = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance addButtonAppearance = new Infragistics.Win.Appearance();
			this.buttonPanel = new System.Windows.Forms.Panel();
			this.sortAlphabeticallyButton = new ZenlaNia.Controls.Button();
			this.moveDownButton = new ZenlaNia.Controls.Button();
			this.moveUpButton = new ZenlaNia.Controls.Button();
			this.selectedLabel = new ZenlaNia.Controls.Label();
			this.availableLabel = new ZenlaNia.Controls.Label();
			this.availableTree = new ZenlaNia.Controls.Tree();
			this.selectedTree = new ZenlaNia.Controls.Tree();
			this.okButton = new ZenlaNia.Controls.Button();
			this.cancelledButton = new ZenlaNia.Controls.Button();
			this.redrawPanel = new System.Windows.Forms.Panel();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.removeButton = new ZenlaNia.Controls.ImageButton();
			this.addButton = new ZenlaNia.Controls.ImageButton();
			this.buttonPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.availableTree)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.selectedTree)).BeginInit();
			this.redrawPanel.SuspendLayout();
			this.tableLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonPanel
			// 
			this.buttonPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonPanel.Controls.Add(this.sortAlphabeticallyButton);
			this.buttonPanel.Controls.Add(this.moveDownButton);
			this.buttonPanel.Controls.Add(this.moveUpButton);
			this.buttonPanel.Location = new System.Drawing.Point(361, 317);
			this.buttonPanel.Margin = new System.Windows.Forms.Padding(0);
			this.buttonPanel.Name = "buttonPanel";
			this.buttonPanel.Padding = new System.Windows.Forms.Padding(1);
			this.buttonPanel.Size = new System.Drawing.Size(241, 33);
			this.buttonPanel.TabIndex = 0;
			// 
			// sortAlphabeticallyButton
			// 
			this.sortAlphabeticallyButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.sortAlphabeticallyButton.Location = new System.Drawing.Point(0, 10);
			this.sortAlphabeticallyButton.Margin = new System.Windows.Forms.Padding(6, 10, 0, 0);
			this.sortAlphabeticallyButton.Name = "sortAlphabeticallyButton";
			this.sortAlphabeticallyButton.Size = new System.Drawing.Size(30, 23);
			this.sortAlphabeticallyButton.TabIndex = 8;
			this.sortAlphabeticallyButton.Click += new System.EventHandler(this.sortAlphabeticallyButton_Click);
			// 
			// moveDownButton
			// 
			this.moveDownButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.moveDownButton.Image = Properties.Resources.ArrowBlueDown;
			this.moveDownButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.moveDownButton.Location = new System.Drawing.Point(140, 10);
			this.moveDownButton.Margin = new System.Windows.Forms.Padding(6, 10, 0, 0);
			this.moveDownButton.Name = "moveDownButton";
			this.moveDownButton.Size = new System.Drawing.Size(100, 23);
			this.moveDownButton.TabIndex = 10;
			this.moveDownButton.Text = "Nach unten";
			this.moveDownButton.Click += new System.EventHandler(this.moveDownButton_Click);
			// 
			// moveUpButton
			// 
			this.moveUpButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.moveUpButton.Image = Properties.Resources.ArrowBlueUp;
			this.moveUpButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.moveUpButton.Location = new System.Drawing.Point(34, 10);
			this.moveUpButton.Margin = new System.Windows.Forms.Padding(6, 10, 0, 0);
			this.moveUpButton.Name = "moveUpButton";
			this.moveUpButton.Size = new System.Drawing.Size(100, 23);
			this.moveUpButton.TabIndex = 9;
			this.moveUpButton.Text = "Nach oben";
			this.moveUpButton.Click += new System.EventHandler(this.moveUpButton_Click);
			// 
			// selectedLabel
			// 
			this.selectedLabel.Dock = System.Windows.Forms.DockStyle.Top;
			this.selectedLabel.Location = new System.Drawing.Point(361, 0);
			this.selectedLabel.Name = "selectedLabel";
			this.selectedLabel.Size = new System.Drawing.Size(236, 15);
			this.selectedLabel.TabIndex = 4;
			this.selectedLabel.Text = "Ausgewählt";
			// 
			// availableLabel
			// 
			this.availableLabel.Dock = System.Windows.Forms.DockStyle.Top;
			this.availableLabel.Location = new System.Drawing.Point(0, 0);
			this.availableLabel.Margin = new System.Windows.Forms.Padding(0);
			this.availableLabel.Name = "availableLabel";
			this.availableLabel.Size = new System.Drawing.Size(241, 15);
			this.availableLabel.TabIndex = 0;
			this.availableLabel.Text = "Verfügbar";
			// 
			// availableTree
			// 
			this.availableTree.Dock = System.Windows.Forms.DockStyle.Fill;
			this.availableTree.FullRowSelect = true;
			this.availableTree.HideSelection = false;
			this.availableTree.Location = new System.Drawing.Point(0, 23);
			this.availableTree.Margin = new System.Windows.Forms.Padding(0);
			this.availableTree.Name = "availableTree";
			availableTreeOverride.SelectionType = Infragistics.Win.UltraWinTree.SelectType.Extended;
			availableTreeOverride.Sort = Infragistics.Win.UltraWinTree.SortType.Ascending;
			this.availableTree.Override = availableTreeOverride;
			this.tableLayoutPanel1.SetRowSpan(this.availableTree, 2);
			this.availableTree.ScrollBounds = Infragistics.Win.UltraWinTree.ScrollBounds.ScrollToFill;
			this.availableTree.SettingsKey = "BookstoreFavoritesDialog.availableTree";
			this.availableTree.ShowLines = false;
			this.availableTree.Size = new System.Drawing.Size(241, 294);
			this.availableTree.TabIndex = 1;
			this.availableTree.AfterSelect += new Infragistics.Win.UltraWinTree.AfterNodeSelectEventHandler(this.availableTree_AfterSelect);
			this.availableTree.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.availableTree_MouseDoubleClick);
			// 
			// selectedTree
			// 
			this.selectedTree.Dock = System.Windows.Forms.DockStyle.Fill;
			this.selectedTree.FullRowSelect = true;
			this.selectedTree.HideSelection = false;
			this.selectedTree.Location = new System.Drawing.Point(361, 23);
			this.selectedTree.Margin = new System.Windows.Forms.Padding(0);
			this.selectedTree.Name = "selectedTree";
			selectedTreeOverride.SelectionType = Infragistics.Win.UltraWinTree.SelectType.Extended;
			this.selectedTree.Override = selectedTreeOverride;
			this.tableLayoutPanel1.SetRowSpan(this.selectedTree, 2);
			this.selectedTree.ScrollBounds = Infragistics.Win.UltraWinTree.ScrollBounds.ScrollToFill;
			this.selectedTree.SettingsKey = "BookstoreFavoritesDialog.selectedTree";
			this.selectedTree.ShowLines = false;
			this.selectedTree.ShowRootLines = false;
			this.selectedTree.Size = new System.Drawing.Size(241, 294);
			this.selectedTree.TabIndex = 5;
			this.selectedTree.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.selectedTree_MouseDoubleClick);
			// 
			// okButton
			// 
			this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(395, 363);
			this.okButton.Margin = new System.Windows.Forms.Padding(6, 10, 0, 0);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(100, 23);
			this.okButton.TabIndex = 1;
			this.okButton.Text = "OK";
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// cancelledButton
			// 
			this.cancelledButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cancelledButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelledButton.Location = new System.Drawing.Point(501, 363);
			this.cancelledButton.Margin = new System.Windows.Forms.Padding(6, 10, 0, 0);
			this.cancelledButton.Name = "cancelledButton";
			this.cancelledButton.Size = new System.Drawing.Size(101, 23);
			this.cancelledButton.TabIndex = 2;
			this.cancelledButton.Text = "Abbrechen";
			// 
			// redrawPanel
			// 
			this.redrawPanel.Controls.Add(this.tableLayoutPanel1);
			this.redrawPanel.Controls.Add(this.okButton);
			this.redrawPanel.Controls.Add(this.cancelledButton);
			this.redrawPanel.Cursor = System.Windows.Forms.Cursors.Default;
			this.redrawPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.redrawPanel.Location = new System.Drawing.Point(20, 20);
			this.redrawPanel.Name = "redrawPanel";
			this.redrawPanel.Size = new System.Drawing.Size(602, 386);
			this.redrawPanel.TabIndex = 0;
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
			| System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.tableLayoutPanel1.ColumnCount = 3;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 120F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tableLayoutPanel1.Controls.Add(this.availableLabel, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.selectedLabel, 2, 0);
			this.tableLayoutPanel1.Controls.Add(this.availableTree, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.selectedTree, 2, 1);
			this.tableLayoutPanel1.Controls.Add(this.buttonPanel, 2, 3);
			this.tableLayoutPanel1.Controls.Add(this.removeButton, 1, 2);
			this.tableLayoutPanel1.Controls.Add(this.addButton, 1, 1);
			this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 4;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 23F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 33F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 33F));
			this.tableLayoutPanel1.Size = new System.Drawing.Size(602, 350);
			this.tableLayoutPanel1.TabIndex = 3;
			// 
			// removeButton
			// 
			removeButtonAppearance.Image = Properties.Resources.ArrowBlueLeft;
			this.removeButton.Appearance = removeButtonAppearance;
			this.removeButton.Location = new System.Drawing.Point(251, 56);
			this.removeButton.Margin = new System.Windows.Forms.Padding(10, 0, 10, 0);
			this.removeButton.Name = "removeButton";
			this.removeButton.Size = new System.Drawing.Size(100, 23);
			this.removeButton.TabIndex = 1;
			this.removeButton.Text = "Entfernen";
			this.removeButton.Click += new System.EventHandler(this.removeButton_Click);
			// 
			// addButton
			// 
			addButtonAppearance.Image = Properties.Resources.ArrowBlueRight;
			addButtonAppearance.ImageHAlign = Infragistics.Win.HAlign.Right;
			this.addButton.Appearance = addButtonAppearance;
			this.addButton.Location = new System.Drawing.Point(251, 23);
			this.addButton.Margin = new System.Windows.Forms.Padding(10, 0, 10, 0);
			this.addButton.Name = "addButton";
			this.addButton.Size = new System.Drawing.Size(100, 23);
			this.addButton.TabIndex = 1;
			this.addButton.Text = "Hinzufügen";
			this.addButton.Click += new System.EventHandler(this.addButton_Click);
			// 
			// BookstoreFavoritesDialog
			// 
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelledButton;
			this.ClientSize = new System.Drawing.Size(642, 416);
			this.Controls.Add(this.redrawPanel);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(650, 450);
			this.Name = "BookstoreFavoritesDialog";
			this.Padding = new System.Windows.Forms.Padding(20, 20, 20, 10);
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Online-Buchhandlungen";
			this.buttonPanel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.availableTree)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.selectedTree)).EndInit();
			this.redrawPanel.ResumeLayout(false);
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion
	}
}
