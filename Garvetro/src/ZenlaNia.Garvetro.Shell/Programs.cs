using System.IO;

namespace ZenlaNia.Garvetro.Shell
{
	/// <summary>Folders shared by the installed programs.</summary>
	public static class Programs
	{
		/// <summary>
		/// The application folder shared by all users (its Update folder is GarvetroFolder.GarvetroUpdate).
		/// </summary>
		public static string ApplicationFolderPathCommon => Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), "ZenlaNia Software", "Garvetro 6");
	}
}
