using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace ZenlaNia.Garvetro.Citations
{
    /// <summary>
    /// Windows functions for the LyX pipe and formula pictures (Windows only).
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
    }

    internal enum EmfToWmfBitsFlags
    {
        EmfToWmfBitsFlagsDefault = 0
    }
}
