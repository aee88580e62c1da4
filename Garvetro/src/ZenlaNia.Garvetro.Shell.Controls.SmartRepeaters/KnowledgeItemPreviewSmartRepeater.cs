using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ZenlaNia.Collections;
using ZenlaNia.Drawing;
using ZenlaNia.Garvetro.Composition;

namespace ZenlaNia.Garvetro.Shell.Controls.SmartRepeaters
{
	/// <summary>
	/// The preview pane's list of knowledge items (the knowledge organizer's selection, a reference's quotations):
	/// a row a knowledge item with its core statement, text and pages; rows are selected by a click.
	/// </summary>
	public class KnowledgeItemPreviewSmartRepeater : SmartRepeater<KnowledgeItem>
	{
		readonly List<KnowledgeItem> _selectedItems = new List<KnowledgeItem>();
		/// <summary>
		/// A counter, so that Suspend/Resume pairs can nest; the selection is repainted only when
		/// the last Resume runs.
		/// </summary>
		int _refreshSuspended;

		public KnowledgeItemPreviewSmartRepeater()
		{
			// Left button only, and not when a control of the row has already handled the press.
			RowMouseDown += (sender, e) => { if (!e.Handled && e.Button == MouseButtons.Left) SelectAndActivate(e.Row.ListItem); };
		}

		internal override SmartRepeaterRow<KnowledgeItem> CreateRow() => new KnowledgeItemPreviewSmartRepeaterRow(this);

		/// <summary>Whether the first item is selected when the data source changes.</summary>
		public bool AutoSelectAfterDataSourceChange { get; set; } = true;

		/// <summary>How a row composes a knowledge item (the main form's preview composition setting).</summary>
		public KnowledgeItemComposition KnowledgeItemComposition { get; set; }

		public bool ShowLineBetweenRows { get; set; }

		public bool ShowBottomLine { get; set; }

		public ColorScheme ColorScheme { get; private set; }

		public IList<KnowledgeItem> SelectedItems => _selectedItems;

		public bool IsRefreshSuspended => _refreshSuspended > 0;

		public void ChangeColorScheme(ColorScheme colorScheme)
		{
			ColorScheme = colorScheme;
			// The colour of the selected rows comes from the scheme, so the rows are repainted.
			RefreshSelection();
		}

		/// <summary>Selects only the item (and scrolls its row into view).</summary>
		public void SelectAndActivate(KnowledgeItem item)
		{
			// A null item leaves the selection empty.
			_selectedItems.Clear();
			if (item != null) _selectedItems.Add(item);
			RefreshSelection();
			var row = Rows.FirstOrDefault(r => r.ListItem == item);
			if (row != null) ScrollControlIntoView(row.ContentPanel);
		}

		public void SuspendRefresh() => _refreshSuspended++;

		public void ResumeRefresh()
		{
			// A Resume without a Suspend is ignored, so the counter never goes below zero.
			if (_refreshSuspended > 0 && --_refreshSuspended == 0) RefreshSelection();
		}

		void RefreshSelection()
		{
			if (IsRefreshSuspended) return;
			// Items no longer in the data source leave the selection, so SelectedItems holds only
			// shown items. Without a data source the selection empties.
			_selectedItems.RemoveAll(item => DataSource == null || !DataSource.Contains(item));
			foreach (var row in Rows)
				row.ContentPanel.BackColor = _selectedItems.Contains(row.ListItem) ? (ColorScheme?.Light ?? SystemColors.Highlight) : SystemColors.Window;
		}

		protected override void OnControlAdded(ControlEventArgs e)
		{
			base.OnControlAdded(e);
			// Runs for every row added; it selects the first item only while nothing is selected.
			if (AutoSelectAfterDataSourceChange && _selectedItems.Count == 0 && DataSource?.Count > 0) SelectAndActivate(DataSource[0]);
		}
	}

	/// <summary>A reference's quotations, as the reference editor lists them; the preview pane shows them again.</summary>
	public class QuotationSmartRepeater : KnowledgeItemPreviewSmartRepeater
	{
	}

	/// <summary>A row of <see cref="KnowledgeItemPreviewSmartRepeater"/>: the core statement, the text and the pages.</summary>
	internal class KnowledgeItemPreviewSmartRepeaterRow : SmartRepeaterRow<KnowledgeItem>, IKnowledgeItemTextInplaceEditorParent
	{
		readonly System.Windows.Forms.Label _coreStatementLabel = new System.Windows.Forms.Label { AutoSize = false, Font = new Font(SystemFonts.DefaultFont, System.Drawing.FontStyle.Bold) };
		readonly System.Windows.Forms.Label _textLabel = new System.Windows.Forms.Label { AutoSize = false };
		readonly System.Windows.Forms.Label _pageRangeLabel = new System.Windows.Forms.Label { AutoSize = true };
		Control _focusedControl;
		Point _focusedPoint;

		public KnowledgeItemPreviewSmartRepeaterRow(KnowledgeItemPreviewSmartRepeater smartRepeater) : base(smartRepeater)
		{
			ContentPanel.Controls.AddRange(new Control[] { _coreStatementLabel, _textLabel, _pageRangeLabel });
			ObserveControl(_coreStatementLabel, true);
			ObserveControl(_textLabel, true);
			ObserveControl(_pageRangeLabel, true);
		}

		internal override void Localize() { }

		internal override void Refresh(SmartRepeaterRefresh action)
		{
			StartLayout();
			// At least 50 px wide, so the labels keep a usable width on a narrow panel; 5 px
			// margin on each side.
			var width = System.Math.Max(50, ContentPanel.Width - 10);
			_coreStatementLabel.Text = ListItem?.CoreStatement;
			_coreStatementLabel.SetBounds(5, 5, width, 18);
			_textLabel.Text = ListItem?.Text;
			// The height of the text wrapped at the label width, capped at 200 px below.
			var textHeight = TextRenderer.MeasureText(_textLabel.Text ?? string.Empty, _textLabel.Font, new Size(width, int.MaxValue), TextFormatFlags.WordBreak).Height;
			_textLabel.SetBounds(5, 25, width, System.Math.Min(textHeight, 200));
			_pageRangeLabel.Text = ListItem?.PageRange.ToString();
			_pageRangeLabel.Location = new Point(5, _textLabel.Bottom + 3);
			// The panel height follows the last label: 5 px below the page range.
			ContentPanel.Height = _pageRangeLabel.Bottom + 5;
			EndLayout();
		}

		#region IKnowledgeItemTextInplaceEditorParent

		public Rectangle CoreStatementEditorBounds => _coreStatementLabel.Bounds;
		public Rectangle IconBoxBounds => Rectangle.Empty;
		public bool IsKnowledgeItemTextEditorAutoHeight => true;
		public Rectangle KnowledgeItemTextEditorBounds => _textLabel.Bounds;
		public KnowledgeItemComposition KnowledgeItemComposition => ((KnowledgeItemPreviewSmartRepeater)SmartRepeater).KnowledgeItemComposition;
		public Rectangle PageRangeEditorBounds => _pageRangeLabel.Bounds;
		public int MaxHeight => SmartRepeater.ClientSize.Height;
		public int MaxBottom => SmartRepeater.ClientSize.Height;
		public int Width => ContentPanel.Width;
		public PropertyDescriptor<KnowledgeItem> InitiallyFocusedFieldProperty => null;
		/// <summary>
		/// The caret position is estimated from where the click fell: 40 characters in a 200 px
		/// label, clicked at x = 50, gives index 10. Max(1, …) keeps a zero width from dividing by
		/// zero.
		/// </summary>
		public int InitiallyFocusedFieldPropertyCharIndex => _focusedControl == null ? 0 : System.Math.Max(0, _focusedControl.Text.Length * _focusedPoint.X / System.Math.Max(1, _focusedControl.Width));
		public int InitiallyFocusedFieldPropertyColumnIndex => 0;
		public int InitiallyFocusedFieldPropertyLineIndex => 0;
		public KnowledgeItem Item => ListItem;
		public ProjectShellForm ProjectShellForm => SmartRepeater.FindForm() as ProjectShellForm;
		public Point ScreenLocation => ContentPanel.PointToScreen(Point.Empty);

		public void SetInitialFocusInfo(Control control, MouseEventArgs e)
		{
			_focusedControl = control;
			_focusedPoint = e == null ? Point.Empty : e.Location;
		}

		#endregion
	}
}
