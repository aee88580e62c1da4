using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTabControl;
using ZenlaNia.Controls;
using ZenlaNia.Garvetro.Citations;
using ZenlaNia.Garvetro.DataExchange;
using ZenlaNia.Garvetro.Shell.Controls.DataExchange;
using ZenlaNia.Garvetro.Shell.Controls.Help;
using Button = ZenlaNia.Controls.Button;
using CheckBox = ZenlaNia.Controls.CheckBox;
using Label = ZenlaNia.Controls.Label;
using RadioButton = ZenlaNia.Controls.RadioButton;

namespace ZenlaNia.Garvetro.Shell
{
	// The export wizard's other half (its pages, the page order and the export at its end); ExportWizardDialog.cs holds
	// what each page takes over (Apply). Pages by index: 0 references, 1 format, 2 file or clipboard (with the quick BibTeX
	// choices and the TeX manuscript), 3 save as profile, 4 (5) BibTeX reference types (fields), 6 BibTeX settings,
	// 7 save the customised format, 8 online account.
	public partial class ExportWizardDialog
	{
		/// <summary>
		/// The page for each index; NextTabIndex, ShowTab and the tab keys all use these indices.
		/// </summary>
		UltraTabPageControl[] _pages;

		/// <summary>
		/// Builds the pages in the order of the indices; each tab's Key is its index as text. The
		/// link on the quick BibTeX box goes to page 4 and records the page left, so Back returns
		/// to it.
		/// </summary>
		void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			Controls.Clear();
			T New<T>(string text = null) where T : Control, new() => new T { Text = text ?? string.Empty, AutoSize = !(typeof(TextEditor).IsAssignableFrom(typeof(T))) };
			TextEditor Editor(bool readOnly = false) => new TextEditor { Multiline = false, Width = 360, Height = 22, ReadOnly = readOnly };
			TextEditor Labeled(out Label label, string text, bool readOnly = false) { label = New<Label>(text); return Editor(readOnly); }

			ultraTabSharedControlsPage1 = new UltraTabSharedControlsPage();
			ultraTabSharedControlsPage2 = new UltraTabSharedControlsPage();
			tabularDefinitionSelectionTabShared = new UltraTabSharedControlsPage();
			helpBox = new GarvetroHelpBox { Dock = DockStyle.Left, Width = 220 };
			leftPanel = new System.Windows.Forms.Panel { Dock = DockStyle.Bottom, Height = 40 };
			titleLabel = New<Label>("Export");
			titleLabel.Dock = DockStyle.Top;
			cancelledButton = New<Button>("Cancel");
			backButton = new ImageButton { Text = "< Back", AutoSize = true };
			nextButton = new ImageButton { Text = "Next >", AutoSize = true };
			mainTabControl = new UltraTabControl { Dock = DockStyle.Fill, Style = UltraTabControlStyle.Wizard, SharedControlsPage = ultraTabSharedControlsPage1 };

			referenceSelectionAllRadionButton = New<RadioButton>("All references");
			referenceSelectionAllRadionButton.Checked = true;
			referenceSelectionFilteredRadioButton = New<RadioButton>("The references of the filter");
			referenceSelectionSelectedRadioButton = New<RadioButton>("The selected references");
			transformerListControl1 = new TransformerListControl { Width = 420, Height = 300 };
			exportToFileRadioButton = New<RadioButton>("Export to a file");
			exportToFileRadioButton.Checked = true;
			exportFileNameTextEditor = Editor(true);
			exportFileNameTextEditor.Name = "exportFileNameTextEditor";
			fileSelectionDialogButton = New<Button>("...");
			exportToClipboardRadioButton = New<RadioButton>("Copy to the clipboard");
			exportSettingsUltraTabControl = new UltraTabControl { Width = 440, Height = 200, Style = UltraTabControlStyle.Wizard, SharedControlsPage = ultraTabSharedControlsPage2 };
			simpleExportSettingsBibTeXTabPage = new UltraTabPageControl();
			exportSettingsBibTeXTitleLabel = New<Label>("BibTeX");
			exportSettingsBibTeXUseBracesCheckBox = New<CheckBox>("Capital letters in braces");
			exportSettingsBibTeXUseLaTeXCheckBox = New<CheckBox>("Special characters as LaTeX commands");
			exportSettingsBibTeXUseLaTeXURLCheckBox = New<CheckBox>("Web addresses as \\url");
			exportSettingsModifyBibTeXTransformerLabel = New<Label>("Customise the format...");
			scanTeXFileCheckBox = New<CheckBox>("Only the references a TeX file cites");
			scanTeXFileTextEditor = Labeled(out scanTeXFileLabel, "TeX file:", true);
			scanTeXFileTextEditor.Enabled = false;
			scanTeXFileDialogButton = New<Button>("...");
			scanTeXFileDialogButton.Enabled = false;
			saveDataExchangePropertyNoRadioButton = New<RadioButton>("Don't save the export settings");
			saveDataExchangePropertyNoRadioButton.Checked = true;
			saveDataExchangePropertyYesRadioButton = New<RadioButton>("Save the export settings as:");
			saveDataExchangePropertyNameTextEditor = Editor();
			referenceTypeSelectionTextEditor = Labeled(out referenceTypeLabel, "Reference type:", true);
			fieldPanel = new System.Windows.Forms.Panel { Width = 420, Height = 200 };
			bibTeXExportTransformerFieldDelimiterTextEditor = Labeled(out bibTeXExportTransformerFieldDelimiterLabel, "Field delimiter:", true);
			bibTeXExportTransformerFieldDelimiterTextEditor.DropDownStyle = DropDownStyle.DropDownList;
			bibTeXExportTransformerFieldDelimiterTextEditor.SetListItemsFromEnum(typeof(BibTeXFieldDelimiter));
			bibTeXExportTransformerTextFormatTextEditor = Labeled(out bibTeXExportTransformerTextFormatLabel, "Encoding:", true);
			bibTeXExportTransformerTextFormatTextEditor.DropDownStyle = DropDownStyle.DropDownList;
			bibTeXExportTransformerTextFormatTextEditor.ListItems = new[] { Encoding.UTF8, Encoding.GetEncoding(1252), Encoding.ASCII }.Select(encoding => new ComboBoxHelper(encoding, encoding.WebName)).ToList();
			bibTeXExportTransformerPersonNameSequenceTextEditor = Labeled(out bibTeXExportTransformerPersonNameSequenceLabel, "Name order:", true);
			bibTeXExportTransformerPersonNameSequenceTextEditor.DropDownStyle = DropDownStyle.DropDownList;
			bibTeXExportTransformerPersonNameSequenceTextEditor.SetListItemsFromEnum(typeof(PersonNameSequence));
			bibTeXExportTransformerPersonSplitterTextEditor = Labeled(out bibTeXExportTransformerPersonNameSplitterLabel, "Between names:");
			bibTeXExportTransformerKeywordSplitterTextEditor = Labeled(out bibTeXExportTransformerKeywordSplitterLabel, "Between keywords:");
			bibTeXExportTransformerMaxFieldLengthCheckBox = New<CheckBox>("Fields at most 1000 characters");
			bibTeXExportTransformerMergeTitleFieldsCheckBox = New<CheckBox>("Merge title fields");
			mergeTitleFieldsTitleSupplementCheckBox = New<CheckBox>("Title supplement");
			bibTeXExportTransformerMergeTitleFieldsTitleSupplementTextEditor = Labeled(out bibTeXExportTransformerMergeTitleFieldsTitleSupplementLabel, "Separator:");
			mergeTitleFieldsShortTitleCheckBox = New<CheckBox>("Short title");
			bibTeXExportTransformerMergeTitleFieldsShortTitleTextEditor = Labeled(out bibTeXExportTransformerMergeTitleFieldsShortTitleLabel, "Separator:");
			mergeTitleFieldsParentReferenceCheckBox = New<CheckBox>("Parent reference's title");
			bibTeXExportTransformerUseBibLaTeXCheckBox = New<CheckBox>("biblatex");
			bibTeXExportTransformerUseLaTeXCheckBox = New<CheckBox>("Special characters as LaTeX commands");
			bibTeXExportTransformerUseCrossRefCheckBox = New<CheckBox>("crossref");
			bibTeXExportTransformerUseLaTeXUrlCheckBox = New<CheckBox>("Web addresses as \\url");
			bibTeXExportTransformerUseUnixFormatCheckBox = New<CheckBox>("Unix line ends");
			bibTeXExportTransformerUseBracesCheckBox = New<CheckBox>("Capital letters in braces");
			bibTeXExportTransformerYearTwoDigitsCheckBox = New<CheckBox>("Two-digit years");
			bibTeXExportTransformerExportTaggedFieldsCheckBox = New<CheckBox>("Keywords");
			bibTeXExportTransformerSaveNoRadioButton = New<RadioButton>("Use the format for this export only");
			bibTeXExportTransformerSaveNoRadioButton.Checked = true;
			bibTeXExportTransformerSaveYesRadioButton = New<RadioButton>("Save the format as:");
			bibTeXExportTransformerNameTextEditor = Editor();
			bibTeXExportTransformerHelpContextTextEditor = Labeled(out customTransformerHelpContextLabel, "Description:");
			onlineExportUsernameTextEditor = Labeled(out onlineExportUsernameLabel, "User name:");
			onlineExportPasswordTextEditor = Labeled(out onlineExportPasswordLabel, "Password:");
			onlineExportPasswordTextEditor.PasswordChar = '*';
			onlineExportGroupTextEditor = Labeled(out onlineExportGroupLabel, "Group:");
			saveExportCredentialsCheckBox = New<CheckBox>("Remember the account");

			UltraTabPageControl Page(params Control[] controls)
			{
				var page = new UltraTabPageControl();
				var flow = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoScroll = true, Padding = new Padding(8) };
				flow.Controls.AddRange(controls);
				page.Controls.Add(flow);
				return page;
			}
			simpleExportSettingsBibTeXTabPage = Page(exportSettingsBibTeXTitleLabel, exportSettingsBibTeXUseBracesCheckBox, exportSettingsBibTeXUseLaTeXCheckBox, exportSettingsBibTeXUseLaTeXURLCheckBox, scanTeXFileCheckBox, scanTeXFileLabel, scanTeXFileTextEditor, scanTeXFileDialogButton, exportSettingsModifyBibTeXTransformerLabel);
			exportSettingsUltraTabControl.Tabs.AddRange(new[] { new UltraTab { Key = "BibTeX", TabPage = simpleExportSettingsBibTeXTabPage } });
			_pages = new[]
			{
				tabularDefinitionSelectionTabPage = Page(referenceSelectionAllRadionButton, referenceSelectionFilteredRadioButton, referenceSelectionSelectedRadioButton),
				transformerSelectionTabPage = Page(transformerListControl1),
				fileSelectionTabPage = Page(exportToFileRadioButton, exportFileNameTextEditor, fileSelectionDialogButton, exportToClipboardRadioButton, exportSettingsUltraTabControl),
				saveDataExchangePropertyTabPage = Page(saveDataExchangePropertyNoRadioButton, saveDataExchangePropertyYesRadioButton, saveDataExchangePropertyNameTextEditor),
				bibTeXExportReferenceTypeMappingTabPage = Page(referenceTypeLabel, referenceTypeSelectionTextEditor, fieldPanel),
				bibTeXExportFieldMappingTabPage = Page(),
				bibTeXExportSettingsTabPage = Page(bibTeXExportTransformerFieldDelimiterLabel, bibTeXExportTransformerFieldDelimiterTextEditor, bibTeXExportTransformerTextFormatLabel, bibTeXExportTransformerTextFormatTextEditor,
					bibTeXExportTransformerPersonNameSequenceLabel, bibTeXExportTransformerPersonNameSequenceTextEditor, bibTeXExportTransformerPersonNameSplitterLabel, bibTeXExportTransformerPersonSplitterTextEditor,
					bibTeXExportTransformerKeywordSplitterLabel, bibTeXExportTransformerKeywordSplitterTextEditor, bibTeXExportTransformerMaxFieldLengthCheckBox, bibTeXExportTransformerMergeTitleFieldsCheckBox,
					mergeTitleFieldsTitleSupplementCheckBox, bibTeXExportTransformerMergeTitleFieldsTitleSupplementLabel, bibTeXExportTransformerMergeTitleFieldsTitleSupplementTextEditor,
					mergeTitleFieldsShortTitleCheckBox, bibTeXExportTransformerMergeTitleFieldsShortTitleLabel, bibTeXExportTransformerMergeTitleFieldsShortTitleTextEditor, mergeTitleFieldsParentReferenceCheckBox,
					bibTeXExportTransformerUseBibLaTeXCheckBox, bibTeXExportTransformerUseLaTeXCheckBox, bibTeXExportTransformerUseCrossRefCheckBox, bibTeXExportTransformerUseLaTeXUrlCheckBox,
					bibTeXExportTransformerUseUnixFormatCheckBox, bibTeXExportTransformerUseBracesCheckBox, bibTeXExportTransformerYearTwoDigitsCheckBox, bibTeXExportTransformerExportTaggedFieldsCheckBox),
				bibTeXExportSaveTransformerTabTabPage = Page(bibTeXExportTransformerSaveNoRadioButton, bibTeXExportTransformerSaveYesRadioButton, bibTeXExportTransformerNameTextEditor, customTransformerHelpContextLabel, bibTeXExportTransformerHelpContextTextEditor),
				onlineExportCredentialsTabPage = Page(onlineExportUsernameLabel, onlineExportUsernameTextEditor, onlineExportPasswordLabel, onlineExportPasswordTextEditor, onlineExportGroupLabel, onlineExportGroupTextEditor, saveExportCredentialsCheckBox),
			};
			mainTabControl.Tabs.AddRange(_pages.Select((page, index) => new UltraTab { Key = index.ToString(), TabPage = page }).ToArray());

			var buttons = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.RightToLeft };
			buttons.Controls.AddRange(new Control[] { cancelledButton, nextButton, backButton });
			leftPanel.Controls.Add(buttons);
			Controls.Add(mainTabControl);
			Controls.Add(helpBox);
			Controls.Add(titleLabel);
			Controls.Add(leftPanel);

			nextButton.Click += nextButton_Click;
			backButton.Click += backButton_Click;
			cancelledButton.Click += (sender, e) => { DialogResult = DialogResult.Cancel; Close(); };
			fileSelectionDialogButton.Click += (sender, e) => PickFile(new SaveFileDialog { Filter = _activeTransformer?.BibTeXExportSettings != null ? "BibTeX (*.bib)|*.bib" : "*.*|*.*" }, exportFileNameTextEditor);
			scanTeXFileDialogButton.Click += (sender, e) => PickFile(new OpenFileDialog { Filter = "TeX (*.tex)|*.tex" }, scanTeXFileTextEditor);
			scanTeXFileCheckBox.CheckedChanged += (sender, e) => scanTeXFileTextEditor.Enabled = scanTeXFileDialogButton.Enabled = scanTeXFileCheckBox.Checked;
			exportSettingsModifyBibTeXTransformerLabel.Click += (sender, e) => { _tabHistory.Add(_tabIndex); ShowTab(4); };

			AcceptButton = nextButton;
			CancelButton = cancelledButton;
			ClientSize = new Size(720, 480);
			StartPosition = FormStartPosition.CenterParent;
			ShowInTaskbar = false;
			Text = "Export";
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			// The first page is shown only now, so it loads its settings and help for the page
			// index set before showing.
			ShowTab(_tabIndex);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Detaches from the transformer list before the controls are disposed.
				ObserveTransformerListControl(false);
				components?.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>A double-click on a choice of the page takes it and goes on (as Next does).</summary>
		void ObserveRadioButtonDoubleClick(Control page)
		{
			// Recursive, so radio buttons inside panels are reached too.
			foreach (Control control in page.Controls)
			{
				if (control is System.Windows.Forms.RadioButton) control.DoubleClick += control_DoubleClick;
				ObserveRadioButtonDoubleClick(control);
			}
		}

		void control_DoubleClick(object sender, EventArgs e)
		{
			// Goes through Next, so a double-click passes the same checks as the button.
			nextButton.PerformClick();
		}

		void ObserveTransformerListControl(bool start)
		{
			// Null while the controls are not built.
			if (transformerListControl1 == null) return;
			if (start) transformerListControl1.SelectedTransformerChanged += transformerListControl1_SelectedTransformerChanged;
			else transformerListControl1.SelectedTransformerChanged -= transformerListControl1_SelectedTransformerChanged;
		}

		void transformerListControl1_SelectedTransformerChanged(object sender, EventArgs e)
		{
			RefreshHelpContext();
		}

		/// <summary>The editors of a row get the width of the widest of them.</summary>
		void PolishScaling(List<TextEditor> textEditors)
		{
			// The list must not be empty: Max throws on an empty sequence.
			var width = textEditors.Max(editor => editor.Width);
			foreach (var editor in textEditors) editor.Width = width;
		}

		/// <summary>The help shows the page's subject, the chosen format's own help on the format page.</summary>
		void RefreshHelpContext()
		{
			if (helpBox == null) return;
			HelpContext helpContext;
			switch (_tabIndex)
			{
				case 0: helpContext = _referenceSelection == ReferenceSelection.Selected ? HelpContext.ExportWizardReferenceSelectionSelected : _referenceSelection == ReferenceSelection.Filtered ? HelpContext.ExportWizardReferenceSelectionFilter : HelpContext.ExportWizardReferenceSelectionAll; break;
				// The chosen format's own help, else the general help of the format page.
				case 1: helpContext = transformerListControl1.SelectedTransformer?.FileExportSettings?.HelpContext?.HelpContextEx ?? HelpContext.ExportWizardTransformerSelection; break;
				case 2: helpContext = HelpContext.ExportWizardCustomFileSelection; break;
				case 3: helpContext = HelpContext.ExportWizardSaveExportDataExchangeProperty; break;
				// Pages 4 to 8, the online account page included, share the BibTeX help.
				default: helpContext = HelpContext.ExportWizardBibTeX; break;
			}
			// A format whose help is None gets the format page's help.
			helpBox.ShowHelp(helpContext == HelpContext.None ? HelpContext.ExportWizardTransformerSelection : helpContext);
		}

		/// <summary>The page after this one; -1 when the wizard ends here.</summary>
		int NextTabIndex(int index)
		{
			switch (index)
			{
				case 0: return 1;
				// Online export skips the file page: 1 → 8 → 3.
				case 1: return (_activeTransformer.TransformerType & TransformerType.OnlineExport) != 0 ? 8 : 2;
				case 2: return 3;
				// The customising route: 2 → 4 (through the link) → 6 → 7.
				case 4: return 6;
				case 6: return 7;
				// After 7 the wizard returns to 2 when there are export settings to finish the
				// export with; otherwise it ends.
				case 7: return _dataExchangeProperty != null ? 2 : -1;
				case 8: return 3;
				// Page 3 and any unlisted page end the wizard: the usual route is 0 → 1 → 2 → 3 →
				// Finish.
				default: return -1;
			}
		}

		void ShowTab(int index)
		{
			_tabIndex = index;
			// Every visit reloads the page from the settings, so values that Apply hasn't taken
			// over are replaced.
			if (index == 2) LoadQuickBibTeXSettings();
			if (index == 6) LoadBibTeXSettings();
			// The name is filled in only when empty, so a name typed earlier survives a revisit.
			if (index == 7 && _activeTransformer != null && bibTeXExportTransformerNameTextEditor.TextLength == 0) bibTeXExportTransformerNameTextEditor.Text = _activeTransformer.Name;
			mainTabControl.SelectedTab = mainTabControl.Tabs[index];
			// The quick BibTeX choices are shown only for a BibTeX transformer.
			exportSettingsUltraTabControl.Visible = _activeTransformer?.BibTeXExportSettings != null;
			backButton.Enabled = _tabHistory.Count > 0;
			RefreshHelpContext();
		}

		void nextButton_Click(object sender, EventArgs e)
		{
			var index = _tabIndex;
			// "Export to a file" needs the file: without one the wizard says so and stays on the page (an empty name is the clipboard's).
			if (index == 2 && exportToFileRadioButton.Checked && exportFileNameTextEditor.TextLength == 0)
			{
				MessageBox.Show(this, "A file name is needed: choose the file to export to with the \"...\" button, or choose \"Copy to the clipboard\".", ProductName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}
			if (index == 3 && saveDataExchangePropertyYesRadioButton.Checked && saveDataExchangePropertyNameTextEditor.TextLength == 0)
			{
				MessageBox.Show(this, "A name is needed: type the name to save the export settings as, or choose \"Don't save the export settings\".", ProductName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}
			if (index == 7 && bibTeXExportTransformerSaveYesRadioButton.Checked && bibTeXExportTransformerNameTextEditor.TextLength == 0)
			{
				MessageBox.Show(this, "A name is needed: type the name to save the format as, or choose \"Use the format for this export only\".", ProductName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}
			// When Apply returns false the wizard stays on the page.
			if (!Apply()) return;
			// Nothing more is done once the wizard is closed or disposed.
			if (IsDisposed || !Visible) return;
			var next = NextTabIndex(_tabIndex);
			if (next < 0)
			{
				Finish();
				return;
			}
			// The page left is recorded, so Back retraces the route actually taken.
			_tabHistory.Add(index);
			ShowTab(next);
		}

		void backButton_Click(object sender, EventArgs e)
		{
			if (_tabHistory.Count == 0) return;
			var index = _tabHistory[_tabHistory.Count - 1];
			_tabHistory.RemoveAt(_tabHistory.Count - 1);
			ShowTab(index);
		}

		/// <summary>The file chosen in the dialog goes into the editor.</summary>
		void PickFile(FileDialog dialog, TextEditor editor)
		{
			// The dialog is disposed in every case; on Cancel the editor keeps its text.
			using (dialog)
			{
				if (dialog.ShowDialog(this) == DialogResult.OK) editor.Text = dialog.FileName;
			}
		}

		void LoadQuickBibTeXSettings()
		{
			var settings = _activeTransformer?.BibTeXExportSettings;
			if (settings == null) return;
			// The saved quick BibTeX choices take precedence over the transformer's own.
			settings = Project.Engine.Settings.DataExchange.BibTeXExportSettings ?? settings;
			exportSettingsBibTeXUseBracesCheckBox.Checked = settings.PlaceCapitalLettersInBraces;
			exportSettingsBibTeXUseLaTeXCheckBox.Checked = settings.UseLaTeXPackage;
			exportSettingsBibTeXUseLaTeXURLCheckBox.Checked = settings.UseLaTeXURLPackage;
		}

		void LoadBibTeXSettings()
		{
			// Needs a BibTeX transformer; page 6 is reached only on the customising route.
			var settings = _activeTransformer.BibTeXExportSettings;
			bibTeXExportTransformerFieldDelimiterTextEditor.SelectedItem = settings.FieldDelimiter;
			// A MaxFieldLength of 0 means no limit.
			bibTeXExportTransformerMaxFieldLengthCheckBox.Checked = settings.MaxFieldLength > 0;
			// On when any one of the three merges is on.
			bibTeXExportTransformerMergeTitleFieldsCheckBox.Checked = settings.MergeTitleFieldsTitleSupplement || settings.MergeTitleFieldsShortTitle || settings.MergeTitleFieldsParentReference;
			mergeTitleFieldsTitleSupplementCheckBox.Checked = settings.MergeTitleFieldsTitleSupplement;
			bibTeXExportTransformerMergeTitleFieldsTitleSupplementTextEditor.Text = settings.MergeTitleFieldsTitleSupplementSeperator;
			mergeTitleFieldsShortTitleCheckBox.Checked = settings.MergeTitleFieldsShortTitle;
			bibTeXExportTransformerMergeTitleFieldsShortTitleTextEditor.Text = settings.MergeTitleFieldsShortTitleSeperator;
			mergeTitleFieldsParentReferenceCheckBox.Checked = settings.MergeTitleFieldsParentReference;
			bibTeXExportTransformerUseBibLaTeXCheckBox.Checked = settings.UseBibLaTeXPackage;
			bibTeXExportTransformerUseLaTeXCheckBox.Checked = settings.UseLaTeXPackage;
			bibTeXExportTransformerUseCrossRefCheckBox.Checked = settings.UseCrossRefPackage;
			bibTeXExportTransformerUseLaTeXUrlCheckBox.Checked = settings.UseLaTeXURLPackage;
			bibTeXExportTransformerUseUnixFormatCheckBox.Checked = settings.UseUnixFormat;
			bibTeXExportTransformerUseBracesCheckBox.Checked = settings.PlaceCapitalLettersInBraces;
			bibTeXExportTransformerYearTwoDigitsCheckBox.Checked = settings.YearTwoDigits;
			bibTeXExportTransformerExportTaggedFieldsCheckBox.Checked = settings.ExportTaggedFields;
			bibTeXExportTransformerKeywordSplitterTextEditor.Text = _activeTransformer.FieldEditing.KeywordSplitter;
			var persons = _activeTransformer.FieldEditing.GetPersonTextParserSettings(PersonRole.Author);
			bibTeXExportTransformerPersonSplitterTextEditor.Text = persons.Splitter;
			bibTeXExportTransformerPersonNameSequenceTextEditor.SelectedItem = persons.Sequence;
			var encoding = _activeTransformer.RecordLayout?.EncodingResolved ?? Encoding.UTF8;
			// Matched by code page; an encoding not in the list gives FindIndex -1, and Max makes
			// that 0, the first item (UTF-8).
			bibTeXExportTransformerTextFormatTextEditor.SelectedIndex = Math.Max(0, bibTeXExportTransformerTextFormatTextEditor.ListItems.Cast<ComboBoxHelper>().ToList().FindIndex(item => ((Encoding)item.Value).CodePage == encoding.CodePage));
		}

		/// <summary>The wizard's end: a file export is run (its failure is reported and the wizard stays open); a customised format is given back.</summary>
		void Finish()
		{
			if (_dataExchangeProperty is FileExportDataExchangeProperty fileExport)
			{
				try
				{
					Export(fileExport);
				}
				catch (Exception exception)
				{
					MessageBox.Show(this, exception.Message, ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
					// The wizard stays open after a failed export.
					return;
				}
			}
			else if (_dataExchangeProperty is OnlineExportDataExchangeProperty)
			{
				MessageBox.Show(this, string.Format("{0}: no online export service is reachable from here.", _activeTransformer.DisplayName), ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			DialogResult = DialogResult.OK;
			Close();
		}

		/// <summary>
		/// Writes the chosen references (those that the TeX manuscript cites, where one is named) with the transformer to
		/// the file, or to the clipboard where no file is named. BibTeX export transformers and the EndNote export have a writer here.
		/// </summary>
		internal void Export(FileExportDataExchangeProperty property)
		{
			var transformer = property.Transformer;
			// Only BibTeX transformers and the EndNote export can write here.
			if (transformer.BibTeXExportSettings == null && transformer.Id != EndNoteExport.Id) throw new NotSupportedException(string.Format("{0}: this format has no file export here.", transformer.DisplayName));
			// The target folder must exist; a relative name is resolved against the current
			// directory.
			if (!string.IsNullOrEmpty(property.FileName) && !Directory.Exists(Path.GetDirectoryName(Path.GetFullPath(property.FileName)))) throw new DirectoryNotFoundException(Path.GetDirectoryName(property.FileName));

			IEnumerable<Reference> references = Project.References;
			var mainForm = ProjectShell?.PrimaryMainForm;
			// The selected and the filter's references are those of the window that opened the wizard: the reference table's rows, else the project window's list and filter.
			if (property.ReferenceSelection == ReferenceSelection.Selected) references = (DialogOwner as ReferenceGridForm)?.SelectedReferences ?? mainForm?.GetSelectedReferences() ?? Enumerable.Empty<Reference>();
			else if (property.ReferenceSelection == ReferenceSelection.Filtered) references = (DialogOwner as ReferenceGridForm)?.FilteredReferences ?? mainForm?.ReferenceEditorFilterSet.Apply(references) ?? references;
			// Only the references the TeX file cites; keys without a reference are dropped, and a
			// reference cited several times is written once.
			if (!string.IsNullOrEmpty(property.TeXSourceFileName)) references = BibTeXDocument.AnalyzeBibliography(null, new LaTeXDocument(property.TeXSourceFileName), references).Values.Where(reference => reference != null).Distinct();

			var settings = transformer.BibTeXExportSettings ?? new BibTeXExportSettings();
			// The export's own choices are applied on top; the finally block resets them even when
			// writing fails.
			settings.ApplyTemorarySettings(property.BibTeXExportSettings);
			var exported = BibTeXHelper.InExportOrder(references, settings);
			try
			{
				// Between entries: "\n" with Unix line ends, otherwise "\r\n".
				var newLine = settings.UseUnixFormat ? "\n" : "\r\n";
				// One dictionary for the whole export, so each entry sees the keys already given
				// out.
				var keysWritten = new Dictionary<Reference, string>();
				var text = string.Join(newLine, exported.Select(reference => transformer.Id == EndNoteExport.Id ? EndNoteExport.CreateRecord(reference, newLine) : BibTeXHelper.CreateBibTeXEntry(reference, transformer, keysWritten, exported).ToString()));
				// Clipboard.SetText throws on an empty string, so an empty export puts a single
				// line end there.
				if (string.IsNullOrEmpty(property.FileName)) Clipboard.SetText(text.Length == 0 ? newLine : text);
				else
				{
					var encoding = transformer.RecordLayout?.EncodingResolved ?? Encoding.UTF8;
					// UTF-8 is written without a byte order mark; other encodings are used as they
					// are.
					File.WriteAllText(property.FileName, text, encoding is UTF8Encoding ? new UTF8Encoding(false) : encoding);
				}
			}
			finally
			{
				settings.ResetTemporarySettings();
			}
		}
	}
}
