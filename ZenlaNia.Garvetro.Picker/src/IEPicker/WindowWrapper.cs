using System;
using System.Runtime.InteropServices;

namespace ZenlaNia.Garvetro.IEPicker
{
	/// <summary>
	/// Gives an existing native window handle to Windows Forms APIs that take an owner, so dialogs
	/// open over that window.
	/// </summary>
	[ComVisible(false)]
	public class WindowWrapper : System.Windows.Forms.IWin32Window
	{
		//Wir speichern die HWND f³r unser Fenster, damit wir sie in der Property Handle wieder zurueckgeben k÷nnen.
		private IntPtr _hwnd;

		//Wir ³bergeben dem WindowWrapper das HWND in seinem Konstruktor.
		public WindowWrapper(IntPtr handle)
		{
			_hwnd = handle;
		}

		//Wir implementieren das Interface IWin32Window wie gefordert. 
		public IntPtr Handle
		{
			get
			{
				return _hwnd;
			}
		}
	}
}
