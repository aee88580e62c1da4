/*
 * Declares P/Invoke entry points into the native SCANNDYDll.dll library for setup with an
 * interface number, baud rate and parameter string, shutdown, connection check, commands, data
 * reads and version query. The four calls after setup take a char buffer, and all but the exit
 * call return an int.
 */
using System.Runtime.InteropServices;

namespace ZenlaNia.Garvetro
{
    internal class UnsafeNativeMethods
    {
        /// <summary>
        /// The char* argument needs an unsafe context, and the caller must keep the buffer pinned
        /// for the call.
        /// </summary>
        [DllImport("SCANNDYDll.dll", EntryPoint = "initSCANNDYDll")]
        internal static extern unsafe int initSCANNDYDll(int comInterface, int baudrate, char* paraString);

        [DllImport("SCANNDYDll.dll", EntryPoint = "exitSCANNDYDll")]
        internal static extern void exitSCANNDYDll();

        [DllImport("SCANNDYDll.dll", EntryPoint = "isSCANNDYConnected")]
        internal static extern int isSCANNDYConnected(char[] nameBuffer);

        [DllImport("SCANNDYDll.dll", EntryPoint = "setSCANNDYCommand")]
        internal static extern int setSCANNDYCommand(char[] nameBuffer, int cmd, ref int cmdData, char[] addData1, char[] addData2);

        [DllImport("SCANNDYDll.dll", EntryPoint = "getSCANNDYData")]
        internal static extern int getSCANNDYData(char[] nameBuffer, int mem, int num, byte[] dataBuf);

        [DllImport("SCANNDYDll.dll", EntryPoint = "getSCANNDYVersion")]
        internal static extern int getSCANNDYVersion(char[] nameBuffer);
    }
}
