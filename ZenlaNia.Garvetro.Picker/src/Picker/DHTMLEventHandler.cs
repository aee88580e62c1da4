using System.Runtime.InteropServices;

namespace ZenlaNia.Garvetro.Picker
{
    /// <summary>
    /// Wrapper for an event on IE
    /// </summary>
    public class DHTMLEventHandler
    {
        //Helper for all events
        public DHTMLEvent Handler;
        //Document to pass in.
        private readonly DHTMLDoc document;

        /// <summary>
        /// pass in the DHTMLDoc object.
        /// </summary>
        public DHTMLEventHandler(DHTMLDoc doc)
        {
            // This document provides the event object that is passed to Handler on each call.
            document = doc;
        }

        /// <summary>
        /// Call the generic Handler.
        /// </summary>
        [DispId(0)]
        public void Call()
        {
            // DispId 0 makes Call the default member, so script invoking the object runs it. If
            // Handler is unassigned, nothing runs.
            DHTMLEvent handler = Handler;
            if (handler != null) handler(document.Event);
        }
    }
}
