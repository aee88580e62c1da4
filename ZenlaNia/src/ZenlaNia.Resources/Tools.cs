using System.Globalization;
using System.Resources;

namespace ZenlaNia.Resources
{
	/// <summary>The texts of Tools.resx, read by key in the current UI culture (or <see cref="Culture"/>).</summary>
	public class Tools
	{
		static ResourceManager _resourceManager;

		public static ResourceManager ResourceManager => _resourceManager ??= new ResourceManager("ZenlaNia.Resources.Tools", typeof(Tools).Assembly);

		public static CultureInfo Culture { get; set; }

		public static string DeleteGridRow => ResourceManager.GetString("DeleteGridRow", Culture);
		public static string FormatPublicationForm_FileMruList_Empty => ResourceManager.GetString("FormatPublicationForm_FileMruList_Empty", Culture);
	}
}
