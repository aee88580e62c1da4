using System;
using System.CodeDom.Compiler;
using System.Windows.Forms;
using ZenlaNia.Controls;

namespace ZenlaNia.Garvetro.Shell.Scripting
{
	/// <summary>
	/// Lists the assemblies a macro is compiled against; assemblies can be added (from a file or by name, e.g.
	/// "System.Core.dll") and removed. OK writes the list back into the compiler parameters.
	/// </summary>
	public class MacroEditorExternalReferencesDialog : FormBase
	{
		readonly CompilerParameters _compilerParameters;
		readonly ListBox _referencesListBox;
		readonly TextBox _nameTextBox;

		public MacroEditorExternalReferencesDialog(Form owner, CompilerParameters compilerParameters) : base(owner)
		{
			_compilerParameters = compilerParameters;

			Text = "References";
			ClientSize = new System.Drawing.Size(520, 320);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = false;
			MaximizeBox = false;

			_referencesListBox = new ListBox { Left = 12, Top = 12, Width = 400, Height = 260, SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended, HorizontalScrollbar = true };
			// The list is edited on its own; the compiler parameters change only on OK, so Cancel
			// leaves them as they were.
			foreach (string reference in compilerParameters.ReferencedAssemblies)
				_referencesListBox.Items.Add(reference);

			_nameTextBox = new TextBox { Left = 12, Top = 284, Width = 400 };
			var addButton = new System.Windows.Forms.Button { Text = "Add", Left = 424, Top = 282, Width = 84 };
			addButton.Click += (s, e) => AddReference(_nameTextBox.Text.Trim());
			var browseButton = new System.Windows.Forms.Button { Text = "Browse...", Left = 424, Top = 12, Width = 84 };
			browseButton.Click += browseButton_Click;
			var removeButton = new System.Windows.Forms.Button { Text = "Remove", Left = 424, Top = 44, Width = 84 };
			removeButton.Click += (s, e) =>
			{
				// From the last selected index backwards, so removing an item doesn't shift the
				// indices still to be removed.
				for (var i = _referencesListBox.SelectedIndices.Count - 1; i >= 0; i--)
					_referencesListBox.Items.RemoveAt(_referencesListBox.SelectedIndices[i]);
			};
			var okButton = new System.Windows.Forms.Button { Text = "OK", Left = 424, Top = 208, Width = 84, DialogResult = DialogResult.OK };
			okButton.Click += okButton_Click;
			var cancelButton = new System.Windows.Forms.Button { Text = "Cancel", Left = 424, Top = 240, Width = 84, DialogResult = DialogResult.Cancel };

			Controls.AddRange(new Control[] { _referencesListBox, _nameTextBox, addButton, browseButton, removeButton, okButton, cancelButton });
			AcceptButton = okButton;
			CancelButton = cancelButton;
		}

		void AddReference(string reference)
		{
			// An empty name and an exact duplicate (case-sensitive string match) are ignored, and
			// the text box keeps its text.
			if (reference.Length == 0 || _referencesListBox.Items.Contains(reference))
				return;
			_referencesListBox.Items.Add(reference);
			_nameTextBox.Clear();
		}

		void browseButton_Click(object sender, EventArgs e)
		{
			using (var dialog = new OpenFileDialog { Filter = "Assemblies (*.dll;*.exe)|*.dll;*.exe", Multiselect = true })
			{
				if (dialog.ShowDialog(this) != DialogResult.OK)
					return;
				foreach (var fileName in dialog.FileNames)
					AddReference(fileName);
			}
		}

		void okButton_Click(object sender, EventArgs e)
		{
			// OK replaces the whole list, so removed entries leave the compiler parameters too.
			_compilerParameters.ReferencedAssemblies.Clear();
			foreach (string reference in _referencesListBox.Items)
				_compilerParameters.ReferencedAssemblies.Add(reference);
		}
	}
}
