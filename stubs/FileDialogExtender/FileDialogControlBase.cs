// Stand-in for System.Windows.Forms.CustomFileDialog (the Win32 file-dialog extender): FileDialogControlBase is a
// user control shown beside an open-file window; the window (a folder path, the folder's files filtered by
// Filter, a file name, OK/Cancel) here is plain Windows Forms. Changing folder calls OnFolderNameChanged, OK calls
// MSFileDialog_FileOk, which may cancel; EnableOkButton enables OK until the file name changes.
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;

namespace System.Windows.Forms.CustomFileDialog
{
	public enum FolderViewMode { Default = 0, Icon = 1, SmallIcon = 2, List = 3, Details = 4, Thumbnails = 5, Title = 6, Thumbstrip = 7 }

	public class PathChangedEventArgs : EventArgs
	{
		public PathChangedEventArgs(string path) { Path = path; }
		public string Path { get; }
	}

	public class FileDialogControlBase : UserControl
	{
		Button _okButton;
		bool _enableOkButton = true;

		[DefaultValue("")]
		public string FileName { get; set; } = string.Empty;

		[DefaultValue("")]
		public string InitialDirectory { get; set; } = string.Empty;

		/// <summary>"Description|*.ext1;*.ext2|..." as for the standard file dialogs.</summary>
		[DefaultValue("")]
		public string Filter { get; set; } = string.Empty;

		[DefaultValue(FolderViewMode.Default)]
		public FolderViewMode DefaultViewMode { get; set; }

		[DefaultValue(true)]
		public bool EnableOkButton
		{
			get => _enableOkButton;
			set { _enableOkButton = value; if (_okButton != null) _okButton.Enabled = value; }
		}

		protected virtual void OnFolderNameChanged(IWin32Window sender, PathChangedEventArgs e) { }

		protected virtual void MSFileDialog_FileOk(object sender, CancelEventArgs e) { }

		public DialogResult ShowDialog(IWin32Window owner = null)
		{
			using (var form = new Form { Text = Text, StartPosition = FormStartPosition.CenterParent, ShowInTaskbar = false, MinimizeBox = false, ClientSize = new Size(640 + Width, Math.Max(Height, 420)) })
			{
				var pathTextBox = new TextBox { Left = 8, Top = 8, Width = 560, Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right };
				var upButton = new Button { Text = "Up", Left = 572, Top = 7, Width = 60, Anchor = AnchorStyles.Top | AnchorStyles.Right };
				var listView = new ListView { Left = 8, Top = 36, Width = 624, Height = form.ClientSize.Height - 108, View = DefaultViewMode == FolderViewMode.Icon ? View.LargeIcon : View.List, MultiSelect = false, Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right | AnchorStyles.Bottom };
				var fileNameTextBox = new TextBox { Left = 8, Top = form.ClientSize.Height - 64, Width = 400, Anchor = AnchorStyles.Left | AnchorStyles.Bottom | AnchorStyles.Right, Text = Path.GetFileName(FileName) };
				var filterComboBox = new ComboBox { Left = 416, Top = form.ClientSize.Height - 64, Width = 216, DropDownStyle = ComboBoxStyle.DropDownList, Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
				_okButton = new Button { Text = "Open", Left = 476, Top = form.ClientSize.Height - 32, Width = 75, Anchor = AnchorStyles.Bottom | AnchorStyles.Right, Enabled = EnableOkButton };
				var cancelButton = new Button { Text = "Cancel", Left = 557, Top = form.ClientSize.Height - 32, Width = 75, DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
				var filters = (Filter ?? string.Empty).Split('|');
				for (var i = 0; i + 1 < filters.Length; i += 2)
					filterComboBox.Items.Add(new KeyValuePair(filters[i], filters[i + 1]));
				if (filterComboBox.Items.Count == 0)
					filterComboBox.Items.Add(new KeyValuePair("*.*", "*.*"));
				filterComboBox.SelectedIndex = 0;

				var folder = Directory.Exists(InitialDirectory) ? InitialDirectory : !string.IsNullOrEmpty(FileName) && Directory.Exists(Path.GetDirectoryName(FileName) ?? string.Empty) ? Path.GetDirectoryName(FileName) : System.Environment.CurrentDirectory;
				void ShowFolder(string path, bool raise)
				{
					folder = Path.GetFullPath(path);
					pathTextBox.Text = folder;
					listView.BeginUpdate();
					listView.Items.Clear();
					try
					{
						foreach (var directory in Directory.GetDirectories(folder).OrderBy(d => d, StringComparer.OrdinalIgnoreCase))
							listView.Items.Add(new ListViewItem("[" + Path.GetFileName(directory) + "]") { Tag = directory });
						var patterns = ((KeyValuePair)filterComboBox.SelectedItem).Value.Split(';');
						foreach (var file in patterns.SelectMany(p => Directory.GetFiles(folder, p.Trim())).Distinct().OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
							listView.Items.Add(new ListViewItem(Path.GetFileName(file)) { Tag = file });
					}
					catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException) { }
					listView.EndUpdate();
					if (raise)
						OnFolderNameChanged(form, new PathChangedEventArgs(folder));
				}

				pathTextBox.KeyDown += (s, e) => { if (e.KeyCode == Keys.Enter && Directory.Exists(pathTextBox.Text)) { ShowFolder(pathTextBox.Text, true); e.Handled = e.SuppressKeyPress = true; } };
				upButton.Click += (s, e) => { var parent = Directory.GetParent(folder); if (parent != null) ShowFolder(parent.FullName, true); };
				filterComboBox.SelectedIndexChanged += (s, e) => ShowFolder(folder, false);
				listView.SelectedIndexChanged += (s, e) => { if (listView.SelectedItems.Count == 1 && File.Exists((string)listView.SelectedItems[0].Tag)) fileNameTextBox.Text = listView.SelectedItems[0].Text; };
				// Another file name, typed or picked, enables Open again after the panel disabled it (as the system dialog does).
				fileNameTextBox.TextChanged += (s, e) => _okButton.Enabled = true;
				listView.ItemActivate += (s, e) =>
				{
					var target = (string)listView.SelectedItems[0].Tag;
					if (Directory.Exists(target)) ShowFolder(target, true);
					else _okButton.PerformClick();
				};
				_okButton.Click += (s, e) =>
				{
					if (fileNameTextBox.Text.Length == 0) return;
					FileName = Path.Combine(folder, fileNameTextBox.Text);
					var args = new CancelEventArgs();
					MSFileDialog_FileOk(form, args);
					if (!args.Cancel && EnableOkButton)
						form.DialogResult = DialogResult.OK;
				};

				Dock = DockStyle.Right;
				// The host has the size that the positions above are for before it fills the window (its anchors measure from it).
				var host = new Panel { Size = new Size(640, form.ClientSize.Height), Dock = DockStyle.Fill };
				host.Controls.AddRange(new Control[] { pathTextBox, upButton, listView, fileNameTextBox, filterComboBox, _okButton, cancelButton });
				form.Controls.Add(host);
				form.Controls.Add(this);
				form.CancelButton = cancelButton;
				ShowFolder(folder, false);
				try
				{
					return owner == null ? form.ShowDialog() : form.ShowDialog(owner);
				}
				finally
				{
					form.Controls.Remove(this);
					_okButton = null;
				}
			}
		}

		class KeyValuePair
		{
			public KeyValuePair(string key, string value) { Key = key; Value = value; }
			public string Key { get; }
			public string Value { get; }
			public override string ToString() => Key;
		}
	}
}
