using System.Globalization;
using System.IO;
using Aspose.Words;
using Aspose.Words.Saving;
using System.Text;
using NUglify;
using NUglify.Html;

namespace System
{
	/// <summary>Conversions between plain text, HTML and RTF.</summary>
	public static class RtfUtility
	{
		/// <summary>True if the text is an RTF document.</summary>
		public static bool IsRtf(string text)
		{
			return text != null && text.TrimStart().StartsWith(@"{\rtf", StringComparison.Ordinal);
		}

		/// <summary>An RTF document with no text, in the default font for RTF.</summary>
		public static string GetEmptyRtf() => PlainTextToRtf(string.Empty);

		/// <summary>An RTF document holding the text (line breaks become paragraphs), in the default font for RTF.</summary>
		public static string PlainTextToRtf(string text)
		{
			var font = string.IsNullOrEmpty(ZenlaNia.Environment.DefaultFontForRtf) ? ZenlaNia.Environment.DefaultFont.Name : ZenlaNia.Environment.DefaultFontForRtf;
			var builder = new StringBuilder(@"{\rtf1\ansi\ansicpg1252\deff0{\fonttbl{\f0 ");
			AppendEscaped(builder, font);
			builder.Append(@";}}\f0\fs20 ");
			var lines = (text ?? string.Empty).Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
			for (int i = 0; i < lines.Length; i++)
			{
				if (i > 0) builder.Append(@"\par ");
				AppendEscaped(builder, lines[i]);
			}
			return builder.Append('}').ToString();
		}

		static void AppendEscaped(StringBuilder builder, string text)
		{
			foreach (var c in text)
			{
				if (c == '\\' || c == '{' || c == '}') builder.Append('\\').Append(c);
				else if (c == '\t') builder.Append(@"\tab ");
				else if (c < 0x80) builder.Append(c);
				else builder.Append(@"\u").Append(((int)(short)c).ToString(CultureInfo.InvariantCulture)).Append('?');
			}
		}

		/// <summary>The text of an RTF document: paragraphs and line breaks as new lines, without formatting, pictures and hidden parts. Text that is no RTF is returned as it is.</summary>
		public static string RtfToPlainText(this string rtf)
		{
			if (!IsRtf(rtf)) return rtf;

			var result = new StringBuilder();
			var skipStack = new System.Collections.Generic.Stack<(bool skip, int ucSkip)>();
			bool skip = false;
			int ucSkip = 1, pendingSkip = 0;
			var encoding = Encoding.GetEncoding(1252);
			int i = 0;
			while (i < rtf.Length)
			{
				char c = rtf[i];
				if (c == '{')
				{
					skipStack.Push((skip, ucSkip));
					i++;
					// A destination marked {\* ...} is not text.
					if (i + 1 < rtf.Length && rtf[i] == '\\' && rtf[i + 1] == '*') skip = true;
					continue;
				}
				if (c == '}')
				{
					if (skipStack.Count > 0) (skip, ucSkip) = skipStack.Pop();
					i++;
					continue;
				}
				if (c == '\r' || c == '\n')
				{
					i++;
					continue;
				}
				if (c != '\\')
				{
					if (pendingSkip > 0) pendingSkip--;
					else if (!skip) result.Append(c);
					i++;
					continue;
				}

				// Control symbol or control word.
				i++;
				if (i >= rtf.Length) break;
				c = rtf[i];
				if (c == '\\' || c == '{' || c == '}')
				{
					if (pendingSkip > 0) pendingSkip--;
					else if (!skip) result.Append(c);
					i++;
					continue;
				}
				if (c == '\'')
				{
					if (i + 2 < rtf.Length && int.TryParse(rtf.Substring(i + 1, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var code))
					{
						if (pendingSkip > 0) pendingSkip--;
						else if (!skip) result.Append(encoding.GetString(new[] { (byte)code }));
					}
					i += 3;
					continue;
				}
				if (!char.IsLetter(c))
				{
					if (!skip && c == '~') result.Append('\u00A0');
					else if (!skip && c == '_') result.Append('-');
					i++;
					continue;
				}
				int start = i;
				while (i < rtf.Length && char.IsLetter(rtf[i])) i++;
				var word = rtf.Substring(start, i - start);
				int? parameter = null;
				int paramStart = i;
				if (i < rtf.Length && (rtf[i] == '-' || char.IsDigit(rtf[i])))
				{
					i++;
					while (i < rtf.Length && char.IsDigit(rtf[i])) i++;
					parameter = int.Parse(rtf.Substring(paramStart, i - paramStart), CultureInfo.InvariantCulture);
				}
				if (i < rtf.Length && rtf[i] == ' ') i++;

				switch (word)
				{
					case "fonttbl":
					case "colortbl":
					case "stylesheet":
					case "info":
					case "pict":
					case "object":
					case "header":
					case "footer":
					case "headerl":
					case "headerr":
					case "footerl":
					case "footerr":
					case "fldinst":
					case "themedata":
					case "colorschememapping":
					case "latentstyles":
					case "datastore":
					case "xmlnstbl":
					case "rsidtbl":
					case "listtable":
					case "listoverridetable":
					case "generator":
						skip = true;
						break;
					case "par":
					case "line":
					case "sect":
					case "page":
					case "row":
						if (!skip) result.Append("\r\n");
						break;
					case "tab":
					case "cell":
						if (!skip) result.Append('\t');
						break;
					case "emdash": if (!skip) result.Append('\u2014'); break;
					case "endash": if (!skip) result.Append('\u2013'); break;
					case "bullet": if (!skip) result.Append('\u2022'); break;
					case "lquote": if (!skip) result.Append('\u2018'); break;
					case "rquote": if (!skip) result.Append('\u2019'); break;
					case "ldblquote": if (!skip) result.Append('\u201C'); break;
					case "rdblquote": if (!skip) result.Append('\u201D'); break;
					case "uc":
						ucSkip = parameter ?? 1;
						break;
					case "u":
						if (parameter.HasValue)
						{
							if (!skip) result.Append((char)(parameter.Value < 0 ? parameter.Value + 65536 : parameter.Value));
							pendingSkip = ucSkip;
						}
						break;
					case "ansicpg":
						try { if (parameter.HasValue) encoding = Encoding.GetEncoding(parameter.Value); }
						catch (Exception e) when (e is ArgumentException || e is NotSupportedException) { }
						break;
				}
			}
			// A document's text ends with a paragraph mark that is no line of its own.
			var text = result.ToString();
			return text.EndsWith("\r\n") ? text.Substring(0, text.Length - 2) : text;
		}

		// The font-table entry of the old default font (Windows' "MS Sans Serif", later "Microsoft Sans Serif") that
		// RTF written by older versions names, e.g. "{\f0\fnil\fcharset0 Microsoft Sans Serif;}".
		static readonly Text.RegularExpressions.Regex _oldDefaultFontRegex = new Text.RegularExpressions.Regex(@"(?<=\{\\f\d+(\\[a-z]+-?\d*)*\s?)(Microsoft Sans Serif|MS Sans Serif)(?=;)", Text.RegularExpressions.RegexOptions.CultureInvariant);

		/// <summary>
		/// The RTF with the old default font in its font table replaced by the default font for RTF;
		/// <paramref name="foundForbiddenPhrases"/> tells whether there was any to replace (otherwise the text is returned as it is).
		/// </summary>
		public static string ChangeFont(this string rtf, out bool foundForbiddenPhrases)
		{
			foundForbiddenPhrases = IsRtf(rtf) && _oldDefaultFontRegex.IsMatch(rtf);
			if (!foundForbiddenPhrases) return rtf;
			var font = string.IsNullOrEmpty(ZenlaNia.Environment.DefaultFontForRtf) ? ZenlaNia.Environment.DefaultFont.Name : ZenlaNia.Environment.DefaultFontForRtf;
			return _oldDefaultFontRegex.Replace(rtf, font);
		}

		static readonly Text.RegularExpressions.Regex _pictRegex = new Text.RegularExpressions.Regex(@"\\pict(?![a-z])", Text.RegularExpressions.RegexOptions.CultureInvariant);

		/// <summary>True if the RTF holds a picture (a \pict group).</summary>
		public static bool ContainsRtfPict(this string rtf) => IsRtf(rtf) && _pictRegex.IsMatch(rtf);

		// The groups that hold only data about the document, nothing that is shown: document information, the writing
		// program, the theme, the data store, XML name spaces and the revision-save ids.
		static readonly string[] _metadataGroups = { @"{\info", @"{\*\generator", @"{\*\themedata", @"{\*\colorschememapping", @"{\*\latentstyles", @"{\*\datastore", @"{\*\xmlnstbl", @"{\*\rsidtbl" };

		/// <summary>The RTF without the groups that hold only data about the document (<see cref="_metadataGroups"/>); its text and formatting stay.</summary>
		public static string StripRtf(this string rtf)
		{
			if (!IsRtf(rtf)) return rtf;
			var result = new StringBuilder(rtf.Length);
			int i = 0;
			while (i < rtf.Length)
			{
				if (rtf[i] == '{' && Array.Exists(_metadataGroups, group => string.CompareOrdinal(rtf, i, group, 0, group.Length) == 0
					&& (i + group.Length >= rtf.Length || !char.IsLetter(rtf[i + group.Length]))))
				{
					// Skip to the brace that closes the group; escaped braces (\{ \}) don't count.
					int depth = 0;
					for (; i < rtf.Length; i++)
					{
						if (rtf[i] == '\\') { i++; continue; }
						if (rtf[i] == '{') depth++;
						else if (rtf[i] == '}' && --depth == 0) { i++; break; }
					}
					continue;
				}
				result.Append(rtf[i]);
				i++;
			}
			return result.ToString();
		}

		/// <summary>True if the RTF (or plain text) holds any text other than white space; null, empty and blank documents have none.</summary>
		public static bool HasRtfContent(this string rtf) => !string.IsNullOrWhiteSpace(RtfToPlainText(rtf));

		/// <summary>A blank document (one section, one empty paragraph).</summary>
		public static Document CreateDocument() => new Document();

		/// <summary>The document written as RTF.</summary>
		public static string DocumentToRtf(this Document document)
		{
			using (var stream = new MemoryStream())
			{
				document.Save(stream, new RtfSaveOptions());
				return Encoding.ASCII.GetString(stream.ToArray());
			}
		}

		/// <summary>
		/// A document with the paragraphs of the RTF, each as one run of its text in the given font (null: the document's
		/// default); empty paragraphs are left out if <paramref name="skipEmptyParagraphs"/> is true. Text that is no RTF
		/// is taken as plain text.
		/// </summary>
		public static Document RtfToDocument(string rtf, string fontName, bool skipEmptyParagraphs)
		{
			var document = new Document();
			var body = document.Sections[0].Body;
			var paragraph = body.Paragraphs[0];
			bool first = true;
			var text = IsRtf(rtf) ? rtf.RtfToPlainText() : rtf ?? string.Empty;
			foreach (var line in text.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n'))
			{
				if (line.Length == 0 && skipEmptyParagraphs) continue;
				// The blank document's paragraph takes the first line.
				if (!first) paragraph = (Paragraph)body.AppendChild(new Paragraph(document));
				first = false;
				if (line.Length > 0)
				{
					var run = new Run(document, line);
					if (!string.IsNullOrEmpty(fontName)) run.Font.Name = fontName;
					paragraph.AppendChild(run);
				}
			}
			return document;
		}

		static readonly Text.RegularExpressions.Regex _htmlTagRegex = new Text.RegularExpressions.Regex(@"</?[a-zA-Z][a-zA-Z0-9]*(\s[^<>]*)?/?>|<!--|<!DOCTYPE", Text.RegularExpressions.RegexOptions.IgnoreCase | Text.RegularExpressions.RegexOptions.CultureInvariant);
		static readonly ZenlaNia.RegularExpressions.TaggedTextRegex _taggedTextRegex = new ZenlaNia.RegularExpressions.TaggedTextRegex();

		/// <summary>True if the text holds HTML markup: an element tag, a comment or a doctype. The formatting tags of tagged text (b, i, u, sub, sup, font) alone don't make it HTML.</summary>
		public static bool IsHtml(this string text)
		{
			return !string.IsNullOrEmpty(text) && _htmlTagRegex.IsMatch(_taggedTextRegex.Replace(text, string.Empty));
		}

		/// <summary>The text of an HTML fragment, by NUglify: optionally keeping the block structure as line breaks and the HTML escapes.</summary>
		public static string HtmlToPlainTextNUglify(this string html, bool keepStructure, bool keepHtmlEscapeCharacters)
		{
			if (string.IsNullOrEmpty(html)) return html;
			var options = HtmlToTextOptions.None;
			if (keepStructure) options |= HtmlToTextOptions.KeepStructure;
			if (keepHtmlEscapeCharacters) options |= HtmlToTextOptions.KeepHtmlEscape;
			var result = Uglify.HtmlToText(html, options);
			return result.HasErrors ? html : result.Code;
		}
	}
}
