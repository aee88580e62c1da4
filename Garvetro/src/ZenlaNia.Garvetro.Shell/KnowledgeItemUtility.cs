using System.Windows.Forms;

namespace ZenlaNia.Garvetro.Shell
{
	/// <summary>Checks on knowledge items that the Shell makes before it takes them over.</summary>
	public static class KnowledgeItemUtility
	{
		/// <summary>
		/// Whether the knowledge item's pages lie within its reference's pages (both counted in numbers). Pages that can't be
		/// compared (no numbers, no reference, another numbering) are plausible. With <paramref name="showMessageBox"/> an
		/// implausible page range is shown to the user (<paramref name="messageBoxShown"/>).
		/// </summary>
		public static bool CheckPagePlausibility(KnowledgeItem knowledgeItem, IWin32Window owner, bool showMessageBox, out bool messageBoxShown)
		{
			messageBoxShown = false;
			var pageRange = knowledgeItem?.PageRange;
			var referencePageRange = knowledgeItem?.Reference?.PageRange;
			if (pageRange == null || referencePageRange == null || !pageRange.StartPage.Number.HasValue || !referencePageRange.StartPage.Number.HasValue) return true;
			if (pageRange.NumberingType != referencePageRange.NumberingType) return true;

			var referenceStart = referencePageRange.StartPage.Number.Value;
			var referenceEnd = referencePageRange.EndPage.Number ?? referenceStart;
			var start = pageRange.StartPage.Number.Value;
			var end = pageRange.EndPage.Number ?? start;
			if (start >= referenceStart && end <= referenceEnd) return true;

			if (showMessageBox)
			{
				MessageBox.Show(owner, $"The pages {pageRange} lie outside the pages of the reference ({referencePageRange}).", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				messageBoxShown = true;
			}
			return false;
		}
	}
}
