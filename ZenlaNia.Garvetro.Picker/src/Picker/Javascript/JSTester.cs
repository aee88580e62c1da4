/*
 * Holds a Test entry point for an MSHTML window; its body is empty, so calling it does nothing.
 */
using mshtml;

#pragma warning disable 1591

namespace ZenlaNia.Garvetro.Picker.Javascript {
    using System.Windows.Forms;

    using ZenlaNia.Garvetro.Picker;
    using ZenlaNia.Garvetro.Picker.Dialogs;
    using ZenlaNia.Garvetro.Picker.Javascript;

    internal static class JSTester {
        internal static void Test(IHTMLWindow2 window) {
        }
    }
}
