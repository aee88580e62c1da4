using System;
using System.Globalization;
using System.Text;
using Aspose.Words;
using ZenlaNia.RegularExpressions;

namespace ZenlaNia.WordProcessing
{
	/// <summary>
	/// Tagged text: text with the formatting tags &lt;b&gt;, &lt;i&gt;, &lt;u&gt;, &lt;sub&gt;, &lt;sup&gt; and
	/// &lt;font face="..." size="..."&gt; and their closing tags (<see cref="TaggedTextRegex"/>); any other
	/// '&lt;' is text. Converts it to and from a document whose runs carry the formatting.
	/// </summary>
	public static class TaggedTextUtility
	{
		static readonly TaggedTextRegex _tagRegex = new TaggedTextRegex();

		/// <summary>True if the text holds at least one formatting tag.</summary>
		public static bool HasTags(this string text)
		{
			return !string.IsNullOrEmpty(text) && _tagRegex.IsMatch(text);
		}

		/// <summary>The text with its formatting tags taken out.</summary>
		public static string TaggedTextToPlainText(this string text)
		{
			return string.IsNullOrEmpty(text) ? text : _tagRegex.Replace(text, string.Empty);
		}

		/// <summary>
		/// A document holding the text in one paragraph, each stretch between two tags as one run formatted by the
		/// tags open at that point. Closing tags without an opening tag are ignored; tags left open end with the text.
		/// </summary>
		public static Document TaggedTextToDocument(this string text)
		{
			var document = new Document();
			var paragraph = document.Sections[0].Body.Paragraphs[0];
			int bold = 0, italic = 0, underline = 0, subscript = 0, superscript = 0;
			var fonts = new System.Collections.Generic.Stack<(string face, double size)>();
			int position = 0;
			text = text ?? string.Empty;

			void AddRun(int end)
			{
				if (end <= position) return;
				var run = new Run(document, text.Substring(position, end - position));
				run.Font.Bold = bold > 0;
				run.Font.Italic = italic > 0;
				run.Font.Underline = underline > 0 ? Underline.Single : Underline.None;
				run.Font.Subscript = subscript > 0;
				run.Font.Superscript = superscript > 0 && subscript == 0;
				foreach (var font in fonts)
				{
					if (font.face != null) { run.Font.Name = font.face; break; }
				}
				foreach (var font in fonts)
				{
					if (font.size > 0) { run.Font.Size = font.size; break; }
				}
				paragraph.AppendChild(run);
			}

			for (var match = _tagRegex.Match(text); match.Success; match = match.NextMatch())
			{
				AddRun(match.Index);
				position = match.Index + match.Length;

				bool closing = match.Value.StartsWith("</", StringComparison.Ordinal);
				var name = match.Value.Substring(closing ? 2 : 1).TrimEnd('>');
				int space = name.IndexOfAny(new[] { ' ', '\t', '\r', '\n' });
				if (space >= 0) name = name.Substring(0, space);
				int change = closing ? -1 : 1;
				switch (name.ToLowerInvariant())
				{
					case "b": bold = Math.Max(0, bold + change); break;
					case "i": italic = Math.Max(0, italic + change); break;
					case "u": underline = Math.Max(0, underline + change); break;
					case "sub": subscript = Math.Max(0, subscript + change); break;
					case "sup": superscript = Math.Max(0, superscript + change); break;
					default:
						if (closing)
						{
							if (fonts.Count > 0) fonts.Pop();
						}
						else
						{
							var face = match.Groups["FontFace"];
							var size = match.Groups["FontSize"];
							fonts.Push((face.Success ? face.Value : null,
								size.Success && double.TryParse(size.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var points) ? points : 0));
						}
						break;
				}
			}
			AddRun(text.Length);
			return document;
		}

		/// <summary>The text of the document's runs; paragraphs are separated by line breaks.</summary>
		public static string DocumentToPlainText(this Document document)
		{
			return JoinParagraphs(document, (paragraph, result) =>
			{
				foreach (var run in paragraph.Runs) result.Append(run.Text);
			});
		}

		/// <summary>The document's paragraphs, each written by <paramref name="write"/>, separated by line breaks.</summary>
		static string JoinParagraphs(Document document, Action<Paragraph, StringBuilder> write)
		{
			var result = new StringBuilder();
			bool first = true;
			foreach (var section in document.Sections)
			{
				foreach (var paragraph in section.Body.Paragraphs)
				{
					if (!first) result.Append("\r\n");
					first = false;
					write(paragraph, result);
				}
			}
			return result.ToString();
		}

		/// <summary>
		/// The document as tagged text: each stretch of runs with the same formatting once, enclosed in the tags of its
		/// formatting (font, b, i, u, sub/sup, closed in reverse order); runs without formatting as plain text. Font
		/// family and size are written only as far as <paramref name="settings"/> asks.
		/// </summary>
		public static string ToTaggedText(this Document document, TaggedTextConversionSettings settings)
		{
			settings = settings ?? new TaggedTextConversionSettings();
			return JoinParagraphs(document, (paragraph, result) =>
			{
				string openTags = null, closeTags = null;
				var text = new StringBuilder();
				foreach (var run in paragraph.Runs)
				{
					if (string.IsNullOrEmpty(run.Text)) continue;
					GetTags(run.Font, settings, out var open, out var close);
					if (open != openTags)
					{
						result.Append(openTags).Append(text).Append(closeTags);
						text.Clear();
						openTags = open;
						closeTags = close;
					}
					text.Append(run.Text);
				}
				result.Append(openTags).Append(text).Append(closeTags);
			});
		}

		static void GetTags(Font font, TaggedTextConversionSettings settings, out string open, out string close)
		{
			var openTags = new StringBuilder();
			var closeTags = new StringBuilder();
			void Tag(string name, string attributes)
			{
				openTags.Append('<').Append(name).Append(attributes).Append('>');
				closeTags.Insert(0, "</" + name + ">");
			}

			var attributes = string.Empty;
			if (settings.TagFontFamily && !string.IsNullOrEmpty(font.Name)) attributes += " face=\"" + font.Name + "\"";
			if (settings.TagFontSize && font.Size > 0)
				attributes += " size=\"" + font.Size.ToString(CultureInfo.InvariantCulture) + (settings.UseCssStyleTags ? "pt" : string.Empty) + "\"";
			if (attributes.Length > 0) Tag("font", attributes);
			if (font.Bold) Tag("b", string.Empty);
			if (font.Italic) Tag("i", string.Empty);
			if (font.Underline != Underline.None) Tag("u", string.Empty);
			if (font.Subscript) Tag("sub", string.Empty);
			else if (font.Superscript) Tag("sup", string.Empty);
			open = openTags.ToString();
			close = closeTags.ToString();
		}
	}
}
