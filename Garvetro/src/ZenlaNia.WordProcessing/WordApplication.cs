using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;

namespace ZenlaNia.WordProcessing
{
	/// <summary>
	/// The Microsoft Word that runs on this machine, if any: the format publication form asks it to close a manuscript it
	/// holds open; a composer's data object dropped or pasted into it takes the font of its selection.
	/// </summary>
	public static class WordApplication
	{
		/// <summary>True while a Word process runs.</summary>
		public static bool IsRunning
		{
			get
			{
				try
				{
					return Process.GetProcessesByName("WINWORD").Any();
				}
				catch (InvalidOperationException)
				{
					return false;
				}
			}
		}

		/// <summary>True while the window under the mouse pointer is Word's (a drop or paste into Word).</summary>
		public static bool IsUnderMousePointer
		{
			get
			{
				try
				{
					var window = WindowFromPoint(System.Windows.Forms.Control.MousePosition);
					if (window == IntPtr.Zero)
						return false;
					GetWindowThreadProcessId(window, out var processId);
					return string.Equals(Process.GetProcessById((int)processId).ProcessName, "WINWORD", StringComparison.OrdinalIgnoreCase);
				}
				// No Windows user interface (Mono elsewhere), or the window's process has ended meanwhile.
				catch (Exception exception) when (exception is DllNotFoundException || exception is EntryPointNotFoundException || exception is ArgumentException || exception is InvalidOperationException)
				{
					return false;
				}
			}
		}

		/// <summary>The running Word; null when Word does not run or cannot be reached.</summary>
		public static Microsoft.Office.Interop.Word.Application RunningInstance
		{
			get
			{
				try
				{
					return Marshal.GetActiveObject("Word.Application") as Microsoft.Office.Interop.Word.Application;
				}
				catch (Exception exception) when (exception is COMException || exception is NotImplementedException || exception is NotSupportedException)
				{
					return null;
				}
			}
		}

		/// <summary>The documents that the running Word has open; none when Word does not run or cannot be reached.</summary>
		public static IEnumerable<Microsoft.Office.Interop.Word.Document> Documents
		{
			get
			{
				var application = RunningInstance;

				if (application == null)
					return Enumerable.Empty<Microsoft.Office.Interop.Word.Document>();

				return application.Documents.Cast<Microsoft.Office.Interop.Word.Document>().ToList();
			}
		}

		[DllImport("user32.dll")]
		static extern IntPtr WindowFromPoint(System.Drawing.Point point);

		[DllImport("user32.dll")]
		static extern uint GetWindowThreadProcessId(IntPtr window, out uint processId);
	}
}
