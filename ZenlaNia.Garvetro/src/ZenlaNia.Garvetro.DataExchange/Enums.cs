using System;

namespace ZenlaNia.Garvetro.DataExchange
{
	/// <summary>
	/// How a transformer's source lays out its records. Stored by name in the RecordLayout XML.
	/// </summary>
	public enum ImportRecordFormat
	{
		None,
		Text,
		TextTabular,
		TeX,
		Usmarc,
		Unimarc,
		Opac,
		Xml,
		Access,
		Calc,
		Excel,
		SQLite,
		Application
	}

	/// <summary>
	/// The reference types a mapping can name. Every ReferenceTypeId member has a member of the same
	/// name here, because the two are converted by name.
	/// </summary>
	public enum ImportReferenceType
	{
		None,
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
		ContributionInBookEdited,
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

	public enum SearchAttributeType
	{
		None,
		AnyField,
		Title,
		Author,
		Editor,
		Subject,
		Keyword,
		Isbn,
		Issn,
		Doi,
		Year,
		Publisher,
		PlaceOfPublication,
		SeriesTitle,
		Periodical,
		CallNumber,
		Language,
		Abstract,
		PubMedId
	}

	public enum SearchTermOperator
	{
		And,
		Or,
		Not
	}

	/// <summary>
	/// AccessFetcher reads either a table or a saved query (view) of the database.
	/// </summary>
	public enum AccessImportType
	{
		Table,
		View
	}

	/// <summary>
	/// Which references an export takes: all of the project, the selected ones, or those the
	/// current filter shows. Unknown: not chosen yet.
	/// </summary>
	public enum ReferenceSelection
	{
		Unknown,
		All,
		Selected,
		Filtered
	}
}
