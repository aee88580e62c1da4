using System;
using System.IO;
using Microsoft.Win32;

namespace ZenlaNia.Garvetro.Shell
{
	/// <summary>The program's settings in the registry that other programs' components read.</summary>
	public static class RegistryHelper
	{
		const string BrowserEmulationKey = @"Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION";

		/// <summary>The browser control's emulation that the program asks for: the newest document mode (11, edge).</summary>
		public const int BrowserEmulation = 11001;

		/// <summary>
		/// Makes the web browser control show pages in the newest document mode for this program (the per-program
		/// FEATURE_BROWSER_EMULATION value of the current user), unless it is set so already.
		/// </summary>
		public static void ValidateBrowserEmulation()
		{
			var exeName = Path.GetFileName(System.Reflection.Assembly.GetEntryAssembly()?.Location ?? AppDomain.CurrentDomain.FriendlyName);
			try
			{
				using (var key = Registry.CurrentUser.CreateSubKey(BrowserEmulationKey))
				{
					if (key == null || (key.GetValue(exeName) is int value && value == BrowserEmulation)) return;
					key.SetValue(exeName, BrowserEmulation, RegistryValueKind.DWord);
				}
			}
			catch (Exception exception) when (exception is UnauthorizedAccessException || exception is System.Security.SecurityException || exception is IOException)
			{
				// Without the right to write it the browser keeps its default mode.
			}
		}
	}
}
