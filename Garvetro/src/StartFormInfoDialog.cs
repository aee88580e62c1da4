/*
 * Paints its own frame for a borderless start-info window: a gradient header with logo and title,
 * a one-pixel border inset by _wBorderWidth, and two small hot spots at the top right whose hover
 * state is tracked on mouse move. OnLoad builds the pens, brushes and rectangles that OnPaint,
 * OnMouseMove and WndProc then read. WndProc makes the header act as a caption, so the window can
 * be dragged by it but not maximized by double-click. Localize sizes the link labels and places
 * each description right after its link; a click on a link either ends the dialog with OK or opens
 * an online page.
 */
using Gibraltar.Agent;
using ZenlaNia.Controls;
using ZenlaNia.Drawing;
using ZenlaNia.Resources;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace ZenlaNia.Garvetro.Shell
{
	public partial class StartFormInfoDialog : FormBase
	{
		#region Variables

		/// <summary>
		/// Inset in pixels of the painted border and of the header, logo and hot-spot rectangles
		/// from the client edge.
		/// </summary>
		int _wBorderWidth = 2;

		const int HTCAPTION = 2;
		const int PBM_SETPOS = 1026;
		const int WM_USER = 1024;
		const int WM_NCLBUTTONDBLCLK = 0x00A3;
		const int WM_NCHITTEST = 0x0084;
		const int WM_PAINT = 0x000F;

		Pen _borderPen;
		Font _headerFont;
		LinearGradientBrush _topGradientBrush;
		Rectangle _topGradientRectangle;
		Rectangle _headerTextRectangle;
		Brush _activeFontBrush;

		bool _isInitialized;

		Rectangle _closeRectangle;
		Rectangle _garvetroLogoRectangle;
		bool _closeRectangleIsMouseHover;

		Rectangle _minimizeRectangle;
		bool _minimizeRectangleIsMouseHover;
		#endregion

		#region Event-Handling

		/// <summary>
		/// Invalidates a hot spot only when its hover flag changes, so ordinary mouse moves do not
		/// repaint anything.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (this._closeRectangle.Contains(e.Location))
			{
				if (!this._closeRectangleIsMouseHover)
				{
					this._closeRectangleIsMouseHover = true;
					this.Invalidate(this._closeRectangle);
				}
			}
			else if (this._closeRectangleIsMouseHover)
			{
				this._closeRectangleIsMouseHover = false;
				this.Invalidate(this._closeRectangle);
			}

			if (this._minimizeRectangle.Contains(e.Location))
			{
				if (!this._minimizeRectangleIsMouseHover)
				{
					this._minimizeRectangleIsMouseHover = true;
					this.Invalidate(this._minimizeRectangle);
				}
			}
			else if (this._minimizeRectangleIsMouseHover)
			{
				this._minimizeRectangleIsMouseHover = false;
				this.Invalidate(this._minimizeRectangle);
			}

			base.OnMouseMove(e);
		}

		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);
		}

		protected override void OnLoad(EventArgs e)
		{
			this.ShowInTaskbar = true;
			// Asks for the size enlarged by the border width on each side, so with width 2 each
			// dimension grows by 4.
			this.Size = new Size(this.Width + this._wBorderWidth * 2, this.Height + this._wBorderWidth * 2);
			this._activeFontBrush = new SolidBrush(RgbHsl.ModifyBrightness(KnownColors.DarkDarkBlue, 0.6));
			this._headerFont = new Font(ZenlaNia.Environment.DefaultTitleFont.FontFamily, 13);
			this._borderPen = new Pen(KnownBrushes.DarkDarkGray);
			this._topGradientRectangle = new Rectangle(_wBorderWidth, _wBorderWidth, 572, 82);

			// An angle of 90 degrees runs the gradient top to bottom, from the lighter blue to the
			// darker one.
			this._topGradientBrush = new LinearGradientBrush(this._topGradientRectangle, Color.FromArgb(222, 231, 247), Color.FromArgb(156, 183, 228), 90f);
			this._headerTextRectangle = new Rectangle(195, 40, 250, 30);
			this._garvetroLogoRectangle = new Rectangle(1 + _wBorderWidth, 1 + _wBorderWidth, 170, 67);
			// Both hot spots are 12 by 12 and sit 5 pixels from the top; for a client width of 576
			// the first starts at x 559 and the one at 212 at x 546, leaving a 1-pixel gap between
			// them.
			this._closeRectangle = new Rectangle(this.ClientRectangle.Width - (15 + (_wBorderWidth)), 3 + (_wBorderWidth), 12, 12);
			this._minimizeRectangle = new Rectangle(this.ClientRectangle.Width - (28 + (_wBorderWidth)), 3 + (_wBorderWidth), 12, 12);
			base.OnLoad(e);
			this._isInitialized = true;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			if (!this._isInitialized)
			{
				this.DrawBorder(e.Graphics); this.DrawHeader(e.Graphics);
			}
			else
			{
				this.DrawHeader(e.Graphics);
				this.DrawIcons(e.Graphics);
				this.DrawBorder(e.Graphics);
			}
		}

		protected override void WndProc(ref System.Windows.Forms.Message m)
		{
			// Swallowing this message keeps a double-click on the caption area, which the header
			// becomes below, from maximizing or restoring the window.
			if (m.Msg == WM_NCLBUTTONDBLCLK)
				return;

			base.WndProc(ref m);
			switch (m.Msg)
			{
				case WM_NCHITTEST:
				Point realPoint;
				try
				{
					// The low 16 bits of LParam hold the screen x and the high 16 bits the y;
					// 0x00C80064 gives x 100 and y 200.
					realPoint = new Point((int)m.LParam & 0xFFFF, (int)m.LParam >> 16 & 0xFFFF);
					realPoint = this.PointToClient(realPoint);
					bool headerRectangle = this._topGradientRectangle.Contains(realPoint);
					bool closeRectangle = this._closeRectangle.Contains(realPoint);
					bool minimizeRectangle = this._minimizeRectangle.Contains(realPoint);
					// Returning HTCAPTION makes Windows treat the header as a title bar for
					// dragging, while the hot spots keep the client hit result.
					if (headerRectangle && !closeRectangle && !minimizeRectangle)
						m.Result = (IntPtr)HTCAPTION;
				}
				catch (Exception ex)
				{
					Log.Warning(ex, string.Empty, ex.Message, null);
				}
				break;
			}
		}

		#endregion

		#region Constructor 

		public StartFormInfoDialog()
		{
			InitializeComponent();
		}

		#endregion

		#region Properties 

		internal Rectangle HeaderTextRectangle
		{
			get { return _headerTextRectangle; }
		}

		#endregion

		#region Methods

		void DrawBorder(Graphics e)
		{
			if (this.IsDisposed || this.Disposing)
				return;

			var A = new Point(this._wBorderWidth, this._wBorderWidth);
			// The right and bottom edges are taken at size minus 1 minus the inset so the line
			// stays inside the client area; with width 576 and inset 2 the lines run from x 2 to x
			// 573.
			var B = new Point(this._wBorderWidth, this.ClientRectangle.Height - (1 + this._wBorderWidth));
			var C = new Point(this.ClientRectangle.Width - (1 + this._wBorderWidth), this.ClientRectangle.Height - (1 + this._wBorderWidth));
			var D = new Point(this.ClientRectangle.Width - (1 + this._wBorderWidth), this._wBorderWidth);
			e.DrawLine(this._borderPen, A, B);
			e.DrawLine(this._borderPen, B, C);
			e.DrawLine(this._borderPen, C, D);
			e.DrawLine(this._borderPen, D, A);
		}

		public void DrawHeader(Graphics e)
		{
			e.FillRectangle(this._topGradientBrush, this._topGradientRectangle);
			e.DrawImage(Properties.Resources.GarvetroLogo, this._garvetroLogoRectangle);
			TextRenderer.DrawText(e, ControlTexts.StartFormInfoDialog_Title, this._headerFont, this._headerTextRectangle.Location, KnownColors.TitleBlue, TextFormatFlags.NoPadding);
		}
		void DrawIcons(Graphics e, bool forceRedraw = false)
		{
		}

		public override void Localize()
		{
			ZenlaNia.Controls.LocalizationSupport.LocalizeControls(this, sampleProjectInfoLabel, sampleProjectLabel, filmInfoLabel, filmLabel, quickstartInfoLabel, quickstartLabel, tippsLabel, tippsInfoLabel, faqInfoLabel, faqLabel);
			// AutoSize makes each label's Width follow its localized text, and the lines below
			// depend on that width.
			foreach (var label in new[] { sampleProjectInfoLabel, sampleProjectLabel, filmInfoLabel, filmLabel, quickstartInfoLabel, quickstartLabel, tippsLabel, tippsInfoLabel, faqInfoLabel, faqLabel }) label.AutoSize = true;
			// Each description starts where its link ends on the same row: a link at x 175 that is
			// 84 wide puts its description at x 259.
			sampleProjectInfoLabel.Location = new Point(sampleProjectLabel.Location.X + sampleProjectLabel.Width, sampleProjectInfoLabel.Location.Y);
			filmInfoLabel.Location = new Point(filmLabel.Location.X + filmLabel.Width, filmInfoLabel.Location.Y);
			quickstartInfoLabel.Location = new Point(quickstartLabel.Location.X + quickstartLabel.Width, quickstartInfoLabel.Location.Y);
			tippsInfoLabel.Location = new Point(tippsLabel.Location.X + tippsLabel.Width, tippsInfoLabel.Location.Y);
			faqInfoLabel.Location = new Point(faqLabel.Location.X + faqLabel.Width, faqInfoLabel.Location.Y);
			this.Text = FormTexts.StartFormInfoDialog;
			this.Icon = Properties.Resources.App3;
			// The close button's text depends on the owner, so Owner must already be set when
			// Localize runs.
			if (this.Owner is StartForm)
			{
				// Change close button text
				this.closeButton.Text = ControlTexts.BackButton;
			}
			else
			{
				this.closeButton.Text = ControlTexts.CloseButton;
			}
			base.Localize();
		}

		void linkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			if (sender == sampleProjectLabel)
			{
				// Setting DialogResult closes the form when it was shown with ShowDialog and gives
				// the caller OK.
				this.DialogResult = DialogResult.OK;
			}
			else if (sender == quickstartLabel)
			{
				OnlineLinks.ShowGarvetroOnlineQuickstart(this);
			}
			else if (sender == filmLabel)
			{
				OnlineLinks.ShowGarvetroOnlineFilm(this);
			}
			else if (sender == faqLabel)
			{
				OnlineLinks.ShowGarvetroOnlineSupport(this);
			}
			else
			{
				// Any sender not matched above, including tippsLabel, lands here.
				OnlineLinks.ShowGarvetroOnlineTipps(this);
			}
		}
		#endregion
	}
}
