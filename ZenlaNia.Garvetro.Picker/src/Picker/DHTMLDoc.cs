namespace ZenlaNia.Garvetro.Picker
{
    /// <summary>
    /// Wraps this into some helper classes which can then be called from javascript.
    /// </summary>
    public class DHTMLDoc
    {
        /// <summary>
        /// The document whose window supplies the current event.
        /// </summary>
        private readonly mshtml.HTMLDocument _doc;

        /// <summary>
        /// Wraps the helper classes
        /// </summary>
        /// <param name="doc"></param>
        public DHTMLDoc(mshtml.HTMLDocument doc)
        {
            _doc = doc;
        }

        /// <summary>
        /// Allows scripting to directly interact with the Event object in IE.
        /// </summary>
        public mshtml.IHTMLEventObj Event
        {
            // This is read live from the window on each access, so it only holds the event while a
            // handler is running.
            get { return _doc.parentWindow.@event; }
        }
    }
}
