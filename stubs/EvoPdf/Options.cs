// Stand-in for EvoPdf's HTML to PDF converter (commercial, not served): the options, page data and errors that the
// preview pane's "save web page as PDF" uses. Written from that caller (001 PreviewControl.WebPageAsPdfAndKnowledgeItems.cs); only its members.
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvoPdf
{
	public enum NetworkProxyType
	{
		Http,
		Socks5
	}

	/// <summary>The conversion failed.</summary>
	public class HtmlConvertException : Exception
	{
		public HtmlConvertException(string message, Exception innerException = null) : base(message, innerException)
		{
		}
	}

	/// <summary>HTML placed at a point of the header (in points from its top left corner).</summary>
	public class HtmlToPdfElement
	{
		public HtmlToPdfElement(float x, float y, string html, string baseUrl)
		{
			X = x;
			Y = y;
			Html = html;
			BaseUrl = baseUrl;
		}

		public float X { get; }
		public float Y { get; }
		public string Html { get; }
		public string BaseUrl { get; }
	}

	public class PdfDocumentOptions
	{
		public bool AvoidImageBreak { get; set; }
		public bool ShowHeader { get; set; }
		/// <summary>The margins in points.</summary>
		public float LeftMargin { get; set; }
		public float TopMargin { get; set; }
		public float RightMargin { get; set; }
		public float BottomMargin { get; set; }
	}

	public class PdfHeaderOptions
	{
		internal readonly List<HtmlToPdfElement> Elements = new List<HtmlToPdfElement>();

		/// <summary>The header's height in points.</summary>
		public float HeaderHeight { get; set; }

		public void AddElement(HtmlToPdfElement element)
		{
			Elements.Add(element);
		}
	}

	public class ProxyOptions
	{
		public NetworkProxyType Type { get; set; }
		/// <summary>No proxy is used while this is empty.</summary>
		public string HostName { get; set; }
		public int PortNumber { get; set; }
		public string Username { get; set; }
		public string Password { get; set; }
	}

	public class HtmlElementsMappingOptions
	{
		/// <summary>The elements (tag names) whose place in the PDF is to be reported.</summary>
		public string[] HtmlElementSelectors { get; set; }

		/// <summary>Where the selected elements landed in the last conversion.</summary>
		public HtmlElementsMappingResult HtmlElementsMappingResult { get; internal set; } = new HtmlElementsMappingResult();
	}

	public class HtmlElementsMappingResult
	{
		internal readonly List<(string Tag, int PageNumber)> Elements = new List<(string, int)>();

		public override string ToString() => string.Join("; ", Elements.Select(e => $"{e.Tag} on page {e.PageNumber}"));
	}

	public class PdfPage
	{
		public bool ShowHeader { get; set; }
	}

	public class PrepareRenderPdfPageParams
	{
		internal PrepareRenderPdfPageParams(PdfPage page, int pageNumber)
		{
			Page = page;
			PageNumber = pageNumber;
		}

		public PdfPage Page { get; }

		/// <summary>From 1.</summary>
		public int PageNumber { get; }
	}

	public delegate void PrepareRenderPdfPageDelegate(PrepareRenderPdfPageParams eventParams);
}
