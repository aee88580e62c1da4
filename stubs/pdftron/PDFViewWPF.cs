// Stand-in for PDFTron's PDFNet SDK (commercial, not served): the page view modes of its WPF PDF viewer, which the
// preview pane reads and sets on its PDF view (the view itself is not rebuilt). Written from those callers.
namespace pdftron.PDF
{
	public class PDFViewWPF
	{
		public enum PageViewMode
		{
			/// <summary>The zoom factor that was set.</summary>
			e_zoom,
			/// <summary>The whole page fits into the view.</summary>
			e_fit_page,
			/// <summary>The page's width fits the view.</summary>
			e_fit_width
		}
	}
}
