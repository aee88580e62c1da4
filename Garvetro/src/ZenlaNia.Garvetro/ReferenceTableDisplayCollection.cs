using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ZenlaNia.Garvetro
{
	/// <summary>
	/// The rows of the reference table (ReferenceGridForm): one <see cref="ReferenceTableDisplayItem"/> a reference of the project,
	/// in the project's order, or sorted by a column as the table sorts it (kept when filled again). The table's columns bind to the items' properties by name.
	/// </summary>
	public class ReferenceTableDisplayCollection : BindingList<ReferenceTableDisplayItem>
	{
		public ReferenceTableDisplayCollection()
		{
		}

		public ReferenceTableDisplayCollection(IEnumerable<Reference> references)
		{
			Load(references);
		}

		/// <summary>Fills the list again with the references, as they are now.</summary>
		public void Load(IEnumerable<Reference> references)
		{
			// With list-changed events off, the clear and the adds raise nothing. The finally
			// turns them back on and sends a single reset, even if enumerating the references
			// throws part way.
			RaiseListChangedEvents = false;
			try
			{
				ClearItems();
				// A null sequence leaves the list empty rather than throwing.
				foreach (var reference in references ?? Enumerable.Empty<Reference>())
					Add(new ReferenceTableDisplayItem(reference));
				// Re-applies the last header-click sort, so a refill keeps the table's order. With
				// no sort set, the items stay in the order the references came in.
				if (_sortProperty != null) ApplySortCore(_sortProperty, _sortDirection);
			}
			finally
			{
				RaiseListChangedEvents = true;
				ResetBindings();
			}
		}

		PropertyDescriptor _sortProperty;
		ListSortDirection _sortDirection;
		protected override bool SupportsSortingCore => true;
		protected override bool IsSortedCore => _sortProperty != null;
		protected override PropertyDescriptor SortPropertyCore => _sortProperty;
		protected override ListSortDirection SortDirectionCore => _sortDirection;
		/// <summary>
		/// Only forgets the sort; the items keep their current order until the next Load.
		/// </summary>
		protected override void RemoveSortCore() => _sortProperty = null;

		/// <summary>Orders the items by the property's values (a header click on the table's column).</summary>
		protected override void ApplySortCore(PropertyDescriptor property, ListSortDirection direction)
		{
			_sortProperty = property;
			_sortDirection = direction;
			// The ToList is needed because OrderBy is lazy and reads Items, which is cleared on
			// the next line. Equal values keep their earlier relative order. Values compare by
			// their own type: Rating as a number and CreatedOn as a date, but text columns as
			// text, so "999" sorts after "2010".
			var items = (direction == ListSortDirection.Ascending ? Items.OrderBy(property.GetValue) : Items.OrderByDescending(property.GetValue)).ToList();
			// Writing to the inner Items raises no per-item events; the ResetBindings below
			// redraws once.
			Items.Clear();
			foreach (var item in items) Items.Add(item);
			ResetBindings();
		}
	}

	/// <summary>A reference as the table shows it: the fields as text, lists of persons, keywords and the like joined with "; ".</summary>
	public class ReferenceTableDisplayItem
	{
		public ReferenceTableDisplayItem(Reference reference)
		{
			// Null is refused here, so every getter can dereference Reference without a check.
			Reference = reference ?? throw new ArgumentNullException(nameof(reference));
		}

		/// <summary>
		/// Keeps the entity itself out of the table's columns and out of sorting.
		/// </summary>
		[Browsable(false)]
		public Reference Reference { get; }

		/// <summary>The caption of the column that shows a property: the Tools text "Column&lt;property&gt;", else the property's name.</summary>
		public static string GetCaption(string propertyName) => ZenlaNia.Resources.Tools.ResourceManager.GetString("Column" + propertyName, ZenlaNia.Resources.Tools.Culture) ?? propertyName;

		/// <summary>
		/// A null list gives "", and null or empty entries are dropped. Example: "A", null, "", "B"
		/// gives "A; B".
		/// </summary>
		static string Join<T>(IEnumerable<T> items) => items == null ? string.Empty : string.Join("; ", items.Select(item => item?.ToString()).Where(text => !string.IsNullOrEmpty(text)));

		public string ReferenceType => Reference.ReferenceType?.ToString();
		public string ShortTitle => Reference.ShortTitle;
		public string AuthorsOrEditorsOrOrganizations => Join(Reference.AuthorsOrEditorsOrOrganizations);
		public string YearResolved => Reference.YearResolved;
		public string Volume => Reference.Volume;
		public string Affiliation => Reference.Affiliation;
		public string ISSN => Reference.Periodical?.Issn;
		public string Locations => Join(Reference.Locations.Select(location => location.FullName));
		/// <summary>
		/// A short rather than text, so the column sorts numerically.
		/// </summary>
		public short Rating => Reference.Rating;
		public string Title => Reference.Title;
		public string Subtitle => Reference.Subtitle;
		public string TitleSupplement => Reference.TitleSupplement;
		public string ParallelTitle => Reference.ParallelTitle;
		public string TranslatedTitle => Reference.TranslatedTitle;
		public string TitleInOtherLanguages => Reference.TitleInOtherLanguages;
		public string Authors => Join(Reference.Authors);
		public string Editors => Join(Reference.Editors);
		public string Collaborators => Join(Reference.Collaborators);
		public string Organizations => Join(Reference.Organizations);
		public string OthersInvolved => Join(Reference.OthersInvolved);
		public string Translators => Join(Reference.Translators);
		public string Publishers => Join(Reference.Publishers);
		public string Keywords => Join(Reference.Keywords);
		public string Groups => Join(Reference.Groups);
		public string Categories => Join(Reference.Categories);
		public string Periodical => Reference.Periodical?.ToString();
		public string SeriesTitle => Reference.SeriesTitle?.ToString();
		public string ParentReference => Reference.ParentReference?.Title;
		public string PageRange => Reference.PageRange?.ToString();
		public string PageCount => Reference.PageCount;
		public string Isbn => Reference.Isbn?.ToString();
		public string Doi => Reference.Doi;
		public string PubMedId => Reference.PubMedId;
		public string PmcId => Reference.PmcId;
		public string ArxivId => Reference.ArxivId;
		public string Date => Reference.Date;
		public string Date2 => Reference.Date2;
		public string AccessDate => Reference.AccessDate;
		public string Edition => Reference.Edition;
		public string Number => Reference.Number;
		public string NumberOfVolumes => Reference.NumberOfVolumes;
		public string PlaceOfPublication => Reference.PlaceOfPublication;
		public string Language => Reference.Language;
		public string Price => Reference.Price;
		public string StorageMedium => Reference.StorageMedium;
		public string OnlineAddress => Reference.OnlineAddress;
		public string OriginalCheckedBy => Reference.OriginalCheckedBy;
		public string OriginalPublication => Reference.OriginalPublication;
		public string SourceOfBibliographicInformation => Reference.SourceOfBibliographicInformation;
		public string Additions => Reference.Additions;
		public string Notes => Reference.Notes;
		public string Abstract => Reference.Abstract?.Text;
		public string TableOfContents => Reference.TableOfContents?.Text;
		public string Evaluation => Reference.Evaluation?.Text;
		public string BibTeXKey => Reference.BibTeXKey;
		public string CitationKey => Reference.CitationKey;
		public string CustomField1 => Reference.CustomField1;
		public string CustomField2 => Reference.CustomField2;
		public string CustomField3 => Reference.CustomField3;
		public string CustomField4 => Reference.CustomField4;
		public string CustomField5 => Reference.CustomField5;
		public string CustomField6 => Reference.CustomField6;
		public string CustomField7 => Reference.CustomField7;
		public string CustomField8 => Reference.CustomField8;
		public string CustomField9 => Reference.CustomField9;
		public string SpecificField1 => Reference.SpecificField1;
		public string SpecificField2 => Reference.SpecificField2;
		public string SpecificField3 => Reference.SpecificField3;
		public string SpecificField4 => Reference.SpecificField4;
		public string SpecificField5 => Reference.SpecificField5;
		public string SpecificField6 => Reference.SpecificField6;
		public string SpecificField7 => Reference.SpecificField7;
		public bool HasLabel1 => Reference.HasLabel1;
		public bool HasLabel2 => Reference.HasLabel2;
		public string CreatedBy => Reference.CreatedBy;
		public DateTime CreatedOn => Reference.CreatedOn;
		public string ModifiedBy => Reference.ModifiedBy;
		public DateTime ModifiedOn => Reference.ModifiedOn;
	}
}
