/*
 * Scans a LaTeX document for citation keys, matches each key to a project reference, shows the
 * result as a tree with status icons and a preview, and writes a BibTeX file from it. LoadTeXFile
 * runs the scan on a BackgroundWorker while the UI thread pumps messages, then builds the tree
 * from _bibTeXKeyReferenceDic. That dictionary maps each key to its reference, or to null when
 * unresolved. It is the state shared by every other method. Changes to the project's references
 * reach it through AddReferences, RemoveReferences and Reload, and RefreshStatusBar then recounts
 * problems and warnings from it. Warnings and previews depend on _transformer, so a new
 * transformer rescans the document.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.UltraWinTree;
using ZenlaNia.Controls;
using ZenlaNia.Collections;
using ZenlaNia.Garvetro.Metadata;
using ZenlaNia.Garvetro.Settings;
using ZenlaNia.Garvetro.DataExchange;
using ZenlaNia.Garvetro.Citations;
using ZenlaNia.Resources;
using System.Diagnostics;
using System.Text.RegularExpressions;
using ZenlaNia.Garvetro.Shell.Dialogs;
using System.Threading;
using System.ComponentModel;
using ZenlaNia.Garvetro.Shell.Controls.Help;
using ZenlaNia.Drawing;
using System.Linq;
using Aspose.Words;
using Gibraltar.Agent;

namespace ZenlaNia.Garvetro.Shell
{
	public class TeXPublicationForm : ProjectShellForm
	{
		#region Private Fields

		/// <summary>
		/// The loaded document, or null before any load and after FileRemoveDocument. Rescan,
		/// open-original and the Format button all read its FileName.
		/// </summary>
		private LaTeXDocument _doc;
		/// <summary>
		/// Export definition used to build BibTeX entries for warning icons, previews and the
		/// written file. It is set from the engine's active BibTeX transformer, by
		/// transformerEditor_AutoCompleted, or by the export wizard.
		/// </summary>
		private Transformer _transformer;
		/// <summary>
		/// Set true at the end of OnLoad. Until then a transformer change only records the
		/// transformer and does not rescan.
		/// </summary>
		private bool _isInit;
		/// <summary>
		/// Count of keys with no matching reference. It is recomputed by LoadTeXFile, Reload and
		/// RefreshStatusBar.
		/// </summary>
		private int _problemsCount;
		/// <summary>
		/// Count of matched keys whose BibTeX entry has missing fields.
		/// </summary>
		private int _warningsCount;
		/// <summary>
		/// Citation key to reference, with null for an unresolved key. DoWork replaces it as a
		/// whole on each scan, and the change handlers edit single entries in place.
		/// </summary>
		Dictionary<string, Reference> _bibTeXKeyReferenceDic = new Dictionary<string, Reference>();
		#endregion

		#region Designer

		private ZenlaNia.Controls.ToolbarsManager toolbarsManager;
		private UltraToolbarsDockArea _TeXPublicationFrom_Toolbars_Dock_Area_Left;
		private UltraToolbarsDockArea _TeXPublicationFrom_Toolbars_Dock_Area_Right;
		private UltraToolbarsDockArea _TeXPublicationFrom_Toolbars_Dock_Area_Top;
		private UltraToolbarsDockArea _TeXPublicationFrom_Toolbars_Dock_Area_Bottom;
		/// <summary>
		/// Ten-millisecond timer started by the constructor when the file selector should open; it
		/// runs once.
		/// </summary>
		private System.Windows.Forms.Timer startTimer;
		private System.ComponentModel.IContainer components;
		private ZenlaNia.Controls.Label transformerLabel;
		private ZenlaNia.Controls.TextEditor transformerEditor;
		private ZenlaNia.Controls.Button formatButton;
		private ZenlaNia.Controls.Button cancelledButton;
		private Panel paddingPanel;
		private SplitContainer mainSplitContainer;
		private SplitContainer splitContainer1;
		private ZenlaNia.Controls.Label citationsLabel;
		private ZenlaNia.Controls.Tree mainTree;
		private ZenlaNia.Controls.TextEditor previewEditor;
		private ZenlaNia.Controls.Label previewLabel;
		private Panel noReferencesFoundPanel;
		private ZenlaNia.Controls.Label noReferencesFoundLabel;
		private ZenlaNia.Controls.Button assignReferenceButton;
		private Panel foundReferencesPanel;
		private ZenlaNia.Controls.Label referencesLabel;
		/// <summary>
		/// Its checked state decides whether formatButton_Click registers an automatic file export.
		/// </summary>
		private ZenlaNia.Controls.CheckBox autoExportCheckBox;
		private Infragistics.Win.UltraWinStatusBar.UltraStatusBar mainStatusBar;
		private GarvetroHelpBox helpBox;
		#endregion

		#region Override

		/// <summary>
		/// RefreshTransformerList runs here before _isInit is set, so its call into
		/// transformerEditor_AutoCompleted never triggers a rescan.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			this.mainTree.ImageList = TreeNodeIconManager.Instance.ImageList;
			this.RefreshTransformerList();
			this.helpBox.ShowHelp(HelpContext.TeXPublicationForm);
			// Subscribes to project reference changes. Dispose unsubscribes, so the project does
			// not keep this form alive.
			this.Observe(true);
			this.UpdateMruList();
			base.OnLoad(e);
			// Set last, so from now on a changed transformer reloads the document.
			_isInit = true;
		}

		#endregion

		#region Public Constructors

		/// <summary>
		/// Opens the form with the file selector and no preselected file.
		/// </summary>
		public TeXPublicationForm(ProjectShell projectShell) : this(projectShell, null, true) { }

		/// <summary>
		/// Either defers loading to the start timer, or loads the given recent file directly in the
		/// constructor, before the form is shown.
		/// </summary>
		public TeXPublicationForm(ProjectShell projectShell, IMruFile mruFile, bool showFileAddSelector) : base(projectShell)
		{
			this.InitializeComponent();

			// When the file selector is shown, the timer's FileAdd path loads the document. The
			// MRU file argument is then ignored.
			if(showFileAddSelector)
			{
				this.startTimer.Start();
				return;
			}

			if(mruFile != null)
			{
				// Without an active BibTeX export transformer the document is not loaded, since
				// building entries needs one.
				this._transformer = projectShell.Project.Engine.Settings.DataExchange.ActiveBibTeXExportTransfomer;
				if(this._transformer == null)
				{
					return;
				}
				// The MRU argument is cast to a single file here, so its FileName is what gets
				// loaded.
				this.LoadTeXFile(((MruSingleFile)mruFile).FileName);
			}
		}


		#endregion
		#region Internal Properties
		/// <summary>
		/// The document currently shown, or null if none is loaded.
		/// </summary>
		internal LaTeXDocument TeXDocument
		{
			get { return this._doc; }
		}

		#endregion
		#region Private Methods

		#region Data Handling

		/// <summary>
		/// Fills any unmatched key whose BibTeX key equals a newly added reference. After each
		/// match it recurses over the whole list and breaks out, because Reload may have changed
		/// the dictionary being enumerated. The recursion ends once no null entry matches.
		/// </summary>
		private void AddReferences(IList<Reference> references)
		{
			for(int r = 0; r < references.Count; r++)
			{
				foreach(string s in _bibTeXKeyReferenceDic.Keys)
				{
					if(_bibTeXKeyReferenceDic[s] == null && s == references[r].BibTeXKey)
					{
						_bibTeXKeyReferenceDic[s] = references[r];
						// Assigning a dictionary value while iterating its keys is why the loop
						// must break right after this call.
						this.Reload(new[] { references[r] });
						// Example: two new references with keys k1 and k2, both unresolved. At r =
						// 0 k1 is filled and the recursive call fills k2. Back in the outer loop,
						// r = 1 finds no null k2 left. Reload finds the key just assigned, so it
						// takes its bound-node path and does not call back here.
						AddReferences(references);
						break;
					}
				}
			}
		}

		/// <summary>
		/// A multi-file entry is rebuilt from only the files that still exist. An entry whose files
		/// are all missing is dropped.
		/// </summary>
		private void AddFiles(IMruFile mruFile)
		{
			if(mruFile is Settings.MruSingleFile)
			{
				try
				{
					Settings.MruSingleFile mruSingleFile = (Settings.MruSingleFile)mruFile;
					// An existing file only gets the wait cursor here. The caller's FileMruList
					// case loads it.
					if(mruSingleFile.Exists)
					{
						this.Cursor = Cursors.WaitCursor;
					}
					else
					{
						// A missing single file is dropped from the recent list, the list is
						// rebuilt and the user is warned.
						Program.Settings.General.TeXPublicationMruFiles.Remove(mruSingleFile);
						this.UpdateMruList();
						MessageBox.Show(this, string.Format(Strings.MruSingleFileMissing, mruSingleFile.FileName), this.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					}
				}
				catch(Exception ex)
				{
					MessageBox.Show(this, ex.Message, this.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
				finally
				{
					((ListTool)toolbarsManager.Tools["FileMruList"]).SelectedItemIndex = -1;
					// The finally runs on every path, so the wait cursor is always reset and the
					// form regains focus.
					this.Cursor = Cursors.Default;
					this.Activate();
				}
			}
			else
			{
				Settings.MruMultiFile mruMultiFile = (Settings.MruMultiFile)mruFile;
				List<string> existingFiles = new List<string>();
				foreach(Settings.MruSingleFile mruSingleFile in mruMultiFile)
				{
					if(mruSingleFile.Exists)
					{
						existingFiles.Add(mruSingleFile.FileName);
					}
				}
				// Every listed file is gone, so the whole multi-file entry is dropped and nothing
				// is loaded.
				if(existingFiles.Count == 0)
				{
					Program.Settings.General.TeXPublicationMruFiles.Remove(mruMultiFile);
					this.UpdateMruList();
					MessageBox.Show(this, Strings.MruMultiFileAllMissing, this.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					return;
				}

				string[] fileArray = new string[existingFiles.Count];
				existingFiles.CopyTo(fileArray);
				try
				{
					this.Cursor = Cursors.WaitCursor;

					// With nothing missing the entry is re-added unchanged. Otherwise it is
					// replaced by one listing only the existing files. Example: a 3-file entry
					// with 1 missing becomes a 2-file entry and the user is told.
					if(existingFiles.Count == mruMultiFile.Count)
					{
						Program.Settings.General.TeXPublicationMruFiles.AddMultiFile(fileArray);
					}
					else
					{
						Program.Settings.General.TeXPublicationMruFiles.Remove(mruMultiFile);
						Program.Settings.General.TeXPublicationMruFiles.AddMultiFile(fileArray);
						this.UpdateMruList();
						MessageBox.Show(this, Strings.MruMultiFileSomeMissing, this.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					}
				}
				catch(Exception ex)
				{
					MessageBox.Show(this, ex.Message, this.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
				finally
				{
					((ListTool)toolbarsManager.Tools["FileMruList"]).SelectedItemIndex = -1;
					this.Cursor = Cursors.Default;
					this.Activate();
				}
			}
		}

		#endregion
		#endregion
		/// <summary>
		/// Applies the scheme to the help box and status bar, then lets the base apply it to the
		/// rest.
		/// </summary>
		protected override void ChangeColorScheme(ColorScheme colorScheme)
		{
			this.helpBox.ChangeColorScheme(colorScheme);
			this.mainStatusBar.Appearance.BackColor = colorScheme.Dark;
			base.ChangeColorScheme(colorScheme);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Unsubscribing runs only when disposing is true, that is on an explicit Dispose and not
		/// from a finalizer.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				this.Observe(false);
				if(this.components != null)
				{
					this.components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the layout and wires the handlers used below: format, cancel, link label,
		/// transformer editor, tree selection, collapse and mouse-up, and the start timer. Status
		/// bar panels and toolbar tools are later looked up by the string keys given here, such as
		/// Info, Progress, ProgressInfo, CancelButton and FileMruList, so renaming a key here
		/// breaks those lookups.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			Infragistics.Win.UltraWinStatusBar.UltraStatusPanel infoPanel = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
			Infragistics.Win.UltraWinStatusBar.UltraStatusPanel documentNamePanel = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
			Infragistics.Win.UltraWinStatusBar.UltraStatusPanel progressPanel = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
			Infragistics.Win.UltraWinStatusBar.UltraStatusPanel cancelButtonPanel = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
			Infragistics.Win.Appearance cancelButtonAppearance = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinStatusBar.UltraStatusPanel progressInfoPanel = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
			UltraToolbar mainToolbar = new UltraToolbar("MainToolbar");
			PopupMenuTool mainToolbarFileMenu = new PopupMenuTool("FileMenu");
			PopupMenuTool mainToolbarEditMenu = new PopupMenuTool("EditMenu");
			PopupMenuTool mainToolbarWindowMenu = new PopupMenuTool("WindowMenu");
			PopupMenuTool mainToolbarHelpMenu = new PopupMenuTool("HelpMenu");
			UltraToolbar standardToolbar = new UltraToolbar("UltraToolbar1");
			PopupMenuTool standardToolbarFileAdd = new PopupMenuTool("FileAdd");
			ButtonTool standardToolbarFileRescanDocument = new ButtonTool("FileRescanDocument");
			ButtonTool standardToolbarFileCustomizeExport = new ButtonTool("FileCustomizeExport");
			ButtonTool fileRescanDocumentTool = new ButtonTool("FileRescanDocument");
			Infragistics.Win.Appearance refreshAppearance = new Infragistics.Win.Appearance();
			ButtonTool fileOpenOriginalDocumentTool = new ButtonTool("FileOpenOriginalDocument");
			ListTool windowListTool = new ListTool("WindowList");
			ButtonTool editShowReferenceTool = new ButtonTool("EditShowReference");
			ButtonTool closeTool = new ButtonTool("Close");
			ButtonTool fileFormatPublicationTool = new ButtonTool("FileFormatPublication");
			ButtonTool helpOnlineFAQTool = new ButtonTool("HelpGarvetroOnlineFAQ");
			Infragistics.Win.Appearance faqAppearance = new Infragistics.Win.Appearance();
			ButtonTool helpOnlineFeedbackTool = new ButtonTool("HelpGarvetroOnlineFeedback");
			ButtonTool helpLicenseTool = new ButtonTool("HelpLicense");
			ButtonTool helpInfoTool = new ButtonTool("HelpInfo");
			ButtonTool helpLiveUpdateTool = new ButtonTool("HelpLiveUpdate");
			Infragistics.Win.Appearance liveUpdateAppearance = new Infragistics.Win.Appearance();
			ButtonTool helpOnlineSupportTool = new ButtonTool("HelpGarvetroOnlineSupport");
			Infragistics.Win.Appearance supportAppearance = new Infragistics.Win.Appearance();
			ButtonTool helpOnlineTool = new ButtonTool("HelpGarvetroOnline");
			ButtonTool helpManualTool = new ButtonTool("HelpGarvetroManual");
			Infragistics.Win.Appearance manualAppearance = new Infragistics.Win.Appearance();
			ListTool fileMruListTool = new ListTool("FileMruList");
			PopupMenuTool fileMenuTool = new PopupMenuTool("FileMenu");
			ButtonTool fileMenuFileCustomizeExport = new ButtonTool("FileCustomizeExport");
			PopupMenuTool fileMenuFileAdd = new PopupMenuTool("FileAdd");
			ButtonTool fileMenuFileRescanDocument = new ButtonTool("FileRescanDocument");
			ButtonTool fileMenuFileOpenOriginalDocument = new ButtonTool("FileOpenOriginalDocument");
			ButtonTool fileMenuClose = new ButtonTool("Close");
			PopupMenuTool helpMenuTool = new PopupMenuTool("HelpMenu");
			ButtonTool helpMenuManual = new ButtonTool("HelpGarvetroManual");
			ButtonTool helpMenuOnlineSupport = new ButtonTool("HelpGarvetroOnlineSupport");
			ButtonTool helpMenuOnlineFeedback = new ButtonTool("HelpGarvetroOnlineFeedback");
			ButtonTool helpMenuLiveUpdate = new ButtonTool("HelpLiveUpdate");
			ButtonTool helpMenuSetupUSBInstallation = new ButtonTool("HelpSetupUSBInstallation");
			ButtonTool helpMenuSetupRepair = new ButtonTool("HelpSetupRepair");
			ButtonTool helpMenuSetupChange = new ButtonTool("HelpSetupChange");
			ButtonTool helpMenuBuy = new ButtonTool("HelpBuyGarvetro");
			ButtonTool helpMenuLicense = new ButtonTool("HelpLicense");
			ButtonTool helpMenuInfo = new ButtonTool("HelpInfo");
			PopupMenuTool fileAddTool = new PopupMenuTool("FileAdd");
			Infragistics.Win.Appearance openAppearance = new Infragistics.Win.Appearance();
			ListTool fileAddFileMruList = new ListTool("FileMruList");
			PopupMenuTool editMenuTool = new PopupMenuTool("EditMenu");
			ButtonTool editMenuCopy = new ButtonTool("Copy");
			ButtonTool editMenuShowReference = new ButtonTool("EditShowReference");
			ButtonTool editMenuCreateFilter = new ButtonTool("EditCreateFilterWithCitedReferences");
			PopupMenuTool standardContextMenuTool = new PopupMenuTool("StandardContextMenu");
			ButtonTool contextMenuFileCustomizeExport = new ButtonTool("FileCustomizeExport");
			ButtonTool contextMenuFileOpenOriginalDocument = new ButtonTool("FileOpenOriginalDocument");
			ButtonTool contextMenuFileRescanDocument = new ButtonTool("FileRescanDocument");
			ButtonTool contextMenuEditShowReference = new ButtonTool("EditShowReference");
			ButtonTool fileCustomizeExportTool = new ButtonTool("FileCustomizeExport");
			ButtonTool copyTool = new ButtonTool("Copy");
			Infragistics.Win.Appearance copyAppearance = new Infragistics.Win.Appearance();
			PopupMenuTool windowMenuTool = new PopupMenuTool("WindowMenu");
			ListTool windowMenuWindowList = new ListTool("WindowList");
			ButtonTool editCreateFilterTool = new ButtonTool("EditCreateFilterWithCitedReferences");
			ButtonTool helpSetupUSBInstallationTool = new ButtonTool("HelpSetupUSBInstallation");
			ButtonTool helpSetupChangeTool = new ButtonTool("HelpSetupChange");
			ButtonTool helpSetupRepairTool = new ButtonTool("HelpSetupRepair");
			ButtonTool helpBuyTool = new ButtonTool("HelpBuyGarvetro");
			Infragistics.Win.UltraWinTree.Override firstLevelOverride = new Infragistics.Win.UltraWinTree.Override();
			Infragistics.Win.UltraWinTree.Override secondLevelOverride = new Infragistics.Win.UltraWinTree.Override();
			this.mainStatusBar = new Infragistics.Win.UltraWinStatusBar.UltraStatusBar();
			this.formatButton = new ZenlaNia.Controls.Button();
			this.toolbarsManager = new ZenlaNia.Controls.ToolbarsManager(this.components);
			this._TeXPublicationFrom_Toolbars_Dock_Area_Left = new UltraToolbarsDockArea();
			this._TeXPublicationFrom_Toolbars_Dock_Area_Right = new UltraToolbarsDockArea();
			this._TeXPublicationFrom_Toolbars_Dock_Area_Top = new UltraToolbarsDockArea();
			this._TeXPublicationFrom_Toolbars_Dock_Area_Bottom = new UltraToolbarsDockArea();
			this.startTimer = new System.Windows.Forms.Timer(this.components);
			this.paddingPanel = new Panel();
			this.autoExportCheckBox = new ZenlaNia.Controls.CheckBox();
			this.cancelledButton = new ZenlaNia.Controls.Button();
			this.transformerLabel = new ZenlaNia.Controls.Label();
			this.mainSplitContainer = new SplitContainer();
			this.splitContainer1 = new SplitContainer();
			this.citationsLabel = new ZenlaNia.Controls.Label();
			this.mainTree = new ZenlaNia.Controls.Tree();
			this.previewEditor = new ZenlaNia.Controls.TextEditor();
			this.previewLabel = new ZenlaNia.Controls.Label();
			this.noReferencesFoundPanel = new Panel();
			this.noReferencesFoundLabel = new ZenlaNia.Controls.Label();
			this.assignReferenceButton = new ZenlaNia.Controls.Button();
			this.foundReferencesPanel = new Panel();
			this.referencesLabel = new ZenlaNia.Controls.Label();
			this.transformerEditor = new ZenlaNia.Controls.TextEditor();
			this.helpBox = new GarvetroHelpBox();
			((ISupportInitialize)this.mainStatusBar).BeginInit();
			((ISupportInitialize)this.toolbarsManager).BeginInit();
			this.paddingPanel.SuspendLayout();
			this.mainSplitContainer.Panel1.SuspendLayout();
			this.mainSplitContainer.Panel2.SuspendLayout();
			this.mainSplitContainer.SuspendLayout();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			((ISupportInitialize)this.mainTree).BeginInit();
			this.noReferencesFoundPanel.SuspendLayout();
			this.foundReferencesPanel.SuspendLayout();
			this.SuspendLayout();
			//
			// mainStatusBar
			//
			this.mainStatusBar.Location = new System.Drawing.Point(0, 493);
			this.mainStatusBar.Name = "mainStatusBar";
			infoPanel.Key = "Info";
			infoPanel.SizingMode = Infragistics.Win.UltraWinStatusBar.PanelSizingMode.Spring;
			documentNamePanel.Key = "DocumentName";
			documentNamePanel.Visible = false;
			documentNamePanel.Width = 150;
			progressPanel.Key = "Progress";
			progressPanel.Style = Infragistics.Win.UltraWinStatusBar.PanelStyle.Progress;
			progressPanel.Visible = false;
			progressPanel.Width = 300;
			cancelButtonAppearance.TextHAlignAsString = "Center";
			cancelButtonPanel.Appearance = cancelButtonAppearance;
			cancelButtonPanel.Key = "CancelButton";
			cancelButtonPanel.Style = Infragistics.Win.UltraWinStatusBar.PanelStyle.Button;
			cancelButtonPanel.Text = "Abbrechen";
			cancelButtonPanel.Visible = false;
			cancelButtonPanel.Width = 85;
			progressInfoPanel.Key = "ProgressInfo";
			progressInfoPanel.SizingMode = Infragistics.Win.UltraWinStatusBar.PanelSizingMode.Spring;
			progressInfoPanel.Visible = false;
			this.mainStatusBar.Panels.AddRange(new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel[] {
			infoPanel,
			documentNamePanel,
			progressPanel,
			cancelButtonPanel,
			progressInfoPanel});
			this.mainStatusBar.Size = new System.Drawing.Size(842, 23);
			this.mainStatusBar.SizeGripVisible = Infragistics.Win.DefaultableBoolean.False;
			this.mainStatusBar.TabIndex = 8;
			//
			// formatButton
			//
			this.formatButton.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
			this.formatButton.DialogResult = DialogResult.OK;
			this.formatButton.Enabled = false;
			this.formatButton.Location = new System.Drawing.Point(396, 414);
			this.formatButton.Name = "formatButton";
			this.formatButton.Size = new System.Drawing.Size(110, 23);
			this.formatButton.TabIndex = 12;
			this.formatButton.Tag = "";
			this.formatButton.Text = "Jetzt erstellen...";
			this.formatButton.Click += new EventHandler(this.formatButton_Click);
			//
			// toolbarsManager
			//
			this.toolbarsManager.DesignerFlags = 1;
			this.toolbarsManager.DockWithinContainer = this;
			this.toolbarsManager.DockWithinContainerBaseType = typeof(ProjectShellForm);
			this.toolbarsManager.ShowFullMenusDelay = 500;
			mainToolbar.DockedColumn = 0;
			mainToolbar.DockedRow = 0;
			mainToolbar.IsMainMenuBar = true;
			mainToolbar.NonInheritedTools.AddRange(new ToolBase[] {
			mainToolbarFileMenu,
			mainToolbarEditMenu,
			mainToolbarWindowMenu,
			mainToolbarHelpMenu});
			mainToolbar.Text = "MainToolbar";
			standardToolbar.DockedColumn = 0;
			standardToolbar.DockedRow = 1;
			standardToolbarFileRescanDocument.InstanceProps.IsFirstInGroup = true;
			standardToolbar.NonInheritedTools.AddRange(new ToolBase[] {
			standardToolbarFileAdd,
			standardToolbarFileRescanDocument,
			standardToolbarFileCustomizeExport});
			standardToolbar.Text = "UltraToolbar1";
			this.toolbarsManager.Toolbars.AddRange(new UltraToolbar[] {
			mainToolbar,
			standardToolbar});
			refreshAppearance.Image = Properties.Resources.Refresh;
			fileRescanDocumentTool.SharedPropsInternal.AppearancesSmall.Appearance = refreshAppearance;
			fileRescanDocumentTool.SharedPropsInternal.Caption = "FileRescanDocument";
			fileRescanDocumentTool.SharedPropsInternal.DisplayStyle = ToolDisplayStyle.ImageAndText;
			fileRescanDocumentTool.SharedPropsInternal.Enabled = false;
			fileRescanDocumentTool.SharedPropsInternal.Shortcut = Shortcut.F5;
			fileOpenOriginalDocumentTool.SharedPropsInternal.Caption = "FileOpenOriginalDocument";
			fileOpenOriginalDocumentTool.SharedPropsInternal.Enabled = false;
			windowListTool.SharedPropsInternal.Caption = "WindowList";
			editShowReferenceTool.SharedPropsInternal.Caption = "EditShowReference";
			editShowReferenceTool.SharedPropsInternal.Enabled = false;
			closeTool.SharedPropsInternal.Caption = "Close";
			fileFormatPublicationTool.SharedPropsInternal.Caption = "FileFormatPublication";
			fileFormatPublicationTool.SharedPropsInternal.Enabled = false;
			faqAppearance.Image = Properties.Resources.FAQ;
			helpOnlineFAQTool.SharedPropsInternal.AppearancesSmall.Appearance = faqAppearance;
			helpOnlineFAQTool.SharedPropsInternal.Caption = "HelpGarvetroOnlineFAQ";
			helpOnlineFeedbackTool.SharedPropsInternal.Caption = "HelpGarvetroOnlineFeedback";
			helpLicenseTool.SharedPropsInternal.Caption = "HelpLicense";
			helpInfoTool.SharedPropsInternal.Caption = "HelpInfo";
			liveUpdateAppearance.Image = Properties.Resources.GarvetroUpdate;
			helpLiveUpdateTool.SharedPropsInternal.AppearancesSmall.Appearance = liveUpdateAppearance;
			helpLiveUpdateTool.SharedPropsInternal.Caption = "HelpLiveUpdate";
			supportAppearance.Image = Properties.Resources.Support;
			helpOnlineSupportTool.SharedPropsInternal.AppearancesSmall.Appearance = supportAppearance;
			helpOnlineSupportTool.SharedPropsInternal.Caption = "HelpGarvetroOnlineSupport";
			helpOnlineTool.SharedPropsInternal.Caption = "HelpGarvetroOnline";
			manualAppearance.Image = Properties.Resources.Manual;
			helpManualTool.SharedPropsInternal.AppearancesSmall.Appearance = manualAppearance;
			helpManualTool.SharedPropsInternal.Caption = "HelpGarvetroManual";
			helpManualTool.SharedPropsInternal.Shortcut = Shortcut.F1;
			fileMruListTool.SharedPropsInternal.Caption = "FileMruList";
			fileMenuTool.SharedPropsInternal.Caption = "FileMenu";
			fileMenuFileCustomizeExport.InstanceProps.IsFirstInGroup = true;
			fileMenuFileAdd.InstanceProps.IsFirstInGroup = true;
			fileMenuFileOpenOriginalDocument.InstanceProps.IsFirstInGroup = true;
			fileMenuClose.InstanceProps.IsFirstInGroup = true;
			fileMenuTool.Tools.AddRange(new ToolBase[] {
			fileMenuFileCustomizeExport,
			fileMenuFileAdd,
			fileMenuFileRescanDocument,
			fileMenuFileOpenOriginalDocument,
			fileMenuClose});
			helpMenuTool.SharedPropsInternal.Caption = "HelpMenu";
			helpMenuManual.InstanceProps.IsFirstInGroup = true;
			helpMenuLiveUpdate.InstanceProps.IsFirstInGroup = true;
			helpMenuBuy.InstanceProps.IsFirstInGroup = true;
			helpMenuTool.Tools.AddRange(new ToolBase[] {
			helpMenuManual,
			helpMenuOnlineSupport,
			helpMenuOnlineFeedback,
			helpMenuLiveUpdate,
			helpMenuSetupUSBInstallation,
			helpMenuSetupRepair,
			helpMenuSetupChange,
			helpMenuBuy,
			helpMenuLicense,
			helpMenuInfo});
			fileAddTool.DropDownArrowStyle = DropDownArrowStyle.Segmented;
			openAppearance.Image = Properties.Resources.Open;
			fileAddTool.SharedPropsInternal.AppearancesSmall.Appearance = openAppearance;
			fileAddTool.SharedPropsInternal.Caption = "FileAdd";
			fileAddTool.SharedPropsInternal.DisplayStyle = ToolDisplayStyle.ImageAndText;
			fileAddTool.SharedPropsInternal.Shortcut = Shortcut.CtrlO;
			fileAddTool.Tools.AddRange(new ToolBase[] {
			fileAddFileMruList});
			editMenuTool.SharedPropsInternal.Caption = "EditMenu";
			editMenuShowReference.InstanceProps.IsFirstInGroup = true;
			editMenuTool.Tools.AddRange(new ToolBase[] {
			editMenuCopy,
			editMenuShowReference,
			editMenuCreateFilter});
			standardContextMenuTool.SharedPropsInternal.Caption = "StandardContextMenu";
			contextMenuFileOpenOriginalDocument.InstanceProps.IsFirstInGroup = true;
			contextMenuEditShowReference.InstanceProps.IsFirstInGroup = true;
			standardContextMenuTool.Tools.AddRange(new ToolBase[] {
			contextMenuFileCustomizeExport,
			contextMenuFileOpenOriginalDocument,
			contextMenuFileRescanDocument,
			contextMenuEditShowReference});
			fileCustomizeExportTool.SharedPropsInternal.Caption = "FileCustomizeExport";
			fileCustomizeExportTool.SharedPropsInternal.DisplayStyle = ToolDisplayStyle.TextOnlyAlways;
			copyAppearance.Image = Properties.Resources.Copy;
			copyTool.SharedPropsInternal.AppearancesSmall.Appearance = copyAppearance;
			copyTool.SharedPropsInternal.Caption = "Copy";
			windowMenuTool.SharedPropsInternal.Caption = "WindowMenu";
			windowMenuTool.Tools.AddRange(new ToolBase[] {
			windowMenuWindowList});
			editCreateFilterTool.SharedPropsInternal.Caption = "EditCreateFilterWithCitedReferences";
			helpSetupUSBInstallationTool.SharedPropsInternal.Caption = "HelpSetupUSBInstallation";
			helpSetupChangeTool.SharedPropsInternal.Caption = "HelpSetupChange";
			helpSetupRepairTool.SharedPropsInternal.Caption = "HelpSetupRepair";
			helpBuyTool.SharedPropsInternal.Caption = "HelpBuyGarvetro";
			this.toolbarsManager.Tools.AddRange(new ToolBase[] {
			fileRescanDocumentTool,
			fileOpenOriginalDocumentTool,
			windowListTool,
			editShowReferenceTool,
			closeTool,
			fileFormatPublicationTool,
			helpOnlineFAQTool,
			helpOnlineFeedbackTool,
			helpLicenseTool,
			helpInfoTool,
			helpLiveUpdateTool,
			helpOnlineSupportTool,
			helpOnlineTool,
			helpManualTool,
			fileMruListTool,
			fileMenuTool,
			helpMenuTool,
			fileAddTool,
			editMenuTool,
			standardContextMenuTool,
			fileCustomizeExportTool,
			copyTool,
			windowMenuTool,
			editCreateFilterTool,
			helpSetupUSBInstallationTool,
			helpSetupChangeTool,
			helpSetupRepairTool,
			helpBuyTool});
			//
			// _TeXPublicationFrom_Toolbars_Dock_Area_Left
			//
			this._TeXPublicationFrom_Toolbars_Dock_Area_Left.AccessibleRole = AccessibleRole.Grouping;
			this._TeXPublicationFrom_Toolbars_Dock_Area_Left.BackColor = System.Drawing.Color.White;
			this._TeXPublicationFrom_Toolbars_Dock_Area_Left.DockedPosition = DockedPosition.Left;
			this._TeXPublicationFrom_Toolbars_Dock_Area_Left.ForeColor = System.Drawing.SystemColors.ControlText;
			this._TeXPublicationFrom_Toolbars_Dock_Area_Left.Location = new System.Drawing.Point(0, 46);
			this._TeXPublicationFrom_Toolbars_Dock_Area_Left.Name = "_TeXPublicationFrom_Toolbars_Dock_Area_Left";
			this._TeXPublicationFrom_Toolbars_Dock_Area_Left.Size = new System.Drawing.Size(0, 447);
			this._TeXPublicationFrom_Toolbars_Dock_Area_Left.ToolbarsManager = this.toolbarsManager;
			//
			// _TeXPublicationFrom_Toolbars_Dock_Area_Right
			//
			this._TeXPublicationFrom_Toolbars_Dock_Area_Right.AccessibleRole = AccessibleRole.Grouping;
			this._TeXPublicationFrom_Toolbars_Dock_Area_Right.BackColor = System.Drawing.Color.White;
			this._TeXPublicationFrom_Toolbars_Dock_Area_Right.DockedPosition = DockedPosition.Right;
			this._TeXPublicationFrom_Toolbars_Dock_Area_Right.ForeColor = System.Drawing.SystemColors.ControlText;
			this._TeXPublicationFrom_Toolbars_Dock_Area_Right.Location = new System.Drawing.Point(842, 46);
			this._TeXPublicationFrom_Toolbars_Dock_Area_Right.Name = "_TeXPublicationFrom_Toolbars_Dock_Area_Right";
			this._TeXPublicationFrom_Toolbars_Dock_Area_Right.Size = new System.Drawing.Size(0, 447);
			this._TeXPublicationFrom_Toolbars_Dock_Area_Right.ToolbarsManager = this.toolbarsManager;
			//
			// _TeXPublicationFrom_Toolbars_Dock_Area_Top
			//
			this._TeXPublicationFrom_Toolbars_Dock_Area_Top.AccessibleRole = AccessibleRole.Grouping;
			this._TeXPublicationFrom_Toolbars_Dock_Area_Top.BackColor = System.Drawing.Color.White;
			this._TeXPublicationFrom_Toolbars_Dock_Area_Top.DockedPosition = DockedPosition.Top;
			this._TeXPublicationFrom_Toolbars_Dock_Area_Top.ForeColor = System.Drawing.SystemColors.ControlText;
			this._TeXPublicationFrom_Toolbars_Dock_Area_Top.Location = new System.Drawing.Point(0, 0);
			this._TeXPublicationFrom_Toolbars_Dock_Area_Top.Name = "_TeXPublicationFrom_Toolbars_Dock_Area_Top";
			this._TeXPublicationFrom_Toolbars_Dock_Area_Top.Size = new System.Drawing.Size(842, 46);
			this._TeXPublicationFrom_Toolbars_Dock_Area_Top.ToolbarsManager = this.toolbarsManager;
			//
			// _TeXPublicationFrom_Toolbars_Dock_Area_Bottom
			//
			this._TeXPublicationFrom_Toolbars_Dock_Area_Bottom.AccessibleRole = AccessibleRole.Grouping;
			this._TeXPublicationFrom_Toolbars_Dock_Area_Bottom.BackColor = System.Drawing.Color.White;
			this._TeXPublicationFrom_Toolbars_Dock_Area_Bottom.DockedPosition = DockedPosition.Bottom;
			this._TeXPublicationFrom_Toolbars_Dock_Area_Bottom.ForeColor = System.Drawing.SystemColors.ControlText;
			this._TeXPublicationFrom_Toolbars_Dock_Area_Bottom.Location = new System.Drawing.Point(0, 493);
			this._TeXPublicationFrom_Toolbars_Dock_Area_Bottom.Name = "_TeXPublicationFrom_Toolbars_Dock_Area_Bottom";
			this._TeXPublicationFrom_Toolbars_Dock_Area_Bottom.Size = new System.Drawing.Size(842, 0);
			this._TeXPublicationFrom_Toolbars_Dock_Area_Bottom.ToolbarsManager = this.toolbarsManager;
			//
			// startTimer
			//
			this.startTimer.Interval = 10;
			this.startTimer.Tick += new EventHandler(this.startTimer_Tick);
			//
			// paddingPanel
			//
			this.paddingPanel.AutoScroll = true;
			this.paddingPanel.Controls.Add(this.autoExportCheckBox);
			this.paddingPanel.Controls.Add(this.cancelledButton);
			this.paddingPanel.Controls.Add(this.formatButton);
			this.paddingPanel.Controls.Add(this.transformerLabel);
			this.paddingPanel.Controls.Add(this.mainSplitContainer);
			this.paddingPanel.Controls.Add(this.transformerEditor);
			this.paddingPanel.Dock = DockStyle.Fill;
			this.paddingPanel.Location = new System.Drawing.Point(0, 46);
			this.paddingPanel.Name = "paddingPanel";
			this.paddingPanel.Padding = new Padding(20, 20, 20, 10);
			this.paddingPanel.Size = new System.Drawing.Size(642, 447);
			this.paddingPanel.TabIndex = 11;
			//
			// autoExportCheckBox
			//
			this.autoExportCheckBox.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
			this.autoExportCheckBox.AutoSize = true;
			this.autoExportCheckBox.Location = new System.Drawing.Point(20, 417);
			this.autoExportCheckBox.Name = "autoExportCheckBox";
			this.autoExportCheckBox.Size = new System.Drawing.Size(241, 19);
			this.autoExportCheckBox.TabIndex = 16;
			this.autoExportCheckBox.Text = "Automatisch exportieren beim Speichern";
			//
			// cancelledButton
			//
			this.cancelledButton.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
			this.cancelledButton.DialogResult = DialogResult.Cancel;
			this.cancelledButton.Location = new System.Drawing.Point(512, 414);
			this.cancelledButton.Name = "cancelledButton";
			this.cancelledButton.Size = new System.Drawing.Size(110, 23);
			this.cancelledButton.TabIndex = 13;
			this.cancelledButton.Tag = "";
			this.cancelledButton.Text = "Abbrechen";
			this.cancelledButton.Click += new EventHandler(this.cancelledButton_Click);
			//
			// transformerLabel
			//
			this.transformerLabel.Location = new System.Drawing.Point(197, 22);
			this.transformerLabel.Name = "transformerLabel";
			this.transformerLabel.Size = new System.Drawing.Size(94, 15);
			this.transformerLabel.Style = LabelStyle.Link;
			this.transformerLabel.TabIndex = 15;
			this.transformerLabel.TabStop = true;
			this.transformerLabel.Text = "Exportdefinition:";
			this.transformerLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.transformerLabel_LinkClicked);
			//
			// mainSplitContainer
			//
			this.mainSplitContainer.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
			this.mainSplitContainer.FixedPanel = FixedPanel.Panel2;
			this.mainSplitContainer.Location = new System.Drawing.Point(20, 51);
			this.mainSplitContainer.Margin = new Padding(0);
			this.mainSplitContainer.Name = "mainSplitContainer";
			this.mainSplitContainer.Orientation = Orientation.Horizontal;
			this.mainSplitContainer.Panel1.Controls.Add(this.splitContainer1);
			this.mainSplitContainer.Panel2.Controls.Add(this.noReferencesFoundPanel);
			this.mainSplitContainer.Panel2.Controls.Add(this.foundReferencesPanel);
			this.mainSplitContainer.Panel2Collapsed = true;
			this.mainSplitContainer.Panel2MinSize = 40;
			this.mainSplitContainer.Size = new System.Drawing.Size(602, 351);
			this.mainSplitContainer.SplitterDistance = 212;
			this.mainSplitContainer.SplitterWidth = 6;
			this.mainSplitContainer.TabIndex = 6;
			//
			// splitContainer1
			//
			this.splitContainer1.Dock = DockStyle.Fill;
			this.splitContainer1.Location = new System.Drawing.Point(0, 0);
			this.splitContainer1.Name = "splitContainer1";
			this.splitContainer1.Panel1.Controls.Add(this.citationsLabel);
			this.splitContainer1.Panel1.Controls.Add(this.mainTree);
			this.splitContainer1.Panel2.Controls.Add(this.previewEditor);
			this.splitContainer1.Panel2.Controls.Add(this.previewLabel);
			this.splitContainer1.Size = new System.Drawing.Size(602, 351);
			this.splitContainer1.SplitterDistance = 280;
			this.splitContainer1.SplitterWidth = 3;
			this.splitContainer1.TabIndex = 3;
			//
			// citationsLabel
			//
			this.citationsLabel.BackColor = System.Drawing.Color.White;
			this.citationsLabel.Location = new System.Drawing.Point(0, 0);
			this.citationsLabel.Name = "citationsLabel";
			this.citationsLabel.Size = new System.Drawing.Size(127, 15);
			this.citationsLabel.TabIndex = 1;
			this.citationsLabel.Text = "Zitation im Dokument:";
			//
			// mainTree
			//
			this.mainTree.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
			this.mainTree.HideSelection = false;
			this.mainTree.Location = new System.Drawing.Point(0, 21);
			this.mainTree.Margin = new Padding(3, 3, 10, 0);
			this.mainTree.Name = "mainTree";
			firstLevelOverride.NodeSpacingBefore = 8;
			secondLevelOverride.NodeSpacingBefore = 4;
			this.mainTree.NodeLevelOverrides.Add(firstLevelOverride);
			this.mainTree.NodeLevelOverrides.Add(secondLevelOverride);
			this.mainTree.ScrollBounds = ScrollBounds.ScrollToFill;
			this.mainTree.Size = new System.Drawing.Size(280, 330);
			this.mainTree.TabIndex = 0;
			this.mainTree.AfterSelect += new AfterNodeSelectEventHandler(this.mainTree_AfterSelect);
			this.mainTree.BeforeCollapse += new BeforeNodeChangedEventHandler(this.mainTree_BeforeCollapse);
			this.mainTree.MouseUp += new MouseEventHandler(this.mainTree_MouseUp);
			//
			// previewEditor
			//
			this.previewEditor.AllowCut = false;
			this.previewEditor.AllowPaste = false;
			this.previewEditor.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
			this.previewEditor.Location = new System.Drawing.Point(0, 21);
			this.previewEditor.Multiline = true;
			this.previewEditor.Name = "previewEditor";
			this.previewEditor.ReadOnly = true;
			this.previewEditor.ScrollBars = RichTextBoxScrollBars.Vertical;
			this.previewEditor.Size = new System.Drawing.Size(316, 330);
			this.previewEditor.TabIndex = 2;
			//
			// previewLabel
			//
			this.previewLabel.BackColor = System.Drawing.Color.White;
			this.previewLabel.Location = new System.Drawing.Point(0, 0);
			this.previewLabel.Name = "previewLabel";
			this.previewLabel.Size = new System.Drawing.Size(178, 15);
			this.previewLabel.TabIndex = 1;
			this.previewLabel.Text = "Titelinfo und BibTeX - Vorschau:";
			//
			// noReferencesFoundPanel
			//
			this.noReferencesFoundPanel.Controls.Add(this.noReferencesFoundLabel);
			this.noReferencesFoundPanel.Controls.Add(this.assignReferenceButton);
			this.noReferencesFoundPanel.Dock = DockStyle.Fill;
			this.noReferencesFoundPanel.Location = new System.Drawing.Point(0, 0);
			this.noReferencesFoundPanel.Name = "noReferencesFoundPanel";
			this.noReferencesFoundPanel.Size = new System.Drawing.Size(150, 46);
			this.noReferencesFoundPanel.TabIndex = 3;
			this.noReferencesFoundPanel.Visible = false;
			//
			// noReferencesFoundLabel
			//
			this.noReferencesFoundLabel.Location = new System.Drawing.Point(0, 0);
			this.noReferencesFoundLabel.Name = "noReferencesFoundLabel";
			this.noReferencesFoundLabel.Size = new System.Drawing.Size(257, 15);
			this.noReferencesFoundLabel.TabIndex = 4;
			this.noReferencesFoundLabel.Text = "Keine Titel für diesen Titel-Platzhalter gefunden";
			//
			// assignReferenceButton
			//
			this.assignReferenceButton.Location = new System.Drawing.Point(0, 31);
			this.assignReferenceButton.Margin = new Padding(10, 0, 0, 0);
			this.assignReferenceButton.Name = "assignReferenceButton";
			this.assignReferenceButton.Size = new System.Drawing.Size(130, 23);
			this.assignReferenceButton.TabIndex = 3;
			this.assignReferenceButton.Text = "Titel zuweisen...";
			//
			// foundReferencesPanel
			//
			this.foundReferencesPanel.Controls.Add(this.referencesLabel);
			this.foundReferencesPanel.Dock = DockStyle.Fill;
			this.foundReferencesPanel.Location = new System.Drawing.Point(0, 0);
			this.foundReferencesPanel.Name = "foundReferencesPanel";
			this.foundReferencesPanel.Size = new System.Drawing.Size(150, 46);
			this.foundReferencesPanel.TabIndex = 2;
			//
			// referencesLabel
			//
			this.referencesLabel.Location = new System.Drawing.Point(0, 0);
			this.referencesLabel.Name = "referencesLabel";
			this.referencesLabel.Size = new System.Drawing.Size(94, 15);
			this.referencesLabel.TabIndex = 1;
			this.referencesLabel.Text = "Gefundene Titel:";
			//
			// transformerEditor
			//
			this.transformerEditor.AllowCut = false;
			this.transformerEditor.AllowPaste = false;
			this.transformerEditor.AllowUndo = false;
			this.transformerEditor.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
			this.transformerEditor.Cursor = Cursors.Arrow;
			this.transformerEditor.DropDownAutoWidth = false;
			this.transformerEditor.DropDownStyle = DropDownStyle.DropDownList;
			this.transformerEditor.Label = this.transformerLabel;
			this.transformerEditor.Location = new System.Drawing.Point(304, 20);
			this.transformerEditor.Margin = new Padding(0, 10, 10, 10);
			this.transformerEditor.Name = "transformerEditor";
			this.transformerEditor.ReadOnly = true;
			this.transformerEditor.SelectionMode = ZenlaNia.Controls.SelectionMode.Single;
			this.transformerEditor.Size = new System.Drawing.Size(315, 21);
			this.transformerEditor.TabIndex = 14;
			this.transformerEditor.AutoCompleted += new EventHandler(this.transformerEditor_AutoCompleted);
			//
			// helpBox
			//
			this.helpBox.Dock = DockStyle.Right;
			this.helpBox.Location = new System.Drawing.Point(642, 46);
			this.helpBox.Name = "helpBox";
			this.helpBox.Size = new System.Drawing.Size(200, 447);
			this.helpBox.TabIndex = 6;
			//
			// TeXPublicationForm
			//
			this.ClientSize = new System.Drawing.Size(842, 516);
			this.Controls.Add(this.paddingPanel);
			this.Controls.Add(this.helpBox);
			this.Controls.Add(this._TeXPublicationFrom_Toolbars_Dock_Area_Left);
			this.Controls.Add(this._TeXPublicationFrom_Toolbars_Dock_Area_Right);
			this.Controls.Add(this._TeXPublicationFrom_Toolbars_Dock_Area_Top);
			this.Controls.Add(this._TeXPublicationFrom_Toolbars_Dock_Area_Bottom);
			this.Controls.Add(this.mainStatusBar);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(850, 550);
			this.Name = "TeXPublicationForm";
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Automatischer BibTeX-Export";
			((ISupportInitialize)this.mainStatusBar).EndInit();
			((ISupportInitialize)this.toolbarsManager).EndInit();
			this.paddingPanel.ResumeLayout(false);
			this.paddingPanel.PerformLayout();
			this.mainSplitContainer.Panel1.ResumeLayout(false);
			this.mainSplitContainer.Panel2.ResumeLayout(false);
			this.mainSplitContainer.ResumeLayout(false);
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel1.PerformLayout();
			this.splitContainer1.Panel2.ResumeLayout(false);
			this.splitContainer1.Panel2.PerformLayout();
			this.splitContainer1.ResumeLayout(false);
			((ISupportInitialize)this.mainTree).EndInit();
			this.noReferencesFoundPanel.ResumeLayout(false);
			this.noReferencesFoundPanel.PerformLayout();
			this.foundReferencesPanel.ResumeLayout(false);
			this.foundReferencesPanel.PerformLayout();
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// The link label runs the same command key as the menu item that opens the export wizard.
		/// </summary>
		void transformerLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			base.PerformCommand("FileCustomizeExport", null);
		}

		/// <summary>
		/// Resets the counts, tree and preview before anything else, so old results vanish even
		/// when the new file is missing. It then scans on a worker, builds one root node with a
		/// child per key, and sets the info text. The finally restores the status bar and calls
		/// RefreshStatusBar, which sets the Format button state.
		/// </summary>
		private void LoadTeXFile(string filename)
		{
			try
			{
				_problemsCount = 0;
				_warningsCount = 0;
				mainTree.Nodes.Clear();
				previewEditor.Text = string.Empty;
				// A missing file leaves the form empty. The finally still runs, and
				// RefreshStatusBar returns at once because the tree has no nodes.
				if(!File.Exists(filename)) return;
				this.Cursor = Cursors.WaitCursor;

				// Rescan and open-original become usable once a real file is being loaded.
				toolbarsManager.Tools["FileRescanDocument"].SharedProps.Enabled = true;
				toolbarsManager.Tools["FileOpenOriginalDocument"].SharedProps.Enabled = true;
				// Swaps the info panel for the document name and progress panels during the scan.
				// RunWorkerCompleted and the finally swap them back.
				this.mainStatusBar.Panels["Info"].Visible = false;
				this.mainStatusBar.Panels["DocumentName"].Visible = true;
				this.mainStatusBar.Panels["Progress"].Visible = true;
				this.mainStatusBar.Panels["ProgressInfo"].Visible = true;

				using(BackgroundWorker documentBackgroundWorker = new BackgroundWorker())
				{
					documentBackgroundWorker.DoWork += new DoWorkEventHandler(documentBackgroundWorker_DoWork);
					documentBackgroundWorker.ProgressChanged += new ProgressChangedEventHandler(documentBackgroundWorker_ProgressChanged);
					documentBackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(documentBackgroundWorker_RunWorkerCompleted);
					documentBackgroundWorker.WorkerReportsProgress = true;

					// The document is created before the worker starts because DoWork reads _doc;
					// replacing _doc while a scan runs would analyse the wrong file.
					_doc = new LaTeXDocument(Program.Engine, filename);
					string documentName = Path.GetFileNameWithoutExtension(filename);
					this.mainStatusBar.Panels["DocumentName"].Text = documentName;
					mainStatusBar.Panels["Progress"].ProgressBarInfo.Value = 0;
					documentBackgroundWorker.RunWorkerAsync();
					Program.SuspendUserInteraction(this);
					Application.DoEvents();
					// The background worker raises its events on this thread, so the UI thread
					// keeps pumping messages here until the scan finishes; user input is suspended
					// meanwhile so nothing else can act on the half-built state.
					while(documentBackgroundWorker.IsBusy)
					{
						Application.DoEvents();
					}

					// The single root node. Every other method reaches the citation nodes through
					// mainTree.Nodes[0].Nodes.
					UltraTreeNode documentNode = new UltraTreeNode();
					// The expansion indicator appears only once a node is expanded and found to
					// have children.
					documentNode.Override.ShowExpansionIndicator = ShowExpansionIndicator.CheckOnExpand;
					documentNode.Text = documentName;
					bool allPublicationLinksResolved = true;
					// Keys mapped to null are citations with no matching reference. They count as
					// problems and mark the document node with an error. Matched entries with
					// missing fields count only as warnings.
					foreach(string bibTeXKey in _bibTeXKeyReferenceDic.Keys)
					{
						UltraTreeNode referenceNode = new UltraTreeNode();
						referenceNode.Tag = _bibTeXKeyReferenceDic[bibTeXKey];
						if(referenceNode.Tag == null)
						{
							referenceNode.LeftImages.Add(TreeNodeIconManager.Error);
							_problemsCount++;
							allPublicationLinksResolved = false;
						}
						else if(BibTeXHelper.CreateBibTeXEntry(_bibTeXKeyReferenceDic[bibTeXKey], _transformer).HasMissingFields)
						{
							referenceNode.LeftImages.Add(TreeNodeIconManager.WindowsExclamation);
							_warningsCount++;
						}
						else
						{
							referenceNode.LeftImages.Add(TreeNodeIconManager.Done);
						}
						referenceNode.Text = bibTeXKey;
						documentNode.Nodes.Add(referenceNode);
					}
					// With no keys at all, the document node gets a search-failure icon instead of
					// Done. An empty set would otherwise count as fully resolved.
					if(_bibTeXKeyReferenceDic.Keys.Count == 0)
					{
						documentNode.LeftImages.Add(TreeNodeIconManager.OnlineSearchFailure);
					}
					else if(allPublicationLinksResolved)
					{
						documentNode.LeftImages.Add(TreeNodeIconManager.Done);
					}
					else
					{
						documentNode.LeftImages.Add(TreeNodeIconManager.Error);
					}
					documentNode.ExpandAll();
					this.mainTree.Nodes.Add(documentNode);

					// Picks the status text by problem count. Example: 4 keys with 2 unresolved
					// use the plural-plural text with "4" and "2", and 4 keys with none unresolved
					// use the plural-zero text with "4".
					if(_bibTeXKeyReferenceDic.Count == 0)
					{
						mainStatusBar.Panels["Info"].Text = String.Format(Strings.FormatPublicationDocumentStatusBarZero, documentName);
					}
					else if(_problemsCount == 1)
					{
						mainStatusBar.Panels["Info"].Text = String.Format(Strings.FormatPublicationDocumentStatusBarPluralSingular, documentName, _bibTeXKeyReferenceDic.Keys.Count.ToString());
					}
					else if(_problemsCount > 1)
					{
						mainStatusBar.Panels["Info"].Text = String.Format(Strings.FormatPublicationDocumentStatusBarPluralPlural, documentName, _bibTeXKeyReferenceDic.Keys.Count.ToString(), _problemsCount.ToString());
					}
					else
					{
						mainStatusBar.Panels["Info"].Text = String.Format(Strings.FormatPublicationDocumentStatusBarPluralZero, documentName, _bibTeXKeyReferenceDic.Keys.Count.ToString());
					}
					// The handlers are detached before the using block disposes the worker, so the
					// form holds no subscriptions past this scan.
					documentBackgroundWorker.DoWork -= new DoWorkEventHandler(documentBackgroundWorker_DoWork);
					documentBackgroundWorker.ProgressChanged -= new ProgressChangedEventHandler(documentBackgroundWorker_ProgressChanged);
					documentBackgroundWorker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(documentBackgroundWorker_RunWorkerCompleted);
				}
			}
			finally
			{
				Program.ResumeUserInteraction();
				this.mainStatusBar.Panels["Info"].Visible = true;
				this.mainStatusBar.Panels["DocumentName"].Visible = false;
				this.mainStatusBar.Panels["Progress"].Visible = false;
				this.mainStatusBar.Panels["ProgressInfo"].Visible = false;
				// Recounts from the dictionary and is the only place that enables or disables the
				// Format button. It also overwrites the root icon and info text set above.
				this.RefreshStatusBar();
				this.Cursor = Cursors.Default;
			}
		}

		/// <summary>
		/// Localizes the listed controls and the auto-export text, then rebuilds the recent list so
		/// its empty-list placeholder follows the language.
		/// </summary>
		public override void Localize()
		{
			LocalizationSupport.LocalizeControls(this, new Control[]
			{
				this.citationsLabel,
				this.previewLabel,
				this.transformerLabel,
				this.formatButton,
				this.cancelledButton
			});
			this.autoExportCheckBox.Text = Strings.AutoExport;
			this.UpdateMruList();
			base.Localize();
		}

		/// <summary>
		/// Calls must pair, true in OnLoad and false in Dispose. Subscribing twice would deliver
		/// every change twice.
		/// </summary>
		private void Observe(bool start)
		{
			if(start)
			{
				this.Project.References.CollectionChanged += ProjectReferences_CollectionChanged;
			}
			else
			{
				this.Project.References.CollectionChanged -= ProjectReferences_CollectionChanged;
			}
		}

		#region PerformCommand
		/// <summary>
		/// Dispatches toolbar and menu commands by key. After a handled case the base method also
		/// runs. Any exception goes to HandlePerformCommandException instead of escaping.
		/// </summary>
		protected override void PerformCommand(string key, ToolBase tool, ListToolItem listToolItem, object tag)
		{
			try
			{
				switch(key)
				{
					case "Close":
						this.Close();
						break;

					case "FileCustomizeExport":
						this.Cursor = Cursors.WaitCursor;
						try
						{
							using(ExportWizardDialog dialog = new ExportWizardDialog(this, _transformer))
							{
								if(dialog.ShowDialog(this) == DialogResult.OK)
								{
									// Rebuilding the list may select the engine's active
									// transformer and, after load, rescan. The loop below then
									// selects the one the wizard returned.
									RefreshTransformerList();
									// Walks the refreshed list in order, so i is the list index of
									// the transformer whose Id matches the wizard's result.
									int i = 0;
									foreach(ComboBoxHelper helper in transformerEditor.ListItems)
									{
										Guid guid = ((Transformer)helper.Value).Id;
										if(guid.Equals(dialog.Transformer.Id))
										{
											transformerEditor.SelectedIndex = i;
											break;
										}
										i++;
									}
									// A built-in format customised for this export only comes back as an unsaved copy.
									if(!((Transformer)transformerEditor.SelectedItem).Id.Equals(dialog.Transformer.Id))
										_transformer = dialog.Transformer;
								}
							}
						}
						finally
						{
							this.Cursor = Cursors.Default;
						}
						break;
					case "FileOpenOriginalDocument":
						try
						{
							// Opens the TeX file with the shell's default program. A failure is
							// only logged.
							Process.Start(_doc.FileName);
						}
						catch(Exception ex)
						{
							Log.Warning(ex, string.Empty, ex.Message, null);
						}
						break;
					case "FileAdd":
						string filename = null;
						using(OpenFileDialog dialog = new OpenFileDialog())
						{
							dialog.Filter = FileDialogFilters.TeXFilter;
							// When the working folder is still the program's settings folder, the
							// dialog starts in the user's documents folder instead.
							if(Environment.CurrentDirectory == Program.Engine.EngineInfo.GetFolderPath(GarvetroFolder.Setting, null))
							{
								dialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
							}
							if(dialog.ShowDialog(this) == DialogResult.OK) filename = dialog.FileName;
						}
						if(filename != null)
						{
							// The file enters the recent list before loading, so it is listed even
							// if the scan finds no citations.
							Program.Settings.General.TeXPublicationMruFiles.AddFile(filename);
							this.UpdateMruList();
							LoadTeXFile(filename);
						}
						break;
					case "FileMruList":
						if(listToolItem.Tag != null)
						{
							IMruFile mruFile = (IMruFile)listToolItem.Tag;
							this.AddFiles(mruFile);
							// AddFiles casts to MruSingleFile only inside its single-file branch.
							// This line casts every entry, and a missing single file has already
							// been removed from the list by then.
							LoadTeXFile(((MruSingleFile)mruFile).FileName);
						}
						break;
					case "FileRemoveDocument":
						this.mainTree.Nodes.Clear();
						this.previewEditor.Text = string.Empty;
						this._doc = null;
						toolbarsManager.Tools["FileRescanDocument"].SharedProps.Enabled = false;
						toolbarsManager.Tools["FileOpenOriginalDocument"].SharedProps.Enabled = false;
						toolbarsManager.Tools["FileRemoveDocument"].SharedProps.Enabled = false;
						break;
					case "FileRescanDocument":
						// Rescans the same file, so edits made to it on disk show up.
						LoadTeXFile(_doc.FileName);
						break;
					case "EditCreateFilterWithCitedReferences":
						List<Reference> referenceList = new List<Reference>();
						// Several keys can map to the same reference, so duplicates and unresolved
						// nulls are skipped when building the filter.
						foreach(Reference reference in _bibTeXKeyReferenceDic.Values)
						{
							if(reference != null && !referenceList.Contains(reference))
							{
								referenceList.Add(reference);
							}
						}
						// The new filter replaces all filters currently set in the primary
						// window's reference editor.
						ReferenceFilter filter = new ReferenceFilter(referenceList, ReferenceFilterTypeInternal.CitedReferences);
						this.ProjectShell.PrimaryMainForm.ReferenceEditorFilterSet.Filters.ReplaceBy(new List<ReferenceFilter> { filter });
						break;
					case "Copy":
						previewEditor.Copy();
						break;
					case "EditShowReference":
						// The early return also skips base.PerformCommand for this key when
						// nothing is selected.
						if(mainTree.SelectedNodes.Count == 0) return;
						// The tag is the bound reference. UpdateGui disables this command while
						// the selected node's tag is null.
						Reference selectedReference = (Reference)mainTree.SelectedNodes[0].Tag;
						this.ProjectShell.PrimaryMainForm.ActiveReference = selectedReference;
						Program.ActivateForm(ProjectShell.PrimaryMainForm);
						break;
					case "HelpLiveUpdate":
						Program.CheckForGarvetroUpdate(this, true, false);
						break;
					case "HelpGarvetroManual":
					case "HelpGarvetroManualShort":
						OnlineLinks.ShowGarvetroOnlineManual(this);
						break;
					case "HelpInfo":
						ProjectShell.ShowAboutDialog(this);
						break;
					case "HelpLicense":
						ProjectShell.ShowLicenseDialog(this);
						break;
					case "HelpGarvetroOnlineSupport":
					case "HelpGarvetroOnlineSupportShort":
						OnlineLinks.ShowGarvetroOnlineSupport(this);
						break;
					case "HelpGarvetroOnlineFeedback":
						OnlineLinks.ShowGarvetroOnlineFeedback(this);
						break;
					case "HelpGarvetroOnlineFAQ":
					case "HelpGarvetroOnlineFAQShort":
						OnlineLinks.ShowGarvetroOnlineFAQ(this);
						break;
					case "HelpGarvetroOnline":
						OnlineLinks.ShowGarvetroOnline(this);
						break;
					case "HelpSetupUSBInstallation":
						Program.Engine.GarvetroSetup.RunUSBInstallation();
						break;
					case "HelpSetupChange":
						Program.Engine.GarvetroSetup.ChangeInstallation();
						break;
					case "HelpSetupRepair":
						Program.Engine.GarvetroSetup.RepairInstallation();
						break;
					case "HelpBuyGarvetro":
						OnlineLinks.BuyGarvetro(this, true);
						break;
					case "WindowList":
						ProjectShell.ActivateWindowListForm(this, listToolItem);
						break;
					default:
						// Unknown keys go to the exception handler with a null exception;
						// base.PerformCommand is still called afterwards.
						this.HandlePerformCommandException(null, key, tool, listToolItem);
						break;
				}
				base.PerformCommand(key, tool, listToolItem, tag);
			}
			catch(Exception ex)
			{
				this.HandlePerformCommandException(ex, key, tool, listToolItem);
			}
		}
		#endregion

		/// <summary>
		/// Marks nodes whose reference was deleted as unresolved. The dictionary entry is cleared
		/// too; RefreshStatusBar recounts from the dictionary afterward.
		/// </summary>
		private void RemoveReferences(IList<Reference> references)
		{
			// With nothing loaded there are no nodes to mark.
			if(this.mainTree.Nodes.Count == 0) return;
			for(int r = 0; r < references.Count; r++)
			{
				// Only citation nodes under the root are checked. The search stops at the first
				// node bound to the removed reference.
				foreach(UltraTreeNode node in this.mainTree.Nodes[0].Nodes)
				{
					if(node.Tag == references[r])
					{
						node.Tag = null;
						// A node's text is its key, so this marks the same key unresolved in the
						// map.
						_bibTeXKeyReferenceDic[node.Text] = null;
						// The preview is cleared, since it may have been showing the removed
						// reference.
						this.previewEditor.Text = string.Empty;
						node.LeftImages.Clear();
						node.LeftImages.Add(TreeNodeIconManager.Error);
						break;
					}
				}
			}
			this.Refresh();
		}

		#region RefreshStatusBar

		/// <summary>
		/// Recounts problems and warnings from the dictionary rather than the tree. It also sets
		/// the document node icon, the info text and whether the Format button is enabled. The
		/// throwaway nodes here only serve the counting.
		/// </summary>
		private void RefreshStatusBar()
		{
			// Nothing to count without a document, keys or a tree. The Format button then keeps
			// its previous state.
			if(_doc == null || _bibTeXKeyReferenceDic.Keys.Count == 0 || this.mainTree.Nodes.Count == 0) return;

			_problemsCount = 0;
			_warningsCount = 0;
			foreach(string bibTeXKey in _bibTeXKeyReferenceDic.Keys)
			{
				UltraTreeNode referenceNode = new UltraTreeNode();
				referenceNode.Tag = _bibTeXKeyReferenceDic[bibTeXKey];
				if(referenceNode.Tag == null)
				{
					referenceNode.LeftImages.Add(TreeNodeIconManager.Error);
					_problemsCount++;
				}
				else if(BibTeXHelper.CreateBibTeXEntry(_bibTeXKeyReferenceDic[bibTeXKey], _transformer).HasMissingFields)
				{
					referenceNode.LeftImages.Add(TreeNodeIconManager.WindowsExclamation);
					_warningsCount++;
				}
				else
				{
					referenceNode.LeftImages.Add(TreeNodeIconManager.Done);
				}
			}
			// The button is enabled when at least one key resolves. Example: 5 keys with 2
			// problems enables it, while 3 keys with 3 problems does not.
			formatButton.Enabled = (_problemsCount < _bibTeXKeyReferenceDic.Keys.Count && _bibTeXKeyReferenceDic.Keys.Count > 0);
			if(_bibTeXKeyReferenceDic.Count == 0)
			{
				this.mainTree.Nodes[0].LeftImages.Clear();
				this.mainTree.Nodes[0].LeftImages.Add(TreeNodeIconManager.Error);
				this.mainStatusBar.Panels["Info"].Text = string.Format(Strings.FormatPublicationDocumentStatusBarZero, Path.GetFileNameWithoutExtension(_doc.FileName));
			}
			else if(_problemsCount > 0)
			{
				this.mainTree.Nodes[0].LeftImages.Clear();
				this.mainTree.Nodes[0].LeftImages.Add(TreeNodeIconManager.Error);
				if(_problemsCount == 1)
				{
					this.mainStatusBar.Panels["Info"].Text = string.Format(Strings.FormatPublicationDocumentStatusBarPluralSingular, Path.GetFileNameWithoutExtension(_doc.FileName), _bibTeXKeyReferenceDic.Keys.Count.ToString());
				}
				else
				{
					this.mainStatusBar.Panels["Info"].Text = string.Format(Strings.FormatPublicationDocumentStatusBarPluralPlural, Path.GetFileNameWithoutExtension(_doc.FileName), _bibTeXKeyReferenceDic.Keys.Count.ToString(), _problemsCount.ToString());
				}
			}
			else if(_warningsCount > 0)
			{
				// Reached only with no unresolved keys. The warning count fills the same format
				// slot used for problems. Example: 6 keys with 2 warnings give the plural-plural
				// text with "6" and "2".
				this.mainTree.Nodes[0].LeftImages.Clear();
				this.mainTree.Nodes[0].LeftImages.Add(TreeNodeIconManager.WindowsExclamation);
				if(_warningsCount == 1)
				{
					this.mainStatusBar.Panels["Info"].Text = string.Format(Strings.FormatPublicationDocumentStatusBarPluralSingular, Path.GetFileNameWithoutExtension(_doc.FileName), _bibTeXKeyReferenceDic.Keys.Count.ToString());
				}
				else
				{
					this.mainStatusBar.Panels["Info"].Text = string.Format(Strings.FormatPublicationDocumentStatusBarPluralPlural, Path.GetFileNameWithoutExtension(_doc.FileName), _bibTeXKeyReferenceDic.Keys.Count.ToString(), _warningsCount.ToString());
				}
			}
			else
			{
				// No problems and no warnings, so the root shows Done.
				this.mainTree.Nodes[0].LeftImages.Clear();
				this.mainTree.Nodes[0].LeftImages.Add(TreeNodeIconManager.Done);
				this.mainStatusBar.Panels["Info"].Text = string.Format(Strings.FormatPublicationDocumentStatusBarPluralZero, Path.GetFileNameWithoutExtension(_doc.FileName), _bibTeXKeyReferenceDic.Keys.Count.ToString());
			}
		}

		#endregion

		#region RefreshTransformerList

		/// <summary>
		/// Selection priority: the engine's active BibTeX transformer wins over the current
		/// _transformer because its check runs later. Otherwise the first list entry is used. An
		/// empty list leaves the editor untouched.
		/// </summary>
		private void RefreshTransformerList()
		{
			List<ComboBoxHelper> transformerList = new List<ComboBoxHelper>();
			int i = 0;
			int j = 0;
			foreach(Transformer transformer in Program.Engine.TransformerManager.BibTeXExportTransformers)
			{
				ComboBoxHelper helper = new ComboBoxHelper(transformer, transformer.DisplayName);
				transformerList.Add(helper);
				// Example: the list is A, B, C, _transformer is B and the active id is C. Then i
				// becomes 1 at B and 2 at C, so C is selected.
				if(_transformer != null && transformer.Id.Equals(_transformer.Id)) i = j;
				if(Program.Engine.Settings.DataExchange.ActiveBibTeXTransformerId.Equals(transformer.Id)) i = j;
				j++;
			}
			if(transformerList.Count > 0)
			{
				transformerEditor.ListItems = transformerList.ToArray();
				transformerEditor.SelectedIndex = i;
				// Called directly so that _transformer follows the new selection.
				transformerEditor_AutoCompleted(transformerEditor, EventArgs.Empty);
			}
		}

		#endregion

		/// <summary>
		/// Re-evaluates references whose fields changed. If a reference's BibTeX key no longer
		/// equals the node it was bound to, that node becomes unresolved and the reference is
		/// rebound to whichever node shows its new key.
		/// </summary>
		private void Reload(IList<Reference> references)
		{
			// These counts cover only nodes touched here. ProjectReferences_CollectionChanged
			// calls RefreshStatusBar afterwards to recount the whole map.
			this._warningsCount = 0;
			this._problemsCount = 0;
			for(int r = 0; r < references.Count; r++)
			{
				string bibtexKey = string.Empty;
				// Reverse lookup: the first key currently bound to this reference.
				foreach(string s in _bibTeXKeyReferenceDic.Keys)
				{
					if(_bibTeXKeyReferenceDic[s] == references[r])
					{
						bibtexKey = s;
						break;
					}
				}
				// An empty key means the reference was not bound to any citation yet, so it is
				// offered to the unmatched keys instead.
				if(bibtexKey.Length > 0)
				{
					foreach(UltraTreeNode node in this.mainTree.Nodes[0].Nodes)
					{
						if(node.Tag == references[r])
						{
							// The key is unchanged, so only the icon is refreshed, since edited
							// fields may add or remove warnings.
							if(node.Text == bibtexKey)
							{
								node.LeftImages.Clear();
								if(BibTeXHelper.CreateBibTeXEntry(_bibTeXKeyReferenceDic[bibtexKey], _transformer).HasMissingFields)
								{
									node.LeftImages.Add(TreeNodeIconManager.WindowsExclamation);
									this._warningsCount++;
								}
								else
								{
									node.LeftImages.Add(TreeNodeIconManager.Done);
								}
							}
							else
							{
								node.Override.NodeAppearance.ForeColor = System.Drawing.Color.Black;
								node.Tag = null;
								node.LeftImages.Clear();
								node.LeftImages.Add(TreeNodeIconManager.Error);
								this._problemsCount++;
								_bibTeXKeyReferenceDic[bibtexKey] = null;
								// From here on the loop looks for the node named by the
								// reference's new key. The check below binds it to that node in
								// the same pass.
								bibtexKey = references[r].BibTeXKey;
							}
						}
						// Runs for every node. Example: a reference bound to k1 changes its key to
						// k2. Node k1 becomes unresolved, bibtexKey becomes k2, and when the loop
						// reaches node k2 it is bound to the reference.
						if(node.Text == bibtexKey)
						{
							_bibTeXKeyReferenceDic[bibtexKey] = references[r];
							node.Tag = references[r];
							node.LeftImages.Clear();
							if(BibTeXHelper.CreateBibTeXEntry(_bibTeXKeyReferenceDic[bibtexKey], _transformer).HasMissingFields)
							{
								node.LeftImages.Add(TreeNodeIconManager.WindowsExclamation);
								this._warningsCount++;
							}
							else
							{
								node.LeftImages.Add(TreeNodeIconManager.Done);
							}
						}
					}
				}
				else
				{
					// A reference not yet bound to any key is matched against the unresolved keys.
					this.AddReferences(new[] { references[r] });
				}
			}
			// Refreshes the preview for the current selection, since its reference may have just
			// been rebound or unbound.
			this.mainTree_AfterSelect(null, null);
		}

		#region UpdateMruList
		/// <summary>
		/// Toolbar events are disabled while rebuilding the list. Otherwise clearing the list and
		/// resetting the selection would fire FileMruList commands. Events are re-enabled only if
		/// they were on before.
		/// </summary>
		private void UpdateMruList()
		{
			bool allEventsEnabled = false;
			ListTool mruList = (ListTool)toolbarsManager.Tools["FileMruList"];
			try
			{
				if(toolbarsManager.EventManager.AllEventsEnabled)
				{
					allEventsEnabled = true;
					toolbarsManager.EventManager.AllEventsEnabled = false;
				}
				mruList.ListToolItems.Clear();
				if(Program.Settings.General.TeXPublicationMruFiles.Count == 0)
				{
					// With no recent files, a single placeholder item is shown and the list is
					// disabled.
					mruList.ListToolItems.Add("empty", Tools.FormatPublicationForm_FileMruList_Empty.ToToolbarString());
					mruList.SharedProps.Enabled = false;
				}
				else
				{
					foreach(IMruFile mruFile in Program.Settings.General.TeXPublicationMruFiles)
					{
						// Each item's tag holds its IMruFile. The FileMruList command reads it
						// back from there.
						ListToolItem item = mruList.ListToolItems.Add(string.Empty, mruFile.ToString(), false);
						item.Tag = mruFile;
					}
					mruList.SharedProps.Enabled = true;
				}
			}
			finally
			{
				// Clears the selection so no entry looks chosen after the rebuild.
				mruList.SelectedItemIndex = -1;
				if(allEventsEnabled)
				{
					toolbarsManager.EventManager.AllEventsEnabled = true;
				}
			}
		}
		#endregion

		#region UpdateGui
		/// <summary>
		/// Copy follows the preview's text selection. Show-reference is enabled only when the
		/// selected node carries a reference; the root and unresolved nodes carry none.
		/// </summary>
		protected override void UpdateGui()
		{
			toolbarsManager.Tools["Copy"].SharedProps.Enabled = (previewEditor.SelectedText.Length > 0);
			Reference reference = null;
			// Creating a filter from cited references follows the Format button, which is enabled
			// only when at least one key resolves.
			toolbarsManager.Tools["EditCreateFilterWithCitedReferences"].SharedProps.Enabled = this.formatButton.Enabled;
			if(mainTree.SelectedNodes.Count == 0)
			{
				toolbarsManager.Tools["EditShowReference"].SharedProps.Enabled = false;
				return;
			}
			reference = (Reference)mainTree.SelectedNodes[0].Tag;
			toolbarsManager.Tools["EditShowReference"].SharedProps.Enabled = (reference != null);
		}
		#endregion

		/// <summary>
		/// Closes without exporting.
		/// </summary>
		private void cancelledButton_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Hides the progress panels and shows the info panel again. LoadTeXFile's finally does the
		/// same.
		/// </summary>
		void documentBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			BackgroundWorker worker = (BackgroundWorker)sender;
			this.mainStatusBar.BeginUpdate();
			this.mainStatusBar.Panels["DocumentName"].Visible = false;
			this.mainStatusBar.Panels["Progress"].Visible = false;
			this.mainStatusBar.Panels["CancelButton"].Visible = false;
			this.mainStatusBar.Panels["ProgressInfo"].Visible = false;
			this.mainStatusBar.Panels["Info"].Visible = true;
			this.mainStatusBar.EndUpdate();
		}

		void documentBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			BackgroundWorker worker = (BackgroundWorker)sender;
			// LoadTeXFile never sets WorkerSupportsCancellation, which defaults to false, so the
			// cancel panel stays hidden for these scans.
			this.mainStatusBar.Panels["CancelButton"].Visible = (worker.WorkerSupportsCancellation && !worker.CancellationPending);
			// Progress is capped at 100 because the status bar progress value may not exceed its
			// maximum.
			this.mainStatusBar.Panels["Progress"].ProgressBarInfo.Value = Math.Min(e.ProgressPercentage, 100);

			if(e.UserState != null)
			{
				// The scan's optional state object becomes the progress text.
				this.mainStatusBar.Panels["ProgressInfo"].Text = e.UserState.ToString();
			}
			this.mainStatusBar.Refresh();
		}

		/// <summary>
		/// Runs off the UI thread. It reads _doc and the project's references and must not touch
		/// controls.
		/// </summary>
		void documentBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			BackgroundWorker worker = (BackgroundWorker)sender;
			// This replaces the whole key map from the worker thread. LoadTeXFile reads it only
			// after IsBusy turns false, so the tree is built from the completed result.
			this._bibTeXKeyReferenceDic = BibTeXDocument.AnalyzeBibliography(worker, _doc, this.Project.References);
		}

		/// <summary>
		/// The first selection, made during start-up, only records the transformer. Later changes
		/// rescan the document, since warnings depend on the transformer, but only after OnLoad has
		/// set _isInit.
		/// </summary>
		private void transformerEditor_AutoCompleted(object sender, EventArgs e)
		{
			// The first selection has no earlier transformer to compare with, so it is only
			// recorded.
			if(_transformer == null)
			{
				_transformer = (Transformer)transformerEditor.SelectedItem;
				return;
			}
			// A null selection leaves the current transformer in place.
			if(transformerEditor.SelectedItem != null)
			{
				_transformer = (Transformer)transformerEditor.SelectedItem;
				if(_doc != null && _isInit)
				{
					LoadTeXFile(_doc.FileName);
				}
			}
		}

		/// <summary>
		/// The BibTeX file is written only after the user confirms a save path, and that path
		/// becomes the document's bibliography file name. If auto export is ticked, a file export
		/// entry is registered that always exports all references with the current transformer.
		/// </summary>
		private void formatButton_Click(object sender, EventArgs e)
		{
			try
			{
				bool showSaveDialog = false;
				using(SaveFileDialog dialog = new SaveFileDialog())
				{
					// The project folder setting is used as the start folder only when it is
					// non-empty and exists.
					if(Program.Engine.Settings.BibTeXCitationKey.TeXProjectFolder != string.Empty && Directory.Exists(Program.Engine.Settings.BibTeXCitationKey.TeXProjectFolder))
					{
						dialog.InitialDirectory = Program.Engine.Settings.BibTeXCitationKey.TeXProjectFolder;
					}
					dialog.Filter = FileDialogFilters.BibTeX;
					// Suggests the current bibliography name without its extension. The filter
					// supplies the extension.
					dialog.FileName = Path.GetFileNameWithoutExtension(_doc.BibliographyFileName);
					showSaveDialog = (dialog.ShowDialog(this) == DialogResult.OK);
					if(showSaveDialog)
					{
						// Set before writing, because Create reads the target path from the
						// document.
						_doc.BibliographyFileName = dialog.FileName;
					}
				}

				if(showSaveDialog)
				{
					this.Cursor = Cursors.WaitCursor;
					if(BibTeXDocument.Create(_doc, _transformer, this.Project.References))
					{
						// The transformer is remembered as active only after a successful export.
						Program.Engine.Settings.DataExchange.ActiveBibTeXTransformerId = ((Transformer)transformerEditor.SelectedItem).Id;
						if(this.autoExportCheckBox.Checked)
						{
							// The export entry refers to the chosen BibTeX file and the TeX
							// source, and it copies the engine's current BibTeX export settings.
							FileExportDataExchangeProperty deProperty = (FileExportDataExchangeProperty)Program.Engine.DataExchangeProperties.CreateDataExchangeProperty(DataExchangeType.File, this.Project);
							deProperty.Name = _doc.BibliographyFileName;
							deProperty.AutoExport = true;
							deProperty.FileName = _doc.BibliographyFileName;
							deProperty.TeXSourceFileName = _doc.FileName;
							deProperty.ReferenceSelection = ReferenceSelection.All;
							deProperty.Transformer = _transformer;
							deProperty.BibTeXExportSettings = this.Project.Engine.Settings.DataExchange.BibTeXExportSettings;
							Program.Engine.DataExchangeProperties.Add(deProperty);
						}
						MessageBox.Show(this, string.Format(this.autoExportCheckBox.Checked ? Strings.BibTeXAutoExportSuccess : Strings.BibTeXExportSuccess, _doc.BibliographyFileName), this.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
						this.Refresh();
						// The form closes only on success. After a failure it stays open for
						// another try.
						this.Close();
					}
					else
					{
						MessageBox.Show(this, string.Format(Strings.BibTeXAutoExportNotSuccess, _doc.BibliographyFileName), this.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
					}
				}
			}
			finally
			{
				this.Cursor = Cursors.Default;
			}
		}

		/// <summary>
		/// Temporary export settings are applied only to build the preview. The finally always
		/// resets them so they never leak into the transformer's stored settings.
		/// </summary>
		private void mainTree_AfterSelect(object sender, SelectEventArgs e)
		{
			try
			{
				if(mainTree.SelectedNodes.Count == 0) return;
				Reference reference = (Reference)mainTree.SelectedNodes[0].Tag;
				bool isFirstTemporarySetting = false;
				if(reference != null)
				{
					if(this.Project.Engine.Settings.DataExchange.BibTeXExportSettings != null)
					{
						// The engine's export settings are laid over the transformer's own
						// settings only while building this preview.
						_transformer.BibTeXExportSettings.ApplyTemorarySettings(this.Project.Engine.Settings.DataExchange.BibTeXExportSettings);
					}
					BibTeXEntry bibTeXEntry = BibTeXHelper.CreateBibTeXEntry(reference, _transformer);
					// The plain-text title info comes first. The BibTeX entry is appended after
					// three line breaks.
					Document doc = CitationManager.ComposeSimplePreviewDocument(reference, true);
					previewEditor.SetDocumentTextDirect(doc, null);
					int initialTextLength = previewEditor.Text.Length;
					previewEditor.AppendText("\r\n\r\n\r\n" + bibTeXEntry.ToString());
					foreach(BibTeXField bibTeXField in bibTeXEntry.BibTeXFields)
					{
						if(bibTeXField.Missing)
						{
							// Finds the empty field line in the BibTeX text, for example " title =
							// {}". Adding 1 skips the leading space so that only the field name is
							// highlighted.
							int index = Regex.Match(previewEditor.Text, "^ " + bibTeXField.Name + " = \\{\\}", RegexOptions.Multiline).Index;
							previewEditor.SelectionStart = index + 1;
							previewEditor.SelectionLength = bibTeXField.Name.Length;
							previewEditor.SelectionBackColor = System.Drawing.Color.Red;
							// Collapsing the selection leaves the red mark on the field name and
							// resets the colour for later typing.
							previewEditor.SelectionLength = 0;
							previewEditor.SelectionBackColor = System.Drawing.Color.Black;
							// Records that at least one field is missing, so the missing-fields
							// help is shown below.
							isFirstTemporarySetting = true;
						}
					}
				}
				else
				{
					previewEditor.Text = string.Empty;
					// Both the root node and unresolved citation nodes have null tags. Only the
					// root gets the general help.
					if(mainTree.TopNode != mainTree.SelectedNodes[0])
					{
						helpBox.ShowHelp(HelpContext.TeXPublicationFormUnresolvedCitation);
						return;
					}
					else
					{
						helpBox.ShowHelp(HelpContext.TeXPublicationForm);
						return;
					}
				}
				if(isFirstTemporarySetting) helpBox.ShowHelp(HelpContext.TeXPublicationFormMissingFields);
				else helpBox.ShowHelp(HelpContext.TeXPublicationFormReference);
			}
			catch(Exception ex)
			{
				Log.Warning(ex, string.Empty, ex.Message, null);
			}
			finally
			{
				// The finally also runs on the early returns and on exceptions, so the temporary
				// settings are always cleared.
				if(_transformer.BibTeXExportSettings.HasTemorarySettings)
				{
					_transformer.BibTeXExportSettings.ResetTemporarySettings();
				}
			}
		}

		private void mainTree_BeforeCollapse(object sender, CancelableNodeEventArgs e)
		{
			// Collapsing is always cancelled, so every citation node stays visible.
			e.Cancel = true;
		}

		/// <summary>
		/// The first right-click on a different node only selects it. The context menu opens when
		/// the click is on the already active node.
		/// </summary>
		private void mainTree_MouseUp(object sender, MouseEventArgs e)
		{
			// Clicking empty space gives a null node and is ignored.
			UltraTreeNode node = mainTree.GetNodeFromPoint(e.X, e.Y);
			if(e.Button == MouseButtons.Right && node != null)
			{
				if(node != mainTree.ActiveNode)
				{
					mainTree.ActiveNode = node;
					node.Selected = true;
				}
				else
				{
					this.toolbarsManager.ShowPopup("StandardContextMenu");
				}
			}
		}

		/// <summary>
		/// Translates project reference changes into map and tree updates, then recounts.
		/// </summary>
		void ProjectReferences_CollectionChanged(object sender, CollectionChangedEventArgs<Reference> e)
		{
			switch(e.ChangeType)
			{
				case CollectionChangeType.Add:
					// The returns here also skip the final RefreshStatusBar call.
					if(e.HasRecords == false) return;
					AddReferences(e.Records.ConvertAll(delegate (CollectionChangeRecord<Reference> record) { return record.Item; }));
					break;
				case CollectionChangeType.Remove:
					if(e.HasRecords == false) return;
					RemoveReferences(e.Records.ConvertAll(delegate (CollectionChangeRecord<Reference> record) { return record.Item; }));
					break;
				case CollectionChangeType.Refresh:
					// Refreshes caused only by a change of ModifiedBy are ignored, because that
					// field does not affect BibTeX keys or entries.
					if(e.HasRecords == false || e.FirstRecordTriggerProperty == ReferencePropertyDescriptor.ModifiedBy) return;
					this.Reload(e.Records.ConvertAll(delegate (CollectionChangeRecord<Reference> record) { return record.Item; }));
					break;
			}
			// Runs after every change type, so the counts and the Format button state follow each
			// edit to the project's references.
			this.RefreshStatusBar();
		}
		/// <summary>
		/// A short one-shot timer opens the file dialog after the form has shown, rather than
		/// blocking inside the constructor.
		/// </summary>
		private void startTimer_Tick(object sender, EventArgs e)
		{
			// Stopped before the command runs, because the file dialog's message loop would
			// otherwise let further ticks open more dialogs.
			this.startTimer.Stop();
			base.PerformCommand("FileAdd", null);
		}
	}
}
