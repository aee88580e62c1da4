using System.Drawing;

namespace ZenlaNia.Garvetro.Shell
{
	/// <summary>The icons of the knowledge items in the Shell: one colour a quotation type.</summary>
	public static class KnowledgeItemIcons
	{
		/// <summary>A 16x16 icon for the knowledge item's quotation type (a new bitmap each call).</summary>
		public static Bitmap GetIcon(this KnowledgeItem knowledgeItem)
		{
			Color color;
			switch (knowledgeItem.QuotationType)
			{
				case QuotationType.DirectQuotation: color = Color.SteelBlue; break;
				case QuotationType.IndirectQuotation: color = Color.MediumSeaGreen; break;
				case QuotationType.Summary: color = Color.DarkOrange; break;
				case QuotationType.Comment: color = Color.Goldenrod; break;
				case QuotationType.Idea: color = Color.Orchid; break;
				case QuotationType.Highlight: color = Color.Yellow; break;
				case QuotationType.AnnotatedPage: color = Color.SlateGray; break;
				default: color = Color.LightGray; break;
			}
			var bitmap = new Bitmap(16, 16);
			using (var graphics = Graphics.FromImage(bitmap))
			using (var brush = new SolidBrush(color))
			{
				graphics.FillRectangle(brush, 2, 2, 12, 12);
				graphics.DrawRectangle(Pens.DimGray, 2, 2, 11, 11);
			}
			return bitmap;
		}
	}
}
