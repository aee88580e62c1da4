using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using ZenlaNia.Collections;
using ZenlaNia.Garvetro.Metadata;

namespace ZenlaNia.Garvetro
{
	/// <summary>
	/// The fields, constructors and the properties and methods of <see cref="Reference"/> that Reference.cs and
	/// Reference.DataContract.cs (slices of the same class) do not hold.
	/// </summary>
	public sealed partial class Reference : GarvetroEntity, INotifyPropertyChanged<Reference>, IResortAfterItemChange<Reference>, IHasPageRange
	{
		#region Fields

		/// <summary>
		/// Every constructor gives it a value: a new ReferenceData, or a clone of the template's.
		/// </summary>
		internal ReferenceData _valueData;
		/// <summary>
		/// Never null: the constructor and the ReferenceType setter map null to Unknown.
		/// </summary>
		internal ReferenceType _referenceType = ReferenceType.Unknown;
		internal bool _updateRtf;
		internal Periodical _periodical;
		internal SeriesTitle _seriesTitle;
		internal Reference _parentReference;
		internal ParentedKeyedGarvetroEntityCollection<Person, Reference> _authors;
		internal ParentedKeyedGarvetroEntityCollection<Person, Reference> _collaborators;
		internal ParentedKeyedGarvetroEntityCollection<Person, Reference> _editors;
		internal ParentedKeyedGarvetroEntityCollection<Person, Reference> _organizations;
		internal ParentedKeyedGarvetroEntityCollection<Person, Reference> _othersInvolved;
		internal ParentedKeyedGarvetroEntityCollection<Person, Reference> _translators;
		internal ParentedKeyedGarvetroEntityCollection<Publisher, Reference> _publishers;
		internal ParentedKeyedGarvetroEntityCollection<Keyword, Reference> _keywords;
		internal ParentedKeyedGarvetroEntityCollection<Group, Reference> _groups;
		internal ParentedGarvetroEntityCollection<Category, Reference> _categories;
		internal ReferenceSubEntityCollection<KnowledgeItem> _quotations;
		internal ReferenceSubEntityCollection<Location> _locations;
		internal ReferenceAbstract _abstract;
		internal ReferenceEvaluation _evaluation;
		internal ReferenceTableOfContents _tableOfContents;

		/// <summary>A four-digit year in a date or text ("12.3.1924" → 1924); see <see cref="YearResolvedHelper"/>.</summary>
		internal static readonly Regex YearResolvedFilter = new Regex(@"(?<!\d)\d{4}(?!\d)", RegexOptions.CultureInvariant);

		/// <summary>A formatting tag of tagged text, e.g. &lt;i&gt;.</summary>
		static readonly Regex _tagRegex = new Regex("</?[a-zA-Z][^<>]*>", RegexOptions.CultureInvariant);

		/// <summary>
		/// The event's backing delegate is not serialized, so its handlers are not written with the
		/// reference, and a deserialized reference starts with none.
		/// </summary>
		[field: NonSerialized]
		public event PropertyChangedEventHandler<Reference> PropertyChanged;

		/// <summary>
		/// Not serialized, for the same reason as PropertyChanged.
		/// </summary>
		[field: NonSerialized]
		event EventHandler _entityPropertyChanged;

		#endregion

		#region Constructors

		public Reference(Project project) : this(project, ReferenceType.Unknown) { }

		public Reference(Project project, ReferenceType referenceType) : base(project)
		{
			_valueData = new ReferenceData();
			// A null type becomes Unknown, so the field never holds null.
			_referenceType = referenceType ?? ReferenceType.Unknown;
			// The collections must exist before anything is added to the reference.
			BeginInitialize();
		}

		/// <summary>
		/// The loading path: the type stays Unknown from the field initializer until it is set.
		/// </summary>
		internal Reference(Project project, Guid id, bool createNewId) : base(project, id, createNewId)
		{
			_valueData = new ReferenceData();
			BeginInitialize();
		}

		/// <summary>A copy of <paramref name="template"/> in <paramref name="project"/>: values, persons, publishers, keywords and groups
		/// (the project's entities with the same keys), periodical and series title.</summary>
		internal Reference(Project project, Reference template, GarvetroEntityCloneOptions options) : base(project, template.Id, options.CreateNewId)
		{
			// Step order matters. The values are cloned first, then the collections are created,
			// then the lists are merged in.
			_valueData = template._valueData.Clone();
			// Replaces the shallowly shared cover path with the result of CloneFor; a null cover
			// path stays null.
			_valueData.CoverPath = template.CoverPath?.CloneFor(options.LinkedResourceCloneOption, project);
			_referenceType = template._referenceType;
			// Must run before SuspendAndMergeFrom, which adds to these collections, and before the
			// abstract, evaluation and table of contents get their values below.
			BeginInitialize();
			// The reference type is left out of the merge because it was copied on the line above.
			SuspendAndMergeFrom(template, true);
			// BeginInitialize made new, empty parts; their values are replaced only now, after
			// those parts exist.
			_abstract._valueData = template._abstract._valueData.Clone();
			_evaluation._valueData = template._evaluation._valueData.Clone();
			_tableOfContents._valueData = template._tableOfContents._valueData.Clone();
			// The parent and the categories belong to a project, so they are taken over only
			// within the same project. A copy into another project has neither.
			if (ReferenceEquals(project, template.Project))
			{
				_parentReference = template._parentReference;
				_categories.AddRange(template._categories);
			}
			// Sub-entities are copied in the same copying run; they join the project with the copy.
			_locations.AddRange(template._locations.Select(location => (Location)ClonePool.Instance.Clone(location, project, options, false)).ToList());
			_quotations.AddRange(template._quotations.Select(item => (KnowledgeItem)ClonePool.Instance.Clone(item, project, options, false)).ToList());
			// Without UpdateCreationAndModificationInfo the copy keeps the template's creation and
			// modification info.
			if (!options.UpdateCreationAndModificationInfo) CloneCreationAndModificationInfo(template);
		}

		internal void BeginInitialize()
		{
			// Each collection is created empty. Calling BeginInitialize on a reference that
			// already has content would replace its lists with empty ones.
			_authors = new ParentedKeyedGarvetroEntityCollection<Person, Reference>(this, e => OnCollectionPropertyChanged(ReferencePropertyDescriptor.Authors, e));
			_collaborators = new ParentedKeyedGarvetroEntityCollection<Person, Reference>(this, e => OnCollectionPropertyChanged(ReferencePropertyDescriptor.Collaborators, e));
			_editors = new ParentedKeyedGarvetroEntityCollection<Person, Reference>(this, e => OnCollectionPropertyChanged(ReferencePropertyDescriptor.Editors, e));
			_organizations = new ParentedKeyedGarvetroEntityCollection<Person, Reference>(this, e => OnCollectionPropertyChanged(ReferencePropertyDescriptor.Organizations, e));
			_othersInvolved = new ParentedKeyedGarvetroEntityCollection<Person, Reference>(this, e => OnCollectionPropertyChanged(ReferencePropertyDescriptor.OthersInvolved, e));
			_translators = new ParentedKeyedGarvetroEntityCollection<Person, Reference>(this, e => OnCollectionPropertyChanged(ReferencePropertyDescriptor.Translators, e));
			_publishers = new ParentedKeyedGarvetroEntityCollection<Publisher, Reference>(this, e => OnCollectionPropertyChanged(ReferencePropertyDescriptor.Publishers, e));
			_keywords = new ParentedKeyedGarvetroEntityCollection<Keyword, Reference>(this, e => OnCollectionPropertyChanged(ReferencePropertyDescriptor.Keywords, e));
			_groups = new ParentedKeyedGarvetroEntityCollection<Group, Reference>(this, e => OnCollectionPropertyChanged(ReferencePropertyDescriptor.Groups, e));
			_categories = new ParentedGarvetroEntityCollection<Category, Reference>(this, e => OnCollectionPropertyChanged(ReferencePropertyDescriptor.Categories, e));
			// The second delegate sets the sub-entity's back reference; Location.Reference reads
			// the field it sets.
			_quotations = new ReferenceSubEntityCollection<KnowledgeItem>(this, project => project.AllKnowledgeItems, (item, reference) => item._reference = reference,
				e => OnCollectionPropertyChanged(ReferencePropertyDescriptor.Quotations, e));
			_locations = new ReferenceSubEntityCollection<Location>(this, project => project.AllLocations, (location, reference) => location._reference = reference,
				e => OnCollectionPropertyChanged(ReferencePropertyDescriptor.Locations, e));
			_abstract = new ReferenceAbstract(this);
			_evaluation = new ReferenceEvaluation(this);
			_tableOfContents = new ReferenceTableOfContents(this);
		}

		/// <summary>
		/// Ends the initialization of a reference read without its project (a copy in a Word placeholder) once it is
		/// given one: its periodical and series title become the project's own with the same id, where it has them.
		/// </summary>
		internal void EndInitialize()
		{
			// A reference without a project is left as it is; the method can run again once the
			// reference has a project.
			if (Project == null) return;
			// An id the project does not know keeps the periodical that was read.
			if (_periodical != null) _periodical = Project.Periodicals.FindId(_periodical.Id) ?? _periodical;
			if (_seriesTitle != null) _seriesTitle = Project.SeriesTitles.FindId(_seriesTitle.Id) ?? _seriesTitle;
		}

		#endregion

		#region Properties

		public ParentedKeyedGarvetroEntityCollection<Person, Reference> Authors => _authors;

		public ParentedKeyedGarvetroEntityCollection<Person, Reference> Collaborators => _collaborators;

		public ParentedKeyedGarvetroEntityCollection<Person, Reference> Editors => _editors;

		public ParentedKeyedGarvetroEntityCollection<Person, Reference> Organizations => _organizations;

		public ParentedKeyedGarvetroEntityCollection<Person, Reference> OthersInvolved => _othersInvolved;

		public ParentedKeyedGarvetroEntityCollection<Person, Reference> Translators => _translators;

		public ParentedKeyedGarvetroEntityCollection<Publisher, Reference> Publishers => _publishers;

		public ParentedKeyedGarvetroEntityCollection<Keyword, Reference> Keywords => _keywords;

		public ParentedKeyedGarvetroEntityCollection<Group, Reference> Groups => _groups;

		public NotificationCollection<Category> Categories => _categories;

		/// <summary>The knowledge items (quotations, comments...) of the reference.</summary>
		public ReferenceSubEntityCollection<KnowledgeItem> Quotations => _quotations;

		public ReferenceSubEntityCollection<Location> Locations => _locations;

		public ReferenceAbstract Abstract => _abstract;

		public ReferenceEvaluation Evaluation => _evaluation;

		public ReferenceTableOfContents TableOfContents => _tableOfContents;

		public string AccessDate
		{
			get => _valueData.AccessDate;
			set => SetText(ReferencePropertyDescriptor.AccessDate, value);
		}

		public string Additions
		{
			get => _valueData.Additions;
			set => SetText(ReferencePropertyDescriptor.Additions, value);
		}

		public string ArxivId
		{
			get => _valueData.ArxivId;
			set => SetText(ReferencePropertyDescriptor.ArxivId, value);
		}

		/// <summary>The reference's cover image (its linked file, see <see cref="IHasLinkedResource.Address"/>).</summary>
		public LinkedResource CoverPath
		{
			get => LinkedResource.WithParent(_valueData.CoverPath, this);
			set
			{
				if (Change(ref _valueData.CoverPath, value, out var oldValue)) OnPropertyChanged(ReferencePropertyDescriptor.CoverPath, oldValue);
			}
		}

		public string CustomField1
		{
			get => _valueData.CustomField1;
			set => SetText(ReferencePropertyDescriptor.CustomField1, value);
		}

		public string CustomField2
		{
			get => _valueData.CustomField2;
			set => SetText(ReferencePropertyDescriptor.CustomField2, value);
		}

		public string CustomField3
		{
			get => _valueData.CustomField3;
			set => SetText(ReferencePropertyDescriptor.CustomField3, value);
		}

		public string CustomField4
		{
			get => _valueData.CustomField4;
			set => SetText(ReferencePropertyDescriptor.CustomField4, value);
		}

		public string CustomField5
		{
			get => _valueData.CustomField5;
			set => SetText(ReferencePropertyDescriptor.CustomField5, value);
		}

		public string CustomField6
		{
			get => _valueData.CustomField6;
			set => SetText(ReferencePropertyDescriptor.CustomField6, value);
		}

		public string CustomField7
		{
			get => _valueData.CustomField7;
			set => SetText(ReferencePropertyDescriptor.CustomField7, value);
		}

		public string CustomField8
		{
			get => _valueData.CustomField8;
			set => SetText(ReferencePropertyDescriptor.CustomField8, value);
		}

		public string CustomField9
		{
			get => _valueData.CustomField9;
			set => SetText(ReferencePropertyDescriptor.CustomField9, value);
		}

		public string Date
		{
			get => _valueData.Date;
			set => SetText(ReferencePropertyDescriptor.Date, value);
		}

		public string Date2
		{
			get => _valueData.Date2;
			set => SetText(ReferencePropertyDescriptor.Date2, value);
		}

		public string Doi
		{
			get => _valueData.Doi;
			set => SetText(ReferencePropertyDescriptor.Doi, value);
		}

		public string Edition
		{
			get => _valueData.Edition;
			set => SetText(ReferencePropertyDescriptor.Edition, value);
		}

		public string Language
		{
			get => _valueData.Language;
			set => SetText(ReferencePropertyDescriptor.Language, value);
		}

		public string Notes
		{
			get => _valueData.Notes;
			set => SetText(ReferencePropertyDescriptor.Notes, value);
		}

		public string Number
		{
			get => _valueData.Number;
			set => SetText(ReferencePropertyDescriptor.Number, value);
		}

		public string NumberOfVolumes
		{
			get => _valueData.NumberOfVolumes;
			set => SetText(ReferencePropertyDescriptor.NumberOfVolumes, value);
		}

		public string OnlineAddress
		{
			get => _valueData.OnlineAddress;
			set => SetText(ReferencePropertyDescriptor.OnlineAddress, value);
		}

		public string OriginalCheckedBy
		{
			get => _valueData.OriginalCheckedBy;
			set => SetText(ReferencePropertyDescriptor.OriginalCheckedBy, value);
		}

		public string OriginalPublication
		{
			get => _valueData.OriginalPublication;
			set => SetText(ReferencePropertyDescriptor.OriginalPublication, value);
		}

		public string PageCount
		{
			get => _valueData.PageCount;
			set => SetText(ReferencePropertyDescriptor.PageCount, value);
		}

		public string ParallelTitle
		{
			get => _valueData.ParallelTitle;
			set => SetText(ReferencePropertyDescriptor.ParallelTitle, value);
		}

		public string PlaceOfPublication
		{
			get => _valueData.PlaceOfPublication;
			set => SetText(ReferencePropertyDescriptor.PlaceOfPublication, value);
		}

		public string PmcId
		{
			get => _valueData.PmcId;
			set => SetText(ReferencePropertyDescriptor.PmcId, value);
		}

		public string Price
		{
			get => _valueData.Price;
			set => SetText(ReferencePropertyDescriptor.Price, value);
		}

		/// <summary>Ids under which the reference is known in every copy of the project.</summary>
		public List<Guid> StaticIds => _valueData.StaticIds;

		public string PubMedId
		{
			get => _valueData.PubMedId;
			set => SetText(ReferencePropertyDescriptor.PubMedId, value);
		}

		public string SourceOfBibliographicInformation
		{
			get => _valueData.SourceOfBibliographicInformation;
			set => SetText(ReferencePropertyDescriptor.SourceOfBibliographicInformation, value);
		}

		public string SpecificField1
		{
			get => _valueData.SpecificField1;
			set => SetText(ReferencePropertyDescriptor.SpecificField1, value);
		}

		public string SpecificField2
		{
			get => _valueData.SpecificField2;
			set => SetText(ReferencePropertyDescriptor.SpecificField2, value);
		}

		public string SpecificField3
		{
			get => _valueData.SpecificField3;
			set => SetText(ReferencePropertyDescriptor.SpecificField3, value);
		}

		public string SpecificField4
		{
			get => _valueData.SpecificField4;
			set => SetText(ReferencePropertyDescriptor.SpecificField4, value);
		}

		public string SpecificField5
		{
			get => _valueData.SpecificField5;
			set => SetText(ReferencePropertyDescriptor.SpecificField5, value);
		}

		public string SpecificField6
		{
			get => _valueData.SpecificField6;
			set => SetText(ReferencePropertyDescriptor.SpecificField6, value);
		}

		public string SpecificField7
		{
			get => _valueData.SpecificField7;
			set => SetText(ReferencePropertyDescriptor.SpecificField7, value);
		}

		public string StorageMedium
		{
			get => _valueData.StorageMedium;
			set => SetText(ReferencePropertyDescriptor.StorageMedium, value);
		}

		public string TitleInOtherLanguages
		{
			get => _valueData.TitleInOtherLanguages;
			set => SetText(ReferencePropertyDescriptor.TitleInOtherLanguages, value);
		}

		public string TranslatedTitle
		{
			get => _valueData.TranslatedTitle;
			set => SetText(ReferencePropertyDescriptor.TranslatedTitle, value);
		}

		public string BibTeXKey
		{
			get => _valueData.BibTeXKey;
			// True: a key set through the property counts as typed and updates the modification
			// info.
			set => SetBibTeXKey(value, true);
		}

		public string CitationKey
		{
			get => _valueData.CitationKey;
			set => SetCitationKey(value, true);
		}

		/// <summary>The title as plain text; setting it drops the title's formatting.</summary>
		public string Title
		{
			get => _valueData.Title;
			// Setting the plain title clears its tagged form, even when the text is unchanged (see
			// SetPlainAndTagged).
			set => SetPlainAndTagged(ReferencePropertyDescriptor.Title, ReferencePropertyDescriptor.TitleTagged, value, ShortTitleDataChange.Title);
		}

		/// <summary>The title with formatting tags, or the plain title when it has none.</summary>
		public string TitleTagged
		{
			// Example: Title "Faust" with an empty TitleTagged → "Faust". Readers always get text,
			// with tags where they exist.
			get => string.IsNullOrEmpty(_valueData.TitleTagged) ? _valueData.Title : _valueData.TitleTagged;
			set => SetTagged(ReferencePropertyDescriptor.Title, ReferencePropertyDescriptor.TitleTagged, value, ShortTitleDataChange.Title);
		}

		public string Subtitle
		{
			get => _valueData.Subtitle;
			set => SetPlainAndTagged(ReferencePropertyDescriptor.Subtitle, ReferencePropertyDescriptor.SubtitleTagged, value, null);
		}

		public string SubtitleTagged
		{
			get => string.IsNullOrEmpty(_valueData.SubtitleTagged) ? _valueData.Subtitle : _valueData.SubtitleTagged;
			set => SetTagged(ReferencePropertyDescriptor.Subtitle, ReferencePropertyDescriptor.SubtitleTagged, value, null);
		}

		public string TitleSupplement
		{
			get => _valueData.TitleSupplement;
			set => SetPlainAndTagged(ReferencePropertyDescriptor.TitleSupplement, ReferencePropertyDescriptor.TitleSupplementTagged, value, null);
		}

		public string TitleSupplementTagged
		{
			get => string.IsNullOrEmpty(_valueData.TitleSupplementTagged) ? _valueData.TitleSupplement : _valueData.TitleSupplementTagged;
			set => SetTagged(ReferencePropertyDescriptor.TitleSupplement, ReferencePropertyDescriptor.TitleSupplementTagged, value, null);
		}

		public Isbn Isbn
		{
			// A new Isbn is built on every read from the stored string.
			get => new Isbn(_valueData.Isbn);
			set
			{
				// A null Isbn is passed to Clean as a null value.
				if (Change(ref _valueData.Isbn, ReferencePropertyDescriptor.Isbn.Clean(value?.Value), out var oldValue)) OnPropertyChanged(ReferencePropertyDescriptor.Isbn, oldValue);
			}
		}

		/// <summary>The pages the reference covers (a contribution in its book, an article in its journal).</summary>
		public PageRange PageRange
		{
			get => _valueData.PageRange;
			set
			{
				// Null is stored as PageRange.Empty, so the stored range is never null.
				// MergeReference and GetPlaceholder compare against Empty.
				if (Change(ref _valueData.PageRange, value ?? PageRange.Empty, out var oldValue)) OnPropertyChanged(ReferencePropertyDescriptor.PageRange, oldValue);
			}
		}

		/// <summary>A contribution cites its pages in the numbering of the book that holds it.</summary>
		public bool UseNumberingTypeOfParentDocument => _parentReference != null;

		/// <summary>The date by which references are ordered in time: the date if it can be read, else January 1 of the year found in year or date.</summary>
		public DateTime? DateForSorting
		{
			get
			{
				// Parsed with the current culture, so whether "12.3.1924" is read as a full date
				// depends on that culture. If it is not, the year fallback below applies.
				if (DateTime.TryParse(_valueData.Date, System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.None, out var date)) return date.Date;
				// The year field wins for the fallback. Example: Year "" and Date "spring 1924" →
				// 1924-01-01. "12345" has no four-digit run on its own, so it gives null.
				var match = YearResolvedFilter.Match(string.IsNullOrEmpty(_valueData.Year) ? _valueData.Date : _valueData.Year);
				return match.Success ? new DateTime(int.Parse(match.Value), 1, 1) : (DateTime?)null;
			}
		}

		/// <summary>The reference's number in its project (1, 2, ...), used in placeholders ("#12").</summary>
		public int SequenceNumber => _valueData.SequenceNumber;

		public ReferenceType ReferenceType
		{
			get => _referenceType;
			set
			{
				// Null is taken as Unknown. The compare is by reference, so the same type instance
				// raises nothing.
				value = value ?? ReferenceType.Unknown;
				if (ReferenceEquals(value, _referenceType)) return;
				var oldValue = _referenceType;
				_referenceType = value;
				ResetAutomaticShortTitle();
				OnPropertyChanged(ReferencePropertyDescriptor.ReferenceType, oldValue);
			}
		}

		public Periodical Periodical
		{
			get => _periodical;
			set => SetEntity(ref _periodical, value, ReferencePropertyDescriptor.Periodical);
		}

		public SeriesTitle SeriesTitle
		{
			get => _seriesTitle;
			set => SetEntity(ref _seriesTitle, value, ReferencePropertyDescriptor.SeriesTitle);
		}

		/// <summary>The reference that holds this one (the edited book of a contribution).</summary>
		public Reference ParentReference
		{
			get => _parentReference;
			set
			{
				if (ReferenceEquals(value, _parentReference)) return;
				// Refuses the reference itself and any reference of another project. Longer chains
				// of parents are not looked at here.
				if (value != null && (ReferenceEquals(value, this) || !ReferenceEquals(value.Project, Project))) throw new ArgumentException("Invalid parent reference.", nameof(value));
				var oldValue = _parentReference;
				_parentReference = value;
				ResetAutomaticShortTitle();
				OnPropertyChanged(ReferencePropertyDescriptor.ParentReference, oldValue);
			}
		}

		/// <summary>The references whose parent this reference is.</summary>
		public IEnumerable<Reference> ChildReferences => Project == null ? Enumerable.Empty<Reference>() : Project.References.Where(reference => ReferenceEquals(reference._parentReference, this));

		public bool HasLabel1
		{
			get => _valueData.HasLabel1;
			set
			{
				if (Change(ref _valueData.HasLabel1, value, out var oldValue)) OnPropertyChanged(ReferencePropertyDescriptor.HasLabel1, oldValue);
			}
		}

		public bool HasLabel2
		{
			get => _valueData.HasLabel2;
			set
			{
				if (Change(ref _valueData.HasLabel2, value, out var oldValue)) OnPropertyChanged(ReferencePropertyDescriptor.HasLabel2, oldValue);
			}
		}

		public short Rating
		{
			get => _valueData.Rating;
			set
			{
				if (Change(ref _valueData.Rating, value, out var oldValue)) OnPropertyChanged(ReferencePropertyDescriptor.Rating, oldValue);
			}
		}

		/// <summary>The short title: built from authors, year and title unless the user typed one (<see cref="ShortTitleUpdateType"/>).</summary>
		public string ShortTitle
		{
			get
			{
				// An automatic title is built on first read and cached until something resets it
				// to null.
				if (_valueData.ShortTitle == null) _valueData.ShortTitle = ShortTitleHelper.BuildShortTitle(this);
				return _valueData.ShortTitle;
			}
			set
			{
				value = ReferencePropertyDescriptor.ShortTitle.Clean(value);
				var oldValue = _valueData.ShortTitle;
				// An empty value, or one that Clean makes empty, switches back to the automatic
				// title instead of storing "".
				var updateType = string.IsNullOrEmpty(value) ? UpdateType.Automatic : UpdateType.Manual;
				_valueData.ShortTitle = updateType == UpdateType.Automatic ? null : value;
				// The title is stored before the update type changes, so the ShortTitleUpdateType
				// event fires before the ShortTitle event.
				ShortTitleUpdateType = updateType;
				// Switching to automatic stores null, so an event is raised only if a title had
				// been built or typed before. Listeners read the new title through the getter.
				if (string.CompareOrdinal(oldValue, _valueData.ShortTitle) != 0) OnPropertyChanged(ReferencePropertyDescriptor.ShortTitle, oldValue);
			}
		}

		public UpdateType ShortTitleUpdateType
		{
			get => _valueData.ShortTitleUpdateType;
			set
			{
				if (_valueData.ShortTitleUpdateType == value) return;
				var oldValue = _valueData.ShortTitleUpdateType;
				_valueData.ShortTitleUpdateType = value;
				// Only the switch to Automatic drops the stored title. Switching to Manual keeps
				// the current, possibly built, title as the manual one.
				if (value == UpdateType.Automatic) _valueData.ShortTitle = null;
				OnPropertyChanged(ReferencePropertyDescriptor.ShortTitleUpdateType, oldValue);
			}
		}

		/// <summary>The authors, or else the editors, or else the organizations.</summary>
		public ParentedKeyedGarvetroEntityCollection<Person, Reference> AuthorsOrEditorsOrOrganizations => _authors.Any() ? _authors : _editors.Any() ? _editors : _organizations;

		public override string FullName => ShortTitle;

		public override bool IsBound => Project != null && Project.References.Contains(this);

		#endregion

		#region Methods

		/// <summary>
		/// Takes the values of <paramref name="reference"/> (e.g. found online for this one): with <paramref name="overrideData"/>
		/// its non-empty values replace the own ones, without only empty own values are filled. Notes that differ are joined
		/// with " // ". Persons, publishers, keywords and groups are added if missing. The properties in
		/// <paramref name="omitData"/> are left as they are.
		/// </summary>
		public void MergeReference(Reference reference, bool overrideData, params ReferencePropertyId[] omitData)
		{
			// A null reference, or this reference itself, changes nothing.
			if (reference == null || ReferenceEquals(reference, this)) return;
			// omitData may be null when it is passed explicitly.
			var omit = new HashSet<ReferencePropertyId>(omitData ?? new ReferencePropertyId[0]);

			// Unknown never replaces a known type. Without overrideData only an Unknown type is
			// filled in.
			if (!omit.Contains(ReferencePropertyId.ReferenceType) && reference._referenceType != ReferenceType.Unknown && (overrideData || _referenceType == ReferenceType.Unknown))
				ReferenceType = reference._referenceType;

			foreach (var property in ReferencePropertyDescriptor.TextProperties)
			{
				if (omit.Contains(property.PropertyId)) continue;
				var theirs = (string)property.GetValue(reference);
				if (string.IsNullOrEmpty(theirs)) continue;
				var own = (string)property.GetValue(this);
				// overrideData replaces only single-line values. Multi-line values keep the own
				// text and append theirs.
				if (string.IsNullOrEmpty(own) || (overrideData && !property.IsMultiLine))
				{
					property.SetValue(this, theirs);
				}
				else if (property.IsMultiLine && string.CompareOrdinal(own, theirs) != 0)
				{
					// Merged before: "own // theirs" is kept as it is.
					if (own.EndsWith(" // " + theirs, StringComparison.Ordinal)) continue;
					// Example: own Notes "a", theirs "b" → "a // b". Merging "b" again leaves "a
					// // b" unchanged, and identical texts are never joined.
					property.SetValue(this, own + " // " + theirs);
				}
			}

			if (!omit.Contains(ReferencePropertyId.PageRange) && reference._valueData.PageRange != PageRange.Empty && (overrideData || _valueData.PageRange == PageRange.Empty))
				PageRange = reference._valueData.PageRange;

			if (!omit.Contains(ReferencePropertyId.Isbn) && !string.IsNullOrEmpty(reference._valueData.Isbn) && (overrideData || string.IsNullOrEmpty(_valueData.Isbn)))
				Isbn = new Isbn(reference._valueData.Isbn);

			if (!omit.Contains(ReferencePropertyId.Periodical) && reference._periodical != null && (overrideData || _periodical == null))
				Periodical = Project.Periodicals.FindKey(reference._periodical.Key) ?? Project.Periodicals.Add(new Periodical(Project, reference._periodical, new GarvetroEntityCloneOptions()));
			if (!omit.Contains(ReferencePropertyId.SeriesTitle) && reference._seriesTitle != null && (overrideData || _seriesTitle == null))
				SeriesTitle = Project.SeriesTitles.FindKey(reference._seriesTitle.Key) ?? Project.SeriesTitles.Add(new SeriesTitle(Project, reference._seriesTitle, new GarvetroEntityCloneOptions()));

			// Every role of the enum is visited. PersonsOf and PersonsPropertyId map any role they
			// do not list to the translators.
			foreach (var role in (PersonRole[])Enum.GetValues(typeof(PersonRole)))
			{
				var propertyId = PersonsPropertyId(role);
				if (omit.Contains(propertyId)) continue;
				// Entities of this project are added as they are; entities of another project are
				// copied into it (see MergeKeyed).
				MergeKeyed(GetPersonsInternal(role), PersonsOf(reference, role), person => new Person(Project, person, new GarvetroEntityCloneOptions()));
			}
			if (!omit.Contains(ReferencePropertyId.Publishers)) MergeKeyed(_publishers, reference._publishers, publisher => new Publisher(Project, publisher, new GarvetroEntityCloneOptions()));
			if (!omit.Contains(ReferencePropertyId.Keywords)) MergeKeyed(_keywords, reference._keywords, keyword => new Keyword(Project, keyword, new GarvetroEntityCloneOptions()));
			if (!omit.Contains(ReferencePropertyId.Groups)) MergeKeyed(_groups, reference._groups, group => new Group(Project, group, new GarvetroEntityCloneOptions()));
		}

		void MergeKeyed<T>(ParentedKeyedGarvetroEntityCollection<T, Reference> own, IEnumerable<T> theirs, Func<T, T> copy) where T : GarvetroKeyedEntity
		{
			// Matched by key, not by id. The check runs before anything is added, so two of theirs
			// with the same key both count as missing.
			var missing = theirs.Where(item => own.FindKey(item.Key) == null).ToList();
			if (missing.Count == 0) return;
			// ToList makes each copy once, before the collection raises its change.
			own.AddRange(missing.Select(item => ReferenceEquals(item.Project, Project) ? item : copy(item)).ToList());
		}

		/// <summary>Copies values and lists from <paramref name="template"/> without raising change events (used by clone constructors).</summary>
		void SuspendAndMergeFrom(Reference template, bool overrideData)
		{
			var suspended = IsPropertyChangeNotificationSuspended;
			// Only the events are held back: OnPropertyChanged still tracks changes and updates
			// the modification info while suspended.
			IsPropertyChangeNotificationSuspended = true;
			try
			{
				MergeReference(template, overrideData, ReferencePropertyId.ReferenceType);
			}
			finally
			{
				// The earlier state is restored rather than cleared, so an outer suspension stays
				// in force and an exception does not leave events off.
				IsPropertyChangeNotificationSuspended = suspended;
			}
		}

		internal ParentedKeyedGarvetroEntityCollection<Person, Reference> GetPersonsInternal(PersonRole role) => PersonsOf(this, role);

		static ParentedKeyedGarvetroEntityCollection<Person, Reference> PersonsOf(Reference reference, PersonRole role)
		{
			switch (role)
			{
				case PersonRole.Author: return reference._authors;
				case PersonRole.Collaborator: return reference._collaborators;
				case PersonRole.Editor: return reference._editors;
				case PersonRole.Organization: return reference._organizations;
				case PersonRole.OthersInvolved: return reference._othersInvolved;
				// Translators and every role not listed above.
				default: return reference._translators;
			}
		}

		static ReferencePropertyId PersonsPropertyId(PersonRole role)
		{
			switch (role)
			{
				case PersonRole.Author: return ReferencePropertyId.Authors;
				case PersonRole.Collaborator: return ReferencePropertyId.Collaborators;
				case PersonRole.Editor: return ReferencePropertyId.Editors;
				case PersonRole.Organization: return ReferencePropertyId.Organizations;
				case PersonRole.OthersInvolved: return ReferencePropertyId.OthersInvolved;
				// Translators and every role not listed above.
				default: return ReferencePropertyId.Translators;
			}
		}

		/// <summary>
		/// The placeholder text for a publication: {"prefix" ShortTitle #SequenceNumber[D|I|S|C]: pages /switches "suffix"}, the form
		/// that the placeholder scanner reads back.
		/// </summary>
		public string GetPlaceholder(Citations.PlaceholderParameters parameters)
		{
			var builder = new System.Text.StringBuilder("{");
			// Double quotes in the prefix and the suffix are escaped as \" so that the scanner can
			// find where they end.
			if (!string.IsNullOrEmpty(parameters?.Prefix)) builder.Append('"').Append(parameters.Prefix.Replace("\"", "\\\"")).Append("\" ");
			// Braces in the short title become parentheses, so the placeholder's own braces stay
			// the only ones. Example: "Mann 1924" with number 12, a direct quotation, pages "5-7"
			// and YearOnly → {Mann 1924 #12D: 5-7 /yearonly}.
			builder.Append(ShortTitle.Replace("{", "(").Replace("}", ")")).Append(" #").Append(SequenceNumber);
			// A null parameter set or quotation type, or any other type, adds no letter.
			switch (parameters?.QuotationType)
			{
				case QuotationType.DirectQuotation: builder.Append('D'); break;
				case QuotationType.IndirectQuotation: builder.Append('I'); break;
				case QuotationType.Summary: builder.Append('S'); break;
				case QuotationType.Comment: builder.Append('C'); break;
			}
			if (parameters != null)
			{
				// The pages appear as they were typed (OriginalString). A null or empty range adds
				// nothing.
				if (parameters.PageRange != null && parameters.PageRange != PageRange.Empty) builder.Append(": ").Append(parameters.PageRange.OriginalString);
				switch (parameters.RuleSetOverride)
				{
					case Citations.RuleSetOverride.Bibcit: builder.Append(" /bibcit"); break;
					case Citations.RuleSetOverride.Textcit: builder.Append(" /textcit"); break;
					case Citations.RuleSetOverride.Footcit: builder.Append(" /footcit"); break;
				}
				if (parameters.PersonOnly) builder.Append(" /persononly");
				if (parameters.YearOnly) builder.Append(" /yearonly");
				if (parameters.NoPar) builder.Append(" /nopar");
				if (parameters.NoBib) builder.Append(" /nobib");
				if (parameters.BibOnly) builder.Append(" /bibonly");
				if (!string.IsNullOrEmpty(parameters.Suffix)) builder.Append(" \"").Append(parameters.Suffix.Replace("\"", "\\\"")).Append('"');
			}
			return builder.Append('}').ToString();
		}

		/// <summary>Gives the reference the next free sequence number of its project (when it joins it without one).</summary>
		internal void AssignSequenceNumber()
		{
			// A positive number that no other reference uses is kept. Otherwise the number becomes
			// the highest in the project plus one.
			if (_valueData.SequenceNumber > 0 && !Project.References.Any(other => !ReferenceEquals(other, this) && other._valueData.SequenceNumber == _valueData.SequenceNumber)) return;
			// Example: the others have 1, 2 and 5 → 6, so gaps are not filled. A project with no
			// other reference gives 1. Needs Project to be set.
			_valueData.SequenceNumber = Project.References.Where(other => !ReferenceEquals(other, this)).Select(other => other._valueData.SequenceNumber).DefaultIfEmpty(0).Max() + 1;
		}

		public void SetValue(ReferencePropertyId propertyId, object value)
		{
			ReferencePropertyDescriptor.GetPropertyDescriptor(propertyId).SetValue(this, value);
		}

		/// <param name="updateModificationInfo">False when the key is generated rather than typed.</param>
		internal void SetBibTeXKey(string value, bool updateModificationInfo)
		{
			if (Change(ref _valueData.BibTeXKey, ReferencePropertyDescriptor.BibTeXKey.Clean(value), out var oldValue)) OnPropertyChanged(ReferencePropertyDescriptor.BibTeXKey, oldValue, null, true, updateModificationInfo);
		}

		/// <param name="updateModificationInfo">False when the key is generated rather than typed.</param>
		internal void SetCitationKey(string value, bool updateModificationInfo)
		{
			if (Change(ref _valueData.CitationKey, ReferencePropertyDescriptor.CitationKey.Clean(value), out var oldValue)) OnPropertyChanged(ReferencePropertyDescriptor.CitationKey, oldValue, null, true, updateModificationInfo);
		}

		/// <summary>Takes over the values of an edited copy; each changed property is reported.</summary>
		public void ReplaceContentByEditItem(Reference editItem, out bool change) => ReferencePropertyDescriptor.ReplaceContent(this, editItem, out change);

		internal override void ReleaseEvents()
		{
			// Drops all handlers of both events.
			PropertyChanged = null;
			_entityPropertyChanged = null;
		}

		public override string ToString() => ShortTitle;

		/// <summary>With <see cref="TextFormat.Style"/> the reference as it stands in the bibliography, else its short title.</summary>
		public string ToString(TextFormat format) => format == TextFormat.Style ? new Citations.PreviewCitation(this).GetTextUnits().ToString() : ToString();

		bool IResortAfterItemChange<Reference>.SuppressResort(PropertyChangedEventArgs<Reference> e)
		{
			// A change of EntityLinks does not resort lists of references; every other change may.
			return e.Property is ReferencePropertyDescriptor property && property.PropertyId == ReferencePropertyId.EntityLinks;
		}

		void SetText(ReferencePropertyDescriptor property, string value)
		{
			// Cleaning comes first, so a value that differs only in what Clean removes counts as
			// unchanged and raises nothing.
			value = property.Clean(value);
			var oldValue = (string)property.GetValue(this);
			if (string.CompareOrdinal(value, oldValue) == 0) return;
			property.SetData(_valueData, value);
			// A date change resets an automatic short title before the event, so listeners read
			// the new title.
			if (property.PropertyId == ReferencePropertyId.Date) UpdateShortTitleForChange(ShortTitleDataChange.Year);
			OnPropertyChanged(property, oldValue);
		}

		void SetPlainAndTagged(ReferencePropertyDescriptor plain, ReferencePropertyDescriptor tagged, string value, ShortTitleDataChange? change)
		{
			value = plain.Clean(value);
			var oldValue = (string)plain.GetValue(this);
			// An unchanged plain text still goes through when a tagged form is stored. Example:
			// Title "Faust" with TitleTagged "<i>Faust</i>"; setting "Faust" clears the tags and
			// raises a change.
			if (string.CompareOrdinal(value, oldValue) == 0 && string.IsNullOrEmpty((string)tagged.GetData(_valueData))) return;
			plain.SetData(_valueData, value);
			// The plain setter always clears the tagged form.
			tagged.SetData(_valueData, string.Empty);
			if (change.HasValue) UpdateShortTitleForChange(change.Value);
			OnPropertyChanged(plain, oldValue);
		}

		void SetTagged(ReferencePropertyDescriptor plain, ReferencePropertyDescriptor tagged, string value, ShortTitleDataChange? change)
		{
			value = tagged.Clean(value);
			var plainText = _tagRegex.Replace(value, string.Empty);
			// Text without tags is stored as plain text with an empty tagged form. Example:
			// "<i>Faust</i> I" has tags and gives plain "Faust I".
			if (string.CompareOrdinal(plainText, value) == 0)
			{
				SetPlainAndTagged(plain, tagged, value, change);
				return;
			}
			// The stored tagged value is compared, not the getter's result, which falls back to
			// the plain text; the old value may therefore be "".
			var oldValue = (string)tagged.GetData(_valueData);
			if (string.CompareOrdinal(value, oldValue) == 0) return;
			plain.SetData(_valueData, plainText);
			tagged.SetData(_valueData, value);
			if (change.HasValue) UpdateShortTitleForChange(change.Value);
			// Only the tagged property is reported, although the plain text was changed too.
			OnPropertyChanged(tagged, oldValue);
		}

		void SetEntity<T>(ref T field, T value, ReferencePropertyDescriptor property) where T : GarvetroKeyedEntity
		{
			// The same entity again returns without an event.
			if (ReferenceEquals(field, value)) return;
			if (value != null && !ReferenceEquals(value.Project, Project)) throw new ArgumentException("The entity belongs to another project.", nameof(value));
			// An unbound entity first joins the project, so the reference never points outside it.
			if (value != null && !value.IsBound) Project.AddKeyedEntity(value);
			var oldValue = field;
			field = value;
			OnPropertyChanged(property, oldValue);
		}

		/// <summary>Marks the values derived from the year and date (year resolved, sort date) as changed for saving.</summary>
		void TrackDateForSortingAndYearResolvedAsDirty()
		{
			if (!IsBound) return;
			Project.PersistenceManager?.TrackModified(this, ReferencePropertyDescriptor.YearResolved);
			Project.PersistenceManager?.TrackModified(this, ReferencePropertyDescriptor.DateForSorting);
		}

		/// <summary>An automatic short title is built again when next read (reset before the change is raised, so its listeners read the new one).</summary>
		void ResetAutomaticShortTitle()
		{
			if (_valueData.ShortTitleUpdateType == UpdateType.Automatic) _valueData.ShortTitle = null;
		}

		void UpdateShortTitleForChange(ShortTitleDataChange change) => ResetAutomaticShortTitle();

		void OnCollectionPropertyChanged(ReferencePropertyDescriptor property, ICollectionChangedEventArgs e)
		{
			// Only authors, editors and organizations feed the automatic short title (see
			// AuthorsOrEditorsOrOrganizations).
			switch (property.PropertyId)
			{
				case ReferencePropertyId.Authors:
				case ReferencePropertyId.Editors:
				case ReferencePropertyId.Organizations:
					ResetAutomaticShortTitle();
					break;
			}
			// A collection change has no single old value. The change arguments go along as the
			// trigger.
			OnPropertyChanged(property, null, e, true, true);
		}

		internal void OnPropertyChanged(ReferencePropertyDescriptor property, object oldValue)
		{
			OnPropertyChanged(property, oldValue, null, true, true);
		}

		internal void OnPropertyChanged(ReferencePropertyDescriptor property, object oldValue, ICollectionChangedEventArgs collectionChangedTrigger, bool track, bool updateModificationInfo)
		{
			// A contribution without a year of its own takes its book's in its short title.
			if (property.PropertyId == ReferencePropertyId.Year || property.PropertyId == ReferencePropertyId.Date) foreach (var child in ChildReferences) child.UpdateShortTitle(ShortTitleDataChange.ParentReference);
			var e = new PropertyChangedEventArgs<Reference>(property, oldValue, collectionChangedTrigger, null);
			// Tracking and modification info run before the suspension check, so they also happen
			// while events are held back.
			if (track)
			{
				if (updateModificationInfo) UpdateModificationInfo(false);
				TrackModification(e);
			}
			if (IsPropertyChangeNotificationSuspended) return;
			// Raised on the UI thread when the change comes from another thread (as the other entities do).
			if (PropertyChanged != null) Environment.SendEvent(d => PropertyChanged?.Invoke(this, e));
			if (_entityPropertyChanged != null) Environment.SendEvent(d => _entityPropertyChanged?.Invoke(this, e));
		}

		#endregion
	}

	/// <summary>The stored values of a <see cref="Reference"/>.</summary>
	[Serializable]
	internal sealed class ReferenceData
	{
		public string AccessDate = string.Empty;
		public string Additions = string.Empty;
		public string ArxivId = string.Empty;
		public string BibTeXKey = string.Empty;
		public string CitationKey = string.Empty;
		public LinkedResource CoverPath;
		public string CustomField1 = string.Empty;
		public string CustomField2 = string.Empty;
		public string CustomField3 = string.Empty;
		public string CustomField4 = string.Empty;
		public string CustomField5 = string.Empty;
		public string CustomField6 = string.Empty;
		public string CustomField7 = string.Empty;
		public string CustomField8 = string.Empty;
		public string CustomField9 = string.Empty;
		public string Date = string.Empty;
		public string Date2 = string.Empty;
		public string Doi = string.Empty;
		public string Edition = string.Empty;
		public string Language = string.Empty;
		public string Notes = string.Empty;
		public string Number = string.Empty;
		public string NumberOfVolumes = string.Empty;
		public string OnlineAddress = string.Empty;
		public string OriginalCheckedBy = string.Empty;
		public string OriginalPublication = string.Empty;
		public string PageCount = string.Empty;
		public string ParallelTitle = string.Empty;
		public string PlaceOfPublication = string.Empty;
		public string PmcId = string.Empty;
		public string Price = string.Empty;
		public string PubMedId = string.Empty;
		public string SourceOfBibliographicInformation = string.Empty;
		public string SpecificField1 = string.Empty;
		public string SpecificField2 = string.Empty;
		public string SpecificField3 = string.Empty;
		public string SpecificField4 = string.Empty;
		public string SpecificField5 = string.Empty;
		public string SpecificField6 = string.Empty;
		public string SpecificField7 = string.Empty;
		public string StorageMedium = string.Empty;
		public string Subtitle = string.Empty;
		public string SubtitleTagged = string.Empty;
		public string Title = string.Empty;
		public string TitleTagged = string.Empty;
		public string TitleInOtherLanguages = string.Empty;
		public string TitleSupplement = string.Empty;
		public string TitleSupplementTagged = string.Empty;
		public string TranslatedTitle = string.Empty;
		public string UniformTitle = string.Empty;
		public string Volume = string.Empty;
		public string Year = string.Empty;
		public string Isbn = string.Empty;
		/// <summary>
		/// Never null, as with the PageRange setter.
		/// </summary>
		public PageRange PageRange = PageRange.Empty;
		/// <summary>
		/// 0 means no number yet; AssignSequenceNumber treats only values above 0 as assigned.
		/// </summary>
		public int SequenceNumber;
		/// <summary>Null while the automatic short title is still to be built.</summary>
		public string ShortTitle;
		public UpdateType ShortTitleUpdateType;
		public bool HasLabel1;
		public bool HasLabel2;
		public short Rating;

		public List<Guid> StaticIds = new List<Guid>();

		public ReferenceData Clone()
		{
			var clone = (ReferenceData)MemberwiseClone();
			// The list is the only member given its own instance, so the copy can change its ids
			// without touching the template. The copy constructor replaces CoverPath separately.
			clone.StaticIds = new List<Guid>(StaticIds);
			return clone;
		}
	}
}
