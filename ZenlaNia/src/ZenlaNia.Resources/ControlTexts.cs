namespace ZenlaNia.Resources
{
	/// <summary>The texts of ControlTexts.resx, read by key in the current UI culture (or <see cref="Culture"/>).</summary>
	public class ControlTexts : ResourceTexts<ControlTexts>
	{
		/// <summary>
		/// Each property looks up its key on every read, so a change of Culture shows on the next
		/// read. A key absent from the resources gives null.
		/// </summary>
		public static string AcceptImportDialog_ImportSelectionAll_Smart => ResourceManager.GetString("AcceptImportDialog_ImportSelectionAll_Smart", Culture);
		public static string AcceptImportDialog_ImportSelectionChecked_Smart => ResourceManager.GetString("AcceptImportDialog_ImportSelectionChecked_Smart", Culture);
		public static string AcceptImportDialog_additionalDataTextEditor => ResourceManager.GetString("AcceptImportDialog_additionalDataTextEditor", Culture);
		/// <summary>
		/// The key must match the resx entry exactly, including case, as with okButton. Renaming
		/// only the property leaves the lookup unchanged.
		/// </summary>
		public static string okButton => ResourceManager.GetString("okButton", Culture);
		public static string BackButton => ResourceManager.GetString("BackButton", Culture);
		public static string CloseButton => ResourceManager.GetString("CloseButton", Culture);
		public static string ConvertProjectsDialog_DefaultProjectFolder => ResourceManager.GetString("ConvertProjectsDialog_DefaultProjectFolder", Culture);
		public static string ConvertProjectsDialog_dontConvertRadioButton => ResourceManager.GetString("ConvertProjectsDialog_dontConvertRadioButton", Culture);
		public static string ConvertProjectsDialog_projectFolderLabel => ResourceManager.GetString("ConvertProjectsDialog_projectFolderLabel", Culture);
		public static string CreateProjectDialog_progressiveDisclosureLabel => ResourceManager.GetString("CreateProjectDialog_progressiveDisclosureLabel", Culture);
		public static string CreateProjectDialog_progressiveDisclosureLabel_LinkText => ResourceManager.GetString("CreateProjectDialog_progressiveDisclosureLabel_LinkText", Culture);
		public static string CreateProjectDialog_titleLabel_ConvertC2Project => ResourceManager.GetString("CreateProjectDialog_titleLabel_ConvertC2Project", Culture);
		public static string CreateProjectDialog_titleLabel_NewProject => ResourceManager.GetString("CreateProjectDialog_titleLabel_NewProject", Culture);
		public static string CreateProjectDialog_titleLabel_SaveProjectAsNewDesktopLocalProject => ResourceManager.GetString("CreateProjectDialog_titleLabel_SaveProjectAsNewDesktopLocalProject", Culture);
		public static string CreateProjectDialog_titleLabel_SaveProjectAsNewDesktopLocalProject_Progress => ResourceManager.GetString("CreateProjectDialog_titleLabel_SaveProjectAsNewDesktopLocalProject_Progress", Culture);
		public static string DbServerConnectionDialog_connectionStringInfoEditor => ResourceManager.GetString("DbServerConnectionDialog_connectionStringInfoEditor", Culture);
		public static string FileDialog_copyRadioButton_Covers => ResourceManager.GetString("FileDialog_copyRadioButton_Covers", Culture);
		public static string FileDialog_copyRadioButton_Files => ResourceManager.GetString("FileDialog_copyRadioButton_Files", Culture);
		public static string FileDialog_linkRadioButton => ResourceManager.GetString("FileDialog_linkRadioButton", Culture);
		public static string FileDialog_linkRecommendationLabel => ResourceManager.GetString("FileDialog_linkRecommendationLabel", Culture);
		public static string FileDialog_moreOptionsLabel => ResourceManager.GetString("FileDialog_moreOptionsLabel", Culture);
		public static string FileDialog_moveRadioButton_Covers => ResourceManager.GetString("FileDialog_moveRadioButton_Covers", Culture);
		public static string FileDialog_moveRadioButton_Files => ResourceManager.GetString("FileDialog_moveRadioButton_Files", Culture);
		public static string FileDialog_renameCheckBox => ResourceManager.GetString("FileDialog_renameCheckBox", Culture);
		public static string FileDialog_titleLabel => ResourceManager.GetString("FileDialog_titleLabel", Culture);
		public static string LocalFileMoreOptionsDialog_notesLabel => ResourceManager.GetString("LocalFileMoreOptionsDialog_notesLabel", Culture);
		public static string MacroEditor_infoTabControl_ErrorList => ResourceManager.GetString("MacroEditor_infoTabControl_ErrorList", Culture);
		public static string MacroEditor_infoTabControl_Output => ResourceManager.GetString("MacroEditor_infoTabControl_Output", Culture);
		public static string PreviewControl_DownloadIsBeingPrepared => ResourceManager.GetString("PreviewControl_DownloadIsBeingPrepared", Culture);
		public static string PreviewControl_FileIsBeingDownloaded => ResourceManager.GetString("PreviewControl_FileIsBeingDownloaded", Culture);
		public static string PreviewControl_browserSaveLocalCopyAsPdf => ResourceManager.GetString("PreviewControl_browserSaveLocalCopyAsPdf", Culture);
		public static string PreviewControl_browserSaveLocalCopyAsPdf_Wait => ResourceManager.GetString("PreviewControl_browserSaveLocalCopyAsPdf_Wait", Culture);
		public static string PreviewControl_downloadCredentialsPasswordLabel => ResourceManager.GetString("PreviewControl_downloadCredentialsPasswordLabel", Culture);
		public static string PreviewControl_downloadCredentialsTitleLabel => ResourceManager.GetString("PreviewControl_downloadCredentialsTitleLabel", Culture);
		public static string PreviewControl_downloadCredentialsUserNameLabel => ResourceManager.GetString("PreviewControl_downloadCredentialsUserNameLabel", Culture);
		public static string PreviewControl_knowledgeItemHasNoFileAddLabel => ResourceManager.GetString("PreviewControl_knowledgeItemHasNoFileAddLabel", Culture);
		public static string PreviewControl_knowledgeItemHasNoFileTitleLabel => ResourceManager.GetString("PreviewControl_knowledgeItemHasNoFileTitleLabel", Culture);
		public static string PreviewControl_saveLocalCopy => ResourceManager.GetString("PreviewControl_saveLocalCopy", Culture);
		/// <summary>
		/// The SaveProjectAsNewDesktopLocalProject progress texts are one entry per step and are
		/// listed here alphabetically.
		/// </summary>
		public static string SaveProjectAsNewDesktopLocalProject_Progress_ConfigureProject => ResourceManager.GetString("SaveProjectAsNewDesktopLocalProject_Progress_ConfigureProject", Culture);
		public static string SaveProjectAsNewDesktopLocalProject_Progress_CopyAttachments => ResourceManager.GetString("SaveProjectAsNewDesktopLocalProject_Progress_CopyAttachments", Culture);
		public static string SaveProjectAsNewDesktopLocalProject_Progress_CopyProjectTemporarily => ResourceManager.GetString("SaveProjectAsNewDesktopLocalProject_Progress_CopyProjectTemporarily", Culture);
		public static string SaveProjectAsNewDesktopLocalProject_Progress_CreateProjectFolders => ResourceManager.GetString("SaveProjectAsNewDesktopLocalProject_Progress_CreateProjectFolders", Culture);
		public static string SaveProjectAsNewDesktopLocalProject_Progress_MoveProject => ResourceManager.GetString("SaveProjectAsNewDesktopLocalProject_Progress_MoveProject", Culture);
		public static string SaveProjectAsNewDesktopLocalProject_Progress_ProtectProject => ResourceManager.GetString("SaveProjectAsNewDesktopLocalProject_Progress_ProtectProject", Culture);
		public static string SaveProjectAsNewDesktopLocalProject_Progress_SaveProject => ResourceManager.GetString("SaveProjectAsNewDesktopLocalProject_Progress_SaveProject", Culture);
		public static string SaveProjectAsNewDesktopLocalProject_Progress_UnprotectProject => ResourceManager.GetString("SaveProjectAsNewDesktopLocalProject_Progress_UnprotectProject", Culture);
		public static string StartFormInfoDialog_Title => ResourceManager.GetString("StartFormInfoDialog_Title", Culture);
	}
}
