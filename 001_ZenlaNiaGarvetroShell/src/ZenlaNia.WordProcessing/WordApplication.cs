using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;

namespace ZenlaNia.WordProcessing
{
	/// <summary>
	/// The Microsoft Word that runs on this machine, if any: the format publication form asks it to close a manuscript it
	/// holds open.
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

		/// <summary>The documents that the running Word has open; none when Word does not run or cannot be reached.</summary>
		public static IEnumerable<Microsoft.Office.Interop.Word.Document> Documents
		{
			get
			{
				Microsoft.Office.Interop.Word.Application application;

				try
				{
					application = Marshal.GetActiveObject("Word.Application") as Microsoft.Office.Interop.Word.Application;
				}
				catch (Exception exception) when (exception is COMException || exception is NotImplementedException || exception is NotSupportedException)
				{
					application = null;
				}

				if (application == null)
					return Enumerable.Empty<Microsoft.Office.Interop.Word.Document>();

				return application.Documents.Cast<Microsoft.Office.Interop.Word.Document>().ToList();
			}
		}
	}
}
