using System;
using Microsoft.Office.Interop.Word;

namespace ZenlaNia.Garvetro.WordAddIn.Interop
{
	/// <summary>
	/// Runs the VBA macros of the add-in's Word template in the document's Word (COM: only with Word).
	/// A failed run returns the default value and leaves its exception in <see cref="LastException"/>.
	/// </summary>
	public static class VBABridge
	{
		/// <summary>The exception of the last failed run; null after a run that succeeded.</summary>
		public static Exception LastException { get; private set; }

		public static T Run<T>(Document document, WordMacro macro, params object[] arguments)
		{
			LastException = null;
			try
			{
				var result = document.Application.Run(macro.ToString(), arguments);
				return result == null ? default(T) : (T)result;
			}
			catch (Exception ex)
			{
				LastException = ex;
				return default(T);
			}
		}
	}
}
