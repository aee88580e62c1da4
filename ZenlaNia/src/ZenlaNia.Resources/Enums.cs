using System.Globalization;
using System.Resources;

namespace ZenlaNia.Resources
{
	/// <summary>The texts of Enums.resx, read by key in the current UI culture (or <see cref="Culture"/>).</summary>
	public class Enums
	{
		static ResourceManager _resourceManager;

		public static ResourceManager ResourceManager => _resourceManager ??= new ResourceManager("ZenlaNia.Resources.Enums", typeof(Enums).Assembly);

		public static CultureInfo Culture { get; set; }

		public static string FontStyle_AllCaps => ResourceManager.GetString("FontStyle_AllCaps", Culture);
		public static string FontStyle_Bold => ResourceManager.GetString("FontStyle_Bold", Culture);
		public static string FontStyle_DotUnderline => ResourceManager.GetString("FontStyle_DotUnderline", Culture);
		public static string FontStyle_DoubleUnderline => ResourceManager.GetString("FontStyle_DoubleUnderline", Culture);
		public static string FontStyle_FormattingAmbigous => ResourceManager.GetString("FontStyle_FormattingAmbigous", Culture);
		public static string FontStyle_FormattingUnknown => ResourceManager.GetString("FontStyle_FormattingUnknown", Culture);
		public static string FontStyle_Hidden => ResourceManager.GetString("FontStyle_Hidden", Culture);
		public static string FontStyle_Italic => ResourceManager.GetString("FontStyle_Italic", Culture);
		public static string FontStyle_Language => ResourceManager.GetString("FontStyle_Language", Culture);
		public static string FontStyle_Link => ResourceManager.GetString("FontStyle_Link", Culture);
		public static string FontStyle_Neutral => ResourceManager.GetString("FontStyle_Neutral", Culture);
		public static string FontStyle_None => ResourceManager.GetString("FontStyle_None", Culture);
		public static string FontStyle_Normal => ResourceManager.GetString("FontStyle_Normal", Culture);
		public static string FontStyle_Regular => ResourceManager.GetString("FontStyle_Regular", Culture);
		public static string FontStyle_SmallCaps => ResourceManager.GetString("FontStyle_SmallCaps", Culture);
		public static string FontStyle_StrikeThrough => ResourceManager.GetString("FontStyle_StrikeThrough", Culture);
		public static string FontStyle_Strikeout => ResourceManager.GetString("FontStyle_Strikeout", Culture);
		public static string FontStyle_Subscript => ResourceManager.GetString("FontStyle_Subscript", Culture);
		public static string FontStyle_Superscript => ResourceManager.GetString("FontStyle_Superscript", Culture);
		public static string FontStyle_SuperscriptUntilLanguage => ResourceManager.GetString("FontStyle_SuperscriptUntilLanguage", Culture);
		public static string FontStyle_Underline => ResourceManager.GetString("FontStyle_Underline", Culture);
		public static string ImportGroupType_Custom => ResourceManager.GetString("ImportGroupType_Custom", Culture);
		public static string KnownTaskName_Borrow => ResourceManager.GetString("KnownTaskName_Borrow", Culture);
		public static string KnownTaskName_BuyOrOrder => ResourceManager.GetString("KnownTaskName_BuyOrOrder", Culture);
		public static string KnownTaskName_Custom => ResourceManager.GetString("KnownTaskName_Custom", Culture);
		public static string KnownTaskName_EnterLocations => ResourceManager.GetString("KnownTaskName_EnterLocations", Culture);
		public static string KnownTaskName_ExamineAndAssess => ResourceManager.GetString("KnownTaskName_ExamineAndAssess", Culture);
		public static string KnownTaskName_ExcerptQuotations => ResourceManager.GetString("KnownTaskName_ExcerptQuotations", Culture);
		public static string KnownTaskName_GoThroughBibliography => ResourceManager.GetString("KnownTaskName_GoThroughBibliography", Culture);
		public static string KnownTaskName_Other => ResourceManager.GetString("KnownTaskName_Other", Culture);
		public static string KnownTaskName_Photocopy => ResourceManager.GetString("KnownTaskName_Photocopy", Culture);
		public static string KnownTaskName_Read => ResourceManager.GetString("KnownTaskName_Read", Culture);
		public static string KnownTaskName_Recall => ResourceManager.GetString("KnownTaskName_Recall", Culture);
		public static string KnownTaskName_Return => ResourceManager.GetString("KnownTaskName_Return", Culture);
		public static string KnownTaskName_VerifyBibliographicInformation => ResourceManager.GetString("KnownTaskName_VerifyBibliographicInformation", Culture);
		public static string KnownTaskName_WriteOrEditAbstract => ResourceManager.GetString("KnownTaskName_WriteOrEditAbstract", Culture);
		public static string SourceOfBibliographicInformationPreset_BooksellerCatalog => ResourceManager.GetString("SourceOfBibliographicInformationPreset_BooksellerCatalog", Culture);
		public static string SourceOfBibliographicInformationPreset_InformationProvider => ResourceManager.GetString("SourceOfBibliographicInformationPreset_InformationProvider", Culture);
		public static string SourceOfBibliographicInformationPreset_LibraryCatalog => ResourceManager.GetString("SourceOfBibliographicInformationPreset_LibraryCatalog", Culture);
		public static string SourceOfBibliographicInformationPreset_OriginalSource => ResourceManager.GetString("SourceOfBibliographicInformationPreset_OriginalSource", Culture);
		public static string SourceOfBibliographicInformationPreset_PublisherBrochure => ResourceManager.GetString("SourceOfBibliographicInformationPreset_PublisherBrochure", Culture);
		public static string SyncFolderType_DropBox => ResourceManager.GetString("SyncFolderType_DropBox", Culture);
		public static string SyncFolderType_GoogleDrive => ResourceManager.GetString("SyncFolderType_GoogleDrive", Culture);
		public static string SyncFolderType_Nothing => ResourceManager.GetString("SyncFolderType_Nothing", Culture);
		public static string SyncFolderType_OneDrive => ResourceManager.GetString("SyncFolderType_OneDrive", Culture);
	}
}
