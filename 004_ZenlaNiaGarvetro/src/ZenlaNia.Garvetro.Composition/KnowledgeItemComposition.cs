using System.Collections.Generic;
using System.Linq;
using ZenlaNia.Garvetro.Metadata;

namespace ZenlaNia.Garvetro.Composition
{
	/// <summary>
	/// How knowledge items are put together into a text (the Shell's knowledge-item text editor names it): which of their
	/// properties are written (<see cref="Rows"/>) and how their reference is cited (<see cref="ReferenceHandling"/>).
	/// <see cref="KnowledgeItemCollectionComposer"/> reads it.
	/// </summary>
	public class KnowledgeItemComposition
	{
		public KnowledgeItemCompositionReferenceHandling ReferenceHandling { get; set; }

		/// <summary>One row a property that can be written: the core statement and the text are shown, the lists are not.</summary>
		public KnowledgeItemCompositionRowCollection Rows { get; } = new KnowledgeItemCompositionRowCollection
		{
			new KnowledgeItemCompositionRow(KnowledgeItemPropertyDescriptor.CoreStatement, true),
			new KnowledgeItemCompositionRow(KnowledgeItemPropertyDescriptor.Text, true),
			new KnowledgeItemCompositionRow(KnowledgeItemPropertyDescriptor.Categories, false),
			new KnowledgeItemCompositionRow(KnowledgeItemPropertyDescriptor.Keywords, false),
			new KnowledgeItemCompositionRow(KnowledgeItemPropertyDescriptor.Groups, false)
		};

		/// <summary>Whether the row of the property is there and shown.</summary>
		public bool IsRowVisible(KnowledgeItemPropertyDescriptor property) => Rows[property]?.Visible == true;
	}

	public class KnowledgeItemCompositionRow
	{
		public KnowledgeItemCompositionRow(KnowledgeItemPropertyDescriptor property, bool visible)
		{
			Property = property;
			Visible = visible;
		}

		public KnowledgeItemPropertyDescriptor Property { get; }

		public bool Visible { get; set; }
	}

	/// <summary>The rows of a composition in their order, found by their property.</summary>
	public class KnowledgeItemCompositionRowCollection : List<KnowledgeItemCompositionRow>
	{
		public KnowledgeItemCompositionRow this[KnowledgeItemPropertyDescriptor property] => this.FirstOrDefault(row => row.Property == property);
	}

	/// <summary>How a knowledge item's reference follows its text.</summary>
	public enum KnowledgeItemCompositionReferenceHandling
	{
		/// <summary>A citation in the text, after the knowledge item's text.</summary>
		FullFormatWithInTextCitations,
		/// <summary>A citation in a footnote.</summary>
		FullFormatWithFootnotes,
		/// <summary>Only the knowledge item's page range, in parentheses.</summary>
		InsertPageRange,
		/// <summary>Only the reference's short title.</summary>
		InsertShortTitle,
		/// <summary>No reference.</summary>
		OmitReference
	}
}
