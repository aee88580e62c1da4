using System.Globalization;
using System.Resources;

namespace ZenlaNia.Garvetro.Picker.Helper
{
	internal static class ResourceHelper
	{
		#region Fields

		private static CultureInfo _activeCulture;

		#endregion

		#region Properties

		/// <summary>
		///     Gets or sets the current active interface <see cref="System.Globalization.CultureInfo" />.
		/// </summary>
		internal static CultureInfo ActiveCulture
		{
			get { return _activeCulture; }
			set
			{
				_activeCulture = value;
				// The language switch runs on every assignment, so the culture must not be null;
				// only the two-letter name decides the resource set.
				ApplyDefaultResourceManager(value.TwoLetterISOLanguageName);
			}
		}

		#endregion

		#region Methods

		/// <summary>
		///     Sets the ResourceManager of the picker resources for the given language.
		/// </summary>
		private static void ApplyDefaultResourceManager(string twoLetterISOLanguageName)
		{
			switch (twoLetterISOLanguageName)
			{
				case "de":
					// German uses the default neutral resources; every other language falls back
					// to the English set.
					ZenlaNia.Garvetro.Picker.Properties.Resources.ResourceManager = new ResourceManager("ZenlaNia.Garvetro.Picker.Properties.Resources", typeof(ZenlaNia.Garvetro.Picker.Properties.Resources).Assembly);
					break;

				default:
					ZenlaNia.Garvetro.Picker.Properties.Resources.ResourceManager = ZenlaNia.Garvetro.Picker.Properties.Resources_en.ResourceManager;
					break;
			}
		}

		#endregion
	}
}
