/*
 * Wraps a raw window handle as an IWin32Window, so that WinForms code which needs an owner window
 * can use it.
 */
using System;
using System.Windows.Forms;

namespace ZenlaNia.Garvetro.Picker
{
	public class WindowWrapper : IWin32Window
	{
		#region Field

		private IntPtr _hwnd;

		#endregion

		#region Constructors

		public WindowWrapper(IntPtr handle)
		{
			_hwnd = handle;
		}

		#endregion

		#region Properties

		public IntPtr Handle => _hwnd;

		#endregion
	}
}
