using System;

namespace ZenlaNia.Pdf.Analysis
{
	/// <summary>
	/// A quadrilateral on a page of a PDF document (in PDF points), such as one line of a highlighted text; the
	/// preview pane maps a selection's quads to page numbers and tests whether one annotation covers another.
	/// </summary>
	public class Quad
	{
		/// <summary>How far (in points) a quad may stick out of another and still count as inside it when tolerated.</summary>
		const double Tolerance = 2;

		public Quad(int pageIndex, double x1, double y1, double x2, double y2, double x3, double y3, double x4, double y4)
		{
			PageIndex = pageIndex;
			Left = Math.Min(Math.Min(x1, x2), Math.Min(x3, x4));
			Right = Math.Max(Math.Max(x1, x2), Math.Max(x3, x4));
			Bottom = Math.Min(Math.Min(y1, y2), Math.Min(y3, y4));
			Top = Math.Max(Math.Max(y1, y2), Math.Max(y3, y4));
		}

		/// <summary>The page the quad lies on (from 1).</summary>
		public int PageIndex { get; }

		// The quad's bounds.
		double Left { get; }
		double Right { get; }
		double Bottom { get; }
		double Top { get; }

		/// <summary>
		/// True if <paramref name="quad"/> lies on the same page within this quad's bounds; with
		/// <paramref name="tolerant"/> it may stick out by a little (selections and highlights of one line differ slightly).
		/// </summary>
		public bool Contains(Quad quad, bool tolerant)
		{
			if (quad is null || quad.PageIndex != PageIndex) return false;
			var margin = tolerant ? Tolerance : 0;
			return quad.Left >= Left - margin && quad.Right <= Right + margin && quad.Bottom >= Bottom - margin && quad.Top <= Top + margin;
		}
	}
}
