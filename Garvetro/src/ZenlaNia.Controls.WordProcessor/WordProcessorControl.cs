using System;
using System.Drawing;
using System.Windows.Forms;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Metadata;

namespace ZenlaNia.Controls.WordProcessor
{
	public delegate void WordProcessorEventHandler(object sender);

	/// <summary>
	/// The word processor that a <see cref="ZenlaNia.Garvetro.Shell.IWordProcessorParent"/> hosts: a rich text box
	/// (<see cref="Editor"/>) that is read-only unless the project may be written, and that reports the user's edits
	/// (<see cref="Modified"/>) and changes of the selection the toolbars show (<see cref="UpdateToolbar"/>).
	/// </summary>
	public class WordProcessorControl : UserControl
	{
		int _loading;
		Action _reload;

		public WordProcessorControl()
		{
			Editor = new RichTextBox { Dock = DockStyle.Fill, BorderStyle = System.Windows.Forms.BorderStyle.None, DetectUrls = false };
			Editor.TextChanged += (sender, e) => { if (_loading == 0) Modified?.Invoke(this); };
			Editor.SelectionChanged += (sender, e) => UpdateToolbar?.Invoke(this);
			Editor.MouseUp += (sender, e) => OnMouseUp(e);
			Editor.VisibleChanged += (sender, e) =>
			{
				if (!Editor.Visible || _reload == null) return;
				var reload = _reload;
				_reload = null;
				reload();
				WordProcessorUtility.ResetDefaultFont(Editor);
			};
			Controls.Add(Editor);
		}

		/// <summary>The text box that holds the text.</summary>
		public RichTextBox Editor { get; }

		/// <summary>The user changed the text (not raised for <see cref="SetRtf"/> and <see cref="SetText"/>).</summary>
		public event WordProcessorEventHandler Modified;

		/// <summary>The selection or its formatting changed: the toolbars are to show it.</summary>
		public event WordProcessorEventHandler UpdateToolbar;

		/// <summary>Loads an RTF text; only with write permission can it be edited.</summary>
		/// <param name="complexity">A complex text (pictures, tables) is shown as it is; the rich text box keeps what it can show.</param>
		/// <param name="sourceTextFormat">The format the text came in (a plain text comes as RTF made from it); a text that is no RTF is loaded as plain text.</param>
		public void SetRtf(string rtf, TextComplexity complexity, TextFormat sourceTextFormat, ProjectPermissionResolved permission)
		{
			if (!RtfUtility.IsRtf(rtf))
			{
				SetText(rtf, permission);
				return;
			}
			Load(() => Editor.Rtf = rtf, permission);
		}

		/// <summary>Loads a plain text; only with write permission can it be edited.</summary>
		public void SetText(string text, ProjectPermissionResolved permission) => Load(() => Editor.Text = text ?? string.Empty, permission);

		void Load(Action load, ProjectPermissionResolved permission)
		{
			// Mono's rich text box loses a formatted text that it holds when it is first shown: the text is loaded once it is shown.
			_reload = Editor.Visible ? null : (Action)(() => Load(load, permission));
			if (_reload != null) return;
			_loading++;
			try
			{
				Editor.ReadOnly = false;
				load();
				Editor.ReadOnly = permission != ProjectPermissionResolved.ReadWrite;
				Editor.BackColor = SystemColors.Window;
			}
			finally
			{
				_loading--;
			}
		}
	}

	public static class WordProcessorUtility
	{
		/// <summary>The font that new typing gets, whatever font the loaded text ends with.</summary>
		public static readonly Font DefaultFont = new Font("Segoe UI", 10f);

		/// <summary>Puts the caret at the text's end and gives new typing the <see cref="DefaultFont"/>.</summary>
		public static void ResetDefaultFont(RichTextBox editor)
		{
			var readOnly = editor.ReadOnly;
			editor.ReadOnly = false;
			editor.Select(editor.TextLength, 0);
			editor.SelectionFont = DefaultFont;
			editor.ReadOnly = readOnly;
		}
	}
}
