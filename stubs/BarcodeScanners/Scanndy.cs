// Plain stand-in for SCANNDYDll.dll, the driver library of the Scanndy barcode scanner: a device, which is not
// rebuilt. The program declares its entries in ZenlaNia.Garvetro.UnsafeNativeMethods (a Windows DLL); this class of
// the scanner's own namespace is the nearer one, so BarcodeScannerScanndy calls it instead, as BarcodeScannerCS1504
// calls the csp2 stand-in. It stands for a machine with no scanner attached: no port answers, so a connection finds
// no scanner, and reading or clearing gets no data. Only the members that BarcodeScannerScanndy calls. Compiled into
// ZenlaNia.Garvetro (see its csproj).
namespace ZenlaNia.Garvetro.DataExchange
{
	internal static class UnsafeNativeMethods
	{
		/// <summary>The driver's status for a port or terminal on which no scanner answers (DR_NotConnected).</summary>
		const int NotConnected = 10;

		/// <summary>Opens the serial port of a scanner.</summary>
		internal static unsafe int initSCANNDYDll(int comInterface, int baudrate, char* paraString) => NotConnected;

		/// <summary>Closes the port.</summary>
		internal static void exitSCANNDYDll() { }

		internal static int isSCANNDYConnected(char[] nameBuffer) => NotConnected;

		/// <summary>Sends a command (CommandType: get the stored codes, clear the memory); no scanner takes it.</summary>
		internal static int setSCANNDYCommand(char[] nameBuffer, int cmd, ref int cmdData, char[] addData1, char[] addData2) => NotConnected;

		/// <summary>Copies a page of the stored codes; there is none.</summary>
		internal static int getSCANNDYData(char[] nameBuffer, int mem, int num, byte[] dataBuf) => NotConnected;

		/// <summary>1 when a terminal of that name answers.</summary>
		internal static int getSCANNDYVersion(char[] nameBuffer) => 0;
	}
}
