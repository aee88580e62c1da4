using System.Globalization;
using System.Resources;

namespace ZenlaNia.Garvetro.Shell.Controls.Help
{
	/// <summary>The texts of the help pane (HelpTexts.resx), read by the help context's name.</summary>
	public class HelpTexts
	{
		static ResourceManager _resourceManager;

		public static ResourceManager ResourceManager => _resourceManager ??= new ResourceManager(typeof(HelpTexts));

		public static CultureInfo Culture { get; set; }
	}
}
