using System.Windows.Forms;
using ZenlaNia.Controls;

namespace ZenlaNia.Garvetro.Shell.Controls
{
	partial class DbServerProjectProxyControl
	{
		#region Protected Methods

		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Private Methods

		private void InitializeComponent()
		{
			this.titleLabel = new ZenlaNia.Controls.Label();
			this.descriptionLabel = new ZenlaNia.Controls.Label();
			this.iconPanel = new System.Windows.Forms.Panel();
			this.iconButton = new System.Windows.Forms.Button();
			this.mainPanel = new System.Windows.Forms.Panel();
			this.iconPanel.SuspendLayout();
			this.mainPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// titleLabel
			// 
			this.titleLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.titleLabel.AutoSize = false;
			this.titleLabel.Location = new System.Drawing.Point(90, 0);
			this.titleLabel.Margin = new System.Windows.Forms.Padding(20, 0, 0, 0);
			this.titleLabel.Name = "titleLabel";
			this.titleLabel.ShowFocusRectangle = false;
			this.titleLabel.Size = new System.Drawing.Size(292, 25);
			this.titleLabel.Style = LabelStyle.LinkLabel;
			this.titleLabel.TabIndex = 0;
			this.titleLabel.TabStop = true;
			this.titleLabel.Text = "Mein Projekt mit gggg";
			this.titleLabel.Click += new System.EventHandler(this.Control_Click);
			// 
			// descriptionLabel
			// 
			this.descriptionLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.descriptionLabel.AutoSize = false;
			this.descriptionLabel.Cursor = System.Windows.Forms.Cursors.Hand;
			this.descriptionLabel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(102)))), ((int)(((byte)(102)))), ((int)(((byte)(102)))));
			this.descriptionLabel.Location = new System.Drawing.Point(92, 22);
			this.descriptionLabel.Margin = new System.Windows.Forms.Padding(20, 0, 0, 0);
			this.descriptionLabel.Name = "descriptionLabel";
			this.descriptionLabel.Size = new System.Drawing.Size(290, 19);
			this.descriptionLabel.TabIndex = 1;
			// 
			// iconPanel
			// 
			this.iconPanel.Controls.Add(this.iconButton);
			this.iconPanel.Location = new System.Drawing.Point(0, 2);
			this.iconPanel.Margin = new System.Windows.Forms.Padding(0);
			this.iconPanel.Name = "iconPanel";
			this.iconPanel.Size = new System.Drawing.Size(70, 40);
			this.iconPanel.TabIndex = 3;
			// 
			// iconButton
			// 
			this.iconButton.BackColor = System.Drawing.Color.White;
			this.iconButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
			this.iconButton.Dock = System.Windows.Forms.DockStyle.Fill;
			this.iconButton.FlatAppearance.BorderSize = 0;
			this.iconButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.iconButton.ForeColor = System.Drawing.Color.White;
			this.iconButton.Location = new System.Drawing.Point(0, 0);
			this.iconButton.Margin = new System.Windows.Forms.Padding(0);
			this.iconButton.Name = "iconButton";
			this.iconButton.Size = new System.Drawing.Size(70, 40);
			this.iconButton.TabIndex = 1;
			this.iconButton.TabStop = false;
			this.iconButton.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.iconButton.UseVisualStyleBackColor = false;
			this.iconButton.Click += new System.EventHandler(this.Control_Click);
			// 
			// mainPanel
			// 
			this.mainPanel.Controls.Add(this.titleLabel);
			this.mainPanel.Controls.Add(this.iconPanel);
			this.mainPanel.Controls.Add(this.descriptionLabel);
			this.mainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mainPanel.Location = new System.Drawing.Point(0, 0);
			this.mainPanel.Margin = new System.Windows.Forms.Padding(0);
			this.mainPanel.Name = "mainPanel";
			this.mainPanel.Size = new System.Drawing.Size(382, 44);
			this.mainPanel.TabIndex = 4;
			// 
			// DbServerProjectProxyControl
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.Controls.Add(this.mainPanel);
			this.Margin = new System.Windows.Forms.Padding(0, 0, 0, 21);
			this.Name = "DbServerProjectProxyControl";
			this.Size = new System.Drawing.Size(382, 44);
			this.iconPanel.ResumeLayout(false);
			this.mainPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion
		#region Private Fields

		private System.ComponentModel.IContainer components;
		private ZenlaNia.Controls.Label titleLabel;
		private ZenlaNia.Controls.Label descriptionLabel;
		private System.Windows.Forms.Panel iconPanel;
		private System.Windows.Forms.Button iconButton;
		private System.Windows.Forms.Panel mainPanel;

		#endregion
	}
}
