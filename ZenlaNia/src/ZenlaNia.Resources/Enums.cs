namespace ZenlaNia.Resources
{
	/// <summary>The texts of Enums.resx, read by key in the current UI culture (or <see cref="Culture"/>).</summary>
	public class Enums : ResourceTexts<Enums>
	{
		public static string KnownTaskName_EnterLocations => ResourceManager.GetString("KnownTaskName_EnterLocations", Culture);
		public static string KnownTaskName_Other => ResourceManager.GetString("KnownTaskName_Other", Culture);
		public static string KnownTaskName_Recall => ResourceManager.GetString("KnownTaskName_Recall", Culture);
		public static string KnownTaskName_WriteOrEditAbstract => ResourceManager.GetString("KnownTaskName_WriteOrEditAbstract", Culture);
	}
}
