using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinGrid.ExcelExport;
using Infragistics.Win.UltraWinStatusBar;
using Infragistics.Win.UltraWinToolbars;
using ZenlaNia.Controls;
using ZenlaNia.Garvetro.BackOffice;
using ZenlaNia.Garvetro.Composition;
using ZenlaNia.Garvetro.DataExchange;

namespace ZenlaNia.Garvetro.Shell
{
	/// <summary>
	/// The reference table: the project's references in a grid, one column a field (the designer's layout), sortable and
	/// filtered by its rows, the selection counted in the status bar, exported to an Excel file. This half holds the form's fields, its
	/// constructor, the grid's and status bar's handlers and its commands; the designer half is ReferenceGridForm.Designer.cs.
	/// </summary>
	public sealed partial class ReferenceGridForm : ProjectShellForm
	{
		IContainer components;
		ToolbarsManager toolbarsManager;
		Panel redrawPanel;
		Panel ReferenceGridForm_Fill_Panel;
		ZenlaNia.Controls.UltraGrid mainGrid;
		BindingSource gridBindingSource;
		UltraStatusBar statusBar;
		UltraToolbarsDockArea _redrawPanel_Toolbars_Dock_Area_Left;
		UltraToolbarsDockArea _redrawPanel_Toolbars_Dock_Area_Right;
		UltraToolbarsDockArea _redrawPanel_Toolbars_Dock_Area_Bottom;
		UltraToolbarsDockArea _redrawPanel_Toolbars_Dock_Area_Top;
		UltraGridExcelExporter gridExcelExporter;

		readonly ReferenceTableDisplayCollection _displayItems = new ReferenceTableDisplayCollection();

		/// <summary>The columns' places and widths as the user left them, kept when the table is filled again.</summary>
		readonly List<ColumnDescriptor> _columnLayout = new List<ColumnDescriptor>();

		/// <summary>The column under the mouse when the context menu opened (for HideColumn).</summary>
		UltraGridColumn _contextColumn;

		/// <summary>The references that the table's filter lets through; null: all the project's.</summary>
		HashSet<Reference> _filter;

		public ReferenceGridForm(ProjectShell projectShell) : base(projectShell)
		{
			InitializeComponent();
			// Tools whose work the program does not hold (no screen for it, no grouping or editing in the table, nothing to paste a cut into).
			foreach (var key in new[] { "Cut", "AllowUpdate", "ViewColumns", "ViewGroups", "ViewGroupByBox", "ViewGroupsExpandAll", "ViewGroupsCollapseAll", "ShowReferenceTypeSelectionDialog", "FilterDuplicates", "BatchModifyMenu",
				"CopyOrMoveReferencesToProject", "ListsMenu", "SavedExportDataExchangePropertyList", "CustomizeSavedExportDataExchangeProperties", "PrintSpecial", "PrintTable", "PrintToFileSpecial", "CitationPlaceholderMenu" })
				toolbarsManager.Tools[key].SharedProps.Enabled = false;
			gridBindingSource.DataSource = _displayItems;
			mainGrid.DataSource = gridBindingSource;
			mainGrid.SelectionChanged += (sender, e) => RefreshStatusBar();
			LoadReferences();
		}

		/// <summary>The references of the selected rows, in the table's order.</summary>
		public IList<Reference> SelectedReferences => mainGrid.SelectedRows.Cast<DataGridViewRow>().OrderBy(row => row.Index)
			.Select(row => (row.DataBoundItem as ReferenceTableDisplayItem)?.Reference).Where(reference => reference != null).ToList();

		/// <summary>The references that the table shows (those of its filter), in the table's order.</summary>
		public IList<Reference> FilteredReferences => _displayItems.Select(item => item.Reference).ToList();

		void LoadReferences()
		{
			KeepColumnLayout();
			_displayItems.Load(_filter == null ? Project?.References : Project?.References.Where(_filter.Contains));
			foreach (var descriptor in _columnLayout)
			{
				var column = mainGrid.DisplayLayout.Bands[0].Columns.FirstOrDefault(item => item.Key == descriptor.Key);
				if (column == null) continue;
				column.Header.VisiblePosition = descriptor.VisiblePostion;
				column.Width = descriptor.Width;
			}
			RefreshStatusBar();
		}

		void KeepColumnLayout()
		{
			if (mainGrid.DisplayLayout.Bands.Count == 0) return;
			_columnLayout.Clear();
			foreach (DataGridViewColumn column in mainGrid.Columns)
				if (!string.IsNullOrEmpty(column.DataPropertyName))
					_columnLayout.Add(new ColumnDescriptor(column.DataPropertyName, column.DisplayIndex, column.Width));
		}

		void RefreshStatusBar()
		{
			statusBar.Panels["NumberOfReferencesAll"].Text = $"{Project?.References.Count ?? _displayItems.Count} references";
			statusBar.Panels["NumberOfReferencesFiltered"].Text = _filter == null ? string.Empty : $"{_displayItems.Count} shown by the filter";
			statusBar.Panels["NumberOfReferencesSelected"].Text = $"{mainGrid.SelectedRows.Count} selected";
			statusBar.Panels["ClearFilter"].Text = "Clear selection"; // the designer's caption is German
			statusBar.Panels["ClearFilter"].Visible = mainGrid.SelectedRows.Count > 0;
		}

		/// <summary>Writes the table's visible columns and rows to an Excel file.</summary>
		internal void ExportToExcel(string fileName)
		{
			gridExcelExporter.Export(mainGrid, fileName);
		}

		void ExportToExcel()
		{
			using (var dialog = new SaveFileDialog { Filter = "Excel (*.xls)|*.xls", FileName = (Project?.Name ?? Text) + ".xls", OverwritePrompt = true })
			{
				if (dialog.ShowDialog(this) != DialogResult.OK) return;
				ExportToExcel(dialog.FileName);
			}
		}

		protected override void PerformCommand(string key, ToolBase tool, ListToolItem listToolItem, object tag)
		{
			switch (key)
			{
				case "ReferencesExportToExcel":
					ExportToExcel();
					return;

				case "ViewRefresh":
					LoadReferences();
					return;

				case "SelectAll":
					mainGrid.SelectAll();
					return;

				case "Duplicate":
					// The selected references are duplicated in the project (and let through the table's filter).
					foreach (var reference in SelectedReferences)
					{
						var duplicate = Project.References.Add(reference.Duplicate());
						_filter?.Add(duplicate);
					}
					LoadReferences();
					return;

				case "Delete":
					foreach (var reference in SelectedReferences) Project.References.Remove(reference);
					LoadReferences();
					return;

				case "SetLabel1":
				case "RemoveLabel1":
				case "RemoveAllLabels1":
				case "SetLabel2":
				case "RemoveLabel2":
				case "RemoveAllLabels2":
					// The selected references (for RemoveAll all the project's) get or lose the label.
					foreach (var reference in key.StartsWith("RemoveAll", StringComparison.Ordinal) ? Project.References.ToList() : SelectedReferences)
						if (key.EndsWith("1", StringComparison.Ordinal)) reference.HasLabel1 = key.StartsWith("Set", StringComparison.Ordinal);
						else reference.HasLabel2 = key.StartsWith("Set", StringComparison.Ordinal);
					return;

				case "FilterBySelectedReferences":
				case "RemoveSelectedReferencesFromFilter":
				case "InvertFilter":
				case "ClearFilter":
					// The table's filter, made from its rows: the selected ones, the shown ones but the selected, the project's others; or none.
					var shown = _displayItems.Select(item => item.Reference).ToList();
					_filter = key == "ClearFilter" ? null : new HashSet<Reference>(key == "FilterBySelectedReferences" ? SelectedReferences : key == "InvertFilter" ? Project.References.Except(shown) : shown.Except(SelectedReferences));
					LoadReferences();
					return;

				case "Copy":
				case "Print":
				case "PrintToFile":
					// The selected references composed as their bibliography entries, to the clipboard, the printer or an RTF file.
					var references = SelectedReferences;
					if (references.Count == 0) return;
					using (var dialog = new ComposerProgressDialog(new ReferenceCollectionComposer(references), key == "Copy" ? OutputOption.Clipboard : key == "Print" ? OutputOption.Printer : OutputOption.File))
						dialog.ShowDialog(this);
					return;

				case "ViewGroupByBox":
					mainGrid.DisplayLayout.GroupByBox.Hidden = !((StateButtonTool)tool).Checked;
					return;

				case "HideColumn":
					if (_contextColumn != null) _contextColumn.Hidden = true;
					if (toolbarsManager.Tools.FirstOrDefault(item => item.Key == "Column" + _contextColumn?.Key) is StateButtonTool columnTool) columnTool.Checked = false;
					return;

				case "WindowList":
					ProjectShell?.ActivateWindowListForm(this, listToolItem);
					return;

				case "ExportReferences":
				case "ExportReferencesMenu":
					using (var dialog = new ExportWizardDialog(this)) dialog.ShowDialog(this);
					return;

				case "LookupFullText":
					_ = LookupFullTextAsync();
					return;

				case "OpenUrlLink":
					// The first selected reference's OpenURL opens in the browser.
					var openUrlResolver = SelectedReferences.Count == 0 ? null : ChooseOpenUrlResolver();
					if (openUrlResolver != null) System.Diagnostics.Process.Start(OpenUrlFor(openUrlResolver, SelectedReferences[0]));
					return;

				case "EditItem":
					// As a double-click: the first selected reference opens in the project window.
					if (SelectedReferences.Count != 0 && ProjectShell?.PrimaryMainForm is MainForm mainForm)
					{
						mainForm.ActiveReference = SelectedReferences[0];
						Program.ActivateForm(mainForm);
					}
					return;

				case "Search":
					new SearchForm(ProjectShell).Show(this);
					return;
			}

			// The column tools (ColumnTitle, ColumnShortTitle...) show or hide their column.
			if (key.StartsWith("Column", StringComparison.Ordinal) && tool is StateButtonTool stateButton)
			{
				var column = mainGrid.DisplayLayout.Bands[0].Columns.FirstOrDefault(item => item.Key == key.Substring("Column".Length));
				if (column != null)
				{
					column.Hidden = !stateButton.Checked;
					return;
				}
			}
			base.PerformCommand(key, tool, listToolItem, tag);
		}

		/// <summary>The user's OpenURL resolver, chosen from the back office's list the first time; null when none is chosen.</summary>
		string ChooseOpenUrlResolver()
		{
			var settings = Program.Engine.Settings.DataExchange;
			if (string.IsNullOrEmpty(settings.OpenUrl?.Url))
				using (var dialog = new OpenUrlSelectionDialog(this))
				{
					if (dialog.ShowDialog(this) != DialogResult.OK || string.IsNullOrEmpty(dialog.Url)) return null;
					settings.OpenUrl = new OpenUrl { Url = dialog.Url };
				}
			return settings.OpenUrl.Url;
		}

		/// <summary>The reference as an OpenURL (Z39.88-2004) at the resolver: its DOI and its title.</summary>
		static string OpenUrlFor(string resolver, Reference reference)
		{
			var query = "url_ver=Z39.88-2004" + (string.IsNullOrEmpty(reference.Doi) ? "" : "&rft_id=info:doi/" + Uri.EscapeDataString(reference.Doi)) + "&rft.title=" + Uri.EscapeDataString(reference.Title ?? "");
			return resolver + (resolver.Contains("?") ? "&" : "?") + query;
		}

		/// <summary>
		/// Looks up the selected references' full text at the user's OpenURL resolver (chosen from the back office's list once):
		/// a PDF found is downloaded to the project's attachments folder and becomes a location of its reference.
		/// </summary>
		internal async Task LookupFullTextAsync()
		{
			var references = SelectedReferences;
			var resolver = references.Count == 0 ? null : ChooseOpenUrlResolver();
			if (resolver == null) return;
			var folder = Project.Addresses.AttachmentsFolderPath ?? Path.GetTempPath();
			var helper = new OpenUrlFullTextHelper();
			var missing = new List<Reference>();
			Cursor = Cursors.WaitCursor;
			try
			{
				foreach (var reference in references)
				{
					var result = new OpenUrlResolveResultInfo { URL = OpenUrlFor(resolver, reference), Source = FullTextProvider.LocalOpenUrlResolver };
					var name = string.Concat((reference.ShortTitle ?? reference.Id.ToString()).Split(Path.GetInvalidFileNameChars()));
					var path = Path.Combine(folder, name + ".pdf");
					var found = await Task.Run(async () =>
					{
						var link = await helper.FindPdfLinkAsync(result, CancellationToken.None);
						return link != null && helper.DownloadPdf(link, path, CancellationToken.None, result);
					});
					if (found) reference.Locations.Add(LocationType.ElectronicAddress, path, null);
					else missing.Add(reference);
				}
			}
			finally
			{
				Cursor = Cursors.Default;
			}
			if (missing.Count != 0 && !IsDisposed)
				MessageBox.Show(this, "No full text found at " + resolver + " for:\r\n" + string.Join("\r\n", missing.Select(reference => reference.ShortTitle)), ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		void mainGrid_InitializeLayout(object sender, InitializeLayoutEventArgs e)
		{
			// The columns are headed by their captions (the Excel export's too); the column tools show which columns are visible.
			foreach (var column in e.Layout.Bands[0].Columns)
			{
				column.Header.Caption = ReferenceTableDisplayItem.GetCaption(column.Key);
				if (toolbarsManager.Tools.FirstOrDefault(tool => tool.Key == "Column" + column.Key) is StateButtonTool stateButton)
					stateButton.Checked = !column.Hidden;
			}
		}

		void mainGrid_DoubleClickRow(object sender, DoubleClickRowEventArgs e)
		{
			// The reference opens in the project window.
			if (!(e.Row?.ListObject is ReferenceTableDisplayItem item)) return;
			var mainForm = ProjectShell?.PrimaryMainForm;
			if (mainForm == null) return;
			mainForm.ActiveReference = item.Reference;
			Program.ActivateForm(mainForm);
		}

		void mainGrid_BeforeSortChange(object sender, BeforeSortChangeEventArgs e)
		{
			// Sorting many rows takes a while.
			Cursor = Cursors.WaitCursor;
		}

		void mainGrid_AfterSortChange(object sender, BandEventArgs e)
		{
			Cursor = Cursors.Default;
		}

		void mainGrid_BeforeColPosChanged(object sender, BeforeColPosChangedEventArgs e)
		{
			KeepColumnLayout();
		}

		void mainGrid_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Right) return;
			// A right click selects the row under the mouse, unless it is already one of the selection.
			var hit = mainGrid.HitTest(e.X, e.Y);
			_contextColumn = hit.ColumnIndex >= 0 ? mainGrid.DisplayLayout.Bands[0].Columns.FirstOrDefault(column => column.Key == mainGrid.Columns[hit.ColumnIndex].DataPropertyName) : null;
			if (hit.RowIndex < 0 || mainGrid.Rows[hit.RowIndex].Selected) return;
			mainGrid.ClearSelection();
			mainGrid.Rows[hit.RowIndex].Selected = true;
		}

		void mainGrid_MouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Right) return;
			toolbarsManager.ShowPopup(mainGrid.HitTest(e.X, e.Y).Type == DataGridViewHitTestType.ColumnHeader ? "ColumnsMenu" : "ContextMenu");
		}

		void statusBar_ButtonClick(object sender, PanelEventArgs e)
		{
			if (e.Panel.Key == "ClearFilter")
			{
				mainGrid.ClearSelection();
				RefreshStatusBar();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing) components?.Dispose();
			base.Dispose(disposing);
		}
	}
}
