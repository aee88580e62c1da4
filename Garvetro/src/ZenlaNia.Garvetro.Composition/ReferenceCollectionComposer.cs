using System;
using System.Collections.Generic;
using System.Linq;
using Aspose.Words;
using ZenlaNia.Garvetro.Citations;
using ZenlaNia.WordProcessing;
using FontStyle = ZenlaNia.Drawing.FontStyle;

namespace ZenlaNia.Garvetro.Composition
{
	/// <summary>
	/// Puts references together as a bibliography: one paragraph per reference, in the order given, as the citation style
	/// engine formats its bibliography entry (<see cref="PreviewCitation"/>), with the entry's font styles (such as the italic
	/// title) in the document and in RTF.
	/// </summary>
	public class ReferenceCollectionComposer : IComposer
	{
		readonly List<Reference> _references;

		public ReferenceCollectionComposer(IEnumerable<Reference> references)
		{
			_references = references?.ToList() ?? new List<Reference>();
		}

		public string CollectedTypeName => nameof(Reference);

		/// <summary>
		/// Whether the bibliography is composed without the headings of a grouping set. The engine's bibliography has no
		/// grouping sets, so the entries come ungrouped either way.
		/// </summary>
		public bool SuppressGrouping { get; set; }

		public string Compose(TextFormat textFormat)
		{
			var document = ComposeDocument();
			return textFormat == TextFormat.Rtf ? document.DocumentToRtf() : document.ToString(SaveFormat.Text);
		}

		public Document ComposeDocument()
		{
			var document = new Document();
			var body = document.Sections[0].Body;
			var paragraph = body.Paragraphs[0];

			for (int i = 0; i < _references.Count; i++)
			{
				// The blank document's paragraph takes the first entry.
				if (i > 0)
					paragraph = (Paragraph)body.AppendChild(new Paragraph(document));

				foreach (var textUnit in new PreviewCitation(_references[i]).GetTextUnits())
				{
					if (string.IsNullOrEmpty(textUnit.Text))
						continue;
					var run = new Run(document, textUnit.Text);
					var fontStyle = textUnit.FontStyle | textUnit.TemporaryFontStyle;
					run.Font.Bold = (fontStyle & FontStyle.Bold) != 0;
					run.Font.Italic = (fontStyle & FontStyle.Italic) != 0;
					run.Font.Underline = (fontStyle & FontStyle.Underline) != 0 ? Underline.Single : Underline.None;
					run.Font.Subscript = (fontStyle & FontStyle.Subscript) != 0;
					run.Font.Superscript = (fontStyle & FontStyle.Superscript) != 0;
					if (!string.IsNullOrEmpty(textUnit.FontName))
						run.Font.Name = textUnit.FontName;
					if (textUnit.FontSize > 0)
						run.Font.Size = textUnit.FontSize;
					paragraph.AppendChild(run);
				}
			}
			return document;
		}
	}
}
