using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using Infragistics.Win.UltraWinStatusBar;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinToolbars;
using ZenlaNia.Garvetro.Controls.Wpf;
using ZenlaNia.Garvetro.Shell.Controls.SmartRepeaters;
using ZenlaNia.Controls;
using ZenlaNia.Drawing;

namespace ZenlaNia.Garvetro.Shell.Controls.Preview
{
	// The designer half of the preview pane: a toolbar on top, a tab page for each kind of preview (keyed by the
	// PreviewType it shows) and a status bar below; the partials switch pages, tools and panels.
	partial class PreviewControl
	{
		// Plain managers: their tools are the pane's commands (PerformCommand), not the form's.
		private UltraToolbarsManager toolbarsManager;
		private UltraToolbarsManager zoomToolbar;
		private UltraToolbarsDockArea toolbarsDockAreaTop;
		private UltraToolbarsDockArea zoomToolbarDockArea;
		private UltraStatusBar statusBar;
		private ZenlaNia.Controls.TabControl mainTabControl;
		private UltraTabSharedControlsPage mainTabControlSharedControlsPage;
		private UltraTabPageControl noPreviewTabControlPage;
		private UltraTabPageControl errorTabControlPage;
		private UltraTabPageControl pdfTabControlPage;
		private UltraTabPageControl browserTabControlPage;
		private UltraTabPageControl downloadTabControlPage;
		private UltraTabPageControl fileEntryPageTabControlPage;
		private UltraTabPageControl fileNotFoundTabControlPage;
		private UltraTabPageControl fileTypeNotSupportedTabControlPage;
		private UltraTabPageControl imageViewerTabControlPage;
		private UltraTabPageControl mediaPlayerTabControlPage;
		private UltraTabPageControl windowsPreviewTabControlPage;
		private UltraTabPageControl knowledgeItemsTabControlPage;
		private UltraTabPageControl knowledgeItemHasNoFileTabControlPage;
		private UltraTabPageControl locationHasInvalidAddressTabControlPage;
		private UltraTabPageControl referenceAffiliationTabControlPage;
		private UltraTabPageControl referenceContentTabControlPage;
		private UltraTabPageControl referenceCoverTabControlPage;
		private UltraTabPageControl referenceHasNoLocationsTabControlPage;
		private UltraTabPageControl notesTabControlPage;
		private UltraTabPageControl referenceQuotationsTabControlPage;
		private UltraTabPageControl cloudAttachmentTabControlPage;
		// The host of the PDF view: a panel, as the view (a stand-in, see stubs/ZenlaNia.Garvetro.Controls.Wpf) is a Windows Forms control.
		private Control pdfWpfElementHost;
		private SplitContainer browserSplitContainer;
		private System.Windows.Forms.ProgressBar progressBar;
		private System.Windows.Forms.ProgressBar downloadProgressBar;
		private System.Windows.Forms.ProgressBar browserSaveLocalCopyAsPdfProgressBar;
		private BackgroundWorker browserSaveLocalCopyAsPdfWaitBackgroundWorker;
		private ZenlaNia.Controls.Button cancelDownloadButton;
		private ZenlaNia.Controls.Button searchButton;
		private ZenlaNia.Controls.Button fitWidthButton;
		private ZenlaNia.Controls.Button fitHeightButton;
		private ZenlaNia.Controls.Button zoomInButton;
		private ZenlaNia.Controls.Button zoomOutButton;
		private ZenlaNia.Controls.Button pdfPageUpButton;
		private ZenlaNia.Controls.Button pdfPageDownButton;
		private TextEditor pdfPageNumberEditor;
		private TextEditor downloadInfoTextEditor;
		private TextEditor errorInfoEditor;
		private TextEditor fileEntryPageInfoEditor;
		private TextEditor fileNotFoundInfoEditor;
		private TextEditor fileTypeNotSupportedInfoEditor;
		private TextEditor imageViewerInfoEditor;
		private TextEditor locationHasInvalidAddressInfoEditor;
		private TextEditor mediaPlayerInfoEditor;
		private TextEditor windowsPreviewInfoEditor;
		private TextEditor cloudAttachmentInfoEditor;
		private ZenlaNia.Controls.Label downloadStatusLabel;
		private ZenlaNia.Controls.Label noPreviewTitleLabel;
		private ZenlaNia.Controls.Label knowledgeItemHasNoFileTitleLabel;
		private ZenlaNia.Controls.Label knowledgeItemHasNoFileAddLabel;
		private ZenlaNia.Controls.Label newLocationFileUriLabel;
		private ZenlaNia.Controls.Label newLocationRemoteUriLabel;
		private ZenlaNia.Controls.Label fileEntryPageSkipEntryPageLabel;
		private ZenlaNia.Controls.Label imageViewerSkipEntryPageLabel;
		private ZenlaNia.Controls.Label mediaPlayerSkipEntryPageLabel;
		private ZenlaNia.Controls.Label windowsPreviewSkipEntryPageLabel;
		private ZenlaNia.Controls.Label windowsPreviewShowLabel;
		private ZenlaNia.Controls.Label windowsPreviewSaveLocalCopyLabel;
		private ZenlaNia.Controls.Label fileNotFoundDeleteLocationLabel;
		private ZenlaNia.Controls.Label fileNotFoundEditLocationLabel;
		private ZenlaNia.Controls.Label locationHasInvalidAddressDeleteLocationLabel;
		private ZenlaNia.Controls.Label locationHasInvalidAddressEditLocationLabel;
		private PictureBox referenceHasNoLocationsLocalFileAddPictureBox;
		private PictureBox referenceHasNoLocationsRemoteUriAddPictureBox;

		// Made when first needed (the PDF view, the browser, the viewers, the editors and the lists).
		internal PdfViewControl _pdfViewControl;
		private WebBrowserEx _browser;
		private ImageViewer _imageViewer;
		private ImageViewer _referenceCoverImageViewer;
		private TextEditor _referenceNotesEditor;
		private ZenlaNia.Controls.Label _referenceNotesLabel;
		private ActiveEntityLinkSmartRepeater _referenceAffiliationEditor;
		private TextEditor _referenceContentEditor;
		private KnowledgeItemPreviewSmartRepeater _knowledgeItemsSmartRepeater;
		private QuotationSmartRepeater _referenceQuotationsSourceSmartRepeater;
		private KnowledgeItemPreviewSmartRepeater _referenceQuotationsPreviewSmartRepeater;

		// What is shown and the state of the pane.
		private Uri _activeUri;
		private IHasLinkedResource _addressOwner;
		private KnowledgeItem __activeKnowledgeItem;
		private Location __activeLocation;
		private Reference __activeReference;
		private Reference _parentReference;
		private Func<Annotation, bool> _annotationFilter;
		private bool _eventsSuspended;
		private BackgroundTask _task;
		private NetworkCredential _proxyCredentials;
		private bool _browserLocalized;
		private bool _knowledgeItemHasNoFileLocalized;
		private bool _referenceNotesLocalized;
		private bool _isReferenceEditorOverviewKnowledgeItemPreview;
		private bool _observingReferenceAffiliation;
		private bool _observingReferenceCover;
		private bool _observingReferenceNotes;

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The pane lets go of its project's events while the project is still open.
				if (Project != null && !Project.IsDisposed) StopObservation();
				components?.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new Container();
			this.toolbarsManager = new UltraToolbarsManager(this.components);
			this.zoomToolbar = new UltraToolbarsManager(this.components);
			this.toolbarsDockAreaTop = new UltraToolbarsDockArea();
			this.zoomToolbarDockArea = new UltraToolbarsDockArea();
			this.statusBar = new UltraStatusBar();
			this.mainTabControl = new ZenlaNia.Controls.TabControl();
			this.mainTabControlSharedControlsPage = new UltraTabSharedControlsPage();
			this.pdfWpfElementHost = new Panel();
			this.browserSplitContainer = new SplitContainer();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.downloadProgressBar = new System.Windows.Forms.ProgressBar();
			this.browserSaveLocalCopyAsPdfProgressBar = new System.Windows.Forms.ProgressBar();
			this.browserSaveLocalCopyAsPdfWaitBackgroundWorker = new BackgroundWorker();
			this.SuspendLayout();

			//
			// toolbarsManager: the pane's toolbar; the partials show and enable its tools for the preview type
			//
			var tools = new ToolBase[]
			{
				new ButtonTool("Open") { SharedPropsInternal = { Caption = "Open" } },
				new StateButtonTool("Pan", "PdfTool") { SharedPropsInternal = { Caption = "Pan" } },
				new StateButtonTool("TextSelectionPlus", "PdfTool") { SharedPropsInternal = { Caption = "Select text" } },
				new StateButtonTool("TextSelectionRectangle", "PdfTool") { SharedPropsInternal = { Caption = "Select area" } },
				new ButtonTool("NewQuotationDirect") { SharedPropsInternal = { Caption = "Direct quotation" } },
				new ButtonTool("NewQuotationIndirect") { SharedPropsInternal = { Caption = "Indirect quotation" } },
				new ButtonTool("NewQuotationSummary") { SharedPropsInternal = { Caption = "Summary" } },
				new ButtonTool("NewQuotationComment") { SharedPropsInternal = { Caption = "Comment" } },
				new ButtonTool("QuoteAbstract") { SharedPropsInternal = { Caption = "Quote as abstract" } },
				new ButtonTool("NewKeyword") { SharedPropsInternal = { Caption = "Keyword" } },
				new ButtonTool("NewReferenceTask") { SharedPropsInternal = { Caption = "Task" } },
				new ButtonTool("TextMarkerYellow") { SharedPropsInternal = { Caption = "Yellow highlight" } },
				new ButtonTool("TextMarkerRed") { SharedPropsInternal = { Caption = "Red highlight" } },
				new ButtonTool("Screenshot") { SharedPropsInternal = { Caption = "Screenshot" } },
				new ButtonTool("ShowNewFullScreen") { SharedPropsInternal = { Caption = "Full screen" } },
				new ButtonTool("ShowHideSearchBar") { SharedPropsInternal = { Caption = "Search" } },
				new ButtonTool("SetFocusToSearchInputBox") { SharedPropsInternal = { Caption = "Search input", Visible = false } },
				new StateButtonTool("ScriptErrorsSuppressed") { SharedPropsInternal = { Caption = "Suppress script errors" } },
				new ButtonTool("ImportFile") { SharedPropsInternal = { Caption = "Import" } },
				new ButtonTool("ExportFile") { SharedPropsInternal = { Caption = "Export" } },
				new ButtonTool("SaveLocalPdfCopy") { SharedPropsInternal = { Caption = "Save as PDF" } },
				new PopupMenuTool("MoreMenu") { SharedPropsInternal = { Caption = "More" } },
				new PopupMenuTool("TaskMenu") { SharedPropsInternal = { Caption = "Task" } },
				new PopupMenuTool("ToolsMenu") { SharedPropsInternal = { Caption = "Tools", AppearancesSmall = { Appearance = new Infragistics.Win.Appearance() } } },
				new LabelTool("SpringLabel"),
				new LabelTool("browserSaveLocalCopyAsPdfLabel") { SharedPropsInternal = { Caption = "Saving as PDF", Visible = false } },
				new LabelTool("progressBarContainer") { SharedPropsInternal = { Visible = false } },
				new LabelTool("browserSaveLocalCopyAsPdfWaitLabel") { SharedPropsInternal = { Caption = "Please wait", Visible = false } },
				new PopupMenuTool("ReferenceQuotationsPreviewContextMenu"),
				new PopupMenuTool("KnowledgeOrganizerPreviewContextMenu"),
			};
			((PopupMenuTool)tools.First(tool => tool.Key == "ToolsMenu")).Tools.AddRange(new ToolBase[] { new ButtonTool("Open"), new ButtonTool("SaveLocalPdfCopy"), new ButtonTool("ImportFile"), new ButtonTool("ExportFile"), new StateButtonTool("ScriptErrorsSuppressed") });
			((PopupMenuTool)tools.First(tool => tool.Key == "MoreMenu")).Tools.AddRange(new ToolBase[] { new ButtonTool("NewQuotationSummary"), new ButtonTool("NewQuotationComment"), new ButtonTool("QuoteAbstract"), new ButtonTool("NewKeyword") });
			((PopupMenuTool)tools.First(tool => tool.Key == "TaskMenu")).Tools.AddRange(new ToolBase[] { new ButtonTool("NewReferenceTask") });
			this.toolbarsManager.OptionSets.Add(new OptionSet("PdfTool") { AllowAllUp = false });
			this.toolbarsManager.Tools.AddRange(tools);
			var standardToolbar = new UltraToolbar("StandardToolbar") { DockedRow = 0 };
			standardToolbar.NonInheritedTools.AddRange(new ToolBase[]
			{
				new PopupMenuTool("ToolsMenu"), new StateButtonTool("Pan", "PdfTool"), new StateButtonTool("TextSelectionPlus", "PdfTool"), new StateButtonTool("TextSelectionRectangle", "PdfTool"),
				new ButtonTool("NewQuotationDirect"), new ButtonTool("NewQuotationIndirect"), new PopupMenuTool("MoreMenu"), new PopupMenuTool("TaskMenu"),
				new ButtonTool("TextMarkerYellow"), new ButtonTool("TextMarkerRed"), new ButtonTool("Screenshot"), new LabelTool("SpringLabel"),
				new LabelTool("browserSaveLocalCopyAsPdfLabel"), new LabelTool("progressBarContainer"), new LabelTool("browserSaveLocalCopyAsPdfWaitLabel"), new ButtonTool("ShowNewFullScreen"),
			});
			this.toolbarsManager.Toolbars.Add(standardToolbar);
			this.toolbarsManager.DockWithinContainer = this;
			// Hidden until a preview type shows its tools: the first page, No preview, has none (as ShowNoPreview hides them).
			this.toolbarsManager.Visible = false;
			this.toolbarsManager.ToolClick += async (sender, e) => await PerformCommand(e.Tool.Key);
			this.toolbarsDockAreaTop.DockedPosition = DockedPosition.Top;
			this.toolbarsDockAreaTop.Name = "toolbarsDockAreaTop";
			this.toolbarsDockAreaTop.ToolbarsManager = this.toolbarsManager;

			//
			// zoomToolbar: the zoom value and the fixed zooms, above the status bar
			//
			this.zoomToolbar.Tools.AddRange(new ToolBase[]
			{
				new PopupMenuTool("ZoomValue") { SharedPropsInternal = { Caption = "100%" } },
				new ButtonTool("FitHeight") { SharedPropsInternal = { Caption = "Fit height" } },
				new ButtonTool("FitWidth") { SharedPropsInternal = { Caption = "Fit width" } },
				new ButtonTool("FiveHundred") { SharedPropsInternal = { Caption = "500%" } },
				new ButtonTool("Thousand") { SharedPropsInternal = { Caption = "1000%" } },
			});
			((PopupMenuTool)this.zoomToolbar.Tools["ZoomValue"]).Tools.AddRange(new ToolBase[] { new ButtonTool("FitHeight"), new ButtonTool("FitWidth"), new ButtonTool("FiveHundred"), new ButtonTool("Thousand") });
			var zoomValueToolbar = new UltraToolbar("Zoom") { DockedRow = 0, DockedPosition = DockedPosition.Bottom };
			zoomValueToolbar.NonInheritedTools.AddRange(new ToolBase[] { new PopupMenuTool("ZoomValue") });
			this.zoomToolbar.Toolbars.Add(zoomValueToolbar);
			this.zoomToolbar.DockWithinContainer = this;
			this.zoomToolbar.ToolClick += new ToolClickEventHandler(this.zoomToolbar_ToolClick);
			this.zoomToolbarDockArea.DockedPosition = DockedPosition.Bottom;
			this.zoomToolbarDockArea.Name = "zoomToolbarDockArea";
			this.zoomToolbarDockArea.AutoSize = false;
			this.zoomToolbarDockArea.Height = 25;
			this.zoomToolbarDockArea.ToolbarsManager = this.zoomToolbar;

			//
			// statusBar: the status text, progress, search, zoom and the PDF's pages (the tools and infos as wide as their texts)
			//
			this.statusBar.Name = "statusBar";
			// The panels wrap into further rows where the pane is narrower than they are (the main window's right pane).
			this.statusBar.LayoutStyle = ToolStripLayoutStyle.Flow;
			this.statusBar.Panels.AddRange(new UltraStatusPanel[]
			{
				new UltraStatusPanel { Key = "StatusText", SizingMode = PanelSizingMode.Spring },
				new UltraStatusPanel { Key = "Progress", Style = PanelStyle.Progress, Width = 100, Visible = false },
				new UltraStatusPanel { Key = "Search", SizingMode = PanelSizingMode.Automatic, Style = PanelStyle.Button, Text = "Search", Visible = false },
				new UltraStatusPanel { Key = "PdfPermissionInfo", SizingMode = PanelSizingMode.Automatic, Visible = false },
				new UltraStatusPanel { Key = "PdfPageUp", SizingMode = PanelSizingMode.Automatic, Style = PanelStyle.Button, Text = "<", Visible = false },
				new UltraStatusPanel { Key = "PdfPageNumber", Style = PanelStyle.ControlContainer, Width = 40, Visible = false },
				new UltraStatusPanel { Key = "PdfLogicalPageNumber", SizingMode = PanelSizingMode.Automatic, Visible = false },
				new UltraStatusPanel { Key = "PdfPageInfo", SizingMode = PanelSizingMode.Automatic, Visible = false },
				new UltraStatusPanel { Key = "PdfPageDown", SizingMode = PanelSizingMode.Automatic, Style = PanelStyle.Button, Text = ">", Visible = false },
				new UltraStatusPanel { Key = "ZoomOut", SizingMode = PanelSizingMode.Automatic, Style = PanelStyle.Button, Text = "-", Visible = false },
				new UltraStatusPanel { Key = "ZoomValue", Style = PanelStyle.ControlContainer, Width = 70, Visible = false },
				new UltraStatusPanel { Key = "ZoomIn", SizingMode = PanelSizingMode.Automatic, Style = PanelStyle.Button, Text = "+", Visible = false },
				new UltraStatusPanel { Key = "FitWidth", SizingMode = PanelSizingMode.Automatic, Style = PanelStyle.Button, Text = "Fit width", Visible = false },
				new UltraStatusPanel { Key = "FitHeight", SizingMode = PanelSizingMode.Automatic, Style = PanelStyle.Button, Text = "Fit height", Visible = false },
			});
			// The button panels click the pane's buttons (which the partials colour and enable).
			this.statusBar.ButtonClick += (sender, e) =>
			{
				switch (e.Panel.Key)
				{
					case "Search": this.searchButton.PerformClick(); break;
					case "PdfPageUp": this.pdfPageUpButton.PerformClick(); break;
					case "PdfPageDown": this.pdfPageDownButton.PerformClick(); break;
					case "ZoomIn": this.zoomInButton.PerformClick(); break;
					case "ZoomOut": this.zoomOutButton.PerformClick(); break;
					case "FitWidth": this.fitWidthButton.PerformClick(); break;
					case "FitHeight": this.fitHeightButton.PerformClick(); break;
				}
			};
			this.searchButton = NewButton("searchButton", "Search", this.searchButton_Click);
			this.fitWidthButton = NewButton("fitWidthButton", "Fit width", this.fitWidthButton_Click);
			this.fitHeightButton = NewButton("fitHeightButton", "Fit height", this.fitHeightButton_Click);
			this.zoomInButton = NewButton("zoomInButton", "+", this.zoomInButton_Click);
			this.zoomOutButton = NewButton("zoomOutButton", "-", this.zoomOutButton_Click);
			this.pdfPageUpButton = NewButton("pdfPageUpButton", "<", this.pdfPageUpButton_Click);
			this.pdfPageDownButton = NewButton("pdfPageDownButton", ">", this.pdfPageDownButton_Click);
			this.pdfPageNumberEditor = NewInfoEditor("pdfPageNumberEditor", string.Empty);
			this.pdfPageNumberEditor.Multiline = false;
			this.pdfPageNumberEditor.Height = 20;
			this.pdfPageNumberEditor.ReadOnly = false;
			this.pdfPageNumberEditor.KeyDown += new KeyEventHandler(this.pdfPageNumberEditor_KeyDown);
			this.pdfPageNumberEditor.KeyPress += new KeyPressEventHandler(this.pdfPageNumberEditor_KeyPress);
			this.pdfPageNumberEditor.KeyUp += new KeyEventHandler(this.pdfPageNumberEditor_KeyUp);
			this.pdfPageNumberEditor.Leave += new EventHandler(this.pdfPageNumberEditor_Leave);
			// The page number and the zoom value show in their status panels (and hide with them).
			this.statusBar.Panels["PdfPageNumber"].Control = this.pdfPageNumberEditor;
			this.statusBar.Panels["ZoomValue"].Control = this.zoomToolbarDockArea;

			//
			// the pages' controls
			//
			this.noPreviewTitleLabel = NewLabel("noPreviewTitleLabel", "No preview available.", false);
			this.errorInfoEditor = NewInfoEditor("errorInfoEditor", "The preview could not be shown.");
			this.fileEntryPageInfoEditor = NewInfoEditor("fileEntryPageInfoEditor", string.Empty);
			this.fileEntryPageSkipEntryPageLabel = NewLabel("fileEntryPageSkipEntryPageLabel", "Always show this kind of file at once", true);
			this.fileNotFoundInfoEditor = NewInfoEditor("fileNotFoundInfoEditor", "The file was not found.");
			this.fileNotFoundDeleteLocationLabel = NewLabel("fileNotFoundDeleteLocationLabel", "Delete location", true);
			this.fileNotFoundEditLocationLabel = NewLabel("fileNotFoundEditLocationLabel", "Edit location", true);
			this.fileTypeNotSupportedInfoEditor = NewInfoEditor("fileTypeNotSupportedInfoEditor", "This file type cannot be previewed.");
			this.imageViewerInfoEditor = NewInfoEditor("imageViewerInfoEditor", string.Empty);
			this.imageViewerSkipEntryPageLabel = NewLabel("imageViewerSkipEntryPageLabel", "Always show images at once", true);
			this.mediaPlayerInfoEditor = NewInfoEditor("mediaPlayerInfoEditor", string.Empty);
			this.mediaPlayerSkipEntryPageLabel = NewLabel("mediaPlayerSkipEntryPageLabel", "Always play media at once", true);
			this.windowsPreviewInfoEditor = NewInfoEditor("windowsPreviewInfoEditor", string.Empty);
			this.windowsPreviewShowLabel = NewLabel("windowsPreviewShowLabel", "Show preview", true);
			this.windowsPreviewSkipEntryPageLabel = NewLabel("windowsPreviewSkipEntryPageLabel", "Always show this kind of file at once", true);
			this.windowsPreviewSaveLocalCopyLabel = NewLabel("windowsPreviewSaveLocalCopyLabel", "Save a local copy", true);
			this.locationHasInvalidAddressInfoEditor = NewInfoEditor("locationHasInvalidAddressInfoEditor", "The address of this location is not valid.");
			this.locationHasInvalidAddressDeleteLocationLabel = NewLabel("locationHasInvalidAddressDeleteLocationLabel", "Delete location", true);
			this.locationHasInvalidAddressEditLocationLabel = NewLabel("locationHasInvalidAddressEditLocationLabel", "Edit location", true);
			this.knowledgeItemHasNoFileTitleLabel = NewLabel("knowledgeItemHasNoFileTitleLabel", "This knowledge item has no file.", false);
			this.knowledgeItemHasNoFileAddLabel = NewLabel("knowledgeItemHasNoFileAddLabel", "Attach a file", true);
			this.newLocationFileUriLabel = NewLabel("newLocationFileUriLabel", "Add a local file", true);
			this.newLocationRemoteUriLabel = NewLabel("newLocationRemoteUriLabel", "Add an internet address", true);
			this.referenceHasNoLocationsLocalFileAddPictureBox = new PictureBox { Name = "referenceHasNoLocationsLocalFileAddPictureBox", Size = new Size(16, 16), Location = new Point(10, 40) };
			this.referenceHasNoLocationsRemoteUriAddPictureBox = new PictureBox { Name = "referenceHasNoLocationsRemoteUriAddPictureBox", Size = new Size(16, 16), Location = new Point(10, 70) };
			this.newLocationFileUriLabel.Location = new Point(30, 40);
			this.newLocationRemoteUriLabel.Location = new Point(30, 70);
			this.downloadInfoTextEditor = NewInfoEditor("downloadInfoTextEditor", string.Empty);
			this.downloadStatusLabel = NewLabel("downloadStatusLabel", string.Empty, false);
			this.downloadProgressBar.Name = "downloadProgressBar";
			this.downloadProgressBar.Size = new Size(200, 16);
			this.downloadProgressBar.Location = new Point(20, 100);
			this.cancelDownloadButton = NewButton("cancelDownloadButton", string.Empty, this.cancelDownloadButton_Click);
			this.cancelDownloadButton.Size = new Size(24, 24);
			this.cancelDownloadButton.Location = new Point(230, 96);
			this.cloudAttachmentInfoEditor = NewInfoEditor("cloudAttachmentInfoEditor", string.Empty);
			this.fileNotFoundDeleteLocationLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.deleteLocationLabel_LinkClicked);
			this.locationHasInvalidAddressDeleteLocationLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.deleteLocationLabel_LinkClicked);
			this.fileNotFoundEditLocationLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.editLocationLabel_LinkClicked);
			this.locationHasInvalidAddressEditLocationLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.editLocationLabel_LinkClicked);
			this.knowledgeItemHasNoFileAddLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.knowledgeItemHasNoFileAddLabel_LinkClicked);
			this.windowsPreviewShowLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.windowsPreviewShowLabel_LinkClicked);
			this.windowsPreviewSkipEntryPageLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.windowsPreviewSkipEntryPageLabel_LinkClicked);
			this.windowsPreviewSaveLocalCopyLabel.Click += new EventHandler(this.windowsPreviewSaveLocalCopyLabel_Click);
			this.newLocationFileUriLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.newLocationFileUriLabel_LinkClicked);
			this.referenceHasNoLocationsLocalFileAddPictureBox.Click += new EventHandler(this.newLocationFileUriLabel_LinkClicked);
			this.newLocationRemoteUriLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.newLocationRemoteUriLabel_LinkClicked);
			this.referenceHasNoLocationsRemoteUriAddPictureBox.Click += new EventHandler(this.newLocationRemoteUriLabel_LinkClicked);
			this.fileEntryPageSkipEntryPageLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.fileEntryPageSkipEntryPageLabel_LinkClicked);
			this.browserSaveLocalCopyAsPdfProgressBar.Name = "browserSaveLocalCopyAsPdfProgressBar";
			this.browserSaveLocalCopyAsPdfProgressBar.Size = new Size(100, 16);
			this.browserSaveLocalCopyAsPdfWaitBackgroundWorker.WorkerReportsProgress = true;
			this.browserSaveLocalCopyAsPdfWaitBackgroundWorker.DoWork += new DoWorkEventHandler(this.browserSaveLocalCopyAsPdfWaitBackgroundWorker_DoWork);
			this.browserSaveLocalCopyAsPdfWaitBackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.browserSaveLocalCopyAsPdfWaitBackgroundWorker_RunWorkerCompleted);
			this.progressBar.Name = "progressBar";
			this.pdfWpfElementHost.Dock = DockStyle.Fill;
			this.pdfWpfElementHost.Name = "pdfWpfElementHost";
			this.browserSplitContainer.Dock = DockStyle.Fill;
			this.browserSplitContainer.Name = "browserSplitContainer";
			this.browserSplitContainer.Panel1Collapsed = true;

			//
			// mainTabControl: one page a kind of preview, keyed by its PreviewType; no tab headers
			//
			this.noPreviewTabControlPage = NewPage(this.noPreviewTitleLabel);
			this.errorTabControlPage = NewPage(this.errorInfoEditor);
			this.pdfTabControlPage = NewPage(this.pdfWpfElementHost);
			this.browserTabControlPage = NewPage(this.browserSplitContainer);
			this.downloadTabControlPage = NewPage(this.downloadInfoTextEditor, this.downloadStatusLabel, this.downloadProgressBar, this.cancelDownloadButton);
			this.fileEntryPageTabControlPage = NewPage(this.fileEntryPageInfoEditor, this.fileEntryPageSkipEntryPageLabel);
			this.fileNotFoundTabControlPage = NewPage(this.fileNotFoundInfoEditor, this.fileNotFoundDeleteLocationLabel, this.fileNotFoundEditLocationLabel);
			this.fileTypeNotSupportedTabControlPage = NewPage(this.fileTypeNotSupportedInfoEditor);
			this.imageViewerTabControlPage = NewPage(this.imageViewerInfoEditor, this.imageViewerSkipEntryPageLabel);
			this.imageViewerTabControlPage.AutoScroll = false; // as the cover's page: the image viewer filling it fits the visible page, not the entry page's editor
			this.mediaPlayerTabControlPage = NewPage(this.mediaPlayerInfoEditor, this.mediaPlayerSkipEntryPageLabel);
			this.windowsPreviewTabControlPage = NewPage(this.windowsPreviewInfoEditor, this.windowsPreviewShowLabel, this.windowsPreviewSkipEntryPageLabel, this.windowsPreviewSaveLocalCopyLabel);
			this.knowledgeItemsTabControlPage = NewPage();
			this.knowledgeItemHasNoFileTabControlPage = NewPage(this.knowledgeItemHasNoFileTitleLabel, this.knowledgeItemHasNoFileAddLabel);
			this.locationHasInvalidAddressTabControlPage = NewPage(this.locationHasInvalidAddressInfoEditor, this.locationHasInvalidAddressDeleteLocationLabel, this.locationHasInvalidAddressEditLocationLabel);
			this.referenceAffiliationTabControlPage = NewPage();
			this.referenceContentTabControlPage = NewPage();
			this.referenceCoverTabControlPage = NewPage();
			this.referenceHasNoLocationsTabControlPage = NewPage(this.referenceHasNoLocationsLocalFileAddPictureBox, this.newLocationFileUriLabel, this.referenceHasNoLocationsRemoteUriAddPictureBox, this.newLocationRemoteUriLabel);
			this.notesTabControlPage = NewPage();
			this.referenceQuotationsTabControlPage = NewPage();
			this.cloudAttachmentTabControlPage = NewPage(this.cloudAttachmentInfoEditor);
			((ISupportInitialize)this.mainTabControl).BeginInit();
			this.mainTabControl.Dock = DockStyle.Fill;
			this.mainTabControl.Name = "mainTabControl";
			this.mainTabControl.Style = UltraTabControlStyle.Wizard;
			this.mainTabControl.SharedControlsPage = this.mainTabControlSharedControlsPage;
			this.mainTabControl.Tabs.AddRange(new UltraTab[]
			{
				NewTab(PreviewType.NoPreview, this.noPreviewTabControlPage),
				NewTab(PreviewType.Error, this.errorTabControlPage),
				NewTab(PreviewType.Pdf, this.pdfTabControlPage),
				NewTab(PreviewType.Browser, this.browserTabControlPage),
				NewTab(PreviewType.Download, this.downloadTabControlPage),
				NewTab(PreviewType.FileEntryPage, this.fileEntryPageTabControlPage),
				NewTab(PreviewType.FileNotFound, this.fileNotFoundTabControlPage),
				NewTab(PreviewType.FileTypeNotSupported, this.fileTypeNotSupportedTabControlPage),
				NewTab(PreviewType.ImageViewer, this.imageViewerTabControlPage),
				NewTab(PreviewType.MediaPlayer, this.mediaPlayerTabControlPage),
				NewTab(PreviewType.WindowsPreview, this.windowsPreviewTabControlPage),
				NewTab(PreviewType.KnowledgeItems, this.knowledgeItemsTabControlPage),
				NewTab(PreviewType.KnowledgeItemHasNoFile, this.knowledgeItemHasNoFileTabControlPage),
				NewTab(PreviewType.LocationHasInvalidAddress, this.locationHasInvalidAddressTabControlPage),
				NewTab(PreviewType.ReferenceAffiliation, this.referenceAffiliationTabControlPage),
				NewTab(PreviewType.ReferenceContent, this.referenceContentTabControlPage),
				NewTab(PreviewType.ReferenceCover, this.referenceCoverTabControlPage),
				NewTab(PreviewType.ReferenceHasNoLocations, this.referenceHasNoLocationsTabControlPage),
				NewTab(PreviewType.ReferenceNotes, this.notesTabControlPage),
				NewTab(PreviewType.ReferenceQuotations, this.referenceQuotationsTabControlPage),
				NewTab(PreviewType.CloudAttachmentDownload, this.downloadTabControlPage),
				NewTab(PreviewType.CloudAttachmentUpload, this.cloudAttachmentTabControlPage),
				NewTab(PreviewType.CloudAttachmentProcessed, this.cloudAttachmentTabControlPage),
				NewTab(PreviewType.CloudAttachmentError, this.cloudAttachmentTabControlPage),
			});
			((ISupportInitialize)this.mainTabControl).EndInit();
			this.mainTabControl.Resize += new EventHandler(this.mainTabControl_Resize);

			//
			// PreviewControl
			//
			this.Controls.Add(this.mainTabControl);
			this.Controls.Add(this.statusBar);
			this.Controls.Add(this.toolbarsDockAreaTop);
			this.Name = "PreviewControl";
			this.Size = new Size(400, 500);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		static UltraTab NewTab(PreviewType previewType, UltraTabPageControl page) => new UltraTab { Key = previewType.ToString(), Text = previewType.ToString(), TabPage = page };

		static UltraTabPageControl NewPage(params Control[] controls)
		{
			var page = new UltraTabPageControl { Dock = DockStyle.Fill, AutoScroll = true };
			var top = 10;
			foreach (var control in controls)
			{
				if (control.Dock == DockStyle.None && control.Location == Point.Empty)
				{
					control.Location = new Point(20, top);
					top = control.Bottom + 10;
				}
				page.Controls.Add(control);
			}
			return page;
		}

		static TextEditor NewInfoEditor(string name, string text) => new TextEditor { Name = name, Text = text, Multiline = true, ReadOnly = true, Size = new Size(300, 60) };

		static ZenlaNia.Controls.Label NewLabel(string name, string text, bool isLink)
		{
			var label = new ZenlaNia.Controls.Label { Name = name, Text = text, AutoSize = true };
			if (!isLink) label.LinkArea = new LinkArea(0, 0);
			return label;
		}

		static ZenlaNia.Controls.Button NewButton(string name, string text, EventHandler click)
		{
			var button = new ZenlaNia.Controls.Button { Name = name, Text = text, AutoSize = true };
			button.Click += click;
			return button;
		}
	}
}
