using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace ZenlaNia.Garvetro.Citations
{
	/// <summary>
	/// One citation of a Word placeholder. Its reference is stored by id (and, if the document asks for it, as a copy).
	/// </summary>
	public class WordPlaceholderEntry : PlaceholderEntry
	{
		Reference _reference;

		[JsonIgnore]
		public WordPlaceholder WordPlaceholder { get; set; }

		[JsonIgnore]
		public override int Index => WordPlaceholder == null ? -1 : WordPlaceholder.GetEntries().ToList().IndexOf(this);

		[JsonIgnore]
		public override Placeholder Placeholder => WordPlaceholder;

		public Guid ReferenceId { get; set; }

		/// <summary>Setting a reference also sets <see cref="ReferenceId"/>; null keeps the id.</summary>
		public override Reference Reference
		{
			get { return _reference; }
			set
			{
				_reference = value;
				if (value != null) ReferenceId = value.Id;
			}
		}

		/// <summary>The knowledge item (quotation) the citation was inserted with, if any.</summary>
		public Guid? AssociateWithKnowledgeItemId { get; set; }

		/// <summary>The reference is only the copy from the field code: no reference of the project matched it.</summary>
		[JsonIgnore]
		public bool HasTemporaryReference { get; set; }

		[JsonIgnore]
		public bool IsDirty { get; set; }

		public PlaceholderParameters GetPlaceholderParameters()
		{
			return new PlaceholderParameters
			{
				BibOnly = BibOnly,
				NoBib = NoBib,
				NoPar = NoPar,
				PageRange = PageRange,
				PersonOnly = PersonOnly,
				YearOnly = YearOnly,
				Option1 = Option1,
				Option2 = Option2,
				Option3 = Option3,
				Prefix = Prefix,
				Suffix = Suffix,
				UseStandardPrefix = UseStandardPrefix,
				UseStandardSuffix = UseStandardSuffix,
				QuotationType = QuotationType,
				RuleSetOverride = RuleSetOverride
			};
		}
	}

	/// <summary>
	/// The entries of a Word placeholder in document order.
	/// </summary>
	public class WordPlaceholderEntryCollection : List<WordPlaceholderEntry>
	{
		readonly WordPlaceholder _placeholder;

		public WordPlaceholderEntryCollection(WordPlaceholder placeholder)
		{
			_placeholder = placeholder;
		}

		/// <summary>
		/// Adds an entry for each reference, each one marked as changed if <paramref name="isDirty"/> and associated with
		/// <paramref name="knowledgeItem"/> (the quotation cited), if any.
		/// </summary>
		public void AddRange(IEnumerable<Reference> references, KnowledgeItem knowledgeItem, bool isDirty)
		{
			foreach (var reference in references)
			{
				Add(new WordPlaceholderEntry
				{
					WordPlaceholder = _placeholder,
					Reference = reference,
					AssociateWithKnowledgeItemId = knowledgeItem?.Id,
					IsDirty = isDirty
				});
			}
		}
	}
}
