using System;
using System.Windows.Forms;

namespace ZenlaNia.Controls
{
	/// <summary>Commands of the browser whose state can be queried; the values are the browser's OLECMDID numbers.</summary>
	public enum WebBrowserCommand
	{
		/// <summary>The page zoom (OLECMDID_OPTICAL_ZOOM).</summary>
		ZoomLevel = 63
	}

	/// <summary>The web browser control with page zoom, command states and the selected text as RTF.</summary>
	public class WebBrowserEx : WebBrowser
	{
		/// <summary>The zoom of a page that was not zoomed, in percent.</summary>
		public const int DefaultBrowserZoom = 100;

		const int OLECMDEXECOPT_DONTPROMPTUSER = 2;
		const int OLECMDF_ENABLED = 2;

		/// <summary>Zooms the page to <paramref name="percent"/>.</summary>
		public void Zoom(int percent)
		{
			dynamic browser = GetBrowserInstance();
			if (browser != null)
				browser.ExecWB((int)WebBrowserCommand.ZoomLevel, OLECMDEXECOPT_DONTPROMPTUSER, (object)percent, null);
			else if (Document?.Body != null)
				Document.Body.Style = "zoom: " + percent + "%";
		}

		/// <summary>True if the browser can carry out <paramref name="command"/> on the page shown.</summary>
		public bool IsCommandEnabled(WebBrowserCommand command)
		{
			dynamic browser = GetBrowserInstance();
			if (browser == null) return false;
			int status = browser.QueryStatusWB((int)command);
			return (status & OLECMDF_ENABLED) != 0;
		}

		/// <summary>The browser's ActiveX object, or null where the browser offers none (as under Mono).</summary>
		object GetBrowserInstance()
		{
			try
			{
				return ActiveXInstance;
			}
			catch (NotSupportedException)
			{
				return null;
			}
		}

		/// <summary>The text selected in the page as RTF, with surrounding white space removed if <paramref name="trim"/>; empty if nothing is selected.</summary>
		public string GetSelectedRtf(bool trim)
		{
			if (Document?.DomDocument is null) return string.Empty;
			dynamic document = Document.DomDocument;
			string text = document.selection.createRange().text;
			if (trim) text = text?.Trim();
			return string.IsNullOrEmpty(text) ? string.Empty : RtfUtility.PlainTextToRtf(text);
		}
	}
}
