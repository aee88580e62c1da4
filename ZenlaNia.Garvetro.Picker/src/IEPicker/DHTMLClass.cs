/*
 * Lets managed delegates handle the DHTML onclick, onmouseup and onselectstart events of an MSHTML
 * element. Adding a delegate reads the element's event property. If that property already holds a
 * DHTMLEventHandler, the delegate is combined into it; otherwise a new handler is created and
 * assigned to the property. The browser calls the handler through its DispId(0) Call method, which
 * gets the current event object from the document's window and passes it to every delegate.
 */
using System;
using System.Runtime.InteropServices;
using mshtml;

namespace ZenlaNia.Garvetro.IEPicker
{
    #region DHTMLDoc

    /// <summary>
    /// Use this class to automate a DHTML Document in C#
    /// </summary>
    [ComVisible(false)]
    internal class DHTMLDoc
    {
        private HTMLDocument _doc;

        internal DHTMLDoc(HTMLDocument doc) 
        {
            _doc = doc;
        }
        
	    /// <summary>
	    /// Gets the latest event in a DHTML window.
	    /// </summary>
        internal IHTMLEventObj Event
        {
            get
            {
                // The event object is read from the document's parent window when the getter runs,
                // so it reflects whichever event is being dispatched at that moment.
                return(((DispHTMLDocument)_doc).parentWindow.@event);
            }
        }
    }

    #endregion

    #region DHTMLElement

    /// <summary>
    /// Use this class to control a DHTML Element (e.g. &lt;body&gt;)
    /// </summary>
    [ComVisible(true)]
    public class DHTMLEventHandler
    {
        /// <summary>
        /// All delegates added through one element event share this multicast delegate; it is
        /// null once every subscriber has been removed.
        /// </summary>
        internal DHTMLEvent Handler;
        private DHTMLDoc document;

        internal DHTMLEventHandler(DHTMLDoc doc)
        {
            document = doc;	
        }

        /// <summary>
        /// DispId 0 makes Call the default member of the dispatch interface, so the browser invokes
        /// it when this object is assigned to an element event property.
        /// </summary>
        [DispId(0)]
        public void Call()
        { 
            // The guard covers the case where every delegate has been removed but the handler
            // object is still assigned to the element.
            if (Handler != null)
                Handler(document.Event);
        }
    }
    [ComVisible(false)]
    public class DHTMLElement
    {
        private IHTMLElement elm;
        private DHTMLDoc doc;

        internal DHTMLElement(DHTMLDoc d,object e) 
        {
            // Rejects anything not implementing IHTMLElement, so the cast below cannot fail.
            if (!(e is IHTMLElement))
                throw new Exception("This is not a DHTMLelement!");
     
            doc = d;
            elm = (IHTMLElement)e;
        }

        internal event DHTMLEvent onClick
        {
            add
            {
                object o = elm.onclick;
                DHTMLEventHandler eh;
                // An existing handler is reused so that several subscribers share one property.
                // Any other value in the property is overwritten by a new handler.
                if (o.GetType() == typeof(DHTMLEventHandler)) 
                    eh = (DHTMLEventHandler)o;
                else 
                    elm.onclick = eh = new DHTMLEventHandler(doc);
                eh.Handler += value;
            }
            remove
            {
                object o = elm.onclick;
                // Removal only acts when the property still holds a handler; the handler stays
                // assigned even after its delegate list becomes null.
                if (o.GetType() == typeof(DHTMLEventHandler))  ((DHTMLEventHandler)o).Handler -= value;
            }
        }

        internal event DHTMLEvent onMouseUp
        {
            add
            {
                object o = elm.onmouseup;
                DHTMLEventHandler eh;
                if (o.GetType() == typeof(DHTMLEventHandler)) 
                    eh = (DHTMLEventHandler)o;
                else 
                    elm.onmouseup = eh = new DHTMLEventHandler(doc);
                eh.Handler += value;
            }
            remove
            {
                object o = elm.onmouseup;
                if (o.GetType() == typeof(DHTMLEventHandler))  ((DHTMLEventHandler)o).Handler -= value;
            }
        }

        internal event DHTMLEvent onSelectionStart
        {
            add
            {
                object o = elm.onselectstart;
                DHTMLEventHandler eh;
                if (o.GetType() == typeof(DHTMLEventHandler)) 
                    eh = (DHTMLEventHandler)o;
                else 
                    elm.onselectstart = eh = new DHTMLEventHandler(doc);
                eh.Handler += value;
            }
            remove
            {
                object o = elm.onselectstart;
                if (o.GetType() == typeof(DHTMLEventHandler))  ((DHTMLEventHandler)o).Handler -= value;
            }
        }
    }

    #endregion
}
