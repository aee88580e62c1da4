using System.Globalization;
using System.Resources;

namespace ZenlaNia.Resources
{
	/// <summary>The texts of StyleEditor.resx, read by key in the current UI culture (or <see cref="Culture"/>).</summary>
	public class StyleEditor
	{
		static ResourceManager _resourceManager;

		public static ResourceManager ResourceManager => _resourceManager ??= new ResourceManager("ZenlaNia.Resources.StyleEditor", typeof(StyleEditor).Assembly);

		public static CultureInfo Culture { get; set; }

		public static string CitationStyleAnalysisDialog_titleLabel => ResourceManager.GetString("CitationStyleAnalysisDialog_titleLabel", Culture);
	}
}
