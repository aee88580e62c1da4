using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ZenlaNia.Garvetro.Metadata;
using ZenlaNia.Resources;

namespace ZenlaNia.Garvetro.Composition
{
	/// <summary>
	/// Puts knowledge items together into one text, as their <see cref="KnowledgeItemComposition"/> says: per item its core
	/// statement, its text with the citation of its reference, and the lists shown; subheadings as they are; highlights are
	/// left out. Items are separated by an empty line. With <see cref="FormatTextAsLaTeX"/> the text is LaTeX source: TeX's
	/// special characters are escaped and a reference is cited by its BibTeX key through the active cite command of the
	/// engine's settings (e.g. \cite{Mann1924}), in a \footnote for <see cref="KnowledgeItemCompositionReferenceHandling.FullFormatWithFootnotes"/>.
	/// </summary>
	public class KnowledgeItemCollectionComposer
	{
		readonly List<KnowledgeItem> _knowledgeItems;

		public KnowledgeItemCollectionComposer(IEnumerable<KnowledgeItem> knowledgeItems)
		{
			_knowledgeItems = knowledgeItems?.ToList() ?? new List<KnowledgeItem>();
		}

		public KnowledgeItemComposition KnowledgeItemComposition { get; set; } = new KnowledgeItemComposition();

		public bool FormatTextAsLaTeX { get; set; }

		/// <summary>The composed text. Only plain text is composed here; RTF and HTML need a document builder.</summary>
		public string Compose(TextFormat textFormat)
		{
			if (textFormat != TextFormat.Text)
				throw new NotSupportedException("Knowledge items are composed as plain text only, not as " + textFormat + ".");

			var composition = KnowledgeItemComposition ?? new KnowledgeItemComposition();
			var items = _knowledgeItems.Where(item => item.QuotationType != QuotationType.Highlight).Select(item => ComposeItem(item, composition));
			return string.Join("\n\n", items.Where(text => text.Length != 0));
		}

		string ComposeItem(KnowledgeItem knowledgeItem, KnowledgeItemComposition composition)
		{
			if (knowledgeItem.KnowledgeItemType == KnowledgeItemType.Subheading)
				return Escape(knowledgeItem.ToString());

			var lines = new List<string>();
			if (composition.IsRowVisible(KnowledgeItemPropertyDescriptor.CoreStatement) && !string.IsNullOrEmpty(knowledgeItem.CoreStatement))
				lines.Add(Escape(knowledgeItem.CoreStatement));

			// The text (the caption and address of a file) and the reference come only with a visible row beside the core statement.
			if (composition.Rows.Where(row => row.Visible).Any(row => row.Property != KnowledgeItemPropertyDescriptor.CoreStatement))
			{
				var text = knowledgeItem.KnowledgeItemType == KnowledgeItemType.File
					? string.Join(" ", new[] { knowledgeItem.Address?.ToString(), knowledgeItem.ImageDescription }.Where(part => !string.IsNullOrEmpty(part)))
					: knowledgeItem.Text;
				text = Escape(text ?? string.Empty);
				if (knowledgeItem.Reference != null) text += Citation(knowledgeItem, composition.ReferenceHandling);
				if (text.Length != 0) lines.Add(text);
			}

			foreach (var property in new[] { KnowledgeItemPropertyDescriptor.Categories, KnowledgeItemPropertyDescriptor.Keywords, KnowledgeItemPropertyDescriptor.Groups })
			{
				var names = ((IEnumerable<object>)property.GetValue(knowledgeItem)).Select(item => item.ToString()).ToList();
				if (composition.IsRowVisible(property) && names.Count != 0)
					lines.Add(Escape(property.PropertyName + ": " + string.Join("; ", names)));
			}
			return string.Join("\n", lines);
		}

		string Citation(KnowledgeItem knowledgeItem, KnowledgeItemCompositionReferenceHandling referenceHandling)
		{
			var reference = knowledgeItem.Reference;
			switch (referenceHandling)
			{
				case KnowledgeItemCompositionReferenceHandling.OmitReference:
					return string.Empty;

				case KnowledgeItemCompositionReferenceHandling.InsertShortTitle:
					return " " + Escape(reference.ToString());

				case KnowledgeItemCompositionReferenceHandling.InsertPageRange:
					{
						var pageRange = knowledgeItem.PageRange;
						if (pageRange == null || string.IsNullOrEmpty(pageRange.StartPage.ToString())) return string.Empty;
						string numberingType;
						switch (pageRange.NumberingType)
						{
							case NumberingType.Column: numberingType = Strings.NumberingTypeSmartRepeaterRowCaption_Column; break;
							case NumberingType.Margin: numberingType = Strings.NumberingTypeSmartRepeaterRowCaption_Margin; break;
							case NumberingType.Other: numberingType = string.Empty; break;
							case NumberingType.Paragraph: numberingType = Strings.NumberingTypeSmartRepeaterRowCaption_Paragraph; break;
							default: numberingType = Strings.NumberingTypeSmartRepeaterRowCaption_Page; break;
						}
						return Escape(" (" + numberingType + pageRange + ")");
					}

				default:
					// A reference without a BibTeX key has no key to cite: its short title stands instead.
					if (!FormatTextAsLaTeX || string.IsNullOrEmpty(reference.BibTeXKey))
						return " (" + Escape(reference.ToString()) + ")";
					var command = reference.Project.Engine.Settings.BibTeXCitationKey.LaTeXCiteCommands.ActiveTeXCommand.Format(reference.BibTeXKey, string.Empty);
					return referenceHandling == KnowledgeItemCompositionReferenceHandling.FullFormatWithFootnotes ? @"\footnote{" + command + "}" : " " + command;
			}
		}

		/// <summary>With <see cref="FormatTextAsLaTeX"/>, TeX's special characters as LaTeX writes them in text (e.g. "50%" as "50\%").</summary>
		string Escape(string text)
		{
			if (!FormatTextAsLaTeX || string.IsNullOrEmpty(text)) return text;

			var builder = new StringBuilder(text.Length);
			foreach (var c in text)
			{
				switch (c)
				{
					case '\\': builder.Append(@"\textbackslash{}"); break;
					case '~': builder.Append(@"\textasciitilde{}"); break;
					case '^': builder.Append(@"\textasciicircum{}"); break;
					case '&':
					case '%':
					case '$':
					case '#':
					case '_':
					case '{':
					case '}':
						builder.Append('\\').Append(c);
						break;
					default: builder.Append(c); break;
				}
			}
			return builder.ToString();
		}
	}
}
