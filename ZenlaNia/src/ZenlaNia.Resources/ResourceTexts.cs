using System.Globalization;
using System.Resources;

namespace ZenlaNia.Resources
{
	/// <summary>
	/// What every texts class of a .resx holds: the resource manager of the .resx named as the class, and the culture its
	/// texts are read in (null: the current UI culture).
	/// </summary>
	public abstract class ResourceTexts<T> where T : ResourceTexts<T>
	{
		static ResourceManager _resourceManager;

		public static ResourceManager ResourceManager => _resourceManager ??= new ResourceManager(typeof(T).FullName, typeof(T).Assembly);

		public static CultureInfo Culture { get; set; }
	}
}
