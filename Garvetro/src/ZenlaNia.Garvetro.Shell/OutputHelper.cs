using System;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;
using ZenlaNia.Garvetro.Composition;
using ZenlaNia.WordProcessing;

namespace ZenlaNia.Garvetro.Shell
{
	/// <summary>
	/// Puts a composer's text out where the user chose (<see cref="OutputOption"/>): on the clipboard (a <see cref="ComposerDataObject"/>: RTF and plain
	/// text), on the default printer (as plain text), or into an RTF file that the user names. The form that shows the
	/// progress (<see cref="ComposerProgressDialog"/>) closes when the helper is disposed.
	/// </summary>
	public sealed class OutputHelper : IDisposable
	{
		readonly Form _owner;
		readonly IComposer _composer;

		public OutputHelper(Form owner, IComposer composer)
		{
			_owner = owner;
			_composer = composer;
		}

		public void Output(OutputOption outputOption)
		{
			switch (outputOption)
			{
				case OutputOption.Clipboard:
					Clipboard.SetDataObject(new ComposerDataObject(_composer), true);
					break;

				case OutputOption.Printer:
					Print(_composer.Compose(TextFormat.PlainText));
					break;

				case OutputOption.File:
					using (var dialog = new SaveFileDialog { Filter = "Rich Text Format (*.rtf)|*.rtf", DefaultExt = "rtf" })
					{
						if (dialog.ShowDialog(_owner) == DialogResult.OK)
							File.WriteAllText(dialog.FileName, _composer.Compose(TextFormat.Rtf));
					}
					break;
			}
		}

		/// <summary>Prints the text on the default printer, line by line over as many pages as it needs.</summary>
		static void Print(string text)
		{
			var lines = text.Replace("\r\n", "\n").Split('\n');
			var next = 0;
			using (var document = new PrintDocument())
			using (var font = new Font(FontFamily.GenericSerif, 11))
			{
				document.PrintPage += (sender, e) =>
				{
					var y = (float)e.MarginBounds.Top;
					while (next < lines.Length && y + font.GetHeight(e.Graphics) <= e.MarginBounds.Bottom)
					{
						e.Graphics.DrawString(lines[next++], font, Brushes.Black, e.MarginBounds.Left, y);
						y += font.GetHeight(e.Graphics);
					}
					e.HasMorePages = next < lines.Length;
				};
				document.Print();
			}
		}

		public void Dispose()
		{
			if (_owner != null && !_owner.IsDisposed)
				_owner.Close();
		}
	}
}
