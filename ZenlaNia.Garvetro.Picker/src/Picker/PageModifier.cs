/*
 * Runs the ISBN detector script from HunterResources in a browser window through MSHTML, then
 * calls its detectISBNNodes function on the document's script object by late binding. Failures
 * while injecting are traced, but a failure of the call itself is swallowed.
 */
using System;

using System.Reflection;

namespace ZenlaNia.Garvetro.Picker
{
    public class PageModifier
    {
        #region Properties

        private bool _cancel;

        #endregion

        #region Methods
        public PageModifier()
        {
            
        }

        private void FindIsbn(object script)
        {
            try
            {
                script.GetType().InvokeMember("detectISBNNodes", BindingFlags.InvokeMethod, null, script, null);                
            }
            catch
            {
            }
        }

        internal void Start(mshtml.IHTMLWindow2 window)
        {
            try
            {
                window.execScript(Hunters.Javascript.HunterResources.ISBNDetector, "javascript");
                // Read after execScript so that the object includes the injected function.
                object script = window.document.Script;
                this.FindIsbn(script);
            }
            catch (Exception ex)
            {
                PickerEngine.Trace(ex);
            }
        }
        #endregion
    }
}
