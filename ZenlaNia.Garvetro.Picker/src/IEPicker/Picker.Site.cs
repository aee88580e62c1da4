using System;
using System.Runtime.InteropServices;
using SHDocVw;

namespace ZenlaNia.Garvetro.IEPicker
{
    /// <summary>
    /// The other half of the picker: the browser behind the site and the events the picker observes.
    /// </summary>
    public partial class Picker
    {
        /// <summary>
        /// The browser that sites the picker: the site itself, or the browser its service provider
        /// hands out.
        /// </summary>
        private WebBrowserClass IEfromSite(object site)
        {
            var browser = site as WebBrowserClass;
            if (browser != null)
                return browser;

            try
            {
                object ob;
                ((IServiceProvider)site).QueryService(ref IID_IWebBrowserApp, ref IID_IWebBrowser2, out ob);
                return (WebBrowserClass)Marshal.CreateWrapperOfType(ob, typeof(WebBrowserClass));
            }
            catch (Exception ex)
            {
                PickerEngine.Trace(ex, nameof(IEfromSite));
            }
            return null;
        }

        /// <summary>
        /// Starts (true) or stops (false) observing the browser's page loads and navigations and the
        /// page script's calls through the bridge.
        /// </summary>
        private void Observe(bool observe)
        {
            try
            {
                if (observe)
                {
                    AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
                    _webBrowser2Events.DocumentComplete += new DWebBrowserEvents2_DocumentCompleteEventHandler(Explorer_DocumentComplete);
                    _webBrowser2Events.BeforeNavigate2 += new DWebBrowserEvents2_BeforeNavigate2EventHandler(_webBrowser2Events_BeforeNavigate2);
                    _jsBridge.ShowContextMenuCalled += JsBridge_ShowContextMenuCalled;
                    _jsBridge.ShowHunterImportMenuCalled += JsBridge_ShowHunterImportMenuCalled;
                    _jsBridge.FetchRequestCalled += JsBridge_FetchRequestCalled;
                }
                else
                {
                    AppDomain.CurrentDomain.UnhandledException -= CurrentDomain_UnhandledException;
                    _jsBridge.ShowContextMenuCalled -= JsBridge_ShowContextMenuCalled;
                    _jsBridge.ShowHunterImportMenuCalled -= JsBridge_ShowHunterImportMenuCalled;
                    _jsBridge.FetchRequestCalled -= JsBridge_FetchRequestCalled;
                    if (_webBrowser2Events != null)
                    {
                        _webBrowser2Events.DocumentComplete -= new DWebBrowserEvents2_DocumentCompleteEventHandler(Explorer_DocumentComplete);
                        _webBrowser2Events.BeforeNavigate2 -= new DWebBrowserEvents2_BeforeNavigate2EventHandler(_webBrowser2Events_BeforeNavigate2);
                    }
                    // The browser is released; the next SetSite resolves it again.
                    _webBrowser2Events = null;
                    _webBrowser1Events = null;
                    _explorer = null;
                    _window = null;
                }
            }
            catch (Exception ex)
            {
                PickerEngine.Trace(ex, nameof(Observe));
            }
        }
    }
}
