namespace ZenlaNia.Garvetro.Shell

{
	#region Enums

	#region AddOnHostingForm

	/// <summary>
	/// Provides a list of all supported Garvetro entity forms
	/// </summary>
	public enum AddOnHostingForm
	{
		/// <summary>
		/// None
		/// </summary>
		None,
		AdditionalFieldsForm,
		CategoryList,
		EntityLinkForm,
		/// <summary>
		/// GroupForm is pinned to 5, so no member has the value 4. The members above it run 0 to 3,
		/// and the ones below count up from 6, ending with TaskItemForm at 26. Adding one member
		/// above GroupForm moves EntityLinkForm to 4. Adding two makes EntityLinkForm 5, the same
		/// value as GroupForm.
		/// </summary>
		GroupForm = 5,
		GroupList,
		KeywordForm,
		KeywordList,
		KnowledgeItemFileForm,
		KnowledgeItemTextForm,
		LibraryForm,
		LibraryList,
		LocationForm,
		MainForm,
		PeriodicalForm,
		PeriodicalList,
		PersonForm,
		PersonList,
		PublicationAssistant,
		PublisherForm,
		PublisherList,
		ReferenceGridForm,
		RtfForm,
		SeriesTitleForm,
		SeriesTitleList,
		TaskItemForm
	}

	#endregion

	#region AutoLiveUpdateCheckState

	/// <summary>
	/// UnChecked is 0, so a field of this type starts as UnChecked until it is set.
	/// </summary>
	enum AutoLiveUpdateCheckState
	{
		/// <summary>
		/// The user settings are not checked.
		/// </summary>
		UnChecked,

		/// <summary>
		/// The user settings are being checked.
		/// </summary>
		Checking,

		/// <summary>
		/// The user settings are checked
		/// </summary>
		Checked
	}
	#endregion

	#region BackupFolderPathDialogContext

	/// <summary>
	/// Specifies the context in which BackupFolderPathDialog is called.
	/// </summary>
	public enum BackupFolderPathDialogContext
	{
		/// <summary>
		/// The path specified in backup options does not point to an existing directory.
		/// </summary>
		DirectoryDoesNotExist,

		/// <summary>
		/// The path specified in backup options exists, however the write permission is not granted.
		/// </summary>
		NoWritePermission,

		/// <summary>
		/// The path specified in backup options is empty.
		/// </summary>
		PathIsEmpty,

		/// <summary>
		/// BackupFolderPathDialog is displayed within the UserSettingsManagementDialog.
		/// </summary>
		UserSettingsManagement
	}

	#endregion

	#region BatchApplyAction

	/// <summary>
	/// Specifies the action to be taken when a batch operation is run.
	/// </summary>
	public enum BatchApplyAction
	{
		/// <summary>
		/// Apply either category, group or keyword.
		/// </summary>
		Apply,

		/// <summary>
		/// Remove either category, group or keyword.
		/// </summary>
		Remove
	}

	#endregion

	#region CallBack

	/// <summary>
	/// If an instance of this delegate is handed to unmanaged code, keep a reference to it for as
	/// long as that code may call it. Otherwise the garbage collector can collect the delegate
	/// while the callback is still in use.
	/// </summary>
	delegate bool CallBack(System.Int32 hwnd, System.Int32 lParam);

	#endregion

	#region CategoryListCommandbarId

	public enum CategoryListCommandbarId
	{
		Toolbar,
	}

	#endregion

	#region CategoryListCommandbarMenuId

	public enum CategoryListCommandbarMenuId
	{
		Tools,
	}

	#endregion

	#region CategoryTextEditorDropDownFormResultInfo

	/// <summary>
	/// Illegal is 0, so a result that was never assigned reads as Illegal.
	/// </summary>
	enum CategoryTextEditorDropDownFormResultInfo
	{
		Illegal,
		IllegalClassificationTooHigh,
		IllegalClassificationTooDeep,
		UseSelectedCategory,
		Duplicate,
		AddCategory,
		InsertCategory,
		AddCategoryNameMissing,
		InsertCategoryNameMissing,
	}
	#endregion

	#region ChooseReferenceContext

	public enum ChooseReferenceContext
	{
		AssignEntityLinkToReference,
		AssignLocationToReference,
		AssignPastedQuotationsToReference,
		AssignPastedTasksToReference,
		AssignQuotationToReference,
		AssignReferenceToPlaceholder,
		/// <summary>
		/// AssignTaskToReference is pinned to 6; the members above it run 0 to 5.
		/// </summary>
		AssignTaskToReference = 6,
	}

	#endregion

	#region GarvetroAddOnType

	public enum GarvetroAddOnType
	{
		Private,
		Public
	}
	#endregion

	#region CitationStyleListDialogResult

	/// <summary>
	/// None is 0, so it is the value of a result that was never assigned.
	/// </summary>
	public enum CitationStyleListDialogResult
	{
		None,
		Change,
		Edit,
		New,
		Select
	}

	#endregion

	#region CitationStyleSettingDialogTab

	public enum CitationStyleSettingsDialogTab
	{
		HelpText,
		Classification,
		Bibliography,
		AmbiguousReferences,
		MultipleReferences,
		QuotationAffixes,
		Replacements,
		TechnicalInformation
	}
	#endregion

	#region CommonLocalFileDialogAttachmentActions

	[System.Flags]
	public enum CommonLocalFileDialogAttachmentActions
	{
		/// <summary>
		/// Each member is a single bit (1, 2, 4, 8, 16), so actions can be combined; Copy | Link is
		/// 17. No member has the value 0, so an empty set has no name. Test single actions with
		/// &amp; or HasFlag rather than by equality.
		/// </summary>
		Copy = 1 << 0,
		CopyAndRename = 1 << 1,
		Move = 1 << 2,
		MoveAndRename = 1 << 3,
		Link = 1 << 4,
	}
	#endregion

	#region CommonLocalFileDialogStyle

	/// <summary>
	/// Provides values to customize how <see cref="CommonLocalFileDialog"/> behaves.
	/// </summary>
	public enum CommonLocalFileDialogStyle
	{
		LocalResource,
		Cover,
		FileKnowledgeItem,
		Custom,
		CloudLocalResource,
		CloudLocalLink
	}
	#endregion

	#region CommunicatePermissionsContext

	/// <summary>
	/// Unknown is 0 and is the value of a field that was never set.
	/// </summary>
	enum CommunicatePermissionsContext
	{
		/// <summary>
		/// An unknown context
		/// </summary>
		Unknown,

		/// <summary>
		/// Used when a context menu item of a <see cref="File"/> is invoked.
		/// </summary>
		File,

		/// <summary>
		/// Used when a context menu item of a <see cref="ZenlaNia.Civi.Metadata.License"/> is invoked.
		/// </summary>
		License
	}
	#endregion

	#region DesktopAlertContext

	enum DesktopAlertContext
	{
		LazyUpdateOfReferencesWithNoCategory,

		LazyUpdateOfReferencesWithNoKeyword,

		LazyUpdateOfReferencesWithNoGroup,

		LazyUpdateOfKnowledgeItemsWithNoCategory,

		LazyUpdateOfKnowledgeItemsWithNoKeyword,

		LazyUpdateOfKnowledgeItemsWithNoGroup,

		LostConnectionToCloud,

		PdfExportFinished,

		ReconnectedToCloud
	}

	#endregion

	#region EditMode

	/// <summary>
	/// Default is 0, so an unset EditMode means the control is shown directly in its parent.
	/// </summary>
	public enum EditMode
	{
		/// <summary>
		/// The default mode where the control is displayed directly in a parent control.
		/// </summary>
		Default,

		/// <summary>
		/// The window mode requires an active parent ProjectShellForm that the control can be added to as a tabpage.
		/// </summary>
		Window
	}

	#endregion

	#region FullTextExtractionStatus

	/// <summary>
	/// NotProcessed is 0, so a field of this type that was never set reads as not processed.
	/// CloudProcessing has no explicit value and takes 4, the next number after NotExtractable.
	/// </summary>
	enum FullTextExtractionStatus
	{
		/// <summary>
		/// Attachment full text extraction is not processed yet.
		/// </summary>
		NotProcessed = 0,

		/// <summary>
		/// Attachment full text extraction was processed successfully.
		/// </summary>
		Success = 1,

		/// <summary>
		/// Attachment full text extraction fails.
		/// </summary>
		Error = 2,

		/// <summary>
		/// Attachment is not extractable.
		/// </summary>
		NotExtractable = 3,

		/// <summary>
		/// Requesting full text extraction from Garvetro cloud
		/// </summary>
		CloudProcessing
	}
	#endregion

	#region GoToType

	public enum GoToType
	{
		/// <summary>
		/// Go to the category list and display all references that are assigned to a selected category.
		/// </summary>
		Category,

		/// <summary>
		/// Go to the group list and display all references that are assigned to a selected group.
		/// </summary>
		Group,

		/// <summary>
		/// Go to the keyword list and display all references that are assigned to a selected keyword.
		/// </summary>
		Keyword,

		/// <summary>
		/// Go to the library list and select the library of a active reference.
		/// </summary>
		Library,

		/// <summary>
		/// Go to the periodical list and select the periodical of a active reference.
		/// </summary>
		Periodical,

		/// <summary>
		/// Go to the person list and select the selected author / editor of a active reference.
		/// </summary>
		Person,

		/// <summary>
		/// Go to the publisher list and select the publisher of a active reference.
		/// </summary>
		Publisher,

		/// <summary>
		/// Go to the column chooser for the main reference grid.
		/// </summary>
		ReferenceGridColumns,

		/// <summary>
		/// Go to the reference type form and select the reference type of a active reference.
		/// </summary>
		ReferenceType,

		/// <summary>
		/// Go to the series title list and select the series title of a active reference.
		/// </summary>
		SeriesTitle
	}

	#endregion

	#region GroupFormCommandbarId

	public enum GroupFormCommandbarId
	{
		Toolbar,
	}

	#endregion

	#region GroupListCommandbarId

	/// <summary>
	/// Menu comes first here, so Toolbar is 1, while in GroupFormCommandbarId Toolbar is 0. The
	/// keyword, library and periodical list enums follow the same Menu 0, Toolbar 1 pattern.
	/// </summary>
	public enum GroupListCommandbarId
	{
		Menu,
		Toolbar,
	}

	#endregion

	#region GroupListCommandbarMenuId

	public enum GroupListCommandbarMenuId
	{
		File,
		Edit,
		Groups,
		Window,
		Help,
	}

	#endregion

	#region ImportFieldMappingTag

	enum ImportFieldMappingTag
	{
		Abstract,
		Authors,
		Doi,
        Editors,
		FilePath,
		Isbn,
		Keywords,
		Notes,
		Number,
		OnlineAddress,
		Pages,
		Periodical,
		PlaceOfPublication,
		PubMedId,
		Publisher,
		Title,
		Volume,
		Year
	}
	#endregion

	#region KeywordFormCommandbarId

	public enum KeywordFormCommandbarId
	{
		Toolbar,
	}

	#endregion

	#region KeywordListCommandbarId

	public enum KeywordListCommandbarId
	{
		Menu,
		Toolbar,
	}

	#endregion

	#region KeywordListCommandbarMenuId

	public enum KeywordListCommandbarMenuId
	{
		File,
		Edit,
		Keywords,
		Window,
		Help,
	}

	#endregion

	#region KnowledgeItemFileFormCommandbarId

	public enum KnowledgeItemFileFormCommandbarId
	{
		Menu,

		Toolbar,
	}
	#endregion

	#region KnowledgeItemFileFormCommandbarMenuId

	public enum KnowledgeItemFileFormCommandbarMenuId
	{
		File,
		Edit,
		NewKnowledgeItem,
		Help,
		Window,
	}
	#endregion

	#region KnowledgeItemFilterPropertyId

	public enum KnowledgeItemFilterPropertyId
	{
		Description,
		ExcludeKnowledgeItems,
		IncludeKnowledgeItems,
		Invert,
	}

	#endregion

	#region KnowledgeItemFilterType

	public enum KnowledgeItemFilterType
	{
		Other,
		KnowledgeItemsWithNoCategory,
		KnowledgeItemsWithNoGroup,
		KnowledgeItemsWithNoKeyword,
		KnowledgeItemsInPublication,
		KnowledgeItemTypeQuotation,
		KnowledgeItemTypeThought,
	}

	#endregion

	#region KnowledgeItemFilterTypeInternal

	/// <summary>
	/// Names overlap with KnowledgeItemFilterType but values do not. KnowledgeItemsWithNoCategory
	/// is 1 there and 9 here, and 1 here is All. Convert between the two enums by name, not by
	/// numeric cast.
	/// </summary>
	enum KnowledgeItemFilterTypeInternal
	{
		Other,
		All,
		Category,
		CategoryAndSubcategories,
		CreatedByModifiedBy,
		ExcludeKnowledgeItems,
		Group,
		Keyword,
		KnowledgeItemsInPublication,
		KnowledgeItemsWithNoCategory,
		KnowledgeItemsWithNoGroup,
		KnowledgeItemsWithNoKeyword,
		KnowledgeItemType,
		Periodical,
		Person,
		ReferenceFilterSet,
		QuotationType,
		Quotations,
		SavedSearch,
		SelectedKnowledgeItems,
		SeriesTitle,
		Thoughts
	}
	#endregion

	#region KnowledgeItemFormInheritType

	public enum KnowledgeItemFormInheritType
	{
		None,
		ActiveCategory,
		ActiveKeyword,
		/// <summary>
		/// ActiveGroup is 4 and CommentOnQuotation is 3, so declaration order is not value order:
		/// None 0, ActiveCategory 1, ActiveKeyword 2, CommentOnQuotation 3, ActiveGroup 4. A member
		/// added after CommentOnQuotation without an explicit value would get 4 and share it with
		/// ActiveGroup.
		/// </summary>
		ActiveGroup = 4,
		CommentOnQuotation = 3
	}

	#endregion

	#region KnowledgeItemTextFormCommandbarId

	public enum KnowledgeItemTextFormCommandbarId
	{
		Menu,

		Toolbar,

		SpecialChars,
	}
	#endregion

	#region KnowledgeItemTextFormCommandbarMenuId

	public enum KnowledgeItemTextFormCommandbarMenuId
	{
		File,
		Edit,
		Format,
		FormatParagraphFlow,
		FormatTextColor,
		Help,
		NewKnowledgeItem,
		SpecialChars,
		SpellCheck,
		Table,
		TableInsert,
		TableDelete,
		TableSelect,
		View,
		Window,
	}
	#endregion

	#region KnowledgeItemTextFormControlId

	public enum KnowledgeItemTextFormControlId
	{
		TextEditor,
	}
	#endregion

	#region KnowledgeOrganizerFilterTab

	public enum KnowledgeOrganizerFilterTab
	{
		Categories,
		Keywords,
		Groups,
	}

	#endregion

	#region LabelState

	[System.Flags]
	enum LabelState
	{
		None = 0,
		/// <summary>
		/// The two labels are separate bits, so a value with both set is 3. HasFlag(None) is always
		/// true because None is 0, so test Label1 or Label2 directly.
		/// </summary>
		Label1 = 1 << 0,
		Label2 = 1 << 1
	}
	#endregion

	#region LibraryFormCommandbarId

	public enum LibraryFormCommandbarId
	{
		Toolbar,
	}

	#endregion

	#region LibraryListCommandbarId

	public enum LibraryListCommandbarId
	{
		Menu,
		Toolbar,
	}

	#endregion

	#region LibraryListCommandbarMenuId

	public enum LibraryListCommandbarMenuId
	{
		File,
		Edit,
		Libraries,
		Window,
		Help,
	}

	#endregion

	#region LocationFormCommandbarId

	public enum LocationFormCommandbarId
	{
		Toolbar,
	}

	#endregion

	#region LocationFormCommandbarMenuId

	public enum LocationFormCommandbarMenuId
	{
		Tools,
	}

	#endregion

	#region MacroEditorDisplayStyle

	public enum MacroEditorDisplayStyle
	{
		Default,
		CustomMacroCitationComparer,
		CustomTemplateCondition,
		ComponentPartFilter
	}
	#endregion

	#region MacroEditorInfoTab

	public enum MacroEditorInfoTab
	{
		None,
		PropertySheet,
		Output,
		ErrorList
	}
	#endregion

	#region MainFormCommand

	/// <summary>
	/// Members carry no explicit values and count from 0 in declaration order, so inserting a
	/// command renumbers every command after it.
	/// </summary>
	internal enum MainFormCommand
	{
		AdvancedSearch,
		BatchAddTask,
		BatchAddLibraryLocation,
		BatchAddPrivateCollectionLocation,
		BatchAssignCategories,
		BatchApplyGroups,
		BatchApplyKeywords,
		BatchModifyMenu,
		BatchRemoveCategories,
		BatchRemoveGroups,
		BatchRemoveKeywords,
		BibliographyGroupingSetsMenu,
		BibliographyGroupingSetsList,
		CategoriesImportMenu,
		CategoriesExportMenu,
		ChangeCitationStyle,
		ChangeTaskImportanceMenu,
		ChangeTaskStateMenu,
		CitationPlaceholderMenu,
		CitationStyleList,
		ClearFilter,
		CloseProject,
		CollapseAllCategories,
		Copy,
		CopyCitation,
		CopyFileToProject,
		CopyOrMoveReferencesToProject,
		CopyPlaceholder,
		CreateArchive,
		CreateBackup,
		CreateFilter,
		CustomizeOverview,
		Cut,
		Delete,
		DeleteReference,
		DemoteCategory,
		Duplicate,
		EditCitationStyles,
		EditCurrentCitationStyle,
		EditItem,
		EditItemInWindow,
		EditShortTitle,
		ExpandAllCategories,
		ExportReferences,
		FilterByCreatedBy,
		FilterByCreatedByMe,
		FilterByCreatedByModifiedBy,
		FilterByCreatedByModifiedByMe,
		FilterByModifiedBy,
		FilterByModifiedByMe,
		FilterReferenceEditorQuotations,
		FilterByLabel1,
		FilterByLabel2,
		FilterByCategory,
		FilterByGroup,
		FilterByKeyword,
		FilterByMore,
		FilterByPeriodical,
		FilterByPerson,
		FilterByKnowledgeItemsInPublication,
		FilterByQuotedReferencesInPublication,
		FilterByReferencesWithMissingFiles,
		FilterByReferenceType,
		FilterBySelectedReferences,
		FilterBySeriesTitle,
		FilterBySavedSearch,
		FilterByYear,
		FilterIncludeChildReferences,
		ForcedDelete,
		GoTo,
		GoToSourceEntityLink,
		GoToCategory,
		GoToGroup,
		GoToKeyword,
		GoToKnowledgeItem,
		GoToTargetEntityLink,
		HelpGarvetroManual,
		Import,
		ImportFromGarvetroProject,
		InsertPlaceholder,
		InsertPlaceholderAsFootnote,
		InvertFilter,
		KnowledgeOrganizerGridGoBack,
		KnowledgeOrganizerGridGoForward,
		Label1Menu,
		Label2Menu,
		LookupFullText,
		LookupLocations,
		Merge,
		MoveCategoryUp,
		MoveCategoryDown,
		MoveFileToProject,
		MoveKnowledgeItemsDown,
		MoveKnowledgeItemsUp,
		NavigationGoBack,
		NavigationGoBackInHistory,
		NavigationGoForward,
		NavigationGoForwardInHistory,
		NavigationGoToFirst,
		NavigationGoToLast,
		NavigatePanes,
		NewSourceEntityLink,
		NewCommentOnQuotation,
		NewCategory,
		NewGroup,
		NewKeyword,
		NewLocationLibrary,
		NewLocationLocalFileUri,
		NewLocationLocalFolderUri,
		NewLocationPrivateCollection,
		NewLocationCloudProjectLocalFile,
		NewLocationRemoteUri,
		NewTargetEntityLink,
		NewProject,
		NewProjectTask,
		NewQuotationComment,
		NewQuotationDirect,
		NewQuotationFile,
		NewQuotationIndirect,
		NewQuotationSummary,
		NewReference,
		NewReferenceAuto,
		NewReferenceJournalArticle,
		NewReferenceInternetDocument,
		NewReferenceBook,
		NewReferenceBookEdited,
		NewReferenceContribution,
		NewReferenceTask,
		NewSubcategory,
		NewSubheading,
		NewThoughtText,
		NewThoughtFile,
		OpenAssignedReference,
		OpenAssignedReferenceInNewWindow,
		OpenLocationInDefaultProgram,
		OpenProject,
		OpenUrlLink,
		Paste,
		Preview_ExportFile,
		Preview_GoToNextAnnotation,
		Preview_GoToPreviousAnnotation,
		PreviewLocation,
		PreviewShowAffiliation,
		PreviewShowCover,
		PreviewShowNotes,
		Print,
		PrintGroupedBibliography,
		PrintSpecial,
		PrintTable,
		PrintToFile,
		PrintToFileGroupedBibliography,
		PrintToFileSpecial,
		PromoteCategory,
		QuickSearch,
		Redo,
		RefreshBibTeXCitationKey,
		ReferencesSortMenu,
		RemoveAllLabels1,
		RemoveAllLabels2,
		RemoveLabel1,
		RemoveLabel2,
		RemoveSelectedReferencesFromFilter,
		Rename,
		RenameAttachment,
		RenameFile,
		ResetFormSettings,
		ResetFormSettings2,
		ResetFormSettings3,
		ResetFormSettings4,
		ResetFormSettings5,
		ResetFormSettings6,
		ResetFormSettings7,
		ResetFormSettings8,
		ResetFormSettings9,
		CopyProject,
		Search,
		SearchOnline,
		SelectAll,
		SelectNextTab,
		SelectPreviousTab,
		SelectReferencesWithMissingFiles,
		SetLabel1,
		SetLabel2,
		ShareProject,
		ShowAdvancedTaskPlanningSelectionTools,
		ShowAttachmentInExplorer,
		ShowBibliographyGroupingSetsForm,
		ShowCategoryList,
		ShowChatWindow,
		ShowCurrentCitationStyleInFolder,
		ShowClassification,
		ShowFieldEditorDialog,
		ShowFullScreen,
		ShowFullTextListForm,
		ShowHidePreviewSearchBar,
		ShowHideReferenceEditorCategories,
		ShowHideReferenceEditorKeywords,
		ShowHideReferenceEditorGroups,
		ShowHideReferenceEditorImportGroups,
		ShowGroupList,
		ShowKeywordList,
		ShowKnowledgeOrganizerCategories,
		ShowKnowledgeOrganizerKeywords,
		ShowKnowledgeOrganizerGroups,
		ShowMacroEditorForm,
		ShowMoreFields,
		ShowKnowledgeOrganizer,
		ShowOptions,
		ShowOrHideActiveReferenceInCitationStyle,
		ShowProjectProperties,
		ShowPublicationAssistant,
		ShowQuickTaskPlanningSelectionTools,
		ShowReferenceEditor,
		ShowReferenceEditorTabOverview,
		ShowReferenceEditorTabReference,
		ShowReferenceEditorTabContent,
		ShowReferenceEditorTabContext,
		ShowReferenceEditorTabQuotations,
		ShowReferenceEditorTabTasksAndLocations,
		ShowReferenceTable,
		ShowReferenceTypeSelectionDialog,
		ShowTaskPlanner,
		ShowZoomWindow,
		SortKnowledgeItems,
		SortReferencesAscending,
		SortReferencesByLocation,
		SortReferencesByYearAscending,
		SortReferencesByYearDescending,
		SortReferencesDescending,
		SortReferencesCustom,
		SpecialCharsNonBreakingSpace,
		SwitchLeftPaneVisibility,
		SwitchCenterPaneVisibility,
		SwitchPreviewQuickHelp,
		SwitchRightPaneVisibility,
		Undo,
		UndoDeletion,
		Unfilter,
		UploadProjectToCloud,
		ViewRefresh
	}
	#endregion

	#region MainFormCommandbarManagerId

	/// <summary>
	/// Shares member names with MainFormToolbar but not values. Main is 3 here and 1 there, where
	/// Any takes 0, so a numeric cast between the two lands on a different toolbar.
	/// </summary>
	public enum MainFormCommandbarManagerId
	{
		KnowledgeOrganizerCategories,
		KnowledgeOrganizerKeywords,
		KnowledgeOrganizerKnowledgeItems,
		Main,
		ReferenceEditorSourceEntityLinks,
		ReferenceEditorCategoriesAndKeywords,
		ReferenceEditorFilter,
		ReferenceEditorLocations,
		ReferenceEditorNavigation,
		ReferenceEditorTargetEntityLinks,
		ReferenceEditorQuotations,
		ReferenceEditorTasks,
		ReferenceEditorElectronicLocations,
	}

	#endregion

	#region MainFormKnowledgeOrganizerCategoriesCommandbarId

	public enum MainFormKnowledgeOrganizerCategoriesCommandbarId
	{
		Toolbar,
	}

	#endregion

	#region MainFormKnowledgeOrganizerCategoriesCommandbarMenuId

	public enum MainFormKnowledgeOrganizerCategoriesCommandbarMenuId
	{
		NewCategory,
		ExportCategories,
		ImportCategories,
		Tools,
	}

	#endregion

	#region MainFormKnowledgeOrganizerCommandbarId

	public enum MainFormKnowledgeOrganizerCommandbarId
	{
		Menu,
		Toolbar,
	}

	#endregion

	#region MainFormKnowledgeOrganizerCommandbarMenuId

	public enum MainFormKnowledgeOrganizerCommandbarMenuId
	{
		CitationStyles,
		ChangeProjectColor,
		Citation,
		Cite,
		Edit,
		File,
		FileThisProject,
		Help,
		KnowledgeItems,
		Language,
		Lists,
		NewKnowledgeItem,
		NewThought,
		OpenProject,
		Print,
		PrintToFile,
		Tools,
		View,
		Window,
	}

	#endregion

	#region MainFormKnowledgeOrganizerKeywordsCommandbarId

	public enum MainFormKnowledgeOrganizerKeywordsCommandbarId
	{
		Toolbar,
	}

	#endregion

	#region MainFormKnowledgeOrganizerKeywordsCommandbarMenuId

	public enum MainFormKnowledgeOrganizerKeywordsCommandbarMenuId
	{
		Tools,
	}

	#endregion

	#region MainFormKnowledgeOrganizerKnowledgeItemsCommandbarId

	public enum MainFormKnowledgeOrganizerKnowledgeItemsCommandbarId
	{
		Toolbar,
	}

	#endregion

	#region MainFormKnowledgeOrganizerKnowledgeItemsCommandbarMenuId

	public enum MainFormKnowledgeOrganizerKnowledgeItemsCommandbarMenuId
	{
		Cite,
		Tools,
	}

	#endregion

	#region MainFormPreviewCommandbarId

	public enum MainFormPreviewCommandbarId
	{
		Toolbar,
	}

	#endregion

	#region MainFormPreviewCommandbarMenuId

	public enum MainFormPreviewCommandbarMenuId
	{
		More,
		Tasks,
		Tools,
	}

	#endregion

	#region MainFormReferenceEditorCategoriesAndKeywordsCommandbarId

	public enum MainFormReferenceEditorCategoriesAndKeywordsCommandbarId
	{
		Toolbar,
	}

	#endregion

	#region MainFormReferenceEditorCategoriesAndKeywordsCommandbarMenuId

	public enum MainFormReferenceEditorCategoriesAndKeywordsCommandbarMenuId
	{
		ExportCategories,
		ImportCategories,
		Tools,
	}

	#endregion

	#region MainFormReferenceEditorCommandbarId

	public enum MainFormReferenceEditorCommandbarId
	{
		Menu,
		Toolbar,
	}

	#endregion

	#region MainFormReferenceEditorCommandbarMenuId

	public enum MainFormReferenceEditorCommandbarMenuId
	{
		BatchModify,
		ChangeProjectColor,
		Citation,
		CitationStyles,
		Cite,
		Edit,
		File,
		FileExportReferences,
		FileThisProject,
		Help,
		Language,
		Lists,
		NewReference,
		NewThought,
		OpenProject,
		OpenUrlAndLookupFullText,
		Print,
		PrintToFile,
		References,
		ReferencesExportReferences,
		SearchOnline,
		Tools,
		View,
		Window,
	}

	#endregion

	#region MainFormReferenceEditorElectronicLocationsCommandbarId

	public enum MainFormReferenceEditorElectronicLocationsCommandbarId
	{
		Toolbar,
	}

	#endregion

	#region MainFormReferenceEditorElectronicLocationsCommandbarMenuId

	public enum MainFormReferenceEditorElectronicLocationsCommandbarMenuId
	{
		NewLocation,
		Tools,
	}

	#endregion

	#region MainFormReferenceEditorFilterCommandbarId

	public enum MainFormReferenceEditorFilterCommandbarId
	{
		Toolbar,
	}

	#endregion

	#region MainFormReferenceEditorFilterCommandbarMenuId

	public enum MainFormReferenceEditorFilterCommandbarMenuId
	{
		Filter,
		FilterMore,
	}

	#endregion

	#region MainFormReferenceEditorLocationsCommandbarId

	public enum MainFormReferenceEditorLocationsCommandbarId
	{
		Toolbar,
	}

	#endregion

	#region MainFormReferenceEditorLocationsCommandbarMenuId

	public enum MainFormReferenceEditorLocationsCommandbarMenuId
	{
		NewLocation,
	}

	#endregion

	#region MainFormReferenceEditorNavigationCommandbarId

	public enum MainFormReferenceEditorNavigationCommandbarId
	{
		Toolbar,
	}

	#endregion

	#region MainFormReferenceEditorNavigationCommandbarMenuId

	public enum MainFormReferenceEditorNavigationCommandbarMenuId
	{
		BatchModify,
		GoBackInHistory,
		Label1,
		Label2,
		Sort,
		Tools,
	}

	#endregion

	#region MainFormReferenceEditorQuotationsCommandbarId

	public enum MainFormReferenceEditorQuotationsCommandbarId
	{
		Toolbar,
	}

	#endregion

	#region MainFormReferenceEditorQuotationsCommandbarMenuId

	public enum MainFormReferenceEditorQuotationsCommandbarMenuId
	{
		NewQuotationMenu,
	}

	#endregion

	#region MainFormReferenceEditorSourceEntityLinksCommandbarId

	public enum MainFormReferenceEditorSourceEntityLinksCommandbarId
	{
		Toolbar,
	}

	#endregion

	#region MainFormReferenceEditorTargetEntityLinksCommandbarId

	public enum MainFormReferenceEditorTargetEntityLinksCommandbarId
	{
		Toolbar,
	}

	#endregion

	#region MainFormReferenceEditorTasksCommandbarId

	public enum MainFormReferenceEditorTasksCommandbarId
	{
		Toolbar,
	}

	#endregion

	#region MainFormReferenceEditorTasksCommandbarMenuId

	public enum MainFormReferenceEditorTasksCommandbarMenuId
	{
		NewRoutineTask,
	}

	#endregion

	#region MainFormReferencesTabPage

	/// <summary>
	/// The six tabs appear in the same order as the ShowReferenceEditorTab commands in
	/// MainFormCommand, with values running from Overview 0 to TasksAndLocations 5.
	/// </summary>
	public enum MainFormReferencesTabPage
	{
		Overview,
		Reference,
		Content,
		Context,
		Quotations,
		TasksAndLocations
	}

	#endregion

	#region MainFormSplitterLayout

	/// <summary>
	/// ShowAllPanes is 0, so it is the layout an unset value stands for.
	/// </summary>
	public enum MainFormSplitterLayout
	{
		ShowAllPanes,
		HideLeftPane,
		HideCenterPane,
		HideRightPane,
		ShowLeftPaneOnly,
		ShowCenterPaneOnly,
		ShowRightPaneOnly,
	}

	#endregion

	#region MainFormTaskPlannerCommandbarId

	public enum MainFormTaskPlannerCommandbarId
	{
		Menu,
		Toolbar,
	}

	#endregion

	#region MainFormTaskPlannerCommandbarMenuId

	public enum MainFormTaskPlannerCommandbarMenuId
	{
		ChangeProjectColor,
		Edit,
		File,
		FileThisProject,
		Help,
		Language,
		Lists,
		NewTask,
		NewThought,
		OpenProject,
		Print,
		PrintToFile,
		Tasks,
		Tools,
		View,
		Window,
	}

	#endregion

	#region MainFormToolbar

	/// <summary>
	/// Any is 0, so it is the value of an unset field; the named toolbars start at 1.
	/// </summary>
	internal enum MainFormToolbar
	{
		Any,
		Main,
		KnowledgeOrganizerCategories,
		KnowledgeOrganizerGroups,
		KnowledgeOrganizerExplorerBar,
		KnowledgeOrganizerKeywords,
		KnowledgeOrganizerKnowledgeItems,
		ReferenceEditorSourceEntityLinks,
		ReferenceEditorCategories,
		ReferenceEditorExplorerBar,
		ReferenceEditorFilter,
		ReferenceEditorLocations,
		ReferenceEditorKeywords,
		ReferenceEditorTargetEntityLinks,
		ReferenceEditorNavigation,
		ReferenceEditorQuotations,
		ReferenceEditorTasks,
		ReferenceEditorUriLocations,
		RightPane,
		TaskPlannerExplorerBar,
	}
	#endregion

	#region MainFormWorkspace

	public enum MainFormWorkspace
	{
		ReferenceEditor,
		KnowledgeOrganizer,
		TaskPlanner,
	}

	#endregion

	#region ModificationInfoMeasurementUnit

	/// <summary>
	/// Units are declared from shortest to longest, so the values 0 to 4 order by duration.
	/// Comparing values compares durations only while that order holds.
	/// </summary>
	public enum ModificationInfoMeasurementUnit
	{
		Minute,
		Hour,
		Day,
		Week,
		Month
	}
	#endregion

	#region NewImportDialogResult

	/// <summary>
	/// Specifies the result ID of a new import dialog
	/// </summary>
	public enum NewImportDialogResult
	{
		/// <summary>
		/// Add is 0, so it is the value of a result that was never assigned.
		/// </summary>
		Add,
		Clear
	}

	#endregion

	#region OptionsDialogPage

	/// <summary>
	/// Provides a list of all pages that can be displayed in OptionsDialog.
	/// </summary>
	public enum OptionsDialogPage
	{
		/// <summary>
		/// Values follow declaration order from General 0 to Citation 8, so inserting a page
		/// renumbers every page after it.
		/// </summary>
		General,
		SavePaths,
		Research,
		ResearchIsbn,
		ResearchLocation,
		OpenUrl,
		Formatting,
		Scanner,
		Citation
	}

	#endregion

	#region OutputOption

	/// <summary>
	/// Clipboard is 0, so an unset OutputOption means Clipboard.
	/// </summary>
	public enum OutputOption
	{
		Clipboard,
		Printer,
		File
	}

	#endregion

	#region PeriodicalFormCommandbarId

	public enum PeriodicalFormCommandbarId
	{
		Toolbar,
	}

	#endregion

	#region PeriodicalListCommandbarId

	public enum PeriodicalListCommandbarId
	{
		Menu,
		Toolbar,
	}

	#endregion

	#endregion

	#region Delegates

	public delegate bool InputBoxValidateEventHandler(string inputText);

	#endregion

	#region GarvetroAddinLoader

	public interface IAddOnLoader
	{
		GarvetroAddOn LoadBinary(string path);
	}
	#endregion

	#region IGarvetroEntityDataForm

	interface IGarvetroEntityDataForm
	{
		IGarvetroEntity OriginalEntity { get; }
		IGarvetroEntity WorkingEntity { get; }
		ZenlaNia.Garvetro.Metadata.IGarvetroPropertyDescriptor Property { get; }
	}

	#endregion

	#region ISupportReferenceSelection

	public interface ISupportReferenceSelection
	{
		bool HasFilter { get; }
		bool IsAllSelected { get; }
		System.Collections.Generic.IList<Reference> GetFilteredReferences();
		System.Collections.Generic.IList<Reference> GetSelectedReferences();
	}
	#endregion

	#region IInplaceEditorParent

	/// <summary>
	/// The constraint requires T to be a GarvetroEntity that is also IGarvetroEntity of itself, so T
	/// names the concrete entity type being edited, as KnowledgeItem does in
	/// IKnowledgeItemTextInplaceEditorParent.
	/// </summary>
	public interface IInplaceEditorParent<T> where T : ZenlaNia.Garvetro.GarvetroEntity, IGarvetroEntity<T>
	{
		int MaxHeight { get; }
		int MaxBottom { get; }
		int Width { get; }
		/// <summary>
		/// Typed on T, so this can only name a property of the entity type the editor is declared
		/// for.
		/// </summary>
		ZenlaNia.Collections.PropertyDescriptor<T> InitiallyFocusedFieldProperty { get; }
		int InitiallyFocusedFieldPropertyCharIndex { get; }
		int InitiallyFocusedFieldPropertyColumnIndex { get; }
		int InitiallyFocusedFieldPropertyLineIndex { get; }
		ZenlaNia.Garvetro.KnowledgeItem Item { get; }
		ZenlaNia.Garvetro.Shell.ProjectShellForm ProjectShellForm { get; }

		System.Drawing.Point ScreenLocation { get; }

		void SetInitialFocusInfo(System.Windows.Forms.Control control, System.Windows.Forms.MouseEventArgs e);
	}
	#endregion

	#region IKnowledgeItemTextInplaceEditorParent

	/// <summary>
	/// Fixes T to KnowledgeItem, so the initially focused property here is always a KnowledgeItem
	/// property.
	/// </summary>
	public interface IKnowledgeItemTextInplaceEditorParent : IInplaceEditorParent<KnowledgeItem>
	{
		System.Drawing.Rectangle CoreStatementEditorBounds { get; }
		System.Drawing.Rectangle IconBoxBounds { get; }
		bool IsKnowledgeItemTextEditorAutoHeight { get; }
		System.Drawing.Rectangle KnowledgeItemTextEditorBounds { get; }
		ZenlaNia.Garvetro.Composition.KnowledgeItemComposition KnowledgeItemComposition { get; }
		System.Drawing.Rectangle PageRangeEditorBounds { get; }
	}
	#endregion

	#region IReferenceNavigationGridDisplayItemFilter

	public interface IReferenceNavigationGridDisplayItemFilter
	{
		/// <summary>
		/// handled is an out parameter, so every implementation must assign it on each return path
		/// before returning.
		/// </summary>
		string GetValue(ZenlaNia.Garvetro.Reference reference, ZenlaNia.Garvetro.Shell.ReferenceNavigationGridDisplayItemColumn column, out bool handled);
		bool Filters(Shell.ReferenceNavigationGridDisplayItemColumn column);
	}
	#endregion

	#region IReferenceNavigationGridDisplayCollectionFilter

	public interface IReferenceNavigationGridDisplayCollectionFilter
	{
		/// <summary>
		/// As with GetValue, every implementation must assign handled on each return path.
		/// </summary>
		bool ShouldIgnoreSourceCollectionChange(ZenlaNia.Collections.CollectionChangedEventArgs<ZenlaNia.Garvetro.Reference> e, out bool handled);
	}
	#endregion

	#region IWordProcessorParent

	public interface IWordProcessorParent
	{
		string PaperSource { get; set; }
		ZenlaNia.Controls.WordProcessor.WordProcessorControl WordProcessor { get; }
	}

	#endregion
}

namespace ZenlaNia.Garvetro.DataExchange
{
	#region SimpleFieldMappingItem
	/// <summary>
	/// This is a struct with public fields, so it is copied on assignment. Changing TagName or
	/// FieldName on an element read through a list indexer changes only the copy.
	/// default(SimpleFieldMappingItem) has both fields null.
	/// </summary>
	public struct SimpleFieldMappingItem
	{
		public string TagName;
		public string FieldName;
	}
	#endregion
}

namespace ZenlaNia.Garvetro.Settings
{
	#region InitialContext

	public enum InitialDirectoryContext
	{
		/// <summary>
		/// The enum member for the cover of a reference or context.
		/// </summary>
		Cover,

		/// <summary>
		/// The enum member for the create project outside project folder dialog.
		/// </summary>
		CreateProjectOutsideProjectFolder,

		/// <summary>
		/// The enum member for the knowledge item image form.
		/// </summary>
		KnowledgeItemImageForm,

		/// <summary>
		/// The enum member for a local file.
		/// </summary>
		LocalFile,

		/// <summary>
		///  The enum member for a citation style
		/// </summary>
		Macros,

		/// <summary>
		/// The enum member for a file that specifies macro editor references.
		/// </summary>
		MacroEditorReferences,

		/// <summary>
		///  The enum member for a Preview Save A Copy As operation.
		/// </summary>
		PreviewSaveCopyAs,

		/// <summary>
		/// The enum member for a Save File As operation.
		/// </summary>
		SaveFileAs,

		/// <summary>
		/// The enum member for exporting a reference as a PDF.
		/// </summary>
		ExportPdf,
	}
	
	#endregion

	#region PublicationAssistantArrangeItemsBy

	public enum PublicationAssistantArrangeItemsBy
	{
		Category,
		CoreStatement,
		Keyword,
		ShortTitle,
		Title,
	}
	#endregion

	#region PublicationAssistantDoubleClickAction

	/// <summary>
	/// Copy is 0, so an unset value of this type means Copy.
	/// </summary>
	public enum PublicationAssistantDoubleClickAction
	{
		Copy,
		Insert,
		InsertAsFootnote,
		Show
	}
	#endregion
}
