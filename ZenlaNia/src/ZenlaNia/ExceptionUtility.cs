using System;
using System.Diagnostics;

namespace ZenlaNia
{
	public static class ExceptionUtility
	{
		/// <summary>Handles an exception that the caller may go on after: it is written to the trace and not raised again.</summary>
		public static void HandleIgnorableException(this Exception exception)
		{
			if (exception == null) return;
			Trace.TraceWarning("Ignored: {0}", exception);
		}
	}
}
