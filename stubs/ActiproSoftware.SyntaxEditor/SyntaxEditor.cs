// Stand-in for Actipro SyntaxEditor (ActiproSoftware.SyntaxEditor): the editor control, its view, caret and
// trigger event, on a plain multiline TextBox. Typing '.' activates the "MemberListTrigger" before the dot is
// inserted, as the macro editor expects.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ActiproSoftware.SyntaxEditor
{
	public delegate void TriggerEventHandler(object sender, TriggerEventArgs e);

	public class Trigger
	{
		public Trigger(string key) { Key = key; }
		public string Key { get; }
	}

	public class TriggerEventArgs : EventArgs
	{
		public TriggerEventArgs(Trigger trigger) { Trigger = trigger; }
		public Trigger Trigger { get; }
	}

	public enum OutliningMode { None, Manual, Automatic }

	public enum LineTerminator { CarriageReturnNewline, Newline, CarriageReturn }

	/// <summary>A zero-based line and character position.</summary>
	public struct EditPosition
	{
		public EditPosition(int line, int character) { Line = line; Character = character; }
		public int Line { get; }
		public int Character { get; }
	}

	public class SyntaxEditor : TextBox
	{
		Document _document;

		public SyntaxEditor()
		{
			Multiline = true;
			AcceptsTab = true;
			AcceptsReturn = true;
			WordWrap = false;
			ScrollBars = ScrollBars.Both;
			Font = new Font(FontFamily.GenericMonospace, 9f);
			SelectedView = new EditorView(this);
			Caret = new Caret(this);
			IntelliPrompt = new IntelliPrompt(this);
			Document = new Document();
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Document Document
		{
			get => _document;
			set
			{
				if (_document != null) _document.Editor = null;
				var text = value.Text;
				_document = value;
				value.Editor = this;
				base.Text = text;
			}
		}

		public bool BracketHighlightingVisible { get; set; }
		public bool LineNumberMarginVisible { get; set; }
		public EditorView SelectedView { get; }
		public Caret Caret { get; }
		public IntelliPrompt IntelliPrompt { get; }

		public event TriggerEventHandler TriggerActivated;

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			if (e.KeyChar == '.' && !ReadOnly)
				TriggerActivated?.Invoke(this, new TriggerEventArgs(new Trigger("MemberListTrigger")));
			base.OnKeyPress(e);
		}

		protected override void OnTextChanged(EventArgs e)
		{
			_document?.OnEditorTextChanged();
			base.OnTextChanged(e);
		}
	}

	public class Caret
	{
		readonly SyntaxEditor _editor;
		internal Caret(SyntaxEditor editor) { _editor = editor; }

		public int Offset
		{
			get => _editor.SelectionStart;
			set { _editor.SelectionStart = value; _editor.SelectionLength = 0; _editor.ScrollToCaret(); }
		}
	}

	public class Selection
	{
		readonly SyntaxEditor _editor;
		internal Selection(SyntaxEditor editor) { _editor = editor; }
		public int StartOffset => _editor.SelectionStart;
		public int EndOffset => _editor.SelectionStart + _editor.SelectionLength;
	}

	public class EditorView
	{
		readonly SyntaxEditor _editor;

		internal EditorView(SyntaxEditor editor)
		{
			_editor = editor;
			Selection = new Selection(editor);
		}

		public Selection Selection { get; }

		public void CopyToClipboard() => _editor.Copy();
		public void CutToClipboard() => _editor.Cut();
		public void PasteFromClipboard() => _editor.Paste();

		/// <summary>The text offset of a zero-based line and character; a position outside the document throws.</summary>
		public int PositionToOffset(EditPosition position)
		{
			var lines = _editor.Document.Text.Split('\n');
			if (position.Line < 0 || position.Line >= lines.Length || position.Character < 0 || position.Character > lines[position.Line].TrimEnd('\r').Length)
				throw new ArgumentOutOfRangeException(nameof(position));
			var offset = 0;
			for (var i = 0; i < position.Line; i++)
				offset += lines[i].Length + 1;
			return offset + position.Character;
		}
	}
}
