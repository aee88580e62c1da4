/*
 * Base form that, on load, gives the form and each directly contained control the font family of
 * PickerEngine.DefaultFont while keeping each control's own size, then calls Localize, which
 * subclasses override to set their texts.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace ZenlaNia.Garvetro.Picker.Dialogs
{
	public class FormBase : Form
	{
		private IContainer components;

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			this.Font = PickerEngine.DefaultFont;

			foreach (Control c in Controls)
			{
				float size = c.Font.Size;

				c.Font = new Font(PickerEngine.DefaultFont.Name, size);
			}

			Localize();
		}

		public FormBase()
		{
			InitializeComponent();
		}

		internal virtual void Localize()
		{ }

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(FormBase));
			this.SuspendLayout();
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(292, 266);
			this.Icon = (Icon)resources.GetObject("$this.Icon");
			this.Name = "FormBase";
			this.Text = "FormBase";
			this.ResumeLayout(false);
		}
	}
}
