namespace ZenlaNia.Garvetro
{
	/// <summary>Where a project lives.</summary>
	public enum ProjectType
	{
		/// <summary>A project in memory only (imports, conversions); never saved.</summary>
		Volatile = 0,
		DesktopSQLite = 1,
		DesktopSqlServer = 2,
		DesktopCloud = 3,
		WordAddIn = 4,
		DesktopCloudLocal = 5,
		DesktopCloudRemote = 6,
		// The names the Shell's dialogs use for the same kinds (a local file, a DB-server project).
		Sqlite = DesktopSQLite,
		SqlServer = DesktopSqlServer,
		DbServer = DesktopSqlServer,
		// The names the project shell's closing uses (a local file, a cloud project, a DB-server project).
		File = DesktopSQLite,
		CloudProject = DesktopCloud,
		ServerProject = DesktopSqlServer,
		// The names the preview pane and the knowledge item file form use for a cloud project.
		OnlineProject = DesktopCloud,
		AzureProject = DesktopCloud,
		/// <summary>A project shown inside the browser host (the picker); its PDFs keep their passwords and are not auto-exported.</summary>
		InternetExplorer = 7
	}

	public enum KnowledgeItemType
	{
		Text = 0,
		File = 1,
		Subheading = 2
	}

	public enum QuotationType
	{
		None = 0,
		DirectQuotation = 1,
		IndirectQuotation = 2,
		Summary = 3,
		Comment = 4,
		Idea = 5,
		Highlight = 6,
		AnnotatedPage = 7,
		ParaPhrase = IndirectQuotation
	}

	/// <summary>Whether a derived value (short title, core statement) is built automatically or typed by the user.</summary>
	public enum UpdateType
	{
		Automatic = 0,
		Manual = 1
	}

	public enum LocationType
	{
		Library = 0,
		ElectronicAddress = 1
	}

	public enum GroupDisplayType
	{
		Standard = 0,
		/// <summary>A group that the user typed in an editor but that is not yet stored in the project.</summary>
		Uncommited = 1
	}

	/// <summary>The person lists of a reference.</summary>
	public enum PersonRole
	{
		Author,
		Collaborator,
		Editor,
		Organization,
		OthersInvolved,
		Translator
	}

	/// <summary>What changed, as far as the automatic short title is concerned.</summary>
	internal enum ShortTitleDataChange
	{
		Authors,
		Editors,
		Organizations,
		ParentReference,
		Title,
		Year
	}
}

namespace ZenlaNia.Garvetro
{
	public enum TaskState
	{
		NotStarted,
		InProgress,
		Done
	}

	public enum TaskImportance
	{
		Normal,
		Low,
		High
	}

	/// <summary>Tasks that every user sees in their own language (the task's name holds the member name).</summary>
	public enum KnownTaskName
	{
		Borrow,
		BuyOrOrder,
		Custom,
		EnterLocations,
		ExamineAndAssess,
		ExcerptQuotations,
		GoThroughBibliography,
		Other,
		Photocopy,
		Read,
		Recall,
		Return,
		VerifyBibliographicInformation,
		WriteOrEditAbstract
	}

	public enum ImportGroupType
	{
		Custom
	}

	/// <summary>How the source of a link relates to its target.</summary>
	public enum EntityLinkRelationType
	{
		Neutral,
		Positive,
		SomewhatPositive,
		SomewhatNegative,
		Negative
	}
}
