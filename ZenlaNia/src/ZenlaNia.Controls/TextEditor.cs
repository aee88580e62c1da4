using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ZenlaNia.Resources;

namespace ZenlaNia.Controls
{
	public enum BorderStyle
	{
		None,
		Flat,
		Fixed3D
	}

	/// <summary>Whether and how a <see cref="TextEditor"/> offers a list.</summary>
	public enum DropDownStyle
	{
		/// <summary>No list: a text box.</summary>
		None,
		/// <summary>A list; the text may also be typed.</summary>
		DropDown,
		/// <summary>Only the entries of the list can be chosen.</summary>
		DropDownList,
		/// <summary>A list; typed text is completed to the first entry it begins.</summary>
		AutoCompleteDropDown,
		/// <summary>A form of the caller's opens below the editor (see <see cref="TextEditor.InitializeDropDownCustomForm"/>).</summary>
		DropDownForm
	}

	/// <summary>What the user can select in a <see cref="TextEditor"/>.</summary>
	public enum SelectionMode
	{
		/// <summary>Text, as in any text box.</summary>
		Text,
		/// <summary>The editor acts as one control: a click selects nothing inside it.</summary>
		Control,
		/// <summary>Exactly one entry of the list.</summary>
		One,
		/// <summary>One entry of the list, or none (empty text).</summary>
		OneOrZero,
		/// <summary>One entry of the list; typed text that names none is taken back.</summary>
		Single,
		/// <summary>Only by choosing in the list.</summary>
		DropDownList
	}

	public enum TextEditorEnterBehavior
	{
		/// <summary>Enter is typed (a new line where the editor is multi-line).</summary>
		Default,
		/// <summary>Enter clicks the form's accept button.</summary>
		PerformKeyClick
	}

	public class DropDownCustomFormInitializingEventArgs : EventArgs
	{
		/// <summary>The form to show; the handler creates it.</summary>
		public DropDownForm DropDownCustomForm { get; set; }
	}

	public class DropDownCustomFormClosingEventArgs : EventArgs
	{
		public DropDownCustomFormClosingEventArgs(DropDownForm dropDownCustomForm) => DropDownCustomForm = dropDownCustomForm;

		/// <summary>The form that closes; its DialogResult tells whether a choice was made.</summary>
		public DropDownForm DropDownCustomForm { get; }
	}

	public delegate void DropDownCustomFormInitializingEventHandler(object sender, DropDownCustomFormInitializingEventArgs e);
	public delegate void DropDownCustomFormClosingEventHandler(object sender, DropDownCustomFormClosingEventArgs e);

	/// <summary>
	/// The product's text editor: a rich text box that can also offer a list of entries (<see cref="ListItems"/>,
	/// <see cref="SelectedItem"/>) or a form of the caller's below it, and that reports the user's own changes
	/// (<see cref="UserInputChanged"/>) apart from changes made by code.
	/// </summary>
	public class TextEditor : RichTextBox, ITextEditor, IDropDownHost
	{
		const int EM_SETPASSWORDCHAR = 0x00CC;

		DropDownStyle _dropDownStyle;
		IList _listItems;
		int _selectedIndex = -1;
		object _selectedValue;
		int _programmaticChange;
		bool _userInput;
		System.Windows.Forms.Button _dropDownButton;
		DropDownForm _dropDownCustomForm;
		ToolStripDropDown _listDropDown;
		Control _label;
		char _passwordChar;
		bool _passwordCharSet;
		bool _ambientBackColor;
		bool _autoHeight;
		ContextMenuStrip _contextMenu;

		public TextEditor()
		{
			DetectUrls = false;
			Multiline = false;
			Height = PreferredHeight;
			BuildContextMenu();
		}

		#region Clipboard and editing permissions

		public bool AllowContextMenu { get; set; } = true;
		public bool AllowCut { get; set; } = true;
		public bool AllowPaste { get; set; } = true;
		public bool AllowUndo { get; set; } = true;
		public bool AllowZoom { get; set; } = true;

		public bool CanCopy => SelectionLength > 0;

		void BuildContextMenu()
		{
			_contextMenu = new ContextMenuStrip();
			var undo = new ToolStripMenuItem("Undo", null, (s, e) => Undo());
			var cut = new ToolStripMenuItem("Cut", null, (s, e) => Cut());
			var copy = new ToolStripMenuItem("Copy", null, (s, e) => Copy());
			var paste = new ToolStripMenuItem("Paste", null, (s, e) => Paste());
			var selectAll = new ToolStripMenuItem("Select all", null, (s, e) => SelectAll());
			_contextMenu.Items.AddRange(new ToolStripItem[] { undo, new ToolStripSeparator(), cut, copy, paste, new ToolStripSeparator(), selectAll });
			_contextMenu.Opening += (s, e) =>
			{
				if (!AllowContextMenu) { e.Cancel = true; return; }
				undo.Enabled = AllowUndo && !ReadOnly && CanUndo;
				cut.Enabled = AllowCut && !ReadOnly && SelectionLength > 0;
				copy.Enabled = SelectionLength > 0 && _passwordChar == '\0';
				paste.Enabled = AllowPaste && !ReadOnly && Clipboard.ContainsText();
			};
			ContextMenuStrip = _contextMenu;
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			switch (keyData)
			{
				case Keys.Control | Keys.X:
				case Keys.Shift | Keys.Delete:
					if (!AllowCut) return true;
					break;
				case Keys.Control | Keys.V:
				case Keys.Shift | Keys.Insert:
					if (!AllowPaste) return true;
					// Plain text only: pasted formatting would not belong to the field.
					if (!ReadOnly && Clipboard.ContainsText())
					{
						SelectedText = Clipboard.GetText();
						return true;
					}
					break;
				case Keys.Control | Keys.Z:
					if (!AllowUndo) return true;
					break;
				case Keys.Enter:
					if (EnterBehavior == TextEditorEnterBehavior.PerformKeyClick && FindForm()?.AcceptButton is IButtonControl accept)
					{
						accept.PerformClick();
						return true;
					}
					break;
				case Keys.Alt | Keys.Down:
				case Keys.F4:
					if (_dropDownStyle != DropDownStyle.None)
					{
						OpenDropDown();
						return true;
					}
					break;
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			// The rich text box zooms with Ctrl+wheel; without AllowZoom the zoom is taken back.
			if (!AllowZoom && ZoomFactor != 1f) ZoomFactor = 1f;
		}

		#endregion

		#region Looks

		/// <summary>The border: none, a flat line, or sunken.</summary>
		public new BorderStyle BorderStyle
		{
			get => base.BorderStyle == System.Windows.Forms.BorderStyle.None ? BorderStyle.None : base.BorderStyle == System.Windows.Forms.BorderStyle.FixedSingle ? BorderStyle.Flat : BorderStyle.Fixed3D;
			set => base.BorderStyle = value == BorderStyle.None ? System.Windows.Forms.BorderStyle.None : value == BorderStyle.Flat ? System.Windows.Forms.BorderStyle.FixedSingle : System.Windows.Forms.BorderStyle.Fixed3D;
		}

		/// <summary>The background follows that of the parent control.</summary>
		public bool AmbientBackColor
		{
			get => _ambientBackColor;
			set
			{
				_ambientBackColor = value;
				if (value && Parent != null) BackColor = Parent.BackColor;
			}
		}

		protected override void OnParentChanged(EventArgs e)
		{
			base.OnParentChanged(e);
			if (_ambientBackColor && Parent != null) BackColor = Parent.BackColor;
		}

		protected override void OnParentBackColorChanged(EventArgs e)
		{
			base.OnParentBackColorChanged(e);
			if (_ambientBackColor && Parent != null) BackColor = Parent.BackColor;
		}

		/// <summary>The height follows the text (multi-line editors grow and shrink with their lines).</summary>
		public bool AutoHeight
		{
			get => _autoHeight;
			set
			{
				_autoHeight = value;
				if (value) FitHeight(GetPreferredSize(new Size(Width, 0)).Height);
			}
		}

		protected override void OnContentsResized(ContentsResizedEventArgs e)
		{
			base.OnContentsResized(e);
			if (_autoHeight) FitHeight(e.NewRectangle.Height + (Height - ClientSize.Height) + 2);
		}

		void FitHeight(int height)
		{
			if (height > 0 && height != Height) Height = height;
		}

		/// <summary>The character shown in place of each typed character (0: the text is shown).</summary>
		public char PasswordChar
		{
			get => _passwordChar;
			set
			{
				_passwordChar = value;
				ApplyPasswordChar();
			}
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			ApplyPasswordChar();
		}

		void ApplyPasswordChar()
		{
			if (!IsHandleCreated || (_passwordChar == '\0' && !_passwordCharSet)) return;
			_passwordCharSet = true;
			try
			{
				SendMessage(Handle, EM_SETPASSWORDCHAR, (IntPtr)_passwordChar, IntPtr.Zero);
				Invalidate();
			}
			catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
			{
				// Not Windows: the rich text box of this platform can't mask its text.
			}
		}

		[DllImport("user32.dll")]
		static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

		/// <summary>The label of the editor: a click on it puts the focus into the editor, and it is enabled and shown with it.</summary>
		public Control Label
		{
			get => _label;
			set
			{
				if (_label != null) _label.Click -= Label_Click;
				_label = value;
				if (_label != null) _label.Click += Label_Click;
			}
		}

		void Label_Click(object sender, EventArgs e)
		{
			if (Enabled && Visible) Focus();
		}

		protected override void OnEnabledChanged(EventArgs e)
		{
			base.OnEnabledChanged(e);
			if (_label != null) _label.Enabled = Enabled;
			if (_dropDownButton != null) _dropDownButton.Enabled = Enabled;
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			if (_label != null) _label.Visible = Visible;
		}

		#endregion

		#region Links

		/// <summary>Web addresses in the text are shown as links and open in the browser.</summary>
		public bool DetectLinks
		{
			get => DetectUrls;
			set => DetectUrls = value;
		}

		/// <summary>Links whose address lies behind another text (RTF hyperlink fields) open in the browser when clicked.</summary>
		public bool DetectHiddenLinks { get; set; }

		/// <summary>Whether resting the mouse on a web address in the text shows the address as a tooltip.</summary>
		public bool ShowLinkTooltips { get; set; } = true;

		ToolTip _linkToolTip;
		string _linkToolTipText;

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			var link = ShowLinkTooltips && (DetectLinks || DetectHiddenLinks) ? GetLinkAt(e.Location) : null;
			if (link == _linkToolTipText) return;
			_linkToolTipText = link;
			(_linkToolTip ??= new ToolTip()).SetToolTip(this, link);
		}

		/// <summary>The web address (the word between white space) under the point; null if there is none.</summary>
		string GetLinkAt(Point point)
		{
			var text = Text;
			int index = GetCharIndexFromPosition(point);
			if (index < 0 || index >= text.Length || char.IsWhiteSpace(text[index])) return null;
			int start = index, end = index;
			while (start > 0 && !char.IsWhiteSpace(text[start - 1])) start--;
			while (end < text.Length && !char.IsWhiteSpace(text[end])) end++;
			var word = text.Substring(start, end - start);
			return Uri.IsWellFormedUriString(word, UriKind.Absolute) ? word : null;
		}

		static readonly ZenlaNia.RegularExpressions.TaggedLinksRegex TaggedLinks = new ZenlaNia.RegularExpressions.TaggedLinksRegex();
		List<Tuple<int, Match>> _taggedLinks;

		/// <summary>
		/// With <see cref="DetectHiddenLinks"/>, the links that a text names as <c>&lt;a href|fref="..."&gt;text&lt;/a&gt;</c> show
		/// their text only, as links: a click on one opens its address (href) or performs its command on the form (fref).
		/// </summary>
		string TakeTaggedLinks(string text)
		{
			_taggedLinks = null;
			if (!DetectHiddenLinks || string.IsNullOrEmpty(text)) return text;
			var shown = new System.Text.StringBuilder();
			var last = 0;
			foreach (Match match in TaggedLinks.Matches(text))
			{
				shown.Append(text, last, match.Index - last);
				(_taggedLinks ??= new List<Tuple<int, Match>>()).Add(Tuple.Create(shown.Length, match));
				shown.Append(match.Groups["Text"].Value);
				last = match.Index + match.Length;
			}
			return shown.Append(text, last, text.Length - last).ToString();
		}

		void ShowTaggedLinks()
		{
			if (_taggedLinks == null) return;
			foreach (var link in _taggedLinks)
			{
				Select(link.Item1, link.Item2.Groups["Text"].Length);
				SelectionColor = SystemColors.HotTrack;
				SelectionFont = new Font(Font, FontStyle.Underline);
			}
			Select(0, 0);
		}

		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);
			var index = _taggedLinks == null ? -1 : GetCharIndexFromPosition(e.Location);
			var link = _taggedLinks?.FirstOrDefault(item => index >= item.Item1 && index < item.Item1 + item.Item2.Groups["Text"].Length)?.Item2;
			if (link == null) return;
			if (link.Groups["LinkType"].Value.Equals("fref", StringComparison.OrdinalIgnoreCase))
				(FindForm() as FormBase)?.PerformToolCommand(link.Groups["Link"].Value, null, null);
			else
				OpenAddress(link.Groups["Link"].Value);
		}

		protected override void OnLinkClicked(LinkClickedEventArgs e)
		{
			base.OnLinkClicked(e);
			if (!DetectLinks && !DetectHiddenLinks) return;
			// A hidden link reports "text#address"; the address is what opens.
			var target = e.LinkText;
			var hash = target?.LastIndexOf('#') ?? -1;
			if (hash > 0 && Uri.IsWellFormedUriString(target.Substring(hash + 1), UriKind.Absolute)) target = target.Substring(hash + 1);
			OpenAddress(target);
		}

		static void OpenAddress(string target)
		{
			if (!string.IsNullOrEmpty(target) && Uri.IsWellFormedUriString(target, UriKind.Absolute))
			{
				try { Process.Start(target); }
				catch (Exception ex) when (ex is Win32Exception || ex is InvalidOperationException || ex is System.IO.FileNotFoundException) { }
			}
		}

		#endregion

		#region Text

		public TextEditorEnterBehavior EnterBehavior { get; set; }

		/// <summary>Raised when the user (not the code) has changed the text.</summary>
		public event EventHandler UserInputChanged;

		public override string Text
		{
			get => base.Text;
			set
			{
				_programmaticChange++;
				try
				{
					base.Text = TakeTaggedLinks(value);
					ShowTaggedLinks();
				}
				finally { _programmaticChange--; }
			}
		}

		public new string Rtf
		{
			get => base.Rtf;
			set
			{
				_programmaticChange++;
				try { base.Rtf = value; }
				finally { _programmaticChange--; }
			}
		}

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			if (_programmaticChange == 0 && Focused)
			{
				_userInput = true;
				UserInputChanged?.Invoke(this, EventArgs.Empty);
				if (_dropDownStyle == DropDownStyle.AutoCompleteDropDown) AutoComplete();
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (SelectionMode == SelectionMode.Control && SelectionLength > 0) Select(0, 0);
		}

		/// <summary>Shows a document as the editor's text, written as RTF with the given options (null: RTF defaults).</summary>
		public void SetDocumentTextDirect(Aspose.Words.Document document, Aspose.Words.Saving.SaveOptions saveOptions)
		{
			using (var stream = new System.IO.MemoryStream())
			{
				document.Save(stream, saveOptions ?? new Aspose.Words.Saving.RtfSaveOptions());
				Rtf = System.Text.Encoding.ASCII.GetString(stream.ToArray());
			}
		}

		public void InvokeSetText(string text)
		{
			if (InvokeRequired) Invoke(new Action(() => Text = text));
			else Text = text;
		}

		public string InvokeGetText()
		{
			return InvokeRequired ? (string)Invoke(new Func<string>(() => Text)) : Text;
		}

		public void InvokeClear()
		{
			if (InvokeRequired) Invoke(new Action(Clear));
			else Clear();
		}

		#endregion

		#region List

		/// <summary>How the list is offered; a list style shows a button at the right of the editor.</summary>
		public DropDownStyle DropDownStyle
		{
			get => _dropDownStyle;
			set
			{
				_dropDownStyle = value;
				UpdateDropDownButton();
			}
		}

		public SelectionMode SelectionMode { get; set; }

		/// <summary>The list is as wide as its longest entry (at least as wide as the editor); otherwise as wide as the editor.</summary>
		public bool DropDownAutoWidth { get; set; } = true;

		/// <summary>Raised when an entry has been chosen in the list or the typed text has been completed to one.</summary>
		public event EventHandler AutoCompleted;

		/// <summary>Raised before the form of <see cref="DropDownStyle.DropDownForm"/> opens: the handler creates it.</summary>
		public event DropDownCustomFormInitializingEventHandler InitializeDropDownCustomForm;

		/// <summary>Raised when that form has closed.</summary>
		public event DropDownCustomFormClosingEventHandler CloseDropDownCustomForm;

		/// <summary>The entries: <see cref="ComboBoxHelper"/>s (value and text) or plain values (enum values show their resource name).</summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IList ListItems
		{
			get => _listItems;
			set
			{
				_listItems = value;
				_selectedIndex = -1;
			}
		}

		/// <summary>Fills the list with the values of an enum (optionally sorted by their shown names), without the excluded ones.</summary>
		public void SetListItemsFromEnum(Type enumType, bool sortByName = false, params Enum[] excluded)
		{
			var items = new ComboBoxHelperCollection();
			foreach (Enum value in Enum.GetValues(enumType))
			{
				if (excluded != null && excluded.Contains(value)) continue;
				items.Add(value, ResourceHelper.GetEnumName(value));
			}
			if (sortByName) items.Sort();
			ListItems = items;
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int SelectedIndex
		{
			get => _selectedIndex;
			set
			{
				if (_listItems == null || value < 0 || value >= _listItems.Count)
				{
					_selectedIndex = -1;
					_selectedValue = null;
					return;
				}
				_selectedIndex = value;
				_selectedValue = ValueOf(_listItems[value]);
				Text = TextOf(_listItems[value]);
			}
		}

		/// <summary>The value of the chosen entry. Setting a value that the list holds chooses it; any other value is kept as it is (the text stays).</summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SelectedItem
		{
			get => _selectedValue;
			set
			{
				var index = IndexOfValue(value);
				if (index >= 0) SelectedIndex = index;
				else
				{
					_selectedIndex = -1;
					_selectedValue = value;
				}
			}
		}

		static object ValueOf(object item) => item is ComboBoxHelper helper ? helper.Value : item;

		static string TextOf(object item)
		{
			switch (item)
			{
				case ComboBoxHelper helper: return helper.Text;
				case Enum value: return ResourceHelper.GetEnumName(value);
				default: return item?.ToString() ?? string.Empty;
			}
		}

		int IndexOfValue(object value)
		{
			if (_listItems == null) return -1;
			for (int i = 0; i < _listItems.Count; i++)
				if (Equals(ValueOf(_listItems[i]), value)) return i;
			return -1;
		}

		int IndexOfText(string text, bool prefix)
		{
			if (_listItems == null || string.IsNullOrEmpty(text)) return -1;
			for (int i = 0; i < _listItems.Count; i++)
			{
				var itemText = TextOf(_listItems[i]);
				if (prefix ? itemText.StartsWith(text, StringComparison.CurrentCultureIgnoreCase) : itemText.Equals(text, StringComparison.CurrentCultureIgnoreCase))
					return i;
			}
			return -1;
		}

		void AutoComplete()
		{
			var typed = Text;
			var index = IndexOfText(typed, true);
			if (index < 0) return;
			var itemText = TextOf(_listItems[index]);
			if (itemText.Length == typed.Length) return;
			_programmaticChange++;
			try
			{
				base.Text = itemText;
				Select(typed.Length, itemText.Length - typed.Length);
			}
			finally { _programmaticChange--; }
		}

		bool ReadOnlyForTyping => _dropDownStyle == DropDownStyle.DropDownList || SelectionMode == SelectionMode.DropDownList;

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			// In a choose-only list, typing opens the list instead of changing the text.
			if (ReadOnlyForTyping && _dropDownStyle != DropDownStyle.None && !char.IsControl(e.KeyChar))
			{
				e.Handled = true;
				OpenDropDown();
				return;
			}
			base.OnKeyPress(e);
		}

		/// <summary>Validates the editor's text now (as leaving it would): raises Validating and, unless cancelled, Validated.</summary>
		public bool Validate()
		{
			var e = new CancelEventArgs();
			OnValidating(e);
			if (e.Cancel) return false;
			OnValidated(EventArgs.Empty);
			return true;
		}

		protected override void OnValidating(CancelEventArgs e)
		{
			base.OnValidating(e);
			if (!_userInput || _listItems == null || _dropDownStyle == DropDownStyle.None || _dropDownStyle == DropDownStyle.DropDownForm) return;
			_userInput = false;

			// Typed text takes the entry it names; where it names none, a one-entry editor goes back to its entry.
			var index = IndexOfText(Text, false);
			if (index >= 0)
			{
				SelectedIndex = index;
				AutoCompleted?.Invoke(this, EventArgs.Empty);
			}
			else if (SelectionMode == SelectionMode.OneOrZero && TextLength == 0)
			{
				SelectedIndex = -1;
				AutoCompleted?.Invoke(this, EventArgs.Empty);
			}
			else if (SelectionMode != SelectionMode.Text && SelectionMode != SelectionMode.Control)
			{
				var selected = _selectedIndex;
				Text = selected >= 0 ? TextOf(_listItems[selected]) : string.Empty;
			}
		}

		void UpdateDropDownButton()
		{
			if (_dropDownStyle == DropDownStyle.None)
			{
				if (_dropDownButton != null)
				{
					Controls.Remove(_dropDownButton);
					_dropDownButton.Dispose();
					_dropDownButton = null;
				}
				return;
			}
			if (_dropDownButton != null) return;
			_dropDownButton = new System.Windows.Forms.Button
			{
				Dock = DockStyle.Right,
				Width = 17.ScaleX(),
				Text = "\u25BE",
				FlatStyle = FlatStyle.Flat,
				TabStop = false,
				Cursor = Cursors.Default
			};
			_dropDownButton.FlatAppearance.BorderSize = 0;
			_dropDownButton.Click += (s, e) => OpenDropDown();
			// Mono draws no "\u25BE" text on so small a flat button: the arrow is painted as a combo box's.
			_dropDownButton.Paint += (s, e) => ControlPaint.DrawComboButton(e.Graphics, ((Control)s).ClientRectangle, ((Control)s).Enabled ? ButtonState.Flat : ButtonState.Inactive);
			Controls.Add(_dropDownButton);
		}

		/// <summary>Opens the list, or the caller's form for <see cref="DropDownStyle.DropDownForm"/>.</summary>
		void OpenDropDown()
		{
			if (!Enabled) return;
			if (_dropDownStyle == DropDownStyle.DropDownForm)
			{
				OpenDropDownCustomForm();
				return;
			}
			if (_listItems == null || _listItems.Count == 0) return;

			_listDropDown?.Close();
			var listBox = new ListBox { BorderStyle = System.Windows.Forms.BorderStyle.None, IntegralHeight = false, Font = Font };
			foreach (var item in _listItems) listBox.Items.Add(TextOf(item));
			listBox.SelectedIndex = _selectedIndex;
			int width = Width;
			if (DropDownAutoWidth)
				foreach (string text in listBox.Items)
					width = Math.Max(width, TextRenderer.MeasureText(text, Font).Width + SystemInformation.VerticalScrollBarWidth + 8);
			listBox.Size = new Size(width, Math.Min(_listItems.Count, 12) * listBox.ItemHeight + 4);

			var host = new ToolStripControlHost(listBox) { Margin = Padding.Empty, Padding = Padding.Empty, AutoSize = false, Size = listBox.Size };
			_listDropDown = new ToolStripDropDown { Padding = Padding.Empty };
			_listDropDown.Items.Add(host);
			void Choose()
			{
				var index = listBox.SelectedIndex;
				_listDropDown.Close();
				if (index < 0) return;
				SelectedIndex = index;
				_userInput = false;
				UserInputChanged?.Invoke(this, EventArgs.Empty);
				AutoCompleted?.Invoke(this, EventArgs.Empty);
			}
			listBox.MouseClick += (s, e) => Choose();
			listBox.KeyDown += (s, e) => { if (e.KeyCode == Keys.Enter) { e.Handled = true; Choose(); } };
			_listDropDown.Closed += (s, e) => Focus();
			_listDropDown.Show(this, new Point(0, Height));
			listBox.Focus();
		}

		void OpenDropDownCustomForm()
		{
			if (_dropDownCustomForm != null) return;
			var args = new DropDownCustomFormInitializingEventArgs();
			InitializeDropDownCustomForm?.Invoke(this, args);
			var form = args.DropDownCustomForm;
			if (form == null) return;

			_dropDownCustomForm = form;
			form.DropDownHost = this;
			if (FindForm() is FormBase owner) owner.KeepFocus = true;
			form.Deactivate += (s, e) => { if (form.Visible) form.Close(); };
			form.FormClosed += (s, e) =>
			{
				if (FindForm() is FormBase ownerForm) ownerForm.KeepFocus = false;
				_dropDownCustomForm = null;
				CloseDropDownCustomForm?.Invoke(this, new DropDownCustomFormClosingEventArgs(form));
				if (form.DialogResult == DialogResult.OK) AutoCompleted?.Invoke(this, EventArgs.Empty);
				BeginInvoke(new Action(form.Dispose));
				Focus();
			};
			form.ShowBelow(this);
		}

		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				Label = null;
				_listDropDown?.Dispose();
				_contextMenu?.Dispose();
				_linkToolTip?.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
