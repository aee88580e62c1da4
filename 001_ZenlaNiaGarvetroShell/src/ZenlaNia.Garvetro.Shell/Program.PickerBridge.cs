namespace ZenlaNia.Garvetro.Shell
{
	// The picker pipe server runs while the program runs: left out of the build with PickerBridge.cs (see the Remove lines in
	// Garvetro.csproj).
	public static partial class Program
	{
		static partial void InitializePickerBridge() => PickerBridge.InitializePipeServer();

		static partial void ClosePickerBridge() => PickerBridge.ClosePipeServer();
	}
}
