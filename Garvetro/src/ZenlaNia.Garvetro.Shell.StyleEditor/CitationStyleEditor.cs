using System.Windows.Forms;
using System.Xml;
using ZenlaNia.Controls;
using ZenlaNia.Garvetro.Citations;
using ZenlaNia.Resources;

namespace ZenlaNia.Garvetro.Shell.StyleEditor
{
	/// <summary>
	/// The citation style editor window (the main window's Citation menu opens it for the project's style): at most one is open in the program (<see cref="Program.CitationStyleEditor"/>), for one
	/// citation style. Closing it with changes asks whether to save them, unless <see cref="AskForQuit"/> is cleared.
	/// </summary>
	public class CitationStyleEditor : FormBase
	{
		public CitationStyleEditor(CitationStyle citationStyle)
		{
			CitationStyle = citationStyle;
			Text = citationStyle?.Name;
			// The style's property panel (StylePropertyEditorControl) above its preview.
			Controls.Add(new StyleEditorControl(citationStyle) { Name = "styleEditorControl", Dock = DockStyle.Fill });
			ClientSize = new System.Drawing.Size(560, 400);
		}

		public CitationStyle CitationStyle { get; }

		/// <summary>Whether closing the window asks to save a changed style (<see cref="CitationStyle.Dirty"/>).</summary>
		public bool AskForQuit { get; set; } = true;

		/// <summary>Writes the style's id, name and notes into its file (the other content of the file stays) and clears its changes.</summary>
		public void Save()
		{
			var document = new XmlDocument();
			if (System.IO.File.Exists(CitationStyle.FileName))
				document.Load(CitationStyle.FileName);
			else
				System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(CitationStyle.FileName));
			var root = document.DocumentElement ?? document.AppendChild(document.CreateElement("CitationStyle"));
			((XmlElement)root).SetAttribute("Id", CitationStyle.Id.ToString());
			((XmlElement)root).SetAttribute("Name", CitationStyle.Name);
			((XmlElement)root).SetAttribute("Notes", CitationStyle.Notes ?? string.Empty);
			document.Save(CitationStyle.FileName);
			CitationStyle.Dirty = false;
		}

		protected override void OnLoad(System.EventArgs e)
		{
			Program.CitationStyleEditor = this;
			base.OnLoad(e);
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			if (AskForQuit && !SystemShutdown && CitationStyle?.Dirty == true)
			{
				switch (MessageBox.Show(this, Strings.SaveChanges, ProductName, MessageBoxButtons.YesNoCancel))
				{
					case DialogResult.Yes:
						Save();
						break;
					case DialogResult.Cancel:
						e.Cancel = true;
						break;
				}
			}
			base.OnFormClosing(e);
		}

		/// <summary>
		/// Once closed (a closed modeless window is disposed), or disposed with its project window (its owner) without closing, the
		/// editor is no longer the program's editor.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (Program.CitationStyleEditor == this) Program.CitationStyleEditor = null;
			base.Dispose(disposing);
		}
	}
}
