using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Windows.Forms;

namespace ZenlaNia.Garvetro.Shell.Scripting
{
	public delegate void ErrorListEventHandler(object sender, ErrorListEventArgs e);

	public class ErrorListEventArgs : EventArgs
	{
		public ErrorListEventArgs(CompilerError compilerError)
		{
			CompilerError = compilerError;
		}

		public CompilerError CompilerError { get; }
	}

	/// <summary>
	/// The macro editor's error list: one row per compiler error or warning (line, column, number, text);
	/// a double-click on a row raises <see cref="ErrorDoubleClick"/> so the editor can go to the place.
	/// </summary>
	public class ErrorListControl : UserControl
	{
		readonly ListView _listView;
		CompilerErrorCollection _compilerErrors = new CompilerErrorCollection();

		public ErrorListControl()
		{
			_listView = new ListView
			{
				Dock = DockStyle.Fill,
				View = View.Details,
				FullRowSelect = true,
				MultiSelect = false,
				HideSelection = false
			};
			// The unnamed first column holds the mark: "!" for a warning, "x" for an error.
			_listView.Columns.Add(string.Empty, 24);
			_listView.Columns.Add("Line", 50);
			_listView.Columns.Add("Column", 50);
			_listView.Columns.Add("Error", 70);
			_listView.Columns.Add("Description", 600);
			_listView.DoubleClick += listView_DoubleClick;
			Controls.Add(_listView);
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public CompilerErrorCollection CompilerErrors
		{
			get => _compilerErrors;
			set
			{
				// Null becomes an empty collection, so the getter never returns null and the list
				// is cleared.
				_compilerErrors = value ?? new CompilerErrorCollection();
				// One repaint for all rows instead of one per row.
				_listView.BeginUpdate();
				_listView.Items.Clear();
				foreach (CompilerError error in _compilerErrors)
				{
					// The Tag keeps the error, so the double-click hands back the same
					// CompilerError object.
					var item = new ListViewItem(new[] { error.IsWarning ? "!" : "x", error.Line.ToString(), error.Column.ToString(), error.ErrorNumber, error.ErrorText }) { Tag = error };
					_listView.Items.Add(item);
				}
				_listView.EndUpdate();
			}
		}

		public event ErrorListEventHandler ErrorDoubleClick;

		void listView_DoubleClick(object sender, EventArgs e)
		{
			// A double-click with no row selected raises nothing.
			if (_listView.SelectedItems.Count == 0)
				return;
			ErrorDoubleClick?.Invoke(this, new ErrorListEventArgs((CompilerError)_listView.SelectedItems[0].Tag));
		}
	}
}
