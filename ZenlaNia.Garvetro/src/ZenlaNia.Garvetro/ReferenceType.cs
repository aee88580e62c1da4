using System;
using System.Collections.Generic;
using System.Linq;
using ZenlaNia.Garvetro.Metadata;

namespace ZenlaNia.Garvetro
{
	/// <summary>
	/// The numbers follow declaration order, starting with Unknown at 0. Inserting a member shifts
	/// every later number, and with it what a numeric string passed to GetReferenceType resolves
	/// to.
	/// </summary>
	public enum ReferenceTypeId
	{
		Unknown,
		ArchiveMaterial,
		AudioOrVideoDocument,
		Book,
		BookEdited,
		Broadcast,
		CollectedWorks,
		ComputerProgram,
		ConferenceProceedings,
		Contribution,
		ContributionInLegalCommentary,
		CourtDecision,
		File,
		InternetDocument,
		InterviewMaterial,
		JournalArticle,
		Lecture,
		LegalCommentary,
		Manuscript,
		Map,
		Movie,
		NewsAgencyReport,
		NewspaperArticle,
		Patent,
		PersonalCommunication,
		PressRelease,
		RadioPlay,
		SpecialIssue,
		Standard,
		StatuteOrRegulation,
		Thesis,
		UnpublishedWork
	}

	/// <summary>A field that a reference type shows and needs; named like the <see cref="Reference"/> property.</summary>
	public sealed class ReferenceTypeCoreField
	{
		/// <summary>
		/// Only this assembly can create fields, so every field comes from a type definition.
		/// </summary>
		internal ReferenceTypeCoreField(ReferenceTypeCoreFieldId coreFieldId) => CoreFieldId = coreFieldId;

		public ReferenceTypeCoreFieldId CoreFieldId { get; }

		public override string ToString() => CoreFieldId.ToString();
	}

	public sealed class ReferenceTypeCoreFieldCollection : List<ReferenceTypeCoreField>
	{
		/// <summary>
		/// Keeps the order of the given ids.
		/// </summary>
		internal ReferenceTypeCoreFieldCollection(IEnumerable<ReferenceTypeCoreFieldId> ids) : base(ids.Select(id => new ReferenceTypeCoreField(id))) { }

		/// <summary>
		/// Matches by id. The inherited Contains(ReferenceTypeCoreField) compares field instances,
		/// and each collection creates its own instances, so use this overload to ask whether a
		/// type has a field.
		/// </summary>
		public bool Contains(ReferenceTypeCoreFieldId coreFieldId) => this.Any(field => field.CoreFieldId == coreFieldId);
	}

	/// <summary>
	/// The kind of a reference (book, journal article, ...): its core fields and which types may be its
	/// children (contributions in an edited book) or parents.
	/// </summary>
	public sealed class ReferenceType
	{
		/// <summary>
		/// Static initializers run in the order they are written, so this dictionary must stay
		/// above every Define call; moved below them, Define would meet a null dictionary and the
		/// type initializer would throw.
		/// </summary>
		static readonly Dictionary<ReferenceTypeId, ReferenceType> _types = new Dictionary<ReferenceTypeId, ReferenceType>();

		/// <summary>
		/// Must also stay above the Define calls, because the constructor falls back to it when a
		/// type lists no core fields.
		/// </summary>
		static readonly ReferenceTypeCoreFieldId[] DefaultCoreFields = { ReferenceTypeCoreFieldId.Authors, ReferenceTypeCoreFieldId.Title, ReferenceTypeCoreFieldId.Year };

		/// <summary>
		/// Lists the same fields as the defaults, written out explicitly.
		/// </summary>
		public static readonly ReferenceType Unknown = Define(ReferenceTypeId.Unknown, ReferenceTypeCoreFieldId.Authors, ReferenceTypeCoreFieldId.Title, ReferenceTypeCoreFieldId.Year);
		public static readonly ReferenceType ArchiveMaterial = Define(ReferenceTypeId.ArchiveMaterial, ReferenceTypeCoreFieldId.Authors, ReferenceTypeCoreFieldId.Title, ReferenceTypeCoreFieldId.Date, ReferenceTypeCoreFieldId.PlaceOfPublication);
		public static readonly ReferenceType AudioOrVideoDocument = Define(ReferenceTypeId.AudioOrVideoDocument, ReferenceTypeCoreFieldId.Authors, ReferenceTypeCoreFieldId.Editors, ReferenceTypeCoreFieldId.Title, ReferenceTypeCoreFieldId.Year, ReferenceTypeCoreFieldId.Publishers, ReferenceTypeCoreFieldId.PlaceOfPublication);
		public static readonly ReferenceType Book = Define(ReferenceTypeId.Book, ReferenceTypeCoreFieldId.Authors, ReferenceTypeCoreFieldId.Title, ReferenceTypeCoreFieldId.Edition, ReferenceTypeCoreFieldId.PlaceOfPublication, ReferenceTypeCoreFieldId.Publishers, ReferenceTypeCoreFieldId.Year, ReferenceTypeCoreFieldId.SeriesTitle);
		public static readonly ReferenceType BookEdited = Define(ReferenceTypeId.BookEdited, ReferenceTypeCoreFieldId.Editors, ReferenceTypeCoreFieldId.Title, ReferenceTypeCoreFieldId.Edition, ReferenceTypeCoreFieldId.PlaceOfPublication, ReferenceTypeCoreFieldId.Publishers, ReferenceTypeCoreFieldId.Year, ReferenceTypeCoreFieldId.SeriesTitle);
		public static readonly ReferenceType Broadcast = Define(ReferenceTypeId.Broadcast, ReferenceTypeCoreFieldId.Authors, ReferenceTypeCoreFieldId.Title, ReferenceTypeCoreFieldId.Date, ReferenceTypeCoreFieldId.Organizations);
		public static readonly ReferenceType CollectedWorks = Define(ReferenceTypeId.CollectedWorks, ReferenceTypeCoreFieldId.Authors, ReferenceTypeCoreFieldId.Title, ReferenceTypeCoreFieldId.PlaceOfPublication, ReferenceTypeCoreFieldId.Publishers, ReferenceTypeCoreFieldId.Year);
		public static readonly ReferenceType ComputerProgram = Define(ReferenceTypeId.ComputerProgram, ReferenceTypeCoreFieldId.Authors, ReferenceTypeCoreFieldId.Title, ReferenceTypeCoreFieldId.Edition, ReferenceTypeCoreFieldId.Publishers, ReferenceTypeCoreFieldId.Year);
		public static readonly ReferenceType ConferenceProceedings = Define(ReferenceTypeId.ConferenceProceedings, ReferenceTypeCoreFieldId.Editors, ReferenceTypeCoreFieldId.Title, ReferenceTypeCoreFieldId.PlaceOfPublication, ReferenceTypeCoreFieldId.Publishers, ReferenceTypeCoreFieldId.Year, ReferenceTypeCoreFieldId.SeriesTitle);
		public static readonly ReferenceType Contribution = Define(ReferenceTypeId.Contribution, ReferenceTypeCoreFieldId.Authors, ReferenceTypeCoreFieldId.Title, ReferenceTypeCoreFieldId.ParentReference, ReferenceTypeCoreFieldId.PageRange);
		public static readonly ReferenceType ContributionInLegalCommentary = Define(ReferenceTypeId.ContributionInLegalCommentary, ReferenceTypeCoreFieldId.Authors, ReferenceTypeCoreFieldId.Title, ReferenceTypeCoreFieldId.ParentReference, ReferenceTypeCoreFieldId.PageRange);
		public static readonly ReferenceType CourtDecision = Define(ReferenceTypeId.CourtDecision, ReferenceTypeCoreFieldId.Organizations, ReferenceTypeCoreFieldId.Title, ReferenceTypeCoreFieldId.Date, ReferenceTypeCoreFieldId.Periodical, ReferenceTypeCoreFieldId.PageRange);
		public static readonly ReferenceType File = Define(ReferenceTypeId.File, ReferenceTypeCoreFieldId.Authors, ReferenceTypeCoreFieldId.Title, ReferenceTypeCoreFieldId.Date);
		public static readonly ReferenceType InternetDocument = Define(ReferenceTypeId.InternetDocument, ReferenceTypeCoreFieldId.Authors, ReferenceTypeCoreFieldId.Title, ReferenceTypeCoreFieldId.Date, ReferenceTypeCoreFieldId.OnlineAddress, ReferenceTypeCoreFieldId.AccessDate);
		public static readonly ReferenceType InterviewMaterial = Define(ReferenceTypeId.InterviewMaterial, ReferenceTypeCoreFieldId.Authors, ReferenceTypeCoreFieldId.Title, ReferenceTypeCoreFieldId.Date);
		public static readonly ReferenceType JournalArticle = Define(ReferenceTypeId.JournalArticle, ReferenceTypeCoreFieldId.Authors, ReferenceTypeCoreFieldId.Title, ReferenceTypeCoreFieldId.Periodical, ReferenceTypeCoreFieldId.Year, ReferenceTypeCoreFieldId.Volume, ReferenceTypeCoreFieldId.Number, ReferenceTypeCoreFieldId.PageRange);
		public static readonly ReferenceType Lecture = Define(ReferenceTypeId.Lecture, ReferenceTypeCoreFieldId.Authors, ReferenceTypeCoreFieldId.Title, ReferenceTypeCoreFieldId.Date, ReferenceTypeCoreFieldId.PlaceOfPublication);
		public static readonly ReferenceType LegalCommentary = Define(ReferenceTypeId.LegalCommentary, ReferenceTypeCoreFieldId.Editors, ReferenceTypeCoreFieldId.Title, ReferenceTypeCoreFieldId.Edition, ReferenceTypeCoreFieldId.PlaceOfPublication, ReferenceTypeCoreFieldId.Publishers, ReferenceTypeCoreFieldId.Year);
		public static readonly ReferenceType Manuscript = Define(ReferenceTypeId.Manuscript, ReferenceTypeCoreFieldId.Authors, ReferenceTypeCoreFieldId.Title, ReferenceTypeCoreFieldId.Year, ReferenceTypeCoreFieldId.PlaceOfPublication);
		public static readonly ReferenceType Map = Define(ReferenceTypeId.Map, ReferenceTypeCoreFieldId.Authors, ReferenceTypeCoreFieldId.Title, ReferenceTypeCoreFieldId.Year, ReferenceTypeCoreFieldId.Publishers);
		public static readonly ReferenceType Movie = Define(ReferenceTypeId.Movie, ReferenceTypeCoreFieldId.Authors, ReferenceTypeCoreFieldId.Title, ReferenceTypeCoreFieldId.Year, ReferenceTypeCoreFieldId.Organizations);
		public static readonly ReferenceType NewsAgencyReport = Define(ReferenceTypeId.NewsAgencyReport, ReferenceTypeCoreFieldId.Authors, ReferenceTypeCoreFieldId.Title, ReferenceTypeCoreFieldId.Date, ReferenceTypeCoreFieldId.Organizations);
		public static readonly ReferenceType NewspaperArticle = Define(ReferenceTypeId.NewspaperArticle, ReferenceTypeCoreFieldId.Authors, ReferenceTypeCoreFieldId.Title, ReferenceTypeCoreFieldId.Periodical, ReferenceTypeCoreFieldId.Date, ReferenceTypeCoreFieldId.PageRange);
		public static readonly ReferenceType Patent = Define(ReferenceTypeId.Patent, ReferenceTypeCoreFieldId.Authors, ReferenceTypeCoreFieldId.Title, ReferenceTypeCoreFieldId.Number, ReferenceTypeCoreFieldId.Date);
		public static readonly ReferenceType PersonalCommunication = Define(ReferenceTypeId.PersonalCommunication, ReferenceTypeCoreFieldId.Authors, ReferenceTypeCoreFieldId.Title, ReferenceTypeCoreFieldId.Date);
		public static readonly ReferenceType PressRelease = Define(ReferenceTypeId.PressRelease, ReferenceTypeCoreFieldId.Organizations, ReferenceTypeCoreFieldId.Title, ReferenceTypeCoreFieldId.Date);
		public static readonly ReferenceType RadioPlay = Define(ReferenceTypeId.RadioPlay, ReferenceTypeCoreFieldId.Authors, ReferenceTypeCoreFieldId.Title, ReferenceTypeCoreFieldId.Year, ReferenceTypeCoreFieldId.Organizations);
		public static readonly ReferenceType SpecialIssue = Define(ReferenceTypeId.SpecialIssue, ReferenceTypeCoreFieldId.Editors, ReferenceTypeCoreFieldId.Title, ReferenceTypeCoreFieldId.Periodical, ReferenceTypeCoreFieldId.Year, ReferenceTypeCoreFieldId.Volume, ReferenceTypeCoreFieldId.Number);
		public static readonly ReferenceType Standard = Define(ReferenceTypeId.Standard, ReferenceTypeCoreFieldId.Organizations, ReferenceTypeCoreFieldId.Title, ReferenceTypeCoreFieldId.Number, ReferenceTypeCoreFieldId.Year);
		public static readonly ReferenceType StatuteOrRegulation = Define(ReferenceTypeId.StatuteOrRegulation, ReferenceTypeCoreFieldId.Title, ReferenceTypeCoreFieldId.Date, ReferenceTypeCoreFieldId.Periodical);
		public static readonly ReferenceType Thesis = Define(ReferenceTypeId.Thesis, ReferenceTypeCoreFieldId.Authors, ReferenceTypeCoreFieldId.Title, ReferenceTypeCoreFieldId.Organizations, ReferenceTypeCoreFieldId.PlaceOfPublication, ReferenceTypeCoreFieldId.Year);
		public static readonly ReferenceType UnpublishedWork = Define(ReferenceTypeId.UnpublishedWork, ReferenceTypeCoreFieldId.Authors, ReferenceTypeCoreFieldId.Title, ReferenceTypeCoreFieldId.Year);

		/// <summary>
		/// A static constructor runs after all field initializers, so every type already exists and
		/// is registered when Allow is called.
		/// </summary>
		static ReferenceType()
		{
			// Parents and the children they may hold: contributions go into edited works.
			Allow(BookEdited, Contribution);
			Allow(CollectedWorks, Contribution);
			Allow(ConferenceProceedings, Contribution);
			Allow(SpecialIssue, Contribution);
			Allow(LegalCommentary, ContributionInLegalCommentary);
		}

		ReferenceType(ReferenceTypeId id, ReferenceTypeCoreFieldId[] coreFields)
		{
			ReferenceTypeId = id;
			// A type defined with no core fields gets Authors, Title and Year, in that order.
			CoreFields = new ReferenceTypeCoreFieldCollection(coreFields.Length == 0 ? DefaultCoreFields : coreFields);
		}

		public ReferenceTypeId ReferenceTypeId { get; }

		public ReferenceTypeCoreFieldCollection CoreFields { get; }

		/// <summary>The types a reference of this type may hold as children.</summary>
		public List<ReferenceType> AllowedChildren { get; } = new List<ReferenceType>();

		/// <summary>
		/// Found by scanning every type's children, so for Contribution this yields BookEdited,
		/// CollectedWorks, ConferenceProceedings and SpecialIssue. Contains compares instances,
		/// which works because each id has exactly one instance.
		/// </summary>
		public IEnumerable<ReferenceType> GetAllowedParents() => GetReferenceTypes().Where(type => type.AllowedChildren.Contains(this));

		/// <summary>
		/// Returns a copy, so callers may enumerate it while the lookup changes.
		/// </summary>
		public static IEnumerable<ReferenceType> GetReferenceTypes() => _types.Values.ToList();

		/// <summary>
		/// Only an id cast from a number outside the enum can miss the lookup; it then gets Unknown
		/// instead of an exception.
		/// </summary>
		public static ReferenceType GetReferenceType(ReferenceTypeId id) => _types.TryGetValue(id, out var type) ? type : Unknown;

		/// <summary>The type named by its id (ignoring case); <see cref="Unknown"/> for an unknown name.</summary>
		public static ReferenceType GetReferenceType(string referenceTypeId)
		{
			// Enum.TryParse also accepts numbers, so "3" gives Book and "99" parses but is
			// rejected by IsDefined. Surrounding blanks are trimmed and case is ignored, so " book
			// " gives Book. Null or empty gives Unknown.
			if (!string.IsNullOrEmpty(referenceTypeId) && Enum.TryParse(referenceTypeId.Trim(), true, out ReferenceTypeId id) && Enum.IsDefined(typeof(ReferenceTypeId), id))
				return GetReferenceType(id);
			return Unknown;
		}

		/// <summary>Maps a type name of older project versions to the current type.</summary>
		public static ReferenceType ConvertLegacyReferenceTypeId(string legacyReferenceTypeId)
		{
			// Legacy names are matched after trimming but with case, so "article" goes on to
			// GetReferenceType and comes out as Unknown. Null falls through to the default and
			// also gives Unknown.
			switch (legacyReferenceTypeId?.Trim())
			{
				case "Article": return JournalArticle;
				case "EditedBook": return BookEdited;
				case "InternetDoc": return InternetDocument;
				case "Dissertation": return Thesis;
				// No trimming is needed here because GetReferenceType trims for itself.
				default: return GetReferenceType(legacyReferenceTypeId);
			}
		}

		public override string ToString() => ReferenceTypeId.ToString();

		static ReferenceType Define(ReferenceTypeId id, params ReferenceTypeCoreFieldId[] coreFields)
		{
			var type = new ReferenceType(id, coreFields);
			// The indexer overwrites, so defining an id twice leaves the later instance in the
			// lookup while the earlier field keeps the first one.
			_types[id] = type;
			return type;
		}

		/// <summary>
		/// Duplicates are not checked; allowing the same pair twice lists the child twice.
		/// </summary>
		static void Allow(ReferenceType parent, ReferenceType child) => parent.AllowedChildren.Add(child);
	}
}
