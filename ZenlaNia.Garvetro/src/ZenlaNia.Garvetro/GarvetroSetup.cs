using System;
using System.Diagnostics;
using System.IO;

namespace ZenlaNia.Garvetro
{
	/// <summary>
	/// The program's installation: changing, repairing or copying it to a removable drive is the work of the setup program
	/// (Setup.exe) beside the program, which these start. Where it is not there (as on a machine without the installer)
	/// the start fails with a FileNotFoundException naming it.
	/// </summary>
	public class GarvetroSetup
	{
		public void RunUSBInstallation() => Run("/usb");

		public void ChangeInstallation() => Run("/modify");

		public void RepairInstallation() => Run("/repair");

		static void Run(string arguments)
		{
			var setup = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Setup.exe");
			if (!File.Exists(setup)) throw new FileNotFoundException("The setup program is not installed.", setup);
			Process.Start(setup, arguments);
		}
	}
}
