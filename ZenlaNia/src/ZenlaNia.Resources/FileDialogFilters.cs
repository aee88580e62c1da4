namespace ZenlaNia.Resources
{
	/// <summary>The texts of FileDialogFilters.resx, read by key in the current UI culture (or <see cref="Culture"/>).</summary>
	public class FileDialogFilters : ResourceTexts<FileDialogFilters>
	{
		/// <summary>
		/// Keys are matched exactly, including case (BibTeX, TeXFilter), and are only checked at
		/// run time. Each read looks the text up again in Culture.
		/// </summary>
		public static string BibTeX => ResourceManager.GetString("BibTeX", Culture);
		public static string Bibliographix => ResourceManager.GetString("Bibliographix", Culture);
		public static string Cover => ResourceManager.GetString("Cover", Culture);
		public static string FormatPublication => ResourceManager.GetString("FormatPublication", Culture);
		public static string GarvetroCacheExtension => ResourceManager.GetString("GarvetroCacheExtension", Culture);
		public static string GarvetroDefaultExtension => ResourceManager.GetString("GarvetroDefaultExtension", Culture);
		public static string LiteRat => ResourceManager.GetString("LiteRat", Culture);
		public static string TeXFilter => ResourceManager.GetString("TeXFilter", Culture);
	}
}
