using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ZenlaNia.Garvetro.IEPicker
{
    /// <summary>
    /// Provides an invisible Control that displays a context menu at a given position.
    /// </summary>
    [ComVisible(false)]
    class PickerContextMenu : Form
    {
        #region Fields

        /// <summary>
        /// The menu is reused for every call; its items are replaced each time it is shown.
        /// </summary>
        private ContextMenu _contextMenu = new ContextMenu();

        #endregion

        #region Constructors

        public PickerContextMenu()
        {
            InitializeComponent();
            //register delegate
            MenuComplete += PickerContextMenu_MenuComplete;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Handles the MenuComplete event of the PickerContextMenu control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void PickerContextMenu_MenuComplete(object sender, EventArgs e)
        {
            // Hides the invisible owner form once the menu closes.
            this.Hide();
        }

        /// <summary>
        /// Moves the invisible form to the requested screen position and opens the menu at its
        /// origin, so the menu appears at location.
        /// </summary>
        internal void ShowContextMenu(System.Drawing.Point location, MenuItem[] items)
        {
            Location = location;
            // Keeps the form at one pixel so it stays out of the way while still serving as the
            // menu's owner.
            this.Size = new System.Drawing.Size(1, 1);

            // Clears the previous items first so items from an earlier call never appear again.
            _contextMenu.MenuItems.Clear();
            _contextMenu.MenuItems.AddRange(items);
            _contextMenu.Show(this, new System.Drawing.Point(0, 0));
        }

        /// <summary>
        /// Initializes the component.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            ClientSize = new System.Drawing.Size(1, 1);
            FormBorderStyle = FormBorderStyle.None;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "PickerContextMenu";
            Opacity = 0.0;
            ShowIcon = false;
            ShowInTaskbar = false;
            this.ResumeLayout(false);
        }

        #endregion
    }
}
