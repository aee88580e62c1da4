/*
 * Shows one database server project proxy as a list entry: an icon button with up to four
 * characters of the schema, a title link and an optional description. Initialize must run before
 * RefreshIcon or any focus change, since both read DbServerProjectProxy to pick a color scheme.
 * Clicks on the title or icon, and the Return key, are all re-raised as this control's own Click
 * event. Focus on the title switches to highlight colors, and losing it restores them by
 * re-running Initialize and RefreshIcon, with HasFocus tracking which state is shown.
 */
using System;
using System.Windows.Forms;
using ZenlaNia.Controls;
using ZenlaNia.Drawing;
using Environment = ZenlaNia.Environment;

namespace ZenlaNia.Garvetro.Shell.Controls
{
	internal partial class DbServerProjectProxyControl : GarvetroUserControl
	{
		#region Public Events

		/// <summary>
		/// Hides the inherited Click so subscribers receive this control as sender, raised only
		/// from Control_Click.
		/// </summary>
		public new event EventHandler Click;

		#endregion

		#region Protected Methods

		protected override void OnLoad(EventArgs e)
		{
			descriptionLabel.Cursor = KnownCursors.Hand;
			base.OnLoad(e);
		}

		#endregion

		#region Constructors

		public DbServerProjectProxyControl()
		{
			this.InitializeComponent();
		}

		#endregion

		#region Internal Properties

		internal bool HasFocus { get; private set; }
		internal DbServerProjectProxy DbServerProjectProxy { get; private set; }

		#endregion

		#region Public Methods

		public new void Focus()
		{
			this.titleLabel.Focus();
		}

		#endregion

		#region Internal Methods

		internal void Initialize(DbServerProjectProxy proxy, int parentWidth)
		{
			titleLabel.Font = Environment.CreateFont("Segoe UI Semilight", 13.5f);
			descriptionLabel.Font = Environment.CreateFont("Segoe UI Semilight", 9.75f);
			descriptionLabel.ForeColor = System.Drawing.Color.FromArgb(102, 102, 102);
			iconButton.Font = Environment.CreateFont("Segoe UI Semibold", 15);

			// Removing before adding keeps exactly one subscription each, because the lost-focus
			// handler calls Initialize again.
			titleLabel.GotFocus -= titleLabel_GotFocus;
			titleLabel.LostFocus -= titleLabel_LostFocus;
			titleLabel.GotFocus += titleLabel_GotFocus;
			titleLabel.LostFocus += titleLabel_LostFocus;
			this.DbServerProjectProxy = proxy;
			Width = parentWidth;
			// Example: schema "Sales" gives "Sale"; the trim only strips spaces left at the ends
			// of the four-character cut.
			this.iconButton.Text = proxy.Schema.Length > 4 ? proxy.Schema.Substring(0, 4).Trim() : proxy.Schema;
			this.titleLabel.Text = proxy.Schema;
			// With no description, the title takes the full height and centers vertically instead.
			if(string.IsNullOrEmpty(proxy.Description))
			{
				this.descriptionLabel.Hide();
				this.titleLabel.Top = 0;
				this.titleLabel.Height = this.Height;
				this.titleLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			}
			else
			{
				this.descriptionLabel.Text = proxy.Description;
			}

			this.titleLabel.LinkColor = KnownColors.DarkDarkBlue;
			this.titleLabel.LinkBehavior = GarvetroLinkBehavior.NeverUnderline;
		}

		internal void RefreshIcon()
		{
			this.iconButton.BackColor = ColorSchemes.GetColorScheme(DbServerProjectProxy.ColorSchemeIdentifier).DarkDark;
		}

		#endregion

		#region Protected Methods

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			if (keyData == Keys.Return)
			{
				this.Control_Click(this, EventArgs.Empty);
				return true;
			}

			return base.ProcessCmdKey(ref msg, keyData);
		}

		#endregion
		
		#region Private Methods
		void Control_Click(object sender, EventArgs e)
		{
			this.Click?.Invoke(this, e);
		}

		void titleLabel_LostFocus(object sender, EventArgs e)
		{
			if (!HasFocus) return;
			this.BackColor = System.Drawing.Color.White;
			iconButton.ForeColor = System.Drawing.Color.White;
			// Initialize resets the description and title colors changed on focus, and RefreshIcon
			// restores the icon background.
			Initialize(DbServerProjectProxy, Width);
			RefreshIcon();
			HasFocus = false;
		}

		void titleLabel_GotFocus(object sender, EventArgs e)
		{
			if (HasFocus) return;
			BackColor = ColorSchemes.GetColorScheme(DbServerProjectProxy.ColorSchemeIdentifier).Light;
			this.descriptionLabel.ForeColor = System.Drawing.Color.Black;
			this.titleLabel.LinkColor = System.Drawing.Color.Black;
			this.iconButton.ForeColor = System.Drawing.Color.Black;
			this.iconButton.BackColor = ColorSchemes.GetColorScheme(DbServerProjectProxy.ColorSchemeIdentifier).Middle;

			HasFocus = true;
		}
		#endregion
	}
}
