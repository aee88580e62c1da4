using System;
using System.Runtime.InteropServices;
using mshtml;
using SHDocVw;

namespace ZenlaNia.Garvetro.IEPicker
{
    /// <summary>
    /// Lets the browser hand its site to the helper object (SetSite) and ask for it back.
    /// </summary>
    [ComImport, Guid("FC4801A3-2BA9-11CF-A229-00AA003D7352"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IObjectWithSite
    {
        [PreserveSig]
        int SetSite([MarshalAs(UnmanagedType.IUnknown)] object pUnkSite);

        [PreserveSig]
        int GetSite(ref Guid riid, [MarshalAs(UnmanagedType.IUnknown)] out object ppvSite);
    }

    /// <summary>
    /// Receives the browser's command calls, such as the toolbar button and menu entry of the picker.
    /// </summary>
    [ComImport, Guid("B722BCCB-4E68-101B-A2BC-00AA00404770"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IOleCommandTarget
    {
        void QueryStatus(Guid pguidCmdGroup, uint cCmds, ref OLECMD prgCmds, IntPtr pCmdText);

        void Exec(Guid pguidCmdGroup, uint nCmdID, OLECMDEXECOPT nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut);
    }

    /// <summary>
    /// Gives the window handle of a browser document, used as the owner of the picker's dialogs.
    /// </summary>
    [ComImport, Guid("00000114-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IOleWindow
    {
        void GetWindow(out IntPtr phwnd);
    }

    /// <summary>
    /// The COM service provider of a browser window, through which a frame's hosting browser is reached.
    /// </summary>
    [ComImport, Guid("6D5140C1-7436-11CE-8034-00AA006009FA"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IServiceProvider
    {
        void QueryService(ref Guid guidService, ref Guid riid, [MarshalAs(UnmanagedType.Interface)] out object ppvObject);
    }

    /// <summary>
    /// Draws a document into a device context; the picker uses it for the screenshot.
    /// </summary>
    [ComImport, Guid("3AF24292-0C96-11CE-A0CF-00AA00600AB8"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IViewObjectEx
    {
        void Draw(uint dwDrawAspect, int lindex, IntPtr pvAspect, IntPtr ptd, IntPtr hdcTargetDev, IntPtr hdcDraw, RECT2 lprcBounds, RECT2 lprcWBounds, IntPtr pfnContinue, int dwContinue);
    }

    /// <summary>
    /// A rectangle passed by pointer to <see cref="IViewObjectEx.Draw"/>.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class RECT2
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }

    /// <summary>
    /// A DHTML event handler; receives the event object of the page's window.
    /// </summary>
    public delegate void DHTMLEvent(IHTMLEventObj e);
}
