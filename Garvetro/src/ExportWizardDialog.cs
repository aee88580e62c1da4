/*
 * Runs an export wizard. Apply reads the controls of the page whose index is held in _tabIndex and
 * writes the user's choices into shared state: the reference selection, the active transformer and
 * an export profile held in _dataExchangeProperty. The profile is created on the transformer page
 * (index 1) as a file export, or on the credentials page (index 8) as an online export. Pages 2
 * and 3 then fill it in by casting it, so one of those two pages has to be applied first. The
 * BibTeX pages 4, 6 and 7 edit the active transformer, cloning a built-in one first, and page 7
 * can save it as a file. Apply returns false when input is rejected or a prompt is declined.
 */
using Infragistics.Win;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinTabControl;
using ZenlaNia.Azure;
using ZenlaNia.Garvetro.BackOffice;
using ZenlaNia.Garvetro.DataExchange;
using ZenlaNia.Garvetro.Metadata;
using ZenlaNia.Garvetro.Settings;
using ZenlaNia.Garvetro.Shell;
using ZenlaNia.Garvetro.Shell.Controls;
using ZenlaNia.Garvetro.Shell.Controls.DataExchange;
using ZenlaNia.Garvetro.Shell.Controls.Help;
using ZenlaNia.Garvetro.Shell.Controls.UISections;
using ZenlaNia.Garvetro.Shell.Presenters;
using ZenlaNia.Controls;
using ZenlaNia.Drawing;
using ZenlaNia.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Button = ZenlaNia.Controls.Button;
using CheckBox = ZenlaNia.Controls.CheckBox;
using Label = ZenlaNia.Controls.Label;
using RadioButton = ZenlaNia.Controls.RadioButton;

namespace ZenlaNia.Garvetro.Shell
{
    public partial class ExportWizardDialog : ProjectShellForm
    {
        #region Variables

        /// <summary>
        /// The reference scope for the export. It starts as All and is set from the radio buttons
        /// on page 0; page 2 can override it while a TeX file is being scanned.
        /// </summary>
        private ReferenceSelection _referenceSelection = ReferenceSelection.All;
        /// <summary>
        /// Holds the user's own scope while page 2 has forced All for a TeX scan. Unknown means no
        /// scope has been set aside yet.
        /// </summary>
        private ReferenceSelection _referenceSelectionTemp = ReferenceSelection.Unknown;
        /// <summary>
        /// The export profile built up across pages. Page 1 sets it to a file-export profile and
        /// page 8 to an online-export profile, and each of these replaces any earlier one.
        /// </summary>
        private IExportDataExchangeProperty _dataExchangeProperty;
        /// <summary>
        /// The transformer being used. Page 1 sets it from the list, or the second constructor
        /// supplies it. Page 4 may replace it with a clone, and pages 6 and 7 edit and save it in
        /// place.
        /// </summary>
        private Transformer _activeTransformer;
        private TextEditor _activeBibTeXRefEditor;
        private ImportReferenceType _activeReferenceType;
        /// <summary>
        /// Index of the page that Apply works on; each case in Apply's switch matches one value.
        /// Case 2 can also move it to 3.
        /// </summary>
        private int _tabIndex = 0;
        private List<int> _tabHistory = new List<int>();
        private bool _bibTeXReferenceTypeMappingIsValid = false;
        /// <summary>
        /// Cleared when the user declines to save the transformer on page 7. Page 2 checks this
        /// flag to decide whether to move the index to the save-profile page.
        /// </summary>
        private bool _showSaveDataExchangePropertyPage = true;
        private ComboBoxHelperCollection _bibTeXReferenceTypes = new ComboBoxHelperCollection();
        private SortedDictionary<string, ImportReferenceType> _refTypes = new SortedDictionary<string, ImportReferenceType>();
        private IContainer components = null;

        private UltraTabSharedControlsPage ultraTabSharedControlsPage1;
        private GarvetroHelpBox helpBox;
        private System.Windows.Forms.Panel leftPanel;
        private Button cancelledButton;
        private Label titleLabel;
        private UltraTabControl mainTabControl;
        private UltraTabSharedControlsPage tabularDefinitionSelectionTabShared;
        private UltraTabPageControl tabularDefinitionSelectionTabPage;
        private UltraTabPageControl transformerSelectionTabPage;
        private UltraTabPageControl fileSelectionTabPage;
        private Button fileSelectionDialogButton;
        private TextEditor exportFileNameTextEditor;
        private UltraTabPageControl saveDataExchangePropertyTabPage;
        private RadioButton saveDataExchangePropertyYesRadioButton;
        private RadioButton saveDataExchangePropertyNoRadioButton;
        private TextEditor saveDataExchangePropertyNameTextEditor;
        private UltraTabPageControl bibTeXExportReferenceTypeMappingTabPage;
        private UltraTabPageControl bibTeXExportFieldMappingTabPage;
        private UltraTabPageControl bibTeXExportSettingsTabPage;
        private CheckBox bibTeXExportTransformerUseUnixFormatCheckBox;
        private CheckBox bibTeXExportTransformerMaxFieldLengthCheckBox;
        private CheckBox bibTeXExportTransformerUseLaTeXUrlCheckBox;
        private CheckBox bibTeXExportTransformerUseCrossRefCheckBox;
        private TextEditor bibTeXExportTransformerTextFormatTextEditor;
        private CheckBox bibTeXExportTransformerUseLaTeXCheckBox;
        private TextEditor bibTeXExportTransformerMergeTitleFieldsTitleSupplementTextEditor;
        private TextEditor bibTeXExportTransformerMergeTitleFieldsShortTitleTextEditor;
        private Label bibTeXExportTransformerMergeTitleFieldsTitleSupplementLabel;
        private Label bibTeXExportTransformerMergeTitleFieldsShortTitleLabel;
        private CheckBox mergeTitleFieldsTitleSupplementCheckBox;
        private CheckBox mergeTitleFieldsShortTitleCheckBox;
        private TextEditor bibTeXExportTransformerKeywordSplitterTextEditor;
        private Label bibTeXExportTransformerKeywordSplitterLabel;
        private TextEditor bibTeXExportTransformerPersonSplitterTextEditor;
        private Label bibTeXExportTransformerPersonNameSplitterLabel;
        private Label bibTeXExportTransformerPersonNameSequenceLabel;
        private TextEditor bibTeXExportTransformerFieldDelimiterTextEditor;
        private Label bibTeXExportTransformerFieldDelimiterLabel;
        private CheckBox bibTeXExportTransformerYearTwoDigitsCheckBox;
        private TextEditor bibTeXExportTransformerPersonNameSequenceTextEditor;
        private Label bibTeXExportTransformerTextFormatLabel;
        private CheckBox bibTeXExportTransformerMergeTitleFieldsCheckBox;
        private CheckBox bibTeXExportTransformerUseBracesCheckBox;
        private TextEditor referenceTypeSelectionTextEditor;
        private System.Windows.Forms.Panel fieldPanel;
        private Label referenceTypeLabel;
        private UltraTabPageControl bibTeXExportSaveTransformerTabTabPage;
        private TextEditor bibTeXExportTransformerHelpContextTextEditor;
        private Label customTransformerHelpContextLabel;
        private TextEditor bibTeXExportTransformerNameTextEditor;
        private RadioButton bibTeXExportTransformerSaveYesRadioButton;
        private RadioButton bibTeXExportTransformerSaveNoRadioButton;
        private RadioButton exportToFileRadioButton;
        private RadioButton exportToClipboardRadioButton;
        private UltraTabPageControl onlineExportCredentialsTabPage;
        private Label onlineExportGroupLabel;
        private Label onlineExportPasswordLabel;
        private Label onlineExportUsernameLabel;
        private TextEditor onlineExportGroupTextEditor;
        private TextEditor onlineExportPasswordTextEditor;
        private TextEditor onlineExportUsernameTextEditor;
        private TransformerListControl transformerListControl1;
        private RadioButton referenceSelectionSelectedRadioButton;
        private RadioButton referenceSelectionFilteredRadioButton;
        private RadioButton referenceSelectionAllRadionButton;
        private ImageButton backButton;
        private ImageButton nextButton;
        private CheckBox mergeTitleFieldsParentReferenceCheckBox;
        private UltraTabControl exportSettingsUltraTabControl;
        private UltraTabSharedControlsPage ultraTabSharedControlsPage2;
        private UltraTabPageControl simpleExportSettingsBibTeXTabPage;
        private Label exportSettingsBibTeXTitleLabel;
        private CheckBox exportSettingsBibTeXUseLaTeXURLCheckBox;
        private CheckBox exportSettingsBibTeXUseLaTeXCheckBox;
        private CheckBox exportSettingsBibTeXUseBracesCheckBox;
        private Label exportSettingsModifyBibTeXTransformerLabel;
        private CheckBox saveExportCredentialsCheckBox;
        private CheckBox bibTeXExportTransformerUseBibLaTeXCheckBox;
        private CheckBox bibTeXExportTransformerExportTaggedFieldsCheckBox;
        private Button scanTeXFileDialogButton;
        private TextEditor scanTeXFileTextEditor;
        private Label scanTeXFileLabel;
        private CheckBox scanTeXFileCheckBox;

        #endregion Variables

        #region Constructors

        /// <summary>
        /// Builds the designer-created controls only; no page state is set, so the wizard starts at
        /// index 0 with the scope set to All.
        /// </summary>
        internal ExportWizardDialog(ProjectShellForm dialogOwner)
            : base(dialogOwner)
        {
            InitializeComponent();
        }

        /// <summary>
        /// Opens the wizard directly on the BibTeX editing pages for a given transformer. A null
        /// transformer leaves the dialog as the plain constructor builds it.
        /// </summary>
        internal ExportWizardDialog(ProjectShellForm dialogOwner, Transformer transformer) : this(dialogOwner)
        {
            if (transformer != null)
            {
                // The later BibTeX pages read and write this settings object without checking it,
                // so a transformer without BibTeX settings is refused here.
                if (transformer.BibTeXExportSettings == null) throw new ArgumentNullException("transformer.BibTeXExportSettings");
                _activeTransformer = transformer;
                // Starts at page 4, which clones a built-in transformer before pages 6 and 7
                // change it. Page 1 is skipped, so _dataExchangeProperty stays null on this path,
                // and pages 4 and 7 test for that.
                _tabIndex = 4;
                // Called after the transformer and page index are set, since both are in place
                // before the help context is refreshed.
                RefreshHelpContext();
            }
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Exposes the scope as Apply last left it. That may be All instead of the user's choice
        /// while a TeX file is being scanned.
        /// </summary>
        internal ReferenceSelection ReferenceSelection { get { return _referenceSelection; } }
        /// <summary>
        /// Exposes the transformer as Apply last left it, which may be a clone or a freshly saved
        /// copy, not the one picked from the list.
        /// </summary>
        internal Transformer Transformer { get { return _activeTransformer; } }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Hooks up the event handlers and adjusts the layout before base.OnLoad runs, so the
        /// handlers are in place once the base class finishes loading.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            // The radio buttons on these four pages get a double-click handler, and the
            // transformer list's double-click goes to control_DoubleClick, which lets a
            // double-click stand in for picking a choice and moving on.
            ObserveRadioButtonDoubleClick(tabularDefinitionSelectionTabPage);
            ObserveRadioButtonDoubleClick(fileSelectionTabPage);
            ObserveRadioButtonDoubleClick(saveDataExchangePropertyTabPage);
            ObserveRadioButtonDoubleClick(bibTeXExportSaveTransformerTabTabPage);
            transformerListControl1.TransformerDoubleClick += control_DoubleClick;

            //Events
            ObserveTransformerListControl(true);

            //PolishScaling
            PolishScaling(new List<TextEditor> {
                bibTeXExportTransformerTextFormatTextEditor,
                bibTeXExportTransformerFieldDelimiterTextEditor
            });

            // Each PolishScaling call receives a pair of editors that sit together on the BibTeX
            // settings page, so they are adjusted as a group.
            PolishScaling(new List<TextEditor> {
                bibTeXExportTransformerPersonNameSequenceTextEditor,
                bibTeXExportTransformerPersonSplitterTextEditor
            });

            PolishScaling(new List<TextEditor> {
                bibTeXExportTransformerMergeTitleFieldsShortTitleTextEditor,
                bibTeXExportTransformerMergeTitleFieldsTitleSupplementTextEditor
            });

            //No Tab
            this.helpBox.TabStop = false;
            // Neither the help box nor the tab strip should take keyboard focus when the user tabs
            // through the page's own controls.
            this.mainTabControl.TabStop = false;

            base.OnLoad(e);
        }

        /// <summary>
        /// Passes the scheme to the child controls that draw themselves, and gives both file-path
        /// editors the scheme's read-only color, before the base class applies the rest.
        /// </summary>
        protected override void ChangeColorScheme(ColorScheme colorScheme)
        {
            transformerListControl1.ChangeColorScheme(colorScheme);
            exportFileNameTextEditor.BackColor = colorScheme.ReadOnly;
            scanTeXFileTextEditor.BackColor = colorScheme.ReadOnly;
            helpBox.ChangeColorScheme(colorScheme);
            base.ChangeColorScheme(colorScheme);
        }

        /// <summary>
        /// Commits the current page's input. It returns false when the page's input is not accepted
        /// or a prompt is answered No, and true otherwise. An index with no case, such as 5,
        /// changes nothing and returns true.
        /// </summary>
        private bool Apply()
        {
            switch (_tabIndex)
            {
                #region TabularDefinitionSelectionTabPage

                // If no radio button is checked, the previous scope stays as it was.
                case 0://tabularDefinitionSelectionTabPage
                    if (referenceSelectionSelectedRadioButton.Checked)
                    {
                        _referenceSelection = ReferenceSelection.Selected;
                    }
                    else if (referenceSelectionFilteredRadioButton.Checked)
                    {
                        _referenceSelection = ReferenceSelection.Filtered;
                    }
                    else if (referenceSelectionAllRadionButton.Checked)
                    {
                        _referenceSelection = ReferenceSelection.All;
                    }
                    break;

                #endregion TabularDefinitionSelectionTabPage//tabularDefinitionSelectionTabPage

                #region TransformerSelectionTabPage

                // Picks the transformer and starts a new file-export profile. Applying this page
                // again throws away any profile fields that later pages had filled in.
                case 1://transformerSelectionTabPage

                    _activeTransformer = transformerListControl1.SelectedTransformer;

                    // With nothing selected in the list, the page is not accepted.
                    if (_activeTransformer == null)
                    {
                        return false;
                    }

                    // The copy-or-move-to-project transformer needs no further pages. The dialog
                    // closes with OK, and false is returned so that no other page is applied.
                    if (transformerListControl1.SelectedTransformer.Id == DesktopTransformerManager.CopyOrMoveToProjectTransformer.Id)
                    {
                        DialogResult = DialogResult.OK;
                        Close();
                        return false;
                    }

                    // The profile takes the scope from page 0 as it stands now, so page 0 has to
                    // be applied before this page.
                    _dataExchangeProperty = new FileExportDataExchangeProperty();
                    ((FileExportDataExchangeProperty)_dataExchangeProperty).ReferenceSelection = _referenceSelection;
                    ((FileExportDataExchangeProperty)_dataExchangeProperty).Transformer = _activeTransformer;

                    // Remembers a BibTeX transformer as the default for the publication assistant.
                    // Other transformers leave the stored default unchanged.
                    if (_activeTransformer.BibTeXExportSettings != null)
                    {
                        Program.Settings.PublicationAssistant.DefaultBibTeXTransformerId = _activeTransformer.Id;
                    }

                    break;

                #endregion TransformerSelectionTabPage//transformerSelectionTabPage

                #region FileSelectionTabPage

                // Relies on page 1 having set _dataExchangeProperty to a file-export profile; the
                // cast fails for an online profile or when it is null.
                case 2: //exportFileSelectionTabPage
                    // An empty file name is how a clipboard export is recorded in the profile.
                    if (exportToClipboardRadioButton.Checked)
                    {
                        ((FileExportDataExchangeProperty)_dataExchangeProperty).FileName = string.Empty;
                    }
                    else
                    {
                        ((FileExportDataExchangeProperty)_dataExchangeProperty).FileName = exportFileNameTextEditor.Text;
                    }

                    // Moves _tabIndex to the save-profile page while still applying this page.
                    // This happens only after the user has declined to save the transformer on
                    // page 7.
                    if (_showSaveDataExchangePropertyPage == false) _tabIndex = 3;//saveDataExchangePropertyTabPage

                    // The profile gets its own clone of the transformer's BibTeX settings, so the
                    // three quick checkboxes change only this export, not the transformer.
                    if (_activeTransformer.BibTeXExportSettings != null)
                    {
                        ((FileExportDataExchangeProperty)_dataExchangeProperty).BibTeXExportSettings = _activeTransformer.BibTeXExportSettings.Clone();
                        ((FileExportDataExchangeProperty)_dataExchangeProperty).BibTeXExportSettings.PlaceCapitalLettersInBraces = exportSettingsBibTeXUseBracesCheckBox.Checked;
                        ((FileExportDataExchangeProperty)_dataExchangeProperty).BibTeXExportSettings.UseLaTeXPackage = exportSettingsBibTeXUseLaTeXCheckBox.Checked;
                        ((FileExportDataExchangeProperty)_dataExchangeProperty).BibTeXExportSettings.UseLaTeXURLPackage = exportSettingsBibTeXUseLaTeXURLCheckBox.Checked;
                        // The same settings object is also stored as the project's BibTeX export
                        // settings, so later edits to the profile's settings show up there as
                        // well.
                        Project.Engine.Settings.DataExchange.BibTeXExportSettings = ((FileExportDataExchangeProperty)_dataExchangeProperty).BibTeXExportSettings;

                        // A disabled or empty TeX-file editor counts as no scan.
                        if (scanTeXFileTextEditor.Enabled && scanTeXFileTextEditor.TextLength > 0)
                        {
                            ((FileExportDataExchangeProperty)_dataExchangeProperty).TeXSourceFileName = scanTeXFileTextEditor.Text;

                            // Scanning a TeX file works over all references. The user's scope is
                            // kept in _referenceSelectionTemp so it can be restored if the scan is
                            // dropped later.
                            _referenceSelectionTemp = _referenceSelection;
                            _referenceSelection = ReferenceSelection.All;
                            ((FileExportDataExchangeProperty)_dataExchangeProperty).ReferenceSelection = ReferenceSelection.All;
                        }
                        else
                        {
                            ((FileExportDataExchangeProperty)_dataExchangeProperty).TeXSourceFileName = string.Empty;
                            // Restores the scope kept aside when a scan was set up earlier. For
                            // example, Selected on page 0, then a TeX file (scope becomes All),
                            // then going back and clearing the file brings Selected back. The temp
                            // value is not reset to Unknown afterwards.
                            if (_referenceSelectionTemp != ReferenceSelection.Unknown) _referenceSelection = _referenceSelectionTemp;
                            ((FileExportDataExchangeProperty)_dataExchangeProperty).ReferenceSelection = _referenceSelection;
                        }
                    }

                    break;

                #endregion FileSelectionTabPage//exportFileSelectionTabPage

                #region SaveDataExchangePropertyTabPage

                // Saves the profile under the name typed in, attached to the current project, when
                // the user chose Yes; with No nothing is stored.
                case 3://saveDataExchangePropertyTabPage

                    if (saveDataExchangePropertyYesRadioButton.Checked)
                    {
                        //Es können auch Exchange-Properties aus anderen Projekten gelöscht werden
                        List<DataExchangeProperty> savedProperties = Project.Engine.Settings.DataExchange.SavedDataExchangeProperties;

                        //Projektname muss gesetzt sein
                        ((DataExchangeProperty)_dataExchangeProperty).ProjectName = Project.Name;

                        //Vorhanden?
                        bool exists = savedProperties.Any(item =>
                        {
                            // A clash is counted only for an export profile of the same project
                            // with the same name, and both names are compared case-insensitively.
                            return string.Compare(item.ProjectName, Project.Name, true) == 0 &&
                                   string.Compare(item.Name, saveDataExchangePropertyNameTextEditor.Text, true) == 0 &&
                                   item is IExportDataExchangeProperty;
                        });

                        // The file-export and online-export branches do the same steps; they
                        // differ only in the concrete type they cast to when setting the name.
                        if (_dataExchangeProperty is FileExportDataExchangeProperty)
                        {
                            if (exists)
                            {
                                // The default button is No, so pressing Enter keeps the existing
                                // profile, and declining keeps the user on this page.
                                if (MessageBox.Show(this, string.Format(Strings.DataExchangeProperty_Overwrite_Export, saveDataExchangePropertyNameTextEditor.Text), ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.None, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                                {
                                    return false;
                                }
                                else
                                {
                                    // The removal matches on name alone, case-insensitively, so
                                    // every saved profile with that name is removed before the new
                                    // one is added.
                                    savedProperties.RemoveAll(item => item.Name.Equals(saveDataExchangePropertyNameTextEditor.Text, StringComparison.OrdinalIgnoreCase));
                                }
                            }

                            ((FileExportDataExchangeProperty)_dataExchangeProperty).Name = saveDataExchangePropertyNameTextEditor.Text;
                            // The profile object itself is added, not a copy, so later changes to
                            // it on other pages also change the saved entry.
                            savedProperties.Add(_dataExchangeProperty as FileExportDataExchangeProperty);
                        }
                        else
                        {
                            if (exists)
                            {
                                if (MessageBox.Show(this, string.Format(Strings.DataExchangeProperty_Overwrite_Export, saveDataExchangePropertyNameTextEditor.Text), ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.None, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                                {
                                    return false;
                                }
                                else
                                {
                                    savedProperties.RemoveAll(item => item.Name.Equals(saveDataExchangePropertyNameTextEditor.Text, StringComparison.OrdinalIgnoreCase));
                                }
                            }

                            ((OnlineExportDataExchangeProperty)_dataExchangeProperty).Name = saveDataExchangePropertyNameTextEditor.Text;
                            savedProperties.Add(_dataExchangeProperty as OnlineExportDataExchangeProperty);
                        }
                    }

                    break;

                #endregion saveDataExchangePropertyTabPage

                #region CustomTransformerHelpContextTabPage

                case 4:
                    // A built-in transformer is cloned before the BibTeX pages edit it, so the
                    // shared built-in instance stays unchanged. The export profile is pointed at
                    // the clone when one exists.
                    if (_activeTransformer.BuiltIn)
                    {
                        _activeTransformer = _activeTransformer.Clone();
                        if (_dataExchangeProperty != null) ((FileExportDataExchangeProperty)_dataExchangeProperty).Transformer = _activeTransformer;
                    }
                    break;

                #endregion CustomTransformerHelpContextTabPage

                #region BibTeXExportSettingsTabPage

                // Writes the settings page into the active transformer. Page 4 has already cloned
                // a built-in one, so only the clone is changed.
                case 6:
                    var bibTeXExportSettings = _activeTransformer.BibTeXExportSettings;
                    bibTeXExportSettings.FieldDelimiter = (BibTeXFieldDelimiter)bibTeXExportTransformerFieldDelimiterTextEditor.SelectedItem;
                    // Checked stores 1000, unchecked stores -1.
                    bibTeXExportSettings.MaxFieldLength = bibTeXExportTransformerMaxFieldLengthCheckBox.Checked ? 1000 : -1;
                    // When merging is off, all five merge settings are cleared, whatever their
                    // sub-controls show.
                    if (bibTeXExportTransformerMergeTitleFieldsCheckBox.Checked)
                    {
                        bibTeXExportSettings.MergeTitleFieldsTitleSupplement = mergeTitleFieldsTitleSupplementCheckBox.Checked;
                        bibTeXExportSettings.MergeTitleFieldsTitleSupplementSeperator = bibTeXExportTransformerMergeTitleFieldsTitleSupplementTextEditor.Text;
                        bibTeXExportSettings.MergeTitleFieldsShortTitle = mergeTitleFieldsShortTitleCheckBox.Checked;
                        bibTeXExportSettings.MergeTitleFieldsShortTitleSeperator = bibTeXExportTransformerMergeTitleFieldsShortTitleTextEditor.Text;
                        bibTeXExportSettings.MergeTitleFieldsParentReference = mergeTitleFieldsParentReferenceCheckBox.Checked;
                    }
                    else
                    {
                        bibTeXExportSettings.MergeTitleFieldsTitleSupplement = false;
                        bibTeXExportSettings.MergeTitleFieldsTitleSupplementSeperator = string.Empty;
                        bibTeXExportSettings.MergeTitleFieldsShortTitle = false;
                        bibTeXExportSettings.MergeTitleFieldsShortTitleSeperator = string.Empty;
                        bibTeXExportSettings.MergeTitleFieldsParentReference = false;
                    }
                    bibTeXExportSettings.UseBibLaTeXPackage = bibTeXExportTransformerUseBibLaTeXCheckBox.Checked;
                    bibTeXExportSettings.UseLaTeXPackage = bibTeXExportTransformerUseLaTeXCheckBox.Checked;
                    bibTeXExportSettings.UseCrossRefPackage = bibTeXExportTransformerUseCrossRefCheckBox.Checked;
                    bibTeXExportSettings.UseLaTeXURLPackage = bibTeXExportTransformerUseLaTeXUrlCheckBox.Checked;
                    bibTeXExportSettings.UseUnixFormat = bibTeXExportTransformerUseUnixFormatCheckBox.Checked;
                    bibTeXExportSettings.PlaceCapitalLettersInBraces = bibTeXExportTransformerUseBracesCheckBox.Checked;
                    bibTeXExportSettings.YearTwoDigits = bibTeXExportTransformerYearTwoDigitsCheckBox.Checked;
                    bibTeXExportSettings.ExportTaggedFields = bibTeXExportTransformerExportTaggedFieldsCheckBox.Checked;
                    _activeTransformer.FieldEditing.KeywordSplitter = bibTeXExportTransformerKeywordSplitterTextEditor.Text;
                    // The splitter and name order are written only for the Author role's parser
                    // settings.
                    _activeTransformer.FieldEditing.GetPersonTextParserSettings(PersonRole.Author).Splitter = bibTeXExportTransformerPersonSplitterTextEditor.Text;
                    _activeTransformer.FieldEditing.GetPersonTextParserSettings(PersonRole.Author).Sequence = (PersonNameSequence)bibTeXExportTransformerPersonNameSequenceTextEditor.SelectedItem;
                    // The encoding is stored as its code page written as text; for example, UTF-8
                    // is stored as "65001".
                    _activeTransformer.RecordLayout.Encoding = ((Encoding)bibTeXExportTransformerTextFormatTextEditor.SelectedItem).CodePage.ToString();
                    break;

                #endregion BibTeXExportSettingsTabPage

                #region BibTeXExportSaveTransformerTabTabPage

                // With Yes, the edited transformer is written to the transformers folder and
                // registered; with No, the save-profile page is skipped later.
                case 7://bibTeXExportSaveTransformerTabTabPage

                    if (bibTeXExportTransformerSaveYesRadioButton.Checked)
                    {
                        // The help text is stored as RTF under the two-letter code of the current
                        // UI language, for example "en".
                        _activeTransformer.AddHelpContext(TransformerType.Garvetro, bibTeXExportTransformerHelpContextTextEditor.Rtf, Program.Engine.Settings.General.UICulture.TwoLetterISOLanguageName);
                        _activeTransformer.Name = bibTeXExportTransformerNameTextEditor.Text;
                        // The file name is derived after the name is set, so the checks below test
                        // the file name the user's name produces.
                        _activeTransformer.GenerateFileName();

                        bool overwriteMode = false;

                        // Saving under a built-in transformer's file name (in any case, as the
                        // overwrite lookup below) is refused outright before any overwrite prompt is shown.
                        var builtIn = Program.Engine.TransformerManager.AllTransformers.Where((Transformer t) => { return string.Compare(t.FileName, _activeTransformer.FileName, StringComparison.InvariantCultureIgnoreCase) == 0 && t.BuiltIn; });

                        // Saving under a built-in transformer's file name is refused with no
                        // option to overwrite, and the user stays on this page.
                        if (builtIn.Any())
                        {
                            MessageBox.Show(this, String.Format(Strings.TransformerCannotOverrideBuiltIn, _activeTransformer.FileName), @"Garvetro", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                            return false;
                        }

                        // An existing file in the transformers folder has to be confirmed. No is
                        // the default button, and a No answer keeps the user on this page.
                        if (File.Exists(Path.Combine(Program.Engine.DesktopEngineConfiguration.GetFolderPath(GarvetroFolder.Transformers), _activeTransformer.FileName)))
                        {
                            if (MessageBox.Show(this, String.Format(Strings.TransformerOverride, _activeTransformer.Name), @"Garvetro", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.No)
                            {
                                return false;
                            }
                            else
                            {
                                overwriteMode = true;
                            }
                        }

                        if (overwriteMode)
                        {
                            // This lookup ignores case, as the built-in check does, so a user
                            // transformer whose name differs only in case is replaced too.
                            Transformer orginalExportTransformer = Program.Engine.TransformerManager.AllTransformers.Where((Transformer t) => { return string.Compare(t.FileName, _activeTransformer.FileName, StringComparison.InvariantCultureIgnoreCase) == 0; }).FirstOrDefault();

                            if (orginalExportTransformer != null)
                            {
                                // Taking over the replaced transformer's Id keeps the favorites
                                // and other settings keyed by that Id pointing at the new version.
                                // The old one is removed from the manager before the new one is
                                // added.
                                _activeTransformer.Id = orginalExportTransformer.Id;
                                Program.Engine.TransformerManager.Remove(orginalExportTransformer);
                            }
                        }

                        string transformerFilename = Path.Combine(Program.Engine.DesktopEngineConfiguration.GetFolderPath(GarvetroFolder.Transformers), _activeTransformer.FileName);
                        // File.Create overwrites an existing file. The manager and favorites are
                        // updated only after Save returns, so a failed write leaves the manager
                        // unchanged.
                        using (FileStream stream = File.Create(transformerFilename))
                        {
                            _activeTransformer.Save(stream);
                            Program.Engine.TransformerManager.Add(_activeTransformer);
                            // The saved transformer is added to the favorites and marked as
                            // checked.
                            Program.Engine.Settings.DataExchange.AddTransformerFavorite(TransformerFavoriteType.Garvetro, _activeTransformer.Id);
                            Program.Engine.Settings.DataExchange.MarkTransformerFavoriteAsChecked(TransformerFavoriteType.Garvetro, _activeTransformer.Id, true);
                        }
                    }
                    else
                    {
                        _showSaveDataExchangePropertyPage = false;
                    }
                    // Points the profile at the transformer that was edited or saved. The cast
                    // assumes a file-export profile, which is what page 1 creates.
                    if (_dataExchangeProperty != null)
                    {
                        ((FileExportDataExchangeProperty)_dataExchangeProperty).Transformer = _activeTransformer;
                    }
                    break;

                #endregion BibTeXExportSaveTransformerTabTabPage

                #region OnlineExportCredentialsTabPage

                // Starts a new online-export profile, replacing any file-export profile built
                // earlier.
                case 8:
                    _dataExchangeProperty = new OnlineExportDataExchangeProperty();
                    var tmpOnlineExportDataExchangeProperty = _dataExchangeProperty as OnlineExportDataExchangeProperty;

                    // Stored credentials are looked up by transformer; when there are none, the
                    // value is null.
                    var onlineRequestCredential = Program.Engine.Settings.DataExchange.OnlineRequestCredentials[_activeTransformer];

                    if (onlineRequestCredential != null)
                    {
                        string password; string username; string group;
                        onlineRequestCredential.ApplyCredentials(out password, out username, out group);

                        tmpOnlineExportDataExchangeProperty.Password = password;
                        tmpOnlineExportDataExchangeProperty.Username = username;
                        // With stored credentials, only the password and user name come from the
                        // store; the group is always taken from the group editor.
                        tmpOnlineExportDataExchangeProperty.Group = onlineExportGroupTextEditor.Text;
                    }
                    else
                    {
                        tmpOnlineExportDataExchangeProperty.Group = onlineExportGroupTextEditor.Text;
                        tmpOnlineExportDataExchangeProperty.Password = onlineExportPasswordTextEditor.Text;
                        tmpOnlineExportDataExchangeProperty.Username = onlineExportUsernameTextEditor.Text;
                    }

                    // Synchronize is always off for a profile built here.
                    tmpOnlineExportDataExchangeProperty.ReferenceSelection = _referenceSelection;
                    tmpOnlineExportDataExchangeProperty.Synchronize = false;

                    _dataExchangeProperty.Transformer = _activeTransformer;

                    // A new credential is stored only when none existed, and only when the save
                    // box is both checked and visible. It is keyed by the transformer's Id and
                    // shown under the transformer's name.
                    if (onlineRequestCredential == null && saveExportCredentialsCheckBox.Checked && saveExportCredentialsCheckBox.Visible)
                    {
                        onlineRequestCredential = new Garvetro.Settings.OnlineRequestCredential();
                        onlineRequestCredential.SetCredentials(tmpOnlineExportDataExchangeProperty.Username, tmpOnlineExportDataExchangeProperty.Password, tmpOnlineExportDataExchangeProperty.Group);
                        onlineRequestCredential.DisplayName = _activeTransformer.Name;
                        onlineRequestCredential.Id = _dataExchangeProperty.Transformer.Id;

                        Program.Engine.Settings.DataExchange.OnlineRequestCredentials.Add(onlineRequestCredential);
                    }
                    break;

                #endregion OnlineExportCredentialsTabPage
            }

            // Reached by every case that neither rejects its input nor returns early.
            return true;
        }
        #endregion Methods
    }
}
