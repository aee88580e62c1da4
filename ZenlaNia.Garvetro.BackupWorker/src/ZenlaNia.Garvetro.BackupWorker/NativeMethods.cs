using System;
using System.Runtime.InteropServices;

namespace ZenlaNia.Garvetro.BackupWorker
{
    /// <summary>
    /// The user32 calls that find the running worker and pass WM_COPYDATA messages to it.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// COPYDATASTRUCT: lpData points to cbData bytes that the system copies into the receiving
        /// process for the duration of the message.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct CopyDataStruct
        {
            public IntPtr dwData;
            public int cbData;
            public IntPtr lpData;
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        internal static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        internal static extern IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, ref CopyDataStruct lParam);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool ReplyMessage(IntPtr lResult);
    }
}
