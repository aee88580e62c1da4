namespace ZenlaNia.Garvetro.Shell.Controls.Preview
{
	partial class BrowserAddressEditorDropDownForm
	{
		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.mainListBox = new System.Windows.Forms.ListBox();
			this.SuspendLayout();
			// 
			// mainListBox
			// 
			this.mainListBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.mainListBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mainListBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.mainListBox.IntegralHeight = false;
			this.mainListBox.ItemHeight = 18;
			this.mainListBox.Location = new System.Drawing.Point(5, 5);
			this.mainListBox.Name = "mainListBox";
			this.mainListBox.Size = new System.Drawing.Size(140, 190);
			this.mainListBox.TabIndex = 0;
			this.mainListBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.mainListBox_DrawItem);
			// 
			// BrowserAddressEditorDropDownForm
			// 
			this.ClientSize = new System.Drawing.Size(150, 200);
			this.Controls.Add(this.mainListBox);
			this.Name = "DropDownListForm";
			this.Padding = new System.Windows.Forms.Padding(5);
			this.ResumeLayout(false);
		}

		#endregion

		internal System.Windows.Forms.ListBox mainListBox;
	}
}
