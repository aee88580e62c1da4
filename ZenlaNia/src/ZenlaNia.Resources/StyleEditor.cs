namespace ZenlaNia.Resources
{
	/// <summary>The texts of StyleEditor.resx, read by key in the current UI culture (or <see cref="Culture"/>).</summary>
	public class StyleEditor : ResourceTexts<StyleEditor>
	{
		public static string CitationStyleAnalysisDialog_titleLabel => ResourceManager.GetString("CitationStyleAnalysisDialog_titleLabel", Culture);
	}
}
