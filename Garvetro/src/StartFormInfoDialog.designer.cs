namespace ZenlaNia.Garvetro.Shell
{
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Windows Forms Designer", "2010")]
	public partial class StartFormInfoDialog
	{
		#region Fields 

		private ZenlaNia.Controls.Button closeButton;
		private System.Windows.Forms.Panel contentPanel;
		private ZenlaNia.Controls.Label sampleProjectLabel;
		private ZenlaNia.Controls.Label sampleProjectInfoLabel;
		private ZenlaNia.Controls.Label quickstartInfoLabel;
		private ZenlaNia.Controls.Label quickstartLabel;
		private ZenlaNia.Controls.Label filmInfoLabel;
		private ZenlaNia.Controls.Label filmLabel;
		private ZenlaNia.Controls.Label faqInfoLabel;
		private ZenlaNia.Controls.Label faqLabel;
		private ZenlaNia.Controls.Label tippsInfoLabel;
		private ZenlaNia.Controls.Label tippsLabel;

		#endregion

		#region Methods

		private void InitializeComponent()
		{
			this.closeButton = new ZenlaNia.Controls.Button();
			this.contentPanel = new System.Windows.Forms.Panel();
			this.faqInfoLabel = new ZenlaNia.Controls.Label();
			this.faqLabel = new ZenlaNia.Controls.Label();
			this.tippsInfoLabel = new ZenlaNia.Controls.Label();
			this.tippsLabel = new ZenlaNia.Controls.Label();
			this.quickstartInfoLabel = new ZenlaNia.Controls.Label();
			this.quickstartLabel = new ZenlaNia.Controls.Label();
			this.filmInfoLabel = new ZenlaNia.Controls.Label();
			this.filmLabel = new ZenlaNia.Controls.Label();
			this.sampleProjectInfoLabel = new ZenlaNia.Controls.Label();
			this.sampleProjectLabel = new ZenlaNia.Controls.Label();
			this.contentPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// closeButton
			// 
			this.closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.closeButton.Location = new System.Drawing.Point(471, 347);
			this.closeButton.Margin = new System.Windows.Forms.Padding(6, 5, 20, 5);
			this.closeButton.Name = "closeButton";
			this.closeButton.Size = new System.Drawing.Size(85, 23);
			this.closeButton.TabIndex = 2;
			this.closeButton.Text = "Schließen";
			// 
			// contentPanel
			// 
			this.contentPanel.Controls.Add(this.faqInfoLabel);
			this.contentPanel.Controls.Add(this.faqLabel);
			this.contentPanel.Controls.Add(this.tippsInfoLabel);
			this.contentPanel.Controls.Add(this.tippsLabel);
			this.contentPanel.Controls.Add(this.quickstartInfoLabel);
			this.contentPanel.Controls.Add(this.quickstartLabel);
			this.contentPanel.Controls.Add(this.filmInfoLabel);
			this.contentPanel.Controls.Add(this.filmLabel);
			this.contentPanel.Controls.Add(this.sampleProjectInfoLabel);
			this.contentPanel.Controls.Add(this.sampleProjectLabel);
			this.contentPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.contentPanel.Location = new System.Drawing.Point(20, 105);
			this.contentPanel.Name = "contentPanel";
			this.contentPanel.Size = new System.Drawing.Size(536, 234);
			this.contentPanel.TabIndex = 3;
			// 
			// faqInfoLabel
			// 
			this.faqInfoLabel.Location = new System.Drawing.Point(293, 152);
			this.faqInfoLabel.Name = "faqInfoLabel";
			this.faqInfoLabel.Size = new System.Drawing.Size(180, 15);
			this.faqInfoLabel.TabIndex = 10;
			this.faqInfoLabel.Text = "–  FAQ, Forum, Tutorial, Suche …";
			// 
			// faqLabel
			// 
			this.faqLabel.Location = new System.Drawing.Point(175, 152);
			this.faqLabel.Name = "faqLabel";
			this.faqLabel.Size = new System.Drawing.Size(113, 15);
			this.faqLabel.Style = ZenlaNia.Controls.LabelStyle.Title;
			this.faqLabel.TabIndex = 9;
			this.faqLabel.Text = "Service und Support";
			this.faqLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel_LinkClicked);
			// 
			// tippsInfoLabel
			// 
			this.tippsInfoLabel.Location = new System.Drawing.Point(256, 129);
			this.tippsInfoLabel.Name = "tippsInfoLabel";
			this.tippsInfoLabel.Size = new System.Drawing.Size(182, 15);
			this.tippsInfoLabel.TabIndex = 8;
			this.tippsInfoLabel.Text = "–  Schritt-für-Schritt-Anleitungen";
			// 
			// tippsLabel
			// 
			this.tippsLabel.Location = new System.Drawing.Point(175, 129);
			this.tippsLabel.Name = "tippsLabel";
			this.tippsLabel.Size = new System.Drawing.Size(76, 15);
			this.tippsLabel.Style = ZenlaNia.Controls.LabelStyle.Title;
			this.tippsLabel.TabIndex = 7;
			this.tippsLabel.Text = "Animationen";
			this.tippsLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel_LinkClicked);
			// 
			// quickstartInfoLabel
			// 
			this.quickstartInfoLabel.Location = new System.Drawing.Point(309, 106);
			this.quickstartInfoLabel.Name = "quickstartInfoLabel";
			this.quickstartInfoLabel.Size = new System.Drawing.Size(178, 15);
			this.quickstartInfoLabel.TabIndex = 5;
			this.quickstartInfoLabel.Text = "–  4 PDF-Seiten zum Ausdrucken";
			// 
			// quickstartLabel
			// 
			this.quickstartLabel.Location = new System.Drawing.Point(175, 106);
			this.quickstartLabel.Name = "quickstartLabel";
			this.quickstartLabel.Size = new System.Drawing.Size(129, 15);
			this.quickstartLabel.Style = ZenlaNia.Controls.LabelStyle.Title;
			this.quickstartLabel.TabIndex = 4;
			this.quickstartLabel.Text = "Erste Schritte mit Garvetro";
			this.quickstartLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel_LinkClicked);
			// 
			// filmInfoLabel
			// 
			this.filmInfoLabel.Location = new System.Drawing.Point(280, 83);
			this.filmInfoLabel.Name = "filmInfoLabel";
			this.filmInfoLabel.Size = new System.Drawing.Size(120, 15);
			this.filmInfoLabel.TabIndex = 3;
			this.filmInfoLabel.Text = "–  Alles in 10 Minuten";
			// 
			// filmLabel
			// 
			this.filmLabel.Location = new System.Drawing.Point(175, 83);
			this.filmLabel.Name = "filmLabel";
			this.filmLabel.Size = new System.Drawing.Size(100, 15);
			this.filmLabel.Style = ZenlaNia.Controls.LabelStyle.Title;
			this.filmLabel.TabIndex = 2;
			this.filmLabel.Text = "Einführungsvideo";
			this.filmLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel_LinkClicked);
			// 
			// sampleProjectInfoLabel
			// 
			this.sampleProjectInfoLabel.Location = new System.Drawing.Point(264, 60);
			this.sampleProjectInfoLabel.Name = "sampleProjectInfoLabel";
			this.sampleProjectInfoLabel.Size = new System.Drawing.Size(185, 15);
			this.sampleProjectInfoLabel.TabIndex = 1;
			this.sampleProjectInfoLabel.Text = "–  Zum Testen und Kennenlernen ";
			// 
			// sampleProjectLabel
			// 
			this.sampleProjectLabel.Location = new System.Drawing.Point(175, 60);
			this.sampleProjectLabel.Name = "sampleProjectLabel";
			this.sampleProjectLabel.Size = new System.Drawing.Size(84, 15);
			this.sampleProjectLabel.Style = ZenlaNia.Controls.LabelStyle.Title;
			this.sampleProjectLabel.TabIndex = 0;
			this.sampleProjectLabel.Text = "Beispielprojekt";
			this.sampleProjectLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel_LinkClicked);
			// 
			// StartFormInfoDialog
			// 
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(576, 384);
			this.Controls.Add(this.contentPanel);
			this.Controls.Add(this.closeButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximumSize = new System.Drawing.Size(576, 384);
			this.MinimumSize = new System.Drawing.Size(576, 384);
			this.Name = "StartFormInfoDialog";
			this.Padding = new System.Windows.Forms.Padding(20, 105, 20, 45);
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "StartFormInfo";
			this.contentPanel.ResumeLayout(false);
			this.contentPanel.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion
	}
}
