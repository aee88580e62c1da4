// Stand-in for EvoPdf's HTML to PDF converter (commercial, not served; a renderer, not rebuilt). It lays out the text
// of the HTML (scripts and styles left out, images as their alternative text) in Helvetica on A4 pages with the
// margins and header asked for, and writes a plain PDF. It checks no licence key, so every page says that the
// conversion is unlicensed. Written from the preview pane's call (001 PreviewControl.WebPageAsPdfAndKnowledgeItems.cs); only the members it uses.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace EvoPdf
{
	public class HtmlToPdfConverter
	{
		const float PageWidth = 595, PageHeight = 842, FontSize = 10, LineHeight = 12, HeaderFontSize = 8;
		const string UnlicensedNote = "Unlicensed HTML to PDF conversion";
		const char Mark = '\u0001';

		static readonly Regex _droppedElements = new Regex(@"<(script|style|head|noscript|template)\b.*?</\1\s*>|<!--.*?-->", RegexOptions.Singleline | RegexOptions.IgnoreCase);
		static readonly Regex _tag = new Regex(@"<(/?)([a-zA-Z][a-zA-Z0-9]*)([^>]*)>");
		static readonly Regex _alt = new Regex(@"\balt\s*=\s*(""([^""]*)""|'([^']*)')", RegexOptions.IgnoreCase);
		static readonly HashSet<string> _blockTags = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
		{
			"p", "div", "br", "h1", "h2", "h3", "h4", "h5", "h6", "li", "tr", "table", "ul", "ol", "dl", "dt", "dd", "section", "article",
			"header", "footer", "nav", "aside", "main", "blockquote", "pre", "hr", "figure", "figcaption", "form", "title"
		};
		// The characters of Windows-1252 above 0x7F that Latin-1 does not have.
		static readonly Dictionary<char, byte> _winAnsi = new Dictionary<char, byte>
		{
			['€'] = 0x80, ['‚'] = 0x82, ['ƒ'] = 0x83, ['„'] = 0x84, ['…'] = 0x85, ['†'] = 0x86, ['‡'] = 0x87, ['ˆ'] = 0x88, ['‰'] = 0x89,
			['Š'] = 0x8A, ['‹'] = 0x8B, ['Œ'] = 0x8C, ['Ž'] = 0x8E, ['‘'] = 0x91, ['’'] = 0x92, ['“'] = 0x93, ['”'] = 0x94, ['•'] = 0x95,
			['–'] = 0x96, ['—'] = 0x97, ['˜'] = 0x98, ['™'] = 0x99, ['š'] = 0x9A, ['›'] = 0x9B, ['œ'] = 0x9C, ['ž'] = 0x9E, ['Ÿ'] = 0x9F
		};

		/// <summary>
		/// JavaScriptEnabled is never read: no script in the HTML runs whatever it holds. EvoPdf's
		/// engine runs the page's JavaScript when this is on.
		/// </summary>
		public bool JavaScriptEnabled { get; set; }

		/// <summary>Seconds to wait for scripts before converting; no scripts run here.</summary>
		public int ConversionDelay { get; set; }

		public string LicenseKey { get; set; }

		/// <summary>
		/// MediaType is never read, and style sheets are dropped whatever it holds. EvoPdf uses it
		/// to choose which CSS media rules apply.
		/// </summary>
		public string MediaType { get; set; }

		public PdfDocumentOptions PdfDocumentOptions { get; } = new PdfDocumentOptions();

		public PdfHeaderOptions PdfHeaderOptions { get; } = new PdfHeaderOptions();

		public ProxyOptions ProxyOptions { get; } = new ProxyOptions();

		public HtmlElementsMappingOptions HtmlElementsMappingOptions { get; } = new HtmlElementsMappingOptions();

		/// <summary>Raised for each page before it is drawn.</summary>
		public event PrepareRenderPdfPageDelegate PrepareRenderPdfPageEvent;

		/// <summary>Converts <paramref name="html"/> (relative addresses against <paramref name="baseUrl"/>) into the PDF file <paramref name="outputFile"/>.</summary>
		public void ConvertHtmlToFile(string html, string baseUrl, string outputFile)
		{
			if (string.IsNullOrWhiteSpace(html)) throw new HtmlConvertException("There is no HTML to convert.");
			byte[] pdf;
			try
			{
				// The baseUrl argument is ignored, so relative addresses stay unresolved. EvoPdf
				// loads a page's images and style sheets against it.
				pdf = Render(html);
			}
			catch (Exception exception)
			{
				throw new HtmlConvertException("The HTML could not be converted: " + exception.Message, exception);
			}
			File.WriteAllBytes(outputFile, pdf);
		}

		/// <summary>Loads the page at <paramref name="url"/> (through the proxy set) and converts it into the PDF file <paramref name="outputFile"/>.</summary>
		public void ConvertUrlToFile(string url, string outputFile)
		{
			string html;
			using (var client = new WebClient { Encoding = Encoding.UTF8 })
			{
				if (!string.IsNullOrEmpty(ProxyOptions.HostName))
				{
					// EvoPdf can convert through a SOCKS 5 proxy, but this stub throws for one.
					if (ProxyOptions.Type == NetworkProxyType.Socks5) throw new HtmlConvertException("A SOCKS proxy is not supported.");
					var proxy = new WebProxy(ProxyOptions.HostName, ProxyOptions.PortNumber > 0 ? ProxyOptions.PortNumber : 80);
					if (!string.IsNullOrEmpty(ProxyOptions.Username)) proxy.Credentials = new NetworkCredential(ProxyOptions.Username, ProxyOptions.Password);
					client.Proxy = proxy;
				}
				try
				{
					html = client.DownloadString(url);
				}
				catch (WebException exception)
				{
					throw new HtmlConvertException("The page could not be loaded: " + exception.Message, exception);
				}
			}
			ConvertHtmlToFile(html, url, outputFile);
		}

		byte[] Render(string html)
		{
			// A selector here matches only a bare tag name, ignoring case, so a selector such as
			// an id or class matches nothing. EvoPdf takes CSS selectors.
			var selectors = new HashSet<string>(HtmlElementsMappingOptions.HtmlElementSelectors ?? new string[0], StringComparer.OrdinalIgnoreCase);
			var markedTags = new List<string>();
			var text = HtmlToText(html, selectors, markedTags);

			var headerHeight = PdfDocumentOptions.ShowHeader ? PdfHeaderOptions.HeaderHeight : 0;
			var left = PdfDocumentOptions.LeftMargin;
			var width = PageWidth - left - PdfDocumentOptions.RightMargin;
			var top = PageHeight - PdfDocumentOptions.TopMargin - headerHeight;
			var linesPerPage = Math.Max(1, (int)((top - PdfDocumentOptions.BottomMargin) / LineHeight));

			var lines = text.Split('\n').SelectMany(paragraph => Wrap(paragraph, width, FontSize)).ToList();
			var pageCount = Math.Max(1, (lines.Count + linesPerPage - 1) / linesPerPage);

			var mapping = new HtmlElementsMappingResult();
			var pages = new List<string>();
			var marked = 0;
			for (var pageIndex = 0; pageIndex < pageCount; pageIndex++)
			{
				var page = new PdfPage { ShowHeader = PdfDocumentOptions.ShowHeader };
				PrepareRenderPdfPageEvent?.Invoke(new PrepareRenderPdfPageParams(page, pageIndex + 1));

				var content = new StringBuilder();
				if (page.ShowHeader && headerHeight > 0)
				{
					foreach (var element in PdfHeaderOptions.Elements)
					{
						var y = PageHeight - PdfDocumentOptions.TopMargin - element.Y - HeaderFontSize;
						foreach (var headerLine in HtmlToText(element.Html, selectors, null).Split('\n').SelectMany(l => Wrap(l, width - element.X, HeaderFontSize)))
						{
							AppendText(content, HeaderFontSize, left + element.X, y, headerLine);
							y -= HeaderFontSize + 2;
						}
					}
				}
				var lineY = top - FontSize;
				foreach (var line in lines.Skip(pageIndex * linesPerPage).Take(linesPerPage))
				{
					foreach (var c in line.Where(c => c == Mark))
						if (marked < markedTags.Count) mapping.Elements.Add((markedTags[marked++], pageIndex + 1));
					AppendText(content, FontSize, left, lineY, line.Replace(Mark.ToString(), string.Empty));
					lineY -= LineHeight;
				}
				AppendText(content, 7, left, Math.Max(4, PdfDocumentOptions.BottomMargin / 2), UnlicensedNote);
				pages.Add(content.ToString());
			}
			HtmlElementsMappingOptions.HtmlElementsMappingResult = mapping;
			return WritePdf(pages);
		}

		/// <summary>The text of the HTML, one paragraph a line; each element of <paramref name="selectors"/> is marked and its tag listed in <paramref name="markedTags"/>.</summary>
		static string HtmlToText(string html, HashSet<string> selectors, List<string> markedTags)
		{
			html = _droppedElements.Replace(html ?? string.Empty, " ");
			html = _tag.Replace(html, match =>
			{
				var tag = match.Groups[2].Value.ToLowerInvariant();
				var opening = match.Groups[1].Value.Length == 0;
				var replacement = _blockTags.Contains(tag) ? "\n" : tag == "td" || tag == "th" ? " " : string.Empty;
				if (opening && tag == "img")
				{
					var alt = _alt.Match(match.Groups[3].Value);
					var altText = alt.Success ? alt.Groups[2].Success ? alt.Groups[2].Value : alt.Groups[3].Value : string.Empty;
					if (altText.Length > 0) replacement += "[" + altText + "]";
				}
				if (opening && markedTags != null && selectors.Contains(tag))
				{
					markedTags.Add(tag);
					replacement = Mark + replacement;
				}
				return replacement;
			});
			html = WebUtility.HtmlDecode(html);
			var lines = html.Split('\n').Select(l => Regex.Replace(l, @"[ \t\r\f\v\u00A0]+", " ").Trim()).ToList();
			var result = new List<string>();
			foreach (var line in lines)
				if (line.Length > 0 || (result.Count > 0 && result[result.Count - 1].Length > 0)) result.Add(line);
			return string.Join("\n", result).Trim('\n');
		}

		/// <summary>The paragraph broken into lines no wider than <paramref name="width"/> points.</summary>
		static IEnumerable<string> Wrap(string paragraph, float width, float fontSize)
		{
			if (paragraph.Length == 0)
			{
				yield return string.Empty;
				yield break;
			}
			var line = new StringBuilder();
			foreach (var word in paragraph.Split(' '))
			{
				var candidate = line.Length == 0 ? word : line + " " + word;
				if (line.Length > 0 && TextWidth(candidate, fontSize) > width)
				{
					yield return line.ToString();
					line.Clear().Append(word);
				}
				else
					line.Clear().Append(candidate);
				// A word wider than the line is cut.
				while (line.Length > 1 && TextWidth(line.ToString(), fontSize) > width)
				{
					var fit = line.Length - 1;
					while (fit > 1 && TextWidth(line.ToString(0, fit), fontSize) > width) fit--;
					yield return line.ToString(0, fit);
					line.Remove(0, fit);
				}
			}
			yield return line.ToString();
		}

		/// <summary>About the width of Helvetica's characters.</summary>
		static float TextWidth(string text, float fontSize)
		{
			float units = 0;
			foreach (var c in text)
				units += c == Mark ? 0 : " il.,:;'|!ijtf".IndexOf(c) >= 0 ? 0.28f : "mwMW".IndexOf(c) >= 0 ? 0.83f : char.IsUpper(c) ? 0.67f : 0.55f;
			return units * fontSize;
		}

		static void AppendText(StringBuilder content, float fontSize, float x, float y, string text)
		{
			if (text.Length == 0) return;
			content.Append("BT /F1 ").Append(Number(fontSize)).Append(" Tf ").Append(Number(x)).Append(' ').Append(Number(y)).Append(" Td (");
			foreach (var c in text)
			{
				byte code;
				if (c >= 0x20 && c <= 0x7E || c >= 0xA0 && c <= 0xFF) code = (byte)c;
				else if (!_winAnsi.TryGetValue(c, out code)) code = (byte)'?';
				if (code == '(' || code == ')' || code == '\\') content.Append('\\').Append((char)code);
				else if (code > 0x7E) content.Append('\\').Append(Convert.ToString(code, 8).PadLeft(3, '0'));
				else content.Append((char)code);
			}
			content.Append(") Tj ET\n");
		}

		static string Number(float value) => value.ToString("0.##", CultureInfo.InvariantCulture);

		/// <summary>A PDF of the pages' content streams, in Helvetica with the Windows-1252 encoding.</summary>
		static byte[] WritePdf(List<string> pages)
		{
			var objects = new List<string>
			{
				"<< /Type /Catalog /Pages 2 0 R >>",
				"<< /Type /Pages /Kids [" + string.Join(" ", pages.Select((p, i) => $"{4 + 2 * i} 0 R")) + "] /Count " + pages.Count + " >>",
				"<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>"
			};
			for (var i = 0; i < pages.Count; i++)
			{
				objects.Add($"<< /Type /Page /Parent 2 0 R /MediaBox [0 0 {Number(PageWidth)} {Number(PageHeight)}] /Resources << /Font << /F1 3 0 R >> >> /Contents {5 + 2 * i} 0 R >>");
				objects.Add("<< /Length " + pages[i].Length + " >>\nstream\n" + pages[i] + "endstream");
			}
			var pdf = new StringBuilder("%PDF-1.4\n");
			var offsets = new List<int>();
			for (var i = 0; i < objects.Count; i++)
			{
				offsets.Add(pdf.Length);
				pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
			}
			var xref = pdf.Length;
			pdf.Append("xref\n0 ").Append(objects.Count + 1).Append("\n0000000000 65535 f \n");
			foreach (var offset in offsets) pdf.Append(offset.ToString("D10")).Append(" 00000 n \n");
			pdf.Append("trailer\n<< /Size ").Append(objects.Count + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
			// Every character is below 0x80 (others are octal escapes), so one character is one byte.
			return Encoding.ASCII.GetBytes(pdf.ToString());
		}
	}
}
