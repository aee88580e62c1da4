namespace ZenlaNia.Garvetro.Picker.Dialogs
{
	partial class ImportDialog
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ListView recordsListView;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button importButton;
		private System.Windows.Forms.Label deselectAllLabel;
		private System.Windows.Forms.Label selectAllLabel;
		private System.Windows.Forms.Label titleLabel;

		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( ImportDialog ) );
			this.recordsListView = new System.Windows.Forms.ListView();
			this.cancelButton = new System.Windows.Forms.Button();
			this.importButton = new System.Windows.Forms.Button();
			this.deselectAllLabel = new System.Windows.Forms.Label();
			this.selectAllLabel = new System.Windows.Forms.Label();
			this.titleLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// recordsListView
			// 
			this.recordsListView.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom )
				| System.Windows.Forms.AnchorStyles.Left )
				| System.Windows.Forms.AnchorStyles.Right ) ) );
			this.recordsListView.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.recordsListView.CheckBoxes = true;
			this.recordsListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.recordsListView.Location = new System.Drawing.Point( 35, 40 );
			this.recordsListView.Margin = new System.Windows.Forms.Padding( 3, 10, 10, 10 );
			this.recordsListView.Name = "recordsListView";
			this.recordsListView.ShowItemToolTips = true;
			this.recordsListView.Size = new System.Drawing.Size( 480, 219 );
			this.recordsListView.TabIndex = 0;
			this.recordsListView.UseCompatibleStateImageBehavior = false;
			this.recordsListView.View = System.Windows.Forms.View.Details;
			this.recordsListView.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler( this.recordsListView_ItemChecked );
			// 
			// cancelButton
			// 
			this.cancelButton.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right ) ) );
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point( 435, 271 );
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size( 80, 23 );
			this.cancelButton.TabIndex = 1;
			this.cancelButton.Text = "Abbrechen";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// importButton
			// 
			this.importButton.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right ) ) );
			this.importButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.importButton.Location = new System.Drawing.Point( 349, 271 );
			this.importButton.Name = "importButton";
			this.importButton.Size = new System.Drawing.Size( 80, 23 );
			this.importButton.TabIndex = 1;
			this.importButton.Text = "Importieren";
			this.importButton.UseVisualStyleBackColor = true;
			// 
			// deselectAllLabel
			// 
			this.deselectAllLabel.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left ) ) );
			this.deselectAllLabel.AutoSize = true;
			this.deselectAllLabel.Cursor = System.Windows.Forms.Cursors.Hand;
			this.deselectAllLabel.ForeColor = System.Drawing.Color.FromArgb( 0, 116, 232 );
			this.deselectAllLabel.Location = new System.Drawing.Point( 37, 276 );
			this.deselectAllLabel.Name = "deselectAllLabel";
			this.deselectAllLabel.Size = new System.Drawing.Size( 105, 15 );
			this.deselectAllLabel.TabIndex = 2;
			this.deselectAllLabel.Text = "Auswahl aufheben";
			this.deselectAllLabel.Click += new System.EventHandler( this.deselectAllLabel_Click );
			// 
			// selectAllLabel
			// 
			this.selectAllLabel.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left ) ) );
			this.selectAllLabel.AutoSize = true;
			this.selectAllLabel.Cursor = System.Windows.Forms.Cursors.Hand;
			this.selectAllLabel.ForeColor = System.Drawing.Color.FromArgb( 0, 116, 232 );
			this.selectAllLabel.Location = new System.Drawing.Point( 138, 276 );
			this.selectAllLabel.Name = "selectAllLabel";
			this.selectAllLabel.Size = new System.Drawing.Size( 86, 15 );
			this.selectAllLabel.TabIndex = 2;
			this.selectAllLabel.Text = "Alle auswählen";
			this.selectAllLabel.Click += new System.EventHandler( this.selectAllLabel_Click );
			// 
			// titleLabel
			// 
			this.titleLabel.AutoSize = true;
			this.titleLabel.Font = new System.Drawing.Font( "Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
			this.titleLabel.ForeColor = System.Drawing.Color.FromArgb( 21, 66, 139 );
			this.titleLabel.Location = new System.Drawing.Point( 20, 10 );
			this.titleLabel.Name = "titleLabel";
			this.titleLabel.Size = new System.Drawing.Size( 280, 20 );
			this.titleLabel.TabIndex = 3;
			this.titleLabel.Text = "Welche Titel möchten Sie importieren?";
			// 
			// ImportDialog
			// 
			this.AcceptButton = this.importButton;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.BackColor = System.Drawing.Color.White;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size( 534, 312 );
			this.Controls.Add( this.titleLabel );
			this.Controls.Add( this.selectAllLabel );
			this.Controls.Add( this.deselectAllLabel );
			this.Controls.Add( this.importButton );
			this.Controls.Add( this.cancelButton );
			this.Controls.Add( this.recordsListView );
			this.Font = new System.Drawing.Font( "Segoe UI", 9F );
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ( (System.Drawing.Icon)( resources.GetObject( "$this.Icon" ) ) );
			this.Margin = new System.Windows.Forms.Padding( 3, 4, 3, 4 );
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size( 540, 340 );
			this.Name = "ImportDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Garvetro Picker";
			this.ResumeLayout( false );
			this.PerformLayout();
		}
	}
}
