namespace ZenlaNia.Garvetro.Shell
{
	partial class ProgressDialog
	{
		private System.Windows.Forms.Panel contentPanel;
		private ZenlaNia.Controls.ProgressBar mainProgressBar;
		private ZenlaNia.Controls.Label statusLabel;
		private ZenlaNia.Controls.Button cancelledButton;

		private void InitializeComponent()
		{
			Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
			this.cancelledButton = new ZenlaNia.Controls.Button();
			this.contentPanel = new System.Windows.Forms.Panel();
			this.statusLabel = new ZenlaNia.Controls.Label();
			this.mainProgressBar = new ZenlaNia.Controls.ProgressBar();
			this.contentPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// cancelledButton
			// 
			this.cancelledButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.cancelledButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelledButton.Location = new System.Drawing.Point(249, 45);
			this.cancelledButton.Margin = new System.Windows.Forms.Padding(6, 10, 0, 0);
			this.cancelledButton.Name = "cancelledButton";
			this.cancelledButton.Size = new System.Drawing.Size(85, 23);
			this.cancelledButton.TabIndex = 1;
			this.cancelledButton.Text = "Abbrechen";
			this.cancelledButton.Click += new System.EventHandler(this.cancelledButton_Click);
			// 
			// contentPanel
			// 
			this.contentPanel.Controls.Add(this.statusLabel);
			this.contentPanel.Controls.Add(this.mainProgressBar);
			this.contentPanel.Controls.Add(this.cancelledButton);
			this.contentPanel.Cursor = System.Windows.Forms.Cursors.Default;
			this.contentPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.contentPanel.Location = new System.Drawing.Point(20, 20);
			this.contentPanel.Name = "contentPanel";
			this.contentPanel.Size = new System.Drawing.Size(334, 68);
			this.contentPanel.TabIndex = 0;
			// 
			// statusLabel
			// 
			this.statusLabel.AutoSize = false;
			this.statusLabel.Location = new System.Drawing.Point(0, 0);
			this.statusLabel.Name = "statusLabel";
			this.statusLabel.Size = new System.Drawing.Size(334, 15);
			this.statusLabel.TabIndex = 2;
			// 
			// mainProgressBar
			// 
			this.mainProgressBar.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			appearance1.BackColor = System.Drawing.Color.White;
			this.mainProgressBar.Appearance = appearance1;
			this.mainProgressBar.BorderStyle = Infragistics.Win.UIElementBorderStyle.Rounded1;
			this.mainProgressBar.Location = new System.Drawing.Point(0, 20);
			this.mainProgressBar.Margin = new System.Windows.Forms.Padding(0);
			this.mainProgressBar.Name = "mainProgressBar";
			this.mainProgressBar.Size = new System.Drawing.Size(334, 21);
			this.mainProgressBar.TabIndex = 0;
			this.mainProgressBar.Text = "[Formatted]";
			this.mainProgressBar.UseOsThemes = Infragistics.Win.DefaultableBoolean.True;
			// 
			// ProgressDialog
			// 
			this.CancelButton = this.cancelledButton;
			this.ClientSize = new System.Drawing.Size(374, 98);
			this.ControlBox = false;
			this.Controls.Add(this.contentPanel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ProgressDialog";
			this.Padding = new System.Windows.Forms.Padding(20, 20, 20, 10);
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Fortschritt...";
			this.contentPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
