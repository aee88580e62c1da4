using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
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

	/// <summary>A property of the composition's rows; it is stored by its id (the Shell keeps compositions in its XML settings).</summary>
	public class KnowledgeItemCompositionRow
	{
		public KnowledgeItemCompositionRow() { }

		public KnowledgeItemCompositionRow(KnowledgeItemPropertyDescriptor property, bool visible)
		{
			PropertyId = property.PropertyId;
			Visible = visible;
		}

		public KnowledgeItemPropertyId PropertyId { get; set; }

		[XmlIgnore]
		public KnowledgeItemPropertyDescriptor Property => KnowledgeItemPropertyDescriptor.GetPropertyDescriptor(PropertyId);

		public bool Visible { get; set; }
	}

	/// <summary>The rows of a composition in their order, found by their property; a row added for a property there is already replaces it.</summary>
	public class KnowledgeItemCompositionRowCollection : List<KnowledgeItemCompositionRow>
	{
		public KnowledgeItemCompositionRow this[KnowledgeItemPropertyDescriptor property] => this.FirstOrDefault(row => row.Property == property);

		public new void Add(KnowledgeItemCompositionRow row)
		{
			var index = FindIndex(item => item.PropertyId == row.PropertyId);
			if (index < 0) base.Add(row);
			else this[index] = row;
		}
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
