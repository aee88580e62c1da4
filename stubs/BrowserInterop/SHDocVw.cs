// Stand-in for the SHDocVw COM interop types (the browser control and its events) used by the picker.
// Only the members the picker calls; the browser host (here the example program) implements them.
namespace SHDocVw
{
    public delegate void DWebBrowserEvents2_BeforeNavigate2EventHandler(object pDisp, ref object URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers, ref bool Cancel);

    public delegate void DWebBrowserEvents2_DocumentCompleteEventHandler(object pDisp, ref object URL);

    public interface DWebBrowserEvents2_Event
    {
        event DWebBrowserEvents2_BeforeNavigate2EventHandler BeforeNavigate2;
        event DWebBrowserEvents2_DocumentCompleteEventHandler DocumentComplete;
    }

    /// <summary>The legacy event interface; the picker only checks that the site offers it.</summary>
    public interface DWebBrowserEvents_Event
    {
    }

    public interface IWebBrowser2
    {
        object Document { get; }
        string LocationURL { get; }
        tagREADYSTATE ReadyState { get; }
    }

    /// <summary>The browser object that sites the picker.</summary>
    public abstract class WebBrowserClass : IWebBrowser2, DWebBrowserEvents_Event, DWebBrowserEvents2_Event
    {
        public abstract object Document { get; }
        public abstract string LocationURL { get; }
        public abstract tagREADYSTATE ReadyState { get; }
        public abstract event DWebBrowserEvents2_BeforeNavigate2EventHandler BeforeNavigate2;
        public abstract event DWebBrowserEvents2_DocumentCompleteEventHandler DocumentComplete;
    }

    public enum tagREADYSTATE
    {
        READYSTATE_COMPLETE = 4
    }

    public struct OLECMD
    {
        public uint cmdID;
        public OLECMDF cmdf;
    }

    [System.Flags]
    public enum OLECMDF
    {
        OLECMDF_SUPPORTED = 1,
        OLECMDF_ENABLED = 2
    }

    public enum OLECMDEXECOPT
    {
        OLECMDEXECOPT_DODEFAULT = 0
    }
}
