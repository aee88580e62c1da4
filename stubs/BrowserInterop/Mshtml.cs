// Stand-in for the mshtml COM interop types (the browser's HTML document object model) used by the
// picker. Only the members the picker calls; the browser host (here the example's page model) implements them.
namespace mshtml
{
    /// <summary>The document of a page or frame (dispatch view).</summary>
    public interface DispHTMLDocument
    {
        IHTMLElement body { get; }
        IHTMLElement documentElement { get; }
        FramesCollection frames { get; }
        string lastModified { get; }
        object location { get; }
        object onmousedown { get; set; }
        IHTMLWindow2 parentWindow { get; }
        IHTMLSelectionObject selection { get; }
        string title { get; }
        string url { get; }
        IHTMLElementCollection getElementsByTagName(string v);
    }

    /// <summary>The document class interface the browser hands out as <c>Document</c>.</summary>
    public interface HTMLDocument : DispHTMLDocument
    {
    }

    public interface IHTMLDocument2
    {
        FramesCollection frames { get; }
        IHTMLWindow2 parentWindow { get; }
        /// <summary>The page's script namespace; its global functions are called late-bound.</summary>
        object Script { get; }
        IHTMLSelectionObject selection { get; }
    }

    public interface IHTMLWindow2
    {
        IHTMLDocument2 document { get; }
        IHTMLEventObj @event { get; }
        object execScript(string code, string language);
    }

    public interface FramesCollection
    {
        int length { get; }
        object item(ref object pvarIndex);
    }

    public interface IHTMLElement
    {
        string innerHTML { get; set; }
        object onclick { get; set; }
        object onmouseup { get; set; }
        object onselectstart { get; set; }
        IHTMLElement parentElement { get; }
        string tagName { get; }
        object getAttribute(string strAttributeName, int lFlags);
    }

    public interface IHTMLElementCollection
    {
        int length { get; }
        object item(object name, object index);
    }

    /// <summary>A head element; the picker reads its markup.</summary>
    public abstract class HTMLHeadElementClass : IHTMLElement
    {
        public abstract string innerHTML { get; set; }
        public abstract object onclick { get; set; }
        public abstract object onmouseup { get; set; }
        public abstract object onselectstart { get; set; }
        public abstract IHTMLElement parentElement { get; }
        public abstract string tagName { get; }
        public abstract object getAttribute(string strAttributeName, int lFlags);
    }

    public interface IHTMLEventObj
    {
        int button { get; }
        IHTMLElement srcElement { get; }
    }

    public interface IHTMLLocation
    {
        string href { get; }
    }

    public interface IHTMLSelectionObject
    {
        string type { get; }
        object createRange();
    }

    public interface IHTMLTxtRange
    {
        string text { get; }
        bool execCommand(string cmdID, bool showUI, object value);
        object queryCommandValue(string cmdID);
    }
}
