namespace ZenlaNia.Resources
{
	/// <summary>The texts of FormTexts.resx, read by key in the current UI culture (or <see cref="Culture"/>).</summary>
	public class FormTexts : ResourceTexts<FormTexts>
	{
		public static string ConvertProjectsDialog => ResourceManager.GetString("ConvertProjectsDialog", Culture);
		public static string CreateProjectDialog => ResourceManager.GetString("CreateProjectDialog", Culture);
		public static string MorePersonNameOptionsDialog => ResourceManager.GetString("MorePersonNameOptionsDialog", Culture);
		public static string SaveProjectAsNewDesktopLocalProjectDialog => ResourceManager.GetString("SaveProjectAsNewDesktopLocalProjectDialog", Culture);
		public static string StartFormInfoDialog => ResourceManager.GetString("StartFormInfoDialog", Culture);
	}
}
