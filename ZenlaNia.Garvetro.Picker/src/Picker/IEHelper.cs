/*
 * Opens a URL in a new tab of the given browser by calling Navigate2 with the new-tab flag; any
 * failure is traced instead of thrown.
 */
using System;
using mshtml;
using SHDocVw;
using ZenlaNia.Garvetro.Picker.Definitions;

namespace ZenlaNia.Garvetro.Picker
{
	internal class IEHelper
	{
		#region Constructors

		internal IEHelper()
		{
		}

		#endregion

		#region Methods

		internal static void OpenUrlInNewTab(WebBrowserClass explorer, object url)
		{
			try
			{
				object emptyObject = null;
				object flags = BrowserNavConstants.navOpenInNewTab;
				explorer.Navigate2(ref url, ref flags, ref emptyObject, ref emptyObject, ref emptyObject);
			}
			catch( Exception e )
			{
				PickerEngine.Trace(e);
			}
		}

		#endregion
	}
}
