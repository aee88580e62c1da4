namespace ZenlaNia.Resources
{
	/// <summary>The texts of Tools.resx, read by key in the current UI culture (or <see cref="Culture"/>).</summary>
	public class Tools : ResourceTexts<Tools>
	{
		public static string DeleteGridRow => ResourceManager.GetString("DeleteGridRow", Culture);
		public static string FormatPublicationForm_FileMruList_Empty => ResourceManager.GetString("FormatPublicationForm_FileMruList_Empty", Culture);
	}
}
