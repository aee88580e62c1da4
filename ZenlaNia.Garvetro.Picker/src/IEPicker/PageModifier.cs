/*
 * Runs an ISBN-detecting script inside a browser window and then calls its detectISBNNodes
 * function through the window's script object.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using mshtml;
using ZenlaNia.Garvetro.IEPicker.Hunters.Javascript;

namespace ZenlaNia.Garvetro.IEPicker
{
	[ComVisible(false)]
	internal class PageModifier
	{
		private bool _cancel = false;

		internal PageModifier()
		{
		}

		private void FindIsbn(object script)
		{
			try
			{
				// The script object is a late-bound COM object, so the function is called by name
				// through reflection, and any failure there is silently ignored.
				script.GetType().InvokeMember("detectISBNNodes",
					BindingFlags.InvokeMethod,
					null,
					script,
					null);
			}
			catch
			{
			}
		}

		internal void Start(IHTMLWindow2 window)
		{
			try
			{
				// The detector script has to run before the document's Script object is read, so
				// that detectISBNNodes exists when it is called.
				window.execScript(HunterResources.ISBNDetector, "javascript");
				var script = window.document.Script;
				this.FindIsbn(script);
			}
			catch (Exception e)
			{
				PickerEngine.Trace(e, "Start");
			}
		}
	}
}
