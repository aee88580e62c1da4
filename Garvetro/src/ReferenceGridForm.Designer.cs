#pragma warning disable 1591

namespace ZenlaNia.Garvetro.Shell
{
	partial class ReferenceGridForm
	{
#region Windows Form Designer generated code
/// <summary>
/// Required method for Designer support - do not modify
/// the contents of this method with the code editor.
/// </summary>
[System.CodeDom.Compiler.GeneratedCodeAttribute("Windows Forms Designer", "2010")]
private void InitializeComponent ()
{
	components = new System.ComponentModel.Container();
	Infragistics.Win.UltraWinToolbars.UltraToolbar ultraToolbar1 = new Infragistics.Win.UltraWinToolbars.UltraToolbar("MainMenu");
	Infragistics.Win.UltraWinToolbars.PopupMenuTool popupMenuTool1 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("FileMenu");
	Infragistics.Win.UltraWinToolbars.PopupMenuTool popupMenuTool2 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("EditMenu");
	Infragistics.Win.UltraWinToolbars.PopupMenuTool popupMenuTool3 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("ViewMenu");
	Infragistics.Win.UltraWinToolbars.PopupMenuTool popupMenuTool4 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("ReferencesMenu");
	Infragistics.Win.UltraWinToolbars.PopupMenuTool popupMenuTool5 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("ListsMenu");
	Infragistics.Win.UltraWinToolbars.PopupMenuTool popupMenuTool6 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("WindowMenu");
	Infragistics.Win.UltraWinToolbars.UltraToolbar ultraToolbar2 = new Infragistics.Win.UltraWinToolbars.UltraToolbar("Standard");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool5 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ViewColumns");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool16 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ViewGroups");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool14 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Delete");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool19 = new Infragistics.Win.UltraWinToolbars.ButtonTool("LookupFullText");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool37 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Search");
	Infragistics.Win.UltraWinToolbars.PopupMenuTool popupMenuTool7 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("PrintMenu");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool2 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ReferencesExportToExcel");
	Infragistics.Win.UltraWinToolbars.PopupMenuTool popupMenuTool8 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("CitationPlaceholderMenu");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool6 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ViewRefresh");
	Infragistics.Win.UltraWinToolbars.UltraToolbar ultraToolbar3 = new Infragistics.Win.UltraWinToolbars.UltraToolbar("Popups");
	Infragistics.Win.UltraWinToolbars.PopupMenuTool popupMenuTool9 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("ContextMenu");
	Infragistics.Win.UltraWinToolbars.PopupMenuTool popupMenuTool10 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("FileMenu");
	Infragistics.Win.UltraWinToolbars.PopupMenuTool popupMenuTool11 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("ExportReferencesMenu");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ReferencesExportToExcel");
	Infragistics.Win.UltraWinToolbars.PopupMenuTool popupMenuTool12 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("PrintMenu");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool3 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Close");
	Infragistics.Win.UltraWinToolbars.PopupMenuTool popupMenuTool13 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("EditMenu");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool7 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Cut");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool8 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Copy");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool10 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Paste");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool11 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Delete");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool13 = new Infragistics.Win.UltraWinToolbars.ButtonTool("SelectAll");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool43 = new Infragistics.Win.UltraWinToolbars.ButtonTool("AllowUpdate");
	Infragistics.Win.UltraWinToolbars.PopupMenuTool popupMenuTool16 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("Label2Menu");
	Infragistics.Win.UltraWinToolbars.PopupMenuTool popupMenuTool31 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("Label1Menu");
	Infragistics.Win.UltraWinToolbars.PopupMenuTool popupMenuTool17 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("ViewMenu");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool15 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ViewColumns");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool17 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ViewGroups");
	Infragistics.Win.UltraWinToolbars.StateButtonTool stateButtonTool1 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("ViewGroupByBox", "");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool18 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ViewGroupsExpandAll");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool20 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ViewGroupsCollapseAll");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool22 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ViewRefresh");
	Infragistics.Win.UltraWinToolbars.PopupMenuTool popupMenuTool18 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("ReferencesMenu");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool35 = new Infragistics.Win.UltraWinToolbars.ButtonTool("LookupFullText");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool36 = new Infragistics.Win.UltraWinToolbars.ButtonTool("OpenUrlLink");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool39 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ShowReferenceTypeSelectionDialog");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool40 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Search");
	Infragistics.Win.UltraWinToolbars.PopupMenuTool popupMenuTool23 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("ReferencesFilterMenu");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool46 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Duplicate");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool49 = new Infragistics.Win.UltraWinToolbars.ButtonTool("FilterDuplicates");
	Infragistics.Win.UltraWinToolbars.PopupMenuTool popupMenuTool27 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("BatchModifyMenu");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool28 = new Infragistics.Win.UltraWinToolbars.ButtonTool("CopyOrMoveReferencesToProject");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool30 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ReferencesExportToExcel");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool32 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ExportReferences");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool42 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Delete");
	Infragistics.Win.Appearance appearance26 = new Infragistics.Win.Appearance();
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool67 = new Infragistics.Win.UltraWinToolbars.ButtonTool("SetLabel1");
	Infragistics.Win.Appearance appearance10 = new Infragistics.Win.Appearance();
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool69 = new Infragistics.Win.UltraWinToolbars.ButtonTool("RemoveLabel1");
	Infragistics.Win.Appearance appearance27 = new Infragistics.Win.Appearance();
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool71 = new Infragistics.Win.UltraWinToolbars.ButtonTool("SetLabel2");
	Infragistics.Win.Appearance appearance36 = new Infragistics.Win.Appearance();
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool73 = new Infragistics.Win.UltraWinToolbars.ButtonTool("RemoveLabel2");
	Infragistics.Win.Appearance appearance9 = new Infragistics.Win.Appearance();
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool84 = new Infragistics.Win.UltraWinToolbars.ButtonTool("SelectAll");
	Infragistics.Win.UltraWinToolbars.PopupMenuTool popupMenuTool15 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("ContextMenu");
	Infragistics.Win.UltraWinToolbars.PopupMenuTool popupMenuTool22 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("CitationPlaceholderMenu");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool29 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Copy");
	Infragistics.Win.UltraWinToolbars.PopupMenuTool popupMenuTool24 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("ReferencesFilterMenu");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool33 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Delete");
	Infragistics.Win.UltraWinToolbars.PopupMenuTool popupMenuTool28 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("BatchModifyMenu");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool31 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ReferencesExportToExcel");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool4 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ViewColumns");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool38 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ViewColumns");
	Infragistics.Win.Appearance appearance41 = new Infragistics.Win.Appearance();
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool70 = new Infragistics.Win.UltraWinToolbars.ButtonTool("RemoveAllLabels1");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool72 = new Infragistics.Win.UltraWinToolbars.ButtonTool("RemoveAllLabels2");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool0 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ReferencesDuplicate");
	Infragistics.Win.UltraWinToolbars.ListTool listTool1 = new Infragistics.Win.UltraWinToolbars.ListTool("WindowList");
	Infragistics.Win.UltraWinToolbars.PopupMenuTool popupMenuTool26 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("WindowMenu");
	Infragistics.Win.UltraWinToolbars.ListTool listTool2 = new Infragistics.Win.UltraWinToolbars.ListTool("WindowList");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool3333 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ReferencesExportToExcel");
	Infragistics.Win.Appearance appearance15 = new Infragistics.Win.Appearance();
	Infragistics.Win.UltraWinToolbars.PopupMenuTool popupMenuTool25 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("Label1Menu");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool63 = new Infragistics.Win.UltraWinToolbars.ButtonTool("SetLabel1");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool64 = new Infragistics.Win.UltraWinToolbars.ButtonTool("RemoveLabel1");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool65 = new Infragistics.Win.UltraWinToolbars.ButtonTool("RemoveAllLabels1");
	Infragistics.Win.UltraWinToolbars.PopupMenuTool popupMenuTool21 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("Label2Menu");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool66 = new Infragistics.Win.UltraWinToolbars.ButtonTool("SetLabel2");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool68 = new Infragistics.Win.UltraWinToolbars.ButtonTool("RemoveLabel2");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool83 = new Infragistics.Win.UltraWinToolbars.ButtonTool("RemoveAllLabels2");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool47 = new Infragistics.Win.UltraWinToolbars.ButtonTool("FilterDuplicates");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool48 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ShowDuplicateSettingsDialog");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool41 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Search");
	Infragistics.Win.Appearance appearance30 = new Infragistics.Win.Appearance();
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool45 = new Infragistics.Win.UltraWinToolbars.ButtonTool("CopyOrMoveReferencesToProject");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool9 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Copy");
	Infragistics.Win.Appearance appearance37 = new Infragistics.Win.Appearance();
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool24 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Close");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool26 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Duplicate");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool50 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ShowLibraryList");
	Infragistics.Win.Appearance appearance7 = new Infragistics.Win.Appearance();
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool51 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ShowPersonList");
	Infragistics.Win.Appearance appearance31 = new Infragistics.Win.Appearance();
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool52 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ShowSeriesTitleList");
	Infragistics.Win.Appearance appearance22 = new Infragistics.Win.Appearance();
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool53 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ShowKeywordList");
	Infragistics.Win.Appearance appearance35 = new Infragistics.Win.Appearance();
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool54 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ShowPublisherList");
	Infragistics.Win.Appearance appearance24 = new Infragistics.Win.Appearance();
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool55 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ShowPeriodicalList");
	Infragistics.Win.Appearance appearance18 = new Infragistics.Win.Appearance();
	Infragistics.Win.UltraWinToolbars.PopupMenuTool popupMenuTool30 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("ListsMenu");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool56 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ShowCategoryList");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool57 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ShowKeywordList");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool58 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ShowGroupList");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool59 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ShowPersonList");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool60 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ShowPeriodicalList");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool61 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ShowPublisherList");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool62 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ShowLibraryList");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool76 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ShowSeriesTitleList");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool74 = new Infragistics.Win.UltraWinToolbars.ButtonTool("OpenUrlLink");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool75 = new Infragistics.Win.UltraWinToolbars.ButtonTool("BatchApplyKeywords");
	Infragistics.Win.Appearance appearance11 = new Infragistics.Win.Appearance();
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool100 = new Infragistics.Win.UltraWinToolbars.ButtonTool("BatchAssignCategories");
	Infragistics.Win.Appearance appearance47 = new Infragistics.Win.Appearance();
	Infragistics.Win.UltraWinToolbars.PopupMenuTool popupMenuTool34 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("BatchModifyMenu");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool105 = new Infragistics.Win.UltraWinToolbars.ButtonTool("BatchAssignCategories");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool106 = new Infragistics.Win.UltraWinToolbars.ButtonTool("BatchRemoveCategories");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool107 = new Infragistics.Win.UltraWinToolbars.ButtonTool("BatchApplyKeywords");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool108 = new Infragistics.Win.UltraWinToolbars.ButtonTool("BatchRemoveKeywords");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool109 = new Infragistics.Win.UltraWinToolbars.ButtonTool("BatchApplyGroups");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool110 = new Infragistics.Win.UltraWinToolbars.ButtonTool("BatchRemoveGroups");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool111 = new Infragistics.Win.UltraWinToolbars.ButtonTool("BatchAddTask");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool112 = new Infragistics.Win.UltraWinToolbars.ButtonTool("BatchAddPrivateCollectionLocation");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool104 = new Infragistics.Win.UltraWinToolbars.ButtonTool("BatchAddTask");
	Infragistics.Win.Appearance appearance51 = new Infragistics.Win.Appearance();
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool4333 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Paste");
	Infragistics.Win.Appearance appearance23 = new Infragistics.Win.Appearance();
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool106Cs = new Infragistics.Win.UltraWinToolbars.ButtonTool("BatchRemoveCategories");
	Infragistics.Win.Appearance appearance29 = new Infragistics.Win.Appearance();
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool108333 = new Infragistics.Win.UltraWinToolbars.ButtonTool("BatchRemoveKeywords");
	Infragistics.Win.Appearance appearance34 = new Infragistics.Win.Appearance();
	Infragistics.Win.UltraWinToolbars.StateButtonTool stateButtonTool2 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("ViewGroupByBox", "");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool14344 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ViewRefresh");
	Infragistics.Win.Appearance appearance19 = new Infragistics.Win.Appearance();
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool645 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ViewGroups");
	Infragistics.Win.Appearance appearance21 = new Infragistics.Win.Appearance();
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool54445 = new Infragistics.Win.UltraWinToolbars.ButtonTool("BatchAddPrivateCollectionLocation");
	Infragistics.Win.Appearance appearance42 = new Infragistics.Win.Appearance();
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool14344445 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ViewGroupsExpandAll");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool12 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ViewGroupsCollapseAll");
	Infragistics.Win.UltraWinToolbars.PopupMenuTool popupMenuTool19 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("ReferencesFilterMenu");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool16Cs = new Infragistics.Win.UltraWinToolbars.ButtonTool("FilterBySelectedReferences");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool1622 = new Infragistics.Win.UltraWinToolbars.ButtonTool("RemoveSelectedReferencesFromFilter");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool183 = new Infragistics.Win.UltraWinToolbars.ButtonTool("InvertFilter");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool19Cs = new Infragistics.Win.UltraWinToolbars.ButtonTool("ClearFilter");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool16Cs344 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ClearFilter");
	Infragistics.Win.Appearance appearance33 = new Infragistics.Win.Appearance();
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool18344 = new Infragistics.Win.UltraWinToolbars.ButtonTool("InvertFilter");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool16Cs2 = new Infragistics.Win.UltraWinToolbars.ButtonTool("RemoveSelectedReferencesFromFilter");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool16Cs22 = new Infragistics.Win.UltraWinToolbars.ButtonTool("FilterBySelectedReferences");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool39Cs = new Infragistics.Win.UltraWinToolbars.ButtonTool("ShowReferenceTypeSelectionDialog");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool56Cs = new Infragistics.Win.UltraWinToolbars.ButtonTool("ShowCategoryList");
	Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
	Infragistics.Win.UltraWinToolbars.PopupMenuTool popupMenuTool11344 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("ExportReferencesMenu");
	Infragistics.Win.UltraWinToolbars.ListTool listTool5 = new Infragistics.Win.UltraWinToolbars.ListTool("SavedExportDataExchangePropertyList");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool32344 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ExportReferences");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool44 = new Infragistics.Win.UltraWinToolbars.ButtonTool("CustomizeSavedExportDataExchangeProperties");
	Infragistics.Win.UltraWinToolbars.ListTool listTool5344 = new Infragistics.Win.UltraWinToolbars.ListTool("SavedExportDataExchangePropertyList");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool4444 = new Infragistics.Win.UltraWinToolbars.ButtonTool("CustomizeSavedExportDataExchangeProperties");
	Infragistics.Win.UltraWinToolbars.StateButtonTool stateButtonTool3 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("ColumnTitle", "");
	Infragistics.Win.UltraWinToolbars.PopupMenuTool popupMenuTool20 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("ColumnsMenu");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool22222 = new Infragistics.Win.UltraWinToolbars.ButtonTool("HideColumn");
	Infragistics.Win.UltraWinToolbars.LabelTool labelTool1 = new Infragistics.Win.UltraWinToolbars.LabelTool("ShowHideCommonColumns");
	Infragistics.Win.UltraWinToolbars.StateButtonTool stateButtonTool4 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("ColumnReferenceType", "");
	Infragistics.Win.UltraWinToolbars.StateButtonTool stateButtonTool5 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("ColumnShortTitle", "");
	Infragistics.Win.UltraWinToolbars.StateButtonTool stateButtonTool6 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("ColumnAuthorsOrEditorsOrOrganizations", "");
	Infragistics.Win.UltraWinToolbars.StateButtonTool stateButtonTool7 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("ColumnDate", "");
	Infragistics.Win.UltraWinToolbars.StateButtonTool stateButtonTool8 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("ColumnTitle", "");
	Infragistics.Win.UltraWinToolbars.StateButtonTool stateButtonTool9 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("ColumnSubtitle", "");
	Infragistics.Win.UltraWinToolbars.StateButtonTool stateButtonTool10 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("ColumnPeriodical", "");
	Infragistics.Win.UltraWinToolbars.StateButtonTool stateButtonTool11 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("ColumnVolume", "");
	Infragistics.Win.UltraWinToolbars.StateButtonTool stateButtonTool12 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("ColumnNumber", "");
	Infragistics.Win.UltraWinToolbars.StateButtonTool stateButtonTool13 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("ColumnPageRange", "");
	Infragistics.Win.UltraWinToolbars.StateButtonTool stateButtonTool14 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("ColumnDoi", "");
	Infragistics.Win.UltraWinToolbars.StateButtonTool stateButtonTool15 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("ColumnOnlineAddress", "");
	Infragistics.Win.UltraWinToolbars.StateButtonTool stateButtonTool16 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("ColumnEdition", "");
	Infragistics.Win.UltraWinToolbars.StateButtonTool stateButtonTool17 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("ColumnPlaceOfPublication", "");
	Infragistics.Win.UltraWinToolbars.StateButtonTool stateButtonTool18 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("ColumnPublishers", "");
	Infragistics.Win.UltraWinToolbars.StateButtonTool stateButtonTool19 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("ColumnIsbn", "");
	Infragistics.Win.UltraWinToolbars.StateButtonTool stateButtonTool20 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("ColumnLocations", "");
	Infragistics.Win.UltraWinToolbars.StateButtonTool stateButtonTool21 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("ColumnPrice", "");
	Infragistics.Win.UltraWinToolbars.StateButtonTool stateButtonTool22 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("ColumnRating", "");
	Infragistics.Win.UltraWinToolbars.StateButtonTool stateButtonTool23 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("ColumnModifiedBy", "");
	Infragistics.Win.UltraWinToolbars.StateButtonTool stateButtonTool24 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("ColumnModifiedOn", "");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool15Cs = new Infragistics.Win.UltraWinToolbars.ButtonTool("ViewColumns");
	Infragistics.Win.UltraWinToolbars.StateButtonTool stateButtonTool25 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("ColumnShortTitle", "");
	Infragistics.Win.UltraWinToolbars.StateButtonTool stateButtonTool26 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("ColumnAuthorsOrEditorsOrOrganizations", "");
	Infragistics.Win.UltraWinToolbars.StateButtonTool stateButtonTool27 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("YearResolved", "");
	Infragistics.Win.UltraWinToolbars.StateButtonTool stateButtonTool28 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("ColumnSubtitle", "");
	Infragistics.Win.UltraWinToolbars.StateButtonTool stateButtonTool29 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("ColumnReferenceType", "");
	Infragistics.Win.UltraWinToolbars.StateButtonTool stateButtonTool30 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("ColumnEdition", "");
	Infragistics.Win.UltraWinToolbars.StateButtonTool stateButtonTool31 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("ColumnPlaceOfPublication", "");
	Infragistics.Win.UltraWinToolbars.StateButtonTool stateButtonTool32 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("ColumnPublishers", "");
	Infragistics.Win.UltraWinToolbars.StateButtonTool stateButtonTool33 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("ColumnIsbn", "");
	Infragistics.Win.UltraWinToolbars.StateButtonTool stateButtonTool34 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("ColumnPeriodical", "");
	Infragistics.Win.UltraWinToolbars.StateButtonTool stateButtonTool35 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("ColumnDoi", "");
	Infragistics.Win.UltraWinToolbars.StateButtonTool stateButtonTool36 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("ColumnVolume", "");
	Infragistics.Win.UltraWinToolbars.StateButtonTool stateButtonTool37 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("ColumnNumber", "");
	Infragistics.Win.UltraWinToolbars.StateButtonTool stateButtonTool38 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("ColumnDate", "");
	Infragistics.Win.UltraWinToolbars.StateButtonTool stateButtonTool39 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("ColumnPageRange", "");
	Infragistics.Win.UltraWinToolbars.StateButtonTool stateButtonTool40 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("ColumnOnlineAddress", "");
	Infragistics.Win.UltraWinToolbars.StateButtonTool stateButtonTool41 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("ColumnRating", "");
	Infragistics.Win.UltraWinToolbars.StateButtonTool stateButtonTool42 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("ColumnPrice", "");
	Infragistics.Win.UltraWinToolbars.StateButtonTool stateButtonTool43 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("ColumnLocations", "");
	Infragistics.Win.UltraWinToolbars.StateButtonTool stateButtonTool44 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("ColumnModifiedBy", "");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool22Cs = new Infragistics.Win.UltraWinToolbars.ButtonTool("HideColumn");
	Infragistics.Win.UltraWinToolbars.LabelTool labelTool1Cs = new Infragistics.Win.UltraWinToolbars.LabelTool("ShowHideCommonColumns");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool13455 = new Infragistics.Win.UltraWinToolbars.ButtonTool("PrintTable");
	Infragistics.Win.UltraWinToolbars.StateButtonTool stateButtonTool45 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("ColumnModifiedOn", "");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool79 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Cut");
	Infragistics.Win.Appearance appearance44 = new Infragistics.Win.Appearance();
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool123 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Print");
	Infragistics.Win.Appearance appearance25 = new Infragistics.Win.Appearance();
	System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ZenlaNia.Garvetro.Shell.ReferenceGridForm));
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool1245 = new Infragistics.Win.UltraWinToolbars.ButtonTool("PrintSpecial");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool124 = new Infragistics.Win.UltraWinToolbars.ButtonTool("PrintToFile");
	Infragistics.Win.Appearance appearance38 = new Infragistics.Win.Appearance();
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool125 = new Infragistics.Win.UltraWinToolbars.ButtonTool("PrintToFileSpecial");
	Infragistics.Win.UltraWinToolbars.PopupMenuTool popupMenuTool35 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("PrintMenu");
	Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool1233 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Print");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool13456 = new Infragistics.Win.UltraWinToolbars.ButtonTool("PrintSpecial");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool1234555 = new Infragistics.Win.UltraWinToolbars.ButtonTool("PrintTable");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool12344 = new Infragistics.Win.UltraWinToolbars.ButtonTool("PrintToFile");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool12345 = new Infragistics.Win.UltraWinToolbars.ButtonTool("PrintToFileSpecial");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool71Cs = new Infragistics.Win.UltraWinToolbars.ButtonTool("AllowUpdate");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool123344 = new Infragistics.Win.UltraWinToolbars.ButtonTool("QuickSearch");
	Infragistics.Win.Appearance appearance14 = new Infragistics.Win.Appearance();
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool137 = new Infragistics.Win.UltraWinToolbars.ButtonTool("EditItem");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool58Cs = new Infragistics.Win.UltraWinToolbars.ButtonTool("ShowGroupList");
	Infragistics.Win.Appearance appearance22Cs = new Infragistics.Win.Appearance();
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool108Cs = new Infragistics.Win.UltraWinToolbars.ButtonTool("BatchApplyGroups");
	Infragistics.Win.Appearance appearance27Cs = new Infragistics.Win.Appearance();
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool110Cs = new Infragistics.Win.UltraWinToolbars.ButtonTool("BatchRemoveGroups");
	Infragistics.Win.Appearance appearance28 = new Infragistics.Win.Appearance();
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool142 = new Infragistics.Win.UltraWinToolbars.ButtonTool("LookupFullText");
	Infragistics.Win.Appearance appearance17 = new Infragistics.Win.Appearance();
	Infragistics.Win.UltraWinToolbars.PopupMenuTool popupMenuTool22344 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("CitationPlaceholderMenu");
	Infragistics.Win.Appearance appearance45 = new Infragistics.Win.Appearance();
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool3645 = new Infragistics.Win.UltraWinToolbars.ButtonTool("CopyPlaceholder");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool1452 = new Infragistics.Win.UltraWinToolbars.ButtonTool("InsertPlaceholder");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool3844 = new Infragistics.Win.UltraWinToolbars.ButtonTool("InsertPlaceholderAsFootnote");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool1454 = new Infragistics.Win.UltraWinToolbars.ButtonTool("InsertPlaceholder");
	Infragistics.Win.Appearance appearance16 = new Infragistics.Win.Appearance();
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool38447 = new Infragistics.Win.UltraWinToolbars.ButtonTool("InsertPlaceholderAsFootnote");
	Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool36456 = new Infragistics.Win.UltraWinToolbars.ButtonTool("CopyPlaceholder");
	Infragistics.Win.UltraWinGrid.UltraGridBand gridBand0 = new Infragistics.Win.UltraWinGrid.UltraGridBand("ReferenceTableDisplayItem", -1);
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn360 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Abstract");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn361 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("AccessDate");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn362 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("SourceEntityLinks");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn363 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Additions");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn364 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Affiliation");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn365 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("ArxivId");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn366 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Authors");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn367 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("AuthorsOrEditorsOrOrganizations", -1, null, 0, Infragistics.Win.UltraWinGrid.SortIndicator.Ascending, false);
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn368 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("BibTeXKey");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn369 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Categories");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn370 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("CitationKey");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn371 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Collaborators");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn372 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Cover");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn373 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("CreatedBy");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn374 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("CreatedOn");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn375 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("CustomField1");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn376 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("CustomField2");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn377 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("CustomField3");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn378 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("CustomField4");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn379 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("CustomField5");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn380 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("CustomField6");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn381 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("CustomField7");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn382 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("CustomField8");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn383 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("CustomField9");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn384 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Date");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn385 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Date2");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn386 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Doi");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn387 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Edition");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn388 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("EditionNumberResolved");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn389 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Editors");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn390 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Eissn");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn391 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Evaluation");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn392 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("GroupByAccessDate");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn393 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("GroupByAuthors");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn394 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("GroupByAuthorsOrEditorsOrOrganizations");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn395 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("GroupByCategories");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn396 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("GroupByCollaborators");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn397 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("GroupByCover");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn398 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("GroupByDate");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn399 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("GroupByDate2");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn400 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("GroupByEditors");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn401 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("GroupByGroups");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn402 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("GroupByKeywords");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn403 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("GroupByLocations");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn404 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("GroupByLocationsElectronic");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn405 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("GroupByLocationsInLibrary");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn406 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("GroupByLocationsInPrivateCollection");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn407 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("GroupByOnlineAddress");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn408 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("GroupByOrganizations");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn409 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("GroupByOriginalCheckedBy");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn410 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("GroupByOriginalPublication");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn411 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("GroupByOthersInvolved");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn412 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("GroupByPublishers");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn413 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("GroupByTasks");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn414 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("GroupByTranslators");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn415 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("GroupByYear");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn416 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("GroupByYearResolved");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn417 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Groups");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn418 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("HasAttachment");
	Infragistics.Win.Appearance appearance40 = new Infragistics.Win.Appearance();
	Infragistics.Win.Appearance appearance48 = new Infragistics.Win.Appearance();
	Infragistics.Win.Appearance appearance49 = new Infragistics.Win.Appearance();
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn419 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("HasLabel1");
	Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
	Infragistics.Win.Appearance appearance43 = new Infragistics.Win.Appearance();
	Infragistics.Win.Appearance appearance50 = new Infragistics.Win.Appearance();
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn420 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("HasLabel2");
	Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
	Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
	Infragistics.Win.Appearance appearance8 = new Infragistics.Win.Appearance();
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn421 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Isbn");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn422 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("ISSN");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn423 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Keywords");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn424 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Language");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn425 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Library");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn426 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Locations");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn427 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("LocationsElectronic");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn428 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("LocationsInLibrary");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn429 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("LocationsInPrivateCollection");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn430 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("LocationsInLibraryCallNumber");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn431 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("LocationsInPrivateCollectionAddress");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn432 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("LocationsInPrivateCollectionCallNumber");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn433 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("ModifiedBy");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn434 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("ModifiedOn");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn435 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Notes");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn436 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Number");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn437 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("NumberOfVolumes");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn438 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("OnlineAddress");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn439 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Organizations");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn440 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("OriginalCheckedBy");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn441 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("OriginalPublication");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn442 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("OthersInvolved");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn443 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("PageCount");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn444 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("PageRange");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn445 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("ParallelTitle");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn446 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("ParentReference");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn447 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("TargetEntityLinks");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn448 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Periodical");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn449 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("PlaceOfPublication");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn450 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("PmcId");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn451 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Price");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn452 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Publishers");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn453 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("PubMedId");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn454 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Rating");
	Infragistics.Win.Appearance appearance32 = new Infragistics.Win.Appearance();
	Infragistics.Win.Appearance appearance39 = new Infragistics.Win.Appearance();
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn455 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("ReferenceType");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn456 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("SeriesTitle");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn457 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("SeriesTitleEditors");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn458 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("ShortTitle");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn459 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("SourceOfBibliographicInformation");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn460 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("SpecificField1");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn461 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("SpecificField2");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn462 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("SpecificField3");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn463 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("SpecificField4");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn464 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("SpecificField5");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn465 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("SpecificField6");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn466 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("SpecificField7");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn467 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("StorageMedium");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn468 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Subtitle");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn469 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("TableOfContents");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn470 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Tasks");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn471 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("TextLinks");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn472 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Title");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn473 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("TitleInOtherLanguages");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn474 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("TitleSupplement");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn475 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("TranslatedTitle");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn476 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Translators");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn477 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("UniformTitle");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn478 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Volume");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn479 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Year");
	Infragistics.Win.UltraWinGrid.UltraGridColumn gridColumn480 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("YearResolved");
	Infragistics.Win.Appearance appearance46 = new Infragistics.Win.Appearance();
	Infragistics.Win.Appearance appearance12 = new Infragistics.Win.Appearance();
	Infragistics.Win.Appearance appearance6 = new Infragistics.Win.Appearance();
	Infragistics.Win.UltraWinScrollBar.ScrollBarLook scrollBarLook1 = new Infragistics.Win.UltraWinScrollBar.ScrollBarLook();
	Infragistics.Win.UltraWinStatusBar.UltraStatusPanel ultraStatusPanel1 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
	Infragistics.Win.Appearance appearance13 = new Infragistics.Win.Appearance();
	Infragistics.Win.UltraWinStatusBar.UltraStatusPanel ultraStatusPanel2 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
	Infragistics.Win.UltraWinStatusBar.UltraStatusPanel ultraStatusPanel3 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
	Infragistics.Win.UltraWinStatusBar.UltraStatusPanel ultraStatusPanel4 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
	toolbarsManager = new ZenlaNia.Controls.ToolbarsManager(components);
	redrawPanel = new System.Windows.Forms.Panel();
	ReferenceGridForm_Fill_Panel = new System.Windows.Forms.Panel();
	mainGrid = new ZenlaNia.Controls.UltraGrid();
	gridBindingSource = new System.Windows.Forms.BindingSource(components);
	statusBar = new Infragistics.Win.UltraWinStatusBar.UltraStatusBar();
	_redrawPanel_Toolbars_Dock_Area_Left = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
	_redrawPanel_Toolbars_Dock_Area_Right = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
	_redrawPanel_Toolbars_Dock_Area_Bottom = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
	_redrawPanel_Toolbars_Dock_Area_Top = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
	gridExcelExporter = new Infragistics.Win.UltraWinGrid.ExcelExport.UltraGridExcelExporter(components);
	((System.ComponentModel.ISupportInitialize)(toolbarsManager)).BeginInit();
	redrawPanel.SuspendLayout();
	ReferenceGridForm_Fill_Panel.SuspendLayout();
	((System.ComponentModel.ISupportInitialize)(mainGrid)).BeginInit();
	((System.ComponentModel.ISupportInitialize)(gridBindingSource)).BeginInit();
	((System.ComponentModel.ISupportInitialize)(statusBar)).BeginInit();
	this.SuspendLayout();
	// 
	// toolbarsManager
	// 
	this.toolbarsManager.DesignerFlags = 1;
	this.toolbarsManager.DockWithinContainer = this.redrawPanel;
	Infragistics.Win.UltraWinToolbars.OptionSet optionSet1 = new Infragistics.Win.UltraWinToolbars.OptionSet("ColorScheme");
	optionSet1.AllowAllUp = false;
	this.toolbarsManager.OptionSets.Add(optionSet1);
	this.toolbarsManager.ShowFullMenusDelay = 500;
	ultraToolbar1.DockedColumn = 0;
	ultraToolbar1.DockedRow = 0;
	ultraToolbar1.IsMainMenuBar = true;
	ultraToolbar1.NonInheritedTools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            popupMenuTool1,
            popupMenuTool2,
            popupMenuTool3,
            popupMenuTool4,
            popupMenuTool5,
            popupMenuTool6});
	ultraToolbar1.Text = "Menu";
	ultraToolbar2.DockedColumn = 0;
	ultraToolbar2.DockedRow = 1;
	buttonTool5.InstanceProps.IsFirstInGroup = true;
	buttonTool14.InstanceProps.IsFirstInGroup = true;
	buttonTool19.InstanceProps.IsFirstInGroup = true;
	popupMenuTool7.InstanceProps.IsFirstInGroup = true;
	popupMenuTool8.InstanceProps.IsFirstInGroup = true;
	buttonTool6.InstanceProps.IsFirstInGroup = true;
	ultraToolbar2.NonInheritedTools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            buttonTool5,
            buttonTool16,
            buttonTool14,
            buttonTool19,
            buttonTool37,
            popupMenuTool7,
            buttonTool2,
            popupMenuTool8,
            buttonTool6});
	ultraToolbar2.Settings.FillEntireRow = Infragistics.Win.DefaultableBoolean.True;
	ultraToolbar2.Text = "Standard";
	ultraToolbar3.DockedColumn = 0;
	ultraToolbar3.DockedRow = 2;
	ultraToolbar3.NonInheritedTools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            popupMenuTool9});
	ultraToolbar3.ShowInToolbarList = false;
	ultraToolbar3.Text = "Kontextmenüs";
	ultraToolbar3.Visible = false;
	this.toolbarsManager.Toolbars.AddRange(new Infragistics.Win.UltraWinToolbars.UltraToolbar[] {
            ultraToolbar1,
            ultraToolbar2,
            ultraToolbar3});
	popupMenuTool10.SharedPropsInternal.Caption = "FileMenu";
	popupMenuTool12.InstanceProps.IsFirstInGroup = true;
	buttonTool3.InstanceProps.IsFirstInGroup = true;
	popupMenuTool10.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            popupMenuTool11,
            buttonTool1,
            popupMenuTool12,
            buttonTool3});
	popupMenuTool13.SharedPropsInternal.Caption = "EditMenu";
	buttonTool7.InstanceProps.IsFirstInGroup = true;
	buttonTool11.InstanceProps.IsFirstInGroup = true;
	buttonTool43.InstanceProps.IsFirstInGroup = true;
	popupMenuTool16.InstanceProps.IsFirstInGroup = true;
	popupMenuTool13.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            buttonTool7,
            buttonTool8,
            buttonTool10,
            buttonTool11,
            buttonTool13,
            buttonTool43,
            popupMenuTool16,
            popupMenuTool31});
	popupMenuTool17.SharedPropsInternal.Caption = "ViewMenu";
	buttonTool15.InstanceProps.IsFirstInGroup = true;
	stateButtonTool1.MenuDisplayStyle = Infragistics.Win.UltraWinToolbars.StateButtonMenuDisplayStyle.DisplayCheckmark;
	buttonTool22.InstanceProps.IsFirstInGroup = true;
	popupMenuTool17.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            buttonTool15,
            buttonTool17,
            stateButtonTool1,
            buttonTool18,
            buttonTool20,
            buttonTool22});
	popupMenuTool18.SharedPropsInternal.Caption = "ReferencesMenu";
	buttonTool35.InstanceProps.IsFirstInGroup = true;
	buttonTool39.InstanceProps.IsFirstInGroup = true;
	buttonTool40.InstanceProps.IsFirstInGroup = true;
	buttonTool46.InstanceProps.IsFirstInGroup = true;
	popupMenuTool27.InstanceProps.IsFirstInGroup = true;
	buttonTool28.InstanceProps.IsFirstInGroup = true;
	popupMenuTool18.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            buttonTool35,
            buttonTool36,
            buttonTool39,
            buttonTool40,
            popupMenuTool23,
            buttonTool46,
            buttonTool49,
            popupMenuTool27,
            buttonTool28,
            buttonTool30});
	buttonTool32.SharedPropsInternal.Caption = "ExportReferences";
	appearance26.Image = global::ZenlaNia.Garvetro.Shell.Properties.Resources.Delete;
	buttonTool42.SharedPropsInternal.AppearancesSmall.Appearance = appearance26;
	buttonTool42.SharedPropsInternal.Caption = "Delete";
	buttonTool42.SharedPropsInternal.Shortcut = System.Windows.Forms.Shortcut.Del;
	appearance10.Image = global::ZenlaNia.Garvetro.Shell.Properties.Resources.Label1;
	buttonTool67.SharedPropsInternal.AppearancesSmall.Appearance = appearance10;
	buttonTool67.SharedPropsInternal.Caption = "SetLabel1";
	buttonTool67.SharedPropsInternal.Shortcut = System.Windows.Forms.Shortcut.Ctrl0;
	appearance27.Image = global::ZenlaNia.Garvetro.Shell.Properties.Resources.Label1White;
	buttonTool69.SharedPropsInternal.AppearancesSmall.Appearance = appearance27;
	buttonTool69.SharedPropsInternal.Caption = "RemoveLabel1";
	appearance36.Image = global::ZenlaNia.Garvetro.Shell.Properties.Resources.Label2;
	buttonTool71.SharedPropsInternal.AppearancesSmall.Appearance = appearance36;
	buttonTool71.SharedPropsInternal.Caption = "SetLabel2";
	buttonTool71.SharedPropsInternal.Shortcut = System.Windows.Forms.Shortcut.Ctrl9;
	appearance9.Image = global::ZenlaNia.Garvetro.Shell.Properties.Resources.Label2White;
	buttonTool73.SharedPropsInternal.AppearancesSmall.Appearance = appearance9;
	buttonTool73.SharedPropsInternal.Caption = "RemoveLabel2";
	buttonTool84.SharedPropsInternal.Caption = "SelectAll";
	buttonTool84.SharedPropsInternal.Shortcut = System.Windows.Forms.Shortcut.CtrlA;
	popupMenuTool15.SharedPropsInternal.Caption = "ContextMenu";
	buttonTool29.InstanceProps.IsFirstInGroup = true;
	popupMenuTool24.InstanceProps.IsFirstInGroup = true;
	buttonTool33.InstanceProps.IsFirstInGroup = true;
	popupMenuTool28.InstanceProps.IsFirstInGroup = true;
	buttonTool31.InstanceProps.IsFirstInGroup = true;
	buttonTool4.InstanceProps.IsFirstInGroup = true;
	popupMenuTool15.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            popupMenuTool22,
            buttonTool29,
            popupMenuTool24,
            buttonTool33,
            popupMenuTool28,
            buttonTool31,
            buttonTool4});
	appearance41.Image = global::ZenlaNia.Garvetro.Shell.Properties.Resources.ColumnsAddRemove;
	buttonTool38.SharedPropsInternal.AppearancesSmall.Appearance = appearance41;
	buttonTool38.SharedPropsInternal.Caption = "ViewColumns";
	buttonTool38.SharedPropsInternal.DisplayStyle = Infragistics.Win.UltraWinToolbars.ToolDisplayStyle.ImageOnlyOnToolbars;
	buttonTool70.SharedPropsInternal.Caption = "RemoveAllLabels1";
	buttonTool72.SharedPropsInternal.Caption = "RemoveAllLabels2";
	buttonTool0.SharedPropsInternal.Caption = "ReferencesDuplicate";
	listTool1.MoreItemsText = "Weitere...";
	listTool1.SharedPropsInternal.Caption = "WindowList";
	popupMenuTool26.SharedPropsInternal.Caption = "WindowMenu";
	popupMenuTool26.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            listTool2});
	appearance15.Image = global::ZenlaNia.Garvetro.Shell.Properties.Resources.Excel;
	buttonTool3333.SharedPropsInternal.AppearancesSmall.Appearance = appearance15;
	buttonTool3333.SharedPropsInternal.Caption = "ReferencesExportToExcel";
	popupMenuTool25.SharedPropsInternal.Caption = "Label1Menu";
	popupMenuTool25.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            buttonTool63,
            buttonTool64,
            buttonTool65});
	popupMenuTool21.SharedPropsInternal.Caption = "Label2Menu";
	buttonTool66.InstanceProps.IsFirstInGroup = true;
	popupMenuTool21.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            buttonTool66,
            buttonTool68,
            buttonTool83});
	buttonTool47.SharedPropsInternal.Caption = "FilterDuplicates";
	buttonTool48.SharedPropsInternal.Caption = "ShowDuplicateSettingsDialog";
	appearance30.Image = global::ZenlaNia.Garvetro.Shell.Properties.Resources.SearchMagnifier;
	buttonTool41.SharedPropsInternal.AppearancesSmall.Appearance = appearance30;
	buttonTool41.SharedPropsInternal.Caption = "Search";
	buttonTool41.SharedPropsInternal.DisplayStyle = Infragistics.Win.UltraWinToolbars.ToolDisplayStyle.ImageOnlyOnToolbars;
	buttonTool41.SharedPropsInternal.Shortcut = System.Windows.Forms.Shortcut.CtrlF;
	buttonTool45.SharedPropsInternal.Caption = "CopyOrMoveReferencesToProject";
	appearance37.Image = global::ZenlaNia.Garvetro.Shell.Properties.Resources.Copy;
	buttonTool9.SharedPropsInternal.AppearancesSmall.Appearance = appearance37;
	buttonTool9.SharedPropsInternal.Caption = "Copy";
	buttonTool9.SharedPropsInternal.Shortcut = System.Windows.Forms.Shortcut.CtrlC;
	buttonTool24.SharedPropsInternal.Caption = "Close";
	buttonTool26.SharedPropsInternal.Caption = "Duplicate";
	appearance7.Image = global::ZenlaNia.Garvetro.Shell.Properties.Resources.Library;
	buttonTool50.SharedPropsInternal.AppearancesSmall.Appearance = appearance7;
	buttonTool50.SharedPropsInternal.Caption = "ShowLibraryList";
	appearance31.Image = global::ZenlaNia.Garvetro.Shell.Properties.Resources.Person;
	buttonTool51.SharedPropsInternal.AppearancesSmall.Appearance = appearance31;
	buttonTool51.SharedPropsInternal.Caption = "ShowPersonList";
	appearance22.Image = global::ZenlaNia.Garvetro.Shell.Properties.Resources.SeriesTitle;
	buttonTool52.SharedPropsInternal.AppearancesSmall.Appearance = appearance22;
	buttonTool52.SharedPropsInternal.Caption = "ShowSeriesTitleList";
	appearance35.Image = global::ZenlaNia.Garvetro.Shell.Properties.Resources.Keyword;
	buttonTool53.SharedPropsInternal.AppearancesSmall.Appearance = appearance35;
	buttonTool53.SharedPropsInternal.Caption = "ShowKeywordList";
	appearance24.Image = global::ZenlaNia.Garvetro.Shell.Properties.Resources.Publisher;
	buttonTool54.SharedPropsInternal.AppearancesSmall.Appearance = appearance24;
	buttonTool54.SharedPropsInternal.Caption = "ShowPublisherList";
	appearance18.Image = global::ZenlaNia.Garvetro.Shell.Properties.Resources.Periodical;
	buttonTool55.SharedPropsInternal.AppearancesSmall.Appearance = appearance18;
	buttonTool55.SharedPropsInternal.Caption = "ShowPeriodicalList";
	popupMenuTool30.SharedPropsInternal.Caption = "ListsMenu";
	buttonTool56.InstanceProps.IsFirstInGroup = true;
	popupMenuTool30.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            buttonTool56,
            buttonTool57,
            buttonTool58,
            buttonTool59,
            buttonTool60,
            buttonTool61,
            buttonTool62,
            buttonTool76});
	buttonTool74.SharedPropsInternal.Caption = "OpenUrlLink";
	appearance11.Image = global::ZenlaNia.Garvetro.Shell.Properties.Resources.KeywordAdd;
	buttonTool75.SharedPropsInternal.AppearancesSmall.Appearance = appearance11;
	buttonTool75.SharedPropsInternal.Caption = "BatchApplyKeywords";
	appearance47.Image = global::ZenlaNia.Garvetro.Shell.Properties.Resources.CategoryAdd;
	buttonTool100.SharedPropsInternal.AppearancesSmall.Appearance = appearance47;
	buttonTool100.SharedPropsInternal.Caption = "BatchAssignCategories";
	popupMenuTool34.SharedPropsInternal.Caption = "BatchModifyMenu";
	buttonTool107.InstanceProps.IsFirstInGroup = true;
	buttonTool109.InstanceProps.IsFirstInGroup = true;
	buttonTool111.InstanceProps.IsFirstInGroup = true;
	buttonTool112.InstanceProps.IsFirstInGroup = true;
	popupMenuTool34.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            buttonTool105,
            buttonTool106,
            buttonTool107,
            buttonTool108,
            buttonTool109,
            buttonTool110,
            buttonTool111,
            buttonTool112});
	appearance51.Image = global::ZenlaNia.Garvetro.Shell.Properties.Resources.ReferenceTaskAdd;
	buttonTool104.SharedPropsInternal.AppearancesSmall.Appearance = appearance51;
	buttonTool104.SharedPropsInternal.Caption = "BatchAddTask";
	appearance23.Image = global::ZenlaNia.Garvetro.Shell.Properties.Resources.Paste;
	buttonTool4333.SharedPropsInternal.AppearancesSmall.Appearance = appearance23;
	buttonTool4333.SharedPropsInternal.Caption = "Paste";
	buttonTool4333.SharedPropsInternal.Enabled = false;
	buttonTool4333.SharedPropsInternal.Shortcut = System.Windows.Forms.Shortcut.CtrlV;
	appearance29.Image = global::ZenlaNia.Garvetro.Shell.Properties.Resources.CategoryDelete;
	buttonTool106Cs.SharedPropsInternal.AppearancesSmall.Appearance = appearance29;
	buttonTool106Cs.SharedPropsInternal.Caption = "BatchRemoveCategories";
	appearance34.Image = global::ZenlaNia.Garvetro.Shell.Properties.Resources.KeywordDelete;
	buttonTool108333.SharedPropsInternal.AppearancesSmall.Appearance = appearance34;
	buttonTool108333.SharedPropsInternal.Caption = "BatchRemoveKeywords";
	stateButtonTool2.MenuDisplayStyle = Infragistics.Win.UltraWinToolbars.StateButtonMenuDisplayStyle.DisplayCheckmark;
	stateButtonTool2.SharedPropsInternal.Caption = "ViewGroupByBox";
	appearance19.Image = global::ZenlaNia.Garvetro.Shell.Properties.Resources.Refresh;
	buttonTool14344.SharedPropsInternal.AppearancesSmall.Appearance = appearance19;
	buttonTool14344.SharedPropsInternal.Caption = "ViewRefresh";
	buttonTool14344.SharedPropsInternal.DisplayStyle = Infragistics.Win.UltraWinToolbars.ToolDisplayStyle.ImageOnlyOnToolbars;
	buttonTool14344.SharedPropsInternal.Shortcut = System.Windows.Forms.Shortcut.F5;
	appearance21.Image = global::ZenlaNia.Garvetro.Shell.Properties.Resources.GroupBox;
	buttonTool645.SharedPropsInternal.AppearancesSmall.Appearance = appearance21;
	buttonTool645.SharedPropsInternal.Caption = "ViewGroups";
	buttonTool645.SharedPropsInternal.DisplayStyle = Infragistics.Win.UltraWinToolbars.ToolDisplayStyle.ImageOnlyOnToolbars;
	appearance42.Image = global::ZenlaNia.Garvetro.Shell.Properties.Resources.LocationPrivateCollectionAdd;
	buttonTool54445.SharedPropsInternal.AppearancesSmall.Appearance = appearance42;
	buttonTool54445.SharedPropsInternal.Caption = "BatchAddPrivateCollectionLocation";
	buttonTool14344445.SharedPropsInternal.Caption = "ViewGroupsExpandAll";
	buttonTool12.SharedPropsInternal.Caption = "ViewGroupsCollapseAll";
	popupMenuTool19.SharedPropsInternal.Caption = "ReferencesFilterMenu";
	buttonTool16Cs.InstanceProps.IsFirstInGroup = true;
	popupMenuTool19.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            buttonTool16Cs,
            buttonTool1622,
            buttonTool183,
            buttonTool19Cs});
	appearance33.Image = global::ZenlaNia.Garvetro.Shell.Properties.Resources.CancelSelection;
	buttonTool16Cs344.SharedPropsInternal.AppearancesSmall.Appearance = appearance33;
	buttonTool16Cs344.SharedPropsInternal.Caption = "ClearFilter";
	buttonTool18344.SharedPropsInternal.Caption = "InvertFilter";
	buttonTool16Cs2.SharedPropsInternal.Caption = "RemoveSelectedReferencesFromFilter";
	buttonTool16Cs22.SharedPropsInternal.Caption = "FilterBySelectedReferences";
	buttonTool39Cs.SharedPropsInternal.Caption = "ShowReferenceTypeSelectionDialog";
	buttonTool39Cs.SharedPropsInternal.Shortcut = System.Windows.Forms.Shortcut.CtrlR;
	appearance3.Image = global::ZenlaNia.Garvetro.Shell.Properties.Resources.Category;
	buttonTool56Cs.SharedPropsInternal.AppearancesSmall.Appearance = appearance3;
	buttonTool56Cs.SharedPropsInternal.Caption = "ShowCategoryList";
	popupMenuTool11344.DropDownArrowStyle = Infragistics.Win.UltraWinToolbars.DropDownArrowStyle.Segmented;
	popupMenuTool11344.SharedPropsInternal.Caption = "ExportReferencesMenu";
	buttonTool44.InstanceProps.IsFirstInGroup = true;
	popupMenuTool11344.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            listTool5,
            buttonTool32344,
            buttonTool44});
	listTool5344.SharedPropsInternal.Caption = "SavedExportDataExchangePropertyList";
	buttonTool4444.SharedPropsInternal.Caption = "CustomizeSavedExportDataExchangeProperties";
	stateButtonTool3.MenuDisplayStyle = Infragistics.Win.UltraWinToolbars.StateButtonMenuDisplayStyle.DisplayCheckmark;
	stateButtonTool3.SharedPropsInternal.Caption = "ColumnTitle";
	popupMenuTool20.SharedPropsInternal.Caption = "ColumnsMenu";
	labelTool1.InstanceProps.IsFirstInGroup = true;
	stateButtonTool8.MenuDisplayStyle = Infragistics.Win.UltraWinToolbars.StateButtonMenuDisplayStyle.DisplayCheckmark;
	buttonTool15Cs.InstanceProps.IsFirstInGroup = true;
	popupMenuTool20.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            buttonTool22222,
            labelTool1,
            stateButtonTool4,
            stateButtonTool5,
            stateButtonTool6,
            stateButtonTool7,
            stateButtonTool8,
            stateButtonTool9,
            stateButtonTool10,
            stateButtonTool11,
            stateButtonTool12,
            stateButtonTool13,
            stateButtonTool14,
            stateButtonTool15,
            stateButtonTool16,
            stateButtonTool17,
            stateButtonTool18,
            stateButtonTool19,
            stateButtonTool20,
            stateButtonTool21,
            stateButtonTool22,
            stateButtonTool23,
            stateButtonTool24,
            buttonTool15Cs});
	stateButtonTool25.SharedPropsInternal.Caption = "ColumnShortTitle";
	stateButtonTool26.SharedPropsInternal.Caption = "ColumnAuthorsOrEditorsOrOrganizations";
	stateButtonTool27.SharedPropsInternal.Caption = "YearResolved";
	stateButtonTool28.SharedPropsInternal.Caption = "ColumnSubtitle";
	stateButtonTool29.SharedPropsInternal.Caption = "ColumnReferenceType";
	stateButtonTool30.SharedPropsInternal.Caption = "ColumnEdition";
	stateButtonTool31.SharedPropsInternal.Caption = "ColumnPlaceOfPublication";
	stateButtonTool32.SharedPropsInternal.Caption = "ColumnPublishers";
	stateButtonTool33.SharedPropsInternal.Caption = "ColumnIsbn";
	stateButtonTool34.SharedPropsInternal.Caption = "ColumnPeriodical";
	stateButtonTool35.SharedPropsInternal.Caption = "ColumnDoi";
	stateButtonTool36.SharedPropsInternal.Caption = "ColumnVolume";
	stateButtonTool37.SharedPropsInternal.Caption = "ColumnNumber";
	stateButtonTool38.SharedPropsInternal.Caption = "ColumnDate";
	stateButtonTool39.SharedPropsInternal.Caption = "ColumnPageRange";
	stateButtonTool40.SharedPropsInternal.Caption = "ColumnOnlineAddress";
	stateButtonTool41.SharedPropsInternal.Caption = "ColumnRating";
	stateButtonTool42.SharedPropsInternal.Caption = "ColumnPrice";
	stateButtonTool43.SharedPropsInternal.Caption = "ColumnLocations";
	stateButtonTool44.SharedPropsInternal.Caption = "ColumnModifiedBy";
	buttonTool22Cs.SharedPropsInternal.Caption = "HideColumn";
	labelTool1Cs.SharedPropsInternal.Caption = "ShowHideCommonColumns";
	labelTool1Cs.SharedPropsInternal.Enabled = false;
	buttonTool13455.SharedPropsInternal.Caption = "PrintTable";
	stateButtonTool45.SharedPropsInternal.Caption = "ColumnModifiedOn";
	appearance44.Image = global::ZenlaNia.Garvetro.Shell.Properties.Resources.Cut;
	buttonTool79.SharedPropsInternal.AppearancesSmall.Appearance = appearance44;
	buttonTool79.SharedPropsInternal.Caption = "Cut";
	buttonTool79.SharedPropsInternal.Shortcut = System.Windows.Forms.Shortcut.CtrlX;
	appearance25.Image = global::ZenlaNia.Garvetro.Shell.Properties.Resources.Print;
	buttonTool123.SharedPropsInternal.AppearancesSmall.Appearance = appearance25;
	buttonTool123.SharedPropsInternal.Caption = "Print";
	buttonTool123.SharedPropsInternal.Shortcut = System.Windows.Forms.Shortcut.CtrlP;
	buttonTool1245.SharedPropsInternal.Caption = "PrintSpecial";
	buttonTool1245.SharedPropsInternal.Shortcut = System.Windows.Forms.Shortcut.CtrlShiftP;
	appearance38.Image = global::ZenlaNia.Garvetro.Shell.Properties.Resources.SaveBibliography;
	buttonTool124.SharedPropsInternal.AppearancesSmall.Appearance = appearance38;
	buttonTool124.SharedPropsInternal.Caption = "PrintToFile";
	buttonTool124.SharedPropsInternal.Shortcut = System.Windows.Forms.Shortcut.F12;
	buttonTool125.SharedPropsInternal.Caption = "PrintToFileSpecial";
	buttonTool125.SharedPropsInternal.Shortcut = System.Windows.Forms.Shortcut.ShiftF12;
	appearance1.Image = global::ZenlaNia.Garvetro.Shell.Properties.Resources.Print;
	popupMenuTool35.SharedPropsInternal.AppearancesSmall.Appearance = appearance1;
	popupMenuTool35.SharedPropsInternal.Caption = "PrintMenu";
	popupMenuTool35.SharedPropsInternal.DisplayStyle = Infragistics.Win.UltraWinToolbars.ToolDisplayStyle.ImageOnlyOnToolbars;
	buttonTool12344.InstanceProps.IsFirstInGroup = true;
	popupMenuTool35.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            buttonTool1233,
            buttonTool13456,
            buttonTool1234555,
            buttonTool12344,
            buttonTool12345});
	buttonTool71Cs.SharedPropsInternal.Caption = "AllowUpdate";
	appearance14.Image = global::ZenlaNia.Garvetro.Shell.Properties.Resources.SearchMagnifier;
	buttonTool123344.SharedPropsInternal.AppearancesSmall.Appearance = appearance14;
	buttonTool123344.SharedPropsInternal.Caption = "QuickSearch";
	buttonTool137.SharedPropsInternal.Caption = "EditItem";
	appearance22Cs.Image = global::ZenlaNia.Garvetro.Shell.Properties.Resources.GroupAdd;
	buttonTool58Cs.SharedPropsInternal.AppearancesSmall.Appearance = appearance22Cs;
	buttonTool58Cs.SharedPropsInternal.Caption = "ShowGroupList";
	appearance27Cs.Image = global::ZenlaNia.Garvetro.Shell.Properties.Resources.GroupAdd;
	buttonTool108Cs.SharedPropsInternal.AppearancesSmall.Appearance = appearance27Cs;
	buttonTool108Cs.SharedPropsInternal.Caption = "BatchApplyGroups";
	appearance28.Image = global::ZenlaNia.Garvetro.Shell.Properties.Resources.GroupDelete;
	buttonTool110Cs.SharedPropsInternal.AppearancesSmall.Appearance = appearance28;
	buttonTool110Cs.SharedPropsInternal.Caption = "BatchRemoveGroups";
	appearance17.Image = global::ZenlaNia.Garvetro.Shell.Properties.Resources.FindFullText;
	buttonTool142.SharedPropsInternal.AppearancesSmall.Appearance = appearance17;
	buttonTool142.SharedPropsInternal.Caption = "LookupFullText";
	buttonTool142.SharedPropsInternal.DisplayStyle = Infragistics.Win.UltraWinToolbars.ToolDisplayStyle.ImageOnlyOnToolbars;
	appearance45.Image = global::ZenlaNia.Garvetro.Shell.Properties.Resources.Cite;
	popupMenuTool22344.SharedPropsInternal.AppearancesSmall.Appearance = appearance45;
	popupMenuTool22344.SharedPropsInternal.Caption = "CitationPlaceholderMenu";
	popupMenuTool22344.SharedPropsInternal.DisplayStyle = Infragistics.Win.UltraWinToolbars.ToolDisplayStyle.ImageOnlyOnToolbars;
	popupMenuTool22344.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            buttonTool3645,
            buttonTool1452,
            buttonTool3844});
	appearance16.Image = global::ZenlaNia.Garvetro.Shell.Properties.Resources.InsertPlaceholder;
	buttonTool1454.SharedPropsInternal.AppearancesSmall.Appearance = appearance16;
	buttonTool1454.SharedPropsInternal.Caption = "InsertPlaceholder";
	buttonTool1454.SharedPropsInternal.Shortcut = System.Windows.Forms.Shortcut.CtrlW;
	buttonTool38447.SharedPropsInternal.Caption = "InsertPlaceholderAsFootnote";
	buttonTool38447.SharedPropsInternal.Shortcut = System.Windows.Forms.Shortcut.CtrlShiftW;
	buttonTool36456.SharedPropsInternal.Caption = "CopyPlaceholder";
	this.toolbarsManager.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            popupMenuTool10,
            popupMenuTool13,
            popupMenuTool17,
            popupMenuTool18,
            buttonTool32,
            buttonTool42,
            buttonTool67,
            buttonTool69,
            buttonTool71,
            buttonTool73,
            buttonTool84,
            popupMenuTool15,
            buttonTool38,
            buttonTool70,
            buttonTool72,
            buttonTool0,
            listTool1,
            popupMenuTool26,
            buttonTool3333,
            popupMenuTool25,
            popupMenuTool21,
            buttonTool47,
            buttonTool48,
            buttonTool41,
            buttonTool45,
            buttonTool9,
            buttonTool24,
            buttonTool26,
            buttonTool50,
            buttonTool51,
            buttonTool52,
            buttonTool53,
            buttonTool54,
            buttonTool55,
            popupMenuTool30,
            buttonTool74,
            buttonTool75,
            buttonTool100,
            popupMenuTool34,
            buttonTool104,
            buttonTool4333,
            buttonTool106Cs,
            buttonTool108333,
            stateButtonTool2,
            buttonTool14344,
            buttonTool645,
            buttonTool54445,
            buttonTool14344445,
            buttonTool12,
            popupMenuTool19,
            buttonTool16Cs344,
            buttonTool18344,
            buttonTool16Cs2,
            buttonTool16Cs22,
            buttonTool39Cs,
            buttonTool56Cs,
            popupMenuTool11344,
            listTool5344,
            buttonTool4444,
            stateButtonTool3,
            popupMenuTool20,
            stateButtonTool25,
            stateButtonTool26,
            stateButtonTool27,
            stateButtonTool28,
            stateButtonTool29,
            stateButtonTool30,
            stateButtonTool31,
            stateButtonTool32,
            stateButtonTool33,
            stateButtonTool34,
            stateButtonTool35,
            stateButtonTool36,
            stateButtonTool37,
            stateButtonTool38,
            stateButtonTool39,
            stateButtonTool40,
            stateButtonTool41,
            stateButtonTool42,
            stateButtonTool43,
            stateButtonTool44,
            buttonTool22Cs,
            labelTool1Cs,
            buttonTool13455,
            stateButtonTool45,
            buttonTool79,
            buttonTool123,
            buttonTool1245,
            buttonTool124,
            buttonTool125,
            popupMenuTool35,
            buttonTool71Cs,
            buttonTool123344,
            buttonTool137,
            buttonTool58Cs,
            buttonTool108Cs,
            buttonTool110Cs,
            buttonTool142,
            popupMenuTool22344,
            buttonTool1454,
            buttonTool38447,
            buttonTool36456});
	// 
	// redrawPanel
	// 
	this.redrawPanel.Controls.Add(this.ReferenceGridForm_Fill_Panel);
	this.redrawPanel.Controls.Add(this._redrawPanel_Toolbars_Dock_Area_Left);
	this.redrawPanel.Controls.Add(this._redrawPanel_Toolbars_Dock_Area_Right);
	this.redrawPanel.Controls.Add(this._redrawPanel_Toolbars_Dock_Area_Bottom);
	this.redrawPanel.Controls.Add(this._redrawPanel_Toolbars_Dock_Area_Top);
	this.redrawPanel.Dock = System.Windows.Forms.DockStyle.Fill;
	this.redrawPanel.Location = new System.Drawing.Point(0, 0);
	this.redrawPanel.Name = "redrawPanel";
	this.redrawPanel.Size = new System.Drawing.Size(984, 546);
	this.redrawPanel.TabIndex = 5;
	// 
	// ReferenceGridForm_Fill_Panel
	// 
	this.ReferenceGridForm_Fill_Panel.Controls.Add(this.mainGrid);
	this.ReferenceGridForm_Fill_Panel.Controls.Add(this.statusBar);
	this.ReferenceGridForm_Fill_Panel.Cursor = System.Windows.Forms.Cursors.Default;
	this.ReferenceGridForm_Fill_Panel.Dock = System.Windows.Forms.DockStyle.Fill;
	this.ReferenceGridForm_Fill_Panel.Location = new System.Drawing.Point(0, 77);
	this.ReferenceGridForm_Fill_Panel.Name = "ReferenceGridForm_Fill_Panel";
	this.ReferenceGridForm_Fill_Panel.Size = new System.Drawing.Size(984, 469);
	this.ReferenceGridForm_Fill_Panel.TabIndex = 0;
	// 
	// mainGrid
	// 
	this.mainGrid.DataSource = this.gridBindingSource;
	gridColumn360.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
	gridColumn360.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
	gridColumn360.Header.VisiblePosition = 0;
	gridColumn360.Hidden = true;
	gridColumn360.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn361.Header.VisiblePosition = 1;
	gridColumn361.Hidden = true;
	gridColumn361.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn362.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
	gridColumn362.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
	gridColumn362.Header.VisiblePosition = 2;
	gridColumn363.Header.VisiblePosition = 3;
	gridColumn363.Hidden = true;
	gridColumn363.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn364.Header.VisiblePosition = 4;
	gridColumn365.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
	gridColumn365.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
	gridColumn365.Header.VisiblePosition = 5;
	gridColumn366.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
	gridColumn366.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
	gridColumn366.Header.VisiblePosition = 6;
	gridColumn366.Hidden = true;
	gridColumn366.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn367.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
	gridColumn367.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
	gridColumn367.Header.VisiblePosition = 9;
	gridColumn367.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn367.Width = 220;
	gridColumn368.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
	gridColumn368.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
	gridColumn368.Header.VisiblePosition = 11;
	gridColumn368.Hidden = true;
	gridColumn368.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn369.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
	gridColumn369.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
	gridColumn369.Header.VisiblePosition = 12;
	gridColumn369.Hidden = true;
	gridColumn369.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn370.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
	gridColumn370.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
	gridColumn370.Header.VisiblePosition = 13;
	gridColumn370.Hidden = true;
	gridColumn370.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn371.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
	gridColumn371.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
	gridColumn371.Header.VisiblePosition = 14;
	gridColumn371.Hidden = true;
	gridColumn371.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn372.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
	gridColumn372.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
	gridColumn372.Header.VisiblePosition = 15;
	gridColumn372.Hidden = true;
	gridColumn372.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn373.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
	gridColumn373.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
	gridColumn373.Header.VisiblePosition = 16;
	gridColumn373.Hidden = true;
	gridColumn373.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn374.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
	gridColumn374.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
	gridColumn374.GroupByMode = Infragistics.Win.UltraWinGrid.GroupByMode.OutlookDate;
	gridColumn374.Header.VisiblePosition = 17;
	gridColumn374.Hidden = true;
	gridColumn374.HiddenWhenGroupBy = Infragistics.Win.DefaultableBoolean.False;
	gridColumn374.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn375.Header.VisiblePosition = 18;
	gridColumn375.Hidden = true;
	gridColumn375.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn376.Header.VisiblePosition = 19;
	gridColumn376.Hidden = true;
	gridColumn376.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn377.Header.VisiblePosition = 20;
	gridColumn377.Hidden = true;
	gridColumn377.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn378.Header.VisiblePosition = 21;
	gridColumn378.Hidden = true;
	gridColumn378.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn379.Header.VisiblePosition = 22;
	gridColumn379.Hidden = true;
	gridColumn379.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn380.Header.VisiblePosition = 23;
	gridColumn380.Hidden = true;
	gridColumn380.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn381.Header.VisiblePosition = 24;
	gridColumn381.Hidden = true;
	gridColumn381.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn382.Header.VisiblePosition = 25;
	gridColumn382.Hidden = true;
	gridColumn382.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn383.Header.VisiblePosition = 26;
	gridColumn383.Hidden = true;
	gridColumn383.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn384.Header.VisiblePosition = 27;
	gridColumn384.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn385.Header.VisiblePosition = 34;
	gridColumn385.Hidden = true;
	gridColumn385.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn386.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
	gridColumn386.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
	gridColumn386.Header.VisiblePosition = 36;
	gridColumn386.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn386.Width = 70;
	gridColumn387.Header.VisiblePosition = 38;
	gridColumn387.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn387.Width = 100;
	gridColumn388.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
	gridColumn388.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
	gridColumn388.Header.VisiblePosition = 39;
	gridColumn388.Hidden = true;
	gridColumn388.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn389.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
	gridColumn389.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
	gridColumn389.Header.VisiblePosition = 40;
	gridColumn389.Hidden = true;
	gridColumn389.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn390.Header.VisiblePosition = 31;
	gridColumn391.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
	gridColumn391.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
	gridColumn391.Header.VisiblePosition = 41;
	gridColumn391.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn392.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
	gridColumn392.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
	gridColumn392.GroupByMode = Infragistics.Win.UltraWinGrid.GroupByMode.OutlookDate;
	gridColumn392.Header.VisiblePosition = 43;
	gridColumn392.Hidden = true;
	gridColumn392.HiddenWhenGroupBy = Infragistics.Win.DefaultableBoolean.False;
	gridColumn392.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn393.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
	gridColumn393.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
	gridColumn393.Header.VisiblePosition = 44;
	gridColumn393.Hidden = true;
	gridColumn393.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn394.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
	gridColumn394.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
	gridColumn394.Header.VisiblePosition = 45;
	gridColumn394.Hidden = true;
	gridColumn394.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn395.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
	gridColumn395.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
	gridColumn395.Header.VisiblePosition = 46;
	gridColumn395.Hidden = true;
	gridColumn395.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn396.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
	gridColumn396.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
	gridColumn396.Header.VisiblePosition = 47;
	gridColumn396.Hidden = true;
	gridColumn396.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn397.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
	gridColumn397.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
	gridColumn397.Header.VisiblePosition = 48;
	gridColumn397.Hidden = true;
	gridColumn397.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn398.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
	gridColumn398.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
	gridColumn398.Header.VisiblePosition = 49;
	gridColumn398.Hidden = true;
	gridColumn398.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn399.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
	gridColumn399.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
	gridColumn399.Header.VisiblePosition = 50;
	gridColumn399.Hidden = true;
	gridColumn399.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn400.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
	gridColumn400.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
	gridColumn400.Header.VisiblePosition = 51;
	gridColumn400.Hidden = true;
	gridColumn400.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn401.Header.VisiblePosition = 42;
	gridColumn402.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
	gridColumn402.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
	gridColumn402.Header.VisiblePosition = 52;
	gridColumn402.Hidden = true;
	gridColumn402.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn403.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
	gridColumn403.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
	gridColumn403.Header.VisiblePosition = 53;
	gridColumn403.Hidden = true;
	gridColumn403.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn404.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
	gridColumn404.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
	gridColumn404.Header.VisiblePosition = 54;
	gridColumn404.Hidden = true;
	gridColumn404.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn405.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
	gridColumn405.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
	gridColumn405.Header.VisiblePosition = 55;
	gridColumn405.Hidden = true;
	gridColumn405.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn406.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
	gridColumn406.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
	gridColumn406.Header.VisiblePosition = 57;
	gridColumn406.Hidden = true;
	gridColumn406.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn407.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
	gridColumn407.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
	gridColumn407.Header.VisiblePosition = 60;
	gridColumn407.Hidden = true;
	gridColumn407.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn408.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
	gridColumn408.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
	gridColumn408.Header.VisiblePosition = 61;
	gridColumn408.Hidden = true;
	gridColumn408.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn409.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
	gridColumn409.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
	gridColumn409.GroupByMode = Infragistics.Win.UltraWinGrid.GroupByMode.OutlookDate;
	gridColumn409.Header.VisiblePosition = 62;
	gridColumn409.Hidden = true;
	gridColumn409.HiddenWhenGroupBy = Infragistics.Win.DefaultableBoolean.False;
	gridColumn409.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn410.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
	gridColumn410.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
	gridColumn410.Header.VisiblePosition = 64;
	gridColumn410.Hidden = true;
	gridColumn410.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn411.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
	gridColumn411.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
	gridColumn411.Header.VisiblePosition = 65;
	gridColumn411.Hidden = true;
	gridColumn411.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn412.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
	gridColumn412.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
	gridColumn412.Header.VisiblePosition = 66;
	gridColumn412.Hidden = true;
	gridColumn412.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn413.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
	gridColumn413.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
	gridColumn413.Header.VisiblePosition = 68;
	gridColumn413.Hidden = true;
	gridColumn413.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn414.Header.VisiblePosition = 56;
	gridColumn414.Hidden = true;
	gridColumn415.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
	gridColumn415.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
	gridColumn415.Header.VisiblePosition = 69;
	gridColumn415.Hidden = true;
	gridColumn415.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn416.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
	gridColumn416.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
	gridColumn416.Header.VisiblePosition = 70;
	gridColumn416.Hidden = true;
	gridColumn416.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn417.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
	gridColumn417.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
	gridColumn417.Header.VisiblePosition = 58;
	gridColumn418.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
	appearance40.ImageHAlign = Infragistics.Win.HAlign.Center;
	gridColumn418.CellAppearance = appearance40;
	gridColumn418.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
	appearance48.Image = global::ZenlaNia.Garvetro.Shell.Properties.Resources.Attachment;
	appearance48.ImageHAlign = Infragistics.Win.HAlign.Center;
	gridColumn418.GroupByRowAppearance = appearance48;
	appearance49.Image = global::ZenlaNia.Garvetro.Shell.Properties.Resources.Attachment;
	appearance49.ImageHAlign = Infragistics.Win.HAlign.Center;
	gridColumn418.Header.Appearance = appearance49;
	gridColumn418.Header.Caption = "";
	gridColumn418.Header.VisiblePosition = 59;
	gridColumn418.Hidden = true;
	gridColumn418.HiddenWhenGroupBy = Infragistics.Win.DefaultableBoolean.False;
	gridColumn418.LockedWidth = true;
	gridColumn418.MaxWidth = 25;
	gridColumn418.MinWidth = 25;
	gridColumn418.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn418.Width = 35;
	gridColumn419.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
	appearance5.ImageHAlign = Infragistics.Win.HAlign.Center;
	gridColumn419.CellAppearance = appearance5;
	gridColumn419.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
	appearance43.Image = global::ZenlaNia.Garvetro.Shell.Properties.Resources.Label1;
	appearance43.ImageHAlign = Infragistics.Win.HAlign.Center;
	gridColumn419.GroupByRowAppearance = appearance43;
	appearance50.Image = global::ZenlaNia.Garvetro.Shell.Properties.Resources.Label1;
	appearance50.ImageHAlign = Infragistics.Win.HAlign.Center;
	gridColumn419.Header.Appearance = appearance50;
	gridColumn419.Header.Caption = "";
	gridColumn419.Header.VisiblePosition = 71;
	gridColumn419.Hidden = true;
	gridColumn419.HiddenWhenGroupBy = Infragistics.Win.DefaultableBoolean.False;
	gridColumn419.LockedWidth = true;
	gridColumn419.MaxWidth = 25;
	gridColumn419.MinWidth = 25;
	gridColumn419.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn420.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
	appearance2.ImageHAlign = Infragistics.Win.HAlign.Center;
	gridColumn420.CellAppearance = appearance2;
	gridColumn420.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
	appearance4.Image = global::ZenlaNia.Garvetro.Shell.Properties.Resources.Label2;
	appearance4.ImageHAlign = Infragistics.Win.HAlign.Center;
	gridColumn420.GroupByRowAppearance = appearance4;
	appearance8.Image = global::ZenlaNia.Garvetro.Shell.Properties.Resources.Label2;
	appearance8.ImageHAlign = Infragistics.Win.HAlign.Center;
	gridColumn420.Header.Appearance = appearance8;
	gridColumn420.Header.Caption = "";
	gridColumn420.Header.VisiblePosition = 72;
	gridColumn420.Hidden = true;
	gridColumn420.HiddenWhenGroupBy = Infragistics.Win.DefaultableBoolean.False;
	gridColumn420.LockedWidth = true;
	gridColumn420.MaxWidth = 25;
	gridColumn420.MinWidth = 25;
	gridColumn420.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn421.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
	gridColumn421.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
	gridColumn421.Header.VisiblePosition = 78;
	gridColumn421.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn421.Width = 120;
	gridColumn422.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
	gridColumn422.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
	gridColumn422.Header.VisiblePosition = 63;
	gridColumn423.Header.VisiblePosition = 79;
	gridColumn423.Hidden = true;
	gridColumn423.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn424.Header.VisiblePosition = 80;
	gridColumn424.Hidden = true;
	gridColumn424.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn425.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
	gridColumn425.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
	gridColumn425.Header.VisiblePosition = 67;
	gridColumn426.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
	gridColumn426.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
	gridColumn426.Header.VisiblePosition = 81;
	gridColumn426.HiddenWhenGroupBy = Infragistics.Win.DefaultableBoolean.False;
	gridColumn426.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn426.Width = 200;
	gridColumn427.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
	gridColumn427.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
	gridColumn427.Header.VisiblePosition = 82;
	gridColumn427.Hidden = true;
	gridColumn427.HiddenWhenGroupBy = Infragistics.Win.DefaultableBoolean.False;
	gridColumn427.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn428.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
	gridColumn428.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
	gridColumn428.Header.VisiblePosition = 83;
	gridColumn428.Hidden = true;
	gridColumn428.HiddenWhenGroupBy = Infragistics.Win.DefaultableBoolean.False;
	gridColumn428.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn429.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
	gridColumn429.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
	gridColumn429.Header.VisiblePosition = 84;
	gridColumn429.Hidden = true;
	gridColumn429.HiddenWhenGroupBy = Infragistics.Win.DefaultableBoolean.False;
	gridColumn429.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn430.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
	gridColumn430.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
	gridColumn430.Header.VisiblePosition = 73;
	gridColumn431.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
	gridColumn431.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
	gridColumn431.Header.VisiblePosition = 74;
	gridColumn432.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
	gridColumn432.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
	gridColumn432.Header.VisiblePosition = 76;
	gridColumn433.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
	gridColumn433.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
	gridColumn433.Header.VisiblePosition = 87;
	gridColumn433.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn433.Width = 100;
	gridColumn434.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
	gridColumn434.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
	gridColumn434.GroupByMode = Infragistics.Win.UltraWinGrid.GroupByMode.OutlookDate;
	gridColumn434.Header.VisiblePosition = 88;
	gridColumn434.HiddenWhenGroupBy = Infragistics.Win.DefaultableBoolean.False;
	gridColumn434.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn434.Width = 100;
	gridColumn435.Header.VisiblePosition = 89;
	gridColumn435.Hidden = true;
	gridColumn435.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn436.Header.VisiblePosition = 33;
	gridColumn436.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn436.Width = 50;
	gridColumn437.Header.VisiblePosition = 90;
	gridColumn437.Hidden = true;
	gridColumn437.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn438.Header.VisiblePosition = 37;
	gridColumn438.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn438.Width = 150;
	gridColumn439.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
	gridColumn439.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
	gridColumn439.Header.VisiblePosition = 91;
	gridColumn439.Hidden = true;
	gridColumn439.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn440.Header.VisiblePosition = 93;
	gridColumn440.Hidden = true;
	gridColumn440.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn441.Header.VisiblePosition = 95;
	gridColumn441.Hidden = true;
	gridColumn441.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn442.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
	gridColumn442.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
	gridColumn442.Header.VisiblePosition = 96;
	gridColumn442.Hidden = true;
	gridColumn442.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn443.Header.VisiblePosition = 97;
	gridColumn443.Hidden = true;
	gridColumn443.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn444.Header.VisiblePosition = 35;
	gridColumn444.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn444.Width = 50;
	gridColumn445.Header.VisiblePosition = 98;
	gridColumn445.Hidden = true;
	gridColumn445.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn446.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
	gridColumn446.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
	gridColumn446.Header.VisiblePosition = 99;
	gridColumn446.Hidden = true;
	gridColumn446.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn447.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
	gridColumn447.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
	gridColumn447.Header.VisiblePosition = 94;
	gridColumn448.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
	gridColumn448.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
	gridColumn448.Header.VisiblePosition = 30;
	gridColumn448.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn448.Width = 60;
	gridColumn449.Header.VisiblePosition = 75;
	gridColumn449.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn449.Width = 120;
	gridColumn450.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
	gridColumn450.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
	gridColumn450.Header.VisiblePosition = 92;
	gridColumn451.Header.VisiblePosition = 85;
	gridColumn451.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn451.Width = 90;
	gridColumn452.Header.VisiblePosition = 77;
	gridColumn452.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn452.Width = 210;
	gridColumn453.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
	gridColumn453.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
	gridColumn453.Header.VisiblePosition = 100;
	gridColumn453.Hidden = true;
	gridColumn453.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn454.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
	appearance32.ImageHAlign = Infragistics.Win.HAlign.Center;
	gridColumn454.CellAppearance = appearance32;
	gridColumn454.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
	appearance39.Image = global::ZenlaNia.Garvetro.Shell.Properties.Resources.RatingOneStar12px;
	appearance39.ImageHAlign = Infragistics.Win.HAlign.Left;
	gridColumn454.Header.Appearance = appearance39;
	gridColumn454.Header.Caption = "";
	gridColumn454.Header.VisiblePosition = 86;
	gridColumn454.HiddenWhenGroupBy = Infragistics.Win.DefaultableBoolean.False;
	gridColumn454.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn454.Width = 90;
	gridColumn455.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
	gridColumn455.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
	gridColumn455.Header.VisiblePosition = 7;
	gridColumn455.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn455.Width = 130;
	gridColumn456.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
	gridColumn456.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
	gridColumn456.Header.VisiblePosition = 101;
	gridColumn456.Hidden = true;
	gridColumn456.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn457.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
	gridColumn457.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
	gridColumn457.Header.VisiblePosition = 102;
	gridColumn457.Hidden = true;
	gridColumn457.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn458.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
	gridColumn458.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
	gridColumn458.Header.VisiblePosition = 8;
	gridColumn458.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn458.Width = 340;
	gridColumn459.Header.VisiblePosition = 103;
	gridColumn459.Hidden = true;
	gridColumn459.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn460.Header.VisiblePosition = 104;
	gridColumn460.Hidden = true;
	gridColumn460.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn461.Header.VisiblePosition = 105;
	gridColumn461.Hidden = true;
	gridColumn461.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn462.Header.VisiblePosition = 106;
	gridColumn462.Hidden = true;
	gridColumn462.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn463.Header.VisiblePosition = 107;
	gridColumn463.Hidden = true;
	gridColumn463.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn464.Header.VisiblePosition = 108;
	gridColumn464.Hidden = true;
	gridColumn464.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn465.Header.VisiblePosition = 109;
	gridColumn465.Hidden = true;
	gridColumn465.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn466.Header.VisiblePosition = 110;
	gridColumn466.Hidden = true;
	gridColumn466.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn467.Header.VisiblePosition = 111;
	gridColumn467.Hidden = true;
	gridColumn467.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn468.Header.VisiblePosition = 29;
	gridColumn468.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn468.Width = 200;
	gridColumn469.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
	gridColumn469.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
	gridColumn469.Header.VisiblePosition = 112;
	gridColumn469.Hidden = true;
	gridColumn469.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn470.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
	gridColumn470.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
	gridColumn470.Header.VisiblePosition = 113;
	gridColumn470.Hidden = true;
	gridColumn470.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn471.Header.VisiblePosition = 114;
	gridColumn471.Hidden = true;
	gridColumn471.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn472.Header.VisiblePosition = 28;
	gridColumn472.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn472.Width = 280;
	gridColumn473.Header.VisiblePosition = 115;
	gridColumn473.Hidden = true;
	gridColumn473.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn474.Header.VisiblePosition = 116;
	gridColumn474.Hidden = true;
	gridColumn474.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn475.Header.VisiblePosition = 117;
	gridColumn475.Hidden = true;
	gridColumn475.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn476.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
	gridColumn476.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
	gridColumn476.Header.VisiblePosition = 118;
	gridColumn477.Header.VisiblePosition = 119;
	gridColumn477.Hidden = true;
	gridColumn477.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn478.Header.VisiblePosition = 32;
	gridColumn478.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn478.Width = 50;
	gridColumn479.Header.VisiblePosition = 120;
	gridColumn479.Hidden = true;
	gridColumn479.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn480.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
	gridColumn480.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
	gridColumn480.Header.VisiblePosition = 10;
	gridColumn480.Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString;
	gridColumn480.Width = 80;
	gridBand0.Columns.AddRange(new object[] {
            gridColumn360,
            gridColumn361,
            gridColumn362,
            gridColumn363,
            gridColumn364,
            gridColumn365,
            gridColumn366,
            gridColumn367,
            gridColumn368,
            gridColumn369,
            gridColumn370,
            gridColumn371,
            gridColumn372,
            gridColumn373,
            gridColumn374,
            gridColumn375,
            gridColumn376,
            gridColumn377,
            gridColumn378,
            gridColumn379,
            gridColumn380,
            gridColumn381,
            gridColumn382,
            gridColumn383,
            gridColumn384,
            gridColumn385,
            gridColumn386,
            gridColumn387,
            gridColumn388,
            gridColumn389,
            gridColumn390,
            gridColumn391,
            gridColumn392,
            gridColumn393,
            gridColumn394,
            gridColumn395,
            gridColumn396,
            gridColumn397,
            gridColumn398,
            gridColumn399,
            gridColumn400,
            gridColumn401,
            gridColumn402,
            gridColumn403,
            gridColumn404,
            gridColumn405,
            gridColumn406,
            gridColumn407,
            gridColumn408,
            gridColumn409,
            gridColumn410,
            gridColumn411,
            gridColumn412,
            gridColumn413,
            gridColumn414,
            gridColumn415,
            gridColumn416,
            gridColumn417,
            gridColumn418,
            gridColumn419,
            gridColumn420,
            gridColumn421,
            gridColumn422,
            gridColumn423,
            gridColumn424,
            gridColumn425,
            gridColumn426,
            gridColumn427,
            gridColumn428,
            gridColumn429,
            gridColumn430,
            gridColumn431,
            gridColumn432,
            gridColumn433,
            gridColumn434,
            gridColumn435,
            gridColumn436,
            gridColumn437,
            gridColumn438,
            gridColumn439,
            gridColumn440,
            gridColumn441,
            gridColumn442,
            gridColumn443,
            gridColumn444,
            gridColumn445,
            gridColumn446,
            gridColumn447,
            gridColumn448,
            gridColumn449,
            gridColumn450,
            gridColumn451,
            gridColumn452,
            gridColumn453,
            gridColumn454,
            gridColumn455,
            gridColumn456,
            gridColumn457,
            gridColumn458,
            gridColumn459,
            gridColumn460,
            gridColumn461,
            gridColumn462,
            gridColumn463,
            gridColumn464,
            gridColumn465,
            gridColumn466,
            gridColumn467,
            gridColumn468,
            gridColumn469,
            gridColumn470,
            gridColumn471,
            gridColumn472,
            gridColumn473,
            gridColumn474,
            gridColumn475,
            gridColumn476,
            gridColumn477,
            gridColumn478,
            gridColumn479,
            gridColumn480});
	this.mainGrid.DisplayLayout.BandsSerializer.Add(gridBand0);
	this.mainGrid.DisplayLayout.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
	this.mainGrid.DisplayLayout.GroupByBox.Hidden = true;
	this.mainGrid.DisplayLayout.GroupByBox.Prompt = "Ziehen Sie eine Spaltenüberschrift hierhin, um nach ihr zu gruppieren";
	this.mainGrid.DisplayLayout.Override.AllowAddNew = Infragistics.Win.UltraWinGrid.AllowAddNew.No;
	this.mainGrid.DisplayLayout.Override.AllowDelete = Infragistics.Win.DefaultableBoolean.False;
	this.mainGrid.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
	appearance46.BackColor = System.Drawing.Color.White;
	appearance46.ForeColor = System.Drawing.Color.Black;
	this.mainGrid.DisplayLayout.Override.EditCellAppearance = appearance46;
	this.mainGrid.DisplayLayout.Override.GroupByColumnsHidden = Infragistics.Win.DefaultableBoolean.True;
	this.mainGrid.DisplayLayout.Override.GroupByRowDescriptionMask = "[value]";
	this.mainGrid.DisplayLayout.Override.GroupByRowSpacingBefore = 10;
	appearance12.TextHAlignAsString = "Left";
	appearance12.TextTrimming = Infragistics.Win.TextTrimming.EllipsisCharacter;
	this.mainGrid.DisplayLayout.Override.HeaderAppearance = appearance12;
	this.mainGrid.DisplayLayout.Override.HeaderClickAction = Infragistics.Win.UltraWinGrid.HeaderClickAction.SortMulti;
	appearance6.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(242)))), ((int)(((byte)(242)))), ((int)(((byte)(242)))));
	this.mainGrid.DisplayLayout.Override.RowAlternateAppearance = appearance6;
	this.mainGrid.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.False;
	this.mainGrid.DisplayLayout.Override.RowSizing = Infragistics.Win.UltraWinGrid.RowSizing.AutoFree;
	this.mainGrid.DisplayLayout.Override.SelectTypeRow = Infragistics.Win.UltraWinGrid.SelectType.Extended;
	scrollBarLook1.ShowMinMaxButtons = Infragistics.Win.DefaultableBoolean.True;
	this.mainGrid.DisplayLayout.ScrollBarLook = scrollBarLook1;
	this.mainGrid.DisplayLayout.ScrollBounds = Infragistics.Win.UltraWinGrid.ScrollBounds.ScrollToFill;
	this.mainGrid.DisplayLayout.ViewStyle = Infragistics.Win.UltraWinGrid.ViewStyle.SingleBand;
	this.mainGrid.DisplayLayout.ViewStyleBand = Infragistics.Win.UltraWinGrid.ViewStyleBand.OutlookGroupBy;
	this.mainGrid.Dock = System.Windows.Forms.DockStyle.Fill;
	this.mainGrid.Location = new System.Drawing.Point(0, 0);
	this.mainGrid.Name = "mainGrid";
	this.mainGrid.ShowAlternateRowBackColors = true;
	this.mainGrid.Size = new System.Drawing.Size(984, 446);
	this.mainGrid.TabIndex = 8;
	this.mainGrid.InitializeLayout += new Infragistics.Win.UltraWinGrid.InitializeLayoutEventHandler(this.mainGrid_InitializeLayout);
	this.mainGrid.DoubleClickRow += new Infragistics.Win.UltraWinGrid.DoubleClickRowEventHandler(this.mainGrid_DoubleClickRow);
	this.mainGrid.BeforeSortChange += new Infragistics.Win.UltraWinGrid.BeforeSortChangeEventHandler(this.mainGrid_BeforeSortChange);
	this.mainGrid.AfterSortChange += new Infragistics.Win.UltraWinGrid.BandEventHandler(this.mainGrid_AfterSortChange);
	this.mainGrid.BeforeColPosChanged += new Infragistics.Win.UltraWinGrid.BeforeColPosChangedEventHandler(this.mainGrid_BeforeColPosChanged);
	this.mainGrid.MouseDown += new System.Windows.Forms.MouseEventHandler(this.mainGrid_MouseDown);
	this.mainGrid.MouseUp += new System.Windows.Forms.MouseEventHandler(this.mainGrid_MouseUp);
	// 
	// gridBindingSource
	// 
	this.gridBindingSource.DataSource = typeof(ZenlaNia.Garvetro.ReferenceTableDisplayCollection);
	// 
	// statusBar
	// 
	this.statusBar.Location = new System.Drawing.Point(0, 446);
	this.statusBar.Name = "statusBar";
	appearance13.TextHAlignAsString = "Center";
	ultraStatusPanel1.Appearance = appearance13;
	ultraStatusPanel1.Key = "ClearFilter";
	ultraStatusPanel1.Padding = new System.Drawing.Size(5, 0);
	ultraStatusPanel1.SizingMode = Infragistics.Win.UltraWinStatusBar.PanelSizingMode.Spring;
	ultraStatusPanel1.Style = Infragistics.Win.UltraWinStatusBar.PanelStyle.Button;
	ultraStatusPanel1.Text = "Auswahl aufheben";
	ultraStatusPanel1.Width = 140;
	ultraStatusPanel2.Key = "NumberOfReferencesAll";
	ultraStatusPanel2.Padding = new System.Drawing.Size(5, 0);
	ultraStatusPanel2.SizingMode = Infragistics.Win.UltraWinStatusBar.PanelSizingMode.Spring;
	ultraStatusPanel3.Key = "NumberOfReferencesFiltered";
	ultraStatusPanel3.SizingMode = Infragistics.Win.UltraWinStatusBar.PanelSizingMode.Spring;
	ultraStatusPanel4.Key = "NumberOfReferencesSelected";
	ultraStatusPanel4.SizingMode = Infragistics.Win.UltraWinStatusBar.PanelSizingMode.Spring;
	this.statusBar.Panels.AddRange(new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel[] {
            ultraStatusPanel1,
            ultraStatusPanel2,
            ultraStatusPanel3,
            ultraStatusPanel4});
	this.statusBar.Size = new System.Drawing.Size(984, 23);
	this.statusBar.SizeGripVisible = Infragistics.Win.DefaultableBoolean.False;
	this.statusBar.TabIndex = 7;
	this.statusBar.WrapText = false;
	this.statusBar.ButtonClick += new Infragistics.Win.UltraWinStatusBar.PanelEventHandler(this.statusBar_ButtonClick);
	// 
	// _redrawPanel_Toolbars_Dock_Area_Left
	// 
	this._redrawPanel_Toolbars_Dock_Area_Left.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
	this._redrawPanel_Toolbars_Dock_Area_Left.BackColor = System.Drawing.Color.White;
	this._redrawPanel_Toolbars_Dock_Area_Left.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Left;
	this._redrawPanel_Toolbars_Dock_Area_Left.ForeColor = System.Drawing.SystemColors.ControlText;
	this._redrawPanel_Toolbars_Dock_Area_Left.Location = new System.Drawing.Point(0, 77);
	this._redrawPanel_Toolbars_Dock_Area_Left.Name = "_redrawPanel_Toolbars_Dock_Area_Left";
	this._redrawPanel_Toolbars_Dock_Area_Left.Size = new System.Drawing.Size(0, 469);
	this._redrawPanel_Toolbars_Dock_Area_Left.ToolbarsManager = this.toolbarsManager;
	// 
	// _redrawPanel_Toolbars_Dock_Area_Right
	// 
	this._redrawPanel_Toolbars_Dock_Area_Right.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
	this._redrawPanel_Toolbars_Dock_Area_Right.BackColor = System.Drawing.Color.White;
	this._redrawPanel_Toolbars_Dock_Area_Right.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Right;
	this._redrawPanel_Toolbars_Dock_Area_Right.ForeColor = System.Drawing.SystemColors.ControlText;
	this._redrawPanel_Toolbars_Dock_Area_Right.Location = new System.Drawing.Point(984, 77);
	this._redrawPanel_Toolbars_Dock_Area_Right.Name = "_redrawPanel_Toolbars_Dock_Area_Right";
	this._redrawPanel_Toolbars_Dock_Area_Right.Size = new System.Drawing.Size(0, 469);
	this._redrawPanel_Toolbars_Dock_Area_Right.ToolbarsManager = this.toolbarsManager;
	// 
	// _redrawPanel_Toolbars_Dock_Area_Bottom
	// 
	this._redrawPanel_Toolbars_Dock_Area_Bottom.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
	this._redrawPanel_Toolbars_Dock_Area_Bottom.BackColor = System.Drawing.Color.White;
	this._redrawPanel_Toolbars_Dock_Area_Bottom.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Bottom;
	this._redrawPanel_Toolbars_Dock_Area_Bottom.ForeColor = System.Drawing.SystemColors.ControlText;
	this._redrawPanel_Toolbars_Dock_Area_Bottom.Location = new System.Drawing.Point(0, 546);
	this._redrawPanel_Toolbars_Dock_Area_Bottom.Name = "_redrawPanel_Toolbars_Dock_Area_Bottom";
	this._redrawPanel_Toolbars_Dock_Area_Bottom.Size = new System.Drawing.Size(984, 0);
	this._redrawPanel_Toolbars_Dock_Area_Bottom.ToolbarsManager = this.toolbarsManager;
	// 
	// _redrawPanel_Toolbars_Dock_Area_Top
	// 
	this._redrawPanel_Toolbars_Dock_Area_Top.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
	this._redrawPanel_Toolbars_Dock_Area_Top.BackColor = System.Drawing.Color.White;
	this._redrawPanel_Toolbars_Dock_Area_Top.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Top;
	this._redrawPanel_Toolbars_Dock_Area_Top.ForeColor = System.Drawing.SystemColors.ControlText;
	this._redrawPanel_Toolbars_Dock_Area_Top.Location = new System.Drawing.Point(0, 0);
	this._redrawPanel_Toolbars_Dock_Area_Top.Name = "_redrawPanel_Toolbars_Dock_Area_Top";
	this._redrawPanel_Toolbars_Dock_Area_Top.Size = new System.Drawing.Size(984, 77);
	this._redrawPanel_Toolbars_Dock_Area_Top.ToolbarsManager = this.toolbarsManager;
	// 
	// ReferenceGridForm
	// 
	this.ClientSize = new System.Drawing.Size(984, 546);
	this.Controls.Add(this.redrawPanel);
	this.MinimumSize = new System.Drawing.Size(300, 300);
	this.Name = "ReferenceGridForm";
	this.Text = "Tabelle";
	((System.ComponentModel.ISupportInitialize)(this.toolbarsManager)).EndInit();
	this.redrawPanel.ResumeLayout(false);
	this.ReferenceGridForm_Fill_Panel.ResumeLayout(false);
	((System.ComponentModel.ISupportInitialize)(this.mainGrid)).EndInit();
	((System.ComponentModel.ISupportInitialize)(this.gridBindingSource)).EndInit();
	((System.ComponentModel.ISupportInitialize)(this.statusBar)).EndInit();
	this.ResumeLayout(false);
}
#endregion
	}
}
