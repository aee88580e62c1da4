using System;

namespace ZenlaNia.Garvetro.IEPicker
{
    /// <summary>
    /// Provides commonly used GUIDs.
    /// </summary>
    abstract class ExplorerGUIDs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExplorerGUIDs"/> class.
        /// </summary>
        protected ExplorerGUIDs()
		{
        }

		/// <summary>
		/// GUID of the "IWebBrowserApp" interface
		/// </summary>
		public static readonly Guid IID_IWebBrowserApp = new Guid("{0002DF05-0000-0000-C000-000000000046}");

		/// <summary>
		/// GUID of the "IUnknown" interface
		/// </summary>
		public static readonly Guid IID_IUnknown = new Guid("{00000000-0000-0000-C000-000000000046}");
    }
}
