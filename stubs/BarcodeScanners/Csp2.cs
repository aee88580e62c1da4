// Plain stand-in for csp2 (csp200dll.dll), the driver library of the CS1504 and Opticon barcode
// scanners: a device, which is not rebuilt. It stands for a machine with no scanner attached: no
// serial port answers, so a port check finds no scanner, there is no data to read, and clearing
// fails. Only the members that BarcodeScannerCS1504 calls. Compiled into ZenlaNia.Garvetro (see
// its csproj), because the scanner class calls it as its own NativeMethods.
namespace ZenlaNia.Garvetro.DataExchange
{
	internal static partial class NativeMethods
	{
		/// <summary>The driver's status for a port on which no device answers.</summary>
		const int CommunicationsError = -1;

		/// <summary>Opens the serial port of a scanner.</summary>
		internal static int csp2Init(int port) => CommunicationsError;

		/// <summary>Reads the scanner's stored barcodes; the number of packets, 0 with none.</summary>
		internal static int csp2ReadData() => 0;

		/// <summary>Copies one packet of the data read; there is none.</summary>
		internal static int csp2GetPacket(byte[] packetData, int barcodeNumber, int maxLength) => CommunicationsError;

		/// <summary>Clears the scanner's memory.</summary>
		internal static int csp2ClearData() => CommunicationsError;

		/// <summary>Closes the serial port.</summary>
		internal static int csp2Restore() => 0;

		/// <summary>Switches the scanner off.</summary>
		internal static int csp2PowerDown() => CommunicationsError;
	}
}
