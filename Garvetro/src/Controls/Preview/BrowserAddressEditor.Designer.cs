namespace ZenlaNia.Garvetro.Shell.Controls.Preview
{
	partial class BrowserAddressEditor
	{
		private System.ComponentModel.IContainer components = null;

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.prefixLabel = new ZenlaNia.Controls.Label();
			this.favIconPictureBox = new System.Windows.Forms.PictureBox();
			this.addressTextBox = new System.Windows.Forms.TextBox();
			((System.ComponentModel.ISupportInitialize)(this.favIconPictureBox)).BeginInit();
			this.SuspendLayout();
			// 
			// prefixLabel
			// 
			this.prefixLabel.Location = new System.Drawing.Point(13, 5);
			this.prefixLabel.Name = "prefixLabel";
			this.prefixLabel.Size = new System.Drawing.Size(39, 15);
			this.prefixLabel.TabIndex = 0;
			this.prefixLabel.Text = "[Web]";
			// 
			// favIconPictureBox
			// 
			this.favIconPictureBox.Location = new System.Drawing.Point(48, 5);
			this.favIconPictureBox.Name = "favIconPictureBox";
			this.favIconPictureBox.Size = new System.Drawing.Size(16, 16);
			this.favIconPictureBox.TabIndex = 2;
			this.favIconPictureBox.TabStop = false;
			// 
			// addressTextBox
			// 
			this.addressTextBox.AcceptsReturn = true;
			this.addressTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.addressTextBox.Location = new System.Drawing.Point(70, 5);
			this.addressTextBox.Name = "addressTextBox";
			this.addressTextBox.Size = new System.Drawing.Size(401, 16);
			this.addressTextBox.TabIndex = 3;
			this.addressTextBox.TabStop = false;
			this.addressTextBox.Enter += new System.EventHandler(this.addressTextBox_Enter);
			this.addressTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.addressTextBox_KeyDown);
			this.addressTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.addressTextBox_KeyPress);
			this.addressTextBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.addressTextBox_MouseDown);
			// 
			// BrowserAddressEditor
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.addressTextBox);
			this.Controls.Add(this.favIconPictureBox);
			this.Controls.Add(this.prefixLabel);
			this.Name = "BrowserAddressEditor";
			this.Size = new System.Drawing.Size(492, 25);
			((System.ComponentModel.ISupportInitialize)(this.favIconPictureBox)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private ZenlaNia.Controls.Label prefixLabel;
		private System.Windows.Forms.PictureBox favIconPictureBox;
		private System.Windows.Forms.TextBox addressTextBox;
	}
}
