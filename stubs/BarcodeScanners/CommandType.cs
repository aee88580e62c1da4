// Stand-in for the command codes of the SCANNDY scanner SDK (SCANNDYDll.dll, a device library
// that is not rebuilt), which the program passes to setSCANNDYCommand: clear the scanner's
// memory, and get the stored codes. Compiled into ZenlaNia.Garvetro (see its csproj).
namespace ZenlaNia.Garvetro.DataExchange
{
	internal static class CommandType
	{
		internal const int CLEAR = 1;
		internal const int GET = 2;
	}
}
