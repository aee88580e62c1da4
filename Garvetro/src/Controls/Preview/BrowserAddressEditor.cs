/*
 * A WinForms address bar for a preview browser that shows the current URI as a label prefix, a
 * favicon and display text, and keeps back and forward history lists. It also offers a drop-down
 * of past addresses. Pressing Return, picking a history entry or moving through history sets
 * `_uri`. `UpdateUri` then redraws the pieces, and `UriChanged` is raised. Setting `Uri` from
 * outside only updates the display and does not raise the event. While the drop-down is open, the
 * control registers itself as an application message filter, so that a mouse press anywhere
 * outside it and the drop-down closes the list.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Collections.Generic;
using System.Drawing.Text;
using System.IO;
using System.Windows.Forms.VisualStyles;
using ZenlaNia.Controls;
using ZenlaNia.Drawing;
using Gibraltar.Agent;
using System.Web;

namespace ZenlaNia.Garvetro.Shell.Controls.Preview
{
	internal partial class BrowserAddressEditor : GarvetroUserControl, IMessageFilter, IDropDownHost
	{
		#region Fields

		private BrowserAddressEditorDropDownForm _dropDownForm;
		private Brush _backColorBrush;
		/// <summary>
		/// Tracks whether this control is currently registered with `Application.AddMessageFilter`,
		/// so that removal happens exactly once in `CloseUp` or `Dispose`.
		/// </summary>
		private bool _messageFilterAdded;
		private Bitmap _defaultFavIcon;
		private bool _droppedDown;
		private Uri _uri;
		private Rectangle _dropDownButtonRect;
		private bool _isDropDownButtonEntered;
		/// <summary>
		/// Becomes true only once the list box handlers have been hooked, which requires a
		/// `ParentForm`.
		/// </summary>
		private bool _dropDownFormInitialized;
		/// <summary>
		/// Target of the last back move, so the next `AddToHistory` call reporting that same
		/// address is skipped once instead of being pushed again.
		/// </summary>
		private Uri _lastBackHistoryUri;
		/// <summary>
		/// Set on focus entry so that the first mouse press afterwards selects the whole address.
		/// </summary>
		private bool _entered;

		#endregion

		#region Properties

		/// <summary>
		/// Newest entry first; index 0 is usually the current address.
		/// </summary>
		private List<Uri> _backHistory = new List<Uri>();
		private List<Uri> _forwardHistory = new List<Uri>();

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string AddressText
		{
			get
			{
				return addressTextBox.Text;
			}
		}
		public bool CanCopy
		{
			get
			{
				return addressTextBox.SelectionLength != 0;
			}
		}
		public bool CanCut
		{
			get
			{
				return addressTextBox.SelectionLength != 0;
			}
		}
		public bool CanDelete
		{
			get
			{
				// Deletion is possible with a selection, or with the caret before the end so that
				// `Delete` can remove the next character.
				return (addressTextBox.SelectionLength != 0 || addressTextBox.SelectionStart != addressTextBox.Text.Length);
			}
		}
		public bool CanMoveBackInHistory
		{
			get
			{
				// With a single entry, going back only makes sense if that entry differs from the
				// current address; more than one entry always allows it.
				return (_backHistory.Count == 1 && _backHistory[0] != _uri || _backHistory.Count > 1);
			}
		}
		public bool CanMoveForwardInHistory
		{
			get
			{
				return _forwardHistory.Count > 0;
			}
		}
		public bool CanPaste
		{
			get
			{
				return Clipboard.ContainsText(TextDataFormat.Text);
			}
		}
		public bool CanRedo
		{
			get
			{
				return false;
			}
		}
		public bool CanUndo
		{
			get
			{
				return addressTextBox.CanUndo;
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Bitmap DefaultFavIcon
		{
			get
			{
				// Created lazily and cached: the system icon for an .html file path.
				if (_defaultFavIcon == null)
					_defaultFavIcon = UriUtility.GetIcon(new Uri("C:\\temp.html"));
				return _defaultFavIcon;
			}
		}

		public bool DroppedDown
		{
			get
			{
				return _droppedDown;
			}
			set
			{
				if (value == _droppedDown)
					return;
				if (value)
					DropDown();
				else
					CloseUp();
			}
		}
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Bitmap FavIcon
		{
			get
			{
				return favIconPictureBox.Image as Bitmap;
			}
			set
			{
				favIconPictureBox.Image = value;
			}
		}
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		private ListBox ListBox
		{
			get
			{
				// Only valid after `InitializeDropDownForm` has created `_dropDownForm`.
				return _dropDownForm.mainListBox as ListBox;
			}
		}
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string Prefix
		{
			get
			{
				return prefixLabel.Text;
			}
			private set
			{
				// After cleaning, the label text is measured so the favicon starts right after the
				// prefix, and the text box sits 3 scaled pixels past the icon.
				value = StringUtility.Clean(value);
				if (value.Equals(prefixLabel.Text, StringComparison.Ordinal))
					return;
				prefixLabel.Text = value;
				using (var graphics = CreateGraphics())
				{
					var size = graphics.MeasureString(value, Font);
					favIconPictureBox.Left = prefixLabel.Left + Convert.ToInt32(size.Width);
				}
				addressTextBox.Left = favIconPictureBox.Right + ScalePositionValue(3);
				Invalidate();
			}
		}
		public Uri Uri
		{
			get
			{
				return _uri;
			}
			set
			{
				// Referrers are stripped before comparing, so two addresses differing only in them
				// count as unchanged; `UriChanged` is not raised here.
				value = UriUtility.RemoveReferrers(value);
				if (value == _uri)
					return;
				_uri = value;
				UpdateUri();
			}
		}

		#endregion
		public BrowserAddressEditor()
		{
			InitializeComponent();
			SetStyle(ControlStyles.ResizeRedraw, true);
		}

		#region Event-Related Methods

		protected override void OnBackColorChanged(EventArgs e)
		{
			base.OnBackColorChanged(e);
			if(_backColorBrush != null)
				_backColorBrush.Dispose();
			// The old brush is disposed before being replaced, so at most one brush is held.
			_backColorBrush = new SolidBrush(BackColor);
		}
		protected override void OnInvalidated(InvalidateEventArgs e)
		{
			// Recomputes the drop-down button area at the right edge and stretches the text box up
			// to it. For example, with width 492 and no scaling, the button starts at 471 and the
			// text box (left 70) gets 471-70-2 = 399.
			_dropDownButtonRect = new Rectangle(ClientRectangle.Width - ScalePositionValue(21), 4, ScalePositionValue(20), ClientRectangle.Height - 8);
			int width = _dropDownButtonRect.Left - addressTextBox.Left - ScalePositionValue(2);
			if (addressTextBox.Width != width)
				addressTextBox.Width = width;
			base.OnInvalidated(e);
		}
		protected override void OnLoad(EventArgs e)
		{
			prefixLabel.ForeColor = KnownColors.FontGray;
			Font = Environment.DefaultFont;
			base.OnLoad(e);
		}
		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (_isDropDownButtonEntered)
			{
				DrawDropDownButton(ComboBoxState.Pressed);
				// The pressed look is drawn first, then the list toggles open or closed.
				DroppedDown = !DroppedDown;
			}
			base.OnMouseDown(e);
		}
		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			if (_isDropDownButtonEntered)
			{
				_isDropDownButtonEntered = false;
				DrawDropDownButton(ComboBoxState.Normal);
			}
		}
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			// Redraws only when the pointer crosses the button boundary, not on every move.
			if (_dropDownButtonRect.Contains(e.Location) && !_isDropDownButtonEntered)
			{
				_isDropDownButtonEntered = true;
				DrawDropDownButton(ComboBoxState.Hot);
			}
			else if (!_dropDownButtonRect.Contains(e.Location) && _isDropDownButtonEntered)
			{
				_isDropDownButtonEntered = false;
				DrawDropDownButton(ComboBoxState.Normal);
			}
		}
		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (_isDropDownButtonEntered)
				DrawDropDownButton(ComboBoxState.Hot);
			else
				DrawDropDownButton(ComboBoxState.Normal);
			base.OnMouseUp(e);
		}
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			try
			{
				base.OnPaintBackground(e);
				e.Graphics.DrawRectangle(KnownPens.DarkLineGray, new Rectangle(ScalePositionValue(10), ScalePositionValue(3, true), ClientRectangle.Width - ScalePositionValue(11), ClientRectangle.Height - ScalePositionValue(7, true)));
			}
			catch (InvalidOperationException iex)
			{
				// A failure while painting the border is logged as a warning instead of
				// propagating out of the paint cycle.
				Log.Warning(iex, String.Empty, iex.Message);
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (_backColorBrush == null)
				_backColorBrush = new SolidBrush(BackColor);
			DrawDropDownButton(e.Graphics);
		}

		#endregion

		#region Public Methods

		public void AddToHistory(Uri uri)
		{
			if (uri == null)
				return;
			// Cached preview files are mapped back to their source, so history holds the addresses
			// the user sees.
			uri = UriUtility.RemoveReferrers(uri);
			uri = PreviewFileCache.TranslateToSource(uri);
			// This is the page just reached by going back; it is consumed once and not pushed onto
			// the history again.
			if (_lastBackHistoryUri != null && uri == _lastBackHistoryUri)
			{
				_lastBackHistoryUri = null;
				return;
			}
			// Repeating the newest entry is ignored; a genuinely new address clears forward
			// history as in a normal browser.
			if (_backHistory.Count != 0 && _backHistory[0] == uri)
				return;
			_backHistory.Insert(0, uri);
			_forwardHistory.Clear();
		}
		public void ClearHistory()
		{
			_backHistory.Clear();
			_forwardHistory.Clear();
		}
		public void Copy()
		{
			addressTextBox.Copy();
		}
		public void Cut()
		{
			addressTextBox.Cut();
		}
		public void Delete()
		{
			if (!CanDelete)
				return;
			if (addressTextBox.SelectionLength == 0)
				addressTextBox.SelectionLength = 1;
			addressTextBox.SelectedText = String.Empty;
		}
		public void DeselectAll()
		{
			addressTextBox.DeselectAll();
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if(_messageFilterAdded)
				{
					Application.RemoveMessageFilter(this);
					_messageFilterAdded = false;
				}

				if (components != null)
				{
					components.Dispose();
				}

				DisposeDropDownForm();
				// Dropping subscribers keeps handlers from being called after disposal.
				UriChanged = null;
			}
			base.Dispose(disposing);
		}
		public void Localize()
		{
			if (_uri == null)
				return;
			// Only the prefix label is recomputed from the current address, for example after the
			// project's labels change.
			var uri = new ElectronicAddressUri(Project, UriUtility.ToString(_uri));
			Prefix = uri.GetLabel();
			Invalidate();
		}
		public void MoveBackInHistory()
		{
			if (_backHistory.Count == 0)
				return;
			// If the newest entry is the current page, the step goes to the one before it. For
			// example, back [B, A] with current B gives current A, back [A] and forward [B]; then
			// `CanMoveBackInHistory` is false.
			if (_backHistory[0] == _uri && _backHistory.Count > 1)
			{
				_forwardHistory.Insert(0, _uri);
				_uri = _backHistory[1];
				_backHistory.RemoveAt(0);
			}
			else
			{
				_forwardHistory.Insert(0, _uri);
				_uri = _backHistory[0];
				_backHistory.RemoveAt(0);
			}
			_lastBackHistoryUri = _uri;
			UpdateUri();
			OnUriChanged();
		}
		public void MoveForwardInHistory()
		{
			if (_forwardHistory.Count == 0)
				return;
			_uri = _forwardHistory[0];
			// The forward target is pushed back onto the back list so the step can be undone.
			_backHistory.Insert(0, _uri);
			_forwardHistory.RemoveAt(0);
			UpdateUri();
			OnUriChanged();
		}

		public void SelectAll()
		{
			addressTextBox.SelectAll();
		}
		public void Paste()
		{
			addressTextBox.Paste();
		}
		public void Undo()
		{
			addressTextBox.Undo();
		}

		#endregion

		#region Internal Methods

		private Size CalculateDropDownSize()
		{
			// Shows up to 10 rows; an empty list still gets one row's height. With an item height
			// of 18 and 4 items: 18*4+2 = 74.
			int height = ListBox.Items.Count == 0 ? ListBox.ItemHeight : ListBox.ItemHeight * Math.Min(ListBox.Items.Count, 10) + 2;
			// The width follows the control, minus its left inset, but never drops below 300.
			return new Size(Math.Max(Width - ScalePositionValue(10), 300), height);
		}
		private Point CalculateDropDownLocation(Size size)
		{
			Point loc = this.Parent.PointToScreen(Location);
			int x = loc.X + ScalePositionValue(10);
			int y = loc.Y + Height;
			Rectangle screenRect = Screen.GetWorkingArea(this);
			// If the list would run off the bottom of the working area, it opens above the
			// control; if it would run off the right edge, it shifts left.
			if (y + size.Height > screenRect.Bottom)
				y = loc.Y - size.Height - 1;
			if (x + size.Width > screenRect.Right)
				x = screenRect.Right - size.Width - 10;
			return new Point(x, y);
		}
		private void CloseUp()
		{
			if (!_droppedDown)
				return;
			var formBase = TopLevelControl as FormBase;
			// Releases the top-level form's focus hold that `DropDown` set.
			if (formBase != null)
				formBase.KeepFocus = false;
			if (_dropDownForm != null)
				_dropDownForm.Hide();
			_droppedDown = false;
			if (_messageFilterAdded)
			{
				Application.RemoveMessageFilter(this);
				_messageFilterAdded = false;
			}
		}
		private void DisposeDropDownForm()
		{
			if (_dropDownForm == null)
				return;
			// Unhooks the list box handlers before closing, and clears the init flag so a new form
			// would be hooked again.
			ObserveDropDownForm(false);
			if (ParentForm != null)
				ParentForm.RemoveOwnedForm(_dropDownForm);
			_dropDownForm.Close();
			_dropDownForm = null;
			_dropDownFormInitialized = false;
		}
		private void DrawDropDownButton(ComboBoxState buttonState = ComboBoxState.Normal)
		{
			using (var graphics = CreateGraphics())
			{
				DrawDropDownButton(graphics, buttonState);
			}
		}
		private void DrawDropDownButton(Graphics g, ComboBoxState buttonState = ComboBoxState.Normal)
		{
			// Nothing is drawn until `OnInvalidated` has computed the button area.
			if (_dropDownButtonRect == Rectangle.Empty)
				return;
			switch(buttonState)
			{
				case ComboBoxState.Hot:
					g.FillRectangle(KnownBrushes.MenuIconBackground, _dropDownButtonRect);
					break;
				case ComboBoxState.Pressed:
					g.FillRectangle(KnownBrushes.MenuIconPressed, _dropDownButtonRect);
					break;
				default:
					g.FillRectangle(Brushes.White, _dropDownButtonRect);
					break;
			}
			// Draws a downward triangle 7 pixels wide and 4 tall; only the starting offset is
			// scaled.
			var p1 = new Point(_dropDownButtonRect.Left + ScalePositionValue(7), _dropDownButtonRect.Top + ScalePositionValue(8, true));
			var p2 = new Point(p1.X + 7, p1.Y);
			var p3 = new Point(p1.X + 3, p1.Y + 4);
			var triangleVertices = new Point[3] { p1, p2, p3 };
			g.FillPolygon(Brushes.Black, triangleVertices);

		}
		private void DropDown()
		{
			if (_droppedDown)
				return;
			InitializeDropDownForm();
			// The list is rebuilt on every opening from back history, newest first, with
			// duplicates skipped by value.
			ListBox.Items.Clear();
			foreach (var uri in _backHistory)
			{
				bool found = false;
				foreach (Uri lbUri in ListBox.Items)
				{
					if (uri == lbUri)
					{
						found = true;
						break;
					}
				}
				if (!found)
					ListBox.Items.Add(uri);
			}

			var formBase = TopLevelControl as FormBase;
			if (formBase != null)
				formBase.KeepFocus = true;
			// Shown hidden with the parent form as owner, then sized and placed, so it does not
			// appear at a stale position. Padding is added to the list height; with the designer's
			// padding of 5, 74 becomes 84.
			_dropDownForm.Visible = false;
			_dropDownForm.Show(ParentForm);
			var size = CalculateDropDownSize();
			size = new Size(size.Width, size.Height + _dropDownForm.Padding.Top + _dropDownForm.Padding.Bottom);
			var location = CalculateDropDownLocation(size);
			_dropDownForm.Location = location;
			_dropDownForm.Size = size;
			_dropDownForm.Visible = true;
			_droppedDown = true;

			if (!_messageFilterAdded)
			{
				// From here until `CloseUp`, every mouse press in the application passes through
				// `PreFilterMessage`.
				Application.AddMessageFilter(this);
				_messageFilterAdded = true;
			}
		}
		private void EvaluateAddressText()
		{
			if (String.IsNullOrEmpty(addressTextBox.Text))
			{
				// Empty input clears the address; the text box is already empty, so only the
				// prefix needs resetting.
				_uri = null;
				Prefix = String.Empty;
				return;
			}
			string address = StringUtility.Clean(addressTextBox.Text, IllegalCharacters.LineBreaks | IllegalCharacters.Tabs);
			_uri = UriUtility.CreateUri(address);
			// Text that `UriUtility.CreateUri` cannot turn into an address becomes a Google search
			// URL with the URL-encoded text as the query.
			if (_uri == null)
				_uri = new Uri("http://www.google.com/search?q=" + HttpUtility.UrlEncode(address));
			UpdateUri();
		}
		private void EvaluateMessageFilterMouseDown()
		{
			var point = Cursor.Position;
			var bounds = _dropDownForm.Bounds;
			// A press inside the drop-down, or inside this control (where `OnMouseDown` toggles
			// it), leaves the list open; any other press closes it.
			if (bounds.Contains(point))
				return;
			if (!Bounds.Contains(Parent.PointToClient(MousePosition)))
				CloseUp();
		}
		private void InitializeDropDownForm()
		{
			if (_dropDownForm == null)
			{
				_dropDownForm = new BrowserAddressEditorDropDownForm();
				_dropDownForm.Project = Project;
				_dropDownForm.DropDownHost = this;
			}
			// Handlers are attached only once a `ParentForm` exists; until then the flag stays
			// false and the next `DropDown` tries again.
			if (!_dropDownFormInitialized && ParentForm != null)
			{
				ObserveDropDownForm(true);
				_dropDownFormInitialized = true;
			}

		}
		private void ObserveDropDownForm(bool start)
		{
			if (start)
			{
				ListBox.Click += new System.EventHandler(listBox_Click);
				ListBox.DoubleClick += new System.EventHandler(listBox_DoubleClick);
				ListBox.KeyDown += new System.Windows.Forms.KeyEventHandler(listBox_KeyDown);
			}
			else
			{
				ListBox.Click -= new System.EventHandler(listBox_Click);
				ListBox.DoubleClick -= new System.EventHandler(listBox_DoubleClick);
				ListBox.KeyDown -= new System.Windows.Forms.KeyEventHandler(listBox_KeyDown);
			}
		}
		private int ScalePositionValue(int value, bool vertical = false)
		{
			var formBase = TopLevelControl as FormBase;
			if (vertical)
				return formBase == null ? value : formBase.ScalePositionValueY(value);
			return formBase == null ? value : formBase.ScalePositionValueX(value);
		}
		private void UpdateUri()
		{
			if (_uri == null)
			{
				FavIcon = null;
				Prefix = String.Empty;
				addressTextBox.Text = String.Empty;
				return;
			}
			// A file address pointing into the preview cache is shown as its source.
			if (_uri.IsAbsoluteUri && _uri.IsFile)
				_uri = PreviewFileCache.TranslateToSource(_uri);
			var uri = new ElectronicAddressUri(Project, UriUtility.ToString(_uri));
			// Host-system locations show only the host form, relative or missing files show only
			// the file name, and anything else shows the full absolute URI.
			switch (uri.AddressInfo)
			{
				case ElectronicAddressInfo.FoundHostingSystemLocation:
				case ElectronicAddressInfo.NotFoundHostingSystemLocation:
					addressTextBox.Text = UriUtility.ToString(uri.AbsoluteUri, UriFormatStyle.Host);
					break;
				case ElectronicAddressInfo.RelativePath:
				case ElectronicAddressInfo.FileNotFound:
					addressTextBox.Text = Path.GetFileName(uri.AbsoluteUri.LocalPath);
					break;
				default:
					addressTextBox.Text = uri.AbsoluteUri.AbsoluteUri;
					break;
			}
			FavIcon = UriUtility.GetIcon(uri.AbsoluteUri);
			Prefix = uri.GetLabel();
		}

		#endregion

		#region Events

		public event EventHandler UriChanged;

		private void OnUriChanged()
		{
			if (UriChanged != null)
				UriChanged(this, EventArgs.Empty);
		}

		#endregion

		#region Event-Handlers

		private void addressTextBox_Enter(object sender, EventArgs e)
		{
			_entered = true;
		}
		private void addressTextBox_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
			{
				e.Handled = true;
				EvaluateAddressText();
				OnUriChanged();
			}
		}
		private void addressTextBox_KeyPress(object sender, KeyPressEventArgs e)
		{
			// The carriage return is swallowed so the text box, which accepts Return, does not
			// insert it; `KeyDown` has already acted on the key.
			if (e.KeyChar == '\r')
				e.Handled = true;
		}
		private void addressTextBox_MouseDown(object sender, MouseEventArgs e)
		{
			// Only the first press after focus entry selects everything; later presses place the
			// caret normally.
			if (_entered)
			{
				addressTextBox.SelectAll();
				_entered = false;
			}
		}
		private void listBox_Click(object sender, EventArgs e)
		{
			var uri = (Uri)ListBox.SelectedItem;
			// Picking the current address just closes the list without raising `UriChanged`.
			if (uri == _uri)
			{
				CloseUp();
				return;
			}
			_uri = uri;
			UpdateUri();
			CloseUp();
			OnUriChanged();
		}
		private void listBox_DoubleClick(object sender, EventArgs e)
		{
			var uri = (Uri)ListBox.SelectedItem;
			if (uri == _uri)
			{
				CloseUp();
				return;
			}
			_uri = uri;
			UpdateUri();
			CloseUp();
			OnUriChanged();
		}
		private void listBox_KeyDown(object sender, KeyEventArgs e)
		{
			// Acts only on Return with an item selected.
			if (e.KeyCode != Keys.Return || ListBox.SelectedIndex == -1)
				return;
			var uri = (Uri)ListBox.SelectedItem;
			if (uri == _uri)
			{
				CloseUp();
				return;
			}
			_uri = uri;
			UpdateUri();
			CloseUp();
			OnUriChanged();
		}

		#endregion

		#region IMessageFilter, IDropDownHost Implementations

		bool IMessageFilter.PreFilterMessage(ref Message m)
		{
			switch (m.Msg)
			{
				case (int)WindowMessages.WM_LBUTTONDOWN:
				case (int)WindowMessages.WM_MBUTTONDOWN:
				case (int)WindowMessages.WM_NCLBUTTONDOWN:
				case (int)WindowMessages.WM_NCMBUTTONDOWN:
				case (int)WindowMessages.WM_NCRBUTTONDOWN:
				case (int)WindowMessages.WM_RBUTTONDOWN:
					EvaluateMessageFilterMouseDown();
					break;

			}
			// Returning false lets every message continue to its target; the filter only watches
			// mouse presses.
			return false;
		}

		#endregion
	}
}
