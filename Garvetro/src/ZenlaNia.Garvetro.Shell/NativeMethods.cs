using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ZenlaNia.Garvetro.Shell
{
	/// <summary>The Shell's calls into the operating system.</summary>
	internal static partial class NativeMethods
	{
		[DllImport("user32.dll", EntryPoint = "EnableWindow")]
		[return: MarshalAs(UnmanagedType.Bool)]
		static extern bool EnableWindowNative(IntPtr hWnd, [MarshalAs(UnmanagedType.Bool)] bool enable);

		/// <summary>
		/// Lets a window take the user's input, or not (its children with it). Where there is no user32 (Mono on Linux), the
		/// window's control is enabled or disabled instead.
		/// </summary>
		internal static bool EnableWindow(IntPtr hWnd, bool enable)
		{
			if (System.Environment.OSVersion.Platform == PlatformID.Win32NT)
				return EnableWindowNative(hWnd, enable);
			var control = Control.FromHandle(hWnd);
			if (control == null) return false;
			var wasDisabled = !control.Enabled;
			control.Enabled = enable;
			return wasDisabled;
		}
	}
}
