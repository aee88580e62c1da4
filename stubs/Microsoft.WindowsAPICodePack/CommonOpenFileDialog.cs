// Stand-in for Microsoft.WindowsAPICodePack.Dialogs.CommonOpenFileDialog (Windows API Code Pack): a file or, with
// IsFolderPicker, folder picker on the standard Windows Forms dialogs.
using System;
using System.Windows.Forms;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
	public enum CommonFileDialogResult { None, Ok, Cancel }

	public class CommonOpenFileDialog : IDisposable
	{
		public string InitialDirectory { get; set; }
		public bool IsFolderPicker { get; set; }
		public string Title { get; set; }

		/// <summary>The chosen file or folder.</summary>
		public string FileName { get; private set; }

		public CommonFileDialogResult ShowDialog(IntPtr ownerWindowHandle)
		{
			var owner = ownerWindowHandle == IntPtr.Zero ? null : Control.FromHandle(ownerWindowHandle);
			DialogResult result;
			if (IsFolderPicker)
			{
				using (var dialog = new FolderBrowserDialog { Description = Title, SelectedPath = InitialDirectory ?? string.Empty, ShowNewFolderButton = true })
				{
					result = owner == null ? dialog.ShowDialog() : dialog.ShowDialog(owner);
					FileName = dialog.SelectedPath;
				}
			}
			else
			{
				using (var dialog = new OpenFileDialog { Title = Title, InitialDirectory = InitialDirectory ?? string.Empty })
				{
					result = owner == null ? dialog.ShowDialog() : dialog.ShowDialog(owner);
					FileName = dialog.FileName;
				}
			}
			return result == DialogResult.OK ? CommonFileDialogResult.Ok : CommonFileDialogResult.Cancel;
		}

		/// <summary>
		/// Empty in this stub; the real dialog releases its native dialog here.
		/// </summary>
		public void Dispose() { }
	}
}
