/*
 * Shows a context menu at any screen point by using an invisible, borderless 1×1 form as its
 * owner. ShowContextMenu moves the form there, replaces the menu items and opens the menu;
 * MenuComplete hides the form again.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ZenlaNia.Garvetro.Picker
{
	public class PickerContextMenu : Form
	{
		#region Fields

		private ContextMenu _contextMenu = new ContextMenu();

		#endregion

		#region Constructors

		public PickerContextMenu()
		{
			InitializeComponent();
			MenuComplete += PickerContextMenu_MenuComplete;
		}

		#endregion

		#region Methods

		private void InitializeComponent()
		{
			SuspendLayout();
			AutoScaleMode          = AutoScaleMode.None;
			ClientSize             = new Size(1, 1);
			FormBorderStyle        = FormBorderStyle.None;
			MaximizeBox            = false;
			MinimizeBox            = false;
			Name                   = "PickerContextMenu";
			Opacity                = 0;
			ShowIcon               = false;
			ShowInTaskbar          = false;
			ResumeLayout(false);
		}

		private void PickerContextMenu_MenuComplete(object sender, System.EventArgs e)
		{
			Hide();
		}

		internal void ShowContextMenu(Point location, MenuItem[] items)
		{
			Location = location;
			Size = new Size(1, 1);
			_contextMenu.MenuItems.Clear();
			_contextMenu.MenuItems.AddRange(items);
			_contextMenu.Show(this, new Point(0, 0));
		}

		#endregion
	}
}
