using ZenlaNia.Garvetro;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ZenlaNia.Garvetro.Shell.Controls.Help;

namespace ZenlaNia.Garvetro.Shell
{
	public partial class FormatPublicationForm : ProjectShellForm
	{
		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		[System.CodeDom.Compiler.GeneratedCode("Windows Forms Designer", "2010")]
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            Infragistics.Win.UltraWinTree.Override _FormatPublicationForm_Toolbars_Override_0 = new Infragistics.Win.UltraWinTree.Override();
            Infragistics.Win.UltraWinTree.Override _FormatPublicationForm_Toolbars_Override_1 = new Infragistics.Win.UltraWinTree.Override();
            Infragistics.Win.UltraWinGrid.UltraGridBand _FormatPublicationForm_Toolbars_Band_0 = new Infragistics.Win.UltraWinGrid.UltraGridBand("FormatPublicationDisplayItem", -1);
            Infragistics.Win.UltraWinGrid.UltraGridColumn _FormatPublicationForm_Toolbars_Col_0 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Checked");
            Infragistics.Win.UltraWinGrid.UltraGridColumn _FormatPublicationForm_Toolbars_Col_1 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("FormattedReference");
            Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel ultraStatusPanel1 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel ultraStatusPanel2 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel ultraStatusPanel3 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel ultraStatusPanel4 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel ultraStatusPanel5 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            Infragistics.Win.UltraWinToolbars.OptionSet optionSet1 = new Infragistics.Win.UltraWinToolbars.OptionSet("BibliographyOptions");
            Infragistics.Win.UltraWinToolbars.OptionSet optionSet2 = new Infragistics.Win.UltraWinToolbars.OptionSet("Preview");
            Infragistics.Win.UltraWinToolbars.OptionSet optionSet3 = new Infragistics.Win.UltraWinToolbars.OptionSet("NumberingType");
            Infragistics.Win.UltraWinToolbars.OptionSet optionSet4 = new Infragistics.Win.UltraWinToolbars.OptionSet("NumeralSystem");
            Infragistics.Win.UltraWinToolbars.OptionSet optionSet5 = new Infragistics.Win.UltraWinToolbars.OptionSet("ColorScheme");
            Infragistics.Win.UltraWinToolbars.OptionSet optionSet6 = new Infragistics.Win.UltraWinToolbars.OptionSet("RuleSetOverride");
            Infragistics.Win.UltraWinToolbars.UltraToolbar FormatPublicationForm_Toolbars_Dock_Area_Left_Toolbar0 = new Infragistics.Win.UltraWinToolbars.UltraToolbar("Menu");
            Infragistics.Win.UltraWinToolbars.PopupMenuTool FileMenu = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("FileMenu");
            Infragistics.Win.UltraWinToolbars.PopupMenuTool EditMenu = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("EditMenu");
            Infragistics.Win.UltraWinToolbars.PopupMenuTool ViewMenu = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("ViewMenu");
            Infragistics.Win.UltraWinToolbars.PopupMenuTool FormatMenu = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("FormatMenu");
            Infragistics.Win.UltraWinToolbars.PopupMenuTool CitationMenu = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("CitationMenu");
            Infragistics.Win.UltraWinToolbars.PopupMenuTool WindowMenu = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("WindowMenu");
            Infragistics.Win.UltraWinToolbars.PopupMenuTool HelpMenu = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("HelpMenu");
            Infragistics.Win.UltraWinToolbars.UltraToolbar FormatPublicationForm_Toolbars_Dock_Area_Left_Toolbar1 = new Infragistics.Win.UltraWinToolbars.UltraToolbar("Standard");
            Infragistics.Win.UltraWinToolbars.PopupMenuTool FileAdd = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("FileAdd");
            Infragistics.Win.UltraWinToolbars.ButtonTool FileRescanDocument = new Infragistics.Win.UltraWinToolbars.ButtonTool("FileRescanDocument");
            Infragistics.Win.UltraWinToolbars.ButtonTool EditMoveUp = new Infragistics.Win.UltraWinToolbars.ButtonTool("EditMoveUp");
            Infragistics.Win.UltraWinToolbars.ButtonTool EditMoveDown = new Infragistics.Win.UltraWinToolbars.ButtonTool("EditMoveDown");
            Infragistics.Win.UltraWinToolbars.PopupMenuTool FileMenu_Toolbars_Tool0 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("FileMenu");
            Infragistics.Win.UltraWinToolbars.PopupMenuTool FileAdd_Toolbars_Tool0 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("FileAdd");
            Infragistics.Win.UltraWinToolbars.ButtonTool FileRescanDocument_Toolbars_Tool2 = new Infragistics.Win.UltraWinToolbars.ButtonTool("FileRescanDocument");
            Infragistics.Win.UltraWinToolbars.ButtonTool FileOpenOriginalDocument_Toolbars_Tool1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("FileOpenOriginalDocument");
            Infragistics.Win.UltraWinToolbars.ButtonTool FileRemoveDocument = new Infragistics.Win.UltraWinToolbars.ButtonTool("FileRemoveDocument");
            Infragistics.Win.UltraWinToolbars.ButtonTool FileFormatPublication = new Infragistics.Win.UltraWinToolbars.ButtonTool("FileFormatPublication");
            Infragistics.Win.UltraWinToolbars.ButtonTool Close = new Infragistics.Win.UltraWinToolbars.ButtonTool("Close");
            Infragistics.Win.UltraWinToolbars.ButtonTool FileRemoveDocument_Toolbars_Tool0 = new Infragistics.Win.UltraWinToolbars.ButtonTool("FileRemoveDocument");
            Infragistics.Win.UltraWinToolbars.ButtonTool FileRescanDocument_Toolbars_Tool0 = new Infragistics.Win.UltraWinToolbars.ButtonTool("FileRescanDocument");
            Infragistics.Win.Appearance appearance11 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool EditMoveUp_Toolbars_Tool0 = new Infragistics.Win.UltraWinToolbars.ButtonTool("EditMoveUp");
            Infragistics.Win.Appearance appearance10 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool EditMoveDown_Toolbars_Tool0 = new Infragistics.Win.UltraWinToolbars.ButtonTool("EditMoveDown");
            Infragistics.Win.Appearance appearance9 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.PopupMenuTool EditMenu_Toolbars_Tool0 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("EditMenu");
            Infragistics.Win.UltraWinToolbars.ButtonTool Copy = new Infragistics.Win.UltraWinToolbars.ButtonTool("Copy");
            Infragistics.Win.UltraWinToolbars.ButtonTool EditMoveUp_Toolbars_Tool1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("EditMoveUp");
            Infragistics.Win.UltraWinToolbars.ButtonTool EditMoveDown_Toolbars_Tool1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("EditMoveDown");
            Infragistics.Win.UltraWinToolbars.ButtonTool EditShowReference_Toolbars_Tool0 = new Infragistics.Win.UltraWinToolbars.ButtonTool("EditShowReference");
            Infragistics.Win.UltraWinToolbars.ButtonTool CreateFilterWithCitedReferences_Toolbars_Tool0 = new Infragistics.Win.UltraWinToolbars.ButtonTool("CreateFilterWithCitedReferences");
            Infragistics.Win.UltraWinToolbars.PopupMenuTool ViewMenu_Toolbars_Tool0 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("ViewMenu");
            Infragistics.Win.UltraWinToolbars.PopupMenuTool ViewPreview = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("ViewPreview");
            Infragistics.Win.UltraWinToolbars.PopupMenuTool ViewPreview_Toolbars_Tool0 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("ViewPreview");
            Infragistics.Win.UltraWinToolbars.StateButtonTool ViewPreviewSmall = new Infragistics.Win.UltraWinToolbars.StateButtonTool("ViewPreviewSmall", "Preview");
            Infragistics.Win.UltraWinToolbars.StateButtonTool ViewPreviewDefault = new Infragistics.Win.UltraWinToolbars.StateButtonTool("ViewPreviewDefault", "Preview");
            Infragistics.Win.UltraWinToolbars.StateButtonTool ViewPreviewLarge = new Infragistics.Win.UltraWinToolbars.StateButtonTool("ViewPreviewLarge", "Preview");
            Infragistics.Win.UltraWinToolbars.ButtonTool FileOpenOriginalDocument = new Infragistics.Win.UltraWinToolbars.ButtonTool("FileOpenOriginalDocument");
            Infragistics.Win.UltraWinToolbars.StateButtonTool ViewPreviewSmall_Toolbars_Tool0 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("ViewPreviewSmall", "Preview");
            Infragistics.Win.UltraWinToolbars.StateButtonTool ViewPreviewDefault_Toolbars_Tool0 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("ViewPreviewDefault", "Preview");
            Infragistics.Win.UltraWinToolbars.PopupMenuTool FormatMenu_Toolbars_Tool0 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("FormatMenu");
            Infragistics.Win.UltraWinToolbars.StateButtonTool FormatYearOnly = new Infragistics.Win.UltraWinToolbars.StateButtonTool("FormatYearOnly", "");
            Infragistics.Win.UltraWinToolbars.StateButtonTool FormatPersonOnly = new Infragistics.Win.UltraWinToolbars.StateButtonTool("FormatPersonOnly", "");
            Infragistics.Win.UltraWinToolbars.StateButtonTool FormatNoPar = new Infragistics.Win.UltraWinToolbars.StateButtonTool("FormatNoPar", "");
            Infragistics.Win.UltraWinToolbars.StateButtonTool FormatNoBib = new Infragistics.Win.UltraWinToolbars.StateButtonTool("FormatNoBib", "BibliographyOptions");
            Infragistics.Win.UltraWinToolbars.StateButtonTool FormatBibOnly = new Infragistics.Win.UltraWinToolbars.StateButtonTool("FormatBibOnly", "BibliographyOptions");
            Infragistics.Win.UltraWinToolbars.StateButtonTool FormatBibCit = new Infragistics.Win.UltraWinToolbars.StateButtonTool("FormatBibCit", "RuleSetOverride");
            Infragistics.Win.UltraWinToolbars.StateButtonTool FormatFootCit = new Infragistics.Win.UltraWinToolbars.StateButtonTool("FormatFootCit", "RuleSetOverride");
            Infragistics.Win.UltraWinToolbars.StateButtonTool FormatTextCit = new Infragistics.Win.UltraWinToolbars.StateButtonTool("FormatTextCit", "RuleSetOverride");
            Infragistics.Win.UltraWinToolbars.ButtonTool FormatPrefixSuffix = new Infragistics.Win.UltraWinToolbars.ButtonTool("FormatPrefixSuffix");
            Infragistics.Win.UltraWinToolbars.ButtonTool FormatPageNumbers = new Infragistics.Win.UltraWinToolbars.ButtonTool("FormatPageNumbers");
            Infragistics.Win.UltraWinToolbars.ButtonTool FormatAssignReference = new Infragistics.Win.UltraWinToolbars.ButtonTool("FormatAssignReference");
            Infragistics.Win.UltraWinToolbars.StateButtonTool FormatIgnoreSequenceNumbers = new Infragistics.Win.UltraWinToolbars.StateButtonTool("FormatIgnoreSequenceNumbers", "");
            Infragistics.Win.UltraWinToolbars.StateButtonTool FormatNoPar_Toolbars_Tool0 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("FormatNoPar", "");
            Infragistics.Win.UltraWinToolbars.StateButtonTool FormatBibOnly_Toolbars_Tool0 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("FormatBibOnly", "BibliographyOptions");
            Infragistics.Win.UltraWinToolbars.StateButtonTool FormatNoBib_Toolbars_Tool0 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("FormatNoBib", "BibliographyOptions");
            Infragistics.Win.UltraWinToolbars.StateButtonTool FormatBibCit_Toolbars_Tool0 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("FormatBibCit", "RuleSetOverride");
            Infragistics.Win.UltraWinToolbars.StateButtonTool FormatTextCit_Toolbars_Tool0 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("FormatTextCit", "RuleSetOverride");
            Infragistics.Win.UltraWinToolbars.StateButtonTool FormatFootCit_Toolbars_Tool0 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("FormatFootCit", "RuleSetOverride");
            Infragistics.Win.UltraWinToolbars.StateButtonTool FormatPersonOnly_Toolbars_Tool0 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("FormatPersonOnly", "");
            Infragistics.Win.UltraWinToolbars.StateButtonTool FormatYearOnly_Toolbars_Tool0 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("FormatYearOnly", "");
            Infragistics.Win.UltraWinToolbars.ListTool WindowList = new Infragistics.Win.UltraWinToolbars.ListTool("WindowList");
            Infragistics.Win.UltraWinToolbars.StateButtonTool ViewPreviewLarge_Toolbars_Tool0 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("ViewPreviewLarge", "Preview");
            Infragistics.Win.UltraWinToolbars.ButtonTool FormatAssignReference_Toolbars_Tool0 = new Infragistics.Win.UltraWinToolbars.ButtonTool("FormatAssignReference");
            Infragistics.Win.UltraWinToolbars.ButtonTool FormatPageNumbers_Toolbars_Tool0 = new Infragistics.Win.UltraWinToolbars.ButtonTool("FormatPageNumbers");
            Infragistics.Win.UltraWinToolbars.ButtonTool Copy_Toolbars_Tool0 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Copy");
            Infragistics.Win.Appearance appearance8 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool Close_Toolbars_Tool0 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Close");
            Infragistics.Win.UltraWinToolbars.ButtonTool FileFormatPublication_Toolbars_Tool0 = new Infragistics.Win.UltraWinToolbars.ButtonTool("FileFormatPublication");
            Infragistics.Win.UltraWinToolbars.ButtonTool HelpGarvetroOnlineFAQ = new Infragistics.Win.UltraWinToolbars.ButtonTool("HelpGarvetroOnlineFAQ");
            Infragistics.Win.Appearance appearance7 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool HelpGarvetroOnlineFeedback = new Infragistics.Win.UltraWinToolbars.ButtonTool("HelpGarvetroOnlineFeedback");
            Infragistics.Win.UltraWinToolbars.ButtonTool HelpLicense = new Infragistics.Win.UltraWinToolbars.ButtonTool("HelpLicense");
            Infragistics.Win.UltraWinToolbars.ButtonTool HelpInfo = new Infragistics.Win.UltraWinToolbars.ButtonTool("HelpInfo");
            Infragistics.Win.UltraWinToolbars.ButtonTool HelpLiveUpdate = new Infragistics.Win.UltraWinToolbars.ButtonTool("HelpLiveUpdate");
            Infragistics.Win.UltraWinToolbars.ButtonTool HelpGarvetroOnlineSupport = new Infragistics.Win.UltraWinToolbars.ButtonTool("HelpGarvetroOnlineSupport");
            Infragistics.Win.Appearance appearance6 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool HelpGarvetroOnline = new Infragistics.Win.UltraWinToolbars.ButtonTool("HelpGarvetroOnline");
            Infragistics.Win.UltraWinToolbars.ButtonTool HelpGarvetroManual = new Infragistics.Win.UltraWinToolbars.ButtonTool("HelpGarvetroManual");
            Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool ShowPublicationAssistant = new Infragistics.Win.UltraWinToolbars.ButtonTool("ShowPublicationAssistant");
            Infragistics.Win.UltraWinToolbars.PopupMenuTool WindowMenu_Toolbars_Tool0 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("WindowMenu");
            Infragistics.Win.UltraWinToolbars.ListTool WindowList_Toolbars_Tool0 = new Infragistics.Win.UltraWinToolbars.ListTool("WindowList");
            Infragistics.Win.UltraWinToolbars.PopupMenuTool HelpMenu_Toolbars_Tool0 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("HelpMenu");
            Infragistics.Win.UltraWinToolbars.ButtonTool HelpGarvetroManual_Toolbars_Tool0 = new Infragistics.Win.UltraWinToolbars.ButtonTool("HelpGarvetroManual");
            Infragistics.Win.UltraWinToolbars.ButtonTool HelpGarvetroOnlineSupport_Toolbars_Tool0 = new Infragistics.Win.UltraWinToolbars.ButtonTool("HelpGarvetroOnlineSupport");
            Infragistics.Win.UltraWinToolbars.ButtonTool HelpGarvetroOnlineFeedback_Toolbars_Tool0 = new Infragistics.Win.UltraWinToolbars.ButtonTool("HelpGarvetroOnlineFeedback");
            Infragistics.Win.UltraWinToolbars.ButtonTool HelpLiveUpdate_Toolbars_Tool0 = new Infragistics.Win.UltraWinToolbars.ButtonTool("HelpLiveUpdate");
            Infragistics.Win.UltraWinToolbars.ButtonTool HelpSetupUSBInstallation = new Infragistics.Win.UltraWinToolbars.ButtonTool("HelpSetupUSBInstallation");
            Infragistics.Win.UltraWinToolbars.ButtonTool HelpSetupRepair = new Infragistics.Win.UltraWinToolbars.ButtonTool("HelpSetupRepair");
            Infragistics.Win.UltraWinToolbars.ButtonTool HelpSetupChange = new Infragistics.Win.UltraWinToolbars.ButtonTool("HelpSetupChange");
            Infragistics.Win.UltraWinToolbars.ButtonTool HelpBuyGarvetro = new Infragistics.Win.UltraWinToolbars.ButtonTool("HelpBuyGarvetro");
            Infragistics.Win.UltraWinToolbars.ButtonTool HelpLicense_Toolbars_Tool0 = new Infragistics.Win.UltraWinToolbars.ButtonTool("HelpLicense");
            Infragistics.Win.UltraWinToolbars.ButtonTool HelpInfo_Toolbars_Tool0 = new Infragistics.Win.UltraWinToolbars.ButtonTool("HelpInfo");
            Infragistics.Win.UltraWinToolbars.PopupMenuTool CitationMenu_Toolbars_Tool0 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("CitationMenu");
            Infragistics.Win.UltraWinToolbars.ButtonTool ShowPublicationAssistant_Toolbars_Tool0 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ShowPublicationAssistant");
            Infragistics.Win.UltraWinToolbars.PopupMenuTool ShowCitationStyleList = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("ShowCitationStyleList");
            Infragistics.Win.UltraWinToolbars.PopupMenuTool HelpGarvetroManual_Toolbars_Tool1 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("FileAdd");
            Infragistics.Win.Appearance appearance13 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ListTool RecentList = new Infragistics.Win.UltraWinToolbars.ListTool("RecentList");
            Infragistics.Win.UltraWinToolbars.ListTool RecentList_Toolbars_Tool0 = new Infragistics.Win.UltraWinToolbars.ListTool("RecentList");
            Infragistics.Win.UltraWinToolbars.PopupMenuTool DocumentNodeContextMenu_Toolbars_Tool0 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("DocumentNodeContextMenu");
            Infragistics.Win.UltraWinToolbars.PopupMenuTool FileAdd_Toolbars_Tool1 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("FileAdd");
            Infragistics.Win.UltraWinToolbars.ButtonTool EditMoveUp_Toolbars_Tool2 = new Infragistics.Win.UltraWinToolbars.ButtonTool("EditMoveUp");
            Infragistics.Win.UltraWinToolbars.ButtonTool EditMoveDown_Toolbars_Tool2 = new Infragistics.Win.UltraWinToolbars.ButtonTool("EditMoveDown");
            Infragistics.Win.UltraWinToolbars.ButtonTool FileOpenOriginalDocument_Toolbars_Tool0 = new Infragistics.Win.UltraWinToolbars.ButtonTool("FileOpenOriginalDocument");
            Infragistics.Win.UltraWinToolbars.ButtonTool FileRescanDocument_Toolbars_Tool1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("FileRescanDocument");
            Infragistics.Win.UltraWinToolbars.ButtonTool FileRemoveDocument_Toolbars_Tool1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("FileRemoveDocument");
            Infragistics.Win.UltraWinToolbars.PopupMenuTool CitationMenu_Toolbars_Tool1 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("CitationMenu");
            Infragistics.Win.UltraWinToolbars.PopupMenuTool StandardContextMenu = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("StandardContextMenu");
            Infragistics.Win.UltraWinToolbars.PopupMenuTool FileAdd_Toolbars_Tool2 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("FileAdd");
            Infragistics.Win.UltraWinToolbars.PopupMenuTool CitationMenu_Toolbars_Tool2 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("CitationMenu");
            Infragistics.Win.UltraWinToolbars.PopupMenuTool PreviewEditorContextMenu = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("PreviewEditorContextMenu");
            Infragistics.Win.UltraWinToolbars.ButtonTool Copy_Toolbars_Tool1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Copy");
            Infragistics.Win.UltraWinToolbars.PopupMenuTool FileAdd_Toolbars_Tool3 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("FileAdd");
            Infragistics.Win.UltraWinToolbars.PopupMenuTool CitationMenu_Toolbars_Tool3 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("CitationMenu");
            Infragistics.Win.UltraWinToolbars.PopupMenuTool ViewPreview_Toolbars_Tool1 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("ViewPreview");
            Infragistics.Win.UltraWinToolbars.ButtonTool EditShowReference_Toolbars_Tool1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("EditShowReference");
            Infragistics.Win.UltraWinToolbars.PopupMenuTool PlaceholderNodeContextMenu = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("PlaceholderNodeContextMenu");
            Infragistics.Win.UltraWinToolbars.ButtonTool Copy_Toolbars_Tool2 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Copy");
            Infragistics.Win.UltraWinToolbars.StateButtonTool FormatYearOnly_Toolbars_Tool1 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("FormatYearOnly", "");
            Infragistics.Win.UltraWinToolbars.StateButtonTool FormatPersonOnly_Toolbars_Tool1 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("FormatPersonOnly", "");
            Infragistics.Win.UltraWinToolbars.StateButtonTool FormatNoPar_Toolbars_Tool1 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("FormatNoPar", "");
            Infragistics.Win.UltraWinToolbars.StateButtonTool FormatBibOnly_Toolbars_Tool1 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("FormatBibOnly", "BibliographyOptions");
            Infragistics.Win.UltraWinToolbars.StateButtonTool FormatNoBib_Toolbars_Tool1 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("FormatNoBib", "BibliographyOptions");
            Infragistics.Win.UltraWinToolbars.StateButtonTool FormatTextCit_Toolbars_Tool1 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("FormatTextCit", "RuleSetOverride");
            Infragistics.Win.UltraWinToolbars.StateButtonTool FormatBibCit_Toolbars_Tool1 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("FormatBibCit", "RuleSetOverride");
            Infragistics.Win.UltraWinToolbars.StateButtonTool FormatFootCit_Toolbars_Tool1 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("FormatFootCit", "RuleSetOverride");
            Infragistics.Win.UltraWinToolbars.ButtonTool FormatPageNumbers_Toolbars_Tool1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("FormatPageNumbers");
            Infragistics.Win.UltraWinToolbars.ButtonTool EditShowReference_Toolbars_Tool2 = new Infragistics.Win.UltraWinToolbars.ButtonTool("EditShowReference");
            Infragistics.Win.UltraWinToolbars.ButtonTool FormatAssignReference_Toolbars_Tool1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("FormatAssignReference");
            Infragistics.Win.UltraWinToolbars.PopupMenuTool ViewPreview_Toolbars_Tool2 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("ViewPreview");
            Infragistics.Win.UltraWinToolbars.StateButtonTool FormatIgnoreSequenceNumbers_Toolbars_Tool0 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("FormatIgnoreSequenceNumbers", "");
            Infragistics.Win.UltraWinToolbars.PopupMenuTool ShowCitationStyleList_Toolbars_Tool0 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("ShowCitationStyleList");
            Infragistics.Win.UltraWinToolbars.ButtonTool ChangeCitationStyle = new Infragistics.Win.UltraWinToolbars.ButtonTool("ChangeCitationStyle");
            Infragistics.Win.UltraWinToolbars.ListTool CitationStyleList = new Infragistics.Win.UltraWinToolbars.ListTool("CitationStyleList");
            Infragistics.Win.UltraWinToolbars.ButtonTool EditCitationStyles = new Infragistics.Win.UltraWinToolbars.ButtonTool("EditCitationStyles");
            Infragistics.Win.UltraWinToolbars.ListTool CitationStyleList_Toolbars_Tool0 = new Infragistics.Win.UltraWinToolbars.ListTool("CitationStyleList");
            Infragistics.Win.UltraWinToolbars.ButtonTool ChangeCitationStyle_Toolbars_Tool0 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ChangeCitationStyle");
            Infragistics.Win.UltraWinToolbars.ButtonTool EditCitationStyles_Toolbars_Tool0 = new Infragistics.Win.UltraWinToolbars.ButtonTool("EditCitationStyles");
            Infragistics.Win.UltraWinToolbars.ButtonTool HelpBuyGarvetro_Toolbars_Tool0 = new Infragistics.Win.UltraWinToolbars.ButtonTool("HelpBuyGarvetro");
            Infragistics.Win.UltraWinToolbars.ButtonTool HelpSetupRepair_Toolbars_Tool0 = new Infragistics.Win.UltraWinToolbars.ButtonTool("HelpSetupRepair");
            Infragistics.Win.UltraWinToolbars.ButtonTool HelpSetupChange_Toolbars_Tool0 = new Infragistics.Win.UltraWinToolbars.ButtonTool("HelpSetupChange");
            Infragistics.Win.UltraWinToolbars.ButtonTool HelpSetupUSBInstallation_Toolbars_Tool0 = new Infragistics.Win.UltraWinToolbars.ButtonTool("HelpSetupUSBInstallation");
            Infragistics.Win.UltraWinToolbars.ButtonTool CreateFilterWithCitedReferences = new Infragistics.Win.UltraWinToolbars.ButtonTool("CreateFilterWithCitedReferences");
            Infragistics.Win.UltraWinToolbars.ButtonTool FormatPrefixSuffix_Toolbars_Tool0 = new Infragistics.Win.UltraWinToolbars.ButtonTool("FormatPrefixSuffix");
            this._suspendUserInteractionPanel_Toolbars_Dock_Area_Left = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._suspendUserInteractionPanel_Toolbars_Dock_Area_Right = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._suspendUserInteractionPanel_Toolbars_Dock_Area_Bottom = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._suspendUserInteractionPanel_Toolbars_Dock_Area_Top = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this.cancelledButton = new ZenlaNia.Controls.Button();
            this.splitterWrapperPanel = new System.Windows.Forms.Panel();
            this.horizontalSplitContainer = new ZenlaNia.Controls.SplitContainerEx();
            this.verticalSplitContainer = new System.Windows.Forms.SplitContainer();
            this.placeholdersLabel = new ZenlaNia.Controls.Label();
            this.mainTree = new ZenlaNia.Controls.Tree();
            this.previewEditor = new ZenlaNia.Controls.TextEditor();
            this.previewLabel = new ZenlaNia.Controls.Label();
            this.foundReferencesPanel = new System.Windows.Forms.Panel();
            this.referenceGrid = new ZenlaNia.Controls.UltraGrid();
            this.referenceGridBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.referencesLabel = new ZenlaNia.Controls.Label();
            this.noReferencesFoundPanel = new System.Windows.Forms.Panel();
            this.noReferencesFoundLabel = new ZenlaNia.Controls.Label();
            this.assignReferenceButton = new ZenlaNia.Controls.Button();
            this.citationStyleEditor = new ZenlaNia.Controls.TextEditor();
            this.citationStyleLabel = new ZenlaNia.Controls.Label();
            this.paddingPanel = new System.Windows.Forms.Panel();
            this.formatButton = new ZenlaNia.Controls.Button();
            this.helpBox = new ZenlaNia.Garvetro.Shell.Controls.Help.GarvetroHelpBox();
            this.mainStatusBar = new Infragistics.Win.UltraWinStatusBar.UltraStatusBar();
            this.redrawPanel = new System.Windows.Forms.Panel();
            this.suspendUserInteractionPanel = new System.Windows.Forms.Panel();
            this.toolbarsManager = new ZenlaNia.Controls.ToolbarsManager(this.components);
            this.startTimer = new System.Windows.Forms.Timer(this.components);
            this.splitterWrapperPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.horizontalSplitContainer)).BeginInit();
            this.horizontalSplitContainer.Panel1.SuspendLayout();
            this.horizontalSplitContainer.Panel2.SuspendLayout();
            this.horizontalSplitContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.verticalSplitContainer)).BeginInit();
            this.verticalSplitContainer.Panel1.SuspendLayout();
            this.verticalSplitContainer.Panel2.SuspendLayout();
            this.verticalSplitContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mainTree)).BeginInit();
            this.foundReferencesPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.referenceGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.referenceGridBindingSource)).BeginInit();
            this.noReferencesFoundPanel.SuspendLayout();
            this.paddingPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mainStatusBar)).BeginInit();
            this.redrawPanel.SuspendLayout();
            this.suspendUserInteractionPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.toolbarsManager)).BeginInit();
            this.SuspendLayout();
            // 
            // cancelledButton
            // 
            this.cancelledButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelledButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelledButton.Location = new System.Drawing.Point(565, 429);
            this.cancelledButton.Margin = new System.Windows.Forms.Padding(6, 10, 0, 10);
            this.cancelledButton.Name = "cancelledButton";
            this.cancelledButton.Size = new System.Drawing.Size(85, 23);
            this.cancelledButton.TabIndex = 4;
            this.cancelledButton.Text = "Abbrechen";
            this.cancelledButton.Click += new System.EventHandler(this.cancelledButton_Click);
            // 
            // splitterWrapperPanel
            // 
            this.splitterWrapperPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.splitterWrapperPanel.Controls.Add(this.horizontalSplitContainer);
            this.splitterWrapperPanel.Location = new System.Drawing.Point(20, 20);
            this.splitterWrapperPanel.Margin = new System.Windows.Forms.Padding(0);
            this.splitterWrapperPanel.Name = "splitterWrapperPanel";
            this.splitterWrapperPanel.Size = new System.Drawing.Size(630, 399);
            this.splitterWrapperPanel.TabIndex = 0;
            // 
            // horizontalSplitContainer
            // 
            this.horizontalSplitContainer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.horizontalSplitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.horizontalSplitContainer.Location = new System.Drawing.Point(10, 10);
            this.horizontalSplitContainer.Margin = new System.Windows.Forms.Padding(3, 3, 3, 10);
            this.horizontalSplitContainer.MinimumSize = new System.Drawing.Size(610, 408);
            this.horizontalSplitContainer.Name = "horizontalSplitContainer";
            this.horizontalSplitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // horizontalSplitContainer.Panel1
            // 
            this.horizontalSplitContainer.Panel1.Controls.Add(this.verticalSplitContainer);
            this.horizontalSplitContainer.Panel1MinSize = 250;
            // 
            // horizontalSplitContainer.Panel2
            // 
            this.horizontalSplitContainer.Panel2.Controls.Add(this.foundReferencesPanel);
            this.horizontalSplitContainer.Panel2.Controls.Add(this.noReferencesFoundPanel);
            this.horizontalSplitContainer.Panel2MinSize = 40;
            this.horizontalSplitContainer.Size = new System.Drawing.Size(610, 408);
            this.horizontalSplitContainer.SplitterDistance = 278;
            this.horizontalSplitContainer.SplitterWidth = 6;
            this.horizontalSplitContainer.TabIndex = 0;
            // 
            // verticalSplitContainer
            // 
            this.verticalSplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.verticalSplitContainer.Location = new System.Drawing.Point(0, 0);
            this.verticalSplitContainer.Name = "verticalSplitContainer";
            // 
            // verticalSplitContainer.Panel1
            // 
            this.verticalSplitContainer.Panel1.Controls.Add(this.placeholdersLabel);
            this.verticalSplitContainer.Panel1.Controls.Add(this.mainTree);
            // 
            // verticalSplitContainer.Panel2
            // 
            this.verticalSplitContainer.Panel2.Controls.Add(this.previewEditor);
            this.verticalSplitContainer.Panel2.Controls.Add(this.previewLabel);
            this.verticalSplitContainer.Size = new System.Drawing.Size(610, 278);
            this.verticalSplitContainer.SplitterDistance = 287;
            this.verticalSplitContainer.SplitterWidth = 3;
            this.verticalSplitContainer.TabIndex = 3;
            // 
            // placeholdersLabel
            // 
            this.placeholdersLabel.Location = new System.Drawing.Point(0, 0);
            this.placeholdersLabel.Name = "placeholdersLabel";
            this.placeholdersLabel.Size = new System.Drawing.Size(93, 15);
            this.placeholdersLabel.TabIndex = 0;
            this.placeholdersLabel.Text = "Titel-Platzhalter:";
            // 
            // mainTree
            // 
            this.mainTree.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.mainTree.HideSelection = false;
            this.mainTree.Location = new System.Drawing.Point(0, 21);
            this.mainTree.Margin = new System.Windows.Forms.Padding(3, 3, 10, 0);
            this.mainTree.Name = "mainTree";
            _FormatPublicationForm_Toolbars_Override_0.NodeSpacingBefore = 8;
            _FormatPublicationForm_Toolbars_Override_1.NodeSpacingBefore = 4;
            this.mainTree.NodeLevelOverrides.Add(_FormatPublicationForm_Toolbars_Override_0);
            this.mainTree.NodeLevelOverrides.Add(_FormatPublicationForm_Toolbars_Override_1);
            this.mainTree.ScrollBounds = Infragistics.Win.UltraWinTree.ScrollBounds.ScrollToFill;
            this.mainTree.SettingsKey = "FormatPublicationForm.mainTree";
            this.mainTree.Size = new System.Drawing.Size(287, 228);
            this.mainTree.TabIndex = 1;
            this.mainTree.AfterSelect += new Infragistics.Win.UltraWinTree.AfterNodeSelectEventHandler(this.mainTree_AfterSelect);
            this.mainTree.MouseUp += new System.Windows.Forms.MouseEventHandler(this.mainTree_MouseUp);
            // 
            // previewEditor
            // 
            this.previewEditor.AllowCut = false;
            this.previewEditor.AllowPaste = false;
            this.previewEditor.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.previewEditor.Location = new System.Drawing.Point(0, 21);
            this.previewEditor.Multiline = true;
            this.previewEditor.Name = "previewEditor";
            this.previewEditor.ReadOnly = true;
            this.previewEditor.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.Vertical;
            this.previewEditor.Size = new System.Drawing.Size(324, 228);
            this.previewEditor.TabIndex = 1;
            this.previewEditor.MouseUp += new System.Windows.Forms.MouseEventHandler(this.previewEditor_MouseUp);
            // 
            // previewLabel
            // 
            this.previewLabel.Location = new System.Drawing.Point(0, 0);
            this.previewLabel.Name = "previewLabel";
            this.previewLabel.Size = new System.Drawing.Size(59, 15);
            this.previewLabel.TabIndex = 0;
            this.previewLabel.Text = "Vorschau:";
            // 
            // foundReferencesPanel
            // 
            this.foundReferencesPanel.Controls.Add(this.referenceGrid);
            this.foundReferencesPanel.Controls.Add(this.referencesLabel);
            this.foundReferencesPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.foundReferencesPanel.Location = new System.Drawing.Point(0, 0);
            this.foundReferencesPanel.Name = "foundReferencesPanel";
            this.foundReferencesPanel.Padding = new System.Windows.Forms.Padding(0, 30, 0, 0);
            this.foundReferencesPanel.Size = new System.Drawing.Size(610, 124);
            this.foundReferencesPanel.TabIndex = 2;
            // 
            // referenceGrid
            // 
            this.referenceGrid.DataSource = this.referenceGridBindingSource;
            this.referenceGrid.DisplayLayout.AutoFitStyle = Infragistics.Win.UltraWinGrid.AutoFitStyle.ResizeAllColumns;
            _FormatPublicationForm_Toolbars_Band_0.ColHeadersVisible = false;
            _FormatPublicationForm_Toolbars_Col_0.Header.VisiblePosition = 0;
            _FormatPublicationForm_Toolbars_Col_0.MaxWidth = 30;
            _FormatPublicationForm_Toolbars_Col_0.MinWidth = 30;
            _FormatPublicationForm_Toolbars_Col_0.Width = 30;
            _FormatPublicationForm_Toolbars_Col_1.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
            _FormatPublicationForm_Toolbars_Col_1.CellDisplayStyle = Infragistics.Win.UltraWinGrid.CellDisplayStyle.FormattedText;
            _FormatPublicationForm_Toolbars_Col_1.CellMultiLine = Infragistics.Win.DefaultableBoolean.True;
            _FormatPublicationForm_Toolbars_Col_1.Header.VisiblePosition = 1;
            _FormatPublicationForm_Toolbars_Band_0.Columns.AddRange(new object[] {
            _FormatPublicationForm_Toolbars_Col_0,
            _FormatPublicationForm_Toolbars_Col_1});
            this.referenceGrid.DisplayLayout.BandsSerializer.Add(_FormatPublicationForm_Toolbars_Band_0);
            this.referenceGrid.DisplayLayout.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            appearance3.BackColor = System.Drawing.SystemColors.ActiveBorder;
            appearance3.BackColor2 = System.Drawing.SystemColors.ControlDark;
            appearance3.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
            appearance3.BorderColor = System.Drawing.SystemColors.Window;
            this.referenceGrid.DisplayLayout.GroupByBox.Appearance = appearance3;
            appearance4.ForeColor = System.Drawing.SystemColors.GrayText;
            this.referenceGrid.DisplayLayout.GroupByBox.BandLabelAppearance = appearance4;
            this.referenceGrid.DisplayLayout.GroupByBox.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
            appearance2.BackColor = System.Drawing.SystemColors.ControlLightLight;
            appearance2.BackColor2 = System.Drawing.SystemColors.Control;
            appearance2.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
            appearance2.ForeColor = System.Drawing.SystemColors.GrayText;
            this.referenceGrid.DisplayLayout.GroupByBox.PromptAppearance = appearance2;
            this.referenceGrid.DisplayLayout.MaxColScrollRegions = 1;
            this.referenceGrid.DisplayLayout.MaxRowScrollRegions = 1;
            this.referenceGrid.DisplayLayout.Override.AllowUpdate = Infragistics.Win.DefaultableBoolean.True;
            this.referenceGrid.DisplayLayout.Override.BorderStyleCell = Infragistics.Win.UIElementBorderStyle.None;
            this.referenceGrid.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.False;
            this.referenceGrid.DisplayLayout.Override.RowSizing = Infragistics.Win.UltraWinGrid.RowSizing.AutoFixed;
            this.referenceGrid.DisplayLayout.ScrollBounds = Infragistics.Win.UltraWinGrid.ScrollBounds.ScrollToFill;
            this.referenceGrid.DisplayLayout.ScrollStyle = Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
            this.referenceGrid.DisplayLayout.ViewStyle = Infragistics.Win.UltraWinGrid.ViewStyle.SingleBand;
            this.referenceGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.referenceGrid.Location = new System.Drawing.Point(0, 30);
            this.referenceGrid.Name = "referenceGrid";
            this.referenceGrid.Size = new System.Drawing.Size(610, 94);
            this.referenceGrid.TabIndex = 2;
            this.referenceGrid.CellChange += new Infragistics.Win.UltraWinGrid.CellEventHandler(this.referenceGrid_CellChange);
            // 
            // referenceGridBindingSource
            // 
            this.referenceGridBindingSource.DataSource = typeof(ZenlaNia.Garvetro.Shell.FormatPublicationDisplayCollection);
            // 
            // referencesLabel
            // 
            this.referencesLabel.Location = new System.Drawing.Point(0, 0);
            this.referencesLabel.Name = "referencesLabel";
            this.referencesLabel.Size = new System.Drawing.Size(94, 15);
            this.referencesLabel.TabIndex = 1;
            this.referencesLabel.Text = "Gefundene Titel:";
            // 
            // noReferencesFoundPanel
            // 
            this.noReferencesFoundPanel.Controls.Add(this.noReferencesFoundLabel);
            this.noReferencesFoundPanel.Controls.Add(this.assignReferenceButton);
            this.noReferencesFoundPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.noReferencesFoundPanel.Location = new System.Drawing.Point(0, 0);
            this.noReferencesFoundPanel.Name = "noReferencesFoundPanel";
            this.noReferencesFoundPanel.Padding = new System.Windows.Forms.Padding(0, 65, 0, 0);
            this.noReferencesFoundPanel.Size = new System.Drawing.Size(610, 124);
            this.noReferencesFoundPanel.TabIndex = 3;
            this.noReferencesFoundPanel.Visible = false;
            // 
            // noReferencesFoundLabel
            // 
            this.noReferencesFoundLabel.Location = new System.Drawing.Point(0, 0);
            this.noReferencesFoundLabel.Name = "noReferencesFoundLabel";
            this.noReferencesFoundLabel.Size = new System.Drawing.Size(257, 15);
            this.noReferencesFoundLabel.TabIndex = 0;
            this.noReferencesFoundLabel.Text = "Keine Titel für diesen Titel-Platzhalter gefunden";
            // 
            // assignReferenceButton
            // 
            this.assignReferenceButton.Location = new System.Drawing.Point(0, 31);
            this.assignReferenceButton.Margin = new System.Windows.Forms.Padding(10, 0, 0, 0);
            this.assignReferenceButton.Name = "assignReferenceButton";
            this.assignReferenceButton.Size = new System.Drawing.Size(130, 23);
            this.assignReferenceButton.TabIndex = 1;
            this.assignReferenceButton.Text = "Titel zuweisen...";
            this.assignReferenceButton.Click += new System.EventHandler(this.assignReferenceButton_Click);
            // 
            // citationStyleEditor
            // 
            this.citationStyleEditor.AllowCut = false;
            this.citationStyleEditor.AllowPaste = false;
            this.citationStyleEditor.AllowUndo = false;
            this.citationStyleEditor.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.citationStyleEditor.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.citationStyleEditor.DropDownStyle = ZenlaNia.Controls.DropDownStyle.AutoCompleteDropDown;
            this.citationStyleEditor.Location = new System.Drawing.Point(136, 429);
            this.citationStyleEditor.Margin = new System.Windows.Forms.Padding(0, 10, 0, 10);
            this.citationStyleEditor.Name = "citationStyleEditor";
            this.citationStyleEditor.ReadOnly = true;
            this.citationStyleEditor.SelectionMode = ZenlaNia.Controls.SelectionMode.OneOrZero;
            this.citationStyleEditor.Size = new System.Drawing.Size(279, 21);
            this.citationStyleEditor.TabIndex = 2;
            this.citationStyleEditor.AutoCompleted += new System.EventHandler(this.citationStyleEditor_AutoCompleted);
            this.citationStyleEditor.MouseUp += new System.Windows.Forms.MouseEventHandler(this.citationStyleEditor_MouseUp);
            // 
            // citationStyleLabel
            // 
            this.citationStyleLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
            this.citationStyleLabel.Location = new System.Drawing.Point(17, 432);
            this.citationStyleLabel.Margin = new System.Windows.Forms.Padding(3, 0, 10, 0);
            this.citationStyleLabel.Name = "citationStyleLabel";
            this.citationStyleLabel.Size = new System.Drawing.Size(71, 15);
            this.citationStyleLabel.Style = ZenlaNia.Controls.LabelStyle.Button;
            this.citationStyleLabel.TabIndex = 1;
            this.citationStyleLabel.TabStop = true;
            this.citationStyleLabel.Text = "Zitationsstil:";
            this.citationStyleLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.citationStyleLabel_LinkClicked);
            // 
            // paddingPanel
            // 
            this.paddingPanel.Controls.Add(this.citationStyleEditor);
            this.paddingPanel.Controls.Add(this.citationStyleLabel);
            this.paddingPanel.Controls.Add(this.splitterWrapperPanel);
            this.paddingPanel.Controls.Add(this.cancelledButton);
            this.paddingPanel.Controls.Add(this.formatButton);
            this.paddingPanel.Cursor = System.Windows.Forms.Cursors.Default;
            this.paddingPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.paddingPanel.Location = new System.Drawing.Point(0, 77);
            this.paddingPanel.Margin = new System.Windows.Forms.Padding(0);
            this.paddingPanel.Name = "paddingPanel";
            this.paddingPanel.Padding = new System.Windows.Forms.Padding(20, 20, 20, 10);
            this.paddingPanel.Size = new System.Drawing.Size(670, 465);
            this.paddingPanel.TabIndex = 0;
            // 
            // formatButton
            // 
            this.formatButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.formatButton.Enabled = false;
            this.formatButton.Location = new System.Drawing.Point(429, 429);
            this.formatButton.Margin = new System.Windows.Forms.Padding(10, 10, 0, 10);
            this.formatButton.Name = "formatButton";
            this.formatButton.Size = new System.Drawing.Size(130, 23);
            this.formatButton.TabIndex = 3;
            this.formatButton.Text = "Jetzt formatieren...";
            this.formatButton.Click += new System.EventHandler(this.formatButton_Click);
            // 
            // helpBox
            // 
            this.helpBox.Dock = System.Windows.Forms.DockStyle.Right;
            this.helpBox.Location = new System.Drawing.Point(670, 77);
            this.helpBox.Name = "helpBox";
            this.helpBox.Size = new System.Drawing.Size(200, 465);
            this.helpBox.TabIndex = 1;
            // 
            // mainStatusBar
            // 
            this.mainStatusBar.Location = new System.Drawing.Point(0, 542);
            this.mainStatusBar.Name = "mainStatusBar";
            ultraStatusPanel1.Key = "Info";
            ultraStatusPanel1.SizingMode = Infragistics.Win.UltraWinStatusBar.PanelSizingMode.Spring;
            ultraStatusPanel2.Key = "DocumentName";
            ultraStatusPanel2.Visible = false;
            ultraStatusPanel2.Width = 150;
            ultraStatusPanel3.Key = "Progress";
            ultraStatusPanel3.Style = Infragistics.Win.UltraWinStatusBar.PanelStyle.Progress;
            ultraStatusPanel3.Visible = false;
            ultraStatusPanel3.Width = 300;
            appearance1.TextHAlignAsString = "Center";
            ultraStatusPanel4.Appearance = appearance1;
            ultraStatusPanel4.Key = "CancelButton";
            ultraStatusPanel4.Style = Infragistics.Win.UltraWinStatusBar.PanelStyle.Button;
            ultraStatusPanel4.Text = "Abbrechen";
            ultraStatusPanel4.Visible = false;
            ultraStatusPanel4.Width = 85;
            ultraStatusPanel5.Key = "ProgressInfo";
            ultraStatusPanel5.SizingMode = Infragistics.Win.UltraWinStatusBar.PanelSizingMode.Spring;
            ultraStatusPanel5.Visible = false;
            this.mainStatusBar.Panels.AddRange(new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel[] {
            ultraStatusPanel1,
            ultraStatusPanel2,
            ultraStatusPanel3,
            ultraStatusPanel4,
            ultraStatusPanel5});
            this.mainStatusBar.Size = new System.Drawing.Size(870, 23);
            this.mainStatusBar.SizeGripVisible = Infragistics.Win.DefaultableBoolean.False;
            this.mainStatusBar.TabIndex = 5;
            this.mainStatusBar.ButtonClick += new Infragistics.Win.UltraWinStatusBar.PanelEventHandler(this.mainStatusBar_ButtonClick);
            // 
            // redrawPanel
            // 
            this.redrawPanel.Controls.Add(this.suspendUserInteractionPanel);
            this.redrawPanel.Controls.Add(this.mainStatusBar);
            this.redrawPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.redrawPanel.Location = new System.Drawing.Point(0, 0);
            this.redrawPanel.Name = "redrawPanel";
            this.redrawPanel.Size = new System.Drawing.Size(870, 565);
            this.redrawPanel.TabIndex = 0;
            // 
            // suspendUserInteractionPanel
            // 
            this.suspendUserInteractionPanel.Controls.Add(this.paddingPanel);
            this.suspendUserInteractionPanel.Controls.Add(this.helpBox);
            this.suspendUserInteractionPanel.Controls.Add(this._suspendUserInteractionPanel_Toolbars_Dock_Area_Left);
            this.suspendUserInteractionPanel.Controls.Add(this._suspendUserInteractionPanel_Toolbars_Dock_Area_Right);
            this.suspendUserInteractionPanel.Controls.Add(this._suspendUserInteractionPanel_Toolbars_Dock_Area_Bottom);
            this.suspendUserInteractionPanel.Controls.Add(this._suspendUserInteractionPanel_Toolbars_Dock_Area_Top);
            this.suspendUserInteractionPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.suspendUserInteractionPanel.Location = new System.Drawing.Point(0, 0);
            this.suspendUserInteractionPanel.Name = "suspendUserInteractionPanel";
            this.suspendUserInteractionPanel.Size = new System.Drawing.Size(870, 542);
            this.suspendUserInteractionPanel.TabIndex = 0;
            // 
            // _suspendUserInteractionPanel_Toolbars_Dock_Area_Left
            // 
            this._suspendUserInteractionPanel_Toolbars_Dock_Area_Left.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._suspendUserInteractionPanel_Toolbars_Dock_Area_Left.BackColor = System.Drawing.Color.White;
            this._suspendUserInteractionPanel_Toolbars_Dock_Area_Left.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Left;
            this._suspendUserInteractionPanel_Toolbars_Dock_Area_Left.ForeColor = System.Drawing.SystemColors.ControlText;
            this._suspendUserInteractionPanel_Toolbars_Dock_Area_Left.Location = new System.Drawing.Point(0, 77);
            this._suspendUserInteractionPanel_Toolbars_Dock_Area_Left.Name = "_suspendUserInteractionPanel_Toolbars_Dock_Area_Left";
            this._suspendUserInteractionPanel_Toolbars_Dock_Area_Left.Size = new System.Drawing.Size(0, 465);
            this._suspendUserInteractionPanel_Toolbars_Dock_Area_Left.ToolbarsManager = this.toolbarsManager;
            // 
            // toolbarsManager
            // 
            this.toolbarsManager.DesignerFlags = 1;
            this.toolbarsManager.DockWithinContainer = this.suspendUserInteractionPanel;
            optionSet2.AllowAllUp = false;
            optionSet5.AllowAllUp = false;
            this.toolbarsManager.OptionSets.Add(optionSet1);
            this.toolbarsManager.OptionSets.Add(optionSet2);
            this.toolbarsManager.OptionSets.Add(optionSet3);
            this.toolbarsManager.OptionSets.Add(optionSet4);
            this.toolbarsManager.OptionSets.Add(optionSet5);
            this.toolbarsManager.OptionSets.Add(optionSet6);
            this.toolbarsManager.ShowFullMenusDelay = 500;
            FormatPublicationForm_Toolbars_Dock_Area_Left_Toolbar0.DockedColumn = 0;
            FormatPublicationForm_Toolbars_Dock_Area_Left_Toolbar0.DockedRow = 0;
            FormatPublicationForm_Toolbars_Dock_Area_Left_Toolbar0.IsMainMenuBar = true;
            FormatPublicationForm_Toolbars_Dock_Area_Left_Toolbar0.NonInheritedTools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            FileMenu,
            EditMenu,
            ViewMenu,
            FormatMenu,
            CitationMenu,
            WindowMenu,
            HelpMenu});
            FormatPublicationForm_Toolbars_Dock_Area_Left_Toolbar0.Text = "Menu";
            FormatPublicationForm_Toolbars_Dock_Area_Left_Toolbar1.DockedColumn = 0;
            FormatPublicationForm_Toolbars_Dock_Area_Left_Toolbar1.DockedRow = 1;
            FileRescanDocument.InstanceProps.Caption = "FileRescanDocument";
            EditMoveUp.InstanceProps.IsFirstInGroup = true;
            FormatPublicationForm_Toolbars_Dock_Area_Left_Toolbar1.NonInheritedTools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            FileAdd,
            FileRescanDocument,
            EditMoveUp,
            EditMoveDown});
            FormatPublicationForm_Toolbars_Dock_Area_Left_Toolbar1.Text = "Standard";
            this.toolbarsManager.Toolbars.AddRange(new Infragistics.Win.UltraWinToolbars.UltraToolbar[] {
            FormatPublicationForm_Toolbars_Dock_Area_Left_Toolbar0,
            FormatPublicationForm_Toolbars_Dock_Area_Left_Toolbar1});
            FileMenu_Toolbars_Tool0.SharedPropsInternal.Caption = "FileMenu";
            FileOpenOriginalDocument_Toolbars_Tool1.InstanceProps.IsFirstInGroup = true;
            FileRemoveDocument.InstanceProps.IsFirstInGroup = true;
            FileFormatPublication.InstanceProps.IsFirstInGroup = true;
            Close.InstanceProps.IsFirstInGroup = true;
            FileMenu_Toolbars_Tool0.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            FileAdd_Toolbars_Tool0,
            FileRescanDocument_Toolbars_Tool2,
            FileOpenOriginalDocument_Toolbars_Tool1,
            FileRemoveDocument,
            FileFormatPublication,
            Close});
            FileRemoveDocument_Toolbars_Tool0.SharedPropsInternal.Caption = "FileRemoveDocument";
            FileRemoveDocument_Toolbars_Tool0.SharedPropsInternal.Enabled = false;
            appearance11.Image = global::ZenlaNia.Garvetro.Shell.Properties.Resources.Refresh;
            FileRescanDocument_Toolbars_Tool0.SharedPropsInternal.AppearancesSmall.Appearance = appearance11;
            FileRescanDocument_Toolbars_Tool0.SharedPropsInternal.Caption = "FileRescanDocument";
            FileRescanDocument_Toolbars_Tool0.SharedPropsInternal.DisplayStyle = Infragistics.Win.UltraWinToolbars.ToolDisplayStyle.ImageOnlyOnToolbars;
            FileRescanDocument_Toolbars_Tool0.SharedPropsInternal.Enabled = false;
            FileRescanDocument_Toolbars_Tool0.SharedPropsInternal.Shortcut = System.Windows.Forms.Shortcut.F5;
            appearance10.Image = global::ZenlaNia.Garvetro.Shell.Properties.Resources.ArrowBlueUp;
            EditMoveUp_Toolbars_Tool0.SharedPropsInternal.AppearancesSmall.Appearance = appearance10;
            EditMoveUp_Toolbars_Tool0.SharedPropsInternal.Caption = "EditMoveUp";
            EditMoveUp_Toolbars_Tool0.SharedPropsInternal.Enabled = false;
            EditMoveUp_Toolbars_Tool0.SharedPropsInternal.Shortcut = System.Windows.Forms.Shortcut.AltUpArrow;
            appearance9.Image = global::ZenlaNia.Garvetro.Shell.Properties.Resources.ArrowBlueDown;
            EditMoveDown_Toolbars_Tool0.SharedPropsInternal.AppearancesSmall.Appearance = appearance9;
            EditMoveDown_Toolbars_Tool0.SharedPropsInternal.Caption = "EditMoveDown";
            EditMoveDown_Toolbars_Tool0.SharedPropsInternal.Enabled = false;
            EditMoveDown_Toolbars_Tool0.SharedPropsInternal.Shortcut = System.Windows.Forms.Shortcut.AltDownArrow;
            EditMenu_Toolbars_Tool0.SharedPropsInternal.Caption = "EditMenu";
            Copy.InstanceProps.IsFirstInGroup = true;
            EditMoveUp_Toolbars_Tool1.InstanceProps.IsFirstInGroup = true;
            EditShowReference_Toolbars_Tool0.InstanceProps.IsFirstInGroup = true;
            EditMenu_Toolbars_Tool0.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            Copy,
            EditMoveUp_Toolbars_Tool1,
            EditMoveDown_Toolbars_Tool1,
            EditShowReference_Toolbars_Tool0,
            CreateFilterWithCitedReferences_Toolbars_Tool0});
            ViewMenu_Toolbars_Tool0.SharedPropsInternal.Caption = "ViewMenu";
            ViewMenu_Toolbars_Tool0.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            ViewPreview});
            ViewPreview_Toolbars_Tool0.SharedPropsInternal.Caption = "ViewPreview";
            ViewPreviewSmall.MenuDisplayStyle = Infragistics.Win.UltraWinToolbars.StateButtonMenuDisplayStyle.DisplayToolImage;
            ViewPreviewDefault.Checked = true;
            ViewPreviewDefault.MenuDisplayStyle = Infragistics.Win.UltraWinToolbars.StateButtonMenuDisplayStyle.DisplayToolImage;
            ViewPreviewLarge.MenuDisplayStyle = Infragistics.Win.UltraWinToolbars.StateButtonMenuDisplayStyle.DisplayToolImage;
            ViewPreview_Toolbars_Tool0.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            ViewPreviewSmall,
            ViewPreviewDefault,
            ViewPreviewLarge});
            FileOpenOriginalDocument.SharedPropsInternal.Caption = "FileOpenOriginalDocument";
            FileOpenOriginalDocument.SharedPropsInternal.Enabled = false;
            ViewPreviewSmall_Toolbars_Tool0.MenuDisplayStyle = Infragistics.Win.UltraWinToolbars.StateButtonMenuDisplayStyle.DisplayToolImage;
            ViewPreviewSmall_Toolbars_Tool0.OptionSetKey = "Preview";
            ViewPreviewSmall_Toolbars_Tool0.SharedPropsInternal.Caption = "ViewPreviewSmall";
            ViewPreviewDefault_Toolbars_Tool0.Checked = true;
            ViewPreviewDefault_Toolbars_Tool0.MenuDisplayStyle = Infragistics.Win.UltraWinToolbars.StateButtonMenuDisplayStyle.DisplayToolImage;
            ViewPreviewDefault_Toolbars_Tool0.OptionSetKey = "Preview";
            ViewPreviewDefault_Toolbars_Tool0.SharedPropsInternal.Caption = "ViewPreviewDefault";
            FormatMenu_Toolbars_Tool0.SharedPropsInternal.Caption = "FormatMenu";
            FormatYearOnly.MenuDisplayStyle = Infragistics.Win.UltraWinToolbars.StateButtonMenuDisplayStyle.DisplayToolImage;
            FormatPersonOnly.MenuDisplayStyle = Infragistics.Win.UltraWinToolbars.StateButtonMenuDisplayStyle.DisplayToolImage;
            FormatNoPar.MenuDisplayStyle = Infragistics.Win.UltraWinToolbars.StateButtonMenuDisplayStyle.DisplayToolImage;
            FormatNoBib.InstanceProps.IsFirstInGroup = true;
            FormatNoBib.MenuDisplayStyle = Infragistics.Win.UltraWinToolbars.StateButtonMenuDisplayStyle.DisplayToolImage;
            FormatBibOnly.MenuDisplayStyle = Infragistics.Win.UltraWinToolbars.StateButtonMenuDisplayStyle.DisplayToolImage;
            FormatBibCit.InstanceProps.IsFirstInGroup = true;
            FormatBibCit.MenuDisplayStyle = Infragistics.Win.UltraWinToolbars.StateButtonMenuDisplayStyle.DisplayToolImage;
            FormatFootCit.MenuDisplayStyle = Infragistics.Win.UltraWinToolbars.StateButtonMenuDisplayStyle.DisplayToolImage;
            FormatTextCit.MenuDisplayStyle = Infragistics.Win.UltraWinToolbars.StateButtonMenuDisplayStyle.DisplayToolImage;
            FormatPrefixSuffix.InstanceProps.IsFirstInGroup = true;
            FormatAssignReference.InstanceProps.IsFirstInGroup = true;
            FormatIgnoreSequenceNumbers.InstanceProps.IsFirstInGroup = true;
            FormatIgnoreSequenceNumbers.MenuDisplayStyle = Infragistics.Win.UltraWinToolbars.StateButtonMenuDisplayStyle.DisplayToolImage;
            FormatMenu_Toolbars_Tool0.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            FormatYearOnly,
            FormatPersonOnly,
            FormatNoPar,
            FormatNoBib,
            FormatBibOnly,
            FormatBibCit,
            FormatFootCit,
            FormatTextCit,
            FormatPrefixSuffix,
            FormatPageNumbers,
            FormatAssignReference,
            FormatIgnoreSequenceNumbers});
            FormatNoPar_Toolbars_Tool0.MenuDisplayStyle = Infragistics.Win.UltraWinToolbars.StateButtonMenuDisplayStyle.DisplayToolImage;
            FormatNoPar_Toolbars_Tool0.SharedPropsInternal.Caption = "FormatNoPar";
            FormatNoPar_Toolbars_Tool0.SharedPropsInternal.Enabled = false;
            FormatBibOnly_Toolbars_Tool0.MenuDisplayStyle = Infragistics.Win.UltraWinToolbars.StateButtonMenuDisplayStyle.DisplayToolImage;
            FormatBibOnly_Toolbars_Tool0.OptionSetKey = "BibliographyOptions";
            FormatBibOnly_Toolbars_Tool0.SharedPropsInternal.Caption = "FormatBibOnly";
            FormatBibOnly_Toolbars_Tool0.SharedPropsInternal.Enabled = false;
            FormatNoBib_Toolbars_Tool0.MenuDisplayStyle = Infragistics.Win.UltraWinToolbars.StateButtonMenuDisplayStyle.DisplayToolImage;
            FormatNoBib_Toolbars_Tool0.OptionSetKey = "BibliographyOptions";
            FormatNoBib_Toolbars_Tool0.SharedPropsInternal.Caption = "FormatNoBib";
            FormatNoBib_Toolbars_Tool0.SharedPropsInternal.Enabled = false;
            FormatBibCit_Toolbars_Tool0.MenuDisplayStyle = Infragistics.Win.UltraWinToolbars.StateButtonMenuDisplayStyle.DisplayToolImage;
            FormatBibCit_Toolbars_Tool0.OptionSetKey = "RuleSetOverride";
            FormatBibCit_Toolbars_Tool0.SharedPropsInternal.Caption = "FormatBibCit";
            FormatBibCit_Toolbars_Tool0.SharedPropsInternal.Enabled = false;
            FormatTextCit_Toolbars_Tool0.MenuDisplayStyle = Infragistics.Win.UltraWinToolbars.StateButtonMenuDisplayStyle.DisplayToolImage;
            FormatTextCit_Toolbars_Tool0.OptionSetKey = "RuleSetOverride";
            FormatTextCit_Toolbars_Tool0.SharedPropsInternal.Caption = "FormatTextCit";
            FormatTextCit_Toolbars_Tool0.SharedPropsInternal.Enabled = false;
            FormatFootCit_Toolbars_Tool0.MenuDisplayStyle = Infragistics.Win.UltraWinToolbars.StateButtonMenuDisplayStyle.DisplayToolImage;
            FormatFootCit_Toolbars_Tool0.OptionSetKey = "RuleSetOverride";
            FormatFootCit_Toolbars_Tool0.SharedPropsInternal.Caption = "FormatFootCit";
            FormatFootCit_Toolbars_Tool0.SharedPropsInternal.Enabled = false;
            FormatPersonOnly_Toolbars_Tool0.MenuDisplayStyle = Infragistics.Win.UltraWinToolbars.StateButtonMenuDisplayStyle.DisplayToolImage;
            FormatPersonOnly_Toolbars_Tool0.SharedPropsInternal.Caption = "FormatPersonOnly";
            FormatPersonOnly_Toolbars_Tool0.SharedPropsInternal.Enabled = false;
            FormatYearOnly_Toolbars_Tool0.MenuDisplayStyle = Infragistics.Win.UltraWinToolbars.StateButtonMenuDisplayStyle.DisplayToolImage;
            FormatYearOnly_Toolbars_Tool0.SharedPropsInternal.Caption = "FormatYearOnly";
            FormatYearOnly_Toolbars_Tool0.SharedPropsInternal.Enabled = false;
            WindowList.SharedPropsInternal.Caption = "WindowList";
            ViewPreviewLarge_Toolbars_Tool0.MenuDisplayStyle = Infragistics.Win.UltraWinToolbars.StateButtonMenuDisplayStyle.DisplayToolImage;
            ViewPreviewLarge_Toolbars_Tool0.OptionSetKey = "Preview";
            ViewPreviewLarge_Toolbars_Tool0.SharedPropsInternal.Caption = "ViewPreviewLarge";
            FormatAssignReference_Toolbars_Tool0.SharedPropsInternal.Caption = "FormatAssignReference";
            FormatAssignReference_Toolbars_Tool0.SharedPropsInternal.Enabled = false;
            FormatPageNumbers_Toolbars_Tool0.SharedPropsInternal.Caption = "FormatPageNumbers";
            FormatPageNumbers_Toolbars_Tool0.SharedPropsInternal.Enabled = false;
            appearance8.Image = global::ZenlaNia.Garvetro.Shell.Properties.Resources.Copy;
            Copy_Toolbars_Tool0.SharedPropsInternal.AppearancesSmall.Appearance = appearance8;
            Copy_Toolbars_Tool0.SharedPropsInternal.Caption = "Copy";
            Copy_Toolbars_Tool0.SharedPropsInternal.Shortcut = System.Windows.Forms.Shortcut.CtrlC;
            Close_Toolbars_Tool0.SharedPropsInternal.Caption = "Close";
            FileFormatPublication_Toolbars_Tool0.SharedPropsInternal.Caption = "FileFormatPublication";
            FileFormatPublication_Toolbars_Tool0.SharedPropsInternal.Enabled = false;
            appearance7.Image = global::ZenlaNia.Garvetro.Shell.Properties.Resources.FAQ;
            HelpGarvetroOnlineFAQ.SharedPropsInternal.AppearancesSmall.Appearance = appearance7;
            HelpGarvetroOnlineFAQ.SharedPropsInternal.Caption = "HelpGarvetroOnlineFAQ";
            HelpGarvetroOnlineFeedback.SharedPropsInternal.Caption = "HelpGarvetroOnlineFeedback";
            HelpLicense.SharedPropsInternal.Caption = "HelpLicense";
            HelpInfo.SharedPropsInternal.Caption = "HelpInfo";
            HelpLiveUpdate.SharedPropsInternal.Caption = "HelpLiveUpdate";
            appearance6.Image = global::ZenlaNia.Garvetro.Shell.Properties.Resources.Support;
            HelpGarvetroOnlineSupport.SharedPropsInternal.AppearancesSmall.Appearance = appearance6;
            HelpGarvetroOnlineSupport.SharedPropsInternal.Caption = "HelpGarvetroOnlineSupport";
            HelpGarvetroOnline.SharedPropsInternal.Caption = "HelpGarvetroOnline";
            appearance5.Image = global::ZenlaNia.Garvetro.Shell.Properties.Resources.Manual;
            HelpGarvetroManual.SharedPropsInternal.AppearancesSmall.Appearance = appearance5;
            HelpGarvetroManual.SharedPropsInternal.Caption = "HelpGarvetroManual";
            HelpGarvetroManual.SharedPropsInternal.Shortcut = System.Windows.Forms.Shortcut.F1;
            ShowPublicationAssistant.SharedPropsInternal.Caption = "ShowPublicationAssistant";
            ShowPublicationAssistant.SharedPropsInternal.Shortcut = System.Windows.Forms.Shortcut.F7;
            WindowMenu_Toolbars_Tool0.SharedPropsInternal.Caption = "WindowMenu";
            WindowMenu_Toolbars_Tool0.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            WindowList_Toolbars_Tool0});
            HelpMenu_Toolbars_Tool0.SharedPropsInternal.Caption = "HelpMenu";
            HelpGarvetroManual_Toolbars_Tool0.InstanceProps.IsFirstInGroup = true;
            HelpLiveUpdate_Toolbars_Tool0.InstanceProps.IsFirstInGroup = true;
            HelpBuyGarvetro.InstanceProps.IsFirstInGroup = true;
            HelpMenu_Toolbars_Tool0.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            HelpGarvetroManual_Toolbars_Tool0,
            HelpGarvetroOnlineSupport_Toolbars_Tool0,
            HelpGarvetroOnlineFeedback_Toolbars_Tool0,
            HelpLiveUpdate_Toolbars_Tool0,
            HelpSetupUSBInstallation,
            HelpSetupRepair,
            HelpSetupChange,
            HelpBuyGarvetro,
            HelpLicense_Toolbars_Tool0,
            HelpInfo_Toolbars_Tool0});
            CitationMenu_Toolbars_Tool0.SharedPropsInternal.Caption = "CitationMenu";
            ShowCitationStyleList.InstanceProps.IsFirstInGroup = true;
            CitationMenu_Toolbars_Tool0.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            ShowPublicationAssistant_Toolbars_Tool0,
            ShowCitationStyleList});
            HelpGarvetroManual_Toolbars_Tool1.DropDownArrowStyle = Infragistics.Win.UltraWinToolbars.DropDownArrowStyle.Segmented;
            appearance13.Image = global::ZenlaNia.Garvetro.Shell.Properties.Resources.Open;
            HelpGarvetroManual_Toolbars_Tool1.SharedPropsInternal.AppearancesSmall.Appearance = appearance13;
            HelpGarvetroManual_Toolbars_Tool1.SharedPropsInternal.Caption = "FileAdd";
            HelpGarvetroManual_Toolbars_Tool1.SharedPropsInternal.DisplayStyle = Infragistics.Win.UltraWinToolbars.ToolDisplayStyle.ImageOnlyOnToolbars;
            HelpGarvetroManual_Toolbars_Tool1.SharedPropsInternal.Shortcut = System.Windows.Forms.Shortcut.CtrlO;
            HelpGarvetroManual_Toolbars_Tool1.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            RecentList});
            RecentList_Toolbars_Tool0.MoreItemsText = "Weitere...";
            RecentList_Toolbars_Tool0.SharedPropsInternal.Caption = "RecentList";
            DocumentNodeContextMenu_Toolbars_Tool0.SharedPropsInternal.Caption = "DocumentNodeContextMenu";
            EditMoveUp_Toolbars_Tool2.InstanceProps.IsFirstInGroup = true;
            FileOpenOriginalDocument_Toolbars_Tool0.InstanceProps.IsFirstInGroup = true;
            CitationMenu_Toolbars_Tool1.InstanceProps.IsFirstInGroup = true;
            DocumentNodeContextMenu_Toolbars_Tool0.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            FileAdd_Toolbars_Tool1,
            EditMoveUp_Toolbars_Tool2,
            EditMoveDown_Toolbars_Tool2,
            FileOpenOriginalDocument_Toolbars_Tool0,
            FileRescanDocument_Toolbars_Tool1,
            FileRemoveDocument_Toolbars_Tool1,
            CitationMenu_Toolbars_Tool1});
            StandardContextMenu.SharedPropsInternal.Caption = "StandardContextMenu";
            CitationMenu_Toolbars_Tool2.InstanceProps.IsFirstInGroup = true;
            StandardContextMenu.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            FileAdd_Toolbars_Tool2,
            CitationMenu_Toolbars_Tool2});
            PreviewEditorContextMenu.SharedPropsInternal.Caption = "PreviewEditorContextMenu";
            FileAdd_Toolbars_Tool3.InstanceProps.IsFirstInGroup = true;
            CitationMenu_Toolbars_Tool3.InstanceProps.IsFirstInGroup = true;
            ViewPreview_Toolbars_Tool1.InstanceProps.IsFirstInGroup = true;
            PreviewEditorContextMenu.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            Copy_Toolbars_Tool1,
            FileAdd_Toolbars_Tool3,
            CitationMenu_Toolbars_Tool3,
            ViewPreview_Toolbars_Tool1});
            EditShowReference_Toolbars_Tool1.SharedPropsInternal.Caption = "EditShowReference";
            PlaceholderNodeContextMenu.SharedPropsInternal.Caption = "PlaceholderNodeContextMenu";
            FormatYearOnly_Toolbars_Tool1.InstanceProps.IsFirstInGroup = true;
            FormatYearOnly_Toolbars_Tool1.MenuDisplayStyle = Infragistics.Win.UltraWinToolbars.StateButtonMenuDisplayStyle.DisplayToolImage;
            FormatPersonOnly_Toolbars_Tool1.MenuDisplayStyle = Infragistics.Win.UltraWinToolbars.StateButtonMenuDisplayStyle.DisplayToolImage;
            FormatNoPar_Toolbars_Tool1.MenuDisplayStyle = Infragistics.Win.UltraWinToolbars.StateButtonMenuDisplayStyle.DisplayToolImage;
            FormatBibOnly_Toolbars_Tool1.InstanceProps.IsFirstInGroup = true;
            FormatBibOnly_Toolbars_Tool1.MenuDisplayStyle = Infragistics.Win.UltraWinToolbars.StateButtonMenuDisplayStyle.DisplayToolImage;
            FormatNoBib_Toolbars_Tool1.MenuDisplayStyle = Infragistics.Win.UltraWinToolbars.StateButtonMenuDisplayStyle.DisplayToolImage;
            FormatTextCit_Toolbars_Tool1.InstanceProps.IsFirstInGroup = true;
            FormatTextCit_Toolbars_Tool1.MenuDisplayStyle = Infragistics.Win.UltraWinToolbars.StateButtonMenuDisplayStyle.DisplayToolImage;
            FormatBibCit_Toolbars_Tool1.MenuDisplayStyle = Infragistics.Win.UltraWinToolbars.StateButtonMenuDisplayStyle.DisplayToolImage;
            FormatFootCit_Toolbars_Tool1.MenuDisplayStyle = Infragistics.Win.UltraWinToolbars.StateButtonMenuDisplayStyle.DisplayToolImage;
            FormatPageNumbers_Toolbars_Tool1.InstanceProps.IsFirstInGroup = true;
            EditShowReference_Toolbars_Tool2.InstanceProps.IsFirstInGroup = true;
            ViewPreview_Toolbars_Tool2.InstanceProps.IsFirstInGroup = true;
            PlaceholderNodeContextMenu.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            Copy_Toolbars_Tool2,
            FormatYearOnly_Toolbars_Tool1,
            FormatPersonOnly_Toolbars_Tool1,
            FormatNoPar_Toolbars_Tool1,
            FormatBibOnly_Toolbars_Tool1,
            FormatNoBib_Toolbars_Tool1,
            FormatTextCit_Toolbars_Tool1,
            FormatBibCit_Toolbars_Tool1,
            FormatFootCit_Toolbars_Tool1,
            FormatPageNumbers_Toolbars_Tool1,
            EditShowReference_Toolbars_Tool2,
            FormatAssignReference_Toolbars_Tool1,
            ViewPreview_Toolbars_Tool2});
            FormatIgnoreSequenceNumbers_Toolbars_Tool0.MenuDisplayStyle = Infragistics.Win.UltraWinToolbars.StateButtonMenuDisplayStyle.DisplayToolImage;
            FormatIgnoreSequenceNumbers_Toolbars_Tool0.SharedPropsInternal.Caption = "FormatIgnoreSequenceNumbers";
            ShowCitationStyleList_Toolbars_Tool0.SharedPropsInternal.Caption = "ShowCitationStyleList";
            ChangeCitationStyle.InstanceProps.IsFirstInGroup = true;
            EditCitationStyles.InstanceProps.IsFirstInGroup = true;
            ShowCitationStyleList_Toolbars_Tool0.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            ChangeCitationStyle,
            CitationStyleList,
            EditCitationStyles});
            CitationStyleList_Toolbars_Tool0.SharedPropsInternal.Caption = "CitationStyleList";
            ChangeCitationStyle_Toolbars_Tool0.SharedPropsInternal.Caption = "ChangeCitationStyle";
            EditCitationStyles_Toolbars_Tool0.SharedPropsInternal.Caption = "EditCitationStyles";
            HelpBuyGarvetro_Toolbars_Tool0.SharedPropsInternal.Caption = "HelpBuyGarvetro";
            HelpSetupRepair_Toolbars_Tool0.SharedPropsInternal.Caption = "HelpSetupRepair";
            HelpSetupChange_Toolbars_Tool0.SharedPropsInternal.Caption = "HelpSetupChange";
            HelpSetupUSBInstallation_Toolbars_Tool0.SharedPropsInternal.Caption = "HelpSetupUSBInstallation";
            CreateFilterWithCitedReferences.SharedPropsInternal.Caption = "CreateFilterWithCitedReferences";
            FormatPrefixSuffix_Toolbars_Tool0.SharedPropsInternal.Caption = "FormatPrefixSuffix";
            FormatPrefixSuffix_Toolbars_Tool0.SharedPropsInternal.Enabled = false;
            this.toolbarsManager.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            FileMenu_Toolbars_Tool0,
            FileRemoveDocument_Toolbars_Tool0,
            FileRescanDocument_Toolbars_Tool0,
            EditMoveUp_Toolbars_Tool0,
            EditMoveDown_Toolbars_Tool0,
            EditMenu_Toolbars_Tool0,
            ViewMenu_Toolbars_Tool0,
            ViewPreview_Toolbars_Tool0,
            FileOpenOriginalDocument,
            ViewPreviewSmall_Toolbars_Tool0,
            ViewPreviewDefault_Toolbars_Tool0,
            FormatMenu_Toolbars_Tool0,
            FormatNoPar_Toolbars_Tool0,
            FormatBibOnly_Toolbars_Tool0,
            FormatNoBib_Toolbars_Tool0,
            FormatBibCit_Toolbars_Tool0,
            FormatTextCit_Toolbars_Tool0,
            FormatFootCit_Toolbars_Tool0,
            FormatPersonOnly_Toolbars_Tool0,
            FormatYearOnly_Toolbars_Tool0,
            WindowList,
            ViewPreviewLarge_Toolbars_Tool0,
            FormatAssignReference_Toolbars_Tool0,
            FormatPageNumbers_Toolbars_Tool0,
            Copy_Toolbars_Tool0,
            Close_Toolbars_Tool0,
            FileFormatPublication_Toolbars_Tool0,
            HelpGarvetroOnlineFAQ,
            HelpGarvetroOnlineFeedback,
            HelpLicense,
            HelpInfo,
            HelpLiveUpdate,
            HelpGarvetroOnlineSupport,
            HelpGarvetroOnline,
            HelpGarvetroManual,
            ShowPublicationAssistant,
            WindowMenu_Toolbars_Tool0,
            HelpMenu_Toolbars_Tool0,
            CitationMenu_Toolbars_Tool0,
            HelpGarvetroManual_Toolbars_Tool1,
            RecentList_Toolbars_Tool0,
            DocumentNodeContextMenu_Toolbars_Tool0,
            StandardContextMenu,
            PreviewEditorContextMenu,
            EditShowReference_Toolbars_Tool1,
            PlaceholderNodeContextMenu,
            FormatIgnoreSequenceNumbers_Toolbars_Tool0,
            ShowCitationStyleList_Toolbars_Tool0,
            CitationStyleList_Toolbars_Tool0,
            ChangeCitationStyle_Toolbars_Tool0,
            EditCitationStyles_Toolbars_Tool0,
            HelpBuyGarvetro_Toolbars_Tool0,
            HelpSetupRepair_Toolbars_Tool0,
            HelpSetupChange_Toolbars_Tool0,
            HelpSetupUSBInstallation_Toolbars_Tool0,
            CreateFilterWithCitedReferences,
            FormatPrefixSuffix_Toolbars_Tool0});
            // 
            // _suspendUserInteractionPanel_Toolbars_Dock_Area_Right
            // 
            this._suspendUserInteractionPanel_Toolbars_Dock_Area_Right.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._suspendUserInteractionPanel_Toolbars_Dock_Area_Right.BackColor = System.Drawing.Color.White;
            this._suspendUserInteractionPanel_Toolbars_Dock_Area_Right.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Right;
            this._suspendUserInteractionPanel_Toolbars_Dock_Area_Right.ForeColor = System.Drawing.SystemColors.ControlText;
            this._suspendUserInteractionPanel_Toolbars_Dock_Area_Right.Location = new System.Drawing.Point(870, 77);
            this._suspendUserInteractionPanel_Toolbars_Dock_Area_Right.Name = "_suspendUserInteractionPanel_Toolbars_Dock_Area_Right";
            this._suspendUserInteractionPanel_Toolbars_Dock_Area_Right.Size = new System.Drawing.Size(0, 465);
            this._suspendUserInteractionPanel_Toolbars_Dock_Area_Right.ToolbarsManager = this.toolbarsManager;
            // 
            // _suspendUserInteractionPanel_Toolbars_Dock_Area_Bottom
            // 
            this._suspendUserInteractionPanel_Toolbars_Dock_Area_Bottom.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._suspendUserInteractionPanel_Toolbars_Dock_Area_Bottom.BackColor = System.Drawing.Color.White;
            this._suspendUserInteractionPanel_Toolbars_Dock_Area_Bottom.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Bottom;
            this._suspendUserInteractionPanel_Toolbars_Dock_Area_Bottom.ForeColor = System.Drawing.SystemColors.ControlText;
            this._suspendUserInteractionPanel_Toolbars_Dock_Area_Bottom.Location = new System.Drawing.Point(0, 542);
            this._suspendUserInteractionPanel_Toolbars_Dock_Area_Bottom.Name = "_suspendUserInteractionPanel_Toolbars_Dock_Area_Bottom";
            this._suspendUserInteractionPanel_Toolbars_Dock_Area_Bottom.Size = new System.Drawing.Size(870, 0);
            this._suspendUserInteractionPanel_Toolbars_Dock_Area_Bottom.ToolbarsManager = this.toolbarsManager;
            // 
            // _suspendUserInteractionPanel_Toolbars_Dock_Area_Top
            // 
            this._suspendUserInteractionPanel_Toolbars_Dock_Area_Top.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._suspendUserInteractionPanel_Toolbars_Dock_Area_Top.BackColor = System.Drawing.Color.White;
            this._suspendUserInteractionPanel_Toolbars_Dock_Area_Top.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Top;
            this._suspendUserInteractionPanel_Toolbars_Dock_Area_Top.ForeColor = System.Drawing.SystemColors.ControlText;
            this._suspendUserInteractionPanel_Toolbars_Dock_Area_Top.Location = new System.Drawing.Point(0, 0);
            this._suspendUserInteractionPanel_Toolbars_Dock_Area_Top.Name = "_suspendUserInteractionPanel_Toolbars_Dock_Area_Top";
            this._suspendUserInteractionPanel_Toolbars_Dock_Area_Top.Size = new System.Drawing.Size(870, 77);
            this._suspendUserInteractionPanel_Toolbars_Dock_Area_Top.ToolbarsManager = this.toolbarsManager;
            // 
            // startTimer
            // 
            this.startTimer.Tick += new System.EventHandler(this.startTimer_Tick);
            // 
            // FormatPublicationForm
            // 
            this.AcceptButton = this.formatButton;
            this.CancelButton = this.cancelledButton;
            this.ClientSize = new System.Drawing.Size(870, 565);
            this.Controls.Add(this.redrawPanel);
            this.MinimumSize = new System.Drawing.Size(730, 600);
            this.Name = "FormatPublicationForm";
            this.Text = "Publikation formatieren";
            this.splitterWrapperPanel.ResumeLayout(false);
            this.horizontalSplitContainer.Panel1.ResumeLayout(false);
            this.horizontalSplitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.horizontalSplitContainer)).EndInit();
            this.horizontalSplitContainer.ResumeLayout(false);
            this.verticalSplitContainer.Panel1.ResumeLayout(false);
            this.verticalSplitContainer.Panel1.PerformLayout();
            this.verticalSplitContainer.Panel2.ResumeLayout(false);
            this.verticalSplitContainer.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.verticalSplitContainer)).EndInit();
            this.verticalSplitContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.mainTree)).EndInit();
            this.foundReferencesPanel.ResumeLayout(false);
            this.foundReferencesPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.referenceGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.referenceGridBindingSource)).EndInit();
            this.noReferencesFoundPanel.ResumeLayout(false);
            this.noReferencesFoundPanel.PerformLayout();
            this.paddingPanel.ResumeLayout(false);
            this.paddingPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mainStatusBar)).EndInit();
            this.redrawPanel.ResumeLayout(false);
            this.suspendUserInteractionPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.toolbarsManager)).EndInit();
            this.ResumeLayout(false);

		}

		#endregion
	}
}
