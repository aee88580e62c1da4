/*
 * Adapts a delegate into an object whose default dispatch member passes the document window's
 * current event to that delegate.
 */
using System.Runtime.InteropServices;

namespace ZenlaNia.Garvetro.IEPicker
{
    public class DOMEventHandler
    {
        public DHTMLEvent Handler;
        private mshtml.DispHTMLDocument Document;

        public DOMEventHandler(mshtml.DispHTMLDocument doc)
        {
            Document = doc;
        }

        [DispId(0)]
        public void Call()
        {
            Handler(Document.parentWindow.@event);
        }
    }
}
