namespace ZenlaNia.Garvetro.Shell
{
	// The picker pipe server runs while the program runs: left out of the build with PickerBridge.cs (see the Remove lines in
	// Garvetro.csproj).
	public static partial class Program
	{
		// The communication window opens on the program's thread: the pickers look for it, and it carries out their requests.
		static partial void InitializePickerBridge()
		{
			GarvetroCommunicationWindow.Open();
			PickerBridge.InitializePipeServer();
		}

		static partial void ClosePickerBridge()
		{
			PickerBridge.ClosePipeServer();
			GarvetroCommunicationWindow.CloseWindow();
		}
	}
}
