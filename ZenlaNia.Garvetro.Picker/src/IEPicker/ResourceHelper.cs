/*
 * Holds the culture chosen for the picker and, each time it is set, points the shared Resources
 * class at the resource manager for that culture's language. Languages without a case of their own
 * fall back to English resources.
 */
using System.Globalization;
using System.Runtime.InteropServices;

namespace ZenlaNia.Garvetro.IEPicker
{
	[ComVisible(false)]
	internal static class ResourceHelper
	{
		private static CultureInfo _activeCulture;

		internal static CultureInfo ActiveCulture
		{
			get
			{
				return _activeCulture;
			}
			set
			{
				_activeCulture = value;
				// The choice uses only the two-letter language code, so "pt-BR" and "pt-PT" both
				// select the Portuguese resources. Setting null throws here, since the language
				// name is read from the value.
				ApplyDefaultResourceManager(value.TwoLetterISOLanguageName);
			}
		}

		private static void ApplyDefaultResourceManager(string twoLetterISOLanguageName)
		{
			switch (twoLetterISOLanguageName)
			{
				case "de":
					{
						Properties.Resources.ResourceManager = Properties.Resources.ResourceManager;
						break;
					}
				case "es":
					{
						Properties.Resources.ResourceManager = Properties.Resources_es.ResourceManager;
						break;
					}
				case "fr":
					{
						Properties.Resources.ResourceManager = Properties.Resources_fr.ResourceManager;
						break;
					}
				case "it":
					{
						Properties.Resources.ResourceManager = Properties.Resources_it.ResourceManager;
						break;
					}
				case "pl":
					{
						Properties.Resources.ResourceManager = Properties.Resources_pl.ResourceManager;
						break;
					}
				case "pt":
					{
						Properties.Resources.ResourceManager = Properties.Resources_pt.ResourceManager;
						break;
					}
				// Any other code, such as "ja", selects the English resources.
				default:
					{
						Properties.Resources.ResourceManager = Properties.Resources_en.ResourceManager;
						break;
					}
			}
		}
	}
}
