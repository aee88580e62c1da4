using System.Windows.Forms;

namespace ZenlaNia.Garvetro.Shell
{
  partial class OpenDbServerProjectDialog
  {
    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.contentPanel = new System.Windows.Forms.Panel();
      this.projectsFlowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
      this.titleLabel = new ZenlaNia.Controls.Label();
      this.contentPanel.SuspendLayout();
      this.SuspendLayout();
      // 
      // contentPanel
      // 
      this.contentPanel.Controls.Add(this.projectsFlowLayoutPanel);
      this.contentPanel.Controls.Add(this.titleLabel);
      this.contentPanel.Cursor = System.Windows.Forms.Cursors.Default;
      this.contentPanel.Dock = System.Windows.Forms.DockStyle.Fill;
      this.contentPanel.Location = new System.Drawing.Point(20, 20);
      this.contentPanel.Name = "contentPanel";
      this.contentPanel.Padding = new System.Windows.Forms.Padding(0, 50, 0, 0);
      this.contentPanel.Size = new System.Drawing.Size(480, 539);
      this.contentPanel.TabIndex = 0;
      // 
      // projectsFlowLayoutPanel
      // 
      this.projectsFlowLayoutPanel.AutoScroll = true;
      this.projectsFlowLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
      this.projectsFlowLayoutPanel.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
      this.projectsFlowLayoutPanel.Location = new System.Drawing.Point(0, 50);
      this.projectsFlowLayoutPanel.Margin = new System.Windows.Forms.Padding(0, 0, 0, 40);
      this.projectsFlowLayoutPanel.Name = "projectsFlowLayoutPanel";
      this.projectsFlowLayoutPanel.Size = new System.Drawing.Size(480, 489);
      this.projectsFlowLayoutPanel.TabIndex = 5;
      // 
      // titleLabel
      // 
      this.titleLabel.Location = new System.Drawing.Point(0, 0);
      this.titleLabel.Margin = new System.Windows.Forms.Padding(0, 0, 0, 20);
      this.titleLabel.Name = "titleLabel";
      this.titleLabel.Size = new System.Drawing.Size(179, 21);
      this.titleLabel.Style = ZenlaNia.Controls.LabelStyle.DialogTitle;
      this.titleLabel.TabIndex = 0;
      this.titleLabel.Text = "DBServer-Projekt öffnen";
      // 
      // OpenDbServerProjectDialog
      // 
      this.ClientSize = new System.Drawing.Size(520, 569);
      this.Controls.Add(this.contentPanel);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.MinimumSize = new System.Drawing.Size(430, 236);
      this.Name = "OpenDbServerProjectDialog";
      this.Padding = new System.Windows.Forms.Padding(20, 20, 20, 10);
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.contentPanel.ResumeLayout(false);
      this.contentPanel.PerformLayout();
      this.ResumeLayout(false);

    }

    #endregion
  }
}
