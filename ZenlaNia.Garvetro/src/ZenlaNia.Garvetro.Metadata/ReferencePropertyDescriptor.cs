using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenlaNia.Garvetro.Metadata
{
	/// <summary>
	/// TextProperties orders its result by these values, so reordering or inserting members changes
	/// the order in which the text properties come out.
	/// </summary>
	public enum ReferencePropertyId
	{
		Abstract,
		AbstractComplexity,
		AbstractHtml,
		AbstractRtf,
		AbstractSourceTextFormat,
		AccessDate,
		Additions,
		ArxivId,
		Authors,
		AuthorsOrEditorsOrOrganizations,
		BibTeXKey,
		Categories,
		CitationKey,
		Collaborators,
		CoverPath,
		CreatedBy,
		CreatedOn,
		CustomField1,
		CustomField2,
		CustomField3,
		CustomField4,
		CustomField5,
		CustomField6,
		CustomField7,
		CustomField8,
		CustomField9,
		Date,
		Date2,
		DateForSorting,
		Doi,
		Edition,
		Editors,
		EntityLinks,
		Evaluation,
		EvaluationComplexity,
		EvaluationHtml,
		EvaluationRtf,
		EvaluationSourceTextFormat,
		Groups,
		HasLabel1,
		HasLabel2,
		Id,
		Isbn,
		Keywords,
		Language,
		Locations,
		ModifiedBy,
		ModifiedOn,
		Notes,
		Number,
		NumberOfVolumes,
		OnlineAddress,
		Organizations,
		OriginalCheckedBy,
		OriginalPublication,
		OthersInvolved,
		PageCount,
		PageRange,
		ParallelTitle,
		ParentReference,
		Periodical,
		PlaceOfPublication,
		PmcId,
		Price,
		PubMedId,
		Publishers,
		Quotations,
		Rating,
		ReferenceType,
		SequenceNumber,
		SeriesTitle,
		ShortTitle,
		ShortTitleUpdateType,
		SourceOfBibliographicInformation,
		SpecificField1,
		SpecificField2,
		SpecificField3,
		SpecificField4,
		SpecificField5,
		SpecificField6,
		SpecificField7,
		StorageMedium,
		Subtitle,
		SubtitleTagged,
		TableOfContents,
		TableOfContentsComplexity,
		TableOfContentsHtml,
		TableOfContentsRtf,
		TableOfContentsSourceTextFormat,
		Tasks,
		Title,
		TitleInOtherLanguages,
		TitleSupplement,
		TitleSupplementTagged,
		TitleTagged,
		TranslatedTitle,
		Translators,
		UniformTitle,
		Volume,
		Year,
		YearResolved
	}

	/// <summary>The fields a reference type names as its core fields (named like the <see cref="Reference"/> properties).</summary>
	public enum ReferenceTypeCoreFieldId
	{
		AccessDate, Authors, Date, Edition, Editors, Isbn, Number, OnlineAddress, Organizations, PageRange, ParentReference,
		Periodical, PlaceOfPublication, Publishers, SeriesTitle, Title, Volume, Year
	}

	public sealed partial class ReferencePropertyDescriptor : GarvetroPropertyDescriptor<Reference, ReferencePropertyId, ReferencePropertyDescriptor>
	{
		/// <summary>
		/// Text descriptors read the raw _valueData field but write through the Reference property,
		/// so whatever that property's setter does runs on set and not on get. The (string) cast
		/// lets null through and throws InvalidCastException for any other non-string value. The
		/// last two lambdas work on a bare ReferenceData for GetData and SetData.
		/// </summary>
		public static readonly ReferencePropertyDescriptor AccessDate = new ReferencePropertyDescriptor(ReferencePropertyId.AccessDate, e => e._valueData.AccessDate, (e, v) => e.AccessDate = (string)v, d => d.AccessDate, (d, v) => d.AccessDate = v);
		public static readonly ReferencePropertyDescriptor Additions = new ReferencePropertyDescriptor(ReferencePropertyId.Additions, e => e._valueData.Additions, (e, v) => e.Additions = (string)v, d => d.Additions, (d, v) => d.Additions = v);
		public static readonly ReferencePropertyDescriptor ArxivId = new ReferencePropertyDescriptor(ReferencePropertyId.ArxivId, e => e._valueData.ArxivId, (e, v) => e.ArxivId = (string)v, d => d.ArxivId, (d, v) => d.ArxivId = v);
		public static readonly ReferencePropertyDescriptor BibTeXKey = new ReferencePropertyDescriptor(ReferencePropertyId.BibTeXKey, e => e._valueData.BibTeXKey, (e, v) => e.BibTeXKey = (string)v, d => d.BibTeXKey, (d, v) => d.BibTeXKey = v);
		public static readonly ReferencePropertyDescriptor CitationKey = new ReferencePropertyDescriptor(ReferencePropertyId.CitationKey, e => e._valueData.CitationKey, (e, v) => e.CitationKey = (string)v, d => d.CitationKey, (d, v) => d.CitationKey = v);
		/// <summary>
		/// CoverPath takes a LinkedResource or a string converted to one; a value of any other type
		/// reaches the conversion as null. It has no data accessors, so it is not among
		/// TextProperties.
		/// </summary>
		public static readonly ReferencePropertyDescriptor CoverPath = new ReferencePropertyDescriptor(ReferencePropertyId.CoverPath, e => e._valueData.CoverPath, (e, v) => e.CoverPath = v as LinkedResource ?? (LinkedResource)(v as string));
		public static readonly ReferencePropertyDescriptor CustomField1 = new ReferencePropertyDescriptor(ReferencePropertyId.CustomField1, e => e._valueData.CustomField1, (e, v) => e.CustomField1 = (string)v, d => d.CustomField1, (d, v) => d.CustomField1 = v);
		public static readonly ReferencePropertyDescriptor CustomField2 = new ReferencePropertyDescriptor(ReferencePropertyId.CustomField2, e => e._valueData.CustomField2, (e, v) => e.CustomField2 = (string)v, d => d.CustomField2, (d, v) => d.CustomField2 = v);
		public static readonly ReferencePropertyDescriptor CustomField3 = new ReferencePropertyDescriptor(ReferencePropertyId.CustomField3, e => e._valueData.CustomField3, (e, v) => e.CustomField3 = (string)v, d => d.CustomField3, (d, v) => d.CustomField3 = v);
		public static readonly ReferencePropertyDescriptor CustomField4 = new ReferencePropertyDescriptor(ReferencePropertyId.CustomField4, e => e._valueData.CustomField4, (e, v) => e.CustomField4 = (string)v, d => d.CustomField4, (d, v) => d.CustomField4 = v);
		public static readonly ReferencePropertyDescriptor CustomField5 = new ReferencePropertyDescriptor(ReferencePropertyId.CustomField5, e => e._valueData.CustomField5, (e, v) => e.CustomField5 = (string)v, d => d.CustomField5, (d, v) => d.CustomField5 = v);
		public static readonly ReferencePropertyDescriptor CustomField6 = new ReferencePropertyDescriptor(ReferencePropertyId.CustomField6, e => e._valueData.CustomField6, (e, v) => e.CustomField6 = (string)v, d => d.CustomField6, (d, v) => d.CustomField6 = v);
		public static readonly ReferencePropertyDescriptor CustomField7 = new ReferencePropertyDescriptor(ReferencePropertyId.CustomField7, e => e._valueData.CustomField7, (e, v) => e.CustomField7 = (string)v, d => d.CustomField7, (d, v) => d.CustomField7 = v);
		public static readonly ReferencePropertyDescriptor CustomField8 = new ReferencePropertyDescriptor(ReferencePropertyId.CustomField8, e => e._valueData.CustomField8, (e, v) => e.CustomField8 = (string)v, d => d.CustomField8, (d, v) => d.CustomField8 = v);
		public static readonly ReferencePropertyDescriptor CustomField9 = new ReferencePropertyDescriptor(ReferencePropertyId.CustomField9, e => e._valueData.CustomField9, (e, v) => e.CustomField9 = (string)v, d => d.CustomField9, (d, v) => d.CustomField9 = v);
		public static readonly ReferencePropertyDescriptor Date = new ReferencePropertyDescriptor(ReferencePropertyId.Date, e => e._valueData.Date, (e, v) => e.Date = (string)v, d => d.Date, (d, v) => d.Date = v);
		public static readonly ReferencePropertyDescriptor Date2 = new ReferencePropertyDescriptor(ReferencePropertyId.Date2, e => e._valueData.Date2, (e, v) => e.Date2 = (string)v, d => d.Date2, (d, v) => d.Date2 = v);
		public static readonly ReferencePropertyDescriptor Doi = new ReferencePropertyDescriptor(ReferencePropertyId.Doi, e => e._valueData.Doi, (e, v) => e.Doi = (string)v, d => d.Doi, (d, v) => d.Doi = v);
		public static readonly ReferencePropertyDescriptor Edition = new ReferencePropertyDescriptor(ReferencePropertyId.Edition, e => e._valueData.Edition, (e, v) => e.Edition = (string)v, d => d.Edition, (d, v) => d.Edition = v);
		public static readonly ReferencePropertyDescriptor Language = new ReferencePropertyDescriptor(ReferencePropertyId.Language, e => e._valueData.Language, (e, v) => e.Language = (string)v, d => d.Language, (d, v) => d.Language = v);
		/// <summary>
		/// The trailing true is the multi-line flag.
		/// </summary>
		public static readonly ReferencePropertyDescriptor Notes = new ReferencePropertyDescriptor(ReferencePropertyId.Notes, e => e._valueData.Notes, (e, v) => e.Notes = (string)v, d => d.Notes, (d, v) => d.Notes = v, true);
		public static readonly ReferencePropertyDescriptor Number = new ReferencePropertyDescriptor(ReferencePropertyId.Number, e => e._valueData.Number, (e, v) => e.Number = (string)v, d => d.Number, (d, v) => d.Number = v);
		public static readonly ReferencePropertyDescriptor NumberOfVolumes = new ReferencePropertyDescriptor(ReferencePropertyId.NumberOfVolumes, e => e._valueData.NumberOfVolumes, (e, v) => e.NumberOfVolumes = (string)v, d => d.NumberOfVolumes, (d, v) => d.NumberOfVolumes = v);
		public static readonly ReferencePropertyDescriptor OnlineAddress = new ReferencePropertyDescriptor(ReferencePropertyId.OnlineAddress, e => e._valueData.OnlineAddress, (e, v) => e.OnlineAddress = (string)v, d => d.OnlineAddress, (d, v) => d.OnlineAddress = v);
		public static readonly ReferencePropertyDescriptor OriginalCheckedBy = new ReferencePropertyDescriptor(ReferencePropertyId.OriginalCheckedBy, e => e._valueData.OriginalCheckedBy, (e, v) => e.OriginalCheckedBy = (string)v, d => d.OriginalCheckedBy, (d, v) => d.OriginalCheckedBy = v);
		public static readonly ReferencePropertyDescriptor OriginalPublication = new ReferencePropertyDescriptor(ReferencePropertyId.OriginalPublication, e => e._valueData.OriginalPublication, (e, v) => e.OriginalPublication = (string)v, d => d.OriginalPublication, (d, v) => d.OriginalPublication = v);
		public static readonly ReferencePropertyDescriptor PageCount = new ReferencePropertyDescriptor(ReferencePropertyId.PageCount, e => e._valueData.PageCount, (e, v) => e.PageCount = (string)v, d => d.PageCount, (d, v) => d.PageCount = v);
		public static readonly ReferencePropertyDescriptor ParallelTitle = new ReferencePropertyDescriptor(ReferencePropertyId.ParallelTitle, e => e._valueData.ParallelTitle, (e, v) => e.ParallelTitle = (string)v, d => d.ParallelTitle, (d, v) => d.ParallelTitle = v);
		public static readonly ReferencePropertyDescriptor PlaceOfPublication = new ReferencePropertyDescriptor(ReferencePropertyId.PlaceOfPublication, e => e._valueData.PlaceOfPublication, (e, v) => e.PlaceOfPublication = (string)v, d => d.PlaceOfPublication, (d, v) => d.PlaceOfPublication = v);
		public static readonly ReferencePropertyDescriptor PmcId = new ReferencePropertyDescriptor(ReferencePropertyId.PmcId, e => e._valueData.PmcId, (e, v) => e.PmcId = (string)v, d => d.PmcId, (d, v) => d.PmcId = v);
		public static readonly ReferencePropertyDescriptor Price = new ReferencePropertyDescriptor(ReferencePropertyId.Price, e => e._valueData.Price, (e, v) => e.Price = (string)v, d => d.Price, (d, v) => d.Price = v);
		public static readonly ReferencePropertyDescriptor PubMedId = new ReferencePropertyDescriptor(ReferencePropertyId.PubMedId, e => e._valueData.PubMedId, (e, v) => e.PubMedId = (string)v, d => d.PubMedId, (d, v) => d.PubMedId = v);
		public static readonly ReferencePropertyDescriptor SourceOfBibliographicInformation = new ReferencePropertyDescriptor(ReferencePropertyId.SourceOfBibliographicInformation, e => e._valueData.SourceOfBibliographicInformation, (e, v) => e.SourceOfBibliographicInformation = (string)v, d => d.SourceOfBibliographicInformation, (d, v) => d.SourceOfBibliographicInformation = v);
		public static readonly ReferencePropertyDescriptor SpecificField1 = new ReferencePropertyDescriptor(ReferencePropertyId.SpecificField1, e => e._valueData.SpecificField1, (e, v) => e.SpecificField1 = (string)v, d => d.SpecificField1, (d, v) => d.SpecificField1 = v);
		public static readonly ReferencePropertyDescriptor SpecificField2 = new ReferencePropertyDescriptor(ReferencePropertyId.SpecificField2, e => e._valueData.SpecificField2, (e, v) => e.SpecificField2 = (string)v, d => d.SpecificField2, (d, v) => d.SpecificField2 = v);
		public static readonly ReferencePropertyDescriptor SpecificField3 = new ReferencePropertyDescriptor(ReferencePropertyId.SpecificField3, e => e._valueData.SpecificField3, (e, v) => e.SpecificField3 = (string)v, d => d.SpecificField3, (d, v) => d.SpecificField3 = v);
		public static readonly ReferencePropertyDescriptor SpecificField4 = new ReferencePropertyDescriptor(ReferencePropertyId.SpecificField4, e => e._valueData.SpecificField4, (e, v) => e.SpecificField4 = (string)v, d => d.SpecificField4, (d, v) => d.SpecificField4 = v);
		public static readonly ReferencePropertyDescriptor SpecificField5 = new ReferencePropertyDescriptor(ReferencePropertyId.SpecificField5, e => e._valueData.SpecificField5, (e, v) => e.SpecificField5 = (string)v, d => d.SpecificField5, (d, v) => d.SpecificField5 = v);
		public static readonly ReferencePropertyDescriptor SpecificField6 = new ReferencePropertyDescriptor(ReferencePropertyId.SpecificField6, e => e._valueData.SpecificField6, (e, v) => e.SpecificField6 = (string)v, d => d.SpecificField6, (d, v) => d.SpecificField6 = v);
		public static readonly ReferencePropertyDescriptor SpecificField7 = new ReferencePropertyDescriptor(ReferencePropertyId.SpecificField7, e => e._valueData.SpecificField7, (e, v) => e.SpecificField7 = (string)v, d => d.SpecificField7, (d, v) => d.SpecificField7 = v);
		public static readonly ReferencePropertyDescriptor StorageMedium = new ReferencePropertyDescriptor(ReferencePropertyId.StorageMedium, e => e._valueData.StorageMedium, (e, v) => e.StorageMedium = (string)v, d => d.StorageMedium, (d, v) => d.StorageMedium = v);
		public static readonly ReferencePropertyDescriptor Subtitle = new ReferencePropertyDescriptor(ReferencePropertyId.Subtitle, e => e._valueData.Subtitle, (e, v) => e.Subtitle = (string)v, d => d.Subtitle, (d, v) => d.Subtitle = v);
		/// <summary>
		/// The tagged title fields have data accessors, but TextProperties leaves them out by id,
		/// as it does BibTeXKey and CitationKey.
		/// </summary>
		public static readonly ReferencePropertyDescriptor SubtitleTagged = new ReferencePropertyDescriptor(ReferencePropertyId.SubtitleTagged, e => e._valueData.SubtitleTagged, (e, v) => e.SubtitleTagged = (string)v, d => d.SubtitleTagged, (d, v) => d.SubtitleTagged = v);
		public static readonly ReferencePropertyDescriptor Title = new ReferencePropertyDescriptor(ReferencePropertyId.Title, e => e._valueData.Title, (e, v) => e.Title = (string)v, d => d.Title, (d, v) => d.Title = v);
		public static readonly ReferencePropertyDescriptor TitleTagged = new ReferencePropertyDescriptor(ReferencePropertyId.TitleTagged, e => e._valueData.TitleTagged, (e, v) => e.TitleTagged = (string)v, d => d.TitleTagged, (d, v) => d.TitleTagged = v);
		public static readonly ReferencePropertyDescriptor TitleInOtherLanguages = new ReferencePropertyDescriptor(ReferencePropertyId.TitleInOtherLanguages, e => e._valueData.TitleInOtherLanguages, (e, v) => e.TitleInOtherLanguages = (string)v, d => d.TitleInOtherLanguages, (d, v) => d.TitleInOtherLanguages = v);
		public static readonly ReferencePropertyDescriptor TitleSupplement = new ReferencePropertyDescriptor(ReferencePropertyId.TitleSupplement, e => e._valueData.TitleSupplement, (e, v) => e.TitleSupplement = (string)v, d => d.TitleSupplement, (d, v) => d.TitleSupplement = v);
		public static readonly ReferencePropertyDescriptor TitleSupplementTagged = new ReferencePropertyDescriptor(ReferencePropertyId.TitleSupplementTagged, e => e._valueData.TitleSupplementTagged, (e, v) => e.TitleSupplementTagged = (string)v, d => d.TitleSupplementTagged, (d, v) => d.TitleSupplementTagged = v);
		public static readonly ReferencePropertyDescriptor TranslatedTitle = new ReferencePropertyDescriptor(ReferencePropertyId.TranslatedTitle, e => e._valueData.TranslatedTitle, (e, v) => e.TranslatedTitle = (string)v, d => d.TranslatedTitle, (d, v) => d.TranslatedTitle = v);
		/// <summary>
		/// UniformTitle, Volume and Year are set by reflection through SetByName. The value is
		/// passed as is, so it must already be of the property's type. A missing property throws
		/// NotSupportedException at the first set, not when the descriptor is created.
		/// </summary>
		public static readonly ReferencePropertyDescriptor UniformTitle = new ReferencePropertyDescriptor(ReferencePropertyId.UniformTitle, e => e._valueData.UniformTitle, (e, v) => SetByName(e, nameof(UniformTitle), v), d => d.UniformTitle, (d, v) => d.UniformTitle = v);
		public static readonly ReferencePropertyDescriptor Volume = new ReferencePropertyDescriptor(ReferencePropertyId.Volume, e => e._valueData.Volume, (e, v) => SetByName(e, nameof(Volume), v), d => d.Volume, (d, v) => d.Volume = v);
		public static readonly ReferencePropertyDescriptor Year = new ReferencePropertyDescriptor(ReferencePropertyId.Year, e => e._valueData.Year, (e, v) => SetByName(e, nameof(Year), v), d => d.Year, (d, v) => d.Year = v);
		/// <summary>
		/// Takes an Isbn, or any value whose ToString text builds one; null builds new Isbn(null).
		/// No data accessors, so not among TextProperties.
		/// </summary>
		public static readonly ReferencePropertyDescriptor Isbn = new ReferencePropertyDescriptor(ReferencePropertyId.Isbn, e => e._valueData.Isbn, (e, v) => e.Isbn = v as Isbn ?? new Isbn(v?.ToString()));
		/// <summary>
		/// List properties return a ToList copy: the caller gets a snapshot that later changes to
		/// the reference do not alter. No setter, so these are not assigned through the descriptor.
		/// </summary>
		public static readonly ReferencePropertyDescriptor Authors = new ReferencePropertyDescriptor(ReferencePropertyId.Authors, e => e.Authors.ToList(), null);
		public static readonly ReferencePropertyDescriptor Collaborators = new ReferencePropertyDescriptor(ReferencePropertyId.Collaborators, e => e.Collaborators.ToList(), null);
		public static readonly ReferencePropertyDescriptor Editors = new ReferencePropertyDescriptor(ReferencePropertyId.Editors, e => e.Editors.ToList(), null);
		public static readonly ReferencePropertyDescriptor Organizations = new ReferencePropertyDescriptor(ReferencePropertyId.Organizations, e => e.Organizations.ToList(), null);
		public static readonly ReferencePropertyDescriptor OthersInvolved = new ReferencePropertyDescriptor(ReferencePropertyId.OthersInvolved, e => e.OthersInvolved.ToList(), null);
		public static readonly ReferencePropertyDescriptor Translators = new ReferencePropertyDescriptor(ReferencePropertyId.Translators, e => e.Translators.ToList(), null);
		public static readonly ReferencePropertyDescriptor Publishers = new ReferencePropertyDescriptor(ReferencePropertyId.Publishers, e => e.Publishers.ToList(), null);
		public static readonly ReferencePropertyDescriptor Keywords = new ReferencePropertyDescriptor(ReferencePropertyId.Keywords, e => e.Keywords.ToList(), null);
		public static readonly ReferencePropertyDescriptor Groups = new ReferencePropertyDescriptor(ReferencePropertyId.Groups, e => e.Groups.ToList(), null);
		public static readonly ReferencePropertyDescriptor Categories = new ReferencePropertyDescriptor(ReferencePropertyId.Categories, e => e.Categories.ToList(), null);
		public static readonly ReferencePropertyDescriptor Quotations = new ReferencePropertyDescriptor(ReferencePropertyId.Quotations, e => e.Quotations.ToList(), null);
		public static readonly ReferencePropertyDescriptor Locations = new ReferencePropertyDescriptor(ReferencePropertyId.Locations, e => e.Locations.ToList(), null);
		/// <summary>
		/// Entity-valued setters cast directly: null clears the value, and any other type throws
		/// InvalidCastException.
		/// </summary>
		public static readonly ReferencePropertyDescriptor Periodical = new ReferencePropertyDescriptor(ReferencePropertyId.Periodical, e => e.Periodical, (e, v) => e.Periodical = (Periodical)v);
		public static readonly ReferencePropertyDescriptor SeriesTitle = new ReferencePropertyDescriptor(ReferencePropertyId.SeriesTitle, e => e.SeriesTitle, (e, v) => e.SeriesTitle = (SeriesTitle)v);
		public static readonly ReferencePropertyDescriptor ParentReference = new ReferencePropertyDescriptor(ReferencePropertyId.ParentReference, e => e.ParentReference, (e, v) => e.ParentReference = (Reference)v);
		public static readonly ReferencePropertyDescriptor ReferenceType = new ReferencePropertyDescriptor(ReferencePropertyId.ReferenceType, e => e.ReferenceType, (e, v) => e.ReferenceType = (ReferenceType)v);
		/// <summary>
		/// Takes a PageRange or text parsed through PageRange.Empty.Update; null gives
		/// Update(null). The type is written Garvetro.PageRange because inside this class the bare
		/// name in an expression means the PageRange descriptor field.
		/// </summary>
		public static readonly ReferencePropertyDescriptor PageRange = new ReferencePropertyDescriptor(ReferencePropertyId.PageRange, e => e.PageRange, (e, v) => e.PageRange = v as PageRange ?? Garvetro.PageRange.Empty.Update(v?.ToString()));
		/// <summary>
		/// Read by reflection through GetByName; throws NotSupportedException on read if Reference
		/// has no public YearResolved property.
		/// </summary>
		public static readonly ReferencePropertyDescriptor YearResolved = new ReferencePropertyDescriptor(ReferencePropertyId.YearResolved, e => GetByName(e, nameof(YearResolved)), null);
		/// <summary>
		/// DateForSorting, SequenceNumber and ShortTitle have no setter and no data accessors, so
		/// they stay out of TextProperties and cannot be set through their descriptors.
		/// </summary>
		public static readonly ReferencePropertyDescriptor DateForSorting = new ReferencePropertyDescriptor(ReferencePropertyId.DateForSorting, e => e.DateForSorting, null);
		public static readonly ReferencePropertyDescriptor SequenceNumber = new ReferencePropertyDescriptor(ReferencePropertyId.SequenceNumber, e => e.SequenceNumber, null);
		public static readonly ReferencePropertyDescriptor ShortTitle = new ReferencePropertyDescriptor(ReferencePropertyId.ShortTitle, e => e.ShortTitle, null);
		/// <summary>
		/// Unboxing cast: null throws NullReferenceException rather than giving a default.
		/// </summary>
		public static readonly ReferencePropertyDescriptor ShortTitleUpdateType = new ReferencePropertyDescriptor(ReferencePropertyId.ShortTitleUpdateType, e => e.ShortTitleUpdateType, (e, v) => e.ShortTitleUpdateType = (UpdateType)v);
		/// <summary>
		/// (bool)v also unboxes: null throws instead of meaning false.
		/// </summary>
		public static readonly ReferencePropertyDescriptor HasLabel1 = new ReferencePropertyDescriptor(ReferencePropertyId.HasLabel1, e => e.HasLabel1, (e, v) => e.HasLabel1 = (bool)v);
		public static readonly ReferencePropertyDescriptor HasLabel2 = new ReferencePropertyDescriptor(ReferencePropertyId.HasLabel2, e => e.HasLabel2, (e, v) => e.HasLabel2 = (bool)v);
		/// <summary>
		/// Convert.ToInt16 accepts any convertible number or numeric text. Null gives 0, 2.5 gives
		/// 2 (rounding to even), and values outside -32768..32767 throw OverflowException.
		/// </summary>
		public static readonly ReferencePropertyDescriptor Rating = new ReferencePropertyDescriptor(ReferencePropertyId.Rating, e => e.Rating, (e, v) => e.Rating = Convert.ToInt16(v));
		/// <summary>
		/// A ToList snapshot, read-only like the other lists.
		/// </summary>
		public static readonly ReferencePropertyDescriptor AuthorsOrEditorsOrOrganizations = new ReferencePropertyDescriptor(ReferencePropertyId.AuthorsOrEditorsOrOrganizations, e => e.AuthorsOrEditorsOrOrganizations.ToList(), null);
		/// <summary>
		/// Id and the creation and modification values are read-only through their descriptors.
		/// </summary>
		public static readonly ReferencePropertyDescriptor Id = new ReferencePropertyDescriptor(ReferencePropertyId.Id, e => e.Id, null);
		public static readonly ReferencePropertyDescriptor CreatedBy = new ReferencePropertyDescriptor(ReferencePropertyId.CreatedBy, e => e.CreatedBy, null);
		public static readonly ReferencePropertyDescriptor CreatedOn = new ReferencePropertyDescriptor(ReferencePropertyId.CreatedOn, e => e.CreatedOn, null);
		public static readonly ReferencePropertyDescriptor ModifiedBy = new ReferencePropertyDescriptor(ReferencePropertyId.ModifiedBy, e => e.ModifiedBy, null);
		public static readonly ReferencePropertyDescriptor ModifiedOn = new ReferencePropertyDescriptor(ReferencePropertyId.ModifiedOn, e => e.ModifiedOn, null);
		/// <summary>
		/// The three rich texts go through the Text of their ReferenceText object. They have no
		/// data accessors, so they are not among TextProperties.
		/// </summary>
		public static readonly ReferencePropertyDescriptor Abstract = new ReferencePropertyDescriptor(ReferencePropertyId.Abstract, e => e.Abstract.Text, (e, v) => e.Abstract.Text = (string)v, multiLine: true);
		public static readonly ReferencePropertyDescriptor Evaluation = new ReferencePropertyDescriptor(ReferencePropertyId.Evaluation, e => e.Evaluation.Text, (e, v) => e.Evaluation.Text = (string)v, multiLine: true);
		public static readonly ReferencePropertyDescriptor TableOfContents = new ReferencePropertyDescriptor(ReferencePropertyId.TableOfContents, e => e.TableOfContents.Text, (e, v) => e.TableOfContents.Text = (string)v, multiLine: true);
		/// <summary>
		/// Computed by EntityLinksOf on each read; no setter.
		/// </summary>
		public static readonly ReferencePropertyDescriptor EntityLinks = new ReferencePropertyDescriptor(ReferencePropertyId.EntityLinks, e => EntityLinksOf(e), null);

		/// <summary>
		/// Null on descriptors built without data accessors. TextProperties keeps only descriptors
		/// with a data setter, so a text property left without one drops out of that list.
		/// </summary>
		readonly Func<ReferenceData, string> _dataGetter;
		readonly Action<ReferenceData, string> _dataSetter;

		/// <summary>
		/// Private, so the static fields are the only instances. Every descriptor here passes both
		/// data accessors or neither.
		/// </summary>
		ReferencePropertyDescriptor(ReferencePropertyId id, Func<Reference, object> getter, Action<Reference, object> setter,
			Func<ReferenceData, string> dataGetter = null, Action<ReferenceData, string> dataSetter = null, bool multiLine = false)
			: base(id, getter, setter, multiLine)
		{
			_dataGetter = dataGetter;
			_dataSetter = dataSetter;
		}

		/// <summary>The text properties held in the reference's data (plain fields, not lists or entities).</summary>
		internal static IEnumerable<ReferencePropertyDescriptor> TextProperties => AllDescriptors.Cast<ReferencePropertyDescriptor>()
			.Where(d => d._dataSetter != null && !d.IsReadOnly && d.PropertyId != ReferencePropertyId.Isbn
				&& d.PropertyId != ReferencePropertyId.TitleTagged && d.PropertyId != ReferencePropertyId.SubtitleTagged && d.PropertyId != ReferencePropertyId.TitleSupplementTagged
				&& d.PropertyId != ReferencePropertyId.BibTeXKey && d.PropertyId != ReferencePropertyId.CitationKey)
			.OrderBy(d => d.PropertyId).ToList();

		/// <summary>
		/// Only for descriptors with data accessors; on the others the null delegate throws
		/// NullReferenceException.
		/// </summary>
		internal string GetData(ReferenceData data) => _dataGetter(data);

		/// <summary>
		/// Same rule as GetData: the descriptor must have been given a data setter.
		/// </summary>
		internal void SetData(ReferenceData data, string value) => _dataSetter(data, value);

		/// <summary>Reads a property that Reference.cs declares (YearResolved), through the property itself.</summary>
		static object GetByName(Reference reference, string propertyName)
		{
			// Looked up on each call, not cached. GetProperty finds public properties only and
			// throws AmbiguousMatchException when more than one has the name.
			var property = typeof(Reference).GetProperty(propertyName);
			// Throws a named exception instead of letting GetValue fail on a null PropertyInfo
			// with a NullReferenceException.
			if (property == null) throw new NotSupportedException("Reference." + propertyName + " is not available.");
			return property.GetValue(reference);
		}

		/// <summary>Sets a property that Reference.cs declares (UniformTitle, Volume, Year), through the property itself.</summary>
		static void SetByName(Reference reference, string propertyName, object value)
		{
			var property = typeof(Reference).GetProperty(propertyName);
			if (property == null) throw new NotSupportedException("Reference." + propertyName + " is not available.");
			// SetValue throws ArgumentException when the value does not fit the property type or
			// the property has no public setter.
			property.SetValue(reference, value);
		}

		/// <summary>
		/// A null result from Find passes through the cast as null; a descriptor of another type
		/// throws InvalidCastException.
		/// </summary>
		public static ReferencePropertyDescriptor GetPropertyDescriptor(string propertyName) => (ReferencePropertyDescriptor)Find(propertyName);
	}
}
