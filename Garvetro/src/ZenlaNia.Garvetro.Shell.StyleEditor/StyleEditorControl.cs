using System.Windows.Forms;
using ZenlaNia.Drawing;
using ZenlaNia.Garvetro.Citations;

namespace ZenlaNia.Garvetro.Shell.StyleEditor
{
	/// <summary>
	/// The citation style editor's host: the style's property panel (<see cref="StylePropertyEditorControl"/>) above a
	/// preview of the style. Only what the panel calls: the style, the colour scheme it hands to its dialogs, and the
	/// preview, which shows the style's name and notes.
	/// </summary>
	public class StyleEditorControl : UserControl
	{
		internal ColorScheme _colorScheme;

		readonly TextBox _previewTextBox = new TextBox { Name = "previewTextBox", Dock = DockStyle.Fill, Multiline = true, ReadOnly = true };

		public StyleEditorControl(CitationStyle citationStyle)
		{
			CitationStyle = citationStyle;
			PropertyEditorControl = new StylePropertyEditorControl(this) { Dock = DockStyle.Top, Height = 140 };
			Controls.Add(_previewTextBox);
			Controls.Add(PropertyEditorControl);
			RefreshPreview();
		}

		public CitationStyle CitationStyle { get; }

		internal StylePropertyEditorControl PropertyEditorControl { get; }

		/// <summary>Shows the style's name and notes; the editor window is titled with the style's name.</summary>
		public void RefreshPreview()
		{
			_previewTextBox.Text = CitationStyle == null ? string.Empty : CitationStyle.Name + System.Environment.NewLine + CitationStyle.Notes;
			if (FindForm() is CitationStyleEditor editor) editor.Text = CitationStyle?.Name;
		}
	}
}
