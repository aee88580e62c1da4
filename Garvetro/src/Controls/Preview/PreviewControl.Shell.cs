using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Infragistics.Win.UltraWinToolbars;
using ZenlaNia.ApplicationInsights;
using ZenlaNia.Garvetro.Controls.Wpf;
using ZenlaNia.Garvetro.Shell.Controls.FileDialogs;
using ZenlaNia.Garvetro.Shell.Controls.SmartRepeaters;
using ZenlaNia.Collections;
using ZenlaNia.Controls;

namespace ZenlaNia.Garvetro.Shell.Controls.Preview
{
	// The pane's own missing half: which preview an address gets, the pages that show it, the toolbar switch
	// and the commands of the pane's tools.
	partial class PreviewControl
	{
		static readonly string[] PdfExtensions = { ".pdf" };
		static readonly string[] EpubExtensions = { ".epub" };
		static readonly string[] ImageExtensions = { ".bmp", ".gif", ".jpg", ".jpeg", ".png", ".tif", ".tiff", ".ico", ".emf", ".wmf" };
		static readonly string[] MediaExtensions = { ".mp3", ".mp4", ".wav", ".wma", ".wmv", ".avi", ".mov", ".mpg", ".mpeg", ".m4a", ".ogg" };
		static readonly string[] BrowserExtensions = { ".htm", ".html", ".xhtml", ".mht", ".mhtml", ".xml", ".txt", ".svg" };

		#region PdfViewControl

		/// <summary>The pane's PDF view, made and hosted in <see cref="pdfWpfElementHost"/> on first use.</summary>
		private PdfViewControl PdfViewControl
		{
			get
			{
				if (_pdfViewControl == null)
				{
					_pdfViewControl = new PdfViewControl(Project);
					_pdfViewControl.AnnotationFilter = _annotationFilter;
					_pdfViewControl.Dock = DockStyle.Fill;
					pdfWpfElementHost.Controls.Add(_pdfViewControl);
				}
				ObservePdfViewControl();
				return _pdfViewControl;
			}
		}

		bool _observingPdfViewControl;

		void ObservePdfViewControl()
		{
			if (_observingPdfViewControl || _pdfViewControl == null) return;
			_observingPdfViewControl = true;
			_pdfViewControl.AnnotationCreating += PdfWpfViewer_AnnotationCreating;
			_pdfViewControl.AnnotationDeleting += PdfWpfViewer_AnnotationDeleting;
			_pdfViewControl.AnnotationDisplaying += PdfWpfViewer_AnnotationDisplaying;
			_pdfViewControl.AnnotationEdited += PdfWpfViewer_AnnotationEdited;
			_pdfViewControl.AnnotationHighlighted += PdfWpfViewer_AnnotationHighlighted;
			_pdfViewControl.DocumentChanged += PdfWpfViewer_DocumentChanged;
			_pdfViewControl.DocumentClosing += PdfWpfViewer_DocumentClosing;
			_pdfViewControl.ExceptionThrow += PdfWpfViewer_ExceptionThrow;
			_pdfViewControl.Focusing += PdfWpfViewer_Focusing;
			_pdfViewControl.IsBitmapScalingActiveChanged += PdfWpfViewer_IsBitmapScalingActiveChanged;
			_pdfViewControl.IsSidebarVisibleChanged += PdfWpfViewer_IsSidebarVisibleChanged;
			_pdfViewControl.PageNumberChanged += PdfWpfViewer_PageNumberChanged;
			_pdfViewControl.PasswordValidatedSuccessfully += PdfWpfViewer_PasswordValidatedSuccessfully;
			_pdfViewControl.SearchExecuted += PdfWpfViewer_SearchExecuted;
			_pdfViewControl.SelectionChanged += PdfWpfViewer_SelectionChanged;
			_pdfViewControl.ViewerSizeChanged += PdfWpfViewer_ViewerSizeChanged;
		}

		#endregion

		#region EvaluatePreviewType

		/// <summary>
		/// The preview an address gets: by its file extension (PDF, e-book, image, media, a page the browser shows), a web
		/// or browser-internal address without one is browsed, another local file goes to the Windows preview; an address
		/// of another scheme (mailto:, javascript:, ...) or none is Unknown.
		/// </summary>
		internal static PreviewType EvaluatePreviewType(Uri uri)
		{
			if (uri == null || !uri.IsAbsoluteUri) return PreviewType.Unknown;

			var scheme = uri.Scheme.ToLowerInvariant();
			var isWeb = scheme == Uri.UriSchemeHttp || scheme == Uri.UriSchemeHttps || scheme == Uri.UriSchemeFtp;
			if (scheme == "about" || scheme == "res") return PreviewType.Browser;
			if (!isWeb && !uri.IsFile) return PreviewType.Unknown;

			var extension = Path.GetExtension(uri.IsFile ? uri.LocalPath : uri.AbsolutePath).ToLowerInvariant();
			if (PdfExtensions.Contains(extension)) return PreviewType.Pdf;
			if (EpubExtensions.Contains(extension)) return PreviewType.Epub;
			if (ImageExtensions.Contains(extension)) return PreviewType.ImageViewer;
			if (MediaExtensions.Contains(extension)) return PreviewType.MediaPlayer;
			if (BrowserExtensions.Contains(extension)) return PreviewType.Browser;
			return isWeb ? PreviewType.Browser : PreviewType.WindowsPreview;
		}

		#endregion

		#region ShowFile

		/// <summary>Shows the active address (a local file or a file cached from the web) by its preview type and the behaviour asked for.</summary>
		private void ShowFile(PreviewBehaviour previewBehaviour)
		{
			if (_activeUri == null)
			{
				ShowNoPreview();
				return;
			}

			var path = _activeUri.IsFile ? _activeUri.GetLocalPathSafe() : null;
			if (path != null && !File.Exists(path))
			{
				ShowFileNotFound();
				return;
			}

			if (previewBehaviour == PreviewBehaviour.Extern)
			{
				OpenExtern();
				ShowFileEntryPage();
				return;
			}

			try
			{
				switch (EvaluatePreviewType(_activeUri))
				{
					case PreviewType.Pdf:
						ShowPdfWpf();
						break;

					case PreviewType.Browser:
					case PreviewType.Epub:
						Browse(previewBehaviour == PreviewBehaviour.SkipEntryPage || previewBehaviour == PreviewBehaviour.DisableDownload);
						break;

					case PreviewType.ImageViewer:
						if (_imageViewer == null)
						{
							_imageViewer = new ImageViewer { Dock = DockStyle.Fill };
							_imageViewer.AfterZoomChange += imageViewer_AfterZoomChange; // as the cover's viewer: the zoom value shows the image's zoom
							imageViewerTabControlPage.Controls.Add(_imageViewer);
							_imageViewer.BringToFront();
						}
						// A file that is no image it can read gets the page that says the type can't be shown.
						if (_imageViewer.DisplayFromFile(path ?? _activeUri.ToString()) != GdPicture.GdPictureStatus.OK) goto default;
						ActivePreviewType = PreviewType.ImageViewer;
						break;

					case PreviewType.MediaPlayer:
						mediaPlayerInfoEditor.Text = UriUtility.ToString(_activeUri, UriFormatStyle.OriginalStringIfRelative);
						ActivePreviewType = PreviewType.MediaPlayerEntryPage;
						break;

					case PreviewType.WindowsPreview:
						if (previewBehaviour == PreviewBehaviour.SkipEntryPage) ShowWindowsPreview();
						else
						{
							windowsPreviewInfoEditor.Text = UriUtility.ToString(_activeUri, UriFormatStyle.OriginalStringIfRelative);
							ActivePreviewType = PreviewType.WindowsPreviewEntryPage;
						}
						break;

					default:
						fileTypeNotSupportedInfoEditor.Text = UriUtility.ToString(_activeUri, UriFormatStyle.OriginalStringIfRelative);
						ActivePreviewType = PreviewType.FileTypeNotSupported;
						break;
				}
			}
			catch (Exception exception)
			{
				Telemetry.TrackException(exception, SeverityLevel.Error, ExceptionFlow.PreviewControl);
				ShowError(exception);
			}
		}

		void imageViewer_AfterZoomChange()
		{
			zoomToolbar.Tools["ZoomValue"].SharedProps.Caption = Convert.ToInt32(_imageViewer.Zoom * 100) + "%";
			_currentZoom = Convert.ToInt32(_imageViewer.Zoom * 100);
		}

		/// <summary>Shows the file with the Windows preview: here the program that the file's type opens with.</summary>
		private void ShowWindowsPreview()
		{
			OpenExtern();
			windowsPreviewInfoEditor.Text = UriUtility.ToString(_activeUri, UriFormatStyle.OriginalStringIfRelative);
			ActivePreviewType = PreviewType.WindowsPreview;
		}

		void OpenExtern()
		{
			if (_activeUri == null) return;
			try
			{
				Process.Start(_activeUri.IsFile ? _activeUri.GetLocalPathSafe() : _activeUri.AbsoluteUri);
			}
			catch (Exception exception)
			{
				Telemetry.TrackException(exception, SeverityLevel.Warning, ExceptionFlow.PreviewControl);
				MessageBox.Show(TopLevelControl, string.Format("{0}\r\n\r\n{1}", UriUtility.ToString(_activeUri, UriFormatStyle.OriginalStringIfRelative), exception.Message), ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		/// <summary>Saves a copy of the active web address's file as a local file of the active location's reference.</summary>
		private void SaveLocalCopy()
		{
			if (_activeLocation == null || _activeUri == null) return;
			var path = FileNameUtility.ProposeLocalFilePath(_activeReference ?? _activeLocation.Reference, Path.GetExtension(_activeUri.IsFile ? _activeUri.LocalPath : _activeUri.AbsolutePath), true);
			using (var client = new System.Net.WebClient())
			{
				if (_proxyCredentials != null) client.Credentials = _proxyCredentials;
				client.DownloadFile(_activeUri, path);
			}
			_activeLocation.Reference.Locations.Add(LocationType.ElectronicAddress, path, "");
		}

		#endregion

		#region Pages

		internal void ShowNoPreview()
		{
			StopObservation();
			ActivePreviewType = PreviewType.NoPreview;
			Wrap(noPreviewTitleLabel);
		}

		private void ShowError(Exception exception)
		{
			errorInfoEditor.Text = exception?.Message ?? string.Empty;
			ActivePreviewType = PreviewType.Error;
		}

		private void ShowFileEntryPage()
		{
			fileEntryPageInfoEditor.Text = UriUtility.ToString(_activeUri, UriFormatStyle.OriginalStringIfRelative);
			ActivePreviewType = PreviewType.FileEntryPage;
		}

		private void ShowFileNotFound()
		{
			fileNotFoundInfoEditor.Text = "The file was not found: " + UriUtility.ToString(_activeUri, UriFormatStyle.OriginalStringIfRelative);
			ActivePreviewType = PreviewType.FileNotFound;
		}

		private void ShowLocationHasInvalidAddress()
		{
			ActivePreviewType = PreviewType.LocationHasInvalidAddress;
		}

		private void ShowReferenceHasNoLocations()
		{
			ActivePreviewType = PreviewType.ReferenceHasNoLocations;
		}

		/// <summary>"Add a local file": the file chosen in the project's file dialog becomes a location of the reference (linked, or copied or
		/// moved into the attachments folder, with the notes of its More options), which the pane shows (again once it is attached).</summary>
		private async void newLocationFileUriLabel_LinkClicked(object sender, EventArgs e)
		{
			if (_activeReference == null || !(TopLevelControl is ProjectShellForm form)) return;
			Location location;
			Task attaching = null;
			using (var dialog = new LocalFileDialog(form))
			{
				if (dialog.ShowDialog(form) != DialogResult.OK || !File.Exists(dialog.FileName)) return;
				location = _activeReference.Locations.Add(LocationType.ElectronicAddress, dialog.FileName, string.Empty);
				location.Notes = dialog.Notes ?? string.Empty;
				if (dialog.AttachmentAction != AttachmentAction.Link)
					attaching = location.Address.AttachLinkedFileAsync(dialog.AttachmentAction == AttachmentAction.Move, dialog.Rename ? AttachmentNaming.Rename : AttachmentNaming.OriginalFileName);
			}
			ShowLocationPreview(location);
			if (attaching == null) return;
			await attaching;
			if (!IsDisposed && _activeLocation == location) ShowLocationPreview(location);
		}

		/// <summary>"Add an internet address": the web address entered becomes a location of the reference, which the pane shows.</summary>
		private void newLocationRemoteUriLabel_LinkClicked(object sender, EventArgs e)
		{
			if (_activeReference == null) return;
			using (var form = new Form { Text = newLocationRemoteUriLabel.Text, FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterParent, MinimizeBox = false, MaximizeBox = false, ShowInTaskbar = false, ClientSize = new Size(420, 72) })
			{
				var addressTextBox = new TextBox { Name = "addressTextBox", Left = 8, Top = 8, Width = 404, Text = "https://" };
				var okButton = new System.Windows.Forms.Button { Text = "OK", DialogResult = DialogResult.OK, Left = 256, Top = 40 };
				var cancelButton = new System.Windows.Forms.Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Left = 337, Top = 40 };
				form.Controls.AddRange(new Control[] { addressTextBox, okButton, cancelButton });
				(form.AcceptButton, form.CancelButton) = (okButton, cancelButton);
				if (form.ShowDialog(TopLevelControl) != DialogResult.OK) return;
				// An address without its scheme ("www.example.org/article") is completed as elsewhere in the program; what is no web address is reported.
				var uri = UriUtility.CreateUri(addressTextBox.Text);
				if (uri == null || uri.IsFile)
				{
					MessageBox.Show(TopLevelControl, string.Format("{0}\r\n\r\n{1}", addressTextBox.Text.Trim(), ZenlaNia.Resources.Strings.ElectronicAddressInfo_NotAnUri_LocationLabel), ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}
				ShowLocationPreview(_activeReference.Locations.Add(LocationType.ElectronicAddress, uri.AbsoluteUri, string.Empty));
			}
		}

		/// <summary>"Always show this kind of file at once": the location keeps opening in the pane (the file or web page itself, no entry page), as now.</summary>
		private void fileEntryPageSkipEntryPageLabel_LinkClicked(object sender, EventArgs e)
		{
			if (_activeLocation == null) return;
			_activeLocation.PreviewBehaviour = PreviewBehaviour.InApp;
			ShowLocationPreview(_activeLocation);
		}

		private void ShowAttachmentAttaching(LinkedResource address)
		{
			FormatStringBold(cloudAttachmentInfoEditor, "The file is being attached: {0}", address?.ToString());
			ActivePreviewType = PreviewType.CloudAttachmentProcessed;
		}

		private void ShowCloudAttachmentDownload(LinkedResource address)
		{
			FormatStringBold(downloadInfoTextEditor, "The file is being downloaded: {0}", address?.ToString());
			downloadProgressBar.Value = 0;
			ActivePreviewType = PreviewType.CloudAttachmentDownload;
			ObserveDownloadTask(true);
		}

		private void ShowCloudAttachmentUpload(LinkedResource address)
		{
			FormatStringBold(cloudAttachmentInfoEditor, "The file has not been uploaded yet: {0}", address?.ToString());
			ActivePreviewType = PreviewType.CloudAttachmentUpload;
		}

		private void ShowCloudAttachmentProcessed()
		{
			cloudAttachmentInfoEditor.Text = "The file is being processed and will be available shortly.";
			ActivePreviewType = PreviewType.CloudAttachmentProcessed;
		}

		private void ShowCloudAttachmentOffline()
		{
			cloudAttachmentInfoEditor.Text = "You are offline. The file can be shown once it has been downloaded.";
			ActivePreviewType = PreviewType.CloudAttachmentError;
		}

		private void ShowCloudAttachmentError()
		{
			cloudAttachmentInfoEditor.Text = "The file could not be loaded.";
			ActivePreviewType = PreviewType.CloudAttachmentError;
		}

		/// <summary>Writes the text into the editor with the argument (an address, a name) in bold.</summary>
		private void FormatStringBold(TextEditor textEditor, string format, params string[] args)
		{
			textEditor.Text = string.Format(format, args.Cast<object>().ToArray());
			foreach (var arg in args.Where(arg => !string.IsNullOrEmpty(arg)))
			{
				var index = textEditor.Text.IndexOf(arg, StringComparison.Ordinal);
				if (index < 0) continue;
				textEditor.Select(index, arg.Length);
				textEditor.SelectionFont = new Font(textEditor.Font, System.Drawing.FontStyle.Bold);
			}
			textEditor.Select(0, 0);
		}

		private void ShowReferenceContent()
		{
			if (_referenceContentEditor == null)
			{
				_referenceContentEditor = new TextEditor { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = RichTextBoxScrollBars.Vertical };
				referenceContentTabControlPage.Controls.Add(_referenceContentEditor);
			}
			_referenceContentEditor.Text = _activeReference?.TableOfContents.Text ?? string.Empty;
			ActivePreviewType = PreviewType.ReferenceContent;
		}

		/// <summary>Shows the reference's links to other items (its affiliation), as the entity-link list shows them.</summary>
		private void ShowReferenceAffiliation()
		{
			if (_referenceAffiliationEditor == null)
			{
				_referenceAffiliationEditor = new ActiveEntityLinkSmartRepeater { Dock = DockStyle.Fill };
				referenceAffiliationTabControlPage.Controls.Add(_referenceAffiliationEditor);
			}
			RefreshReferenceAffiliation();
			ActivePreviewType = PreviewType.ReferenceAffiliation;
			ObserveReferenceAffiliation(true);
		}

		void RefreshReferenceAffiliation()
		{
			_referenceAffiliationEditor.DataSource = new NotificationCollection<EntityLink>(false, false, true, false, Project.EntityLinks.Where(link => link.Source == _activeReference).ToList());
		}

		private void ObserveReferenceAffiliation(bool start)
		{
			if (start) Project.EntityLinks.CollectionChanged += ProjectEntityLinks_CollectionChanged;
			else if (!Project.IsDisposed) Project.EntityLinks.CollectionChanged -= ProjectEntityLinks_CollectionChanged;
			_observingReferenceAffiliation = start;
		}

		void ProjectEntityLinks_CollectionChanged(object sender, CollectionChangedEventArgs<EntityLink> e)
		{
			if (IsDisposed || _eventsSuspended || _activeReference == null) return;
			RefreshReferenceAffiliation();
		}

		/// <summary>Shows the quotations that the reference editor's quotation list shows, in a list of the pane's own.</summary>
		private void ShowReferenceQuotations(QuotationSmartRepeater smartRepeater)
		{
			_referenceQuotationsSourceSmartRepeater = smartRepeater;
			if (_referenceQuotationsPreviewSmartRepeater == null)
			{
				_referenceQuotationsPreviewSmartRepeater = new KnowledgeItemPreviewSmartRepeater { Dock = DockStyle.Fill, ShowLineBetweenRows = true, ShowBottomLine = true };
				_referenceQuotationsPreviewSmartRepeater.KnowledgeItemComposition = Program.Settings.MainForm.ReferenceEditorQuotationPreviewComposition;
				referenceQuotationsTabControlPage.Controls.Add(_referenceQuotationsPreviewSmartRepeater);
			}
			_referenceQuotationsPreviewSmartRepeater.DataSource = smartRepeater.DataSource;
			ActivePreviewType = PreviewType.ReferenceQuotations;
			ObserveReferenceQuotationsSourceSmartRepeater(true);
			ObserveReferenceQuotationsPreviewSmartRepeater(true);
		}

		private void ObserveReferenceQuotationsSourceSmartRepeater(bool start)
		{
			if (start) _referenceQuotationsSourceSmartRepeater.RowMouseDown += referenceQuotationsSourceSmartRepeater_RowMouseDown;
			else _referenceQuotationsSourceSmartRepeater.RowMouseDown -= referenceQuotationsSourceSmartRepeater_RowMouseDown;
		}

		private void ObserveReferenceQuotationsPreviewSmartRepeater(bool start)
		{
			if (start) _referenceQuotationsPreviewSmartRepeater.RowDoubleClick += knowledgeItemsSmartRepeater_RowDoubleClick;
			else _referenceQuotationsPreviewSmartRepeater.RowDoubleClick -= knowledgeItemsSmartRepeater_RowDoubleClick;
		}

		// A quotation chosen in the reference editor is chosen in the pane too.
		void referenceQuotationsSourceSmartRepeater_RowMouseDown(object sender, SmartRepeaterRowMouseEventArgs<KnowledgeItem> e)
		{
			_referenceQuotationsPreviewSmartRepeater?.SelectAndActivate(e.Row.ListItem);
		}

		/// <summary>Releases the viewers of the pages not shown (the image and cover viewers keep no file open).</summary>
		private void DisposeUnusedControls()
		{
			if (_activePreviewType != PreviewType.ImageViewer && _imageViewer != null) _imageViewer.CloseDocument();
			if (_activePreviewType != PreviewType.ReferenceCover && _referenceCoverImageViewer != null) _referenceCoverImageViewer.CloseDocument();
			if (_activePreviewType != PreviewType.Browser && _activePreviewType != PreviewType.BrowserNavigating && _activePreviewType != PreviewType.Epub && _browser != null && _browser.Url != null && _browser.Url.Scheme != "about") _browser.Navigate("about:blank");
			if (_activePreviewType != PreviewType.Pdf && _pdfViewControl != null) _pdfViewControl.CloseDocument();
		}

		#endregion

		#region Toolbar and status bar

		/// <summary>The tools that the cover and other pages do not hide: the tools menu and Open, and the menus' tools that no page shows
		/// again (the task tool and its T, keyword, abstract, search), so that a PDF shown next has them.</summary>
		static readonly string[] ToolsKeptByPages = { "ToolsMenu", "SpringLabel", "Open", "NewReferenceTask", "NewKeyword", "QuoteAbstract", "ShowHideSearchBar" };

		private void UpdateToolbarForPreviewType()
		{
			switch (_activePreviewType)
			{
				case PreviewType.ImageViewer:
					UpdateToolbarForImageViewer();
					break;
				case PreviewType.ImageViewerEntryPage:
					UpdateToolbarForImageViewerEntryPage();
					break;
				case PreviewType.Pdf:
					UpdateToolbarForPdf();
					break;
				case PreviewType.ReferenceCover:
					UpdateToolbarForReferenceCover();
					// The main form's cover page offers only the tools menu (Open, Import), not the tools of the page shown before (a PDF's).
					if (_style == PreviewControlStyle.MainFormPreview)
					{
						foreach (var tool in toolbarsManager.Tools.Where(tool => !ToolsKeptByPages.Contains(tool.Key)))
							tool.SharedProps.Visible = false;
						toolbarsManager.Visible = true;
					}
					// The cover tool: the tools menu's Import picks another cover for the reference (CoverFileDialog).
					toolbarsManager.Tools["ImportFile"].SharedProps.Visible = toolbarsManager.Tools["ImportFile"].SharedProps.Enabled = _style == PreviewControlStyle.MainFormPreview;
					break;
				case PreviewType.WindowsPreview:
					UpdateToolbarForWindowsPreview();
					break;
				case PreviewType.WindowsPreviewEntryPage:
					UpdateToolbarForWindowsPreviewEntryPage();
					break;
				default:
					// The other pages offer only the tools menu (open the address) where there is an address to open.
					try
					{
						toolbarsManager.BeginUpdate();
						foreach (var tool in toolbarsManager.Tools.Where(tool => !ToolsKeptByPages.Contains(tool.Key)))
							tool.SharedProps.Visible = false;
						toolbarsManager.Tools["ToolsMenu"].SharedProps.Enabled = true;
						UpdateTool_StandardToolbarOpen();
						toolbarsManager.Visible = _style != PreviewControlStyle.QuotationSmartRepeater && _activeUri != null;
					}
					finally
					{
						toolbarsManager.EndUpdate();
					}
					break;
			}
			// The Full screen tool: wherever a location is shown (the default branch above hides it with the others).
			try
			{
				toolbarsManager.BeginUpdate();
				toolbarsManager.Tools["ShowNewFullScreen"].SharedProps.Visible = _activeLocation != null;
			}
			finally
			{
				toolbarsManager.EndUpdate();
			}
		}

		/// <summary>The Open tool: shown and enabled while there is an address to open outside the program.</summary>
		private void UpdateTool_StandardToolbarOpen()
		{
			var tool = toolbarsManager.Tools["Open"];
			tool.SharedProps.Visible = _activeUri != null;
			tool.SharedProps.Enabled = _activeUri != null;
		}

		private void HideProgressBar()
		{
			if (!statusBar.Panels["Progress"].Visible) return;
			try
			{
				statusBar.BeginUpdate();
				statusBar.Panels["Progress"].Visible = false;
			}
			finally
			{
				statusBar.EndUpdate();
			}
		}

		#endregion

		#region Commands

		/// <summary>Runs the command of the pane's tool.</summary>
		private async Task PerformCommand(string key)
		{
			switch (key)
			{
				case "Open":
					OpenExtern();
					break;
				case "ShowNewFullScreen":
					// The location in a maximized main window of the project that shows only its preview; this window follows it.
					if (_activeLocation != null && TopLevelControl is MainForm owner)
					{
						var location = _activeLocation;
						var form = new MainForm();
						owner.ProjectShell.RegisterAsyncMainForm(form);
						form.SetProjectShell(owner.ProjectShell);
						owner.ProjectShell._previewFullScreenForms.Add(form);
						form.ChangeSplitterLayout(MainFormSplitterLayout.ShowRightPaneOnly);
						form.WindowState = FormWindowState.Maximized;
						owner.ObservePreviewFullScreenMainForms(form, true);
						form.Show();
						form.PreviewControl.ShowLocationPreview(location);
					}
					break;
				case "Pan":
				case "TextSelectionPlus":
				case "TextSelectionRectangle":
					foreach (var stateTool in new[] { "Pan", "TextSelectionPlus", "TextSelectionRectangle" })
						((StateButtonTool)toolbarsManager.Tools[stateTool]).Checked = stateTool == key;
					break;
				case "NewQuotationDirect":
					await CreateKnowledgeItemFromPdfSelectionAsync(QuotationType.DirectQuotation);
					break;
				case "NewQuotationIndirect":
					await CreateKnowledgeItemFromPdfSelectionAsync(QuotationType.IndirectQuotation);
					break;
				case "NewQuotationSummary":
					await CreateKnowledgeItemFromPdfSelectionAsync(QuotationType.Summary);
					break;
				case "NewQuotationComment":
					await CreateKnowledgeItemFromPdfSelectionAsync(QuotationType.Comment);
					break;
				case "NewKeyword":
					CreateKeywordsFromCurrentSelection();
					break;
				case "NewReferenceTask":
					NewReferenceTask(KnownTaskName.Custom, true);
					break;
				case "TextMarkerYellow":
				case "TextMarkerRed":
					CreateColoredHighlight(GetPdfContentInfo(int.MaxValue, true), (short)(key == "TextMarkerRed" ? 2 : 1), false);
					break;
				case "ImportFile":
					if (_activePreviewType == PreviewType.ReferenceCover) ChangeCover();
					break;
				case "ExportFile":
					ShowPdfExportDialog();
					break;
				case "SaveLocalPdfCopy":
					if (_activePreviewType == PreviewType.Browser) SaveHtmlAsLocalPdf();
					else SaveLocalCopy();
					break;
				case "FitHeight":
					Zoom(PageZoom.FitHeight);
					break;
				case "FitWidth":
					Zoom(PageZoom.FitWidth);
					break;
				case "FiveHundred":
					Zoom(500);
					break;
				case "Thousand":
					Zoom(1000);
					break;
				case "ShowHideSearchBar":
				case "SetFocusToSearchInputBox":
					searchButton_Click(this, EventArgs.Empty);
					break;
			}
		}

		/// <summary>
		/// The reference's cover from an image that the user picks (<see cref="CoverFileDialog"/>): copied or moved into the
		/// project's covers folder under the reference's id, or taken as it is from there (the pane shows covers by their full path).
		/// </summary>
		private void ChangeCover()
		{
			if (_activeReference == null || !(TopLevelControl is ProjectShellForm owner)) return;
			using (var dialog = new Controls.FileDialogs.CoverFileDialog(owner))
			{
				if (dialog.ShowDialog(owner) != DialogResult.OK || !dialog.IsValidImage) return;
				var folder = Path.GetFullPath(Project.GetFolderPath(GarvetroFolder.Covers)).TrimEnd(Path.DirectorySeparatorChar);
				var path = Path.GetFullPath(dialog.FileName);
				if (!string.Equals(Path.GetDirectoryName(path), folder, StringComparison.OrdinalIgnoreCase))
				{
					path = Path.Combine(folder, _activeReference.Id + Path.GetExtension(path));
					Directory.CreateDirectory(folder);
					File.Copy(dialog.FileName, path, true);
					if (dialog.AttachmentAction == AttachmentAction.Move) File.Delete(dialog.FileName);
				}
				if (_activeReference.CoverPath == (LinkedResource)path) ResetCover(); // the same file with a new picture changes no property
				_activeReference.CoverPath = path;
			}
		}

		/// <summary>
		/// Makes a quotation of the quotation type from the PDF's selection: its pages are the selection's, and it is linked to
		/// the annotation that marks the selection in the location ("PdfKnowledgeItem"). A marker tool's selection takes over
		/// the highlights it covers.
		/// </summary>
		private async Task CreateKnowledgeItemFromPdfSelectionAsync(QuotationType quotationType, bool isSourceToolMarker = false)
		{
			if (_activeLocation == null || _activeReference == null) return;
			var content = GetPdfContentInfo(int.MaxValue, false, ContentType.QuotationSelection);
			if (content?.Annotation == null) return;

			var knowledgeItem = new KnowledgeItem(_activeReference, quotationType);
			DefinePageRange(knowledgeItem, content);
			_activeReference.Quotations.Add(knowledgeItem);
			if (isSourceToolMarker) RemoveAndRelinkPdfSources(content);
			else if (!_activeLocation.Annotations.Contains(content.Annotation)) _activeLocation.Annotations.Add(content.Annotation);
			Project.EntityLinks.Add(knowledgeItem, content.Annotation, "PdfKnowledgeItem");
			if (TopLevelControl is ProjectShellForm form) form.ProjectShell.ShowKnowledgeItemFormForExistingItem(form, knowledgeItem);
			await Task.Yield();
		}

		/// <summary>
		/// Marks the PDF's selection with a highlight of the relevance's colour: a highlight knowledge item of the active reference
		/// with that relevance, linked to the selection's annotation ("PdfKnowledgeItem", as the hit test finds it again).
		/// </summary>
		private void CreateColoredHighlight(Content content, short relevance, bool isSourceToolMarker)
		{
			if (_activeLocation == null || _activeReference == null || content?.Annotation == null) return;
			if (isSourceToolMarker) RemoveAndRelinkPdfSources(content);
			else if (!_activeLocation.Annotations.Contains(content.Annotation)) _activeLocation.Annotations.Add(content.Annotation);
			var highlight = new KnowledgeItem(_activeReference, QuotationType.Highlight) { Relevance = relevance };
			DefinePageRange(highlight, content);
			_activeReference.Quotations.Add(highlight);
			Project.EntityLinks.Add(highlight, content.Annotation, "PdfKnowledgeItem");
		}

		/// <summary>Makes a highlight of the PDF's selection (linked to its annotation) and opens its form, where its keywords are entered.</summary>
		private void CreateKeywordsFromCurrentSelection()
		{
			var task = CreateKnowledgeItemFromPdfSelectionAsync(QuotationType.Highlight);
		}

		/// <summary>Marks the PDF's selection as the reference's table of contents ("PdfTableOfContents").</summary>
		private void CreateToCFromDocumentBookmarks()
		{
			if (_activeLocation == null || _activeReference == null) return;
			var content = GetPdfContentInfo(int.MaxValue, false);
			if (content?.Annotation == null) return;
			if (!_activeLocation.Annotations.Contains(content.Annotation)) _activeLocation.Annotations.Add(content.Annotation);
			Project.EntityLinks.Add(_activeReference, content.Annotation, "PdfTableOfContents");
		}

		/// <summary>Makes a task of the active reference (linked to its PDF page) and opens it.</summary>
		private void NewReferenceTask(KnownTaskName taskName, bool showForm)
		{
			if (_activeReference == null) return;
			var taskItem = new TaskItem(Project) { Name = taskName.ToString() };
			_activeReference.Tasks.Add(taskItem);
			if (showForm && TopLevelControl is ProjectShellForm form) form.ProjectShell.ShowTaskItemForm(form, taskItem);
		}

		#endregion
	}
}
