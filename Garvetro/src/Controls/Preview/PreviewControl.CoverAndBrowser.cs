using GdPicture;
using ZenlaNia.ApplicationInsights;
using ZenlaNia.Garvetro.Shell.Controls.Editors;
//using ZenlaNia.Collections.Generic; (a namespace no part has)
//using ZenlaNia.Cloud; (a namespace no part has)
using ZenlaNia.Controls;
using ZenlaNia.Resources;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZenlaNia.Garvetro.Shell.Controls.Preview
{
    public partial class PreviewControl : GarvetroUserControl, IObserveChildControls
    {
        #region Windows preview

        // Raised when the label to show the windows preview is clicked
        private void windowsPreviewShowLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            ShowWindowsPreview();
        }

        // Raised when the label to skip the entry page is clicked
        private void windowsPreviewSkipEntryPageLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Remember for the location that the entry page is to be skipped
            if (_activeLocation != null)
                _activeLocation.PreviewBehaviour = PreviewBehaviour.SkipEntryPage;

            // then show the windows preview
            ShowWindowsPreview();
        }

        // Raised when the label to save a local copy is clicked
        private void windowsPreviewSaveLocalCopyLabel_Click(object sender, EventArgs e)
        {
            SaveLocalCopy();
        }
        #endregion

        #region ReferenceCover

        /// <summary>
        /// Gets the status of the image viewer by analyzing the state of the <see cref="Reference.CoverPath"/> references and the <see cref="Reference.ParentReference"/>
        /// </summary>
        public CoverControlStatus ReferenceCoverStatus { get; private set; }

        /// <summary>
        /// Starts/Stops observing zoom changes of the cover image viewer to update the zoom toolbar
        /// </summary>
        /// <param name="start"></param>
        private void ObserveReferenceCoverImageViewer(bool start)
        {
            if (start)
                _referenceCoverImageViewer.AfterZoomChange += referenceCoverImageViewer_AfterZoomChange;
            else
                _referenceCoverImageViewer.AfterZoomChange -= referenceCoverImageViewer_AfterZoomChange;
        }

        /// <summary>
        /// Starts/Stops observing property changes of the active reference
        /// </summary>
        /// <param name="start"></param>
        private void ObserveReferenceCover(bool start)
        {
            if (start)
                _activeReference.PropertyChanged += referenceCover_PropertyChanged;
            else
                _activeReference.PropertyChanged -= referenceCover_PropertyChanged;

            // The flag records whether the handler is attached, so callers can avoid subscribing
            // twice or removing a handler that was never added.
            _observingReferenceCover = start;
        }

        /// <summary>
        /// Starts/Stops observing property changes of the parent reference
        /// </summary>
        /// <param name="start"></param>
        private void ObserveParentReferenceCover(bool start)
        {
            if (start)
                _parentReference.PropertyChanged += parentReferenceCover_PropertyChanged;
            else
                _parentReference.PropertyChanged -= parentReferenceCover_PropertyChanged;
        }

        private void ResetCover()
        {
            // Take a look, if there is a reference cover logged for the active reference
            ActiveUri = _activeReference.CoverPath.Resolve();
            // A cover path that resolves to a web address counts the same as no cover; only file
            // URIs are handed to the image viewer.
            bool localActiveUriIsNotAFile = _activeUri == null || !_activeUri.IsFile;

            // The reference has no cover path or it is not a file

            if (localActiveUriIsNotAFile)
            {
                // There is no parentReference
                if (_parentReference == null)
                {
                    ActiveUri = null;
                    ReferenceCoverStatus = CoverControlStatus.NoCover;
                }
                else
                {
                    // otherwise, we need to try the parent reference
                    ActiveUri = _parentReference.CoverPath.Resolve();
                    if (_activeUri == null || !_activeUri.IsFile)
                    {
                        ActiveUri = null;
                        ReferenceCoverStatus = CoverControlStatus.NoCover;
                    }
                    else
                    {
                        // show the cover of the parent reference
                        GdPictureStatus status = _referenceCoverImageViewer.DisplayFromFile(_activeUri.GetLocalPathSafe());
                        if (status == GdPictureStatus.OK)
                        {
                            ReferenceCoverStatus = CoverControlStatus.ParentReferenceCoverOK;
                        }
                        else
                        {
                            ActiveUri = null;
                            ReferenceCoverStatus = CoverControlStatus.ParentReferenceCoverError;
                        }
                    }
                }
            }
            else
            {
                // Try to show the local reference cover

                GdPictureStatus localStatus = _referenceCoverImageViewer.DisplayFromFile(_activeUri.GetLocalPathSafe());

                if (localStatus == GdPictureStatus.OK)
                {
                    // OK - there is a cover image from the local reference
                    ReferenceCoverStatus = CoverControlStatus.LocalReferenceCoverOK;
                }
                // Local reference has an error reading the cover path
                else if (_parentReference != null)
                {
                    // try to show the parent reference cover
                    ActiveUri = _parentReference.CoverPath.Resolve();
                    if (_activeUri == null || !_activeUri.IsFile)
                    {
                        ActiveUri = null;
                        // When the local cover is present but unreadable, the status stays
                        // LocalReferenceCoverError even if the parent has no usable cover, so the
                        // user learns that the local file failed rather than that there is none.
                        ReferenceCoverStatus = CoverControlStatus.LocalReferenceCoverError;
                    }
                    else
                    {
                        localStatus = _referenceCoverImageViewer.DisplayFromFile(_activeUri.GetLocalPathSafe());

                        if (localStatus == GdPictureStatus.OK)
                        {
                            ReferenceCoverStatus = CoverControlStatus.ParentReferenceCoverOK;
                        }
                        else
                        {
                            ActiveUri = null;
                            // The parent fallback failed too, but the reported error still names
                            // the local cover, which was the first one tried.
                            ReferenceCoverStatus = CoverControlStatus.LocalReferenceCoverError;
                        }
                    }
                }
                else
                {
                    ActiveUri = null;
                    ReferenceCoverStatus = CoverControlStatus.LocalReferenceCoverError;
                }
            }

            // Every branch above that failed ends with ActiveUri set to null, so a null value here
            // is the single signal that nothing is displayed and the previous document must be
            // closed.
            if (_activeUri == null)
            {
                _referenceCoverImageViewer.CloseDocument();
                statusBar.Visible = false;
            }
            else
            {
                // The caller's suspension state is saved so a nested call does not re-enable
                // events on exit; the finally block restores exactly the value found here.
                bool colateral = _eventsSuspended;
                // Supress all events
                try
                {
                    _eventsSuspended = true;

                    zoomToolbar.BeginUpdate();
                    zoomToolbar.Tools["FiveHundred"].SharedProps.Visible = true;
                    zoomToolbar.Tools["Thousand"].SharedProps.Visible = true;
                    zoomToolbar.Tools["FitHeight"].SharedProps.Visible = true;
                    zoomToolbar.Tools["FitWidth"].SharedProps.Visible = true;

                    // Fitting to height runs while _eventsSuspended is true, so the zoom change
                    // raised by the viewer does not feed back into the toolbar handlers as a user
                    // action.
                    Zoom(PageZoom.FitHeight);
                    ShowZoomBar();

                    statusBar.Panels["StatusText"].Text = string.Empty;
                    HideProgressBar();
                    statusBar.Visible = true;
                }
                finally
                {
                    zoomToolbar.EndUpdate();
                    _eventsSuspended = colateral;
                }
            }
        }

        /// <summary>
        /// Initializes the image viewer for the reference cover
        /// </summary>
        private void ShowReferenceCover()
        {
            if (_referenceCoverImageViewer == null)
            {
                _referenceCoverImageViewer = new ImageViewer();
                _referenceCoverImageViewer.DisplayQuality = DisplayQuality.DisplayQualityAutomatic;
                _referenceCoverImageViewer.Dock = DockStyle.Fill;
                _referenceCoverImageViewer.DocumentAlignment = ViewerDocumentAlignment.DocumentAlignmentTopLeft;
                _referenceCoverImageViewer.DocumentPosition = ViewerDocumentPosition.DocumentPositionTopLeft;
                _referenceCoverImageViewer.ForceTemporaryModeForImage = true;
                _referenceCoverImageViewer.ForceTemporaryModeForPDF = true;
                _referenceCoverImageViewer.ZoomMode = ViewerZoomMode.ZoomModeFitToViewer;
                referenceCoverTabControlPage.Controls.Add(_referenceCoverImageViewer);
            }
            ActivePreviewType = PreviewType.ReferenceCover;
            ObserveReferenceCover(true);
            ObserveReferenceCoverImageViewer(true);
            // ResetCover reads _parentReference before this method refreshes it, so the fallback
            // cover comes from whatever parent was stored when this call began.
            ResetCover();
            // The toolbar was updated before ResetCover set the cover's address: Open follows that address.
            UpdateTool_StandardToolbarOpen();

            if (_parentReference != null)
            {
                // This runs only when _parentReference is already non-null, so a parent that was
                // null before stays unobserved here; the field is refreshed from the active
                // reference before subscribing.
                _parentReference = _activeReference.ParentReference;
                ObserveParentReferenceCover(true);
            }
        }

        // This event Will be raised after the zoom level change of the reference cover (_referenceCoverImageViewer).
        private void referenceCoverImageViewer_AfterZoomChange()
        {
            bool suspendChange = _eventsSuspended;
            try
            {
                // Suspending events while the caption is written keeps toolbar change handlers
                // from reacting to this update as if the user had picked a zoom value.
                _eventsSuspended = true;
                // Zoom is a factor, so 1.5 becomes 150 and is shown as "150%"; Convert.ToInt32
                // rounds to the nearest integer rather than truncating.
                int zoomValue = Convert.ToInt32(_referenceCoverImageViewer.Zoom * 100);
                zoomToolbar.Tools["ZoomValue"].SharedProps.Caption = zoomValue.ToString() + "%";
                _currentZoom = zoomValue;
            }
            finally
            {
                _eventsSuspended = suspendChange;
            }
        }
        #endregion

        #region Browser 

        /// <summary>
        /// Starts/Stops observing all browser events by adding on/off event handlers
        /// </summary>
        /// <param name="start"></param>
        private void ObserveBrowser(bool start)
        {
            if (start)
            {
                _browser.Navigating += browser_Navigating;
                _browser.Navigated += browser_Navigated;
                _browser.DocumentCompleted += browser_DocumentCompleted;
                _browser.ProgressChanged += browser_ProgressChanged;
                _browser.StatusTextChanged += browser_StatusTextChanged;
            }
            else
            {
                _browser.Navigating -= browser_Navigating;
                _browser.Navigated -= browser_Navigated;
                _browser.DocumentCompleted -= browser_DocumentCompleted;
                _browser.ProgressChanged -= browser_ProgressChanged;
                _browser.StatusTextChanged -= browser_StatusTextChanged;
            }
        }

        /// <summary>
        /// Navigates the browser to the _activeUri
        /// </summary>
        private void Browse(bool ignoreCache = false)
        {
            PrepareBrowser();

            // Show the cached copy if there is one
            if (_addressOwner?.Address.CachingStatus == CachingStatus.Cache && !ignoreCache)
            {
                ActiveUri = _addressOwner.Address.Resolve();
                ShowFile(PreviewBehaviour.SkipEntryPage);
            }
            else
            {
                // Let's navigate
                ActivePreviewType = PreviewType.BrowserNavigating;

                try
                {
                    _browser.Navigate(UriUtility.AddReferrers(_activeUri));
                }
                catch (Exception e)
                {
                    // Navigate can throw for an address it cannot parse; the failure is recorded
                    // and the address text is sent to a web search instead, so the pane still
                    // shows something.
                    Telemetry.TrackException(e);

                    // Oops, this does happen with invalid urls
                    _browser.Navigate($"http://www.google.de/search?q={UriUtility.ToString(_activeUri, UriFormatStyle.Backification)}");
                }
            }
        }

        /// <summary>
        /// Localizes the browser toolbar and creates the browser on first use
        /// </summary>
        private void PrepareBrowser()
        {
            // Captions are set once per control lifetime, on first use of the browser, instead of
            // at construction.
            if (!_browserLocalized)
            {
                _browserLocalized = true;
                toolbarsManager.Tools["browserSaveLocalCopyAsPdfLabel"].SharedProps.Caption = ControlTexts.PreviewControl_browserSaveLocalCopyAsPdf;
                toolbarsManager.Tools["browserSaveLocalCopyAsPdfWaitLabel"].SharedProps.Caption = ControlTexts.PreviewControl_browserSaveLocalCopyAsPdf_Wait;
            }

            if (_browser == null)
            {
                _browser = new WebBrowserEx();
                // Browser emulation settings are checked before the first page loads, because the
                // embedded browser reads them when it starts rendering.
                RegistryHelper.ValidateBrowserEmulation();
                _browser.ScriptErrorsSuppressed = Program.Settings.MainForm.ScriptErrorsSuppressed;
                _browser.Dock = DockStyle.Fill;
                browserSplitContainer.Panel2.Controls.Add(_browser);
                _browser.BringToFront();
                // Handlers are attached only when the browser is created, so repeated calls do not
                // subscribe them more than once.
                ObserveBrowser(true);
            }
        }
        #endregion

        #region Browser Selector

        /// <summary>
        /// Creates a new KnowledgeItem depending on the type of quotation - it either creates a new Quote or a new Note and fills the content of the KnowledgeItem with the selected text of the browser.
        /// </summary>
        /// <param name="quotationType"></param>
        private void CreateKnowledgeItemFromBrowserSelection(QuotationType quotationType)
        {
            var projectShellForm = TopLevelControl as ProjectShellForm;
            // Without a ProjectShellForm there is no cursor to manage and no MainForm to fall back
            // to, so nothing is created.
            if (projectShellForm == null) return;

            try
            {
                projectShellForm.Cursor = Cursors.WaitCursor;
                string rtf = GetBrowserSelection();
                // An empty selection, including the empty string returned after an error, creates
                // no item.
                if (string.IsNullOrEmpty(rtf))
                    return;

                var ki = new KnowledgeItem(_activeReference, quotationType);

                // Get right MainForm
                var mainForm = TopLevelControl as MainForm ?? projectShellForm.ProjectShell.PrimaryMainForm;

                switch (quotationType)
                {
                    case QuotationType.DirectQuotation:
                        ki.TextRtf = rtf;
                        break;
                    default:
                        ki.CoreStatementUpdateType = UpdateType.Manual;
                        // Non-direct quotations keep only a plain-text core statement shortened by
                        // ShortTitleHelper with a limit of 8; marking it Manual keeps it from
                        // being regenerated automatically.
                        ki.CoreStatement = ShortTitleHelper.Shorten(rtf.RtfToPlainText(), 8);
                        break;
                }

                // Inline editing needs the reference editor visible; otherwise the item is opened
                // in its own form and is not added to the quotation list here.
                if (mainForm.ActiveWorkspace != MainFormWorkspace.ReferenceEditor || mainForm.IsCenterPaneCollapsed)
                {
                    // KnowledgeItemForm must be opened
                    mainForm.ProjectShell.ShowKnowledgeItemFormForExistingItem(mainForm, ki);
                }
                else
                {
                    // Add KnowledgeItem inline
                    _activeReference.Quotations.Add(ki);

                    // The Quotations tab is selected before the new item is selected and edited,
                    // so the list view that receives the selection is the one shown.
                    mainForm.SetUIProperties(MainFormWorkspace.ReferenceEditor, RightPaneTab.Preview, null, MainFormReferencesTabPage.Quotations);
                    mainForm.SelectKnowledgeItemInListView(ki);
                    mainForm.EditItem(EditMode.Default);
                }
            }
            finally
            {
                // The wait cursor is reset on every exit, including the early return for an empty
                // selection.
                projectShellForm.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// If a text is selected. the text will be taken and returned as string
        /// </summary>
        /// <returns></returns>
        private string GetBrowserSelection()
        {
            try
            {
                return _browser.GetSelectedRtf(true);
            }
            catch (Exception ex)
            {
                Telemetry.TrackException(ex);
                // Errors are reported to the user and turned into an empty string, which the
                // caller treats as no selection.
                MessageBox.Show(this.TopLevelControl, ex.Message, ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return string.Empty;
            }
        }
        #endregion

        #region HTML to PDF Converter

        #region SaveHtmlAsLocalPdf
        // This event is called when the link for the save as PDF function is clicked
        private void SaveHtmlAsLocalPdf()
        {
            // Saving runs only in the Office style, with a loaded document and read-write
            // permission; in every other case the toolbar is put back into its idle state.
            if (_style != PreviewControlStyle.Office || _browser.Document == null || Project.DesktopProjectConfiguration.Permissions.PermissionResolved != ProjectPermissionResolved.ReadWrite)
            {
                toolbarsManager.Tools["browserSaveLocalCopyAsPdfLabel"].SharedProps.Visible = true;
                browserSaveLocalCopyAsPdfProgressBar.Style = ProgressBarStyle.Blocks;
                toolbarsManager.Tools["progressBarContainer"].SharedProps.Visible = false;
                toolbarsManager.Tools["browserSaveLocalCopyAsPdfWaitLabel"].SharedProps.Visible = false;
            }
            else
            {
                browserSaveLocalCopyAsPdfProgressBar.Style = ProgressBarStyle.Marquee;
                toolbarsManager.Tools["browserSaveLocalCopyAsPdfLabel"].SharedProps.Visible = false;
                toolbarsManager.Tools["progressBarContainer"].SharedProps.Visible = true;
                toolbarsManager.Tools["browserSaveLocalCopyAsPdfWaitLabel"].SharedProps.Visible = true;

                string html;

                try
                {
                    // HtmlDocument contains the web-page within the browser.
                    // To make the final PDF document readable, the background of the body element is removed and set to white,
                    // and scripts and iframes are removed before the whole HTML document is taken.

                    if (_browser.Document.Body != null)
                    {
                        // These edits change the live page in the browser, not a copy, so the
                        // displayed page keeps the white background and loses its scripts and
                        // iframes after saving.
                        _browser.Document.Body.SetAttribute("background", "");
                        _browser.Document.BackColor = Color.White;
                        _browser.Document.Body.Style = "background: none !important; background-color: white;";
                        _browser.Document.RemoveAllScriptTags();
                        _browser.Document.RemoveAllIFrames();

                        if (_browser.Url.Host.Equals("www.jns.org", StringComparison.OrdinalIgnoreCase))
                        {
                            // Mark only the first article for printing
                            HtmlElementCollection articleElements = _browser.Document.GetElementsByTagName("article");
                            if (articleElements != null && articleElements.Count > 0)
                            {
                                for (int i = 0; i < articleElements.Count; i++)
                                {
                                    // Only the first article keeps the print-active class and
                                    // every later one loses it, so the PDF of that site contains a
                                    // single article.
                                    if (i == 0)
                                        articleElements[i].SetClass("print-active");
                                    else
                                        articleElements[i].RemoveClass("print-active");
                                }
                            }
                        }
                    }

                    // The document type line is prepended because OuterHtml of the html element
                    // does not contain it.
                    var tmpHtml = $"<!DOCTYPE html>\r\n{_browser.Document.GetElementsByTagName("Html")[0].OuterHtml}";

                    html = tmpHtml;
                }
                catch (ArgumentException e)
                {
                    // Can happen on very rare occasions: " Document is being written"
                    Telemetry.TrackException(e);
                    MessageBox.Show(this.TopLevelControl, Strings.HtmlToPdfConversionFailed_NoDocumentStream, ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    // Each failure path restores the same four toolbar settings as the idle branch
                    // above, so the save link becomes usable again.
                    toolbarsManager.Tools["browserSaveLocalCopyAsPdfLabel"].SharedProps.Visible = true;
                    browserSaveLocalCopyAsPdfProgressBar.Style = ProgressBarStyle.Blocks;
                    toolbarsManager.Tools["progressBarContainer"].SharedProps.Visible = false;
                    toolbarsManager.Tools["browserSaveLocalCopyAsPdfWaitLabel"].SharedProps.Visible = false;
                    return;
                }
                catch (System.IO.FileNotFoundException fileNotFoundException)
                {
                    Telemetry.TrackException(fileNotFoundException);
                    MessageBox.Show(this.TopLevelControl, Strings.HtmlToPdfConversionFailed_FileNotFound, ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    toolbarsManager.Tools["browserSaveLocalCopyAsPdfLabel"].SharedProps.Visible = true;
                    browserSaveLocalCopyAsPdfProgressBar.Style = ProgressBarStyle.Blocks;
                    toolbarsManager.Tools["progressBarContainer"].SharedProps.Visible = false;
                    toolbarsManager.Tools["browserSaveLocalCopyAsPdfWaitLabel"].SharedProps.Visible = false;
                    return;
                }
                catch (NullReferenceException nre)
                {
                    Telemetry.TrackException(nre);
                    using (var messageBox = new GarvetroMessageBox(this.FindForm()))
                    {
                        messageBox.DescriptionTagged = Strings.HtmlToPdfConversionFailed_NullReferenceException;
                        messageBox.Icon = MessageBoxIcon.Warning;
                        messageBox.CancelledButton.Visible = false;
                        messageBox.ShowDialog(this);
                    }
                    toolbarsManager.Tools["browserSaveLocalCopyAsPdfLabel"].SharedProps.Visible = true;
                    toolbarsManager.Tools["progressBarContainer"].SharedProps.Visible = false;
                    browserSaveLocalCopyAsPdfProgressBar.Style = ProgressBarStyle.Blocks;
                    toolbarsManager.Tools["browserSaveLocalCopyAsPdfWaitLabel"].SharedProps.Visible = false;
                    return;
                }

                var arg = new BrowserSaveHtmlAsPdfBackgroundWorkerArgument
                {
                    Html = html,
                    Url = _browser.Document.Url,
                    PreviewType = ActivePreviewType,
                    SourceName = _activeUri.GetLocalPathSafe()
                };
                // The worker gets a plain argument object with the HTML already extracted, since
                // the browser document must only be touched on the UI thread.
                browserSaveLocalCopyAsPdfWaitBackgroundWorker.RunWorkerAsync(arg);

                try
                {
                    // User input is suspended while the message loop keeps running, so the window
                    // repaints and the progress bar animates, but no other action can start during
                    // the save.
                    Program.SuspendUserInteraction();
                    while (browserSaveLocalCopyAsPdfWaitBackgroundWorker.IsBusy)
                    {
                        Application.DoEvents();
                        // The cursor is set inside the loop because DoEvents may process messages
                        // that change it back.
                        Cursor = Cursors.WaitCursor;
                    }
                }
                finally
                {
                    // Input is resumed and the cursor reset even if the loop throws, so the
                    // program is not left locked.
                    Program.ResumeUserInteraction();
                    Cursor = Cursors.Default;
                }
            }
        }
        #endregion
        #endregion
    }
}
