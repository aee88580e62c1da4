using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace ZenlaNia.Garvetro.Citations
{
    /// <summary>
    /// Windows functions for the LyX pipe, formula pictures and the TeX editors' windows (Windows only).
    /// </summary>
    internal static class NativeMethods
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern SafeFileHandle CreateFile(string fileName, uint desiredAccess, uint shareMode, IntPtr securityAttributes, uint creationDisposition, uint flagsAndAttributes, IntPtr templateFile);

        [DllImport("gdiplus.dll")]
        internal static extern uint GdipEmfToWmfBits(IntPtr hEmf, uint bufferSize, byte[] buffer, int mappingMode, EmfToWmfBitsFlags flags);

        /// <summary>
        /// Renders a LaTeX formula into a GIF file (mimeTeX library).
        /// </summary>
        [DllImport("MimeTeX.dll", CharSet = CharSet.Ansi)]
        internal static extern int CreateGifFromEq(string expression, string fileName);

        /// <summary>Calls the callback for each top-level window (its handle) until it returns false.</summary>
        [DllImport("user32.dll")]
        internal static extern int EnumWindows(CallBack callback, IntPtr lParam);

        /// <summary>1 for a window with the visible style, else 0.</summary>
        [DllImport("user32.dll")]
        internal static extern int IsWindowVisible(IntPtr hWnd);

        /// <summary>The window's parent or owner; IntPtr.Zero for a top-level window without an owner.</summary>
        [DllImport("user32.dll")]
        internal static extern IntPtr GetParent(IntPtr hWnd);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        static extern bool IsIconic(IntPtr hWnd);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        static extern bool SetForegroundWindow(IntPtr hWnd);

        const int SW_RESTORE = 9;

        /// <summary>Brings another program's main window to the front (restored if minimized), so that keystrokes go to it.</summary>
        internal static void ActivateProcessByHandle(IntPtr hWnd)
        {
            if (IsIconic(hWnd)) ShowWindow(hWnd, SW_RESTORE);
            SetForegroundWindow(hWnd);
        }
    }

    internal enum EmfToWmfBitsFlags
    {
        EmfToWmfBitsFlagsDefault = 0
    }
}
