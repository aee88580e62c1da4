/*
 * Caches four on/off settings in nullable static fields, loading each from the current user's
 * registry on first read and writing it back on every set. GetRegVal and SetRegVal open a
 * writeable HKCU handle from IEGetWriteableHKCU when PickerEngine reports a protected-mode
 * process, and open HKCU directly otherwise. A missing value or failed read counts as true, so
 * settings default to on.
 */
using Microsoft.Win32;
using System;

namespace ZenlaNia.Garvetro.IEPicker
{
	[System.Runtime.InteropServices.ComVisible( false )]
    class PickerSettings
    {
		static internal bool DetectIsbnDoi
		{
			get {
				if(!_detectIsbnDoi.HasValue)
					_detectIsbnDoi = GetRegVal("DetectIsbnDoi");

				// Once filled, the cache is returned without rereading the registry, so later
				// changes made elsewhere are not seen by this process.
				return _detectIsbnDoi == true;
			}
			set {
				// The cache is updated before the write, so a failed write still changes the value
				// for this process.
				_detectIsbnDoi = value;
				SetRegVal("DetectIsbnDoi", value.ToString());
			}
		}
		private static bool? _detectIsbnDoi;

		public static bool EnableTrace
		{
			get
			{
				if(!_enableTrace.HasValue)
					_enableTrace = GetRegVal("EnableTrace");

				return _enableTrace == true;
			}
			set
			{
				_enableTrace = value;
				SetRegVal("EnableTrace", value.ToString());
			}
		}
		
		static internal bool EnableHunter
		{
			get
			{
				if (!_enableHunter.HasValue)
					_enableHunter = GetRegVal("EnableHunter");

				return _enableHunter == true;
			}
			set
			{
				_enableHunter = value;
				SetRegVal("EnableHunter", value.ToString());
			}
		}
		private static bool? _enableHunter;
		private static bool? _enableTrace;


		static internal bool ShowImportMsgBox
		{
			get
			{
				if (!_showImportMsgBox.HasValue)
					_showImportMsgBox = GetRegVal("ShowImportMsgBox");

				return _showImportMsgBox == true;
			}
			set
			{
				_showImportMsgBox = value;
				SetRegVal("ShowImportMsgBox", value.ToString());
			}
		}
		private static bool? _showImportMsgBox;

		private static void SetRegVal(string name, string value)
		{
			// Every failure is swallowed, so setters never throw.
			try
			{
				RegistryKey key;

				if (PickerEngine.IEIsProtectedModeProcess)//In protected mode the process can't write to HKCU directly.
				{ //get handle to a HKCU-key where the process is allowed to write:
					IntPtr pvKey = IntPtr.Zero;
					if(NativeMethods.IEGetWriteableHKCU(ref pvKey) == 0) //returns 0 for success (ERROR_SUCCESS)
						key = RegistryKey.FromHandle(new Microsoft.Win32.SafeHandles.SafeRegistryHandle(pvKey, true));
					else
					{
						PickerEngine.Trace("IEIsProtectedModeProcess, but IEGetWriteableHKCU failed!", "SetRegVal");
						return;
					}
				}
				else
					key = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Default);

				// Opened for writing, and created when absent, so the first save of any setting
				// makes the key.
				var regKey = key.OpenSubKey(_regKeyName, true);
				if (regKey == null)
				{
					regKey = key.CreateSubKey(_regKeyName);
				}
				regKey.SetValue(name, value);
				key.Close();
			}
			catch { }
		}
		private static bool GetRegVal(string name)
		{
			try
			{
				RegistryKey key;

				if (PickerEngine.IEIsProtectedModeProcess)//In protected mode the process can't access HKCU directly.
				{ //get handle to a HKCU-key where the process is allowed to read/write:
					IntPtr pvKey = IntPtr.Zero;
					if(NativeMethods.IEGetWriteableHKCU(ref pvKey) == 0) //returns 0 for success (ERROR_SUCCESS)
						key = RegistryKey.FromHandle(new Microsoft.Win32.SafeHandles.SafeRegistryHandle(pvKey, true));
					else
					{
						PickerEngine.Trace("IEIsProtectedModeProcess, but IEGetWriteableHKCU failed!", "GetRegVal");
						return true;
					}
					// Reading creates the subkey under the writeable handle if it is absent.
					key = key.CreateSubKey(_regKeyName);
				}
				else
					key = Registry.CurrentUser.CreateSubKey(_regKeyName);

				var result = key.GetValue(name);
				// Absent gives true, "False" gives false, and any other string, such as "1", also
				// gives false.
				return result == null || result.ToString() == "True";
			}
			catch 
			{
				return true;
			} 
		}

		/// <summary>
		/// Relative path, resolved under HKCU or the protected-mode writeable key.
		/// </summary>
		static string _regKeyName = @"Software\ZenlaNia Software\Garvetro 4\Garvetro Picker\Internet Explorer";
	}	
}
