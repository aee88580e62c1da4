/*
 * Wraps an MSHTML IHTMLElement together with its owning DHTMLDoc and exposes the element's click,
 * mouse-up and select-start handlers as .NET events. Each add accessor reads the element's handler
 * property. If a DHTMLEventHandler is already there, it reuses it; otherwise it installs a new one
 * built with the doc. The accessor then attaches the delegate to that handler's Handler event.
 * Each remove accessor detaches only when the installed handler is a DHTMLEventHandler.
 */
using System;
using mshtml;

namespace ZenlaNia.Garvetro.Picker {
    public class DHTMLElement {
        IHTMLElement elm;
        DHTMLDoc doc;

        /// <summary>
        /// Rejects any object that does not implement IHTMLElement by throwing a plain Exception,
        /// so elm is always castable once constructed.
        /// </summary>
        public DHTMLElement(DHTMLDoc d, object e) {
            if(!(e is IHTMLElement))
                throw new Exception("This is not a DHTMLelement!");

            doc = d;
            elm = (IHTMLElement)e;
        }

        #region Events

        public event DHTMLEvent onClick {
            add {
                DHTMLEventHandler h;

                // Reusing the installed handler lets several subscribers share one handler object;
                // assigning a fresh one each time would replace the property and drop earlier
                // subscribers.
                object eh = elm.onclick;
                if(eh.GetType() == typeof(DHTMLEventHandler))
                    h = (DHTMLEventHandler)eh;
                else
                    elm.onclick = h = new DHTMLEventHandler(doc);

                h.Handler += value;
            }
            remove {
                // If a different kind of handler object is installed, removal does nothing.
                object eh = elm.onclick;
                if(eh.GetType() == typeof(DHTMLEventHandler)) {
                    DHTMLEventHandler h = (DHTMLEventHandler)eh;
                    h.Handler -= value;
                }
            }
        }

        public event DHTMLEvent onMouseUp {
            add {
                DHTMLEventHandler h;

                object eh = elm.onmouseup;
                if(eh.GetType() == typeof(DHTMLEventHandler))
                    h = (DHTMLEventHandler)eh;
                else
                    elm.onmouseup = h = new DHTMLEventHandler(doc);

                h.Handler += value;
            }
            remove {
                object eh = elm.onmouseup;
                if(eh.GetType() == typeof(DHTMLEventHandler)) {
                    DHTMLEventHandler h = (DHTMLEventHandler)eh;
                    h.Handler -= value;
                }
            }
        }

        public event DHTMLEvent onSelectionStart {
            add {
                DHTMLEventHandler h;

                object eh = elm.onselectstart;
                if(eh.GetType() == typeof(DHTMLEventHandler))
                    h = (DHTMLEventHandler)eh;
                else
                    elm.onselectstart = h = new DHTMLEventHandler(doc);

                h.Handler += value;
            }
            remove {
                object eh = elm.onselectstart;
                if(eh.GetType() == typeof(DHTMLEventHandler)) {
                    DHTMLEventHandler h = (DHTMLEventHandler)eh;
                    h.Handler -= value;
                }
            }
        }

        #endregion

    }
}
