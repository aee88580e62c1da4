using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZenlaNia.Controls
{
	/// <summary>
	/// A borderless form that opens below a control (its <see cref="DropDownHost"/>) and closes on Escape (DialogResult
	/// Cancel); the form sets DialogResult OK itself when a choice is made. The host closes or hides it on a click elsewhere.
	/// </summary>
	public class DropDownForm : FormBase
	{
		public DropDownForm() : this(null)
		{
		}

		public DropDownForm(Form dialogOwner) : base(dialogOwner)
		{
			FormBorderStyle = FormBorderStyle.None;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
			KeyPreview = true;
		}

		/// <summary>The control that opened the form.</summary>
		public IDropDownHost DropDownHost { get; set; }

		/// <summary>Shows the form below the control, kept on the control's screen; returns when the form is shown.</summary>
		internal void ShowBelow(Control control)
		{
			var screen = Screen.FromControl(control).WorkingArea;
			var location = control.PointToScreen(new Point(0, control.Height));
			if (location.Y + Height > screen.Bottom) location.Y = control.PointToScreen(Point.Empty).Y - Height;
			if (location.X + Width > screen.Right) location.X = screen.Right - Width;
			location.X = Math.Max(screen.Left, location.X);
			Location = location;
			Show(control.FindForm());
		}

		protected override void OnKeyUp(KeyEventArgs e)
		{
			base.OnKeyUp(e);
			if (!e.Handled && e.KeyCode == Keys.Escape)
			{
				DialogResult = DialogResult.Cancel;
				Close();
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			ControlPaint.DrawBorder(e.Graphics, ClientRectangle, ColorScheme.Dark, ButtonBorderStyle.Solid);
		}
	}
}
